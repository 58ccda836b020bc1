namespace PririTia
{
    /// <summary>
    /// The parts of the core that the GA4 report wizard uses: the prefix of its script lines and
    /// the readable names some of its files give to core members.
    /// </summary>
    public static partial class aeCore
    {
        // Named hidden strings, placeholders above the table.
        public static string Ae9jJqV = Hidden(1230);

        public static bool IsOnUiContext => AeQZ6bK;
        public static PageAwaitable UiContext => AeqjXX;
        public static bool aeStopExecution => AeQZ6bK;
        public static PageAwaitable aeSyncContext => AeqjXX;
        public static string aeHelpUrlSuffix => AeqbVb;

        public static void OpenUrl(string url) => Aeq4q2wW(url);
    }
}
