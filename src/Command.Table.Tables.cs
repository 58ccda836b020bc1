/*
 * Rewrites the engine's working table, kept in Tables under the key "ᴁ Current Table", according
 * to whichever command option is present. Options are tested in a fixed else-if order, so only the
 * first match runs. The branches pick columns by header, re-sort a run of columns by header text,
 * number or date, unstack headers with '/'-separated parts and '-N' suffixes into extra rows,
 * delete columns, insert a filled column, and rename or reorder columns. Most branches copy
 * columns into a fresh aeTable with the getter that matches each column's type code and then store
 * that table under the same key. Cancellation is polled inside the loops and returns aeCore.g[0]
 * at once, before the new table is stored.
 */
using System.Text;

namespace PririTia;

public partial class Engine
{
    /// <summary>
    /// Returns null when a branch finishes or no option matches, and a string only on cancellation
    /// or on a strict miss in the column-pick branch. The execute flag is needed by the delete and
    /// insert branches and gates the strict check. The other branches change the table whether or
    /// not it is set. cts is polled here and also passed on to EvaluateCellReference.
    /// </summary>
    private async Task<string?> RunTableCommand(string p, bool execute, CancellationTokenSource cts)
    {
        // Checked before anything is created, so a call that is already cancelled leaves Tables as
        // it is.
        if (cts.IsCancellationRequested) return aeCore.g[0];
        // Makes sure a working table exists, so every branch below can read headers, types and row
        // count even on the first command; the new aeTable is built with this engine passed in.
        if (!Tables.ContainsKey("ᴁ Current Table")) Tables.Add("ᴁ Current Table", new aeTable(this));
        // Every branch reads current. Most build a separate result and swap it in, but the unstack
        // type conversion and the rename step change current itself.
        var current = Tables["ᴁ Current Table"];

        if (Options.ContainsKey(aeCore.g[247]))
        {
            // Column-pick branch: the output holds the matching columns in the order the names
            // were given, not the order they have in the table.
            var result = new aeTable(this);
            var headers = current.Headers;
            var types = current.Types;

            var indexes = new List<int>();
            var columnCount = current.Headers.Count;
            var rowCount = current.RowCount;

            // Names come from option aeCore.g[248], and each one is matched against headers by
            // exact, case-sensitive string equality.
            var names = GetOptions(aeCore.g[248]);
            bool strict = false;
            // strict is read only when execute is set, so without execute a missing name never
            // ends the command.
            if (execute) strict = GetBoolValue(aeCore.g[249]);
            // A name given twice is processed twice and so adds its column twice.
            foreach (var key in names)
            {
                if (cts.IsCancellationRequested) return aeCore.g[0];
                var found = false;
                // The scan does not stop at the first match, so if several headers equal the key,
                // each of those columns is added under that key.
                for (int index = 0; index < columnCount; index++)
                {
                    if (headers[index] == key)
                    {
                        found = true;
                        // The type code picks the getter: 3 uses Aeg5vx, 2 uses Ae9yzw and 1 uses
                        // Aeg7vB. Any other code carries only the header across.
                        if (types[index] == 3) result.addColumn(current.Aeg5vx(index), key); else if (types[index] == 2) result.addColumn(current.Ae9yzw(index), key); else if (types[index] == 1) result.addColumn(current.Aeg7vB(index), key); else result.AddHeaderOnlyColumn(key);
                    }
                }
                // found stays false only when no header equals the key.
                if (!found)
                {
                    // In strict mode the first unknown name ends the command with aeCore.g[250]
                    // followed by that name. The partly built result is dropped, and the stored
                    // table is unchanged.
                    if (strict) return aeCore.g[250] + key;
                    // In lenient mode an unknown name still yields an empty header-only column, so
                    // each requested name has a place in the output.
                    result.AddHeaderOnlyColumn(key);
                }
            }
            // Columns that were not named are dropped from the working table here.
            Tables["ᴁ Current Table"] = result;
        }
        else if (Options.ContainsKey(aeCore.g[251]))
        {
            // Reorder branch: a set of column positions is chosen, and those same positions are
            // refilled with the chosen columns in sorted header order. Every other column keeps
            // its place.
            var columnCount = current.Headers.Count;
            var headers = current.Headers;
            var types = current.Types;
            var indexes = new List<int>();

            // Each entry is a column reference that aeCore.Aew7y5v turns into a position. The
            // literal "ZZZ" is not a column but a marker that extends the selection to the last
            // column.
            var columns = GetOptions(aeCore.g[252]);
            foreach (var key in columns)
            {
                // The marker is skipped here and handled after the loop.
                if (key != "ZZZ")
                {
                    var index = aeCore.Aew7y5v(key);
                    // Positions at or past the column count are dropped, so such a reference
                    // simply adds nothing to the set.
                    if (index < columnCount) indexes.Add(index);
                }
            }
            // With the marker, the set becomes every position from the lowest chosen one to the
            // end. For example, positions 1 and 3 plus "ZZZ" on a six-column table give 1, 2, 3,
            // 4, 5. The marker with no valid position changes nothing.
            if (columns.Contains("ZZZ") && indexes.Count > 0)
            {
                // After sorting, indexes[0] is the lowest position, which is all the marker
                // rebuild needs.
                indexes.Sort();
                var first = indexes[0];
                if (first < columnCount)
                {
                    indexes.Clear();
                    for (int i = first; i < columnCount; i++)
                    {
                        indexes.Add(i);
                    }
                }
            }

            // Text sort: the chosen columns are grouped by exact header text. Equal headers
            // therefore move as one block and keep the order in which indexes lists them.
            if (Options.ContainsKey(aeCore.g[253]))
            {
                // All three sort kinds read the same option aeCore.g[254] to decide the direction.
                var descending = GetBoolValue(aeCore.g[254]);
                // groups maps each header to its positions, and sortKeys holds each distinct
                // header once, in first-seen order, until it is sorted.
                var groups = new Dictionary<string, List<int>>();
                var sortKeys = new List<string>();
                var group = new List<int>();
                foreach (var index in indexes)
                {
                    if (groups.TryGetValue(headers[index], out var x))
                    {
                        x.Add(index);
                        groups[headers[index]] = x;
                    }
                    else
                    {
                        sortKeys.Add(headers[index]);
                        groups.Add(headers[index], [index]);
                    }
                }
                // List<string>.Sort compares with the current culture. Descending order is made by
                // reversing the ascending list, and the order of positions inside each group is
                // left as it was.
                sortKeys.Sort();
                if (descending) sortKeys.Reverse();

                var result = new aeTable(this);
                // enu walks the sorted keys and members walks the positions of the current group.
                // Both are List<T>.Enumerator structs held in locals, so MoveNext advances them in
                // place. members starts on an empty list and stays empty when there are no keys.
                var enu = sortKeys.GetEnumerator();
                var members = new List<int>().GetEnumerator();
                if (enu.MoveNext())
                {
                    var key = enu.Current;
                    group = groups[key];
                    members = group.GetEnumerator();
                }
                // Rebuilds the table from left to right. A position outside the set copies its own
                // column, and each position in the set takes the next column in the sorted
                // sequence.
                for (int col = 0; col < columnCount; col++)
                {
                    if (cts.IsCancellationRequested) return aeCore.g[0];
                    if (!indexes.Contains(col))
                    {
                        if (types[col] == 1) result.addColumn(current.Aeg7vB(col), headers[col]);
                        else if (types[col] == 2) result.addColumn(current.Ae9yzw(col), headers[col]);
                        else if (types[col] == 3) result.addColumn(current.Aeg5vx(col), headers[col]);
                        else result.AddHeaderOnlyColumn(headers[col]);
                    }
                    else
                    {
                        // source defaults to col and keeps that value only when both enumerators
                        // are used up. Example: headers b, x, a, c with positions 0, 2, 3 chosen
                        // sort to keys a, b, c. Position 0 takes column 2, position 1 keeps x,
                        // position 2 takes column 0 and position 3 keeps column 3, which gives a,
                        // x, b, c.
                        int source = col;
                        if (members.MoveNext())
                        {
                            source = members.Current;
                        }
                        else if (enu.MoveNext())
                        {
                            // When the current group is used up, the next key's group is loaded.
                            // No group is ever empty, so the following MoveNext yields its first
                            // position.
                            var key = enu.Current;
                            group = groups[key];
                            members = group.GetEnumerator();
                            if (members.MoveNext())
                            {
                                source = members.Current;
                            }
                        }
                        // The column is copied from source, with its own header and type, into
                        // slot col of the result.
                        if (types[source] == 1) result.addColumn(current.Aeg7vB(source), headers[source]);
                        else if (types[source] == 2) result.addColumn(current.Ae9yzw(source), headers[source]);
                        else if (types[source] == 3) result.addColumn(current.Aeg5vx(source), headers[source]);
                        else result.AddHeaderOnlyColumn(headers[source]);
                    }
                }
                // The reordered table replaces the working table, and its column count is the same
                // as before.
                Tables["ᴁ Current Table"] = result;
            }
            else if (Options.ContainsKey(aeCore.g[255]))
            {
                // Numeric sort: the same fill-in as the text sort, but each header is keyed by the
                // double it parses to.
                var descending = GetBoolValue(aeCore.g[254]);
                var groups = new Dictionary<double, List<int>>();
                var sortKeys = new List<double>();
                var group = new List<int>();
                foreach (var index in indexes)
                {
                    var text = headers[index];
                    // double.TryParse follows the current culture and sets val to 0 when the
                    // header is not a number. Every such header therefore joins the group for 0
                    // and sorts at that place.
                    var ok = double.TryParse(text, out var val);
                    if (groups.TryGetValue(val, out var x))
                    {
                        x.Add(index);
                        groups[val] = x;
                    }
                    else
                    {
                        sortKeys.Add(val);
                        groups.Add(val, [index]);
                    }
                }
                // Doubles sort by value, so headers 10, 9 and 100 come out as 9, 10, 100 rather
                // than in text order.
                sortKeys.Sort();
                if (descending) sortKeys.Reverse();

                var result = new aeTable(this);
                var enu = sortKeys.GetEnumerator();
                var members = new List<int>().GetEnumerator();
                if (enu.MoveNext())
                {
                    var key = enu.Current;
                    group = groups[key];
                    members = group.GetEnumerator();
                }
                // Same left-to-right rebuild as in the text sort, reading positions from the
                // numeric groups.
                for (int col = 0; col < columnCount; col++)
                {
                    if (cts.IsCancellationRequested) return aeCore.g[0];
                    if (!indexes.Contains(col))
                    {
                        if (types[col] == 1) result.addColumn(current.Aeg7vB(col), headers[col]);
                        else if (types[col] == 2) result.addColumn(current.Ae9yzw(col), headers[col]);
                        else if (types[col] == 3) result.addColumn(current.Aeg5vx(col), headers[col]);
                        else result.AddHeaderOnlyColumn(headers[col]);
                    }
                    else
                    {
                        int source = col;
                        if (members.MoveNext())
                        {
                            source = members.Current;
                        }
                        else if (enu.MoveNext())
                        {
                            var key = enu.Current;
                            group = groups[key];
                            members = group.GetEnumerator();
                            if (members.MoveNext())
                            {
                                source = members.Current;
                            }
                        }
                        if (types[source] == 1) result.addColumn(current.Aeg7vB(source), headers[source]);
                        else if (types[source] == 2) result.addColumn(current.Ae9yzw(source), headers[source]);
                        else if (types[source] == 3) result.addColumn(current.Aeg5vx(source), headers[source]);
                        else result.AddHeaderOnlyColumn(headers[source]);
                    }
                }
                // The result replaces the working table with the same width as before.
                Tables["ᴁ Current Table"] = result;
            }
            else if (Options.ContainsKey(aeCore.g[256]))
            {
                // Date sort: each header is keyed by the DateTime it parses to.
                var descending = GetBoolValue(aeCore.g[254]);
                var groups = new Dictionary<DateTime, List<int>>();
                var sortKeys = new List<DateTime>();
                var group = new List<int>();
                foreach (var index in indexes)
                {
                    var text = headers[index];
                    // DateTime.TryParse follows the current culture and sets val to
                    // DateTime.MinValue when the header does not parse. All such headers form one
                    // group, which comes first in ascending order.
                    var ok = DateTime.TryParse(text, out var val);
                    if (groups.TryGetValue(val, out var x))
                    {
                        x.Add(index);
                        groups[val] = x;
                    }
                    else
                    {
                        sortKeys.Add(val);
                        groups.Add(val, [index]);
                    }
                }
                // Sorting is chronological. Headers that are written differently but parse to the
                // same instant share one group and move together.
                sortKeys.Sort();
                if (descending) sortKeys.Reverse();

                var result = new aeTable(this);
                var enu = sortKeys.GetEnumerator();
                var members = new List<int>().GetEnumerator();
                if (enu.MoveNext())
                {
                    var key = enu.Current;
                    group = groups[key];
                    members = group.GetEnumerator();
                }
                // Same left-to-right rebuild again, with positions drawn from the date groups.
                for (int col = 0; col < columnCount; col++)
                {
                    if (cts.IsCancellationRequested) return aeCore.g[0];
                    if (!indexes.Contains(col))
                    {
                        if (types[col] == 1) result.addColumn(current.Aeg7vB(col), headers[col]);
                        else if (types[col] == 2) result.addColumn(current.Ae9yzw(col), headers[col]);
                        else if (types[col] == 3) result.addColumn(current.Aeg5vx(col), headers[col]);
                        else result.AddHeaderOnlyColumn(headers[col]);
                    }
                    else
                    {
                        int source = col;
                        if (members.MoveNext())
                        {
                            source = members.Current;
                        }
                        else if (enu.MoveNext())
                        {
                            var key = enu.Current;
                            group = groups[key];
                            members = group.GetEnumerator();
                            if (members.MoveNext())
                            {
                                source = members.Current;
                            }
                        }
                        if (types[source] == 1) result.addColumn(current.Aeg7vB(source), headers[source]);
                        else if (types[source] == 2) result.addColumn(current.Ae9yzw(source), headers[source]);
                        else if (types[source] == 3) result.addColumn(current.Aeg5vx(source), headers[source]);
                        else result.AddHeaderOnlyColumn(headers[source]);
                    }
                }
                // The result replaces the working table with the same width as before.
                Tables["ᴁ Current Table"] = result;
            }
        }
        else if (Options.ContainsKey(aeCore.g[257]))
        {
            // Unstack branch: each header is split on '/' into parts, and a part ending in '-'
            // plus an integer is read as a numbered repeat of an earlier part. Numbered repeats
            // are folded into one output column under the unnumbered name. Each distinct
            // combination of numbers becomes its own output row, so every source row expands into
            // one row per combination.
            var headers = current.Headers;
            var types = current.Types;
            var columnCount = current.Headers.Count;

            // maxParts is the largest number of parts in any header, and a header without '/'
            // counts as one part. With no columns it stays 0, and the arrays below are then empty.
            var maxParts = 0;
            for (int c = 0; c < columnCount; c++)
            {
                // A null header is treated as an empty string here and in both later passes.
                var header = headers[c] ?? string.Empty;
                var parts = 1;
                if (header.Contains('/')) parts = header.Split('/').Length;

                if (parts > maxParts) maxParts = parts;
            }
            // counters[c, s] holds the number parsed from part s of column c, or 0 when that part
            // is not a numbered repeat. maxCounters keeps the largest number seen at each part
            // position. segments lists the plain part texts already seen at each position.
            var counters = new int[columnCount, maxParts];
            var maxCounters = new int[maxParts];
            var segments = new List<string>[maxParts];
            for (int x = 0; x < maxParts; x++) segments[x] = [];
            // First pass, left to right: a part counts as numbered only if its text before the
            // last '-' was already recorded as a plain part at the same position, so column order
            // matters. Example: headers ID, Q, Q-1, Q-2 give counters 0, 0, 1, 2, but a Q-1 that
            // comes before any plain Q is recorded as a plain part of its own.
            for (int c = 0; c < columnCount; c++)
            {
                var header = headers[c] ?? string.Empty;
                string[] pieces;
                if (header.Contains('/'))
                    pieces = header.Split('/');
                else
                    pieces = [header];

                for (int s1 = 0; s1 < pieces.Length; s1++)
                {
                    if (cts.IsCancellationRequested) return aeCore.g[0];
                    var piece = pieces[s1];
                    // Only a part that contains a '-' can be numbered.
                    if (piece.Contains(char.ToString('-')))
                    {
                        // The suffix is everything after the last '-', so "A-B-3" gives the prefix
                        // "A-B" and the suffix "3".
                        var suffix = piece.Substring(piece.LastIndexOf('-') + 1);
                        var ctr = 0;
                        // A suffix that is not an integer, as in "Q-a", leaves the whole part
                        // plain.
                        var isNumber = int.TryParse(suffix, out ctr);
                        if (isNumber)
                        {
                            var prefix = piece.Substring(0, piece.LastIndexOf('-'));
                            if (segments[s1].Contains(prefix))
                            {
                                // A suffix of 0 stores 0, which the later passes read as
                                // unnumbered, so a header like Q-0 keeps its full text as its
                                // output name.
                                counters[c, s1] = ctr;
                                if (ctr > maxCounters[s1]) maxCounters[s1] = ctr;
                            }
                            else
                            {
                                // The prefix has not been seen yet, so the whole piece, dash and
                                // number included, is recorded as a plain part at this position.
                                counters[c, s1] = 0;
                                if (!segments[s1].Contains(piece)) segments[s1].Add(piece);
                            }
                        }
                        else
                        {
                            counters[c, s1] = 0;
                            if (!segments[s1].Contains(piece)) segments[s1].Add(piece);
                        }
                    }
                    else
                    {
                        counters[c, s1] = 0;
                        if (!segments[s1].Contains(piece)) segments[s1].Add(piece);
                    }
                }
            }
            // highest starts at 1, so the padding width is at least one digit even when nothing is
            // numbered.
            var highest = 1;
            foreach (var max in maxCounters)
            {
                if (highest < max) highest = max;
            }
            // digits is the width each counter is padded to in the sort key, set from the largest
            // counter anywhere: 1 up to 9, 2 up to 99, 3 up to 999, 4 up to 9999 and 5 above that.
            // The initial 6 is always overwritten.
            var digits = 6;
            if (highest > 9999)
                digits = 5;
            else if (highest > 999)
                digits = 4;
            else if (highest > 99)
                digits = 3;
            else if (highest > 9)
                digits = 2;
            else
                digits = 1;
            // Second pass: for each column, builds its output name and a sort key. newHeaders and
            // newTypes describe the distinct output columns, targets maps each source column to
            // one of them, and slots groups the source columns that share a sort key.
            var newHeaders = new List<string>();
            var newTypes = new List<int>();
            var targets = new int[columnCount];
            // SortedList keeps its keys in the default string order, and that order sets each
            // slot's offset within an expanded row.
            var slots = new SortedList<string, List<int>>();
            for (int c = 0; c < columnCount; c++)
            {
                var header = headers[c] ?? string.Empty;
                string[] pieces;
                if (header.Contains('/'))
                    pieces = header.Split('/');
                else
                    pieces = [header];

                var name = new StringBuilder();
                var sortKey = new StringBuilder();
                // Walks every part position up to maxParts, so every sort key has one field for
                // each position.
                for (int part = 0; part < maxParts; part++)
                {
                    if (cts.IsCancellationRequested) return aeCore.g[0];
                    if (pieces.Length > part)
                    {
                        // Unnumbered parts keep their full text. Numbered parts drop the dash and
                        // number, so Q-1 and Q-2 both map to the name Q.
                        if (counters[c, part] == 0)
                        {
                            if (name.Length > 0) name.Append('/');
                            name.Append(pieces[part]);
                        }
                        else
                        {
                            // A nonzero counter means the piece had a dash, and trimmed drops the
                            // last dash and everything after it.
                            var trimmed = pieces[part];
                            trimmed = trimmed.Substring(0, trimmed.LastIndexOf('-'));
                            if (name.Length > 0) name.Append('/');
                            name.Append(trimmed);
                        }
                        // Each field is the part's counter, preceded by digits minus its length
                        // copies of aeCore.g[258]. With digits 2, counter 3 gets one copy before
                        // the 3 and counter 12 gets none.
                        var digitsText = counters[c, part].ToString().ToCharArray();
                        var padding = digits - digitsText.Length;
                        if (padding > 0)
                        {
                            for (int i = 0; i < padding; i++) sortKey.Append(aeCore.g[258]);
                        }
                        sortKey.Append(digitsText);
                    }
                    else
                    {
                        // A part position the header lacks is written as digits copies of the
                        // padding text with no number.
                        for (int i = 0; i < digits; i++) sortKey.Append(aeCore.g[258]);
                    }
                }
                // Columns that end up with the same name share one output column, and targets
                // records which one.
                if (newHeaders.Contains(name.ToString()))
                {
                    var count = newHeaders.Count;
                    for (int j = 0; j < count; j++)
                    {
                        if (newHeaders[j] == name.ToString())
                        {
                            targets[c] = j;
                            // When the types disagree, an untyped (0) target takes the newcomer's
                            // type. A typed target falls back to text (1) whenever the newcomer
                            // has a type, and an untyped newcomer leaves it unchanged. For
                            // example, numbers (2) joined with dates (3) become text.
                            if (!(types[c] == newTypes[j]))
                            {
                                if (newTypes[j] == 0) newTypes[j] = types[c];
                                else if (types[c] > 0) newTypes[j] = 1; // use string if mixed content
                            }
                        }
                    }
                }
                else
                {
                    newHeaders.Add(name.ToString());
                    targets[c] = newHeaders.Count - 1;
                    newTypes.Add(types[c]);
                }
                // Source columns with identical sort keys land in the same slot, which means the
                // same row offset inside each expanded block.
                if (slots.ContainsKey(sortKey.ToString()))
                    slots[sortKey.ToString()].Add(c);
                else
                    slots.Add(sortKey.ToString(), [c]);
            }
            // slotOf gives each source column its slot number, counted in sorted key order from 0.
            // shared holds the output columns fed only from slot 0: they are added while slot 0 is
            // read and removed if a later slot also feeds them. In the ID, Q, Q-1, Q-2 example the
            // slots are {ID, Q}, {Q-1}, {Q-2}, and shared holds only ID.
            var slotOf = new Dictionary<int, int>();
            var slotIndex = 0;
            var shared = new List<int>();
            foreach (var key in slots.Keys)
            {
                foreach (var c in slots[key])
                {
                    slotOf[c] = slotIndex;
                    if (slotIndex == 0)
                        shared.Add(targets[c]);
                    else if (shared.Contains(targets[c]))
                        shared.Remove(targets[c]);
                }
                slotIndex++;
            }
            // Source row r owns output rows r*slotCount through r*slotCount + slotCount - 1.
            var result = new aeTable(this);
            var rowCount = current.RowCount;
            var slotCount = slots.Count;
            // With 4 source rows and 3 slots the result has 12 rows, and row 2's Q-1 value goes to
            // row 2*3+1 = 7.
            var newRows = rowCount * slotCount;
            // Allocates one empty column per output name, using the array type of its merged type.
            // Code 0 gets a header only.
            for (int headerCount = newHeaders.Count, h = 0; h < headerCount; h++)
            {
                if (cts.IsCancellationRequested) return aeCore.g[0];
                var type = newTypes[h];
                if (type == 1)
                {
                    var values = new string[newRows];
                    result.addColumn(values, newHeaders[h]);
                }
                else if (type == 2)
                {
                    var values = new double?[newRows];
                    result.addColumn(values, newHeaders[h]);
                }
                else if (type == 3)
                {
                    var values = new DateTime?[newRows];
                    result.addColumn(values, newHeaders[h]);
                }
                else
                {
                    result.AddHeaderOnlyColumn(newHeaders[h]);
                }
            }
            // Any source column whose type differs from its merged target type is replaced in
            // current by a converted column (text, numbers or dates). This makes the Texts,
            // Numbers and Dates arrays read below match the target. The working table itself is
            // changed here, before the result is stored.
            for (int c = 0; c < columnCount; c++)
            {
                if (cts.IsCancellationRequested) return aeCore.g[0];
                var target = targets[c];
                int targetType = newTypes[target];
                if (!(targetType == types[c]))
                {
                    if (targetType == 1) current.ReplaceColumn(c, current.ColumnAsText(c));
                    else if (targetType == 2) current.ReplaceColumn(c, current.ColumnAsNumbers(c));
                    else if (targetType == 3) current.ReplaceColumn(c, current.ColumnAsDates(c));
                }
            }
            // Copies each source row into its block. A cell is written only when it holds a value,
            // at its column's slot offset, and used records which slots received at least one
            // value.
            for (int r = 0; r < rowCount; r++)
            {
                if (cts.IsCancellationRequested) return aeCore.g[0];
                // used is rebuilt for every source row.
                var used = new List<int>();
                for (int c = 0; c < columnCount; c++)
                {
                    int target = targets[c];
                    int type = newTypes[target];
                    if (type == 1)
                    {
                        var values = current.Texts[c];
                        if (values[r] is not null)
                        {
                            var destination = result.Texts[target];
                            var slot = slotOf[c];
                            if (!used.Contains(slot)) used.Add(slot);
                            // Two source columns with the same name and the same slot write the
                            // same cell, so the non-empty value from the column further right is
                            // the one kept.
                            destination[r * slotCount + slot] = values[r];
                        }
                    }
                    else if (type == 2)
                    {
                        var values = current.Numbers[c];
                        if (values[r].HasValue)
                        {
                            var destination = result.Numbers[target];
                            var slot = slotOf[c];
                            if (!used.Contains(slot)) used.Add(slot);
                            destination[r * slotCount + slot] = values[r];
                        }
                    }
                    else if (type == 3)
                    {
                        var values = current.Dates[c];
                        if (values[r].HasValue)
                        {
                            var destination = result.Dates[target];
                            var slot = slotOf[c];
                            if (!used.Contains(slot)) used.Add(slot);
                            destination[r * slotCount + slot] = values[r];
                        }
                    }
                }
                // When a row spread over more than one slot, each shared column's value is
                // repeated into every slot that row used. In the example, the ID then appears on
                // each expanded row that carries a Q value. A row that filled one slot or none
                // gets no repetition.
                if (used.Count > 1)
                {
                    foreach (var target in shared)
                    {
                        // The value comes from the leftmost source column mapped to that output
                        // column and is copied as it is, null included.
                        int sourceColumn = 0;
                        for (int x = 0; x < targets.Length; x++)
                        {
                            if (targets[x] == target)
                            {
                                sourceColumn = x;
                                break;
                            }
                        }
                        int type = newTypes[target];
                        if (type == 1)
                        {
                            var values = current.Texts[sourceColumn];
                            var destination = result.Texts[target];
                            foreach (var slot in used)
                            {
                                destination[r * slotCount + slot] = values[r];
                            }
                        }
                        else if (type == 2)
                        {
                            var values = current.Numbers[sourceColumn];
                            var destination = result.Numbers[target];
                            foreach (var slot in used)
                            {
                                destination[r * slotCount + slot] = values[r];
                            }
                        }
                        else if (type == 3)
                        {
                            var values = current.Dates[sourceColumn];
                            var destination = result.Dates[target];
                            foreach (var slot in used)
                            {
                                destination[r * slotCount + slot] = values[r];
                            }
                        }
                    }
                }
            }
            // A last cancellation check before the swap, so a cancelled call never stores the
            // half-built result.
            if (cts.IsCancellationRequested) return aeCore.g[0];
            // The filled table goes through Compact(true, false), and the table it returns becomes
            // the working table.
            var compacted = result.Compact(true, false);
            Tables["ᴁ Current Table"] = compacted;
        }
        else if (Options.ContainsKey(aeCore.g[259]))
        {
            // Delete branch, which runs only when execute is set: copies every column except the
            // listed ones and keeps the rest in their original order.
            if (execute)
            {
                var result = new aeTable(this);
                var headers = current.Headers;
                var types = current.Types;
                var indexes = new List<int>();
                var columnCount = current.Headers.Count;
                var rowCount = current.RowCount;

                // Names and letters come from separate options, aeCore.g[260] and aeCore.g[261].
                var named = GetOptions(aeCore.g[260]);
                var letters = GetOptions(aeCore.g[261]);
                // Names take precedence: letters are consulted only when no name was given. A
                // listed name removes every column whose header equals it.
                if (named.Count > 0)
                {
                    for (int count = headers.Count, index = 0; index < count; index++)
                    {
                        if (cts.IsCancellationRequested) return aeCore.g[0];
                        if (!named.Contains(headers[index]))
                        {
                            if (types[index] == 3) result.addColumn(current.Aeg5vx(index), headers[index]);
                            else if (types[index] == 2) result.addColumn(current.Ae9yzw(index), headers[index]);
                            else if (types[index] == 1) result.addColumn(current.Aeg7vB(index), headers[index]);
                            else result.AddHeaderOnlyColumn(headers[index]);
                        }
                    }
                }
                else if (letters.Count > 0)
                {
                    for (int count = headers.Count, index = 0; index < count; index++)
                    {
                        if (cts.IsCancellationRequested) return aeCore.g[0];
                        // aeCore.IndexToLetters turns the position into the letter text compared
                        // against the list, so letters refer to positions in the table before
                        // deletion.
                        var letter = aeCore.IndexToLetters(index);
                        if (!letters.Contains(letter))
                        {
                            if (types[index] == 3) result.addColumn(current.Aeg5vx(index), headers[index]);
                            else if (types[index] == 2) result.addColumn(current.Ae9yzw(index), headers[index]);
                            else if (types[index] == 1) result.addColumn(current.Aeg7vB(index), headers[index]);
                            else result.AddHeaderOnlyColumn(headers[index]);
                        }
                    }
                }
                // The reduced table replaces the working table.
                Tables["ᴁ Current Table"] = result;
            }
        }
        else if (Options.ContainsKey(aeCore.g[262]))
        {
            // Insert branch, which runs only when execute is set: a column named newName is added
            // next to each matched column, before it by default or after it when the after flag is
            // true.
            if (execute)
            {
                var result = new aeTable(this);
                var headers = current.Headers;
                var types = current.Types;
                var indexes = new List<int>();
                var columnCount = current.Headers.Count;
                var rowCount = current.RowCount;

                var named = GetOptions(aeCore.g[263]);
                var letters = GetOptions(aeCore.g[264]);
                // A name or fill value that contains '!' is passed through EvaluateCellReference,
                // and the text it resolves to is used instead.
                var newName = GetOption(aeCore.g[265]);
                if (newName.Contains(char.ToString('!'))) 
                    newName = await EvaluateCellReference(newName, cts);
                var fillValue = GetOption(aeCore.g[266]);
                if (fillValue.Contains(char.ToString('!'))) fillValue = await EvaluateCellReference(fillValue, cts);
                var fillType = GetOption(aeCore.g[267]);
                // Without a fill type, aeCore.g[268] is used, which the fill code below handles as
                // the repeated-text case.
                if (string.IsNullOrEmpty(fillType)) fillType = aeCore.g[268];
                var after = GetBoolValue(aeCore.g[269]);

                // As with deletion, matching by name takes precedence over matching by letter.
                if (named.Count > 0)
                {
                    for (int count = headers.Count, index = 0; index < count; index++)
                    {
                        if (cts.IsCancellationRequested) return aeCore.g[0];
                        // The fill code appears in the same form before and after the copy of the
                        // matched column. Each column whose header matches gets its own inserted
                        // column, so duplicate headers each get one.
                        if (!after)
                        {
                            if (named.Contains(headers[index]))
                            {
                                // aeCore.g[270] ignores fillValue and numbers the rows 1, 2, 3 up
                                // to the row count, stored as doubles.
                                if (fillType == aeCore.g[270])
                                {
                                    var values = new double?[current.RowCount];
                                    for (int r = 0; r < current.RowCount; r++) values[r] = r + 1;
                                    result.addColumn(values, newName);
                                }
                                else if (!string.IsNullOrEmpty(fillValue))
                                {
                                    // Any other fill type needs a non-empty fill value, and with
                                    // none only the header is inserted. A fill type that matches
                                    // none of the known cases inserts nothing.
                                    if (fillType == aeCore.g[268])
                                    {
                                        var values = new string[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = fillValue;
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[271])
                                    {
                                        var values = new double?[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[272])
                                    {
                                        // Date fills compare the value case-insensitively with
                                        // three keywords, which give DateTime.Today, DateTime.Now
                                        // or today minus one day. Anything else goes through
                                        // Convert.ToDateTime with the current culture. Every row
                                        // gets the same instant.
                                        if (fillValue.Equals(aeCore.g[273], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[274], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Now;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[275], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today.AddDays(-1);
                                                result.addColumn(values, newName);
                                        }
                                        else
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                                result.addColumn(values, newName);
                                        }
                                    }
                                }
                                else result.AddHeaderOnlyColumn(newName);
                            }
                        }
                        // Every original column is copied whether or not it matched, so the source
                        // columns keep their relative order.
                        if (types[index] == 3) result.addColumn(current.Aeg5vx(index), headers[index]);
                        else if (types[index] == 2) result.addColumn(current.Ae9yzw(index), headers[index]);
                        else if (types[index] == 1) result.addColumn(current.Aeg7vB(index), headers[index]);
                        else result.AddHeaderOnlyColumn(headers[index]);
                        // After mode runs the same fill choices, placing the new column right
                        // after the copied one.
                        if (after)
                        {
                            if (named.Contains(headers[index]))
                            {
                                if (fillType == aeCore.g[270])
                                {
                                    var values = new double?[current.RowCount];
                                    for (int r = 0; r < current.RowCount; r++) values[r] = r + 1;
                                    result.addColumn(values, newName);
                                }
                                else if (!string.IsNullOrEmpty(fillValue))
                                {
                                    if (fillType == aeCore.g[268])
                                    {
                                        var values = new string[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = fillValue;
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[271])
                                    {
                                        var values = new double?[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[272])
                                    {
                                        if (fillValue.Equals(aeCore.g[273], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[274], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Now;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[275], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today.AddDays(-1);
                                                result.addColumn(values, newName);
                                        }
                                        else
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                                result.addColumn(values, newName);
                                        }
                                    }
                                }
                                else result.AddHeaderOnlyColumn(newName);
                            }
                        }
                    }
                }
                else if (letters.Count > 0)
                {
                    for (int count = headers.Count, index = 0; index < count; index++)
                    {
                        if (cts.IsCancellationRequested) return aeCore.g[0];
                        // Letters come from positions in the source table, so earlier inserts in
                        // this loop do not shift which columns match.
                        var letter = aeCore.IndexToLetters(index);
                        if (!after)
                        {
                            if (letters.Contains(letter))
                            {
                                if (fillType == aeCore.g[270])
                                {
                                    var values = new double?[current.RowCount];
                                    for (int r = 0; r < current.RowCount; r++) values[r] = r + 1;
                                    result.addColumn(values, newName);
                                }
                                else if (!string.IsNullOrEmpty(fillValue))
                                {
                                    if (fillType == aeCore.g[268])
                                    {
                                        var values = new string[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = fillValue;
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[271])
                                    {
                                        var values = new double?[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[272])
                                    {
                                        if (fillValue.Equals(aeCore.g[273], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[274], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Now;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[275], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today.AddDays(-1);
                                                result.addColumn(values, newName);
                                        }
                                        else
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                                result.addColumn(values, newName);
                                        }
                                    }
                                }
                                else result.AddHeaderOnlyColumn(newName);
                            }
                        }
                        if (types[index] == 3) result.addColumn(current.Aeg5vx(index), headers[index]);
                        else if (types[index] == 2) result.addColumn(current.Ae9yzw(index), headers[index]);
                        else if (types[index] == 1) result.addColumn(current.Aeg7vB(index), headers[index]);
                        else result.AddHeaderOnlyColumn(headers[index]);
                        if (after)
                        {
                            if (letters.Contains(letter))
                            {
                                if (fillType == aeCore.g[270])
                                {
                                    var values = new double?[current.RowCount];
                                    for (int r = 0; r < current.RowCount; r++) values[r] = r + 1;
                                    result.addColumn(values, newName);
                                }
                                else if (!string.IsNullOrEmpty(fillValue))
                                {
                                    if (fillType == aeCore.g[268])
                                    {
                                        var values = new string[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = fillValue;
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[271])
                                    {
                                        var values = new double?[current.RowCount];
                                        for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                        result.addColumn(values, newName);
                                    }
                                    else if (fillType == aeCore.g[272])
                                    {
                                        if (fillValue.Equals(aeCore.g[273], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[274], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Now;
                                                result.addColumn(values, newName);
                                        }
                                        else if (fillValue.Equals(aeCore.g[275], StringComparison.OrdinalIgnoreCase))
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = DateTime.Today.AddDays(-1);
                                                result.addColumn(values, newName);
                                        }
                                        else
                                        {
                                            var values = new DateTime?[current.RowCount];
                                            for (int r = 0; r < current.RowCount; r++) values[r] = Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture);
                                                result.addColumn(values, newName);
                                        }
                                    }
                                }
                                else result.AddHeaderOnlyColumn(newName);
                            }
                        }
                    }
                }
                // The widened table replaces the working table.
                Tables["ᴁ Current Table"] = result;
            }
        }
        else if (Options.ContainsKey(aeCore.g[276]))
        {
            // Rename and reorder can both run in one call. Renames change current in place first,
            // so a reorder in the same call sees the new headers.
            if (Options.ContainsKey(aeCore.g[277]))
            {
                var commands = GetOptions(aeCore.g[277]);

                foreach (var cmd in commands)
                {
                    // Each entry is split at its first space into a column reference and the new
                    // header, which may itself contain spaces. An entry with no space, or with the
                    // space as its last character, is skipped.
                    var spc = (cmd ?? string.Empty).IndexOf(' ');
                    if (spc > -1 && spc < cmd.Length - 1)
                    {
                        var column = cmd.Substring(0, spc);
                        var value = cmd.Substring(spc + 1);

                        // If the reference points past the last column, empty-named header-only
                        // columns are appended until that position exists. Renaming position 5 of
                        // a three-column table first adds positions 3, 4 and 5.
                        var position = aeCore.Aew7y5v(column);
                        while (position > current.Headers.Count - 1) current.AddHeaderOnlyColumn(string.Empty);
                        current.RenameColumn(position, value);
                    }
                }
            }
            // Reorder: the output holds exactly the listed columns in list order. Unlisted columns
            // are dropped, and a repeated reference copies its column again.
            if (Options.ContainsKey(aeCore.g[278]))
            {
                var result = new aeTable(this);
                // headers and types are read here, after any renames and padding above.
                var headers = current.Headers;
                var types = current.Types;
                var cmd = GetOptionText(aeCore.g[278]);
                // Split keeps entries exactly as written, spaces included, and an empty option
                // text yields one empty entry.
                var order = (cmd ?? string.Empty).Split(',');

                foreach (var column in order)
                {
                    if (cts.IsCancellationRequested) return aeCore.g[0];
                    var index = aeCore.Aew7y5v(column);
                    // References at or past the column count are skipped and add nothing.
                    if (index < current.Headers.Count)
                    {
                        if (types[index] == 1)
                            result.addColumn(current.Aeg7vB(index), headers[index]);
                        else if (types[index] == 2)
                            result.addColumn(current.Ae9yzw(index), headers[index]);
                        else if (types[index] == 3)
                            result.addColumn(current.Aeg5vx(index), headers[index]);
                        else
                            result.AddHeaderOnlyColumn(headers[index]);
                    }
                }
                // The reordered table replaces the working table.
                Tables["ᴁ Current Table"] = result;
            }
        }
        // null is the result for every path that completes, including when no option matched or
        // when execute was off for delete or insert.
        return null;
    }
}
