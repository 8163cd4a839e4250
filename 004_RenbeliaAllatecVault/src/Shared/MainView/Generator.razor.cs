/*
 * Blazor component that lets the user define address search criteria, start and stop the
 * background generator that looks for matching addresses, and see each search with how many
 * matches it has. Criteria submitted from either the basic or the advanced search creator go
 * through Add, which records the query in the per-type requests and results collections of the
 * injected AppData state and then starts or restarts the generator. The jobs list is rebuilt from
 * that state by RefreshJobs after every change, and BuildRenderTree draws the table from it. A
 * handler on the current type's results collection refreshes the list as matches arrive. That
 * handler is moved when the item type changes and removed in Dispose, so VaultItemType must always
 * name the collection it is attached to.
 */
using Bip39Fast.RecoveryCore;
using BetterLists;
using static Renbelia.Allatec.Vault.Data.State.RuntimeState;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.Static;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.General.RegexEntry;
using Renbelia.Allatec.Vault.Shared.RegexEntry;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Utility.Regex;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Collections.Concurrent;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Data.State.Vanity;

namespace Renbelia.Allatec.Vault.Shared.MainView
{
    /// <summary>
    /// Implements IDisposable so the handler on the results collection can be removed when Blazor
    /// disposes the component. The whole render tree is written by hand in BuildRenderTree rather
    /// than in markup.
    /// </summary>
    public class Generator : ComponentBase, IDisposable
    {
        #region RegexEntry
        /// <summary>
        /// Each of these references is captured from a rendered child through
        /// AddComponentReferenceCapture and stays null until that child has rendered once.
        /// resource_allocation exists only after the job controls section has been drawn, which
        /// requires at least one job, and Start reads its thread allocations.
        /// </summary>
        private JobResourceAllocation resource_allocation;
        private BasicSearchCreator basic_search_creator;
        private AdvancedSearchCreator advanced_search_creator;
        #endregion
        /// <summary>
        /// Each entry pairs a search query with the dictionary of results found for it, for the
        /// current VaultItemType. It is null until OnInitialized calls RefreshJobs, which must
        /// happen before the first render because BuildRenderTree reads jobs.Count without a null
        /// check.
        /// </summary>
        private List<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>> jobs = null;

        /// <summary>
        /// Chooses which per-type entry of VanityResults, VanityQueryRequests and RunningVanities
        /// this component reads and writes; OnItemTypeChange also assigns it directly.
        /// </summary>
        [Parameter] public VaultItemType VaultItemType { get; set; }

        #region Blazor Properties
        [Inject] private AppData app_data { get; set; }
        [Inject] private ISnackbar snack_bar { get; set; }
        [Inject] private IDialogService dialogue_service { get; set; }

        /// <summary>
        /// Passed to the basic search creator; the advanced creator gets the settings from
        /// GetRegexSettings instead.
        /// </summary>
        [Parameter] public BaseRegexSearchSettings BaseSettings { get; set; } = BaseRegexSearchSettings.Banano;
        #endregion

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// Inside the SupportedTypes loop the same numbers repeat for every item, which is how
        /// loops are meant to be written. New frames need their own literal, never a computed
        /// value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Help panel holding the page title and a description of what the generator does.
            builder.OpenComponent<InfoHelper>(0);
            builder.AddAttribute(1, "SaveTag", "generator");
            builder.AddAttribute(2, "Header", "Generator");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(info =>
            {
                info.OpenComponent<MudText>(4);
                info.AddAttribute(5, "Typo", Typo.h6);
                info.AddAttribute(6, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(7, "Generate Personalized Network Addresses")));
                info.CloseComponent();
                info.AddMarkupContent(8, "<div style=\"height: 30px;\"></div>");
                info.OpenComponent<MudText>(9);
                info.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
                    text.AddMarkupContent(11, "Generator provides a powerful set of search tools to generate a vault address matching your criteria.<br>\n<br>\nWhile running, Generator will continuously generate private keys to network addresses and compare the results to your search criteria. When it finds a match, the private keys for the matching address will be added to the search results.")));
                info.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FakeCryptoSelect>(12);
            builder.CloseComponent();

