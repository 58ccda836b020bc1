using System.Globalization;
using System.Text;

namespace PririTia
{
    /// <summary>
    /// A table of typed columns: the engine's working tables and the connector's report tables
    /// (which know it as Aeq1qXK). Columns are numbered from 0 without gaps. Each has a header and
    /// a type code (0 header only, 1 text, 2 number, 3 date); a typed column keeps its values in
    /// the storage of its type, every one of them Aeq4xB2j long.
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
        public readonly SortedDictionary<int, string> AeY4kY = new SortedDictionary<int, string>();
        /// <summary>Type codes by column.</summary>
        public readonly SortedDictionary<int, int> Aeqz5zq = new SortedDictionary<int, int>();
        /// <summary>Number of rows.</summary>
        public int Aeq4xB2j { get; private set; }

        /// <summary>The stored values of the text, number and date columns (live, writable).</summary>
        public readonly SortedDictionary<int, List<string>> Ae2q7qXq = new SortedDictionary<int, List<string>>();
        public readonly SortedDictionary<int, List<double?>> Ae6wx5q = new SortedDictionary<int, List<double?>>();
        public readonly SortedDictionary<int, List<DateTime?>> AeQ2qJX = new SortedDictionary<int, List<DateTime?>>();
        public SortedDictionary<int, List<string>> AeqJ1x5j => Ae2q7qXq;
        public SortedDictionary<int, List<double?>> AeG7zV => Ae6wx5q;
        public SortedDictionary<int, List<DateTime?>> AeQ2jjb => AeQ2qJX;
        /// <summary>The text shown for a column of type 10 (stamp).</summary>
        public readonly SortedDictionary<int, string> Ae3y0kG = new SortedDictionary<int, string>();

        /// <summary>The table's title.</summary>
        public string Aeqbb4b { get; set; }
        /// <summary>The error the table stands for, if any.</summary>
        public string Ae2j9z3zq { get; set; }

        public void addColumn(IEnumerable<string> values, string header)
        {
            int column = AeY4kY.Count;
            AeY4kY[column] = header;
            Aeqz5zq[column] = 1;
            Ae2q7qXq[column] = new List<string>(values);
            Ae0qyY();
        }

        public void addColumn(IEnumerable<double?> values, string header)
        {
            int column = AeY4kY.Count;
            AeY4kY[column] = header;
            Aeqz5zq[column] = 2;
            Ae6wx5q[column] = new List<double?>(values);
            Ae0qyY();
        }

        public void addColumn(IEnumerable<DateTime?> values, string header)
        {
            int column = AeY4kY.Count;
            AeY4kY[column] = header;
            Aeqz5zq[column] = 3;
            AeQ2qJX[column] = new List<DateTime?>(values);
            Ae0qyY();
        }

        /// <summary>Adds a column that has only a header.</summary>
        public void Ae2g9qK(string header)
        {
            int column = AeY4kY.Count;
            AeY4kY[column] = header;
            Aeqz5zq[column] = 0;
        }

        /// <summary>Renames a column.</summary>
        public void AeQ5xJV(int column, string header)
        {
            if (AeY4kY.ContainsKey(column)) AeY4kY[column] = header;
        }

        /// <summary>Inserts a text column at position; the columns from there on move one to the right.</summary>
        public void AeQzbq(int position, List<string> values, string header)
        {
            position = Math.Min(position, AeY4kY.Count);
            for (int column = AeY4kY.Count - 1; column >= position; column--)
            {
                Move(AeY4kY, column);
                Move(Aeqz5zq, column);
                Move(Ae2q7qXq, column);
                Move(Ae6wx5q, column);
                Move(AeQ2qJX, column);
            }
            AeY4kY[position] = header;
            Aeqz5zq[position] = 1;
            Ae2q7qXq[position] = new List<string>(values);
            Ae0qyY();
        }

        private static void Move<T>(SortedDictionary<int, T> values, int column)
        {
            if (values.Remove(column, out var value)) values[column + 1] = value;
        }

        /// <summary>Pads the shorter columns with empty cells to the longest one, which gives the row count.</summary>
        public void Ae0qyY()
        {
            int rows = 0;
            foreach (var values in Ae2q7qXq.Values) rows = Math.Max(rows, values.Count);
            foreach (var values in Ae6wx5q.Values) rows = Math.Max(rows, values.Count);
            foreach (var values in AeQ2qJX.Values) rows = Math.Max(rows, values.Count);
            foreach (var values in Ae2q7qXq.Values) while (values.Count < rows) values.Add(null);
            foreach (var values in Ae6wx5q.Values) while (values.Count < rows) values.Add(null);
            foreach (var values in AeQ2qJX.Values) while (values.Count < rows) values.Add(null);
            Aeq4xB2j = rows;
        }

        public int AegVj(int column)
        {
            return Aeqz5zq[column];
        }

