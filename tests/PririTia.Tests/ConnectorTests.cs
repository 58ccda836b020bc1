/*
 * Checks the GA4 query that Engine.RunBlocks runs, its relative date options, the request bodies
 * it sends, and a few shared helpers. A query block is a FUNCTION line followed by name=value
 * option lines built by Option. Report saves a linked account and adds date options, and Rows
 * counts what the failed requests left. Listen sends Connector.DataApi to a listener owned by the
 * test and hands back the request bodies; Dispose closes that listener.
 */
using System.Net;
using System.Net.Sockets;
using PririTia.belveVia;
using Xunit;

namespace PririTia.Tests
{
    /// <summary>The GA4 connector's query, handed a block by the engine's runner.</summary>
    public class ConnectorTests : PageTest
    {
        /// <summary>
        /// Uses the name at index key of aeCore.g, then =, then the value.
        /// </summary>
        private static string Option(int key, string value) => aeCore.g[key] + "=" + value;

        private static Task<string> RunQuery(Engine engine, string account)
        {
            // The account, 123, sessions and date, with fixed dates in the last two options.
            var lines = new List<string>() { "FUNCTION " + aeCore.g[548], Option(440, account), Option(444, "123"), Option(450, "sessions"), Option(451, "date"), Option(99, "2024-01-01"), Option(117, "2024-01-31") };
            return engine.RunBlocks(lines, true, new CancellationTokenSource());
        }

        private readonly Engine engine = new Engine();
        private readonly HttpListener listener = new HttpListener();

        protected override void Dispose(bool disposing)
        {
            listener.Close();
            base.Dispose(disposing);
        }

        /// <summary>The query of a linked account with the given date options; each failed request leaves one row.</summary>
        private async Task<string> Report(params string[] options)
        {
            await GoogleAccountStore.SaveTokensAsync("shop", new Dictionary<string, string>() { { aeCore.g[377], "token" } });
            var lines = new List<string>() { "FUNCTION " + aeCore.g[548], Option(440, "shop"), Option(444, "123"), Option(450, "sessions") };
            return await engine.RunBlocks(lines.Concat(options).ToList(), true, new CancellationTokenSource());
        }

        /// <summary>
        /// Rows of the engine's table named ᴁ Current Table, where the query's result lands.
        /// </summary>
        private int Rows => engine.Tables["ᴁ Current Table"].RowCount;

