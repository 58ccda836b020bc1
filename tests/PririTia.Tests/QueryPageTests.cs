/*
 * Drives the query list page at /query, each test on the temporary folder and fresh database the
 * base class sets up. Records are seeded through the database service and the page is rendered and
 * left to finish loading. The test then clicks buttons and grid rows and checks the markup, the
 * popups the engine opens, the recorded help addresses and the stored records. A popup is answered
 * by setting its Result, or fields of the engine it carries, and then closing it, which lets the
 * page's pending command go on. Tests that must reach the wizards set aeCore.Ae0q6bv5g.AeYVj to
 * null first.
 */
using Bunit;
using Syncfusion.Blazor.Popups;
using Xunit;

namespace PririTia.Tests
{
    public class QueryPageTests : PageTest
    {
        /// <summary>
        /// Read through the host on every use, because the base constructor gives each test a new
        /// host and database service.
        /// </summary>
        private aeDatabaseService database => aeCore.Ae0q6bv5g.DatabaseService;

        private IRenderedComponent<QueryPage> OpenMainPage()
        {
            var page = RenderAt<QueryPage>("/query");
            // The page shows a spinner while it loads records, so rows can be found only once it
            // is gone.
            page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", page.Markup));
            return page;
        }

        private async Task<aeQueryRecord> Store(string name, string output = null, string write = null)
        {
            // Function is "FUNCTION " plus the name, so Edit can be checked against it. LastRun is
            // fixed, so the grid's date text 2024-05-06 14:30 can be asserted.
            var record = new aeQueryRecord() { Name = name, Folder = Folder, FilePath = Path.Combine(Folder, name), AeQvWB = output, WriteToTextFile = write, Function = "FUNCTION " + name, Status = "ok", LastRun = new DateTime(2024, 5, 6, 14, 30, 0) };
            await database.Ae9y5q9q(record);
            return record;
        }

        private static void SelectRow(IRenderedComponent<QueryPage> page, string name)
        {
            // Commands such as Remove reload the grid, so the spinner is waited out again before
            // rows are searched.
            page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", page.Markup));
            // Takes the first row whose text contains name. That is why the names are zero-padded:
            // "query1" would also match "query10", but "query01" does not.
            page.FindAll("tr.e-row").First(row => row.TextContent.Contains(name)).Click();
        }

        /// <summary>
        /// Puts one text through aeCore.Aeygw, the form the stored fields are kept in, so expected
        /// values compare equal to the record's.
        /// </summary>
        private static string Stored(string text) => aeCore.Aeygw(new List<string>() { text });

        [Fact]
        public async Task ListsTheSavedQueriesPagesThemAndPreviewsTheSelectedOutput()
        {
            string output = Path.Combine(Folder, "out.txt");
            // Sixty lines, more than the preview shows, so its cut-off can be checked.
            File.WriteAllLines(output, Enumerable.Range(1, 60).Select(n => "line " + n));
            // Eleven records give a first page of ten rows and a second page of one; only query01
            // has an output file.
            for (int n = 1; n <= 11; n++) await Store("query" + n.ToString("00"), n == 1 ? output : null);
            var page = OpenMainPage();

            Assert.Equal(10, page.FindAll("tr.e-row").Count);
            Assert.Contains("2024-05-06 14:30", page.Find("tr.e-row").TextContent);
            page.Find("button.e-next").Click();
            Assert.Single(page.FindAll("tr.e-row"));
            page.Find("button.e-prev").Click();

            SelectRow(page, "query01");
            string preview = page.Find("pre").TextContent;
            Assert.StartsWith(aeCore.g[708], preview);
            Assert.Contains("line 50", preview);
            Assert.DoesNotContain("line 51", preview);
            Assert.EndsWith(aeCore.g[65] + Environment.NewLine, preview);
        }

