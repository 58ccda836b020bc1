using System.Text.RegularExpressions;

namespace PririTia
{
    /// <summary>The parts of the core that Quick Functions uses.</summary>
    public static partial class aeCore
    {
        // Named hidden string, a placeholder above the table: the separator of the parts of a
        // typed value.
        public static char Aexgv = Hidden(1240)[0];

        /// <summary>The text as a cell address (column letters, row number) in capitals; null when it is none.</summary>
        public static string Ae8kX3m(string text)
        {
            return Regex.IsMatch(text ?? string.Empty, "^[A-Za-z]{1,3}[0-9]+$") ? text.ToUpperInvariant() : null;
        }
    }
}
