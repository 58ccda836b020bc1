/*
 * Fills a report form from a list of script lines and writes the form back out as script lines.
 * OnInitialized builds a key from nm.Uri with nm.BaseUri replaced, and when aeCore.OpenPopups
 * holds that key it takes the popup's Values into Ae8qXVG. ApplyScriptChoicesAsync sets Ae8qXVG to
 * the given lines, reads settings through GetConfigSetting, GetConfigSettings, GetConfigFlag and
 * HasConfigSetting into account, report, field, date, comparison, segment and output fields, then
 * clears Ae8qXVG. BuildScriptAsync goes the other way: it rebuilds Ae8qXVG from those fields and
 * returns false with a message in Ae5y6kz when the account, report, metrics or dates are
 * incomplete. The marks and mode keys that ApplyScriptChoicesAsync stores are the ones
 * BuildScriptAsync reads, so the two must change together.
 */
using PririTia;
using PririTia.belveVia;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace PririTia.belveVia
{
    public partial class GA4Reports : ComponentBase
    {
        /// <summary>
        /// Entries are matched by starting with a field id followed by aeCore.g[475], and the text
        /// after that separator is the field's display name. ApplyScriptChoicesAsync refills the
        /// list on each call, and BuildScriptAsync uses it again to turn ids back into codes and
        /// names.
        /// </summary>
        private List<string> customFieldLookup = new List<string>();

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// The alert prompts below set it to false before each dialog and back to true after it.
        /// </summary>
        internal bool IsBusy
        {
            get
            {
                return Ae9qB3b2x;
            }
            set
            {
                Ae9qB3b2x = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised for a null name. With no argument, CallerMemberName supplies the
        /// caller's name, although every call in this class passes the name explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (name != null)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected override void OnInitialized()
        {
            // The key is nm.Uri with nm.BaseUri replaced by aeCore.g[335]. A popup stored under
            // that key hands its Values over as the starting lines in Ae8qXVG. With no match,
            // AeqWZ6y and Ae8qXVG keep whatever they held.
            AejZgV = nm.Uri.Replace(nm.BaseUri, aeCore.g[335]);
            if (aeCore.OpenPopups.ContainsKey(AejZgV))
            {
                AeqWZ6y = aeCore.OpenPopups[AejZgV];
                Ae8qXVG = AeqWZ6y.Values;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Once, after the first render: the form is filled from the popup's saved script, or
            // given the default set-up when there is none.
            if (firstRender) await InitializeFormAsync(true);
        }

        // Parses the script choices for the UI
        private async Task ApplyScriptChoicesAsync(List<string> lines, System.Threading.CancellationTokenSource cts)
        {
            // Cancellation is checked only here, before any state changes. After this point the
            // token is only passed on to LoadGaAccountsAsync and LoadMetadata.
            if (cts.IsCancellationRequested) return;
            // A null list becomes an empty one, so later reads never see null. A non-null list is
            // stored by reference, so the Clear at the end of this method empties the caller's
            // list as well.
            if (lines == null)
                Ae8qXVG = new List<string>();
            else
                Ae8qXVG = lines;
            // BuildScriptAsync writes Aeg4gx back unchanged.
            Aeg4gx = GetConfigSetting(aeCore.g[959]);
            AeQVZ9y = GetConfigSetting(aeCore.g[440]);
            // The account cases are tried in order. A leading '*' means the store's default
            // account is used. Flag aeCore.g[442] makes the value both the login account and the
            // selected account. A value already in Aew2xB is selected. A value whose starred form
            // is in Aew2xB selects that starred entry. Any other value only becomes the login
            // account, and no accounts are loaded. An empty value skips every case.
            if (!string.IsNullOrEmpty(AeQVZ9y))
                if (AeQVZ9y.StartsWith('*'))
                {
                    // this means first account is to be used
                    AeXJX = null;
                    // The backing fields AeXJX and AewjW are written directly here, so unlike the
                    // setter calls in the other branches no PropertyChanged is raised.
                    AewjW = "* Default Account";
                    // AeQVZ9y is replaced by the store's default account before accounts load, so
                    // LoadMetadata later receives that account rather than the starred text.
                    AeQVZ9y = await GoogleAccountStore.GetDefaultAccountAsync();
                    await LoadGaAccountsAsync(cts);
                }
                else if (GetConfigFlag(aeCore.g[442]))
                {
                    AewjW = AeQVZ9y;
                    AeX5y5w = AeQVZ9y;
                    await LoadGaAccountsAsync(cts);
                }
                else if (Aew2xB.Contains(AeQVZ9y))  // if it already exists in list of accounts-properties, it must be an account id
                {
                    // Setting through the property raises PropertyChanged only if the selection
                    // actually changes.
                    AeX5y5w = AeQVZ9y;
                    await LoadGaAccountsAsync(cts);
                }
                else if (Aew2xB.Contains("*" + AeQVZ9y))
                {
                    AeX5y5w = "*" + AeQVZ9y;
                    await LoadGaAccountsAsync(cts);
                }
                else
                {
                    // No list entry matched, so the value is kept as the login account only and
                    // accounts are not loaded.
                    AeXJX = null;
                    AewjW = AeQVZ9y;
                }
            AegZ1x = GetConfigSetting(aeCore.g[444]);
            // The report value is reshaped only when flag aeCore.g[445] is set. Braces become
            // brackets, and the bracketed text is kept in AeYW1b, which BuildScriptAsync turns
            // back into braces. A dotted value is split at its first dot, so "123.456" gives
            // Aeqz8zX "123" and report id "456".
            if (GetConfigFlag(aeCore.g[445]) && (!string.IsNullOrEmpty(AegZ1x)))
            {
                AeYW1b = AegZ1x.Replace('{', '[').Replace('}', ']'); // replace {} with []
                AegZ1x = AeYW1b;
                if (AegZ1x != null && AegZ1x.Contains('.'))
                {
                    Aeqz8zX = AegZ1x.Substring(0, AegZ1x.IndexOf('.'));
                    AegZ1x = AegZ1x.Substring(AegZ1x.IndexOf('.') + 1);
                }
            }
            // Searches every account's properties for the report id. On a hit, the owning account
            // replaces any prefix taken from a dotted value. LoadGaProperties runs before
            // selectedGaProperty is set, so that account's property list is in place first. The
            // inner break only leaves the property loop, and found stops the outer one.
            bool found = false;
            foreach (AnalyticsAccount group in Connector.Current.accounts)
            {
                foreach (AnalyticsProperty report in group.Properties)
                {
                    if (AegZ1x == report.Id)
                    {
                        Aeqz8zX = group.Id;
                        selectedGaAccount = Aeqz8zX;
                        LoadGaProperties();
                        selectedGaProperty = AegZ1x;
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
            // An unknown report id clears both ids, so LoadMetadata receives a null report. AeYW1b
            // keeps its value and still comes first in BuildScriptAsync.
            if (!found)
            {
                AegZ1x = null;
                Aeqz8zX = null;
            }

            // Only a result that starts with '!' reaches Ae5y6kz. Any other non-null text is
            // ignored.
            string err = await Connector.Current.LoadMetadata(AeQVZ9y, AegZ1x, cts);
            if (err != null && err.StartsWith('!')) // if error, show message
            {
                Ae5y6kz = err;
            }

            // Ae5q0j2j keeps its earlier value when the setting is absent or empty.
            // BuildScriptAsync writes it unless it equals aeCore.g[787].
            string cohortsOneYear = GetConfigSetting(aeCore.g[449]);
            if (!string.IsNullOrEmpty(cohortsOneYear))
            {
                Ae5q0j2j = cohortsOneYear;
            }

            // The lookup has to be loaded before the field loops below, which fall back to it for
            // ids missing from Connector.Metadata.
            customFieldLookup = GetConfigSettings(aeCore.g[452]);
            // AeQGB and AeQ5b2y are emptied even when no fields are configured. AeQ5b2y then
            // collects the items from both field groups.
            AeQGB.Clear();
            AeQ5b2y.Clear();

            if (!string.IsNullOrEmpty(GetConfigSetting(aeCore.g[451])))
            {
                // Ids are separated by commas, and empty pieces are dropped, so "a,,b," gives a
                // and b.
                var metricFields = GetConfigSetting(aeCore.g[451]).Split(',', StringSplitOptions.RemoveEmptyEntries);
                var pending = new List<AeqxJZ>();
                foreach (var fld in metricFields)
                {
                    var fieldId = fld;
                    // A key found in Connector.FieldCategories is replaced by its mapped id, and
                    // the user is told. IsBusy is dropped and the component re-rendered so the
                    // alert can show, and both are restored once the dialog closes.
                    if (Connector.FieldCategories.ContainsKey(fld))
                    {
                        fieldId = Connector.FieldCategories[fld];
                        IsBusy = false;
                        StateHasChanged();
                        await DialogService.AlertAsync(aeCore.g[992] + fld + aeCore.g[525] + fieldId, null, null);
                        IsBusy = true;
                        StateHasChanged();
                    }
                    // By default the name is the id and the category is aeCore.g[993]. Metadata
                    // overrides both only for entries whose Type starts with aeCore.g[994]. The
                    // custom lookup is tried only when the id is absent from Metadata; it supplies
                    // the name after the separator and category aeCore.g[995].
                    var item = new AeqxJZ(fieldId, fieldId, aeCore.g[993]);
                    if (Connector.Metadata.ContainsKey(fieldId))
                    {
                        MetadataField metric = Connector.Metadata[fieldId];
                        if (metric.Type.StartsWith(aeCore.g[994]))
                        {
                            item.Name = metric.DisplayName;
                            item.Category = metric.Category;
                        }
                    }
                    else
                        foreach (var s in customFieldLookup)
                            if (s.StartsWith(fieldId + aeCore.g[475])) // it exists in the custom metric/dimension lookup
                            {
                                item.Name = s.Substring(s.IndexOf(aeCore.g[475]) + 1); // name is the remainder
                                item.Category = aeCore.g[995];
                                break;
                            }
                    pending.Add(item);
                }
                // defer adding so that "seen" calcuation from AeqxJZ will be correct
                foreach (var item in pending)
                {
                    // dimensionChoices gains an item only when Contains does not already find an
                    // equal one.
                    AeQGB.Add(item);
                    AeQ5b2y.Add(item);
                    if (!dimensionChoices.Contains(item)) dimensionChoices.Add(item);
                }
            }
            // AeX3zv is cleared whether or not the setting below is present.
            AeX3zv.Clear();
            if (!string.IsNullOrEmpty(GetConfigSetting(aeCore.g[450])))
            {
                bool channelGroupingUsed = false;
                var dimensionFields = GetConfigSetting(aeCore.g[450]).Split(',', StringSplitOptions.RemoveEmptyEntries);
                var pending = new List<AeqxJZ>();
                foreach (var fld in dimensionFields)
                {

                    // Two fixed id substitutions happen first. The FieldCategories test below
                    // checks the original fld, so a category rename of that text overrides them.
                    var fieldId = fld;
                    if (fieldId == aeCore.g[996]) fieldId = aeCore.g[997];  // deal with the "hack" called account
                    if (fieldId == aeCore.g[998]) fieldId = aeCore.g[999];
                    if (Connector.FieldCategories.ContainsKey(fld))
                    {
                        fieldId = Connector.FieldCategories[fld];
                        IsBusy = false;
                        StateHasChanged();
                        await DialogService.AlertAsync(aeCore.g[992] + fld + aeCore.g[525] + fieldId, null, null);
                        IsBusy = true;
                        StateHasChanged();
                    }
                    var item = new AeqxJZ(fieldId, fieldId, aeCore.g[993]);
                    // This Metadata test is the reverse of the one above: here, entries whose Type
                    // starts with aeCore.g[994] keep the default name and category.
                    if (Connector.Metadata.ContainsKey(fieldId))
                    {
                        MetadataField metric = Connector.Metadata[fieldId];
                        if (!metric.Type.StartsWith(aeCore.g[994]))
                        {
                            item.Name = metric.DisplayName;
                            item.Category = metric.Category;
                        }
                    }
                    else if (Connector.Mappings.ContainsValue(fieldId))  // channel grouping
                    {
                        // The name comes from a reverse lookup in Connector.Mappings: it is the
                        // key whose value is this id. Using a mapped id switches
                        // includeCalculatedMetrics on below.
                        item.Name = Connector.Mappings.FirstOrDefault(x => x.Value == fieldId).Key;
                        channelGroupingUsed = true;
                    }
                    else
                        foreach (var s in customFieldLookup) // sequence of operations matter
                            if (s.StartsWith(fieldId + aeCore.g[475])) // it exists in the custom metric/dimension lookup
                            {
                                item.Name = s.Substring(s.IndexOf(aeCore.g[475]) + 1); // name is the remainder
                                break;
                            }
                    pending.Add(item);
                }
                // defer adding so that "seen" calcuation from AeqxJZ will be correct
                foreach (var item in pending)
                {
                    AeX3zv.Add(item);
                    AeQ5b2y.Add(item);
                    if (!metricChoices.Contains(item)) metricChoices.Add(item);
                }
                if (channelGroupingUsed) // channel grouping was used
                { includeCalculatedMetrics = true; }
                // RebuildFieldChoices runs only when this setting is present, after both choice
                // lists have been filled.
                RebuildFieldChoices();
            }
            string activityMetric = GetConfigSetting(aeCore.g[464]); // Activity metric
            if (!string.IsNullOrEmpty(activityMetric))
            {
                // Tab 0 means an activity preset. A preset matches either exactly or in upper case
                // with spaces turned into underscores, so a preset "Last 7 days" matches
                // "LAST_7_DAYS", which is the form BuildScriptAsync writes. With no match,
                // selectedDatePreset stays as it was.
                dateTabIndex = 0;
                foreach (var s in datePresets)

                    if ((activityMetric == s.ToUpper().Replace(' ', '_') || activityMetric == s))
                    {
                        selectedDatePreset = s;  // set the radio button for display purpose
                        break;
                    }
            }
            else
            {
                // Tab 1 means explicit bounds. The start's date, named-start and value settings
                // are read in that order, and each one present overwrites Ae9y2jY, so the last
                // present wins. Ae9y2jY holds the setting key itself, which BuildScriptAsync
                // compares against.
                dateTabIndex = 1;
                if (!string.IsNullOrEmpty(GetConfigSetting(aeCore.g[99])))
                {
                    AeQW9b = true;
                    Ae9y2jY = aeCore.g[99];
                    DateTime dateTime = GetConfigDate(aeCore.g[99]);
                    startDate = dateTime;
                }
                if (!string.IsNullOrEmpty(GetConfigSetting(aeCore.g[100])))
                {
                    AeQW9b = true;
                    Ae9y2jY = aeCore.g[100];
                    var dateRange = GetConfigSetting(aeCore.g[100]);
                    // A named start outside startOfOptions still marks the start as set but leaves
                    // startOf unchanged.
                    if (startOfOptions.Contains(dateRange))
                        startOf = dateRange;
                }
                string dateValue = GetConfigSetting(aeCore.g[101]);
                // aeCore.g[102] is a fallback for the value. Either way, the mode is recorded as
                // aeCore.g[101].
                if (string.IsNullOrEmpty(dateValue)) dateValue = GetConfigSetting(aeCore.g[102]);
                if (!string.IsNullOrEmpty(dateValue))
                {
                    AeQW9b = true;
                    Ae9y2jY = aeCore.g[101];
                    startValue = dateValue;
                }
                // The duration count is kept as text, and its unit is accepted only if it is one
                // of durationUnits.
                if (!string.IsNullOrEmpty(GetConfigSetting(aeCore.g[124])))
                {
                    AeQQ6q = true;
                    durationCount = GetConfigSetting(aeCore.g[124]);
                    var compareRange = GetConfigSetting(aeCore.g[125]);
                    if (durationUnits.Contains(compareRange))
                        durationUnit = compareRange;
                }
                // The end bounds follow the same pattern and order as the start, using AeJKB and
                // AeWwK.
                if (!string.IsNullOrEmpty(GetConfigSetting(aeCore.g[117])))
                {
                    AeJKB = true;
                    AeWwK = aeCore.g[117];
                    DateTime dateTime = GetConfigDate(aeCore.g[117]);
                    endDate = dateTime;
                }
                if (!string.IsNullOrEmpty(GetConfigSetting(aeCore.g[118])))
                {
                    AeJKB = true;
                    AeWwK = aeCore.g[118];
                    var dateRange2 = GetConfigSetting(aeCore.g[118]);
                    if (endOfOptions.Contains(dateRange2))
                        endOf = dateRange2;
                }
                string dateValue2 = GetConfigSetting(aeCore.g[119]);
                if (string.IsNullOrEmpty(dateValue2)) dateValue2 = GetConfigSetting(aeCore.g[120]);
                if (!string.IsNullOrEmpty(dateValue2))
                {
                    AeJKB = true;
                    AeWwK = aeCore.g[119];
                    endValue = dateValue2;
                }
            }
            // The three comparison settings exclude each other and the first one present wins.
            // Each maps to the Aeb8kb value that BuildScriptAsync tests. Here AeQxB and AeV6k are
            // only ever set to true, never reset.
            if (HasConfigSetting(aeCore.g[499]))
            {
                Aeb8kb = aeCore.g[465];
                if (HasConfigSetting(aeCore.g[502]))
                {
                    AeQxB = true;
                }
                if (HasConfigSetting(aeCore.g[503]))
                {
                    AeV6k = true;
                }
            }
            else if (HasConfigSetting(aeCore.g[500]))
            {
                Aeb8kb = aeCore.g[466];
                if (HasConfigSetting(aeCore.g[502]))
                {
                    AeQxB = true;
                }
                if (HasConfigSetting(aeCore.g[503]))
                {
                    AeV6k = true;
                }
            }
            else if (HasConfigSetting(aeCore.g[501]))
            {
                Aeb8kb = aeCore.g[1000];
                if (HasConfigSetting(aeCore.g[502]))
                {
                    AeQxB = true;
                }
                if (HasConfigSetting(aeCore.g[503]))
                {
                    AeV6k = true;
                }
                // For each comparison bound, the value setting is read after the date setting, so
                // it wins when both exist. Ae6x6qx and AeKz1y record which kind was used, with
                // aeCore.g[272] or aeCore.g[83].
                if (HasConfigSetting(aeCore.g[505]))
                {
                    Ae6x6qx = aeCore.g[272];
                    compareStartDate = GetConfigDate(aeCore.g[505]);
                }
                if (HasConfigSetting(aeCore.g[506]))
                {
                    Ae6x6qx = aeCore.g[83];
                    compareStartValue = GetConfigSetting(aeCore.g[506]);
                }
                if (HasConfigSetting(aeCore.g[507]))
                {
                    AeKz1y = aeCore.g[272];
                    compareEndDate = GetConfigDate(aeCore.g[507]);
                }
                if (HasConfigSetting(aeCore.g[508]))
                {
                    AeKz1y = aeCore.g[83];
                    compareEndValue = GetConfigSetting(aeCore.g[508]);
                }
            }

            // Field ids are renamed wherever the key is followed by a space. A line starting with
            // AND gets a "» " prefix, and a line already in AejbV gets " †" appended until it is
            // unique, so a third identical line ends in " † †". AejbV is not cleared here, so
            // lines join its existing contents, and BuildScriptAsync strips both marks.
            var segmentIncludes = GetConfigSettings(aeCore.g[456]);
            foreach (var s1 in segmentIncludes)
            {
                var s = s1;
                foreach (string key in Connector.FieldCategories.Keys)
                {
                    if (s.Contains(key + " "))
                    {
                        s = s.Replace(key + " ", Connector.FieldCategories[key] + " ");
                        IsBusy = false;
                        StateHasChanged();
                        await DialogService.AlertAsync(aeCore.g[1001] + key + aeCore.g[525] + Connector.FieldCategories[key], null, null);
                        IsBusy = true;
                        StateHasChanged();
                    }
                }
                if (s.StartsWith(AND))  // comment
                    s = "» " + s;
                while (AejbV.Contains(s))
                    s += " †";
                AejbV.Add(s);
            }

            // Applies the same renaming and marks as above, into Ae4jbb.
            var cohortSegments = GetConfigSettings(aeCore.g[457]);
            foreach (var s1 in cohortSegments)
            {
                var s = s1;
                foreach (string key in Connector.FieldCategories.Keys)
                {
                    if (s.Contains(key + " "))
                    {
                        s = s.Replace(key + " ", Connector.FieldCategories[key] + " ");
                        IsBusy = false;
                        StateHasChanged();
                        await DialogService.AlertAsync(aeCore.g[1001] + key + aeCore.g[525] + Connector.FieldCategories[key], null, null);
                        IsBusy = true;
                        StateHasChanged();
                    }
                }
                if (s.StartsWith(AND))  // comment
                    s = "» " + s;
                while (Ae4jbb.Contains(s))
                    s += " †";
                Ae4jbb.Add(s);
            }
            // Ae7xqw is renamed the same way. When it is non-empty, BuildScriptAsync writes it in
            // place of both segment lists.
            Ae7xqw = GetConfigSetting(aeCore.g[284]);
            if (!string.IsNullOrEmpty(Ae7xqw))
                foreach (var key in Connector.FieldCategories.Keys)
                {
                    if (Ae7xqw.Contains(key + " "))
                    {
                        Ae7xqw = Ae7xqw.Replace(key + " ", Connector.FieldCategories[key] + " ");
                        IsBusy = false;
                        StateHasChanged();
                        await DialogService.AlertAsync(aeCore.g[1001] + key + aeCore.g[525] + Connector.FieldCategories[key], null, null);
                        IsBusy = true;
                        StateHasChanged();
                    }
                }
            // Filter lines are renamed, with the aeCore.g[1002] alert text, but get no marks, so
            // duplicate lines stay duplicated in AevZY.
            var filterOut = GetConfigSettings(aeCore.g[458]);
            foreach (var s1 in filterOut)
            {
                var s = s1;
                foreach (string key in Connector.FieldCategories.Keys)
                {
                    if (s.Contains(key + " "))
                    {
                        s = s.Replace(key + " ", Connector.FieldCategories[key] + " ");
                        IsBusy = false;
                        StateHasChanged();
                        await DialogService.AlertAsync(aeCore.g[1002] + key + aeCore.g[525] + Connector.FieldCategories[key], null, null);
                        IsBusy = true;
                        StateHasChanged();
                    }
                }
                AevZY.Add(s);
            }
            // maxRows is kept as text. Each of the three flags only sets its option to one fixed
            // value, and an absent flag leaves the earlier value.
            maxRows = GetConfigSetting(aeCore.g[460]);
            if (GetConfigFlag(aeCore.g[461])) dateOutputFormat = aeCore.g[1003];
            if (GetConfigFlag(aeCore.g[462])) timeMetricUnit = aeCore.g[126];
            if (GetConfigFlag(aeCore.g[463])) annotationsMode = aeCore.g[1004];
            // Ae8qXVG is emptied once everything has been read. After this the choices exist only
            // as form fields until BuildScriptAsync regenerates the lines.
            Ae8qXVG.Clear();
        }


        private async Task<bool> BuildScriptAsync()
        {
            // A new list is created instead of clearing the old one, so a list passed earlier to
            // ApplyScriptChoicesAsync is left alone. On any false return, the lines added so far
            // stay in Ae8qXVG and Ae5y6kz holds the message.
            Ae8qXVG = new List<string>();
            if (!string.IsNullOrEmpty(Aeg4gx))
            {
                Ae8qXVG.Add(aeCore.g[1005] + Aeg4gx);
                Ae8qXVG.Add(aeCore.g[964] + Aeg4gx);
            }
            else
                Ae8qXVG.Add(aeCore.g[1006]);
            // Select Account or Accounts to Query:
            if (!string.IsNullOrEmpty(loginAccountValue))
            {
                // loginAccountValue takes priority and adds an extra aeCore.g[967] line. AeQVZ9y
                // on its own adds a single line. Having neither is an error.
                Ae8qXVG.Add(aeCore.g[967]);
                Ae8qXVG.Add(aeCore.g[968] + loginAccountValue);
            }
            else if (!string.IsNullOrEmpty(AeQVZ9y))
                Ae8qXVG.Add(aeCore.g[968]+ AeQVZ9y);
            else
            {
                Ae5y6kz = aeCore.g[969];
                return false;
            }
            // report specification to run
            if (!string.IsNullOrEmpty(AeYW1b))
            {
                Ae8qXVG.Add(aeCore.g[1007]);
                // Reverses the brace-to-bracket change made in ApplyScriptChoicesAsync, so the
                // report value is written in its given form.
                string value = AeYW1b.Replace('[', '{').Replace(']', '}');
                Ae8qXVG.Add(aeCore.g[1008] + value);
            }
            else if (!string.IsNullOrEmpty(AegZ1x))
                Ae8qXVG.Add(aeCore.g[1008] + AegZ1x);
            else
            {
                Ae5y6kz = aeCore.g[1009];
                return false;
            }
            if (Ae5q0j2j != aeCore.g[787])
            {
                Ae8qXVG.Add(aeCore.g[1010] + Ae5q0j2j);
            }
            // dimensions selection
            var sbD = new StringBuilder();
            var dimensions = new List<AeqxJZ>();
            // Each dimension is written two ways: a per-field line with code and name, and a
            // joined list of codes separated by aeCore.g[475]. Metadata supplies ApiName and
            // DisplayName. Otherwise the custom lookup entry is split at the separator. Otherwise
            // the bare id goes into the joined list only. An id with ApiName "a" plus an unknown
            // id "B" give the list a, separator, B and one per-field line. An empty dimension list
            // is allowed.
            dimensions = await GetReportDimensions();
            foreach (var item in dimensions)
            {
                bool found = false;
                if (Connector.Metadata.ContainsKey(item.Id))
                {
                    found = true;
                    var metric = Connector.Metadata[item.Id];
                    if (sbD.Length > 0) sbD.Append(aeCore.g[475]);
                    sbD.Append(metric.ApiName);
                    Ae8qXVG.Add(aeCore.g[1011] + metric.ApiName + aeCore.g[475] + metric.DisplayName);
                }
                else
                    foreach (var s in customFieldLookup)

                        if (s.StartsWith(item.Id + aeCore.g[475])) // it exists in the custom metric/dimension lookup
                        {
                            found = true;
                            // separate out the code and the name
                            var code = s.Substring(0, s.IndexOf(aeCore.g[475]));
                            var name = s.Substring(s.IndexOf(aeCore.g[475]) + 1);
                            if (sbD.Length > 0) sbD.Append(aeCore.g[475]);
                            sbD.Append(code);
                            Ae8qXVG.Add(aeCore.g[1011] + code + aeCore.g[475] + name);
                            break;
                        }


                if (!found)
                {
                    if (sbD.Length > 0) sbD.Append(aeCore.g[475]);
                    sbD.Append(item.Id);
                }
            }
            if (sbD.Length > 0)
            {
                Ae8qXVG.Add(aeCore.g[1012] + sbD.ToString());
            }
            // metrics selection              
            var sbM = new StringBuilder();
            var metrics = new List<AeqxJZ>();
            // Metrics use the same three sources, plus Connector.Mappings. A mapped id gets a
            // per-field line with item.Name but leaves found false, so its raw id still goes into
            // the joined list.
            metrics = await GetReportMetrics();
            foreach (var item in metrics)
            {
                bool found = false;
                if (Connector.Metadata.ContainsKey(item.Id))
                {
                    found = true;
                    var metric = Connector.Metadata[item.Id];
                    if (sbM.Length > 0) sbM.Append(aeCore.g[475]);
                    sbM.Append(metric.ApiName);
                    Ae8qXVG.Add(aeCore.g[1011] + metric.ApiName + aeCore.g[475] + metric.DisplayName);
                }
                else if (Connector.Mappings.ContainsValue(item.Id)) // Channel Grouping
                    Ae8qXVG.Add(aeCore.g[1011] + item.Id + aeCore.g[475] + item.Name);
                else
                    foreach (var s in customFieldLookup)
                        if (s.StartsWith(item.Id + aeCore.g[475])) // it exists in the custom metric/dimension lookup
                        {
                            found = true;
                            // separate out the code and the name
                            var code = s.Substring(0, s.IndexOf(aeCore.g[475]));
                            var name = s.Substring(s.IndexOf(aeCore.g[475]) + 1);
                            if (sbM.Length > 0) sbM.Append(aeCore.g[475]);
                            sbM.Append(code);
                            Ae8qXVG.Add(aeCore.g[1011] + code + aeCore.g[475] + name);
                            break;
                        }

                if (!found)
                {
                    if (sbM.Length > 0) sbM.Append(aeCore.g[475]);
                    sbM.Append(item.Id);
                }
            }
            if (sbM.Length > 0)
            {
                Ae8qXVG.Add(aeCore.g[1013] + sbM.ToString());
            }
            else
            {
                // At least one metric is required; an empty list stops here.
                Ae5y6kz = aeCore.g[1014];
                return false;
            }
            int jCalendarCount = 0; // make sure at least 2 calendar dates are present
            // A preset counts as both bounds at once. Otherwise the start, the duration and the
            // end each add one: a start date plus a duration gives 2 and passes, while an end
            // alone gives 1 and fails. A bound in date mode with no date set adds nothing.
            if (dateTabIndex == 0)
            {
                var activityMetric = selectedDatePreset;
                Ae8qXVG.Add(aeCore.g[1015] + activityMetric.ToUpper().Replace(' ', '_'));
                jCalendarCount = 2;
            }
            else
            {
                // Ae9y2jY chooses which start line is written, using the same keys that
                // ApplyScriptChoicesAsync stored.
                if (AeQW9b)
                    if (Ae9y2jY == aeCore.g[99] && startDate is DateTime)
                    {
                        Ae8qXVG.Add(aeCore.g[1016] + startDate.Value.ToString("yyyy-MM-dd"));
                        jCalendarCount++;
                    }
                    else if (Ae9y2jY == aeCore.g[100])
                    {
                        Ae8qXVG.Add(aeCore.g[1017] + startOf);
                        jCalendarCount++;
                    }
                    else if (Ae9y2jY == aeCore.g[101])
                    {
                        Ae8qXVG.Add(aeCore.g[1018] + startValue);
                        jCalendarCount++;
                    }
                if (AeQQ6q)
                {
                    Ae8qXVG.Add(aeCore.g[1019] + durationCount);
                    Ae8qXVG.Add(aeCore.g[1020] + durationUnit);
                    jCalendarCount++;
                }
                if (AeJKB)
                    if (AeWwK == aeCore.g[117] && endDate is DateTime)
                    {
                        Ae8qXVG.Add(aeCore.g[1021] + endDate.Value.ToString("yyyy-MM-dd"));
                        jCalendarCount++;
                    }
                    else if (AeWwK == aeCore.g[118])
                    {
                        Ae8qXVG.Add(aeCore.g[1022] + endOf);
                        jCalendarCount++;
                    }
                    else if (AeWwK == aeCore.g[119])
                    {
                        Ae8qXVG.Add(aeCore.g[1023] + endValue);
                        jCalendarCount++;
                    }
            }
            if (jCalendarCount < 2)
            {
                Ae5y6kz = aeCore.g[1024];
                return false;
            }
            // sampling, including comparisons
            if (Aeb8kb != aeCore.g[1025])
            {
                // The lines for AeQxB and AeV6k are written only when Aeb8kb differs from
                // aeCore.g[1025].
                if (Aeb8kb == aeCore.g[465]) Ae8qXVG.Add(aeCore.g[1026]);
                else if (Aeb8kb == aeCore.g[466]) Ae8qXVG.Add(aeCore.g[1027]);
                else if (Aeb8kb == aeCore.g[1000])
                {
                    Ae8qXVG.Add(aeCore.g[1028]);
                    // Comparison bounds are written as yyyy-MM-dd for dates or as raw text for
                    // values. A bound with no mode set writes nothing.
                    if (Ae6x6qx == aeCore.g[272]) Ae8qXVG.Add(aeCore.g[1029] + compareStartDate.ToString("yyyy-MM-dd"));
                    else if (Ae6x6qx == aeCore.g[83]) Ae8qXVG.Add(aeCore.g[1030] + compareStartValue);
                    if (AeKz1y == aeCore.g[272]) Ae8qXVG.Add(aeCore.g[1031] + compareEndDate.ToString("yyyy-MM-dd"));
                    else if (AeKz1y == aeCore.g[83]) Ae8qXVG.Add(aeCore.g[1032] + compareEndValue);
                }
                if (AeQxB) Ae8qXVG.Add(aeCore.g[1033]);
                if (AeV6k) Ae8qXVG.Add(aeCore.g[1034]);
            }
            // A non-empty Ae7xqw replaces both segment lists completely. Segment lines have their
            // » and † marks replaced by aeCore.g[116] before output.
            if (!string.IsNullOrEmpty(Ae7xqw))
            {
                string relatedMetric = Ae7xqw;
                Ae8qXVG.Add(aeCore.g[808] + relatedMetric);
            }
            else
            {
                var segments = new List<string>(); // mdrip segment
                segments = await GetDimensionFilters();
                foreach (var s in segments)
                    Ae8qXVG.Add(aeCore.g[1035] + s.Replace("» ", aeCore.g[116]).Replace(" †", aeCore.g[116]));
                var cohortSegments = new List<string>(); // cohort segment
                cohortSegments = await GetMetricFilters();
                foreach (var s in cohortSegments)
                    Ae8qXVG.Add(aeCore.g[1036] + s.Replace("» ", aeCore.g[116]).Replace(" †", aeCore.g[116]));
            }
            var filterMetrics = new List<string>(); // Filter Metric
            filterMetrics = await GetSortRules();
            foreach (var s in filterMetrics)
                Ae8qXVG.Add(aeCore.g[1037] + s);
            // maxRows is left out when it is empty or equal to aeCore.g[258]. Each format option
            // adds its line only when it differs from the value it is compared with.
            if (!string.IsNullOrEmpty(maxRows) && maxRows != aeCore.g[258]) Ae8qXVG.Add(aeCore.g[1038] + maxRows);
            if (dateOutputFormat != aeCore.g[1039])
                Ae8qXVG.Add(aeCore.g[1040]);
            if (timeMetricUnit != aeCore.g[1041])
                Ae8qXVG.Add(aeCore.g[1042]);
            if (annotationsMode != aeCore.g[1043])
                Ae8qXVG.Add(aeCore.g[1044]);
            // Every successful script ends with this fixed closing line.
            Ae8qXVG.Add(aeCore.g[1045]);
            return true;
        }

        /// <summary>
        /// Compares Ae5y6kz with description and with the waiting text to pick one of three
        /// aeCore.g entries. Any other message gets the third.
        /// </summary>
        public string statusStyle
        {
            get
            {
                if (Ae5y6kz == description)
                    return aeCore.g[647];
                else if (Ae5y6kz == "...WAITING FOR MAIN WINDOW ACTION...")
                    return aeCore.g[648];
                else
                    return aeCore.g[649];
            }
        }

        /// <summary>
        /// Aew2xB is refilled with every entry as returned, keeping any leading '*', which is why
        /// ApplyScriptChoicesAsync also tests the starred form. The result is the first entry
        /// without its '*', or null when the store is empty.
        /// </summary>
        private async Task<string> LoadAccountsAsync()
        {
            Aew2xB.Clear();
            var accounts = await GoogleAccountStore.GetAccountsAsync();
            foreach (var account in accounts)
            {
                Aew2xB.Add(account);
            }
            if (accounts.Count > 0)
            {
                if (accounts[0].StartsWith('*')) // * indicates title
                {
                    return accounts[0].Substring(1);
                }
                else
                    return accounts[0];
            }
            return null; // no account found
        }
        /// <summary>
        /// Raises PropertyChanged only on an actual change. Code that writes AeXJX directly skips
        /// the notification.
        /// </summary>
        public string AeX5y5w
        {
            get
            {
                return AeXJX;
            }
            set
            {
                if (AeXJX != value)
                {
                    AeXJX = value;
                    OnPropertyChanged("AeX5y5w");
                }
            }
        }
        
        /// <summary>
        /// Acts only for a linked account. AewjW is set directly, then LoadAccountsAsync runs
        /// through Task.Run and is awaited. Its returned first account is discarded, and one change
        /// notification named aeCore.g[617] follows.
        /// </summary>
        private async Task OnAccountSelectedAsync(Syncfusion.Blazor.DropDowns.SelectEventArgs<string> args)
        {
            if (await GoogleAccountStore.IsLinkedAsync(args.ItemData))
            {
                AewjW = args.ItemData;
                var t = Task.Run(() =>
                {
                    return LoadAccountsAsync();
                });
                await t;
                OnPropertyChanged(aeCore.g[617]);
            }
        }

        /// <summary>
        /// Backed by AewjW, which BuildScriptAsync uses in preference to AeQVZ9y as the account to
        /// query.
        /// </summary>
        public string loginAccountValue
        {
            get
            {
                return AewjW;
            }
            set
            {
                if (AewjW != value)
                {
                    AewjW = value;
                    OnPropertyChanged("loginAccountValue");
                }
            }
        }
    }
}
