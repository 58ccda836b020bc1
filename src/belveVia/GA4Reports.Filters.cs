/*
 * Handles the filter buttons of the GA4 report component, choosing the action by comparing the
 * button's tag with entries of aeCore.g. Two tags add a new dimension or metric filter entry built
 * from the selected field, with either an AND or an OR2 prefix. Two tags remove the highlighted
 * entries, and one tag sends the cleaned lists to aeCore.Ae3xkZ. Each add or remove reads the list
 * back into AejbV or Ae4jbb, then runs CheckCompatibilityAsync and re-renders. The IsBusy flag,
 * the status text in Ae5y6kz and the switch to the UI context wrap every action, and the finally
 * block resets them whether the action returns early, completes or throws.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using PririTia;
using Syncfusion.Blazor.DropDowns;

namespace PririTia.belveVia
{
	public partial class GA4Reports : ComponentBase
    {
      
        /// <summary>
        /// Private Methods
        /// </summary>
        private async Task OnFiltersButton(object tag)
        {
            // A click that arrives while another action is running is dropped, not queued, so the
            // caller gets a completed task and nothing happens.
            if (IsBusy)
            {
                return;
            }

            // The status is set before the work starts. The catch block below writes the exception
            // message only when Ae5y6kz is non-null, so a null description also hides errors.
            Ae5y6kz = description;
            IsBusy = true;

            // Renders the busy state and waits briefly before the work starts, so the UI can show
            // it first.
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);

            // Resumes on the UI context when the await above or the caller left the method
            // elsewhere, because the component state and the list controls are touched below.
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;

            try
            {
                try
                {
                    // The session's Ae5j2z8g8j is passed to CheckCompatibilityAsync and
                    // aeCore.Ae3xkZ. The using block disposes the session on every exit, including
                    // the early returns.
                    using (CancellationScope session = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                    {
                        // selectedFilterField with every occurrence of Ae4qzvW removed. It stays null if selectedFilterField
                        // is null, which the check below treats like an empty key.
                        string reportKey = selectedFilterField?.Replace(Ae4qzvW, string.Empty);

                        // The first tag adds the entry with the "» " + AND prefix and the second
                        // with OR2. A non-string tag makes this cast throw InvalidCastException,
                        // which the catch below turns into a status message.
                        if ((string)tag == aeCore.g[1186])
                        {
                            // Both the field key and the operator key AevB are needed to build a
                            // name. The early return still runs the finally block, which clears
                            // IsBusy.
                            if (string.IsNullOrEmpty(reportKey) || string.IsNullOrEmpty(AevB))
                            {
                                return;
                            }

                            // An unknown key adds nothing, but the settings are still passed to
                            // CheckCompatibilityAsync and the view is refreshed.
                            if (Connector.Metadata.ContainsKey(reportKey))
                            {
                                // The metadata entry supplies the ApiName used in the name and the
                                // Type that chooses between the dimension and metric lists.
                                MetadataField request = Connector.Metadata[reportKey];

                                // Requests whose Type equals aeCore.g[580] go to the AejZY
                                // list and are named through Ae8b0qg. All others go to AeJZ8w and
                                // are named through AeWyy.
                                if (request.Type == aeCore.g[580])
                                {
                                    // The name joins the field's ApiName, the value found under
                                    // AevB and AeK6vG with single spaces.
                                    string ToName = request.ApiName + " " + Ae8b0qg[AevB] + " " + AeK6vG;
                                    List<string> targets = await GetDimensionFilters();
                                    // Appends " †" until the name is not already in the list, bare
                                    // or with the prefix that later entries carry. For example, if
                                    // "A" and "» " + AND + "A †" are both present, the result is "A
                                    // † †".
                                    while (targets.Contains(ToName) || targets.Contains("» " + AND + ToName))
                                    {
                                        ToName = ToName + " †";
                                    }
                                    // Only the first entry in an empty list goes in bare, and each
                                    // later one carries the "» " + AND prefix. For example, adding
                                    // X and then Y to an empty list stores "X" and then "» " + AND
                                    // + "Y".
                                    if (targets.Count > 0)
                                    {
                                        await AejZY.AddItemsAsync(new[] { "» " + AND + ToName });
                                        // Reads the list back after the add and rebuilds AejbV
                                        // from it, so AejbV mirrors the control. A null result
                                        // leaves AejbV as it was.
                                        List<string> items = await GetDimensionFilters();
                                        if (items != null)
                                        {
                                            AejbV.Clear();
                                            foreach (string item in items)
                                            {
                                                AejbV.Add(item);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await AejZY.AddItemsAsync(new[] { ToName });
                                        List<string> items = await GetDimensionFilters();
                                        if (items != null)
                                        {
                                            AejbV.Clear();
                                            foreach (string item in items)
                                            {
                                                AejbV.Add(item);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Same naming rule as above, with AeWyy as the lookup and GetMetricFilters
                                    // as the list source.
                                    string ToName = request.ApiName + " " + AeWyy[AevB] + " " + AeK6vG;

                                    List<string> targets = await GetMetricFilters();
                                    while (targets.Contains(ToName) || targets.Contains("» " + AND + ToName))
                                    {
                                        ToName = ToName + " †";
                                    }
                                    if (targets.Count > 0)
                                    {
                                        // The same rule as in the dimension branch holds here: a
                                        // non-empty list gets the AND prefix, and Ae4jbb is
                                        // rebuilt from the re-read list.
                                        await AeJZ8w.AddItemsAsync(new[] { "» " + AND + ToName });
                                        List<string> items = await GetMetricFilters();
                                        if (items != null)
                                        {
                                            Ae4jbb.Clear();
                                            foreach (string item in items)
                                            {
                                                Ae4jbb.Add(item);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await AeJZ8w.AddItemsAsync(new[] { ToName });
                                        List<string> items = await GetMetricFilters();
                                        if (items != null)
                                        {
                                            Ae4jbb.Clear();
                                            foreach (string item in items)
                                            {
                                                Ae4jbb.Add(item);
                                            }
                                        }
                                    }
                                }
                            }

                            // This runs even when the key was not found in the metadata, so the
                            // compatibility state is refreshed on every add that passes the checks
                            // above.
                            await CheckCompatibilityAsync(session.Ae5j2z8g8j);
                            await InvokeAsync(StateHasChanged);
                        }
                        else if (tag.Equals(aeCore.g[1187]))
                        {
                            // The same preconditions as the AND branch apply.
                            if (string.IsNullOrEmpty(reportKey) || string.IsNullOrEmpty(AevB))
                            {
                                return;
                            }

                            if (Connector.Metadata.ContainsKey(reportKey))
                            {
                                MetadataField request = Connector.Metadata[reportKey];

                                if (request.Type == aeCore.g[580])
                                {
                                    string ToName = request.ApiName + " " + Ae8b0qg[AevB] + " " + AeK6vG;
                                    List<string> targets = await GetDimensionFilters();
                                    // The collision check looks only for the bare name or the OR2
                                    // form. A name that exists only with the AND prefix does not
                                    // trigger the suffix.
                                    while (targets.Contains(ToName) || targets.Contains(OR2 + ToName))
                                    {
                                        ToName = ToName + " †";
                                    }
                                    if (targets.Count > 0)
                                    {
                                        // As in the AND branch, only an empty list receives the
                                        // bare name, and every later entry gets the OR2 prefix.
                                        await AejZY.AddItemsAsync(new[] { OR2 + ToName });
                                        List<string> items = await GetDimensionFilters();
                                        if (items != null)
                                        {
                                            AejbV.Clear();
                                            foreach (string item in items)
                                            {
                                                AejbV.Add(item);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await AejZY.AddItemsAsync(new[] { ToName });
                                        List<string> items = await GetDimensionFilters();
                                        if (items != null)
                                        {
                                            AejbV.Clear();
                                            foreach (string item in items)
                                            {
                                                AejbV.Add(item);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    string ToName = request.ApiName + " " + AeWyy[AevB] + " " + AeK6vG;

                                    List<string> targets = await GetMetricFilters();
                                    while (targets.Contains(ToName) || targets.Contains(OR2 + ToName))
                                    {
                                        ToName = ToName + " †";
                                    }
                                    if (targets.Count > 0)
                                    {
                                        // The metric list follows the same prefix and rebuild
                                        // steps with OR2, refreshing Ae4jbb.
                                        await AeJZ8w.AddItemsAsync(new[] { OR2 + ToName });
                                        List<string> items = await GetMetricFilters();
                                        if (items != null)
                                        {
                                            Ae4jbb.Clear();
                                            foreach (string item in items)
                                            {
                                                Ae4jbb.Add(item);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await AeJZ8w.AddItemsAsync(new[] { ToName });
                                        List<string> items = await GetMetricFilters();
                                        if (items != null)
                                        {
                                            Ae4jbb.Clear();
                                            foreach (string item in items)
                                            {
                                                Ae4jbb.Add(item);
                                            }
                                        }
                                    }
                                }
                            }

                            await CheckCompatibilityAsync(session.Ae5j2z8g8j);
                            await InvokeAsync(StateHasChanged);
                        }
                        else if ((string)tag == aeCore.g[1188]) //remove reports
                        {
                            // A null selection means nothing is highlighted, so nothing is removed
                            // and the compatibility check is skipped.
                            if (highlightedDimensionFilters == null) return;

                            // ToList copies the highlighted entries before the await, so later
                            // changes to the selection do not alter what is removed.
                            List<string> targets = highlightedDimensionFilters.ToList();
                            await AejZY.RemoveItemAsync(targets);
                            // The list is re-read rather than edited in place, so AejbV reflects
                            // what the control actually holds after the removal.
                            List<string> items = await GetDimensionFilters();
                            if (items != null)
                            {
                                AejbV.Clear();
                                foreach (string item in items)
                                {
                                    AejbV.Add(item);
                                }
                            }
                            await CheckCompatibilityAsync(session.Ae5j2z8g8j);
                            await InvokeAsync(StateHasChanged);
                        }
                        else if ((string)tag == aeCore.g[1189]) //remove inds
                        {
                            // The metric side mirrors the dimension removal: null means no
                            // selection, and Ae4jbb is rebuilt from the re-read list.
                            if (highlightedMetricFilters == null) return;

                            List<string> targets = highlightedMetricFilters.ToList();
                            await AeJZ8w.RemoveItemAsync(targets);
                            List<string> items = await GetMetricFilters();
                            if (items != null)
                            {
                                Ae4jbb.Clear();
                                foreach (string item in items)
                                {
                                    Ae4jbb.Add(item);
                                }
                            }
                            await CheckCompatibilityAsync(session.Ae5j2z8g8j);
                            await InvokeAsync(StateHasChanged);
                        }
                        else if (tag.Equals(aeCore.g[1190]))
                        {
                            // The save action uses the current lists as they are, without the
                            // IsNullOrEmpty checks of the add actions.
                            List<string> reports = await GetDimensionFilters();
                            List<string> indicators = await GetMetricFilters();
                            List<string> reportNames = new List<string>();
                            List<string> indicatorNames = new List<string>();

                            foreach (string i in reports)
                            {
                                // Replaces the "» " marker and every " †" suffix with
                                // aeCore.g[116]. The AND or OR2 text that follows "» " is not
                                // touched by these replacements, so for an entry like "» " + AND +
                                // "A †" the AND text stays in place.
                                reportNames.Add(i.Replace("» ", aeCore.g[116]).Replace(" †", aeCore.g[116]));
                            }

                            foreach (string s in indicators)
                            {
                                // Metric names get the same marker replacement as the dimension
                                // names.
                                indicatorNames.Add(s.Replace("» ", aeCore.g[116]).Replace(" †", aeCore.g[116]));
                            }

                            // Connector.BuildFilters turns the two cleaned lists into one string,
                            // and that string is what gets passed on.
                            string settingsToSave = Connector.BuildFilters(reportNames, indicatorNames);

                            // This branch neither runs the compatibility check nor re-renders
                            // here. The finally block's StateHasChanged is the only refresh after
                            // a save.
                            await aeCore.Ae3xkZ(settingsToSave, session.Ae5j2z8g8j);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure inside the session, including a failed add, remove or save, ends
                    // the action with this message instead of propagating to the caller.
                    if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                // The awaits in the try block may have left the UI context, so the flag and the
                // render below are brought back onto it first.
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;

                // Clearing the flag here, after every path including the early returns and
                // exceptions, lets the next click run.
                IsBusy = false;
                StateHasChanged();
            }
        }
    }
}
