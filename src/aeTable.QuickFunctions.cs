namespace PririTia
{
    /// <summary>The parts of the table that Quick Functions reads.</summary>
    public partial class aeTable
    {
        /// <summary>The column indexes.</summary>
        public List<int> ColumnIndexes => Headers.Keys.ToList();

        /// <summary>The column indexes every column list begins with; none.</summary>
        public static readonly List<int> LeadingColumns = new List<int>();
    }
}
