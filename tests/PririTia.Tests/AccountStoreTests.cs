/*
 * Exercises GoogleAccountStore: its account list, the default marker, the stored token values and
 * the loopback sign-in redirect. A leading star on a saved name makes that account the default and
 * takes the star off any other. GetAccountsAsync lists the default first with its star, and
 * GetDefaultAccountAsync gives its name without the star. Stored values come back protected and
 * are read through aeCore.Aeq1z7ky.
 */
using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    public class AccountStoreTests : PageTest
    {
        private static Dictionary<string, string> Tokens(string token, string code, string user)
        {
            // Holds the token and the user under their keys, and adds the refresh code only when
            // one is given, so accounts can be saved with or without one.
            var tokens = new Dictionary<string, string>() { { aeCore.g[377], token }, { aeCore.g[8], user } };
            if (code != null) tokens.Add(aeCore.g[374], code);
            return tokens;
        }

        [Fact]
        public async Task AStarNameBecomesTheDefaultAndItsValuesAreFoundUnderEitherName()
        {
            Assert.Null(await GoogleAccountStore.GetDefaultAccountAsync());
            await GoogleAccountStore.SaveTokensAsync("shop", Tokens("t1", null, "shop@example.com"));
            await GoogleAccountStore.SaveTokensAsync("*blog", Tokens("t2", null, "blog@example.com"));
            Assert.Equal(new[] { "*blog", "shop" }, await GoogleAccountStore.GetAccountsAsync());
            Assert.Equal("blog", await GoogleAccountStore.GetDefaultAccountAsync());

            await GoogleAccountStore.SaveTokensAsync("*shop", Tokens("t3", null, "shop@example.com"));
            // Saving under *shop moves the star: shop now comes first and blog is listed without a
            // star.
            Assert.Equal(new[] { "*shop", "blog" }, await GoogleAccountStore.GetAccountsAsync());
            // Stored values are protected; the token is the new one, kept under the marked name.
            Assert.Equal("t3", aeCore.Aeq1z7ky(await GoogleAccountStore.GetValueAsync("shop")));
            // The g[360] suffix row holds the user, and both the plain and the starred name reach
            // it.
            Assert.Equal("shop@example.com", aeCore.Aeq1z7ky(await GoogleAccountStore.GetValueAsync("shop" + aeCore.g[360])));
            Assert.Equal("shop@example.com", aeCore.Aeq1z7ky(await GoogleAccountStore.GetValueAsync("*shop" + aeCore.g[360])));
        }

        [Fact]
        public async Task WithNoDefaultTheFirstAccountIsMadeTheDefault()
        {
            await GoogleAccountStore.SaveTokensAsync("shop", Tokens("t1", null, null));
            await GoogleAccountStore.SaveTokensAsync("blog", Tokens("t2", null, null));
            // Neither save carried a star, yet blog ends up as the default: it is listed first and
            // starred, and IsLinkedAsync accepts the starred name.
            Assert.Equal("blog", await GoogleAccountStore.GetDefaultAccountAsync());
            Assert.Equal(new[] { "*blog", "shop" }, await GoogleAccountStore.GetAccountsAsync());
            Assert.True(await GoogleAccountStore.IsLinkedAsync("*blog"));
            Assert.False(await GoogleAccountStore.IsLinkedAsync("news"));
        }

        [Fact]
        public async Task TheTokenComesBackUntilARefreshIsDueAndThenTheRefreshIsAsked()
        {
            var cts = new CancellationTokenSource();
            await GoogleAccountStore.SaveTokensAsync("shop", Tokens("t1", null, null));
            Assert.Equal("t1", aeCore.Aeq1z7ky(await GoogleAccountStore.GetAccessTokenAsync("shop", false, cts)));
            // Ae9bXX is true for a missing expiry and for text that does not parse as a date.
            Assert.True(Connector.Ae9bXX(null));
            Assert.True(Connector.Ae9bXX("no date"));

            // A refresh code without an expiry asks for a new token: Google's token address is
            // hidden, so the refresh fails, nothing is given back and the stored token stays.
            await GoogleAccountStore.SaveTokensAsync("blog", Tokens("t2", "code", null));
            Assert.Null(await GoogleAccountStore.GetAccessTokenAsync("blog", false, cts));
            Assert.Equal("t2", aeCore.Aeq1z7ky(await GoogleAccountStore.GetValueAsync("blog")));
            // With the second argument true, shop gives null too, though it has no refresh code
            // and its token came back above.
            Assert.Null(await GoogleAccountStore.GetAccessTokenAsync("shop", true, cts));
        }

        [Fact]
        public async Task TheRedirectIsTakenOnlyWithTheStateThatWasSent()
        {
            // The whole request is passed on to CompleteAuthorizationAsync, and its g[384] entry
            // is the address the redirect is sent to.
            var request = GoogleAccountStore.BuildAuthorizationRequest();
            var waiting = GoogleAccountStore.CompleteAuthorizationAsync(request, new CancellationTokenSource());
            // The redirect carries a code but a state of other, not the one the request holds, so
            // the result's g[392] entry must be g[396].
            await new HttpClient().GetAsync(request[aeCore.g[384]] + "?" + Uri.EscapeDataString(aeCore.g[395]) + "=code&" + Uri.EscapeDataString(aeCore.g[388]) + "=other");
            Assert.Equal(aeCore.g[396], (await waiting.WaitAsync(TimeSpan.FromSeconds(5)))[aeCore.g[392]]);

            var cts = new CancellationTokenSource();
            waiting = GoogleAccountStore.CompleteAuthorizationAsync(GoogleAccountStore.BuildAuthorizationRequest(), cts);
            // Cancelling the source ends the wait, with g[0] in that same entry.
            cts.Cancel();
            Assert.Equal(aeCore.g[0], (await waiting.WaitAsync(TimeSpan.FromSeconds(5)))[aeCore.g[392]]);
        }
    }
}
