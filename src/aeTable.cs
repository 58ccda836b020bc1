using System.Globalization;
using System.Text;

namespace PririTia
{
    /// <summary>
    /// A table of typed columns: the engine's working tables and the connector's report tables
    /// (which know it as Aeq1qXK). Columns are numbered from 0 without gaps. Each has a header and
    /// a type code (0 header only, 1 text, 2 number, 3 date); a typed column keeps its values in
    /// the storage of its type, every one of them RowCount long.
    /// </summary>
    public partial class aeTable
    {
        private readonly Engine owner;

        public aeTable() { }

        public aeTable(Engine owner)
        {
            this.owner = owner;
        }

        /// <summary>Headers by column.</summary>
        public readonly SortedDictionary<int, string> Headers = new SortedDictionary<int, string>();
        /// <summary>Type codes by column.</summary>
        public readonly SortedDictionary<int, int> Types = new SortedDictionary<int, int>();
        /// <summary>Number of rows.</summary>
        public int RowCount { get; private set; }

        /// <summary>The stored values of the text, number and date columns (live, writable).</summary>
        public readonly SortedDictionary<int, List<string>> Texts = new SortedDictionary<int, List<string>>();
        public readonly SortedDictionary<int, List<double?>> Numbers = new SortedDictionary<int, List<double?>>();
        public readonly SortedDictionary<int, List<DateTime?>> Dates = new SortedDictionary<int, List<DateTime?>>();
        /// <summary>The text shown for a column of type 10 (stamp).</summary>
        public readonly SortedDictionary<int, string> StampTexts = new SortedDictionary<int, string>();

        /// <summary>The table's title.</summary>
        public string Title { get; set; }
        /// <summary>The error the table stands for, if any.</summary>
        public string Error { get; set; }

        public void addColumn(IEnumerable<string> values, string header)
        {
            int column = Headers.Count;
            Headers[column] = header;
            Types[column] = 1;
            Texts[column] = new List<string>(values);
            PadColumns();
        }

        public void addColumn(IEnumerable<double?> values, string header)
        {
            int column = Headers.Count;
            Headers[column] = header;
            Types[column] = 2;
            Numbers[column] = new List<double?>(values);
            PadColumns();
        }

        public void addColumn(IEnumerable<DateTime?> values, string header)
        {
            int column = Headers.Count;
            Headers[column] = header;
            Types[column] = 3;
            Dates[column] = new List<DateTime?>(values);
            PadColumns();
        }

        /// <summary>Adds a column that has only a header.</summary>
        public void AddHeaderOnlyColumn(string header)
        {
            int column = Headers.Count;
            Headers[column] = header;
            Types[column] = 0;
        }

        /// <summary>Renames a column.</summary>
        public void RenameColumn(int column, string header)
        {
            if (Headers.ContainsKey(column)) Headers[column] = header;
        }

        /// <summary>Inserts a text column at position; the columns from there on move one to the right.</summary>
        public void InsertTextColumn(int position, List<string> values, string header)
        {
            position = Math.Min(position, Headers.Count);
            for (int column = Headers.Count - 1; column >= position; column--)
            {
                Move(Headers, column);
                Move(Types, column);
                Move(Texts, column);
                Move(Numbers, column);
                Move(Dates, column);
            }
            Headers[position] = header;
            Types[position] = 1;
            Texts[position] = new List<string>(values);
            PadColumns();
        }

        private static void Move<T>(SortedDictionary<int, T> values, int column)
        {
            if (values.Remove(column, out var value)) values[column + 1] = value;
        }

        /// <summary>Pads the shorter columns with empty cells to the longest one, which gives the row count.</summary>
        public void PadColumns()
        {
            int rows = 0;
            foreach (var values in Texts.Values) rows = Math.Max(rows, values.Count);
            foreach (var values in Numbers.Values) rows = Math.Max(rows, values.Count);
            foreach (var values in Dates.Values) rows = Math.Max(rows, values.Count);
            foreach (var values in Texts.Values) while (values.Count < rows) values.Add(null);
            foreach (var values in Numbers.Values) while (values.Count < rows) values.Add(null);
            foreach (var values in Dates.Values) while (values.Count < rows) values.Add(null);
            RowCount = rows;
        }

        public int ColumnType(int column)
        {
            return Types[column];
        }

        /// <summary>The name a column goes by (its header).</summary>
        public string ColumnName(int column)
        {
            return Headers[column];
        }

        // Readers. Each returns a copy; a column of another type comes converted (a header-only
        // column gives empty cells).
        public List<string> Aeg7vB(int column) => ColumnAsText(column);
        public List<double?> Ae9yzw(int column) => ColumnAsNumbers(column);
        public List<DateTime?> Aeg5vx(int column) => ColumnAsDates(column);

