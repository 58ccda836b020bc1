/*
 * Gathers the selected dimensions, metrics and filters of this GA4Reports component and sends them
 * to Connector.Current.CheckCompatibility, keeping the reply in ReportResult. Metric ids are split
 * into operand parts. Each filter list is parsed from delimited strings into JSON text for a
 * dimensionFilter or metricFilter key. Consecutive filters joined by AND form one group, an OR
 * prefix starts a new group, and several groups are wrapped in an orGroup. ReportResult is cleared
 * first and set only when the reply does not start with '!', after which RebuildFieldChoices runs.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace PririTia.belveVia
{
    public partial class GA4Reports : ComponentBase
    {
        /// <summary>
        /// Takes the caller's token source so the connector calls can be cancelled; a source that
        /// is already cancelled makes the method return before ReportResult is cleared.
        /// </summary>
        private async Task CheckCompatibilityAsync(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            // Cleared before any await, so a failed or cancelled check leaves no earlier result in
            // place.
            this.ReportResult = null;

            var endpointProperty = await Connector.Current.LoadMetadata(this.ConnectorToken, this.ConnectorAccount, cts);

            // A leading '!' marks an error text from the connector; it is kept in EndpointError
            // and the check still goes on.
            if (endpointProperty != null && endpointProperty.StartsWith('!')) this.EndpointError = endpointProperty;

            // The rest of the method runs on aeCore.UiContext, where the component's selection
            // state is read; the await is skipped when already there.
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;

            var dimensionIds = new List<string>();

            // The SelectedProperty value is skipped when it equals that entry in aeCore.Strings.
            // The dimensions returned by GetReportDimensions are always added after it.
            if (this.SelectedProperty != aeCore.Strings[787]) dimensionIds.Add(this.SelectedProperty);

            var dimensionItems = await this.GetReportDimensions();

            foreach (var dimension in dimensionItems)
            {
                dimensionIds.Add(dimension.Id);
            }

            var metricIds = new List<string>();

            // The operator characters used to split metric ids into operands.
            var dimSplit = new char[] { '/', '-', '*', '+' };

            var metricItems = await this.GetReportMetrics();

            foreach (var metric in metricItems)
            {

                // A metric Id such as "a/b" is split on / - * +, so each part becomes its own
                // metric. A null Id makes operands null, and the loop below then throws.
                var operands = metric.Id?.Split(dimSplit);

                foreach (var operand in operands)
                {
                    // Duplicate parts across the selected metrics are kept once, in first-seen
                    // order.
                    if (!metricIds.Contains(operand)) metricIds.Add(operand);
                }
            }

            // Stays null when no dimension filter is selected, so the connector then gets null
            // rather than an empty fragment.
            string dimensionFilters = null;
            var ga4DimensionFilters = await this.GetDimensionFilters();

            // Each filter string has the form prefix, key, separator, match type, separator,
            // value, where the prefix is OR, OR2, AND or nothing and the separator is
            // aeCore.Strings[471].
            if (ga4DimensionFilters.Count > 0)
            {
                StringBuilder dimFilterExpressions = new StringBuilder();

                try
                {

                    List<string> orGroups = new();
                    List<string> andGroups = new();

                    // Expressions of the group being built; it is closed into one of the lists
                    // when an OR filter arrives, and again after the loop.
                    string andGroup = null;

                    // True once the current group holds more than one expression; decides whether
                    // the closed group goes to orGroups (wrapped later in an andGroup) or to
                    // andGroups (emitted bare).
                    bool convertedAndToOr = false;
                    bool andInvoked = false;



                    foreach (string filter in ga4DimensionFilters)
                    {
                        // Marker text around the filter is replaced with aeCore.Strings[116]
                        // before parsing.
                        var dimFilt = filter.Replace("» ", aeCore.Strings[116]).Replace(" †", aeCore.Strings[116]);

                        // Reset for each filter; only an OR or OR2 prefix sets it, and that makes
                        // the filter start a new group.
                        andInvoked = false;

                        bool caseSensitive = false;
                        bool not = false;

                        if (dimFilt.StartsWith(this.OR))
                        {
                            andInvoked = true;
                            dimFilt = dimFilt.Substring(this.OR.Length);
                        }
                        else if (dimFilt.StartsWith(this.OR2))
                        {
                            andInvoked = true;
                            dimFilt = dimFilt.Substring(this.OR2.Length);
                        }
                        else if (dimFilt.StartsWith(this.AND))
                        {
                            dimFilt = dimFilt.Substring(this.AND.Length);
                        }

                        // The key ends at the first separator; if none is present, IndexOf returns
                        // -1, Substring throws, and the catch below leaves the dimension fragment
                        // empty.
                        var dimFiltKey = dimFilt.Substring(0, dimFilt.IndexOf(aeCore.Strings[471]));

                        // The + 1 skips one character past the separator.
                        var dimFiltRight = dimFilt.Substring(dimFilt.IndexOf(aeCore.Strings[471]) + 1);

                        var dimFiltMatchType = dimFiltRight.Substring(0, dimFiltRight.IndexOf(aeCore.Strings[471]));

                        // The suffix is checked before the NOT prefix; Replace removes every
                        // occurrence of it in the match type, not just the one at the end.
                        if (dimFiltMatchType.EndsWith(this.CaseSensitiveSuffix))
                        {
                            caseSensitive = true;
                            dimFiltMatchType = dimFiltMatchType.Replace(this.CaseSensitiveSuffix, string.Empty);
                        }
                        if (dimFiltMatchType.StartsWith(this.NOT))
                        {
                            not = true;
                            dimFiltMatchType = dimFiltMatchType.Replace(this.NOT, string.Empty);
                        }

                        // The value is everything after the second separator, so any further
                        // separators stay part of the value.
                        var dimFiltValue = dimFiltRight.Substring(dimFiltRight.IndexOf(aeCore.Strings[471]) + 1);

                        var dimFiltExpression = new StringBuilder();

                        dimFiltExpression.Append("{\"filter\":{\"fieldName\":\"");

                        dimFiltExpression.Append(dimFiltKey);

                        dimFiltExpression.Append("\",\"stringFilter\":{\"matchType\":\"");

                        dimFiltExpression.Append(dimFiltMatchType);

                        dimFiltExpression.Append("\",\"value\":\"");

                        // The value is escaped as JSON string text, so a quote or backslash in it
                        // stays part of the value.
                        dimFiltExpression.Append(System.Text.Json.JsonEncodedText.Encode(dimFiltValue).Value);

                        dimFiltExpression.Append("\",\"caseSensitive\":");

                        // bool.ToString gives "True" or "False"; lowering it gives the JSON
                        // literals true and false.
                        dimFiltExpression.Append(caseSensitive.ToString().ToLower());

                        dimFiltExpression.Append(aeCore.Strings[473]);

                        // The finished expression is wrapped: a notExpression key is inserted at
                        // the front and aeCore.Strings[474] is appended after it.
                        if (not)
                        {
                            dimFiltExpression.Append(aeCore.Strings[474]);
                            dimFiltExpression.Insert(0, "{\"notExpression\":");
                        }

                        // The first filter always opens a group, even when it carries an OR
                        // prefix.
                        if (string.IsNullOrEmpty(andGroup))
                        {
                            andGroup = dimFiltExpression.ToString();
                        }
                        else if (andInvoked)
                        {
                            // Example: filters A, AND B, OR C. A opens the group, and B joins it
                            // and sets convertedAndToOr. C then closes "A<joiner>B" into orGroups
                            // and starts a group of its own, which goes to andGroups after the
                            // loop.
                            if (convertedAndToOr) orGroups.Add(andGroup);
                            else andGroups.Add(andGroup);

                            andGroup = dimFiltExpression.ToString();
                            convertedAndToOr = false;
                        }
                        else
                        {
                            convertedAndToOr = true;
                            // AND-prefixed and unprefixed filters join the open group with the
                            // joiner aeCore.Strings[475].
                            andGroup = andGroup + aeCore.Strings[475] + dimFiltExpression.ToString();
                        }
                    }

                    // Closes the last open group, which the loop itself never closes.
                    if (!string.IsNullOrEmpty(andGroup))
                    {
                        if (convertedAndToOr) orGroups.Add(andGroup);
                        else andGroups.Add(andGroup);
                    }

                    // With two or more groups an outer orGroup is built. All multi-expression
                    // groups are written before all single ones, whatever their input order. For
                    // the A, AND B, OR C example the list is the andGroup of A and B, then C.
                    if (orGroups.Count + andGroups.Count > 1)
                    {
                        dimFilterExpressions.Append("\"dimensionFilter\":");

                        dimFilterExpressions.Append("{\"orGroup\":{\"expressions\":[");

                        var firstItemPassed = false;

                        foreach (var orGroup in orGroups)
                        {
                            if (firstItemPassed) dimFilterExpressions.Append(aeCore.Strings[475]);

                            firstItemPassed = true;

                            dimFilterExpressions.Append("{\"andGroup\":{\"expressions\":[");

                            dimFilterExpressions.Append(orGroup);

                            dimFilterExpressions.Append(aeCore.Strings[476]);
                        }

                        foreach (var andGroupItem in andGroups)
                        {
                            if (firstItemPassed) dimFilterExpressions.Append(aeCore.Strings[475]);

                            firstItemPassed = true;

                            dimFilterExpressions.Append(andGroupItem);
                        }

                        dimFilterExpressions.Append(aeCore.Strings[476]);
                    }
                    else if (orGroups.Count == 1)
                    {
                        dimFilterExpressions.Append("\"dimensionFilter\":");

                        dimFilterExpressions.Append("{\"andGroup\":{\"expressions\":[");

                        dimFilterExpressions.Append(orGroups[0]);

                        dimFilterExpressions.Append(aeCore.Strings[476]);
                    }
                    else if (andGroups.Count == 1)
                    {
                        dimFilterExpressions.Append("\"dimensionFilter\":");

                        dimFilterExpressions.Append(andGroups[0]);
                    }

                }
                catch
                {

                }

                // If parsing threw, this is an empty string rather than null, since nothing is
                // appended before the loop finishes.
                dimensionFilters = dimFilterExpressions.ToString();

            }

            string metricFilters = null;
            var ga4MetricFilters = await this.GetMetricFilters();

            // Same parsing and grouping as for dimensions, but with a numericFilter, no
            // case-sensitivity suffix, and the comparison operation in place of the match type.
            if (ga4MetricFilters.Count > 0)
            {
                StringBuilder metricFilterExpressions = new StringBuilder();

                try
                {

                    List<string> orGroups = new();
                    List<string> andGroups = new();

                    string andGroup = null;

                    bool convertedAndToOr = false;
                    bool andInvoked = false;



                    foreach (string filter in ga4MetricFilters)
                    {
                        var metricFilt = filter.Replace("» ", aeCore.Strings[116]).Replace(" †", aeCore.Strings[116]);

                        andInvoked = false;

                        bool not = false;

                        if (metricFilt.StartsWith(this.OR))
                        {
                            andInvoked = true;
                            metricFilt = metricFilt.Substring(this.OR.Length);
                        }
                        else if (metricFilt.StartsWith(this.OR2))
                        {
                            andInvoked = true;
                            metricFilt = metricFilt.Substring(this.OR2.Length);
                        }
                        else if (metricFilt.StartsWith(this.AND))
                        {
                            metricFilt = metricFilt.Substring(this.AND.Length);
                        }

                        var metricFiltKey = metricFilt.Substring(0, metricFilt.IndexOf(aeCore.Strings[471]));

                        var metricFiltRight = metricFilt.Substring(metricFilt.IndexOf(aeCore.Strings[471]) + 1);

                        var metricFiltComparison = metricFiltRight.Substring(0, metricFiltRight.IndexOf(aeCore.Strings[471]));

                        if (metricFiltComparison.StartsWith(this.NOT))
                        {
                            not = true;
                            metricFiltComparison = metricFiltComparison.Replace(this.NOT, string.Empty);
                        }

                        var metricFiltValue = metricFiltRight.Substring(metricFiltRight.IndexOf(aeCore.Strings[471]) + 1);

                        var metricFiltExpression = new StringBuilder();

                        metricFiltExpression.Append("{\"filter\":{\"fieldName\":\"");

                        metricFiltExpression.Append(metricFiltKey);

                        metricFiltExpression.Append("\",\"numericFilter\":{\"operation\":\"");

                        metricFiltExpression.Append(metricFiltComparison);

                        metricFiltExpression.Append("\",\"value\":{\"doubleValue\":");

                        // The value is appended as is, without quotes or escaping, as the number
                        // for doubleValue.
                        metricFiltExpression.Append(metricFiltValue);

                        // Here aeCore.Strings[474] precedes aeCore.Strings[473]; the dimension
                        // expression appends only the latter after its value.
                        metricFiltExpression.Append(aeCore.Strings[474]);

                        metricFiltExpression.Append(aeCore.Strings[473]);

                        if (not)
                        {
                            metricFiltExpression.Append(aeCore.Strings[474]);
                            metricFiltExpression.Insert(0, "{\"notExpression\":");
                        }

                        if (string.IsNullOrEmpty(andGroup))
                        {
                            andGroup = metricFiltExpression.ToString();
                        }
                        else if (andInvoked)
                        {
                            if (convertedAndToOr) orGroups.Add(andGroup);
                            else andGroups.Add(andGroup);

                            andGroup = metricFiltExpression.ToString();
                            convertedAndToOr = false;
                        }
                        else
                        {
                            convertedAndToOr = true;
                            andGroup = andGroup + aeCore.Strings[475] + metricFiltExpression.ToString();
                        }
                    }

                    if (!string.IsNullOrEmpty(andGroup))
                    {
                        if (convertedAndToOr) orGroups.Add(andGroup);
                        else andGroups.Add(andGroup);
                    }

                    // Output layout and group ordering match the dimension branch, under the
                    // metricFilter key.
                    if (orGroups.Count + andGroups.Count > 1)
                    {
                        metricFilterExpressions.Append("\"metricFilter\":");

                        metricFilterExpressions.Append("{\"orGroup\":{\"expressions\":[");

                        var firstItemPassed = false;

                        foreach (var orGroup in orGroups)
                        {
                            if (firstItemPassed) metricFilterExpressions.Append(aeCore.Strings[475]);

                            firstItemPassed = true;

                            metricFilterExpressions.Append("{\"andGroup\":{\"expressions\":[");

                            metricFilterExpressions.Append(orGroup);

                            metricFilterExpressions.Append(aeCore.Strings[476]);
                        }

                        foreach (var andGroupItem in andGroups)
                        {
                            if (firstItemPassed) metricFilterExpressions.Append(aeCore.Strings[475]);

                            firstItemPassed = true;

                            metricFilterExpressions.Append(andGroupItem);
                        }

                        metricFilterExpressions.Append(aeCore.Strings[476]);
                    }
                    else if (orGroups.Count == 1)
                    {
                        metricFilterExpressions.Append("\"metricFilter\":");

                        metricFilterExpressions.Append("{\"andGroup\":{\"expressions\":[");

                        metricFilterExpressions.Append(orGroups[0]);

                        metricFilterExpressions.Append(aeCore.Strings[476]);
                    }
                    else if (andGroups.Count == 1)
                    {
                        metricFilterExpressions.Append("\"metricFilter\":");

                        metricFilterExpressions.Append(andGroups[0]);
                    }

                }
                catch
                {

                }

                // As with dimensions, a parse failure leaves an empty string here rather than
                // null.
                metricFilters = metricFilterExpressions.ToString();

            }

            // Filters arrive as null when none are selected, or as an empty string when parsing
            // failed; either id list may be empty.
            string result = await Connector.Current.CheckCompatibility(this.ConnectorToken, this.ConnectorAccount, dimensionIds, metricIds, dimensionFilters, metricFilters, cts);

            // A reply starting with '!' is treated as an error, like the metadata reply, and
            // leaves ReportResult null from the start of the method.
            if (!string.IsNullOrEmpty(result) && !result.StartsWith('!'))
            {
                this.ReportResult = result;
                // Runs only after a new result has been stored.
                this.RebuildFieldChoices();
            }
        }
    }
}
