/*
 * Unit tests of aeTable, needing no page or host. Column types show in Types as 1 for text, 2 for
 * numbers and 0 for a header-only column. Each test builds small tables and traces appends, key
 * merges, column inserts, compaction and value conversions through the resulting headers, types
 * and cell arrays.
 */
using System.Globalization;
using Xunit;

namespace PririTia.Tests
{
    public class TableTests
    {
        /// <summary>
        /// Two rows: text id "a", "b", numeric n 1, 2 and a header-only column h.
        /// </summary>
        private static aeTable Sample()
        {
            var table = new aeTable();
            table.addColumn(new[] { "a", "b" }, "id");
            table.addColumn(new double?[] { 1, 2 }, "n");
            table.AddHeaderOnlyColumn("h");
            return table;
        }

        [Fact]
        public void AppendAlignsColumnsByPositionAndTurnsMixedTypesToText()
        {
            var empty = new aeTable();
            empty.AppendRows(Sample());
            Assert.Equal(new[] { "id", "n", "h" }, empty.Headers.Values);
            // Appending to an empty table takes the other's headers and types as they are.
            Assert.Equal(new[] { 1, 2, 0 }, empty.Types.Values);

            var table = Sample();
            var other = new aeTable();
            other.addColumn(new[] { "c" }, "id");
            other.addColumn(new[] { "x" }, "n");
            other.addColumn(new double?[] { 7 }, "h");
            other.addColumn(new double?[] { 9 }, "extra");
            // Columns line up by position. Text "x" under the numeric n turns n into text "1",
            // "2", "x". Numbers under the header-only h make it numeric, padded with nulls for the
            // two earlier rows. The extra fourth column is added the same way.
            table.AppendRows(other);
            Assert.Equal(3, table.RowCount);
            Assert.Equal(new[] { 1, 1, 2, 2 }, table.Types.Values);
            Assert.Equal(new[] { "1", "2", "x" }, table.Texts[1]);
            Assert.Equal(new double?[] { null, null, 7 }, table.Numbers[2]);
            Assert.Equal(new double?[] { null, null, 9 }, table.Numbers[3]);
        }

        [Fact]
        public void SideBySideMergeJoinsOnKeysAndPrefixesTheOtherColumns()
        {
            var previous = new aeTable();
            previous.addColumn(new[] { "a", "b" }, "k");
            previous.addColumn(new double?[] { 1, 2 }, "m");
            var current = new aeTable();
            current.addColumn(new[] { "c", "b" }, "k");
            current.addColumn(new double?[] { 30, 20 }, "m");

            var merged = new aeTable();
            merged.MergeByKeys(previous, ["k"], "P ");
            merged.MergeByKeys(current, ["k"], "C ");
            // Rows are joined on k in first-seen order, a, b, then c. Non-key columns get their
            // source's prefix, and a row missing from a source is null there, so a has no "C m"
            // value and c has no "P m" value.
            Assert.Equal(new[] { "k", "P m", "C m" }, merged.Headers.Values);
            Assert.Equal(new[] { "a", "b", "c" }, merged.Texts[0]);
            Assert.Equal(new double?[] { 1, 2, null }, merged.Numbers[1]);
            Assert.Equal(new double?[] { null, 20, 30 }, merged.Numbers[2]);
        }

        [Fact]
        public void InsertShiftsColumnsAndCompactionDropsEmptyRows()
        {
            var table = Sample();
            table.InsertTextColumn(1, ["x"], "label");
            Assert.Equal(new[] { "id", "label", "n", "h" }, table.Headers.Values);
            Assert.Equal(new[] { 1, 1, 2, 0 }, table.Types.Values);
            // The one given value fills the first row; the second row is padded with null.
            Assert.Equal(new string[] { "x", null }, table.Texts[1]);
            Assert.Equal(new double?[] { 1, 2 }, table.Numbers[2]);

            var pivoted = new aeTable();
            pivoted.addColumn(new[] { "a", null, "b", "" }, "id");
            pivoted.addColumn(new double?[] { 1, null, null, null }, "v");
            pivoted.AddHeaderOnlyColumn("h");
            // Rows whose id and v are both empty are dropped. That drops the second row (null) and
            // the fourth (id ""), while "b" stays with a null v.
            var compacted = pivoted.Compact(true, false);
            Assert.Equal(2, compacted.RowCount);
            Assert.Equal(new[] { "a", "b" }, compacted.Texts[0]);
            Assert.Equal(new double?[] { 1, null }, compacted.Numbers[1]);
            Assert.Equal(new[] { 1, 2, 0 }, compacted.Types.Values);
        }

        [Fact]
        public void ConversionsAndParsers()
        {
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            // A comma-decimal culture shows which conversions follow the current culture; it is
            // restored in finally.
            CultureInfo.CurrentCulture = comma;
            try
            {
                // ParseInvariantNumber reads "1.5" as 1.5 even under this culture.
                Assert.Equal(1.5, aeTable.ParseInvariantNumber("1.5"));
                Assert.Null(aeTable.ParseInvariantNumber("abc"));
                Assert.Equal(new DateTime(2024, 1, 5), aeTable.ParseExactDate("20240105", "yyyyMMdd"));
                Assert.Null(aeTable.ParseExactDate("2024-01-05", "yyyyMMdd"));

                var table = new aeTable();
                table.addColumn(new DateTime?[] { new DateTime(2024, 1, 5), null }, "d");
                table.addColumn(new[] { "1,5", "x" }, "t");
                table.AddHeaderOnlyColumn("h");
                // Dates convert to OLE automation numbers and to yyyy-MM-dd text, and nulls stay
                // null.
                Assert.Equal(new double?[] { new DateTime(2024, 1, 5).ToOADate(), null }, table.ColumnAsNumbers(0));
                Assert.Equal(new string[] { "2024-01-05", null }, table.ColumnAsText(0));
                // Text conversion follows the current culture, so "1,5" becomes 1.5.
                Assert.Equal(new double?[] { 1.5, null }, table.ColumnAsNumbers(1));
                // A header-only column converts to one null per row.
                Assert.Equal(new DateTime?[] { null, null }, table.ColumnAsDates(2));
                table.ReplaceColumn(2, table.ColumnAsText(2));
                // Replacing it with text conversions makes it a text column of nulls.
                Assert.Equal(1, table.Types[2]);
                Assert.Equal(new string[] { null, null }, table.Texts[2]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
