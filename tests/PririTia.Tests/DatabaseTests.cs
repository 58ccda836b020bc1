/*
 * Checks aeDatabaseService's query records and key-value rows, then the Connector and JsonDecoder
 * helpers that read JSON. A second service opened on aeCore.DataFolder sees what the first one
 * wrote, so the rows outlive the service object.
 */
using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    public class DatabaseTests : PageTest
    {
        [Fact]
        public async Task QueriesAreKeptPerFileAndRowsOutliveTheService()
        {
            var database = aeCore.Ae0q6bv5g.DatabaseService;
            var lastRun = new DateTime(2024, 5, 6, 7, 8, 9);
            await database.Ae9y5q9q(new aeQueryRecord() { FilePath = "a.txt", Name = "A", LastRun = lastRun, Function = "f", Filter = "x", Sort = "s", Top = "10" });
            await database.Ae9y5q9q(new aeQueryRecord() { FilePath = "b.txt", Name = "B" });
            // AeYK5x replaces the a.txt record as a whole: Function, set by the first save, comes
            // back null.
            await database.AeYK5x(new aeQueryRecord() { FilePath = "a.txt", Name = "A2", LastRun = lastRun, Status = "ok", Top = "5" });
            // Ae0b8gj removes the record by FilePath alone.
            await database.Ae0b8gj(new aeQueryRecord() { FilePath = "b.txt" });
            var record = Assert.Single(await database.Ae9y8gk());
            Assert.Equal(("a.txt", "A2", lastRun, "ok", "5", null), (record.FilePath, record.Name, record.LastRun, record.Status, record.Top, record.Function));

            await database.Ae4y8xX("key", "one");
            // A second write to the same key replaces its value.
            await database.Ae4y8xX("key", "two");
            await database.Ae4y8xX("gone", "x");
            await database.AeVV8q("gone");
            var again = new aeDatabaseService(aeCore.DataFolder);
            Assert.Equal(new Dictionary<string, string>() { { "key", "two" } }, await again.AeY3zB());
            Assert.Single(await again.Ae9y8gk());
        }

        [Fact]
        public void ConnectorReadsJsonFieldsAndColumns()
        {
            string json = "{\"code\": 403, \"message\": \"no\", \"items\": [\"x\", \"y\"], \"error\": {\"reason\": null}}";
            Assert.Equal("403", Connector.GetJsonValue("code", json));
            Assert.Equal("no", Connector.GetJsonValue("message", json));
            Assert.Null(Connector.GetJsonValue("missing", json));
            Assert.Null(Connector.GetJsonValue("code", "not json"));
            // GetColumn puts an empty string before the array's items.
            Assert.Equal(new[] { "", "x", "y" }, Connector.GetColumn("items", json));

            var table = new JsonDecoder().JsonDecode("{\"rows\": [{\"id\": 1, \"tags\": [{\"n\": \"a\"}, {\"n\": \"b\"}]}, {\"id\": 2, \"more\": true}]}", "rows");
            // Arrays of objects are flattened into columns by path. The first element takes the
            // plain path and the next one index 1. A field first met in a later row adds a column
            // at the end, and missing cells are null.
            Assert.Equal(new object[,] {
                { "id", "tags" + aeCore.g[335] + "n", "tags" + aeCore.g[538] + "1" + aeCore.g[335] + "n", "more" },
                { "1", "a", "b", null },
                { "2", null, null, "true" } }, table);
        }
    }
}
