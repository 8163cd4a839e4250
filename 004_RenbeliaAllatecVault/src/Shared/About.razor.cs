/*
 * Holds an inline card style string and caption typography for the About component.
 */
using Microsoft.AspNetCore.Components;

namespace Renbelia.Allatec.Vault.Shared
{
    public partial class About
    {
        string card_style = "display: inline-block; margin: 10px; color: ;";

        MudBlazor.Typo card_typo = MudBlazor.Typo.caption;
    }
}
