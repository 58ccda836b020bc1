/*
 * Keeps the settings and selection state of a Blazor component that requests GA4 report data,
 * reads keyed values from a list of configuration lines, and reacts when the user picks a login
 * account. The three config readers scan configurationLines for lines that begin with Ae9jJqV, the
 * key and "=", and take the text after the first '='. GetConfigSetting returns the first match,
 * GetConfigSettings returns all matches, and GetConfigDate parses the first match as a date. The
 * selection handler shows a busy state, resets the account value, loads accounts under a
 * cancellation scope, and then clears the busy state on the UI context whether loading succeeded
 * or failed. GetSortRules returns sort candidates taken either from GA4_MetricName_Dimension or
 * from Ae1k2qg's data list.
 */
using PririTia;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Kanban;
using Syncfusion.Blazor.Navigations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static System.Collections.Specialized.BitVector32;
using static System.Net.WebRequestMethods;
using System.Security.Cryptography;

#pragma warning disable forms
namespace PririTia.belveVia
{
	public partial class GA4Reports : ComponentBase
	{
		/// <summary>
		/// Blazor fills both services after construction, so the null! initialisers only silence
		/// nullable warnings; the services must not be used from a constructor.
		/// </summary>
		[Inject]
		NavigationManager nm { get; set; } = null!;
		[Inject]
		SfDialogService DialogService { get; set; } = null!;

		#region properties & tools
		/// <summary>
		/// Returns the text after the first '=' of the first matching line, or null when no line
		/// matches. For example, if the prefix were "P", the key "id" and the line "Pid=a=b", the
		/// result would be "a=b", because IndexOf stops at the first '='.
		/// </summary>
		internal string? GetConfigSetting(string name)
		{
			foreach (string line in configurationLines)
			{
				// Null and empty lines fall through the empty branch, so the loop moves on to the
				// next line.
				if (string.IsNullOrEmpty(line))
				{
				}
				else if (line.StartsWith(Ae9jJqV + name + "="))
				{
					return line.Substring(line.IndexOf('=') + 1);
				}
			}
			// Null means the key is absent, while a line such as prefix+"id=" yields "", so
			// callers can tell the two cases apart.
			return null;
		}

		/// <summary>
		/// Uses the same matching as GetConfigSetting but keeps every match in line order,
		/// duplicates included; the result is an empty list, never null, when nothing matches.
		/// </summary>
		internal List<string> GetConfigSettings(string name)
		{
			List<string> values = new List<string>();
			foreach (string line in configurationLines)
			{
				if (string.IsNullOrEmpty(line))
				{
				}
				else if (line.StartsWith(Ae9jJqV + name + "="))
				{
					values.Add(line.Substring(line.IndexOf('=') + 1));
				}
			}
			return values;
		}

