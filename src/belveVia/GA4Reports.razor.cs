using Microsoft.AspNetCore.Components;
using System.Threading;
using Ga4Item = PririTia.belveVia.Item;

namespace PririTia.belveVia
{
    /// <summary>
    /// Make query and post results
    /// </summary>
    [Route("/googleanalytics/ga4reports")]
    public partial class GA4Reports : ComponentBase
    {
        /// <summary>
        /// Pop up window ref
        /// </summary>
        PopupWindow AeqWZ6y;

        /// <summary>
        /// current view id (to avoid using changeHTML url, directly change view by
        /// store current view id in the db - when change it will update the URL and
        /// cause page to refresh e.g. sync account for new account)
        /// </summary>
        string aeCurrentViewId;
        /// <summary>
        /// Id of the query currently chosen, kept alongside the current view id.
        /// </summary>
        string aeCurrentQueryId;

        /// <summary>
        /// try to cancel on left the page
        /// </summary>
        CancellationTokenSource cts;

        /// <summary>
        /// view syncfusion control
        /// </summary>
        Syncfusion.Blazor.DropDowns.SfDropDownList<string, Ga4Item> listViewsPickerObj;

        /// <summary>
        /// select view object
        /// </summary>
        Ga4Item accountSelected;

        /// <summary>
        /// index of account picker
        /// </summary>
        Syncfusion.Blazor.DropDowns.SfListBox<string[], Ga4Item> accountPickeObj;

        //build query related variables

        /// <summary>
        /// query list control
        /// </summary>
        Syncfusion.Blazor.DropDowns.SfDropDownList<string, Ga4Item> queryListObj;

        /// <summary>
        /// current selected query group
        /// </summary>
        Ga4Item selectedQueryGroup;

        /// <summary>
        /// query list
        /// </summary>
        Syncfusion.Blazor.DropDowns.SfListBox<string[], Ga4Item> queryListPickerObj;

        /// <summary>
        /// holds all the indexes of queries
        /// </summary>
        string[] selectedIndex;

        /// <summary>
        /// holds the available metrics
        /// </summary>
        Syncfusion.Blazor.DropDowns.SfListBox<string[], string> galneLorGA4MetricsObj;

        /// <summary>
        /// holds selected metrics
        /// </summary>
        string[] galneLorGA4SelectedMetrics;

        /// <summary>
        /// Dimension list control; the user's choices are kept in selectedDimensionsString.
        /// </summary>
        Syncfusion.Blazor.DropDowns.SfListBox<string[], string> galneLorGA4DimensionsObj;

        /// <summary>
        /// Starts empty rather than null so that a query can be built with no dimensions selected.
        /// </summary>
        string[] selectedDimensionsString = new string[] { };

        /// <summary>
        /// Filter text applied to the dimensions; it can stay null when no filter is set.
        /// </summary>
        string dimensionFilter;

        /// <summary>
        /// Constants list control; the user's choices are kept in selectedConstants.
        /// </summary>
        Syncfusion.Blazor.DropDowns.SfListBox<string[], string> aeConstants;

        /// <summary>
        /// Starts empty rather than null so that counting or joining the selected constants works
        /// before the user picks any.
        /// </summary>
        string[] selectedConstants = new string[] { };

        /// <summary>
        /// Separator between a constant's name and its value, so it must not appear inside a
        /// constant name.
        /// </summary>
        const char delimiter = '=';

        /// <summary>
        /// Prefix paired with the '=' delimiter when constants are built as text; the two are meant
        /// to be used together, so changing one alone can break how constants are written and read.
        /// </summary>
        const string delimiterSuffix = "set ";
    }
}
