/*
 * Drives the GA4Reports wizard page through bUnit as a user would, checking both the form it fills
 * from a saved script and the lines it writes back on OK. Open starts Engine.AeKjy and keeps its
 * task in opened, renders the page at the same id, and waits until pane 8's list is filled. Every
 * later action goes through Do, which first waits until no spinner shows, because a press on a
 * busy page is dropped. The constructor empties the Connector state reached through the type, so
 * fields, mappings and accounts do not carry over between tests. Line builds setting lines as the
 * wizard reads them, and Written builds the prefixed lines OK returns.
 */
using AngleSharp.Dom;
using Bunit;
using PririTia.belveVia;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Xunit;

namespace PririTia.Tests
{
    public class GA4ReportsTests : PageTest
    {
        /// <summary>
        /// Completes with the lines the wizard returns, and stays incomplete while OK is refused.
        /// It yields null after Cancel.
        /// </summary>
        private Task<List<string>> opened;
        private IRenderedComponent<GA4Reports> page;
        // The opener's source: cancelled at the end, so that no popup or page work outlives the test.
        private readonly CancellationTokenSource opener = new CancellationTokenSource();

        public GA4ReportsTests()
        {
            // These members are reached through the type, not through an instance, so the state is
            // shared by every test and must be cleared before each one.
            Connector.Mappings.Clear();
            Connector.Metadata.Clear();
            Connector.LoadedProperty = null;
            Connector.AccountCache.Clear();
            Connector.Current.accounts.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            opener.Cancel();
            base.Dispose(disposing);
        }

        /// <summary>A line of a saved script as the wizard reads it: the setting's name, '=' and its value.</summary>
        private static string Line(int setting, string value = "") => aeCore.Ae9jJqV + aeCore.g[setting] + "=" + value;

        /// <summary>A line as OK writes it: its hidden prefix and the value.</summary>
        private static string Written(int prefix, string value = "") => aeCore.g[prefix] + value;

        /// <summary>Opens the wizard as the engine does, with the saved script, and waits until it is filled.</summary>
        private void Open(params string[] script)
        {
            // The page below is rendered at this same id, so it is the wizard whose result this
            // task waits on.
            opened = new Engine().AeKjy(aeCore.Ae0q6bv5g.Ae1v7kY[0].Id, script.ToList(), 900, 900, opener);
            page = RenderAt<GA4Reports>(aeCore.Ae0q6bv5g.Ae1v7kY[0].Id);
            // A filled list in pane 8 marks the page's load as done before any assertion or
            // action.
            page.WaitForAssertion(() => Assert.NotEmpty(Pane(8).QuerySelectorAll("li")));
            Idle();
        }

        /// <summary>A saved login account, and the fields of a property as if its metadata were loaded.</summary>
        private static async Task WithAccountAndFields()
        {
            // Saved under *shop with a token and an e-mail entry; the refresh test reads its
            // sign-in hint from that entry.
            await GoogleAccountStore.SaveTokensAsync("*shop", new Dictionary<string, string>() { { aeCore.g[377], "token" }, { aeCore.g[8], "shop@example.com" } });
            Connector.Metadata.Add("country", new MetadataField("country", "Country", null, aeCore.g[580], "Geo", null));
            Connector.Metadata.Add("city", new MetadataField("city", "City", null, aeCore.g[580], "Geo", null));
            Connector.Metadata.Add("sessions", new MetadataField("sessions", "Sessions", null, "metric", "Traffic", null));
            // With LoadedProperty set to the entry at 258, the three fields added above are the
            // ones the pickers offer.
            Connector.LoadedProperty = aeCore.g[258];
        }

        /// <summary>Waits until the action running is done: a press while the page is busy is dropped.</summary>
        private void Idle() => page.WaitForAssertion(() => Assert.Empty(page.FindAll(".spinner-border")), TimeSpan.FromSeconds(5));

        /// <summary>Does what a person does in the pane and waits until the page has handled it.</summary>
        private async Task Do(int pane, Func<IElement, IElement> find, Func<IElement, Task> action)
        {
            // The element is looked up only after the wait, since a re-render during the busy
            // spell may replace it.
            Idle();
            await action(find(Pane(pane)));
        }

