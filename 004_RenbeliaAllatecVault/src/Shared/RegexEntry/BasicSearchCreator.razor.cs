/*
 * Lets a user build a list of regex search criteria in a table and turns them into one
 * RegexGenDescription. The markup is built by hand in BuildRenderTree. With no criteria it renders
 * only an "Add Search" button. Once a criterion exists it renders a Cancel button, one table row
 * per criterion, add and submit buttons, and a preview with an estimated generation time. Every
 * edit changes the shared searches list and re-renders; GetRegex calls EnsureValidRange on each
 * criterion, checks ValidateKeyPhrase and combines the results. OnExpand fires when the list goes
 * from empty to one entry, OnClose when it becomes empty, and OnSubmit receives the combined
 * description before the list is cleared.
 */
using Renbelia.Allatec.Vault.Shared.Data.Static;
using Renbelia.Allatec.Vault.Shared.General.RegexEntry;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Utility;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Utility.Regex;

namespace Renbelia.Allatec.Vault.Shared.RegexEntry
{
    public class BasicSearchCreator : ComponentBase
    {
        /// <summary>
        /// SVG path markup handed to MudBlazor icon attributes; each icon is reused in more than
        /// one place, so they are kept as constants.
        /// </summary>
        private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
        private const string CancelIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";
        private const string WarningIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>";

        /// <summary>
        /// Captions are inline-block so a label and its value sit on one line; the second style
        /// switches the value to the OverpassMono font.
        /// </summary>
        private const string PlainCaptionStyle = "display: inline-block;";
        private const string MonoCaptionStyle = "display: inline-block; font-family: OverpassMono;";

        [Inject]
        private AppData app_data { get; set; }

        [Inject]
        private IDialogService dialog_service { get; set; }

        [Inject]
        private ISnackbar snack_bar { get; set; }

        /// <summary>
        /// Passed to IRegexSearch.FromName for every criterion except "Has Prefix", which gets
        /// BaseRegexSearchSettings.Manual. It also supplies the criteria names and the MinIndex,
        /// MaxIndex and FreeRange limits used by the fields below.
        /// </summary>
        [Parameter, EditorRequired]
        public BaseRegexSearchSettings BaseSettings { get; set; }

        /// <summary>
        /// Receives the combined description when Submit gets a non-null result from GetRegex.
        /// </summary>
        [Parameter, EditorRequired]
        public EventCallback<RegexGenDescription> OnSubmit { get; set; }

        [Parameter]
        public EventCallback OnExpand { get; set; }

        [Parameter]
        public EventCallback OnClose { get; set; }


        /// <summary>
        /// The criteria in display order; this list is the component's editing state, shown by the
        /// table and read by GetRegex.
        /// </summary>
        private List<IRegexSearch> searches = new List<IRegexSearch>();