            // The type picker appears only when more than one type is supported; with a single
            // type VaultItemType keeps its parameter value. TextChanged hands OnItemTypeChange the
            // selected text rather than the enum value.
            if (VanityGenerator.SupportedTypes.Length > 1)
            {
                builder.OpenComponent<MudSelect<VaultItemType>>(13);
                builder.AddAttribute(14, "TextChanged", EventCallback.Factory.Create<string>(this, OnItemTypeChange));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(options =>
                {
                    foreach (var supported_type in VanityGenerator.SupportedTypes)
                    {
                        options.OpenComponent<MudSelectItem<VaultItemType>>(16);
                        options.AddAttribute(17, "Value", supported_type);
                        options.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                            item.AddContent(19, ItemType.GetItemAcronym(supported_type))));
                        options.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            builder.AddMarkupContent(20, "<div style=\"height: 10px;\"></div>");

            // The two creators hide each other: while one reports Expanded, the other is left out
            // of the tree, and both are shown before their references are captured. OnExpand and
            // OnClose only trigger a re-render, and that re-render is what re-evaluates these
            // Expanded checks.
            if (advanced_search_creator == null || !advanced_search_creator.Expanded)
            {
                builder.OpenComponent<BasicSearchCreator>(21);
                builder.AddAttribute(22, "OnExpand", EventCallback.Factory.Create(this, async () => await InvokeAsync(StateHasChanged)));
                builder.AddAttribute(23, "OnClose", EventCallback.Factory.Create(this, async () => await InvokeAsync(StateHasChanged)));
                builder.AddAttribute(24, "OnSubmit", EventCallback.Factory.Create<RegexGenDescription>(this, Add));
                builder.AddAttribute(25, "BaseSettings", BaseSettings);
                builder.AddComponentReferenceCapture(26, component => basic_search_creator = (BasicSearchCreator)component);
                builder.CloseComponent();
            }

            if (basic_search_creator == null || !basic_search_creator.Expanded)
            {
                builder.OpenComponent<AdvancedSearchCreator>(27);
                builder.AddAttribute(28, "OnExpand", EventCallback.Factory.Create(this, async () => await InvokeAsync(StateHasChanged)));
                builder.AddAttribute(29, "OnClose", EventCallback.Factory.Create(this, async () => await InvokeAsync(StateHasChanged)));
                builder.AddAttribute(30, "OnSubmit", EventCallback.Factory.Create<RegexGenDescription>(this, Add));
                builder.AddAttribute(31, "BaseSettings", GetRegexSettings());
                builder.AddComponentReferenceCapture(32, component => advanced_search_creator = (AdvancedSearchCreator)component);
                builder.CloseComponent();
            }

            builder.AddMarkupContent(33, "<div style=\"height: 50px;\"></div>");

            // Everything below is rendered only while at least one search exists, including the
            // JobResourceAllocation whose reference Start needs.
            if (jobs.Count > 0)
            {
                builder.OpenComponent<MudStack>(34);
                builder.AddAttribute(35, "AlignItems", (AlignItems?)AlignItems.Center);
                builder.AddAttribute(36, "Row", true);
                builder.AddAttribute(37, "ChildContent", (RenderFragment)(heading =>
                {
                    heading.OpenComponent<MudText>(38);
                    heading.AddAttribute(39, "Typo", Typo.h5);
                    heading.AddAttribute(40, "ChildContent", (RenderFragment)(title =>
                        title.AddContent(41, "Active Searches")));
                    heading.CloseComponent();

                    // A warning icon beside the heading signals that searches exist but the
                    // generator is stopped.
                    if (jobs.Count > 0 && !app_data.State.Runtime.VanityGenerator.IsRunning)
                    {
                        heading.OpenComponent<MudTooltip>(42);
                        heading.AddAttribute(43, "Text", "Generator is not running.");
                        heading.AddAttribute(44, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIcon>(45);
                            tooltip.AddAttribute(46, "Icon", "<path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>");
                            tooltip.AddAttribute(47, "Color", Color.Warning);
                            tooltip.CloseComponent();
                        }));
                        heading.CloseComponent();
                    }
                }));
                builder.CloseComponent();

                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "style", "margin: 10px;");
                builder.OpenComponent<MudStack>(50);
                builder.AddAttribute(51, "Row", true);
                builder.AddAttribute(52, "Spacing", 3);
                builder.AddAttribute(53, "AlignItems", (AlignItems?)AlignItems.Center);
                builder.AddAttribute(54, "ChildContent", (RenderFragment)(controls =>
                {
                    controls.OpenComponent<JobResourceAllocation>(55);
                    controls.AddAttribute(56, "Mode", JobType.generator);
                    controls.AddComponentReferenceCapture(57, component => resource_allocation = (JobResourceAllocation)component);
                    controls.CloseComponent();

                    // Stop shows while the generator runs and Start shows otherwise. Start is
                    // disabled while StaticRuntime.BetaLockout.IsSoftLocked is true.
                    if (app_data.State.Runtime.VanityGenerator.IsRunning)
                    {
                        controls.OpenComponent<MudButton>(58);
                        controls.AddAttribute(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Stop));
                        controls.AddAttribute(60, "Variant", Variant.Text);
                        controls.AddAttribute(61, "Color", Color.Error);
                        controls.AddAttribute(62, "ChildContent", (RenderFragment)(label => label.AddContent(63, "Stop")));
                        controls.CloseComponent();
                    }
                    else if (jobs.Count > 0)
                    {
                        controls.OpenComponent<MudButton>(64);
                        controls.AddAttribute(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Start));
                        controls.AddAttribute(66, "Variant", Variant.Text);
                        controls.AddAttribute(67, "Color", Color.Primary);
                        controls.AddAttribute(68, "Disabled", StaticRuntime.BetaLockout.IsSoftLocked);
                        controls.AddAttribute(69, "ChildContent", (RenderFragment)(label => label.AddContent(70, "Start")));
                        controls.CloseComponent();
                    }
                }));
                builder.CloseComponent();
                builder.CloseElement();

                // Each row is a KeyValuePair of query and results. The sort labels order rows by
                // creation date, by the regex input text and by the number of results.
                builder.OpenComponent<MudTable<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>>>(71);
                builder.AddAttribute(72, "Items", jobs);
                builder.AddAttribute(73, "Hover", true);
                builder.AddAttribute(74, "Breakpoint", Breakpoint.Sm);
                builder.AddAttribute(75, "LoadingProgressColor", Color.Info);
                builder.AddAttribute(76, "SortLabel", "Sort By");
                builder.AddAttribute(77, "HeaderContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudTh>(78);
                    header.AddAttribute(79, "ChildContent", (RenderFragment)(th =>
                    {
                        th.OpenComponent<MudTableSortLabel<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>>>(80);
                        th.AddAttribute(81, "SortBy", new Func<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>, object>(x => x.Key.DateCreated));
                        th.AddAttribute(82, "ChildContent", (RenderFragment)(label => label.AddContent(83, "Date Added")));
                        th.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<MudTh>(84);
                    header.AddAttribute(85, "ChildContent", (RenderFragment)(th =>
                    {
                        th.OpenComponent<MudTableSortLabel<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>>>(86);
                        th.AddAttribute(87, "SortBy", new Func<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>, object>(x => x.Key.VanityRegex.InputText));
                        th.AddAttribute(88, "ChildContent", (RenderFragment)(label => label.AddContent(89, "Search Criteria")));
                        th.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<MudTh>(90);
                    header.AddAttribute(91, "ChildContent", (RenderFragment)(th =>
                    {
                        th.OpenComponent<MudTableSortLabel<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>>>(92);
                        th.AddAttribute(93, "SortBy", new Func<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>, object>(x => x.Value.Count()));
                        th.AddAttribute(94, "ChildContent", (RenderFragment)(label => label.AddContent(95, "Status")));
                        th.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<MudTh>(96);
                    header.AddAttribute(97, "ChildContent", (RenderFragment)(th => th.AddContent(98, "Actions")));
                    header.CloseComponent();
                }));
                // context is the row's pair, and the cell lambdas capture it so each button acts
                // on its own query and results.
                builder.AddAttribute(99, "RowTemplate", (RenderFragment<KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>>>)(context => row =>
                {
                    row.OpenComponent<MudTd>(100);
                    row.AddAttribute(101, "DataLabel", "Date Added");
                    row.AddAttribute(102, "ChildContent", (RenderFragment)(cell =>
                        cell.AddContent(103, context.Key.DateCreated.ToLocalTime())));
                    row.CloseComponent();

                    row.OpenComponent<MudTd>(104);
                    row.AddAttribute(105, "DataLabel", "Search Criteria");
                    row.AddAttribute(106, "ChildContent", (RenderFragment)(cell =>
                    {
                        cell.OpenComponent<MudButton>(107);
                        cell.AddAttribute(108, "Typo", "Typo.caption");
                        // Clicking the criteria description opens a dialog showing the whole
                        // query.
                        cell.AddAttribute(109, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowQueryInfoDialog(context.Key)));
                        cell.AddAttribute(110, "ChildContent", (RenderFragment)(label =>
                            label.AddContent(111, context.Key.VanityRegex.RequirementsDescription)));
                        cell.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<MudTd>(112);
                    row.AddAttribute(113, "DataLabel", "Status");
                    row.AddAttribute(114, "ChildContent", (RenderFragment)(cell =>
                    {
                        // Counts the pairs the result dictionary enumerates. For example, 0 shows
                        // a disabled red button reading Searching... while the generator runs, or
                        // None when it is stopped. A count of 3 shows a green "3 Found" button
                        // that opens the results dialog.
                        var found = context.Value.Count<KeyValuePair<NewVaultItemArgs, object>>();
                        if (found == 0)
                        {
                            cell.OpenComponent<MudButton>(115);
                            cell.AddAttribute(116, "Disabled", true);
                            cell.AddAttribute(117, "Color", Color.Error);
                            if (app_data.State.Runtime.VanityGenerator.IsRunning)
                                cell.AddAttribute(118, "ChildContent", (RenderFragment)(label => label.AddContent(119, "Searching...")));
                            else
                                cell.AddAttribute(120, "ChildContent", (RenderFragment)(label => label.AddContent(121, "None")));
                            cell.CloseComponent();
                        }
                        else
                        {
                            cell.OpenComponent<MudButton>(122);
                            cell.AddAttribute(123, "Color", Color.Success);
                            cell.AddAttribute(124, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAccountsOverlay(context.Key, context.Value)));
                            cell.AddAttribute(125, "ChildContent", (RenderFragment)(label =>
                            {
                                label.AddContent(126, found);
                                label.AddContent(127, " Found");
                            }));
                            cell.CloseComponent();
                        }
                    }));
                    row.CloseComponent();

                    row.OpenComponent<MudTd>(128);
                    row.AddAttribute(129, "DataLabel", "Action");
                    row.AddAttribute(130, "ChildContent", (RenderFragment)(cell =>
                    {
                        cell.OpenComponent<MudButton>(131);
                        cell.AddAttribute(132, "Color", Color.Error);
                        // Delete asks for confirmation in ShowDeleteJobOverlay before anything is
                        // removed.
                        cell.AddAttribute(133, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDeleteJobOverlay(context.Key, context.Value)));
                        cell.AddAttribute(134, "ChildContent", (RenderFragment)(label => label.AddContent(135, "Delete")));
                        cell.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        protected override void OnInitialized()
        {
            // Runs before the handler is attached and before any render, so jobs is non-null when
            // BuildRenderTree first reads it.
            RefreshJobs();
            // The handler is attached to the results of the selected VaultItemType, moved when
            // the type changes and detached in Dispose. It refreshes the job list whenever the
            // generator adds a match.
            app_data.State.VanityResults[VaultItemType].OnAdd += FoundAddress;
        }

        /// <summary>
        /// Detaches from the collection of the current VaultItemType. That is the collection the
        /// handler is on, because OnItemTypeChange moves it on every type change.
        /// </summary>
        public void Dispose()
        {
            app_data.State.VanityResults[VaultItemType].OnAdd -= FoundAddress;
        }

        /// <summary>
        /// Text that does not parse as a VaultItemType name or number, or that names the type
        /// already selected, leaves everything unchanged. Otherwise the handler moves to the new
        /// type's results, the generator is stopped, and jobs is reloaded for the new type before
        /// re-rendering.
        /// </summary>
        private async Task OnItemTypeChange(string text)
        {
            if (!Enum.TryParse<VaultItemType>(text, out var type))
                return;

            if (VaultItemType == type)
                return;

            // Detaching must happen before VaultItemType is reassigned. Once it changes, the old
            // collection is no longer reached through the indexer, and Dispose would detach from
            // the wrong one.
            app_data.State.VanityResults[VaultItemType].OnAdd -= FoundAddress;
            VaultItemType = type;
            app_data.State.VanityResults[VaultItemType].OnAdd += FoundAddress;
            // The generator was started with the previous type's running queries and results
            // collection, so it is stopped here rather than left running on them.
            app_data.State.Runtime.VanityGenerator.Stop();

            RefreshJobs();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Takes BaseRegexSearchSettings.Banano and sets its AllowedCharacters to null for the
        /// advanced creator, whereas the basic creator receives BaseSettings unchanged.
        /// </summary>
        private BaseRegexSearchSettings GetRegexSettings()
        {
            var settings = BaseRegexSearchSettings.Banano;
            settings.AllowedCharacters = null;

            return settings;
        }

        /// <summary>
        /// Replaces jobs with the current pairs for VaultItemType from the state. On the first call
        /// jobs is null, so the ?. skips the Clear.
        /// </summary>
        private void RefreshJobs()
        {
            jobs?.Clear();
            jobs = app_data.State.GetAllVanityJobsAndResults(VaultItemType);
        }

        #region Searches
        /// <summary>
        /// Handles a search submitted by either creator. The query is registered as a results group
        /// and as a request for the current type, the running query set is updated and jobs is
        /// reloaded. Only the first search on an empty list starts the generator automatically.
        /// Later searches restart it when it is already running and otherwise leave it stopped.
        /// </summary>
        private async Task Add(RegexGenDescription r)
        {
            var query = new VanityQuery { VanityRegex = r };
            app_data.State.VanityResults[this.VaultItemType].TryAddGroup(query);
            app_data.State.VanityQueryRequests[this.VaultItemType].TryAdd(query);

            app_data.State.UpdateRunningVanityQueries();

            // Captured before RefreshJobs so the count before the add can be compared with the
            // count after. Example: 0 before and 1 after starts the generator, while 2 before and
            // 3 after only restarts a generator that is already running.
            bool should_start = jobs.Count == 0;
            RefreshJobs();

            if (should_start && jobs.Count == 1)
            {
                // Waits about 100 ms on a pool thread before calling Start. Start reads
                // resource_allocation, which is captured only after a render has drawn the job
                // controls, and before this add the list was empty, so those controls were not in
                // the tree.
                await Task.Run(() => {
                    Thread.Sleep(100);
                });
                await Start();
            }
            else
            {
                // Restart is given app_data, the same state the query was just added to.
                if (app_data.State.Runtime.VanityGenerator.IsRunning)
                    app_data.State.Runtime.VanityGenerator.Restart(app_data);
            }
        }

        /// <summary>
        /// Callback handed to the results dialog. It removes one found result from its query's
        /// group, reloads jobs and re-renders so the Found count drops, and it returns true in
        /// every case.
        /// </summary>
        private bool DeleteResult(KeyValuePair<VanityQuery, NewVaultItemArgs> entry)
        {
            app_data.State.VanityResults[this.VaultItemType].Remove(entry.Key, entry.Value);
            RefreshJobs();

            StateHasChanged();

            return true;
        }

        /// <summary>
        /// Splits threads between generator and breaker jobs using the allocation component,
        /// awaiting both settings before the generator starts on the CPU with the current type's
        /// running queries and results collection. Requires resource_allocation to have been
        /// captured.
        /// </summary>
        private async Task Start()
        {
            await app_data.State.Runtime.SetThreadCount(JobType.generator, resource_allocation.GetAllocatedThreads(), app_data);
            await app_data.State.Runtime.SetThreadCount(JobType.breaker, resource_allocation.GetOpposingAllocatedThreads(), app_data);

            app_data.State.Runtime.VanityGenerator.Start(
                VanityGenSettings.ComputeMethod.cpu,
                this.VaultItemType,
                app_data.State.Runtime.RunningVanities[this.VaultItemType],
                app_data.State.VanityResults[this.VaultItemType]
            );

            StateHasChanged();
        }

        /// <summary>
        /// Stops the generator and re-renders so the Start button, the warning icon and the None
        /// status labels replace their running counterparts.
        /// </summary>
        private void Stop()
        {
            app_data.State.Runtime.VanityGenerator.Stop();

            StateHasChanged();
        }

        /// <summary>
        /// This can be raised from generator work rather than the renderer, so the refresh and
        /// the re-render are marshalled through InvokeAsync.
        /// </summary>
        private void FoundAddress(object? sender, NewVaultItemArgs r)
        {
            InvokeAsync(() => { RefreshJobs(); StateHasChanged(); });
        }

        /// <summary>
        /// Opens the full-screen results dialog with the query and DeleteResult as its Delete
        /// callback. It then waits until the dialog closes and re-renders so that counts changed by
        /// deletions inside it are shown.
        /// </summary>
        private async Task ShowAccountsOverlay(VanityQuery vanity, SurrogateDictionary<NewVaultItemArgs> results)
        {
            var options = new DialogOptions { FullScreen = true, CloseButton = false };

            var parameters = new DialogParameters {
                {"Vanity", vanity},
                {"Delete", new Func<KeyValuePair<VanityQuery, NewVaultItemArgs>, bool>(DeleteResult)}
            };
            var result = dialogue_service.Show<VanityAccounts_Dialog>("Generated Results", parameters, options);
            var data = await result.Result;

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Removes a whole search after confirmation; a cancelled dialog returns before any state
        /// changes. The request is removed before UpdateRunningVanityQueries is called, mirroring
        /// the order Add uses. After that the results group is removed and all state is saved.
        /// </summary>
        private async Task ShowDeleteJobOverlay(VanityQuery vanity, SurrogateDictionary<NewVaultItemArgs> results)
        {
            var confirm = await dialogue_service.Show<DeleteVanityJob_Dialog>("Remove Search?").Result;
            if (confirm.Canceled)
            {
                return;
            }

            app_data.State.VanityQueryRequests[VaultItemType].TryRemove(vanity);
            app_data.State.UpdateRunningVanityQueries();
            app_data.State.VanityResults[VaultItemType].TryRemoveGroup(vanity);

            app_data.State.SaveAll();
            snack_bar.Add("Successfully removed search criteria.", Severity.Success);

            // jobs is reloaded before the check below, which depends on its new count.
            await InvokeAsync(RefreshJobs);
            // A running generator takes up the changed query set, as after Add, or stops when no
            // search is left.
            if (app_data.State.Runtime.VanityGenerator.IsRunning)
            {
                if (jobs.Count == 0)
                    app_data.State.Runtime.VanityGenerator.Stop();
                else
                    app_data.State.Runtime.VanityGenerator.Restart(app_data);
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Shows the query's details in a dialog and waits for it to close; no state changes.
        /// </summary>
        private async Task ShowQueryInfoDialog(VanityQuery query)
        {
            var options = new DialogOptions() { };

            var parameters = new DialogParameters {
                {"Query", query}
            };

            var result = dialogue_service.Show<VanityQueryInfo_Dialog>("Search Info", parameters, options);

            var data = await result.Result;
        }
        #endregion
    }
}