        /// <summary>
        /// The second div of the header holds the status text the tests compare against.
        /// </summary>
        private string Status() => page.FindAll(".aewiz-header div")[1].TextContent;

        /// <summary>
        /// Panes are the accordion contents in page order, counted from 0.
        /// </summary>
        private IElement Pane(int index) => page.FindAll(".e-acrdn-content")[index];

        private static string[] Items(IElement list) => list.QuerySelectorAll("li.e-list-item").Select(item => item.TextContent).ToArray();

        private static IElement[] Boxes(IElement pane) => pane.QuerySelectorAll("input.e-textbox").ToArray();

        private static string[] Texts(IElement pane) => Boxes(pane).Select(box => box.GetAttribute("value")).ToArray();

        /// <summary>
        /// Gives the text of each ticked input's parent, which is its label.
        /// </summary>
        private static string[] Checked(IElement pane) => pane.QuerySelectorAll("input:checked").Select(box => box.ParentElement.TextContent).ToArray();

        /// <summary>
        /// Takes the first label whose whole text equals the given one, and throws if there is
        /// none.
        /// </summary>
        private static IElement Labelled(IElement pane, string label) => pane.QuerySelectorAll("label").First(l => l.TextContent == label).QuerySelector("input");

        /// <summary>
        /// Null when no option carries the selected attribute.
        /// </summary>
        private static string Chosen(IElement select) => select.QuerySelector("option[selected]")?.TextContent;

        /// <summary>
        /// Matches by text or by title, so icon buttons are pressed by their title. nth picks among
        /// equal buttons: in pane 2, delete 0 serves the dimension list and delete 1 the metric
        /// list.
        /// </summary>
        private Task Press(int pane, string text, int nth = 0) => Do(pane, p => p.QuerySelectorAll("button").Where(button => button.TextContent == text || button.GetAttribute("title") == text).ElementAt(nth), button => button.ClickAsync(new MouseEventArgs()));

        /// <summary>
        /// list counts the ul elements of the pane, and the item must match its whole text.
        /// </summary>
        private Task Pick(int pane, int list, string text) => Do(pane, p => p.QuerySelectorAll("ul")[list].QuerySelectorAll("li.e-list-item").First(item => item.TextContent == text), item => item.ClickAsync(new MouseEventArgs()));

        /// <summary>
        /// box counts only the text boxes of the pane, in page order.
        /// </summary>
        private Task Type(int pane, int box, string text) => Do(pane, p => Boxes(p)[box], input => input.ChangeAsync(new ChangeEventArgs { Value = text }));

        private Task Choose(int pane, int select, string value) => Do(pane, p => p.QuerySelectorAll("select")[select], input => input.ChangeAsync(new ChangeEventArgs { Value = value }));

        private Task Date(int pane, int picker, string value) => Do(pane, p => p.QuerySelectorAll("input.e-datetimepicker")[picker], input => input.ChangeAsync(new ChangeEventArgs { Value = value }));

        /// <summary>
        /// Always sends true as the change value; no helper sends false.
        /// </summary>
        private Task Tick(int pane, string label) => Do(pane, p => Labelled(p, label), input => input.ChangeAsync(new ChangeEventArgs { Value = true }));

        /// <summary>
        /// The finder ignores the pane it is given and searches the footer, but Do still waits for
        /// idle first.
        /// </summary>
        private Task Ok() => Do(0, pane => page.FindAll(".aewiz-footer button").First(button => button.TextContent == "OK"), button => button.ClickAsync(new MouseEventArgs()));

        /// <summary>
        /// A script that sets something in every pane; the opening test checks where each line
        /// lands, and the OK test checks the lines written back.
        /// </summary>
        private static readonly string[] Script =
        {
            Line(959, "notes"), Line(440, "shop"), Line(444, "123.456"), Line(445, aeCore.g[98]),
            Line(451, "country,city"), Line(450, "sessions"), Line(99, "2024-01-02"), Line(124, "7"), Line(125, aeCore.g[127]),
            Line(499), Line(502), Line(456, "country x DE"), Line(457, "sessions y 5"), Line(458, "rule"),
            Line(460, "100"), Line(461, aeCore.g[98]), Line(463, aeCore.g[98]),
        };

