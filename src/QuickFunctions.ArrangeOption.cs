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
		#region DropDown Event Handlers
		/// <summary> The arrange choice changed: refills the column list for it, rebuilds the arrange block, runs and shows </summary>
		public async Task ArrangeOptionChanged(Microsoft.AspNetCore.Components.ChangeEventArgs Arguments)
		{
			// Events that arrive while a previous one is still running are dropped, not queued.
			if (IsBusy) return; if (Arguments == null) return;

			Ae5y6kz = description;
			// Shows the busy state first; the short delay gives the page a chance to render before
			// the work starts.
			IsBusy = true; await InvokeAsync(StateHasChanged); await Task.Delay(50); 

			try 
			{
				Aeqzgz = (string?)Arguments?.Value;

				using CancellationScope MyParameters = new CancellationScope(AeqWZ6y.Ae5j2z8g8j); 

				await FillArrangeListAsync();

				await BuildLayoutFunctionAsync();
				await ApplyAllFunctionsAsync(MyParameters.Ae5j2z8g8j);
				await AeqWZ6y.Aeq4z1z7b.AeJWW(MyParameters.Ae5j2z8g8j);
			}
			catch(Exception Ex) { if (Ae5y6kz != null) Ae5y6kz = "!Exception " + Ex.Message;	}
			finally
			{
				// StateHasChanged must run on the renderer's context, so switch back first.
				if (!aeCore.IsOnUiContext) await aeCore.UiContext;
				IsBusy = false; StateHasChanged(); 
			}
		}

		/// <summary> Fills the arrange list box with every column in the form of the arrange choice and reloads the column list from it </summary>
		private async Task FillArrangeListAsync()
		{
			if (AeVX9v != null)
			{ 
				// Clear Select Ranges Selection 
				IEnumerable<string>? ddValues = AeVX9v.GetDataList();
				if (ddValues != null) await AeVX9v.RemoveItemAsync(ddValues.ToList());

				// Update data set items
				List<string> newItems = new List<string>();
 
				// This choice only clears the selection, so no new items are added.
				if (Aeqzgz == aeCore.g[787]) ArrangeColumnsSelected = null;
				else if (Aeqzgz == aeCore.g[790])
					for (int i = 0; i < AexJk.Count; i++) newItems.Add(AexJk[i]);
				else if (Aeqzgz == aeCore.g[788])
					for (int i = 0; i < AexJk.Count; i++) 
						newItems.Add(aeCore.IndexToLetters(i) + " (" + AexJk[i] + ")"); 
				else if (Aeqzgz == aeCore.g[793])
				{
					for (int i = 0; i < AexJk.Count; i++) 
						newItems.Add(aeCore.IndexToLetters(i) + " (" + AexJk[i] + ")"); 
					// Appended after the per-column entries, so it is always last.
					newItems.Add("ZZZ (LastColumn)"); 
				}
				await AeVX9v.AddItemsAsync(newItems); 

				List<string>? AllExcelLists = await ReadArrangeColumnsAsync();
				
				// A null result leaves the previous list in place.
				if (AllExcelLists != null)
				{
					AebXb.Clear(); 
					foreach (string Par in AllExcelLists) { AebXb.Add(Par); }
				}
			}
		}
		#endregion
	}
}
