using System.Globalization;
using Xunit;

namespace PririTia.Tests
{
    public class TableTests
    {
        private static aeTable Sample()
        {
            var table = new aeTable();
            table.addColumn(new[] { "a", "b" }, "id");
            table.addColumn(new double?[] { 1, 2 }, "n");
            table.Ae2g9qK("h");
            return table;
        }

        [Fact]
        public void AppendAlignsColumnsByPositionAndTurnsMixedTypesToText()
        {
            var empty = new aeTable();
            empty.AeKyB(Sample());
            Assert.Equal(new[] { "id", "n", "h" }, empty.AeY4kY.Values);
            Assert.Equal(new[] { 1, 2, 0 }, empty.Aeqz5zq.Values);

            var table = Sample();
            var other = new aeTable();
            other.addColumn(new[] { "c" }, "id");
            other.addColumn(new[] { "x" }, "n");
            other.addColumn(new double?[] { 7 }, "h");
            other.addColumn(new double?[] { 9 }, "extra");
            table.AeKyB(other);
            Assert.Equal(3, table.Aeq4xB2j);
            Assert.Equal(new[] { 1, 1, 2, 2 }, table.Aeqz5zq.Values);
            Assert.Equal(new[] { "1", "2", "x" }, table.Ae2q7qXq[1]);
            Assert.Equal(new double?[] { null, null, 7 }, table.Ae6wx5q[2]);
            Assert.Equal(new double?[] { null, null, 9 }, table.Ae6wx5q[3]);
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
            merged.AeqZ1jk(previous, ["k"], "P ");
            merged.AeqZ1jk(current, ["k"], "C ");
            Assert.Equal(new[] { "k", "P m", "C m" }, merged.AeY4kY.Values);
            Assert.Equal(new[] { "a", "b", "c" }, merged.Ae2q7qXq[0]);
            Assert.Equal(new double?[] { 1, 2, null }, merged.Ae6wx5q[1]);
            Assert.Equal(new double?[] { null, 20, 30 }, merged.Ae6wx5q[2]);
        }

        [Fact]
        public void InsertShiftsColumnsAndCompactionDropsEmptyRows()
        {
            var table = Sample();
            table.AeQzbq(1, ["x"], "label");
            Assert.Equal(new[] { "id", "label", "n", "h" }, table.AeY4kY.Values);
            Assert.Equal(new[] { 1, 1, 2, 0 }, table.Aeqz5zq.Values);
            Assert.Equal(new string[] { "x", null }, table.Ae2q7qXq[1]);
            Assert.Equal(new double?[] { 1, 2 }, table.Ae6wx5q[2]);

            var pivoted = new aeTable();
            pivoted.addColumn(new[] { "a", null, "b", "" }, "id");
            pivoted.addColumn(new double?[] { 1, null, null, null }, "v");
            pivoted.Ae2g9qK("h");
            var compacted = pivoted.AejXQ(true, false);
            Assert.Equal(2, compacted.Aeq4xB2j);
            Assert.Equal(new[] { "a", "b" }, compacted.Ae2q7qXq[0]);
            Assert.Equal(new double?[] { 1, null }, compacted.Ae6wx5q[1]);
            Assert.Equal(new[] { 1, 2, 0 }, compacted.Aeqz5zq.Values);
        }

        [Fact]
        public void ConversionsAndParsers()
        {
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                Assert.Equal(1.5, aeTable.Aeq9k3g9b("1.5"));
                Assert.Null(aeTable.Aeq9k3g9b("abc"));
                Assert.Equal(new DateTime(2024, 1, 5), aeTable.Ae2q3g1k6b("20240105", "yyyyMMdd"));
                Assert.Null(aeTable.Ae2q3g1k6b("2024-01-05", "yyyyMMdd"));

                var table = new aeTable();
                table.addColumn(new DateTime?[] { new DateTime(2024, 1, 5), null }, "d");
                table.addColumn(new[] { "1,5", "x" }, "t");
                table.Ae2g9qK("h");
                Assert.Equal(new double?[] { new DateTime(2024, 1, 5).ToOADate(), null }, table.Ae1vb0x(0));
                Assert.Equal(new string[] { "2024-01-05", null }, table.AeyWw(0));
                Assert.Equal(new double?[] { 1.5, null }, table.Ae1vb0x(1));
                Assert.Equal(new DateTime?[] { null, null }, table.AeYw3y(2));
                table.AeqZqW(2, table.AeyWw(2));
                Assert.Equal(1, table.Aeqz5zq[2]);
                Assert.Equal(new string[] { null, null }, table.Ae2q7qXq[2]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
