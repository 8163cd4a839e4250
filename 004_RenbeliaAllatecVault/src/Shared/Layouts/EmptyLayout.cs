/*
 * Provides a bare page layout. It renders MudBlazor's snackbar, dialog and theme providers ahead
 * of the routed page body, which sits inside nested main and content divs, and on initialization
 * it hands the shared AppData a callback that re-renders the layout.
 */
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Layouts
{
    public class EmptyLayout : LayoutComponentBase
    {
        [Inject]
        AppData app_data { get; set; }
        
        [Inject]
        MudTheme theme { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSnackbarProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<MudThemeProvider>(2);
            builder.AddAttribute(3, "Theme", theme);
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "main");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "content px-4");
            builder.AddContent(8, Body);
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // InvokeAsync moves StateHasChanged onto the renderer's dispatcher, so UpdateMain can
            // be called from code that is not running on it. The assignment overwrites any
            // delegate stored earlier.
            app_data.UpdateMain = () => { this.InvokeAsync(StateHasChanged); };
        }
    }
}
