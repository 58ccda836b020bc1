/*
 * Backs a Blazor report form with bindable state. Most setters store a value and call
 * OnPropertyChanged. The date and compare inputs also set mode fields and flags unless IsBusy is
 * true. Choosing a sign-in account reloads the Analytics account list through Connector.Current,
 * and LoadGaProperties then reads the accounts cached by that load. RebuildFieldChoices turns
 * Connector.Metadata, plus Connector.Mappings as last loaded (for example by
 * LoadCalculatedMetrics), into the dimension, metric and filter lists. SignInAsync builds an
 * authorization request from GoogleAccountStore and passes it to AuthorizeAsync. HasConfigSetting
 * and GetConfigFlag answer lookups over the lines in Ae8qXVG.
 */
using PririTia;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
namespace PririTia.belveVia 
{
    public partial class GA4Reports : ComponentBase 
    {
        /// <summary>
        /// Turns a chosen account entry into AewjW (shown text) and AeQVZ9y (the account used for
        /// loading). A value starting with '*' asks GoogleAccountStore for the default account, and
        /// any other value is used as is. A null or empty value changes nothing, and any exception
        /// is caught here rather than passed to the caller.
        /// </summary>
        private async Task ApplyLoginAccountValueAsync(string value,CancellationTokenSource cts)
        {
            // Cancellation is checked only once, before any state is touched. A request cancelled
            // after this point still runs up to the cancellation check inside LoadGaAccountsAsync.
            if (cts.IsCancellationRequested) return;                
            try
            {
                if (!String.IsNullOrEmpty(value))
                {
                    AeXJX = null;
                    if (value.StartsWith('*'))
                    {
                        this.AewjW = "* Default Account";
                        // The default account can come back empty, and in that case the reload
                        // below is skipped.
                        this.AeQVZ9y = await GoogleAccountStore.GetDefaultAccountAsync();
                    }
                    else
                    {
                        this.AewjW = value;
                        this.AeQVZ9y = value;
                    }
                    // Guards against an empty account, which would otherwise load nothing useful
                    // while still clearing both lists.
                    if (!String.IsNullOrEmpty(this.AeQVZ9y))
                    {
                        await this.LoadGaAccountsAsync(cts);
                    }
                }
            } catch (Exception ex)
            {
                if (Ae5y6kz != null) Ae5y6kz = "!Exception " + ex?.Message;
            }
        }
        /// <summary>
        /// Reloads the account list for AeQVZ9y. Both lists are cleared first so profiles from a
        /// previous account never remain beside a new account list, even when the load fails or
        /// returns an error; the error is shown in the status. The result is always null.
        /// </summary>
        private async Task<string> LoadGaAccountsAsync(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;

            this.gaAccounts.Clear();
            this.AeY2zv.Clear();
            if (!String.IsNullOrEmpty(this.AeQVZ9y))
            {
                // A null or empty return means success, and only then are the accounts in
                // Connector.Current.accounts read. Any other return is treated as the error text.
                string? err = await Connector.Current.LoadAccounts(this.AeQVZ9y, cts);
                if (String.IsNullOrEmpty(err))
                {
                    foreach (AnalyticsAccount account in Connector.Current.accounts)
                    {

                        // The value is the account Id and the shown text is name plus Id. For
                        // example, Id "123" with name "Shop" gives the text "Shop 123".
                        this.gaAccounts.Add(new(account.Id, account.Name + " " + account.Id));
                    }
                }
                else this.Ae5y6kz = err;
            }
            return null;
        }
        /// <summary>
        /// Raises OnPropertyChanged only when the value really changes, so assigning the same
        /// account again sends no notification.
        /// </summary>
        public string selectedGaAccount
        {
            get
            {
                return Ae5jWx;
            }
            set
            {
                if (Ae5jWx != value)
                {
                    Ae5jWx = value;
                    OnPropertyChanged("selectedGaAccount");
                }
            }
        }

        /// <summary>
        /// Fills AeY2zv from the accounts cached by the last LoadGaAccountsAsync call, so the
        /// accounts must be loaded first. Only the first account whose Id equals Aeqz8zX is used,
        /// and the break stops the scan there. If no Id matches, the list stays empty after the
        /// Clear.
        /// </summary>
        private void LoadGaProperties()
        {
            this.AeY2zv.Clear();

            foreach (AnalyticsAccount reportAccount in Connector.Current.accounts)
            {
                if (reportAccount.Id == Aeqz8zX)
                {
                    foreach (AnalyticsProperty profile in reportAccount.Properties)
                    {
                        // Each property's text follows the same "name Id" pattern as the account
                        // list.
                        this.AeY2zv.Add(new Item(profile.Id, profile.Name + " " + profile.Id));
                    }
                    break;
                }
            }
        }

