// Stand-in for Syncfusion Blazor (not available here): SfDateTimePicker from
// Syncfusion.Blazor.Calendars, rendered as a plain <input type="datetime-local"> (or "date").
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Calendars
{
    /// <summary>
    /// Renders &lt;input type="datetime-local" class="e-datetimepicker" value="yyyy-MM-ddTHH:mm"&gt;, or
    /// type="date" with value "yyyy-MM-dd" when Format shows no time of day. TValue is DateTime or
    /// DateTime?. A change raises ValueChanged with the parsed date; an emptied box gives null for
    /// DateTime? and is ignored for DateTime. Format only picks date or date-and-time; the browser
    /// shows the date in its own way.
    /// </summary>
    public class SfDateTimePicker<TValue> : ComponentBase
    {
        [Parameter] public string Format { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }

        private bool DateOnly => !string.IsNullOrEmpty(Format) && Format.IndexOfAny(new[] { 'H', 'h', 'm', 's', 't' }) < 0;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            string text = Value is DateTime date
                ? date.ToString(DateOnly ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture)
                : null;
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", DateOnly ? "date" : "datetime-local");
            builder.AddAttribute(2, "class", "e-datetimepicker");
            builder.AddAttribute(3, "value", text);
            builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            string text = e?.Value?.ToString();
            object value;
            if (string.IsNullOrWhiteSpace(text))
            {
                if (Nullable.GetUnderlyingType(typeof(TValue)) == null && typeof(TValue).IsValueType) return;
                value = null;
            }
            else if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
            {
                value = parsed;
            }
            else
            {
                return;
            }
            Value = DataField.To<TValue>(value);
            await ValueChanged.InvokeAsync(Value);
        }
    }
}
