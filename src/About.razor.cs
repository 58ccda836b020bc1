/*
 * Renders an About page at /about that shows program, runtime and environment details, offers a
 * self test, and can close a popup registered for its route. On initialization it looks up an open
 * popup under the current relative route and takes that popup's Values as the selection. After the
 * first render it sets IsBusy, fills Title and Details through Initialize and ShowSystemInfo, then
 * clears IsBusy. Every button goes through OnButtonClick, which dispatches on the button's tag and
 * can close the popup, open help, return the selection, or run RunSelfTestAsync. IsBusy and Status
 * are shared across these paths, and each handler returns to aeCore.UiContext before it
 * re-renders.
 */
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    [Route("/about")]
    public class About: ComponentBase
    {
        /// <summary>
        /// While true, the spinner is shown and OnButtonClick ignores clicks, so only one action
        /// runs at a time.
        /// </summary>
        private bool IsBusy { get; set; } = false;
        /// <summary>
        /// Key into aeCore.OpenPopups: the navigation URI with its base replaced by "/", so a URI
        /// equal to the base plus "about" becomes "/about".
        /// </summary>
        private string route = null;
        /// <summary>
        /// Starts empty and is replaced by the registered popup's Values. On OK the same list
        /// instance is handed back as popup.Result.
        /// </summary>
        private List<string> selection = new List<string>();
        private PopupWindow popup;
        /// <summary>
        /// Default status text. Status is reset to it on every click, and StatusStyle compares
        /// against it to pick the header style.
        /// </summary>
        private static string description = "About this installation";

        public string Status { get; set; } = description;

        /// <summary>
        /// The sequence numbers are fixed literals so each source position keeps the same number
        /// across renders, which lets the diff match elements. The buttons get their own regions.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "aewiz-container");

            // Header with the page name and the current status
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "aewiz-header");
            builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>About</b></div>");
            builder.OpenElement(5, "div");
            // StatusStyle is read at render time, so the header style follows whatever Status
            // holds at that moment.
            builder.AddAttribute(6, "style", "align-self:center; " + StatusStyle);
            builder.AddContent(7, Status);
            builder.CloseElement();
            builder.CloseElement();

            // Content
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "aewiz-content");
            builder.AddAttribute(10, "style", "grid-template-columns: 1fr;grid-template-rows:auto 1fr;");
            // The spinner appears only because the busy paths call StateHasChanged right after
            // setting IsBusy.
            if (IsBusy)
            {
                builder.AddMarkupContent(11, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "ae-grid");
            builder.AddAttribute(14, "style", "grid-row:1; grid-template-rows: auto auto auto 1fr; grid-template-columns:1fr auto;");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "style", "grid-row:1;align-self:center;");
            builder.OpenElement(17, "b");
            builder.AddContent(18, Title);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "style", "grid-row:1;grid-column:2;");
            builder.OpenComponent<SfCheckBox<bool>>(21);
            builder.AddAttribute(22, "Label", "Debug Mode");
            builder.AddAttribute(23, "Checked", DebugMode);
            // Writing DebugMode also sets aeCore.DebugMode, so the checkbox changes global state,
            // not just this page.
            builder.AddAttribute(24, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => DebugMode = value));
            builder.AddAttribute(25, "CheckedExpression", (Expression<Func<bool>>)(() => DebugMode));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(26, "<div style=\"grid-row:2;grid-column:1/span 2;align-self:center;\">Copyright 2013-2025 Example Software Inc. All rights reserved.</div>");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "style", "grid-row:3;grid-column:1/span 2;align-self:center; color:darkred;");
            builder.AddMarkupContent(29, "A browser window should open as part of the ");
            // The tag aeCore.g[646] must equal the value OnButtonClick compares against, or the
            // self test never starts.
            AddButton(builder, 30, "btn btn-secondary", aeCore.g[646], "Self Test");
            builder.CloseElement();

            builder.OpenElement(31, "div");
            // pre-line makes the "\r\n" separators in Details display as line breaks.
            builder.AddAttribute(32, "style", "grid-row:4;grid-column:1/span 2;background-color:whitesmoke;white-space:pre-line;");
            builder.AddContent(33, Details);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Footer
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "aewiz-footer");
            AddButton(builder, 36, "btn btn-secondary", "Help", "Help");
            builder.AddMarkupContent(37, "<div></div>");
            AddButton(builder, 38, "btn btn-success", "OK", "OK");
            AddButton(builder, 39, "btn btn-secondary", "Cancel", "Cancel");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion lets each call reuse inner sequence numbers 0 to 3 without clashing across
        /// the four buttons. The lambda captures tag and passes it to OnButtonClick.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, string tag, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonClick(tag)));
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override void OnInitialized()
        {
            route = nm.Uri.Replace(nm.BaseUri, "/");
            // When no popup is registered for the route, popup stays null and selection stays
            // empty.
            if (aeCore.OpenPopups.ContainsKey(route))
            {
                popup = aeCore.OpenPopups[route];
                selection = popup.Values;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {   
            // Later renders also reach this method, but only the first one loads the details.
            if (firstRender)
            {
                IsBusy = true;
                // Renders the spinner before Initialize runs.
                await InvokeAsync(StateHasChanged); 
                try
                {
                    Initialize();
                }
                catch (Exception ex)
                { 
                    // The "!Exception " prefix matches neither special case in StatusStyle, so the
                    // third style applies.
                    if (Status != null) Status = "!Exception " + ex?.Message;
                }
                finally
                {
                    // State is changed and re-rendered only on aeCore's UI context. If the
                    // continuation resumed elsewhere, it first awaits that context.
                    if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }

        private int[] Counters { get; set; } = new int[1];

        private void Initialize()
        {
            ShowSystemInfo();
        }

        /// <summary>
        /// A click while busy is dropped. Otherwise the status resets, the component renders, and
        /// the 50 ms delay yields so the spinner can paint. The CancellationScope wraps
        /// popup.Ae5j2z8g8j, and its own Ae5j2z8g8j is what the self test receives. A tag that
        /// matches no branch does nothing. An exception sets Status to "!Exception ..." and is not
        /// rethrown.
        /// </summary>
        public async Task OnButtonClick(object tag)
        {
            if (IsBusy) return;
            IsBusy = true;
            Status = description;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            try
            {
                using (var cancellation = new CancellationScope(popup.Ae5j2z8g8j))
                {
                    if (tag is string button)
                    {
                        if (button.Equals("Cancel"))
                        {
                            await popup.CloseDialogAsync();
                        }
                        else if (button.Equals("Help"))
                        {
                            string ep = aeCore.g[645];
                            // Builds the help address from aeCore.g[645] and aeCore.AeqbVb and
                            // hands it to aeCore.OpenUrl.
                            aeCore.OpenUrl("https://help.exporter.example/function/" + ep + aeCore.AeqbVb);
                        }
                        else if (button.Equals("OK"))
                        {
                            popup.Result = selection;
                            await popup.CloseDialogAsync();
                        }
                        else if (button.Equals(aeCore.g[646]))
                        {
                            await RunSelfTestAsync(cancellation.Ae5j2z8g8j);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Status = "!Exception " + ex.Message;
            }
            finally
            {
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        private string title = null;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes. Rendering reads the
        /// property directly.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged();
                }
            }
        }

        private string details = null;
        public string Details
        {
            get
            {
                return details;
            }
            set
            {
                if (details != value)
                {
                    details = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Appends to Details with += instead of replacing it. On the first call Details is null,
        /// and string concatenation treats null as empty. Each entry is a label from aeCore.g
        /// followed by a value and "\r\n". Any exception is swallowed, which leaves the lines
        /// written so far and skips the rest.
        /// </summary>
        private void ShowSystemInfo()
        {

            string newLine = "\r\n";
            try
            {
                Title = aeCore.ProgramTitle + aeCore.g[471] + aeCore.ProgramVersion;
                Details += aeCore.g[650] + DateTime.Now.ToString(aeCore.g[651]) + newLine;
                Details += aeCore.g[652] + aeCore.ProgramFileName + newLine;
                Details += aeCore.g[653] + aeCore.ProgramVersion + newLine;
                Details += aeCore.g[654] + aeCore.AeqWQZ + newLine;
                Details += aeCore.g[655] + aeCore.AeqX3b6y + newLine;
                Details += aeCore.g[656] + aeCore.AeqB4bJ + newLine;
                // Each entry from aeCore.Aez() becomes one line, followed by two blank lines.
                var lines = aeCore.Aez();
                foreach (var i in lines) { Details += i + newLine; }
                Details += newLine;
                Details += newLine;
                Details += aeCore.g[657] + aeCore.DataFolder + newLine;
                Details += aeCore.g[658] + aeCore.OutputFolder + newLine;
                // Captured once and used for both the platform line and the version line.
                OperatingSystem os = Environment.OSVersion;
                Details += aeCore.g[659] + RuntimeInformation.FrameworkDescription + newLine;
                Details += aeCore.g[660] + RuntimeInformation.OSArchitecture.ToString() + newLine;
                Details += aeCore.g[661] + RuntimeInformation.OSDescription + newLine;
                Details += aeCore.g[662] + RuntimeInformation.ProcessArchitecture.ToString() + newLine;
                Details += aeCore.g[663] + RuntimeInformation.RuntimeIdentifier + newLine;
                Details += aeCore.g[664] + os.Platform.ToString() + newLine;
                Details += aeCore.g[665] + os.VersionString + newLine;
                Details += aeCore.g[666] + Environment.Is64BitOperatingSystem.ToString() + newLine;
                Details += aeCore.g[667] + Environment.Is64BitProcess.ToString() + newLine;
                Details += aeCore.g[668] + CultureInfo.CurrentCulture.Name + newLine;
                Details += aeCore.g[669] + CultureInfo.CurrentUICulture.Name + newLine;
                Details += aeCore.g[670] + aeCore.Aeq1z7ky(aeCore.AeqZ3kw(aeCore.g[671])) + newLine;
                // Substring(5, 30) throws if aeCore.Ae5bgx is shorter than 35 characters. The
                // outer catch then ends the listing here.
                Details += aeCore.g[672] + aeCore.Ae5bgx.Substring(5, 30) + newLine;
                Details += aeCore.g[673] + aeCore.AeJvX + newLine;
                Details += newLine;
            }
            catch { }
        }

        private bool debugMode = false;
        /// <summary>
        /// The setter always forwards to aeCore.DebugMode and raises no change event.
        /// </summary>
        public bool DebugMode
        {
            get
            {
                return debugMode;
            }
            set
            {
                debugMode = value;
                aeCore.DebugMode = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so Title and Details pass
        /// nothing. A null name raises no event.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (name != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Picks one of three styles: the default status, the exact waiting text, or anything else,
        /// which includes exception messages.
        /// </summary>
        public string StatusStyle
        {
            get
            {
                if (Status == description)
                    return aeCore.g[647];
                else if (Status == "...WAITING FOR MAIN WINDOW ACTION...")
                    return aeCore.g[648];
                else
                    return aeCore.g[649];
            }
        }

        /// <summary>
        /// Returns at once if cancellation was already requested. Otherwise it replaces Details
        /// with the test header and keeps appending test output. System info is appended again at
        /// the end.
        /// </summary>
        private async Task RunSelfTestAsync(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;
            Status = description;
            string newLine = "\r\n";
            try
            {
                Details = aeCore.g[674] + newLine;

                // A GET on aeCore.g[675] with the caller's token source. The 100 and the null
                // arguments are passed to aeCore.AeQk2x3g exactly as they stand.
                var response = await aeCore.AeQk2x3g(
                    "GET",
                    aeCore.g[675],
                    null, null, null, null, false, 100, cts);
                // "\\n" matches the two-character sequence backslash then n, not a newline. So
                // response text like a\nb is shown as two lines.
                Details += aeCore.g[676] + response.Replace("\\n", newLine) + newLine;

                Details += newLine;
                var received = false;
                try
                {
                    // Opens a browser at the address from aeCore.AeVb0w plus aeCore.g[677], then
                    // awaits the query from aeCore.AeQ2x0g.
                    string address = aeCore.AeVb0w();
                    aeCore.OpenUrl(address + aeCore.g[677]);

                    var query = await aeCore.AeQ2x0g(cts);

                    // The test counts as received only if the query exists and holds a non-empty
                    // value under key aeCore.g[678].
                    if (query != null && !string.IsNullOrEmpty(query[aeCore.g[678]]))
                    {
                        Details += aeCore.g[679] + newLine;
                        Details += address + newLine;
                        received = true;
                    }
                    // Called only when nothing earlier in this block threw.
                    aeCore.Ae9vbY();
                }
                catch { }
                if (!received)
                {
                    Details += aeCore.g[680] + newLine;
                    Details += aeCore.g[681] + newLine;
                    Details += aeCore.g[682] + newLine;
                }

                Details += aeCore.g[683] + newLine;

                Details += newLine;
                // Because ShowSystemInfo appends, the system details follow the test results.
                // Reassigning an unchanged Title raises no event.
                ShowSystemInfo();
            }
            catch { }
        }

        /// <summary>
        /// The navigation manager from which OnInitialized derives route.
        /// </summary>
        [Inject]
        NavigationManager nm { get; set; } = null;

        [Inject]
        IJSRuntime JSRuntime { get; set; } = null;

        [Inject]
        Syncfusion.Blazor.Popups.SfDialogService DialogService { get; set; } = null;

    }
}
