// Stand-in for Syncfusion Blazor (not available here): SfDropDownList with its field settings and
// events from Syncfusion.Blazor.DropDowns, rendered as a plain <select> (with a filter box when
// AllowFiltering is set).
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.DropDowns
{
    public enum FilterType
    {
        StartsWith,
        Contains,
    }

    /// <summary>The item picked in a drop-down list.</summary>
    public class SelectEventArgs<T>
    {
        public T ItemData { get; set; }
    }

    /// <summary>Raised when the drop-down list's choice is over (after a pick).</summary>
    public class ClosedEventArgs
    {
    }

    internal interface IDropDownListHost
    {
        void SetFields(string text, string value, string groupBy);
    }

    /// <summary>
    /// Renders &lt;div class="e-ddl"&gt;[&lt;input type="text" class="e-ddl-filter"&gt;]&lt;select class="e-dropdownlist"&gt;
    /// &lt;option value="" disabled&gt;Placeholder&lt;/option&gt;[&lt;optgroup label="group"&gt;]&lt;option value="item value"&gt;item
    /// text&lt;/option&gt;...&lt;/select&gt;&lt;/div&gt;. Item value and text come from DropDownListFieldSettings
    /// (Value, Text, GroupBy: property names), or are the item itself. Typing in the filter box
    /// ("input" event) narrows the options by their text (FilterType Contains or StartsWith, case
    /// ignored). Picking an option ("change" event with its value) raises, in order,
    /// DropDownListEvents.OnValueSelect (SelectEventArgs.ItemData = the item), ValueChanged, and
    /// DropDownListEvents.Closed. Width sets the element's width; PopupHeight is taken and not used
    /// (the browser sizes a select's list).
    /// </summary>
    public class SfDropDownList<TValue, TItem> : ComponentBase, IDropDownListHost
    {
        [Parameter] public IEnumerable<TItem> DataSource { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public string PopupHeight { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public FilterType FilterType { get; set; } = FilterType.StartsWith;
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal DropDownListEvents<TValue, TItem> Events { get; set; }

        private string textField, valueField, groupByField;
        private TValue current, lastValue;
        private bool initialized;
        private string filterText;

        void IDropDownListHost.SetFields(string text, string value, string groupBy)
        {
            if (text == textField && value == valueField && groupBy == groupByField) return;
            (textField, valueField, groupByField) = (text, value, groupBy);
            StateHasChanged();
        }

        protected override void OnParametersSet()
        {
            if (!initialized || !EqualityComparer<TValue>.Default.Equals(Value, lastValue)) current = Value;
            lastValue = Value;
            initialized = true;
        }

        private string KeyOf(TItem item) => DataField.Text(DataField.ValueOf(item, valueField));

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            string currentKey = DataField.Text(current);
            List<TItem> items = DataSource?.ToList() ?? new List<TItem>();
            if (AllowFiltering && !string.IsNullOrEmpty(filterText))
            {
                items = items.Where(item => KeyOf(item) == currentKey || Matches(DataField.TextOf(item, textField))).ToList();
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-ddl");
            if (!string.IsNullOrEmpty(Width)) builder.AddAttribute(2, "style", "width:" + Width + ";");
            builder.OpenComponent<CascadingValue<SfDropDownList<TValue, TItem>>>(3);
            builder.AddComponentParameter(4, "Value", this);
            builder.AddComponentParameter(5, "IsFixed", true);
            builder.AddComponentParameter(6, "ChildContent", ChildContent);
            builder.CloseComponent();

            if (AllowFiltering)
            {
                builder.OpenElement(7, "input");
                builder.AddAttribute(8, "type", "text");
                builder.AddAttribute(9, "class", "e-ddl-filter");
                builder.AddAttribute(10, "placeholder", "filter");
                builder.AddAttribute(11, "value", filterText);
                builder.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => filterText = e?.Value?.ToString()));
                builder.CloseElement();
            }

            builder.OpenElement(13, "select");
            builder.AddAttribute(14, "class", "e-dropdownlist");
            builder.AddAttribute(15, "value", currentKey ?? "");
            builder.AddAttribute(16, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.OpenElement(17, "option");
            builder.AddAttribute(18, "value", "");
            builder.AddAttribute(19, "disabled", true);
            builder.AddAttribute(20, "selected", currentKey == null);
            builder.AddContent(21, Placeholder);
            builder.CloseElement();
            if (string.IsNullOrEmpty(groupByField))
            {
                foreach (TItem item in items) AddOption(builder, item, currentKey);
            }
            else
            {
                foreach (var group in items.GroupBy(item => DataField.Text(DataField.Get(item, groupByField))))
                {
                    builder.OpenElement(22, "optgroup");
                    builder.AddAttribute(23, "label", group.Key);
                    foreach (TItem item in group) AddOption(builder, item, currentKey);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void AddOption(RenderTreeBuilder builder, TItem item, string currentKey)
        {
            string key = KeyOf(item);
            builder.OpenElement(30, "option");
            builder.AddAttribute(31, "value", key);
            builder.AddAttribute(32, "selected", currentKey != null && key == currentKey);
            builder.AddContent(33, DataField.TextOf(item, textField));
            builder.CloseElement();
        }

        private bool Matches(string text)
        {
            if (text == null) return false;
            return FilterType == FilterType.Contains
                ? text.Contains(filterText, StringComparison.OrdinalIgnoreCase)
                : text.StartsWith(filterText, StringComparison.OrdinalIgnoreCase);
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            string key = e?.Value?.ToString();
            if (string.IsNullOrEmpty(key) || DataSource == null) return;
            TItem item = DataSource.FirstOrDefault(i => KeyOf(i) == key);
            if (item == null) return;
            if (Events != null) await Events.OnValueSelect.InvokeAsync(new SelectEventArgs<TItem> { ItemData = item });
            current = DataField.To<TValue>(DataField.ValueOf(item, valueField));
            filterText = null;
            await ValueChanged.InvokeAsync(current);
            if (Events != null) await Events.Closed.InvokeAsync(new ClosedEventArgs());
        }

        /// <summary>Clears the chosen value (and the filter text) and raises ValueChanged with the empty value.</summary>
        public Task ClearAsync() => InvokeAsync(async () =>
        {
            current = default;
            filterText = null;
            StateHasChanged();
            await ValueChanged.InvokeAsync(current);
        });
    }

    /// <summary>Maps the drop-down list's items: Text, Value and GroupBy name properties of TItem.</summary>
    public class DropDownListFieldSettings : ComponentBase
    {
        [CascadingParameter] private IDropDownListHost Host { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public string GroupBy { get; set; }

        protected override void OnParametersSet() => Host?.SetFields(Text, Value, GroupBy);

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }

    /// <summary>The drop-down list's events: OnValueSelect (an item picked) and Closed (the pick is over).</summary>
    public class DropDownListEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter] private SfDropDownList<TValue, TItem> Parent { get; set; }
        [Parameter] public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }
        [Parameter] public EventCallback<ClosedEventArgs> Closed { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null) Parent.Events = this;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }
}