        /// <summary>The name a column goes by (its header).</summary>
        public string Ae1q3jgZ(int column)
        {
            return AeY4kY[column];
        }

        // Readers. Each returns a copy; a column of another type comes converted (a header-only
        // column gives empty cells).
        public List<string> Aeg7vB(int column) => AeyWw(column);
        public List<double?> Ae9yzw(int column) => Ae1vb0x(column);
        public List<DateTime?> Aeg5vx(int column) => AeYw3y(column);

        /// <summary>The column as text: numbers in the current culture, dates as yyyy-MM-dd (with the time when there is one).</summary>
        public List<string> AeyWw(int column)
        {
            var values = new List<string>(Aeq4xB2j);
            for (int row = 0; row < Aeq4xB2j; row++) values.Add(Text(Cell(column, row)));
            return values;
        }

        /// <summary>The column as numbers: text parsed in the current culture, dates as OLE Automation dates.</summary>
        public List<double?> Ae1vb0x(int column)
        {
            var values = new List<double?>(Aeq4xB2j);
            for (int row = 0; row < Aeq4xB2j; row++) values.Add(Number(Cell(column, row)));
            return values;
        }

        /// <summary>The column as dates: text parsed in the current culture, numbers as OLE Automation dates.</summary>
        public List<DateTime?> AeYw3y(int column)
        {
            var values = new List<DateTime?>(Aeq4xB2j);
            for (int row = 0; row < Aeq4xB2j; row++) values.Add(Date(Cell(column, row)));
            return values;
        }

        public string[] Ae1xGk(int column, List<int> rows)
        {
            var values = AeyWw(column);
            return rows.Select(row => values[row]).ToArray();
        }

        public double?[] AeJ9bx(int column, List<int> rows)
        {
            var values = Ae9yzw(column);
            return rows.Select(row => values[row]).ToArray();
        }

        public double?[] Aeq2gx(int column, List<int> rows)
        {
            var values = Ae1vb0x(column);
            return rows.Select(row => values[row]).ToArray();
        }

        // Replace a column's values, which gives it the type of the values.
        public void AeqZqW(int column, IEnumerable<string> values)
        {
            Ae6wx5q.Remove(column);
            AeQ2qJX.Remove(column);
            Ae2q7qXq[column] = new List<string>(values);
            Aeqz5zq[column] = 1;
            Ae0qyY();
        }

        public void AeqZqW(int column, IEnumerable<double?> values)
        {
            Ae2q7qXq.Remove(column);
            AeQ2qJX.Remove(column);
            Ae6wx5q[column] = new List<double?>(values);
            Aeqz5zq[column] = 2;
            Ae0qyY();
        }

        public void AeqZqW(int column, IEnumerable<DateTime?> values)
        {
            Ae2q7qXq.Remove(column);
            Ae6wx5q.Remove(column);
            AeQ2qJX[column] = new List<DateTime?>(values);
            Aeqz5zq[column] = 3;
            Ae0qyY();
        }

        /// <summary>
        /// Appends other's rows below, column by column. A column other has and this table lacks
        /// is added (so an empty table takes other's whole structure); a header-only column takes
        /// the type of the values appended to it, and a column whose types differ becomes text.
        /// </summary>
        public void AeKyB(aeTable other)
        {
            if (string.IsNullOrEmpty(Aeqbb4b)) Aeqbb4b = other.Aeqbb4b;
            // Types first, while every column still has this table's rows; then the values.
            for (int column = 0; column < other.AeY4kY.Count; column++)
            {
                if (column == AeY4kY.Count) Ae2g9qK(other.AeY4kY[column]);
                int type = other.Aeqz5zq[column];
                int own = Aeqz5zq[column];
                if (type >= 1 && type <= 3 && own != type) Retype(column, own >= 1 && own <= 3 ? 1 : type);
            }
            for (int column = 0; column < other.AeY4kY.Count; column++)
            {
                int type = other.Aeqz5zq[column];
                if (type < 1 || type > 3) continue;
                if (Aeqz5zq[column] == 1) Ae2q7qXq[column].AddRange(other.AeyWw(column));
                else if (Aeqz5zq[column] == 2) Ae6wx5q[column].AddRange(other.Ae1vb0x(column));
                else AeQ2qJX[column].AddRange(other.AeYw3y(column));
            }
            Ae0qyY();
        }

