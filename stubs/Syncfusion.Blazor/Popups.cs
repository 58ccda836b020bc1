// Stand-in for Syncfusion Blazor (not available here): SfDialogService and SfDialogProvider from
// Syncfusion.Blazor.Popups. The service queues alert and confirm requests; the provider, placed
// once in a layout, shows the first of them as a plain HTML modal.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Popups
{
    /// <summary>Options of a dialog request. The project passes none, so it has no members here.</summary>
    public class DialogOptions
    {
    }

    /// <summary>
    /// Shows predefined dialogs through the SfDialogProvider of the same circuit (registered scoped
    /// by AddSyncfusionBlazor). Each call's task completes when its dialog is closed with a button.
    /// </summary>
    public class SfDialogService
    {
        internal sealed class Request
        {
            public string Content { get; init; }
            public string Title { get; init; }
            public bool IsConfirm { get; init; }
            public TaskCompletionSource<bool> Result { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private readonly List<Request> pending = new();

        /// <summary>Raised when a request is added or closed.</summary>
        internal event Action Changed;

        internal Request Current
        {
            get { lock (pending) return pending.Count > 0 ? pending[0] : null; }
        }

        /// <summary>Shows a message with an OK button; completes when OK is clicked.</summary>
        public Task AlertAsync(string content, string title = null, DialogOptions options = null) =>
            Show(content, title, false);

        /// <summary>Shows a message with OK and Cancel; gives true for OK, false for Cancel.</summary>
        public Task<bool> ConfirmAsync(string content, string title = null, DialogOptions options = null) =>
            Show(content, title, true);

        private Task<bool> Show(string content, string title, bool isConfirm)
        {
            var request = new Request { Content = content, Title = title, IsConfirm = isConfirm };
            lock (pending) pending.Add(request);
            Changed?.Invoke();
            return request.Result.Task;
        }

        internal void Close(Request request, bool result)
        {
            lock (pending) pending.Remove(request);
            request.Result.TrySetResult(result);
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// Place once in a layout. While the SfDialogService has a request it renders
    /// &lt;div class="e-dlg-overlay"&gt;&lt;div class="e-dialog" role="dialog"&gt;[&lt;div class="e-dlg-header"&gt;title&lt;/div&gt;]
    /// &lt;div class="e-dlg-content"&gt;message&lt;/div&gt;&lt;div class="e-footer-content"&gt;&lt;button class="e-btn e-primary e-dlg-ok"&gt;OK&lt;/button&gt;
    /// [&lt;button class="e-btn e-dlg-cancel"&gt;Cancel&lt;/button&gt;]&lt;/div&gt;&lt;/div&gt;&lt;/div&gt;, and nothing otherwise.
    /// </summary>
    public class SfDialogProvider : ComponentBase, IDisposable
    {
        [Inject] private SfDialogService DialogService { get; set; }

        protected override void OnInitialized() => DialogService.Changed += OnChanged;

        private void OnChanged() => _ = InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            SfDialogService.Request request = DialogService.Current;
            if (request == null) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-overlay");
            builder.AddAttribute(2, "style", "position:fixed;inset:0;z-index:1000;display:flex;align-items:center;justify-content:center;background:rgba(0,0,0,0.3);");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "e-dialog");
            builder.AddAttribute(5, "role", "dialog");
            builder.AddAttribute(6, "aria-modal", "true");
            builder.AddAttribute(7, "style", "background:white;padding:1em;min-width:300px;max-width:80vw;");
            if (!string.IsNullOrEmpty(request.Title))
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "e-dlg-header");
                builder.AddContent(10, request.Title);
                builder.CloseElement();
            }
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "e-dlg-content");
            builder.AddAttribute(13, "style", "white-space:pre-line;");
            builder.AddContent(14, request.Content);
            builder.CloseElement();
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "e-footer-content");
            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "type", "button");
            builder.AddAttribute(19, "class", "e-btn e-primary e-dlg-ok");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create(this, () => DialogService.Close(request, true)));
            builder.AddContent(21, "OK");
            builder.CloseElement();
            if (request.IsConfirm)
            {
                builder.OpenElement(22, "button");
                builder.AddAttribute(23, "type", "button");
                builder.AddAttribute(24, "class", "e-btn e-dlg-cancel");
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create(this, () => DialogService.Close(request, false)));
                builder.AddContent(26, "Cancel");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        public void Dispose() => DialogService.Changed -= OnChanged;
    }
}
