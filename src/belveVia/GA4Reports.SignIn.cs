/*
 * Runs a Google sign-in flow and two drop-down handlers for a Blazor component. AuthorizeAsync
 * shows and opens a login URL taken from settings, then waits for CompleteAuthorizationAsync to
 * return the shared parameters dictionary. It fills in property and account-path entries and may
 * block on the Connection semaphore until it is released or cancelled, then records either a
 * cancellation marker or the chosen property id. OnDimensionDropDownClosed loads metadata when no
 * choices exist yet, adds the picked dimension to the report unless it is already there, and
 * recomputes compatibility and sort fields; OnGaAccountSelect stores the picked account key and
 * reloads properties. When they run, both handlers raise IsBusy first and clear it in a finally
 * block on the UI context.
 */
using PririTia.belveVia;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia.belveVia
{
    public partial class GA4Reports : ComponentBase
    {
        public async Task AuthorizeAsync(Dictionary<string, string> settings, string propertyIdFromQuery, string serviceAccountFilePath, CancellationTokenSource cts)
        {
            // With a null or already cancelled source the method does nothing, so parameters is
            // left untouched.
            if (cts != null && !cts.IsCancellationRequested)
            {
                // settings must contain this key, or the indexer throws KeyNotFoundException
                // before any UI state changes.
                string htmlTemplate = settings[aeCore.g[391]];

                // Step one is highlighted while the user works in the opened URL; the two step
                // colours swap once authorization returns without the early-exit entry.
                loginStepOneColor = aeCore.g[979];
                loginUrlEnabled = true;
                loginUrl = htmlTemplate.ToString();
                loginStepTwoColor = aeCore.g[754];
                referenceNameEnabled = false;
                if (!string.IsNullOrEmpty(propertyIdFromQuery))
                {
                    SelectedPropertyId = propertyIdFromQuery;
                }
                else
                {
                    SelectedPropertyId = null;
                }
                
                aeCore.OpenUrl(htmlTemplate.ToString());

                // Rendering before the long await lets the login link appear while
                // CompleteAuthorizationAsync is still pending.
                await InvokeAsync(StateHasChanged);

                // ConfigureAwait(false) lets the code after this run off the UI context, which is
                // why later renders go through InvokeAsync or first await aeCore.UiContext.
                parameters = await GoogleAccountStore.CompleteAuthorizationAsync(settings, cts).ConfigureAwait(false);

                #region Check if Linked Service(s) are set

                // An entry under this key ends the flow at once and leaves the step-one UI state
                // in place.
                if (parameters.ContainsKey(aeCore.g[392]))
                    return;

                loginStepOneColor = aeCore.g[754];
                loginUrlEnabled = false;
                loginUrl = aeCore.g[983];
                loginStepTwoColor = aeCore.g[979];
                referenceNameEnabled = true;

                // With a property id from the query, the id and any account path go straight into
                // parameters and the method returns without waiting on Connection.
                if (!string.IsNullOrEmpty(propertyIdFromQuery))
                {
                    if (parameters.ContainsKey(aeCore.g[440]))
                        parameters[aeCore.g[440]] = propertyIdFromQuery;
                    else
                        parameters.Add(aeCore.g[440], propertyIdFromQuery);
                    
                    if (!string.IsNullOrEmpty(serviceAccountFilePath))
                        if (parameters.ContainsKey(aeCore.g[8]))
                            parameters[aeCore.g[8]] = serviceAccountFilePath;
                        else
                            parameters.Add(aeCore.g[8], serviceAccountFilePath);

                    return;
                }
                else if (!string.IsNullOrEmpty(serviceAccountFilePath))
                {
                    if (parameters.ContainsKey(aeCore.g[8]))
                        parameters[aeCore.g[8]] = serviceAccountFilePath;
                    else
                        parameters.Add(aeCore.g[8], serviceAccountFilePath);

                    // SelectedPropertyId takes the account path here, not a property id.
                    SelectedPropertyId = serviceAccountFilePath;
                }
                else
                {
                    // A null or empty result from GetUserInfoAsync leaves both parameters and
                    // SelectedPropertyId unchanged, so the fallback below applies.
                    var accountPath = await GoogleAccountStore.GetUserInfoAsync(parameters, cts).ConfigureAwait(false);
                    serviceAccountFilePath = accountPath;
                    if (!string.IsNullOrEmpty(serviceAccountFilePath))
                    {
                        if (parameters.ContainsKey(aeCore.g[8]))
                            parameters[aeCore.g[8]] = serviceAccountFilePath;
                        else
                            parameters.Add(aeCore.g[8], serviceAccountFilePath);

                        SelectedPropertyId = serviceAccountFilePath;
                    }
                }

                // The fallback gives the selection a value before the user is asked to confirm it.
                if (string.IsNullOrEmpty(SelectedPropertyId))
                {
                    SelectedPropertyId = aeCore.g[53];
                }

                try
                {
                    // A semaphore with its one slot free would let WaitAsync return at once, so it
                    // is replaced by one with no free slot and the wait blocks until something
                    // calls Release; a semaphore already at zero is kept.
                    if (Connection != null && Connection.CurrentCount == 1)
                        Connection = new SemaphoreSlim(0, 1);

                    // StateHasChanged has to run on the renderer's context, which the earlier
                    // ConfigureAwait(false) may have left.
                    if (!aeCore.IsOnUiContext)
                        await aeCore.UiContext;

                    IsBusy = false;
                    StateHasChanged();

                    // Cancelling the token makes WaitAsync throw OperationCanceledException; the
                    // empty catch swallows it and the check after finally sees the cancelled
                    // token.
                    if (Connection != null)
                        await Connection.WaitAsync(cts.Token);
                }
                catch
                {
                }
                finally
                {
                    // IsBusy goes back to true whether the wait ended by release, cancellation or
                    // an error.
                    IsBusy = true;
                    await InvokeAsync(StateHasChanged);

                }

                // A cancelled run writes g[0] under the same key that ends the flow early;
                // otherwise the trimmed selection is stored, so "  123 " is stored as "123" and a
                // blank one becomes the g[53] fallback.
                if (cts == null || cts.IsCancellationRequested)
                {
                    if (parameters.ContainsKey(aeCore.g[392]))
                        parameters[aeCore.g[392]] = aeCore.g[0];
                    else
                        parameters.Add(aeCore.g[392], aeCore.g[0]);
                }
                else if (!parameters.ContainsKey(aeCore.g[392]))
                {
                    propertyIdFromQuery = SelectedPropertyId?.Trim();
                    if (string.IsNullOrWhiteSpace(propertyIdFromQuery))
                        propertyIdFromQuery = aeCore.g[53];

                    if (parameters.ContainsKey(aeCore.g[440]))
                        parameters[aeCore.g[440]] = propertyIdFromQuery;
                    else
                        parameters.Add(aeCore.g[440], propertyIdFromQuery);
                }
                #endregion
            }
        }

        public async Task OnDimensionDropDownClosed(ClosedEventArgs args)
        {
            IsBusy = true;
            await InvokeAsync(StateHasChanged);

            // The short delay yields so the busy render can reach the browser before the work
            // starts.
            await Task.Delay(50);

            // Metadata is fetched only while no dimension choices exist, so later closes reuse the
            // loaded choices.
            if (dimensionChoices.Count == 0)
            {
                using var scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);
                Connector.LoadedProperty = aeCore.g[258];
                await Connector.Current.LoadMetadata(AeQVZ9y, AegZ1x, scope.Ae5j2z8g8j);
                RebuildFieldChoices();
            }

            if (!aeCore.IsOnUiContext)
                await aeCore.UiContext;

            try
            {
                try
                {
                    var selected = AeK;
                    if (selected != null)
                    {
                        // A selection whose id starts with g[594] also needs the g[272] default
                        // item, and the loop drops that need when the report already contains it.
                        bool addDefault = selected.Id.StartsWith(aeCore.g[594]);
                        using var itemScope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                        var existingItems = await GetReportDimensions();
                        bool found = false;
                        foreach (var existing in existingItems)
                        {
                            if (addDefault && existing.Id == aeCore.g[272])
                                addDefault = false;

                            if (existing.Id == selected.Id)
                            {
                                found = true;
                                break;
                            }
                        }

                        // The default item is added before the selection, so it comes first in the
                        // report dimensions.
                        if (!found)
                        {
                            if (addDefault)
                                await Ae5qVK.AddItemsAsync(new AeqxJZ[] { new AeqxJZ(aeCore.g[272], aeCore.g[799]) });

                            await Ae5qVK.AddItemsAsync(new AeqxJZ[] { selected });

                            // AeQGB is rebuilt from a fresh read instead of appended to, so it
                            // keeps the report's order; a null result keeps the old contents.
                            var refreshedItems = await GetReportDimensions();
                            if (refreshedItems != null)
                            {
                                AeQGB.Clear();
                                foreach (var refreshed in refreshedItems)
                                    AeQGB.Add(refreshed);
                            }
                        }

                        // Compatibility and sort fields are recomputed even when the dimension was
                        // already present.
                        await CheckCompatibilityAsync(itemScope.Ae5j2z8g8j);
                        await RebuildSortFieldsAsync();

                        // The drop-down selection is cleared after each handled pick.
                        if (dimensionDropDown != null)
                            await dimensionDropDown.ClearAsync();
                    }
                }
                catch (System.Exception e)
                {
                    // The message is written only when Ae5y6kz is non-null, and it carries an
                    // "!Exception " prefix.
                    if (Ae5y6kz != null)
                        Ae5y6kz = "!Exception " + e.Message;
                }
            }
            finally
            {
                if (!aeCore.IsOnUiContext)
                    await aeCore.UiContext;

                IsBusy = false;
                StateHasChanged();
            }
        }

        public async Task OnGaAccountSelect(SelectEventArgs<Item> args)
        {
            if (args != null)
            {
                // Ae5y6kz is reset to description first, so a message from an earlier failure is
                // replaced.
                Ae5y6kz = description;
                IsBusy = true;
                await InvokeAsync(StateHasChanged);

                await Task.Delay(50);

                try
                {
                    try
                    {
                        using var scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);

                        // A null ItemData gives a null key, which is stored in both fields.
                        Ae5jWx = args.ItemData?.Key;
                        Aeqz8zX = Ae5jWx;
                        // LoadGaProperties is called without awaiting, so only exceptions it
                        // throws synchronously reach the catch below.
                        LoadGaProperties();
                    }
                    catch (System.Exception e)
                    {
                        if (Ae5y6kz != null)
                            Ae5y6kz = "!Exception " + e.Message;
                    }
                }
                finally
                {
                    // The finally block returns to the UI context before rendering, because the
                    // awaits above may have left it.
                    if (!aeCore.IsOnUiContext)
                        await aeCore.UiContext;

                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
    }
}
