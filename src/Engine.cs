using System.Globalization;
using Microsoft.JSInterop;
using PririTia.belveVia;

namespace PririTia
{
    /// <summary>
    /// The engine: opens pages as popups (this part), keeps the tables and runs the commands.
    /// </summary>
    public partial class Engine
    {
        /// <summary>The named tables; "ᴁ Current Table" is the working one.</summary>
        public Dictionary<string, aeTable> Tables { get; } = new Dictionary<string, aeTable>();

        /// <summary>The options of the command being run: a string, or a list for a repeated key.</summary>
        public Dictionary<string, object> Options { get; } = new Dictionary<string, object>();

        public string Ae5b3yX { get; set; }

        public List<string> GetOptions(string name) => Connector.GetOptions(Options, name);
        public bool GetBoolValue(string name) => Connector.GetBoolValue(Options, name);
        public string GetOption(string name) => Connector.GetOption(Options, name);
        public string GetOption(string name, string format) => Connector.GetOption(Options, name, format);
        public bool OptionExists(string name) => Connector.OptionExists(Options, name);
        public void MoveDateRange(ref string start, ref string end, string format) => Connector.MoveDateRange(Options, ref start, ref end, format);

        /// <summary>The option's whole text; a list is joined with ','.</summary>
        public string GetOptionText(string name) => string.Join(",", GetOptions(name));

        /// <summary>Copies the source table into the target.</summary>
        public void CopyTable(aeTable source, aeTable target) => target.AppendRows(source);

        /// <summary>Resets the engine after a command: no options, no tables.</summary>
        public void Reset()
        {
            Options.Clear();
            Tables.Clear();
        }

        public Task<string> EvaluateCellReference(string text, CancellationTokenSource cts) => EvaluateCellReference(text, null, cts);

        /// <summary>
        /// Evaluates a reference to a cell of a named table, "Table!A2" (row 1 holds the headers),
        /// to the cell's text; a date is written with format. Null when it can't be evaluated.
        /// </summary>
        public Task<string> EvaluateCellReference(string text, string format, CancellationTokenSource cts)
        {
            string value = null;
            int at = text?.LastIndexOf('!') ?? -1;
            if (at > 0 && !cts.IsCancellationRequested)
            {
                string name = text.Substring(0, at).Trim().TrimStart('=').Trim('\'');
                string cell = text.Substring(at + 1).Trim().ToUpperInvariant();
                int digits = cell.IndexOfAny("0123456789".ToCharArray());
                if (Tables.TryGetValue(name, out aeTable table) && digits > 0 && int.TryParse(cell.Substring(digits), out int row))
                {
                    int column = aeCore.Aew7y5v(cell.Substring(0, digits));
                    if (column >= 0 && column < table.Headers.Count && row >= 1 && row <= table.RowCount + 1)
                    {
                        if (row == 1) value = table.Headers[column];
                        else if (table.Types[column] == 1) value = table.Texts[column][row - 2];
                        else if (table.Types[column] == 2) value = table.Numbers[column][row - 2]?.ToString(CultureInfo.CurrentCulture);
                        else if (table.Types[column] == 3) value = table.Dates[column][row - 2]?.ToString(format ?? "yyyy-MM-dd");
                    }
                }
            }
            return Task.FromResult(value);
        }

        /// <summary>
        /// Runs blocks of function lines. A block starts with a "FUNCTION " line and ends at the next
        /// one, at a closing line or at the end; its other lines are options "key=value" (a line
        /// without '=' is a key with an empty value, a repeated key makes a list). A write block
        /// writes the working table to its text file; any other block goes to the connector when
        /// it handles the function, else to the table commands. Returns null,
        /// aeCore.g[0] when cancelled, or the error text.
        /// </summary>
        public async Task<string> RunBlocks(List<string> lines, bool execute, CancellationTokenSource cts)
        {
            int start = -1;
            for (int i = 0; i <= lines.Count; i++)
            {
                if (cts.IsCancellationRequested) return aeCore.g[0];
                bool function = i < lines.Count && lines[i].StartsWith("FUNCTION ", StringComparison.OrdinalIgnoreCase);
                if (start >= 0 && (i == lines.Count || function || lines[i].StartsWith(aeCore.g[723], StringComparison.OrdinalIgnoreCase)))
                {
                    string err = await RunBlock(lines.GetRange(start, i - start), execute, cts);
                    if (err != null) return err;
                    start = -1;
                }
                if (function) start = i;
            }
            return null;
        }

