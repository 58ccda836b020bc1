/*
 * Runs table commands through Engine.RunBlocks against a stored current table and checks the
 * headers, cells and column types left behind. Each test starts from the three-column table the
 * constructor stores under the current-table key, or swaps in its own table under that key. Run
 * puts a single FUNCTION header before the given lines so they form one block. Commands and
 * options come from aeCore.g entries, and Option joins a key's entry, '=' and a value. The tests
 * expect null where a block runs through and a returned string where it stops, then read the table
 * back through Current.
 */
using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    /// <summary>The table commands run through the engine's runner, as the pages hand them blocks.</summary>
    public class EngineTests : PageTest
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own engine and
        /// table store.
        /// </summary>
        private readonly Engine engine = new Engine();

        public EngineTests()
        {
            // A text, a number and a date column, the date column with a null second cell, so
            // commands meet all three kinds and a missing value.
            var table = new aeTable(engine);
            table.addColumn(new[] { "b", "a" }, "Name");
            table.addColumn(new double?[] { 1, 2 }, "Sales");
            table.addColumn(new DateTime?[] { new DateTime(2024, 1, 2), null }, "Date");
            // Stored under the same key that Current reads, so the commands under test act on this
            // table.
            engine.Tables["ᴁ Current Table"] = table;
        }

        /// <summary>
        /// Looked up on every use, so assertions see whatever table sits under the key after a run.
        /// </summary>
        private aeTable Current => engine.Tables["ᴁ Current Table"];

        /// <summary>
        /// For example, Option(248, "Date") gives the entry at 248 of aeCore.g followed by "=Date".
        /// </summary>
        private static string Option(int key, string value) => aeCore.g[key] + "=" + value;

        private Task<string> Run(bool execute, params string[] lines)
        {
            // The one FUNCTION header wraps all given lines in a single block, and a fresh,
            // uncancelled token source lets that block run to its end.
            return engine.RunBlocks(new[] { "FUNCTION test" }.Concat(lines).ToList(), execute, new CancellationTokenSource());
        }

        /// <summary>
        /// Headers in the order its Values enumerate, which the assertions treat as column order.
        /// </summary>
        private string[] Headers => Current.Headers.Values.ToArray();

        [Fact]
        public async Task SelectsColumnsByNameAndStrictStopsAtAMissingOne()
        {
            // With the option at 249 set, the missing column stops the run, which returns the
            // entry at 250 plus the column name and leaves the headers as they were.
            Assert.Equal(aeCore.g[250] + "Missing", await Run(true, aeCore.g[247], Option(248, "Date"), Option(248, "Missing"), Option(249, aeCore.g[98])));
            Assert.Equal(new[] { "Name", "Sales", "Date" }, Headers);

            // Without that option the selection goes through: columns follow the listed order,
            // Name's texts move to index 1, and the missing name becomes a new column whose type
            // is 0.
            Assert.Null(await Run(true, aeCore.g[247], Option(248, "Date"), Option(248, "Name"), Option(248, "Missing")));
            Assert.Equal(new[] { "Date", "Name", "Missing" }, Headers);
            Assert.Equal(new[] { "b", "a" }, Current.Texts[1]);
            Assert.Equal(0, Current.Types[2]);
        }

        [Fact]
        public async Task SortsABlockOfColumnsByTheirHeaders()
        {
            var table = new aeTable(engine);
            // Five one-cell columns, each cell its header plus '!', so Texts[1] shows which column
            // ended up second.
            foreach (string header in new[] { "Key", "10", "9", "2024-03-01", "100" }) table.addColumn(new[] { header + "!" }, header);
            engine.Tables["ᴁ Current Table"] = table;

            // The range from B to ZZZ reaches past the five columns, so every column but Key is
            // sorted: 100, 10 and 9 come before the date-like header.
            Assert.Null(await Run(true, aeCore.g[251], Option(252, "B"), Option(252, "ZZZ"), aeCore.g[255], Option(254, aeCore.g[98])));
            Assert.Equal(new[] { "Key", "100", "10", "9", "2024-03-01" }, Headers);
            Assert.Equal(new[] { "100!" }, Current.Texts[1]);

            // Only the listed C, E and D columns are reordered with the 253 option, which here
            // moves the date-like header ahead of 9.
            Assert.Null(await Run(true, aeCore.g[251], Option(252, "C"), Option(252, "E"), Option(252, "D"), aeCore.g[253]));
            Assert.Equal(new[] { "Key", "100", "10", "2024-03-01", "9" }, Headers);

            // D to E with the 256 option puts the last two columns back the other way round.
            Assert.Null(await Run(true, aeCore.g[251], Option(252, "D"), Option(252, "E"), aeCore.g[256]));
            Assert.Equal(new[] { "Key", "100", "10", "9", "2024-03-01" }, Headers);
        }

        [Fact]
        public async Task UnpivotsNumberedColumnSetsIntoRows()
        {
            var table = new aeTable(engine);
            table.addColumn(new[] { "a", "b" }, "ID");
            table.addColumn(new double?[] { 1, 2 }, "Sales");
            table.addColumn(new double?[] { 10, null }, "Sales-2");
            table.addColumn(new double?[] { 100, 200 }, "Sales-3");
            engine.Tables["ᴁ Current Table"] = table;

            // Sales, Sales-2 and Sales-3 fold into one Sales column. Row a yields 1, 10 and 100,
            // and row b yields 2 and 200, because its null Sales-2 cell gives no row, so there are
            // five rows in all.
            Assert.Null(await Run(true, aeCore.g[257]));
            Assert.Equal(new[] { "ID", "Sales" }, Headers);
            Assert.Equal(new[] { "a", "a", "a", "b", "b" }, Current.Texts[0]);
            Assert.Equal(new double?[] { 1, 10, 100, 2, 200 }, Current.Numbers[1]);
        }

        [Fact]
        public async Task DeletesColumnsByNameOrLetterOnlyWhenExecuting()
        {
            // With execute false the block is read, but the table keeps all three columns.
            Assert.Null(await Run(false, aeCore.g[259], Option(260, "Sales")));
            Assert.Equal(new[] { "Name", "Sales", "Date" }, Headers);

            Assert.Null(await Run(true, aeCore.g[259], Option(260, "Sales")));
            Assert.Equal(new[] { "Name", "Date" }, Headers);

            // Once Sales is gone, letter A addresses Name, the first column, leaving only Date.
            Assert.Null(await Run(true, aeCore.g[259], Option(261, "A")));
            Assert.Equal(new[] { "Date" }, Headers);
        }

        [Fact]
        public async Task InsertsAFilledColumnBeforeOrAfterTheMatches()
        {
            // Row lands before Sales, and with the 267 option set to the entry at 270 its cells
            // read 1 and 2.
            Assert.Null(await Run(true, aeCore.g[262], Option(263, "Sales"), Option(265, "Row"), Option(267, aeCore.g[270])));
            Assert.Equal(new[] { "Name", "Row", "Sales", "Date" }, Headers);
            Assert.Equal(new double?[] { 1, 2 }, Current.Numbers[1]);

            // Letter A with the 269 option puts Tag after Name, and the 266 value x fills both
            // rows as text.
            Assert.Null(await Run(true, aeCore.g[262], Option(264, "A"), Option(265, "Tag"), Option(266, "x"), Option(269, aeCore.g[98])));
            Assert.Equal(new[] { "Name", "Tag", "Row" }, Headers.Take(3));
            Assert.Equal(new[] { "x", "x" }, Current.Texts[1]);

            // With the 267 option set to the entry at 271, the fill text 2 is held as a number in
            // every row.
            Assert.Null(await Run(true, aeCore.g[262], Option(263, "Date"), Option(265, "Two"), Option(266, "2"), Option(267, aeCore.g[271])));
            Assert.Equal(new double?[] { 2, 2 }, Current.Numbers[Headers.ToList().IndexOf("Two")]);

            // With the entry at 272, the 266 value is taken as a date and gives today's date in
            // every row.
            Assert.Null(await Run(true, aeCore.g[262], Option(263, "Date"), Option(265, "Day"), Option(266, aeCore.g[273]), Option(267, aeCore.g[272])));
            Assert.Equal(new DateTime?[] { DateTime.Today, DateTime.Today }, Current.Dates[Headers.ToList().IndexOf("Day")]);
        }

        [Fact]
        public async Task InsertsAnEmptyColumnWhenNoFillValueIsGiven()
        {
            // No 266 value is given, so only the position is checked: the 269 option puts After
            // behind Sales.
            Assert.Null(await Run(true, aeCore.g[262], Option(263, "Sales"), Option(265, "After"), Option(269, aeCore.g[98])));
            Assert.Equal(new[] { "Name", "Sales", "After", "Date" }, Headers);

            // Without the 269 option the column goes before column A and becomes the first one.
            Assert.Null(await Run(true, aeCore.g[262], Option(264, "A"), Option(265, "Before")));
            Assert.Equal(new[] { "Before", "Name" }, Headers.Take(2));

            // E is Date, the fifth column at this point, so inserting after it appends Last at the
            // end.
            Assert.Null(await Run(true, aeCore.g[262], Option(264, "E"), Option(265, "Last"), Option(269, aeCore.g[98])));
            Assert.Equal(new[] { "Before", "Name", "Sales", "After", "Date", "Last" }, Headers);
        }

        [Fact]
        public async Task RenamesAndReordersColumns()
        {
            // A is renamed First and E Fifth, and the order list C,A,E leaves Date first and Name,
            // now First, second with its texts. E lies past the three columns and comes out as
            // Fifth.
            Assert.Null(await Run(true, aeCore.g[276], Option(277, "A First"), Option(277, "E Fifth"), Option(278, "C,A,E")));
            Assert.Equal(new[] { "Date", "First", "Fifth" }, Headers);
            Assert.Equal(new[] { "b", "a" }, Current.Texts[1]);
        }

        [Fact]
        public async Task RunsEachBlockAndStopsWhenCancelled()
        {
            // Two FUNCTION blocks split by the entry at 723: the first deletes Sales and the
            // second Date, leaving only Name.
            var lines = new List<string>() { "FUNCTION one", aeCore.g[259], Option(260, "Sales"), aeCore.g[723], "FUNCTION two", aeCore.g[259], Option(260, "Date") };
            Assert.Null(await engine.RunBlocks(lines, true, new CancellationTokenSource()));
            Assert.Equal(new[] { "Name" }, Headers);

            var cancelled = new CancellationTokenSource();
            // A token cancelled before the call makes RunBlocks return the entry at 0 instead of
            // null.
            cancelled.Cancel();
            Assert.Equal(aeCore.g[0], await engine.RunBlocks(lines, true, cancelled));
        }
    }
}
