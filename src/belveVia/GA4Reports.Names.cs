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
        private static string Ae9jJqV => aeCore.Ae9jJqV;
        private List<string> Ae8qXVG { get => configurationLines; set => configurationLines = value; }
        private string Ae5y6kz { get => Description; set => Description = value; }
        private string AeQVZ9y { get => FilterFieldName; set => FilterFieldName = value; }
        private int[] AeY9x7v { get => IDs; set => IDs = value; }
        private string Ae5q0j2j { get => QueryType; set => QueryType = value; }
        private string Ae3q8bw { get => DMtype; set => DMtype = value; }
        private string Aeb8kb { get => VarName; set => VarName = value; }
        private IEnumerable<string> Aej8g7k => RequestDimensionMetricType;
        private ICollection<string> Aejvz => RequestFilterFieldType;
        private ICollection<string> AejQW => RequestDateRange;
        private ICollection<string> Ae1xK9q => RequestEndDate;
        private ObservableCollection<string> AevZY => GA4_MetricName_Dimension;
        private SemaphoreSlim Connection { get => semaphore; set => semaphore = value; }

        // Backing values of the form properties whose twins in the settings part hold the starting values.
        private string Ae6bG { get => RequestDimensionMetric; set => RequestDimensionMetric = value; }
        private string AeB8zz { get => RequestDimensionMetricTypeName; set => RequestDimensionMetricTypeName = value; }
        private DateTime? Ae0q0vb { get => RequestStartDate; set => RequestStartDate = value; }
        private string Aek1y { get => RequestFilterFieldTypeName; set => RequestFilterFieldTypeName = value; }
        private string Ae9qzY { get => FunctionRefName; set => FunctionRefName = value; }
        private string Aexx { get => RequestDateRangeType; set => RequestDateRangeType = value; }
        private string AeY2vV { get => RequestDateType; set => RequestDateType = value; }
        private DateTime? Ae7jZG { get => RequestDateReference; set => RequestDateReference = value; }
        private string Aew4w { get => RequestEndDateType; set => RequestEndDateType = value; }
        private string Ae8jxY { get => CharsToExcludeFunctionRefName; set => CharsToExcludeFunctionRefName = value; }
        private string Ae4xjg { get => CharsToExcludeVarName; set => CharsToExcludeVarName = value; }
        private DateTime AeQ6w { get => DateStart; set => DateStart = value; }
        private DateTime Aev7z { get => DateEnd; set => DateEnd = value; }
        private string AexxQ { get => downFunctionsFolderName; set => downFunctionsFolderName = value; }
        private string AevXy { get => GA4_MetricName_DimensionUrl; set => GA4_MetricName_DimensionUrl = value; }
        private string Aeb5zq { get => GA4_MetricName_Dimension_ScopeUrl; set => GA4_MetricName_Dimension_ScopeUrl = value; }
        private string AeJx1w { get => GA4_MetricName_Dimension_CategoryUrl; set => GA4_MetricName_Dimension_CategoryUrl = value; }

        // The sign-in panel as AuthorizeAsync sets it.
        private string LaunchPage { get => AeYJ; set => AeYJ = value; }
        private string LocalFileName { get => Ae4y; set => Ae4y = value; }
        private string LaunchButtonText { get => AeB; set => AeB = value; }
        private string SelectedPropertyId { get => Aebzv; set => Aebzv = value; }
        private bool IsRunningLocally { get => AeVj; set => AeVj = value; }
        private bool IsRootFile { get => AevQ; set => AevQ = value; }
        private Dictionary<string, string> parameters { get => Ae5jkZ; set => Ae5jkZ = value; }

        #endregion

        #region readable twins in the compatibility check and the footer and sign-in buttons
        private string ReportResult { get => AeKby; set => AeKby = value; }
        private string EndpointError { get => Ae5y6kz; set => Ae5y6kz = value; }
        private string ConnectorToken => AeQVZ9y;
        private string ConnectorAccount => AegZ1x;
        private string SelectedProperty => Ae5q0j2j;
        private string CaseSensitiveSuffix => extraOperator;

        private PopupWindow galneLor => AeqWZ6y;
        private Dictionary<string, string> Overrides => Ae5jkZ;
        private CancellationTokenSource aeCTS => AeQ1jjX;
        private bool aeEditMode { get => Ae7xxJ; set => Ae7xxJ = value; }
        private string aeEditValue => SelectedPropertyId;
        private SemaphoreSlim aeEditLock => Connection;
        private string aeExecutingJob { get => Ae5y6kz; set => Ae5y6kz = value; }
        private List<string> aeProperty => Ae8qXVG;
        private IEnumerable<AeqxJZ> aeItems => AeX3zv;
        private SfListBox<string[], AeqxJZ> aeGrid => Ae5jXb;
        #endregion

        #region names of the render tree
        private string statusStyle => AeQXK5j;
        private string statusText => Ae5y6kz;
        private bool isLoggingIn => Ae7xxJ;
        private string loginStepOneColor => LaunchPage;
        private string loginUrl { get => LocalFileName; set => LocalFileName = value; }
        private bool loginUrlEnabled => IsRunningLocally;
        private string loginStepTwoColor => LaunchButtonText;
        private string referenceName { get => SelectedPropertyId; set => SelectedPropertyId = value; }
        private bool referenceNameEnabled => IsRootFile;
        private int[] expandedIndices { get => AeY9x7v; set => AeY9x7v = value; }

        private IEnumerable<string> loginAccounts => Aew2xB;
        private string selectedLoginAccount { get => AeX5y5w; set => AeX5y5w = value; }
        private string loginAccountValue => Ae8gQx;
        private IEnumerable<Item> gaAccounts => Aey9wk;
        private string selectedGaAccount { get => Aexk8w; set => Aexk8w = value; }
        private IEnumerable<Item> gaProperties => AeY2zv;
        private string selectedGaProperty { get => Ae0jgG; set => Ae0jgG = value; }
        private string propertyValue => AeYW1b;

        private IEnumerable<FieldItem> presetReports => MonthNames;
        private string selectedPresetReport { get => AeQ7bX9k; set => AeQ7bX9k = value; }

        private IEnumerable<FieldItem> dimensionChoices => AeG9y;
        private SfDropDownList<string, FieldItem> dimensionDropDown { get => Ae7y9z; set => Ae7y9z = value; }
        private IEnumerable<FieldItem> reportDimensions => AeQGB;
        private string[] highlightedDimensions { get => Ae4jv; set => Ae4jv = value; }
        private SfListBox<string[], FieldItem> dimensionListBox { get => Ae5qVK; set => Ae5qVK = value; }
        private bool includeCalculatedMetrics { get => AeVx; set => AeVx = value; }
        private IEnumerable<FieldItem> metricChoices => Aeqb0k;
        private SfDropDownList<string, FieldItem> metricDropDown { get => AeQX2q; set => AeQX2q = value; }
        private IEnumerable<FieldItem> reportMetrics => AeX3zv;
        private string[] highlightedMetrics { get => Ae4wz; set => Ae4wz = value; }
        private SfListBox<string[], FieldItem> metricListBox { get => Ae5jXb; set => Ae5jXb = value; }

        private int dateTabIndex { get => AekQ2q; set => AekQ2q = value; }
        private IEnumerable<string> datePresets => Aej8g7k;
        private string selectedDatePreset { get => Aeg9b; set => Aeg9b = value; }
        private bool useStartDate { get => AeQW9b; set => AeQW9b = value; }
        private string startDateMode { get => Ae9y2jY; set => Ae9y2jY = value; }
        private DateTime? startDate { get => AeQ2gG; set => AeQ2gG = value; }
        private IEnumerable<string> startOfOptions => Aejvz;
        private string startOf { get => Aeyv; set => Aeyv = value; }
        private string startValue { get => Aexwb; set => Aexwb = value; }
        private bool useDuration { get => AeQQ6q; set => AeQQ6q = value; }
        private string durationCount { get => Ae7qKK; set => Ae7qKK = value; }
        private IEnumerable<string> durationUnits => AejQW;
        private string durationUnit { get => AeVV; set => AeVV = value; }
        private bool useEndDate { get => AeJKB; set => AeJKB = value; }
        private string endDateMode { get => AeWwK; set => AeWwK = value; }
        private DateTime? endDate { get => AejY2q; set => AejY2q = value; }
        private IEnumerable<string> endOfOptions => Ae1xK9q;
        private string endOf { get => Ae8q6qx; set => Ae8q6qx = value; }
        private string endValue { get => Ae2k1w6j; set => Ae2k1w6j = value; }
        private string dateTimePickerFormat => ShortDatePattern;

        private string dateComparison { get => Aeb8kb; set => Aeb8kb = value; }
        private bool showDifference { get => AeQxB; set => AeQxB = value; }
        private bool showPercentChanged { get => AeV6k; set => AeV6k = value; }
        private string compareStartMode { get => Ae6x6qx; set => Ae6x6qx = value; }
        private DateTime compareStartDate { get => Ae3k3q; set => Ae3k3q = value; }
        private string compareStartValue { get => Ae2bW; set => Ae2bW = value; }
        private string compareEndMode { get => AeKz1y; set => AeKz1y = value; }
        private DateTime compareEndDate { get => AeW6k; set => AeW6k = value; }
        private string compareEndValue { get => Ae1qzJ; set => Ae1qzJ = value; }

        private IEnumerable<FieldItem> filterFields => AeJvq;
        private string selectedFilterField { get => Aey0y; set => Aey0y = value; }
        private IEnumerable<string> filterCriteria => AeJQg;
        private string selectedFilterCriterion { get => AevB; set => AevB = value; }
        private string filterValue { get => AeK6vG; set => AeK6vG = value; }
        private IEnumerable<string> dimensionFilters => AejbV;
        private string[] highlightedDimensionFilters { get => Ae2bJ; set => Ae2bJ = value; }
        private SfListBox<string[], string> dimensionFilterListBox { get => AejZY; set => AejZY = value; }
        private IEnumerable<string> metricFilters => Ae4jbb;
        private string[] highlightedMetricFilters { get => Ae5b6x; set => Ae5b6x = value; }
        private SfListBox<string[], string> metricFilterListBox { get => AeJZ8w; set => AeJZ8w = value; }
        private string filterRawValue { get => Ae7xqw; set => Ae7xqw = value; }

        private IEnumerable<FieldItem> sortFields => AeQ5b2y;
        private string selectedSortField { get => AeJq; set => AeJq = value; }
        private IEnumerable<string> sortTypes => DIMENSIONSMETRICS;
        private string selectedSortType { get => Ae3q8bw; set => Ae3q8bw = value; }
        private IEnumerable<string> sortRules => AevZY;
        private string[] highlightedSortRules { get => Ae8q3yv; set => Ae8q3yv = value; }
        private SfListBox<string[], string> sortRuleListBox { get => Ae1k2qg; set => Ae1k2qg = value; }
        private string maxRows { get => AeKqx; set => AeKqx = value; }

        private string dateOutputFormat { get => Ae7bky; set => Ae7bky = value; }
        private string timeMetricUnit { get => Aeyjw; set => Aeyjw = value; }
        private IEnumerable<Item> splitByOptions => IsReady;
        private string splitBy { get => Ae5q0j2j; set => Ae5q0j2j = value; }
        private string annotationsMode { get => AexQK; set => AexQK = value; }

        private string calculatedMetricName { get => Ae5j0qV; set => Ae5j0qV = value; }
        private string calculatedMetricFormula { get => AeQx7v; set => AeQx7v = value; }
        private string lookupFieldName { get => AeQq; set => AeQq = value; }
        private IEnumerable<string> calculatedMetrics => Ae7jG8j;
        private string[] highlightedCalculatedMetrics { get => AeyX; set => AeyX = value; }

        private string notes { get => Aeg4gx; set => Aeg4gx = value; }
        #endregion
    }
}
