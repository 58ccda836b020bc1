/*
 * Renders a popup page that lists saved accounts and lets the user add one through an interactive
 * login, re-authorize, delete, or mark the selected account as default. On initialization the page
 * finds its popup window in aeCore.OpenPopups by its relative route. After the first render it
 * loads the account list into an observable collection bound to a list box. Account buttons go
 * through OnAccountAction, which wraps each action in a CancellationScope and holds IsBusy around
 * it. Add and refresh call LoginAsync and RunLoginFlowAsync, which switch the view into a two-step
 * login panel and wait on referenceNameSignal until OnLoginAction confirms a name or a cancel
 * arrives; loginResult and loginCts are shared across these methods.
 */
using PririTia;
using PririTia.belveVia;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Blazor;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System.Collections.ObjectModel;

namespace PririTia.belveVia
{
    /// <summary>
    /// The route is also what OnInitialized turns into the key for looking up this page's popup
    /// window.
    /// </summary>
    [Route("/googleanalytics/accounts")]
    public class Accounts : ComponentBase
    {
        #region Properties
        [Inject]
        private NavigationManager nm { get; set; } = null;

        /// <summary>
        /// Idle status text. Both action handlers reset Status to it before acting, and StatusStyle
        /// compares Status against it by value to pick the idle style.
        /// </summary>
        private static string description = "Accounts available in this connector";

