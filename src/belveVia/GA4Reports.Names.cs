/*
 * Property aliases for the partial GA4Reports class. Each one forwards get and set, or only get,
 * to a field or to another property, so the render tree, the logic and the other parts can use
 * different names for the same storage. Several aliases chain through one another, so a write
 * through any name in a chain lands in the same backing member, and several different names share
 * one target. Nothing here holds state of its own, and changing the target of one alias moves
 * every name that leads through it.
 */
using System.Collections.ObjectModel;
using Syncfusion.Blazor.DropDowns;
using FieldItem = PririTia.belveVia.AeqxJZ;

namespace PririTia.belveVia
{
    /// <summary>
    /// The report wizard's parts call one member by several names: the render tree by readable
    /// names, the logic by short names, and some files by readable twins of those. Each name here
    /// leads to the one member that does the job.
    /// </summary>
    public partial class GA4Reports
    {
        #region twins of the logic's names
        /// <summary>
        /// Read-only and static, so it can be used without an instance; each read just returns
        /// aeCore's value.
        /// </summary>
        private static string Ae9jJqV => aeCore.Ae9jJqV;
        /// <summary>
        /// Setting Ae8qXVG replaces the configurationLines list itself, and aeProperty reads that
        /// same list.
        /// </summary>
        private List<string> Ae8qXVG { get => configurationLines; set => configurationLines = value; }
        private string Ae5y6kz { get => Description; set => Description = value; }
        private string AeQVZ9y { get => FilterFieldName; set => FilterFieldName = value; }
        private string Ae5q0j2j { get => QueryType; set => QueryType = value; }
        private string Ae3q8bw { get => DMtype; set => DMtype = value; }
        private string Aeb8kb { get => VarName; set => VarName = value; }
        private ObservableCollection<string> AevZY => GA4_MetricName_Dimension;
        /// <summary>
        /// Connection is itself aliased as aeEditLock below, so both names reach the same semaphore
        /// field.
        /// </summary>
        private SemaphoreSlim Connection { get => semaphore; set => semaphore = value; }

        // Backing values of the form properties whose twins in the settings part hold the starting values.
        private string Ae6bG { get => RequestDimensionMetric; set => RequestDimensionMetric = value; }
        private string AeB8zz { get => RequestDimensionMetricTypeName; set => RequestDimensionMetricTypeName = value; }
        /// <summary>
        /// Nullable, so an unset start date reads as null rather than DateTime.MinValue.
        /// </summary>
        private DateTime? Ae0q0vb { get => RequestStartDate; set => RequestStartDate = value; }
        private string Aek1y { get => RequestFilterFieldTypeName; set => RequestFilterFieldTypeName = value; }
        private string Ae9qzY { get => FunctionRefName; set => FunctionRefName = value; }
        private string Aexx { get => RequestDateRangeType; set => RequestDateRangeType = value; }
        private string AeY2vV { get => RequestDateType; set => RequestDateType = value; }
        private DateTime? Ae7jZG { get => RequestDateReference; set => RequestDateReference = value; }
        private string Aew4w { get => RequestEndDateType; set => RequestEndDateType = value; }
        private string Ae8jxY { get => CharsToExcludeFunctionRefName; set => CharsToExcludeFunctionRefName = value; }
        private string Ae4xjg { get => CharsToExcludeVarName; set => CharsToExcludeVarName = value; }
        /// <summary>
        /// Non-nullable, unlike Ae0q0vb, so these always hold a date.
        /// </summary>
        private DateTime AeQ6w { get => DateStart; set => DateStart = value; }
        private DateTime Aev7z { get => DateEnd; set => DateEnd = value; }
        private string AexxQ { get => downFunctionsFolderName; set => downFunctionsFolderName = value; }
        private string AevXy { get => GA4_MetricName_DimensionUrl; set => GA4_MetricName_DimensionUrl = value; }
        private string Aeb5zq { get => GA4_MetricName_Dimension_ScopeUrl; set => GA4_MetricName_Dimension_ScopeUrl = value; }
        private string AeJx1w { get => GA4_MetricName_Dimension_CategoryUrl; set => GA4_MetricName_Dimension_CategoryUrl = value; }

        // The sign-in panel as AuthorizeAsync sets it.
        private string SelectedPropertyId { get => Aebzv; set => Aebzv = value; }
        /// <summary>
        /// parameters and Overrides both reach Ae5jkZ, the sign-in result dictionary, so replacing
        /// it through parameters changes what Overrides returns.
        /// </summary>
        private Dictionary<string, string> parameters { get => Ae5jkZ; set => Ae5jkZ = value; }

        #endregion

        #region readable twins in the compatibility check and the footer and sign-in buttons
        private string ReportResult { get => AeKby; set => AeKby = value; }
        /// <summary>
        /// EndpointError, aeExecutingJob and statusText all end at Description through Ae5y6kz, so
        /// setting an error or a job text changes what statusText returns.
        /// </summary>
        private string EndpointError { get => Ae5y6kz; set => Ae5y6kz = value; }
        private string ConnectorToken => AeQVZ9y;
        private string ConnectorAccount => AegZ1x;
        /// <summary>
        /// SelectedProperty and splitBy both resolve through Ae5q0j2j to QueryType, so they always
        /// read the same value.
        /// </summary>
        private string SelectedProperty => Ae5q0j2j;
        private string CaseSensitiveSuffix => extraOperator;

