using Microsoft.AspNetCore.Components;
using System.Collections.ObjectModel;

namespace PririTia.belveVia
{
    public partial class GA4Reports : ComponentBase
    {
        /// <summary>
        /// The chosen metrics: the list box's items once it is rendered, else a copy of AeX3zv. A
        /// null data list gives an empty list, not the copy.
        /// </summary>
        private async Task<List<AeqxJZ>> GetReportMetrics()
        {
            if (!aeCore.IsOnUiContext) await aeCore.UiContext;
            var reports = new List<AeqxJZ>(AeX3zv);
            if (Ae5jXb != null)
            {
                {
                    IEnumerable<AeqxJZ> dataList = Ae5jXb.GetDataList();
                    if (dataList == null) reports = new List<AeqxJZ>();
                    else reports = dataList.ToList();
                    dataList = null;
                }
            }
            return reports;
        }

        /// <summary>
        /// This handler never sets IsBusy, yet its finally clears it and re-renders, even when the
        /// account change fails.
        /// </summary>
        private async Task OnLoginAccountValueChanged(string args)
        {
            try
            {
                using (CancellationScope scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                {
                    string query = args;
                    await ApplyLoginAccountValueAsync(query, scope.Ae5j2z8g8j);
                    query = null;
                }
            }
            catch (Exception ex)
            {
                if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message;
            }
            finally
            {
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        private async Task InitializeFormAsync(bool showBusy = false)
        {
            // With showBusy false nothing loads at all; only a call with true runs the setup.
            if (!showBusy) return;
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                using (CancellationScope scope = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
                {
                    expandedIndices = new int[1];
                    await LoadAccountsAsync();

                    // Mappings load only while none are held, so later calls keep the first set.
                    if (Connector.Mappings.Count == 0)
                    {
                        {
                            Connector.Current.LoadMappings();
                        }
                    }

                    // Script choices win. The first login account is used only when there are
                    // none.
                    if (Ae8qXVG.Count > 0)
                    {
                        await ApplyScriptChoicesAsync(Ae8qXVG, scope.Ae5j2z8g8j);
                        await CheckCompatibilityAsync(scope.Ae5j2z8g8j);
                    }
                    else if (Aew2xB.Count > 0)
                    {
                        AeX5y5w = Aew2xB[0];
                        AeQVZ9y = AeX5y5w;
                        // AeX5y5w keeps a leading '*' and AeQVZ9y drops one, so "*abc" gives
                        // "abc".
                        if (AeQVZ9y.StartsWith('*')) AeQVZ9y = AeQVZ9y.Substring(1);
                        await LoadGaAccountsAsync(scope.Ae5j2z8g8j);

                        if (gaAccounts.Count > 0)
                        {
                            Aeqz8zX = gaAccounts[0]?.Key;
                            selectedGaAccount = Aeqz8zX;
                            LoadGaProperties();
                            if (AeY2zv.Count > 0)
                            {
                                AegZ1x = AeY2zv[0]?.Key;
                                selectedGaProperty = AegZ1x;
                            }
                        }

                        string response;
                        {
                            // With no GA account or property, AegZ1x keeps its earlier value,
                            // which may be null, and is still sent.
                            response = await Connector.Current.LoadMetadata(AeQVZ9y, AegZ1x, scope.Ae5j2z8g8j);
                        }
                        string result;
                        result = response;
                        response = null;
                        if (result != null && result.StartsWith('!')) { Ae5y6kz=result; }
                        RebuildFieldChoices();
                        result = null;
                    }
                    LoadCalculatedMetrics();
                }
            }
            catch (Exception ex)
            {
                if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message;
            }
            finally
            {
                if (!aeCore.IsOnUiContext) await aeCore.UiContext;
                IsBusy = false;
                StateHasChanged();
            }
        }
    }
}
