/*
 * Runs the account and calculated-metric buttons of the GA4Reports component, and reads the metric
 * filter list. Both button handlers follow the same cycle. They return at once while IsBusy is
 * set, then set IsBusy and re-render, and run the chosen action inside a CancellationScope built
 * from AeqWZ6y.Ae5j2z8g8j. Any exception becomes text in Ae5y6kz, and the finally block returns to
 * the UI context, clears IsBusy and re-renders. The tag, compared against entries of g, picks the
 * action. A tag that matches none still goes through the busy cycle and changes nothing else.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using PririTia;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using static PririTia.aeCore;
using Syncfusion.Blazor.Data;

namespace PririTia.belveVia {

    public partial class GA4Reports : ComponentBase {
        /// <summary>
        /// Each account action ends by reloading the stored accounts and then the GA accounts for
        /// the account now selected in AeX5y5w. This keeps what is shown in line with the store.
        /// </summary>
        async Task OnAccountsButton(object tag, object e = null) {
            if (IsBusy == true) return;
            Ae5y6kz = description;
            IsBusy = true;
            // The re-render is requested before any work starts, so the busy state is drawn first.
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            try {
                try {
                    using (CancellationScope x = new CancellationScope(AeqWZ6y.Ae5j2z8g8j)) {
                        // AeQ1jjX holds this scope's token only while the action runs, and the
                        // finally block sets it back to null.
                        AeQ1jjX = x.Ae5j2z8g8j;
                        if ((string)tag == g[972]) {
                            aeCore.Ae0q6bv5g.Ae6yv2w(g[973]);
                            AeQVZ9y = null;
                            // SignInAsync is called with no account and no stored value. If the
                            // result has the g[392] key, that entry wins and nothing is saved,
                            // even when a g[440] value came back.
                            var row = await SignInAsync(null, null, x.Ae5j2z8g8j);
                            if (row.ContainsKey(g[440])) AeQVZ9y = row[g[440]];
                            if (row.ContainsKey(g[392])) {
                                Ae5y6kz = row[g[392]];
                            } else {
                                if (string.IsNullOrEmpty(AeQVZ9y)) {
                                    Ae5y6kz = g[974];
                                } else {
                                    // The tokens are saved before LoadAccountsAsync, so the
                                    // reloaded accounts include the new one when it becomes the
                                    // selection.
                                    await GoogleAccountStore.SaveTokensAsync(AeQVZ9y, row);
                                    await LoadAccountsAsync();
                                    AeX5y5w = AeQVZ9y;
                                    await LoadGaAccountsAsync(x.Ae5j2z8g8j);
                                }
                            }
                        } else if ((string)tag == g[975]) {
                            aeCore.Ae0q6bv5g.Ae6yv2w(g[976]);
                            if (AeX5y5w == null) {
                                Ae5y6kz = g[969];
                                // A return inside the try still runs the finally block, so IsBusy
                                // is cleared and the view re-renders.
                                return;
                            } else {
                                AeQVZ9y = AeX5y5w;
                                // The value stored under the selected account plus g[360] passes
                                // through aeCore.Aeq1z7ky and is then handed to SignInAsync with
                                // that account.
                                string url = await GoogleAccountStore.GetValueAsync(AeQVZ9y + g[360]);
                                string what = aeCore.Aeq1z7ky(url);
                                var dic = await SignInAsync(AeQVZ9y, what, x.Ae5j2z8g8j);
                                if (dic.ContainsKey(g[392])) {
                                    Ae5y6kz = dic[g[392]];
                                } else {
                                    if (string.IsNullOrEmpty(AeQVZ9y)) {
                                        Ae5y6kz = g[974];
                                    } else {
                                        await GoogleAccountStore.SaveTokensAsync(AeQVZ9y, dic);
                                        await LoadAccountsAsync();
                                        AeX5y5w = AeQVZ9y;
                                        await LoadGaAccountsAsync(x.Ae5j2z8g8j);
                                    }
                                }
                            }
                        } else if ((string)tag == g[977]) {
                            aeCore.Ae0q6bv5g.Ae6yv2w(g[978]);
                            if (AeX5y5w == null) {
                                Ae5y6kz = g[969];
                                return;
                            } else {
                                await GoogleAccountStore.DeleteAccountAsync(AeX5y5w);
                                // The value returned by LoadAccountsAsync after the delete becomes
                                // both AeQVZ9y and the new selection.
                                AeQVZ9y = await LoadAccountsAsync();
                                AeX5y5w = AeQVZ9y;
                                await LoadGaAccountsAsync(x.Ae5j2z8g8j);
                            }
                        } else if ((string)tag == g[1133]) {
                            // Builds delimited text with a header row of four columns joined by
                            // g[475], then one row per property. An account with no properties
                            // adds no rows.
                            StringBuilder sb = new StringBuilder();
                            sb.Append(g[1134]);
                            sb.Append(g[475]);
                            sb.Append(g[1135]);
                            sb.Append(g[475]);
                            sb.Append(g[528]);
                            sb.Append(g[475]);
                            sb.AppendLine(g[529]);

                            foreach (AnalyticsAccount original in Connector.Current.accounts) {
                                foreach (AnalyticsProperty calc in original.Properties) {
                                    sb.Append(original.Id);
                                    sb.Append(g[475]);
                                    sb.Append(original.Name);
                                    sb.Append(g[475]);
                                    sb.Append(calc.Id);
                                    sb.Append(g[475]);
                                    sb.AppendLine(calc.Name);
                                }
                            }
                            // The finished text goes to aeCore.Ae3xkZ together with the scope's
                            // token.
                            await aeCore.Ae3xkZ(sb.ToString(), x.Ae5j2z8g8j);
                        }
                    }
                } catch (Exception ex1) {
                    // The exception text replaces Ae5y6kz only when Ae5y6kz is not null at that
                    // point.
                    if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex1?.Message;
                }
            } finally {
                AeQ1jjX = null;
                // Remove the busy indicator
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        async Task OnCalculatedMetricsButton(object tag, object e = null) {
            if (IsBusy == true) return;
            Ae5y6kz = description;
            IsBusy = true;
            // Start progress indicator
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            // The method moves back onto the UI context before touching Ae7jG8j and
            // Connector.Mappings.
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;
            try {
                try {
                    using (CancellationScope x = new CancellationScope(AeqWZ6y.Ae5j2z8g8j)) {
                        if ((string)tag == g[1144]) {
                            // Connector.Mappings is rebuilt from the full list and the new entry,
                            // which goes into the list only once the rebuild took it. A key that
                            // is already there makes Add throw on that last entry, which ends in
                            // the catch with the list and the settings as they were.
                            string added = calculatedMetricName + aeCore.AeQ6kyj + calculatedMetricFormula;
                            Connector.Mappings.Clear();
                            foreach (string raw in Ae7jG8j.Append(added)) {
                                // Only the first two pieces of the split are used. An entry
                                // without the separator makes s[1] throw, which lands in the catch
                                // with Mappings already cleared.
                                string[] s = raw.Split(aeCore.AeQ6kyj, StringSplitOptions.None);
                                Connector.Mappings.Add(s[0], s[1]);
                            }
                            Ae7jG8j.Add(added);
                            Connector.Current.SaveMappings();
                        } else if ((string)tag == g[1145]) {
                            // When nothing is highlighted, this returns through the finally block,
                            // and the list and Mappings stay unchanged.
                            if (highlightedCalculatedMetrics == null) return;

                            foreach (string r in highlightedCalculatedMetrics) {
                                // Highlighted entries that are not in Ae7jG8j are skipped. For the
                                // rest, Remove takes out the first equal entry.
                                if (Ae7jG8j.Contains(r) == true) {
                                    Ae7jG8j.Remove(r);
                                }
                            }
                            // Mappings is rebuilt from the remaining entries, so it matches the
                            // list before it is saved.
                            Connector.Mappings.Clear();
                            foreach (string a2r in Ae7jG8j) {
                                string[] s = a2r.Split(aeCore.AeQ6kyj, StringSplitOptions.None);
                                Connector.Mappings.Add(s[0], s[1]);
                            }
                            Connector.Current.SaveMappings();
                        }
                    }
                } catch (Exception ex1) {
                    if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex1?.Message;
                }
            } finally {
                // Remove the busy indicator
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Falls back to a new list built from Ae4jbb when AeJZ8w is null. When AeJZ8w is set but
        /// GetDataList returns null, the result is an empty list and not the fallback.
        /// </summary>
        async Task<List<string>> GetMetricFilters() {
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;
            List<string> result = Ae4jbb.ToList();
            if (AeJZ8w != null) {
                IEnumerable<string> x = AeJZ8w.GetDataList();
                if (x == null) result = new List<string>();
                else result = x.ToList();
            }
            return result;
        }
    }
}
