/*
 * Drives the Accounts page, which lists the saved accounts, adds one through sign-in, and
 * refreshes, deletes or marks the selected one as default, with results shown in the header
 * status. OpenAccounts opens the page's popup with Engine.AeKjy and keeps its task in opened. It
 * then renders the page and waits for the expected list and for the spinner to go. Accounts are
 * seeded through GoogleAccountStore and checked afterwards in the database rows, the log lines and
 * the addresses opened.
 */
using Bunit;
using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    public class AccountsTests : PageTest
    {
        /// <summary>
        /// Holds the popup task of the latest OpenAccounts call; the help test opens the page twice
        /// and awaits each task in turn.
        /// </summary>
        private Task<List<string>> opened;

        private IRenderedComponent<Accounts> OpenAccounts(params string[] listed)
        {
            opened = new Engine().AeKjy("/googleanalytics/accounts", null, 700, 800, new CancellationTokenSource());
            var page = RenderAt<Accounts>("/googleanalytics/accounts");
            page.WaitForAssertion(() => Assert.Equal(listed, page.FindAll("li").Select(item => item.TextContent)));
            page.WaitForAssertion(() => Assert.Empty(page.FindAll(".spinner-border")));
            return page;
        }

        /// <summary>
        /// The status is the second div inside .aewiz-header.
        /// </summary>
        private static string Status(IRenderedComponent<Accounts> page) => page.FindAll(".aewiz-header div")[1].TextContent;

        private static Dictionary<string, string> Tokens(string user) => new Dictionary<string, string>() { { aeCore.g[377], "token" }, { aeCore.g[8], user } };

        [Fact]
        public async Task ListsTheAccountsAndDeletesOrMarksTheSelectedOne()
        {
            await GoogleAccountStore.SaveTokensAsync("*shop", Tokens("shop@example.com"));
            await GoogleAccountStore.SaveTokensAsync("blog", Tokens("blog@example.com"));
            var page = OpenAccounts("*shop", "blog");

            // Selecting blog, the second row, and pressing favorite makes it the default: it moves
            // to the top with the star and shop loses its star.
            page.FindAll("li")[1].Click();
            page.Find("button[title=favorite]").Click();
            page.WaitForAssertion(() => Assert.Equal(new[] { "*blog", "shop" }, page.FindAll("li").Select(item => item.TextContent)));
            page.WaitForAssertion(() => Assert.Empty(page.FindAll(".spinner-border")));

            // The first row is now *blog, and deleting this default leaves shop without a star.
            page.FindAll("li")[0].Click();
            page.Find("button[title=delete]").Click();
            page.WaitForAssertion(() => Assert.Equal(new[] { "shop" }, page.FindAll("li").Select(item => item.TextContent)));
            // The account's own row goes with its suffix rows.
            Assert.All((await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB()).Keys, key => Assert.StartsWith("shop", key));
            // Exactly these two log lines are expected, in this order.
            Assert.Equal(new[] { aeCore.g[991], aeCore.g[978] }, aeCore.Ae0q6bv5g.LogLines);
        }

        [Fact]
        public async Task AddShowsTheSignInAddressAndCancelLoginSavesNothing()
        {
            var page = OpenAccounts();
            page.Find("button[title=add]").Click();
            page.WaitForAssertion(() => Assert.Single(Opened));
            // Step 1: the sign-in address (hidden parts around the loopback redirect) in the box.
            Assert.Equal(Opened[0], page.Find("fieldset input").GetAttribute("value"));
            // Uri.EscapeDataString escapes the colon and slashes, so the loopback prefix is
            // matched in its escaped form.
            Assert.StartsWith(aeCore.g[370] + aeCore.g[385] + aeCore.g[386] + Uri.EscapeDataString("http://127.0.0.1:"), Opened[0]);
            Assert.Contains(aeCore.g[387], Opened[0]);
            Assert.Contains(aeCore.g[389], Opened[0]);

            Click(page, "Cancel Login");
            // Cancel Login sets the status to g[0], removes the fieldset and leaves the database
            // with no rows.
            page.WaitForAssertion(() => Assert.Equal(aeCore.g[0], Status(page)));
            Assert.Empty(page.FindAll("fieldset"));
            Assert.Empty(await aeCore.Ae0q6bv5g.DatabaseService.AeY3zB());
        }

        [Fact]
        public async Task RefreshSignsInWithTheStoredHintAndShowsTheRedirectError()
        {
            await GoogleAccountStore.SaveTokensAsync("*shop", Tokens("shop@example.com"));
            var page = OpenAccounts("*shop");
            page.FindAll("li")[0].Click();
            page.Find("button[title=refresh]").Click();
            page.WaitForAssertion(() => Assert.Single(Opened));
            // The refresh sign-in address ends with the g[981] part and the stored user, with its
            // @ escaped as %40.
            Assert.EndsWith(aeCore.g[981] + "shop%40example.com", Opened[0]);

            // Google's answer is an error in the redirect to the loopback listener.
            await new HttpClient().GetAsync(aeCore.AeVb0w() + "?" + Uri.EscapeDataString(aeCore.g[392]) + "=denied");
            // The redirect's text appears after an exclamation mark and ends with a space, while
            // the account stays listed unchanged.
            page.WaitForAssertion(() => Assert.Equal("!denied ", Status(page)), TimeSpan.FromSeconds(5));
            Assert.Equal(new[] { "*shop" }, page.FindAll("li").Select(item => item.TextContent));
        }

        [Fact]
        public void RefreshDeleteAndDefaultNeedASelection()
        {
            var page = OpenAccounts();
            foreach (string action in new[] { "refresh", "delete", "favorite" })
            {
                page.Find("button[title=" + action + "]").Click();
                // With no row selected, each of the three actions puts g[969] in the status and
                // opens no address.
                page.WaitForAssertion(() => Assert.Equal(aeCore.g[969], Status(page)));
            }
            Assert.Empty(Opened);
        }

        [Fact]
        public async Task HelpOpensTheTopicAndOkAndCancelClose()
        {
            var page = OpenAccounts();
            Click(page, "Help");
            Assert.Equal(new[] { "https://help.priritia.example/function/" + aeCore.g[986] + aeCore.AeqbVb }, Opened);
            Click(page, "OK");
            // OK hands back null, matching the null values given to AeKjy.
            Assert.Null(await opened.WaitAsync(TimeSpan.FromSeconds(5)));

            page = OpenAccounts();
            // After Cancel, both the task must end in null and the Ae5j2z8g8j source of the object
            // from Popup must be cancelled.
            var popup = Popup("/googleanalytics/accounts");
            Click(page, "Cancel");
            Assert.Null(await opened.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.True(popup.Ae5j2z8g8j.IsCancellationRequested);
        }
    }
}
