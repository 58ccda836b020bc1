// Stand-in for Syncfusion Blazor (not available here): SfGrid with its columns, page, selection
// and event settings from Syncfusion.Blazor.Grids, rendered as a plain <table> with a pager.
using System.Collections;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Grids
{
    public enum SelectionType
    {
        Single,
        Multiple,
    }

    public enum ClipMode
    {
        Ellipsis,
        EllipsisWithTooltip,
    }

    /// <summary>The record of a row that was selected.</summary>
    public class RowSelectEventArgs<T>
    {
        public T Data { get; set; }
    }

    /// <summary>The record of a row that was deselected.</summary>
    public class RowDeselectEventArgs<T>
    {
        public T Data { get; set; }
    }

    internal interface IGridHost
    {
        void AddColumn(GridColumn column);
        void RemoveColumn(GridColumn column);
        void SetPageSize(int pageSize);
        void SetSelectionType(SelectionType type);
    }

    /// <summary>
    /// Renders &lt;div class="e-grid"&gt;&lt;table class="e-table"&gt;&lt;thead&gt;&lt;tr&gt;&lt;th class="e-headercell"
    /// data-field="Field"&gt;HeaderText&lt;/th&gt;...&lt;/tr&gt;&lt;/thead&gt;&lt;tbody&gt;&lt;tr class="e-row [e-selected]"
    /// aria-selected data-rowindex="n"&gt;&lt;td class="e-rowcell"&gt;text&lt;/td&gt;...&lt;/tr&gt;&lt;/tbody&gt;&lt;/table&gt;
    /// [&lt;div class="e-pager"&gt;&lt;button class="e-prev"&gt;Prev&lt;/button&gt;&lt;span class="e-pagecount"&gt;Page 1 of
    /// N&lt;/span&gt;&lt;button class="e-next"&gt;Next&lt;/button&gt;&lt;/div&gt;]&lt;/div&gt;.
    /// <para>Cells show the record's Field property, formatted with the column's Format when the value
    /// is formattable (dates, numbers). With AllowSorting a header click sorts by that column:
    /// ascending, descending, then unsorted. With AllowPaging, GridPageSettings.PageSize rows (12 by
    /// default) are shown per page.</para>
    /// <para>With AllowSelection, clicking a row toggles its selection; with GridSelectionSettings Type
    /// Single (the default) selecting a row first deselects the other one. Each change raises
    /// GridEvents.RowDeselected / RowSelected with the record as Data. The selection is kept across
    /// pages and sorting, and is dropped for records that are not in a new DataSource.</para>
    /// </summary>
    public class SfGrid<TValue> : ComponentBase, IGridHost
    {
        [Parameter] public IEnumerable<TValue> DataSource { get; set; }
        [Parameter] public bool AllowPaging { get; set; }
        [Parameter] public bool AllowSorting { get; set; }
        [Parameter] public bool AllowSelection { get; set; } = true;
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal GridEvents<TValue> Events { get; set; }

        private readonly List<GridColumn> columns = new();
        /// <summary>
        /// Selected records stay selected here when the page changes or the grid is re-sorted. The
        /// real SfGrid keeps a selection across paging and sorting only when PersistSelection is
        /// set and a primary key column is defined, and this stub has neither.
        /// </summary>
        private readonly List<TValue> selected = new();
        private int pageSize = 12;
        private SelectionType selectionType = SelectionType.Single;
        private int page;
        private string sortField;
        private bool sortDescending;
        private IEnumerable<TValue> lastDataSource;

        void IGridHost.AddColumn(GridColumn column)
        {
            columns.Add(column);
            StateHasChanged();
        }

        void IGridHost.RemoveColumn(GridColumn column) => columns.Remove(column);

        void IGridHost.SetPageSize(int size)
        {
            if (size <= 0 || size == pageSize) return;
            pageSize = size;
            StateHasChanged();
        }

        void IGridHost.SetSelectionType(SelectionType type) => selectionType = type;

        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(DataSource, lastDataSource))
            {
                List<TValue> records = DataSource?.ToList() ?? new List<TValue>();
                selected.RemoveAll(record => !records.Contains(record));
                lastDataSource = DataSource;
            }
        }

        /// <summary>The records in display order (sorted when a sort is set).</summary>
        private List<TValue> View()
        {
            List<TValue> records = DataSource?.ToList() ?? new List<TValue>();
            if (sortField == null) return records;
            var comparer = Comparer<object>.Create(CompareValues);
            return (sortDescending
                ? records.OrderByDescending(record => DataField.Get(record, sortField), comparer)
                : records.OrderBy(record => DataField.Get(record, sortField), comparer)).ToList();
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            if (a is string x && b is string y) return string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
            return Comparer.Default.Compare(a, b);
        }

        private int PageCount(int count) => AllowPaging ? Math.Max(1, (count + pageSize - 1) / pageSize) : 1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            List<TValue> view = View();
            int pageCount = PageCount(view.Count);
            if (page >= pageCount) page = pageCount - 1;
            int first = AllowPaging ? page * pageSize : 0;
            int last = AllowPaging ? Math.Min(view.Count, first + pageSize) : view.Count;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-grid");
            builder.OpenComponent<CascadingValue<SfGrid<TValue>>>(2);
            builder.AddComponentParameter(3, "Value", this);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", ChildContent);
            builder.CloseComponent();

            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "e-table");
            builder.OpenElement(8, "thead");
            builder.OpenElement(9, "tr");
            foreach (GridColumn column in columns)
            {
                builder.OpenElement(10, "th");
                builder.AddAttribute(11, "class", "e-headercell");
                builder.AddAttribute(12, "data-field", column.Field);
                if (!string.IsNullOrEmpty(column.Width)) builder.AddAttribute(13, "style", "width:" + CssSize(column.Width) + ";");
                if (AllowSorting) builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortBy(column.Field)));
                builder.AddContent(15, column.HeaderText ?? column.Field);
                if (AllowSorting && sortField != null && sortField == column.Field) builder.AddContent(16, sortDescending ? " \u25BC" : " \u25B2");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "tbody");
            if (view.Count == 0)
            {
                builder.OpenElement(18, "tr");
                builder.AddAttribute(19, "class", "e-emptyrow");
                builder.OpenElement(20, "td");
                builder.AddAttribute(21, "colspan", Math.Max(1, columns.Count));
                builder.AddContent(22, "No records to display");
                builder.CloseElement();
                builder.CloseElement();
            }
            for (int i = first; i < last; i++)
            {
                TValue record = view[i];
                bool isSelected = selected.Contains(record);
                builder.OpenElement(23, "tr");
                builder.AddAttribute(24, "class", isSelected ? "e-row e-selected" : "e-row");
                builder.AddAttribute(25, "aria-selected", isSelected ? "true" : "false");
                builder.AddAttribute(26, "data-rowindex", i);
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRowClickAsync(record)));
                foreach (GridColumn column in columns)
                {
                    string text = CellText(record, column);
                    builder.OpenElement(28, "td");
                    builder.AddAttribute(29, "class", "e-rowcell");
                    // Clipping is only a title attribute here. The full text is rendered without
                    // any ellipsis, while the real grid cuts overflowing cell text with an
                    // ellipsis and, for EllipsisWithTooltip, shows the whole text in its own
                    // tooltip.
                    if (column.ClipMode == ClipMode.EllipsisWithTooltip) builder.AddAttribute(30, "title", text);
                    builder.AddContent(31, text);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The real pager shows numbered page links; this stub gives only Prev and Next buttons
            // and a page count.
            if (AllowPaging)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "e-pager");
                builder.OpenElement(34, "button");
                builder.AddAttribute(35, "type", "button");
                builder.AddAttribute(36, "class", "e-prev");
                builder.AddAttribute(37, "disabled", page <= 0);
                builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => page = Math.Max(0, page - 1)));
                builder.AddContent(39, "Prev");
                builder.CloseElement();
                builder.OpenElement(40, "span");
                builder.AddAttribute(41, "class", "e-pagecount");
                builder.AddContent(42, $"Page {page + 1} of {pageCount}");
                builder.CloseElement();
                builder.OpenElement(43, "button");
                builder.AddAttribute(44, "type", "button");
                builder.AddAttribute(45, "class", "e-next");
                builder.AddAttribute(46, "disabled", page >= pageCount - 1);
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => page = Math.Min(pageCount - 1, page + 1)));
                builder.AddContent(48, "Next");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private static string CssSize(string width) =>
            double.TryParse(width, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? width + "px" : width;

        private static string CellText(TValue record, GridColumn column)
        {
            object value = DataField.Get(record, column.Field);
            if (value is IFormattable formattable && !string.IsNullOrEmpty(column.Format))
            {
                return formattable.ToString(column.Format, CultureInfo.CurrentCulture);
            }
            return value is IFormattable plain ? plain.ToString(null, CultureInfo.CurrentCulture) : value?.ToString();
        }

        private void SortBy(string field)
        {
            if (sortField != field)
            {
                sortField = field;
                sortDescending = false;
            }
            else if (!sortDescending)
            {
                sortDescending = true;
            }
            else
            {
                sortField = null;
                sortDescending = false;
            }
        }

        private async Task OnRowClickAsync(TValue record)
        {
            if (!AllowSelection) return;
            if (selected.Contains(record))
            {
                selected.Remove(record);
                await RaiseDeselectedAsync(record);
                return;
            }
            if (selectionType == SelectionType.Single)
            {
                foreach (TValue other in selected.ToList())
                {
                    selected.Remove(other);
                    await RaiseDeselectedAsync(other);
                }
            }
            selected.Add(record);
            if (Events != null) await Events.RowSelected.InvokeAsync(new RowSelectEventArgs<TValue> { Data = record });
        }

        private Task RaiseDeselectedAsync(TValue record) =>
            Events != null ? Events.RowDeselected.InvokeAsync(new RowDeselectEventArgs<TValue> { Data = record }) : Task.CompletedTask;

        /// <summary>The selected records, in the order they were selected.</summary>
        public List<TValue> SelectedRecords => selected.ToList();

        /// <summary>The indexes of the selected records in the grid's current (sorted) order.</summary>
        public Task<List<int>> GetSelectedRowIndexesAsync()
        {
            List<TValue> view = View();
            return Task.FromResult(selected.Select(record => view.IndexOf(record)).Where(index => index >= 0).ToList());
        }

        /// <summary>Deselects all rows (no events are raised).</summary>
        public Task ClearSelectionAsync() => InvokeAsync(() =>
        {
            selected.Clear();
            StateHasChanged();
        });
    }

    /// <summary>Holds the GridColumn components; renders its ChildContent.</summary>
    public class GridColumns : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>One grid column: Field (record property name), HeaderText, Format, Width, ClipMode.</summary>
    public class GridColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] private IGridHost Grid { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string HeaderText { get; set; }
        [Parameter] public string Format { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public ClipMode ClipMode { get; set; } = ClipMode.Ellipsis;

        protected override void OnInitialized() => Grid?.AddColumn(this);

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }

        public void Dispose() => Grid?.RemoveColumn(this);
    }

    /// <summary>The grid's paging: PageSize rows per page.</summary>
    public class GridPageSettings : ComponentBase
    {
        [CascadingParameter] private IGridHost Grid { get; set; }
        [Parameter] public int PageSize { get; set; } = 12;

        protected override void OnParametersSet() => Grid?.SetPageSize(PageSize);

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }

    /// <summary>The grid's selection: Type Single (the default) or Multiple.</summary>
    public class GridSelectionSettings : ComponentBase
    {
        [CascadingParameter] private IGridHost Grid { get; set; }
        [Parameter] public SelectionType Type { get; set; } = SelectionType.Single;

        protected override void OnParametersSet() => Grid?.SetSelectionType(Type);

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }

    /// <summary>The grid's events: RowSelected and RowDeselected.</summary>
    public class GridEvents<TValue> : ComponentBase
    {
        [CascadingParameter] private SfGrid<TValue> Grid { get; set; }
        [Parameter] public EventCallback<RowSelectEventArgs<TValue>> RowSelected { get; set; }
        [Parameter] public EventCallback<RowDeselectEventArgs<TValue>> RowDeselected { get; set; }

        protected override void OnInitialized()
        {
            if (Grid != null) Grid.Events = this;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }
}
