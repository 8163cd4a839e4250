/*
 * Edits a questionnaire through a cloned copy, edit_questionnaire, and leaves Questionnaire
 * unchanged until commit. TryCommit must pass the form view's own commit and then Validate. It
 * then replaces Questionnaire with a clone that holds the form's key values, leaves edit mode and
 * notifies the parent.
 */
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Vault;
public partial class VaultQuestionnaireView : ComponentBase
{
    [Inject] private ISnackbar snack_bar { get; set; }

    [Parameter]
    public EventCallback<NewQuestionnaireArgs> OnEditCommit { get; set; }

    [Parameter]
    public EventCallback OnEditCancel { get; set; }

    [Parameter]
    [EditorRequired]
    public NewQuestionnaireArgs Questionnaire { get; set; }

    [Parameter]
    public bool IsEditMode {
        get => is_edit_mode_backing;
        set {
            // Only a real change of mode re-clones Questionnaire, and a null Questionnaire is
            // skipped, so repeated identical parameter values keep edits in progress.
            if (value == is_edit_mode_backing) return;
            if (Questionnaire != null)
            {

                edit_questionnaire = Questionnaire.Clone();
            }
            is_edit_mode_backing = value;
        }
    }

    [Parameter] public bool HideButtons { get; set; }

    private bool is_edit_mode_backing;

    private VaultFormView questionnaire_form_view;

    public NewQuestionnaireArgs edit_questionnaire;

    protected override void OnInitialized() {
        // Clone is called without a null check, so Questionnaire must be set before the component
        // initializes.
        edit_questionnaire = Questionnaire.Clone();
        base.OnInitialized();
    }

    public IEnumerable<string> Validate() {
        yield break;
    }

    private async Task CancelEdit() {
        IsEditMode = false;
        await OnEditCancel.InvokeAsync();
    }

    public void ClearEdit() {
        edit_questionnaire?.Clear();
        questionnaire_form_view?.ClearEdit();
    }

    public async Task TryCommit() {
        // A false result from the form's own commit stops here with nothing changed.
        if (!await questionnaire_form_view.TryCommit()) return;
        if (Validate().Any()) {
            snack_bar.Add(Validate().First(), Severity.Error);
            return;
        }
        Questionnaire = edit_questionnaire.Clone();
        Questionnaire.Values = new(questionnaire_form_view.KeyValues);
        // Because the mode changes here, the setter re-clones the new Questionnaire into
        // edit_questionnaire.
        IsEditMode = false;
        await InvokeAsync(StateHasChanged);
        await OnEditCommit.InvokeAsync(Questionnaire);
    }
}
