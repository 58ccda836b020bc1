// Stand-in for Syncfusion Blazor (not available here): SfListBox with its field settings,
// selection settings and events from Syncfusion.Blazor.DropDowns, rendered as a plain <ul>.
using System.Collections.Specialized;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.DropDowns
{
    public enum SelectionMode
    {
        Multiple,
        Single,
    }

    /// <summary>Raised after the user changed the list box's selection. The project reads none of its members, so it has none here.</summary>
    public class ListBoxChangeEventArgs<TValue, TItem>
    {
    }

    internal interface IListBoxHost
    {
        void SetFields(string text, string value, string groupBy);
        void SetSelection(SelectionMode mode, bool showCheckbox);
    }

    /// <summary>
    /// Renders &lt;div class="e-listbox-container" style="height:..;overflow-y:auto"&gt;&lt;ul class="e-listbox"
    /// role="listbox" aria-multiselectable&gt;[&lt;li class="e-list-group-item"&gt;group&lt;/li&gt;]&lt;li
    /// class="e-list-item [e-selected]" role="option" aria-selected data-value="item value"
    /// [draggable="true"]&gt;[&lt;input type="checkbox" class="e-checkbox"&gt;]item text&lt;/li&gt;...&lt;/ul&gt;&lt;/div&gt;.
    /// <para>Clicking an item selects it: with ListBoxSelectionSettings Mode Single it becomes the only
    /// selected one; with Multiple (the default) or ShowCheckbox the click toggles it. A click raises
    /// ValueChanged (TValue string[] gets the selected values in the order picked, TValue string the
    /// one) and then ListBoxEvents.ValueChange.</para>
    /// <para>With AllowDragAndDrop, dragging an item (dragstart) onto another (drop) moves it to that
    /// item's place. Item value, text and group come from ListBoxFieldSettings (property names), or are
    /// the item itself.</para>
    /// <para>The list box keeps its own copy of the items: it is (re)loaded from DataSource when that
    /// changes (a new collection, an ObservableCollection's change, or different contents on the next
    /// render), and AddItemsAsync, RemoveItemAsync and drag-and-drop change only the copy, which
    /// GetDataList returns.</para>
    /// </summary>
    public class SfListBox<TValue, TItem> : ComponentBase, IListBoxHost, IDisposable
    {
        [Parameter] public IEnumerable<TItem> DataSource { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public bool AllowDragAndDrop { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal ListBoxEvents<TValue, TItem> Events { get; set; }

        private string textField, valueField, groupByField;
        private SelectionMode mode = SelectionMode.Multiple;
        private bool showCheckbox;

        private List<TItem> data = new();
        private IEnumerable<TItem> loadedFrom;
        private List<TItem> loadedSnapshot = new();
        private INotifyCollectionChanged observed;
        private List<object> selected = new();
        private TValue lastValue;
        private bool initialized;
        private int? dragIndex;

        private bool Multiple => mode == SelectionMode.Multiple || showCheckbox;

        void IListBoxHost.SetFields(string text, string value, string groupBy)
        {
            if (text == textField && value == valueField && groupBy == groupByField) return;
            (textField, valueField, groupByField) = (text, value, groupBy);
            StateHasChanged();
        }

        void IListBoxHost.SetSelection(SelectionMode selectionMode, bool checkbox)
        {
            if (selectionMode == mode && checkbox == showCheckbox) return;
            (mode, showCheckbox) = (selectionMode, checkbox);
            StateHasChanged();
        }

        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(DataSource, loadedFrom))
            {
                Observe(DataSource as INotifyCollectionChanged);
                Load();
            }
            else if (observed == null && DataSource != null && !DataSource.SequenceEqual(loadedSnapshot))
            {
                Load();
            }

            if (!initialized || !SameValues(Value, lastValue)) selected = DataField.Values(Value);
            lastValue = Value;
            initialized = true;
        }

        private static bool SameValues(TValue a, TValue b)
        {
            List<object> x = DataField.Values(a), y = DataField.Values(b);
            return x.Count == y.Count && x.Zip(y).All(pair => DataField.SameValue(pair.First, pair.Second));
        }

        private void Load()
        {
            loadedFrom = DataSource;
            data = DataSource?.ToList() ?? new List<TItem>();
            loadedSnapshot = data.ToList();
        }

        private void Observe(INotifyCollectionChanged collection)
        {
            if (observed != null) observed.CollectionChanged -= OnCollectionChanged;
            observed = collection;
            if (observed != null) observed.CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) =>
            _ = InvokeAsync(() =>
            {
                Load();
                StateHasChanged();
            });

        private object ValueOf(TItem item) => DataField.ValueOf(item, valueField);

        private bool IsSelected(TItem item)
        {
            object value = ValueOf(item);
            return selected.Any(s => DataField.SameValue(s, value));
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-listbox-container");
            if (!string.IsNullOrEmpty(Height)) builder.AddAttribute(2, "style", "height:" + Height + ";overflow-y:auto;");
            builder.OpenComponent<CascadingValue<SfListBox<TValue, TItem>>>(3);
            builder.AddComponentParameter(4, "Value", this);
            builder.AddComponentParameter(5, "IsFixed", true);
            builder.AddComponentParameter(6, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(7, "ul");
            builder.AddAttribute(8, "class", "e-listbox");
            builder.AddAttribute(9, "role", "listbox");
            builder.AddAttribute(10, "aria-multiselectable", Multiple ? "true" : "false");
            if (string.IsNullOrEmpty(groupByField))
            {
                for (int i = 0; i < data.Count; i++) AddItem(builder, i);
            }
            else
            {
                var groups = Enumerable.Range(0, data.Count).GroupBy(i => DataField.Text(DataField.Get(data[i], groupByField)));
                foreach (var group in groups)
                {
                    builder.OpenElement(11, "li");
                    builder.AddAttribute(12, "class", "e-list-group-item");
                    builder.AddContent(13, group.Key);
                    builder.CloseElement();
                    foreach (int i in group) AddItem(builder, i);
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void AddItem(RenderTreeBuilder builder, int index)
        {
            TItem item = data[index];
            bool isSelected = IsSelected(item);
            builder.OpenElement(20, "li");
            builder.AddAttribute(21, "class", isSelected ? "e-list-item e-selected" : "e-list-item");
            builder.AddAttribute(22, "role", "option");
            builder.AddAttribute(23, "aria-selected", isSelected ? "true" : "false");
            builder.AddAttribute(24, "data-value", DataField.Text(ValueOf(item)));
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemClickAsync(item)));
            if (AllowDragAndDrop)
            {
                builder.AddAttribute(26, "draggable", "true");
                builder.AddAttribute(27, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => dragIndex = index));
                builder.AddAttribute(28, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => MoveDragged(index)));
                builder.AddEventPreventDefaultAttribute(29, "ondragover", true);
                builder.AddEventPreventDefaultAttribute(30, "ondrop", true);
            }
            if (showCheckbox)
            {
                builder.OpenElement(31, "input");
                builder.AddAttribute(32, "type", "checkbox");
                builder.AddAttribute(33, "class", "e-checkbox");
                builder.AddAttribute(34, "tabindex", "-1");
                builder.AddAttribute(35, "checked", isSelected);
                builder.CloseElement();
            }
            builder.AddContent(36, DataField.TextOf(item, textField));
            builder.CloseElement();
        }

        private async Task OnItemClickAsync(TItem item)
        {
            object value = ValueOf(item);
            int at = selected.FindIndex(s => DataField.SameValue(s, value));
            if (Multiple)
            {
                if (at >= 0) selected.RemoveAt(at);
                else selected.Add(value);
            }
            else
            {
                if (at >= 0 && selected.Count == 1) return;
                selected = new List<object> { value };
            }
            TValue newValue = DataField.FromValues<TValue>(selected);
            await ValueChanged.InvokeAsync(newValue);
            if (Events != null) await Events.ValueChange.InvokeAsync(new ListBoxChangeEventArgs<TValue, TItem>());
        }

        private void MoveDragged(int target)
        {
            if (dragIndex is not int from || from == target || from < 0 || from >= data.Count || target >= data.Count) return;
            TItem item = data[from];
            data.RemoveAt(from);
            data.Insert(target, item);
            dragIndex = null;
        }

        /// <summary>The list box's items in their current order (a copy).</summary>
        public IEnumerable<TItem> GetDataList() => data.ToList();

        /// <summary>Adds items at the end of the list.</summary>
        public Task AddItemsAsync(IEnumerable<TItem> items)
        {
            List<TItem> added = items?.ToList();
            return InvokeAsync(() =>
            {
                if (added == null || added.Count == 0) return;
                data.AddRange(added);
                StateHasChanged();
            });
        }

        /// <summary>Removes the given items (matched as the same item, or by their value field).</summary>
        public Task RemoveItemAsync(IEnumerable<TItem> items)
        {
            List<TItem> removed = items?.ToList();
            return InvokeAsync(() =>
            {
                if (removed == null || removed.Count == 0) return;
                foreach (TItem item in removed)
                {
                    int at = data.FindIndex(d => EqualityComparer<TItem>.Default.Equals(d, item));
                    if (at < 0 && !string.IsNullOrEmpty(valueField)) at = data.FindIndex(d => DataField.SameValue(ValueOf(d), ValueOf(item)));
                    if (at >= 0) data.RemoveAt(at);
                }
                selected = selected.Where(s => data.Any(d => DataField.SameValue(ValueOf(d), s))).ToList();
                StateHasChanged();
            });
        }

        public void Dispose() => Observe(null);
    }

    /// <summary>Maps the list box's items: Text, Value and GroupBy name properties of TItem.</summary>
    public class ListBoxFieldSettings : ComponentBase
    {
        [CascadingParameter] private IListBoxHost Host { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public string GroupBy { get; set; }

        protected override void OnParametersSet() => Host?.SetFields(Text, Value, GroupBy);

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }

    /// <summary>The list box's selection: Mode (Multiple by default, or Single) and ShowCheckbox.</summary>
    public class ListBoxSelectionSettings : ComponentBase
    {
        [CascadingParameter] private IListBoxHost Host { get; set; }
        [Parameter] public SelectionMode Mode { get; set; } = SelectionMode.Multiple;
        [Parameter] public bool ShowCheckbox { get; set; }

        protected override void OnParametersSet() => Host?.SetSelection(Mode, ShowCheckbox);

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }

    /// <summary>The list box's events: ValueChange (the user changed the selection).</summary>
    public class ListBoxEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter] private SfListBox<TValue, TItem> Parent { get; set; }
        [Parameter] public EventCallback<ListBoxChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null) Parent.Events = this;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }
}
