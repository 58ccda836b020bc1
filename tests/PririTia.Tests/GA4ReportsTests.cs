using AngleSharp.Dom;
using Bunit;
using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    public class GA4ReportsTests : PageTest
    {
        // The page builds its popup key with g[335] where the other pages use "/".
        private static readonly string PopupKey = aeCore.g[335] + "googleanalytics/ga4reports";

        private Task<List<string>> opened;

        public GA4ReportsTests()
        {
            Connector.Mappings.Clear();
            Connector.Metadata.Clear();
            Connector.LoadedProperty = null;
            Connector.AccountCache.Clear();
            Connector.Ae1qg7b6z.accounts.Clear();
        }

        /// <summary>A line of a saved script as the wizard reads it: the setting's name, '=' and its value.</summary>
        private static string Line(int setting, string value = "") => aeCore.Ae9jJqV + aeCore.g[setting] + "=" + value;

        /// <summary>Opens the wizard as the engine does, with the saved script, and waits until it is filled.</summary>
        private IRenderedComponent<GA4Reports> Open(params string[] script)
        {
            opened = new AeQ4vQv().AeKjy(PopupKey, script.ToList(), 900, 900, new CancellationTokenSource());
            var page = RenderAt<GA4Reports>("/googleanalytics/ga4reports");
            page.WaitForAssertion(() => Assert.NotEmpty(Pane(page, 8).QuerySelectorAll("li")));
            page.WaitForAssertion(() => Assert.Empty(page.FindAll(".spinner-border")));
            return page;
        }

        private static string Status(IRenderedComponent<GA4Reports> page) => page.FindAll(".aewiz-header div")[1].TextContent;

        private static IElement Pane(IRenderedComponent<GA4Reports> page, int index) => page.FindAll(".e-acrdn-content")[index];

        private static string[] Items(IElement list) => list.QuerySelectorAll("li.e-list-item").Select(item => item.TextContent).ToArray();

        private static string[] Texts(IElement pane) => pane.QuerySelectorAll("input.e-textbox").Select(box => box.GetAttribute("value")).ToArray();

        private static string[] Checked(IElement pane) => pane.QuerySelectorAll("input:checked").Select(box => box.ParentElement.TextContent).ToArray();

        private static string Chosen(IElement select) => select.QuerySelector("option[selected]")?.TextContent;

        private static readonly string[] Script =
        {
            Line(959, "notes"), Line(440, "shop"), Line(444, "123.456"), Line(445, aeCore.g[98]),
            Line(451, "country,city"), Line(450, "sessions"), Line(99, "2024-01-02"), Line(124, "7"), Line(125, aeCore.g[127]),
            Line(499), Line(502), Line(456, "country x DE"), Line(457, "sessions y 5"), Line(458, "rule"),
            Line(460, "100"), Line(461, aeCore.g[98]), Line(463, aeCore.g[98]),
        };

        [Fact]
        public void OpeningWithASavedScriptFillsTheForm()
        {
            var page = Open(Script);

            Assert.Equal(new[] { "shop", "123.456" }, Texts(Pane(page, 0)));
            Assert.Equal(new[] { "country", "city" }, Items(Pane(page, 2).QuerySelectorAll("ul")[0]));
            Assert.Equal(new[] { "sessions" }, Items(Pane(page, 2).QuerySelectorAll("ul")[1]));
            var dates = Pane(page, 3);
            Assert.Equal(new[] { "Start", "Start on", "Duration", "End of" }, Checked(dates));
            Assert.Equal("2024-01-02", dates.QuerySelector("input.e-datetimepicker").GetAttribute("value"));
            Assert.Equal("7", Texts(dates)[1]);
            Assert.Equal(aeCore.g[127], Chosen(dates.QuerySelectorAll("select")[2]));
            Assert.Equal(new[] { "Previous Period", "Difference" }, Checked(Pane(page, 4)));
            Assert.Equal(new[] { "country x DE" }, Items(Pane(page, 5).QuerySelectorAll("ul")[0]));
            Assert.Equal(new[] { "sessions y 5" }, Items(Pane(page, 5).QuerySelectorAll("ul")[1]));
            Assert.Equal(new[] { "rule" }, Items(Pane(page, 6)));
            Assert.Equal("100", Texts(Pane(page, 6))[0]);
            Assert.Equal(new[] { "String/Number", "Seconds", "Exclude" }, Checked(Pane(page, 7)));
            Assert.Equal("notes", page.Find(".aewiz-footer input").GetAttribute("value"));
        }

        [Fact]
        public async Task OpeningWithNoScriptSetsTheDefaults()
        {
            await Ae1qJ9xK.AeXBW("*shop", new Dictionary<string, string>() { { aeCore.g[377], "token" } });
            var page = Open();

            Assert.Equal("true", page.Find(".e-acrdn-header").GetAttribute("aria-expanded"));
            Assert.Equal("*shop", Chosen(Pane(page, 0).QuerySelector("select")));
            // The first account's properties are asked for; Google is out of reach.
            Assert.StartsWith("!Exception", Status(page));
            var dates = Pane(page, 3);
            Assert.Equal("true", dates.QuerySelector(".e-tab-header button").GetAttribute("aria-selected"));
            Assert.Equal(aeCore.g[1152], Chosen(dates.QuerySelector("select")));
            Assert.Equal(new[] { "No Comparison" }, Checked(Pane(page, 4)));
            Assert.Equal(aeCore.g[258], Texts(Pane(page, 6))[0]);
            Assert.Equal(new[] { "Excel Date", "Seconds", "Include System Generated" }, Checked(Pane(page, 7)));
        }
    }
}
