/*
 * Shows content in a box that animates between closed and open sizes through a CSS transition. The
 * expanded flag starts from StartExpanded, and GetStyle turns it into inline width and height.
 * Toggle, Open and Close flip the flag and request a re-render, so a parent holding a reference
 * can drive the box.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Utility {
    public partial class ExpandDiv : ComponentBase {

        #region Members
        bool expanded;
        #endregion


        #region Parameters
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public string ClosedWidth { get; set; } = "auto";
        [Parameter]
        public string ClosedHeight { get; set; } = "0px";
        [Parameter]
        public string OpenWidth { get; set; } = "auto";
        [Parameter]
        public string OpenHeight { get; set; } = "auto";
        [Parameter]
        public string AnimationTime { get; set; } = "1s";
        [Parameter]
        public string Style { get; set; } = "";
        [Parameter]
        public bool StartExpanded { get; set; }
        [Parameter]
        public bool UsePaper { get; set; }
        [Parameter]
        public int PaperElevation { get; set; }
        public bool IsExpanded { get { return expanded; } }
        #endregion


        #region State
        string GetStyle() {
            // With default parameters and closed, this yields "transition: 1s; overflow:
            // hidden;width: auto; height: 0px;". Style is appended last, so its declarations
            // override the generated ones.
            return "transition: " + AnimationTime + "; overflow: hidden;" + (expanded ? $"width: {OpenWidth}; height: {OpenHeight};" : $"width: {ClosedWidth}; height: {ClosedHeight};")
                + Style;
        }
        protected override void OnInitialized() {
            // StartExpanded is read only once here, so later changes to it do not open or close
            // the box.
            expanded = StartExpanded;
        }
        #endregion


        #region Routines

        public async Task Toggle() {
            expanded = !expanded;
            // InvokeAsync lets callers outside the renderer's context trigger the re-render.
            await InvokeAsync(StateHasChanged);
        }
        public async Task Open() {
            expanded = true;
            await InvokeAsync(StateHasChanged);
        }
        public async Task Close() {
            expanded = false;
            await InvokeAsync(StateHasChanged);
        }
        #endregion
    }
}