        private async Task<string> RunBlock(List<string> block, bool execute, CancellationTokenSource cts)
        {
            Options.Clear();
            foreach (string line in block.Skip(1))
            {
                int at = line.IndexOf('=');
                string key = at < 0 ? line : line.Substring(0, at);
                string value = at < 0 ? string.Empty : line.Substring(at + 1);
                if (!Options.TryGetValue(key, out object seen)) Options[key] = value;
                else if (seen is List<string> list) list.Add(value);
                else Options[key] = new List<string>() { (string)seen, value };
            }
            string name = block[0].Substring("FUNCTION ".Length).Trim();
            if (name.StartsWith(aeCore.g[825])) return WriteTextFile(block);
            string action = name.Split(' ')[0];
            object response = await new Connector(this).Execute(action, string.Join(Environment.NewLine, block), cts);
            if (cts.IsCancellationRequested) return aeCore.g[0];
            if (response is string message) return message;
            if (response is object[] rows)
            {
                Tables["ᴁ Current Table"] = TableOf(rows);
                return null;
            }
            return await RunTableCommand(name, execute, cts);
        }

        /// <summary>The table whose objects() are given: row 0 the headers, then one row per record.</summary>
        private aeTable TableOf(object[] rows)
        {
            var table = new aeTable(this);
            var headers = (object[])rows[0];
            for (int column = 0; column < headers.Length; column++)
            {
                var cells = rows.Skip(1).Select(row => ((object[])row)[column]).ToList();
                object first = cells.FirstOrDefault(cell => cell != null);
                string header = headers[column]?.ToString();
                if (first is double) table.addColumn(cells.Select(cell => (double?)cell), header);
                else if (first is DateTime) table.addColumn(cells.Select(cell => (DateTime?)cell), header);
                else if (first != null) table.addColumn(cells.Select(cell => cell?.ToString()), header);
                else table.AddHeaderOnlyColumn(header);
            }
            return table;
        }

        /// <summary>
        /// Opens the page at route as a popup window with the given values, waits until the page
        /// ends it (or its window is closed, or cts is cancelled) and returns what it handed back.
        /// </summary>
        public async Task<List<string>> AeKjy(string route, List<string> values, int width, int height, CancellationTokenSource cts)
        {
            var popup = new PopupWindow() { Values = values ?? new List<string>(), Ae5j2z8g8j = CancellationTokenSource.CreateLinkedTokenSource(cts.Token), Aeq4z1z7b = this };
            lock (aeCore.OpenPopups)
            {
                // Under the route as given, and as the wizard and Accounts read it back (g[335] for the leading '/').
                aeCore.OpenPopups[route] = popup;
                if (route.StartsWith("/")) aeCore.OpenPopups[aeCore.g[335] + route.Substring(1)] = popup;
            }
            IJSObjectReference window = null;
            try
            {
                if (aeCore.pageWindow.Value != null) window = await aeCore.pageWindow.Value.InvokeAsync<IJSObjectReference>("open", route, "_blank", "popup,width=" + width + ",height=" + height);
            }
            catch { }
            try
            {
                while (!popup.Closed.IsCompleted && !cts.IsCancellationRequested)
                {
                    await Task.WhenAny(popup.Closed, Task.Delay(500, cts.Token));
                    if (window != null && !popup.Closed.IsCompleted && await window.GetValueAsync<bool>("closed")) break;
                }
            }
            catch { }
            // Closed by hand or cancelled by the opener: the page's own work stops too.
            if (!popup.Closed.IsCompleted) popup.Ae5j2z8g8j.Cancel();
            await popup.CloseDialogAsync();
            if (window != null)
            {
                try
                {
                    await aeCore.pageWindow.Value.InvokeVoidAsync("aeCloseWindow", window);
                    await window.DisposeAsync();
                }
                catch { }
            }
            return popup.Result;
        }
    }
}
