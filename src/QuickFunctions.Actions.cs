/*
 * Handles the dialog's button tags and the sort-by-name toggle for the QuickFunctions component.
 * RunActionAsync handles Cancel at once. For other tags it sets IsBusy, renders, and sends the tag
 * to helpers that rebuild function lists (BuildAllFunctionsAsync, BuildColumnFunctionAsync or
 * BuildLayoutFunctionAsync), run them with ApplyAllFunctionsAsync and show the result through
 * AeqWZ6y.Aeq4z1z7b.AeJWW. OK also writes the output and copies the settings into
 * AeqWZ6y.Aeq4z1z7b.Aey8vq before closing the dialog. On the busy path, exceptions become a
 * message in Ae5y6kz, and a finally block clears IsBusy and renders again.
 */
using Microsoft.AspNetCore.Components;
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
// ReSharper disable FunctionComplexityOverflow
// ReSharper disable CognitiveComplexity

namespace PririTia;

public partial class QuickFunctions : ComponentBase
{
  /// <summary>
  /// Cancel is matched before the busy check, so it closes the dialog even while another action is
  /// running. It sets the status and returns without touching IsBusy.
  /// </summary>
  async Task RunActionAsync(object tag)
  {
    switch (tag)
    {
      case "Cancel":
        AeqWZ6y.Aeq4z1z7b.Aey8vq.Status = aeCore.g[0];
        await AeqWZ6y.CloseDialogAsync();
        return;
    }

    // A second action that arrives while busy is dropped, not queued.
    if (IsBusy) return;

    Ae5y6kz = description;
    IsBusy = true;
    // A render is requested and a short delay follows, so the busy state can show before the work
    // starts.
    await InvokeAsync(StateHasChanged);
    await Task.Delay(50);

    try
    {
      try
      {
        // Each action creates its own scope and passes its Ae5j2z8g8j to each awaited step. The
        // scope is disposed when the inner try block ends.
        using var session = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);
        var command = tag as string;

        if (command.Equals("Help"))
        {
          var function = aeCore.g[759];
          aeCore.OpenUrl("https://help.docs-portal.example/function/"+function+aeCore.AeqbVb);
        }
        else if (command.Equals("OK"))
        {
          await BuildAllFunctionsAsync();
          // Returning here, or after a declined confirmation further down, still runs the finally
          // block. IsBusy is cleared and the dialog stays open.
          if (this.AeWjY.Count == 0 || string.IsNullOrWhiteSpace(AeBvg)) return;
          await ApplyAllFunctionsAsync(session.Ae5j2z8g8j);

          // The output path joins the folder Ae0vJ3b with the name AeBvg. The database is searched
          // only when this path differs from AeqK4j4k, and the first record with the same FilePath
          // triggers a single confirmation.
          var File = Path.Combine(Ae0vJ3b, AeBvg);
          if (File != AeqK4j4k)
          {
            foreach (var quick in await DatabaseService.Ae9y8gk())
            {
              if (File == quick.FilePath)
              {
                // IsBusy is lowered while the confirmation is shown and raised again afterwards,
                // with a render each time.
                IsBusy = false;
                StateHasChanged();
                var confirmed = await DialogService.ConfirmAsync(aeCore.g[760],aeCore.g[761]);
                IsBusy = true;
                StateHasChanged();
                if (!confirmed) return;
                break;
              }
            }
          }
          // Every field below is set before CloseDialogAsync is awaited, so it receives the completed
          // record.
          await ApplyWriteFunctionAsync(session.Ae5j2z8g8j);

          AeqWZ6y.Aeq4z1z7b.Aey8vq.FilePath = File;
          AeqWZ6y.Aeq4z1z7b.Aey8vq.Pivot = aeCore.Aeygw(AeJZ6kX);
          AeqWZ6y.Aeq4z1z7b.Aey8vq.Arrange = aeCore.Aeygw(AeqBYY);
          AeqWZ6y.Aeq4z1z7b.Aey8vq.Filter = aeCore.Aeygw(Aeqw9by);
          AeqWZ6y.Aeq4z1z7b.Aey8vq.Sort = aeCore.Aeygw(Ae6j2j2qg);
          AeqWZ6y.Aeq4z1z7b.Aey8vq.Top = aeCore.Aeygw(top);
          AeqWZ6y.Aeq4z1z7b.Aey8vq.WriteToTextFile = aeCore.Aeygw(AeWjY);
          AeqWZ6y.Aeq4z1z7b.Aey8vq.LastRun = DateTime.Now;
          AeqWZ6y.Aeq4z1z7b.Aey8vq.AeQvWB = aeCore.Ae0q6bv5g.AeQ5x0vK.LastWrittenFile;
          AeqWZ6y.Aeq4z1z7b.Aey8vq.Status = Ae2j9z3zq;

          await AeqWZ6y.CloseDialogAsync();
        }
        else if (command.Equals(aeCore.g[762]))
        {
          await BuildAllFunctionsAsync();
          await ApplyAllFunctionsAsync(session.Ae5j2z8g8j);
          await AeqWZ6y.Aeq4z1z7b.AeJWW(session.Ae5j2z8g8j);
        }
        else if (command.Equals(aeCore.g[763]))
        {
          await DeletePivotKeepColumnsAsync(session.Ae5j2z8g8j);
        }
        else if (command.Equals(aeCore.g[764]))
        {
          await ResetArrangeListAsync();
        }
        else if (command.Equals(aeCore.g[765]))
        {
          await DeleteArrangeColumnsAsync();
        }
        else if (command.Equals(aeCore.g[766]))
        {
          await AddFilterRuleAsync(session.Ae5j2z8g8j);
        }
        else if (command.Equals(aeCore.g[767]))
        {
          await DeleteFilterRulesAsync();
        }
        else if (command.Equals(aeCore.g[768]))
        {
          await AeQ4zg();
        }
        else if (command.Equals(aeCore.g[769]))
        {
          await Ae5j7kV(true, session.Ae5j2z8g8j);
        }
        else if (command.Equals(aeCore.g[770]))
        {
          await Ae5j7kV(false, session.Ae5j2z8g8j);
        }
        else if (command.Equals(aeCore.g[771]))
        {
          await DeleteSortRulesAsync();
        }
        else if (command.Equals(aeCore.g[772]))
        {
          await AeQ0bz();
        }
        else if (command.Equals(aeCore.g[773]))
        {
          var s = await AeqWZ6y.ChooseFolder(session.Ae5j2z8g8j);
          if (!string.IsNullOrEmpty(s))
            Ae0vJ3b = s;
        }
        else if (command.Equals(aeCore.g[774]))
        {
          var function = aeCore.g[775];
          aeCore.OpenUrl("https://help.docs-portal.example/function/"+function+aeCore.AeqbVb);
        }
      }
      catch (Exception ex)
      {
        // The exception is reported by replacing Ae5y6kz with a message that starts with
        // "!Exception ", and only when Ae5y6kz is not null.
        if(Ae5y6kz != null)
          Ae5y6kz = "!Exception "+ex.Message;
      }
    }
    finally
    {
      // Unless IsOnUiContext is set, the pending UiContext task finishes before busy is cleared.
      if (!aeCore.IsOnUiContext) await aeCore.UiContext;

      IsBusy = false;
      StateHasChanged();
    }
  }

  /// <summary>Removes the selected columns to keep from the pivot, rebuilds it, runs and shows.</summary>
  async Task DeletePivotKeepColumnsAsync(CancellationTokenSource cts)
  {
    // A null selection counts as empty. The selection is cleared after removal, and the rebuild
    // runs in either case.
    foreach (var column in PivotKeepColumnsSelected ?? new string[0]) Ae1q0gy.Remove(column);
    PivotKeepColumnsSelected = null;
    await BuildColumnFunctionAsync();
    await ApplyAllFunctionsAsync(cts);
    await AeqWZ6y.Aeq4z1z7b.AeJWW(cts);
  }

  /// <summary>Puts every column back into the arrange list and clears its selection, then rebuilds, runs and shows.</summary>
  async Task ResetArrangeListAsync()
  {
    ArrangeColumnsSelected = null;
    await FillArrangeListAsync();
    using var session = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);
    await BuildLayoutFunctionAsync();
    await ApplyAllFunctionsAsync(session.Ae5j2z8g8j);
    await AeqWZ6y.Aeq4z1z7b.AeJWW(session.Ae5j2z8g8j);
  }

  /// <summary>Removes the selected columns from the arrange list, then rebuilds, runs and shows.</summary>
  async Task DeleteArrangeColumnsAsync()
  {
    // The removal runs only when both the list component and a selection exist. The selection is
    // cleared and the rebuild still runs either way.
    if (AeVX9v != null && ArrangeColumnsSelected != null) await AeVX9v.RemoveItemAsync(ArrangeColumnsSelected);
    ArrangeColumnsSelected = null;
    using var session = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);
    await BuildLayoutFunctionAsync();
    await ApplyAllFunctionsAsync(session.Ae5j2z8g8j);
    await AeqWZ6y.Aeq4z1z7b.AeJWW(session.Ae5j2z8g8j);
  }

  /// <summary>No control of the page sends this tag; it does nothing.</summary>
  Task AeQ0bz() => Task.CompletedTask;

  /// <summary>
  /// Changing the sort-by-name value rebuilds the choice list AexkX. It follows the same busy,
  /// render, delay and error pattern as RunActionAsync, and it also ignores calls with null
  /// arguments.
  /// </summary>
  async Task SortByNameChanged(ChangeEventArgs args)
  {
    if (IsBusy || (args is null)) return;

    Ae5y6kz = description;
    IsBusy = true;
    await InvokeAsync(StateHasChanged);
    await Task.Delay(50);

    try
    {
      try
      {
        // The new value is cast directly to bool from the event arguments.
        sortByName = (bool)args.Value!;
        using var session = new CancellationScope(AeqWZ6y.Ae5j2z8g8j);
        var csn = new List<string>();
        var text = AeQQB;
        // When SortByName is set, the list holds plain names and a selected "letters (name)" label
        // turns back into its name. Otherwise labels are built and a selected plain name becomes
        // its label.
        if (SortByName)
        {
          // Each name is added in the loop's iterator part, after the body has compared text at
          // the same index. Example: with AeK3bb as ["Id","Name"] and text equal to the label
          // built for index 1, text becomes "Name" and csn ends as ["Id","Name"].
          for (var i = 0; i < AeK3bb.Count; csn.Add(AeK3bb[i]), i++)
          {
            if (text == aeCore.IndexToLetters(i) + " (" + AeK3bb[i] + ")") text = AeK3bb[i];
          }
        }
        else
        {
          for (var i = 0; i < AeK3bb.Count; csn.Add(aeCore.IndexToLetters(i) + " (" + AeK3bb[i] + ")"), i++)
          {
            if (text == AeK3bb[i]) text = aeCore.IndexToLetters(i) + " (" + AeK3bb[i] + ")";
          }
        }
        // AexkX is cleared and refilled item by item rather than replaced, so the same list
        // instance is kept.
        this.AexkX.Clear();

        foreach (var item in csn)
        {
          this.AexkX.Add(item);
        }
        AeQQB = text;
        AeQQB = text;
      }
      catch (Exception ex)
      {
        if(Ae5y6kz != null)
          Ae5y6kz = "!Exception "+ex.Message;
      }
    }
    finally
    {
      if (!aeCore.IsOnUiContext) await aeCore.UiContext;

      IsBusy = false;
      StateHasChanged();
    }
  }
}