        /// <summary>The column as text: numbers in the current culture, dates as yyyy-MM-dd (with the time when there is one).</summary>
        public List<string> ColumnAsText(int column)
        {
            var values = new List<string>(RowCount);
            for (int row = 0; row < RowCount; row++) values.Add(Text(Cell(column, row)));
            return values;
        }

        /// <summary>The column as numbers: text parsed in the current culture, dates as OLE Automation dates.</summary>
        public List<double?> ColumnAsNumbers(int column)
        {
            var values = new List<double?>(RowCount);
            for (int row = 0; row < RowCount; row++) values.Add(Number(Cell(column, row)));
            return values;
        }

        /// <summary>The column as dates: text parsed in the current culture, numbers as OLE Automation dates.</summary>
        public List<DateTime?> ColumnAsDates(int column)
        {
            var values = new List<DateTime?>(RowCount);
            for (int row = 0; row < RowCount; row++) values.Add(Date(Cell(column, row)));
            return values;
        }

        public string[] Ae1xGk(int column, List<int> rows)
        {
            var values = ColumnAsText(column);
            return rows.Select(row => values[row]).ToArray();
        }

        public double?[] AeJ9bx(int column, List<int> rows)
        {
            var values = Ae9yzw(column);
            return rows.Select(row => values[row]).ToArray();
        }

        // Replace a column's values, which gives it the type of the values.
        public void ReplaceColumn(int column, IEnumerable<string> values)
        {
            Numbers.Remove(column);
            Dates.Remove(column);
            Texts[column] = new List<string>(values);
            Types[column] = 1;
            PadColumns();
        }

        public void ReplaceColumn(int column, IEnumerable<double?> values)
        {
            Texts.Remove(column);
            Dates.Remove(column);
            Numbers[column] = new List<double?>(values);
            Types[column] = 2;
            PadColumns();
        }

        public void ReplaceColumn(int column, IEnumerable<DateTime?> values)
        {
            Texts.Remove(column);
            Numbers.Remove(column);
            Dates[column] = new List<DateTime?>(values);
            Types[column] = 3;
            PadColumns();
        }

        /// <summary>
        /// Appends other's rows below, column by column. A column other has and this table lacks
        /// is added (so an empty table takes other's whole structure); a header-only column takes
        /// the type of the values appended to it, and a column whose types differ becomes text.
        /// </summary>
        public void AppendRows(aeTable other)
        {
            if (string.IsNullOrEmpty(Title)) Title = other.Title;
            // Types first, while every column still has this table's rows; then the values.
            for (int column = 0; column < other.Headers.Count; column++)
            {
                if (column == Headers.Count) AddHeaderOnlyColumn(other.Headers[column]);
                int type = other.Types[column];
                int own = Types[column];
                if (type >= 1 && type <= 3 && own != type) Retype(column, own >= 1 && own <= 3 ? 1 : type);
            }
            for (int column = 0; column < other.Headers.Count; column++)
            {
                int type = other.Types[column];
                if (type < 1 || type > 3) continue;
                if (Types[column] == 1) Texts[column].AddRange(other.ColumnAsText(column));
                else if (Types[column] == 2) Numbers[column].AddRange(other.ColumnAsNumbers(column));
                else Dates[column].AddRange(other.ColumnAsDates(column));
            }
            PadColumns();
        }

        /// <summary>
        /// Merges other side by side, matching rows on the key columns (the columns named in
        /// keyColumns). Other's other columns are added on the right with headerPrefix before their
        /// headers; other's rows that match no row here are added below. Rows with equal keys pair
        /// up in order.
        /// </summary>
        public void MergeByKeys(aeTable other, List<string> keyColumns, string headerPrefix)
        {
            var keys = new List<int>();
            var otherKeys = new List<int>();
            var targets = new int[other.Headers.Count];
            for (int column = 0; column < Headers.Count; column++)
            {
                if (!keyColumns.Contains(Headers[column])) continue;
                keys.Add(column);
                otherKeys.Add(other.Headers.FirstOrDefault(h => h.Value == Headers[column], new KeyValuePair<int, string>(-1, null)).Key);
            }
            for (int column = 0; column < targets.Length; column++)
            {
                if (otherKeys.Contains(column))
                {
                    targets[column] = -1;
                    continue;
                }
                string header = other.Headers[column];
                if (!keyColumns.Contains(header)) header = headerPrefix + header;
                targets[column] = Headers.Count;
                int type = other.Types[column];
                if (type == 1) addColumn(new string[RowCount], header);
                else if (type == 2) addColumn(new double?[RowCount], header);
                else if (type == 3) addColumn(new DateTime?[RowCount], header);
                else AddHeaderOnlyColumn(header);
            }
            var rowsByKey = new Dictionary<string, Queue<int>>();
            for (int row = 0; row < RowCount; row++)
            {
                string key = Key(keys, row);
                if (!rowsByKey.TryGetValue(key, out var rows)) rowsByKey[key] = rows = new Queue<int>();
                rows.Enqueue(row);
            }
            for (int otherRow = 0; otherRow < other.RowCount; otherRow++)
            {
                int row;
                if (rowsByKey.TryGetValue(other.Key(otherKeys, otherRow), out var rows) && rows.Count > 0) row = rows.Dequeue();
                else
                {
                    row = RowCount;
                    foreach (var values in Texts.Values) values.Add(null);
                    foreach (var values in Numbers.Values) values.Add(null);
                    foreach (var values in Dates.Values) values.Add(null);
                    RowCount++;
                    for (int k = 0; k < keys.Count; k++) SetCell(keys[k], row, otherKeys[k] < 0 ? null : other.Cell(otherKeys[k], otherRow));
                }
                for (int column = 0; column < targets.Length; column++)
                {
                    if (targets[column] >= 0) SetCell(targets[column], row, other.Cell(column, otherRow));
                }
            }
        }