        /// <summary>Account, property and metric: all a script needs besides its dates.</summary>
        private static readonly string[] Complete = { Line(440, "shop"), Line(444, "1"), Line(445, aeCore.g[98]), Line(450, "sessions") };

        [Fact]
        public void OpeningWithASavedScriptFillsTheForm()
        {
            // Panes read as follows: 0 account and property, 2 dimensions and metrics, 3 dates, 4
            // comparison, 5 filters, 6 sort, 7 output options.
            Open(Script);

            Assert.Equal(new[] { "shop", "123.456" }, Texts(Pane(0)));
            Assert.Equal(new[] { "country", "city" }, Items(Pane(2).QuerySelectorAll("ul")[0]));
            Assert.Equal(new[] { "sessions" }, Items(Pane(2).QuerySelectorAll("ul")[1]));
            var dates = Pane(3);
            Assert.Equal(new[] { "Start", "Start on", "Duration", "End of" }, Checked(dates));
            Assert.Equal("2024-01-02", dates.QuerySelector("input.e-datetimepicker").GetAttribute("value"));
            Assert.Equal("7", Texts(dates)[1]);
            Assert.Equal(aeCore.g[127], Chosen(dates.QuerySelectorAll("select")[2]));
            Assert.Equal(new[] { "Previous Period", "Difference" }, Checked(Pane(4)));
            Assert.Equal(new[] { "country x DE" }, Items(Pane(5).QuerySelectorAll("ul")[0]));
            Assert.Equal(new[] { "sessions y 5" }, Items(Pane(5).QuerySelectorAll("ul")[1]));
            Assert.Equal(new[] { "rule" }, Items(Pane(6)));
            Assert.Equal("100", Texts(Pane(6))[0]);
            Assert.Equal(new[] { "String/Number", "Seconds", "Exclude" }, Checked(Pane(7)));
            Assert.Equal("notes", page.Find(".aewiz-footer input").GetAttribute("value"));
        }

        [Fact]
        public async Task OpeningWithNoScriptSetsTheDefaults()
        {
            // One saved account, so the account selector has an entry to preselect.
            await GoogleAccountStore.SaveTokensAsync("*shop", new Dictionary<string, string>() { { aeCore.g[377], "token" } });
            Open();

            // The first accordion item opens expanded.
            Assert.Equal("true", page.Find(".e-acrdn-header").GetAttribute("aria-expanded"));
            Assert.Equal("*shop", Chosen(Pane(0).QuerySelector("select")));
            // The first account's properties are asked for; Google is out of reach.
            Assert.StartsWith("!Exception", Status());
            var dates = Pane(3);
            // With no script, the first tab of the dates pane is selected.
            Assert.Equal("true", dates.QuerySelector(".e-tab-header button").GetAttribute("aria-selected"));
            Assert.Equal(aeCore.g[1152], Chosen(dates.QuerySelector("select")));
            Assert.Equal(new[] { "No Comparison" }, Checked(Pane(4)));
            Assert.Equal(aeCore.g[258], Texts(Pane(6))[0]);
            Assert.Equal(new[] { "Excel Date", "Seconds", "Include System Generated" }, Checked(Pane(7)));
        }

        [Fact]
        public async Task AddRunsTheSignInUntilCancelLoginEndsIt()
        {
            Open();
            // Not awaited yet: the press stays pending while the sign-in runs and only ends after
            // Cancel Login.
            var adding = Press(0, "add");
            page.WaitForAssertion(() => Assert.Single(Opened));
            // Step 1: the sign-in address in the box, and no OK or Cancel in the footer.
            page.WaitForAssertion(() => Assert.Equal(Opened[0], page.Find("fieldset input").GetAttribute("value")));
            Assert.Equal(new[] { "Help" }, page.FindAll(".aewiz-footer button").Select(button => button.TextContent));

            // Cancel Login ends the pending press, sets the status to the entry at 0 and brings
            // back the three footer buttons, and no account is stored.
            Click(page, "Cancel Login");
            await adding.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(aeCore.g[0], Status());
            Assert.Equal(3, page.FindAll(".aewiz-footer button").Count);
            Assert.Empty(await GoogleAccountStore.GetAccountsAsync());
        }

