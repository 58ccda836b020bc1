// Stand-in for Syncfusion Blazor (not available here): SfTextBox from Syncfusion.Blazor.Inputs,
// rendered as a plain <input type="text">.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>
    /// Renders &lt;input type="text" class="e-textbox" value placeholder [disabled]&gt;. A change
    /// (the "change" event: leaving the box or pressing Enter) raises ValueChanged with the text.
    /// </summary>
    public class SfTextBox : ComponentBase
    {
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public Expression<Func<string>> ValueExpression { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "text");
            builder.AddAttribute(2, "class", "e-textbox");
            builder.AddAttribute(3, "value", Value);
            builder.AddAttribute(4, "placeholder", Placeholder);
            builder.AddAttribute(5, "disabled", !Enabled);
            builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.CloseElement();
        }

        private async Task OnChangeAsync(ChangeEventArgs e)
        {
            Value = e?.Value?.ToString();
            await ValueChanged.InvokeAsync(Value);
        }
    }
}
