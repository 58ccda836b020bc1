using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    /// <summary>The GA4 connector's query, handed a block by the engine's runner.</summary>
    public class ConnectorTests : PageTest
    {
        private static string Option(int key, string value) => aeCore.g[key] + "=" + value;

        private static Task<string> RunQuery(AeQ4vQv engine, string account)
        {
            var lines = new List<string>() { "FUNCTION " + aeCore.g[548], Option(440, account), Option(444, "123"), Option(450, "sessions"), Option(451, "date"), Option(99, "2024-01-01"), Option(117, "2024-01-31") };
            return engine.Ae7jVW(lines, true, new CancellationTokenSource());
        }

        [Fact]
        public async Task QueryEndsAtAnUnlinkedAccountOrAtItsFailedRequest()
        {
            var engine = new AeQ4vQv();
            Assert.Equal(aeCore.g[443] + aeCore.AeQ6kyj + "shop", await RunQuery(engine, "shop"));

            await Ae1qJ9xK.AeXBW("shop", new Dictionary<string, string>() { { aeCore.g[377], "token" } });
            // The report request fails here, and its error comes back as a one-cell table.
            Assert.Null(await RunQuery(engine, "shop"));
            var table = engine.AeQX5vV["ᴁ Current Table"];
            Assert.Equal(aeCore.g[51], table.AeY4kY[0]);
            Assert.StartsWith("!Exception", table.Ae2q7qXq[0].Single());
        }

        [Fact]
        public void RelativeDatesStartAndEndOnTheirRange()
        {
            var today = DateTime.Today;
            var monthStart = new DateTime(today.Year, today.Month, 1);
            Assert.Equal(today.AddDays(-1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmpty("", aeCore.g[104], "", "yyyy-MM-dd"));
            Assert.Equal(monthStart.AddMonths(-1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmpty("", aeCore.g[112], "", "yyyy-MM-dd"));
            Assert.Equal(monthStart.AddDays(-1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmptyEnd("", aeCore.g[112], "", "yyyy-MM-dd"));
            Assert.Equal(new DateTime(today.Year - 1, 12, 31).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmptyEnd("", aeCore.g[114], "", "yyyy-MM-dd"));
            // Last Monday-to-Sunday week ends the day before this week's Monday, also on a Sunday.
            Assert.Equal(today.AddDays(-(((int)today.DayOfWeek + 6) % 7) - 1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmptyEnd("", aeCore.g[111], "", "yyyy-MM-dd"));
            Assert.Equal("2024-05-01", Connector.AffectTodayIfEmpty("2024-05-01", aeCore.g[104], "", "yyyy-MM-dd"));
            Assert.Equal("2024-06-01", Connector.AffectTodayIfEmpty("", "", "2024-06-01", "yyyy-MM-dd"));
        }

        [Fact]
        public void ColumnLettersAndUrlEncodingRoundTrip()
        {
            Assert.Equal("AB", aeCore.IndexToLetters(27));
            Assert.Equal(27, aeCore.Aew7y5v("ab"));
            Assert.Equal("a%20b%26c%3D", aeCore.UrlEncode("a b&c=", false));
        }
    }
}
