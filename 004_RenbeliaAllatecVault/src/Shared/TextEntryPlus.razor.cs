/*
 * Adds an optional emoji picker to a text field: when EmojiAsAdornment is set at initialisation,
 * an end adornment icon toggles the menu, and a picked emoji is appended to the text before the
 * menu closes and the component re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared;

public partial class TextEntryPlus<T>
{
    [Inject] MudTheme Theme { get; set; }


    [Parameter]public bool EmojiAsAdornment { get; set; }
    bool emoji_menu_open = false;
    protected override void OnInitialized()
    {
        if(EmojiAsAdornment)
        {
            Adornment = Adornment.End;
            AdornmentIcon = Icons.Material.Outlined.EmojiEmotions;
            OnAdornmentClick = new EventCallback<MouseEventArgs>(this, (Action<MouseEventArgs>)((a) =>ToggleMenu(a)));
        }
        base.OnInitialized();        
    }

    void ToggleMenu(MouseEventArgs a)
    {
        emoji_menu_open = !emoji_menu_open;
    }

    async Task AddText(string e)
    {
        // A null Text becomes just the emoji; otherwise it is appended, so "hi" plus "x" gives
        // "hix".
        if (this.Text == null)
        {
            this.SetText(e);
        }
        else
        {
            this.SetText(Text + e);
        }


        emoji_menu_open = false;
        await InvokeAsync(StateHasChanged);
    }
}
