/*
 * Runs a chain of table functions for a popup. Each stage keeps its block as a list of text lines.
 * A Load step parses those lines into picker state, a Build step turns the picker state back into
 * lines, and an Apply step runs the lines through popup.Aeq4z1z7b.RunBlocks.
 * ApplyAllFunctionsAsync copies the source table into the popup's "ᴁ Current Table" entry, then
 * runs the column, layout, text, sort, top and write stages in that order, each only after the
 * stage before it has succeeded. Every Load step reads headers and types from that shared entry,
 * so the entry must be stored before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace PririTia
{

    //// QuickFunctions.razor - Business logic ////////////////////////////////////////////////
    public partial class QuickFunctions : ComponentBase
    {
        //// Internal variables and properties //////////////////////////////////////////////////

        // General
        private PopupWindow? popup { get => AeqWZ6y; set => AeqWZ6y = value; }
        /// <summary>
        /// Read-only view of the stored table. ApplyAllFunctionsAsync copies it before any stage
        /// runs, so the stages work on the copy rather than on this table.
        /// </summary>
        private aeTable? sourceTable => AeQ4zZ3y;

        /// <summary>
        /// Setting the flag raises PropertyChanged with "IsBusy"; the getter has no side effects.
        /// </summary>
        internal bool IsBusy
        {
            get { return Ae9qB3b2x; }
            set { Ae9qB3b2x = value; OnPropertyChanged("IsBusy"); }
        }

        ////  Methods /////////////////////////////////////////////////////////////////////////////
        
        public event PropertyChangedEventHandler? PropertyChanged;
        
        /// <summary>
        /// CallerMemberName fills in the calling member's name when none is passed; a null name
        /// raises nothing.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            if (name != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Links this component to an already open popup, if one is registered under the current
        /// path, before first render.
        /// </summary>
        protected override void OnInitialized()
        {
            AejZgV = nm.Uri.Replace(nm.BaseUri, char.ToString('/'));

            // If no popup is registered under that path, popup and Ae8qXVG keep whatever values
            // they already had.
            if (aeCore.OpenPopups.ContainsKey(AejZgV))
            {
                popup = aeCore.OpenPopups[AejZgV];
                Ae8qXVG = popup.Values;
            }
        }

        /// <summary>
        /// Runs the full pipeline on a fresh copy of the source table. Ae5y6kz starts as the
        /// description and is replaced only when a stage reports an error; Ae2j9z3zq ends as that
        /// error, or null on success. A Load step that returns false ends the chain silently: later
        /// stages are skipped but err stays null, so the run still counts as a success.
        /// </summary>
        private async Task ApplyAllFunctionsAsync(CancellationTokenSource cts)
        {
            Ae5y6kz = description;
            string err = null;

            try
            {
                // The new copy replaces any earlier "ᴁ Current Table" entry. It must be stored
                // before LoadColumnFunctionAsync, which reads its headers and types.
                aeTable currentTable = new aeTable();
                popup.Aeq4z1z7b.CopyTable(sourceTable, currentTable);
                popup.Aeq4z1z7b.Tables["ᴁ Current Table"] = currentTable;

                // Each Load step parses the stage's saved lines into picker state before its Apply
                // step runs those lines. The nesting means no stage runs after an earlier one
                // returned an error string.
                if (await LoadColumnFunctionAsync())
                {
                    err = await ApplyColumnFunctionAsync(cts);

                    if (string.IsNullOrEmpty(err))
                    {
                        if (await LoadLayoutFunctionAsync())
                        {
                            err = await ApplyLayoutFunctionAsync(cts);

                            if (string.IsNullOrEmpty(err))
                            {
                                if (LoadTextFunction())
                                {
                                    err = await ApplyTextFunctionAsync(cts);

                                    if (string.IsNullOrEmpty(err))
                                    {
                                        if (LoadSortFunction())
                                        {
                                            err = await ApplySortFunctionAsync(cts);

                                            if (string.IsNullOrEmpty(err))
                                            {
                                                if (LoadTopFunction())
                                                {
                                                    err = await ApplyTopFunctionAsync(cts);

                                                    if (string.IsNullOrEmpty(err))
                                                    {
                                                        // The write stage is only loaded here, not applied.
                                                        LoadWriteFunction();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from any stage ends the chain, and its message becomes the error
                // text.
                err = e?.Message;
            }

            // An empty or null error leaves the description in Ae5y6kz.
            if (!string.IsNullOrEmpty(err)) Ae5y6kz = err;
            Ae2j9z3zq = err;
        }

        /// <summary>
        /// Regenerates the saved lines of all six stages from the current picker state, in pipeline
        /// order. It then clears Ae2j9z3zq, the last run's error.
        /// </summary>
        private async Task BuildAllFunctionsAsync()
        {
            await BuildColumnFunctionAsync();
            await BuildLayoutFunctionAsync();
            await BuildTextFunctionAsync();
            await BuildSortFunctionAsync();
            BuildTopFunction();
            BuildWriteFunction();

            Ae2j9z3zq = null;
        }

        /// <summary>
        /// Parses the column-function lines in AeJZ6kX into several pieces of state: the target
        /// list AeJjZ, the key list Ae0x9kj, the chosen target and key, the kept columns Ae1q0gy
        /// and the mode AeJZ. Aeq7wY sets how columns are shown: true lists raw header names, false
        /// lists labels made of the column letters plus the header in brackets. Names that match no
        /// column are still kept, and a g[780] message naming them goes into Ae5y6kz. Header
        /// lookups index headers by 0 to Count-1, so keys with gaps throw; inside the line loop
        /// that makes the method return false.
        /// </summary>
        private async Task<bool> LoadColumnFunctionAsync()
        {
            List<string> selectedColumns = new List<string>();
            List<string> targetChoices = new List<string>();
            List<string> keyChoices = new List<string>();
            string targetColumn = Ae6qjQX;
            string? keyColumn = null;

            // Marker lines decide the display mode. g[776] means letters, g[777] or g[778] means
            // header names, and lines with none of these mean letters. BuildColumnFunctionAsync
            // writes g[778] only in header mode, so letter mode survives a round trip through the
            // marker's absence. No lines at all means header names.
            if (AeJZ6kX.Count > 0)
            {
                if (AeJZ6kX.Contains(aeCore.g[776]))
                {
                    Aeq7wY = false;
                }
                else if (AeJZ6kX.Contains(aeCore.g[777]))
                {
                    Aeq7wY = true;
                }
                else if (AeJZ6kX.Contains(aeCore.g[778]))
                {
                    Aeq7wY = true;
                }
                else
                {
                    Aeq7wY = false;
                }
            }
            else
            {
                Aeq7wY = true;
            }

            // Ae6qjQX is the first target choice, so header i sits at targetChoices[i + 1].
            // keyChoices has no such leading entry and keeps header i at index i.
            targetChoices.Add(Ae6qjQX);

            SortedDictionary<int, string> headers = popup.Aeq4z1z7b.Tables["ᴁ Current Table"].Headers;

            foreach (int i in headers.Keys)
            {
                headers.TryGetValue(i, out string header);
                // Empty headers appear as "~" in both choice lists, in header mode as well as in
                // labels.
                if (string.IsNullOrEmpty(header)) header = "~";
                string label = aeCore.IndexToLetters(i) + " (" + header + ")";

                if (Aeq7wY)
                {
                    targetChoices.Add(header);
                    keyChoices.Add(header);
                }
                else
                {
                    targetChoices.Add(label);
                    keyChoices.Add(label);
                }
            }

            if (AeJZ6kX.Count > 0)
            {
                try
                {
                    foreach (string s in AeJZ6kX)
                    {
                        if (s.StartsWith(aeCore.g[779], StringComparison.OrdinalIgnoreCase))
                        {
                            // The value is everything after the first '='. A line with no '='
                            // keeps the whole line, because IndexOf returns -1 and Substring(0) is
                            // the full string.
                            string value = s.Substring(s.IndexOf('=') + 1);

                            bool found = false;
                            if (Aeq7wY)
                            {
                                for (int i = 0; i < headers.Count; i++)
                                {
                                    if (headers[i] == value)
                                    {
                                        found = true;
                                        selectedColumns.Add(headers[i]);
                                        break;
                                    }
                                }
                                // An unmatched header is still added to the selection so the saved
                                // choice is not lost, and Ae5y6kz gets g[780] followed by the
                                // name.
                                if (!found)
                                {
                                    selectedColumns.Add(value);
                                    Ae5y6kz = aeCore.g[780] + value;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < headers.Count; i++)
                                {
                                    // In letter mode the value is a column letter, compared with
                                    // IndexToLetters of each index. The label built on a match
                                    // uses the raw header, not "~".
                                    if (aeCore.IndexToLetters(i) == value)
                                    {
                                        found = true;
                                        string label = value + " (" + headers[i] + ")";
                                        selectedColumns.Add(label);
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    string label = value + " (~)";
                                    selectedColumns.Add(label);
                                    Ae5y6kz = aeCore.g[780] + value;
                                }
                            }
                        }
                        else if (s.StartsWith(aeCore.g[781], StringComparison.OrdinalIgnoreCase))
                        {
                            string value = s.Substring(s.IndexOf('=') + 1);

                            bool found = false;
                            if (Aeq7wY)
                            {
                                for (int i = 0; i < headers.Count; i++)
                                {
                                    if (headers[i] == value)
                                    {
                                        found = true;
                                        // The + 1 skips the leading Ae6qjQX entry; for header
                                        // index 0 this picks targetChoices[1].
                                        targetColumn = targetChoices[i + 1];
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    // An unmatched target is appended as an extra choice and
                                    // selected, so it still shows in the list.
                                    targetChoices.Add(value);
                                    targetColumn = value;
                                    Ae5y6kz = aeCore.g[780] + value;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < headers.Count; i++)
                                {
                                    if (aeCore.IndexToLetters(i) == value)
                                    {
                                        found = true;
                                        targetColumn = targetChoices[i + 1];
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    string label = value + " (~)";
                                    targetChoices.Add(label);
                                    targetColumn = label;
                                    Ae5y6kz = aeCore.g[780] + value;
                                }
                            }
                        }
                        else if (s.StartsWith(aeCore.g[782], StringComparison.OrdinalIgnoreCase))
                        {
                            string value = s.Substring(s.IndexOf('=') + 1);

                            bool found = false;
                            int keyIndex = -1;
                            if (Aeq7wY)
                            {
                                for (int i = 0; i < headers.Count; i++)
                                {
                                    if (headers[i] == value)
                                    {
                                        found = true;
                                        // keyIndex records the matched column so FillModeOptions
                                        // can offer that column's options. It stays -1 when
                                        // nothing matched.
                                        keyColumn = keyChoices[i];
                                        keyIndex = i;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    keyChoices.Add(value);
                                    keyColumn = value;
                                    Ae5y6kz = aeCore.g[780] + value;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < headers.Count; i++)
                                {
                                    if (aeCore.IndexToLetters(i) == value)
                                    {
                                        string label = value + " (" + headers[i] + ")";
                                        found = true;
                                        keyColumn = label;
                                        keyIndex = i;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    string label = value + " (~)";
                                    keyChoices.Add(label);
                                    keyColumn = label;
                                    Ae5y6kz = aeCore.g[780] + value;
                                }
                            }

                            // Runs once per key line and resets AeJZ to the type default. A mode
                            // line must therefore come after the key line to keep its value, and
                            // BuildColumnFunctionAsync writes them in that order.
                            FillModeOptions(keyIndex);
                        }
                        else if (s.StartsWith(aeCore.g[783], StringComparison.OrdinalIgnoreCase))
                        {
                            // The mode text is taken as is, and AeVzB records that a saved mode
                            // was loaded.
                            string value = s.Substring(s.IndexOf('=') + 1);

                            AeJZ = value;
                            AeVzB = true;
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                // With no saved lines, defaults are built: the first column of type 2 becomes the
                // key and every column is selected. Header mode is active here, so raw headers are
                // used.
                SortedDictionary<int, int> columnTypes = popup.Aeq4z1z7b.Tables["ᴁ Current Table"].Types;

                for (int i = 0; i < headers.Count; i++)
                {
                    if (columnTypes[i] == 2)
                    {
                        keyColumn = headers[i];
                        FillModeOptions(i);
                        break;
                    }
                }
                for (int i = 0; i < headers.Count; i++)
                {
                    selectedColumns.Add(headers[i]);
                }
                // If no column has type 2, the first header becomes the key; an empty table leaves
                // the key null.
                if (keyColumn == null && selectedColumns.Count > 0)
                {
                    keyColumn = selectedColumns[0];
                }
            }
            bool ok = true;
            // AeJjZ is rewritten only when its length or any entry differs from the new choices;
            // an identical list is left untouched.
            if (AeJjZ.Count != targetChoices.Count)
            {
                ok = false;
            }
            else
            {
                for (int i = 0; i < targetChoices.Count; i++)
                {
                    if (AeJjZ[i] != targetChoices[i])
                    {
                        ok = false;
                        break;
                    }
                }
            }

            if (!ok)
            {
                AeJjZ.Clear();
                foreach (string s in targetChoices)
                {
                    AeJjZ.Add(s);
                }
            }

            // Ae3xv is assigned only when AeVy differs from the resolved target.
            if (AeVy != targetColumn) Ae3xv = targetColumn;

            ok = true;
            if (Ae0x9kj.Count != keyChoices.Count)
            {
                ok = false;
            }
            else
            {
                for (int i = 0; i < keyChoices.Count; i++)
                {
                    if (Ae0x9kj[i] != keyChoices[i])
                    {
                        ok = false;
                        break;
                    }
                }
            }

            if (!ok)
            {
                Ae0x9kj.Clear();
                foreach (string s in keyChoices)
                {
                    Ae0x9kj.Add(s);
                }
            }

            // The key is assigned even when it is null, for example on an empty table.
            Ae9qq8v = keyColumn;

            ok = true;
            // The current selection comes from ReadPivotKeepColumnsAsync. When the comparison
            // below finds a difference, Ae1q0gy is replaced by the columns parsed above.
            List<string> currentSelection = await ReadPivotKeepColumnsAsync();
            if (currentSelection.Count != selectedColumns.Count)
            {
                ok = false;
            }
            else
            {
                for (int i = 0; i < selectedColumns.Count; i++)
                {
                    if (Ae1q0gy[i] != currentSelection[i])
                    {
                        ok = false;
                        break;
                    }
                }
            }
            if (!ok)
            {
                Ae1q0gy.Clear();
                foreach (string s in selectedColumns) Ae1q0gy.Add(s);
            }

            // Returns true even when some saved names matched no column; those only leave a
            // message in Ae5y6kz.
            return true;
        }

        /// <summary>
        /// Rewrites AeJZ6kX from the picker state. It stays empty when no target is chosen or the
        /// target is still Ae6qjQX; in the second case ApplyColumnFunctionAsync also skips the
        /// stage.
        /// </summary>
        private async Task BuildColumnFunctionAsync()
        {
            try
            {
                AeJZ6kX.Clear();

                if (!string.IsNullOrEmpty(AeVy) && AeVy != Ae6qjQX)
                {
                    var selection = await ReadPivotKeepColumnsAsync();

                    if (Aeq7wY)
                    {
                        // Lines are written in this order: the FUNCTION line, the g[778] marker
                        // (header mode only), one g[779] line per kept column, then the target,
                        // the key, the g[783] mode and the g[724] closing line.
                        AeJZ6kX.Add("FUNCTION " + aeCore.g[784] + AeVy);
                        AeJZ6kX.Add(aeCore.g[778]);

                        foreach (string s in selection)
                        {
                            AeJZ6kX.Add(aeCore.g[779] + s);
                        }

                        if (AeVy != null) AeJZ6kX.Add(aeCore.g[781] + AeVy);
                        if (Ae9qq8v != null) AeJZ6kX.Add(aeCore.g[782] + Ae9qq8v);
                    }
                    else
                    {
                        string target = AeVy;
                        // Letter mode cuts each label at the first aeCore.g[471] and writes only
                        // the part before it. The same cut is applied to the key and to each kept
                        // column, so the lines hold letters rather than labels.
                        if (target.Contains(aeCore.g[471])) target = target.Substring(0, target.IndexOf(aeCore.g[471]));

                        string key = Ae9qq8v;
                        if (key?.Contains(aeCore.g[471]) == true) key = key.Substring(0, key.IndexOf(aeCore.g[471]));

                        AeJZ6kX.Add("FUNCTION " + aeCore.g[784] + target);

                        for (int i = 0; i < selection.Count; i++)
                        {
                            string column = selection[i];
                            if (column.Contains(aeCore.g[471])) column = column.Substring(0, column.IndexOf(aeCore.g[471]));
                            AeJZ6kX.Add(aeCore.g[779] + column);
                        }

                        if (!string.IsNullOrEmpty(target)) AeJZ6kX.Add(aeCore.g[781] + target);
                        if (!string.IsNullOrEmpty(key)) AeJZ6kX.Add(aeCore.g[782] + key);
                    }

                    AeJZ6kX.Add(aeCore.g[783] + AeJZ);
                    AeJZ6kX.Add(aeCore.g[724]);
                }
            }
            catch (Exception e)
            {
                // An error is reported only when Ae5y6kz already holds text; otherwise the
                // exception is dropped. Either way AeJZ6kX keeps the lines added before the
                // failure.
                if (Ae5y6kz != null) Ae5y6kz = "!Exception " + e?.Message;
            }
        }

        /// <summary>
        /// Runs the column lines unless the target is still Ae6qjQX. An error gets the g[785]
        /// prefix; otherwise RunBlocks' empty result is returned unchanged.
        /// </summary>
        private async Task<string> ApplyColumnFunctionAsync(CancellationTokenSource cts)
        {
            string err = null;

            if (AeVy != Ae6qjQX)
            {
                err = await popup.Aeq4z1z7b.RunBlocks(AeJZ6kX, false, cts);
                if (!string.IsNullOrEmpty(err)) return aeCore.g[785] + err;
            }
            return err;
        }
      
        /// <summary>
        /// Fills Ae0qBV with the options for a column's type and sets AeJZ to that type's default:
        /// g[201] for type 2, and g[193] for types 1 and 3 and any other type. An index with no
        /// entry in Types, such as the -1 LoadColumnFunctionAsync passes for an unmatched key,
        /// leaves the list empty and AeJZ unchanged.
        /// </summary>
        private void FillModeOptions(int columnIndex)
        {
            SortedDictionary<int, int> columnTypes = popup.Aeq4z1z7b.Tables["ᴁ Current Table"].Types;

            Ae0qBV.Clear();

            if (columnTypes.ContainsKey(columnIndex))
            {
                if (columnTypes[columnIndex] == 1)
                {
                    string[] textOptions = { aeCore.g[786], aeCore.g[193], aeCore.g[196], aeCore.g[200], aeCore.g[199], aeCore.g[204], aeCore.g[205] };
                    foreach (string s in textOptions) Ae0qBV.Add(s);
                    AeJZ = aeCore.g[193];
                }
                else if (columnTypes[columnIndex] == 2)
                {
                    string[] numberOptions = { aeCore.g[194], aeCore.g[197], aeCore.g[192], aeCore.g[195], aeCore.g[201], aeCore.g[202], aeCore.g[207], aeCore.g[206], aeCore.g[208], aeCore.g[209], aeCore.g[210], aeCore.g[204], aeCore.g[205] };
                    foreach (string s in numberOptions) Ae0qBV.Add(s);
                    AeJZ = aeCore.g[201];
                }
                else if (columnTypes[columnIndex] == 3)
                {
                    string[] otherOptions = { aeCore.g[193], aeCore.g[196], aeCore.g[211], aeCore.g[212], aeCore.g[204], aeCore.g[205] };
                    foreach (string s in otherOptions) Ae0qBV.Add(s);
                    AeJZ = aeCore.g[193];
                }
                else
                {
                    string[] allOptions = { aeCore.g[786], aeCore.g[193], aeCore.g[196], aeCore.g[200], aeCore.g[199], aeCore.g[204], aeCore.g[205], aeCore.g[192], aeCore.g[195], aeCore.g[201], aeCore.g[202], aeCore.g[207], aeCore.g[206], aeCore.g[208], aeCore.g[209], aeCore.g[210], aeCore.g[211], aeCore.g[212] };
                    foreach (string s in allOptions) Ae0qBV.Add(s);
                    AeJZ = aeCore.g[193];
                }
            }
        }

        /// <summary>
        /// Parses the layout lines in AeqBYY into the mode Aeqzgz, the column list AebXb, the
        /// option Ae8yk, ArrangeSortOrder and ArrangeColumnsSelected. Marker lines map to modes as
        /// follows: g[776] to g[788], g[778] to g[790], g[792] to g[793] and g[802] to g[803].
        /// BuildLayoutFunctionAsync writes the reverse mapping. Any exception returns false, which
        /// ends the pipeline.
        /// </summary>
        private async Task<bool> LoadLayoutFunctionAsync()
        {
            try
            {
                AexJk = popup.Aeq4z1z7b.Tables["ᴁ Current Table"].Headers;
                AebXb.Clear();
                // With no saved lines the mode becomes g[787], which ApplyLayoutFunctionAsync
                // treats as nothing to run, and the list shows every header. Otherwise Aeqzgz
                // keeps its previous value unless a marker line sets it.
                if (AeqBYY.Count == 0)
                {
                    Aeqzgz = aeCore.g[787];

                    for (int i = 0; i < AexJk.Count; i++)
                    {
                        AebXb.Add(AexJk[i]);
                    }
                }

                List<string> selectedItems = new List<string>();

                foreach (string s in AeqBYY)
                {
                    if (s.StartsWith(aeCore.g[776], StringComparison.OrdinalIgnoreCase))
                    {
                        Aeqzgz = aeCore.g[788];
                    }
                    else if (s.StartsWith(aeCore.g[789], StringComparison.OrdinalIgnoreCase))
                    {
                        // The g[789] value is a comma-separated list of column letters. Each
                        // letter is turned into an index by aeCore.Aew7y5v and labelled with its
                        // header, or with "(~)" when the index is at or past the header count.
                        string value = s.Substring(s.IndexOf('=') + 1) ?? string.Empty;
                        string[] columns = value.Split(',');
                        foreach (var col in columns)
                        {
                            int i = aeCore.Aew7y5v(col);
                            if (i < AexJk.Count) AebXb.Add(col + " (" + AexJk[i] + ")"); else AebXb.Add(col + " (~)");
                        }
                    }
                    else if (s.StartsWith(aeCore.g[778], StringComparison.OrdinalIgnoreCase))
                    {
                        Aeqzgz = aeCore.g[790];
                    }
                    else if (s.StartsWith(aeCore.g[791], StringComparison.OrdinalIgnoreCase))
                    {
                        string value = s.Substring(s.IndexOf('=') + 1);

                        bool found = false;
                        // Each g[791] line adds its name to the list whether or not a header
                        // matches; the search runs from the last column backward.
                        for (int i = AexJk.Count-1; i >= 0; i--)
                        {
                            if (AexJk[i] == value)
                            {
                                AebXb.Add(AexJk[i]);
                                found = true;
                                break;
                            }
                        }
                        if (!found) AebXb.Add(value);
                    }
                    else if (s.StartsWith(aeCore.g[792], StringComparison.OrdinalIgnoreCase))
                    {
                        // Lists every column as a letter label plus a fixed "ZZZ (LastColumn)"
                        // entry. Only the g[788] build drops "ZZZ" when writing letters.
                        Aeqzgz = aeCore.g[793];
                        for (int i = 0; i < AexJk.Count; i++)
                        {
                            AebXb.Add(aeCore.IndexToLetters(i) + " (" + AexJk[i] + ")");
                        }
                        AebXb.Add("ZZZ (LastColumn)");
                    }
                    else if (s.StartsWith(aeCore.g[794], StringComparison.OrdinalIgnoreCase))
                    {
                        Ae8yk = aeCore.g[795];
                    }
                    else if (s.StartsWith(aeCore.g[796], StringComparison.OrdinalIgnoreCase))
                    {
                        Ae8yk = aeCore.g[797];
                    }
                    else if (s.StartsWith(aeCore.g[798], StringComparison.OrdinalIgnoreCase))
                    {
                        Ae8yk = aeCore.g[799];
                    }
                    else if (s.StartsWith(aeCore.g[800], StringComparison.OrdinalIgnoreCase))
                    {
                        ArrangeSortOrder = aeCore.g[313];
                    }
                    else if (s.StartsWith(aeCore.g[801], StringComparison.OrdinalIgnoreCase))
                    {
                        string value = s.Substring(s.IndexOf('=') + 1);

                        bool found = false;
                        // Selection lines are matched, by the letter before aeCore.g[471], against
                        // the list ReadArrangeColumnsAsync currently returns. Only entries
                        // containing g[471] can match, and an unmatched letter is added to AebXb
                        // instead of being selected.
                        var items = await ReadArrangeColumnsAsync();
                        foreach (string item in items)
                        {
                            string val = item;
                            if (val?.Contains(aeCore.g[471]) == true)
                            {
                                val = val.Substring(0, val.IndexOf(aeCore.g[471]));
                                if (value == val)
                                {
                                    found = true;
                                    selectedItems.Add(item);
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            AebXb.Add(value);
                        }
                    }
                    else if (s.StartsWith(aeCore.g[802], StringComparison.OrdinalIgnoreCase))
                    {
                        Aeqzgz = aeCore.g[803];
                    }
                }

                // Null, not an empty array, marks "nothing selected", and BuildLayoutFunctionAsync
                // checks for null.
                if (selectedItems.Count > 0) ArrangeColumnsSelected = selectedItems.ToArray(); else ArrangeColumnsSelected = null;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites AeqBYY from the layout mode. In mode g[787] or any unrecognised mode the list
        /// stays empty. Each written block ends with g[725], and the g[803] block has no FUNCTION
        /// line.
        /// </summary>
        private async Task BuildLayoutFunctionAsync()
        {
            AeqBYY.Clear();

            // Writes one g[791] line per non-empty column entry, in the current list order.
            if (Aeqzgz == aeCore.g[790])
            {
                AeqBYY.Add("FUNCTION " + aeCore.g[804]);
                AeqBYY.Add(aeCore.g[778]);

                var items = await ReadArrangeColumnsAsync();
                foreach (string item in items)
                {
                    if (!string.IsNullOrEmpty(item)) AeqBYY.Add(aeCore.g[791] + item);
                }

                AeqBYY.Add(aeCore.g[725]);
            }
            else if (Aeqzgz == aeCore.g[788])
            {
                AeqBYY.Add("FUNCTION " + aeCore.g[805]);
                AeqBYY.Add(aeCore.g[776]);

                var items = await ReadArrangeColumnsAsync();

                var sb = new StringBuilder();
                foreach (string item in items)
                {
                    string value = item;
                    if (value?.Contains(aeCore.g[471]) == true)
                    {
                        value = value.Substring(0, value.IndexOf(aeCore.g[471]));
                        // Entries without g[471] are skipped, and "ZZZ" is excluded; entries whose
                        // letter parts are "A" and "C" give the line g[789] followed by "A,C".
                        if (value != "ZZZ")
                        {
                            if (sb.Length > 0) sb.Append(',');
                            sb.Append(value);
                        }
                    }
                }
                AeqBYY.Add(aeCore.g[789] + sb.ToString());

                AeqBYY.Add(aeCore.g[725]);
            }
            else if (Aeqzgz == aeCore.g[793])
            {
                AeqBYY.Add("FUNCTION " + aeCore.g[806]);
                AeqBYY.Add(aeCore.g[792]);
                // The option line defaults to g[794] when Ae8yk is neither g[797] nor g[799]. The
                // sort line is written only when ArrangeSortOrder is g[313].
                if (Ae8yk == aeCore.g[797]) AeqBYY.Add(aeCore.g[796]);
                else if (Ae8yk == aeCore.g[799]) AeqBYY.Add(aeCore.g[798]);
                else AeqBYY.Add(aeCore.g[794]);
                if (ArrangeSortOrder == aeCore.g[313]) AeqBYY.Add(aeCore.g[800]);

                // Selected columns are written in the order of the current list, not the order
                // they were selected in, and only entries containing g[471] are written.
                if (ArrangeColumnsSelected != null)
                {
                    var items = await ReadArrangeColumnsAsync();
                    foreach (string item in items)
                    {
                        if (ArrangeColumnsSelected.Contains(item))
                        {
                            string value = item;
                            if (value?.Contains(aeCore.g[471]) == true)
                            {
                                value = value.Substring(0, value.IndexOf(aeCore.g[471]));
                                AeqBYY.Add(aeCore.g[801] + value);
                            }
                        }
                    }
                }

                AeqBYY.Add(aeCore.g[725]);
            }
            else if (Aeqzgz == aeCore.g[803])
            {
                AeqBYY.Add(aeCore.g[802]);
                AeqBYY.Add(aeCore.g[725]);
            }
        }
        
        /// <summary>
        /// Skips the layout run in mode g[787]; an error gets the g[807] prefix.
        /// </summary>
        private async Task<string> ApplyLayoutFunctionAsync(CancellationTokenSource cts)
        {
            string err = null;

            if (Aeqzgz != aeCore.g[787])
            {
                err = await popup.Aeq4z1z7b.RunBlocks(AeqBYY, false, cts);
                if (!string.IsNullOrEmpty(err)) return aeCore.g[807] + err;
            }
            return err;
        }

        /// <summary>
        /// Parses the text-filter lines in Aeqw9by into the column list AeJvq, the chosen column
        /// Aey0y, the rule list AeXGg and FilterMode. Ae3qb7q chooses between raw header names and
        /// letter labels for the column list. Any exception returns false, which ends the pipeline,
        /// and is reported only if Ae5y6kz already holds text.
        /// </summary>
        private bool LoadTextFunction()
        {
            try
            {
                Ae3x5yZ = popup.Aeq4z1z7b.Tables["ᴁ Current Table"].Headers;
                // The previous choice is kept so it can be reselected after the list is rebuilt;
                // AeqYW is called with the index of any header equal to it.
                string previous = Aey0y;
                AeJvq.Clear();

                bool ok;

                if (Ae3qb7q)
                {
                    for (int i = 0; i < Ae3x5yZ.Count; i++)
                    {
                        AeJvq.Add(Ae3x5yZ[i]);
                        if (Ae3x5yZ[i] == previous)
                        {
                            Aey0y = Ae3x5yZ[i];
                            AeqYW(i, null);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < Ae3x5yZ.Count; i++)
                    {
                        AeJvq.Add(aeCore.IndexToLetters(i) + " (" + Ae3x5yZ[i] + ")");
                        if (Ae3x5yZ[i] == previous)
                        {
                            Aey0y = Ae3x5yZ[i];
                            AeqYW(i, null);
                        }
                    }
                }

                // When the choice is null or not in the list, the first entry is picked and AeqYW
                // is called for index 0. An empty table leaves Aey0y as it was.
                if ((Aey0y == null || !AeJvq.Contains(Aey0y)) && AeJvq.Count > 0)
                {
                    Aey0y = AeJvq[0];
                    AeqYW(0, null);
                }

                AeK6vG = null;

                ok = true;
                AeXGg.Clear();

                foreach (string s in Aeqw9by)
                {
                    if (s.StartsWith(aeCore.g[808], StringComparison.OrdinalIgnoreCase))
                    {
                        string value = s.Substring(s.IndexOf('=') + 1);

                        // A rule ending in a space followed by "♦" gets one more space appended,
                        // so "x ♦" becomes "x ♦ ".
                        if (value?.EndsWith(char.ToString(' ') + "♦") == true)
                        {
                            value += " ";
                        }

                        AeXGg.Add(value);
                    }
                    else if (s.StartsWith(aeCore.g[809], StringComparison.OrdinalIgnoreCase))
                    {
                        // The last g[809] or g[810] line wins; with neither, FilterMode becomes
                        // g[811].
                        ok = true;
                    }
                    else if (s.StartsWith(aeCore.g[810], StringComparison.OrdinalIgnoreCase))
                    {
                        ok = false;
                    }
                }

                if (ok) FilterMode = aeCore.g[811]; else FilterMode = aeCore.g[812];
            }
            catch (Exception e)
            {
                if (Ae5y6kz != null) Ae5y6kz = "!Exception " + e?.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites Aeqw9by from the rules ReadFilterRulesAsync returns; no rules leaves it empty.
        /// Lines are written in this order: the FUNCTION line, the mode line (omitted when
        /// FilterMode is neither value), one g[808] line per rule, and the g[726] closing line.
        /// </summary>
        private async Task BuildTextFunctionAsync()
        {
            Aeqw9by.Clear();
            List<string> items = await ReadFilterRulesAsync();

            if (items.Count > 0)
            {
                Aeqw9by.Add("FUNCTION " + aeCore.g[235]);

                if (FilterMode == aeCore.g[811]) Aeqw9by.Add(aeCore.g[809]); else if (FilterMode == aeCore.g[812]) Aeqw9by.Add(aeCore.g[810]);

                foreach (string item in items)
                {
                    Aeqw9by.Add(aeCore.g[808] + item);
                }

                Aeqw9by.Add(aeCore.g[726]);
            }
        }

        /// <summary>
        /// Runs only when ReadFilterRulesAsync currently returns rules, but it runs the lines
        /// already stored in Aeqw9by, so those must have been built from the same rules. An error
        /// gets the g[813] prefix.
        /// </summary>
        private async Task<string> ApplyTextFunctionAsync(CancellationTokenSource cts)
        {
            string err = null;

            List<string> items = await ReadFilterRulesAsync();
            if (items.Count > 0)
            {
                err = await popup.Aeq4z1z7b.RunBlocks(Aeqw9by, false, cts);
                if (!string.IsNullOrEmpty(err)) return aeCore.g[813] + err;
            }
            return err;
        }
        
        ////  End class ////////////////////////////////////////////////////////////////////////////
    }
}
