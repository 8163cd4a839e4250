/*
 * Builds a dashboard page of three cards, for the vault, the generator and the breaker. Each card
 * has a heading link to its own page and a short list of status rows. BuildRenderTree writes the
 * whole tree by hand. Every figure is read from the injected AppData state at render time through
 * the small counting helpers below, so nothing is kept between renders. The vault card asks the
 * active vault for items only while it is loaded. The vault selector in that card's header
 * triggers a re-render when the chosen vault changes or is locked, and that re-render is what
 * keeps the vault rows current.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Bip39Fast.RecoveryCore;
using BetterLists;
using Renbelia.Allatec.Vault.Data.State.Vanity;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Keychain;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Vault;
using MudBlazor;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using static Renbelia.Allatec.Vault.Data.State.Vanity.VanityGenSettings;
using TextCopy;

namespace Renbelia.Allatec.Vault.Shared.MainView
{
    /// <summary>
    /// Derives from ComponentBase directly and overrides BuildRenderTree instead of using Razor
    /// markup, so every sequence number passed to the builder calls is written out by hand.
    /// </summary>
    public class Dashboard :
        ComponentBase
    {
        /// <summary>
        /// Each icon constant is SVG path markup passed to a list item's Icon parameter. One
        /// constant can serve several rows, as SearchIcon does for both the searches row and the
        /// searches-without-results row.
        /// </summary>
        private const string InboxIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 3H4.99c-1.11 0-1.98.89-1.98 2L3 19c0 1.1.88 2 1.99 2H19c1.1 0 2-.9 2-2V5c0-1.11-.9-2-2-2zm0 12h-4c0 1.66-1.35 3-3 3s-3-1.34-3-3H4.99V5H19v10z\"/>";
        private const string LockIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm-6 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2zm3.1-9H8.9V6c0-1.71 1.39-3.1 3.1-3.1 1.71 0 3.1 1.39 3.1 3.1v2z\"/>";
        private const string LockOpenIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 17c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2zm6-9h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6h1.9c0-1.71 1.39-3.1 3.1-3.1 1.71 0 3.1 1.39 3.1 3.1v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm0 12H6V10h12v10z\"/>";
        private const string InfoIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z\"/>";
        private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string SearchIconAlt = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private MudTheme theme { get; set; }
        [Inject]
        private IDialogService dialog_service { get; set; }
        [Inject]
        private ISnackbar snack_bar { get; set; }
        [Inject]
        private NavigationManager navigation { get; set; }
        /// <summary>
        /// Every figure on the page comes from this state. Vault items come from
        /// State.Vaults.Active, generator and breaker status from State.Runtime, and search figures
        /// from State.GetAllVanityJobsAndResults.
        /// </summary>
        [Inject]
        private AppData app_data { get; set; }

        /// <summary>
        /// Chooses which vanity queries and results the search helpers count. It is a plain public
        /// field, not a [Parameter] property, so Blazor does not assign it from attributes given in
        /// markup.
        /// </summary>
        public VaultItemType item_type;

        /// <summary>
        /// Sequence numbers must stay fixed for each call site so the renderer's diff can match
        /// frames across renders. The jumps to 20, 60 and 90 give each card its own range. Numbers
        /// inside the nested RenderFragment lambdas continue the count of the enclosing builder.
        /// Reusing a number at another call site, or renumbering, makes the diff treat frames as
        /// new.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rendered first and with no attributes, so it appears above the intro and the cards
            // on every render.
            builder.OpenComponent<KeychainSetupPrompt>(0);
            builder.CloseComponent();

            builder.OpenComponent<InfoHelper>(1);
            builder.AddAttribute(2, "SaveTag", "dashboard");
            builder.AddAttribute(3, "Header", "Dashboard");
            // The cast gives the lambda a delegate type. Without it, AddAttribute cannot take the
            // lambda, and InfoHelper would not receive it as a RenderFragment.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(intro =>
            {
                intro.OpenComponent<MudText>(5);
                intro.AddAttribute(6, "Style", "padding-bottom: 10px;");
                intro.AddAttribute(7, "Typo", Typo.h6);
                intro.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, "Allatec Vault Dashboard")));
                intro.CloseComponent();

                intro.OpenComponent<MudText>(10);
                intro.AddAttribute(11, "Style", "padding-bottom: 10px;");
                // AddMarkupContent inserts the text as raw HTML, while AddContent at 62 and 71
                // inserts encoded text. Any markup added to this string is therefore rendered as
                // markup.
                intro.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(13, "Allatec Vault is an offline encrypted data storage tool.")));
                intro.CloseComponent();

                intro.OpenComponent<MudText>(14);
                intro.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Below is a quick overview of what you currently have stored using the software, including the status of ongoing address searches and recovery tools.")));
                intro.CloseComponent();

                intro.AddMarkupContent(17, "<div style=\"height: 30px;\"></div>");
            }));
            builder.CloseComponent();

            // Vault card
            builder.OpenComponent<MudCard>(20);
            builder.AddAttribute(21, "Style", "margin-bottom: 10px;");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(23);
                card.AddAttribute(24, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudLink>(25);
                    header.AddAttribute(26, "Typo", Typo.h4);
                    header.AddAttribute(27, "Href", "/mainview/vault");
                    header.AddAttribute(28, "ChildContent", (RenderFragment)(link => link.AddContent(29, "Vault")));
                    header.CloseComponent();

                    header.OpenComponent<VaultSelectionComboBox>(30);
                    header.AddAttribute(31, "NavToLockedVaultButtonEnabled", true);
                    header.AddAttribute(32, "ShowLockOption", true);
                    // Both callbacks ignore their argument and only schedule a re-render through
                    // InvokeAsync, which runs StateHasChanged on the renderer's synchronization
                    // context. This lets the IsLoaded branch and the counts below reflect a newly
                    // chosen or just-locked vault.
                    header.AddAttribute<VaultProfile>(33, "OnValueChanged", EventCallback.Factory.Create<VaultProfile>(this, () => InvokeAsync(StateHasChanged)));
                    header.AddAttribute(34, "OnLock", EventCallback.Factory.Create(this, () => InvokeAsync(StateHasChanged)));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardContent>(35);
                card.AddAttribute(36, "ChildContent", (RenderFragment)(content =>
                {
                    // The three vault helpers call ViewItems on the active vault, so they are
                    // called only inside this branch. When the vault is not loaded, a single
                    // clickable row linking to the vault page takes their place.
                    if (app_data.State.Vaults.Active.IsLoaded)
                    {
                        content.OpenComponent<MudList<string>>(37);
                        content.AddAttribute(38, "ChildContent", (RenderFragment)(list =>
                        {
                            list.OpenComponent<MudListItem<string>>(39);
                            // Each row recomputes its figure during render, so ViewItems runs
                            // three times per render. The last two rows split the same items on
                            // HasPassword true or false. For example, 7 items with 3 having a
                            // password show 7, 3 and 4.
                            list.AddAttribute(40, "Text", GetTotalItemsCount().ToString() + " Total Items");
                            list.AddAttribute(41, "Icon", InboxIcon);
                            list.CloseComponent();

                            list.OpenComponent<MudListItem<string>>(42);
                            list.AddAttribute(43, "Text", GetEncryptedVaultItemCount().ToString() + " Items With Passwords");
                            list.AddAttribute(44, "Icon", LockIcon);
                            list.CloseComponent();

                            list.OpenComponent<MudListItem<string>>(45);
                            list.AddAttribute(46, "Text", GetUnEncryptedVaultItemCount().ToString() + " Items Without Passwords");
                            list.AddAttribute(47, "Icon", LockOpenIcon);
                            list.CloseComponent();
                        }));
                        content.CloseComponent();
                    }
                    else
                    {
                        content.OpenComponent<MudList<string>>(48);
                        // Clickable makes the list respond to clicks, and the item's Href sends
                        // the user to the vault page.
                        content.AddAttribute(49, "Clickable", true);
                        content.AddAttribute(50, "ChildContent", (RenderFragment)(list =>
                        {
                            list.OpenComponent<MudListItem<string>>(51);
                            list.AddAttribute(52, "Text", "Vault is Locked");
                            list.AddAttribute(53, "Icon", InfoIcon);
                            list.AddAttribute(54, "Href", "/mainview/vault");
                            list.CloseComponent();
                        }));
                        content.CloseComponent();
                    }
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            // Generator card
            builder.OpenComponent<MudCard>(60);
            builder.AddAttribute(61, "Style", "margin-bottom: 10px;");
            builder.AddAttribute(62, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(63);
                card.AddAttribute(64, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudLink>(65);
                    header.AddAttribute(66, "Typo", Typo.h4);
                    header.AddAttribute(67, "Href", "/mainview/generator");
                    header.AddAttribute(68, "ChildContent", (RenderFragment)(link => link.AddContent(69, "Generator")));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardContent>(70);
                card.AddAttribute(71, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudList<string>>(72);
                    content.AddAttribute(73, "ChildContent", (RenderFragment)(list =>
                    {
                        list.OpenComponent<MudListItem<string>>(74);
                        // The status is sampled only when this component renders. Nothing here
                        // re-renders when the generator starts or stops, so the text can lag until
                        // the next render.
                        list.AddAttribute(75, "Text", app_data.State.Runtime.VanityGenerator.IsRunning ? "Running" : "Idle");
                        list.AddAttribute(76, "Icon", InfoIcon);
                        list.CloseComponent();

                        list.OpenComponent<MudListItem<string>>(77);
                        // Each search row calls GetAllVanityJobsAndResults again for the same
                        // item_type, so the four figures come from four separate reads of the
                        // state.
                        list.AddAttribute(78, "Text", GetSearchesCount().ToString() + " Searches");
                        list.AddAttribute(79, "Icon", SearchIcon);
                        list.CloseComponent();

                        list.OpenComponent<MudListItem<string>>(80);
                        list.AddAttribute(81, "Text", GetSearchesWithResultsCount().ToString() + " Searches with Results");
                        list.AddAttribute(82, "Icon", SearchIconAlt);
                        list.CloseComponent();

                        list.OpenComponent<MudListItem<string>>(83);
                        list.AddAttribute(84, "Text", GetSearchesWithoutResultsCount().ToString() + " Searches Without Results");
                        list.AddAttribute(85, "Icon", SearchIcon);
                        list.CloseComponent();

                        list.OpenComponent<MudListItem<string>>(86);
                        // This row sums result counts, so it can exceed the searches row. For
                        // example, 2 queries with 3 results each show 2 searches and 6 results.
                        list.AddAttribute(87, "Text", GetTotalSearchResultCount().ToString() + " Total Search Results");
                        list.AddAttribute(88, "Icon", SearchIconAlt);
                        list.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();

            // Breaker card
            builder.OpenComponent<MudCard>(90);
            builder.AddAttribute(91, "Style", "margin-bottom: 10px;");
            builder.AddAttribute(92, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(93);
                card.AddAttribute(94, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudLink>(95);
                    header.AddAttribute(96, "Typo", Typo.h4);
                    header.AddAttribute(97, "Href", "/mainview/breaker");
                    header.AddAttribute(98, "ChildContent", (RenderFragment)(link => link.AddContent(99, "Breaker")));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardContent>(100);
                card.AddAttribute(101, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudList<string>>(102);
                    content.AddAttribute(103, "ChildContent", (RenderFragment)(list =>
                    {
                        list.OpenComponent<MudListItem<string>>(104);
                        // The breaker status reads Bip39Recovery.IsRunning under the same
                        // render-time rule as the generator status.
                        list.AddAttribute(105, "Text", app_data.State.Runtime.Bip39Recovery.IsRunning ? "Running" : "Idle");
                        list.AddAttribute(106, "Icon", InfoIcon);
                        list.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Counts the queries under item_type, as the with and without results counts do, so the
        /// three figures add up.
        /// </summary>
        private int GetSearchesCount()
        {
            return app_data.State.GetAllVanityJobsAndResults(item_type).Count;
        }

        private int GetTotalItemsCount()
        {
            // All three vault helpers pass the same null filter, so they count the same item set.
            // This uses the collection's Count property, while the next two filter with LINQ Where
            // and Count().
            return app_data.State.Vaults.Active.ViewItems(filter: null).Count;
        }

        private int GetEncryptedVaultItemCount()
        {
            return app_data.State.Vaults.Active.ViewItems(filter: null).Where(x => x.HasPassword).Count();
        }

        private int GetUnEncryptedVaultItemCount()
        {

            // An item lands here only when HasPassword is false. Because a bool has no third
            // value, this count and the one above together equal the total.
            return app_data.State.Vaults.Active.ViewItems(filter: null).Where(x => x.HasPassword == false).Count();

        }

        /// <summary>
        /// Each entry pairs a query with its result collection, and a query counts as having
        /// results when that collection is non-empty. With and without results split the entries
        /// under item_type. For example, 5 queries where 2 have results give 2 and 3.
        /// </summary>
        private int GetSearchesWithResultsCount()
        {
            // GetAllVanityJobsAndResults is scoped by item_type, as GetSearchesCount is.
            return app_data.State.GetAllVanityJobsAndResults(item_type).Where(vj => vj.Value.Count() > 0).Count();
        }

        private int GetSearchesWithoutResultsCount()
        {
            // A query lands here when LINQ Count() over its result collection is zero. A query
            // with no results yet is counted here, not among the searches with results.
            return app_data.State.GetAllVanityJobsAndResults(item_type).Where(vj => vj.Value.Count() == 0).Count();
        }

        /// <summary>
        /// Adds up the result counts of every query under item_type. For example, queries with 0, 4
        /// and 1 results give 5. Zero queries give 0.
        /// </summary>
        private int GetTotalSearchResultCount()
        {
            int count = 0;
            foreach (KeyValuePair<VanityQuery, SurrogateDictionary<NewVaultItemArgs>> x in app_data.State.GetAllVanityJobsAndResults(item_type))
            {
                // Each query's result collection is counted with LINQ Count(), and the running sum
                // starts from 0.
                count += x.Value.Count();
            }
            return count;
        }

        /// <summary>
        /// Starts the generator on the CPU for Ethereum. It passes the query list and the result
        /// store found under item_type. Indexing RunningVanities[item_type] throws
        /// KeyNotFoundException if the dictionary has no entry for item_type.
        /// </summary>
        void Start()
        {
            app_data.State.Runtime.VanityGenerator.Start(VanityGenSettings.ComputeMethod.cpu, VaultItemType.Ethereum, app_data.State.Runtime.RunningVanities[item_type], app_data.State.VanityResults[item_type]);
            StateHasChanged();
        }

        
    }
}
