namespace PririTia
{
    /// <summary>The part of the core that the GA4 report wizard uses: the prefix of its script lines.</summary>
    public static partial class aeCore
    {
        // Named hidden strings, placeholders above the table.
        public static string Ae9jJqV = Hidden(1230);
    }
}
