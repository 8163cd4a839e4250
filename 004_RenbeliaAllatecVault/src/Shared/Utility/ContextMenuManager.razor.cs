/*
 * A popup menu shown on demand. Show stores the item list and the pointer's client coordinates,
 * then renders. Close resets all of that, after which nothing renders. While shown, a nearly
 * full-viewport transparent layer lies under the menu, so a left or right click outside the menu
 * closes it. Each ContextMenuItem becomes a MudButton whose click runs the item's Action and then
 * closes the menu.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public partial class ContextMenuManager : ComponentBase
{
    bool is_shown = false;
    int x = 0;
    int y = 0;
    ContextMenuContent content = null;

    /// <summary>
    /// The menu sits at z-index 2000, above the overlay at 1900, with its top-left corner at the
    /// stored click point.
    /// </summary>
    private string style => $"width: 150px; position: absolute; left: {x}px; top: {y}px; z-index: 2000;";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // When hidden, nothing is rendered. Close sets content to null, and this early return
        // keeps the loop below from reading it.
        if (!is_shown)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "position: absolute; width: 99vw; height: 99vh; z-index: 1900;");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(3, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        // Stops the browser's own context menu from opening when the user right-clicks the overlay
        // to dismiss the menu.
        builder.AddEventPreventDefaultAttribute(4, "oncontextmenu", true);

        builder.OpenComponent<MudPaper>(5);
        builder.AddAttribute(6, "Style", style);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(8);
            paper.AddAttribute(9, "ChildContent", (RenderFragment)(stack =>
            {
                foreach (var item in content)
                {
                    stack.OpenComponent<MudButton>(10);
                    stack.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Invoke(item)));
                    stack.AddAttribute(12, "ChildContent", (RenderFragment)(label => label.AddContent(13, item.Text)));
                    stack.CloseComponent();
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private async Task Invoke(ContextMenuItem item)
    {
        // An item without an Action only closes the menu when clicked.
        if (item.Action is not null)
        {
            item.Action();
        }

        await Close();
    }

    public async Task Show(MouseEventArgs args, ContextMenuContent content)
    {
        is_shown = true;
        this.content = content;
        // Client coordinates are truncated to whole pixels, so a ClientX of 120.7 gives a left
        // offset of 120px.
        x = (int)args.ClientX;
        y = (int)args.ClientY;

        await InvokeAsync(StateHasChanged);
    }

    public async Task Close()
    {
        is_shown = false;
        content = null;
        x = 0;
        y = 0;

        await InvokeAsync(StateHasChanged);
    }
}
