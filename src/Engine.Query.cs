using System.Globalization;

namespace PririTia
{
    /// <summary>
    /// The engine's query calls: a new query and an edit through the wizard and Quick Functions,
    /// the run of a saved query, the text file a query writes, and the choice of a file.
    /// </summary>
    public partial class Engine
    {
        /// <summary>The query that Quick Functions works on.</summary>
        public aeQueryRecord Aey8vq { get; set; }

        /// <summary>The query that the schedule popup works on.</summary>
        public aeQueryRecord Aeqzz2w { get; set; }

        /// <summary>The file the last write block wrote.</summary>
        public string LastWrittenFile { get; set; }

        /// <summary>Shows the working table in the main page's sheet preview.</summary>
        public Task AeJWW(CancellationTokenSource cts)
        {
            return aeCore.RunOnMainPage(() => aeCore.Aeq9j1jw?.ShowSheetPreview());
        }

        /// <summary>A new query of the kind whose wizard opens at route.</summary>
        public Task<aeQueryRecord> NewQuery(string route, CancellationTokenSource cts)
        {
            return BuildQuery(route, new aeQueryRecord(), cts);
        }

        /// <summary>Edits a saved query, starting from its script and blocks.</summary>
        public Task<aeQueryRecord> EditQuery(aeQueryRecord record, CancellationTokenSource cts)
        {
            return BuildQuery(aeCore.Ae0q6bv5g.Ae1v7kY[0].Id, record, cts);
        }

        /// <summary>
        /// Opens the wizard with the record's script, runs the script it returns, then opens
        /// Quick Functions on the result. Status is "ok", the cancel marker or the error.
        /// </summary>
        private async Task<aeQueryRecord> BuildQuery(string route, aeQueryRecord record, CancellationTokenSource cts)
        {
            List<string> script = await AeKjy(route, aeCore.Ae4wG3w(record.Function), 700, 800, cts);
            record.Status = aeCore.g[0];
            if (script == null || script.Count == 0 || cts.IsCancellationRequested) return record;
            record.Function = aeCore.Aeygw(script);
            string err = await RunBlocks(script, true, cts);
            if (err != null)
            {
                record.Status = err;
                return record;
            }
            Aey8vq = record;
            await AeKjy("/quickfunctions", null, 700, 800, cts);
            if (record.Status == null) record.Status = "ok";
            if (record.Status == "ok" && !string.IsNullOrEmpty(record.FilePath))
            {
                record.Name = Path.GetFileName(record.FilePath);
                record.Folder = Path.GetDirectoryName(record.FilePath);
            }
            return record;
        }

        /// <summary>Runs a saved query's blocks with no popups.</summary>
        public async Task<aeQueryRecord> RunQuery(aeQueryRecord record, CancellationTokenSource cts)
        {
            var lines = new[] { record.Function, record.Pivot, record.Arrange, record.Filter, record.Sort, record.Top, record.WriteToTextFile }.SelectMany(aeCore.Ae4wG3w).ToList();
            LastWrittenFile = null;
            string err = await RunBlocks(lines, true, cts);
            record.Status = err ?? "ok";
            record.LastRun = DateTime.Now;
            if (LastWrittenFile != null) record.AeQvWB = LastWrittenFile;
            return record;
        }

        /// <summary>Asks for a file through the program's path popup; null when none is chosen.</summary>
        public static async Task<string> ChooseFile(List<string> filters, CancellationTokenSource cts)
        {
            List<string> chosen = await aeCore.Ae0q6bv5g.AeQ5x0vK.AeKjy("/choosepath", filters, 500, 300, cts);
            return chosen?.FirstOrDefault();
        }

        /// <summary>
        /// The write block: the working table as delimited text in the block's folder and file,
        /// with the header row when the block asks for it. Returns null or the error text.
        /// </summary>
        private string WriteTextFile(List<string> block)
        {
            string Value(string prefix) => block.FirstOrDefault(line => line.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))?.Substring(prefix.Length);
            string folder = Value(aeCore.g[730]);
            string file = Value(aeCore.g[731]);
            string delimiter = Value(aeCore.g[822]);
            if (string.IsNullOrEmpty(file)) return aeCore.g[824];
            if (string.IsNullOrEmpty(folder)) folder = aeCore.OutputFolder;
            if (string.IsNullOrEmpty(delimiter)) delimiter = "\t";
            if (!Tables.TryGetValue("ᴁ Current Table", out aeTable table)) table = new aeTable(this);

            var lines = new List<string>();
            if (block.Contains(aeCore.g[826])) lines.Add(string.Join(delimiter, table.Headers.Values));
            for (int row = 0; row < table.RowCount; row++)
            {
                lines.Add(string.Join(delimiter, table.Headers.Keys.Select(column => table.Types[column] switch
                {
                    1 => table.Texts[column][row],
                    2 => table.Numbers[column][row]?.ToString(CultureInfo.InvariantCulture),
                    3 => table.Dates[column][row]?.ToString("yyyy-MM-dd"),
                    _ => null
                })));
            }
            string path = Path.Combine(folder, file);
            Directory.CreateDirectory(folder);
            File.WriteAllLines(path, lines);
            LastWrittenFile = path;
            return null;
        }
    }
}
