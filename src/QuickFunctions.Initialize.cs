/*
 * Builds a component's column pickers and keeps them in step with a switch between bare header
 * names and letter-plus-name references such as "L (Price)". OnInitializedAsync fills the AeVX9v
 * items and AebXb, then rebuilds and applies the functions. PivotByNameChanged rebuilds AeJjZ,
 * Ae0x9kj and Ae1q0gy in the chosen form and carries the current selections AeVy and Ae9qq8v
 * across. PivotCellValueSelected finds the column Ae9qq8v names in either form before rebuilding
 * and reapplying. Both handlers share the IsBusy flag, so only one runs at a time.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Win32;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using static PririTia.aeCore;

namespace PririTia;

public partial class QuickFunctions : ComponentBase
{
    protected override async Task OnInitializedAsync()
    {
        if (IsOnUiContext == false) await UiContext; // get SynchronizationContext

        // bind controls to data
        if (AeVX9v != null)
        {
            var fieldNames = AeVX9v.GetDataList();
            // Removing the items the control already lists means a repeated initialization does
            // not duplicate entries.
            if (fieldNames != null) await AeVX9v.RemoveItemAsync(fieldNames);
            var col1info = new List<string>();
            for (int i1 = 0; i1 < AexJk.Count; i1++)
            {
                // When Aeqzgz equals g[790] the raw header is listed; otherwise IndexToLetters(i1)
                // is joined to the header in parentheses.
                if (Aeqzgz == g[790]) col1info.Add(AexJk[i1]);
                else col1info.Add($"{aeCore.IndexToLetters(i1)} ({AexJk[i1]})");
            }
            // The "ZZZ (LastColumn)" entry is only added when Aeqzgz equals g[793].
            if (Aeqzgz == aeCore.g[793]) col1info.Add("ZZZ (LastColumn)");

            await AeVX9v.AddItemsAsync(col1info);
            var dir_demoHTML = await ReadArrangeColumnsAsync();

            if (dir_demoHTML != null)
            {
                AebXb.Clear();
                foreach (var dir in dir_demoHTML)
                {
                    AebXb.Add(dir);
                }
            }
        }

        // Ae5j2z8g8j from the scope goes to the last two calls, and the scope is disposed only
        // after all three awaited steps finish.
        using (var aeSQL = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
        {
            await BuildLayoutFunctionAsync();
            await ApplyAllFunctionsAsync(aeSQL.Ae5j2z8g8j);
            await AeqWZ6y.Aeq4z1z7b.AeJWW(aeSQL.Ae5j2z8g8j);
        }
    }

    async Task PivotByNameChanged(ChangeEventArgs args)
    {
        // A call that arrives while IsBusy is set is dropped, not queued.
        if (IsBusy || args == null) return;

        Ae5y6kz = description;
        IsBusy = true;

        await InvokeAsync(StateHasChanged); // Update UI

        await Task.Delay(50);

        try
        {
            // A non-bool Value throws here, and the catch below writes the message into Ae5y6kz.
            AeqVj = (bool)args.Value;

            using (var aeSQL = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
            {
                var aeSelectedColumns = new List<string>();
                var aeAllColumns = new List<string>();
                var aeColumnRefs = new List<string>();

                var aeSel3 = Ae9qq8v;
                var aeSel2 = AeVy;
                var aeColumnNames = AeQ4zZ3y.Headers;

                // The branch is chosen by Aeq7wY, not by the AeqVj value just set. In this branch
                // AeVy must not be null, because only Ae9qq8v is null-checked.
                if (Aeq7wY)
                {
                    aeAllColumns.Add(Ae6qjQX);
                    for (int aeIndex = 0; aeIndex < aeColumnNames.Count; aeIndex++)
                    {
                        aeAllColumns.Add(aeColumnNames[aeIndex]);
                        // The trailing space in the prefix keeps letters "A" from matching "AB
                        // (Cost)".
                        if (aeSel2.StartsWith($"{aeCore.IndexToLetters(aeIndex)} ")) aeSel2 = aeColumnNames[aeIndex];
                        aeColumnRefs.Add(aeColumnNames[aeIndex]);
                        if (aeSel3 != null && aeSel3.StartsWith($"{aeCore.IndexToLetters(aeIndex)} ")) aeSel3 = aeColumnNames[aeIndex];
                    }

                    var cols = await ReadPivotKeepColumnsAsync();
                    // Kept columns that match no header are dropped, and break keeps only the
                    // first match.
                    foreach (var col in cols)
                    {
                        for (int aeIndex = 0; aeIndex < aeColumnNames.Count; aeIndex++)
                        {
                            if (col.StartsWith($"{aeCore.IndexToLetters(aeIndex)} "))
                            {
                                aeSelectedColumns.Add(aeColumnNames[aeIndex]);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    aeAllColumns.Add(Ae6qjQX);
                    for (int aeIndex = 0; aeIndex < aeColumnNames.Count; aeIndex++)
                    {
                        var aeStringRef = $"{aeCore.IndexToLetters(aeIndex)} ({aeColumnNames[aeIndex]})";
                        aeAllColumns.Add(aeStringRef);
                        // Selections are matched by exact bare name, so a value already in letter
                        // form stays unchanged.
                        if (aeSel2 == aeColumnNames[aeIndex]) aeSel2 = aeStringRef;
                        aeColumnRefs.Add(aeStringRef);
                        if (aeSel3 != null && aeSel3 == aeColumnNames[aeIndex]) aeSel3 = aeStringRef;
                    }

                    var cols = await ReadPivotKeepColumnsAsync();
                    foreach (var col in cols)
                    {
                        for (int aeIndex = 0; aeIndex < aeColumnNames.Count; aeIndex++)
                        {
                            // The list held names until now, so a bare name matches too.
                            if (col.StartsWith($"{aeCore.IndexToLetters(aeIndex)} ") || col == aeColumnNames[aeIndex])
                            {
                                aeSelectedColumns.Add($"{aeCore.IndexToLetters(aeIndex)} ({aeColumnNames[aeIndex]})");
                                break;
                            }
                        }
                    }
                }

                // The lists are cleared and refilled in place. Each selection is assigned only
                // after its list is filled, so the selected value is present in the list.
                AeJjZ.Clear();
                foreach (var aeItem in aeAllColumns)
                {
                    AeJjZ.Add(aeItem);
                }
                AeVy = aeSel2;

                Ae0x9kj.Clear();
                foreach (var aeItem in aeColumnRefs)
                {
                    Ae0x9kj.Add(aeItem);
                }
                Ae9qq8v = aeSel3;

                Ae1q0gy.Clear();
                foreach (var aeItem in aeSelectedColumns)
                {
                    Ae1q0gy.Add(aeItem);
                }
            }
        }
        catch (System.Exception ex)
        {
            // The exception text only replaces Ae5y6kz when it is not null.
            if (Ae5y6kz != null)
                Ae5y6kz = $"!Exception {ex?.Message}";
        }
        finally
        {
            // This runs even after an exception, so IsBusy is always cleared on the UI context
            // before the render.
            if (IsOnUiContext == false) await UiContext;

            IsBusy = false;
            StateHasChanged(); // Update UI
        }
    }

    /// <summary>
    /// Stores the chosen item and calls FillModeOptions for the first column whose bare name or
    /// letter form equals Ae9qq8v. If no column matches, FillModeOptions is skipped. It then
    /// rebuilds the column function and reapplies everything.
    /// </summary>
    protected async Task PivotCellValueSelected(SelectEventArgs<string> args)
    {
        if (IsBusy || args == null) return;

        Ae5y6kz = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            Ae0wg = args?.ItemData;

            using (var aeSQL = new CancellationScope(AeqWZ6y.Ae5j2z8g8j))
            {
                var aeColumnNames = AeQ4zZ3y.Headers;
                var aedcolumnrefs = AeQ4zZ3y.Types;

                // The loop counts Types but indexes aeColumnNames, so aeColumnNames must have at
                // least as many entries.
                for (int aeIndex = 0; aeIndex < aedcolumnrefs.Count; aeIndex++)
                {
                    // Both forms are compared because Ae9qq8v holds whichever form the last name
                    // toggle produced.
                    var aeStringRef = $"{IndexToLetters(aeIndex)} ({aeColumnNames[aeIndex]})";
                    if (Ae9qq8v == aeColumnNames[aeIndex] || Ae9qq8v == aeStringRef)
                    {
                        FillModeOptions(aeIndex);
                        break;
                    }
                }

                await BuildColumnFunctionAsync();
                await ApplyAllFunctionsAsync(aeSQL.Ae5j2z8g8j);
                await AeqWZ6y.Aeq4z1z7b.AeJWW(aeSQL.Ae5j2z8g8j);
            }
        }
        catch (System.Exception aeException)
        {
            if (Ae5y6kz != null)
                Ae5y6kz = $"!Exception {aeException?.Message}";
        }
        finally
        {
            if (IsOnUiContext == false) await UiContext;

            IsBusy = false;
            StateHasChanged(); // Update UI
        }
    }
}
