using Bip39Fast;
using Bip39Fast.RecoveryCore;
using Bip39Fast.RecoveryJobs;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Utility.Bip39;
using Renbelia.Allatec.Vault.Shared.Data.State.Bip39Recovery;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Threading.Tasks;
using static Renbelia.Allatec.Vault.Data.State.RuntimeState;

namespace Renbelia.Allatec.Vault.Shared.MainView;

public partial class Breaker
{
    [Inject]
    private AppData app_data { get; set; }
    [Inject]
    private ISnackbar snack_bar { get; set; }

    [Parameter] public VaultItemType Target { get; set; }

    private Bip39GridEntry grid;
    private Bip39ResultsView results;
    private JobResourceAllocation resource_allocation;
    private string address;
    private int index;
    private bool index_sure = true;
    private string status;

    private Bip39RecoveryManager Manager => app_data.State.Runtime.Bip39Recovery;
    private bool IsRunning => Manager.IsRunning;

    private async Task StartNew()
    {
        var words = grid.GetMnemonic(out var error);
        Bip39RecoveryJob job;
        try
        {
            // The address is trimmed, and an ArgumentException from the constructor is reported as
            // a bad address. index_sure sets the index's confidence to sure; otherwise it is
            // Unknown.
            job = new BananoBip39RecoveryJob(words, Bip39Language.English, address?.Trim(), (uint)index, index_sure ? Bip39RecoveryWord.ConfidenceLevel.sure : Bip39RecoveryWord.ConfidenceLevel.Unknown);
        }
        catch (ArgumentException)
        {
            snack_bar.Add("Enter a valid Banano address.", Severity.Error);
            return;
        }
        await Run(app_data.State.Bip39Recovery.SubmitNew(job));
    }

    /// <summary>
    /// Runs a new or a stopped job from where it stopped, on the threads the allocation gives it.
    /// </summary>
    private async Task Run(Bip39RecoveryJobEntry entry)
    {
        var job = entry.Job;
        // Threads are set before the job starts: the breaker gets the allocation and the generator
        // gets the opposing share.
        await app_data.State.Runtime.SetThreadCount(JobType.breaker, resource_allocation.GetAllocatedThreads(), app_data);
        await app_data.State.Runtime.SetThreadCount(JobType.generator, resource_allocation.GetOpposingAllocatedThreads(), app_data);
        // These callbacks write into the saved recovery state, so SaveAll persists completion and
        // results.
        job.Settings.FlagAsComplete = () => app_data.State.Bip39Recovery.SetAsCompleted(job);
        job.Settings.StoreResults = result => app_data.State.Bip39Recovery.SetResults(job, result);
        Manager.Start(job);
        // Status arrives from the job. InvokeAsync moves the redraw onto the component.
        Manager.StatusCallback += (_, args) => { status = args.GetUiString(); results?.Refresh(); InvokeAsync(StateHasChanged); };
        // Saved before awaiting, so the new job is on disk while it runs.
        app_data.State.SaveAll();
        StateHasChanged();
        var task = Manager.Result;
        var result = await task;
        app_data.State.SaveAll();
        // Only a non-null result counts as a recovered mnemonic.
        if (result is not null) { snack_bar.Add("Recovered the mnemonic.", Severity.Success); }
        results?.Refresh();
        await InvokeAsync(StateHasChanged);
    }

    private async Task Stop()
    {
        if (!IsRunning) { return; }
        await Manager.Stop();
        app_data.State.SaveAll();
        results?.Refresh();
    }

    private async Task Delete(Bip39RecoveryJobEntry entry)
    {
        // Stop ends whichever job is running, so it is called only when that job is this entry's.
        if (Manager.IsJobRunning(entry.Job)) { await Manager.Stop(); }
        app_data.State.Bip39Recovery.DeleteJob(entry.Job);
        app_data.State.SaveAll();
        results?.Refresh();
    }
}