        public string selectedGaProperty
        {
            get { return Ae9jXV; }
            set
            {
                if (Ae9jXV != value)
                {
                    Ae9jXV = value;
                    this.OnPropertyChanged("selectedGaProperty");
                }
            }
        }
        public string AeYW1b
        {
            get { return AebB2b; }
            set
            {
                if (AebB2b != value)
                {
                    AebB2b = value;
                    this.OnPropertyChanged("AeYW1b");
                }
            }
        }

        /// <summary>
        /// Rebuilds Ae7jG8j from Connector.Mappings as key, separator, value strings, in the
        /// dictionary's key order.
        /// </summary>
        private void LoadCalculatedMetrics()
        {
            // The mappings are reloaded before reading, so the list reflects the current mappings
            // and not a stale copy.
            Connector.Current.LoadMappings();

            this.Ae7jG8j.Clear();
            foreach (string key in Connector.Mappings.Keys)
            {
                // Each entry joins the mapping key and its value with the aeCore.AeQ6kyj
                // separator.
                this.Ae7jG8j.Add(key + aeCore.AeQ6kyj + Connector.Mappings[key]);
            }
        }

        /// <summary>
        /// Unlike the guarded setters, this one and the other array setters notify on every
        /// assignment, even when the same array is assigned again.
        /// </summary>
        public string[] highlightedCalculatedMetrics
        {
            get { return Ae0kv; }
            set
            {
                Ae0kv = value;
                this.OnPropertyChanged("highlightedCalculatedMetrics");
            }
        }
        /// <summary>
        /// AeQW9b, AeQQ6q and AeJKB keep at most two of the three flags true. Setting one to true
        /// while the other two are already true clears one of those two. In this setter AeQQ6q
        /// gives way, and in the other two setters AeQW9b gives way.
        /// </summary>
        public bool AeQW9b
        {
            get { return AeQvq; }
            set
            {
                if (AeQvq != value)
                {
                    AeQvq = value;
                    this.OnPropertyChanged("AeQW9b");
                    if (value)
                    {
                        // The nested assignment sets a flag to false, so it cannot start another
                        // round of clearing.
                        if (AeQQ6q && AeJKB) AeQQ6q = false;
                    }
                }
            }
        }

        public bool AeQQ6q
        {
            get { return AewY; }
            set
            {
                if (AewY != value)
                {
                    AewY = value;
                    this.OnPropertyChanged("AeQQ6q");
                    if (value)
                    {
                        // For example, if AeQW9b and AeJKB are both true, setting AeQQ6q to true
                        // turns AeQW9b off, leaving AeQQ6q and AeJKB on.
                        if (AeQW9b && AeJKB) AeQW9b = false;
                    }
                }
            }
        }

        public bool AeJKB
        {
            get { return AejZb; }
            set
            {
                if (AejZb != value)
                {
                    AejZb = value;
                    this.OnPropertyChanged("AeJKB");
                    if (value)
                    {
                        // When all three would be true, AeQW9b is the one turned off, so AeQQ6q
                        // keeps its state.
                        if (AeQW9b && AeQQ6q) AeQW9b = false;
                    }
                }
            }
        }