		/// <summary>
		/// Only the first matching line counts; a missing key or a value that is not exactly
		/// yyyy-MM-dd gives DateTime.Now, with its time of day, while a parsed value is at
		/// midnight.
		/// </summary>
		internal DateTime GetConfigDate(string name)
		{
			DateTime value = DateTime.Now;
			foreach (string line in configurationLines)
			{
				if (string.IsNullOrEmpty(line))
				{
				}
				else if (line.StartsWith(Ae9jJqV + name + "="))
				{
					bool parsed = DateTime.TryParseExact(line.Substring(line.IndexOf('=') + 1), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
					// A failed TryParseExact leaves value at default(DateTime), so the current
					// time must be restored here.
					if (!parsed) value = DateTime.Now;
					// Stops at the first match, so later duplicate keys are ignored, unlike in
					// GetConfigSettings.
					break;
				}
			}
			return value;
		}

		private bool isFirstLoad = true;
		private string? configurationName = null;
		/// <summary>
		/// Starts empty, so until it is filled the readers return null, an empty list or the
		/// current time.
		/// </summary>
		private List<string> configurationLines = new List<string>();
		private string AND = aeCore.g[347];
		private string OR = aeCore.g[468];
		private string OR2 = aeCore.g[348];
		private string NOT = aeCore.g[469];
		private string extraOperator = aeCore.g[470];
		private List<string> auxiliaryList = new List<string>();

		/// <summary>
		/// Default text that each account selection puts back into Description before any failure
		/// message can replace it.
		/// </summary>
		private static string description = "Get data for selected report";
		public string Description { get; set; } = description;
		int[] expandedIndices { get; set; } = new int[1];

		List<AeqxJZ> presetReports
		{ get; set; } = new List<AeqxJZ>
		{
			new AeqxJZ(aeCore.g[1046], aeCore.g[1047]),
			new AeqxJZ(aeCore.g[1048], aeCore.g[1049]),
			new AeqxJZ(aeCore.g[1050], aeCore.g[1049]),
			new AeqxJZ(aeCore.g[1051], aeCore.g[1049]),
			new AeqxJZ(aeCore.g[1052], aeCore.g[1049]),
			new AeqxJZ(aeCore.g[1053], aeCore.g[1054]),
			new AeqxJZ(aeCore.g[1055], aeCore.g[1054]),
			new AeqxJZ(aeCore.g[1056], aeCore.g[1054]),
			new AeqxJZ(aeCore.g[1057], aeCore.g[1058]),
			new AeqxJZ(aeCore.g[1059], aeCore.g[1058]),
			new AeqxJZ(aeCore.g[1060], aeCore.g[1058]),
			new AeqxJZ(aeCore.g[1061], aeCore.g[1058]),
			new AeqxJZ(aeCore.g[1062], aeCore.g[1058]),
			new AeqxJZ(aeCore.g[1063], aeCore.g[1064]),
			new AeqxJZ(aeCore.g[1065], aeCore.g[1064]),
			new AeqxJZ(aeCore.g[1066], aeCore.g[1064]),
			new AeqxJZ(aeCore.g[1067], aeCore.g[1064]),
			new AeqxJZ(aeCore.g[1068], aeCore.g[1069]),
			new AeqxJZ(aeCore.g[1070], aeCore.g[1069]),
			new AeqxJZ(aeCore.g[1071], aeCore.g[1069]),
			new AeqxJZ(aeCore.g[1072], aeCore.g[1069]),
			new AeqxJZ(aeCore.g[1073], aeCore.g[1069]),
			new AeqxJZ(aeCore.g[1074], aeCore.g[1069]),
			new AeqxJZ(aeCore.g[1075], aeCore.g[1076]),
			new AeqxJZ(aeCore.g[1077], aeCore.g[1076]),
			new AeqxJZ(aeCore.g[1078], aeCore.g[1076]),
			new AeqxJZ(aeCore.g[1079], aeCore.g[1076]),
			new AeqxJZ(aeCore.g[1080], aeCore.g[1076]),
			new AeqxJZ(aeCore.g[1081], aeCore.g[1082]),
			new AeqxJZ(aeCore.g[1083], aeCore.g[1082]),
			new AeqxJZ(aeCore.g[1084], aeCore.g[1082]),
			new AeqxJZ(aeCore.g[1085], aeCore.g[1082])
		};
		/// <summary>
		/// Starts at the same value as the first element of the first presetReports entry.
		/// </summary>
		string RequestDataRangeUnit { get; set; } = aeCore.g[1046];
		string? FilterFieldName { get; set; } = null;
		string? FilterByValue { get; set; } = null;
		string? FilterConnector { get; set; } = null;

		public ObservableCollection<string> columnValues { get; set; } = new ObservableCollection<string>();
		string? connectorFolderName = null;
		public ObservableCollection<Item> tableNames { get; set; } = new ObservableCollection<Item>();
		string? GetXMLtableSql = null;
		public ObservableCollection<Item> accountIdNames { get; set; } = new ObservableCollection<Item>();
		string? propPropertyId = null;
		string? infoUrl = null;

		public ObservableCollection<AeqxJZ> DataRangeUnit { get; set; } = new ObservableCollection<AeqxJZ>();
        public ObservableCollection<AeqxJZ> LastDays { get; set; } = new ObservableCollection<AeqxJZ>();
        public ObservableCollection<AeqxJZ> LastMonths { get; set; } = new ObservableCollection<AeqxJZ>();
		bool Version_1_Initialize = false;
        public ObservableCollection<AeqxJZ> Prior { get; set; } = new ObservableCollection<AeqxJZ>();
		public ObservableCollection<Item> splitByOptions { get; set; } = new ObservableCollection<Item>()
		{
			new Item(aeCore.g[787], aeCore.g[1136]),
			new Item(aeCore.g[511], aeCore.g[512]),
			new Item(aeCore.g[513], aeCore.g[514]),
			new Item(aeCore.g[515], aeCore.g[516]),
			new Item(aeCore.g[517], aeCore.g[518])
		};

		/// <summary>
		/// Starts at the same value as the first field of the first splitByOptions entry.
		/// </summary>
		public string QueryType { get; set; } = aeCore.g[787];
		private string sDistinct = aeCore.g[1137];

		private string? mainDaName = null;
		private string? dPropertyId = null;
		private string? aFieldName = null;

		public ObservableCollection<string> MainColumns { get; set; } = new ObservableCollection<string>();

		int intMetricColumnCount { get; set; } = 0;
		bool bIsObjectMerged = false;
		bool bIsNumeric = false;
		bool bIsGeneratingSQLCommandText = false;

		public ObservableCollection<string> datePresets { get; set; } = new ObservableCollection<string>()
		{
			aeCore.g[103],
			aeCore.g[104],
			aeCore.g[1146],
			aeCore.g[1147],
			aeCore.g[1148],
			aeCore.g[1149],
			aeCore.g[1150],
			aeCore.g[1151],
			aeCore.g[1152],
			aeCore.g[1153],
			aeCore.g[1154],
			aeCore.g[1155],
			aeCore.g[1156],
			aeCore.g[1157]
		};

		/// <summary>
		/// Starts at the ninth entry of datePresets.
		/// </summary>
		string RequestDimensionMetric { get; set; } = aeCore.g[1152];
		string RequestDimensionMetricTypeName { get; set; } = aeCore.g[99];

		/// <summary>
		/// Read once from the current culture when the component is created; a later change of
		/// culture does not update it.
		/// </summary>
		string dateTimePickerFormat
		{ get; } = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

		/// <summary>
		/// Set to the date on which the component was created, not to the date when the request is
		/// run.
		/// </summary>
		DateTime? RequestStartDate { get; set; } = DateTime.Today;

		/// <summary>
		/// Holds the same twelve entries as startOfOptions but is a separate collection, so editing
		/// one leaves the other unchanged.
		/// </summary>
		public ObservableCollection<string> endOfOptions { get; set; } = new ObservableCollection<string>()
		{
			aeCore.g[103],
			aeCore.g[104],
			aeCore.g[105],
			aeCore.g[106],
			aeCore.g[107],
			aeCore.g[108],
			aeCore.g[109],
			aeCore.g[110],
			aeCore.g[111],
			aeCore.g[112],
			aeCore.g[113],
			aeCore.g[114]
		};

		/// <summary>
		/// Starts at the fifth entry of endOfOptions.
		/// </summary>
		string RequestEndDateType { get; set; } = aeCore.g[107];
		private string? RequestEndDateName = null;
		private string? FunctionRefName = aeCore.g[942];

		public ObservableCollection<string> durationUnits { get; set; } = new ObservableCollection<string>()
		{
			aeCore.g[126],
			aeCore.g[127],
			aeCore.g[128]
		};

		/// <summary>
		/// Starts at the first entry of durationUnits.
		/// </summary>
		string RequestDateRangeType { get; set; } = aeCore.g[126];
		string RequestDateType { get; set; } = aeCore.g[118];

		DateTime? RequestDateReference { get; set; } = DateTime.Today;

		public ObservableCollection<string> startOfOptions { get; set; } = new ObservableCollection<string>()
		{
			aeCore.g[103],
			aeCore.g[104],
			aeCore.g[105],
			aeCore.g[106],
			aeCore.g[107],
			aeCore.g[108],
			aeCore.g[109],
			aeCore.g[110],
			aeCore.g[111],
			aeCore.g[112],
			aeCore.g[113],
			aeCore.g[114]
		};

		/// <summary>
		/// Starts at the first entry of startOfOptions.
		/// </summary>
		string RequestFilterFieldTypeName { get; set; } = aeCore.g[103];
		private string? RequestFilterFieldName = null;

		public string VarName { get; set; } = aeCore.g[1025];

		bool FilterAddFieldButtonDisabled = false;
		bool RequestButtonDisabled = false;

        string CharsToExcludeFunctionRefName { get; set; } = aeCore.g[272];
		string CharsToExcludeVarName { get; set; } = aeCore.g[272];

		private DateTime DateStart = DateTime.Today;
		string? DateStartName = null;
		private DateTime DateEnd = DateTime.Today;
        string? DateEndName = null;
		/// <summary>
		/// A dictionary initialiser adds each pair with Add, so a repeated key in this table or the
		/// next one throws when the component is constructed.
		/// </summary>
		private Dictionary<string, string> dbTypeConverter_MariaDB = new Dictionary<string, string>()
		{
			{ aeCore.g[142], aeCore.g[1158] },
			{ aeCore.g[1159], aeCore.g[1160] },
			{ aeCore.g[140],  aeCore.g[1161] },
			{ aeCore.g[141], aeCore.g[1162] },
			{ aeCore.g[1163], aeCore.g[1164] },
			{ aeCore.g[1165], aeCore.g[1166] },
			{ aeCore.g[143], aeCore.g[472] },
			{ aeCore.g[155], aeCore.g[1167] },
			{ aeCore.g[154], aeCore.g[1168] },
			{ aeCore.g[1169], aeCore.g[1170] },
			{ aeCore.g[152], aeCore.g[1171] },
			{ aeCore.g[153], aeCore.g[1172] },
			{ aeCore.g[1173], aeCore.g[1174] },
			{ aeCore.g[1175], aeCore.g[1176] }
		};
		private Dictionary<string, string> dbTypeConverter_MSAccess = new Dictionary<string, string>()
		{
			{ aeCore.g[139], aeCore.g[1177] },
			{ aeCore.g[1178], aeCore.g[1179] },
			{ aeCore.g[167], aeCore.g[1180] },
			{ aeCore.g[1181], aeCore.g[1182] },
			{ aeCore.g[169], aeCore.g[1183] },
			{ aeCore.g[1184], aeCore.g[1185] }

		};

        public ObservableCollection<AeqxJZ> DataAggregationTimeWindow { get; set; } = new ObservableCollection<AeqxJZ>();

		string? currentRequest = null;
		private ObservableCollection<string> Requests { get; set; } = new ObservableCollection<string>();
		protected string? fieldList = null;

		public ObservableCollection<string> ListOfDefinedDAs { get; set; } = new ObservableCollection<string>();
		public ObservableCollection<string> ListOfDefinedPropertyIDs { get; set; } = new ObservableCollection<string>();

        string downFunctionsFolderName { get; set; } = aeCore.g[258];
        public ObservableCollection<AeqxJZ> Days { get; set; } = new ObservableCollection<AeqxJZ>();
		string? selectedDay = null;

        private string?[] sortTypes { get; set; } = new string?[] { aeCore.g[1191], aeCore.g[797], aeCore.g[1192] };
		/// <summary>
		/// Starts at the first entry of sortTypes.
		/// </summary>
		private string DMtype { get; set; } = aeCore.g[1191];

		public ObservableCollection<string> GA4_MetricName_Dimension { get; set; } = new ObservableCollection<string>();

		private string GA4_MetricName_DimensionUrl { get; set; } = aeCore.g[1039];
		private string GA4_MetricName_Dimension_ScopeUrl { get; set; } = aeCore.g[1041];
		private string GA4_MetricName_Dimension_CategoryUrl { get; set; } = aeCore.g[1043];
		private string? GA4_MetricName_DimensionSelection = null;
		private string? GA4_MetricName_Dimension_ScopeSelection = null;
		bool GA4_MetricName_DimensionSwitchCheckBoxChecked = false;
		string GA4_MetricName_DimensionListBoxUrl { get; set; } = aeCore.g[979];
		string? GA4_MetricName_DimensionSearchTextBox = null;
		bool GA4_MetricName_DimensionCustomOnly = true;
		string? GA4_MetricName_Dimension_CategorySelection = null;
		string GA4_MetricName_DimensionSearchType = aeCore.g[754];
		bool GA4_MetricName_Dimension_CategorySwitchCheckBoxChecked = false;
        #endregion  

        /// <summary>
        /// Starts with a count of zero and a maximum of one, so a wait blocks until something calls
        /// Release, and a second Release with no wait in between throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim semaphore = new SemaphoreSlim(0, 1);
        internal Dictionary<string, string> QueryTableLiteralValuesInUnitDictionary = new Dictionary<string, string>();

        #region UI events

        private async Task OnLoginAccountSelect(SelectEventArgs<string> args)
		{
			// A null argument is ignored completely: no busy state is shown and no field changes.
			if (args != null)
			{
				Description = description;
				// Setting the busy flag, rendering and pausing for 50 ms gives the renderer a
				// chance to show the busy state before the account load starts.
				IsBusy = true;
				await InvokeAsync(StateHasChanged);
				await Task.Delay(50);
				try
				{
					using CancellationScope conn = new(AeqWZ6y.Ae5j2z8g8j);
					// The same selection goes into two fields, but only FilterFieldName loses a
					// leading '*': "*abc" leaves connectorFolderName as "*abc" and FilterFieldName
					// as "abc".
					string selectedItem = args.ItemData;
					FilterFieldName = selectedItem;
					connectorFolderName = selectedItem;
					// loginAccountValue is cleared before LoadGaAccountsAsync runs, so no earlier value is carried into
					// the new selection.
					loginAccountValue = null;
					// Only one star is removed, so "**x" becomes "*x".
					if (FilterFieldName.StartsWith('*')) FilterFieldName = FilterFieldName.Substring(1);
					// The scope's token is passed to the load, and the using declaration disposes
					// the scope when the try block exits, whether the load finishes or throws.
					await LoadGaAccountsAsync(conn.Ae5j2z8g8j);
				}
				catch (Exception exc)
				{
					// The failure is reported only through Description, prefixed with "!Exception
					// ", and is not rethrown, so the finally block still clears the busy state.
					if(Description != null)
					Description = "!Exception " + exc?.Message;
				}
				finally
				{
					// Waits on aeCore.UiContext whenever aeCore.IsOnUiContext is false. This runs in
					// finally, so it happens after both success and failure, before the busy flag
					// is cleared.
					if (!aeCore.IsOnUiContext) await aeCore.UiContext;
					// The busy flag is cleared after the context switch above, so the final render
					// happens on the UI context.
					IsBusy = false;
					StateHasChanged();
				}
			}
		}
        #endregion

        /// <summary>
        /// Returns a new list, so callers can change it without altering the bound
        /// GA4_MetricName_Dimension collection.
        /// </summary>
        private async Task<List<string>> GetSortRules()
        {
            // Waits on aeCore.UiContext the same way the selection handler does, before any candidate
            // is read.
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;
            List<string> CandidateList = new List<string>(GA4_MetricName_Dimension);
            // When Ae1k2qg is set, its data list replaces the default candidates entirely instead
            // of being merged with them.
            if (Ae1k2qg != null)
            {
                IEnumerable<string>? dataRows = Ae1k2qg.GetDataList();
                // A null data list gives an empty result, not the dimension list.
                if (dataRows == null) CandidateList = new List<string>();
                else CandidateList = dataRows.ToList();
            }
            return CandidateList;
        }
	}
}
