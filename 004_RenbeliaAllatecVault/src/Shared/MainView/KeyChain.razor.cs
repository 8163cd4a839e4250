/*
 * Code-behind for the key chain view, holding a vault browser and the injected app data.
 */
using Microsoft.AspNetCore.Components;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.MainView;

public partial class KeyChain : ComponentBase
{
    VaultBrowser browser;
    [Inject]
    AppData ad { get; set; }
}
