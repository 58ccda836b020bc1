/*
 * Tests the quick functions popup. Each test builds a four-column working table and makes the
 * record to edit the engine's Aey8vq. It then starts engine.AeKjy at /quickfunctions before
 * rendering the page, keeping the returned task in closed; that task finishes only when the popup
 * closes. The page is worked through accordion sections found by header text, with change or click
 * events sent straight to the elements. The helper Ok fills the Write to Text File section and
 * presses OK. Blocks the page stored on the record are read back as lines through aeCore.Ae4wG3w
 * and compared one by one. Dispose cancels the opener source so that a popup still open cannot
 * outlive its test.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using Xunit;

namespace PririTia.Tests
{
    public class QuickFunctionsTests : PageTest
    {
        /// <summary>
        /// Shorthand for the shared text table the tests compare against.
        /// </summary>
        private static string[] g => aeCore.g;
        /// <summary>
        /// Read through the host on every use, since each test gets a new host.
        /// </summary>
        private Engine engine => aeCore.Ae0q6bv5g.AeQ5x0vK;
        /// <summary>
        /// Set by every Open and then read after OK or Cancel to see what the popup wrote into it.
        /// </summary>
        private aeQueryRecord record;
        private Task<List<string>> closed;
        /// <summary>
        /// Handed to AeKjy when the popup is opened and cancelled on disposal.
        /// </summary>
        private readonly CancellationTokenSource opener = new CancellationTokenSource();

        protected override void Dispose(bool disposing)
        {
            // Cancelled before the base disposes the renderer, so a popup a test left open stops
            // together with its page.
            opener.Cancel();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens the page as the engine opens it: the working table (Name, Sales, Region, Date) and
        /// the record to edit, then the popup at its route; returns once the record is loaded.
        /// </summary>
        private IRenderedComponent<QuickFunctions> Open(aeQueryRecord query = null)
        {
            var table = new aeTable(engine);
            table.addColumn(new[] { "apple", "pear" }, "Name");
            table.addColumn(new double?[] { 3, 1 }, "Sales");
            table.addColumn(new[] { "north", "south" }, "Region");
            // The second date is null, and it comes out as an empty last cell in the written file.
            table.addColumn(new DateTime?[] { new DateTime(2024, 1, 2), null }, "Date");
            engine.Tables["ᴁ Current Table"] = table;
            // Without a given record, a fresh one named "query" is edited; it has no blocks, file
            // path or status.
            record = engine.Aey8vq = query ?? new aeQueryRecord() { Name = "query" };
            // Opened through the engine before rendering, so the popup's entry in
            // aeCore.OpenPopups exists when the page looks it up. Closing removes that entry, as
            // the check that OpenPopups is empty after OK shows.
            closed = engine.AeKjy("/quickfunctions", null, 700, 800, opener);
            var page = RenderAt<QuickFunctions>("/quickfunctions");
            // Loading is done once the filter column select shows the first column's label and the
            // spinner is gone.
            page.WaitForAssertion(() =>
            {
                Assert.Equal("A (Name)", Section(page, "Filter").QuerySelector("select").GetAttribute("value"));
                Assert.DoesNotContain("spinner-border", page.Markup);
            });
            return page;
        }

        private static IElement Section(IRenderedComponent<QuickFunctions> page, string header)
        {
            // Matches the header text exactly; an unknown header makes First throw.
            return page.FindAll(".e-acrdn-item").First(item => item.QuerySelector(".e-acrdn-header").TextContent == header);
        }

        /// <summary>
        /// The first option is skipped, so only the real choices are compared.
        /// </summary>
        private static string[] Options(IElement select) => select.QuerySelectorAll("option").Skip(1).Select(option => option.TextContent).ToArray();

        private static string[] Items(IElement list) => list.QuerySelectorAll("li").Select(item => item.TextContent).ToArray();

        private static Task Act(IElement element, object value = null)
        {
            // A null value means a click. Any other value, including false or an empty string, is
            // sent as a change event carrying it.
            return value == null ? element.ClickAsync(new MouseEventArgs()) : element.ChangeAsync(new ChangeEventArgs() { Value = value });
        }

        /// <summary>
        /// The first text box of the section takes the folder and the third takes the file name;
        /// without a name, OK keeps the popup open.
        /// </summary>
        private async Task Ok(IRenderedComponent<QuickFunctions> page, string file = "out.txt")
        {
            await Act(Section(page, "Write to Text File").QuerySelectorAll("input.e-textbox")[0], Folder);
            await Act(Section(page, "Write to Text File").QuerySelectorAll("input.e-textbox")[2], file);
            await Act(page.FindAll("button").First(button => button.TextContent == "OK"));
        }

        /// <summary>
        /// Splits a block stored in the Aeygw form back into its lines.
        /// </summary>
        private static List<string> Lines(string block) => aeCore.Ae4wG3w(block);

        [Fact]
        public void OpensWithTheRecordsBlocksAndEverySectionsListsFromTheWorkingTable()
        {
            var page = Open(new aeQueryRecord()
            {
                Filter = aeCore.Aeygw(new List<string>() { "FUNCTION " + g[235], g[810], g[808] + "stored rule", g[726] }),
                Arrange = aeCore.Aeygw(new List<string>() { "FUNCTION " + g[804], g[778], g[791] + "Sales", g[725] }),
            });

            // Each label is the column's letter followed by its header; for example, the third
            // column shows as "C (Region)".
            string[] labels = { "A (Name)", "B (Sales)", "C (Region)", "D (Date)" };
            // The pivot list offers header names and "(none)", not letter labels.
            Assert.Equal(new[] { "(none)", "Name", "Sales", "Region", "Date" }, Options(Section(page, "Pivot").QuerySelector("select")));
            var filter = Section(page, "Filter");
            Assert.Equal(labels, Options(filter.QuerySelectorAll("select")[0]));
            Assert.NotEmpty(Options(filter.QuerySelectorAll("select")[1]));
            // The filter block's one rule line shows as the single list item.
            Assert.EndsWith("stored rule", Assert.Single(Items(filter.QuerySelector("ul"))));
            Assert.True(filter.QuerySelector("input[value='" + g[812] + "']").HasAttribute("checked"));
            Assert.Equal(labels, Options(Section(page, "Sort / Count").QuerySelector("select")));
            var arrange = Section(page, "Arrange");
            // The arrange choice aeCore.g[790] is ticked from the stored block, and its list holds
            // the stored Sales line.
            Assert.True(arrange.QuerySelector("input[value='" + g[790] + "']").HasAttribute("checked"));
            Assert.EndsWith("Sales", Assert.Single(Items(arrange.QuerySelector("ul"))));
        }

        [Fact]
        public async Task PivotKeepsTheOtherTextColumnsDeletesTheSelectedOneAndBuildsItsBlock()
        {
            var page = Open();
            await Act(Section(page, "Pivot").QuerySelector("select"), "Region");
            // With Region chosen as the pivot, the list keeps Name and Date and leaves out Region
            // itself and Sales.
            page.WaitForAssertion(() => Assert.Equal(new[] { "Name", "Date" }, Items(Section(page, "Pivot").QuerySelector("ul"))));

            // Selects Date, the second item, so delete removes it and leaves Name.
            await Act(Section(page, "Pivot").QuerySelectorAll("li")[1]);
            await Act(Section(page, "Pivot").QuerySelector("button[title=delete]"));
            Assert.Equal(new[] { "Name" }, Items(Section(page, "Pivot").QuerySelector("ul")));

            await Ok(page);
            var pivot = Lines(record.Pivot);
            // Seven lines: a FUNCTION header ending in the pivot column, aeCore.g[778], one
            // aeCore.g[779] line per kept column, the lines for Region, Sales and aeCore.g[783],
            // and aeCore.g[724] last.
            Assert.Equal(7, pivot.Count);
            Assert.StartsWith("FUNCTION " + g[784], pivot[0]);
            Assert.EndsWith("Region", pivot[0]);
            Assert.Equal(new[] { g[778], g[779] + "Name" }, pivot.GetRange(1, 2));
            Assert.True(pivot[3].StartsWith(g[781]) && pivot[3].EndsWith("Region") && pivot[4].StartsWith(g[782]) && pivot[4].EndsWith("Sales") && pivot[5].StartsWith(g[783]));
            Assert.Equal(g[724], pivot[6]);
        }

        [Fact]
        public async Task SwitchingThePivotToLettersKeepsItsColumns()
        {
            var page = Open();
            await Act(Section(page, "Pivot").QuerySelector("select"), "Region");
            await Act(Section(page, "Pivot").QuerySelector("input.e-checkbox"), false);
            // Unticking the checkbox relabels the kept columns by letter. Date stays "D (Date)",
            // so the letter follows the column's place in the table, not in the list.
            page.WaitForAssertion(() => Assert.Equal(new[] { "A (Name)", "D (Date)" }, Items(Section(page, "Pivot").QuerySelector("ul"))));
        }

        [Fact]
        public async Task EachArrangeChoiceBuildsItsBlock()
        {
            string[] headers = { "Name", "Sales", "Region", "Date" };
            // One check per arrange choice. The aeCore.g[787] choice stores an empty block, and
            // the aeCore.g[803] block has no FUNCTION header. The aeCore.g[789] line is compared
            // by its prefix only.
            var expected = new Dictionary<string, Action<List<string>>>()
            {
                [g[787]] = lines => Assert.Empty(lines),
                [g[790]] = lines =>
                {
                    Assert.Equal(new[] { "FUNCTION " + g[804], g[778] }, lines.Take(2));
                    Assert.All(lines.Skip(2).Take(4).Zip(headers), pair => Assert.True(pair.First.StartsWith(g[791]) && pair.First.EndsWith(pair.Second)));
                    Assert.Equal(g[725], lines[6]);
                },
                [g[788]] = lines => Assert.Equal(new[] { "FUNCTION " + g[805], g[776], g[789], g[725] }, lines.Select(line => line.StartsWith(g[789]) ? g[789] : line)),
                [g[793]] = lines => Assert.Equal(new[] { "FUNCTION " + g[806], g[792], g[794], g[725] }, lines),
                [g[803]] = lines => Assert.Equal(new[] { g[802], g[725] }, lines),
            };
            foreach (var choice in expected)
            {
                // A new popup and record for each choice, so no choice sees another's state.
                var page = Open();
                await Act(Section(page, "Arrange").QuerySelector("input[value='" + choice.Key + "']"), choice.Key);
                await Ok(page);
                choice.Value(Lines(record.Arrange));
                // Waiting for the close and disposing the page lets the next Open start from an
                // empty renderer.
                await closed;
                await DisposeComponentsAsync();
            }
        }

        [Fact]
        public async Task ArrangeDeleteRemovesTheSelectedColumnsAndResetBringsThemBack()
        {
            var page = Open();
            // The aeCore.g[790] choice lists all four columns.
            await Act(Section(page, "Arrange").QuerySelector("input[value='" + g[790] + "']"), g[790]);
            // Selects Sales and Date, the second and fourth items; delete removes both and leaves
            // Name and Region in order.
            await Act(Section(page, "Arrange").QuerySelectorAll("li")[1]);
            await Act(Section(page, "Arrange").QuerySelectorAll("li")[3]);
            await Act(Section(page, "Arrange").QuerySelector("button[title=delete]"));
            page.WaitForAssertion(() => Assert.Equal(2, Items(Section(page, "Arrange").QuerySelector("ul")).Length));
            Assert.EndsWith("Name", Items(Section(page, "Arrange").QuerySelector("ul"))[0]);
            Assert.EndsWith("Region", Items(Section(page, "Arrange").QuerySelector("ul"))[1]);

            // Reset restores all four columns after the delete.
            await Act(Section(page, "Arrange").QuerySelector("button[title=reset]"));
            page.WaitForAssertion(() => Assert.Equal(4, Items(Section(page, "Arrange").QuerySelector("ul")).Length));
        }

        [Fact]
        public async Task FilterAddsRulesKeepsOrRemovesAndDeletesTheSelectedRule()
        {
            var page = Open();
            var filter = Section(page, "Filter");
            // The first real criteria option; the same text is used to build the expected rule.
            string criteria = Options(filter.QuerySelectorAll("select")[1])[1];
            await Act(filter.QuerySelectorAll("select")[1], criteria);
            // Adds two rules on the Name column, with values 5 and 7.
            foreach (string value in new[] { "5", "7" })
            {
                await Act(Section(page, "Filter").QuerySelector("input.e-textbox"), value);
                await Act(Section(page, "Filter").QuerySelectorAll("button").First(button => button.TextContent == "Add"));
            }
            // A rule is the column label, criteria, value and aeCore.g[131], joined by
            // aeCore.AeQ6kyj. The second rule also carries aeCore.g[347] in front.
            string rule = "A (Name)" + aeCore.AeQ6kyj + criteria + aeCore.AeQ6kyj + "7" + aeCore.AeQ6kyj + g[131];
            var rules = Items(Section(page, "Filter").QuerySelector("ul"));
            Assert.Equal(2, rules.Length);
            Assert.EndsWith(g[347] + rule, rules[1]);

            await Act(Section(page, "Filter").QuerySelector("input[value='" + g[812] + "']"), g[812]);
            // Switching to aeCore.g[812] and deleting the first rule keeps the second one with its
            // aeCore.g[347] prefix.
            await Act(Section(page, "Filter").QuerySelectorAll("li")[0]);
            await Act(Section(page, "Filter").QuerySelector("button[title=delete]"));
            Assert.EndsWith(g[347] + rule, Assert.Single(Items(Section(page, "Filter").QuerySelector("ul"))));

            await Ok(page);
            var block = Lines(record.Filter);
            // The stored filter block is the header, aeCore.g[810], one aeCore.g[808] line for the
            // remaining rule and aeCore.g[726].
            Assert.Equal(new[] { "FUNCTION " + g[235], g[810] }, block.Take(2));
            Assert.True(block[2].StartsWith(g[808]) && block[2].EndsWith(g[347] + rule));
            Assert.Equal(new[] { g[726] }, block.Skip(3));
        }

        [Fact]
        public async Task SortSwitchesToNamesDeletesItsRulesAndCountBuildsItsBlock()
        {
            var page = Open(new aeQueryRecord() { Sort = aeCore.Aeygw(new List<string>() { "FUNCTION " + g[236], g[814] + "stored", g[727] }) });
            await Act(Section(page, "Sort / Count").QuerySelector("select"), "C (Region)");
            // Ticking the checkbox switches the options to plain header names and maps the
            // selection from "C (Region)" to "Region".
            await Act(Section(page, "Sort / Count").QuerySelector("input.e-checkbox"), true);
            Assert.Equal(new[] { "Name", "Sales", "Region", "Date" }, Options(Section(page, "Sort / Count").QuerySelector("select")));
            Assert.Equal("Region", Section(page, "Sort / Count").QuerySelector("select").GetAttribute("value"));

            // The stored sort rule shows as the only item; deleting it leaves none.
            Assert.Single(Items(Section(page, "Sort / Count").QuerySelector("ul")));
            await Act(Section(page, "Sort / Count").QuerySelector("button[title=delete]"));
            Assert.Empty(Items(Section(page, "Sort / Count").QuerySelector("ul")));
            await Act(Section(page, "Sort / Count").QuerySelector("input.e-textbox"), "10");

            await Ok(page);
            // With no sort rules left, the record's Sort is the empty string, not null.
            Assert.Equal("", record.Sort);
            // A count of 10 gives a Top block with the count in its first and fourth lines.
            Assert.Equal(new[] { g[817] + "10", g[818], g[819], g[816] + "10", g[728] }, Lines(record.Top));
        }

        [Fact]
        public async Task WriteToTextFileTakesTheChosenFolderAndOkWritesTheFileAndStoresTheRecord()
        {
            var page = Open();
            Click(page, "Browse...");
            // Browse opens the path chooser, and the chosen folder fills the first text box.
            var chooser = Popup("/choosepath");
            chooser.Result = new List<string>() { Folder };
            await chooser.CloseDialogAsync();
            page.WaitForAssertion(() => Assert.Equal(Folder, Section(page, "Write to Text File").QuerySelector("input.e-textbox").GetAttribute("value")));
            await Act(Section(page, "Write to Text File").QuerySelector("select"), g[326]);
            await Act(Section(page, "Write to Text File").QuerySelectorAll("input.e-textbox")[2], "out.txt");
            // The page previews the name the file will get.
            Assert.Contains("Example file name: out.txt", page.Markup);

            await Act(page.FindAll("button").First(button => button.TextContent == "OK"));
            await closed;
            string file = Path.Combine(Folder, "out.txt");
            // Tab-separated text with a header row. The numbers 3 and 1 are written without
            // decimals, the date as 2024-01-02 and the null date as an empty cell.
            Assert.Equal(new[] { "Name\tSales\tRegion\tDate", "apple\t3\tnorth\t2024-01-02", "pear\t1\tsouth\t" }, File.ReadAllLines(file));
            Assert.Equal(file, record.AeQvWB);
            Assert.EndsWith("out.txt", record.FilePath);
            Assert.Equal(new[] { "FUNCTION " + g[825] + "out.txt", g[730] + Folder, g[822], g[731] + "out.txt", g[826], g[729] }, Lines(record.WriteToTextFile));
            // OK leaves Status null, stamps LastRun with the current time and closes the popup.
            Assert.Null(record.Status);
            Assert.True(record.LastRun > DateTime.Now.AddMinutes(-1));
            Assert.Empty(aeCore.OpenPopups);
        }

        [Fact]
        public void OkWithoutAFileNameStaysOpen()
        {
            var page = Open();
            Click(page, "OK");
            // Without a file name, OK puts aeCore.g[824] in the header and leaves both the popup
            // and the record unchanged.
            page.WaitForAssertion(() => Assert.Contains(g[824], page.Find(".aewiz-header").TextContent));
            Assert.False(closed.IsCompleted);
            Assert.Null(record.WriteToTextFile);
        }

        [Fact]
        public async Task OkAsksBeforeOverwritingAnotherSavedQuerysFile()
        {
            var page = Open();
            // A first query writes out.txt and is stored, so the second one targets a file that
            // another saved query owns.
            await Ok(page);
            await closed;
            await aeCore.Ae0q6bv5g.DatabaseService.Ae9y5q9q(record);
            await DisposeComponentsAsync();

            var dialogs = Render<SfDialogProvider>();
            page = Open();
            var ok = Ok(page);
            // Declining the overwrite question keeps the popup open and clears the new record's
            // FilePath.
            dialogs.WaitForAssertion(() => dialogs.Find("button.e-dlg-cancel").Click());
            await ok;
            Assert.False(closed.IsCompleted);
            Assert.Null(record.FilePath);

            var again = Ok(page);
            // Confirming closes the popup and keeps out.txt as the file path.
            dialogs.WaitForAssertion(() => dialogs.Find("button.e-dlg-ok").Click());
            await again;
            await closed;
            Assert.EndsWith("out.txt", record.FilePath);
        }

        [Fact]
        public async Task RefreshRunsTheBlocksOnAFreshCopyOfTheSourceAndShowsItOrTheEnginesError()
        {
            // The list page is rendered too, so the sheet preview that Refresh updates can be
            // read.
            var main = RenderAt<QueryPage>("/query");
            var page = Open();
            var other = new aeTable(engine);
            other.addColumn(new[] { "x" }, "Other");
            // Replaces the working table after the popup opened; Refresh must ignore this table.
            engine.Tables["ᴁ Current Table"] = other;
            await engine.AeJWW(new CancellationTokenSource());
            main.WaitForAssertion(() => Assert.Contains("Other", main.Markup));

            await Act(page.Find("button[title=refresh]"));
            var current = engine.Tables["ᴁ Current Table"];
            // Refresh runs on a new copy of the table the popup opened with, so the four original
            // headers come back, and the list page's sheet shows them instead of "Other".
            Assert.Equal(new[] { "Name", "Sales", "Region", "Date" }, current.Headers.Values);
            main.WaitForAssertion(() => Assert.Contains("sheetgrid", main.Markup));
            string sheet = main.Markup.Substring(main.Markup.IndexOf("sheetgrid"));
            Assert.Contains("Region", sheet);
            Assert.DoesNotContain("Other", sheet);

            await Act(Section(page, "Arrange").QuerySelector("input[value='" + g[790] + "']"), g[790]);
            // Cancelling the popup's own source makes the next Refresh fail. The status then reads
            // aeCore.g[807] plus aeCore.g[0], styled with aeCore.g[649].
            aeCore.OpenPopups["/quickfunctions"].Ae5j2z8g8j.Cancel();
            await Act(page.Find("button[title=refresh]"));
            var status = page.Find(".aewiz-header div:nth-child(2)");
            Assert.Equal(g[807] + g[0], status.TextContent);
            Assert.EndsWith(g[649], status.GetAttribute("style"));
        }

        [Fact]
        public async Task HelpAndDateCodesOpenTheirAddressesAndCancelStoresTheCancelStatus()
        {
            var page = Open();
            await Act(page.FindAll("button").First(button => button.TextContent == "Help"));
            await Act(page.FindAll("button").First(button => button.TextContent == "See Codes"));
            // Both addresses are recorded in click order, built from aeCore.g[759] and
            // aeCore.g[775] plus aeCore.AeqbVb.
            Assert.Equal(new[] { "https://help.docs-portal.example/function/" + g[759] + aeCore.AeqbVb, "https://help.docs-portal.example/function/" + g[775] + aeCore.AeqbVb }, Opened);

            await Act(page.FindAll("button").First(button => button.TextContent == "Cancel"));
            await closed;
            // Cancel closes the popup, stores aeCore.g[0] as Status and writes no text file block.
            Assert.Equal(g[0], record.Status);
            Assert.Null(record.WriteToTextFile);
        }
    }
}
