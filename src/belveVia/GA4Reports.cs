/*
 * Handlers for a Blazor report component. They remove highlighted entries from one of two field
 * lists, add a metric picked from a dropdown, and split an entered property value. The two list
 * handlers set IsBusy, render, pause briefly and then work inside a CancellationScope built from
 * AeqWZ6y.Ae5j2z8g8j. After a list changes, the bound collection (AeQGB or AeX3zv) is refilled
 * from GetReportDimensions or GetReportMetrics, and then CheckCompatibilityAsync and
 * RebuildSortFieldsAsync run in that order. Every handler reports a caught exception as
 * "!Exception " plus its message in Ae5y6kz, and clears IsBusy and re-renders in finally.
 */
using PririTia.belveVia;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia.belveVia
{
    public partial class GA4Reports
    {
        /// <summary>
        /// The tag is compared by Equals against aeCore.g[1141], aeCore.g[1142] and aeCore.g[1143]
        /// in turn. A tag that matches none changes nothing, but the finally block still clears
        /// IsBusy and renders.
        /// </summary>
        async Task OnFieldsButton(object tag)
        {
            // This re-entry guard returns before the try block. A second click during a running
            // call therefore leaves IsBusy to the first call's finally.
            if (IsBusy)
                return;
            // Ae5y6kz is seeded from description here. The catch below writes an error only when
            // Ae5y6kz is non-null, so a null description hides errors from this handler.
            Ae5y6kz = description;
            IsBusy = true;
            // InvokeAsync renders the busy state, and the 50 ms delay yields so that state can
            // appear before the work starts.
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            // When aeCore.IsOnUiContext is false, wait for aeCore.UiContext before touching data. The same
            // wait runs again in finally.
            if (aeCore.IsOnUiContext == false)
                await aeCore.UiContext;
            try
            {
                try
                {
                    // The scope's Ae5j2z8g8j is handed to CheckCompatibilityAsync. The using block
                    // disposes the scope on every exit, including the early returns.
                    using (CancellationScope aeConnection = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                    {
                        if (tag.Equals(aeCore.g[1141]))
                        {
                            // A null or empty selection returns from inside the try, so the
                            // finally block still resets IsBusy.
                            if (highlightedDimensions == null)
                                return;
                            List<string> aeIds = highlightedDimensions.ToList();
                            if (aeIds.Count == 0)
                                return;
                            var aeCurrentItems = Ae5qVK.GetDataList();
                            var aeItemsList = new List<AeqxJZ>();
                            // A null data list leaves aeItemsList empty, so nothing is removed.
                            if (aeCurrentItems != null)
                                aeItemsList = aeCurrentItems.ToList();
                            var aeItemsToRemove = new List<AeqxJZ>();
                            foreach (var aeItem in aeItemsList)
                            {
                                // Items are matched by Id against the highlighted ids. For
                                // example, ids {"a","c"} over items a, b and c remove a and c and
                                // keep b.
                                if (aeIds.Contains(aeItem.Id))
                                    aeItemsToRemove.Add(aeItem);
                            }
                            // The list is reloaded only when something was removed, but CheckCompatibilityAsync and
                            // RebuildSortFieldsAsync run either way.
                            if (aeItemsToRemove.Count > 0)
                            {
                                await Ae5qVK.RemoveItemAsync(aeItemsToRemove);
                                // If the reload returns null, AeQGB is left as it was rather than
                                // emptied.
                                IEnumerable<AeqxJZ>? aeItems = await GetReportDimensions();
                                if (aeItems != null)
                                {
                                    AeQGB.Clear();
                                    foreach (var aeItem in aeItems)
                                        AeQGB.Add(aeItem);
                                }
                            }
                            await CheckCompatibilityAsync(aeConnection.Ae5j2z8g8j);
                            await RebuildSortFieldsAsync();
                        }
                        else if (tag.Equals(aeCore.g[1142]))
                        {
                            // Same flow as the branch above, applied to the highlightedMetrics selection,
                            // Ae5jXb and AeX3zv.
                            if (highlightedMetrics == null)
                                return;
                            List<string> aeIds = highlightedMetrics.ToList();
                            if (aeIds.Count == 0)
                                return;
                            var aeCurrentItems = Ae5jXb.GetDataList();
                            var aeItemsList = new List<AeqxJZ>();
                            if (aeCurrentItems != null)
                                aeItemsList = aeCurrentItems.ToList();
                            var aeItemsToRemove = new List<AeqxJZ>();
                            foreach (var aeItem in aeItemsList)
                            {
                                if (aeIds.Contains(aeItem.Id))
                                    aeItemsToRemove.Add(aeItem);
                            }
                            if (aeItemsToRemove.Count > 0)
                            {
                                await Ae5jXb.RemoveItemAsync(aeItemsToRemove);
                                IEnumerable<AeqxJZ>? aeItems = await GetReportMetrics();
                                if (aeItems != null)
                                {
                                    AeX3zv.Clear();
                                    foreach (var aeItem in aeItems)
                                        AeX3zv.Add(aeItem);
                                }
                            }
                            await CheckCompatibilityAsync(aeConnection.Ae5j2z8g8j);
                            await RebuildSortFieldsAsync();
                        }
                        else if (tag.Equals(aeCore.g[1143]))
                        {
                            // This branch changes no data. It replaces expandedIndices with a
                            // one-element array holding index 8.
                            expandedIndices = new[] { 8 };
                        }
                    }
                }
                catch (Exception aeEx)
                {
                    // The error replaces the status text only when some text was already present.
                    if (Ae5y6kz != null)
                        Ae5y6kz = "!Exception " + aeEx?.Message;
                }
            }
            finally
            {
                // UI state is changed only after returning to aeCore.UiContext, whether the try
                // block finished normally, returned early or threw.
                if (aeCore.IsOnUiContext == false)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Unlike OnFieldsButton, this handler has no IsBusy guard. When the metric choices are
        /// empty, it first loads them and then adds the selected metric if it is new.
        /// </summary>
        async Task OnMetricDropDownClosed(ClosedEventArgs args)
        {
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            // Metadata is fetched only while metricChoices has no entries.
            // Connector.LoadedProperty is set before LoadMetadata is called with AeQVZ9y and
            // AegZ1x, and RebuildFieldChoices runs afterwards to refill the choices.
            if (metricChoices.Count == 0)
            {
                using (CancellationScope aeConnection = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                {
                    Connector.LoadedProperty = aeCore.g[258];
                    string aeIdStr = await Connector.Current.LoadMetadata(AeQVZ9y, AegZ1x, aeConnection.Ae5j2z8g8j);
                    RebuildFieldChoices();
                }
            }
            if (aeCore.IsOnUiContext == false)
                await aeCore.UiContext;
            try
            {
                try
                {
                    // AeQ2z is read once. When it is null, nothing is added and only the finally
                    // block runs.
                    AeqxJZ aeSelected = AeQ2z;
                    if (aeSelected != null)
                    {
                        using (CancellationScope aeConnection = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                        {
                            List<AeqxJZ> aeCurrentItems = await GetReportMetrics();
                            bool aeExists = false;
                            // This is a duplicate check by Id against the current metrics. For
                            // example, picking Id "m2" when the list holds m1 and m2 sets aeExists
                            // and adds nothing.
                            foreach (var aeItem in aeCurrentItems)
                            {
                                if (aeItem.Id == aeSelected.Id)
                                {
                                    aeExists = true;
                                    break;
                                }
                            }
                            if (!aeExists)
                            {
                                await Ae5jXb.AddItemsAsync(new[] { aeSelected });
                                // Reloads from GetReportMetrics after adding rather than appending locally, so
                                // AeX3zv matches the stored list.
                                IEnumerable<AeqxJZ>? aeItems = await GetReportMetrics();
                                if (aeItems != null)
                                {
                                    AeX3zv.Clear();
                                    foreach (var aeItem in aeItems)
                                        AeX3zv.Add(aeItem);
                                }
                            }
                            // Compatibility and sort fields are rebuilt even when the metric was
                            // already present.
                            await CheckCompatibilityAsync(aeConnection.Ae5j2z8g8j);
                            await RebuildSortFieldsAsync();
                            // After handling, the dropdown's selection is cleared whenever a
                            // reference to it exists.
                            if (metricDropDown != null)
                                await metricDropDown.ClearAsync();
                        }
                    }
                }
                catch (Exception aeEx)
                {
                    if (Ae5y6kz != null)
                        Ae5y6kz = "!Exception " + aeEx?.Message;
                }
            }
            finally
            {
                if (aeCore.IsOnUiContext == false)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// The raw value is stored in AebB2b and AegZ1x, and Ae9jXV is reset. This handler never
        /// sets IsBusy to true, but its finally block clears it.
        /// </summary>
        async Task OnPropertyValueChanged(string args)
        {
            try
            {
                try
                {
                    using (CancellationScope aeConnection = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                    {
                        string aeValue = args;
                        AebB2b = aeValue;
                        Ae9jXV = null;
                        AegZ1x = aeValue;
                        // For a null or empty value, Ae5jWx and Aeqz8zX keep their previous
                        // contents.
                        if (!string.IsNullOrEmpty(AegZ1x))
                        {
                            Ae5jWx = null;
                            // The value is split at the first dot only. "123.456" sets Aeqz8zX to
                            // "123" and AegZ1x to "456", while "a.b.c" gives "a" and "b.c". A
                            // value with no dot leaves Aeqz8zX as it was.
                            if (AegZ1x.Contains('.'))
                            {
                                Aeqz8zX = AegZ1x.Substring(0, AegZ1x.IndexOf('.'));
                                AegZ1x = AegZ1x.Substring(AegZ1x.IndexOf('.') + 1);
                            }
                        }
                    }
                }
                catch (Exception aeEx)
                {
                    if (Ae5y6kz != null)
                        Ae5y6kz = "!Exception " + aeEx?.Message;
                }
            }
            finally
            {
                if (aeCore.IsOnUiContext == false)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }
    }
}
