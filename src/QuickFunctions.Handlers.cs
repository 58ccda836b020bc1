/*
 * Handlers for a Blazor component's query-editing controls and its first-render load. Each
 * selection handler follows the same steps. It ignores the event if another handler is running. It
 * sets IsBusy and re-renders, then stores the chosen value, rebuilds one function block, runs
 * ApplyAllFunctionsAsync and then AeJWW with the same token. Any exception becomes an "!Exception
 * " message in Ae5y6kz, and the finally block returns to the UI context before clearing IsBusy.
 * LoadQueryAsync runs once: it copies the "ᴁ Current Table" table, loads the query's settings and
 * runs the same apply-then-AeJWW sequence.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{


    public partial class QuickFunctions : ComponentBase
    {

        /// <summary>
        /// Switches the entries of AeJvq between the bare values of Ae3x5yZ and the form
        /// IndexToLetters(i) + " (" + value + ")", and remaps the selection Aey0y to match.
        /// Example: if IndexToLetters(0) gives "A" and Ae3x5yZ[0] is "Price", a selection of "A
        /// (Price)" becomes "Price" when Ae3qb7q is true; otherwise "Price" becomes "A (Price)". A
        /// selection matching no entry is kept unchanged.
        /// </summary>
        async Task FilterByNameChanged(ChangeEventArgs args)
        {
            // IsBusy drops any event that arrives while another handler is still working, so two
            // rebuilds never overlap.
            if (IsBusy || args == null) return;
            Ae5y6kz = description;
            IsBusy = true;
            // The re-render is requested and a 50 ms pause follows, so the busy state can reach
            // the screen before the work starts.
            await InvokeAsync(this.StateHasChanged);
            await Task.Delay(50);
            try
            { 
                // If the value is not a bool, the cast throws, and the catch below reports it.
                AeqJ4g = (bool)args.Value;
                using CancellationScope db = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                var list = new List<string>();
                string tempValue = Aey0y;
                if (Ae3qb7q)
                    {
                    for (int i = 0; i < Ae3x5yZ.Count; i++)
                    {
                        list.Add(Ae3x5yZ[i]);
                        if (tempValue == aeCore.IndexToLetters(i) + " (" + Ae3x5yZ[i] + ")") tempValue = Ae3x5yZ[i];
                    }
                }
                else
                {
                    for (int i = 0; i < Ae3x5yZ.Count; i++)
                        {
                        list.Add(aeCore.IndexToLetters(i) + " (" + Ae3x5yZ[i] + ")");
                        if (tempValue == Ae3x5yZ[i]) tempValue = aeCore.IndexToLetters(i) + " (" + Ae3x5yZ[i] + ")";
                    }
                }

                // AeJvq is cleared and refilled in place, so the same collection instance stays in
                // use.
                AeJvq.Clear();
                foreach (var item in list)AeJvq.Add(item);
                Aey0y = tempValue;

                Aey0y = tempValue;
            }
            catch (Exception ex) { if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message; }
            finally
            {
                // After the awaits above, this code may no longer be on the UI context, so it
                // switches back before it touches component state.
                if (!aeCore.IsOnUiContext) // (code may be invoked by internal processes)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        async Task PivotAggregationSelected(SelectEventArgs<string> args) 
        {
            if (IsBusy || args == null) return;
            Ae5y6kz = description;
            IsBusy = true;
            await InvokeAsync(this.StateHasChanged);
            await Task.Delay(50);
            try
            {
                Aeq0x = args?.ItemData;

                using CancellationScope db = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                // The column block must be rebuilt before ApplyAllFunctionsAsync, or the apply
                // step would run the old block.
                await BuildColumnFunctionAsync();
                await ApplyAllFunctionsAsync(db.Ae5j2z8g8j);
                await AeqWZ6y.Aeq4z1z7b.AeJWW(db.Ae5j2z8g8j);
            }
            catch (Exception ex) { if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message; }
            finally
            {
                if (!aeCore.IsOnUiContext) // (code may be invoked by internal processes)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        async Task ArrangeSortOrderSelected(SelectEventArgs<string> args)
        {
            if (IsBusy || args == null) return;
            Ae5y6kz = description;
            IsBusy = true;
            await InvokeAsync(this.StateHasChanged);
            await Task.Delay(50);
            try
            {
                arrangeSortOrder = args?.ItemData;
                using CancellationScope db = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                // Rebuilds the layout block from arrangeSortOrder before every block is applied.
                await BuildLayoutFunctionAsync();
                await ApplyAllFunctionsAsync(db.Ae5j2z8g8j);
                await AeqWZ6y.Aeq4z1z7b.AeJWW(db.Ae5j2z8g8j);
            }
            catch (Exception ex) { if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message; }
            finally
            {
                if (!aeCore.IsOnUiContext) // (code may be invoked by internal processes)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }


        /// <summary>
        /// The pivot column was picked: the columns to keep become the other columns, and the
        /// pivot block is rebuilt, run and shown.
        /// </summary>
        async Task PivotColumnSelected(SelectEventArgs<string> args)
        {
            if (IsBusy || args == null) return;
            Ae5y6kz = description;
            IsBusy = true;
            await InvokeAsync(this.StateHasChanged);
            await Task.Delay(50);
            try
            {
                AeVy = args?.ItemData;
                using CancellationScope scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                // AeqYg runs first with the scope's token, before the column block is rebuilt.
                await AeqYg(scope.Ae5j2z8g8j);
                await BuildColumnFunctionAsync();
                await ApplyAllFunctionsAsync(scope.Ae5j2z8g8j);
                await AeqWZ6y.Aeq4z1z7b.AeJWW(scope.Ae5j2z8g8j);
            }
            catch (Exception ex) { if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message; }
            finally
            {
                if (!aeCore.IsOnUiContext) // (code may be invoked by internal processes)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>The filter mode (keep or remove matches) changed: the filter block is rebuilt, run and shown.</summary>
        async Task FilterModeChanged(ChangeEventArgs args)
        {
            if (IsBusy || args == null) return;
            Ae5y6kz = description;
            IsBusy = true;
            await InvokeAsync(this.StateHasChanged);
            await Task.Delay(50);
            try
            {
                // If the value is not a string, the cast throws, and the catch below reports it.
                FilterMode = (string)args.Value;
                using CancellationScope scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                await BuildTextFunctionAsync();
                await ApplyAllFunctionsAsync(scope.Ae5j2z8g8j);
                await AeqWZ6y.Aeq4z1z7b.AeJWW(scope.Ae5j2z8g8j);
            }
            catch (Exception ex) { if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message; }
            finally
            {
                if (!aeCore.IsOnUiContext) // (code may be invoked by internal processes)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Runs after every render, but LoadQueryAsync returns at once unless this is the first
        /// render.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender) => LoadQueryAsync(firstRender);

        async Task LoadQueryAsync(bool firstRender)
        {
            if (!firstRender) return;
            // Unlike the handlers, this path does not copy description into Ae5y6kz and does not
            // re-render before it starts.
            IsBusy = true;

            try
            {
                AeQ5jjy = AeqWZ6y.Aeq4z1z7b.Aey8vq.Name;
                AeQ4zZ3y = new aeTable();
                // Throws if the key is missing; the error is reported below and
                // AeqQ7qJ stays unset.
                AeqWZ6y.Aeq4z1z7b.CopyTable(AeqWZ6y.Aeq4z1z7b.Tables["ᴁ Current Table"], AeQ4zZ3y);
                var q = AeqWZ6y.Aeq4z1z7b.Aey8vq;
                // FilePath and Status are copied as they are; every other setting goes through
                // aeCore.Ae4wG3w.
                AeqK4j4k = q.FilePath;
                AeJZ6kX = aeCore.Ae4wG3w(q.Pivot);
                AeqBYY = aeCore.Ae4wG3w(q.Arrange);
                Aeqw9by = aeCore.Ae4wG3w(q.Filter);
                Ae6j2j2qg = aeCore.Ae4wG3w(q.Sort);
                top = aeCore.Ae4wG3w(q.Top);
                AeWjY = aeCore.Ae4wG3w(q.WriteToTextFile);
                Ae2j9z3zq = q.Status;

                // Uses AeqWZ6y.Ae5j2z8g8j directly, with no CancellationScope around it.
                await ApplyAllFunctionsAsync(AeqWZ6y.Ae5j2z8g8j);

                await AeqWZ6y.Aeq4z1z7b.AeJWW(AeqWZ6y.Ae5j2z8g8j);
                // This is reached only if every step above succeeded.
                AeqQ7qJ = true;
            }
            catch (Exception ex) { 
                // The message is written only when Ae5y6kz is already non-null, because this path
                // never assigns it beforehand.
                if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message; }
            finally
            {
                if (!aeCore.IsOnUiContext) // (code may be invoked by internal processes)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

    }
}
