using Microsoft.AspNetCore.Components;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        [Inject] NavigationManager nm { get; set; } = null;
        [Inject] aeDatabaseService DatabaseService { get; set; } = null;
        [Inject] SfDialogService DialogService { get; set; } = null;

        /// <summary>The status shown while nothing is wrong.</summary>
        private static string description = "Change the data before it is written";
        /// <summary>The first pivot choice: no pivot.</summary>
        private static string Ae6qjQX = "(none)";

        private string AejZgV;
        private List<string> Ae8qXVG;
        /// <summary>The query's name and the file it wrote when the page opened.</summary>
        private string AeQ5jjy;
        private string AeqK4j4k;
        /// <summary>The error of the last run of the blocks, stored as the query's status.</summary>
        private string Ae2j9z3zq;

        // The six blocks of function lines: pivot, arrange, filter, sort, count, write to text file.
        private List<string> AeJZ6kX = new List<string>();
        private List<string> AeqBYY = new List<string>();
        private List<string> Aeqw9by = new List<string>();
        private List<string> Ae6j2j2qg = new List<string>();
        private List<string> top = new List<string>();
        private List<string> AeWjY = new List<string>();

        // Backing fields of the properties.
        private bool AegQQ, Aeqx9bb, Ae6qq6jg, Ae0q9v3qJ, Ae3qJxQ, AeKJ4z, AeqVj, AeqJ4g, sortByName, Ae9qB3b2x;
        private string Ae3xv, Ae0wg, Aeq0x, Ae8g0zg, AekB, arrangeSortOrder, AekW, AeXK, AeXyX, filterMode, AeG0z, Ae5kJ8j, Aeb5zX;
        private string[] pivotKeepColumnsSelected, arrangeColumnsSelected, filterRulesSelected, sortRulesSelected;

        // Pivot: target choices, key (cell value) choices, columns to keep, aggregations.
        private ObservableCollection<string> AeJjZ = new ObservableCollection<string>();
        private ObservableCollection<string> Ae0x9kj = new ObservableCollection<string>();
        private ObservableCollection<string> Ae1q0gy = new ObservableCollection<string>();
        private ObservableCollection<string> Ae0qBV = new ObservableCollection<string>();
        private SfListBox<string[], string> ListPivotKeepColumns;

        // Arrange: the column list, its list box and the headers it is made from.
        private ObservableCollection<string> AebXb = new ObservableCollection<string>();
        private SfListBox<string[], string> AeVX9v;
        private SortedDictionary<int, string> AexJk = new SortedDictionary<int, string>();

        // Filter: columns, criteria, rules, the headers, the column indexes and the chosen column.
        private ObservableCollection<string> AeJvq = new ObservableCollection<string>();
        private ObservableCollection<string> AeJQg = new ObservableCollection<string>();
        private ObservableCollection<string> AeXGg = new ObservableCollection<string>();
        private SortedDictionary<int, string> Ae3x5yZ = new SortedDictionary<int, string>();
        private List<int> AeVjvQ = new List<int>();
        private List<string> AeQ2w = new List<string>();
        private int AeQQkb, AeA9g;

        // Sort: columns, rules and the headers.
        private ObservableCollection<string> AexkX = new ObservableCollection<string>();
        private ObservableCollection<string> AevZY = new ObservableCollection<string>();
        private SortedDictionary<int, string> AeK3bb = new SortedDictionary<int, string>();

        // Write to text file: folder, file name, date format, timestamp, file type, and the
        // settings of the last run.
        private string Ae0vJ3b, AeBvg, AevjV, AekbQ, Aeqbx;
        private string Ae0wV5, AesKV, AeJ1Q, AeA5, Aepg;
        private bool AeesW7;

        private PopupWindow popupWindow;

        private aeTable table;

        private string selectedValue;

        /// <summary>
        /// Protected so the page's razor markup can read it.
        /// </summary>
        protected bool isBusy;

        /// <summary>
        /// The value type is string[], so each list box reports its selection as an array of the
        /// picked string items.
        /// </summary>
        private SfListBox<string[], string> firstListBox;

        private SfListBox<string[], string> secondListBox;

        private SfListBox<string[], string> thirdListBox;

        private SfListBox<string[], string> fourthListBox;
    }
}
