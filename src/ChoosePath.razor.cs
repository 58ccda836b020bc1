/*
 * The page at "/choosepath" that Engine.AeKjy opens in a popup window. On start it finds its
 * PopupWindow in aeCore.OpenPopups under its own route. It shows the popup's Values joined by
 * spaces above a text box. OK or Cancel ends the popup through CloseDialogAsync, which lets the
 * waiting AeKjy return Result. ChooseFile passes file filters as those values, while ChooseFolder
 * passes an empty list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace PririTia
{
    /// <summary>
    /// The program's own popup that asks for a file or folder path (this host has no file
    /// dialog): the popup's values are shown as the kinds of file asked for; OK hands the typed
    /// path back.
    /// </summary>
    [Route("/choosepath")]
    public class ChoosePath : ComponentBase
    {
        private PopupWindow popup;
        private string path = string.Empty;

        [Inject]
        NavigationManager nm { get; set; } = null;

        protected override void OnInitialized()
        {
            string route = nm.Uri.Replace(nm.BaseUri, "/");
            // When no entry is found, popup stays null: the page shows no values and both buttons
            // return at once.
            aeCore.OpenPopups.TryGetValue(route, out popup);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "aewiz-container");
            builder.AddMarkupContent(2, "<div class=\"aewiz-header\"><div><b>Choose a path</b></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "aewiz-content");
            builder.OpenElement(5, "div");
            builder.AddContent(6, string.Join(" ", popup?.Values ?? new List<string>()));
            builder.CloseElement();
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "type", "text");
            builder.AddAttribute(9, "style", "width:100%;");
            builder.AddAttribute(10, "value", path);
            // Onchange fires when the box loses focus or on Enter, so path holds the last
            // committed text; a null value makes path null.
            builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => path = args.Value?.ToString()));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "aewiz-footer");
            builder.AddMarkupContent(14, "<div></div>");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "class", "btn btn-success");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(true)));
            builder.AddContent(18, "OK");
            builder.CloseElement();
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "btn btn-secondary");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(false)));
            builder.AddContent(22, "Cancel");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task Close(bool ok)
        {
            if (popup == null) return;
            // On Cancel or on a blank path, Result is left as it is, so the opener gets whatever
            // was there (null unless set) and ChooseFile gives null. A typed "  C:\out " becomes
            // "C:\out".
            if (ok && !string.IsNullOrWhiteSpace(path)) popup.Result = new List<string>() { path.Trim() };
            // Removes the popup's keys and completes Closed; AeKjy then closes this window.
            await popup.CloseDialogAsync();
        }
    }
}
