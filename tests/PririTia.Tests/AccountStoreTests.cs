using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    public class AccountStoreTests : PageTest
    {
        private static Dictionary<string, string> Tokens(string token, string code, string user)
        {
            var tokens = new Dictionary<string, string>() { { aeCore.g[377], token }, { aeCore.g[8], user } };
            if (code != null) tokens.Add(aeCore.g[374], code);
            return tokens;
        }

        [Fact]
        public async Task AStarNameBecomesTheDefaultAndItsValuesAreFoundUnderEitherName()
        {
            Assert.Null(await Ae1qJ9xK.Aeqk8b());
            await Ae1qJ9xK.AeXBW("shop", Tokens("t1", null, "shop@example.com"));
            await Ae1qJ9xK.AeXBW("*blog", Tokens("t2", null, "blog@example.com"));
            Assert.Equal(new[] { "*blog", "shop" }, await Ae1qJ9xK.Aexbb());
            Assert.Equal("blog", await Ae1qJ9xK.Aeqk8b());

            await Ae1qJ9xK.AeXBW("*shop", Tokens("t3", null, "shop@example.com"));
            Assert.Equal(new[] { "*shop", "blog" }, await Ae1qJ9xK.Aexbb());
            // Stored values are protected; the token is the new one, kept under the marked name.
            Assert.Equal("t3", aeCore.Aeq1z7ky(await Ae1qJ9xK.AeQky("shop")));
            Assert.Equal("shop@example.com", aeCore.Aeq1z7ky(await Ae1qJ9xK.AeQky("shop" + aeCore.g[360])));
            Assert.Equal("shop@example.com", aeCore.Aeq1z7ky(await Ae1qJ9xK.AeQky("*shop" + aeCore.g[360])));
        }

        [Fact]
        public async Task WithNoDefaultTheFirstAccountIsMadeTheDefault()
        {
            await Ae1qJ9xK.AeXBW("shop", Tokens("t1", null, null));
            await Ae1qJ9xK.AeXBW("blog", Tokens("t2", null, null));
            Assert.Equal("blog", await Ae1qJ9xK.Aeqk8b());
            Assert.Equal(new[] { "*blog", "shop" }, await Ae1qJ9xK.Aexbb());
            Assert.True(await Ae1qJ9xK.Ae2qZX("*blog"));
            Assert.False(await Ae1qJ9xK.Ae2qZX("news"));
        }

        [Fact]
        public async Task TheTokenComesBackUntilARefreshIsDueAndThenTheRefreshIsAsked()
        {
            var cts = new CancellationTokenSource();
            await Ae1qJ9xK.AeXBW("shop", Tokens("t1", null, null));
            Assert.Equal("t1", aeCore.Aeq1z7ky(await Ae1qJ9xK.Aeqkv("shop", false, cts)));
            Assert.True(Connector.Ae9bXX(null));
            Assert.True(Connector.Ae9bXX("no date"));

            // A refresh code without an expiry asks for a new token: Google's token address is
            // hidden, so the refresh fails, nothing is given back and the stored token stays.
            await Ae1qJ9xK.AeXBW("blog", Tokens("t2", "code", null));
            Assert.Null(await Ae1qJ9xK.Aeqkv("blog", false, cts));
            Assert.Equal("t2", aeCore.Aeq1z7ky(await Ae1qJ9xK.AeQky("blog")));
            Assert.Null(await Ae1qJ9xK.Aeqkv("shop", true, cts));
        }

        [Fact]
        public async Task TheRedirectIsTakenOnlyWithTheStateThatWasSent()
        {
            var request = Ae1qJ9xK.Aeq9k9q();
            var waiting = Ae1qJ9xK.AekZ(request, new CancellationTokenSource());
            await new HttpClient().GetAsync(request[aeCore.g[384]] + "?" + Uri.EscapeDataString(aeCore.g[395]) + "=code&" + Uri.EscapeDataString(aeCore.g[388]) + "=other");
            Assert.Equal(aeCore.g[396], (await waiting.WaitAsync(TimeSpan.FromSeconds(5)))[aeCore.g[392]]);

            var cts = new CancellationTokenSource();
            waiting = Ae1qJ9xK.AekZ(Ae1qJ9xK.Aeq9k9q(), cts);
            cts.Cancel();
            Assert.Equal(aeCore.g[0], (await waiting.WaitAsync(TimeSpan.FromSeconds(5)))[aeCore.g[392]]);
        }
    }
}