        /// <summary>
        /// Merges other side by side, matching rows on the key columns (the columns named in
        /// keyColumns). Other's other columns are added on the right with headerPrefix before their
        /// headers; other's rows that match no row here are added below. Rows with equal keys pair
        /// up in order.
        /// </summary>
        public void AeqZ1jk(aeTable other, List<string> keyColumns, string headerPrefix)
        {
            var keys = new List<int>();
            var otherKeys = new List<int>();
            var targets = new int[other.AeY4kY.Count];
            for (int column = 0; column < AeY4kY.Count; column++)
            {
                if (!keyColumns.Contains(AeY4kY[column])) continue;
                keys.Add(column);
                otherKeys.Add(other.AeY4kY.FirstOrDefault(h => h.Value == AeY4kY[column], new KeyValuePair<int, string>(-1, null)).Key);
            }
            for (int column = 0; column < targets.Length; column++)
            {
                if (otherKeys.Contains(column))
                {
                    targets[column] = -1;
                    continue;
                }
                string header = other.AeY4kY[column];
                if (!keyColumns.Contains(header)) header = headerPrefix + header;
                targets[column] = AeY4kY.Count;
                int type = other.Aeqz5zq[column];
                if (type == 1) addColumn(new string[Aeq4xB2j], header);
                else if (type == 2) addColumn(new double?[Aeq4xB2j], header);
                else if (type == 3) addColumn(new DateTime?[Aeq4xB2j], header);
                else Ae2g9qK(header);
            }
            var rowsByKey = new Dictionary<string, Queue<int>>();
            for (int row = 0; row < Aeq4xB2j; row++)
            {
                string key = Key(keys, row);
                if (!rowsByKey.TryGetValue(key, out var rows)) rowsByKey[key] = rows = new Queue<int>();
                rows.Enqueue(row);
            }
            for (int otherRow = 0; otherRow < other.Aeq4xB2j; otherRow++)
            {
                int row;
                if (rowsByKey.TryGetValue(other.Key(otherKeys, otherRow), out var rows) && rows.Count > 0) row = rows.Dequeue();
                else
                {
                    row = Aeq4xB2j;
                    foreach (var values in Ae2q7qXq.Values) values.Add(null);
                    foreach (var values in Ae6wx5q.Values) values.Add(null);
                    foreach (var values in AeQ2qJX.Values) values.Add(null);
                    Aeq4xB2j++;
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
        public aeTable AejXQ(bool removeEmptyRows, bool removeEmptyColumns)
        {
            var rows = new List<int>();
            for (int row = 0; row < Aeq4xB2j; row++)
            {
                if (!removeEmptyRows || AeY4kY.Keys.Any(column => Cell(column, row) is not null and not "")) rows.Add(row);
            }
            var result = new aeTable(owner) { Aeqbb4b = Aeqbb4b };
            for (int column = 0; column < AeY4kY.Count; column++)
            {
                if (removeEmptyColumns && !rows.Any(row => Cell(column, row) is not null and not "")) continue;
                int type = Aeqz5zq[column];
                if (type == 1) result.addColumn(rows.Select(row => Ae2q7qXq[column][row]), AeY4kY[column]);
                else if (type == 2) result.addColumn(rows.Select(row => Ae6wx5q[column][row]), AeY4kY[column]);
                else if (type == 3) result.addColumn(rows.Select(row => AeQ2qJX[column][row]), AeY4kY[column]);
                else result.Ae2g9qK(AeY4kY[column]);
            }
            return result;
        }

        /// <summary>
        /// The table as rows of cells: the first row holds the headers, each other row a string,
        /// double or DateTime per column (null where empty or header-only).
        /// </summary>
        public object[] objects()
        {
            var rows = new object[Aeq4xB2j + 1];
            rows[0] = AeY4kY.Values.Cast<object>().ToArray();
            for (int row = 0; row < Aeq4xB2j; row++)
            {
                var cells = new object[AeY4kY.Count];
                for (int column = 0; column < cells.Length; column++) cells[column] = Cell(column, row);
                rows[row + 1] = cells;
            }
            return rows;
        }

        /// <summary>A date in the exact format (invariant culture), or null.</summary>
        public static DateTime? Ae2q3g1k6b(string text, string format)
        {
            if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return date;
            return null;
        }

        /// <summary>A number in the invariant culture, or null.</summary>
        public static double? Aeq9k3g9b(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return number;
            return null;
        }

        private object Cell(int column, int row)
        {
            switch (Aeqz5zq[column])
            {
                case 1: return Ae2q7qXq[column][row];
                case 2: return Ae6wx5q[column][row];
                case 3: return AeQ2qJX[column][row];
                default: return null;
            }
        }

        private void SetCell(int column, int row, object value)
        {
            switch (Aeqz5zq[column])
            {
                case 1: Ae2q7qXq[column][row] = Text(value); break;
                case 2: Ae6wx5q[column][row] = Number(value); break;
                case 3: AeQ2qJX[column][row] = Date(value); break;
            }
        }

        private void Retype(int column, int type)
        {
            if (type == 1) AeqZqW(column, AeyWw(column));
            else if (type == 2) AeqZqW(column, Ae1vb0x(column));
            else if (type == 3) AeqZqW(column, AeYw3y(column));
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