        private string helpTopic = aeCore.g[986];
        /// <summary>
        /// Shown in the header. It holds the idle description, a message taken from a result
        /// dictionary, or an "!Exception ..." text set by a catch block.
        /// </summary>
        public string Status { get; set; } = description;
        /// <summary>
        /// Starts true, so the spinner shows until the first-render load finishes. While true,
        /// Help, OK, every account action and the login OK button are ignored; only the cancel
        /// paths still run.
        /// </summary>
        internal bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        private bool isBusy = true;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a name is known; CallerMemberName fills it in when a caller
        /// omits it, and the setters here pass nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (name is not null)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region layout
        /// <summary>
        /// The markup is built by hand, and each sequence number is fixed per call site so the
        /// renderer can match frames across renders. The login branch uses 12–57 and the
        /// account-list branch uses 58–97, so any new element needs a number not used elsewhere in
        /// this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "aewiz-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "aewiz-header");
            builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>Google Analytics Accounts</b></div>");
            builder.OpenElement(5, "div");
            // StatusStyle is appended after align-self, so the header text styling follows the
            // current Status on each render.
            builder.AddAttribute(6, "style", "align-self:center; " + StatusStyle);
            builder.AddContent(7, Status);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "aewiz-content");
            // The spinner is added alongside whichever panel follows, not in place of it.
            if (IsBusy)
            {
                builder.AddMarkupContent(11, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            // Login mode: step 1 shows the authorization URL and step 2 the reference name.
            // RunLoginFlowAsync sets LoginStepColor, NameStepColor and the two Enabled flags to
            // mark which step is active.
            if (IsLoggingIn)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "ae-grid");
                builder.AddAttribute(14, "style", "grid-template-rows:auto auto auto auto 1fr;");
                builder.AddMarkupContent(15, "<div style=\"grid-row:1;\">A browser window should open automatically for you to log in. After login, you can change the reference name.</div>");

                builder.OpenElement(16, "fieldset");
                builder.AddAttribute(17, "style", "grid-row:2;grid-column:1;background-color:" + LoginStepColor);
                builder.AddMarkupContent(18, "<legend>1. Opening a Browser Window</legend>");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "ae-grid");
                builder.AddAttribute(21, "style", "grid-template-rows:auto auto;");
                builder.AddMarkupContent(22, "<div style=\"grid-row:1;\">WAITING for you to login. If a browser window does not appear, open one to this URL:</div>");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "style", "grid-row:2;");
                builder.OpenComponent<SfTextBox>(25);
                builder.AddComponentParameter(26, "Enabled", LoginUrlEnabled);
                builder.AddComponentParameter(27, "Value", LoginUrl);
                // Value, ValueChanged and ValueExpression together are the same three parameters
                // that @bind-Value would produce, so edits in the box flow back into LoginUrl.
                builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginUrl = value));
                builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => LoginUrl));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(31, "fieldset");
                builder.AddAttribute(32, "style", "grid-row:3;grid-column:1;background-color:" + NameStepColor);
                builder.AddMarkupContent(33, "<legend>2. Assigning a Reference Name</legend>");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "ae-grid");
                builder.AddAttribute(36, "style", "grid-template-columns:auto 1fr; grid-template-rows:auto auto;");
                builder.AddMarkupContent(37, "<div style=\"grid-row:1;grid-column:1 / span 2;\">For privacy reasons, you can change the way you refer to this account by assigning a 'reference name'. The reference name will be visible in query wizards and saved queries in the workbook. You can use a descriptive name such as 'Acme Company'.</div>");
                builder.AddMarkupContent(38, "<div style=\"grid-row:2;grid-column:1;\">Reference name:</div>");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "style", "grid-row:2;grid-column:2;");
                builder.OpenComponent<SfTextBox>(41);
                builder.AddComponentParameter(42, "Enabled", ReferenceNameEnabled);
                builder.AddComponentParameter(43, "Value", ReferenceName);
                builder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ReferenceName = value));
                builder.AddComponentParameter(45, "ValueExpression", (Expression<Func<string>>)(() => ReferenceName));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "class", "btn btn-secondary ae-green");
                builder.AddAttribute(49, "style", "grid-column:3; grid-row:2;");
                // Sends the confirm tag to OnLoginAction, which releases referenceNameSignal so
                // RunLoginFlowAsync can finish with the entered name.
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnLoginAction(aeCore.g[985])));
                builder.AddMarkupContent(51, "OK");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(53, "button");
                builder.AddAttribute(54, "class", "btn btn-secondary ae-red");
                builder.AddAttribute(55, "style", "grid-row:4;grid-column:1;justify-self:start;");
                // Sends the cancel tag to OnLoginAction, which works even while IsBusy is true and
                // cancels loginCts to end the wait inside RunLoginFlowAsync.
                builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnLoginAction(aeCore.g[984])));
                builder.AddMarkupContent(57, "Cancel Login");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "ae-grid");
                builder.AddAttribute(60, "style", "grid-template-rows:auto auto auto auto 1fr;");
                builder.OpenElement(61, "button");
                builder.AddAttribute(62, "style", "grid-row:1;align-self: center;");
                builder.AddAttribute(63, "class", "ae-button-googlelogin");
                builder.AddAttribute(64, "title", "add");
                // Starts a new login with no reference name and no login hint.
                builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccountAction(aeCore.g[987])));
                builder.CloseElement();

                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "ae-grid0");
                builder.AddAttribute(69, "style", "grid-row:2;grid-template-columns: 1fr auto auto auto auto;");
                builder.AddMarkupContent(70, "<div style=\"grid-column:1;\"><b>Saved Accounts</b></div>");
                // Favorite, refresh and delete all act on SelectedAccount, and each sets a status
                // message instead of acting when nothing is selected.
                builder.OpenElement(71, "button");
                builder.AddAttribute(72, "style", "grid-column:3;align-self: center;");
                builder.AddAttribute(73, "class", "ae-button-heartempty");
                builder.AddAttribute(74, "title", "favorite");
                builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccountAction(aeCore.g[990])));
                builder.CloseElement();
                builder.OpenElement(77, "button");
                builder.AddAttribute(78, "style", "grid-column:4;align-self: center;");
                builder.AddAttribute(79, "class", "ae-button-refresh");
                builder.AddAttribute(80, "title", "refresh");
                builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccountAction(aeCore.g[988])));
                builder.CloseElement();
                builder.OpenElement(83, "button");
                builder.AddAttribute(84, "style", "grid-column:5;align-self: center;");
                builder.AddAttribute(85, "class", "ae-button-delete");
                builder.AddAttribute(86, "title", "delete");
                builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccountAction(aeCore.g[989])));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "style", "grid-row:3;");
                // AccountList strings serve as both text and value, and selection is limited to
                // one entry. Entries may begin with '*': LoginAsync strips it from a reference
                // name, while delete and favorite pass the entry unchanged.
                builder.OpenComponent<SfListBox<string, string>>(91);
                builder.AddComponentParameter(92, "DataSource", AccountList);
                builder.AddComponentParameter(93, "Height", "300px");
                builder.AddComponentParameter(94, "Value", SelectedAccount);
                builder.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedAccount = value));
                builder.AddComponentParameter(96, "ValueExpression", (Expression<Func<string>>)(() => SelectedAccount));
                builder.AddAttribute(97, "ChildContent", (RenderFragment)(selectionBuilder =>
                {
                    selectionBuilder.OpenComponent<ListBoxSelectionSettings>(98);
                    selectionBuilder.AddComponentParameter(99, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Single);
                    selectionBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "aewiz-footer");
            builder.OpenElement(103, "button");
            builder.AddAttribute(104, "class", "btn btn-secondary");
            builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonClick("Help")));
            builder.AddContent(106, "Help");
            builder.CloseElement();
            builder.OpenComponent<SfTextBox>(108);
            builder.AddComponentParameter(109, "Placeholder", "notes");
            builder.AddComponentParameter(110, "Value", Notes);
            builder.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Notes = value));
            builder.AddComponentParameter(112, "ValueExpression", (Expression<Func<string>>)(() => Notes));
            builder.CloseComponent();
            builder.AddMarkupContent(114, "<div style>* required</div>");
            // OK and Cancel are hidden during login, which leaves the panel's Cancel Login button
            // as the way out.
            if (!IsLoggingIn)
            {
                builder.OpenElement(115, "button");
                builder.AddAttribute(116, "class", "btn btn-success");
                builder.AddAttribute(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonClick("OK")));
                builder.AddContent(118, "OK");
                builder.CloseElement();
                builder.OpenElement(120, "button");
                builder.AddAttribute(121, "class", "btn btn-secondary");
                builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonClick("Cancel")));
                builder.AddContent(123, "Cancel");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion

        #region on initialized
        private string route = null;
        private PopupWindow popupWindow;
        private List<string> popupParameters = new List<string>();

        /// <summary>
        /// The route is the current URI with its base part replaced by aeCore.g[335]. When no popup
        /// is registered under that key, popupWindow stays null and popupParameters stays the empty
        /// list.
        /// </summary>
        protected override void OnInitialized()
        {

            route = nm.Uri.Replace(nm.BaseUri, aeCore.g[335]);
            if (aeCore.OpenPopups.ContainsKey(route))
            {
                popupWindow = aeCore.OpenPopups[route];
                popupParameters = popupWindow.Values;
            }
        }
        #endregion

        #region on after render async
        private string notes = null;
        private string Notes
        {
            get { return notes; }
            set
            {
                if (value != notes)
                {
                    notes = value;
                    OnPropertyChanged(nameof(Notes));
                }
            }
        }
        private ObservableCollection<string> Items { get; set; } = new ObservableCollection<string>();
        private string[] selectedItems = null;
        private string[] SelectedItems
        {
            get { return selectedItems; }
            set
            {
                if (value != selectedItems)
                {
                    selectedItems = value;
                    OnPropertyChanged(nameof(SelectedItems));
                }
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Accounts load only once, after the first render. A loading failure is shown in the
            // status, and the spinner is always cleared.
            if (!firstRender) return;
            IsBusy = true;
            try
            {
                try
                {
                    await RefreshAccountsAsync();
                }
                catch (Exception e)
                {
                    Status = "!Exception " + e?.Message;
                }
            }
            finally
            {
                // Awaits inside the load can resume off the UI context, so the code returns to
                // aeCore.UiContext before changing IsBusy and calling StateHasChanged.
                if (!aeCore.IsOnUiContext)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }
        #endregion

        #region on button click async
        /// <summary>
        /// Cancel is checked before IsBusy so it can interrupt work in progress. During login it
        /// records aeCore.g[0] under the message key and cancels loginCts; otherwise it cancels the
        /// popup's source and closes the dialog. Help and OK only run when not busy.
        /// </summary>
        public async Task OnButtonClick(object tag)
        {
            if (tag.Equals("Cancel"))
            {
                if (IsLoggingIn)
                {
                    loginResult[aeCore.g[392]] = aeCore.g[0];
                    loginCts?.Cancel();
                }
                else
                {
                    // This is the same source that OnAccountAction hands to each
                    // CancellationScope, so cancelling it here reaches an action that is running.
                    popupWindow.Ae5j2z8g8j?.Cancel();
                    await popupWindow.CloseDialogAsync();
                }
            }
            else if (!IsBusy)
            {
                Status = Accounts.description;
                if (tag.Equals("Help"))
                {
                    aeCore.OpenUrl("https://help.priritia.example/function/" + helpTopic + aeCore.AeqbVb);
                }
                else if (tag.Equals("OK"))
                {
                    await popupWindow.CloseDialogAsync();
                }

                if (!aeCore.IsOnUiContext)
                    await aeCore.UiContext;

            }

        }

        /// <summary>
        /// The early return keeps actions from overlapping. Before the work starts, the method sets
        /// IsBusy, renders, and waits 50 ms so the spinner has a chance to appear.
        /// </summary>
        public async Task OnAccountAction(object tag)
        {
            if (IsBusy) return;
            Status = Accounts.description;
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            try
            {
                try
                {
                    // The scope's Ae5j2z8g8j source is stored in loginCts so both cancel handlers
                    // can stop the running login. The finally block clears loginCts even when a
                    // branch returns early.
                    using (CancellationScope cancellation = new CancellationScope(popupWindow.Ae5j2z8g8j))
                    {
                        loginCts = cancellation.Ae5j2z8g8j;
                        // The message key aeCore.g[392] in the result takes precedence and its
                        // value becomes Status. If that key is absent and no reference name came
                        // back, Status becomes aeCore.g[974]. Otherwise the tokens are saved under
                        // the name and the list is reloaded.
                        if (tag.Equals(aeCore.g[987]))
                        {
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[973]);
                            string referenceName = null;
                            Dictionary<string, string> result = await LoginAsync(null, null, cancellation.Ae5j2z8g8j);
                            if (result.ContainsKey(aeCore.g[440])) referenceName = result[aeCore.g[440]];
                            if (result.ContainsKey(aeCore.g[392]))
                            {
                                Status = result[aeCore.g[392]];
                            }
                            else if (string.IsNullOrEmpty(referenceName))
                            {
                                Status = aeCore.g[974];
                            }
                            else
                            {
                                await GoogleAccountStore.SaveTokensAsync(referenceName, result);
                                await RefreshAccountsAsync();
                            }
                        }
                        else if (tag.Equals(aeCore.g[988]))
                        {
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[976]);
                            // A return inside the using still runs the outer finally, so IsBusy is
                            // cleared and the page re-renders.
                            if (string.IsNullOrEmpty(SelectedAccount))
                            {
                                Status = aeCore.g[969];
                                return;
                            }
                            string referenceName = SelectedAccount;
                            // The stored value under the key made by appending aeCore.g[360] to
                            // the account name is passed through aeCore.Aeq1z7ky and then used as
                            // the login hint.
                            string loginHint = aeCore.Aeq1z7ky(await GoogleAccountStore.GetValueAsync(referenceName + aeCore.g[360]));
                            Dictionary<string, string> result = await LoginAsync(referenceName, loginHint, cancellation.Ae5j2z8g8j);
                            if (result.ContainsKey(aeCore.g[392]))
                            {
                                Status = result[aeCore.g[392]];
                            }
                            else if (string.IsNullOrEmpty(referenceName))
                            {
                                Status = aeCore.g[974];
                            }
                            else
                            {
                                await GoogleAccountStore.SaveTokensAsync(referenceName, result);
                                await RefreshAccountsAsync();
                            }
                        }
                        else if (tag.Equals(aeCore.g[989]))
                        {
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[978]);
                            if (string.IsNullOrEmpty(SelectedAccount))
                            {
                                Status = aeCore.g[969];
                                return;
                            }
                            // The store is reloaded before the selection is cleared, because the
                            // deleted entry no longer appears in AccountList.
                            await GoogleAccountStore.DeleteAccountAsync(SelectedAccount);
                            await RefreshAccountsAsync();
                            SelectedAccount = null;
                        }
                        else if (tag.Equals(aeCore.g[990]))
                        {
                            aeCore.Ae0q6bv5g.Ae6yv2w(aeCore.g[991]);
                            if (string.IsNullOrEmpty(SelectedAccount))
                            {
                                Status = aeCore.g[969];
                                return;
                            }
                            // Reloading after the change lets the list show the new default state
                            // that the store returns.
                            await GoogleAccountStore.SetDefaultAccountAsync(SelectedAccount);
                            await RefreshAccountsAsync();
                        }
                    }
                }
                catch (Exception e)
                {
                    if (Status != null)
                        Status = "!Exception " + e?.Message;
                }
            }
            finally
            {
                // Reset so a later cancel click does not act on this action's source.
                loginCts = null;
                if (!aeCore.IsOnUiContext)
                    await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }
        #endregion

        #region accounts refresh

        /// <summary>
        /// Maps Status to one of three style strings by string equality: the idle description gives
        /// aeCore.g[647], the waiting text gives aeCore.g[648], and anything else gives
        /// aeCore.g[649]. For example, "!Exception timeout" gives aeCore.g[649].
        /// </summary>
        public string StatusStyle {
            get
            {
                if (Status == description)
                    return aeCore.g[647];
                else
                if (Status == "...WAITING FOR MAIN WINDOW ACTION...")
                    return aeCore.g[648];
                else
                    return aeCore.g[649];
            }
            }
        /// <summary>
        /// Bound two-way to the list box. It may hold a '*'-prefixed entry, and it is set back to
        /// null after a delete.
        /// </summary>
        private string SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                if (value != selectedAccount)
                {
                    selectedAccount = value;
                    OnPropertyChanged(nameof(SelectedAccount));
                }
            }
        }
        private string selectedAccount = null;
        private ObservableCollection<string> AccountList { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// Clears and refills the observable collection in place so the bound list box updates.
        /// Because the clear happens before the await, the list is empty while the store responds.
        /// Returns the first entry without a leading '*', or null when there are none; for example
        /// ["*Main","Other"] returns "Main".
        /// </summary>
        private async Task<string> RefreshAccountsAsync()
        {
            AccountList.Clear();
            List<string> accounts = await GoogleAccountStore.GetAccountsAsync();
            foreach (string account in accounts)
            {
                AccountList.Add(account);
            }
            if (accounts.Count > 0)
            {
                if (accounts[0].StartsWith('*'))
                {
                    return accounts[0].Substring(1);
                }
                else
                {
                    return accounts[0];
                }
            }
            return null;
        }

        #endregion

        #region accounts login
        private bool isLoggingIn = false;
        /// <summary>
        /// Set only while OnAccountAction is running an action; null at all other times.
        /// </summary>
        private CancellationTokenSource loginCts;
        private bool IsLoggingIn
        {
            get { return isLoggingIn; }
            set
            {
                if (value != isLoggingIn)
                {
                    isLoggingIn = value;
                    OnPropertyChanged(nameof(IsLoggingIn));
                }
            }
        }
        /// <summary>
        /// Created with count 0 and maximum 1, so WaitAsync blocks until a single Release.
        /// OnLoginAction releases only when the count is 0, because releasing past the maximum
        /// throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim referenceNameSignal = new SemaphoreSlim(0, 1);
        /// <summary>
        /// Shared by LoginAsync, RunLoginFlowAsync and both cancel handlers. Key aeCore.g[392]
        /// holds a message that callers show in place of saving, aeCore.g[440] holds the reference
        /// name, and aeCore.g[8] holds the login hint.
        /// </summary>
        internal Dictionary<string, string> loginResult = new Dictionary<string, string>();
        /// <summary>
        /// Clears loginResult on entry. When cts is null or already cancelled, it returns the empty
        /// dictionary, which the add branch then reports as aeCore.g[974].
        /// </summary>
        private async Task<Dictionary<string, string>> LoginAsync(string referenceName, string loginHint, CancellationTokenSource cts)
        {
            loginResult.Clear();
            if (cts == null || cts.IsCancellationRequested) return loginResult;

            Dictionary<string, string> authSettings = GoogleAccountStore.BuildAuthorizationRequest();
            // The request must contain aeCore.g[391], which is later used as the login URL, and
            // aeCore.g[384]. If either is missing, the method reports aeCore.g[980] without
            // opening anything.
            if (!authSettings.ContainsKey(aeCore.g[391]) || !authSettings.ContainsKey(aeCore.g[384]))
            {
                loginResult.Add(aeCore.g[392], aeCore.g[980]);
                IsLoggingIn = false;
                return loginResult;
            }
            // List entries can carry a leading '*', so a selected "*Main" logs in as "Main".
            if (referenceName?.StartsWith('*') == true) referenceName = referenceName.Substring(1);
            if (!string.IsNullOrEmpty(loginHint))
            {
                // Appends aeCore.g[981] and the URL-encoded hint to the login URL, using the
                // store's encoding mode.
                authSettings[aeCore.g[391]] = authSettings[aeCore.g[391]] + aeCore.g[981] + aeCore.UrlEncode(loginHint, GoogleAccountStore.UrlEncodeMode);
            }
            try
            {
                IsLoggingIn = true;
                await RunLoginFlowAsync(authSettings, referenceName, loginHint, cts);
            }
            catch (Exception e)
            {
                // Drops any partial result so the exception message is the only entry callers see.
                loginResult.Clear();
                loginResult.Add(aeCore.g[392], "!Exception " + aeCore.g[982] + aeCore.AeQ6kyj + e?.Message);
            }
            // A flow that recorded nothing still comes back with the message key, so callers show
            // a status instead of saving empty tokens.
            if (loginResult.Count == 0)
            {
                loginResult.Add(aeCore.g[392], aeCore.g[0]);
            }
            IsLoggingIn = false;
            return loginResult;
            }

        /// <summary>
        /// Activates step 1, opens the URL and awaits the store's authorization result, then
        /// activates step 2 to choose a reference name. Refresh logins that already have a name
        /// return without waiting; new logins wait on referenceNameSignal for OK or cancel.
        /// ConfigureAwait(false) can move the continuation off the UI context, which is why later
        /// UI updates go through aeCore.UiContext or InvokeAsync.
        /// </summary>
        private async Task RunLoginFlowAsync(Dictionary<string, string> authSettings, string referenceName, string loginHint, CancellationTokenSource cts)
        {
            if (cts == null || cts.IsCancellationRequested) return;

            string loginUrl = authSettings[aeCore.g[391]];
            LoginStepColor = aeCore.g[979]; LoginUrlEnabled = true;
            LoginUrl = loginUrl.ToString();
            NameStepColor = aeCore.g[754]; ReferenceNameEnabled = false;
            if (!string.IsNullOrEmpty(referenceName))
            {
                ReferenceName = referenceName;
            }
            else
            {
                ReferenceName = null;
            }

            aeCore.OpenUrl(loginUrl.ToString());

            await InvokeAsync(StateHasChanged);

            // Replaces the loginResult instance, so later writes by the cancel handlers and
            // OnLoginAction go into the store's dictionary.
            loginResult = await GoogleAccountStore.CompleteAuthorizationAsync(authSettings, cts).ConfigureAwait(false);
            // A message from the store skips step 2 entirely.
            if (loginResult.ContainsKey(aeCore.g[392])) return;

            LoginStepColor = aeCore.g[754]; LoginUrlEnabled = false;
            LoginUrl = aeCore.g[983];
            NameStepColor = aeCore.g[979]; ReferenceNameEnabled = true;
            // A known name comes from a refresh; the method records the name and hint and returns
            // without asking the user.
            if (!string.IsNullOrEmpty(referenceName))
            {
                if (loginResult.ContainsKey(aeCore.g[440])) loginResult[aeCore.g[440]] = referenceName; else loginResult.Add(aeCore.g[440], referenceName);
                if (!string.IsNullOrEmpty(loginHint))
                {
                    if (loginResult.ContainsKey(aeCore.g[8])) loginResult[aeCore.g[8]] = loginHint; else loginResult.Add(aeCore.g[8], loginHint);
                }
                return;
            }
            else if (!string.IsNullOrEmpty(loginHint))
            {
                if (loginResult.ContainsKey(aeCore.g[8])) loginResult[aeCore.g[8]] = loginHint; else loginResult.Add(aeCore.g[8], loginHint);
                ReferenceName = loginHint;
            }
            else
            {
                // With no hint available, the store is asked for a user value derived from the new
                // tokens, and that value becomes the default name.
                loginHint = await GoogleAccountStore.GetUserInfoAsync(loginResult, cts).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(loginHint))
                {
                    if (loginResult.ContainsKey(aeCore.g[8])) loginResult[aeCore.g[8]] = loginHint; else loginResult.Add(aeCore.g[8], loginHint);
                    ReferenceName = loginHint;
                }
            }

            if (string.IsNullOrEmpty(ReferenceName))
            {
                // If no name was found anywhere, the box starts with aeCore.g[53].
                ReferenceName = aeCore.g[53];
            }

            try
            {
                try
                {
                    // A semaphore left signalled by an earlier, unconsumed Release would let the
                    // wait pass at once, so it is replaced with a fresh one.
                    if (referenceNameSignal != null && referenceNameSignal.CurrentCount == 1)
                        referenceNameSignal = new SemaphoreSlim(0, 1);
                    if (!aeCore.IsOnUiContext)
                        await aeCore.UiContext;

                    // IsBusy is cleared while waiting, which hides the spinner and lets
                    // OnLoginAction accept the OK click.
                    IsBusy = false;
                    StateHasChanged();

                    // Cancelling cts makes WaitAsync throw OperationCanceledException. The empty
                    // catch swallows it, and the cancellation is detected again after the finally
                    // block.
                    if (referenceNameSignal != null)
                        await referenceNameSignal.WaitAsync(cts.Token);
                } catch { }
            }
            finally
            {
                // Restored to true because OnAccountAction is still running; its own finally
                // clears the flag at the end.
                IsBusy = true;
                await InvokeAsync(StateHasChanged);
            }

            // Cancellation overrides any other result with aeCore.g[0] under the message key.
            if (cts == null || cts.IsCancellationRequested)
            {
                if (loginResult.ContainsKey(aeCore.g[392])) loginResult[aeCore.g[392]] = aeCore.g[0]; else loginResult.Add(aeCore.g[392], aeCore.g[0]);
            }
            else
            if (!loginResult.ContainsKey(aeCore.g[392]))
            {
                // The final name is the text box value, trimmed, so "  Acme  " becomes "Acme"; a
                // blank value falls back to aeCore.g[53].
                referenceName = ReferenceName?.Trim();
                if (string.IsNullOrWhiteSpace(referenceName)) referenceName = aeCore.g[53];
                if (loginResult.ContainsKey(aeCore.g[440])) loginResult[aeCore.g[440]] = referenceName; else loginResult.Add(aeCore.g[440], referenceName);
            }

        }

        #region accounts login interface
        /// <summary>
        /// RunLoginFlowAsync swaps aeCore.g[979] and aeCore.g[754] between this color and
        /// NameStepColor. The active step gets aeCore.g[979], so step 1 starts with it.
        /// </summary>
        private string LoginStepColor
        {
            get { return loginStepColor; }
            set
            {
                if (value != loginStepColor)
                {
                    loginStepColor = value;
                    OnPropertyChanged(nameof(LoginStepColor));
                }
            }
        }
        private string loginStepColor = aeCore.g[979];
        private string LoginUrl
        {
            get { return loginUrl; }
            set
            {
                if (value != loginUrl)
                {
                    loginUrl = value;
                    OnPropertyChanged(nameof(LoginUrl));
                }
            }
        }
        private string loginUrl = null;
        private bool LoginUrlEnabled
        {
            get { return loginUrlEnabled; }
            set
            {
                if (value != loginUrlEnabled)
                {
                    loginUrlEnabled = value;
                    OnPropertyChanged(nameof(LoginUrlEnabled));
                }
            }
        }
        private bool loginUrlEnabled = true;
        private string ReferenceName
        {
            get { return referenceName; }
            set
            {
                if (value != referenceName)
                {
                    referenceName = value;
                    OnPropertyChanged(nameof(ReferenceName));
                }
            }
        }
        private string referenceName = null;
        private string NameStepColor
        {
            get { return nameStepColor; }
            set
            {
                if (value != nameStepColor)
                {
                    nameStepColor = value;
                    OnPropertyChanged(nameof(NameStepColor));
                }
            }
        }
        private string nameStepColor = aeCore.g[754];
        private bool ReferenceNameEnabled
        {
            get { return referenceNameEnabled; }
            set
            {
                if (value != referenceNameEnabled)
                {
                    referenceNameEnabled = value;
                    OnPropertyChanged(nameof(ReferenceNameEnabled));
                }
            }
        }
        private bool referenceNameEnabled = false;
        #endregion
        #endregion

        #region accounts notify

        /// <summary>
        /// The cancel tag runs even while busy. The confirm tag needs IsBusy false and a non-empty
        /// ReferenceName; with an empty name nothing happens and RunLoginFlowAsync keeps waiting.
        /// </summary>
        private async Task OnLoginAction(object tag)
        {
            Status = Accounts.description;

            if (tag.Equals(aeCore.g[984]))
            {
                // The message is written before cancelling so the caller takes the status path and
                // does not save.
                loginResult[aeCore.g[392]] = aeCore.g[0];
                loginCts?.Cancel();
            }
            else if (!IsBusy)
            {
                if (tag.Equals(aeCore.g[985]))
                {

                    if (!string.IsNullOrEmpty(ReferenceName))
                    {
                        // RunLoginFlowAsync overwrites this entry after the wait with the trimmed
                        // text, so this value matters mainly when that later step is skipped.
                        loginResult[aeCore.g[440]] = ReferenceName;
                        if (referenceNameSignal != null && referenceNameSignal.CurrentCount == 0)
                            referenceNameSignal.Release();
                        return;
                    }
                }

                if (!aeCore.IsOnUiContext)
                    await aeCore.UiContext;

            }

        }

        #endregion
    }
}
