using System.Text.RegularExpressions;
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{
    /// <summary>
    /// The engine's parts that Quick Functions uses: the page's rule lists, which its blocks are
    /// built from, and the matching of a typed value.
    /// </summary>
    public partial class Engine
    {
        /// <summary>The filter rules list of the Quick Functions page.</summary>
        public ListSource AeJu { get; set; }

        /// <summary>The sort rules list of the Quick Functions page.</summary>
        public ListSource Aet1 { get; set; }

        /// <summary>
        /// Matches the text against the pattern: gives the number of matches, the first one in
        /// match (null when none) and no error.
        /// </summary>
        public int Ae9vw(string text, out string match, int column, string pattern, out string err, CancellationTokenSource cts)
        {
            MatchCollection found = Regex.Matches(text ?? string.Empty, pattern);
            match = found.Count > 0 ? found[0].Value : null;
            err = null;
            return found.Count;
        }
    }

    /// <summary>A list a page shows: Ae70g(AeQ3jA) gives its items in their current order.</summary>
    public class ListSource
    {
        public SfListBox<string[], string> AeQ3jA { get; set; }

        public Task<IEnumerable<string>> Ae70g(SfListBox<string[], string> list)
        {
            return Task.FromResult(list?.GetDataList());
        }
    }
}