        private PopupWindow galneLor => AeqWZ6y;
        private Dictionary<string, string> Overrides => Ae5jkZ;
        private CancellationTokenSource aeCTS => AeQ1jjX;
        /// <summary>
        /// Reads through SelectedPropertyId to Aebzv, the same member that referenceName reads and
        /// writes.
        /// </summary>
        private string aeEditValue => SelectedPropertyId;
        private SemaphoreSlim aeEditLock => Connection;
        private string aeExecutingJob { get => Ae5y6kz; set => Ae5y6kz = value; }
        private List<string> aeProperty => Ae8qXVG;
        /// <summary>
        /// aeItems and reportMetrics both return AeX3zv, and aeGrid and metricListBox both return
        /// Ae5jXb. The metric list and its control are therefore one pair under two naming schemes.
        /// </summary>
        private IEnumerable<AeqxJZ> aeItems => AeX3zv;
        private SfListBox<string[], AeqxJZ> aeGrid => Ae5jXb;
        #endregion

        #region names of the render tree
        private string statusText => Ae5y6kz;
        private string referenceName { get => SelectedPropertyId; set => SelectedPropertyId = value; }

        private IEnumerable<string> loginAccounts => Aew2xB;
        private string selectedLoginAccount { get => AeX5y5w; set => AeX5y5w = value; }
        private IEnumerable<Item> gaProperties => AeY2zv;
        private string propertyValue => AeYW1b;

        private string selectedPresetReport { get => AeQ7bX9k; set => AeQ7bX9k = value; }

        /// <summary>
        /// The getters hand out the ObservableCollection fields themselves, typed as IEnumerable,
        /// so the render tree sees later changes made to those collections.
        /// </summary>
        private IEnumerable<FieldItem> reportDimensions => AeQGB;
        /// <summary>
        /// The list-box properties have setters so that a rendered control's reference can be
        /// stored into its backing field; until that happens the field is null.
        /// </summary>
        private SfListBox<string[], FieldItem> dimensionListBox { get => Ae5qVK; set => Ae5qVK = value; }
        private IEnumerable<FieldItem> reportMetrics => AeX3zv;
        private SfListBox<string[], FieldItem> metricListBox { get => Ae5jXb; set => Ae5jXb = value; }

        private bool useStartDate { get => AeQW9b; set => AeQW9b = value; }
        private string startDateMode { get => Ae9y2jY; set => Ae9y2jY = value; }
        private bool useDuration { get => AeQQ6q; set => AeQQ6q = value; }
        private bool useEndDate { get => AeJKB; set => AeJKB = value; }
        private string endDateMode { get => AeWwK; set => AeWwK = value; }

        /// <summary>
        /// dateComparison goes through Aeb8kb to VarName.
        /// </summary>
        private string dateComparison { get => Aeb8kb; set => Aeb8kb = value; }
        private bool showDifference { get => AeQxB; set => AeQxB = value; }
        private bool showPercentChanged { get => AeV6k; set => AeV6k = value; }
        private string compareStartMode { get => Ae6x6qx; set => Ae6x6qx = value; }
        private string compareEndMode { get => AeKz1y; set => AeKz1y = value; }

        private string selectedFilterCriterion { get => AevB; set => AevB = value; }
        private string filterValue { get => AeK6vG; set => AeK6vG = value; }
        private IEnumerable<string> dimensionFilters => AejbV;
        private SfListBox<string[], string> dimensionFilterListBox { get => AejZY; set => AejZY = value; }
        private IEnumerable<string> metricFilters => Ae4jbb;
        private SfListBox<string[], string> metricFilterListBox { get => AeJZ8w; set => AeJZ8w = value; }
        private string filterRawValue { get => Ae7xqw; set => Ae7xqw = value; }

        private IEnumerable<FieldItem> sortFields => AeQ5b2y;
        private string selectedSortField { get => AeJq; set => AeJq = value; }
        /// <summary>
        /// selectedSortType goes through Ae3q8bw to DMtype.
        /// </summary>
        private string selectedSortType { get => Ae3q8bw; set => Ae3q8bw = value; }
        /// <summary>
        /// Returns GA4_MetricName_Dimension through AevZY, so the sort rules are that same
        /// collection.
        /// </summary>
        private IEnumerable<string> sortRules => AevZY;
        private SfListBox<string[], string> sortRuleListBox { get => Ae1k2qg; set => Ae1k2qg = value; }

        private string splitBy { get => Ae5q0j2j; set => Ae5q0j2j = value; }

        private IEnumerable<string> calculatedMetrics => Ae7jG8j;

        private string notes { get => Aeg4gx; set => Aeg4gx = value; }
        #endregion
    }
}
