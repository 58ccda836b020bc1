/*
 * Exercises the GoogleAnalyticsLogin popup. OpenLogin starts Engine.AeKjy for the login route with
 * no script, renders the page there, and checks that the sign-in address it opened is also the
 * value of the page's box. One test copies that address to the clipboard and cancels, expecting
 * the entry at 0 of aeCore.g as the only result line. The other sends the loopback listener a code
 * with the state cut from the address, and expects the exchange's error as the only result line.
 * Neither test leaves an account in the store.
 */
using Bunit;
using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    public class LoginTests : PageTest
    {
        private Task<List<string>> opened;

        private IRenderedComponent<GoogleAnalyticsLogin> OpenLogin()
        {
            // A fresh, uncancelled token source, so only the page's own buttons or the redirect
            // end the task.
            opened = new Engine().AeKjy("/googleanalytics/login", null, 700, 800, new CancellationTokenSource());
            var page = RenderAt<GoogleAnalyticsLogin>("/googleanalytics/login");
            page.WaitForAssertion(() => Assert.Single(Opened));
            Assert.Equal(Opened[0], page.Find("fieldset input").GetAttribute("value"));
            return page;
        }

        [Fact]
        public async Task CopyPutsTheAddressOnTheClipboardAndCancelLoginClosesWithTheCancelResult()
        {
            var page = OpenLogin();
            // The browser window the handler runs for, as the circuit gives it.
            aeCore.pageWindow.Value = JSInterop.JSRuntime;
            Click(page, "Copy");
            // The clipboard receives the same address the box shows.
            Assert.Equal(Opened[0], JSInterop.Invocations["navigator.clipboard.writeText"].Single().Arguments[0]);

            Click(page, "Cancel Login");
            Assert.Equal(new[] { aeCore.g[0] }, await opened.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Empty(await GoogleAccountStore.GetAccountsAsync());
        }

        [Fact]
        public async Task TheRedirectedCodeGoesToTheExchangeWhoseErrorClosesThePopup()
        {
            OpenLogin();
            string url = Opened[0];
            // The state value lies between the entries at 387 and 389 in the opened address, and
            // the redirect passes it back so the listener accepts the code.
            int from = url.IndexOf(aeCore.g[387]) + aeCore.g[387].Length;
            string state = url.Substring(from, url.IndexOf(aeCore.g[389]) - from);
            await new HttpClient().GetAsync(aeCore.AeVb0w() + "?" + Uri.EscapeDataString(aeCore.g[395]) + "=code&" + Uri.EscapeDataString(aeCore.g[388]) + "=" + state);

            // Google's token address is hidden: the exchange ends in the request's '!' reply.
            var result = await opened.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.StartsWith("!Exception", Assert.Single(result));
            Assert.Empty(await GoogleAccountStore.GetAccountsAsync());
        }
    }
}
