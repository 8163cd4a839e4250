/*
 * Code-behind for a Blazor component that edits the unlock and recovery methods of one vault item
 * inside an expandable panel holding a carousel, with page 0 as home. Each add or remove changes
 * Item.Description.Unlocks, saves through app_data.State.SaveAll, shows a snackbar, then notifies
 * the parent through OnStateHasChanged and re-renders. GoHome resets the questionnaire and
 * carousel whenever the panel closes or a method is added.
 */
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using MudBlazor;


namespace Renbelia.Allatec.Vault.Shared;
public partial class RecoveryMethodsEditor
{
    private ExpandDiv expand_div;
    private MudCarousel<object> carousel;
    private RecoveryQuestionnaireCreator questionnaire;

    [Parameter]
    public VaultItem Item { get; set; }
    [Parameter]
    public string Password { get; set; }

    [Parameter]
    public EventCallback OnStateHasChanged { get; set; }

    [Parameter, EditorRequired]
    public VaultProfile Vault { get; set; }


    /// <summary>
    /// Before the first render, expand_div is still null, so this reports false instead of
    /// throwing.
    /// </summary>
    public bool IsExpanded => expand_div != null && expand_div.IsExpanded;

    /// <summary>
    /// Only the first render is handled, after the component references are set; later renders
    /// return at once.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender == false)
        {
            return;
        }
        await InvokeAsync(StateHasChanged);
        await OnStateHasChanged.InvokeAsync();
    }

    public async Task Open() => await expand_div.Open();
    public async Task Close()
    {
        GoHome();
        await expand_div.Close();
    }
    public async Task Toggle()
    {
        // When collapsing an open panel, return home first so the next open starts at page 0 with
        // a fresh questionnaire.
        if (expand_div.IsExpanded)
        {
            GoHome();
        }
        await expand_div.Toggle();
    }

    private void GoHome()
    {
        questionnaire?.Reset();
        carousel?.MoveTo(0);
    }

    /// <summary>
    /// GoToPage indexes this array, so with its one entry the only valid argument is 0.
    /// </summary>
    static Type[] recovery_types = { typeof(QuestionnaireRecovery) };

    private async Task AddKeychain()
    {
        // Only one keychain unlock per item is allowed, so a repeat request ends with an info
        // message.
        if (Item.Description.Unlocks.ContainsType(typeof(KeyChainUnlock)))
        {
            snack_bar.Add("Keychain is enabled on this vault item.", Severity.Info);
            return;
        }


        // The dialog gets the password unlock's challenge and iteration level; on success its Data
        // is the entered password.
        DialogResult result = await dialog_service.Show<Decrypt_Dialog>(
            "Re-Enter Vault Item Password",
            new DialogParameters
            {
                { "Challenge", new Tuple<string, BetterLists.EncryptionIterationLevel>(Item.Description.Unlocks[VaultItemUnlock.VaultItemUnlockType.password].Challenge, Item.Description.Unlocks[VaultItemUnlock.VaultItemUnlockType.password].Iterations) }
            }
    ).Result;
        if (result.Canceled)
        {
            return;
        }
        string pw = (string)result.Data;

        // The new keychain entry stores the same password, and its Id links it to the unlock.
        var keychain_item = app_data.State.KeyChain.AddKey(new NewKeyChainUnlockArgs() { Name = $"Vault Item Unlock", Password = pw }, Vault);
        KeyChainUnlock unlock = new KeyChainUnlock()
        {
            KeyChainId = keychain_item.Id,
            PasswordEntry = pw
        };
        Item.Description.Unlocks.Add(unlock);
        Item.Description.Unlocks.Update(Item);
        app_data.State.SaveAll();


        snack_bar.Add("Added recovery method.", Severity.Success);
        await OnStateHasChanged.InvokeAsync();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The index counts back from the last carousel page: with 3 pages and index 0, MoveTo(3 - 1 -
    /// 0) goes to page 2. If that type already exists, cancelling the replace prompt leaves the
    /// carousel where it is.
    /// </summary>
    private async Task GoToPage(int length_minus_1_minus)
    {
        if (Item.Description.Unlocks.ContainsType(recovery_types[length_minus_1_minus]))
        {
            bool result = (await dialog_service.Show<ConfirmReplaceRecoveryMethod_Dialog>(
                "Replace existing recovery method?"
            ).Result).Canceled;
            if (result)
            {
                return;
            }

        }
        carousel.MoveTo(carousel.Items.Count - 1 - length_minus_1_minus);
    }

    private async Task RemoveRecovery(Type type)
    {
        bool result = (await dialog_service.Show<ConfirmRemoveRecoveryMethod_Dialog>(
            "Remove recovery method?"
        ).Result).Canceled;

        if (result)
        {
            return;
        }

        // A keychain unlock also has its keychain key removed by id before the unlock is dropped
        // from the item.
        if (type == typeof(KeyChainUnlock))
        {
            KeyChainUnlock unlock = Item.Description.Unlocks.Get<KeyChainUnlock>();
            app_data.State.KeyChain.RemoveKey(unlock.KeyChainId);
        }
        Item.Description.Unlocks.RemoveType(type);
        Vault.UpdateItem(Item);
        app_data.State.SaveAll();

        snack_bar.Add("Removed recovery method.", Severity.Success);
        await OnStateHasChanged.InvokeAsync();
        await InvokeAsync(StateHasChanged);
    }


    private async Task AddRecovery(VaultItemUnlock r)
    {
        GoHome();
        // An existing unlock of the same runtime type is removed first, so each type appears at
        // most once.
        if (Item.Description.Unlocks.ContainsType(r.GetType()))
        {
            Item.Description.Unlocks.RemoveType(r.GetType());
        }
        r.GetKey();
        Item.Description.Unlocks.Add(r);
        Item.Description.Unlocks.Update(Item);
        Vault.UpdateItem(Item);
        app_data.State.SaveAll();
        r.Format();

        snack_bar.Add("Added recovery option for vault item.", Severity.Success);
        await OnStateHasChanged.InvokeAsync();
        await InvokeAsync(StateHasChanged);
    }
}
