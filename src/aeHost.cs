using PririTia.belveVia;

namespace PririTia
{
    /// <summary>
    /// The host object the pages, the account store and the engine reach through
    /// aeCore.Ae0q6bv5g: the database service, the shared log, the engine and its stop, the
    /// licence, the update check and the kinds of query.
    /// </summary>
    public class aeHost
    {
        public aeDatabaseService DatabaseService { get; set; }

        /// <summary>The engine that runs the queries.</summary>
        public Engine AeQ5x0vK { get; set; } = new Engine();

        /// <summary>The shared log, one line per entry; lines starting with '!' are errors.</summary>
        public List<string> LogLines { get; } = new List<string>();

        /// <summary>Appends a line to the shared log, and to the main page's footer.</summary>
        public void Ae6yv2w(string line)
        {
            lock (LogLines) LogLines.Add(line);
            QueryPage page = aeCore.Aeq9j1jw;
            if (page != null)
            {
                page.PendingLogLines.Enqueue(line);
                page.LatestLogLine = line;
                aeCore.RunOnMainPage(() => _ = page.FlushPendingLogLines());
            }
        }

        /// <summary>The source the running work is cancelled by; Ae4yBw cancels it and starts a new one.</summary>
        public CancellationTokenSource Aeq8j3jv { get; private set; } = new CancellationTokenSource();
        public CancellationTokenSource Ae4q3jJ0k => Aeq8j3jv;

        /// <summary>Stops the running work.</summary>
        public void Ae4yBw()
        {
            CancellationTokenSource running = Aeq8j3jv;
            Aeq8j3jv = new CancellationTokenSource();
            running.Cancel();
        }

        /// <summary>The licence message: set while there is no valid licence.</summary>
        public string AeYVj { get; set; } = "No valid licence.";

        /// <summary>Checks the licence with the licence server and returns its answer.</summary>
        public async Task<string> AexZ0q(string licence, string product, CancellationTokenSource cts)
        {
            return await LicenceServer.CheckAsync(licence, product, cts.Token);
        }

        /// <summary>The latest version the update server offers; null when unknown.</summary>
        public string Aebz1k { get; set; }

        /// <summary>Asks the update server for the latest version.</summary>
        public async Task AeGg(bool notify, CancellationTokenSource cts)
        {
            string reply = await aeCore.AeQk2x3g("GET", aeCore.AeUpdateAddress, null, null, null, null, false, 100, cts);
            Aebz1k = reply.StartsWith('!') ? null : reply.Trim();
        }

        /// <summary>The kinds of query, each with the route of its wizard; the first is the GA4 report.</summary>
        public List<aeQueryKind> Ae1v7kY { get; } = new List<aeQueryKind>() { new aeQueryKind() { Text = Connector.DisplayName, Id = "/googleanalytics/ga4reports" } };
    }

    public class aeQueryKind
    {
        public string Text { get; set; }
        public string Id { get; set; }
    }
}
