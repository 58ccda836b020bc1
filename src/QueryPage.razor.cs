/*
 * Renders the /query page by hand in BuildRenderTree: a header bar, a content area that shows
 * either a grid of aeQueryRecord entries with a text preview under it or a spreadsheet-style
 * table, and a footer with a log dropdown. After the first render it loads the records through
 * DatabaseService, passes several aeCore values to Ae6yv2w and decides whether the Update button
 * appears. OnHeaderButtonClick, RunNewQuery and OnQueryCommand use IsBusy as a gate and do their
 * work under a CancellationScope. Afterwards they return to aeCore.UiContext, call AeYJg, clear
 * IsBusy and re-render. The component stores itself in aeCore.Aeq9j1jw, while ShowSheetPreview,
 * AebVB and FlushPendingLogLines change what it shows through the sheet arrays and the pending log
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Grids;
using System.IO;
using Microsoft.JSInterop;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Web;
using AeqKVY = PririTia.PopupWindow;

namespace PririTia
{
    /// <summary>
    /// The markup has no template and is emitted in BuildRenderTree with fixed sequence numbers.
    /// The handlers below change fields and then call StateHasChanged, so any field read during
    /// rendering has to be set before the render that should show it.
    /// </summary>
    [Route("/query")]
    public class QueryPage : ComponentBase
    {
        /// <summary>
        /// Path part of the current address with a leading slash, set in OnInitialized. It is the
        /// key into aeCore.AeQxBQ for this page's stored state and stays null until then.
        /// </summary>
        private string pageKey = null;

        /* ARRAY */
        List<string> pageItems = new List<string>();

        List<string> extraItems = new List<string>();

        /* OBJECT */
        AeqKVY pageState;

        /* INJECTION */
        [Inject] private IJSRuntime JSRuntime { get; set; } = null;
        /// <summary>
        /// Used only in OnInitialized, where Uri and BaseUri together give pageKey.
        /// </summary>
        [Inject] private NavigationManager nm { get; set; } = null;
        /// <summary>
        /// Shows the alert after Save Query writes its file. The await blocks OnQueryCommand until
        /// the dialog is closed.
        /// </summary>
        [Inject] private SfDialogService DialogService { get; set; } = null;
        /// <summary>
        /// Every change to Queries goes through this service. The result of Ae9y8gk replaces the
        /// list after each write, and AeYK5x, Ae0b8gj and Ae9y5q9q take single records.
        /// </summary>
        [Inject] private aeDatabaseService DatabaseService { get; set; } = null;

        /* STRING */
        string Caption { get; set; }

        /* INTEGER */
        public int Width { get; set; }

        /* DOUBLE */
        public double Ae9jz0vG { get; set; }

        /* LIST<AEQUERYRECORD> */
        List<aeQueryRecord> Queries { get; set; } = new List<aeQueryRecord>();


        /* BOOLEAN */
        private bool IsBusy { get; set; } = false;

        /* STRING */
        public string NewQueryButtonText { get; set; } = null;
        /// <summary>
        /// Text of the pre element under the grid. OnRowSelected fills it with the preview of the
        /// selected record's file, and deselecting a row or starting a command or a new query sets
        /// it back to null.
        /// </summary>
        public string Ae7bJK { get; set; } = null;

        /* BOOLEAN */
        public bool IsUpdateAvailable { get; set; } = false;
        /// <summary>
        /// Starts as the static description. Static fields are initialized before any instance
        /// exists, so the value is set even though it is declared further down. OnAfterRenderAsync
        /// may replace it with a folder string, and StatusStyle compares it against the description
        /// and a fixed waiting text.
        /// </summary>
        public string Ae5y6kz { get; set; } = description;
        /// <summary>
        /// True after a row has been selected. It switches the Refresh, Edit, Schedule, Remove and
        /// Save Query buttons between their active and disabled markup. Deselecting a row clears
        /// it, and so does any OnQueryCommand branch that runs to the end of its scope.
        /// </summary>
        public bool Ae1xB3j { get; set; } = false;
        /// <summary>
        /// Set by ShowSheetPreview and cleared by AeYJg. While it is true the grid is not rendered
        /// at all, and the table built from WorksheetHtml takes its place.
        /// </summary>
        public bool IsSheetPreviewShown { get; set; } = false;
        /// <summary>
        /// Default 3 by 3 array filled with the base cell class aeCore.g[732]. It stays in place
        /// until BuildSheetPreview allocates arrays sized to the table. It must always have the
        /// same dimensions as SelectedSheetValues, because WorksheetHtml indexes both with the
        /// bounds of the values array.
        /// </summary>
        string[,] SelectedSheetClasses { get; set; } = new string[,] { { aeCore.g[732], aeCore.g[732], aeCore.g[732] }, { aeCore.g[732], aeCore.g[732], aeCore.g[732] }, { aeCore.g[732], aeCore.g[732], aeCore.g[732] } };
        /// <summary>
        /// A null cell makes WorksheetHtml emit the empty-cell form. Every cell starts out null, so
        /// only cells that BuildSheetPreview fills carry content.
        /// </summary>
        string[,] SelectedSheetValues { get; set; } = new string[3, 3];
        /// <summary>
        /// Holds the table's full row count when the preview had to cut rows, and 0 otherwise.
        /// WorksheetHtml appends a trailing note with this number whenever it is above zero.
        /// </summary>
        int SelectedSheetMore { get; set; } = 0;

        /* QUEUE<STRING> */
        public ConcurrentQueue<string> PendingLogLines { get; set; } = new ConcurrentQueue<string>();
        /// <summary>
        /// Read only by AebVB. While PendingLogLines still holds lines, this value takes the place
        /// of the last displayed line for the completion check.
        /// </summary>
        public string LatestLogLine { get; set; } = null;
        /// <summary>
        /// Lines shown as options of the footer select, with the last one marked selected. It
        /// starts with the single entry aeCore.g[696]. FlushPendingLogLines appends from
        /// PendingLogLines, and AebVB(true) empties it.
        /// </summary>
        public ObservableCollection<string> Aeb8kk { get; set; } = new ObservableCollection<string>
        {
            aeCore.g[696]
        };

        /* BOOLEAN */
        public bool Ae0vq6x { get; set; } = false;

        /// <summary>
        /// Red text next to the New Query button. It holds the status or exception message from the
        /// last query command and is cleared when RunNewQuery or OnQueryCommand starts.
        /// </summary>
        public string Aew3gG { get; set; } = null;

        /// <summary>
        /// Default status text. StatusStyle tests reference equality-free string equality against
        /// it, so Ae5y6kz still counts as default only while it holds exactly this text.
        /// </summary>
        private static string description = "Open a file to work with";

        /* Grid<AeQueryRecord> */
        private SfGrid<aeQueryRecord> Grid;

        /// <summary>
        /// Lays out a three-row CSS grid of header, content and footer. Sequence numbers are
        /// constants tied to source positions so the renderer can match frames between renders. The
        /// option loop reuses the same numbers for every line, which is how repeated content is
        /// normally emitted.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "width:100%;height:100%;display:grid;grid-template-rows:auto 1fr auto;");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "ae-grid00");
            builder.AddAttribute(4, "style", "grid-row:1;align-self:center;grid-template-columns:auto 30px 1fr;background-color: #c0ffc0;");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "grid-column:1;");
            builder.AddAttribute(7, "class", "btn-group");
            builder.AddAttribute(8, "role", "group");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "type", "button");
            builder.AddAttribute(11, "class", "btn btn-light no-outline");
            // Each header button passes an entry of aeCore.g to OnHeaderButtonClick, which picks
            // its branch by comparing the tag with those same entries. A button and its branch
            // must therefore use the same index.
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnHeaderButtonClick(aeCore.g[699])));
            builder.AddContent(13, "License");
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n            ");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "type", "button");
            builder.AddAttribute(17, "class", "btn btn-light no-outline");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnHeaderButtonClick(aeCore.g[701])));
            builder.AddContent(19, "Help");
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n            ");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "type", "button");
            builder.AddAttribute(23, "class", "btn btn-light no-outline");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnHeaderButtonClick(aeCore.g[702])));
            builder.AddContent(25, "About");
            builder.CloseElement();
            // The Update button appears only after Initialize has set IsUpdateAvailable.
            if (IsUpdateAvailable)
            {
                builder.OpenElement(26, "button");
                builder.AddAttribute(27, "type", "button");
                builder.AddAttribute(28, "class", "btn btn-info");
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnHeaderButtonClick(aeCore.g[704])));
                builder.AddContent(30, "Update");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n\r\n        ");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "style", "grid-column:3;align-self:center;");
            builder.OpenElement(34, "b");
            // ProductName reads aeCore.ProgramTitle on every render.
            builder.AddContent(35, ProductName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n\r\n    \r\n    ");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "aewiz-content");
            builder.AddAttribute(39, "style", "grid-template-columns: 1fr;grid-template-rows:auto 1fr;");
            // The spinner is added in front of whichever content follows, so it shows over the
            // grid and over the sheet preview alike.
            if (IsBusy)
            {
                builder.AddMarkupContent(40, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            // IsSheetPreviewShown switches the whole content area between the sheet preview and the query grid.
            if (IsSheetPreviewShown)
            {
                // Sheet preview: a scrolling area holding a table with id sheetgrid. Its body is
                // the markup string built by WorksheetHtml.
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "style", "width:100%;height:100%;display:grid;grid-template-rows:auto 1fr auto;grid-template-columns:1fr;");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "style", "grid-row:2;overflow:auto;border-collapse:collapse;position:relative;top: 0;left: 0;right: 0;bottom: 0;");
                builder.OpenElement(45, "table");
                builder.AddAttribute(46, "id", "sheetgrid");
                builder.AddAttribute(47, "style", "width:100%;border-collapse: collapse;display:block;background-color: whitesmoke;border-spacing: 0;table-layout: fixed;");
                builder.OpenElement(48, "tbody");
                // The string is inserted as raw markup without escaping. Header and text cell
                // values are HTML-encoded in BuildSheetPreview before they reach it.
                builder.AddContent(49, (MarkupString)WorksheetHtml);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "ae-grid");
                builder.AddAttribute(52, "style", "grid-template-rows:auto auto 1fr auto;");
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "ae-grid0");
                builder.AddAttribute(55, "style", "grid-row:1;grid-template-columns:auto auto auto auto auto auto 1fr auto auto;");
                // The active and disabled variants pass the same command tags. OnQueryCommand asks
                // the grid for its selected rows again before acting, so a command with no
                // selection does nothing to the records.
                if (Ae1xB3j)
                {
                    builder.OpenElement(56, "div");
                    builder.AddAttribute(57, "style", "grid-column:1;align-self:start;");
                    builder.OpenElement(58, "button");
                    builder.AddAttribute(59, "class", "btn btn-success");
                    builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[709])));
                    builder.AddContent(61, "Refresh");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(62, "\r\n                        ");
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "style", "grid-column:2;align-self:start;");
                    builder.OpenElement(65, "button");
                    builder.AddAttribute(66, "class", "btn btn-success");
                    builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[711])));
                    builder.AddContent(68, "Edit");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(69, "\r\n                        ");
                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "style", "grid-column:3;align-self:start;");
                    builder.OpenElement(72, "button");
                    builder.AddAttribute(73, "class", "btn btn-info");
                    builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[715])));
                    builder.AddContent(75, "Schedule");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(76, "\r\n                        ");
                    builder.OpenElement(77, "div");
                    builder.AddAttribute(78, "style", "grid-column:4;align-self:start;");
                    builder.OpenElement(79, "button");
                    builder.AddAttribute(80, "class", "btn btn-danger");
                    builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[713])));
                    builder.AddContent(82, "Remove");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(83, "div");
                    builder.AddAttribute(84, "style", "grid-column:1;align-self:start;");
                    builder.OpenElement(85, "button");
                    // Disabled variants keep the onclick but carry the disabled class and
                    // aria-disabled attribute.
                    builder.AddAttribute(86, "class", "btn btn-secondary disabled");
                    builder.AddAttribute(87, "aria-disabled", "true");
                    builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[709])));
                    builder.AddContent(89, "Refresh");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(90, "\r\n                        ");
                    builder.OpenElement(91, "div");
                    builder.AddAttribute(92, "style", "grid-column:2;align-self:start;");
                    builder.OpenElement(93, "button");
                    builder.AddAttribute(94, "class", "btn btn-secondary disabled");
                    builder.AddAttribute(95, "aria-disabled", "true");
                    builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[711])));
                    builder.AddContent(97, "Edit");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(98, "\r\n                        ");
                    builder.OpenElement(99, "div");
                    builder.AddAttribute(100, "style", "grid-column:3;align-self:start;");
                    builder.OpenElement(101, "button");
                    builder.AddAttribute(102, "class", "btn btn-secondary disabled");
                    builder.AddAttribute(103, "aria-disabled", "true");
                    builder.AddAttribute(104, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[715])));
                    builder.AddContent(105, "Schedule");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(106, "\r\n                        ");
                    builder.OpenElement(107, "div");
                    builder.AddAttribute(108, "style", "grid-column:4;align-self:start;");
                    builder.OpenElement(109, "button");
                    builder.AddAttribute(110, "class", "btn btn-secondary disabled");
                    builder.AddAttribute(111, "aria-disabled", "true");
                    builder.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[713])));
                    builder.AddContent(113, "Remove");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Static label in grid column 5, written as markup because it never changes.
                builder.AddMarkupContent(114, "<div style=\"grid-column:5;align-self:center;\">New Query:</div>\r\n                    ");
                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "style", "grid-column:6;align-self:start;");
                builder.OpenElement(117, "button");
                builder.AddAttribute(118, "class", "btn btn-success");
                // The label comes from NewQueryButtonText, set in OnInitialized from the first
                // Ae1v7kY entry. When that list is empty the label stays null and the button is
                // rendered empty.
                builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RunNewQuery()));
                builder.AddContent(120, NewQueryButtonText);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(121, "\r\n                    ");
                builder.OpenElement(122, "div");
                builder.AddAttribute(123, "class", "ae-text-red");
                builder.AddAttribute(124, "style", "grid-column:7;align-self:center;");
                // Aew3gG appears here in red, next to the New Query button.
                builder.AddContent(125, Aew3gG);
                builder.CloseElement();
                // Save Query follows Ae1xB3j like the command buttons. Load Query is always
                // active, because it needs no selection.
                if (Ae1xB3j)
                {
                    builder.OpenElement(126, "div");
                    builder.AddAttribute(127, "style", "grid-column:8;align-self:start;");
                    builder.OpenElement(128, "button");
                    builder.AddAttribute(129, "class", "btn btn-link");
                    builder.AddAttribute(130, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[717])));
                    builder.AddContent(131, "Save Query");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(132, "div");
                    builder.AddAttribute(133, "style", "grid-column:8;align-self:start;");
                    builder.OpenElement(134, "button");
                    builder.AddAttribute(135, "class", "btn btn-link disabled");
                    builder.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[717])));
                    builder.AddContent(137, "Save Query");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenElement(138, "div");
                builder.AddAttribute(139, "style", "grid-column:9;align-self:start;");
                builder.OpenElement(140, "button");
                builder.AddAttribute(141, "class", "btn btn-link");
                builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQueryCommand(aeCore.g[721])));
                builder.AddContent(143, "Load Query");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(144, "\r\n\r\n                ");
                builder.OpenElement(145, "div");
                builder.AddAttribute(146, "style", "grid-row:2;");
                // Queries is handed over as the DataSource on every render. Handlers replace the
                // list after each database change, and the next render gives the grid the new
                // list.
                builder.OpenComponent<SfGrid<aeQueryRecord>>(147);
                builder.AddAttribute(148, "DataSource", Queries);
                builder.AddAttribute(149, "AllowPaging", true);
                builder.AddAttribute(150, "AllowSorting", true);
                builder.AddAttribute(151, "AllowSelection", true);
                builder.AddAttribute(152, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridPageSettings>(153);
                    // Ten records per page. Selection state comes from the grid itself, so the
                    // commands work with whatever rows are selected.
                    gridBuilder.AddAttribute(154, "PageSize", 10);
                    gridBuilder.CloseComponent();
                    gridBuilder.AddMarkupContent(155, "\r\n                        ");
                    gridBuilder.OpenComponent<GridSelectionSettings>(156);
                    // Multiple selection: Refresh and Remove loop over every selected record,
                    // while Edit, Schedule and Save Query use only the first one.
                    gridBuilder.AddAttribute(157, "Type", SelectionType.Multiple);
                    gridBuilder.CloseComponent();
                    gridBuilder.AddMarkupContent(158, "\r\n                        ");
                    gridBuilder.OpenComponent<GridEvents<aeQueryRecord>>(159);
                    // Row events keep Ae1xB3j and the text preview in line with the grid
                    // selection.
                    gridBuilder.AddAttribute(160, "RowSelected", EventCallback.Factory.Create<RowSelectEventArgs<aeQueryRecord>>(this, OnRowSelected));
                    gridBuilder.AddAttribute(161, "RowDeselected", EventCallback.Factory.Create<RowDeselectEventArgs<aeQueryRecord>>(this, OnRowDeselected));
                    gridBuilder.CloseComponent();
                    gridBuilder.AddMarkupContent(162, "\r\n                        ");
                    gridBuilder.OpenComponent<GridColumns>(163);
                    gridBuilder.AddAttribute(164, "ChildContent", (RenderFragment)(columnBuilder =>
                    {
                        columnBuilder.OpenComponent<GridColumn>(165);
                        // Field names must match aeQueryRecord property names, because the grid
                        // binds columns by field name.
                        columnBuilder.AddAttribute(166, "Field", "Name");
                        columnBuilder.AddAttribute(167, "HeaderText", "File");
                        columnBuilder.AddAttribute(168, "Width", "150");
                        columnBuilder.AddAttribute(169, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columnBuilder.CloseComponent();
                        columnBuilder.AddMarkupContent(170, "\r\n                            ");
                        columnBuilder.OpenComponent<GridColumn>(171);
                        columnBuilder.AddAttribute(172, "Field", "Folder");
                        columnBuilder.AddAttribute(173, "HeaderText", "Folder");
                        columnBuilder.AddAttribute(174, "Width", "200");
                        columnBuilder.AddAttribute(175, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columnBuilder.CloseComponent();
                        columnBuilder.AddMarkupContent(176, "\r\n                            ");
                        columnBuilder.OpenComponent<GridColumn>(177);
                        columnBuilder.AddAttribute(178, "Field", "ScheduleType");
                        columnBuilder.AddAttribute(179, "HeaderText", "ScheduleType");
                        columnBuilder.AddAttribute(180, "Width", "100");
                        columnBuilder.AddAttribute(181, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columnBuilder.CloseComponent();
                        columnBuilder.AddMarkupContent(182, "\r\n                            ");
                        columnBuilder.OpenComponent<GridColumn>(183);
                        columnBuilder.AddAttribute(184, "Field", "ScheduleTime");
                        columnBuilder.AddAttribute(185, "HeaderText", "ScheduleTime");
                        columnBuilder.AddAttribute(186, "Width", "100");
                        columnBuilder.AddAttribute(187, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columnBuilder.CloseComponent();
                        columnBuilder.AddMarkupContent(188, "\r\n                            ");
                        columnBuilder.OpenComponent<GridColumn>(189);
                        columnBuilder.AddAttribute(190, "Field", "LastRun");
                        columnBuilder.AddAttribute(191, "HeaderText", "LastRun");
                        // LastRun is shown as date and minutes. RunNewQuery sets it to the local
                        // time when a query is created.
                        columnBuilder.AddAttribute(192, "Format", "yyyy-MM-dd HH:mm");
                        columnBuilder.AddAttribute(193, "Width", "100");
                        columnBuilder.AddAttribute(194, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columnBuilder.CloseComponent();
                        columnBuilder.AddMarkupContent(195, "\r\n                            ");
                        columnBuilder.OpenComponent<GridColumn>(196);
                        columnBuilder.AddAttribute(197, "Field", "Status");
                        columnBuilder.AddAttribute(198, "HeaderText", "Status");
                        columnBuilder.AddAttribute(199, "Width", "200");
                        columnBuilder.AddAttribute(200, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columnBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Captures the grid instance after it renders. OnQueryCommand calls
                // GetSelectedRowIndexesAsync, SelectedRecords and ClearSelectionAsync through this
                // reference.
                builder.AddComponentReferenceCapture(201, value => Grid = (SfGrid<aeQueryRecord>)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(202, "\r\n\r\n                ");
                // A pre element keeps the line breaks of the file preview built in OnRowSelected.
                builder.OpenElement(203, "pre");
                builder.AddAttribute(204, "style", "grid-row:3;");
                builder.AddContent(205, Ae7bJK);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(206, "\r\n\r\n    \r\n    ");
            builder.OpenElement(207, "div");
            builder.AddAttribute(208, "class", "aewiz-footer");
            // Footer Help goes through OnFooterButtonClick, which ignores it while IsBusy is set.
            builder.OpenElement(209, "button");
            builder.AddAttribute(210, "class", "btn btn-secondary");
            builder.AddAttribute(211, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnFooterButtonClick("Help")));
            builder.AddContent(212, "Help");
            builder.CloseElement();
            builder.AddMarkupContent(213, "\r\n        ");
            builder.OpenElement(214, "div");
            builder.OpenElement(215, "select");
            // The select's background comes from StatusColor, which is read on every render and so
            // follows the cancellation, busy and log state.
            builder.AddAttribute(216, "style", "align-self:center;border:none;height:32px;line-height:32px;background-color:" + StatusColor + ";min-width:300px;");
            // Every option except the last is plain, and the last one carries the selected
            // attribute. The closed dropdown therefore shows the most recent line; with the single
            // initial entry, that entry is selected.
            for (int p = 0; p < Aeb8kk.Count; p++)
            {
                if (p < Aeb8kk.Count - 1)
                {
                    builder.OpenElement(217, "option");
                    builder.AddAttribute(218, "style");
                    builder.AddContent(219, Aeb8kk[p]);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(220, "option");
                    builder.AddAttribute(221, "selected");
                    builder.AddAttribute(222, "style");
                    builder.AddContent(223, Aeb8kk[p]);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(224, "\r\n        <div></div>\r\n        ");
            builder.OpenElement(225, "button");
            builder.AddAttribute(226, "class", "btn btn-secondary");
            // Cancel is the footer action handled even while busy; see OnFooterButtonClick.
            builder.AddAttribute(227, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnFooterButtonClick("Cancel")));
            builder.AddContent(228, "Cancel");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs before the first render. It resolves the stored page state, registers this instance
        /// with aeCore and picks the New Query button label.
        /// </summary>
        protected override void OnInitialized()
        {
            // The base address is replaced with "/". For a base B and an address B + "query" the
            // key is "/query". When no stored state has that key, pageState stays null.
            pageKey = nm.Uri.Replace(nm.BaseUri, Char.ToString('/'));
            // pageItems then refers to the stored state's Values list instead of the empty list
            // created at construction.
            if (aeCore.AeQxBQ.ContainsKey(pageKey))
            {
                pageState = aeCore.AeQxBQ[pageKey];
                pageItems = pageState.Values;
            }
            // Stores this instance in aeCore.Aeq9j1jw. A page initialized later replaces it there.
            aeCore.Aeq9j1jw = this;

            // Only the first Ae1v7kY entry is used, both here for the label and in RunNewQuery for
            // the id.
            if (aeCore.Ae0q6bv5g.Ae1v7kY.Count > 0)
            {
                NewQueryButtonText = aeCore.Ae0q6bv5g.Ae1v7kY[0].Text;
            }
        }

        /// <summary>
        /// Does its work once, after the first render. IsBusy is set and a render is awaited first,
        /// so the spinner is on screen while the slower calls below run.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                IsBusy = true;
                await InvokeAsync(StateHasChanged);
                try
                {
                    try
                    {
                        // When AeYVj is non-empty, the folder returned by AexZ0q is passed to
                        // Ae6yv2w and stored in Ae5y6kz. An empty result falls back to
                        // aeCore.g[694]. Initialize runs in either case.
                        if (!String.IsNullOrEmpty(aeCore.Ae0q6bv5g.AeYVj))
                        {
                            string folder = await aeCore.Ae0q6bv5g.AexZ0q(aeCore.AeQ1wzB, aeCore.AeqX3b6y, pageState.Ae5j2z8g8j);
                            if (string.IsNullOrEmpty(folder)) folder = aeCore.g[694];
                            aeCore.Ae0q6bv5g.Ae6yv2w(folder);
                            Ae5y6kz = folder;
                            folder = null;
                        }
                        /* INITIALIZE MORE */
                        await Initialize(pageState.Ae5j2z8g8j);
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the folder lookup or in Initialize ends up as an
                        // "!Exception " line passed to Ae6yv2w. The outer finally still clears the
                        // spinner.
                        aeCore.Ae0q6bv5g.Ae6yv2w("!Exception " + ex?.Message);
                    }
                }
                finally
                {
                    // Component state and StateHasChanged are touched only after returning to
                    // aeCore.UiContext, because the awaits above may have resumed elsewhere.
                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// Called only from OnAfterRenderAsync. The cts it receives is the same
        /// pageState.Ae5j2z8g8j that the scope below is built from.
        /// </summary>
        private async Task Initialize(CancellationTokenSource cts)
        {
            using (CancellationScope scope = new CancellationScope(pageState.Ae5j2z8g8j))
            {
                // Loads the record list that the grid shows on the next render.
                Queries = await DatabaseService.Ae9y8gk();
            }
            // Five values go to Ae6yv2w in this fixed order before AeGg is awaited.
            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.DataFolder);
            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.Aev4qy);
            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.AeJvX);
            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.AeVGk);
            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[696]);
            await aeCore.Ae0q6bv5g.AeGg(false, cts);
            // IsUpdateAvailable decides whether the Update button is rendered in the header.
            if (aeCore.Ae6yG1y(aeCore.Ae0q6bv5g.Aebz1k, aeCore.ProgramVersion))
            {
                IsUpdateAvailable = true;
            }
            else IsUpdateAvailable = false;
        }

        /// <summary>
        /// Cancel is tested before the busy check, so it still acts while another handler holds
        /// IsBusy. It calls Ae4yBw, clears IsBusy, hides the preview through AeYJg and re-renders.
        /// </summary>
        public async Task OnFooterButtonClick(object tag)
        {
            if (tag.Equals("Cancel"))
            {
                aeCore.Ae0q6bv5g.Ae4yBw();
                IsBusy = false;
                AeYJg();
                StateHasChanged();
                return;
            }
            // Any other tag is ignored while busy. Otherwise the page renders once and waits 50 ms
            // before acting.
            if (IsBusy) return;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            try
            {
                try
                {
                    // Help is the only other tag handled. It opens the help address built from
                    // aeCore.g[697] and aeCore.AeqbVb, and sets IsBusy only around the OpenUrl
                    // call.
                    if (tag.Equals("Help"))
                    {
                        IsBusy = true;
                        string functionName = aeCore.g[697];
                        aeCore.OpenUrl("https://help.docs-portal.example/function/" + functionName + aeCore.AeqbVb);
                        IsBusy = false;
                        functionName = null;
                    }
                }
                catch (Exception ex)
                {
                    aeCore.Ae0q6bv5g.Ae6yv2w("!Exception " + ex?.Message);
                }
            }
            finally
            {
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Tags are compared as strings with aeCore.g entries. Commands other than aeCore.g[698]
        /// run only when the page is not busy and the page token is not cancelled; a click failing
        /// either test changes nothing and does not re-render.
        /// </summary>
        public async Task OnHeaderButtonClick(object tag)
        {
            string command = tag?.ToString();
            // The first command is handled even while busy, like Cancel in OnFooterButtonClick. Any error from
            // the stop call is ignored so the page state is still reset.
            if (command == aeCore.g[698])
            {
                try
                {
                    aeCore.Ae0q6bv5g.Ae4yBw();
                }
                catch { }
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                AeYJg();
                IsBusy = false;
                StateHasChanged();
            }
            else if (!IsBusy)
            {
                // A cancelled page token makes the click a no-op, and the Update button and the
                // other header buttons stay as they were.
                if (!pageState.Ae5j2z8g8j.IsCancellationRequested)
                {
                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                    IsBusy = true;
                    StateHasChanged();
                    try
                    {
                        // The scope wraps the page token, so AeKjy receives scope.Ae5j2z8g8j for
                        // the License and About branches. Exceptions from any branch are
                        // swallowed, and the state reset below always runs.
                        using (CancellationScope scope = new CancellationScope(pageState.Ae5j2z8g8j))
                        {
                            if (command == aeCore.g[699])
                            {
                                // The License and About branches differ only in the first
                                // argument, aeCore.g[700] against aeCore.g[703]. Both pass null
                                // and the numbers 700 and 800.
                                List<string> lineValues = await aeCore.Ae0q6bv5g.AeQ5x0vK.AeKjy(aeCore.g[700], null, 700, 800, scope.Ae5j2z8g8j);
                            }
                            else if (command == aeCore.g[701])
                            {
                                string functionName = aeCore.g[697];
                                aeCore.OpenUrl("https://help.docs-portal.example/function/" + functionName + aeCore.AeqbVb);
                            }
                            else if (command == aeCore.g[702])
                            {
                                List<string> lineValues = await aeCore.Ae0q6bv5g.AeQ5x0vK.AeKjy(aeCore.g[703], null, 700, 800, scope.Ae5j2z8g8j);
                            }
                            else if (command == aeCore.g[704])
                            {
                                // The update address is g[42] + ProgramFileName + "-" + Aebz1k +
                                // g[705]. A program file name "Tool" with Aebz1k "2.1" gives g[42]
                                // + "Tool-2.1" + g[705].
                                string address = aeCore.g[42] + aeCore.ProgramFileName + "-" + aeCore.Ae0q6bv5g.Aebz1k + aeCore.g[705];
                                aeCore.OpenUrl(address);
                                address = null;
                            }
                        }
                    }
                    catch { }
                    // Every command that passes the busy and token checks ends with AeYJg, which
                    // also closes any open sheet preview.
                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                    AeYJg();
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
        public string StatusStyle
        {
            get
            {
                // Exactly three results. The default description gives aeCore.g[647], the fixed
                // waiting text gives aeCore.g[648], and any other value, including the folder set
                // after the first render, gives aeCore.g[649].
                if (Ae5y6kz == description) return aeCore.g[647];
                else if (Ae5y6kz == "...WAITING FOR MAIN WINDOW ACTION...") return aeCore.g[648];
                else return aeCore.g[649];
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name defaults to the calling member's name. An explicit null raises no event.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (name != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        private async Task RunNewQuery()
        {
            // The query id always comes from the first entry of Ae1v7kY; with no entry there is no
            // id and nothing starts.
            if (IsBusy) return;
            // queryId is null when Ae1v7kY is empty.
            string queryId = aeCore.Ae0q6bv5g.Ae1v7kY.Count > 0 ? aeCore.Ae0q6bv5g.Ae1v7kY[0].Id : null;
            // Both messages are cleared before the early returns below, so even a click that
            // starts nothing clears the red text and the preview on the re-render that follows the
            // click.
            Aew3gG = null;
            Ae7bJK = null;
            // Ids starting with "ᴁ" are rejected, the same prefix test OnQueryCommand applies to
            // its command tags.
            if (string.IsNullOrEmpty(queryId) || queryId.StartsWith("ᴁ")) return;
            // The shared token Aeq8j3jv gates this method, not the page token used by the header
            // buttons.
            if (aeCore.Ae0q6bv5g.Aeq8j3jv.IsCancellationRequested) return;
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;
            IsBusy = true;
            StateHasChanged();
            try
            {
                try
                {
                    using (CancellationScope scope = new CancellationScope(aeCore.Ae0q6bv5g.Aeq8j3jv))
                    {
                        // With AeYVj non-empty no query is created, and only AeKjy is awaited with
                        // aeCore.g[700], the same call the License button makes.
                        if (!String.IsNullOrEmpty(aeCore.Ae0q6bv5g.AeYVj))
                        {
                            List<string> lineValues = await aeCore.Ae0q6bv5g.AeQ5x0vK.AeKjy(aeCore.g[700], null, 700, 800, scope.Ae5j2z8g8j);
                        }
                        else
                        {
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[706] + queryId);
                            // NewQuery returns the record. Category and LastRun are set here
                            // afterwards, so they carry this page's values whatever NewQuery put
                            // there.
                            aeQueryRecord record = await aeCore.Ae0q6bv5g.AeQ5x0vK.NewQuery(queryId, scope.Ae5j2z8g8j);
                            record.Category = aeCore.g[707];
                            record.LastRun = DateTime.Now;
                            Aew3gG = record.Status;
                            // Only the status "ok" reaches the database. Any other status just
                            // shows in red through Aew3gG.
                            if (record.Status == "ok")
                            {
                                /* FIRST NEED TO DELETE A RECORD IF IT IS FOR THE SAME FILE */
                                Queries = await DatabaseService.Ae9y8gk();
                                // The list is reloaded first so the path comparison sees the
                                // current records. The loop breaks at the first match, so at most
                                // one existing record with the same FilePath is passed to Ae0b8gj
                                // before the new one is added.
                                foreach (var qry in Queries)
                                {
                                    if (record.FilePath == qry.FilePath)
                                    {
                                        await DatabaseService.Ae0b8gj(qry);
                                        break;
                                    }
                                }
                                // The record is added, then the list is reloaded so the grid shows
                                // the stored state.
                                await DatabaseService.Ae9y5q9q(record);
                                Queries = await DatabaseService.Ae9y8gk();
                            }
                            record = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from NewQuery or the database calls end up as the red message
                    // instead of propagating.
                    Aew3gG = ex.Message;
                }
            }
            finally
            {
                // Reached on every path that got past the guards, including after exceptions, so
                // IsBusy never stays set.
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                AeYJg();
                IsBusy = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Sets Ae1xB3j on every call, even when args is null. With several rows selected, the
        /// preview shows the file of the row selected last.
        /// </summary>
        public void OnRowSelected(RowSelectEventArgs<aeQueryRecord> args)
        {
            Ae1xB3j = true;
            Ae7bJK = null;
            if (args != null)
            {
                StringBuilder preview = new StringBuilder();
                aeQueryRecord selected = args.Data;
                // No preview is built when AeQvWB is null or names no existing file. Ae7bJK then
                // becomes an empty string, not null.
                if (selected.AeQvWB != null)
                {
                    try
                    {
                        if (File.Exists(selected.AeQvWB))
                        {
                            preview.AppendLine(aeCore.g[708]);
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(selected.AeQvWB);
                            using (StreamReader sr = fileInfo.OpenText())
                            {
                                int lineCount = 0;
                                while (!sr.EndOfStream && lineCount < 50)
                                {
                                    string s = sr.ReadLine();
                                    preview.AppendLine(s ?? String.Empty);
                                    lineCount += 1;
                                }
                                if (!sr.EndOfStream) preview.AppendLine(aeCore.g[65]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read errors are swallowed, and the preview keeps whatever lines were
                        // appended before the failure.
                        string message = ex?.Message;
                    }
                }
                Ae7bJK = preview.ToString();
            }
            StateHasChanged();
        }
        /// <summary>
        /// Runs for any deselected row, so with several rows selected, deselecting one clears the
        /// preview and disables the buttons although other rows stay selected.
        /// </summary>
        public void OnRowDeselected(RowDeselectEventArgs<aeQueryRecord> args)
        {
            Ae7bJK = null;
            Ae1xB3j = false;
            StateHasChanged();
        }
        /// <summary>
        /// Single entry for the grid commands and Load Query, picked by comparing value with
        /// aeCore.g[709], [711], [713], [715], [717] and [721]. Values starting with "ᴁ", empty
        /// values, a busy page or a cancelled Aeq8j3jv token leave everything unchanged.
        /// </summary>
        private async Task OnQueryCommand(string value)
        {
            if (IsBusy || String.IsNullOrEmpty(value) || value.StartsWith("ᴁ")) return;
            if (aeCore.Ae0q6bv5g.Aeq8j3jv.IsCancellationRequested) return;
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;
            IsBusy = true;
            StateHasChanged();
            // Messages are cleared after the busy render, so the old red text and preview stay
            // visible until the next render.
            Aew3gG = null;
            Ae7bJK = null;
            try
            {
                try
                {
                    /* CANCELLATION TOKEN SOURCE */
                    using (CancellationScope scope = new CancellationScope(aeCore.Ae0q6bv5g.Aeq8j3jv))
                    {
                        // With AeYVj set, every command only awaits AeKjy and returns. The finally
                        // still runs, but the selection is not cleared and Ae1xB3j stays set.
                        if (!String.IsNullOrEmpty(aeCore.Ae0q6bv5g.AeYVj))
                        {
                            List<string> lineValues = await aeCore.Ae0q6bv5g.AeQ5x0vK.AeKjy(aeCore.g[700], null, 700, 800, scope.Ae5j2z8g8j);
                            return;
                        }
                        else if (value == aeCore.g[709])
                        {
                            // Refresh. The index list only confirms that something is selected,
                            // and the records themselves come from SelectedRecords.
                            List<int> indexes = await Grid.GetSelectedRowIndexesAsync();
                            if (indexes != null && indexes.Count > 0)
                            {
                                List<aeQueryRecord> selected = Grid.SelectedRecords;
                                foreach (var record in selected)
                                {
                                    aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[710] + record.Name);
                                    // Each result is passed to AeYK5x before its status is
                                    // checked, so a failing result is stored too. With three
                                    // records selected and the second failing, the first two are
                                    // stored, the third never runs and the message reads "name
                                    // status" for the second.
                                    aeQueryRecord result = await aeCore.Ae0q6bv5g.AeQ5x0vK.RunQuery(record, scope.Ae5j2z8g8j);
                                    await DatabaseService.AeYK5x(result);
                                    if (result.Status != "ok")
                                    {
                                        Aew3gG = result.Name + " " + result.Status;
                                        break;
                                    }
                                    result = null;
                                }
                                /* REFETCH */
                                Queries = await DatabaseService.Ae9y8gk();
                                // The reload after the loop runs even when the loop stopped early.
                                selected = null;
                            }
                            indexes = null;
                        }
                        else if (value == aeCore.g[711])
                        {
                            // Edit works on the first selected record only.
                            List<int> indexes = await Grid.GetSelectedRowIndexesAsync();
                            if (indexes != null && indexes.Count > 0)
                            {
                                List<aeQueryRecord> selected = Grid.SelectedRecords;
                                if (selected.Count > 0)
                                {
                                    // The path is taken before EditQuery so that a changed
                                    // FilePath in the result can be detected.
                                    string originalPath = selected[0].FilePath;
                                    aeQueryRecord result = await aeCore.Ae0q6bv5g.AeQ5x0vK.EditQuery(selected[0], scope.Ae5j2z8g8j);
                                    aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[712] + result.Name);
                                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                                    if (result.Status != "ok")
                                    {
                                        Aew3gG = result.Status;
                                    }
                                    else
                                    {
                                        // An unchanged path sends the result to AeYK5x. A changed
                                        // path reloads the list, passes the result to Ae0b8gj when
                                        // any record already has the new path, and then adds it
                                        // with Ae9y5q9q.
                                        if (result.FilePath == originalPath)
                                        {
                                            await DatabaseService.AeYK5x(result);
                                        }
                                        else
                                        {
                                            Queries = await DatabaseService.Ae9y8gk();
                                            foreach (var qry in Queries)
                                            {
                                                if (result.FilePath == qry.FilePath)
                                                {
                                                    await DatabaseService.Ae0b8gj(result);
                                                    break;
                                                }
                                            }
                                            await DatabaseService.Ae9y5q9q(result);
                                        }
                                        // Reloads after either path so the grid shows the edited
                                        // record.
                                        Queries = await DatabaseService.Ae9y8gk();
                                    }
                                    originalPath = null;
                                    result = null;
                                }
                                selected = null;
                            }
                            indexes = null;
                        }
                        else if (value == aeCore.g[713])
                        {
                            // Remove passes every selected record to Ae0b8gj, one after another,
                            // and reloads once at the end.
                            List<int> indexes = await Grid.GetSelectedRowIndexesAsync();
                            if (indexes != null && indexes.Count > 0)
                            {
                                List<aeQueryRecord> selected = Grid.SelectedRecords;
                                foreach (var record in selected)
                                {
                                    aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[714] + record.Name);
                                    // A failure here jumps to the catch, so records after the
                                    // failing one are left alone and the list is not reloaded.
                                    await DatabaseService.Ae0b8gj(record);
                                }
                                /* REFETCH SINCE REMOVAL IS DONE */
                                Queries = await DatabaseService.Ae9y8gk();
                                selected = null;
                            }
                            indexes = null;
                        }
                        else if (value.Equals(aeCore.g[715]))
                        {
                            // Schedule uses the first selected record only.
                            List<int> indexes = await Grid.GetSelectedRowIndexesAsync();
                            if (indexes != null && indexes.Count > 0)
                            {
                                List<aeQueryRecord> selected = Grid.SelectedRecords;
                                if (selected.Count > 0)
                                {
                                    // The record is put in Aeqzz2w before AeKjy is awaited with
                                    // aeCore.g[716]. Whatever Aeqzz2w holds after that call is
                                    // passed to AeYK5x, not the local selection.
                                    aeCore.Ae0q6bv5g.AeQ5x0vK.Aeqzz2w = selected[0];
                                    List<string> lineValues = await aeCore.Ae0q6bv5g.AeQ5x0vK.AeKjy(aeCore.g[716], null, 700, 800, scope.Ae5j2z8g8j);
                                    await DatabaseService.AeYK5x(aeCore.Ae0q6bv5g.AeQ5x0vK.Aeqzz2w);
                                    Queries = await DatabaseService.Ae9y8gk();
                                }
                                selected = null;
                            }
                            indexes = null;
                        }
                        else if (value.Equals(aeCore.g[717]))
                        {
                            // Save Query writes the first selected record to FilePath +
                            // aeCore.g[718]. A record with an empty FilePath writes nothing.
                            List<int> indexes = await Grid.GetSelectedRowIndexesAsync();
                            if (indexes != null && indexes.Count > 0)
                            {
                                List<aeQueryRecord> selected = Grid.SelectedRecords;
                                if (selected.Count > 0)
                                {
                                    aeQueryRecord record = selected[0];
                                    string path = record.FilePath;
                                    if (!String.IsNullOrEmpty(path))
                                    {
                                        path = path + aeCore.g[718];
                                        if (File.Exists(path)) File.Delete(path);
                                        StringBuilder content = new StringBuilder();
                                        // Line one is always aeCore.g[719], which Load Query
                                        // requires, followed by Function. The other fields follow
                                        // only when non-empty, in the order Pivot, Arrange,
                                        // Filter, Sort, Top, WriteToTextFile. A record with
                                        // Function and Sort alone gives three lines.
                                        content.Append(aeCore.g[719] + Environment.NewLine);
                                        content.Append(record.Function + Environment.NewLine);
                                        if (!String.IsNullOrEmpty(record.Pivot)) content.Append(record.Pivot + Environment.NewLine);
                                        if (!String.IsNullOrEmpty(record.Arrange)) content.Append(record.Arrange + Environment.NewLine);
                                        if (!String.IsNullOrEmpty(record.Filter)) content.Append(record.Filter + Environment.NewLine);
                                        if (!String.IsNullOrEmpty(record.Sort)) content.Append(record.Sort + Environment.NewLine);
                                        if (!String.IsNullOrEmpty(record.Top)) content.Append(record.Top + Environment.NewLine);
                                        if (!String.IsNullOrEmpty(record.WriteToTextFile)) content.Append(record.WriteToTextFile + Environment.NewLine);
                                        File.WriteAllText(path, content.ToString());
                                        // IsBusy is cleared while the alert is open so the spinner
                                        // does not cover it, then set again so the finally resets
                                        // it in the usual order.
                                        IsBusy = false;
                                        StateHasChanged();
                                        await DialogService.AlertAsync(aeCore.g[720] + path);
                                        IsBusy = true;
                                        StateHasChanged();
                                        content = null;
                                    }
                                    record = null;
                                    path = null;
                                }
                                selected = null;
                            }
                            indexes = null;
                        }
                        else if (value.Equals(aeCore.g[721]))
                        {
                            // Load Query makes the same AeYVj check as the other commands before
                            // the file chooser opens.
                            if (!string.IsNullOrEmpty(aeCore.Ae0q6bv5g.AeYVj))
                            {
                                List<string> lineValues = await aeCore.Ae0q6bv5g.AeQ5x0vK.AeKjy(aeCore.g[700], null, 700, 800, scope.Ae5j2z8g8j);
                                return;
                            }
                            // Only files matching aeCore.g[722] are offered. A cancelled or empty
                            // choice skips the rest, but the selection is still cleared
                            // afterwards.
                            string file = await Engine.ChooseFile(new List<string>() { aeCore.g[722] }, scope.Ae5j2z8g8j);
                            if (!string.IsNullOrEmpty(file))
                            {
                                aeQueryRecord record = new aeQueryRecord();
                                // FilePath is the chosen name with every aeCore.g[718] replaced by
                                // aeCore.g[116], so it need not equal file.
                                record.FilePath = file.Replace(aeCore.g[718], aeCore.g[116]);
                                record.Category = aeCore.g[707];
                                string[] lines = File.ReadAllLines(file);
                                // The file is parsed only when it has more than one line and its
                                // first line equals aeCore.g[719]. Otherwise the chosen file is
                                // ignored.
                                if (lines.Length > 1 && lines[0] == aeCore.g[719])
                                {
                                    StringBuilder section = new StringBuilder();
                                    for (int i = 1; i < lines.Length; i++)
                                    {
                                        string line = (lines[i] ?? string.Empty);
                                        if (!String.IsNullOrEmpty(line))
                                        {
                                            // A line starting "FUNCTION " (any case) discards the
                                            // current section and starts a new one. Lines before
                                            // any such line go into the initial section.
                                            if (line.StartsWith("FUNCTION ", StringComparison.OrdinalIgnoreCase))
                                            {
                                                section = new StringBuilder();
                                                section.Append(line);
                                            }
                                            else if (line.StartsWith(aeCore.g[723], StringComparison.OrdinalIgnoreCase))
                                            {
                                                // A line starting with aeCore.g[723] (any case)
                                                // closes the section: it is appended and the whole
                                                // section goes to one field. For "FUNCTION x", "a"
                                                // and then a closing line starting with
                                                // aeCore.g[726], Filter gets all three lines joined
                                                // by new lines.
                                                section.Append(Environment.NewLine + line);
                                                // These prefix tests use the default comparison, so
                                                // they are case-sensitive unlike the aeCore.g[723]
                                                // test. A closing line matching none of them goes to
                                                // Function.
                                                if (line.StartsWith(aeCore.g[724])) record.Pivot = section.ToString();
                                                else if (line.StartsWith(aeCore.g[725])) record.Arrange = section.ToString();
                                                else if (line.StartsWith(aeCore.g[726])) record.Filter = section.ToString();
                                                else if (line.StartsWith(aeCore.g[727])) record.Sort = section.ToString();
                                                else if (line.StartsWith(aeCore.g[728])) record.Top = section.ToString();
                                                else if (line.StartsWith(aeCore.g[729])) record.WriteToTextFile = section.ToString();
                                                else
                                                {
                                                    record.Function = section.ToString();
                                                }
                                                section = new StringBuilder();
                                            }
                                            else
                                            {
                                                // Continuation lines starting with aeCore.g[730] or
                                                // aeCore.g[731] are left out. Empty lines are
                                                // skipped earlier.
                                                if (!line.StartsWith(aeCore.g[730]) && !line.StartsWith(aeCore.g[731]))
                                                {
                                                    section.Append(Environment.NewLine + line);
                                                }
                                            }
                                        }
                                    }
                                    // The parsed record goes through EditQuery, and only its
                                    // result is stored.
                                    aeQueryRecord result = await aeCore.Ae0q6bv5g.AeQ5x0vK.EditQuery(record, scope.Ae5j2z8g8j);
                                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                                    if (result.Status != "ok")
                                    {
                                        Aew3gG = result.Status;
                                    }
                                    else
                                    {
                                        // The result's FilePath is compared with the chosen file
                                        // string. Equal means AeYK5x; otherwise a record with the
                                        // same path goes to Ae0b8gj and the result is added, the
                                        // same pattern as RunNewQuery.
                                        if (result.FilePath == file)
                                        {
                                            await DatabaseService.AeYK5x(result);
                                        }
                                        else
                                        {
                                            /* FIRST NEED TO DELETE A RECORD IF IT IS FOR THE SAME FILE */
                                            Queries = await DatabaseService.Ae9y8gk();
                                            foreach (var qry in Queries)
                                            {
                                                if (result.FilePath == qry.FilePath)
                                                {
                                                    await DatabaseService.Ae0b8gj(qry);
                                                    break;
                                                }
                                            }
                                            await DatabaseService.Ae9y5q9q(result);
                                        }
                                        Queries = await DatabaseService.Ae9y8gk();
                                    }
                                    section = null;
                                    result = null;
                                }
                                record = null;
                                lines = null;
                            }
                            file = null;
                        }
                        // Reached by every branch that does not return early. The buttons go back
                        // to their disabled markup and the grid selection is emptied.
                        Ae1xB3j = false;
                        await Grid.ClearSelectionAsync();
                    }
                }
                catch (Exception ex)
                {
                    // Failures from any branch, the file system or the grid show as the red
                    // message.
                    Aew3gG = ex.Message;
                }
            }
            finally
            {
                // Runs even after the early returns, so AeYJg, the IsBusy reset and the render
                // happen on every path past the guards.
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                /* END COMMAND */
                AeYJg();
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// IsSheetPreviewShown is set before building. If BuildSheetPreview throws, this returns
        /// false without re-rendering, and the flag stays true with the previous arrays in place.
        /// </summary>
        internal bool ShowSheetPreview()
        {
            try
            {
                IsSheetPreviewShown = true;
                BuildSheetPreview();
                StateHasChanged();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Hides the preview and clears Options and calls Reset on AeQ5x0vK. Every header and query
        /// command calls it when finished. Any exception makes it return false, and steps after the
        /// failing one are skipped.
        /// </summary>
        internal bool AeYJg()
        {
            try
            {
                IsSheetPreviewShown = false;
                aeCore.Ae0q6bv5g.AeQ5x0vK.Options.Clear();
                aeCore.Ae0q6bv5g.AeQ5x0vK.Reset();
                StateHasChanged();
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Fills SelectedSheetClasses and SelectedSheetValues from the current table for
        /// WorksheetHtml. Failures inside the try are swallowed and it still returns true, so
        /// arrays can be left half filled.
        /// </summary>
        bool BuildSheetPreview()
        {
            // The table is looked up under the fixed key "ᴁ Current Table" before the try, so a
            // missing key throws to the caller. ShowSheetPreview catches that and returns false.
            aeTable table = aeCore.Ae0q6bv5g.AeQ5x0vK.Tables["ᴁ Current Table"];
            try
            {
                // Total cells allowed in the preview. Columns are capped first at 20000 / 20 =
                // 1000, then rows at 20000 / columns.
                int cellLimit = 20000;
                /* ROWS */
                int rowCount = table.RowCount;
                if (rowCount < 1) rowCount = 1;
                /* COLUMNS */
                int columnCount = table.Headers.Count;
                if (columnCount < 1) columnCount = 1;
                /* RESIZE */
                int rows = rowCount + 2;
                // Two extra rows and columns are added, with a floor of 50 rows and 20 columns.
                // Ten data rows and 3 headers give 50 by 20 = 1000 cells, below the cap.
                if (rows < 50) rows = 50;
                int columns = columnCount + 2;
                if (columns < 20) columns = 20;
                // 3000 rows and 5 headers give 3002 by 20 = 60040 cells, so rows drop to 1000 and
                // SelectedSheetMore becomes 3000. With 1500 headers and 10 rows, columns drop to
                // 1000 and rows to 20.
                if (rows * columns > cellLimit)
                {
                    if (columns > cellLimit / 20)
                    {
                        columns = cellLimit / 20;
                    }
                    if (rows > cellLimit / columns)
                    {
                        rows = cellLimit / columns;
                    }
                }
                // Compares data rows with grid rows, and the grid rows include the header row.
                if (rowCount > rows)
                {
                    SelectedSheetMore = rowCount;
                }
                else
                {
                    SelectedSheetMore = 0;
                }
                /* BUILD NEW CLASS */
                SelectedSheetClasses = new string[rows, columns];
                // New arrays are allocated before any cell is filled, so an exception in the loop
                // leaves the rest of the cells null with no class.
                SelectedSheetValues = new string[rows, columns];
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        string cellClass = aeCore.g[732];
                        // Row 0 is the header and rows 1..RowCount hold data, so a row equal to
                        // the row count is still data. Cells past the table get only the base
                        // class and a null value.
                        if (row > table.RowCount || column + 1 > table.Headers.Count)
                        {
                            /* BEYOND SIZE LIMIT */
                            SelectedSheetClasses[row, column] = cellClass;
                        }
                        else
                        {
                            if (row == 0)
                            {
                                // A leading apostrophe is dropped and the header is HTML-encoded,
                                // because WorksheetHtml inserts values as raw markup.
                                string header = table.Headers[column];
                                if (header != null)
                                    if (header.StartsWith('\'')) header = header.Substring(1);
                                /* HEADER */
                                SelectedSheetValues[row, column] = HttpUtility.HtmlEncode(header);
                                SelectedSheetClasses[row, column] = cellClass;
                            }
                            else if (table.Types[column] == 3)
                            {
                                // Data arrays are indexed [column][row - 1], since grid row 1
                                // holds the first data row. Type 3 is shown as a date with
                                // aeCore.g[733] added to the class; a null date leaves the value
                                // null.
                                DateTime? date = table.Dates[column][row - 1];
                                SelectedSheetValues[row, column] = date?.ToString("yyyy-MM-dd");
                                SelectedSheetClasses[row, column] = cellClass + aeCore.g[733];
                            }
                            else if (table.Types[column] == 2)
                            {
                                // Type 2 reads Numbers. A null number gets only the base class and
                                // no value.
                                double? number = table.Numbers[column][row - 1];
                                if (number == null)
                                {
                                    SelectedSheetClasses[row, column] = cellClass;
                                }
                                else
                                {
                                    // Numbers of 100000 and above in size are cast to int, which
                                    // drops the fraction. Smaller ones are cut to 7 characters, so
                                    // 12.3456789 shows as "12.3456".
                                    if (100000 <= Math.Abs(number.Value))
                                    {
                                        SelectedSheetValues[row, column] = ((int)number.Value).ToString();
                                        SelectedSheetClasses[row, column] = cellClass + aeCore.g[734];
                                    }
                                    else
                                    {
                                        // ToString follows the current culture, so the decimal
                                        // separator does too. Cutting to 7 characters counts the
                                        // sign and separator, so -1.23456789 shows as "-1.2345".
                                        string numberText = number.Value.ToString();
                                        SelectedSheetValues[row, column] = numberText.Substring(0, Math.Min(numberText.Length, 7));
                                        SelectedSheetClasses[row, column] = cellClass + aeCore.g[734];
                                    }
                                }
                            }
                            else if (table.Types[column] == 1)
                            {
                                // Type 1 reads Texts. Empty or whitespace-only text leaves the
                                // value null.
                                string text = table.Texts[column][row - 1];
                                if (String.IsNullOrWhiteSpace(text))
                                {
                                    SelectedSheetClasses[row, column] = cellClass;
                                }
                                else
                                {
                                    // A leading apostrophe is dropped before encoding, the same
                                    // treatment as headers.
                                    if (text.StartsWith('\'')) text = text.Substring(1);
                                    string encoded = HttpUtility.HtmlEncode(text);
                                    SelectedSheetValues[row, column] = encoded;
                                    SelectedSheetClasses[row, column] = cellClass;
                                }
                            }
                            else if (table.Types[column] == 10)
                            {
                                /* STAMP IS FIXED LENGTH SO ISN'T AN ISSUE */
                                SelectedSheetValues[row, column] = table.StampTexts[column];
                                // Type 10 shows the column's one StampTexts value in every row,
                                // with aeCore.g[735] added to the class. This value is not
                                // HTML-encoded.
                                SelectedSheetClasses[row, column] = cellClass + aeCore.g[735];
                            }
                            else
                            {
                                // Any other type code gets the base class and no value.
                                SelectedSheetClasses[row, column] = cellClass;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
            return true;
        }

        /// <summary>
        /// Rebuilt on every render of the preview, up to 20000 cells. The first row holds column
        /// letters from IndexToLetters, and each later row starts with its 1-based number. Cell
        /// names join the column letters with that row number.
        /// </summary>
        string WorksheetHtml
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Both loops take their bounds from the values array and index the classes array
                // with them, which relies on both arrays being allocated together.
                int rowCount = SelectedSheetValues.GetLength(0);
                int colCount = SelectedSheetValues.GetLength(1);
                sb.Append(aeCore.g[736]);
                sb.Append(aeCore.g[737]);
                sb.Append(aeCore.g[738]);
                for (int c = 0; c < colCount; c++)
                {
                    sb.Append(aeCore.g[739]).Append(aeCore.IndexToLetters(c)).Append(aeCore.g[740]);
                }
                sb.Append(aeCore.g[741]);
                string cellClass = aeCore.g[732];
                for (int r = 0; r < rowCount; r++)
                {
                    sb.Append(aeCore.g[737]);
                    // Row r is labelled r + 1, so the table's header row carries the label 1.
                    sb.Append(aeCore.g[742]).Append((r + 1).ToString()).Append(aeCore.g[740]);
                    for (int c = 0; c < colCount; c++)
                    {
                        string cellName = aeCore.IndexToLetters(c) + (r + 1).ToString();
                        cellClass = SelectedSheetClasses[r, c];
                        // A null value gives the empty-cell form without content. Otherwise the
                        // stored, already prepared text goes between aeCore.g[747] and
                        // aeCore.g[748].
                        if (SelectedSheetValues[r, c] == null)
                        {
                            sb.Append(aeCore.g[743]);
                            sb.Append(aeCore.g[744]).Append(cellName).Append(aeCore.g[745]).Append(cellClass).Append(aeCore.g[746]);
                            sb.Append(aeCore.g[740]);
                        }
                        else
                        {
                            sb.Append(aeCore.g[743]);
                            sb.Append(aeCore.g[744]).Append(cellName).Append(aeCore.g[745]).Append(cellClass).Append(aeCore.g[747]);
                            sb.Append(SelectedSheetValues[r, c]);
                            sb.Append(aeCore.g[748]);
                            sb.Append(aeCore.g[740]);
                        }
                    }
                    sb.Append(aeCore.g[741]);
                }
                // Appends the total row count only when BuildSheetPreview had to cut rows.
                if (SelectedSheetMore > 0)
                {
                    sb.Append(aeCore.g[749]).Append(SelectedSheetMore).Append(aeCore.g[750]);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Moves every queued line into Aeb8kk in queue order. A render is requested through
        /// InvokeAsync only when at least one line moved, and exceptions are swallowed.
        /// </summary>
        public async Task FlushPendingLogLines()
        {
            try
            {
                bool added = false;
                // TryDequeue stops as soon as the queue is empty, so lines enqueued during the
                // loop are picked up in the same call.
                while (PendingLogLines.TryDequeue(out var line))
                {
                    Aeb8kk.Add(line);
                    added = true;
                }
                if (added)
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }
        /// <summary>
        /// AebVB(true) clears both line stores, queues aeCore.g[751] and sets Ae0vq6x without
        /// flushing. AebVB(false) acts only when Ae0vq6x was set: it may queue a completion line,
        /// clears the flag and flushes.
        /// </summary>
        public void AebVB(bool value)
        {
            try
            {
                if (value)
                {
                    /* CLEAR QUEUE */
                    Aeb8kk.Clear();
                    // Both stores are cleared, so the displayed lines and any lines still waiting
                    // are dropped. aeCore.g[751] stays queued until the next flush.
                    PendingLogLines.Clear();
                    PendingLogLines.Enqueue(aeCore.g[751]);
                    Ae0vq6x = value;
                }
                else if (Ae0vq6x)
                {
                    /* LAST LINE - TO CHECK IF ITS COMPLETE */
                    string lastLine = null;
                    // An empty Aeb8kk with an empty queue leaves lastLine null, and no completion
                    // line is added.
                    if (Aeb8kk.Count > 0) lastLine = Aeb8kk[Aeb8kk.Count - 1];
                    // If lines are still queued, LatestLogLine stands in for the last line, because the
                    // displayed list does not hold the newest line yet.
                    if (!PendingLogLines.IsEmpty) lastLine = LatestLogLine;
                    /* ADD COMPLETION NOTE IF NEEDED */
                    if (lastLine != null && !lastLine.StartsWith(aeCore.g[66])) PendingLogLines.Enqueue(aeCore.g[752] + DateTime.Now.ToString(aeCore.g[753]));
                    // The completion line, aeCore.g[752] plus the time formatted by aeCore.g[753],
                    // is queued only when the last line does not start with aeCore.g[66].
                    Ae0vq6x = value;
                    // The flush is started and not awaited. Its exceptions are caught inside
                    // FlushPendingLogLines.
                    _ = FlushPendingLogLines();
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }
        /// <summary>
        /// Plain pass-through of aeCore.ProgramTitle, used for the bold title in the header.
        /// </summary>
        public string ProductName
        {
            get
            {
                return aeCore.ProgramTitle;
            }
        }
        /* COLOR */
        string StatusColor
        {
            // Checks in priority order: a cancelled Ae4q3jJ0k or page token gives aeCore.g[754],
            // IsBusy gives aeCore.g[755], then the last entry of LogLines decides between
            // aeCore.g[757] and aeCore.g[756].
            get
            {
                // The null-conditional access lets a null Ae0q6bv5g or Ae4q3jJ0k fall through to
                // the next checks instead of throwing.
                if (aeCore.Ae0q6bv5g?.Ae4q3jJ0k != null && aeCore.Ae0q6bv5g.Ae4q3jJ0k.IsCancellationRequested)
                {
                    return aeCore.g[754];
                }
                else if (pageState?.Ae5j2z8g8j != null && pageState.Ae5j2z8g8j.IsCancellationRequested)
                {
                    return aeCore.g[754];
                }
                else if (IsBusy)
                {
                    return aeCore.g[755];
                }
                else
                {
                    try
                    {
                        // This reads aeCore.Ae0q6bv5g.LogLines, not the footer's Aeb8kk, so the
                        // color and the shown lines can differ. Any exception here falls back to
                        // aeCore.g[756].
                        if (aeCore.Ae0q6bv5g.LogLines.Count == 0)
                        {
                            return aeCore.g[756];
                        }
                        string lastLine = aeCore.Ae0q6bv5g.LogLines[aeCore.Ae0q6bv5g.LogLines.Count - 1];
                        // Only a last line starting with aeCore.g[66] gives aeCore.g[757]. Any
                        // other last line, or a null one, gives aeCore.g[756].
                        if (lastLine != null && lastLine.StartsWith(aeCore.g[66]))
                        {
                            return aeCore.g[757];
                        }
                    }
                    catch (Exception ex)
                    {
                        string message = ex.Message;
                    }
                    return aeCore.g[756];
                }
            }
        }

        /// <summary>
        /// Does nothing when pageState or its token is null or the token is cancelled. Otherwise it
        /// passes the joined log text to Ae3xkZ with a linked token source that is disposed
        /// afterwards.
        /// </summary>
        public async Task CopyLogToClipboard(ChangeEventArgs args)
        {
            if (pageState?.Ae5j2z8g8j != null && !pageState.Ae5j2z8g8j.IsCancellationRequested)
            {
                /* CANCELLATION TOKENS */
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(pageState.Ae5j2z8g8j.Token))
                {
                    string text = null;
                    // Each line is followed by Environment.NewLine, so "a" and "b" give "a", a new
                    // line, "b", a new line. With no lines, text stays null when passed to Ae3xkZ.
                    foreach (var line in aeCore.Ae0q6bv5g.LogLines) text = text + line + Environment.NewLine;
                    await aeCore.Ae3xkZ(text, cts);
                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                    text = null;
                }
            }
        }
    }
}
