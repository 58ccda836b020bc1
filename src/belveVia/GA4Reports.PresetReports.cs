/*
 * Applies a preset report to the GA4Reports component, with the value of AeQ7bX9k picking one
 * branch of a long comparison chain. That branch sets the dimension and metric names
 * (comma-separated), three option values and any facet or metric filters. Each name is looked up
 * in Connector.Metadata to build AeqxJZ items, which go both into plain lists (AeQGB, AeX3zv,
 * AeQ5b2y) and into the list controls that exist. Date settings are then overwritten, the three
 * filter controls are reset and their lists rebuilt, and CheckCompatibilityAsync runs last. IsBusy
 * is set around the whole run and is cleared in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PririTia.belveVia
{
    public partial class GA4Reports
    {
        /// <summary>
        /// Reads AeQ7bX9k and description and writes many component fields, so it should run only
        /// on the component's own context. It returns nothing: failures show up only as a message
        /// in Ae5y6kz.
        /// </summary>
        private async Task ApplyPresetReportAsync()
        {
            // The yield comes before the IsBusy check, so the caller's event handler finishes
            // first. A call made while another load is still running sees IsBusy set and returns
            // without changing anything.
            await Task.Delay(1);
            if (IsBusy) return;
            // Ae5y6kz starts as description. The catch below writes its error text here only when
            // this value is not null.
            Ae5y6kz = description;
            IsBusy = true;
            // Marshals the re-render onto the component's context so the busy state is drawn. The
            // short delay after it lets that render finish before the heavier list work starts.
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);

            // The outer try exists only for its finally. The inner catch swallows every exception,
            // so IsBusy is cleared on both success and failure.
            try
            {
                try
                {
                    // The scope is disposed when the inner try block ends. Its Ae5j2z8g8j value is
                    // passed only to CheckCompatibilityAsync, at the end.
                    using var reportScope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);
                    // These five values are the defaults. They are kept when AeQ7bX9k matches the
                    // g[1046] branch, which is empty, and also when it matches no branch at all,
                    // because the chain has no final else.
                    var dimensionNames = aeCore.g[116];
                    var metricNames = aeCore.g[1086];
                    var viewOption = aeCore.g[942];
                    var valueOption = aeCore.g[126];
                    var orderOption = aeCore.g[104];
                    // Each list may be filled by the chosen branch. segmentFilters is filled by no
                    // branch, so the segment control is always reset to an empty selection.
                    var facetFilters = new List<string>(); var segmentFilters = new List<string>();
                    var metricFilters = new List<string>();
                    // Comparison is plain string equality and the first match wins. For example, a
                    // value equal to g[1059] sets dimensions to g[1096], metrics to g[1098] and
                    // adds two metric filters, while the facet filters stay empty.
                    if (AeQ7bX9k == aeCore.g[1046])
                    {

                    }
                    else if (AeQ7bX9k == aeCore.g[1048])
                    {
                        dimensionNames = aeCore.g[1087];
                        metricNames = aeCore.g[1088];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1050])
                    {
                        dimensionNames = aeCore.g[1089];
                        metricNames = aeCore.g[1088];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1051])
                    {
                        dimensionNames = aeCore.g[1090];
                        metricNames = aeCore.g[1088];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1052])
                    {
                        dimensionNames = aeCore.g[1091];
                        metricNames = aeCore.g[1088];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1053])
                    {
                        dimensionNames = aeCore.g[1092];
                        metricNames = aeCore.g[1093];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1055])
                    {
                        dimensionNames = aeCore.g[1094];
                        metricNames = aeCore.g[1093];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1056])
                    {
                        dimensionNames = aeCore.g[1095];
                        metricNames = aeCore.g[1093];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1057])
                    {
                        dimensionNames = aeCore.g[1096];
                        metricNames = aeCore.g[1097];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1059])
                    {
                        dimensionNames = aeCore.g[1096];
                        metricNames = aeCore.g[1098];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                        metricFilters.Add(aeCore.g[1099]);
                        metricFilters.Add(aeCore.g[1100]);

                    }
                    else if (AeQ7bX9k == aeCore.g[1060])
                    {
                        dimensionNames = aeCore.g[1101];
                        metricNames = aeCore.g[1102];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1061])
                    {
                        dimensionNames = aeCore.g[1103];
                        metricNames = aeCore.g[1102];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1062])
                    {
                        dimensionNames = aeCore.g[1104];
                        metricNames = aeCore.g[1105];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1063])
                    {
                        dimensionNames = aeCore.g[1106];
                        metricNames = aeCore.g[1107];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1065])
                    {
                        dimensionNames = aeCore.g[1108];
                        metricNames = aeCore.g[1107];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1066])
                    {
                        dimensionNames = aeCore.g[1109];
                        metricNames = aeCore.g[1107];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1067])
                    {
                        dimensionNames = aeCore.g[1110];
                        metricNames = aeCore.g[1111];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1068])
                    {
                        dimensionNames = aeCore.g[1112];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1070])
                    {
                        dimensionNames = aeCore.g[1114];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];

                    }
                    else if (AeQ7bX9k == aeCore.g[1071])
                    {
                        dimensionNames = aeCore.g[1115];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];

                    }
                    else if (AeQ7bX9k == aeCore.g[1072])
                    {
                        dimensionNames = aeCore.g[1116];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];

                    }
                    else if (AeQ7bX9k == aeCore.g[1073])
                    {
                        dimensionNames = aeCore.g[1117];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];

                    }
                    else if (AeQ7bX9k == aeCore.g[1074])
                    {
                        dimensionNames = aeCore.g[1118];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1075])
                    {
                        dimensionNames = aeCore.g[1119];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1077])
                    {
                        dimensionNames = aeCore.g[1120];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1078])
                    {
                        dimensionNames = aeCore.g[1121];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1079])
                    {
                        dimensionNames = aeCore.g[1122];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1080])
                    {
                        dimensionNames = aeCore.g[1123];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                    }
                    else if (AeQ7bX9k == aeCore.g[1081])
                    {
                        dimensionNames = aeCore.g[272];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                        // This branch and the last three are the only ones that add facet filters.
                        facetFilters.Add(aeCore.g[1124]);
                    }
                    else if (AeQ7bX9k == aeCore.g[1083])
                    {
                        dimensionNames = aeCore.g[1125];
                        metricNames = aeCore.g[1113];
                        // Only this branch and the next one change all three options away from
                        // g[940], g[126] and g[104].
                        viewOption = aeCore.g[924];
                        valueOption = aeCore.g[127];
                        orderOption = aeCore.g[110];
                        facetFilters.Add(aeCore.g[1126]);
                        facetFilters.Add(aeCore.g[1127]);
                    }
                    else if (AeQ7bX9k == aeCore.g[1084])
                    {
                        dimensionNames = aeCore.g[1128];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[924];
                        valueOption = aeCore.g[128];
                        orderOption = aeCore.g[112];
                        facetFilters.Add(aeCore.g[1126]);
                        facetFilters.Add(aeCore.g[1129]);
                    }
                    else if (AeQ7bX9k == aeCore.g[1085])
                    {
                        dimensionNames = aeCore.g[1130];
                        metricNames = aeCore.g[1113];
                        viewOption = aeCore.g[940];
                        valueOption = aeCore.g[126];
                        orderOption = aeCore.g[104];
                        facetFilters.Add(aeCore.g[1131]);
                        facetFilters.Add(aeCore.g[1132]);
                    }

                    // AeQ5b2y is cleared here and then receives the dimension items first and the
                    // metric items second. Its order is therefore dimensions followed by metrics.
                    AeQ5b2y.Clear();

                    var dimensionItems = new List<AeqxJZ>();

                    // add dimensions
                    if (!string.IsNullOrEmpty(dimensionNames))
                    {
                        // Empty segments are dropped, so "a,,b" gives two names. Spaces are not
                        // trimmed, so " b" is looked up with its leading space. Duplicate names
                        // are kept and produce duplicate items.
                        var names = dimensionNames.Split(',', StringSplitOptions.RemoveEmptyEntries);
                        foreach (var i in names)
                        {
                            var found = false;
                            // A name found in Metadata takes its ApiName, DisplayName and Category
                            // from that entry. A name not found is added with itself as both id
                            // and display name and with g[993] as its category, so the report
                            // still lists it.
                            if (Connector.Metadata.ContainsKey(i))
                            {
                                var field = Connector.Metadata[i];
                                found = true;
                                dimensionItems.Add(new AeqxJZ(field.ApiName, field.DisplayName, field.Category));
                                field = null;
                            }

                            if (!found)
                            {
                                dimensionItems.Add(new AeqxJZ(i, i, aeCore.g[993]));
                            }
                        }
                    }

                    // AeQGB is rebuilt from the resolved items with id and name only. The category
                    // is not carried over.
                    AeQGB.Clear();
                    foreach (var i in dimensionItems)
                        AeQGB.Add(new AeqxJZ(i.Id, i.Name));

                    
                    // The dimension control may not exist yet; in that case only the plain lists
                    // are updated. When it does exist, everything it currently holds is removed
                    // before the new items are added, so earlier selections never mix with the
                    // preset's.
                    if (Ae5qVK is not null) { 
                        var current = Ae5qVK.GetDataList(); if (current != null) await Ae5qVK.RemoveItemAsync(current); 
                        // When the preset has no dimensions, the control is left empty after the
                        // removal above.
                        if (dimensionItems.Count > 0)
                            await Ae5qVK.AddItemsAsync(dimensionItems);
                        current = null;
                    }
                    foreach (var i in dimensionItems)
                        AeQ5b2y.Add(new AeqxJZ(i.Id, i.Name)); //shared collection does not work well with blazor re-render
                    dimensionItems = null;

                    var metricItems = new List<AeqxJZ>();
                    // add metrics
                    if (!string.IsNullOrEmpty(metricNames))
                    {
                        var names = metricNames.Split(',', StringSplitOptions.RemoveEmptyEntries);
                        foreach (var i in names)
                        {
                            // A metric name containing any of these four substrings skips the
                            // Metadata lookup. It is added as-is with the g[993] category, the
                            // same shape as an unknown name.
                            if (i.Contains(aeCore.g[54]) || i.Contains(aeCore.g[335]) || i.Contains(aeCore.g[538])
                                || i.Contains(aeCore.g[58]))
                            {
                                metricItems.Add(new AeqxJZ(i, i, aeCore.g[993]));
                            }
                            else
                            {
                                var found = false;
                                if (Connector.Metadata.ContainsKey(i))
                                {
                                    var field = Connector.Metadata[i];
                                    found = true;
                                    metricItems.Add(new AeqxJZ(field.ApiName, field.DisplayName, field.Category));
                                    field = null;
                                }

                                if (!found)
                                {
                                    metricItems.Add(new AeqxJZ(i, i, aeCore.g[993]));
                                }
                            }
                        }
                    }

                    // AeX3zv holds only metrics, while AeQ5b2y, filled after the metric control is
                    // updated, holds dimensions and metrics together.
                    AeX3zv.Clear();
                    foreach (var i in metricItems)
                        AeX3zv.Add(new AeqxJZ(i.Id, i.Name)); //shared collection does not work well with blazor re-render
                        
                    
                    // Same reset-then-add pattern as the dimension control. A null existing list
                    // skips the removal, but the add still runs.
                    if (Ae5jXb != null) {
                        var existing = Ae5jXb.GetDataList(); if (existing != null) await Ae5jXb.RemoveItemAsync(existing); 
                        if (metricItems.Count > 0)
                            await Ae5jXb.AddItemsAsync(metricItems);
                        existing = null;
                    }
                    foreach (var i in metricItems)
                        AeQ5b2y.Add(new AeqxJZ(i.Id, i.Name)); //shared collection does not work well with blazor re-render
                    metricItems = null;

                    // These assignments overwrite the date settings on every run, whichever branch
                    // matched. viewOption goes to durationCount, valueOption to durationUnit, and
                    // orderOption to endOf.
                    dateTabIndex = 1;
                    AeQW9b = false;
                    AeQQ6q = true;
                    durationCount = viewOption;
                    durationUnit = valueOption;
                    AeJKB = true;
                    // AeWwK is always set to g[118], whichever preset was chosen.
                    AeWwK = aeCore.g[118];
                    endOf = orderOption;

                    // set facet filter selection

                    if (Ae1k2qg == null)
                    {
                        // When the facet control is absent, AevZY is filled directly from the
                        // preset's facet filters.
                        AevZY.Clear();
                        foreach (var i in facetFilters)
                            AevZY.Add(i);
                    }
                    else
                    {
                        // When the control is present, its items are replaced by the preset's
                        // filters, and AevZY is then rebuilt from what GetSortRules returns. If
                        // that call returns null, AevZY keeps its previous contents and is not
                        // cleared.
                        var existing = Ae1k2qg.GetDataList(); if (existing != null) await Ae1k2qg.RemoveItemAsync(existing);

                        await Ae1k2qg.AddItemsAsync(facetFilters);

                        var facetValues = await GetSortRules(); if (facetValues != null)
                        {
                            AevZY.Clear();
                            foreach (var i in facetValues)
                                AevZY.Add(i);
                        }
                        existing = null;
                        facetValues = null;
                    }

                    // set facet filter selection

                    if (AejZY == null)
                    {
                        // The segment control follows the same pattern with AejbV, but
                        // segmentFilters is always empty here. Without the control, AejbV simply
                        // ends up empty.
                        AejbV.Clear();
                        foreach (var i in segmentFilters)
                            AejbV.Add(i);
                    }
                    else
                    {

                        var existing = AejZY.GetDataList(); if (existing != null) await AejZY.RemoveItemAsync(existing);
                        await AejZY.AddItemsAsync(segmentFilters);

                        // AejbV is replaced only when GetDimensionFilters returns a non-null
                        // sequence. Otherwise the old values remain even though the control was
                        // just emptied.
                        var segmentValues = await GetDimensionFilters(); if (segmentValues != null)
                        {
                            AejbV.Clear();
                            foreach (var i in segmentValues)
                                AejbV.Add(i);
                        }
                        existing = null;
                        segmentValues = null;
                    }

                    if (AeJZ8w == null)
                    {
                        // The metric filter list behaves the same way: it is filled directly when
                        // AeJZ8w is absent, and otherwise refilled from GetMetricFilters.
                        Ae4jbb.Clear();
                        foreach (var i in metricFilters)
                            Ae4jbb.Add(i);
                    }
                    else
                    {
                        // Only the g[1059] branch puts anything into metricFilters, so for every
                        // other preset this control ends up empty.
                        var existing = AeJZ8w.GetDataList(); if (existing != null) await AeJZ8w.RemoveItemAsync(existing);
                        await AeJZ8w.AddItemsAsync(metricFilters);

                        var metricFilterValues = await GetMetricFilters(); if (metricFilterValues != null)
                        {
                            Ae4jbb.Clear();
                            foreach (var i in metricFilterValues)
                                Ae4jbb.Add(i);
                        }
                        existing = null;
                        metricFilterValues = null;
                    }

                    // This runs after every selection and filter list has been updated, so the
                    // check sees the new preset's state. It gets the scope's Ae5j2z8g8j, which
                    // ties it to the scope created above.
                    await CheckCompatibilityAsync(reportScope.Ae5j2z8g8j);

                    // Collection-expression syntax sets expandedIndices to a single-element list
                    // holding 2. This happens only when no exception was thrown.
                    expandedIndices = [2];
                }
                catch (Exception ex)
                {
                    // The message prefix marks the text as an error; the exception itself is not
                    // rethrown or logged.
                    if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message;  
                }
            }
            finally
            {
                // Before the busy flag is cleared, the load waits on a core task unless the
                // IsOnUiContext flag is already set.
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                // Runs on both success and failure. A call that was turned away by the IsBusy
                // check above never reaches this point.
                IsBusy = false;
                // StateHasChanged is called directly rather than through InvokeAsync, which relies
                // on the wait above having put execution back on the UI context.
                StateHasChanged();
            }
        }
    }
}