        /// <summary>
        /// True while at least one criterion exists, the same condition that picks the table layout
        /// in BuildRenderTree.
        /// </summary>
        public bool Expanded => searches.Any();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Collapsed state: only the add button, which creates a "Contains" criterion. Both the
            // menu and its button are disabled while StaticRuntime.BetaLockout.IsSoftLocked is
            // set.
            if (searches.Count == 0)
            {
                builder.OpenComponent<MudMenu>(0);
                builder.AddAttribute(1, "Disabled", StaticRuntime.BetaLockout.IsSoftLocked);
                builder.AddAttribute(2, "ActivatorContent", (RenderFragment)(activator =>
                {
                    activator.OpenComponent<MudButton>(3);
                    activator.AddAttribute(4, "Disabled", StaticRuntime.BetaLockout.IsSoftLocked);
                    activator.AddAttribute(5, "StartIcon", AddIcon);
                    activator.AddAttribute(6, "Color", Color.Primary);
                    activator.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddNewField("Contains")));
                    activator.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, "Add Search")));
                    activator.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            // Expanded state: the activator becomes a Cancel button that calls Clear, emptying the
            // list and returning to the collapsed layout.
            builder.OpenComponent<MudMenu>(10);
            builder.AddAttribute(11, "Disabled", StaticRuntime.BetaLockout.IsSoftLocked);
            builder.AddAttribute(12, "ActivatorContent", (RenderFragment)(activator =>
            {
                activator.OpenComponent<MudButton>(13);
                activator.AddAttribute(14, "Disabled", StaticRuntime.BetaLockout.IsSoftLocked);
                activator.AddAttribute(15, "StartIcon", CancelIcon);
                activator.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
                activator.AddAttribute(17, "Color", Color.Error);
                activator.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, "Cancel")));
                activator.CloseComponent();
            }));
            builder.CloseComponent();

            // Header cells; their order must match the five MudTd cells emitted for each row
            // below.
            RenderFragment header_content = header =>
            {
                header.OpenComponent<MudTh>(26);
                header.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddContent(28, "Actions")));
                header.CloseComponent();

                header.OpenComponent<MudTh>(30);
                header.AddAttribute(31, "ChildContent", (RenderFragment)(content => content.AddContent(32, "Criteria")));
                header.CloseComponent();

                header.OpenComponent<MudTh>(34);
                header.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddContent(36, "Phrase")));
                header.CloseComponent();

                header.OpenComponent<MudTh>(38);
                header.AddAttribute(39, "ChildContent", (RenderFragment)(content => content.AddContent(40, "Starting Point")));
                header.CloseComponent();

                header.OpenComponent<MudTh>(42);
                header.AddAttribute(43, "ChildContent", (RenderFragment)(content => content.AddContent(44, "Allowed Range")));
                header.CloseComponent();
            };

            // Row template that MudTable calls once per item of searches; context is that row's
            // criterion, and the callbacks below edit it in place.
            RenderFragment<IRegexSearch> row_template = context => row =>
            {
                row.OpenComponent<MudTd>(46);
                row.AddAttribute(47, "DataLabel", "Actions");
                row.AddAttribute(48, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenElement(49, "div");
                    cell.AddAttribute(50, "style", "width: 60px;");
                    // The remove button only appears with two or more criteria, so the last row
                    // cannot be removed on its own; Cancel empties the list instead.
                    if (searches.Count > 1)
                    {
                        cell.OpenComponent<MudTooltip>(51);
                        cell.AddAttribute(52, "Text", "Remove criteria.");
                        cell.AddAttribute(53, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIconButton>(54);
                            tooltip.AddAttribute(55, "Size", Size.Small);
                            tooltip.AddAttribute(56, "Icon", CancelIcon);
                            tooltip.AddAttribute(57, "Color", Color.Error);
                            tooltip.AddAttribute(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveMethod(context)));
                            tooltip.CloseComponent();
                        }));
                        cell.CloseComponent();
                    }
                    cell.CloseElement();
                }));
                row.CloseComponent();

                row.OpenComponent<MudTd>(60);
                row.AddAttribute(61, "DataLabel", "Criteria");
                row.AddAttribute(62, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenComponent<MudSelect<string>>(63);
                    cell.AddAttribute(64, "Value", context.Name);
                    // Picking a different name does not rename the criterion; MethodChangeRequest
                    // replaces it with a new instance built for that name.
                    cell.AddAttribute(65, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => MethodChangeRequest(context, v)));
                    cell.AddAttribute(66, "Margin", Margin.Dense);
                    cell.AddAttribute(67, "Style", "width: 120px;");
                    cell.AddAttribute(68, "ChildContent", (RenderFragment)(items =>
                    {
                        // The option list is computed from the current searches on every render,
                        // so it can vary with the criteria already present.
                        foreach (var option in BaseSettings.AllOptions(searches))
                        {
                            items.OpenComponent<MudSelectItem<string>>(69);
                            items.AddAttribute(70, "Value", option);
                            items.CloseComponent();
                        }
                    }));
                    cell.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<MudTd>(72);
                row.AddAttribute(73, "DataLabel", "Phrase");
                row.AddAttribute(74, "Style", "width: 200%; min-width: 250px;");
                row.AddAttribute(75, "ChildContent", (RenderFragment)(cell =>
                {
                    // Criteria without drop-down phrases get free text limited to FreeRange
                    // characters; the others get a select over DropDownKeyPhrases.
                    if (context.DropDownKeyPhrases == null || context.DropDownKeyPhrases.Count == 0)
                    {
                        cell.OpenComponent<MudTextField<string>>(76);
                        cell.AddAttribute(77, "MaxLength", BaseSettings.FreeRange);
                        cell.AddAttribute(78, "Margin", Margin.Dense);
                        cell.AddAttribute(79, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, async (KeyboardEventArgs e) =>
                        {
                            // Each key press hands UpdateInfo, marshalled through InvokeAsync, to
                            // EventHelper.InvokeDelayed with 100. The range checks and the preview
                            // re-render are therefore driven from that call rather than run
                            // directly inside the key handler.
                            await EventHelper.InvokeDelayed(new Action(async () => await InvokeAsync(UpdateInfo)), 100);
                        }));
                        // The label shows the first ValidateKeyPhrase message, and the warning
                        // adornment below appears while any message exists. ValidateKeyPhrase is
                        // evaluated separately for each of these on every render.
                        cell.AddAttribute(80, "Label", context.ValidateKeyPhrase().FirstOrDefault());
                        cell.AddAttribute(81, "Immediate", true);
                        cell.AddAttribute(82, "Adornment", context.ValidateKeyPhrase().Any() ? Adornment.End : Adornment.None);
                        cell.AddAttribute(83, "AdornmentColor", Color.Error);
                        cell.AddAttribute(84, "AdornmentIcon", WarningIcon);
                        // With suppression off, the field keeps showing KeyPhraseProtected even
                        // while focused. A value changed elsewhere, such as by a method change, is
                        // then displayed at once.
                        cell.AddAttribute(85, "TextUpdateSuppression", false);
                        cell.AddAttribute(86, "Text", context.KeyPhraseProtected);
                        cell.AddAttribute(87, "TextChanged", EventCallback.Factory.Create<string>(this, (string v) => context.KeyPhraseProtected = v));
                        cell.CloseComponent();
                        return;
                    }

                    cell.OpenComponent<MudSelect<string>>(88);
                    cell.AddAttribute(89, "Margin", Margin.Dense);
                    cell.AddAttribute(90, "OnInternalInputChanged", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
                    {
                        // Same deferred UpdateInfo call as the text field, but here the call is
                        // not awaited.
                        EventHelper.InvokeDelayed(new Action(() => { InvokeAsync(UpdateInfo); }), 100);
                    }));
                    cell.AddAttribute(91, "Adornment", context.ValidateKeyPhrase().Any() ? Adornment.End : Adornment.None);
                    cell.AddAttribute(92, "AdornmentColor", Color.Error);
                    cell.AddAttribute(93, "AdornmentIcon", WarningIcon);
                    cell.AddAttribute(94, "Immediate", true);
                    cell.AddAttribute(95, "Text", context.KeyPhraseProtected);
                    cell.AddAttribute(96, "TextChanged", EventCallback.Factory.Create<string>(this, (string v) => context.KeyPhraseProtected = v));
                    cell.AddAttribute(97, "ChildContent", (RenderFragment)(items =>
                    {
                        foreach (var phrase in context.DropDownKeyPhrases)
                        {
                            items.OpenComponent<MudSelectItem<string>>(98);
                            items.AddAttribute(99, "Value", phrase);
                            items.CloseComponent();
                        }
                    }));
                    cell.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<MudTd>(101);
                row.AddAttribute(102, "DataLabel", "Starting Point");
                row.AddAttribute(103, "ChildContent", (RenderFragment)(cell =>
                {
                    // Criteria whose UsesStartIndex or UsesAllowedRange is false leave that cell
                    // empty.
                    if (context.UsesStartIndex)
                    {
                        cell.OpenComponent<MudNumericField<int>>(104);
                        cell.AddAttribute(105, "Min", BaseSettings.MinIndex);
                        // The start index maximum leaves room for the phrase and the range after
                        // it. With MaxIndex 30, a 3-character phrase and AllowedRange 2, the field
                        // accepts at most 25; a null phrase counts as length 0.
                        cell.AddAttribute(106, "Max", BaseSettings.MaxIndex - (context.KeyPhrase?.Length ?? 0) - context.AllowedRange);
                        cell.AddAttribute(107, "Margin", Margin.Dense);
                        cell.AddAttribute(108, "Style", "width: 80px;");
                        cell.AddAttribute(109, "Value", context.StartIndex);
                        cell.AddAttribute(110, "ValueChanged", EventCallback.Factory.Create<int>(this, (int v) => context.StartIndex = v));
                        cell.CloseComponent();
                    }
                }));
                row.CloseComponent();

                row.OpenComponent<MudTd>(112);
                row.AddAttribute(113, "DataLabel", "Allowed Range");
                row.AddAttribute(114, "ChildContent", (RenderFragment)(cell =>
                {
                    if (context.UsesAllowedRange)
                    {
                        cell.OpenComponent<MudNumericField<int>>(115);
                        cell.AddAttribute(116, "Min", 0);
                        // The range maximum is what remains of FreeRange after the start index and
                        // phrase: FreeRange 20, StartIndex 5 and a 3-character phrase give at most
                        // 12.
                        cell.AddAttribute(117, "Max", BaseSettings.FreeRange - context.StartIndex - (context.KeyPhrase?.Length ?? 0));
                        cell.AddAttribute(118, "Margin", Margin.Dense);
                        cell.AddAttribute(119, "Style", "width: 80px;");
                        cell.AddAttribute(120, "Value", context.AllowedRange);
                        cell.AddAttribute(121, "ValueChanged", EventCallback.Factory.Create<int>(this, (int v) => context.AllowedRange = v));
                        cell.CloseComponent();
                    }
                }));
                row.CloseComponent();
            };

            builder.OpenComponent<MudTable<IRegexSearch>>(21);
            // Items is the live searches list itself, so adding, removing or replacing criteria
            // shows up on the next render.
            builder.AddAttribute(22, "Items", searches);
            builder.AddAttribute(23, "Dense", true);
            builder.AddAttribute(24, "Hover", false);
            builder.AddAttribute(25, "HeaderContent", header_content);
            builder.AddAttribute(45, "RowTemplate", row_template);
            builder.CloseComponent();

            builder.OpenComponent<MudCardActions>(123);
            builder.AddAttribute(124, "ChildContent", (RenderFragment)(actions =>
            {
                // Appends another "Contains" criterion; OnExpand is not raised again because the
                // list was already non-empty.
                actions.OpenComponent<MudButton>(125);
                actions.AddAttribute(126, "StartIcon", AddIcon);
                actions.AddAttribute(127, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddNewField("Contains")));
                actions.AddAttribute(128, "Color", Color.Success);
                actions.AddAttribute(129, "ChildContent", (RenderFragment)(content => content.AddContent(130, "Add Criteria")));
                actions.CloseComponent();

                actions.OpenComponent<MudSpacer>(132);
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(134);
                // Submit calls GetRegex with errors shown and clears the list only when a
                // description was produced.
                actions.AddAttribute(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(136, "Color", Color.Primary);
                actions.AddAttribute(137, "Variant", Variant.Filled);
                actions.AddAttribute(138, "ChildContent", (RenderFragment)(content => content.AddContent(139, "Submit")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();

            // Emits one caption using five consecutive sequence numbers starting at sequence, so
            // successive calls are spaced at least five apart (140, 146, 152, 158 and 163, 169,
            // 175, 181).
            void AddCaption(int sequence, string style, object text)
            {
                builder.OpenComponent<MudText>(sequence);
                builder.AddAttribute(sequence + 1, "Typo", Typo.caption);
                builder.AddAttribute(sequence + 2, "Style", style);
                builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content => content.AddContent(sequence + 4, text)));
                builder.CloseComponent();
            }

            // Called with show_error false so an invalid phrase yields "N/A" instead of a snackbar
            // on every render. Because GetRegex also calls EnsureValidRange on each criterion,
            // rendering itself runs those calls.
            var desc = GetRegex(false);

            if (desc != null)
            {
                AddCaption(140, PlainCaptionStyle, "Preview: ");
                AddCaption(146, MonoCaptionStyle, desc.GetPreviewAddress(BaseSettings, '#'));
                // An empty div is a block element, so it pushes the estimated-time captions onto a
                // new line below the inline-block preview.
                builder.AddMarkupContent(151, "<div></div>");
                AddCaption(152, PlainCaptionStyle, "Estimated time to generate: ");
                AddCaption(158, MonoCaptionStyle, desc.GetRegexEtaString(app_data.State.Runtime.VanityBenchMark, 13));
                return;
            }

            // Fallback when GetRegex returned null because some criterion has a ValidateKeyPhrase
            // message; its sequence numbers are distinct from the preview branch.
            AddCaption(163, PlainCaptionStyle, "Preview: ");
            AddCaption(169, MonoCaptionStyle, "N/A");
            builder.AddMarkupContent(174, "<div></div>");
            AddCaption(175, PlainCaptionStyle, "Estimated time to generate: ");
            AddCaption(181, MonoCaptionStyle, "N/A");
        }

        /// <summary>
        /// Calls EnsureValidRange on every criterion after an edit and re-renders so the new limits
        /// and preview show. StateHasChanged goes through InvokeAsync because this method is
        /// reached from the delayed callbacks as well as from MethodChangeRequest.
        /// </summary>
        private async Task UpdateInfo()
        {
            foreach (var k in searches)
                k.EnsureValidRange();

            await InvokeAsync(StateHasChanged);
        }

        private async Task AddNewField(string name)
        {
            // "Has Prefix" criteria are built from BaseRegexSearchSettings.Manual rather than the
            // component's BaseSettings; every other name uses BaseSettings.
            if (name == "Has Prefix")
                searches.Add(IRegexSearch.FromName(name, BaseRegexSearchSettings.Manual));
            else
                searches.Add(IRegexSearch.FromName(name, BaseSettings));

            await InvokeAsync(StateHasChanged);

            // A count of 1 here means the list was empty before this call, so OnExpand fires only
            // on the change into the expanded layout.
            if (searches.Count == 1)
                await OnExpand.InvokeAsync();
        }

        private async Task RemoveMethod(IRegexSearch requester)
        {
            searches.Remove(requester);
            await InvokeAsync(StateHasChanged);

            // OnClose is raised only when this removal empties the list, mirroring the OnExpand
            // check in AddNewField.
            if (searches.Count == 0)
                await OnClose.InvokeAsync();
        }

        private async Task MethodChangeRequest(IRegexSearch requester, string new_method)
        {
            // Selecting the current name again keeps the existing criterion and all its settings.
            if (requester.Name == new_method)
                return;

            // Phrase, position and fuzziness of the old criterion are captured before it is
            // removed, so the replacement can inherit them and take the same row.
            var keep = requester.KeyPhrase;

            var old_index = searches.IndexOf(requester);

            var old_fuzzy = requester.IsFuzzy;

            searches.Remove(requester);

            var new_m = (new_method == "Has Prefix") ? IRegexSearch.FromName(new_method, BaseRegexSearchSettings.Manual) : IRegexSearch.FromName(new_method, BaseSettings);

            // A new "Has Prefix" keeps the phrase FromName gave it, while other names inherit the
            // old phrase. Fuzziness carries over only if the new criterion's AllowFuzzy is set;
            // otherwise it is forced off.
            new_m.KeyPhrase = new_method == "Has Prefix" ? new_m.KeyPhrase : keep;
            new_m.IsFuzzy = new_m.AllowFuzzy ? old_fuzzy : false;

            // An inherited phrase that produces any ValidateKeyPhrase message for the new
            // criterion is set to null rather than carried over.
            if (new_m.ValidateKeyPhrase().Any())
                new_m.KeyPhrase = null;

            searches.Insert(old_index, new_m);

            // Runs EnsureValidRange over the list, including the new criterion, and re-renders.
            await UpdateInfo();
        }

        public async Task Clear()
        {
            // Remembered before clearing so OnClose fires only when something was actually
            // removed; clearing an already empty list just re-renders.
            bool had = searches.Any();
            searches.Clear();
            await InvokeAsync(StateHasChanged);

            if (had)
                await OnClose.InvokeAsync();
        }

        private async Task Submit()
        {
            var result = GetRegex(true);

            if (result != null)
            {
                // OnSubmit is awaited before Clear, so the parent receives the description while
                // this component still holds the criteria. Clear then collapses the component and
                // raises OnClose.
                await OnSubmit.InvokeAsync(result);

                await Clear();
            }
        }

        /// <summary>
        /// Returns null when any criterion has a ValidateKeyPhrase message, otherwise the combined
        /// description. EnsureValidRange runs on every criterion first, so the checks and the
        /// regexes see its results.
        /// </summary>
        private RegexGenDescription GetRegex(bool show_error = false)
        {
            foreach (var s in searches)
                s.EnsureValidRange();

            // Stops at the first criterion with any message; with show_error set, only that first
            // message appears as an error snackbar.
            foreach (var tmp in searches.Select(s => s.ValidateKeyPhrase()))
            {
                if (tmp.Any())
                {
                    if (show_error)
                        snack_bar.Add(tmp.First(), Severity.Error);

                    return null;
                }
            }

            // Each criterion's own GetRegex result is merged by RegexGenDescription.Combine, in
            // list order.
            return RegexGenDescription.Combine((new List<IRegexSearch>().Concat(searches)).Select(s => s.GetRegex()));
        }
    }
}
