/*
 * Drives the About page through bUnit, together with the popup that Engine.AeKjy opens for it and
 * the core flags the page sets. OpenAbout renders the page and waits until the title line and the
 * spinner show it has loaded, so each test acts on a finished page. The popup task from AeKjy is
 * awaited with a time limit to learn what OK or Cancel handed back.
 */
using Bunit;
using Xunit;

namespace PririTia.Tests
{
    public class AboutTests : PageTest
    {
        private IRenderedComponent<About> OpenAbout()
        {
            var page = RenderAt<About>("/about");
            // The second bold element must read the program title, the g[471] part and the
            // version, and WaitForAssertion retries until rendering has caught up.
            page.WaitForAssertion(() => Assert.Equal(aeCore.ProgramTitle + aeCore.g[471] + aeCore.ProgramVersion, page.FindAll("b")[1].TextContent));
            page.WaitForAssertion(() => Assert.Empty(page.FindAll(".spinner-border")));
            return page;
        }

        [Fact]
        public async Task OkHandsThePopupValuesBackAndCancelHandsNothing()
        {
            var values = new List<string>() { "one" };
            var opened = new Engine().AeKjy("/about", values, 700, 800, new CancellationTokenSource());
            Click(OpenAbout(), "OK");
            // Same, not Equal: OK must hand back the very list given to AeKjy, and the popup must
            // be gone from aeCore.OpenPopups.
            Assert.Same(values, await opened.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Empty(aeCore.OpenPopups);

            // The same list is passed again, yet Cancel must give null instead of the values.
            opened = new Engine().AeKjy("/about", values, 700, 800, new CancellationTokenSource());
            Click(OpenAbout(), "Cancel");
            Assert.Null(await opened.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void DebugModeSetsAndClearsTheCoreFlag()
        {
            var page = OpenAbout();
            page.Find("input[type=checkbox]").Change(true);
            Assert.True(aeCore.DebugMode);
            page.Find("input[type=checkbox]").Change(false);
            Assert.False(aeCore.DebugMode);
        }

        [Fact]
        public async Task SelfTestShowsTheRequestErrorAndTheListenerRoundTrip()
        {
            // The "browser" asks the listener's address by hand, with the value the page expects.
            aeCore.OpenInBrowser = url =>
            {
                // Cuts as many characters off the end of the opened address as aeCore.g[677] has.
                // The request is not awaited, so the delegate returns at once.
                string address = url.Substring(0, url.Length - aeCore.g[677].Length);
                _ = new HttpClient().GetAsync(address + "?" + Uri.EscapeDataString(aeCore.g[678]) + "=1");
            };
            _ = new Engine().AeKjy("/about", null, 700, 800, new CancellationTokenSource());
            var page = OpenAbout();
            Click(page, "Self Test");
            // Ten seconds, because the markup only changes after the request has reached the
            // page's listener and come back.
            page.WaitForAssertion(() => Assert.Contains(aeCore.g[683], page.Markup), TimeSpan.FromSeconds(10));
            Assert.Contains(aeCore.g[676] + "!Exception", page.Markup);
            Assert.Contains(aeCore.g[679] + "\r\nhttp://127.0.0.1:", page.Markup);
            Assert.DoesNotContain(aeCore.g[680], page.Markup);
            // The listener was stopped after the round trip.
            string address = System.Text.RegularExpressions.Regex.Match(page.Markup, "http://127.0.0.1:[0-9]+/").Value;
            // ThrowsAnyAsync also accepts subtypes of HttpRequestException.
            await Assert.ThrowsAnyAsync<HttpRequestException>(() => new HttpClient().GetAsync(address));
        }

        [Fact]
        public void HelpOpensTheHelpAddress()
        {
            // A popup is opened before rendering; the last test shows that OK on a page without
            // one puts an error into the status.
            _ = new Engine().AeKjy("/about", null, 700, 800, new CancellationTokenSource());
            var page = OpenAbout();
            Click(page, "Help");
            page.WaitForAssertion(() => Assert.Equal(new[] { "https://help.exporter.example/function/" + aeCore.g[645] + aeCore.AeqbVb }, Opened));
        }

        [Fact]
        public void WithoutAPopupOkReportsItInTheStatus()
        {
            var page = OpenAbout();
            Click(page, "OK");
            page.WaitForAssertion(() => Assert.StartsWith("!Exception", page.FindAll(".aewiz-header div")[1].TextContent));
        }
    }
}
