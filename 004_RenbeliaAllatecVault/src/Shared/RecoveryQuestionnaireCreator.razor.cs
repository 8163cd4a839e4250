using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;

using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared;

/// <summary>
/// blazor component for a questionnaire recovery password creator, can also be used to input answers to an already set questionnaire recovery password
/// </summary>
public partial class RecoveryQuestionnaireCreator
{
    /// <summary>
    /// inject a mudblazor snackbar for notifying the user of errors
    /// </summary>
    [Inject]
    private ISnackbar snack_bar { get; set; }
    /// <summary>
    /// event callback for when the component is cancelled
    /// </summary>
    [Parameter]
    public EventCallback OnCancel { get; set; }
    /// <summary>
    /// event callback for when the component is submitted
    /// </summary>
    [Parameter]
    public EventCallback<QuestionnaireRecovery> OnSubmit { get; set; }
    /// <summary>
    /// event callback for when the component has an error
    /// </summary>
    [Parameter]
    public EventCallback<string> OnError { get; set; }
    /// <summary>
    /// flag to determine if the component is in answer mode, where only the answers can be edited
    /// </summary>
    [Parameter]
    public bool AnswerMode { get; set; }
    /// <summary>
    /// flag to hide the buttons at the bottom of the component
    /// </summary>
    [Parameter]
    public bool HideButtons { get; set; }
    /// <summary>
    /// flag to determine if the component should hide the header
    /// </summary>
    [Parameter]
    public bool HideHeader { get; set; }
    /// <summary>
    /// answerable questionnaire question to use as the template for the answer mode
    /// </summary>
    [Parameter]
    public QuestionnaireRecovery Answer { get; set; }
    /// <summary>
    /// The questionnaire recovery password scheme
    /// </summary>
    private QuestionnaireRecovery recovery;
    /// <summary>
    /// The minimum number of questions required for the recovery password
    /// </summary>
    private const int MINIMUM_ALLOWED_QUESTIONS = 4;
    /// <summary>
    /// Code to run when the component is initialized
    /// </summary>
    protected override void OnInitialized()
    {
        // Supplying Answer forces answer mode even if the caller passed AnswerMode as false, so a
        // preset questionnaire can't be edited.
        if (Answer != null)
        {
            AnswerMode = true;
        }
        // In answer mode the caller's instance is worked on directly; Reset clears its answers in
        // place rather than copying it.
        recovery = Answer;
        Reset();
    }
    /// <summary>
    /// Reset the component to its initial state
    /// </summary>
    public void Reset()
    {
        // Reset branches on Answer rather than AnswerMode, so a caller that sets AnswerMode
        // without an Answer still gets a fresh, editable questionnaire.
        if (Answer == null) // normal mode for creating a new recovery password
        {
            recovery = new QuestionnaireRecovery();
            // A new questionnaire starts with exactly MINIMUM_ALLOWED_QUESTIONS blank rows; the
            // markup hides the remove button at that count, so the list never drops below four.
            for (int i = 0; i < MINIMUM_ALLOWED_QUESTIONS; i++)
            {
                recovery.Questions.Add(new QuestionnaireQuestion());
            }
        }
        else // answer mode clears the answers of the given questionnaire
        {
            recovery.ClearAnswers();
        }
    }
    /// <summary>
    /// Signal that the component has been cancelled
    /// </summary>
    private void Cancel()
    {
        OnCancel.InvokeAsync();
    }
    /// <summary>
    /// Try to submit the recovery password to the questionnaire
    /// </summary>
    public void TrySubmit()
    {
        // Validate runs a second time on the error path to pick the first message; only that first
        // message reaches the snackbar, and nothing is submitted.
        if (recovery.Validate(AnswerMode).Any()) // send out an error message
        {
            snack_bar.Add(recovery.Validate(AnswerMode).First(), Severity.Error);
            return;
        }
        // The callback is started without being awaited, so TrySubmit returns before the handler
        // finishes.
        OnSubmit.InvokeAsync(recovery); // this class only sends out events with the data gathered from the user, it does not handle any recovery password logic
    }
}
