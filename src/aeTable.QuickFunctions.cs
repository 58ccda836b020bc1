namespace PririTia
{
    /// <summary>The parts of the table that Quick Functions reads.</summary>
    public partial class aeTable
    {
        /// <summary>The column indexes.</summary>
        public List<int> AeVjvQ => AeY4kY.Keys.ToList();

        /// <summary>The number of rows, as a command line gives the table's size.</summary>
        public int AeXgX => Aeq4xB2j;

        /// <summary>The column indexes every column list begins with; none.</summary>
        public static readonly List<int> AeQWy5 = new List<int>();
    }
}