        [Fact]
        public async Task RefreshSignsInWithTheStoredHintAndShowsTheRedirectError()
        {
            await WithAccountAndFields();
            Open();
            // Left pending like the add press, until the redirect below answers the sign-in.
            var refreshing = Press(0, "refresh");
            page.WaitForAssertion(() => Assert.Single(Opened));
            // The address ends with the stored e-mail entry as hint, with its '@' escaped.
            Assert.EndsWith(aeCore.g[981] + "shop%40example.com", Opened[0]);

            // Google's answer is an error in the redirect to the loopback listener.
            await new HttpClient().GetAsync(aeCore.AeVb0w() + "?" + Uri.EscapeDataString(aeCore.g[392]) + "=denied");
            // The press ends once the listener gets the error, and the status shows the error
            // value after '!'.
            await refreshing.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal("!denied ", Status());
        }

        [Fact]
        public async Task SavedAccountsAreListedPickedWithGooglesErrorAndDeleted()
        {
            await WithAccountAndFields();
            // An expired token with no code to refresh it: no token to ask Google with.
            await GoogleAccountStore.SaveTokensAsync("blog", new Dictionary<string, string>() { { aeCore.g[377], "token" }, { aeCore.g[378], "expired" } });
            Open();
            // Only the enabled options count, and the two accounts appear as saved.
            Assert.Equal(new[] { "*shop", "blog" }, Pane(0).QuerySelectorAll("select")[0].QuerySelectorAll("option:not([disabled])").Select(option => option.TextContent));

            // Picking blog sets the status to the entry at 443, AeQ6kyj and the account name.
            await Choose(0, 0, "blog");
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[443] + aeCore.AeQ6kyj + "blog", Status()));

