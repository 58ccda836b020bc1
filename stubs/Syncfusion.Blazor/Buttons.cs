// Stand-in for Syncfusion Blazor (not available here): SfCheckBox and SfRadioButton from
// Syncfusion.Blazor.Buttons, rendered as plain <input type="checkbox"> / <input type="radio">.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Buttons
{
    /// <summary>
    /// Renders &lt;label class="e-checkbox-wrapper"&gt;&lt;input type="checkbox" class="e-checkbox"&gt;
    /// &lt;span class="e-label"&gt;Label&lt;/span&gt;&lt;/label&gt;. A change raises CheckedChanged and then an
    /// "onchange" handler given as an attribute, whose ChangeEventArgs.Value is the new bool.
    /// </summary>
    public class SfCheckBox<TChecked> : ComponentBase
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public TChecked Checked { get; set; }
        [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<TChecked>> CheckedExpression { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> HtmlAttributes { get; set; }

        /// <summary>
        /// A null or any non-bool Checked shows as unchecked here; the real SfCheckBox can show
        /// null as an indeterminate state when EnableTriState is set, and this stub has no
        /// tri-state.
        /// </summary>
        private bool IsChecked => Checked is bool b && b;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var (_, rest) = Handlers.Take(HtmlAttributes, "onchange");
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "e-checkbox-wrapper");
            builder.OpenElement(2, "input");
            builder.AddMultipleAttributes(3, rest);
            builder.AddAttribute(4, "type", "checkbox");
            builder.AddAttribute(5, "class", "e-checkbox");
            builder.AddAttribute(6, "checked", IsChecked);
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(8, "span");
                builder.AddAttribute(9, "class", "e-label");
                builder.AddContent(10, Label);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            bool value = e?.Value switch
            {
                bool b => b,
                string s when bool.TryParse(s, out bool parsed) => parsed,
                _ => !IsChecked,
            };
            Checked = DataField.To<TChecked>(value);
            await CheckedChanged.InvokeAsync(Checked);
            var (handler, _) = Handlers.Take(HtmlAttributes, "onchange");
            await Handlers.Invoke(handler, new ChangeEventArgs { Value = value });
        }
    }

    /// <summary>
    /// Renders &lt;label class="e-radio-wrapper"&gt;&lt;input type="radio" class="e-radio" name value&gt;
    /// &lt;span class="e-label"&gt;Label&lt;/span&gt;&lt;/label&gt;, checked when Checked equals Value. Picking it
    /// raises CheckedChanged with Value and then an "onchange" handler given as an attribute, whose
    /// ChangeEventArgs.Value is Value.
    /// </summary>
    public class SfRadioButton<TChecked> : ComponentBase
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public TChecked Checked { get; set; }
        [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<TChecked>> CheckedExpression { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> HtmlAttributes { get; set; }

        private bool IsChecked => Checked != null && DataField.SameValue(Checked, Value);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var (_, rest) = Handlers.Take(HtmlAttributes, "onchange");
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "e-radio-wrapper");
            builder.OpenElement(2, "input");
            builder.AddMultipleAttributes(3, rest);
            builder.AddAttribute(4, "type", "radio");
            builder.AddAttribute(5, "class", "e-radio");
            builder.AddAttribute(6, "name", Name);
            builder.AddAttribute(7, "value", Value);
            builder.AddAttribute(8, "checked", IsChecked);
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class", "e-label");
                builder.AddContent(12, Label);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            Checked = DataField.To<TChecked>(Value);
            await CheckedChanged.InvokeAsync(Checked);
            var (handler, _) = Handlers.Take(HtmlAttributes, "onchange");
            await Handlers.Invoke(handler, new ChangeEventArgs { Value = Value });
        }
    }
}
