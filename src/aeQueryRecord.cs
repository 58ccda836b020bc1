namespace PririTia
{
    /// <summary>
    /// A saved query as the main page lists it and aeDatabaseService stores it: one record per
    /// FilePath, the file the query writes.
    /// </summary>
    public class aeQueryRecord
    {
        public string Name { get; set; }
        public string Folder { get; set; }
        public string ScheduleType { get; set; }
        public string ScheduleTime { get; set; }
        public DateTime LastRun { get; set; }
        public string Status { get; set; }
        public string AeQvWB { get; set; }
        public string Category { get; set; }
        public string FilePath { get; set; }
        public string Function { get; set; }
        public string Pivot { get; set; }
        public string Arrange { get; set; }
        public string Filter { get; set; }
        public string Sort { get; set; }
        public string Top { get; set; }
        public string WriteToTextFile { get; set; }
    }
}
