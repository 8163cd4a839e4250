/*
 * Holds the state for a collapsible search builder: a mode string picked from a menu and a regex
 * search object built for that mode from BaseSettings. Setting a mode expands the builder and
 * clearing it collapses the builder. Submitting validates the key phrase and then hands the
 * generated description to the parent.
 */
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Utility;
using Renbelia.Allatec.Vault.Utility.Regex;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using static Renbelia.Allatec.Vault.Shared.General.RegexEntry.IRegexSearch;

namespace Renbelia.Allatec.Vault.Shared
{
    public partial class AdvancedSearchCreator : ComponentBase
    {
        string? mode;
        General.RegexEntry.IRegexSearch? regex;

        [Parameter, EditorRequired]
        public General.RegexEntry.BaseRegexSearchSettings BaseSettings { get; set; }

        [Parameter, EditorRequired]
        public EventCallback<RegexGenDescription> OnSubmit { get; set; }

        [Parameter] public EventCallback OnExpand { get; set; }
        [Parameter] public EventCallback OnClose { get; set; }

        [Inject] ISnackbar snack_bar { get; set; }
        [Inject] IDialogService dialog_service { get; set; }

        public bool Expanded => mode is not null;

        /// <summary>
        /// Returns early when the mode is unchanged, so OnExpand and OnClose fire only on a real
        /// transition. A switch from null to a name raises OnExpand, and a switch from a name to
        /// null raises OnClose.
        /// </summary>
        async Task SetMode(string mode) {
            if (this.mode == mode) {
                return;
            }

            var c = this.mode is null;
            var close = mode is null;
            this.mode = mode;
            regex = mode is null ? null : General.RegexEntry.IRegexSearch.FromName(mode, BaseSettings);

            if (c) {
                await OnExpand.InvokeAsync();
            }
            if (close) {
                await OnClose.InvokeAsync();
            }


            await InvokeAsync(StateHasChanged);
        }

        async Task SubmitRegex() {
            // Any validation message blocks submission. The first message is shown as an error
            // toast, and the builder stays open.
            if(regex.ValidateKeyPhrase().Any()) {
                snack_bar.Add(regex.ValidateKeyPhrase().First(), Severity.Error);
                return;
            }

            await OnSubmit.InvokeAsync(regex.GetRegex());
            await SetMode(null);
        }
        async Task Cancel() => await SetMode(null);



    }


}
