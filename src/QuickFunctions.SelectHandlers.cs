using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using static PririTia.aeCore;

namespace PririTia
{
#pragma warning disable CS1998, CS8618
    public partial class QuickFunctions : ComponentBase
    {
		/// <summary>
		/// Ignores a new selection while one is still running; a null args returns before any state
		/// is changed.
		/// </summary>
		public async Task FilterColumnSelected(SelectEventArgs<string> args)
        {
            // Prevent recursive calls while busy
            if (IsBusy || args == null)
                return;

            // Set description and IsBusy to show busy message
            Ae5y6kz = description;   // Show loading description

            // Set before the first await, so a selection arriving during the render or delay is
            // rejected.
            IsBusy = true;

            await InvokeAsync(StateHasChanged); // Make sure the loading indicator shows up

            // Delay for 50 milliseconds
            await Task.Delay(50);

            // Assign query builder properties...
            try
            {
                AekW = args.ItemData;
                // Create query builder for this function type
				var qb = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                try
                {
					var category = AevB;

                    // Ask query builder to add this function
                    if (Ae3qb7q)
                    {
                        for (int i = 0; i < AeJvq.Count; i++)
                        {
                            // Every index whose entry equals Aey0y is passed, so a duplicate entry
                            // is added once per match.
                            if (Aey0y == AeJvq[i])
                                AeqYW(i, category);
                        }
                    }
                    else
                    {
                        // Get numeric part of function and add
                        string e = Aey0y;

                        if (e != null)
                        {
                            // Only the text before the first g[471] goes to Aew7y5v; without that
                            // separator nothing is added.
                            if (e.Contains(g[471]))
                            {
                                e = e.Substring(0, e.IndexOf(g[471]));
                                AeqYW(Aew7y5v(e), category);
                            }
                        }

                        e = null;
                    }
                    
					category = null;
                }
                finally
                {
                    // Runs even when AeqYW throws; the exception still reaches the outer catch.
                    qb?.Dispose();

                    qb = null;
                }
            }
            catch (Exception ex)
            {
				// This traps system errors, not user feedback errors.
                if (Ae5y6kz != null)
                    Ae5y6kz = "!Exception " + ex?.Message;
            }
            finally
            {
                // IsBusy is cleared here even after an exception, so the page cannot stay stuck
                // busy.
                if (!IsOnUiContext)
                {
                    // Give UI a moment to update and show the message
                    await UiContext; // Thread u/i sync
                }

                // Close new busy message and restore regular description
                IsBusy = false;
                StateHasChanged();
            }
        }

		private async Task<List<string>> ReadArrangeColumnsAsync()
        {
            if (!IsOnUiContext)
                await UiContext; // Thread u/i sync

			var result = AebXb.ToList();

			// When AeVX9v is set, its data list replaces the default list entirely, and a null
			// data list yields an empty list rather than null.
			if (AeVX9v != null)
			{
				var filtered = AeVX9v.GetDataList();
				result = filtered == null ? new List<string>() : filtered.ToList();
			}

			return result;
        }

		public async Task ArrangeSortBySelected(SelectEventArgs<string> args)
        {
            // Prevent recursive calls while busy
            if (IsBusy || args == null)
                return;

            // Show loading description
            Ae5y6kz = description;

            IsBusy = true;

            await InvokeAsync(StateHasChanged); // Make sure the loading indicator shows up

            await Task.Delay(50);

            try
            {
                AekB = args.ItemData;

                using (var qb = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                {
                    // Awaited in order; a failure skips the later calls and goes to the catch
                    // after qb is disposed.
                    await BuildLayoutFunctionAsync();
                    await ApplyAllFunctionsAsync(qb.Ae5j2z8g8j);
                    await AeqWZ6y.Aeq4z1z7b.AeJWW(qb.Ae5j2z8g8j);
                }
            }
            catch (Exception ex)
            {
                // This traps system errors, not user feedback errors.
                if (Ae5y6kz != null)
                    Ae5y6kz = "!Exception " + ex?.Message;
            }
            finally
            {
                if (!IsOnUiContext)
                    await UiContext; // Thread u/i sync

                // Close busy message
                IsBusy = false;
                StateHasChanged();
            }
        }
	}
}
