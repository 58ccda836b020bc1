/*
 * Runs a Google Analytics sign-in inside a popup dialog and hands the outcome to the popup's
 * Result before closing it. On first render, OnAfterRenderAsync calls Initialize, which calls
 * LoginAsync to build the authorization request. RunLoginAsync then opens the login address, waits
 * on GoogleAccountStore.CompleteAuthorizationAsync, and finally waits on referenceNameSignal until
 * OnButtonClick releases it for a reference name. LoginResult is the shared dictionary: the login
 * code fills it, and the buttons write cancel or name entries into it while the login task is
 * suspended. loginCancellation and the popup's token let Cancel Login end both waits.
 */
using PririTia;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using static PririTia.aeCore;
using System.Collections.Generic;
using System.Linq.Expressions;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace PririTia.belveVia;

[Route("/googleanalytics/login")]
public class GoogleAnalyticsLogin : ComponentBase
{
    /// <summary>
    /// Serves as the default Status, and OnButtonClick restores it on every click; StatusStyle
    /// compares against it to pick g[647].
    /// </summary>
    private static string description = "Login to the account you use for Google Analytics";

    #region Properties 
    /// <summary>
    /// OK in OnButtonClick only acts while this is false, and RunLoginAsync clears it just for the
    /// reference-name wait, so clicks before that stage are ignored.
    /// </summary>
    private bool IsBusy { get; set; } = false;
    private string? currentPath = null;
    private List<string> popupItems = new();
    private List<string> extraItems = new();
    private PopupWindow? popup;
    private int progressValue = 0;
    public string Status { get; set; } = description;
    /// <summary>
    /// Holds the token source passed to LoginAsync so Cancel Login can cancel the authorization and
    /// the reference-name wait.
    /// </summary>
    private CancellationTokenSource? loginCancellation;
    /// <summary>
    /// RunLoginAsync gives g[979] to the login fieldset first, then moves it to the reference
    /// fieldset once authorization succeeds, setting the other to g[754].
    /// </summary>
    private string loginStepColor { get; set; } = g[979];
    private string? loginUrl { get; set; } = null;
    private bool isUrlEnabled { get; set; } = true;
    private string referenceStepColor { get; set; } = g[1202];
    private string? referenceName { get; set; } = null;
    private bool isReferenceEnabled { get; set; } = false;
    private string? pendingValue { get; set; }
    private string CoreValue => AeVGk;
    /// <summary>
    /// Starts at 0 with a maximum of 1, so WaitAsync in RunLoginAsync blocks until OK releases it
    /// once.
    /// </summary>
    private SemaphoreSlim referenceNameSignal = new(0, 1);
    /// <summary>
    /// Keyed by g[…] entries: g[392] marks a finished or failed login, g[440] the reference name,
    /// g[8] the account name.
    /// </summary>
    internal Dictionary<string, string> LoginResult { get; set; } = new();
    /// <summary>
    /// Setting this raises PropertyChanged with the name "Progress".
    /// </summary>
    private int Progress
    {
        get => progressValue;
        set
        {
            progressValue = value;
            OnPropertyChanged(nameof(Progress));
        }
    }
    #endregion
    #region Injects
    [Inject] private NavigationManager nm { get; set; } = null!;
    #endregion
    #region Layout
    /// <summary>
    /// The three action buttons pass the tags g[1203], g[985] and g[984] to OnButtonClick, which
    /// branches on them. The Enabled flags and step colors come from fields that RunLoginAsync
    /// changes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "aewiz-container");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "aewiz-header");
        builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>Google Analytics Account</b></div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", "align-self:center; " + StatusStyle);
        builder.AddContent(7, Status);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "aewiz-content");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "ae-grid0");
        builder.AddAttribute(13, "style", "grid-template-rows:auto auto auto auto 1fr;");
        builder.AddMarkupContent(14, "<div style=\"grid-row:1;\">A browser window should open automatically for you to log in. After login, you can change the reference name.</div>");

        builder.OpenElement(15, "fieldset");
        builder.AddAttribute(16, "style", "grid-row:2;grid-column:1;background-color:" + loginStepColor);
        builder.AddMarkupContent(17, "<legend>1. Opening a Browser Window</legend>");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "ae-grid");
        builder.AddAttribute(20, "style", "grid-template-rows:auto auto;grid-template-columns:1fr auto;");
        builder.AddMarkupContent(21, "<div style=\"grid-row:1;\">WAITING for you to login. If a browser window does not appear, open one to this URL:</div>");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "style", "grid-row:2;");
        builder.OpenComponent<SfTextBox>(24);
        builder.AddComponentParameter(25, "Enabled", isUrlEnabled);
        builder.AddComponentParameter(26, "Value", loginUrl);
        // Writes edits back to loginUrl, so the value later passed to Ae3xkZ is whatever is in the
        // box.
        builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => loginUrl = value));
        builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string?>>)(() => loginUrl));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(30, "button");
        builder.AddAttribute(31, "class", "btn btn-secondary ae-green");
        builder.AddAttribute(32, "style", "grid-column:2;grid-row:2;");
        builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonClick(g[1203])));
        builder.AddContent(34, "Copy");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(36, "fieldset");
        builder.AddAttribute(37, "style", "grid-row:3;grid-column:1;background-color:" + referenceStepColor);
        builder.AddMarkupContent(38, "<legend>2. Assigning a Reference Name</legend>");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "ae-grid");
        builder.AddAttribute(41, "style", "grid-template-columns:auto 1fr; grid-template-rows:auto auto;");
        builder.AddMarkupContent(42, "<div style=\"grid-row:1;grid-column:1 / span 2;\">For privacy reasons, you can change the way you refer to this account by assigning a 'reference name'. The reference name will be visible in query wizards and saved queries in the workbook. You can use a descriptive name such as 'Acme Company'.</div>");
        builder.AddMarkupContent(43, "<div style=\"grid-row:2;grid-column:1;\">Reference name:</div>");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "style", "grid-row:2;grid-column:2;");
        builder.OpenComponent<SfTextBox>(46);
        builder.AddComponentParameter(47, "Enabled", isReferenceEnabled);
        builder.AddComponentParameter(48, "Value", referenceName);
        // OK reads referenceName, so the typed name must flow back through this callback before
        // the click is handled.
        builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => referenceName = value));
        builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<string?>>)(() => referenceName));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(52, "button");
        builder.AddAttribute(53, "class", "btn btn-secondary ae-green");
        builder.AddAttribute(54, "style", "grid-column:3; grid-row:2;");
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonClick(g[985])));
        builder.AddContent(56, "OK");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(58, "button");
        builder.AddAttribute(59, "class", "btn btn-secondary ae-red");
        builder.AddAttribute(60, "style", "grid-row:4;grid-column:1;justify-self:start;");
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonClick(g[984])));
        builder.AddContent(62, "Cancel Login");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "aewiz-footer");
        builder.OpenElement(66, "button");
        builder.AddAttribute(67, "class", "btn btn-secondary");
        builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnFooterButtonClick("Help")));
        builder.AddContent(69, "Help");
        builder.CloseElement();
        builder.AddMarkupContent(70, "<div></div>");
        builder.CloseElement();

        builder.CloseElement();
    }
    #endregion
    #region State Events
    protected override void OnInitialized()
    {
        // Turns the absolute URI into a rooted path, e.g. the base URI followed by
        // "googleanalytics/login" becomes "/googleanalytics/login", which is the key used in
        // OpenPopups.
        currentPath = nm.Uri.Replace(nm.BaseUri, '/'.ToString());
        // Without a registered popup, popup stays null; the first render's access to its token
        // then throws inside the try, and the exception text becomes the status.
        if (OpenPopups.ContainsKey(currentPath))
        {
            popup = OpenPopups[currentPath];
            popupItems = popup.Values;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Limits the login to the first render, since later re-renders also call this method.
        if (firstRender)
        {
            // Kept true through authorization so OK does nothing until RunLoginAsync clears it for
            // the reference-name wait.
            IsBusy = true;
            try
            {
                using CancellationScope cancellation = new CancellationScope(popup!.Ae5j2z8g8j);
                await Initialize(cancellation.Ae5j2z8g8j);
            }
            catch (Exception ex)
            {
                // The exception text replaces the header message, and StatusStyle then picks the style
                // for a non-default message.
                if (Status != null) Status = "!Exception " + ex.Message;
            }
            finally
            {
                // Waits on UiContext unless IsOnUiContext is set, then clears busy and re-renders.
                if (!IsOnUiContext)
                    await UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
    {
        // A null name raises nothing.
        if (name != null) PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
    #endregion

    /// <summary>
    /// Maps the login result to the popup's Result: a g[392] entry is passed through as is, a
    /// missing g[440] becomes g[865] plus the g[974] status, and anything else is saved as tokens
    /// with nothing put in Result.
    /// </summary>
    private async Task Initialize(CancellationTokenSource cts)
    {
        string? accountKey = null;
        var result = await LoginAsync(null, null, cts);
        // The g[440] entry is the reference name RunLoginAsync stores, so an empty value counts as
        // a failed login.
        if (result.ContainsKey(g[440])) accountKey = result[g[440]];
        if (result.ContainsKey(g[392]))
        {
            popup!.Result = new List<string>() { result[g[392]] };
            // The popup token is cancelled before CloseDialogAsync runs, and only when it is not already
            // cancelled.
            if (popup.Ae5j2z8g8j != null && !popup.Ae5j2z8g8j.IsCancellationRequested) popup.Ae5j2z8g8j.Cancel();
            await popup.CloseDialogAsync();
        }
        else if (string.IsNullOrEmpty(accountKey))
        {
            // Reached, for example, when the token is already cancelled: LoginAsync then returns
            // an empty dictionary without adding g[392], so Result becomes g[865] followed by
            // g[974].
            Status = g[974];
            popup!.Result = new List<string>() { g[865] + Status };
            if (popup.Ae5j2z8g8j != null && !popup.Ae5j2z8g8j.IsCancellationRequested) popup.Ae5j2z8g8j.Cancel();
            await popup.CloseDialogAsync();
        }
        else
        {
            // Only a result with an account key is passed on through GoogleAccountStore.SaveTokensAsync before the
            // popup closes.
            await GoogleAccountStore.SaveTokensAsync(accountKey, result);
            if (popup!.Ae5j2z8g8j != null && !popup.Ae5j2z8g8j.IsCancellationRequested) popup.Ae5j2z8g8j.Cancel();
            await popup.CloseDialogAsync();
        }
    }

    public async Task OnFooterButtonClick(object tag)
    {
        // Only the "Help" tag does anything; other tags just yield.
        if (tag.Equals("Help"))
        {
            var topic = g[1201];
            OpenUrl("https://help.priritia.example/function/" + topic + AeqbVb);

        }
        await Task.Yield();
    }

    public string StatusStyle
    {
        get
        {
            // Status strings starting with "!Exception" fall to the last branch and get g[649].
            if (Status == description) return g[647];
            else if (Status == "...WAITING FOR MAIN WINDOW ACTION...") return g[648];
            else return g[649];
        }
    }

    /// <summary>
    /// Clicks can arrive while RunLoginAsync is suspended, so every branch works only on
    /// LoginResult, the signal and the tokens.
    /// </summary>
    private async Task OnButtonClick(object tag)
    {
        Status = description;
        // Cancel records a g[392] entry first, then cancels the login token and the popup token,
        // so both the waiting login and the popup unwind: Initialize then closes the popup with
        // the cancel result.
        if (tag.Equals(g[984]))
        {
            // The g[392] entry stops RunLoginAsync from applying the reference name, and
            // Initialize closes the popup with g[0] as its result.
            LoginResult[g[392]] = g[0];
            if (loginCancellation != null && !loginCancellation.IsCancellationRequested) loginCancellation.Cancel();
            if (popup!.Ae5j2z8g8j != null && !popup.Ae5j2z8g8j.IsCancellationRequested) popup.Ae5j2z8g8j.Cancel();
            return;
        }
        else if (tag.Equals(g[1203]))
        {
            // Ae3xkZ gets the current loginUrl and the token of a scope over the popup token; the
            // scope is disposed right after the call.
            using (CancellationScope cancellation = new CancellationScope(popup!.Ae5j2z8g8j))
            {
                await aeCore.Ae3xkZ(loginUrl, cancellation.Ae5j2z8g8j);
            }
        }
        // Copy falls through to here, but since its tag is not g[985] it only waits on UiContext.
        if (!IsBusy)
        {
            if (tag.Equals(g[985]))
            {
                if (!string.IsNullOrEmpty(referenceName))
                {
                    LoginResult[g[440]] = referenceName;
                    // The CurrentCount check keeps Release from running on a full semaphore, where
                    // SemaphoreSlim would throw SemaphoreFullException.
                    if (referenceNameSignal != null && referenceNameSignal.CurrentCount == 0)
                        referenceNameSignal.Release();
                }
            }

            if (!IsOnUiContext)
                await UiContext;
        }
    }

    /// <summary>
    /// Always returns LoginResult; every path after the early null or cancel check leaves either a
    /// g[392] entry or the entries from RunLoginAsync in it.
    /// </summary>
    private async Task<Dictionary<string, string>> LoginAsync(string? requestedName, string? accountName, CancellationTokenSource cts)
    {
        LoginResult.Clear();
        // Returns the freshly cleared, empty dictionary, with no g[392] entry added.
        if (cts == null || cts.IsCancellationRequested) return LoginResult;
        loginCancellation = cts;
        var settings = GoogleAccountStore.BuildAuthorizationRequest();

        // Without both the login address g[391] and g[384], the login cannot start, so the result
        // becomes a g[392] error carrying g[980].
        if (!settings.ContainsKey(g[391]) || !settings.ContainsKey(g[384]))
        {
            LoginResult.Add(g[392], g[980]);
            return LoginResult;
        }

        // Drops one leading asterisk, so "*Sales" becomes "Sales".
        if (requestedName != null && requestedName.StartsWith('*')) requestedName = requestedName.Substring(1);
        if (!string.IsNullOrEmpty(accountName))
        {
            // Extends the login address with g[981] and the URL-encoded account name before the
            // browser is opened.
            settings[g[391]] = settings[g[391]] + g[981] + aeCore.UrlEncode(accountName, GoogleAccountStore.UrlEncodeMode);
        }
        try
        {
            // With ConfigureAwait(false) the code after this may not run on the UI context, which
            // is why RunLoginAsync goes through InvokeAsync or UiContext before rendering.
            await RunLoginAsync(settings, requestedName, accountName, cts).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Discards any partial entries so an exception leaves only the error message in the
            // result.
            LoginResult.Clear();
            LoginResult.Add(g[392], "!Exception " + g[982] + AeQ6kyj + e?.Message);
        }
        // An empty result here is replaced by g[392] = g[0], the same value Cancel Login writes.
        if (LoginResult.Count == 0)
        {
            LoginResult.Add(g[392], g[0]);
        }
        return LoginResult;
    }

    /// <summary>
    /// Fills LoginResult in place; LoginAsync reads the property again after this returns, so
    /// reassigning it here is visible to the caller.
    /// </summary>
    private async Task RunLoginAsync(Dictionary<string, string> settings, string? requestedName, string? accountName, CancellationTokenSource cts)
    {
        if (cts == null || cts.IsCancellationRequested) return;
        string loginAddress = settings[g[391]];

        // Resets both steps to their starting state so the URL box is active and the reference box
        // is locked while the browser login runs.
        loginStepColor = g[979];
        isUrlEnabled = true;
        loginUrl = loginAddress.ToString();
        referenceStepColor = g[754];
        isReferenceEnabled = false;

        if (!string.IsNullOrEmpty(requestedName))
        {
            referenceName = requestedName;
        }
        else
        {
            referenceName = null;
        }

        OpenUrl(loginAddress.ToString());

        // Rendered through InvokeAsync so the URL and colors appear before the long authorization
        // wait.
        await InvokeAsync(StateHasChanged);

        // Replaces the dictionary cleared in LoginAsync with the one from the store; later button
        // clicks write into this new instance.
        LoginResult = await GoogleAccountStore.CompleteAuthorizationAsync(settings, cts).ConfigureAwait(false);
        // A g[392] entry from the store means authorization failed or stopped, and the result is
        // returned unchanged.
        if (!LoginResult.ContainsKey(g[392]))
        {
            loginStepColor = g[754];
            isUrlEnabled = false;
            loginUrl = g[983];
            referenceStepColor = g[979];
            isReferenceEnabled = true;

            // A given name is stored directly, and the method returns without waiting for the user
            // to confirm it.
            if (!string.IsNullOrEmpty(requestedName))
            {
                if (LoginResult.ContainsKey(g[440])) (LoginResult[g[440]]) = requestedName; else LoginResult.Add(g[440], requestedName);
                if (!string.IsNullOrEmpty(accountName))
                {
                    if (LoginResult.ContainsKey(g[8])) (LoginResult[g[8]]) = accountName; else LoginResult.Add(g[8], accountName);
                }
                return;
            }
            else
            {
                // The account name from the user info becomes the proposed reference name; g[53]
                // is the fallback when none is returned.
                accountName = await GoogleAccountStore.GetUserInfoAsync(LoginResult, cts).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(accountName))
                {
                    if (LoginResult.ContainsKey(g[8])) (LoginResult[g[8]]) = accountName; else LoginResult.Add(g[8], accountName);
                    referenceName = accountName;
                }
                if (string.IsNullOrEmpty(referenceName))
                {
                    referenceName = g[53];
                }
            }
            try
            {
                // A release left over from an earlier wait would let WaitAsync return at once, so
                // a full semaphore is swapped for a new empty one.
                if (referenceNameSignal != null && referenceNameSignal.CurrentCount == 1) referenceNameSignal = new(0, 1);
                if (!IsOnUiContext)
                    await UiContext;
                IsBusy = false;

                StateHasChanged();

                // Ends on OK through Release, or on Cancel Login through the token; the empty
                // catch absorbs the OperationCanceledException from the second case.
                if (referenceNameSignal != null) await referenceNameSignal.WaitAsync(cts.Token);
            }
            catch
            {
            }
            finally
            {
                // Restores the busy state so OK clicks are ignored again while Initialize saves
                // and closes.
                IsBusy = true;
                await InvokeAsync(StateHasChanged);
            }

            // After Cancel Login, LoginResult holds a g[392] entry, so the typed reference name is
            // applied only when the wait ended through OK.
            if (!LoginResult.ContainsKey(g[392]))
            {
                // Trims the typed name; an empty or whitespace name falls back to g[53], e.g. "  "
                // becomes g[53].
                requestedName = referenceName?.Trim();
                if (string.IsNullOrWhiteSpace(requestedName)) requestedName = g[53];
                if (LoginResult.ContainsKey(g[440])) (LoginResult[g[440]]) = requestedName; else LoginResult.Add(g[440], requestedName);
            }
        }
    }
}
