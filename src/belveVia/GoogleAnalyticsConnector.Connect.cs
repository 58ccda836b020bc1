/*
 * Runs Analytics Data API reports for the connector. RunQuery reads its options from the static
 * Engine, resolves the account and properties, turns filter lists into request JSON, and works out
 * the main and comparison date ranges. Each range is cut into slices by the date grouping and sent
 * by RunReport under a 16-task semaphore and the shared Throttle gap; each slice's pages land by
 * slice index in the concurrent results dictionary. The slices are then joined, annotated, merged
 * with the comparison period, renamed from metadata and mappings, and returned. LoadAccounts and
 * LoadMetadata must run before the name lookups that read accounts and Metadata.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Aeq1qXK = PririTia.aeTable;

namespace PririTia.belveVia
{
    internal partial class Connector {

        /// <summary>
        /// Set only by the constructor that takes an Engine. The parameterless constructor leaves
        /// it alone, but Current stores the instance it creates when none exists.
        /// </summary>
        internal static Connector Instance;
        /// <summary>The last connector made, or a new one when there is none yet.</summary>
        internal static Connector Current => Instance ??= new Connector();

        #region Sorting

        /// <summary>
        /// Sorts rows by sortColumns in turn and appends table row numbers to order. subset lists
        /// the rows to sort, or is null for the whole table. Each level sorts by one column, writes
        /// rows with a unique value straight to order, and sends each run of equal values to the
        /// next level. A level past the list, or a column past the table's headers, returns without
        /// adding any rows.
        /// </summary>
        private string SortGroups(List<int> subset, Aeq1qXK table, ref List<int> order, int level, List<int> sortColumns, Dictionary<int, bool> descendingColumns) {
            if (level > sortColumns.Count - 1) return null;
            int column = sortColumns[level];
            bool descending = false;
            if (descendingColumns.ContainsKey(column)) descending = descendingColumns[column];
            if (column >= table.Headers.Count) return null;
            // Types 2 and 3 sort as numbers, and type 1 or any other type sorts as text. Type 3 is
            // read through ColumnAsNumbers.
            int type = table.ColumnType(column);
            List<int> sorted = new List<int>();
            string[] texts = new string[0];
            double?[] numbers = new double?[0];
            int kind = 0;
            if (type == 1) {
                kind = 1;
                // For the g[413] column, values equal to one of the seven keys are replaced by
                // their mapped text in the array being sorted, so this column sorts by the mapped
                // text.
                if (table.ColumnName(column) == aeCore.g[413]) {
                    Dictionary<string, string> names = new Dictionary<string, string>();
                    names.Add(aeCore.g[414], aeCore.g[258]);
                    names.Add(aeCore.g[415], aeCore.g[416]);
                    names.Add(aeCore.g[417], aeCore.g[418]);
                    names.Add(aeCore.g[419], aeCore.g[420]);
                    names.Add(aeCore.g[421], aeCore.g[422]);
                    names.Add(aeCore.g[423], aeCore.g[424]);
                    names.Add(aeCore.g[425], aeCore.g[426]);
                    if (subset == null) {
                        texts = new string[table.RowCount];
                        for (int r = 0; r < table.RowCount; r++) {
                            string text = table.Texts[column][r];
                            if (names.ContainsKey(text)) texts[r] = names[text];
                            else texts[r] = text;
                        }
                    }
                    else {
                        texts = table.Ae1xGk(column, subset);
                        for (int r = 0; r < texts.Count(); r++) {
                            string text = texts[r];
                            if (names.ContainsKey(text)) texts[r] = names[text];
                        }
                    }
                }
                else {
                    // The sort swaps entries in place, so it works on a copy of the column rather
                    // than on the table's own storage.
                    if (subset == null) texts = (string[])table.Aeg7vB(column).ToArray().Clone();
                    else texts = table.Ae1xGk(column, subset);
                }
                // texts is passed by ref and sorted in place together with the index list, so
                // afterwards texts[i] is the value of the row at sorted[i]. The run detection
                // below depends on that pairing.
                sorted = HeapSortIndexes<string>(ref texts, descending);
            }
            else if (type == 2) {
                kind = 2;
                if (subset == null) numbers = (double?[])table.Ae9yzw(column).ToArray().Clone();
                else numbers = table.AeJ9bx(column, subset);
                sorted = HeapSortIndexes<double?>(ref numbers, descending);
            }
            else if (type == 3) {
                kind = 2;
                if (subset == null) numbers = (double?[])table.ColumnAsNumbers(column).ToArray().Clone();
                else numbers = table.AeJ9bx(column, subset);
                sorted = HeapSortIndexes<double?>(ref numbers, descending);
            }
            else {
                kind = 1;
                if (subset == null) texts = (string[])table.Aeg7vB(column).ToArray().Clone();
                else texts = table.Ae1xGk(column, subset);
                sorted = HeapSortIndexes<string>(ref texts, descending);
            }
            // Walks the sorted values once. With values a, a, b: the first a joins group; the
            // second a closes the group, and on the last level both rows go to order; then b has
            // no equal neighbour and is added alone. When subset is given, sorted[i] points into
            // it, so subset[sorted[i]] turns it back into a table row.
            List<int> group = new List<int>();
            for (int i = 0; i < sorted.Count; i++) {
                bool sameAsNext = false;
                if (i < sorted.Count - 1) {
                    if (kind == 1) {
                        if (texts[i] == texts[i + 1]) sameAsNext = true;
                    }
                    else if (kind == 2) {
                        // Nullable comparison treats two nulls as equal, so rows without a value
                        // form one group that the next column sorts.
                        if (numbers[i] == numbers[i + 1]) sameAsNext = true;
                    }
                }
                if (sameAsNext) {
                    if (subset == null) group.Add(sorted[i]);
                    else group.Add(subset[sorted[i]]);
                }
                else if (group.Count > 0) {
                    if (subset == null) group.Add(sorted[i]);
                    else group.Add(subset[sorted[i]]);
                    // Ties are broken by the next sort column through recursion. On the last level
                    // the tied rows are added in the order the heap sort left them.
                    if (level < sortColumns.Count - 1) {
                        string err = SortGroups(group, table, ref order, level + 1, sortColumns, descendingColumns);
                        if (!string.IsNullOrEmpty(err)) {
                            return err;
                        }
                    }
                    else {
                        foreach (int index in group) {
                            order.Add(index);
                        }
                    }
                    group = new List<int>();
                }
                else {
                    if (subset == null) order.Add(sorted[i]);
                    else order.Add(subset[sorted[i]]);
                }
            }
            return null;
        }

        /// <summary>
        /// Heap sort that reorders values in place and returns where each sorted value came from:
        /// values c, a, b give 1, 2, 0. The first loop builds a heap from the last parent up; the
        /// second moves the root to the end and restores the heap over the shorter prefix. The sort
        /// is not stable, so equal values can come out in any order.
        /// </summary>
        private List<int> HeapSortIndexes<T>(ref T[] values, bool descending) {
            int count = values.GetLength(0);
            int[] indexes = new int[count];
            for (int i = 0; i < count; i++) indexes[i] = i;
            for (int i = count / 2 - 1; i >= 0; i--) {
                SiftDown<T>(i, count, ref values, ref indexes, descending);
            }
            for (int i = count - 1; i >= 1; i--) {
                Swap<T>(0, i, ref values, ref indexes);
                SiftDown<T>(0, i, ref values, ref indexes, descending);
            }
            return indexes.ToList();
        }

        /// <summary>
        /// Moves the value at root down while a child ranks higher under IsHigher, taking the
        /// higher of the two children each time. count bounds the heap, so the sorted tail is never
        /// touched.
        /// </summary>
        private void SiftDown<T>(int root, int count, ref T[] values, ref int[] indexes, bool descending) {
            int child;
            int left = root * 2 + 1;
            int right = left + 1;
            while (true) {
                try {
                    if (left >= count) return;
                    if (right >= count) child = left;
                    else if (IsHigher<T>(values[right], values[left], descending)) child = right;
                    else child = left;
                    if (IsHigher<T>(values[child], values[root], descending)) {
                        Swap<T>(root, child, ref values, ref indexes);
                        root = child;
                        left = child * 2 + 1;
                        right = left + 1;
                    }
                    else return;
                }
                catch { }
            }
        }

        /// <summary>
        /// Null ranks above every value, so nulls collect at the end in both directions. With
        /// descending the comparison is reversed: smaller values rank higher, which puts large
        /// values first. Text uses Comparer&lt;string&gt;.Default, which compares under the current
        /// culture.
        /// </summary>
        private bool IsHigher<T>(T first, T second, bool descending) {
            if (first == null) return true;
            if (second == null) return false;
            int comparison = Comparer<T>.Default.Compare(first, second);
            if (descending) return comparison < 0;
            return comparison > 0;
        }

        /// <summary>
        /// Values and their original positions are swapped together, so indexes keeps pointing at
        /// the right rows.
        /// </summary>
        private void Swap<T>(int x, int y, ref T[] values, ref int[] indexes) {
            T temp = values[x];
            values[x] = values[y];
            values[y] = temp;
            int index = indexes[x];
            indexes[x] = indexes[y];
            indexes[y] = index;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Runs only when aeCore.AeKB1j is set and Mappings is still empty, so the file is read at
        /// most once while entries remain. Each line is split at its first '=', so values may
        /// contain '='. Lines without '=' or with an empty value are skipped, and a later line for
        /// the same label wins. A missing file loads six built-in pairs instead; an error is
        /// swallowed, keeping whatever was read before it.
        /// </summary>
        internal void LoadMappings() {
            if (string.IsNullOrEmpty(aeCore.AeKB1j)) return;
            if (Mappings.Count > 0) return;

            string path = aeCore.Ae6ywj(aeCore.AeKB1j, mappingsFileName);
            Mappings.Clear();
            try {
                if (aeCore.Aeq2jWy(path)) {
                    List<string> lines = aeCore.AebGg(path);
                    for (int i = 0; i < lines.Count; i++) {
                        string line = lines[i];
                        if (line.Contains(char.ToString('='))) {
                            string label = line.Substring(0, line.IndexOf('='));
                            string value = line.Substring(line.IndexOf('=') + 1);
                            if (!string.IsNullOrEmpty(value)) {
                                if (Mappings.ContainsKey(label)) Mappings[label] = value;
                                else Mappings.Add(label, value);
                            }
                        }
                    }
                }
                else {
                    Mappings.Add(aeCore.g[428], aeCore.g[429]);
                    Mappings.Add(aeCore.g[430], aeCore.g[431]);
                    Mappings.Add(aeCore.g[432], aeCore.g[433]);
                    Mappings.Add(aeCore.g[434], aeCore.g[435]);
                    Mappings.Add(aeCore.g[436], aeCore.g[437]);
                    Mappings.Add(aeCore.g[438], aeCore.g[439]);
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes every entry as label=value in the dictionary's enumeration order, the layout
        /// LoadMappings reads back.
        /// </summary>
        internal void SaveMappings() {
            if (string.IsNullOrEmpty(aeCore.AeKB1j)) return;
            string path = aeCore.Ae6ywj(aeCore.AeKB1j, mappingsFileName);
            List<string> lines = new List<string>();
            foreach (string s in Mappings.Keys) {
                lines.Add(s + "=" + Mappings[s]);
            }
            aeCore.Aebj6v(path, lines);
        }

        /// <summary>
        /// A missing key gives null. A null key makes ContainsKey throw, and the catch also gives
        /// null.
        /// </summary>
        internal string GetMapping(string key) {
            try {
                if (Mappings.ContainsKey(key)) return Mappings[key];
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Changes memory only; SaveMappings must be called to keep the value.
        /// </summary>
        internal void SetMapping(string option, string value) {
            if (Mappings.ContainsKey(option)) Mappings[option] = value;
            else Mappings.Add(option, value);
        }

        #endregion

        #region Initialize Connection

        /// <summary>
        /// dic maps a decoded header to its column. A missing header or a null cell gives null,
        /// which LoadAccounts uses to find the end of a repeated group.
        /// </summary>
        private static string GetCell(Dictionary<string, int> dic, object[,] vsh, string key, int r) {
            if (dic.ContainsKey(key) && vsh[r, dic[key]] != null) return vsh[r, dic[key]].ToString();
            else return null;
        }

        /// <summary>
        /// Takes the account from the g[440] option, using the stored default when the option is
        /// empty or starts with '*', and saves it as the default again. The response is built after
        /// returning to the UI context.
        /// </summary>
        public async Task<object> SetDefaultAccount(string request, CancellationTokenSource cts) {
            if (cts.IsCancellationRequested) return null;

            string accountName = Connector.Engine.GetOption(aeCore.g[440]);
            if (string.IsNullOrEmpty(accountName) || accountName.StartsWith('*')) {
                accountName = await GoogleAccountStore.GetDefaultAccountAsync();
            }
            await GoogleAccountStore.SetDefaultAccountAsync(accountName);
            if (!aeCore.IsOnUiContext) {
                await aeCore.UiContext;
            }
            return aeCore.Ae4yGZ(aeCore.g[441] + aeCore.AeQ6kyj + accountName);
        }

        /// <summary>
        /// Main query path. It resolves the account, properties, filters, dates and comparison
        /// period, then requests data per property, merges it and renames headers, in that order.
        /// Failures return a message built by aeCore.Ae4yGZ instead of throwing. A cancellation
        /// seen after the first check returns the g[0] message.
        /// </summary>
        public async Task<object> RunQuery(string request, CancellationTokenSource cts) {

            if (cts.IsCancellationRequested) return null;

            Aeq1qXK result = new Aeq1qXK();
            string accountName = null;
            // With the g[442] flag set, an account value containing g[66] is read as a cell
            // reference. A null result becomes empty, which sends the account to the stored
            // default below.
            if (Connector.Engine.GetBoolValue(aeCore.g[442])) {
                accountName = Connector.Engine.GetOption(aeCore.g[440]);
                if (!string.IsNullOrEmpty(accountName) && accountName.Contains(aeCore.g[66])) {
                    string s = await Connector.Engine.EvaluateCellReference(accountName, cts);
                    accountName = s ?? string.Empty;
                }
            } else accountName = Connector.Engine.GetOption(aeCore.g[440]);

            if (string.IsNullOrEmpty(accountName) || accountName.StartsWith('*')) {
                string defaultAccount = await GoogleAccountStore.GetDefaultAccountAsync();
                accountName = defaultAccount;
            }

            // An account that is not linked stops the query before any request is sent.
            if (!await GoogleAccountStore.IsLinkedAsync(accountName)) {
                return aeCore.Ae4yGZ(aeCore.g[443] + aeCore.AeQ6kyj + accountName);
            }

            List<string> properties = Connector.Engine.GetOptions(aeCore.g[444]);
            if (properties.Count > 0) {
                // With the g[445] flag, only the first property is resolved. A cell reference is
                // evaluated, everything up to and including the first '.' is dropped, and a match
                // on id or display name in the loaded accounts is replaced by its id. A value that
                // matches nothing is kept as given.
                if (Connector.Engine.GetBoolValue(aeCore.g[445])) {
                    await LoadAccounts(accountName, cts);
                    string property = properties[0] ?? string.Empty;
                    if (!string.IsNullOrEmpty(property) && property.Contains(aeCore.g[66])) property = await Engine.EvaluateCellReference(property, cts) ?? string.Empty;
                    if (!string.IsNullOrEmpty(property) && property.Contains('.')) property = property.Substring(property.IndexOf('.') + 1);
                    bool found = false;
                    foreach (AnalyticsAccount account in accounts) {
                        foreach (AnalyticsProperty p in account.Properties) {
                            if (property == p.Id || property == p.Name) {
                                property = p.Id;
                                found = true;
                                break;
                            }
                        }
                        if (found) {
                            break;
                        }
                    }
                    properties[0] = property;
                }
                else {
                    // Empty entries are removed from the back, so each removal leaves the entries
                    // still to be checked at their positions.
                    for (int i = properties.Count - 1; i >= 0; i--) {
                        string property = properties[i];
                        if (string.IsNullOrEmpty(property)) properties.RemoveAt(i);
                    }
                }
            }

            // With several properties the accounts are loaded so each property's name can be added
            // as a column later. A load error or a cancellation ends the query here.
            if (properties.Count > 1) {
                // Get the properties of each account so their names can be shown.
                string err = await LoadAccounts(accountName, cts);
                if (cts.IsCancellationRequested) {
                    return aeCore.Ae4yGZ(aeCore.g[0]);
                }
                if (!string.IsNullOrEmpty(err)) {
                    return aeCore.Ae4yGZ(aeCore.g[446] + err);
                }
            }
            else if (properties.Count == 1) {
                // A single property that is blank after trimming is an error, and having no
                // properties at all is another.
                if (string.IsNullOrEmpty((properties[0] ?? string.Empty).Trim())) {
                    return aeCore.Ae4yGZ(aeCore.g[447]);
                }
            }
            else {
                return aeCore.Ae4yGZ(aeCore.g[448]);
            }

            string dateGrouping = Connector.Engine.GetOption(aeCore.g[449]);
            string metricsText = Connector.Engine.GetOption(aeCore.g[450]);
            List<string> metrics = new List<string>();
            // Split on commas with empty entries removed but no trimming, so "a, b" keeps " b"
            // with its leading space.
            if (!string.IsNullOrEmpty(metricsText))
                metrics = metricsText.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();

            string dimensionsText = Connector.Engine.GetOption(aeCore.g[451]);
            List<string> dimensions = new List<string>();
            if (!string.IsNullOrEmpty(dimensionsText))
                dimensions = dimensionsText.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();

            // Load main data map
            await LoadMetadata(accountName, properties[0], cts);

            List<string> categoryMappings = Connector.Engine.GetOptions(aeCore.g[452]);

            if (cts.IsCancellationRequested) {
                return aeCore.Ae4yGZ(aeCore.g[0]);
            }

            // A requested metric or dimension that is a key of FieldCategories is reported through
            // aeCore.Ae0q6bv5g with its own prefix. The request still goes ahead with the name
            // unchanged.
            for (int i = 0; i < metrics.Count; i++) {
                if (FieldCategories.ContainsKey(metrics[i])) {
                    aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[453] + metrics[i]);
                }
            }
            for (int i = 0; i < dimensions.Count; i++) {
                if (FieldCategories.ContainsKey(dimensions[i])) {
                    aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[454] + dimensions[i]);
                }
            }

            // The raw filter text is scanned the same way and then evaluated as a cell reference.
            // A non-empty dimension filter list below replaces this text entirely, while metric
            // filters are appended after it.
            string filters = Connector.Engine.GetOption(aeCore.g[284]);
            if (!string.IsNullOrEmpty(filters)) {
                foreach (string key in FieldCategories.Keys) {
                    if (filters.Contains(key + " ")) {
                        aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[455] + key);
                    }
                }
                filters = await Engine.EvaluateCellReference(filters, cts);
            }
            List<string> dimensionFilters = Connector.Engine.GetOptions(aeCore.g[456]);
            List<string> metricFilters = Connector.Engine.GetOptions(aeCore.g[457]);
            List<string> sortList = Connector.Engine.GetOptions(aeCore.g[458]);
            List<string> sorts = new List<string>();
            // Sort entries are copied unchanged; the scan only reports category names that are
            // followed by a space.
            foreach (string sortItem in sortList) {
                string sort = sortItem;
                foreach (string key in FieldCategories.Keys) {
                    if (sort.Contains(key + " ")) {
                        aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[459] + key);
                    }
                }
                sorts.Add(sort);
            }

            string maxRowsText = Connector.Engine.GetOption(aeCore.g[460]);
            int maxRows = 0;
            // An empty or non-numeric row limit becomes 0, which BuildReportRequest and RunReport
            // treat as no limit beyond paging.
            if (!int.TryParse(maxRowsText, out maxRows)) maxRows = 0;
            bool rawDates = Connector.Engine.GetBoolValue(aeCore.g[461]);
            bool durationAsDays = Connector.Engine.GetBoolValue(aeCore.g[462]);
            bool excludeFlagged = Connector.Engine.GetBoolValue(aeCore.g[463]);
            string period = Connector.Engine.GetOption(aeCore.g[464]);
            if (!string.IsNullOrEmpty(period)) {
                // Upper-cased with spaces turned into underscores, so "a b" becomes "A_B" before
                // it is compared with the period keywords.
                period = period.ToUpper().Replace(' ', '_');
            }
            bool previousPeriod = Connector.Engine.GetBoolValue(aeCore.g[465]);
            bool lastYear = Connector.Engine.GetBoolValue(aeCore.g[466]);

            // Having no metrics is an error, checked before any filter parsing or request.
            if (metrics.Count() == 0) {
                return aeCore.Ae4yGZ(aeCore.g[467]);
            }

            // Keywords for the filter lists: AND and OR (or OR2) start an entry, NOT starts a
            // match type or operation, and CASE ends a match type.
            string AND = aeCore.g[347];
            string OR = aeCore.g[468];
            string OR2 = aeCore.g[348];
            string NOT = aeCore.g[469];
            string CASE = aeCore.g[470];

            // Each entry is an optional prefix, a field name, the g[471] separator, a match type,
            // then a space and the value. An entry without an OR prefix is ANDed with the one
            // before; an OR entry closes the current group and starts a new one. A, B, OR C gives
            // an orGroup of andGroup(A, B) and C. An OR on the first entry has no effect.
            if (dimensionFilters.Count > 0) {
                StringBuilder sb = new StringBuilder();
                try {
                    List<string> andGroups = new List<string>();
                    List<string> singleExpressions = new List<string>();
                    string current = null;
                    bool currentIsGroup = false;
                    bool isOr = false;
                    foreach (string filter in dimensionFilters) {
                        isOr = false;
                        bool caseSensitive = false;
                        bool negate = false;
                        string exp1 = filter;
                        if (exp1.StartsWith(OR)) {
                            isOr = true;
                            exp1 = exp1.Substring(OR.Length);
                        }
                        else if (exp1.StartsWith(OR2)) {
                            isOr = true;
                            exp1 = exp1.Substring(OR2.Length);
                        }
                        else if (exp1.StartsWith(AND)) {
                            exp1 = exp1.Substring(AND.Length);
                        }
                        // An entry without the g[471] separator makes IndexOf return -1 and
                        // Substring throw, and the catch turns that into the g[477] message.
                        string fieldName = exp1.Substring(0, exp1.IndexOf(aeCore.g[471]));
                        if (FieldCategories.ContainsKey(fieldName)) {
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[455] + fieldName);
                        }
                        string exp2 = exp1.Substring(exp1.IndexOf(aeCore.g[471]) + 1);
                        string matchType = exp2;
                        if (exp2.Contains(' ')) matchType = exp2.Substring(0, exp2.IndexOf(' '));
                        // CASE and NOT are removed with Replace, which drops every occurrence of
                        // the keyword in the match type, not only the one at its end or start.
                        if (matchType.EndsWith(CASE)) {
                            caseSensitive = true;
                            matchType = matchType.Replace(CASE, string.Empty);
                        }
                        if (matchType.StartsWith(NOT)) {
                            negate = true;
                            matchType = matchType.Replace(NOT, string.Empty);
                        }
                        string matchValue = null;
                        if (exp2.Contains(' ')) matchValue = exp2.Substring(exp2.IndexOf(' ') + 1);
                        StringBuilder exp = new StringBuilder();
                        // The g[472] match type becomes an emptyFilter and ignores any value
                        // given.
                        if (matchType == aeCore.g[472]) {
                            exp.Append("{\"filter\":{\"fieldName\":\"");
                            exp.Append(fieldName);
                            exp.Append("\",\"emptyFilter\":{}}}");
                        }
                        else {
                            exp.Append("{\"filter\":{\"fieldName\":\"");
                            exp.Append(fieldName);
                            exp.Append("\",\"stringFilter\":{\"matchType\":\"");
                            exp.Append(matchType);
                            exp.Append("\",\"value\":\"");
                            // The value is escaped as JSON string text, so quotes or backslashes
                            // in it stay part of the value.
                            exp.Append(System.Text.Json.JsonEncodedText.Encode(matchValue ?? string.Empty).Value);
                            exp.Append("\",\"caseSensitive\":");
                            exp.Append(caseSensitive.ToString().ToLower());
                            exp.Append(aeCore.g[473]);
                        }
                        // Negation wraps the finished expression, so NOT applies to this single
                        // condition, not to its group.
                        if (negate) {
                            exp.Append(aeCore.g[474]);
                            exp.Insert(0, "{\"notExpression\":");
                        }

                        // current holds the group being built. currentIsGroup records whether it
                        // has joined two or more expressions, which decides whether it is stored
                        // as an AND group or as a single expression.
                        if (string.IsNullOrEmpty(current)) {
                            current = exp.ToString();
                        }
                        else if (isOr) {
                            if (currentIsGroup) andGroups.Add(current);
                            else singleExpressions.Add(current);
                            current = exp.ToString();
                            currentIsGroup = false;
                        }
                        else {
                            currentIsGroup = true;
                            current = current + aeCore.g[475] + exp.ToString();
                        }
                        matchValue = null;
                    }
                    if (!string.IsNullOrEmpty(current)) {
                        if (currentIsGroup) andGroups.Add(current);
                        else singleExpressions.Add(current);
                    }
                    // With more than one group in total, the AND groups are written before the
                    // single expressions, so A, OR B, C lists andGroup(B, C) before A; the order
                    // of OR terms does not change the result. One AND group alone becomes a bare
                    // andGroup, and one expression alone is written as is.
                    if (andGroups.Count + singleExpressions.Count > 1) {
                        sb.Append("\"dimensionFilter\":");
                        sb.Append("{\"orGroup\":{\"expressions\":[");
                        bool needComma = false;
                        foreach (string e in andGroups) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append("{\"andGroup\":{\"expressions\":[");
                            sb.Append(e);
                            sb.Append(aeCore.g[476]);
                        }
                        foreach (string e in singleExpressions) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append(e);
                        }
                        sb.Append(aeCore.g[476]);
                    }
                    else if (andGroups.Count == 1) {
                        sb.Append("\"dimensionFilter\":");
                        sb.Append("{\"andGroup\":{\"expressions\":[");
                        sb.Append(andGroups[0]);
                        sb.Append(aeCore.g[476]);
                    }
                    else if (singleExpressions.Count == 1) {
                        sb.Append("\"dimensionFilter\":");
                        sb.Append(singleExpressions[0]);
                    }
                }
                catch {
                    return aeCore.Ae4yGZ(aeCore.g[477]);
                }
                filters = sb.ToString();
            }
            // Metric filters use the same prefixes and grouping, without CASE, and become
            // numericFilter entries. The value after the space is written unquoted and unchecked
            // as doubleValue, so it must already be JSON number text such as 12.5.
            if (metricFilters.Count > 0) {
                StringBuilder sb = new StringBuilder();
                try {
                    List<string> andGroups = new List<string>();
                    List<string> singleExpressions = new List<string>();
                    string current = null;
                    bool currentIsGroup = false;
                    bool isOr = false;
                    foreach (string filter in metricFilters) {
                        isOr = false;
                        bool negate = false;
                        string exp1 = filter;
                        if (exp1.StartsWith(OR)) {
                            isOr = true;
                            exp1 = exp1.Substring(OR.Length);
                        }
                        else if (exp1.StartsWith(OR2)) {
                            isOr = true;
                            exp1 = exp1.Substring(OR2.Length);
                        }
                        else if (exp1.StartsWith(AND)) {
                            exp1 = exp1.Substring(AND.Length);
                        }
                        string fieldName = exp1.Substring(0, exp1.IndexOf(aeCore.g[471]));
                        if (FieldCategories.ContainsKey(fieldName)) {
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[455] + fieldName);
                        }
                        string exp2 = exp1.Substring(exp1.IndexOf(aeCore.g[471]) + 1);
                        string operation = exp2;
                        if (exp2.Contains(' ')) operation = exp2.Substring(0, exp2.IndexOf(' '));
                        if (operation.StartsWith(NOT)) {
                            negate = true;
                            operation = operation.Replace(NOT, string.Empty);
                        }
                        string matchValue = null;
                        if (exp2.Contains(' ')) matchValue = exp2.Substring(exp2.IndexOf(' ') + 1);
                        StringBuilder exp = new StringBuilder();
                        exp.Append("{\"filter\":{\"fieldName\":\"");
                        exp.Append(fieldName);
                        exp.Append("\",\"numericFilter\":{\"operation\":\"");
                        exp.Append(operation);
                        exp.Append("\",\"value\":{\"doubleValue\":");
                        exp.Append(matchValue);
                        exp.Append(aeCore.g[474]);
                        exp.Append(aeCore.g[473]);
                        if (negate) {
                            exp.Append(aeCore.g[474]);
                            exp.Insert(0, "{\"notExpression\":");
                        }

                        if (string.IsNullOrEmpty(current)) {
                            current = exp.ToString();
                        }
                        else if (isOr) {
                            if (currentIsGroup) andGroups.Add(current);
                            else singleExpressions.Add(current);
                            current = exp.ToString();
                            currentIsGroup = false;
                        }
                        else {
                            currentIsGroup = true;
                            current = current + aeCore.g[475] + exp.ToString();
                        }
                        matchValue = null;
                    }
                    if (!string.IsNullOrEmpty(current)) {
                        if (currentIsGroup) andGroups.Add(current);
                        else singleExpressions.Add(current);
                    }
                    if (andGroups.Count + singleExpressions.Count > 1) {
                        sb.Append("\"metricFilter\":");
                        sb.Append("{\"orGroup\":{\"expressions\":[");
                        bool needComma = false;
                        foreach (string e in andGroups) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append("{\"andGroup\":{\"expressions\":[");
                            sb.Append(e);
                            sb.Append(aeCore.g[476]);
                        }
                        foreach (string e in singleExpressions) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append(e);
                        }
                        sb.Append(aeCore.g[476]);
                    }
                    else if (andGroups.Count == 1) {
                        sb.Append("\"metricFilter\":");
                        sb.Append("{\"andGroup\":{\"expressions\":[");
                        sb.Append(andGroups[0]);
                        sb.Append(aeCore.g[476]);
                    }
                    else if (singleExpressions.Count == 1) {
                        sb.Append("\"metricFilter\":");
                        sb.Append(singleExpressions[0]);
                    }
                }
                catch {
                    return aeCore.Ae4yGZ(aeCore.g[478]);
                }
                // The metric filter JSON goes after any dimension filter text, joined by the
                // g[475] separator.
                if (string.IsNullOrEmpty(filters)) filters = sb.ToString();
                else filters = filters + aeCore.g[475] + sb.ToString();
            }

            DateTime startDate = DateTime.Today;
            DateTime endDate = DateTime.Today;

            // Without a period keyword, the explicit or keyword-based start and end options are
            // resolved, cell references are evaluated as yyyy-MM-dd, and the lastYear shift and
            // count move are applied before parsing. The messages tell apart a blank side, a cell
            // reference that did not resolve, both sides unreadable, and one side unreadable.
            if (string.IsNullOrEmpty(period)) {
                string startText = AffectTodayIfEmpty(Engine.Options, "yyyy-MM-dd");
                if (startText.Contains(aeCore.g[66])) {
                    startText = await Engine.EvaluateCellReference(startText, "yyyy-MM-dd", cts);
                }
                string endText = AffectTodayIfEmptyEnd(Engine.Options, "yyyy-MM-dd");
                if (endText.Contains(aeCore.g[66])) {
                    endText = await Engine.EvaluateCellReference(endText, "yyyy-MM-dd", cts);
                }
                string moveCount = Engine.GetOption(aeCore.g[124]);
                string moveUnit = Engine.GetOption(aeCore.g[125]);
                MoveDateRange(ref startText, ref endText, lastYear, moveCount, moveUnit);

                bool ok1 = DateTime.TryParseExact(startText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate);
                bool ok2 = DateTime.TryParseExact(endText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate);

                if (!ok1 && !ok2) {
                    if (string.IsNullOrEmpty(startText) || string.IsNullOrEmpty(endText)) {
                        return aeCore.Ae4yGZ(aeCore.g[479] + startText + aeCore.g[480] + endText);
                    }

                    if (startText.Contains(aeCore.g[66]) || endText.Contains(aeCore.g[66])) {
                        return aeCore.Ae4yGZ(aeCore.g[481] + startText + aeCore.g[480] + endText);
                    }

                    return aeCore.Ae4yGZ(aeCore.g[482] + startText + aeCore.g[480] + endText);
                }

                if (!ok1) {
                    return aeCore.Ae4yGZ(aeCore.g[483] + startText);
                }

                if (!ok2) {
                    return aeCore.Ae4yGZ(aeCore.g[484] + endText);
                }
            }
            else {
                // With a period keyword both ends start at today, or a year back when lastYear is
                // set, and each keyword rewrites them. An unknown keyword leaves a one-day range
                // on that day.
                if (lastYear) {
                    startDate = DateTime.Today.AddYears(-1);
                    endDate = DateTime.Today.AddYears(-1);
                }
                else {
                    startDate = DateTime.Today;
                    endDate = DateTime.Today;
                }
                if (period == aeCore.g[485]) {
                    startDate = endDate.AddDays(-1);
                    endDate = endDate.AddDays(-1);
                }
                else if (period == aeCore.g[486]) {
                    // Seven full days ending yesterday: the start is 7 days back and the end 1 day
                    // back.
                    startDate = endDate.AddDays(-7);
                    endDate = endDate.AddDays(-1);
                }
                else if (period == aeCore.g[487]) {
                    // Monday-based week to date. Monday is 1, so the day number minus 1 is how far
                    // back Monday lies; Sunday gives -1, which becomes 6.
                    int dow = (int)endDate.DayOfWeek - 1;
                    if (dow < 0) dow = dow + 7;
                    startDate = endDate.AddDays(-dow);
                }
                else if (period == aeCore.g[488]) {
                    // Sunday-based week to date: go back by the day number, so a Wednesday starts
                    // three days earlier and a Sunday starts today.
                    int dow = (int)endDate.DayOfWeek;
                    if (dow < 0) dow = dow + 7;
                    startDate = endDate.AddDays(-dow);
                }
                else if (period == aeCore.g[489]) {
                    // The previous Monday-based week: this week's Monday minus 7, ending six days
                    // later on Sunday.
                    int dow = (int)endDate.DayOfWeek - 1;
                    if (dow < 0) dow = dow + 7;
                    startDate = endDate.AddDays(-dow - 7);
                    endDate = startDate.AddDays(6);
                }
                else if (period == aeCore.g[490]) {
                    // The previous Sunday-based week, Sunday to Saturday.
                    int dow = (int)endDate.DayOfWeek;
                    if (dow < 0) dow = dow + 7;
                    startDate = endDate.AddDays(-dow - 7);
                    endDate = startDate.AddDays(6);
                }
                else if (period == aeCore.g[491]) {
                    // The 28, 30 and 90 day periods all end yesterday; with the start n days back,
                    // each range holds exactly n days.
                    startDate = endDate.AddDays(-28);
                    endDate = endDate.AddDays(-1);
                }
                else if (period == aeCore.g[492]) {
                    startDate = endDate.AddDays(-30);
                    endDate = endDate.AddDays(-1);
                }
                else if (period == aeCore.g[493]) {
                    startDate = endDate.AddDays(-90);
                    endDate = endDate.AddDays(-1);
                }
                else if (period == aeCore.g[494]) {
                    // The whole previous calendar month, from its first day to the day before the
                    // first of this month.
                    DateTime month = new DateTime(endDate.Year, endDate.Month, 1);
                    startDate = month.AddMonths(-1);
                    endDate = month.AddDays(-1);
                }
                else if (period == aeCore.g[495]) {
                    // From the same day twelve months ago up to yesterday.
                    startDate = endDate.AddMonths(-12);
                    endDate = endDate.AddDays(-1);
                }
                else if (period == aeCore.g[496]) {
                    // The whole previous calendar year.
                    startDate = new DateTime(endDate.Year - 1, 1, 1);
                    endDate = new DateTime(endDate.Year, 1, 1).AddDays(-1);
                }
                else if (period == aeCore.g[497]) {
                    // Year to date, from the first of January to today.
                    startDate = new DateTime(endDate.Year, 1, 1);
                }
            }
            // A reversed range is swapped, the end is clipped to today, and a start that is still
            // in the future is an error.
            if (startDate > endDate) {
                DateTime temp = endDate;
                endDate = startDate;
                startDate = temp;
            }
            if (endDate > DateTime.Today) {
                endDate = DateTime.Today;
            }
            if (startDate > DateTime.Today) {
                return aeCore.Ae4yGZ(aeCore.g[498] + startDate.ToString("yyyy-MM-dd") + aeCore.g[480] + endDate.ToString("yyyy-MM-dd"));
            }

            // The comparison range starts as a copy of the main range. When none of the options
            // below moves compareStart, no comparison requests are made later.
            DateTime compareStart = startDate;
            DateTime compareEnd = endDate;

            // Presence alone turns each comparison option on; their values are not read.
            // comparePrevious takes precedence over compareYear, which takes precedence over
            // compareCustom. previousPeriod acts only when none of them is set.
            bool comparePrevious = Engine.OptionExists(aeCore.g[499]);
            bool compareYear = Engine.OptionExists(aeCore.g[500]);
            bool compareCustom = Engine.OptionExists(aeCore.g[501]);
            bool addDifference = Engine.OptionExists(aeCore.g[502]);
            bool addPercentChange = Engine.OptionExists(aeCore.g[503]);

            if (comparePrevious) {
                // compareEnd becomes the day before the main start, and compareStart moves back by
                // the period's length. For the 7-day period the main range runs from today-7 to
                // today-1, so the comparison runs from today-14 to today-8. For the week-to-date
                // periods the comparison start goes back 7 days, so a partial week is compared
                // with a full one.
                if (!string.IsNullOrEmpty(period)) {
                    compareEnd = compareStart.AddDays(-1);
                    if (period == aeCore.g[504]) {
                        compareStart = compareStart.AddDays(-1);
                    }
                    else if (period == aeCore.g[485]) {
                        compareStart = compareStart.AddDays(-1);
                    }
                    else if (period == aeCore.g[486]) {
                        compareStart = compareStart.AddDays(-7);
                    }
                    else if (period == aeCore.g[488]) {
                        compareStart = compareStart.AddDays(-7);
                    }
                    else if (period == aeCore.g[487]) {
                        compareStart = compareStart.AddDays(-7);
                    }
                    else if (period == aeCore.g[489]) {
                        compareStart = compareStart.AddDays(-7);
                    }
                    else if (period == aeCore.g[490]) {
                        compareStart = compareStart.AddDays(-7);
                    }
                    else if (period == aeCore.g[491]) {
                        compareStart = compareStart.AddDays(-28);
                    }
                    else if (period == aeCore.g[492]) {
                        compareStart = compareStart.AddDays(-30);
                    }
                    else if (period == aeCore.g[493]) {
                        compareStart = compareStart.AddDays(-90);
                    }
                    else if (period == aeCore.g[494]) {
                        compareStart = compareStart.AddMonths(-1);
                    }
                    else if (period == aeCore.g[495]) {
                        compareStart = compareStart.AddMonths(-12);
                    }
                    else if (period == aeCore.g[496]) {
                        compareStart = compareStart.AddMonths(-12);
                    }
                    else if (period == aeCore.g[497]) {
                        compareStart = compareStart.AddMonths(-12);
                    }
                }
                else if (!string.IsNullOrEmpty(Engine.GetOption(aeCore.g[125]))) {
                    // With a move unit, an empty start and an end on the day before the main start
                    // are passed to Engine.MoveDateRange, and both results must then parse as
                    // yyyy-MM-dd.
                    string startText = aeCore.g[116];
                    string endText = compareStart.AddDays(-1).ToString("yyyy-MM-dd");
                    Engine.MoveDateRange(ref startText, ref endText, "yyyy-MM-dd");
                    bool ok1 = DateTime.TryParseExact(startText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out compareStart);
                    bool ok2 = DateTime.TryParseExact(endText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out compareEnd);
                    if (!ok1 || !ok2) {
                        return aeCore.Ae4yGZ(aeCore.g[482] + startText + aeCore.g[480] + endText);
                    }
                }
                else {
                    // Otherwise a range of the same length just before the main one. A 7-day range
                    // has a span of 6 days, so compareEnd is the day before start and compareStart
                    // is six days before that.
                    TimeSpan span = compareEnd - compareStart;
                    compareEnd = startDate.AddDays(-1);
                    compareStart = compareEnd.AddDays(-span.TotalDays);
                }
            }
            else if (compareYear) {
                // The same days one year back; AddYears moves 29 February to 28 February.
                compareStart = compareStart.AddYears(-1);
                compareEnd = compareEnd.AddYears(-1);
            }
            else if (compareCustom) {
                // Each side takes the plain option first, and the evaluated formula only when the
                // option is empty; the formula is evaluated either way. TryParseExact always
                // writes its out value, so a side that is given but unreadable becomes
                // DateTime.MinValue. A side with neither input keeps the main range's date.
                string startText = Engine.GetOption(aeCore.g[505], "yyyy-MM-dd");
                string startFormula = await Engine.EvaluateCellReference(Engine.GetOption(aeCore.g[506]), "yyyy-MM-dd", cts);
                if (!string.IsNullOrEmpty(startText)) {
                    DateTime.TryParseExact(startText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out compareStart);
                }
                else if (!string.IsNullOrEmpty(startFormula)) {
                    DateTime.TryParseExact(startFormula, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out compareStart);
                }
                string endText = Engine.GetOption(aeCore.g[507], "yyyy-MM-dd");
                string endFormula = await Engine.EvaluateCellReference(Engine.GetOption(aeCore.g[508]), "yyyy-MM-dd", cts);
                if (!string.IsNullOrEmpty(endText)) {
                    DateTime.TryParseExact(endText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out compareEnd);
                }
                else if (!string.IsNullOrEmpty(endFormula)) {
                    DateTime.TryParseExact(endFormula, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out compareEnd);
                }
            }
            else {
                // previousPeriod moves the main range itself, not a comparison copy, to the period
                // just before it. It uses the same offsets as comparePrevious, plus the g[509]
                // case of 14 days.
                if (previousPeriod) {
                    if (!string.IsNullOrEmpty(period)) {
                        endDate = startDate.AddDays(-1);
                        if (period == aeCore.g[485] || period == aeCore.g[504]) {
                            startDate = startDate.AddDays(-1);
                        }
                        else if (period == aeCore.g[486] || period == aeCore.g[487] || period == aeCore.g[488] || period == aeCore.g[489] || period == aeCore.g[490]) {
                            startDate = startDate.AddDays(-7);
                        }
                        else if (period == aeCore.g[509]) {
                            startDate = startDate.AddDays(-14);
                        }
                        else if (period == aeCore.g[491]) {
                            startDate = startDate.AddDays(-28);
                        }
                        else if (period == aeCore.g[492]) {
                            startDate = startDate.AddDays(-30);
                        }
                        else if (period == aeCore.g[493]) {
                            startDate = startDate.AddDays(-90);
                        }
                        else if (period == aeCore.g[494]) {
                            startDate = startDate.AddMonths(-1);
                        }
                        else if (period == aeCore.g[495] || period == aeCore.g[496] || period == aeCore.g[497]) {
                            startDate = startDate.AddMonths(-12);
                        }
                    }
                    else if (!string.IsNullOrEmpty(Engine.GetOption(aeCore.g[125]))) {
                        string startText = aeCore.g[116];
                        string endText = startDate.AddDays(-1).ToString("yyyy-MM-dd");
                        string moveCount = Engine.GetOption(aeCore.g[124]);
                        string moveUnit = Engine.GetOption(aeCore.g[125]);
                        // Goes through the year-aware mover with an empty start, so the new range
                        // ends the day before the old start. That start already carries lastYear,
                        // so the year is not taken off again.
                        MoveDateRange(ref startText, ref endText, false, moveCount, moveUnit);
                        bool ok1 = DateTime.TryParseExact(startText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate);
                        bool ok2 = DateTime.TryParseExact(endText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate);
                        if (!ok1 || !ok2) {
                            return aeCore.Ae4yGZ(aeCore.g[510] + startText + aeCore.g[471] + endText);
                        }
                    }
                    else {
                        // The same-length shift as in the comparison case, applied here to
                        // startDate and endDate.
                        TimeSpan span = endDate - startDate;
                        endDate = startDate.AddDays(-1);
                        startDate = endDate.AddDays(-span.TotalDays);
                    }
                }
            }

            // Report requests are sent with POST.
            string method = "POST";

            // The dimensions used as merge keys. A date grouping adds its own dimension at the
            // front so that rows from different slices stay apart.
            List<string> groupedDimensions = new List<string>();
            groupedDimensions.AddRange(dimensions);
            // Maps each date grouping keyword to the name of the column that labels the slices.
            Dictionary<string, string> dateDimensions = new Dictionary<string, string> {
                        { aeCore.g[511], aeCore.g[512] },
                        { aeCore.g[513], aeCore.g[514] },
                        { aeCore.g[515], aeCore.g[516] },
                        { aeCore.g[517], aeCore.g[518] }
                    };

            try {

                // Each property is queried on its own and its table appended to result; empty ids
                // are skipped.
                foreach (string propertyId in properties) {

                    if (string.IsNullOrEmpty(propertyId)) continue;

                    if (cts.IsCancellationRequested) {
                        return aeCore.Ae4yGZ(aeCore.g[0]);
                    }

                    // The name comes from the loaded accounts and stays at g[116] when the id is
                    // not found there.
                    string propertyName = aeCore.g[116];
                    try {
                        bool found = false;
                        foreach (AnalyticsAccount account in accounts) {
                            foreach (AnalyticsProperty p in account.Properties) {
                                if (propertyId == p.Id) {
                                    propertyName = p.Name;
                                    found = true;
                                    break;
                                }
                            }
                            if (found) {
                                break;
                            }
                        }
                    }
                    catch { }

                    Aeq1qXK propertyTable = new Aeq1qXK();
                    // At most 16 report tasks per property run or wait at once. WaitAsync comes
                    // before Task.Run, so the loop itself pauses while 16 are outstanding.
                    // Throttle spaces the actual requests further.
                    var throttler = new SemaphoreSlim(16);

                    // results is keyed by slice index and TryAdd never overwrites, so it must be
                    // empty before each batch, or an older table would be used.
                    results.Clear();
                    List<Task> tasks = new List<Task>();

                    Aeq1qXK currentTable = new Aeq1qXK();
                    {
                        List<string> dateRanges = new List<string>();

                        // Without a grouping there is one request for the whole range.
                        if (string.IsNullOrEmpty(dateGrouping)) {
                            dateRanges.Add("\"startDate\":\"" + startDate.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + endDate.ToString("yyyy-MM-dd") + "\"");
                        }
                        else {
                            // Month slices run from the start date, not from calendar month
                            // starts: a start on the 10th gives slices from the 10th to the 9th of
                            // the next month. The last slice is clipped to endDate.
                            if (dateGrouping == aeCore.g[511]) {
                                groupedDimensions.Insert(0, dateDimensions[dateGrouping]);
                                DateTime from = startDate;
                                DateTime to = from.AddMonths(1).AddDays(-1);
                                if (to > endDate) to = endDate;
                                while (from <= endDate) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from.AddMonths(1).AddDays(-1);
                                    if (to > endDate) to = endDate;
                                }
                            }
                            else if (dateGrouping == aeCore.g[513]) {
                                groupedDimensions.Insert(0, dateDimensions[dateGrouping]);
                                DateTime from = startDate;
                                // Week slices end on Saturday: a Wednesday start gives a first
                                // slice of four days, Wednesday to Saturday, followed by full
                                // Sunday-to-Saturday slices.
                                DateTime to = from.AddDays(6 - (int)from.DayOfWeek).Date;
                                if (to > endDate) to = endDate;
                                while (from <= endDate) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from.AddDays(6);
                                    if (to > endDate) to = endDate;
                                }
                            }
                            else if (dateGrouping == aeCore.g[515]) {
                                groupedDimensions.Insert(0, dateDimensions[dateGrouping]);
                                DateTime from = startDate;
                                // This grouping lets the first slice end on Sunday. Starting on a
                                // Sunday gives a first slice of that one day.
                                DateTime to = from.AddDays((7 - (int)from.DayOfWeek) % 7).Date;
                                if (to > endDate) to = endDate;
                                while (from <= endDate) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from.AddDays(6);
                                    if (to > endDate) to = endDate;
                                }
                            }
                            else if (dateGrouping == aeCore.g[517]) {
                                // One slice per day, so a 30-day range sends 30 requests.
                                groupedDimensions.Insert(0, dateDimensions[dateGrouping]);
                                DateTime from = startDate;
                                DateTime to = from;
                                if (to > endDate) to = endDate;
                                while (from <= endDate) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from;
                                    if (to > endDate) to = endDate;
                                }
                            }
                        }

                        for (int i = 0; i < dateRanges.Count; i++) {
                            var url = new System.Text.StringBuilder();
                            var body = new System.Text.StringBuilder();
                            // Each slice gets its own url and body builders, because the task
                            // reads them after the loop has moved on.
                            BuildReportRequest(propertyId, dimensions, metrics, dateRanges[i], maxRows, filters, sorts, ref url, ref body);
                            // The loop variable i is shared by all iterations, so the task gets a
                            // private copy; without it, tasks could read a later value of i.
                            int index = i;
                            await throttler.WaitAsync();
                            tasks.Add(Task.Run(async () => {
                                try {
                                    await RunReport(accountName, method, propertyId, url, body, index, durationAsDays, rawDates, null, maxRows, cts);
                                }
                                finally {
                                    throttler.Release();
                                }
                            }));
                        }

                        // Waits for every slice. An exception thrown in a task surfaces here and
                        // is caught by the outer catch.
                        await Task.WhenAll(tasks); // Synchronization point

                        // Join main data from API requests
                        if (string.IsNullOrEmpty(dateGrouping)) {
                            // results[0] must exist. A slice that ended without storing a table,
                            // for example after a missing token or an empty response, makes this
                            // lookup throw, and the outer catch reports it.
                            currentTable = results[0];
                        }
                        else {
                            for (int i = 0; i < dateRanges.Count; i++) {
                                // The label is the slice number formatted with g[519], not its
                                // date. Every row of slice i gets it in a new first column, and
                                // slices are appended in slice order whatever order they finished
                                // in.
                                string label = i.ToString(aeCore.g[519]);
                                List<string> labels = new List<string>();
                                for (int rc = results[i].RowCount, r = 0; r < rc; r++) {
                                    labels.Add(label);
                                }
                                results[i].InsertTextColumn(0, labels, dateDimensions[dateGrouping]);
                                currentTable.AppendRows(results[i]);
                            }
                        }
                    }

                    // Annotation columns need a column named g[272] that holds dates. ParseReport
                    // only makes one when rawDates is off; without it the query stops with an
                    // error.
                    if (dimensions.Contains(aeCore.g[520]) || dimensions.Contains(aeCore.g[521]) || dimensions.Contains(aeCore.g[522])) {
                        List<string> titles = new List<string>();
                        List<string> descriptions = new List<string>();
                        List<string> colors = new List<string>();
                        int dateColumn = -1;
                        for (int c = 0; c < currentTable.Headers.Count; c++) {
                            if (currentTable.Headers[c] == aeCore.g[272] && currentTable.Types[c] == 3) {
                                dateColumn = c;
                                break;
                            }
                        }
                        if (dateColumn == -1) {
                            return aeCore.Ae4yGZ(aeCore.g[523]);
                        }

                        // Annotations are loaded for the main range. On a load error the three
                        // lists stay empty.
                        string annotationError = await LoadAnnotations(accountName, propertyId, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"), cts);
                        if (annotationError == null) {
                            for (int r = 0; r < currentTable.RowCount; r++) {
                                titles.Add(null); // Title
                                descriptions.Add(null); // Description
                                colors.Add(null); // Color

                                // Each row gathers every matching annotation, one per line, with
                                // colours in lower case. With excludeFlagged set, system-generated
                                // annotations are skipped, and rows without a date match nothing.
                                foreach (Annotation annotation in annotations) {
                                    if (excludeFlagged && annotation.SystemGenerated) continue;
                                    DateTime? dd = currentTable.Dates[dateColumn][r];
                                    if (dd == null) continue;
                                    // Value tuples compare year, then month, then day. A range
                                    // from (0, 3, 10) to (0, 3, 20) matches day 15 of month 3 in
                                    // any year but not day 15 of month 4.
                                    if (annotation.annotationDateRange != null) {
                                        // A zero year, month or day in an annotation range acts as
                                        // a wildcard: it takes the row's own part, and the ends
                                        // are then compared as whole dates.
                                        if (
                                            (annotation.annotationDateRange.startDate.year == 0 ? dd.Value.Year : annotation.annotationDateRange.startDate.year,
                                             annotation.annotationDateRange.startDate.month == 0 ? dd.Value.Month : annotation.annotationDateRange.startDate.month,
                                             annotation.annotationDateRange.startDate.day == 0 ? dd.Value.Day : annotation.annotationDateRange.startDate.day).CompareTo((dd.Value.Year, dd.Value.Month, dd.Value.Day)) <= 0 &&
                                            (annotation.annotationDateRange.endDate.year == 0 ? dd.Value.Year : annotation.annotationDateRange.endDate.year,
                                             annotation.annotationDateRange.endDate.month == 0 ? dd.Value.Month : annotation.annotationDateRange.endDate.month,
                                             annotation.annotationDateRange.endDate.day == 0 ? dd.Value.Day : annotation.annotationDateRange.endDate.day).CompareTo((dd.Value.Year, dd.Value.Month, dd.Value.Day)) >= 0
                                            )
                                        {
                                            if (titles[r] == null) titles[r] = annotation.title;
                                            else titles[r] += Environment.NewLine + annotation.title;
                                            if (descriptions[r] == null) descriptions[r] = annotation.description;
                                            else descriptions[r] += Environment.NewLine + annotation.description;
                                            if (colors[r] == null) colors[r] = annotation.color?.ToLower();
                                            else colors[r] += Environment.NewLine + annotation.color?.ToLower();
                                        }
                                    }
                                    else if (annotation.annotationDate != null) {
                                        // A single annotation date matches when each non-zero part
                                        // equals the row's part, so month 0 with day 1 matches the
                                        // first of every month in the given year.
                                        if (
                                            (annotation.annotationDate.year == 0 || annotation.annotationDate.year == dd.Value.Year) &&
                                            (annotation.annotationDate.month == 0 || annotation.annotationDate.month == dd.Value.Month) &&
                                            (annotation.annotationDate.day == 0 || annotation.annotationDate.day == dd.Value.Day)
                                            )
                                        {
                                            if (titles[r] == null) titles[r] = annotation.title;
                                            else titles[r] += Environment.NewLine + annotation.title;
                                            if (descriptions[r] == null) descriptions[r] = annotation.description;
                                            else descriptions[r] += Environment.NewLine + annotation.description;
                                            if (colors[r] == null) colors[r] = annotation.color?.ToLower();
                                            else colors[r] += Environment.NewLine + annotation.color?.ToLower();
                                        }
                                    }
                                }
                            }
                        }
                        // Fill All data with Annotations
                        for (int c = 0; c < dimensions.Count; c++) {
                            if (dimensions[c] == aeCore.g[520]) {
                                currentTable.InsertTextColumn(c, titles, aeCore.g[520]);
                            }
                            else if (dimensions[c] == aeCore.g[521]) {
                                currentTable.InsertTextColumn(c, descriptions, aeCore.g[521]);
                            }
                            else if (dimensions[c] == aeCore.g[522]) {
                                currentTable.InsertTextColumn(c, colors, aeCore.g[522]);
                            }
                        }
                    }

                    // Cleared again, so the comparison batch starts from slice 0.
                    results.Clear();

                    // Mine the comparison period
                    List<Task> previousTasks = new List<Task>();
                    Aeq1qXK previousTable = new Aeq1qXK();
                    // Comparison data is fetched only when the comparison start differs from the
                    // main start. The slicing is the same as above, but the grouping dimension is
                    // not added to groupedDimensions a second time.
                    if (startDate != compareStart) {
                        List<string> dateRanges = new List<string>();
                        if (string.IsNullOrEmpty(dateGrouping)) {
                            dateRanges.Add("\"startDate\":\"" + compareStart.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + compareEnd.ToString("yyyy-MM-dd") + "\"");
                        }
                        else {
                            if (dateGrouping == aeCore.g[511]) {
                                DateTime from = compareStart;
                                DateTime to = from.AddMonths(1).AddDays(-1);
                                if (to > compareEnd) to = compareEnd;
                                while (from <= compareEnd) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from.AddMonths(1).AddDays(-1);
                                    if (to > compareEnd) to = compareEnd;
                                }
                            }
                            else if (dateGrouping == aeCore.g[513]) {
                                DateTime from = compareStart;
                                DateTime to = from.AddDays(6 - (int)from.DayOfWeek).Date;
                                if (to > compareEnd) to = compareEnd;
                                while (from <= compareEnd) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from.AddDays(6);
                                    if (to > compareEnd) to = compareEnd;
                                }
                            }
                            else if (dateGrouping == aeCore.g[515]) {
                                DateTime from = compareStart;
                                DateTime to = from.AddDays((7 - (int)from.DayOfWeek) % 7).Date;
                                if (to > compareEnd) to = compareEnd;
                                while (from <= compareEnd) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from.AddDays(6);
                                    if (to > compareEnd) to = compareEnd;
                                }
                            }
                            else if (dateGrouping == aeCore.g[517]) {
                                DateTime from = compareStart;
                                DateTime to = from;
                                if (to > compareEnd) to = compareEnd;
                                while (from <= compareEnd) {
                                    dateRanges.Add("\"startDate\":\"" + from.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + to.ToString("yyyy-MM-dd") + "\"");
                                    from = to.AddDays(1);
                                    to = from;
                                    if (to > compareEnd) to = compareEnd;
                                }
                            }
                        }

                        for (int i = 0; i < dateRanges.Count; i++) {
                            string dateRange = dateRanges[i];
                            var url = new System.Text.StringBuilder();
                            var body = new System.Text.StringBuilder();
                            BuildReportRequest(propertyId, dimensions, metrics, dateRange, maxRows, filters, sorts, ref url, ref body);
                            int index = i;
                            await throttler.WaitAsync();
                            previousTasks.Add(Task.Run(async () => {
                                try {
                                    await RunReport(accountName, method, propertyId, url, body, index, durationAsDays, rawDates, null, maxRows, cts);
                                }
                                finally {
                                    throttler.Release();
                                }
                            }));
                        }

                        await Task.WhenAll(previousTasks);

                        // Join changing tables
                        if (string.IsNullOrEmpty(dateGrouping)) {
                            // As with the main batch, a missing results[0] throws into the outer
                            // catch.
                            previousTable = results[0];
                        }
                        else {
                            for (int i = 0; i < dateRanges.Count; i++) {
                                string label = i.ToString(aeCore.g[519]);
                                List<string> labels = new List<string>();
                                for (int rc = results[i].RowCount, r = 0; r < rc; r++) {
                                    labels.Add(label);
                                }
                                results[i].InsertTextColumn(0, labels, dateDimensions[dateGrouping]);
                                previousTable.AppendRows(results[i]);
                            }
                        }

                        if (dimensions.Contains(aeCore.g[520]) || dimensions.Contains(aeCore.g[521]) || dimensions.Contains(aeCore.g[522])) {
                            List<string> titles = new List<string>();
                            List<string> descriptions = new List<string>();
                            List<string> colors = new List<string>();
                            int dateColumn = -1;
                            for (int c = 0; c < previousTable.Headers.Count; c++) {
                                if (previousTable.Headers[c] == aeCore.g[272] && previousTable.Types[c] == 3) {
                                    dateColumn = c;
                                    break;
                                }
                            }
                            if (dateColumn == -1) {
                                return aeCore.Ae4yGZ(aeCore.g[523]);
                            }

                            // Annotations for the comparison range replace the ones loaded for the
                            // main range.
                            string annotationError = await LoadAnnotations(accountName, propertyId, compareStart.ToString("yyyy-MM-dd"), compareEnd.ToString("yyyy-MM-dd"), cts);
                            if (annotationError == null) {
                                for (int r = 0; r < previousTable.RowCount; r++) {
                                    titles.Add(null); // Title
                                    descriptions.Add(null); // Description
                                    colors.Add(null); // Color

                                    foreach (Annotation annotation in annotations) {
                                        if (excludeFlagged && annotation.SystemGenerated) continue;
                                        DateTime? dd = previousTable.Dates[dateColumn][r];
                                        if (dd == null) continue;
                                        if (annotation.annotationDateRange != null) {
                                            if (
                                            (annotation.annotationDateRange.startDate.year == 0 ? dd.Value.Year : annotation.annotationDateRange.startDate.year,
                                             annotation.annotationDateRange.startDate.month == 0 ? dd.Value.Month : annotation.annotationDateRange.startDate.month,
                                             annotation.annotationDateRange.startDate.day == 0 ? dd.Value.Day : annotation.annotationDateRange.startDate.day).CompareTo((dd.Value.Year, dd.Value.Month, dd.Value.Day)) <= 0 &&
                                            (annotation.annotationDateRange.endDate.year == 0 ? dd.Value.Year : annotation.annotationDateRange.endDate.year,
                                             annotation.annotationDateRange.endDate.month == 0 ? dd.Value.Month : annotation.annotationDateRange.endDate.month,
                                             annotation.annotationDateRange.endDate.day == 0 ? dd.Value.Day : annotation.annotationDateRange.endDate.day).CompareTo((dd.Value.Year, dd.Value.Month, dd.Value.Day)) >= 0
                                            )
                                            {
                                                if (titles[r] == null) titles[r] = annotation.title;
                                                else titles[r] += Environment.NewLine + annotation.title;
                                                if (descriptions[r] == null) descriptions[r] = annotation.description;
                                                else descriptions[r] += Environment.NewLine + annotation.description;
                                                if (colors[r] == null) colors[r] = annotation.color?.ToLower();
                                                else colors[r] += Environment.NewLine + annotation.color?.ToLower();
                                            }
                                        }
                                        else if (annotation.annotationDate != null) {
                                            if (
                                            (annotation.annotationDate.year == 0 || annotation.annotationDate.year == dd.Value.Year) &&
                                            (annotation.annotationDate.month == 0 || annotation.annotationDate.month == dd.Value.Month) &&
                                            (annotation.annotationDate.day == 0 || annotation.annotationDate.day == dd.Value.Day)
                                            )
                                            {
                                                if (titles[r] == null) titles[r] = annotation.title;
                                                else titles[r] += Environment.NewLine + annotation.title;
                                                if (descriptions[r] == null) descriptions[r] = annotation.description;
                                                else descriptions[r] += Environment.NewLine + annotation.description;
                                                if (colors[r] == null) colors[r] = annotation.color?.ToLower();
                                                else colors[r] += Environment.NewLine + annotation.color?.ToLower();
                                            }
                                        }
                                    }
                                }
                            }
                            // Fill All data with Annotations
                            for (int c = 0; c < dimensions.Count; c++) {
                                if (dimensions[c] == aeCore.g[520]) {
                                    previousTable.InsertTextColumn(c, titles, aeCore.g[520]);
                                }
                                else if (dimensions[c] == aeCore.g[521]) {
                                    previousTable.InsertTextColumn(c, descriptions, aeCore.g[521]);
                                }
                                else if (dimensions[c] == aeCore.g[522]) {
                                    previousTable.InsertTextColumn(c, colors, aeCore.g[522]);
                                }
                            }
                        }
                    }

                    if (cts.IsCancellationRequested) {
                        return aeCore.Ae4yGZ(aeCore.g[0]);
                    }

                    // From all the mined data to create the table to show
                    Aeq1qXK merged = new Aeq1qXK();
                    // Without a comparison the main rows are used unchanged. Otherwise the
                    // comparison table is merged first and the main table second. The comparison
                    // step below takes the earlier of two columns with the same field as the base.
                    if (startDate == compareStart) {
                        propertyTable.AppendRows(currentTable);
                    }
                    else {
                        if (!cts.IsCancellationRequested) {
                            if (previousTable.RowCount > 0) {
                                string title = previousTable.Title;
                                if (!string.IsNullOrEmpty(title)) merged.Title = title;

                                // The prefix names the date range and ends with a newline, which
                                // later code uses to split a merged header into range and field.
                                string prefix = compareStart.ToString(aeCore.g[524]) + aeCore.g[525] + compareEnd.ToString("yyyy-MM-dd") + aeCore.g[50] + Environment.NewLine;
                                merged.MergeByKeys(previousTable, groupedDimensions, prefix);
                            }

                            if (currentTable.RowCount > 0) {
                                string title = currentTable.Title;
                                if (!string.IsNullOrEmpty(title)) merged.Title = title;

                                string prefix = startDate.ToString(aeCore.g[524]) + aeCore.g[525] + endDate.ToString("yyyy-MM-dd") + aeCore.g[50] + Environment.NewLine;
                                merged.MergeByKeys(currentTable, groupedDimensions, prefix);
                            }
                        }
                        // With a comparison option the merged table is rebuilt. Text and date
                        // columns are copied, header-only columns are kept, and numeric columns
                        // are paired by field name.
                        if (comparePrevious || compareYear || compareCustom) {
                            Aeq1qXK comparison = new Aeq1qXK();
                            comparison.Title = merged.Title;
                            List<int> numericColumns = new List<int>();
                            for (int c = 0; c < merged.Headers.Count; c++) {
                                if (merged.Types[c] == 1) {
                                    comparison.addColumn(merged.Texts[c], merged.Headers[c]);
                                }
                                else if (merged.Types[c] == 2) {
                                    numericColumns.Add(c); // Join in a second round
                                }
                                else if (merged.Types[c] == 3) {
                                    comparison.addColumn(merged.Dates[c], merged.Headers[c]);
                                }
                                else if (merged.Types[c] == 0) {
                                    comparison.AddHeaderOnlyColumn(merged.Headers[c]);
                                }
                            }

                            List<string> doneNames = new List<string>();
                            // Numeric columns are matched on the text after their first newline.
                            // The first column with a given field is the base i; every later
                            // column with the same field is added after it, followed by its
                            // difference and percent columns when asked for. Numeric columns
                            // without a newline in the header are left out, and doneNames keeps a
                            // field from being handled twice.
                            for (int n = 0; n < numericColumns.Count; n++) {
                                int i = numericColumns[n];
                                string name = merged.Headers[i];
                                if (name.Contains(Environment.NewLine)) {
                                    string suffix = name.Substring(name.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
                                    if (!doneNames.Contains(suffix)) {
                                        comparison.addColumn(merged.Numbers[i], merged.Headers[i]);
                                        for (int n2 = n + 1; n2 < numericColumns.Count; n2++) {
                                            int j = numericColumns[n2];
                                            string otherName = merged.Headers[j];
                                            if (otherName.Contains(Environment.NewLine)) {
                                                string otherSuffix = otherName.Substring(otherName.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
                                                if (otherSuffix == suffix) {
                                                    comparison.addColumn(merged.Numbers[j], merged.Headers[j]);

                                                    if (addDifference) {
                                                        List<double?> values = new List<double?>();
                                                        for (int r = 0; r < merged.Numbers[i].Count; r++) {
                                                            // The difference is the later value minus the base,
                                                            // with missing values counted as 0: a base of 80 and
                                                            // a later 100 give 20.
                                                            values.Add((merged.Numbers[j][r] ?? 0d) - (merged.Numbers[i][r] ?? 0d));
                                                        }
                                                        comparison.addColumn(values, aeCore.g[526] + Environment.NewLine + suffix);
                                                    }
                                                    if (addPercentChange) {
                                                        List<double?> values = new List<double?>();
                                                        for (int r = 0; r < merged.RowCount; r++) {
                                                            double? from = merged.Numbers[i][r];
                                                            double? to = merged.Numbers[j][r];
                                                            // The percent change is a ratio, not multiplied by
                                                            // 100: a base of 80 and a later 100 give 0.25. A
                                                            // base of 0 or null gives null, and a missing later
                                                            // value counts as 0, giving -1.
                                                            if (from == 0 || from == null) {
                                                                values.Add(null);
                                                            }
                                                            else {
                                                                values.Add(((to ?? 0d) - from) / from);
                                                            }
                                                        }
                                                        comparison.addColumn(values, aeCore.g[527] + Environment.NewLine + suffix);
                                                    }
                                                }
                                            }
                                        }
                                        doneNames.Add(suffix);
                                    }
                                }
                            }

                            comparison.PadColumns();
                            propertyTable = comparison;
                        }
                        else {
                            propertyTable = merged;
                        }
                    }

                    // Headers are renamed through the dictionary returned by Headers. Each index
                    // is checked with ContainsKey before use.
                    SortedDictionary<int, string> headers = propertyTable.Headers;
                    string newLine = Environment.NewLine;
                    // Splitting at the last character of Environment.NewLine works for both "\r\n"
                    // and "\n": the prefix keeps the range label with its line break, and header
                    // keeps the field name.
                    char lastChar = newLine[newLine.Length - 1];
                    for (int c = 0; c < headers.Count(); c++) {
                        if (headers.ContainsKey(c)) {
                            if (!string.IsNullOrEmpty(headers[c])) {
                                // Pre-Check if already exists in Mappings, make direct match.
                                string prefix = null;
                                string header = headers[c];
                                if (header.Contains(lastChar)) {
                                    prefix = header.Substring(0, header.LastIndexOf(lastChar) + 1);
                                    header = header.Substring(header.LastIndexOf(lastChar) + 1);
                                }
                                // operatorNames maps text in a metric expression to the text used
                                // in its request name. Here the request-name text is turned back,
                                // so the header matches the metric as asked for.
                                foreach (string key in operatorNames.Keys) header = header.Replace(operatorNames[key], key);
                                // Lookup order: a Metadata display name by API name, then the
                                // first Mappings label whose value equals the header, then a
                                // category mapping entry of the form "header,label". The category
                                // check uses the full header, prefix included.
                                if (Metadata.ContainsKey(header)) {
                                    headers[c] = prefix + Metadata[header].DisplayName;
                                }
                                else if (Mappings.ContainsValue(header)) {
                                    headers[c] = prefix + Mappings.FirstOrDefault(x => x.Value == header).Key;
                                }
                                else {
                                    // Try to find in category mappings.
                                    foreach (string s in categoryMappings) {
                                        if (s != null && s.StartsWith(headers[c] + ",")) {
                                            headers[c] = prefix + s.Substring(s.IndexOf(',') + 1);
                                            break;
                                        }
                                    }
                                }
                                prefix = null;
                            }
                        }
                    }

                    // If there is more than one property, add the id and name of the property as columns of the table
                    if (properties.Count > 1) {
                        List<string> ids = new List<string>();
                        List<string> names = new List<string>();
                        for (int rc = propertyTable.RowCount, r = 0; r < rc; r++) {
                            ids.Add(propertyId);
                            names.Add(propertyName);
                        }
                        propertyTable.InsertTextColumn(0, ids, aeCore.g[528]);
                        propertyTable.InsertTextColumn(1, names, aeCore.g[529]);
                    }

                    // Join current property data
                    if (result.RowCount == 0) result = propertyTable;
                    else result.AppendRows(propertyTable);
                }

            }
            catch (Exception ex) {
                // Any exception in the property loop, including a missing result slice, ends the
                // whole query with a single message.
                return aeCore.Ae4yGZ(aeCore.g[530] + aeCore.AeQ6kyj + ex?.Message);
            }

            GC.WaitForPendingFinalizers();
            GC.Collect();

            // Prepare final response to be returned.
            object[] response = result.objects();
            return response;
        }

        #endregion

        #region Filters

        /// <summary>
        /// Static form of the filter parsing in RunQuery. It accepts only the AND and OR prefixes,
        /// turns every dimension entry into a stringFilter, and reports no categories. It returns
        /// null when both lists are empty. An error comes back as text starting with "!Exception"
        /// in place of JSON.
        /// </summary>
        public static string BuildFilters(List<string> dimensionFilters, List<string> metricFilters) {
            string AND = aeCore.g[347];
            string OR = aeCore.g[468];
            string NOT = aeCore.g[469];
            string CASE = aeCore.g[470];
            string filters = null;
            if (dimensionFilters.Count > 0) {
                StringBuilder sb = new StringBuilder();
                try {
                    List<string> andGroups = new List<string>();
                    List<string> singleExpressions = new List<string>();
                    string current = null;
                    bool currentIsGroup = false;
                    bool isOr = false;
                    foreach (string filter in dimensionFilters) {
                        isOr = false;
                        bool caseSensitive = false;
                        bool negate = false;
                        string exp1 = filter;
                        if (exp1.StartsWith(OR)) {
                            isOr = true;
                            exp1 = exp1.Substring(OR.Length);
                        }
                        else if (exp1.StartsWith(AND)) {
                            exp1 = exp1.Substring(AND.Length);
                        }
                        // An entry without the g[471] separator throws in Substring and comes back
                        // as the error text.
                        string fieldName = exp1.Substring(0, exp1.IndexOf(aeCore.g[471]));
                        string exp2 = exp1.Substring(exp1.IndexOf(aeCore.g[471]) + 1);
                        string matchType = exp2;
                        if (exp2.Contains(' ')) matchType = exp2.Substring(0, exp2.IndexOf(' '));
                        if (matchType.EndsWith(CASE)) {
                            caseSensitive = true;
                            matchType = matchType.Replace(CASE, string.Empty);
                        }
                        if (matchType.StartsWith(NOT)) {
                            negate = true;
                            matchType = matchType.Replace(NOT, string.Empty);
                        }
                        string matchValue = null;
                        if (exp2.Contains(' ')) matchValue = exp2.Substring(exp2.IndexOf(' ') + 1);
                        StringBuilder exp = new StringBuilder();
                        exp.Append("{\"filter\":{\"fieldName\":\"");
                        exp.Append(fieldName);
                        exp.Append("\",\"stringFilter\":{\"matchType\":\"");
                        exp.Append(matchType);
                        exp.Append("\",\"value\":\"");
                        exp.Append(System.Text.Json.JsonEncodedText.Encode(matchValue ?? string.Empty).Value);
                        exp.Append("\",\"caseSensitive\":");
                        exp.Append(caseSensitive.ToString().ToLower());
                        exp.Append(aeCore.g[473]);
                        if (negate) {
                            exp.Append(aeCore.g[474]);
                            exp.Insert(0, "{\"notExpression\":");
                        }

                        if (string.IsNullOrEmpty(current)) {
                            current = exp.ToString();
                        }
                        else if (isOr) {
                            if (currentIsGroup) andGroups.Add(current);
                            else singleExpressions.Add(current);
                            current = exp.ToString();
                            currentIsGroup = false;
                        }
                        else {
                            currentIsGroup = true;
                            current = current + aeCore.g[475] + exp.ToString();
                        }
                    }
                    if (!string.IsNullOrEmpty(current)) {
                        if (currentIsGroup) andGroups.Add(current);
                        else singleExpressions.Add(current);
                    }
                    if (andGroups.Count + singleExpressions.Count > 1) {
                        sb.Append("\"dimensionFilter\":");
                        sb.Append("{\"orGroup\":{\"expressions\":[");
                        bool needComma = false;
                        foreach (string e in andGroups) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append("{\"andGroup\":{\"expressions\":[");
                            sb.Append(e);
                            sb.Append(aeCore.g[476]);
                        }
                        foreach (string e in singleExpressions) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append(e);
                        }
                        sb.Append(aeCore.g[476]);
                    }
                    else if (andGroups.Count == 1) {
                        sb.Append("\"dimensionFilter\":");
                        sb.Append("{\"andGroup\":{\"expressions\":[");
                        sb.Append(andGroups[0]);
                        sb.Append(aeCore.g[476]);
                    }
                    else if (singleExpressions.Count == 1) {
                        sb.Append("\"dimensionFilter\":");
                        sb.Append(singleExpressions[0]);
                    }
                }
                catch (Exception ex) {
                    return "!Exception " + aeCore.g[531] + aeCore.AeQ6kyj + ex?.Message;
                }
                filters = sb.ToString();
            }
            if (metricFilters.Count > 0) {
                StringBuilder sb = new StringBuilder();
                try {
                    List<string> andGroups = new List<string>();
                    List<string> singleExpressions = new List<string>();
                    string current = null;
                    bool currentIsGroup = false;
                    bool isOr = false;
                    foreach (string filter in metricFilters) {
                        isOr = false;
                        bool negate = false;
                        string exp1 = filter;
                        if (exp1.StartsWith(OR)) {
                            isOr = true;
                            exp1 = exp1.Substring(OR.Length);
                        }
                        else if (exp1.StartsWith(AND)) {
                            exp1 = exp1.Substring(AND.Length);
                        }
                        string fieldName = exp1.Substring(0, exp1.IndexOf(aeCore.g[471]));
                        string exp2 = exp1.Substring(exp1.IndexOf(aeCore.g[471]) + 1);
                        string operation = exp2;
                        if (exp2.Contains(' ')) operation = exp2.Substring(0, exp2.IndexOf(' '));
                        if (operation.StartsWith(NOT)) {
                            negate = true;
                            operation = operation.Replace(NOT, string.Empty);
                        }
                        string matchValue = null;
                        if (exp2.Contains(' ')) matchValue = exp2.Substring(exp2.IndexOf(' ') + 1);
                        StringBuilder exp = new StringBuilder();
                        exp.Append("{\"filter\":{\"fieldName\":\"");
                        exp.Append(fieldName);
                        exp.Append("\",\"numericFilter\":{\"operation\":\"");
                        exp.Append(operation);
                        exp.Append("\",\"value\":{\"doubleValue\":");
                        exp.Append(matchValue);
                        exp.Append(aeCore.g[474]);
                        exp.Append(aeCore.g[473]);
                        if (negate) {
                            exp.Append(aeCore.g[474]);
                            exp.Insert(0, "{\"notExpression\":");
                        }

                        if (string.IsNullOrEmpty(current)) {
                            current = exp.ToString();
                        }
                        else if (isOr) {
                            if (currentIsGroup) andGroups.Add(current);
                            else singleExpressions.Add(current);
                            current = exp.ToString();
                            currentIsGroup = false;
                        }
                        else {
                            currentIsGroup = true;
                            current = current + aeCore.g[475] + exp.ToString();
                        }
                    }
                    if (!string.IsNullOrEmpty(current)) {
                        if (currentIsGroup) andGroups.Add(current);
                        else singleExpressions.Add(current);
                    }
                    if (andGroups.Count + singleExpressions.Count > 1) {
                        sb.Append("\"metricFilter\":");
                        sb.Append("{\"orGroup\":{\"expressions\":[");
                        bool needComma = false;
                        foreach (string e in andGroups) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append("{\"andGroup\":{\"expressions\":[");
                            sb.Append(e);
                            sb.Append(aeCore.g[476]);
                        }
                        foreach (string e in singleExpressions) {
                            if (needComma) sb.Append(aeCore.g[475]);
                            needComma = true;
                            sb.Append(e);
                        }
                        sb.Append(aeCore.g[476]);
                    }
                    else if (andGroups.Count == 1) {
                        sb.Append("\"metricFilter\":");
                        sb.Append("{\"andGroup\":{\"expressions\":[");
                        sb.Append(andGroups[0]);
                        sb.Append(aeCore.g[476]);
                    }
                    else if (singleExpressions.Count == 1) {
                        sb.Append("\"metricFilter\":");
                        sb.Append(singleExpressions[0]);
                    }
                }
                catch (Exception ex) {
                    return "!Exception " + aeCore.g[532] + aeCore.AeQ6kyj + ex?.Message;
                }
                // The metric filter JSON goes after the dimension filter, joined by the g[475]
                // separator, as in RunQuery.
                if (string.IsNullOrEmpty(filters)) filters = sb.ToString();
                else filters = filters + aeCore.g[475] + sb.ToString();
            }
            return filters;
        }

        /// <summary>
        /// Flattens one decoded JSON value into rows of the column buffers. Each scalar gets a
        /// column named by its key path joined with g[335]; a repeated path reuses its column, and
        /// a new path takes number columnNames.Count. A nested dictionary adds its values to the
        /// current row (nested is true, so no row is written there). Each array element gets a copy
        /// of the row so far and is written as its own row. Keys listed in ignoredKeys are skipped.
        /// </summary>
        private void FlattenJson(object o, ref Dictionary<int, object> row, string path, bool nested) {
            string prefix = path;
            if (o == null) {
                string name = prefix;
                int column = columnNames.Count;
                for (int i = 0; i < columnNames.Count; i++) {
                    if (!columnNames.ContainsKey(i)) {
                        columnNames.Add(i, null);
                    }
                    if (name == columnNames[i]) {
                        column = i;
                        break;
                    }
                }
                if (column == columnNames.Count) columnNames.Add(column, name);

                row.Add(column, null);
                rowPending = true;
            }
            else if (o.GetType() == typeof(string) || o.GetType() == typeof(double) || o.GetType() == typeof(bool)) {
                string name = prefix;
                int column = columnNames.Count;
                for (int i = 0; i < columnNames.Count; i++) {
                    if (!columnNames.ContainsKey(i)) {
                        columnNames.Add(i, null);
                    }
                    if (name == columnNames[i]) {
                        column = i;
                        break;
                    }
                }
                if (column == columnNames.Count) columnNames.Add(column, name);

                row.Add(column, o);
                rowPending = true;
            }
            else if (o.GetType() == typeof(Dictionary<string, object>)) {
                // This dictionary's scalars are placed first, then its nested dictionaries, then
                // its arrays, so array rows copy a parent row that already holds all of the
                // parent's own values.
                if (!string.IsNullOrEmpty(path)) prefix = path + aeCore.g[335];
                Dictionary<string, object> item = o as Dictionary<string, object>;
                foreach (string key in item.Keys) {
                    if (!ignoredKeys.Contains(key)) {
                        if (item[key] == null) {
                            string name = prefix + key;
                            int column = columnNames.Count;
                            for (int i = 0; i < columnNames.Count; i++) {
                                if (!columnNames.ContainsKey(i)) {
                                    columnNames.Add(i, null);
                                }
                                if (name == columnNames[i]) {
                                    column = i;
                                    break;
                                }
                            }
                            if (column == columnNames.Count) columnNames.Add(column, name);

                            row.Add(column, null);
                            rowPending = true;
                        }
                        else if (item[key].GetType() == typeof(string) || item[key].GetType() == typeof(double) || item[key].GetType() == typeof(bool)) {
                            string name = prefix + key;
                            int column = columnNames.Count;
                            for (int i = 0; i < columnNames.Count; i++) {
                                if (!columnNames.ContainsKey(i)) {
                                    columnNames.Add(i, null);
                                }
                                if (name == columnNames[i]) {
                                    column = i;
                                    break;
                                }
                            }
                            if (column == columnNames.Count) columnNames.Add(column, name);

                            row.Add(column, item[key]);
                            rowPending = true;
                        }
                    }
                }
                foreach (string key in item.Keys) {
                    if (!ignoredKeys.Contains(key)) {
                        if (item[key] != null && item[key].GetType() == typeof(Dictionary<string, object>)) {
                            FlattenJson(item[key], ref row, prefix + key, true);
                        }
                    }
                }
                foreach (string key in item.Keys) {
                    if (!ignoredKeys.Contains(key)) {
                        if (item[key] != null && item[key].GetType() == typeof(System.Collections.ArrayList)) {
                            System.Collections.ArrayList list = (System.Collections.ArrayList)item[key];
                            // Elements of two sibling arrays are written as separate rows, each
                            // carrying the parent values; they are not combined with one another.
                            foreach (object child in list) {
                                Dictionary<int, object> childRow = new Dictionary<int, object>();
                                foreach (int i in row.Keys) {
                                    childRow.Add(i, row[i]);
                                }
                                // When a dictionary holds a non-empty array, the last child
                                // written clears rowPending, so the parent row is not written
                                // again by itself. With no array, or an empty one, the parent row
                                // is written at the end.
                                FlattenJson(child, ref childRow, prefix + key, false);
                            }
                        }
                    }
                }
            }
            // Writing a row gives every known column one more entry. Column 0's length is taken as
            // the row count, and a shorter column is first padded with nulls up to it, so a column
            // that appears late lines up with earlier rows. A value seen only as null never
            // creates a column list.
            if (rowPending && !nested) {
                int rowCount = 0;
                if (textColumns.ContainsKey(0)) rowCount = textColumns[0].Count; // It helps if there is at least a column of data
                else if (numberColumns.ContainsKey(0)) rowCount = numberColumns[0].Count;
                for (int i = 0; i < columnNames.Count; i++) {
                    if (!row.ContainsKey(i) || row[i] == null) {
                        if (textColumns.ContainsKey(i)) {
                            if (rowCount > textColumns[i].Count()) {
                                for (int r = textColumns[i].Count; r < rowCount; r++) {
                                    textColumns[i].Add(null);
                                }
                            }
                            textColumns[i].Add(null);
                        }
                        else if (numberColumns.ContainsKey(i)) {
                            if (rowCount > numberColumns[i].Count()) {
                                for (int r = numberColumns[i].Count; r < rowCount; r++) {
                                    numberColumns[i].Add(null);
                                }
                            }
                            numberColumns[i].Add(null);
                        }
                    }
                    else if (row[i].GetType() == typeof(string)) {
                        if (!textColumns.ContainsKey(i)) {
                            textColumns.Add(i, new List<string>());
                        }
                        if (rowCount > textColumns[i].Count()) {
                            for (int r = textColumns[i].Count; r < rowCount; r++) {
                                textColumns[i].Add(null);
                            }
                        }
                        textColumns[i].Add(row[i] as string);
                    }
                    else if (row[i].GetType() == typeof(bool)) {
                        if (!textColumns.ContainsKey(i)) {
                            textColumns.Add(i, new List<string>());
                        }
                        if (rowCount > textColumns[i].Count()) {
                            for (int r = textColumns[i].Count; r < rowCount; r++) {
                                textColumns[i].Add(null);
                            }
                        }
                        // Booleans are stored as lower-case text, "true" or "false".
                        textColumns[i].Add(((bool)row[i]).ToString().ToLower());
                    }
                    else if (row[i].GetType() == typeof(double)) {
                        if (!numberColumns.ContainsKey(i)) {
                            numberColumns.Add(i, new List<double?>());
                        }
                        if (rowCount > numberColumns[i].Count()) {
                            for (int r = numberColumns[i].Count; r < rowCount; r++) {
                                numberColumns[i].Add(null);
                            }
                        }
                        double? value = (double)row[i];
                        numberColumns[i].Add(value);
                    }
                }
                rowPending = false;
            }
        }

        #endregion

        #region MainObject

        /// <summary>
        /// Shared by LoadAccounts and LoadMetadata.
        /// </summary>
        private JsonDecoder jsonDecoder = new JsonDecoder();
        /// <summary>
        /// Filled by RunReport tasks on pool threads, which is why it is a concurrent dictionary;
        /// the key is the slice index.
        /// </summary>
        internal System.Collections.Concurrent.ConcurrentDictionary<int, Aeq1qXK> results = new System.Collections.Concurrent.ConcurrentDictionary<int, Aeq1qXK>();

        private string mappingsFileName = aeCore.g[427];

        /// <summary>
        /// Column buffers written by FlattenJson. They live on the instance, so rows build up
        /// across calls until cleared.
        /// </summary>
        private Dictionary<int, List<string>> textColumns = new Dictionary<int, List<string>>();
        private Dictionary<int, List<double?>> numberColumns = new Dictionary<int, List<double?>>();
        private Dictionary<int, string> columnNames = new Dictionary<int, string>();

        /// <summary>
        /// Set when a value has been added to the row being built, and cleared when that row is
        /// written.
        /// </summary>
        private bool rowPending = false;

        private string[] ignoredKeys = new string[] { aeCore.g[533], aeCore.g[534], aeCore.g[535], aeCore.g[536], aeCore.g[537] };

        private bool isExecuting { get; set; } = false;

        internal string extraInfo = null;
        internal List<AnalyticsAccount> accounts = new List<AnalyticsAccount>();
        internal List<Annotation> annotations = new List<Annotation>();
        /// <summary>
        /// Rows asked for per request. RunReport fetches the next page when a page has more than
        /// pageSize - 100 rows.
        /// </summary>
        private int pageSize = 50000;

        /// <summary>
        /// Six pairs of operator text and replacement text. BuildReportRequest swaps keys for
        /// values to name expression metrics, while ParseReport and the header renaming in RunQuery
        /// swap values back.
        /// </summary>
        private Dictionary<string, string> operatorNames = new Dictionary<string, string>() {
            { aeCore.g[54], aeCore.g[568] },
            { aeCore.g[335], aeCore.g[569] },
            { aeCore.g[58], aeCore.g[570] },
            { aeCore.g[538], aeCore.g[571] },
            { aeCore.g[572], aeCore.g[573] },
            { aeCore.g[574], aeCore.g[575] }
        };
        #endregion

        public Connector() {

        }

        /// <summary>
        /// Sets the static Instance and Engine, so the most recently built connector decides which
        /// Engine every static member uses.
        /// </summary>
        public Connector(Engine settings) {
            Instance = this;
            Engine = settings;
        }

        public string GetId() {
            return Id;
        }

        public string GetDisplayName() {
            return DisplayName;
        }

        /// <summary>
        /// Returns a new collection on each call.
        /// </summary>
        public System.Collections.Specialized.NameValueCollection Aevk4w() {
            return AeKB2w;
        }

        /// <summary>
        /// Waits until it is on the UI context. For the two known list names, the static ListValues
        /// is replaced by what Engine.AeKjy returns for the matching setting key; any other name
        /// returns a copy of values. A cancelled token, or an exception, gives the original values
        /// back.
        /// </summary>
        public async Task<List<string>> GetListValues(string listName, List<string> values, CancellationTokenSource cts) {
            if (cts.IsCancellationRequested) {
                return values;
            }
            while (!aeCore.IsOnUiContext) {
                await aeCore.UiContext;
            }
            ListValues = new List<string>(values);
            try {
                isExecuting = false;

                if (listName == aeCore.g[543]) {
                    string settingKey = aeCore.g[544];
                    ListValues = await Connector.Engine.AeKjy(settingKey, values, 700, 800, cts);
                }
                else if (listName == aeCore.g[545]) {
                    string settingKey = aeCore.g[546];
                    ListValues = await Connector.Engine.AeKjy(settingKey, values, 700, 800, cts);
                }
                return ListValues;
            }
            catch {

            }
            return values;
        }

        /// <summary>
        /// Dispatches on action. An unknown action gives null, as does a token that is already
        /// cancelled.
        /// </summary>
        public async Task<object> Execute(string action, string request, CancellationTokenSource cts) {

            if (cts.IsCancellationRequested) return null;

            isExecuting = true;
            object response = null;
            if (action == aeCore.g[547]) response = await SetDefaultAccount(request, cts);
            else if (action == aeCore.g[548]) response = await RunQuery(request, cts);
            return response;
        }

        /// <summary>
        /// The namespace with the g[35] text removed, so renaming the namespace changes the id.
        /// </summary>
        public static string Id {
            get {
                Type t = typeof(Connector);
                string space = t.Namespace;
                return space.Replace(aeCore.g[35], string.Empty);
            }
        }

        /// <summary>
        /// Builds a new collection with one pair on every call.
        /// </summary>
        public static System.Collections.Specialized.NameValueCollection AeKB2w {
            get {
                System.Collections.Specialized.NameValueCollection c = new System.Collections.Specialized.NameValueCollection();
                c.Add(aeCore.g[549], aeCore.g[550]);
                return c;
            }
        }

        #region GA Methods

        /// <summary>
        /// Caches per account name: a cached list is reused without a request. Otherwise account
        /// pages are fetched with one token, following the g[560] page token until none comes back.
        /// Each decoded row gives one account. Its properties are read from flattened columns whose
        /// names carry an index: empty for the first, then g[538] followed by 1, 2 and so on, until
        /// a row has no property id. Any exception gives the not-linked message.
        /// </summary>
        internal async Task<string> LoadAccounts(string accountName, CancellationTokenSource cts) {
            if (cts.IsCancellationRequested) return null;

            if (AccountCache.ContainsKey(accountName)) {

                accounts = AccountCache[accountName];

                return null;
            }

            accounts = new List<AnalyticsAccount>();

            try {
                string separator = aeCore.g[335];
                string url = AdminApiBeta + aeCore.g[551];
                if (!string.IsNullOrEmpty(Engine.Ae5b3yX)) url = url + aeCore.g[552] + Engine.Ae5b3yX;
                string token = await GoogleAccountStore.GetAccessTokenAsync(accountName, false, cts);
                if (string.IsNullOrEmpty(token)) return aeCore.g[443] + aeCore.AeQ6kyj + accountName;

                string err = null;
                string nextPg = null;
                string baseUrl = url;
                do {
                    // ConfigureAwait(false) lets the rest of the loop, including the changes to
                    // accounts and AccountCache, run on a pool thread.
                    string response = await aeCore.AeQk2x3g("GET", url, token, null, "application/json", null, false, 100, aeCore.g[553], cts).ConfigureAwait(false);
                    if (cts.IsCancellationRequested) {
                        err = aeCore.g[0];
                        nextPg = null;
                    }
                    else {
                        if (string.IsNullOrEmpty(response)) {
                            nextPg = null;
                        }
                        else if (response.StartsWith('!')) {
                            err = response;
                            nextPg = null;
                        }
                        else {
                            // The response is decoded into a grid with flattened field names in
                            // row 0 and one account per later row; columns maps each name to its
                            // index.
                            object[,] values = jsonDecoder.JsonDecode(response, aeCore.g[554], aeCore.g[116]);
                            if (values != null && values.GetLength(0) > 1) {
                                Dictionary<string, int> columns = new Dictionary<string, int>();
                                for (int i = 0; i < values.GetLength(1); i++) {
                                    if (values[0, i] != null) columns.Add(values[0, i].ToString(), i);
                                }
                                for (int r = 1; r < values.GetLength(0); r++) {
                                    AnalyticsAccount row = new AnalyticsAccount();
                                    string accountId = GetCell(columns, values, aeCore.g[440], r);
                                    // A row without an account id is skipped.
                                    if (accountId == null) continue;
                                    row.Id = accountId.Replace(aeCore.g[555], aeCore.g[116]);
                                    row.Name = GetCell(columns, values, aeCore.g[556], r);
                                    row.Properties = new List<AnalyticsProperty>();
                                    int cont = 0;
                                    string index = string.Empty;
                                    while (true) {
                                        string propertyPath = aeCore.g[557] + index + separator;
                                        AnalyticsProperty property = new AnalyticsProperty();
                                        string propertyId = GetCell(columns, values, propertyPath + aeCore.g[558], r);
                                        if (propertyId == null) break;
                                        // Ids are stored with the g[555] and g[559] text removed;
                                        // BuildReportRequest puts g[559] back in front of the
                                        // property id.
                                        property.Id = propertyId.Replace(aeCore.g[559], aeCore.g[116]);
                                        property.Name = GetCell(columns, values, propertyPath + aeCore.g[556], r);
                                        row.Properties.Add(property);
                                        cont++;
                                        index = aeCore.g[538] + cont.ToString();
                                    }
                                    accounts.Add(row);
                                }
                            }

                            // The cache entry is rewritten after every page with the same list,
                            // which keeps growing as later pages are added, so the cached value
                            // ends up holding all pages.
                            if (AccountCache.ContainsKey(accountName)) AccountCache.Remove(accountName);
                            AccountCache.Add(accountName, accounts);
                            nextPg = null;
                            values = jsonDecoder.JsonDecode(response, null);
                            if (values != null && values.GetLength(0) > 1) {
                                for (int i = 0; i < values.GetLength(1); i++) {
                                    if (values[0, i]?.ToString() == aeCore.g[560]) {
                                        nextPg = values[1, i]?.ToString();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Each next page is requested from the base url plus the token. The loop ends
                    // on an empty token, which every error path sets.
                    url = baseUrl + aeCore.g[561] + nextPg;
                } while (!string.IsNullOrEmpty(nextPg));
                return err;
            }
            catch { }
            return aeCore.g[443] + aeCore.AeQ6kyj + accountName;
        }

        /// <summary>
        /// Clears annotations first, so any failure leaves an empty list. Pages are read through
        /// System.Text.Json into AnnotationPage and added in order until nextPageToken is empty.
        /// Errors come back as text rather than as exceptions.
        /// </summary>
        internal async Task<string> LoadAnnotations(string accountName, string propertyId, string startDate, string endDate, CancellationTokenSource cts) {
            annotations.Clear();
            if (cts.IsCancellationRequested) return null;
            try {
                string url = AdminApiAlpha + aeCore.g[562];
                url = url + propertyId + aeCore.g[563] + startDate + aeCore.g[564] + endDate + aeCore.g[565];
                string token = await GoogleAccountStore.GetAccessTokenAsync(accountName, false, cts);
                if (string.IsNullOrEmpty(token)) return aeCore.g[443] + aeCore.AeQ6kyj + accountName;

                string err = null;
                string nextPg = null;
                string baseUrl = url;
                do {
                    string response = await aeCore.AeQk2x3g("GET", url, token, null, "application/json", null, false, 100, aeCore.g[566], cts).ConfigureAwait(false);
                    if (cts.IsCancellationRequested) {
                        err = aeCore.g[0];
                        nextPg = null;
                    }
                    else {
                        if (string.IsNullOrEmpty(response)) {
                            nextPg = null;
                        }
                        else if (response.StartsWith('!')) {
                            err = response;
                            nextPg = null;
                        }
                        else {
                            var page = System.Text.Json.JsonSerializer.Deserialize<AnnotationPage>(response);
                            nextPg = page.nextPageToken;
                            if (page.reportingDataAnnotations != null) annotations.AddRange(page.reportingDataAnnotations);
                        }
                    }
                    url = baseUrl + aeCore.g[561] + nextPg;
                } while (!string.IsNullOrEmpty(nextPg));
                return err;
            }
            catch (Exception ex) {
                return aeCore.g[567] + aeCore.AeQ6kyj + ex.Message;
            }
        }

        /// <summary>
        /// Loads field metadata for one property, using LoadedProperty to return at once when that
        /// property is already loaded. An empty id becomes g[258]. Metadata and FieldCategories are
        /// cleared before the request, so a failed request leaves both empty with LoadedProperty
        /// unchanged, and the next call tries again.
        /// </summary>
        internal async Task<string> LoadMetadata(string accountName, string propertyId, CancellationTokenSource cts) {

            if (cts.IsCancellationRequested) return null;

            if (string.IsNullOrEmpty(propertyId)) propertyId = aeCore.g[258];
            if (LoadedProperty == propertyId) return null;
            Metadata.Clear();
            FieldCategories.Clear();
            string url = DataApi + aeCore.g[559] + propertyId + aeCore.g[576];
            string token = await GoogleAccountStore.GetAccessTokenAsync(accountName, false, cts);
            if (string.IsNullOrEmpty(token)) return aeCore.g[443] + aeCore.AeQ6kyj + accountName;

            await Connector.Throttle();
            string response = await aeCore.AeQk2x3g("GET", url, token, null, "application/json", null, false, 100, aeCore.g[577], cts).ConfigureAwait(false);

            if (cts.IsCancellationRequested) return aeCore.g[0];

            if (string.IsNullOrEmpty(response)) return "!Error " + aeCore.g[578];
            if (response.StartsWith('!')) return response;

            // usedNames spans dimensions and metrics, so display names stay unique across both:
            // the second "Views" becomes "Views1" and the third "Views2".
            List<string> usedNames = new List<string>();
            string separator = aeCore.g[475];
            string quote = "\"";
            try {
                // Dimensions are decoded first, one field per row, and every dimension gets the
                // type g[580].
                object[,] values = jsonDecoder.JsonDecode(response, aeCore.g[451], aeCore.g[116]);
                int rowCount = values.GetLength(0);
                int colCount = values.GetLength(1);
                for (int row = 1; row < rowCount; row++) {
                    MetadataField m = new MetadataField();
                    string categories = null;
                    for (int col = 0; col < colCount; col++) {
                        if (values[0, col]?.ToString() == aeCore.g[579]) {
                            m.ApiName = values[row, col]?.ToString();
                            m.Type = aeCore.g[580];
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[581]) {
                            string value = values[row, col]?.ToString();
                            if (!usedNames.Contains(value)) {
                                m.DisplayName = value;
                                usedNames.Add(value);
                            }
                            else {
                                int counter = 1;
                                for (; usedNames.Contains(value + counter.ToString()); counter++) { }
                                m.DisplayName = value + counter.ToString();
                                usedNames.Add(value + counter.ToString());
                            }
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[582]) {
                            string value = values[row, col]?.ToString();
                            if (!string.IsNullOrEmpty(value)) {
                                // A description containing a quote, the separator, CR or LF is
                                // quoted CSV-style with inner quotes doubled: a"b becomes "a""b".
                                if (value.Contains(quote) || value.Contains(separator) || value.Contains('\r') || value.Contains('\n')) value = quote + value.Replace(quote, quote + quote) + quote;
                            }
                            m.description = value;
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[583]) {
                            m.Category = values[row, col]?.ToString();
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[584]) {
                            m.AeBgq = values[row, col]?.ToString();
                        }
                        else {
                            string header = values[0, col]?.ToString();
                            if (header != null && header.StartsWith(aeCore.g[585])) {
                                string value = values[row, col]?.ToString();
                                if (value != null) {
                                    // Each category value maps to the first field that listed it.
                                    // The field keeps all its categories, joined by the separator,
                                    // once the last column is reached.
                                    if (!FieldCategories.ContainsKey(value)) FieldCategories.Add(value, m.ApiName);
                                    if (string.IsNullOrEmpty(categories)) categories = value;
                                    else categories = categories + separator + value;
                                }
                            }
                            if (col == colCount - 1) m.Aevv6j = categories;
                        }
                    }
                    // The first field with a given API name wins; later duplicates are dropped.
                    if (!Metadata.ContainsKey(m.ApiName)) Metadata.Add(m.ApiName, m);
                    categories = null;
                }
                // Metrics are decoded the same way, taking their type from the g[587] column.
                values = jsonDecoder.JsonDecode(response, aeCore.g[450], aeCore.g[116]);
                rowCount = values.GetLength(0);
                colCount = values.GetLength(1);
                for (int row = 1; row < rowCount; row++) {
                    MetadataField m = new MetadataField();
                    string categories = null;
                    for (int col = 0; col < colCount; col++) {
                        if (values[0, col]?.ToString() == aeCore.g[579]) {
                            m.ApiName = values[row, col]?.ToString();
                            if (m.ApiName.StartsWith(aeCore.g[586])) await Task.Yield();
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[581]) {
                            string value = values[row, col]?.ToString();
                            if (!usedNames.Contains(value)) {
                                m.DisplayName = value;
                                usedNames.Add(value);
                            }
                            else {
                                int counter = 1;
                                for (; usedNames.Contains(value + counter.ToString()); counter++) { }
                                m.DisplayName = value + counter.ToString();
                                usedNames.Add(value + counter.ToString());
                            }
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[582]) {
                            string value = values[row, col]?.ToString();
                            if (!string.IsNullOrEmpty(value)) {
                                if (value.Contains(quote) || value.Contains(separator) || value.Contains('\r') || value.Contains('\n')) value = quote + value.Replace(quote, quote + quote) + quote;
                            }
                            m.description = value;
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[587]) {
                            m.Type = values[row, col]?.ToString();
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[583]) {
                            m.Category = values[row, col]?.ToString();
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[584]) {
                            m.AeBgq = values[row, col]?.ToString();
                        }
                        else if (values[0, col]?.ToString() == aeCore.g[585]) {
                            string header = values[0, col]?.ToString();
                            if (header != null && header.StartsWith(aeCore.g[585])) {
                                string value = values[row, col]?.ToString();
                                if (value != null) {
                                    if (!FieldCategories.ContainsKey(value)) FieldCategories.Add(value, m.ApiName);
                                    if (string.IsNullOrEmpty(categories)) categories = value;
                                    else categories = categories + separator + value;
                                }
                            }
                            if (col == colCount - 1) m.Aevv6j = categories;
                        }
                    }
                    if (!Metadata.ContainsKey(m.ApiName)) Metadata.Add(m.ApiName, m);
                    categories = null;
                }
            }
            catch { }
            // The three annotation fields are always added, so annotation columns can be renamed
            // like real fields. LoadedProperty is set even when parsing above failed, so a partial
            // map stays until another property is asked for.
            MetadataField titleField = new MetadataField(aeCore.g[520], aeCore.g[588], null, aeCore.g[580], aeCore.g[589], null);
            Metadata.Add(titleField.ApiName, titleField);
            MetadataField descriptionField = new MetadataField(aeCore.g[521], aeCore.g[590], null, aeCore.g[580], aeCore.g[589], null);
            Metadata.Add(descriptionField.ApiName, descriptionField);
            MetadataField colorField = new MetadataField(aeCore.g[522], aeCore.g[591], null, aeCore.g[580], aeCore.g[589], null);
            Metadata.Add(colorField.ApiName, colorField);
            LoadedProperty = propertyId;
            return null;
        }

        /// <summary>
        /// Builds the report url and JSON body for one date range. Dimensions starting with g[594]
        /// are left out of the request. A metric containing operator text becomes an expression
        /// metric: its name has each operator replaced by its operatorNames value, and its
        /// expression is the metric as written. The offset value is the text [OFFSET]; RunReport
        /// substitutes the page offset into the body before each request.
        /// </summary>
        private bool BuildReportRequest(string propertyId, List<string> dimensions, List<string> metrics, string dateRange, int maxRows, string filters, List<string> sorts, ref StringBuilder url, ref StringBuilder body) {
            url.Append(DataApi);
            url.Append(aeCore.g[559]).Append(propertyId);
            url.Append(aeCore.g[592]);
            body.Append(aeCore.g[593]);
            if (dimensions.Count > 0) {
                body.Append("\"dimensions\":[");
                bool needComma = false;
                foreach (string dimension in dimensions) {
                    if (!dimension.StartsWith(aeCore.g[594])) {
                        if (needComma) body.Append(aeCore.g[475]);
                        else needComma = true;
                        body.Append("{\"name\":\"");
                        body.Append(dimension).Append("\"}");
                    }
                }
                body.Append(aeCore.g[595]);
            }
            body.Append("\"metrics\":[");
            bool metricComma = false;
            foreach (string metric in metrics) {
                if (metricComma) body.Append(aeCore.g[475]);
                else metricComma = true;
                string name = metric;
                bool isExpression = false;
                foreach (string op in operatorNames.Keys) {
                    if (name.Contains(op)) {
                        isExpression = true;
                        name = name.Replace(op, operatorNames[op]);
                    }
                }
                if (isExpression) {
                    body.Append("{\"name\":\"");
                    body.Append(name);
                    body.Append("\",");
                    body.Append("\"expression\":\"");
                    body.Append(metric).Append("\"}");
                }
                else {
                    body.Append("{\"name\":\"");
                    body.Append(metric).Append("\"}");
                }
            }
            body.Append(aeCore.g[595]);
            body.Append("\"dateRanges\":[{");
            body.Append(dateRange);
            body.Append(aeCore.g[596]);
            body.Append("\"offset\":\"[OFFSET]\",");
            body.Append("\"limit\":\"");
            // The limit is pageSize when there is no maximum or the maximum exceeds a page, and
            // maxRows otherwise: 200 gives 200, and 80000 gives 50000.
            if (maxRows == 0 || maxRows > pageSize) {
                body.Append(pageSize.ToString());
            }
            else {
                body.Append(maxRows.ToString());
            }
            body.Append("\",");
            if (!string.IsNullOrEmpty(filters)) {
                body.Append(filters);
                // The separator is added only when the filter text does not already end with it,
                // so exactly one separator comes before the next field.
                if (!filters.EndsWith(aeCore.g[475])) body.Append(aeCore.g[475]);
            }
            if (sorts.Count > 0) {
                bool sortComma = false;
                body.Append("\"orderBys\":[");
                foreach (string sort in sorts) {
                    if (sortComma) body.Append(aeCore.g[475]);
                    sortComma = true;
                    // A sort entry is a direction word, the g[471] separator and a field name. A
                    // direction starting with g[597] sorts ascending, and any other direction
                    // sorts descending. Directions longer than four characters sort a dimension,
                    // with the order type chosen by whether the word contains g[470] or g[599];
                    // shorter ones sort a metric.
                    string direction = sort.Substring(0, sort.IndexOf(aeCore.g[471]));
                    if (direction.StartsWith(aeCore.g[597])) body.Append("{\"desc\":false,");
                    else body.Append("{\"desc\":true,");
                    if (direction.Length > 4) {
                        body.Append("\"dimension\":{\"dimensionName\":\"");
                        string field = sort.Substring(sort.IndexOf(aeCore.g[471]) + 1);
                        body.Append(field);
                        body.Append("\",\"orderType\":\"");
                        if (direction.Contains(aeCore.g[470])) body.Append(aeCore.g[598]);
                        else if (direction.Contains(aeCore.g[599])) body.Append(aeCore.g[600]);
                        else body.Append(aeCore.g[601]);
                        body.Append("\"}}");
                    }
                    else {
                        body.Append("\"metric\":{\"metricName\":\"");
                        string field = sort.Substring(sort.IndexOf(aeCore.g[471]) + 1);
                        body.Append(field);
                        body.Append("\"}}");
                    }
                }
                body.Append(aeCore.g[595]);
            }
            // keepEmptyRows asks for rows whose metrics are all zero, and returnPropertyQuota asks
            // for the quota block that RunReport reads.
            body.Append("\"keepEmptyRows\":true,\"returnPropertyQuota\":true}");
            return true;
        }

        /// <summary>
        /// Realtime form of the body: every dimension is sent, and there is no date range, offset
        /// or keepEmptyRows.
        /// </summary>
        private bool BuildRealtimeRequest(string propertyId, List<string> dimensions, List<string> metrics, string dateRange, int maxRows, string filters, List<string> sorts, ref StringBuilder url, ref StringBuilder body) {
            url.Append(DataApi);
            url.Append(aeCore.g[559]).Append(propertyId);
            url.Append(aeCore.g[602]);
            body.Append(aeCore.g[593]);
            if (dimensions.Count > 0) {
                body.Append("\"dimensions\":[");
                bool needComma = false;
                foreach (string dimension in dimensions) {
                    if (needComma) body.Append(aeCore.g[475]);
                    else needComma = true;
                    body.Append("{\"name\":\"");
                    body.Append(dimension).Append("\"}");
                }
                body.Append(aeCore.g[595]);
            }
            body.Append("\"metrics\":[");
            bool metricComma = false;
            foreach (string metric in metrics) {
                if (metricComma) body.Append(aeCore.g[475]);
                else metricComma = true;
                string name = metric;
                bool isExpression = false;
                foreach (string op in operatorNames.Keys) {
                    if (name.Contains(op)) {
                        isExpression = true;
                        name = name.Replace(op, operatorNames[op]);
                    }
                }
                if (isExpression) {
                    body.Append("{\"name\":\"");
                    body.Append(name);
                    body.Append("\",");
                    body.Append("\"expression\":\"");
                    body.Append(metric).Append("\"}");
                }
                else {
                    body.Append("{\"name\":\"");
                    body.Append(metric).Append("\"}");
                }
            }
            body.Append(aeCore.g[595]);
            body.Append("\"limit\":\"");
            if (maxRows == 0 || maxRows > pageSize) {
                body.Append(pageSize.ToString());
            }
            else {
                body.Append(maxRows.ToString());
            }
            body.Append("\",");
            if (!string.IsNullOrEmpty(filters)) {
                body.Append(filters);
                if (!filters.EndsWith(aeCore.g[475])) body.Append(aeCore.g[475]);
            }
            if (sorts.Count > 0) {
                bool sortComma = false;
                body.Append("\"orderBys\":[");
                foreach (string sort in sorts) {
                    if (sortComma) body.Append(aeCore.g[475]);
                    sortComma = true;
                    string direction = sort.Substring(0, sort.IndexOf(aeCore.g[471]));
                    if (direction.StartsWith(aeCore.g[597])) body.Append("{\"desc\":false,");
                    else body.Append("{\"desc\":true,");
                    if (direction.Length > 4) {
                        body.Append("\"dimension\":{\"dimensionName\":\"");
                        body.Append(sort.Substring(sort.IndexOf(aeCore.g[471]) + 1));
                        body.Append("\",\"orderType\":\"");
                        if (direction.Contains(aeCore.g[470])) body.Append(aeCore.g[598]);
                        else if (direction.Contains(aeCore.g[599])) body.Append(aeCore.g[600]);
                        else body.Append(aeCore.g[601]);
                        body.Append("\"}}");
                    }
                    else {
                        body.Append("\"metric\":{\"metricName\":\"");
                        body.Append(sort.Substring(sort.IndexOf(aeCore.g[471]) + 1));
                        body.Append("\"}}");
                    }
                }
                body.Append(aeCore.g[595]);
            }
            body.Append("\"returnPropertyQuota\":true}");
            return true;
        }

        /// <summary>
        /// Fetches one slice page by page and stores the joined table in results under index. It
        /// returns false without storing anything on cancellation, a missing token or an empty
        /// response. Each page gets a fresh token, waits for Throttle, and has its offset written
        /// into the body. Two kinds of error text get one retry each, after 10 seconds and after 1
        /// second. A final error stores a one-column error table and drops any pages read before
        /// it.
        /// </summary>
        private async Task<bool> RunReport(string accountName, string method, string propertyId, StringBuilder url, StringBuilder body, int index, bool durationAsDays, bool rawDates, Aeq1qXK target, int maxRows, CancellationTokenSource cts) {
            if (cts.IsCancellationRequested) return false;
            Aeq1qXK report = new Aeq1qXK();
            int nxt = 0;
            int totalRows = 0;
            int offset = 0;
            bool morePages = false;
            do {
                morePages = false;
                Aeq1qXK page = new Aeq1qXK();
                // The same body serves every page with only the offset replaced: 0, then 50000,
                // then 100000 and so on.
                string request = body.ToString().Replace(aeCore.g[603], offset.ToString());
                string token = await GoogleAccountStore.GetAccessTokenAsync(accountName, false, cts).ConfigureAwait(false);
                if (string.IsNullOrEmpty(token) || cts.IsCancellationRequested) return false;

                await Connector.Throttle();
                string response = await aeCore.AeQk2x3g("POST", url.ToString(), token, null, "application/json", request, false, 100, aeCore.g[604] + index.ToString() + "-" + nxt.ToString(), cts).ConfigureAwait(false);
                if (string.IsNullOrEmpty(response) || cts.IsCancellationRequested) return false;
                if (response.StartsWith('!')) {
                    if (response.Contains(aeCore.g[605]) || response.Contains(aeCore.g[606])) {
                        await Task.Delay(10000); // 10 seconds
                        await Connector.Throttle();
                        nxt++;
                        response = await aeCore.AeQk2x3g("POST", url.ToString(), token, null, "application/json", request, false, 600, aeCore.g[604] + index.ToString() + "-" + nxt.ToString(), cts).ConfigureAwait(false);
                        if (cts.IsCancellationRequested) return false;
                    }
                    else if (response.StartsWith(aeCore.g[607]) || response.StartsWith(aeCore.g[608])) {
                        await Task.Delay(1000);
                        await Connector.Throttle();
                        nxt++;
                        response = await aeCore.AeQk2x3g("POST", url.ToString(), token, null, "application/json", request, false, 600, aeCore.g[604] + index.ToString() + "-" + nxt.ToString(), cts).ConfigureAwait(false);
                        if (cts.IsCancellationRequested) return false;
                    }
                }
                if (string.IsNullOrEmpty(response)) {
                    response = aeCore.g[609];
                }
                if (response.StartsWith('!')) {
                    // An error followed by JSON after the first space is shortened to its code and
                    // message; otherwise the full error text is kept.
                    if (response.Contains(' ')) {
                        string err = response.Substring(response.IndexOf(' ') + 1);
                        if (err.StartsWith(aeCore.g[593])) {
                            string code = GetJsonValue(aeCore.g[610], err);
                            string message = GetJsonValue(aeCore.g[611], err);
                            if (!string.IsNullOrEmpty(message)) {
                                response = aeCore.g[66] + code + aeCore.g[612] + message;
                            }
                        }
                    }
                    List<string> errors = new List<string>();
                    errors.Add(response);
                    page.addColumn(errors, aeCore.g[51]);
                    page.PadColumns();
                    page.Error = errors[0];
                    results.TryAdd(index, page);
                    return false;
                }
                var parsed = Aeq3ww4q.AeQzbB(response);
                if (parsed != null && parsed.GetType() == typeof(System.Collections.Hashtable)) {
                    var ht = (System.Collections.Hashtable)parsed;
                    page = ParseReport(ht, durationAsDays, rawDates);
                    int pageRows = page.RowCount;
                    totalRows += pageRows;
                    // Another page is requested while there is no maximum, or fewer rows than the
                    // maximum so far, and this page came back almost full: 49,950 rows asks for
                    // more, 49,900 does not. The limit in the body stays the same on every page.
                    if ((maxRows == 0 || totalRows < maxRows) && pageRows > pageSize - 100) {
                        offset += pageSize;
                        morePages = true;
                        nxt++;
                    }

                    bool quotaLogged = false;
                    // The g[452] block is reported through aeCore.Ae0q6bv5g: with the values of
                    // the first g[613] item when they can be read, and with a fixed message
                    // otherwise.
                    if (ht.ContainsKey(aeCore.g[452])) {
                        System.Collections.Hashtable metadata = (System.Collections.Hashtable)ht[aeCore.g[452]];
                        if (metadata.ContainsKey(aeCore.g[613])) {
                            try {
                                System.Collections.ArrayList items = (System.Collections.ArrayList)metadata[aeCore.g[613]];
                                System.Collections.Hashtable first = (System.Collections.Hashtable)items[0];
                                var value1 = first[aeCore.g[614]];
                                var value2 = first[aeCore.g[615]];
                                aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[616] + value1?.ToString() + aeCore.g[480] + value2?.ToString());
                                quotaLogged = true;
                            }
                            catch { }
                        }
                        if (!quotaLogged) aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[617]);
                    }
                    // The quota block updates LastProperty and the static token figures. The
                    // figures must be boxed doubles; a failed cast skips the remaining figures but
                    // keeps those already read.
                    if (ht.ContainsKey(aeCore.g[618])) {
                        try {
                            LastProperty = propertyId;
                            System.Collections.Hashtable quota = (System.Collections.Hashtable)ht[aeCore.g[618]];
                            System.Collections.Hashtable perDay = (System.Collections.Hashtable)quota[aeCore.g[619]];
                            TokensPerDay = (double)perDay[aeCore.g[620]];
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[65] + TokensPerDay.ToString() + aeCore.g[621]);
                            System.Collections.Hashtable perHour = (System.Collections.Hashtable)quota[aeCore.g[622]];
                            TokensPerHour = (double)perHour[aeCore.g[620]];
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[65] + TokensPerHour.ToString() + aeCore.g[623]);
                            System.Collections.Hashtable perProject = (System.Collections.Hashtable)quota[aeCore.g[624]];
                            TokensPerProjectPerHour = (double)perProject[aeCore.g[620]];
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[65] + TokensPerProjectPerHour.ToString() + aeCore.g[625]);
                            System.Collections.Hashtable concurrent = (System.Collections.Hashtable)quota[aeCore.g[626]];
                            ConcurrentRequests = (double)concurrent[aeCore.g[620]];
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[65] + ConcurrentRequests.ToString() + aeCore.g[627]);
                        }
                        catch { }
                    }
                }
                // The first page becomes the report and later ones are appended. A response that
                // does not parse as a Hashtable leaves its page empty and ends the loop.
                if (report.RowCount == 0) report = page;
                else report.AppendRows(page);
            } while (morePages);
            // TryAdd keeps the first table stored under an index.
            results.TryAdd(index, report);
            return true;
        }

        /// <summary>
        /// Builds a table whose column order matches the order of values in each row: dimensions
        /// first, then metrics. The g[272] dimension becomes a date column unless rawDates is set.
        /// Metric names are turned back from their request form using only the first operator
        /// found, and a name containing g[633] gets the g[634] type. Each section has its own
        /// catch, so a bad row stops row reading but keeps the rows before it.
        /// </summary>
        private Aeq1qXK ParseReport(System.Collections.Hashtable ht, bool durationAsDays, bool rawDates) {
            Aeq1qXK table = new Aeq1qXK();
            Dictionary<int, string> columnTypes = new Dictionary<int, string>();
            int columnCount = 0;
            if (ht.ContainsKey(aeCore.g[628])) {
                try {
                    System.Collections.ArrayList dimensionHeaders = (System.Collections.ArrayList)ht[aeCore.g[628]];
                    foreach (System.Collections.Hashtable dimensionHeader in dimensionHeaders) {
                        string name = (string)dimensionHeader[aeCore.g[629]];
                        if (name == aeCore.g[272] && !rawDates) {
                            columnTypes.Add(columnCount, aeCore.g[630]);
                            List<DateTime?> dates = new List<DateTime?>();
                            table.addColumn(dates, name);
                        }
                        else {
                            columnTypes.Add(columnCount, aeCore.g[631]);
                            List<string> texts = new List<string>();
                            table.addColumn(texts, name);
                        }
                        columnCount++;
                    }
                    table.PadColumns();
                }
                catch { }
            }
            if (ht.ContainsKey(aeCore.g[632])) {
                try {
                    System.Collections.ArrayList metricHeaders = (System.Collections.ArrayList)ht[aeCore.g[632]];
                    foreach (System.Collections.Hashtable metricHeader in metricHeaders) {
                        string name = (string)metricHeader[aeCore.g[629]];
                        foreach (string op in operatorNames.Keys) {
                            if (name.Contains(operatorNames[op])) {
                                name = name.Replace(operatorNames[op], op);
                                break;
                            }
                        }
                        string type = (string)metricHeader[aeCore.g[587]];
                        if (name.Contains(aeCore.g[633])) type = aeCore.g[634];
                        List<double?> numbers = new List<double?>();
                        table.addColumn(numbers, name);
                        columnTypes.Add(columnCount, type);
                        columnCount++;
                    }
                }
                catch { }
            }
            if (ht.ContainsKey(aeCore.g[635])) {
                try {
                    System.Collections.ArrayList rows = (System.Collections.ArrayList)ht[aeCore.g[635]];
                    foreach (System.Collections.Hashtable row in rows) {
                        int cont = 0;
                        if (row.ContainsKey(aeCore.g[636])) {
                            System.Collections.ArrayList dimensionValues = (System.Collections.ArrayList)row[aeCore.g[636]];
                            foreach (System.Collections.Hashtable dimensionValue in dimensionValues) {
                                // Each cell's text is read from g[83]; date columns parse it with
                                // the g[637] format.
                                string text = dimensionValue[aeCore.g[83]].ToString();
                                if (columnTypes[cont] == aeCore.g[630]) {
                                    DateTime? date = Aeq1qXK.ParseExactDate(text, aeCore.g[637]);
                                    table.Dates[cont].Add(date);
                                }
                                else if (columnTypes[cont] == aeCore.g[638]) {
                                    double? number = Aeq1qXK.ParseInvariantNumber(text);
                                    table.Numbers[cont].Add(number);
                                }
                                else {
                                    table.Texts[cont].Add(text);
                                }
                                cont++;
                            }
                        }
                        if (row.ContainsKey(aeCore.g[639])) {
                            System.Collections.ArrayList metricValues = (System.Collections.ArrayList)row[aeCore.g[639]];
                            foreach (System.Collections.Hashtable metricValue in metricValues) {
                                string text = metricValue[aeCore.g[83]].ToString();
                                // With durationAsDays, g[634] values are seconds turned into days:
                                // 43200 becomes 0.5.
                                if (columnTypes[cont] == aeCore.g[634] && durationAsDays) {
                                    double? number = Aeq1qXK.ParseInvariantNumber(text) / 86400;
                                    table.Numbers[cont].Add(number);
                                }
                                else {
                                    double? number = Aeq1qXK.ParseInvariantNumber(text);
                                    table.Numbers[cont].Add(number);
                                }
                                cont++;
                            }
                        }
                        table.PadColumns();
                        if (cont > columnCount) {
                            break;
                        }
                    }
                }
                catch { }
            }
            return table;
        }

        /// <summary>
        /// Asks the API which fields can be combined with the given ones and returns the raw
        /// response text. When the response names g[272] in quotes, the three annotation field
        /// names are appended, so they count as compatible wherever the date dimension is.
        /// Cancellation gives the g[0] message. Any exception, including one from a null response,
        /// gives null.
        /// </summary>
        internal async Task<string> CheckCompatibility(string accountName, string propertyId, List<string> dimensions, List<string> metrics, string dimensionFilter, string metricFilter, CancellationTokenSource cts) {

            if (cts.IsCancellationRequested) return null;
            try {
                string url = DataApi + aeCore.g[559] + propertyId + aeCore.g[640];
                string token = await GoogleAccountStore.GetAccessTokenAsync(accountName, false, cts).ConfigureAwait(false);
                if (string.IsNullOrEmpty(token)) return aeCore.g[443] + aeCore.AeQ6kyj + accountName;

                StringBuilder sb = new StringBuilder(aeCore.g[593]);
                if (dimensions.Count > 0) {
                    sb.Append("\"dimensions\":[");
                    // A comma goes before each item but the first, so no array ends with one.
                    bool needComma = false;
                    foreach (string dimension in dimensions) {
                        if (!dimension.StartsWith(aeCore.g[594])) {
                            if (needComma) sb.Append(',');
                            needComma = true;
                            sb.Append("{\"name\":\"");
                            sb.Append(dimension);
                            sb.Append("\"}");
                        }
                    }
                    sb.Append(aeCore.g[595]);
                }
                if (metrics.Count > 0) {
                    sb.Append("\"metrics\":[");
                    bool metricComma = false;
                    foreach (string metric in metrics) {
                        if (metricComma) sb.Append(',');
                        metricComma = true;
                        sb.Append("{\"name\":\"");
                        sb.Append(metric);
                        sb.Append("\"}");
                    }
                    sb.Append(aeCore.g[595]);
                }
                if (!string.IsNullOrEmpty(dimensionFilter)) {
                    sb.Append(dimensionFilter);
                    sb.Append(aeCore.g[475]);
                }
                if (!string.IsNullOrEmpty(metricFilter)) {
                    sb.Append(metricFilter);
                    sb.Append(aeCore.g[475]);
                }
                sb.Append("\"compatibilityFilter\":\"COMPATIBLE\"}");
                string request = sb.ToString();
                await Connector.Throttle();
                string response = await aeCore.AeQk2x3g("POST", url, token, null, "application/json", request, false, 100, aeCore.g[641], cts).ConfigureAwait(false);
                if (cts.IsCancellationRequested) return aeCore.g[0];
                if (response.Contains("\"" + aeCore.g[272] + "\"")) {
                    response += " \"annotationTitle\" \"annotationDescription\" \"annotationColor\" ";
                }
                return response;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Keeps requests from all tasks at least 1,050,000 ticks apart, which is 105 ms since a
        /// tick is 100 ns: with the last request 40 ms ago, the wait is 65 ms. After each delay the
        /// gap is read again, because another task may have sent a request meanwhile. The time is
        /// recorded only once the wait is over.
        /// </summary>
        private static async Task Throttle() {
            long interval = 1050L * 1000L;
            long wait = System.Threading.Interlocked.Read(ref lastRequestTicks) + interval - System.DateTime.UtcNow.Ticks;
            while (wait > 0L) {
                TimeSpan delay = new TimeSpan(wait);
                await Task.Delay(delay);

                wait = System.Threading.Interlocked.Read(ref lastRequestTicks) + interval - System.DateTime.UtcNow.Ticks;
            }
            System.Threading.Interlocked.Exchange(ref lastRequestTicks, System.DateTimeOffset.UtcNow.Ticks);
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Keyed by API name, and cleared and refilled per property by LoadMetadata.
        /// </summary>
        internal static Dictionary<string, MetadataField> Metadata = new Dictionary<string, MetadataField>();
        /// <summary>
        /// Maps a category value to the API name of the first field that listed it.
        /// </summary>
        internal static Dictionary<string, string> FieldCategories = new Dictionary<string, string>();
        /// <summary>
        /// The property whose fields are in Metadata; LoadMetadata skips its request when the id
        /// matches.
        /// </summary>
        internal static string LoadedProperty = null;
        /// <summary>
        /// Maps a label to a field name. It is loaded from and saved to the mappings file, and the
        /// header renaming in RunQuery searches it by value.
        /// </summary>
        internal static Dictionary<string, string> Mappings = new Dictionary<string, string>();

        /// <summary>
        /// Shared by every connector instance and set by the constructor that takes an Engine.
        /// </summary>
        public static Engine Engine { get; set; } = null;

        internal static List<string> ListValues { get; set; } = new List<string>();

        public static string DisplayName { get; } = "Google Analytics";

        internal static string AdminApiAlpha = "https://analyticsadmin.googleapis.com/v1alpha";

        internal static string AdminApiBeta = "https://analyticsadmin.googleapis.com/v1beta";

        internal static Dictionary<string, List<AnalyticsAccount>> AccountCache = new Dictionary<string, List<AnalyticsAccount>>(); // Accounts already loaded, per account name.

        internal static string LastProperty = null;
        /// <summary>
        /// These defaults hold until RunReport reads the quota block of a response.
        /// </summary>
        internal static double TokensPerDay = 200000d;
        internal static double TokensPerHour = 40000d;
        internal static double TokensPerProjectPerHour = 14000d;
        internal static double ConcurrentRequests = 10d;

        internal static string DataApi = "https://analyticsdata.googleapis.com/v1beta/";
        /// <summary>
        /// UTC ticks of the last request Throttle let through. It starts at 0, so the first request
        /// never waits.
        /// </summary>
        private static long lastRequestTicks = 0L;

        #endregion
    }
}
