
/*
 * Handles three actions of the GA4 report component. Selecting a property item loads metadata for
 * its key and rebuilds the field choices. The dimension filter list is read from component state.
 * A sort button, told apart by its tag, adds a prefixed API name to the Ae1k2qg list, clears the
 * rules, or removes highlighted rules, then reloads AevZY from GetSortRules. Both handlers share
 * IsBusy and the status text Ae5y6kz: they set IsBusy, render, yield briefly, then in finally
 * return to aeCore.UiContext when needed before clearing IsBusy and rendering again.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

using System.Runtime.ExceptionServices;
using System.Text;

namespace PririTia.belveVia
{
    /// <summary>
    /// GA4Reports - User define GA4 Reports
    /// </summary>
    public partial class GA4Reports : ComponentBase
    {
        #region " ------ Select ------ "
        /// <summary>
        /// Report Select Event Args
        /// </summary>
        /// <param Name="args"></param>
        /// <returns></returns>
        private async Task OnGaPropertySelect(SelectEventArgs<Item> args)
        {
            // Only run this (expensive) logic on a new Selection
            if (args != null && string.IsNullOrEmpty(AeYW1b))
            {
                // The status text is reset to description first; it is replaced only when the load
                // returns a '!'-prefixed string or an exception is caught.
                Ae5y6kz = description;
                IsBusy = true;
                // The busy state is rendered, and the 50 ms delay yields, so the UI can show it
                // before the expensive load starts.
                await InvokeAsync(StateHasChanged);
                await Task.Delay(50);

                try
                {
                    // The scope's token is passed to LoadMetadata; the using declaration disposes
                    // the scope when the try block exits.
                    using var params0 = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                    // Get the full Query string Or comment line ("!")

                    var fullQuery = args.ItemData?.Key;
                    // Both fields receive the same key; when ItemData is null, both become null
                    // and that null is what LoadMetadata receives.
                    Ae9jXV = fullQuery;
                    AegZ1x = fullQuery;

                    var ret = await Connector.Current.LoadMetadata(AeQVZ9y, AegZ1x, params0.Ae5j2z8g8j);
                    // A result starting with '!' is shown as the status message; any other result,
                    // including null, leaves the status as description.
                    if (ret != null && ret.StartsWith('!'))
                    { Ae5y6kz = ret; }

                    // Field choices are rebuilt whether or not the load returned a '!' message.
                    RebuildFieldChoices();

                    fullQuery = null;
                    ret = null;

                }  // end Try

                catch (Exception err)
                { if (Ae5y6kz != null) Ae5y6kz = "!Exception " + err?.Message; }

                finally
                {
                    // Both the success and the failure path wait on aeCore.UiContext here whenever
                    // IsOnUiContext is false, before IsBusy is cleared.
                    if (aeCore.IsOnUiContext==false)
                    {
                        await aeCore.UiContext;
                    }

                    // IsBusy is cleared on both the success and the exception path, so a failed
                    // load does not leave the component locked.
                    IsBusy = false;
                    StateHasChanged();
                }
            }   // end if

        }   // end Report Select_OnItemDataBound
        #endregion

        #region " ------- item filter list ------ "
        /// <summary>
        /// Get the item filter list
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetDimensionFilters()
        {
            // Returns to the UI context before reading the component's list fields.
            if (aeCore.IsOnUiContext == false)
            {
                await aeCore.UiContext;
            }

            // AejbV is copied as the default, but a non-null AejZY replaces it entirely; if AejZY
            // returns a null data list, the result is empty rather than AejbV's items.
            var itemFilterList = AejbV.ToList();
            if (AejZY != null)
            {
                var data = AejZY.GetDataList();
                itemFilterList = data == null ? [] : data.ToList<string>();
            }
            return itemFilterList;
        }   // end ITEM_FILTER
        #endregion

        #region " ------ Sel List ------ "
        /// <summary>
        /// Load selected list
        /// </summary>
        /// <param Name="tag"></param>
        /// <returns></returns>
        private async Task OnSortButton(object tag)
        {
            // Re-entry guard: a click that arrives while IsBusy is set is ignored, and IsBusy is
            // not touched.
            if (IsBusy) return;

            IsBusy = true;
            Ae5y6kz = description;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);

            if (aeCore.IsOnUiContext==false)
            {
                await aeCore.UiContext;
            }

            try
            {
                using var params0 = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                // The tag is cast to string and compared with four g entries; a tag matching none
                // of them does nothing except the busy handling.
                if ((string)tag == aeCore.g[1193])
                {   // Report Drop-down
                    // When AeJq is not a key in Metadata, this branch adds and reloads nothing.
                    if (Connector.Metadata.ContainsKey(AeJq))
                    {
                        // The prefix is built from two g entries: one for the tag and one for the
                        // report kind. When Type matches g[580], the Ae3q8bw value picks among
                        // three suffixes; otherwise the suffix is always g[599].
                        var cipherRept = Connector.Metadata[AeJq];
                        var prefix = new StringBuilder();
                        prefix.Append(aeCore.g[597]);
                        if (cipherRept.Type == aeCore.g[580])
                        {
                            if (Ae3q8bw == aeCore.g[797])
                            { prefix.Append(aeCore.g[599]); }
                            else if (Ae3q8bw == aeCore.g[1192])
                            { prefix.Append(aeCore.g[1194]); }
                            else
                            { prefix.Append(aeCore.g[1195]); }
                        }
                        else prefix.Append(aeCore.g[599]);
                        // The added item is the prefix, one space, then ApiName; for example,
                        // prefix "XY" with ApiName "sessions" gives "XY sessions".
                        await Ae1k2qg.AddItemsAsync(new[] { prefix.ToString() + " " + cipherRept.ApiName });

                        // Sort rules are re-read after the add; AevZY is replaced only on a
                        // non-null result, so a null result keeps its previous contents.
                        var loadedset = await GetSortRules();
                        if(loadedset is not null)
                        {
                            AevZY.Clear();
                            foreach (var rec in loadedset) AevZY.Add(rec);
                        }

                        cipherRept = null;
                        prefix = null;
                        loadedset = null;
                    }
                }
                else if ((string)tag == aeCore.g[1196])
                {   // Report Drop-down
                    // Same steps as the branch above, except that the prefix begins with g[1197]
                    // instead of g[597]; the suffix choice is identical.
                    if (Connector.Metadata.ContainsKey(AeJq))
                    {
                        var cipherRept = Connector.Metadata[AeJq];
                        var prefix = new StringBuilder();
                        prefix.Append(aeCore.g[1197]);
                        if (cipherRept.Type == aeCore.g[580])
                        {
                            if (Ae3q8bw == aeCore.g[797])
                            { prefix.Append(aeCore.g[599]); }
                            else if (Ae3q8bw == aeCore.g[1192])
                            { prefix.Append(aeCore.g[1194]); }
                            else
                            { prefix.Append(aeCore.g[1195]); }
                        }
                        else prefix.Append(aeCore.g[599]);
                        await Ae1k2qg.AddItemsAsync(new[] { prefix.ToString() + " " + cipherRept.ApiName });

                        var loadedset = await GetSortRules();
                        if(loadedset is not null)
                        {
                            AevZY.Clear();
                            foreach (var rec in loadedset) AevZY.Add(rec);
                        }

                        cipherRept = null;
                        prefix = null;
                        loadedset = null;
                    }
                }
                else if ((string)tag == aeCore.g[1198])
                {   // clear the list
                    // Only AevZY is cleared here; Ae1k2qg is not changed.
                    AevZY.Clear();
                }
                else if ((string)tag == aeCore.g[1199])
                {   // remove the selected items
                    // With no highlighted rules, nothing is removed or reloaded.
                    if(highlightedSortRules is not null)
                    {
                        var dtbItemList = highlightedSortRules.ToList<string>();

                        // Highlighted values are copied into a list and removed from Ae1k2qg, then
                        // AevZY is refreshed from GetSortRules under the same non-null rule.
                        await Ae1k2qg.RemoveItemAsync(dtbItemList);
                        var loadedset = await GetSortRules();

                        if (loadedset is not null)
                        {
                            AevZY.Clear();
                            foreach (var rec in loadedset) AevZY.Add(rec);
                        }

                        dtbItemList = null;
                        loadedset = null;
                    }
                }
            }   // end try
            catch (Exception err)
            {
                // The error replaces the status only when the status is non-null; its text is
                // prefixed with '!' like a load message.
                if (Ae5y6kz != null)
                {
                    Ae5y6kz = "!Exception " + err?.Message;
                }
            }
            finally
            {
                // The UI context is awaited whenever the code is not already on it, so IsBusy is
                // cleared and the render is requested from the UI context.
                if (aeCore.IsOnUiContext==false)
                {
                    var awaiter = aeCore.UiContext;
                    await awaiter;
                }

                IsBusy = false;
                StateHasChanged();
            }

        }   // end Load_sel

        #endregion
    }
}