            // Delete removes the chosen blog account from both the selector and the store.
            await Press(0, "delete");
            page.WaitForAssertion(() => Assert.Single(Pane(0).QuerySelectorAll("select")[0].QuerySelectorAll("option:not([disabled])")));
            Assert.Equal(new[] { "*shop" }, await GoogleAccountStore.GetAccountsAsync());
        }

        [Fact]
        public async Task TypedAccountAndPropertyAreTakenByOk()
        {
            Open(Line(450, "sessions"), Line(464, aeCore.g[1146]));
            await Type(0, 0, "typed");
            // A typed account name gives the same status as a picked one.
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[443] + aeCore.AeQ6kyj + "typed", Status()));
            await Type(0, 1, "11.22");
            await Ok();

            var script = await opened.WaitAsync(TimeSpan.FromSeconds(5));
            // Skip(1) passes the first written line. The next four are the account and property
            // pairs, each a bare prefix line followed by a prefixed value.
            Assert.Equal(new[] { Written(967), Written(968, "typed"), Written(1007), Written(1008, "11.22") }, script.Skip(1).Take(4));
        }

        [Fact]
        public async Task DimensionsAndMetricsAreAddedFromTheirPickersAndRemoved()
        {
            await WithAccountAndFields();
            Open();
            // Select 0 adds a dimension and select 1 a metric; the selects take field ids, while
            // the lists show display names.
            await Choose(2, 0, "country");
            await Choose(2, 0, "city");
            await Choose(2, 1, "sessions");
            Idle();
            Assert.Equal(new[] { "Country", "City" }, Items(Pane(2).QuerySelectorAll("ul")[0]));
            Assert.Equal(new[] { "Sessions" }, Items(Pane(2).QuerySelectorAll("ul")[1]));

            await Pick(2, 0, "Country");
            await Press(2, "delete", 0);
            await Pick(2, 1, "Sessions");
            await Press(2, "delete", 1);
            Idle();
            Assert.Equal(new[] { "City" }, Items(Pane(2).QuerySelectorAll("ul")[0]));
            Assert.Empty(Items(Pane(2).QuerySelectorAll("ul")[1]));
            // The sort columns follow the chosen fields.
            Assert.Equal(new[] { "city" }, Pane(6).QuerySelectorAll("select")[0].QuerySelectorAll("option:not([disabled])").Select(option => option.GetAttribute("value")));
        }

        [Fact]
        public async Task FieldsOfTheSameCategoryAndNameAreBothListed()
        {
            await WithAccountAndFields();
            // Same category and display name as country, but a different id.
            Connector.Metadata.Add("countryId", new MetadataField("countryId", "Country", null, aeCore.g[580], "Geo", null));
            Open();
            // Both fields named Country stay in the picker, told apart by their ids.
            Assert.Equal(new[] { "city", "country", "countryId" }, Pane(2).QuerySelectorAll("select")[0].QuerySelectorAll("option:not([disabled])").Select(option => option.GetAttribute("value")));
        }

        [Fact]
        public async Task CalculatedMetricsAreAddedWithTheLookupAndDeleted()
        {
            await WithAccountAndFields();
            Open();
            // Box 0 takes the name and box 1 the formula, and choosing a field appends its id to
            // the formula, so the result is sessions/sessions.
            await Type(8, 0, "per user");
            await Type(8, 1, "sessions/");
            await Choose(8, 0, "sessions");
            await Press(8, "Add");
            Idle();
            // The mapping is stored under the typed name, and the list shows the name, AeQ6kyj and
            // the formula.
            Assert.Equal("sessions/sessions", Connector.Mappings["per user"]);
            Assert.Contains("per user" + aeCore.AeQ6kyj + "sessions/sessions", Items(Pane(8)));

            await Pick(8, 0, "per user" + aeCore.AeQ6kyj + "sessions/sessions");
            await Press(8, "delete");
            Idle();
            Assert.False(Connector.Mappings.ContainsKey("per user"));
            // Six entries remain once the added one is gone.
            Assert.Equal(6, Items(Pane(8)).Length);
        }

        [Fact]
        public async Task ACalculatedMetricUnderATakenNameIsNotListedAndLaterOnesAreTaken()
        {
            await WithAccountAndFields();
            Open();
            // Each pass types a name and a formula and presses Add; the second pass reuses the
            // name per user.
            foreach (var (name, formula) in new[] { ("per user", "sessions/2"), ("per user", "sessions/3"), ("other", "sessions/4") })
            {
                await Type(8, 0, name);
                await Type(8, 1, formula);
                await Press(8, "Add");
            }
            Idle();
            // The second per user is not listed.
            Assert.DoesNotContain("per user" + aeCore.AeQ6kyj + "sessions/3", Items(Pane(8)));
            // A later name that is not taken is still stored after the refused one.
            Assert.Equal("sessions/4", Connector.Mappings["other"]);
        }

        [Fact]
        public async Task APresetPreselectsItsFieldsAndDates()
        {
            Open();
            // The preset is picked from the first list of pane 1.
            await Pick(1, 0, aeCore.g[1048]);

            // The dimension list fills with the preset's entry, so the wait covers the preset
            // being applied.
            page.WaitForAssertion(() => Assert.Equal(new[] { aeCore.g[1087] }, Items(Pane(2).QuerySelectorAll("ul")[0])));
            Idle();
            Assert.Equal(new[] { aeCore.g[1088] }, Items(Pane(2).QuerySelectorAll("ul")[1]));
            // The third accordion item, the dates pane, is opened by the preset.
            Assert.Contains("e-expanded", page.FindAll(".e-acrdn-item")[2].ClassName);
            Assert.Equal(new[] { "Start on", "Duration", "End", "End of" }, Checked(Pane(3)));
            Assert.Equal(aeCore.g[940], Texts(Pane(3))[1]);
        }

        [Fact]
        public async Task DatesAndACustomComparisonAreWrittenAsChosen()
        {
            Open(Complete);
            // Switches the dates pane to its custom range tab.
            await Press(3, "Date Range");
            await Date(3, 0, "2024-03-01");
            await Tick(3, "Start");
            await Type(3, 1, "14");
            await Choose(3, 2, aeCore.g[127]);
            // A third choice turns another off: at most two of start, duration and end.
            await Type(3, 2, "yesterday");
            Idle();
            // Start was ticked earlier, and typing the end value turned it off, so Start on,
            // Duration, End and Value remain.
            Assert.Equal(new[] { "Start on", "Duration", "End", "Value" }, Checked(Pane(3)));

            await Tick(4, "Custom");
            await Tick(4, "Difference");
            await Tick(4, "% Changed");
            await Date(4, 0, "2023-03-01");
            await Type(4, 1, "end");
            await Ok();

            var script = await opened.WaitAsync(TimeSpan.FromSeconds(5));
            // Skip(6) passes the lines written before the dates; the rest are the date and
            // comparison lines in the order OK writes them.
            Assert.Equal(new[]
            {
                Written(1019, "14"), Written(1020, aeCore.g[127]), Written(1023, "yesterday"),
                Written(1028), Written(1029, "2023-03-01"), Written(1032, "end"), Written(1033), Written(1034), Written(1045),
            }, script.Skip(6));
        }

        [Fact]
        public async Task APresetRangeAndYearOverYearAreWrittenAsChosen()
        {
            // A start date and a duration are saved here, so the test can check that the preset
            // range replaces them.
            Open(Complete.Append(Line(99, "2024-01-02")).Append(Line(124, "7")).ToArray());
            await Press(3, "Preset Range");
            await Choose(3, 0, aeCore.g[1148]);
            await Tick(4, "Year Over Year");
            await Ok();

            var script = await opened.WaitAsync(TimeSpan.FromSeconds(5));
            // Only the preset line and the comparison lines follow: the saved start and duration
            // are not written again.
            Assert.Equal(new[] { Written(1015, aeCore.g[1148]), Written(1027), Written(1045) }, script.Skip(6));
        }

        [Fact]
        public async Task FiltersAreAddedWithAndOrDeletedCopiedOrReplacedByARawExpression()
        {
            await WithAccountAndFields();
            Open(Complete.Append(Line(464, aeCore.g[1146])).ToArray());
            // Sets field, criterion and value in turn, then joins the filter with the named
            // button.
            async Task Add(string field, string criterion, string value, string button)
            {
                await Choose(5, 0, field);
                await Choose(5, 1, criterion);
                await Type(5, 0, value);
                await Press(5, button);
            }
            await Add("country", "contains", "DE", "And");
            await Add("city", "exactly matches", "Berlin", "Or");
            await Add("country", "contains", "AT", "And");
            await Add("sessions", ">", "5", "And");
            Idle();
            // sessions goes to the metric list and the others to the dimension list. The first
            // entry has no prefix, an Or entry starts with the entry at 348, and a later And entry
            // with » and the entry at 347.
            Assert.Equal(new[] { "country CONTAINS DE", aeCore.g[348] + "city EXACT Berlin", "» " + aeCore.g[347] + "country CONTAINS AT" }, Items(Pane(5).QuerySelectorAll("ul")[0]));
            Assert.Equal(new[] { "sessions GREATER_THAN 5" }, Items(Pane(5).QuerySelectorAll("ul")[1]));

            await Pick(5, 0, aeCore.g[348] + "city EXACT Berlin");
            await Press(5, "delete", 0);
            Idle();
            // Deleting the Or entry leaves the two country filters.
            Assert.Equal(2, Items(Pane(5).QuerySelectorAll("ul")[0]).Length);

            // The filter JSON reads the field up to the hidden separator g[471], which these lines lack.
            aeCore.pageWindow.Value = JSInterop.JSRuntime;
            await Press(5, "copy");
            // The copy press hands the clipboard the exception text rather than filter JSON.
            page.WaitForAssertion(() => Assert.StartsWith("!Exception", (string)JSInterop.Invocations["navigator.clipboard.writeText"].Single().Arguments[0]));

            // Box 1 of the filters pane takes a raw expression.
            await Type(5, 1, "raw");
            await Ok();
            var script = await opened.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Contains(Written(808, "raw"), script);
            // With the raw line written, neither filter list is: no line starts with the entry at
            // 1035 or 1036.
            Assert.DoesNotContain(script, line => line.StartsWith(aeCore.g[1035]) || line.StartsWith(aeCore.g[1036]));
        }

        [Fact]
        public async Task AFilterAddedAgainGetsAMarkOfItsOwn()
        {
            await WithAccountAndFields();
            Open();
            // The same country filter is added three times over.
            for (int i = 0; i < 3; i++)
            {
                await Choose(5, 0, "country");
                await Choose(5, 1, "contains");
                await Type(5, 0, "DE");
                await Press(5, "And");
            }
            Idle();
            // Each repeat gets one more † than the one before, so the list entries stay distinct.
            Assert.Equal(new[] { "country CONTAINS DE", "» " + aeCore.g[347] + "country CONTAINS DE †", "» " + aeCore.g[347] + "country CONTAINS DE † †" }, Items(Pane(5).QuerySelectorAll("ul")[0]));
        }

        [Fact]
        public async Task SortRulesAreAddedAscendingAndDescendingAndDeleted()
        {
            await WithAccountAndFields();
            Open(Line(451, "country"), Line(450, "sessions"));
            // Sets the field and sort type, then presses Ascending or Descending.
            async Task Add(string field, string type, string button)
            {
                await Choose(6, 0, field);
                await Choose(6, 1, type);
                await Press(6, button);
            }
            await Add("country", aeCore.g[797], "Ascending");
            await Add("country", aeCore.g[1192], "Descending");
            await Add("sessions", aeCore.g[1191], "Descending");
            Idle();
            // Each rule shows a direction prefix, a type entry and the field id.
            Assert.Equal(new[] { aeCore.g[597] + aeCore.g[599] + " country", aeCore.g[1197] + aeCore.g[1194] + " country", aeCore.g[1197] + aeCore.g[599] + " sessions" }, Items(Pane(6)));

            await Pick(6, 0, aeCore.g[1197] + aeCore.g[1194] + " country");
            await Press(6, "delete");
            Idle();
            // Deleting the middle rule keeps the other two in their order.
            Assert.Equal(new[] { aeCore.g[597] + aeCore.g[599] + " country", aeCore.g[1197] + aeCore.g[599] + " sessions" }, Items(Pane(6)));
        }

        [Fact]
        public async Task OkReturnsTheSavedScriptAsTheWizardWritesIt()
        {
            Open(Script);
            await Ok();

            // The notes line comes out under two prefixes, and the two dimensions are joined by
            // the entry at 475 instead of the script's comma.
            Assert.Equal(new[]
            {
                Written(1005, "notes"), Written(964, "notes"), Written(967), Written(968, "shop"), Written(1007), Written(1008, "123.456"),
                Written(1012, "country" + aeCore.g[475] + "city"), Written(1013, "sessions"),
                Written(1016, "2024-01-02"), Written(1019, "7"), Written(1020, aeCore.g[127]), Written(1026), Written(1033),
                Written(1035, "country x DE"), Written(1036, "sessions y 5"), Written(1037, "rule"), Written(1038, "100"),
                Written(1040), Written(1044), Written(1045),
            }, await opened.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task OkSaysWhatIsMissing()
        {
            // Only a metric is set, so OK names what is missing one step at a time: account, then
            // property, then dates, then metric after the metric is removed.
            Open(Line(450, "sessions"));
            await Ok();
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[969], Status()));
            await Type(0, 0, "typed");
            await Ok();
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[1009], Status()));
            await Type(0, 1, "1");
            await Ok();
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[1024], Status()));
            await Pick(2, 1, "sessions");
            await Press(2, "delete", 1);
            await Ok();
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[1014], Status()));
            // None of the refused presses completes the wizard's task.
            Assert.False(opened.IsCompleted);
        }

        [Fact]
        public async Task HelpOpensTheTopicAndCancelClosesAndStopsThePopupsWork()
        {
            Open();
            Click(page, "Help");
            // Help opens exactly one address, the topic for this wizard.
            page.WaitForAssertion(() => Assert.Equal(new[] { "https://help.priritia.example/function/" + aeCore.g[1200] + aeCore.AeqbVb }, Opened));

            var popup = Popup(aeCore.Ae0q6bv5g.Ae1v7kY[0].Id);
            Idle();
            Click(page, "Cancel");
            Assert.Null(await opened.WaitAsync(TimeSpan.FromSeconds(5)));
            // Cancel completes the task with null and also cancels the popup's token.
            Assert.True(popup.Ae5j2z8g8j.IsCancellationRequested);
        }
    }
}