        /// <summary>
        /// A compacted copy: without the rows whose cells are all empty (removeEmptyRows) and/or
        /// without the columns whose cells are all empty (removeEmptyColumns).
        /// </summary>
        public aeTable Compact(bool removeEmptyRows, bool removeEmptyColumns)
        {
            var rows = new List<int>();
            for (int row = 0; row < RowCount; row++)
            {
                if (!removeEmptyRows || Headers.Keys.Any(column => Cell(column, row) is not null and not "")) rows.Add(row);
            }
            var result = new aeTable(owner) { Title = Title };
            for (int column = 0; column < Headers.Count; column++)
            {
                if (removeEmptyColumns && !rows.Any(row => Cell(column, row) is not null and not "")) continue;
                int type = Types[column];
                if (type == 1) result.addColumn(rows.Select(row => Texts[column][row]), Headers[column]);
                else if (type == 2) result.addColumn(rows.Select(row => Numbers[column][row]), Headers[column]);
                else if (type == 3) result.addColumn(rows.Select(row => Dates[column][row]), Headers[column]);
                else result.AddHeaderOnlyColumn(Headers[column]);
            }
            return result;
        }

        /// <summary>
        /// The table as rows of cells: the first row holds the headers, each other row a string,
        /// double or DateTime per column (null where empty or header-only).
        /// </summary>
        public object[] objects()
        {
            var rows = new object[RowCount + 1];
            rows[0] = Headers.Values.Cast<object>().ToArray();
            for (int row = 0; row < RowCount; row++)
            {
                var cells = new object[Headers.Count];
                for (int column = 0; column < cells.Length; column++) cells[column] = Cell(column, row);
                rows[row + 1] = cells;
            }
            return rows;
        }

        /// <summary>A date in the exact format (invariant culture), or null.</summary>
        public static DateTime? ParseExactDate(string text, string format)
        {
            if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return date;
            return null;
        }

        /// <summary>A number in the invariant culture, or null.</summary>
        public static double? ParseInvariantNumber(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return number;
            return null;
        }

        private object Cell(int column, int row)
        {
            switch (Types[column])
            {
                case 1: return Texts[column][row];
                case 2: return Numbers[column][row];
                case 3: return Dates[column][row];
                default: return null;
            }
        }

        private void SetCell(int column, int row, object value)
        {
            switch (Types[column])
            {
                case 1: Texts[column][row] = Text(value); break;
                case 2: Numbers[column][row] = Number(value); break;
                case 3: Dates[column][row] = Date(value); break;
            }
        }

        private void Retype(int column, int type)
        {
            if (type == 1) ReplaceColumn(column, ColumnAsText(column));
            else if (type == 2) ReplaceColumn(column, ColumnAsNumbers(column));
            else if (type == 3) ReplaceColumn(column, ColumnAsDates(column));
        }

        private string Key(List<int> columns, int row)
        {
            var key = new StringBuilder();
            foreach (int column in columns) key.Append(column < 0 ? null : Text(Cell(column, row))).Append('\u001F');
            return key.ToString();
        }

        private static string Text(object value)
        {
            switch (value)
            {
                case null: return null;
                case double number: return number.ToString(CultureInfo.CurrentCulture);
                case DateTime date: return date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : date.ToString("yyyy-MM-dd HH:mm:ss");
                default: return value.ToString();
            }
        }

        private static double? Number(object value)
        {
            switch (value)
            {
                case double number: return number;
                case DateTime date: return date.ToOADate();
                case string text: return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var parsed) ? parsed : null;
                default: return null;
            }
        }

        private static DateTime? Date(object value)
        {
            switch (value)
            {
                case DateTime date: return date;
                case double number: return number > -657435.0 && number < 2958466.0 ? DateTime.FromOADate(number) : null;
                case string text: return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed) ? parsed : null;
                default: return null;
            }
        }
    }
}
