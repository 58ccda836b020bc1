using System.Collections.ObjectModel;
using Syncfusion.Blazor.DropDowns;

namespace PririTia.belveVia
{
    /// <summary>
    /// The report wizard's state that its other parts use and none declares: the popup, the chosen
    /// account and property, the lists and the list controls, the backing values of the form's
    /// properties (starting at the values the rest of the code compares with), and the list
    /// readers.
    /// </summary>
    public partial class GA4Reports
    {
        private string AejZgV;
        private bool Ae9qB3b2x;

        // The login account, GA account and property the wizard works on.
        private string AegZ1x;
        private string Aeqz8zX;
        private string AeXJX;
        private string AewjW;
        private string Ae5jWx;
        private string Ae9jXV;
        private string AebB2b;

        private List<string> Aew2xB = new List<string>();
        private ObservableCollection<Item> gaAccounts = new ObservableCollection<Item>();
        private ObservableCollection<Item> AeY2zv = new ObservableCollection<Item>();

        // The sign-in that Add and Refresh run: its result and its cancellation source.
        private Dictionary<string, string> Ae5jkZ = new Dictionary<string, string>();
        private CancellationTokenSource AeQ1jjX;

        // Field choices, the chosen fields, the filter, sort and calculated-metric lines.
        private ObservableCollection<AeqxJZ> dimensionChoices = new ObservableCollection<AeqxJZ>();
        private ObservableCollection<AeqxJZ> metricChoices = new ObservableCollection<AeqxJZ>();
        private ObservableCollection<AeqxJZ> filterFields = new ObservableCollection<AeqxJZ>();
        private ObservableCollection<AeqxJZ> AeQGB = new ObservableCollection<AeqxJZ>();
        private ObservableCollection<AeqxJZ> AeX3zv = new ObservableCollection<AeqxJZ>();
        private ObservableCollection<AeqxJZ> AeQ5b2y = new ObservableCollection<AeqxJZ>();
        private ObservableCollection<string> AejbV = new ObservableCollection<string>();
        private ObservableCollection<string> Ae4jbb = new ObservableCollection<string>();
        private ObservableCollection<string> Ae7jG8j = new ObservableCollection<string>();
        private ObservableCollection<string> filterCriteria = new ObservableCollection<string>();
        private AeqxJZ AeK;
        private AeqxJZ AeQ2z;
        private string AeQ7bX9k;
        private string AeKby;
        private string Ae4qzvW = " (not compatible)";
        private int dateTabIndex;

        // The filter criteria offered for a dimension or a metric, and the match type or
        // operation each puts into the filter line (GA4 Data API names).
        private Dictionary<string, string> Ae8b0qg = new Dictionary<string, string>()
        {
            { "exactly matches", "EXACT" },
            { "begins with", "BEGINS_WITH" },
            { "ends with", "ENDS_WITH" },
            { "contains", "CONTAINS" },
            { "matches regexp", "FULL_REGEXP" },
            { "contains regexp", "PARTIAL_REGEXP" },
        };
        private Dictionary<string, string> AeWyy = new Dictionary<string, string>()
        {
            { "=", "EQUAL" },
            { "<", "LESS_THAN" },
            { "<=", "LESS_THAN_OR_EQUAL" },
            { ">", "GREATER_THAN" },
            { ">=", "GREATER_THAN_OR_EQUAL" },
        };

        // The list controls, set when they are rendered.
        private SfListBox<string[], AeqxJZ> Ae5qVK;
        private SfListBox<string[], AeqxJZ> Ae5jXb;
        private SfListBox<string[], string> AejZY;
        private SfListBox<string[], string> AeJZ8w;
        private SfListBox<string[], string> Ae1k2qg;
        private SfDropDownList<string, AeqxJZ> dimensionDropDown;
        private SfDropDownList<string, AeqxJZ> metricDropDown;

        // Backing values of the form's properties.
        private string[] Ae0kv;
        private bool AeQvq;
        private bool AewY;
        private bool AejZb;
        private string AexJV;
        private string Aek4qb;
        private bool AeJwQ;
        private string Aek9x = aeCore.g[979];
        private string Ae3x;
        private string Aej = aeCore.g[754];
        private string Ae4vXZ;
        private bool AeX2z = true;
        private bool Ae2jg;
        private bool AeqZV;
        private bool Ae9xJ;
        private string AeXG;
        private string AeYq;
        private string AekW;
        private string AeXyX;
        private bool Ae0x5q;
        private string Aeq1zK;
        private string AeG;
        private string AeQ2wq;
        private string[] AeXy;
        private string[] Aexb;
        private string AeJX0g;
        private string[] AeQxj;
        private string AeqK;
        private string Ae2w6x0j;
        private string Ae4gqj;

        /// <summary>The chosen dimensions: the list box's items once it is shown, else a copy of AeQGB.</summary>
        private async Task<List<AeqxJZ>> GetReportDimensions()
        {
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;
            var dimensions = new List<AeqxJZ>(AeQGB);
            if (Ae5qVK != null)
            {
                IEnumerable<AeqxJZ> dataList = Ae5qVK.GetDataList();
                dimensions = dataList == null ? new List<AeqxJZ>() : dataList.ToList();
            }
            return dimensions;
        }
    }
}
