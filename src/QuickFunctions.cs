/*
 * Builds, stores and runs the quick filter, sort, top and write steps for the "ᴁ Current Table" of
 * AeqWZ6y.Aeq4z1z7b. Each step is held as a list of text lines: Ae6j2j2qg for sort, top, and AeWjY
 * for write. Build methods write those lines from the bound properties, Load methods parse them
 * back by prefix and the text after the first '=', and Apply methods pass a non-empty list to
 * RunBlocks and put a step-specific prefix on any error. Rule lists come from the sources AeJu and
 * Aet1 through Ae70g. Because each Apply runs whatever its list holds, the matching Build must run
 * first.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        /// <summary>
        /// Owner of the working engine: its Aeq4z1z7b supplies Tables, RunBlocks, AeJWW and the
        /// rule sources, and its Ae5j2z8g8j seeds each CancellationScope.
        /// </summary>
        private PopupWindow AeqWZ6y;
        /// <summary>
        /// Table whose Headers and Types AeqYg reads. It is separate from the "ᴁ Current Table"
        /// entry that the other methods look up.
        /// </summary>
        private aeTable AeQ4zZ3y;
        /// <summary>
        /// Backing field of AeVzB.
        /// </summary>
        protected bool Ae5k9q7w;
        /// <summary>
        /// Filter rule list box. AddFilterRuleAsync adds items to it and DeleteFilterRulesAsync
        /// removes the selected ones.
        /// </summary>
        private SfListBox<string[], string> AexJ0w;

        /// <summary>
        /// These boolean properties raise OnPropertyChanged on every set, even when the value is
        /// the same, unlike Aeq7wY below.
        /// </summary>
        public bool AeqQ7qJ { get => AegQQ; set { AegQQ = value; OnPropertyChanged("AeqQ7qJ"); } }
        public bool AeQbkZ { get => Aeqx9bb; set { Aeqx9bb = value; OnPropertyChanged("AeQbkZ"); } }
        public bool AeqxXB { get => Ae6qq6jg; set { Ae6qq6jg = value; OnPropertyChanged("AeqxXB"); } }
        public bool AeqYW1w { get => Ae0q9v3qJ; set { Ae0q9v3qJ = value; OnPropertyChanged("AeqYW1w"); } }
        public bool Ae5qK7wJ { get => Ae3qJxQ; set { Ae3qJxQ = value; OnPropertyChanged("Ae5qK7wJ"); } }
        public bool Ae9vJj { get => AeKJ4z; set { AeKJ4z = value; OnPropertyChanged("Ae9vJj"); } }
        public bool AeVzB { get => Ae5k9q7w; set { Ae5k9q7w = value; OnPropertyChanged("AeVzB"); } }

        /// <summary>
        /// When true, AeqYg lists plain header names. When false, it lists letters followed by the
        /// name in parentheses.
        /// </summary>
        public bool Aeq7wY
        {
            get => AeqVj;
            set
            {
                // Notifies only on a real change, so setting the same value twice raises no event.
                if (AeqVj != value)
                {
                    AeqVj = value;
                    OnPropertyChanged("Aeq7wY");
                }
            }
        }

        /// <summary>
        /// Composes one filter rule from Aey0y, the function AevB and the value AeK6vG, joined by
        /// aeCore.AeQ6kyj, and adds it to AexJ0w. It then refills AeXGg, rebuilds the text
        /// function, reapplies all functions and calls AeJWW with the same source.
        /// </summary>
        private async Task AddFilterRuleAsync(CancellationTokenSource cts)
        {
            // A source that is already cancelled returns before anything is added or rebuilt.
            if (cts.IsCancellationRequested)
                return;

            // Function and value are read once here, so the rule holds the values present when the
            // method was entered.
            string function = AevB;
            string value = AeK6vG;

            try
            {
                StringBuilder sb = new StringBuilder();
                if (Aey0y is not null)
                {
                    // With Ae3qb7q set, the prompt is kept whole and the rule has three fields.
                    // Otherwise the prompt is cut and g[131] is added as a fourth field.
                    if (Ae3qb7q)
                    {
                        sb.Append(Aey0y);
                        sb.Append(aeCore.AeQ6kyj).Append(function);
                        sb.Append(aeCore.AeQ6kyj).Append(value);
                    }
                    else
                    {
                        String prompt = Aey0y;
                        // Keeps only the text before the first g[471]. If that marker starts at
                        // index 5, the first five characters are kept.
                        if (prompt != null && prompt.Contains(aeCore.g[471]))
                            prompt = prompt.Substring(0, prompt.IndexOf(aeCore.g[471]));

                        sb.Append(prompt);
                        sb.Append(aeCore.AeQ6kyj).Append(function);
                        sb.Append(aeCore.AeQ6kyj).Append(value);
                        sb.Append(aeCore.AeQ6kyj).Append(aeCore.g[131]);
                    }
                    // When rules already exist, the new entry gets the g[347] prefix. The first
                    // rule is added without it.
                    List<string> items = await ReadFilterRulesAsync();
                    if (items.Count > 0)
                    {
                        await AexJ0w.AddItemsAsync(new string[] { aeCore.g[347] + sb.ToString() });
                        // AeXGg is cleared and refilled from the rules read after the add, so it
                        // matches the source rather than being appended to.
                        IEnumerable<string> mod = await ReadFilterRulesAsync();
                        if (mod != null)
                        {
                            AeXGg.Clear();
                            foreach (string i in mod)
                            { AeXGg.Add(i); }
                        }
                    }
                    else
                    {
                        await AexJ0w.AddItemsAsync(new string[] { sb.ToString() });
                        IEnumerable<string> mod = await ReadFilterRulesAsync();
                        if (mod != null)
                        {
                            AeXGg.Clear();
                            foreach (string i in mod)
                            { AeXGg.Add(i); }
                        }
                    }

                }

                // Runs even when Aey0y is null, so the functions are rebuilt and reapplied without
                // a new rule.
                await BuildTextFunctionAsync();
                await ApplyAllFunctionsAsync(cts);
                await AeqWZ6y.Aeq4z1z7b.AeJWW(cts);

            }
            catch (Exception ex)
            {
                // The status is overwritten only when it already holds a value. A null status
                // stays null.
                if (Ae5y6kz != null)
                    Ae5y6kz = "!Exception " + ex?.Message;
            }
        }

        /// <summary>
        /// Clears Aeqw9by, removes the selected filter rules, then rebuilds and reapplies inside a
        /// scope made from the popup's Ae5j2z8g8j, which is disposed after the apply.
        /// </summary>
        private async Task DeleteFilterRulesAsync()
        {
            Aeqw9by.Clear();
            // The selected rules leave the list that the block is rebuilt from.
            await AexJ0w.RemoveItemAsync(FilterRulesSelected);
            // The selection is reset after removal so it no longer names the removed rules.
            FilterRulesSelected = null;

            using (CancellationScope scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
            {
                await BuildTextFunctionAsync();
                await ApplyAllFunctionsAsync(scope.Ae5j2z8g8j);
            }
        }

        /// <summary>
        /// Sets AeVjvQ to -1 followed by every key in the current table's Types, and checks the
        /// chosen AeQQkb against it. It then copies Aeqw9by into AeQ2w and clears AevB and AeK6vG.
        /// Any exception ends the method silently.
        /// </summary>
        private async Task AeQ4zg()
        {
            try
            {
                List<int> columns = new List<int>() { -1 };
                foreach (int key in AeqWZ6y.Aeq4z1z7b.Tables["ᴁ Current Table"].Types.Keys)
                    columns.Add(key);
                AeVjvQ = columns;
                if (AeQQkb < 0 || !AeVjvQ.Contains(AeQQkb))
                {
                    // The list always starts with -1, so a negative or unlisted AeQQkb is reset to
                    // -1.
                    if (AeVjvQ.Count > 0)
                    { AeQQkb = AeVjvQ[0]; }
                    else
                    { return; }
                }
                // AeQ2w becomes an item-by-item copy of Aeqw9by.
                AeQ2w.Clear();
                for (int i = 0; i < Aeqw9by.Count; i++)
                {
                    AeQ2w.Add(Aeqw9by[i]);
                }
                AevB = "";
                AeK6vG = "";
                return;
            }
            catch
            { return; }
        }

        /// <summary>
        /// Fills AeJQg with the function options for a column's type. Type 1 gets 14 options, types
        /// 2 and 3 get six each, and any other type gets all 22. A column missing from Types yields
        /// an empty list and a null selection.
        /// </summary>
        private void AeqYW(int column, string currentFunction)
        {
            SortedDictionary<int, int> columnTypes = AeqWZ6y.Aeq4z1z7b.Tables["ᴁ Current Table"].Types;
            ObservableCollection<string> functions = new ObservableCollection<string>();
            string selected_function = null;
            if (columnTypes.ContainsKey(column))
            {
                if (columnTypes[column] == 1)
                {
                    // Type 2 and type 3 both begin with g[139] and g[151]. The fallback list is
                    // this list followed by the type 2 and type 3 specific entries.
                    string[] options = { aeCore.g[142], aeCore.g[163], aeCore.g[139], aeCore.g[151], aeCore.g[140], aeCore.g[141], aeCore.g[143], aeCore.g[144], aeCore.g[154], aeCore.g[164], aeCore.g[152], aeCore.g[153], aeCore.g[155], aeCore.g[161] };
                    foreach (string buffer in options)
                    {
                        functions.Add(buffer);
                        if (currentFunction == buffer)
                        {
                            selected_function = buffer;
                        }
                    }
                }
                else if (columnTypes[column] == 2)
                {
                    string[] options = { aeCore.g[139], aeCore.g[151], aeCore.g[167], aeCore.g[168], aeCore.g[169], aeCore.g[170] };
                    foreach (string buffer in options)
                    {
                        functions.Add(buffer);
                        if (currentFunction == buffer)
                        {
                            selected_function = buffer;
                        }
                    }
                }
                else if (columnTypes[column] == 3)
                {
                    string[] options = { aeCore.g[139], aeCore.g[151], aeCore.g[171], aeCore.g[172], aeCore.g[173], aeCore.g[174] };
                    foreach (string buffer in options)
                    {
                        functions.Add(buffer);
                        if (currentFunction == buffer)
                        {
                            selected_function = buffer;
                        }
                    }
                }
                else
                {
                    string[] options = { aeCore.g[142], aeCore.g[163], aeCore.g[139], aeCore.g[151], aeCore.g[140], aeCore.g[141], aeCore.g[143], aeCore.g[144], aeCore.g[154], aeCore.g[164], aeCore.g[152], aeCore.g[153], aeCore.g[155], aeCore.g[161], aeCore.g[167], aeCore.g[168], aeCore.g[169], aeCore.g[170], aeCore.g[171], aeCore.g[172], aeCore.g[173], aeCore.g[174] };
                    foreach (string buffer in options)
                    {
                        functions.Add(buffer);
                        if (currentFunction == buffer)
                        {
                            selected_function = buffer;
                        }
                    }
                }
                // A current function not offered for this type falls back to the first option. For
                // example, type 2 with g[142] selected gives g[139].
                if (functions.Count > 0 && selected_function == null)
                    selected_function = functions[0];
            }

            if (functions != AeJQg)
            {
                // AeJQg is cleared and refilled in place rather than replaced, and AevB takes the
                // chosen option, or null for an unknown column.
                AeJQg.Clear();
                foreach (string buffer in functions)
                    AeJQg.Add(buffer);
                AevB = selected_function;
            }
        }

        /// <summary>
        /// Ignores a negative column. Otherwise it refreshes AeVjvQ from ColumnIndexes and rebuilds
        /// the options, and it rebuilds the sort block only when LoadSortFunction succeeded.
        /// </summary>
        private async Task AeKVJ(ChangeEventArgs args)
        {
            if (AeQQkb < 0)
                return;
            AeVjvQ = AeqWZ6y.Aeq4z1z7b.Tables["ᴁ Current Table"].ColumnIndexes;
            string currentFunction = AevB;
            AeqYW(AeQQkb, currentFunction);
            if (LoadSortFunction())
            {
                await BuildSortFunctionAsync();
                return;
            }
        }

        /// <summary>
        /// Loads the current headers into AeK3bb and lists them in AexkX, by name or by letters and
        /// name as sortByName chooses. It then collects into AevZY each rule stored in Ae6j2j2qg.
        /// Returns false on any exception.
        /// </summary>
        private bool LoadSortFunction()
        {
            try
            {
                AeK3bb = AeqWZ6y.Aeq4z1z7b.Tables["ᴁ Current Table"].Headers;

                string previous = AeQQB;

                AexkX.Clear();
                if (sortByName)
                {
                    for (int i = 0; i < AeK3bb.Count; i++)
                    {
                        AexkX.Add(AeK3bb[i]);
                        if (AeK3bb[i] == previous)
                            AeQQB = AeK3bb[i];
                    }
                }
                else
                {
                    for (int i = 0; i < AeK3bb.Count; i++)
                    {
                        // Each entry is aeCore.IndexToLetters(i), a space, then the header in
                        // parentheses.
                        AexkX.Add(aeCore.IndexToLetters(i) + " (" + AeK3bb[i] + ")");
                        if (AeK3bb[i] == AeQQB)
                            AeQQB = AeK3bb[i];
                    }
                }
                // If no earlier choice is kept or it is no longer listed, the first listed column is
                // used. It stays null only when the table has no columns.
                if ((AeQQB == null || !AexkX.Contains(AeQQB)) && AexkX.Count > 0)
                    AeQQB = AexkX[0];

                AevZY.Clear();
                foreach (string l in Ae6j2j2qg)
                {
                    if (l.StartsWith(aeCore.g[814], StringComparison.OrdinalIgnoreCase))
                    {
                        // Takes the text after the first '='. A line with no '=' gives IndexOf -1,
                        // so the whole line is kept.
                        string value = l.Substring(l.IndexOf('=') + 1);
                        // A value ending in " ♦" gets one more space, so "x ♦" becomes "x ♦ ".
                        if (value != null && value.EndsWith(Char.ToString(' ') + "♦"))
                            value = value + " ";
                        AevZY.Add(value);
                    }
                }

            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the sort block from the sort source: a "FUNCTION " + g[236] header, one
        /// g[814]-prefixed line per rule, and a closing g[727]. Two rules give four lines.
        /// </summary>
        private async Task BuildSortFunctionAsync()
        {
            Ae6j2j2qg.Clear();
            List<string> items = await ReadSortRulesAsync();
            // The block is written only when the source has items. An empty source leaves
            // Ae6j2j2qg empty, and ApplySortFunctionAsync then runs nothing.
            if (items.Count > 0)
            {
                Ae6j2j2qg.Add("FUNCTION " + aeCore.g[236]);
                foreach (string item in items)
                {
                    Ae6j2j2qg.Add(aeCore.g[814] + item);
                }
                Ae6j2j2qg.Add(aeCore.g[727]);
            }

        }

        /// <summary>
        /// Runs Ae6j2j2qg only when the sort source currently has rules. The check reads the
        /// source, not the block, so BuildSortFunctionAsync must have run for the block to match. A
        /// non-empty error gets the g[815] prefix.
        /// </summary>
        private async Task<string> ApplySortFunctionAsync(CancellationTokenSource cts)
        {
            string err = null;
            List<string> items = await ReadSortRulesAsync();
            if (items.Count > 0)
            {
                err = await AeqWZ6y.Aeq4z1z7b.RunBlocks(Ae6j2j2qg, false, cts);
                if (!string.IsNullOrEmpty(err))
                {
                    return aeCore.g[815] + err;
                }
            }
            return err;
        }

        /// <summary>
        /// Refreshes the columns and choice via AeQ4zg and, when asked, rebuilds the column list.
        /// It then splits AeK6vG on aeCore.Aexgv and, for each non-blank part, asks Ae9vw for a
        /// match and may run command blocks. Every exception is swallowed.
        /// </summary>
        private async Task Ae5j7kV(bool refreshColumns, CancellationTokenSource cts)
        {
            try
            {
                await AeQ4zg();

                if (refreshColumns)
                {
                    // Columns from aeTable.LeadingColumns come first, then -1, then any remaining keys
                    // that are not already listed, so no key appears twice.
                    List<int> columns = new List<int>(aeTable.LeadingColumns);
                    columns.Add(-1);
                    foreach (int key in AeqWZ6y.Aeq4z1z7b.Tables["ᴁ Current Table"].Types.Keys)
                        if (aeTable.LeadingColumns.Contains(key) == false)
                        {
                            columns.Add(key);
                        }
                    AeVjvQ = columns;
                    // AeA9g is kept while it is still listed. Otherwise it takes AeQQkb when that
                    // is listed, or the first entry. A negative AeQQkb leaves AeA9g unchanged.
                    if (AeVjvQ.Contains(AeA9g) == false)
                    {
                        if (AeQQkb >= 0)
                        {
                            if (AeWgvk(AeQQkb))
                                AeA9g = AeQQkb;
                            else
                            {
                                if (AeVjvQ.Count > 0)
                                    AeA9g = AeVjvQ[0];
                                else
                                    AeA9g = -1;
                            }
                        }
                    }
                }

                string text = AeK6vG;
                // A blank or whitespace-only value stops here, after the column refresh.
                if (text.Trim().Length == 0)
                    return;
                string[] parts = text.Split(char.ToString(aeCore.Aexgv));
                string err;
                List<string> commands;
                string m;
                int matchCount;

                for (int i = 0; i < parts.Length; i++)
                {
                    err = null;

                    commands = new List<string>();
                    if (parts[i].Trim().Length == 0)
                        continue;

                    // The pattern matches a run of word characters that holds at least one ASCII
                    // letter, and Ae9vw returns it through m.
                    matchCount = AeqWZ6y.Aeq4z1z7b.Ae9vw(parts[i], out m, AeA9g, @"(\w*)([a-zA-Z])(\w*)", out err, cts);

                    // Compared in upper case, so a match that differs from the part only in letter
                    // case is not acted on.
                    if (m != null && m.ToUpper() != parts[i].ToUpper())
                    {
                        string n = aeCore.Ae8kX3m(m);
                        if (n != null)
                        {
                            // First block: "value=" lines with g[143] commands that carry AevB and
                            // numbers written by Aeq8.
                            commands.Add("value=" + m);
                            commands.Add(aeCore.g[143] + AevB + " (" + Aeq8(n) + ")");
                            commands.Add("value=" + parts[i]);
                            while (i < parts.Length)
                            {
                                commands.Add(aeCore.g[143] + AevB + " (" + Aeq8((++i) + 1) + ")");
                            }
                            err = await AeqWZ6y.Aeq4z1z7b.RunBlocks(commands, false, cts);
                            // The second block runs only when the first returned no error.
                            if (err == null)
                            {
                                commands.Clear();

                                if (AevB == aeCore.g[139])
                                {
                                    commands.Add("range=" + n);
                                }
                                else
                                    commands.Add("range=" + n);

                                // Uses the current table's row count read at this moment, which is
                                // after the first block has run.
                                commands.Add(aeCore.g[140] + AevB + " (" + AeqWZ6y.Aeq4z1z7b.Tables["ᴁ Current Table"].RowCount + ")");
                                commands.Add("range=" + n);
                                commands.Add(aeCore.g[141]);

                                err = await AeqWZ6y.Aeq4z1z7b.RunBlocks(commands, false, cts);
                            }
                        }
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>Whether the column is one of the working table's columns.</summary>
        private bool AeWgvk(int column) => AeVjvQ.Contains(column);

        /// <summary>A number or range as a command line writes it.</summary>
        private string Aeq8(object value) => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Clears the sort block and AevZY, rebuilds the block from the sort source, reapplies all
        /// functions, and then calls AeJWW with the same scope's source.
        /// </summary>
        private async Task DeleteSortRulesAsync()
        {
            Ae6j2j2qg.Clear();
            AevZY.Clear();
            using (CancellationScope scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
            {
                await BuildSortFunctionAsync();
                await ApplyAllFunctionsAsync(scope.Ae5j2z8g8j);
                await AeqWZ6y.Aeq4z1z7b.AeJWW(scope.Ae5j2z8g8j);
            }
        }

        /// <summary>
        /// Sets Aev4jK to the text after '=' in the last line of top that starts with g[816]. With
        /// no such line it stays null. Returns false only on an exception.
        /// </summary>
        private bool LoadTopFunction()
        {
            try
            {
                Aev4jK = null;
                foreach (string l in top)
                {
                    if (l.StartsWith(aeCore.g[816], StringComparison.OrdinalIgnoreCase))
                    {
                        Aev4jK = l.Substring(l.IndexOf('=') + 1);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the top block only when it has lines and puts the g[820] prefix on a non-empty
        /// error. A null or empty error is returned unchanged.
        /// </summary>
        private async Task<string> ApplyTopFunctionAsync(CancellationTokenSource cts)
        {
            string err = null;
            if (top.Count > 0)
            {
                err = await AeqWZ6y.Aeq4z1z7b.RunBlocks(top, false, cts);
                if (!string.IsNullOrEmpty(err))
                {
                    return aeCore.g[820] + err;
                }
            }
            return err;
        }

        /// <summary>
        /// Copies Ae1q0gy into AexkX, sets the function from Ae6qjQX and the value from Ae9qq8v,
        /// then rebuilds the text function. The event arguments are not read.
        /// </summary>
        private async Task AejV4j(SelectEventArgs<string> args)
        {
            AexkX.Clear();
            for (int i = 0; i < Ae1q0gy.Count; i++)
            {
                AexkX.Add(Ae1q0gy[i]);
            }
            AevB = Ae6qjQX;
            AeK6vG = Ae9qq8v;
            await BuildTextFunctionAsync();

        }
        private void BuildTopFunction()
        {
            top.Clear();
            // The block is built only for a non-empty value that differs from the excluded
            // constant. Otherwise top stays empty and ApplyTopFunctionAsync runs nothing.
            if (Aev4jK != null && Aev4jK.Length > 0 && Aev4jK != aeCore.g[258])
            {
                // Five lines. Aev4jK appears after g[817] and again after g[816], and the g[816]
                // line is the one LoadTopFunction reads back.
                top.Add(aeCore.g[817] + Aev4jK);
                top.Add(aeCore.g[818]);
                top.Add(aeCore.g[819]);
                top.Add(aeCore.g[816] + Aev4jK);
                top.Add(aeCore.g[728]);
            }
        }

        /// <summary>
        /// Parses AeWjY back into fields by prefix: g[730] to Ae0vJ3b, g[731] to AeBvg, g[821] to
        /// Aeqbx, g[822] to AevjV and g[823] to AekbQ. An empty AeWjY leaves every field as it was,
        /// and a repeated prefix keeps its last value.
        /// </summary>
        private bool LoadWriteFunction()
        {
            try
            {
                if (AeWjY.Count > 0)
                {
                    foreach (string l in AeWjY)
                    {
                        // Lines holding g[729] are skipped. BuildWriteFunction ends the block with
                        // that line.
                        if (l.Contains(aeCore.g[729]))
                        {
                            continue;
                        }

                        if (l.StartsWith(aeCore.g[730], StringComparison.OrdinalIgnoreCase))
                        {
                            string value = l.Substring(l.IndexOf('=') + 1);
                            Ae0vJ3b = value;
                        }
                        else if (l.StartsWith(aeCore.g[731], StringComparison.OrdinalIgnoreCase))
                        {
                            string value = l.Substring(l.IndexOf('=') + 1);
                            AeBvg = value;
                        }
                        else if (l.StartsWith(aeCore.g[821], StringComparison.OrdinalIgnoreCase))
                        {
                            string value = l.Substring(l.IndexOf('=') + 1);
                            // This reads back the flag that BuildWriteFunction writes as one of two lines.
                            // Only the one matching value maps to g[326], and anything else maps
                            // to g[73].
                            if (value == aeCore.g[325])
                                Aeqbx = aeCore.g[326];
                            else
                                Aeqbx = aeCore.g[73];
                        }
                        else if (l.StartsWith(aeCore.g[822], StringComparison.OrdinalIgnoreCase))
                        {
                            string value = l.Substring(l.IndexOf('=') + 1);
                            AevjV = value;
                        }
                        else if (l.StartsWith(aeCore.g[823], StringComparison.OrdinalIgnoreCase))
                        {
                            string value = l.Substring(l.IndexOf('=') + 1);
                            AekbQ = value;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Like AddFilterRuleAsync, this writes the exception only into a status that is
                // already non-null, then reports failure.
                if (Ae5y6kz != null)
                    Ae5y6kz = "!Exception " + exc?.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the status to description and rebuilds AeWjY. A directory part in AeBvg moves
        /// into Ae0vJ3b, so "out/a.csv" gives folder "out" and name "a.csv". An empty folder falls
        /// back to aeCore.OutputFolder.
        /// </summary>
        private void BuildWriteFunction()
        {
            Ae5y6kz = description;
            AeWjY.Clear();

            string filename = Path.GetFileName(AeBvg);
            string folder = Path.GetDirectoryName(AeBvg);
            // Without a file name the status reports it and AeWjY stays empty, so ApplyWriteFunctionAsync sends
            // nothing.
            if (string.IsNullOrEmpty(filename))
            {
                Ae5y6kz = aeCore.g[824];
                return;
            }
            if (!string.IsNullOrEmpty(folder))
            {
                Ae0vJ3b = folder;
                AeBvg = filename;
            }
            if (string.IsNullOrEmpty(Ae0vJ3b))
            {
                Ae0vJ3b = aeCore.OutputFolder;
            }

            // Order: header with the name, folder, AevjV, name, one flag line, optional AekbQ,
            // then the closing g[729].
            AeWjY.Add("FUNCTION " + aeCore.g[825] + AeBvg);
            AeWjY.Add(aeCore.g[730] + Ae0vJ3b);
            AeWjY.Add(aeCore.g[822] + AevjV);
            AeWjY.Add(aeCore.g[731] + AeBvg);
            if (Aeqbx == aeCore.g[326])
                AeWjY.Add(aeCore.g[826]);
            else
                AeWjY.Add(aeCore.g[827]);

            if (!string.IsNullOrEmpty(AekbQ))
                AeWjY.Add(aeCore.g[823] + AekbQ);
            AeWjY.Add(aeCore.g[729]);
        }

        /// <summary>
        /// Runs the write block only when it has lines and puts the g[828] prefix on a non-empty
        /// error.
        /// </summary>
        private async Task<string> ApplyWriteFunctionAsync(CancellationTokenSource cts)
        {
            string err = null;
            if (AeWjY.Count > 0)
            {
                err = await AeqWZ6y.Aeq4z1z7b.RunBlocks(AeWjY, false, cts);
                if (!string.IsNullOrEmpty(err))
                {
                    return aeCore.g[828] + err;
                }
            }
            return err;
        }

        /// <summary>
        /// Reapplies all functions only when the top block exists and a write or top setting
        /// differs from the stored snapshot. The snapshot is updated only when the status reads
        /// exactly "Done", so a failed run is tried again on the next change.
        /// </summary>
        private async Task AejKy(ChangeEventArgs args)
        {
            if (top.Count == 0)
                return;
            // AeesW7 stores Aeqbx as true for g[326] and false for g[73]. An Aeqbx holding any
            // other value never counts as unchanged.
            if (Aev4jK == Ae0wV5 && Ae0vJ3b == AesKV && AevjV == AeJ1Q && AeBvg == AeA5 && (Aeqbx == aeCore.g[326] && AeesW7 || Aeqbx == aeCore.g[73] && !AeesW7) && Aepg == AekbQ)
            {
                return;
            }

            using (CancellationScope scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
            {
                await ApplyAllFunctionsAsync(scope.Ae5j2z8g8j);
            }
            if (Ae5y6kz != "Done")
                return;

            Ae0wV5 = Aev4jK;
            AesKV = Ae0vJ3b;
            AeJ1Q = AevjV;
            AeA5 = AeBvg;
            if (Aeqbx == aeCore.g[326])
                AeesW7 = true;
            else
                AeesW7 = false;
            Aepg = AekbQ;
            // The write block is rebuilt only after a successful apply, from the values just
            // stored.
            BuildWriteFunction();
        }

        /// <summary>
        /// Any change in the list box sets AeVzB to true.
        /// </summary>
        private async Task AeXZB(ListBoxChangeEventArgs<string[], string> args)
        {
            AeVzB = true;
            return;
        }

        /// <summary>
        /// Notifies only when the value actually changes.
        /// </summary>
        public string? AeVy { get => Ae3xv; set { if (Ae3xv != value) { Ae3xv = value; OnPropertyChanged("AeVy"); } } }

        /// <summary>
        /// Builds column labels from AeQ4zZ3y, skipping type 2 columns and labels equal to Ae3xv or
        /// Ae0wg, and replaces Ae1q0gy only when the sequence differs. AeVzB ends false only when
        /// Ae3xv equals Ae6qjQX.
        /// </summary>
        private async Task AeqYg(CancellationTokenSource cts)
        {
            List<string> columns = new List<string>();
            SortedDictionary<int, string> names = AeQ4zZ3y.Headers;
            SortedDictionary<int, int> types = AeQ4zZ3y.Types;

            foreach (int key in names.Keys)
            {
                // Each header key must also be a key of Types, or the indexer throws
                // KeyNotFoundException.
                if (types[key] != 2)
                {
                    string value = names[key];
                    if (!Aeq7wY)
                        value = aeCore.IndexToLetters(key) + " (" + names[key] + ")";
                    // The built label is what gets compared, so Ae3xv and Ae0wg are left out only
                    // when they are in the same plain or lettered form.
                    if (value != Ae3xv && value != Ae0wg)
                        columns.Add(value);
                }
            }
            // If skipping type 2 leaves nothing, every column is listed, still without the two
            // excluded labels.
            if (columns.Count == 0)
            {
                foreach (int key in names.Keys)
                {
                    string value = names[key];
                    if (!Aeq7wY)
                        value = aeCore.IndexToLetters(key) + " (" + names[key] + ")";
                    if (value != Ae3xv && value != Ae0wg)
                        columns.Add(value);
                }
            }

            bool unchanged = true;
            List<string> current = await ReadPivotKeepColumnsAsync();
            // Order matters here: the same labels in another order count as a change and replace
            // the list.
            if (current.Count != columns.Count)
            {
                unchanged = false;
            }
            else
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i] != current[i])
                    {
                        unchanged = false;
                        break;
                    }
                }
            }
            if (!unchanged)
            {
                Ae1q0gy.Clear();
                foreach (string column in columns)
                    Ae1q0gy.Add(column);
            }

            if (Ae3xv == Ae6qjQX)
                AeVzB = false;
            else
                AeVzB = true;
        }

        /// <summary>
        /// Returns a new list, so a caller can change it without touching Ae1q0gy.
        /// </summary>
        private async Task<List<string>> ReadPivotKeepColumnsAsync()
        {
            // The columns to keep as the list shows them.
            List<string> functions = Ae1q0gy.ToList();

            return functions.ToList();
        }

        public string[]? PivotKeepColumnsSelected { get => pivotKeepColumnsSelected; set { pivotKeepColumnsSelected = value; OnPropertyChanged("PivotKeepColumnsSelected"); } }

        /// <summary>
        /// Notifies only on change. Its backing field Ae0wg is one of the labels AeqYg leaves out.
        /// </summary>
        public string? Ae9qq8v { get => Ae0wg; set { if (Ae0wg != value) { Ae0wg = value; OnPropertyChanged("Ae9qq8v"); } } }

        public string? AeJZ { get => Aeq0x; set { if (Aeq0x != value) { Aeq0x = value; OnPropertyChanged("AeJZ"); } } }

        /// <summary>
        /// Arrays compare by reference, so a new array with the same contents still counts as a
        /// change.
        /// </summary>
        public string[]? ArrangeColumnsSelected { get => arrangeColumnsSelected; set { if (arrangeColumnsSelected != value) { arrangeColumnsSelected = value; OnPropertyChanged("ArrangeColumnsSelected"); } } }

        public string? Aeqzgz { get => Ae8g0zg; set { Ae8g0zg = value; OnPropertyChanged("Aeqzgz"); } }

        public string? Ae8yk { get => AekB; set { AekB = value; OnPropertyChanged("Ae8yk"); } }

        public string? ArrangeSortOrder { get => arrangeSortOrder; set { arrangeSortOrder = value; OnPropertyChanged("ArrangeSortOrder"); } }

        public string? Aey0y { get => AekW; set { AekW = value; OnPropertyChanged("Aey0y"); } }

        public string[]? FilterRulesSelected { get => filterRulesSelected; set { filterRulesSelected = value; OnPropertyChanged("FilterRulesSelected"); } }

        public string? AevB { get => AeXK; set { AeXK = value; OnPropertyChanged("AevB"); } }

        public string? AeK6vG { get => AeXyX; set { AeXyX = value; OnPropertyChanged("AeK6vG"); } }

        public bool Ae3qb7q { get => AeqJ4g; set { AeqJ4g = value; OnPropertyChanged("Ae3qb7q"); } }

        public string? FilterMode { get => filterMode; set { filterMode = value; OnPropertyChanged("FilterMode"); } }

        public bool SortByName { get => sortByName; set { sortByName = value; OnPropertyChanged("SortByName"); } }

        public string[]? SortRulesSelected { get => sortRulesSelected; set { sortRulesSelected = value; OnPropertyChanged("SortRulesSelected"); } }

        public string? AeQQB { get => AeG0z; set { AeG0z = value; OnPropertyChanged("AeQQB"); } }

        public string? Aev4jK { get => Ae5kJ8j; set { Ae5kJ8j = value; OnPropertyChanged("Aev4jK"); } }

        /// <summary>
        /// Reads filter rules from AeJu through Ae70g with the source's own AeQ3jA, dropping null
        /// entries. A missing source or a null result gives an empty list, never null.
        /// </summary>
        private async Task<List<string>> ReadFilterRulesAsync()
        {
            List<string> functions = new List<string>();

            if (AeqWZ6y.Aeq4z1z7b.AeJu is not null)
            {
                IEnumerable<string> tempFunctions = await AeqWZ6y.Aeq4z1z7b.AeJu.Ae70g(AeqWZ6y.Aeq4z1z7b.AeJu.AeQ3jA);
                if (tempFunctions is not null)
                {
                    foreach (string? tempS in tempFunctions)
                    {
                        if (tempS is not null)
                        {
                            functions.Add(tempS);
                        }
                    }
                }
            }

            return functions.ToList();
        }

        /// <summary>
        /// Same steps as ReadFilterRulesAsync, reading from Aet1 instead.
        /// </summary>
        private async Task<List<string>> ReadSortRulesAsync()
        {
            List<string> functions = new List<string>();

            if (AeqWZ6y.Aeq4z1z7b.Aet1 is not null)
            {
                IEnumerable<string> tempFunctions = await AeqWZ6y.Aeq4z1z7b.Aet1.Ae70g(AeqWZ6y.Aeq4z1z7b.Aet1.AeQ3jA);
                if (tempFunctions is not null)
                {
                    foreach (string? tempS in tempFunctions)
                    {
                        if (tempS is not null)
                        {
                            functions.Add(tempS);
                        }
                    }
                }
            }

            return functions.ToList();
        }

        /// <summary>
        /// Reads the same Aet1 source with the same steps as ReadSortRulesAsync.
        /// </summary>
        private async Task<List<string>> Ae8jJb()
        {
            List<string> functions = new List<string>();

            if (AeqWZ6y.Aeq4z1z7b.Aet1 is not null)
            {
                IEnumerable<string> tempFunctions = await AeqWZ6y.Aeq4z1z7b.Aet1.Ae70g(AeqWZ6y.Aeq4z1z7b.Aet1.AeQ3jA);
                if (tempFunctions is not null)
                {
                    foreach (string? tempS in tempFunctions)
                    {
                        if (tempS is not null)
                        {
                            functions.Add(tempS);
                        }
                    }
                }
            }

            return functions.ToList();
        }

        /// <summary>
        /// The status raises no change notification, unlike the properties above.
        /// </summary>
        public string? Ae5y6kz { get => Aeb5zX; set { Aeb5zX = value; } }

        /// <summary>
        /// g[647] while the status equals description, as BuildWriteFunction sets it. g[648] while
        /// the waiting text is shown, and g[649] for anything else, including "Done" and exception
        /// text.
        /// </summary>
        public string? StatusStyle { get { if (Aeb5zX == description) return aeCore.g[647]; else if (Ae5y6kz == "...WAITING FOR MAIN WINDOW ACTION...") return aeCore.g[648]; else return aeCore.g[649]; } }
    }

}