        public string selectedDatePreset
        {
            get { return Ae6bG; }
            set
            {
                if (Ae6bG != value)
                {
                    Ae6bG = value;
                    this.OnPropertyChanged("selectedDatePreset");
                }
            }
        }
        /// <summary>
        /// Holds the start-mode value that startDate, startOf and startValue write into. The setter
        /// turns AeQW9b on only when the value changes and IsBusy is false, so writing the same
        /// mode twice does not set the flag again.
        /// </summary>
        public string Ae9y2jY
        {
            get { return AeB8zz; }
            set
            {
                if (AeB8zz != value)
                {
                    AeB8zz = value;
                    this.OnPropertyChanged("Ae9y2jY");
                    if (!IsBusy)
                    {
                        AeQW9b = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the start mode to g[99], and through the Ae9y2jY setter this can switch AeQW9b on.
        /// While IsBusy is true only the date itself is stored.
        /// </summary>
        public DateTime? startDate
        {
            get { return Ae0q0vb; }
            set
            {
                if (Ae0q0vb != value)
                {
                    Ae0q0vb = value;
                    this.OnPropertyChanged("startDate");
                    if (!IsBusy) Ae9y2jY = aeCore.g[99];
                }
            }
        }

        /// <summary>
        /// This setter has no equality check, so each assignment notifies. A null or empty value
        /// still stores and notifies but leaves the start mode unchanged.
        /// </summary>
        public string startOf
        {
            get { return Aek1y; }
            set
            {
                Aek1y = value;
                this.OnPropertyChanged("startOf");
                // Changes the start mode to g[100]. If the mode was already g[100], the Ae9y2jY
                // setter sees no change and AeQW9b is not touched.
                if (!IsBusy && !String.IsNullOrEmpty(value)) Ae9y2jY = aeCore.g[100];
            }
        }

        public string startValue
        {
            get { return AexJV; }
            set
            {
                AexJV = value;
                this.OnPropertyChanged("startValue");
                if (!IsBusy && !String.IsNullOrEmpty(value)) Ae9y2jY = aeCore.g[101];
            }
        }

        /// <summary>
        /// A non-empty duration count or unit switches AeQQ6q on directly, with no mode string in
        /// between. The three-flag rule can then clear AeQW9b.
        /// </summary>
        public string durationCount
        {
            get { return Ae9qzY; }
            set
            {
                Ae9qzY = value;
                this.OnPropertyChanged("durationCount");
                if (!IsBusy && !String.IsNullOrEmpty(value)) AeQQ6q = true;
            }
        }

        public string durationUnit
        {
            get { return Aexx; }
            set
            {
                Aexx = value;
                this.OnPropertyChanged("durationUnit");
                if (!IsBusy && !String.IsNullOrEmpty(value)) AeQQ6q = true;
            }
        }

        /// <summary>
        /// Unlike Ae9y2jY, this setter has no equality check, so any assignment made while IsBusy
        /// is false switches AeJKB on, even when the value is the same.
        /// </summary>
        public string AeWwK
        {
            get { return AeY2vV; }
            set
            {
                AeY2vV = value;
                this.OnPropertyChanged("AeWwK");
                if (!IsBusy) AeJKB = true;
            }
        }

        public DateTime? endDate
        {
            get { return Ae7jZG; }
            set
            {
                Ae7jZG = value;
                this.OnPropertyChanged("endDate");
                // Every end-date assignment goes through AeWwK and so turns AeJKB on, unless
                // IsBusy is true.
                if (!IsBusy) AeWwK = aeCore.g[117];
            }
        }
        public string endOf
        {
            get { return Aew4w; }
            set
            {
                Aew4w = value;
                this.OnPropertyChanged("endOf");
                // An empty or null endOf or endValue is stored but leaves the end mode as it was.
                if (!IsBusy && !String.IsNullOrEmpty(value)) AeWwK = aeCore.g[118];
            }
        }
        public string endValue
        {
            get { return Aek4qb; }
            set
            {
                Aek4qb = value;
                this.OnPropertyChanged("endValue");
                if (!IsBusy && !String.IsNullOrEmpty(value)) AeWwK = aeCore.g[119];
            }
        }

        public bool isLoggingIn
        {
            get { return AeJwQ; }
            set
            {
                if (value != AeJwQ)
                {
                    AeJwQ = value;
                    this.OnPropertyChanged("isLoggingIn");
                }
            }
        }
        /// <summary>
        /// The login-related properties below are private and only notify when the value actually
        /// changes.
        /// </summary>
        private string loginStepOneColor
        {
            get { return Aek9x; }
            set
            {
                if (value != Aek9x)
                {
                    Aek9x = value;
                    this.OnPropertyChanged("loginStepOneColor");
                }
            }
        }
        private string loginUrl
        {
            get { return Ae3x; }
            set
            {
                if (value != Ae3x)
                {
                    Ae3x = value;
                    this.OnPropertyChanged("loginUrl");
                }
            }
        }
        private string loginStepTwoColor
        {
            get { return Aej; }
            set
            {
                if (value != Aej)
                {
                    Aej = value;
                    this.OnPropertyChanged("loginStepTwoColor");
                }
            }
        }
        private string Aebzv
        {
            get { return Ae4vXZ; }
            set
            {
                if (value != Ae4vXZ)
                {
                    Ae4vXZ = value;
                    this.OnPropertyChanged("Aebzv");
                }
            }
        }
        private bool loginUrlEnabled
        {
            get { return AeX2z; }
            set
            {
                if (value != AeX2z)
                {
                    AeX2z = value;
                    this.OnPropertyChanged("loginUrlEnabled");
                }
            }
        }

        private bool referenceNameEnabled
        {
            get { return Ae2jg; }
            set
            {
                if (value != Ae2jg)
                {
                    Ae2jg = value;
                    this.OnPropertyChanged("referenceNameEnabled");
                }
            }
        }

        /// <summary>
        /// Builds a one-entry result keyed by g[392]. Ae5jkZ is shared and cleared on every call,
        /// so a caller holding an earlier result sees it change. isLoggingIn is true only while the
        /// sign-in call runs and is reset on every exit path after the settings check.
        /// </summary>
        private async Task<Dictionary<string, string>> SignInAsync(string accountName, string loginHint, CancellationTokenSource cts)
        {
            // Clearing comes first, so a call that is cancelled, or has a null token, returns an
            // empty dictionary. Such a result has none of the g[392] entries added below.
            Ae5jkZ.Clear();
            if (cts == null || cts.IsCancellationRequested) return Ae5jkZ;
            Dictionary<string, string> settings = GoogleAccountStore.BuildAuthorizationRequest();
            // The request needs both the g[391] and the g[384] settings. If either is missing, the
            // result is the single error entry and AuthorizeAsync is never called.
            if (!settings.ContainsKey(aeCore.g[391]) || !settings.ContainsKey(aeCore.g[384]))
            {
                Ae5jkZ.Add(aeCore.g[392], aeCore.g[980]);
                this.isLoggingIn = false;
                return Ae5jkZ;
            }
            // Drops one leading '*', the same marker ApplyLoginAccountValueAsync uses for the
            // default account.
            if (accountName != null && accountName.StartsWith('*')) accountName = accountName.Substring(1);
            if (!String.IsNullOrEmpty(loginHint))
            {
                // The login hint is URL-encoded in GoogleAccountStore.UrlEncodeMode and appended,
                // after the g[981] text, to the value stored under g[391].
                settings[aeCore.g[391]] = settings[aeCore.g[391]] + aeCore.g[981] + aeCore.UrlEncode(loginHint, GoogleAccountStore.UrlEncodeMode);
            }

            try
            {
                isLoggingIn = true;
                // The same token is passed on, so AuthorizeAsync can react to cancellation.
                await this.AuthorizeAsync(settings, accountName, loginHint, cts);

            }
            catch (Exception e)
            {
                // Clears any entries present before adding the exception entry, so the result
                // holds only that one entry.
                Ae5jkZ.Clear();
                Ae5jkZ.Add(aeCore.g[392], "!Exception " + aeCore.g[982] + aeCore.AeQ6kyj + e?.Message);
            }
            // When nothing was added during authorization, the result gets the g[392] entry set to
            // g[0]. A caller can therefore count on that key after any call that got past the
            // cancellation check.
            if (Ae5jkZ.Count == 0)
            {
                Ae5jkZ.Add(aeCore.g[392], aeCore.g[0]);
            }
            this.isLoggingIn = false;
            return Ae5jkZ;
        }

        /// <summary>
        /// AeQxB, AeV6k, Ae6x6qx and AeKz1y notify on every assignment because they have no
        /// equality check.
        /// </summary>
        public bool AeQxB
        {
            get { return AeqZV; }
            set
            {
                AeqZV = value;
                this.OnPropertyChanged("AeQxB");
            }
        }
        public bool AeV6k
        {
            get { return Ae9xJ; }
            set
            {
                Ae9xJ = value;
                this.OnPropertyChanged("AeV6k");
            }
        }

        public string Ae6x6qx
        {
            get { return Ae8jxY; }
            set
            {
                Ae8jxY = value;
                this.OnPropertyChanged("Ae6x6qx");
            }
        }

        public string AeKz1y
        {
            get { return Ae4xjg; }
            set
            {
                Ae4xjg = value;
                this.OnPropertyChanged("AeKz1y");
            }
        }

        public DateTime compareStartDate
        {
            get { return AeQ6w; }
            set
            {
                AeQ6w = value;
                this.OnPropertyChanged("compareStartDate");
                // The compare start and end settings are tracked separately. Ae6x6qx and AeKz1y
                // each become g[272] when a date is assigned and g[83] when a value is assigned,
                // unless IsBusy is true.
                if (!IsBusy) Ae6x6qx = aeCore.g[272];
            }
        }

        public string compareStartValue
        {
            get { return AeXG; }
            set
            {
                AeXG = value;
                this.OnPropertyChanged("compareStartValue");
                if (!IsBusy) Ae6x6qx = aeCore.g[83];
            }
        }

        public DateTime compareEndDate
        {
            get { return Aev7z; }
            set
            {
                Aev7z = value;
                this.OnPropertyChanged("compareEndDate");
                if (!IsBusy) AeKz1y = aeCore.g[272];
            }
        }

        public string compareEndValue
        {
            get { return AeYq; }
            set
            {
                AeYq = value;
                this.OnPropertyChanged("compareEndValue");
                // The value is written without being checked, so an empty or null compareEndValue
                // still switches the end compare mode to g[83].
                if (!IsBusy) AeKz1y = aeCore.g[83];
            }
        }

        /// <summary>
        /// The display text may carry the Ae4qzvW marker appended by RebuildFieldChoices, so it is removed
        /// before looking up the field. The list offered next depends on the field's type; an
        /// unknown id or null leaves the list untouched.
        /// </summary>
        public string selectedFilterField
        {
            get { return AekW; }
            set
            {
                if (AekW != value)
                {
                    AekW = value;
                    this.OnPropertyChanged("selectedFilterField");

                    if (value != null)
                    {
                        // For example, the text "X" followed by the Ae4qzvW marker becomes "X"
                        // again, so that it matches a key in Connector.Metadata.
                        string fieldId = value.Replace(Ae4qzvW, string.Empty);
                        if (Connector.Metadata.ContainsKey(fieldId))
                        {
                            MetadataField selectedField = Connector.Metadata[fieldId];
                            // Fields of type g[580] get the keys of Ae8b0qg as criteria, and all
                            // other fields get the keys of AeWyy. RebuildFieldChoices also uses
                            // type g[580] to route a field into dimensionChoices.
                            if (selectedField.Type == aeCore.g[580])
                            {
                                this.filterCriteria.Clear();
                                foreach (string key in this.Ae8b0qg.Keys) this.filterCriteria.Add(key);
                            }
                            else
                            {
                                this.filterCriteria.Clear();
                                foreach (string key in this.AeWyy.Keys) this.filterCriteria.Add(key);
                            }
                        }
                    }
                }
            }
        }

        private string AevB { get; set; }

        public string AeK6vG
        {
            get { return AeXyX; }
            set
            {
                AeXyX = value;
                this.OnPropertyChanged("AeK6vG");
            }
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the selected item replaces AeK.
        /// </summary>
        private void OnDimensionSelect(SelectEventArgs<AeqxJZ> args)
        {
            if (args == null) return;
            AeK = args.ItemData;
        }

        public string[] highlightedDimensions { get; set; }

        /// <summary>
        /// A null argument is ignored. Otherwise the selected item replaces AeQ2z.
        /// </summary>
        private void OnMetricSelect(SelectEventArgs<AeqxJZ> args)
        {
            if (args == null) return;
            AeQ2z = args.ItemData;
        }

        /// <summary>
        /// Turning this on or off adds or removes the custom fields from Connector.Mappings by
        /// rebuilding all three field lists. StateHasChanged makes the component render again.
        /// </summary>
        public bool includeCalculatedMetrics
        {
            get { return Ae0x5q; }
            set
            {
                if (Ae0x5q != value)
                {
                    Ae0x5q = value;
                    this.OnPropertyChanged("includeCalculatedMetrics");
                    this.RebuildFieldChoices();
                    this.StateHasChanged();
                }
            }
        }

        public string[] highlightedMetrics { get; set; }

        /// <summary>
        /// Both lists are fetched before AeQ5b2y is cleared, so the old contents stay in place
        /// during the awaits. Afterwards the list holds all dimensions first, then all metrics.
        /// </summary>
        private async Task RebuildSortFieldsAsync()
        {
            List<AeqxJZ> firstItems = await this.GetReportDimensions();
            List<AeqxJZ> secondItems = await this.GetReportMetrics();
            this.AeQ5b2y.Clear();
            foreach (AeqxJZ item in firstItems)
            {
                this.AeQ5b2y.Add(item);
            }
            foreach (AeqxJZ item in secondItems)
            {
                this.AeQ5b2y.Add(item);
            }
        }

        /// <summary>
        /// Splits the expression on '/', '-', '*' and '+'. It returns the Ae4qzvW marker as soon as
        /// one operand is not found in AeKby as a double-quoted entry. For example, "a/b" gives "a"
        /// and "b", and if AeKby contains "\"a\"" but not "\"b\"", the marker is returned.
        /// </summary>
        private string GetCompatibilityWarning(string expression)
        {
            char[] operators = new char[] { '/', '-', '*', '+' };
            string[] parts = expression.Split(operators);
            foreach (string part in parts)
            {
                // When AeKby is null no part is checked, so the result is always null.
                if (AeKby != null && !AeKby.Contains("\"" + part + "\"")) return Ae4qzvW;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the three field lists from Connector.Metadata. The SortedDictionary gives
        /// alphabetical order by key; filterFields receives every field, the other two lists split it by
        /// type.
        /// </summary>
        private void RebuildFieldChoices()
        {
            this.dimensionChoices.Clear();
            this.metricChoices.Clear();
            this.filterFields.Clear();
            SortedDictionary<string, MetadataField> sortedFields = new SortedDictionary<string, MetadataField>();
            foreach (MetadataField item in Connector.Metadata.Values)
            {
                // On a repeated category and name both fields are re-added under composite keys
                // that include ApiName, so each stays distinct, and the plain key is removed.
                if (sortedFields.ContainsKey(item.Category + item.DisplayName))
                {
                    MetadataField existing = sortedFields[item.Category + item.DisplayName];
                    // The composite key is category, name, the g[1138] separator and ApiName. Two
                    // fields that share a category and name but differ in ApiName therefore get
                    // different keys.
                    string existingKey = existing.Category + existing.DisplayName + aeCore.g[1138] + existing.ApiName;
                    if (!sortedFields.ContainsKey(existingKey))
                    {
                        sortedFields.Add(existingKey, existing);
                        sortedFields.Add(item.Category + item.DisplayName + aeCore.g[1138] + item.ApiName, item);
                        // Removing the plain key means the earlier field stays in the dictionary
                        // only under its composite key.
                        sortedFields.Remove(item.Category + item.DisplayName);
                    }
                }
                else
                {
                    sortedFields.Add(item.Category + item.DisplayName, item);
                }
            }
            // Custom calculated fields are added only when includeCalculatedMetrics is on, and a key already present
            // is kept rather than replaced.
            if (includeCalculatedMetrics)
            {
                foreach (string key in Connector.Mappings.Keys)
                {
                    if (!sortedFields.ContainsKey(key))
                    {
                        // A mapping becomes a synthetic field. The mapping key is the name, and
                        // the mapped expression is the ApiName that GetCompatibilityWarning
                        // checks.
                        MetadataField customField = new MetadataField();
                        customField.DisplayName = key;
                        customField.ApiName = Connector.Mappings[key];
                        customField.description = aeCore.g[116];
                        customField.Type = aeCore.g[1139];
                        customField.Category = aeCore.g[1140];
                        // Aevv6j is left null for custom fields.
                        customField.Aevv6j = null;
                        sortedFields.Add(key, customField);
                    }
                }
            }
            // The keys are walked in sorted order, so all three lists come out in the same order.
            foreach (string key in sortedFields.Keys)
            {
                MetadataField item = sortedFields[key];
                // The warning is appended to the display text only, never to the value ApiName.
                string warning = this.GetCompatibilityWarning(item.ApiName);
                if (item.Type == aeCore.g[580])
                {
                    // The value stays the plain ApiName while the text may end with the marker,
                    // which is why selectedFilterField strips the marker before looking the field
                    // up.
                    this.dimensionChoices.Add(new AeqxJZ(item.ApiName, item.DisplayName + warning, item.Category));
                }
                else
                {
                    this.metricChoices.Add(new AeqxJZ(item.ApiName, item.DisplayName + warning, item.Category));
                }
                this.filterFields.Add(new AeqxJZ(item.ApiName, item.DisplayName + warning, item.Category));
            }
        }

        public string calculatedMetricFormula
        {
            get { return Aeq1zK; }
            set
            {
                if (Aeq1zK != value)
                {
                    Aeq1zK = value;
                    this.OnPropertyChanged("calculatedMetricFormula");
                }
            }
        }
        /// <summary>
        /// Every change is appended to calculatedMetricFormula, so setting "a" then "b" makes calculatedMetricFormula end with "ab";
        /// reassigning the same value adds nothing.
        /// </summary>
        public string lookupFieldName
        {
            get { return AeG; }
            set
            {
                if (AeG != value)
                {
                    AeG = value;
                    this.OnPropertyChanged("lookupFieldName");
                    // If calculatedMetricFormula is null, string concatenation treats it as empty,
                    // so the formula becomes just the new value.
                    calculatedMetricFormula += value;
                }
            }
        }

        public string calculatedMetricName
        {
            get { return AeQ2wq; }
            set
            {
                if (AeQ2wq != value)
                {
                    AeQ2wq = value;
                    this.OnPropertyChanged("calculatedMetricName");
                }
            }
        }

        public string[] highlightedMetricFilters
        {
            get { return AeXy; }
            set
            {
                AeXy = value;
                this.OnPropertyChanged("highlightedMetricFilters");
            }
        }

        public string[] highlightedDimensionFilters
        {
            get { return Aexb; }
            set
            {
                Aexb = value;
                this.OnPropertyChanged("highlightedDimensionFilters");
            }
        }

        public string Ae7xqw
        {
            get { return AeJX0g; }
            set
            {
                AeJX0g = value;
                this.OnPropertyChanged("Ae7xqw");
            }
        }

        public string[] highlightedSortRules
        {
            get { return AeQxj; }
            set
            {
                AeQxj = value;
                this.OnPropertyChanged("highlightedSortRules");
            }
        }

        /// <summary>
        /// These output options notify only when the value changes. For a string, comparing by
        /// value means assigning an equal string does not notify again.
        /// </summary>
        public string maxRows
        {
            get { return AexxQ; }
            set
            {
                if (AexxQ != value)
                {
                    AexxQ = value;
                    this.OnPropertyChanged("maxRows");
                }
            }
        }
        public string AeJq
        {
            get { return AeqK; }
            set
            {
                if (AeqK != value)
                {
                    AeqK = value;
                    this.OnPropertyChanged("AeJq");
                }
            }
        }
        public string dateOutputFormat
        {
            get { return AevXy; }
            set
            {
                if (AevXy != value)
                {
                    AevXy = value;
                    this.OnPropertyChanged("dateOutputFormat");
                }
            }
        }
        public string timeMetricUnit
        {
            get { return Aeb5zq; }
            set
            {
                if (Aeb5zq != value)
                {
                    Aeb5zq = value;
                    this.OnPropertyChanged("timeMetricUnit");
                }
            }
        }
        public string annotationsMode
        {
            get { return AeJx1w; }
            set
            {
                if (AeJx1w != value)
                {
                    AeJx1w = value;
                    this.OnPropertyChanged("annotationsMode");
                }
            }
        }
        private string Aeg4gx
        {
            get { return Ae2w6x0j; }
            set
            {
                if (value != Ae2w6x0j)
                {
                    Ae2w6x0j = value;
                    this.OnPropertyChanged("Aeg4gx");
                }
            }
        }
        private string Ae3qQQK
        {
            get { return Ae4gqj; }
            set
            {
                if (value != Ae4gqj)
                {
                    Ae4gqj = value;
                    this.OnPropertyChanged("Ae3qQQK");
                }
            }
        }

        /// <summary>
        /// Lines are matched by the prefix Ae9jJqV + name + "=". The "=" keeps a name from matching
        /// a longer one: name "Max" does not match a line for "MaxRows=". Null or empty lines are
        /// skipped.
        /// </summary>
        internal bool HasConfigSetting(string name)
        {
            foreach (string line in Ae8qXVG)
            {
                if (String.IsNullOrEmpty(line)) continue;
                if (line.StartsWith(Ae9jJqV + name + "=")) return true;
            }
            return false;
        }

        /// <summary>
        /// The first line that matches decides the result, and it is true only if that line ends
        /// with g[98]. A missing setting also gives false, so use HasConfigSetting to tell a
        /// missing setting from one set to false.
        /// </summary>
        internal bool GetConfigFlag(string name)
        {
            foreach (string line in Ae8qXVG)
            {
                if (String.IsNullOrEmpty(line)) continue;
                if (line.StartsWith(Ae9jJqV + name + "="))
                {
                    return line.EndsWith(aeCore.g[98]);
                }
            }
            return false;
        }
 
    }

}