        /// <summary>Points the data API at a listener of the test's own that answers every request with an error and keeps its body.</summary>
        private List<string> Listen()
        {
            // Port 0 lets the system choose a free port, which is read and released before
            // HttpListener takes it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Connector.DataApi = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Connector.DataApi);
            listener.Start();
            var bodies = new List<string>();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                    // Locked because this loop runs on a thread-pool thread, apart from the test.
                    lock (bodies) bodies.Add(body);
                    // Every request is answered with 404, so the connector's request fails after
                    // its body has been kept.
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            });
            return bodies;
        }

        [Fact]
        public async Task QueryEndsAtAnUnlinkedAccountOrAtItsFailedRequest()
        {
            var engine = new Engine();
            // Before the account is saved, the query returns a message: the g[443] text, AeQ6kyj
            // and the account name.
            Assert.Equal(aeCore.g[443] + aeCore.AeQ6kyj + "shop", await RunQuery(engine, "shop"));

            await GoogleAccountStore.SaveTokensAsync("shop", new Dictionary<string, string>() { { aeCore.g[377], "token" } });
            // The report request fails here, and its error comes back as a one-cell table.
            Assert.Null(await RunQuery(engine, "shop"));
            var table = engine.Tables["ᴁ Current Table"];
            Assert.Equal(aeCore.g[51], table.Headers[0]);
            Assert.StartsWith("!Exception", table.Texts[0].Single());
        }

        [Fact]
        public void RelativeDatesStartAndEndOnTheirRange()
        {
            var today = DateTime.Today;
            var monthStart = new DateTime(today.Year, today.Month, 1);
            // With no date given, g[104] starts yesterday, g[112] covers the previous month, and
            // g[114] ends on the last day of the previous year.
            Assert.Equal(today.AddDays(-1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmpty("", aeCore.g[104], "", "yyyy-MM-dd"));
            Assert.Equal(monthStart.AddMonths(-1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmpty("", aeCore.g[112], "", "yyyy-MM-dd"));
            Assert.Equal(monthStart.AddDays(-1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmptyEnd("", aeCore.g[112], "", "yyyy-MM-dd"));
            Assert.Equal(new DateTime(today.Year - 1, 12, 31).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmptyEnd("", aeCore.g[114], "", "yyyy-MM-dd"));
            // Last Monday-to-Sunday week ends the day before this week's Monday, also on a Sunday.
            Assert.Equal(today.AddDays(-(((int)today.DayOfWeek + 6) % 7) - 1).ToString("yyyy-MM-dd"), Connector.AffectTodayIfEmptyEnd("", aeCore.g[111], "", "yyyy-MM-dd"));
            // A date given in the first argument wins over the option, and with neither the third
            // argument is used.
            Assert.Equal("2024-05-01", Connector.AffectTodayIfEmpty("2024-05-01", aeCore.g[104], "", "yyyy-MM-dd"));
            Assert.Equal("2024-06-01", Connector.AffectTodayIfEmpty("", "", "2024-06-01", "yyyy-MM-dd"));
        }

        [Fact]
        public async Task WeekToDateOfLastYearStartsOnTheMondayOfThatDaysWeek()
        {
            // Grouped by day, each day's failed request leaves a row: from that week's Monday to the day a year ago.
            Assert.Null(await Report(Option(464, aeCore.g[487]), Option(466, aeCore.g[98]), Option(449, aeCore.g[517])));
            // If that day a year ago was a Thursday, (4 + 6) % 7 + 1 = 4 rows, Monday to Thursday.
            Assert.Equal(((int)DateTime.Today.AddYears(-1).DayOfWeek + 6) % 7 + 1, Rows);
        }

        [Fact]
        public async Task PreviousPeriodOfLastWeekAsksTheWeekBefore()
        {
            var bodies = Listen();
            await Report(Option(464, aeCore.g[489]), Option(465, aeCore.g[98]));
            // This week's Monday less 14 days: for a Wednesday that is 2 + 14 days back, the
            // Monday of the week before last.
            var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7) - 14);
            Assert.Contains(bodies, body => body.Contains("\"startDate\":\"" + monday.ToString("yyyy-MM-dd") + "\",\"endDate\":\"" + monday.AddDays(6).ToString("yyyy-MM-dd") + "\""));
        }

        [Fact]
        public async Task CompatibilityCheckSeparatesItsFieldsWithoutATrailingComma()
        {
            var bodies = Listen();
            await GoogleAccountStore.SaveTokensAsync("shop", new Dictionary<string, string>() { { aeCore.g[377], "token" } });
            await Connector.Current.CheckCompatibility("shop", "123", new List<string>() { "date", "country" }, new List<string>() { "sessions" }, null, null, new CancellationTokenSource());
            // Single: only one request is sent. Dimension and metric names are each joined by
            // commas, and g[595] follows the last name directly.
            Assert.Contains("[{\"name\":\"date\"},{\"name\":\"country\"}" + aeCore.g[595] + "\"metrics\":[{\"name\":\"sessions\"}" + aeCore.g[595], bodies.Single());
        }

        [Fact]
        public void ColumnLettersAndUrlEncodingRoundTrip()
        {
            // Column indexes are zero-based: 0 is A, 26 is AA and 27 is AB. Aew7y5v maps back and
            // accepts lower case.
            Assert.Equal("AB", aeCore.IndexToLetters(27));
            Assert.Equal(27, aeCore.Aew7y5v("ab"));
            // A space becomes %20, not +, and & and = are escaped in upper-case hex.
            Assert.Equal("a%20b%26c%3D", aeCore.UrlEncode("a b&c=", false));
        }
    }
}
