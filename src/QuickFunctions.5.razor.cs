using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{
	public partial class QuickFunctions : ComponentBase
	{
		#region Search Setup

		#region Get Formula Lists 

		/// <summary> Generates a list of all defined formulas in Parameter Tab </summary>
		public async Task<List<string>> GetFormulaListAsync()
		{
			if (!aeCore.IsOnMainContext) await aeCore.MainContext;

			List<string> ret = FormulaNames.ToList();
			// Add in dynamically created Search Results values lists
			if (SearchResultsDropDown != null) 
			{ 
				// When this drop-down exists, its list replaces the formula names outright; a null
				// list gives an empty result.
				IEnumerable<string>? ResultSetLists = SearchResultsDropDown.GetDataList();
				if (ResultSetLists == null) ret = new List<string>(); 
				else ret = ResultSetLists.ToList();
			}

			return ret;
		}

		#region DropDown Event Handlers
		public async Task OnPayloadChanged(Microsoft.AspNetCore.Components.ChangeEventArgs Arguments)
		{
			// Events that arrive while a previous one is still running are dropped, not queued.
			if (IsBusy) return; if (Arguments == null) return;

			Description = description;
			// Shows the busy state first; the short delay gives the page a chance to render before
			// the work starts.
			IsBusy = true; await InvokeAsync(StateHasChanged); await Task.Delay(50); 

			try 
			{
				NewTextPayload = (string?)Arguments?.Value;

				using aeEpplus MyParameters = new aeEpplus(aeWorksheet.Package); 

				if (SelectRangesDropDown != null)
				{ 
					// Clear Select Ranges Selection 
					IEnumerable<string>? ddValues = SelectRangesDropDown.GetDataList();
					if (ddValues != null) await SelectRangesDropDown.RemoveItemAsync(ddValues.ToList());

					// Update data set items
					List<string> newItems = new List<string>();
 
					// This choice only clears the selection, so no new items are added.
					if (NewTextPayload == aeCore.Strings[787]) SelectedRangeItems.Clear();
					else if (NewTextPayload == aeCore.Strings[790])
						for (int i = 0; i < ColumnHeaders.Count; i++) newItems.Add(ColumnHeaders[i]);
					else if (NewTextPayload == aeCore.Strings[788])
						for (int i = 0; i < ColumnHeaders.Count; i++) 
							newItems.Add(aeCore.IndexToLetters(i) + " (" + ColumnHeaders[i] + ")"); 
					else if (NewTextPayload == aeCore.Strings[793])
					{
						for (int i = 0; i < ColumnHeaders.Count; i++) 
							newItems.Add(aeCore.IndexToLetters(i) + " (" + ColumnHeaders[i] + ")"); 
						// Appended after the per-column entries, so it is always last.
						newItems.Add("ZZZ (LastColumn)"); 
					}
					await SelectRangesDropDown.AddItemsAsync(newItems); 

					List<string>? AllExcelLists = await GetExcelListsAsync();
					
					// A null result leaves the previous ExcelLists in place.
					if (AllExcelLists != null)
					{
						ExcelLists.Clear(); 
						foreach (string Par in AllExcelLists) { ExcelLists.Add(Par); }
					}
				}

				// Save the parameters into the package before storing it, or the stored package
				// misses this change.
				await RefreshRangesAsync();
				await SaveParametersAsync(MyParameters.Package);
				await aeWorksheet.Storage.StorePackageAsync(MyParameters.Package);
			}
			catch(Exception Ex) { if (Description != null) Description = "!Exception " + Ex.Message;	}
			finally
			{
				// StateHasChanged must run on the renderer's context, so switch back first.
				if (!aeCore.IsOnMainContext) await aeCore.MainContext;
				IsBusy = false; StateHasChanged(); 
			}
		}

		/// <summary> Removes the current name selections and reloads the name lists </summary>
		public async Task ClearNameSelectionsAsync()
		{
			// Without selections nothing is removed, reloaded or saved.
			if (SelectedNames == null) return;
			if (!aeCore.IsOnMainContext) await aeCore.MainContext;

			List<string> CurrentNames = SelectedNames.ToList();
			await NamesDropDown.RemoveItemAsync(CurrentNames);

			List<string>? AllNamedLists = await GetNamedListsAsync();
			if (AllNamedLists != null)
			{
				NamedLists.Clear();
				foreach (string Par in AllNamedLists) { NamedLists.Add(Par); }
			}

			using aeEpplus MyParameters = new aeEpplus(aeWorksheet.Package);

			await RefreshNamesAsync();
			await SaveParametersAsync(MyParameters.Package);
			await aeWorksheet.Storage.StorePackageAsync(MyParameters.Package);
		}

		//Task set select all item event
		public async Task OnItemSelected(SelectEventArgs<string> Arguments)
		{
			if (IsBusy) return; if (Arguments == null) return;

			Description = description;
			IsBusy = true; 
			await InvokeAsync(StateHasChanged); await Task.Delay(50); 

			try 
			{
				SelectedItem = Arguments?.ItemData; 
				
				using aeEpplus MyParameters = new aeEpplus(aeWorksheet.Package); 

				// The selection is written into the package before it is saved and stored.
				await ApplySelectedItemAsync(MyParameters.Package); await RefreshSelectionAsync(); 
				await SaveParametersAsync(MyParameters.Package);
				await aeWorksheet.Storage.StorePackageAsync(MyParameters.Package);
			}
			catch(Exception Ex) { if (Description != null) Description = "!Exception " + Ex.Message;	}
			finally
			{
				if (!aeCore.IsOnMainContext) await aeCore.MainContext;
				IsBusy = false; StateHasChanged(); 
			}
		}
		#endregion
		#endregion

		#endregion
	}
}
