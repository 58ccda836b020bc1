/*
 * Handles the dialog's footer and login buttons, and reads the report rows for this partial
 * component. The footer and empty-job handlers follow the same pattern. They refuse to start while
 * IsBusy is set, then set the busy flag and the job text, render, pause briefly and do the work.
 * Afterwards they record any exception in aeExecutingJob and clear IsBusy back on the UI context.
 * Cancel and login handling write entries into Overrides and signal aeCTS or aeEditLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PririTia;
using Microsoft.AspNetCore.Components;
using ReportItem = PririTia.belveVia.AeqxJZ;

namespace PririTia.belveVia
{
  public partial class GA4Reports : ComponentBase
  {
    private async Task OnFooterButton(object tag)
    {
      // Cancel is checked before the busy guard, so it still runs while a job is in progress.
      if (tag.Equals("Cancel"))
      {
        if (this.isLoggingIn)
        {
          // During login, Cancel stores an override and cancels aeCTS without closing the dialog;
          // otherwise it cancels the dialog's token source and closes it.
          if (this.Overrides.ContainsKey(aeCore.g[392]))
            this.Overrides[aeCore.g[392]] = aeCore.g[0];
          else
            this.Overrides.Add(aeCore.g[392], aeCore.g[0]);
          if (this.aeCTS != null && !this.aeCTS.IsCancellationRequested)
            this.aeCTS.Cancel();
        }
        else
        {
          if (this.galneLor.aeTS != null && !this.galneLor.aeTS.IsCancellationRequested)
            this.galneLor.aeTS.Cancel();
          await this.galneLor.CloseDialogAsync();
        }
      }
      else if (!this.IsBusy)
      {
        this.aeExecutingJob = GA4Reports.description;
        this.IsBusy = true;
        await this.InvokeAsync(new Action(this.StateHasChanged));
        // The short delay lets the render queued above show the busy state before the work starts.
        await Task.Delay(50);
        try
        {
          using (CancellationScope reportConfig = new CancellationScope(this.galneLor.aeTS))
          {
            if (tag.Equals("Help"))
            {
              string helpTopic = aeCore.g[1200];
              aeCore.OpenUrl("https://help.priritia.example/function/" + helpTopic + aeCore.AeqbVb);
            }
            else if (tag.Equals("OK"))
            {
              // The dialog closes with aeProperty as its result only when BuildScriptAsync returns
              // true; on false it stays open.
              bool accepted = await this.BuildScriptAsync();
              if (accepted)
              {
                this.galneLor.Result = this.aeProperty;
                await this.galneLor.CloseDialogAsync();
              }
            }
          }
        }
        catch (Exception ex)
        {
          // A null aeExecutingJob suppresses the error text, so the message only replaces a job
          // description that is still set.
          if (this.aeExecutingJob != null)
            this.aeExecutingJob = "!Exception " + ex?.Message;
        }
        finally
        {
          // The handler resumes on the UI context before touching component state, since the
          // awaited work may have continued elsewhere.
          if (!aeCore.IsOnUiContext)
            await aeCore.UiContext;
          this.IsBusy = false;
          this.StateHasChanged();
        }
      }
    }

    private async Task OnLoginButton(object tag)
    {
      this.aeExecutingJob = GA4Reports.description;
      if (tag.Equals(aeCore.g[984]))
      {
        if (this.Overrides.ContainsKey(aeCore.g[392]))
          this.Overrides[aeCore.g[392]] = aeCore.g[0];
        else
          this.Overrides.Add(aeCore.g[392], aeCore.g[0]);
        if (this.aeCTS != null && !this.aeCTS.IsCancellationRequested)
          this.aeCTS.Cancel();
      }
      // The override and cancellation for the first tag run even while busy; only the steps below
      // are skipped.
      if (this.IsBusy)
        return;
      if (tag.Equals(aeCore.g[985]))
      {
        // An empty edit value leaves isLoggingIn set and the lock untouched.
        if (!string.IsNullOrEmpty(this.aeEditValue))
        {
          if (this.Overrides.ContainsKey(aeCore.g[440]))
            this.Overrides[aeCore.g[440]] = this.aeEditValue;
          else
            this.Overrides.Add(aeCore.g[440], this.aeEditValue);
          // Releasing only when the count is zero keeps repeated clicks from raising the semaphore
          // above one through this path.
          if (this.aeEditLock != null && this.aeEditLock.CurrentCount == 0)
            this.aeEditLock.Release();
          this.isLoggingIn = false;
        }
      }
      if (!aeCore.IsOnUiContext)
        await aeCore.UiContext;
      this.IsBusy = false;
      this.StateHasChanged();
    }

    private async Task<List<ReportItem>> GetGridDataAsync()
    {
      if (!aeCore.IsOnUiContext)
        await aeCore.UiContext;
      List<ReportItem> list = this.aeItems.ToList<ReportItem>();
      if (this.aeGrid != null)
      {
        IEnumerable<ReportItem> dataList = this.aeGrid.GetDataList();
        // When a grid exists, its data list replaces the copy of aeItems, and a null list becomes
        // an empty list rather than falling back to aeItems.
        list = dataList == null ? new List<ReportItem>() : dataList.ToList<ReportItem>();
      }
      return list;
    }

    private async Task RunEmptyJob(object tag)
    {
      // Returns at once while another job runs, leaving its state alone.
      if (this.IsBusy)
        return;
      this.aeExecutingJob = GA4Reports.description;
      this.IsBusy = true;
      await this.InvokeAsync(new Action(this.StateHasChanged));
      await Task.Delay(50);
      try
      {
        using (CancellationScope reportConfig = new CancellationScope(this.galneLor.aeTS))
        {
        }
      }
      catch (Exception ex)
      {
        if (this.aeExecutingJob != null)
          this.aeExecutingJob = "!Exception " + ex?.Message;
      }
      finally
      {
        if (!aeCore.IsOnUiContext)
          await aeCore.UiContext;
        this.IsBusy = false;
        this.StateHasChanged();
      }
    }
  }
}