        [Fact]
        public void FooterShowsTheLogAndItsColourAndHelpOpensTheHelpAddress()
        {
            var page = OpenMainPage();
            // A log line written through Ae6yv2w becomes the footer select's last option, and its
            // aeCore.g[66] prefix turns the select's background to aeCore.g[757].
            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[66] + "failed");
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[66] + "failed", page.FindAll("option").Last().TextContent));
            Assert.Contains("background-color:" + aeCore.g[757], page.Find("select").GetAttribute("style"));

            Click(page, "Help");
            // The base class records Help's address instead of opening it; exactly one is
            // expected, ending with aeCore.g[697] and aeCore.AeqbVb.
            page.WaitForAssertion(() => Assert.Equal(new[] { "https://help.docs-portal.example/function/" + aeCore.g[697] + aeCore.AeqbVb }, Opened));
        }

        [Fact]
        public void WithTheLicenceMessageSetEveryQueryCommandOpensTheLicencePopup()
        {
            var page = OpenMainPage();
            // With AeYVj untouched, each command answers with the popup at aeCore.g[700]; it is
            // closed and the spinner waited out before the next click.
            foreach (string command in new[] { "Google Analytics", "Load Query" })
            {
                Click(page, command);
                Popup(aeCore.g[700]).CloseDialogAsync();
                page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", page.Markup));
            }
            Click(page, "License");
            Popup(aeCore.g[700]).CloseDialogAsync();
        }

        [Fact]
        public async Task CancelStopsTheRunningWork()
        {
            aeCore.Ae0q6bv5g.AeYVj = null;
            var page = OpenMainPage();
            // Taken before the click, because Cancel must cancel this same instance.
            var running = aeCore.Ae0q6bv5g.Aeq8j3jv;
            Click(page, "Google Analytics");
            var wizard = Popup("/googleanalytics/ga4reports");
            // Cancel acts while the page still awaits the wizard. It cancels both the host's
            // source and the wizard's Ae5j2z8g8j, shows aeCore.g[0] and stores nothing.
            Click(page, "Cancel");
            Assert.True(running.IsCancellationRequested);
            Assert.True(wizard.Ae5j2z8g8j.IsCancellationRequested);
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[0], page.Find(".ae-text-red").TextContent));
            Assert.Empty(await database.Ae9y8gk());
        }

        [Fact]
        public async Task NewQueryRunsTheWizardScriptAndQuickFunctionsAndStoresAnOkRecord()
        {
            aeCore.Ae0q6bv5g.AeYVj = null;
            // The new query later takes over this record's file path, and the end check finds a
            // single record named report.txt, so it is replaced rather than joined by a second.
            var old = await Store("report.txt");
            var page = OpenMainPage();
            Click(page, "Google Analytics");

            var wizard = Popup("/googleanalytics/ga4reports");
            Assert.Empty(wizard.Values);
            // The wizard's result lines are stored joined by Environment.NewLine.
            wizard.Result = new List<string>() { "FUNCTION script", aeCore.g[276] };
            await wizard.CloseDialogAsync();

            var quickFunctions = Popup("/quickfunctions");
            // Quick functions opens after the wizard closes; its Aeq4z1z7b engine holds the
            // working table and, in Aey8vq, the record being built.
            var engine = quickFunctions.Aeq4z1z7b;
            Assert.True(engine.Tables.ContainsKey("ᴁ Current Table"));
            engine.Aey8vq.FilePath = old.FilePath;
            // With Status cleared, the page reports "ok" once the popup closes.
            engine.Aey8vq.Status = null;
            await quickFunctions.CloseDialogAsync();

            page.WaitForAssertion(() => Assert.Equal("ok", page.Find(".ae-text-red").TextContent));
            var stored = Assert.Single(await database.Ae9y8gk());
            Assert.Equal("report.txt", stored.Name);
            Assert.Equal(Stored("FUNCTION script" + Environment.NewLine + aeCore.g[276]), stored.Function);
            Assert.Equal(aeCore.g[707], stored.Category);
        }

        [Fact]
        public async Task RemoveRunEditAndScheduleWorkOnTheSelectedQueries()
        {
            aeCore.Ae0q6bv5g.AeYVj = null;
            // A stored write block naming this folder and out.txt. Refresh runs it, which creates
            // the file and sets AeQvWB to its full path.
            string write = Stored("FUNCTION " + aeCore.g[825] + "out.txt\n" + aeCore.g[730] + Folder + "\n" + aeCore.g[731] + "out.txt\n" + aeCore.g[826]);
            await Store("keep", write: write);
            await Store("drop");
            var page = OpenMainPage();

            SelectRow(page, "drop");
            Click(page, "Remove");
            page.WaitForAssertion(() => Assert.Single(page.FindAll("tr.e-row")));

            SelectRow(page, "keep");
            Click(page, "Refresh");
            // Blocking on Result is tolerated here because WaitForAssertion retries until the
            // refreshed record shows the path.
            page.WaitForAssertion(() => Assert.Equal(Path.Combine(Folder, "out.txt"), database.Ae9y8gk().Result.Single().AeQvWB));
            Assert.True(File.Exists(Path.Combine(Folder, "out.txt")));

            SelectRow(page, "keep");
            Click(page, "Edit");
            var wizard = Popup("/googleanalytics/ga4reports");
            // Edit gives the wizard the selected record's Function as its only value; closing
            // without a Result leaves status aeCore.g[0].
            Assert.Equal(new List<string>() { "FUNCTION keep" }, wizard.Values);
            await wizard.CloseDialogAsync();
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[0], page.Find(".ae-text-red").TextContent));

            SelectRow(page, "keep");
            Click(page, "Schedule");
            var schedule = Popup(aeCore.g[716]);
            // The schedule popup edits the engine's Aeqzz2w, and the value set there before
            // closing is the one stored.
            aeCore.Ae0q6bv5g.AeQ5x0vK.Aeqzz2w.ScheduleType = "daily";
            await schedule.CloseDialogAsync();
            page.WaitForAssertion(() => Assert.Equal("daily", database.Ae9y8gk().Result.Single().ScheduleType));
        }

        [Fact]
        public async Task SaveWritesTheQueryFileAndLoadEditsAndStoresIt()
        {
            aeCore.Ae0q6bv5g.AeYVj = null;
            var record = await Store("saved");
            // Rendered before the page, so the page's confirmation dialog has a provider to appear
            // in.
            var dialogs = Render<SfDialogProvider>();
            var page = OpenMainPage();

            SelectRow(page, "saved");
            Click(page, "Save Query");
            // The query file's path is the record's FilePath plus aeCore.g[718]. Confirming writes
            // aeCore.g[719] and then the Function.
            string file = record.FilePath + aeCore.g[718];
            dialogs.WaitForAssertion(() => dialogs.Find("button.e-dlg-ok").Click());
            Assert.Equal(new[] { aeCore.g[719], "FUNCTION saved" }, File.ReadAllLines(file));
            // The last check expects the loaded query to be the only stored record.
            await database.Ae0b8gj(record);
            page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", page.Markup));

            Click(page, "Load Query");
            var chooser = Popup("/choosepath");
            Assert.Equal(new List<string>() { aeCore.g[722] }, chooser.Values);
            chooser.Result = new List<string>() { file };
            await chooser.CloseDialogAsync();
            var wizard = Popup("/googleanalytics/ga4reports");
            wizard.Result = new List<string>() { "FUNCTION loaded" };
            await wizard.CloseDialogAsync();
            var quickFunctions = Popup("/quickfunctions");
            quickFunctions.Aeq4z1z7b.Aey8vq.Status = null;
            await quickFunctions.CloseDialogAsync();
            page.WaitForAssertion(() => Assert.Equal(Stored("FUNCTION loaded"), database.Ae9y8gk().Result.Single().Function));
        }

        [Fact]
        public async Task SheetPreviewShowsTheWorkingTable()
        {
            var page = OpenMainPage();
            var engine = aeCore.Ae0q6bv5g.AeQ5x0vK;
            // AeJWW makes the open page redraw its sheet preview from the working table just
            // placed.
            var table = new aeTable(engine);
            table.addColumn(new[] { "first", "second" }, "Name");
            engine.Tables["ᴁ Current Table"] = table;
            await engine.AeJWW(new CancellationTokenSource());
            // The cells are written inside the sheet's table by the page's own HTML fragments.
            page.WaitForAssertion(() => Assert.Contains("sheetgrid", page.Markup));
            string sheet = page.Markup.Substring(page.Markup.IndexOf("sheetgrid"));
            Assert.True(sheet.IndexOf("Name") < sheet.IndexOf("first") && sheet.IndexOf("first") < sheet.IndexOf("second"));
        }
    }
}
