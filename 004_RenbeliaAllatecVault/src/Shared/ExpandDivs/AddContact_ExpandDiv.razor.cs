/*
 * Drives an expanding panel for adding a contact to the vault. Open slides the outer carousel to
 * slide 1 and opens the panel. TrySubmit asks the contact view to commit, and Submit takes that
 * contact, names it from the title, and shows the save dialog. A save that is not canceled
 * notifies the parent and closes the panel. Close returns the carousel to slide 0 and resets the
 * form.
 */
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Renbelia.Allatec.Vault.Utility;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.ExpandDivs;

public partial class AddContact_ExpandDiv : ComponentBase
{
    [Inject] ISnackbar snack_bar { get; set; }
    [Inject] IDialogService dialog { get; set; }

    [Parameter] public EventCallback OnItemAdd { get; set; }

    private ExpandDiv div;
    private MudCarousel<object> outer_carousel;
    private Vault.VaultContactView view;

    private string title = "My Contact";
    private NewContactArgs contact = new NewContactArgs();

    public async Task ItemAdd()
    {
        await OnItemAdd.InvokeAsync();
        await Close();
    }

    public async Task Open()
    {
        outer_carousel.MoveTo(1);
        await div.Open();
    }

    public async Task Close()
    {
        outer_carousel?.MoveTo(0);
        title = null;
        // Close throws away the edited contact by replacing it, and ResetFields then restores the
        // default title "My Contact".
        contact = new NewContactArgs();
        await div.Close();
        ResetFields();
    }

    public async Task TrySubmit()
    {
        await view.TryCommit();
    }

    public async Task Submit(NewContactArgs contact)
    {
        // The title edited in the panel becomes the contact's name before the dialog receives it
        // as "NewAccount".
        contact.Name = title;
        var result = await dialog.Show<Dialog.SaveAccount_Dialog>("Add Contact to Vault", new DialogParameters 
        { 
            { "NewAccount", contact },
        }).Result;

        // A result that is not canceled means the dialog saved the contact. Only then is the
        // parent notified, the panel closed and the form cleared.
        if(!result.Canceled) 
        { 
            // saving to vault was successful.
            await ItemAdd();
            ResetFields();
        }
    }

    private void ResetFields()
    {
        title = "My Contact";
        view.ClearEdit();
        contact.Clear();
    }
}
