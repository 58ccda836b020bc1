namespace PririTia
{
    /// <summary>The parts of the core that the main page and the host use.</summary>
    public static partial class aeCore
    {
        // Named hidden strings, placeholders above the table.
        public static string AeQ1wzB = Hidden(1212);
        public static string Aev4qy = Hidden(1213);
        public static string AeUpdateAddress = Hidden(1214);

        /// <summary>The state of the main page, by route; the start registers "/query".</summary>
        public static Dictionary<string, PopupWindow> AeQxBQ = new Dictionary<string, PopupWindow>();

        private static QueryPage mainPage;
        private static SynchronizationContext mainPageContext;

        /// <summary>The open main page; set by the page on its own dispatcher.</summary>
        public static QueryPage Aeq9j1jw
        {
            get => mainPage;
            set
            {
                mainPage = value;
                mainPageContext = SynchronizationContext.Current;
            }
        }

        /// <summary>Runs the action on the main page's dispatcher, or here when there is none.</summary>
        public static Task RunOnMainPage(Action action)
        {
            if (mainPageContext == null || SynchronizationContext.Current == mainPageContext)
            {
                action();
                return Task.CompletedTask;
            }
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            mainPageContext.Post(_ =>
            {
                try
                {
                    action();
                    done.SetResult();
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            return done.Task;
        }

        /// <summary>True when the latest version is newer than the current one.</summary>
        public static bool Ae6yG1y(string latest, string current)
        {
            return Version.TryParse(latest, out Version newest) && Version.TryParse(current, out Version running) && newest > running;
        }

        /// <summary>A block's lines joined into the one text a record stores.</summary>
        public static string Aeygw(List<string> lines)
        {
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>A stored block split back into its lines.</summary>
        public static List<string> Ae4wG3w(string block)
        {
            if (string.IsNullOrEmpty(block)) return new List<string>();
            return block.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
        }
    }
}
