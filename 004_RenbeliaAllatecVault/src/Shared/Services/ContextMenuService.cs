/*
 * Forwards context menu requests to a ContextMenuManager, which must be assigned to Manager before
 * Show runs, or Show throws a NullReferenceException.
 */
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components.Web;

namespace Renbelia.Allatec.Vault.Shared.Services;

public class ContextMenuService
{
    public ContextMenuManager Manager { private get; set; }

    public async Task Show(MouseEventArgs args, ContextMenuContent content) => await Manager.Show(args, content);
}
