/*
 * Shows the stored results of one vanity query for one item type in a MudBlazor dialog table. From
 * there the user can tick rows, save a single result through SaveAccount_Dialog, or clear the
 * selected rows or every result. UpdateResults loads the list from
 * app_data.State.VanityResults[VaultItemType] and keeps the Checked map in step with it, so the
 * render methods can index Checked by any listed row. OnInitialized must load the results before
 * the first render, because every render reads them; RefreshEvent reloads them when OnAdd reports
 * a new result for this query. Both clear paths put the query back into VanityQueryRequests and
 * restart the generator job if it is running.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    /*
     * Dialog for viewing the saved results of a vanity query.
     */

    public class VanityAccounts_Dialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Read only in RenderAddress, where its light-palette Info colour styles the highlighted
        /// part of an address.
        /// </summary>
        [Inject]
        MudTheme theme { get; set; }

        [Inject]
        private AppData app_data { get; set; }

        [Inject] 
        private ISnackbar snack_bar { get; set; }

        [Inject] 
        private IDialogService dialog_service { get; set; }

        // List of results we are going to show
        List<NewVaultItemArgs> results = null;

        // List of Items that have check boxes
        private ConcurrentDictionary<NewVaultItemArgs, bool> Checked = new ConcurrentDictionary<NewVaultItemArgs, bool>();
        /// <summary>
        /// Backing flag for CheckAll. UpdateResults also uses it as the starting state of newly
        /// arrived rows, so with the header ticked a result found later arrives already ticked.
        /// </summary>
        bool check_all = false;

        // Icon for the save button.
        private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

        // Track if we need to check all or not
        private bool CheckAll
        {
            get => check_all;
            set
            {
                // The flag is stored first and then copied onto every existing row. Writing
                // through the indexer while enumerating is allowed here because a
                // ConcurrentDictionary enumerator does not throw on concurrent changes.
                check_all = value;
                foreach (var key in Checked)
                {
                    Checked[key.Key] = value;
                }
            }
        }

        // Check if any are checked
        private bool IsAnyChecked
        {
            get
            {
                // A linear scan that stops at the first ticked row. RenderDialogActions uses it to
                // decide which clear button to show.
                foreach (var kService in Checked)
                {
                    if (kService.Value) { return true; }
                }
                return false;
            }
        }

        // The Blazor Dialog setup
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        // The Query we wish to view.
        [Parameter, EditorRequired] 
        public VanityQuery Vanity { get; set; }

        // What Type of Item this is.
        [Parameter, EditorRequired]
        public VaultItemType VaultItemType { get; set; }

        /// <summary>
        /// Supplied by the opener. ClearSelected calls it once per ticked row with a pair of that
        /// row's own Vanity and the row, and treats a false return as a failed delete.
        /// </summary>
        [Parameter, EditorRequired]
        public Func<KeyValuePair<VanityQuery, NewVaultItemArgs>, bool> Delete { get; set; }

        // The dialog with its table of results and its action buttons.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers only need to be unique within one builder. Each nested
            // RenderFragment gets its own builder, which is why the inner fragments start again at
            // 0.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
            builder.AddAttribute(2, "DialogActions", (RenderFragment)RenderDialogActions);
            builder.CloseComponent();
        }

        // Simple text content for a cell or button.
        static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

        // The table of results, oldest first.
        void RenderDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTable<NewVaultItemArgs>>(0);
            // Sorted ascending by DateAdded on every render without changing the stored list.
            // OrderBy is stable, so rows with equal dates keep their list order.
            builder.AddAttribute(1, "Items", results.OrderBy(r => r.DateAdded));
            builder.AddAttribute(2, "Hover", true);
            builder.AddAttribute(3, "Dense", true);
            builder.AddAttribute(4, "FixedHeader", true);
            builder.AddAttribute(5, "Height", "calc(100vh - 140px)");
            // Virtualisation relies on the fixed Height above, so the table only builds the rows
            // that are in view.
            builder.AddAttribute(6, "Virtualize", true);
            builder.AddAttribute(7, "HeaderContent", (RenderFragment)RenderHeader);
            builder.AddAttribute(8, "RowTemplate", (RenderFragment<NewVaultItemArgs>)RenderRow);
            builder.CloseComponent();
        }

        // The header row with the check all box.
        void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudCheckBox<bool>>(0);
                cell.AddAttribute(1, "Value", CheckAll);
                // The header box writes the CheckAll property, which ticks or unticks every row.
                // Its displayed value is read back from the flag on the next render.
                cell.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => CheckAll = value)));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTh>(3);
            builder.AddAttribute(4, "ChildContent", Text("Date Found"));
            builder.CloseComponent();

            builder.OpenComponent<MudTh>(5);
            builder.AddAttribute(6, "ChildContent", Text("Address"));
            builder.CloseComponent();

            // The Index header is always rendered, but RenderRow adds the matching cell only for
            // NewBananoAccountArgs rows.
            builder.OpenComponent<MudTh>(7);
            builder.AddAttribute(8, "ChildContent", Text("Index"));
            builder.CloseComponent();

            builder.OpenComponent<MudTh>(9);
            builder.AddAttribute(10, "ChildContent", Text("Actions"));
            builder.CloseComponent();
        }

        // A single vanity result.
        RenderFragment RenderRow(NewVaultItemArgs context) => builder =>
        {
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudCheckBox<bool>>(0);
                // The Checked indexer throws if the row has no entry, so every row in results must
                // have passed through UpdateResults before it is rendered.
                cell.AddAttribute(1, "Value", IsItemChecked(context));
                cell.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => Check(context, value))));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTd>(2);
            builder.AddAttribute(3, "DataLabel", "Date Found");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, context.DateAdded)));
            builder.CloseComponent();

            builder.OpenComponent<MudTd>(5);
            builder.AddAttribute(6, "DataLabel", "Address");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(cell => RenderAddress(cell, context)));
            builder.CloseComponent();

            // Rows of any other type skip this cell, so they render one cell fewer than the header
            // has.
            if (context is NewBananoAccountArgs b_context)
            {
                builder.OpenComponent<MudTd>(8);
                builder.AddAttribute(9, "DataLabel", "Index");
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenComponent<MudText>(0);
                    cell.AddAttribute(1, "ChildContent", (RenderFragment)(outer =>
                    {
                        outer.OpenComponent<MudText>(0);
                        outer.AddAttribute(1, "Typo", Typo.body2);
                        outer.AddAttribute(2, "Style", "font-family: OverpassMono;");
                        outer.AddAttribute(3, "ChildContent", (RenderFragment)(inner => inner.AddContent(0, b_context.Index)));
                        outer.CloseComponent();
                    }));
                    cell.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // The same sequence number is used whether or not the Index branch ran, which keeps
            // the diff of the Actions cell stable.
            builder.OpenComponent<MudTd>(11);
            builder.AddAttribute(12, "DataLabel", "Actions");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudTooltip>(0);
                cell.AddAttribute(1, "Text", "Save this private key to a vault.");
                cell.AddAttribute(2, "ChildContent", (RenderFragment)(tip =>
                {
                    tip.OpenComponent<MudIconButton>(0);
                    tip.AddAttribute(1, "Icon", SaveIcon);
                    tip.AddAttribute(2, "Color", Color.Primary);
                    // Opens the save dialog for this row. ShowAddAddressDialogue reloads the list
                    // once that dialog closes.
                    tip.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ShowAddAddressDialogue(context))));
                    tip.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        };

        // The address with its MonKey and the matched part highlighted.
        void RenderAddress(RenderTreeBuilder builder, NewVaultItemArgs context)
        {
            // Only account results have an address to show; any other type leaves the cell empty.
            if (context is not NewBananoAccountArgs b_context)
            {
                return;
            }

            builder.OpenComponent<MudButton>(0);
            // Clicking the address opens a larger MonKey view, but only when ShowMonKey's setting
            // check allows it.
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ShowMonKey(b_context))));
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudStack>(0);
                button.AddAttribute(1, "Row", true);
                button.AddAttribute(2, "AlignItems", (AlignItems?)AlignItems.Center);
                button.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MonKeyView>(0);
                    stack.AddAttribute(1, "Address", b_context.Account.Address);
                    stack.AddAttribute(2, "Style", "width: 40px; height: 40px; display: inline-block;");
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(3);
                    stack.AddAttribute(4, "Style", "font-family: OverpassMono;");
                    stack.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenComponent<RegexHighlight>(0);
                        text.AddAttribute(1, "Text", b_context.Account.Address);
                        // The pattern is taken from the row's own query, so the highlight marks
                        // the part of the address that matched that regex.
                        text.AddAttribute(2, "Pattern", context.Vanity.VanityRegex.Regex);
                        text.AddAttribute(3, "HighlightedStyle", $"background-color: transparent; color: {theme.PaletteLight.Info}; font-weight: 1000;");
                        text.CloseComponent();
                    }));
                    stack.CloseComponent();
                }));
                button.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // The buttons at the bottom of the dialog.
        void RenderDialogActions(RenderTreeBuilder builder)
        {
            // With at least one row ticked, the left button clears only the selection. Otherwise
            // it offers to clear the whole group and is disabled when there is nothing to clear.
            if (IsAnyChecked)
            {
                builder.OpenComponent<MudButton>(0);
                builder.AddAttribute(1, "Color", Color.Error);
                builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearSelected)));
                builder.AddAttribute(3, "ChildContent", Text("Clear Selected"));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudButton>(4);
                builder.AddAttribute(5, "Color", Color.Error);
                builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ShowClearAccountResultsDialogue)));
                builder.AddAttribute(7, "Disabled", results.Count == 0);
                builder.AddAttribute(8, "ChildContent", Text("Clear"));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudSpacer>(9);
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(10);
            builder.AddAttribute(11, "Color", Color.Primary);
            builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OkButton)));
            builder.AddAttribute(13, "Variant", Variant.Filled);
            builder.AddAttribute(14, "ChildContent", Text("Ok"));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // Runs before the first render, which reads results and indexes Checked, so the list
            // has to be loaded here.
            UpdateResults();
            if (results == null)
            {
                throw new Exception("Results were null");
            }
            // The handler is attached here and detached in Dispose, when the dialog closes.
            app_data.State.VanityResults[VaultItemType].OnAdd += RefreshEvent;
        }

        public void Dispose()
        {
            // Detaches from the same VanityResults entry the handler was attached to in
            // OnInitialized, chosen by VaultItemType.
            app_data.State.VanityResults[VaultItemType].OnAdd -= RefreshEvent;
        }

        // Check if a given vanity result is checked or not.
        bool IsItemChecked(NewVaultItemArgs item)
        {
            return Checked[item];
        }

        // Get all checked items
        IEnumerable<NewVaultItemArgs> GetChecked()
        {
            // Lazy query over the live map. ClearSelected snapshots it with ToList before any
            // Delete callback runs.
            return Checked.Where(x => x.Value).Select(x => x.Key);
        }

        // Update the checked state of a vanity result
        void Check(NewVaultItemArgs item, bool value)
        {
            // An unticked row means not everything is checked any more.
            if (!value) { check_all = false; }
            // For example, with the header ticked, unticking one row clears the header flag, but
            // the other rows stay ticked.
            Checked[item] = value;
        }

        // An Event for when we have a new vanity query result and want
        // the dialog to adjust with new information.
        void RefreshEvent(object sender, NewVaultItemArgs args)
        {
            // Only deal with the results of our vanity
            if (args.Vanity != Vanity) 
            {
                return;
            }
            // Reloads only for results of this dialog's own query; events for other queries return
            // above.
            UpdateResults();
            // OnAdd can be raised outside the renderer's context, so StateHasChanged is queued
            // through InvokeAsync and not awaited.
            InvokeAsync(StateHasChanged);
        }
        
        // Get the latest result.
        void UpdateResults()
        {
            // Replaces the list with the current stored results for this query.
            results = app_data.State.VanityResults[VaultItemType].GetResults(Vanity);
            foreach (var result in results)
            {
                // New rows start at the current check_all value. With the header ticked, three new
                // results arrive as three ticked rows.
                if (!Checked.ContainsKey(result))
                {
                    Checked.TryAdd(result, check_all);
                }
            }
            // Iterates a snapshot so that entries can be removed while looping. Any key no longer
            // in results is dropped, which keeps the map to exactly the listed rows.
            foreach(var result in Checked.ToList())
            {
                if (!results.Contains(result.Key))
                {
                    // The removed value is discarded; a key that is already gone is not an error.
                    _ = Checked.Remove(result.Key, out _);
                }
            }
        }

        // Prompt for a dialog to save the account.
        private async Task ShowAddAddressDialogue(NewVaultItemArgs vanity)
        {
            // Any exception from showing or awaiting the save dialog is written to the console,
            // and the table is then not refreshed.
            try
            {
                var parameters = new DialogParameters
                {
                    ["NewAccount"] = vanity,
                };

                var dialog = dialog_service.Show<SaveAccount_Dialog>("Save Banano Account", parameters);
                var result = await dialog.Result;
                // Reloads whichever way the save dialog closed, then re-renders.
                UpdateResults();
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        // Clear all checked accounts from the list
        private async Task ClearSelected()
        {
            // Taken only when the header flag is set, and routes to the full clear, which also
            // closes this dialog. Ticking every row one by one leaves the flag false and stays on
            // the per-row path below.
            if (CheckAll)
            {
                await ShowClearAccountResultsDialogue();
                return;
            }

            // Tells the confirmation dialog that only the selected results are being cleared.
            var parameters = new DialogParameters
            {
                ["ForSelected"] = true,
            };

            var dialog = dialog_service.Show<ConfirmClearVanityResults_Dialog>("Clear Selected Results?", parameters);
            var result = await dialog.Result;

            // Don't bother clearing results that were cancelled by the user.
            if (result.Canceled) { return; }

            // The snapshot fixes which rows are deleted before any callback runs. Each false
            // return adds its own error snackbar, and the loop goes on to the next row.
            foreach(var del in GetChecked().ToList())
            {
                if (!Delete(new(del.Vanity, del))) 
                {
                    snack_bar.Add("Failed to delete one or more vanity.", Severity.Error);
                }
            }
            // Reloads so the deleted rows leave both the table and the Checked map.
            UpdateResults();
            // Puts this query back into the request set so the generator keeps searching for it;
            // the return value is ignored.
            app_data.State.VanityQueryRequests[VaultItemType].TryAdd(Vanity);

            // Running queries are updated before the restart so that the restarted job uses the
            // new set. A stopped generator is left stopped.
            app_data.State.UpdateRunningVanityQueries();
            if (app_data.State.Runtime.IsRunning(RuntimeState.JobType.generator))
            {
                await app_data.State.Runtime.RestartJob(RuntimeState.JobType.generator, app_data);
            }
        }

        // Clear all results from the list
        private async Task ShowClearAccountResultsDialogue()
        {
            var dialog = dialog_service.Show<ConfirmClearVanityResults_Dialog>("Clear Results?");
            var result = await dialog.Result;

            // Don't bother clearing results that were cancelled by the user.
            if (result.Canceled)
            {
                return;
            }
            // Removes every stored result of this query at once; unlike ClearSelected, the Delete
            // callback is not used.
            app_data.State.VanityResults[VaultItemType].ClearGroup(Vanity);
            UpdateResults();
            // Re-queues the query and refreshes the running queries in the same order as
            // ClearSelected.
            app_data.State.VanityQueryRequests[VaultItemType].TryAdd(Vanity);

            app_data.State.UpdateRunningVanityQueries();
            if (app_data.State.Runtime.IsRunning(RuntimeState.JobType.generator))
            {
                await app_data.State.Runtime.RestartJob(RuntimeState.JobType.generator, app_data);
            }
            // Closes the dialog after a confirmed full clear. A cancelled clear returned above and
            // leaves it open.
            MudDialog.Close(DialogResult.Ok(true));
        }

        // Show a MonKey so we can visually check the accuracy.
        private void ShowMonKey(NewBananoAccountArgs b_context)
        {
            // When online activity is disallowed the click does nothing, because this dialog shows
            // a MonKey for the address.
            if (app_data.State.Settings.AllowOnlineActivity)
            {
                _ = dialog_service.Show<MonKeyView_Dialog>(null, new DialogParameters()
                {
                    ["Address"] = b_context.Account.Address
                });
            }
        }

        // Exit the dialogue.
        void OkButton()
        {
            // Closes with an Ok(true) result without changing any stored results.
            MudDialog.Close(DialogResult.Ok(true));
        }
    }
}
