/*
 * Renders a banner fixed just below the top of the page from the static beta lockout state, read
 * on each render. The soft-lock warning, which has a close button, takes priority over the
 * soft-lock message, which has none, and nothing is rendered when neither flag is set. The
 * component keeps no state of its own, so what it shows changes only when it re-renders.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Data.Static;

namespace Renbelia.Allatec.Vault.Shared
{
    public class LockoutBanner : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The close button's callback is created with this component as its receiver, so after
            // DisableSoftLockoutWarning runs Blazor re-renders the banner, which then shows
            // whatever the static state now calls for.
            if(StaticRuntime.BetaLockout.IsSoftLockWarningShown)
            {
                builder.OpenComponent<MudPaper>(0);
                builder.AddAttribute(1, "Style", "border-radius: 0px 0px 8px 8px; width: 100%; padding: 15px; padding-right: 45px; position: fixed; top: 57px; background-color: #dbdb9c;z-index: 500 !important;");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudIconButton>(3);
                    paper.AddAttribute(4, "Style", "position: absolute; top: 10px; right: 10px;");
                    paper.AddAttribute(5, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z\"/>");
                    paper.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(StaticRuntime.BetaLockout.DisableSoftLockoutWarning)));
                    paper.CloseComponent();
                    paper.OpenComponent<MudText>(8);
                    paper.AddAttribute(9, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenElement(10, "strong");
                        text.AddContent(11, StaticRuntime.BetaLockout.SoftLockoutWarning);
                        text.CloseElement();
                    }));
                    paper.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else if(StaticRuntime.BetaLockout.IsSoftLocked)
            {
                builder.OpenComponent<MudPaper>(12);
                builder.AddAttribute(13, "Style", "border-radius: 0px 0px 8px 8px; width: 100%; padding: 15px; padding-right: 45px; position: fixed; top: 57px; background-color: #dbdb9c;z-index: 500 !important;");
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudText>(15);
                    paper.AddAttribute(16, "ChildContent", (RenderFragment)(text =>
                    {
                        text.OpenElement(17, "strong");
                        text.AddContent(18, StaticRuntime.BetaLockout.SoftLockoutMessage);
                        text.CloseElement();
                    }));
                    paper.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
