using Microsoft.JSInterop;

namespace PririTia
{
    /// <summary>
    /// The engine: opens pages as popups (this part), keeps the tables and runs the commands.
    /// </summary>
    public partial class AeQ4vQv
    {
        /// <summary>
        /// Opens the page at route as a popup window with the given values, waits until the page
        /// ends it (or its window is closed, or cts is cancelled) and returns what it handed back.
        /// </summary>
        public async Task<List<string>> AeKjy(string route, List<string> values, int width, int height, CancellationTokenSource cts)
        {
            var popup = new PopupWindow() { Ae8qXVG = values ?? new List<string>(), Ae5j2z8g8j = CancellationTokenSource.CreateLinkedTokenSource(cts.Token) };
            lock (aeCore.Aeq2b0bk) aeCore.Aeq2b0bk[route] = popup;
            IJSObjectReference window = null;
            try
            {
                if (aeCore.pageWindow.Value != null) window = await aeCore.pageWindow.Value.InvokeAsync<IJSObjectReference>("open", route, "_blank", "popup,width=" + width + ",height=" + height);
            }
            catch { }
            try
            {
                while (!popup.Closed.IsCompleted && !cts.IsCancellationRequested)
                {
                    await Task.WhenAny(popup.Closed, Task.Delay(500, cts.Token));
                    if (window != null && !popup.Closed.IsCompleted && await window.GetValueAsync<bool>("closed")) break;
                }
            }
            catch { }
            // Closed by hand or cancelled by the opener: the page's own work stops too.
            if (!popup.Closed.IsCompleted) popup.Ae5j2z8g8j.Cancel();
            await popup.Ae0vWJ();
            if (window != null)
            {
                try
                {
                    await aeCore.pageWindow.Value.InvokeVoidAsync("aeCloseWindow", window);
                    await window.DisposeAsync();
                }
                catch { }
            }
            return popup.AevGw;
        }
    }
}
