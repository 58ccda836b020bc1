namespace PririTia
{
    /// <summary>
    /// The host object the pages, the account store and the engine reach through
    /// aeCore.Ae0q6bv5g: the database service and the shared log.
    /// </summary>
    public class aeHost
    {
        public aeDatabaseService DatabaseService { get; set; }

        /// <summary>The shared log, one line per entry; lines starting with '!' are errors.</summary>
        public List<string> Aeb8kk { get; } = new List<string>();

        /// <summary>Appends a line to the shared log.</summary>
        public void Ae6yv2w(string line)
        {
            lock (Aeb8kk) Aeb8kk.Add(line);
        }
    }
}
