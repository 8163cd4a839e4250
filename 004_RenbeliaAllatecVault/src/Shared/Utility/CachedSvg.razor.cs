/*
 * Renders a box styled by Style that shows an indeterminate progress spinner until the content for
 * Url has been fetched from the shared ApiCache. It then shows an img whose src is the returned
 * string. svg also serves as the loading flag: null means the content is still loading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renbelia.Allatec.Vault.Services;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public partial class CachedSvg : ComponentBase
{
    [Inject]
    AppData app_data { get; set; }

    [Parameter]
    public string Url { get; set; }

    [Parameter]
    public string Style { get; set; }

    string svg = null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", Style);

        if (svg is null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "width: 100%; height: 100%; display: flex; justify-content: center; align-items: center;");
            builder.OpenComponent<MudProgressCircular>(4);
            builder.AddAttribute(5, "Color", Color.Primary);
            builder.AddAttribute(6, "Size", Size.Large);
            builder.AddAttribute(7, "Indeterminate", true);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "src", svg);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override Task OnInitializedAsync()
    {
        return Task.Run(async () =>
        {
            // The fetch runs on a background task through Task.Run, and StateHasChanged is called
            // back through InvokeAsync so the spinner gets replaced. OnInitializedAsync returns
            // that whole task, so the framework also re-renders when it finishes.
            svg = await app_data.State.ApiCache.Get(Url, true);

            await InvokeAsync(StateHasChanged);
        });
    }
}
