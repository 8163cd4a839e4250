/*
 * Renders the label half of one vault item data point. When the data point is not flagged
 * ShowAsMonKey, its key is drawn as info-colored text inside a horizontal MudStack, which is
 * wrapped in a MudTooltip. The tree is built by hand in BuildRenderTree, and rendering reads only
 * the context parameter. The flags on context.Value decide both whether anything is drawn and what
 * the tooltip says. The parameter list matches VidImage and VidValue, so a parent can pass the
 * same arguments to each.
 */
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public class VidField : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With ShowAsMonKey set, nothing is emitted here; VidImage draws the data point in
            // exactly that case, so the two components split the cases between them.
            if (!context.Value.HasFlag(VaultItemDataFlags.ShowAsMonKey))
            {
                builder.OpenComponent<MudTooltip>(0);
                // The tooltip text is the second element of what GetFlag returns for the
                // ShowToolTip flag; without that flag the tooltip gets an empty string, not null.
                builder.AddAttribute(1, "Text", context.Value.HasFlag(VaultItemDataFlags.ShowToolTip())
                    ? context.Value.GetFlag(VaultItemDataFlags.ShowToolTip())[1]
                    : "");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudStack>(3);
                    tooltip.AddAttribute(4, "Row", true);
                    tooltip.AddAttribute(5, "AlignItems", AlignItems.Center);
                    tooltip.AddAttribute(6, "Spacing", 1);
                    tooltip.AddAttribute(7, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.OpenComponent<MudText>(8);
                        stack.AddAttribute(9, "Color", Color.Info);
                        stack.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
                        {
                            // The dictionary key, not the stored data, is the text the user sees
                            // as the field label.
                            text.AddContent(11, context.Key);
                        }));
                        stack.CloseComponent();
                    }));
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Key is the displayed label text; Value carries the flags read in BuildRenderTree.
        /// </summary>
        [Parameter, EditorRequired]
        public KeyValuePair<string, VaultItemData> context { get; set; }

        [Parameter, EditorRequired]
        public Func<VaultItemData, bool> IsHidden { get; set; }

        [Parameter, EditorRequired]
        public Action<VaultItemData> ToggleHidden { get; set; }

        [Parameter, EditorRequired]
        public Func<string, Task> CopyText { get; set; }

        [Parameter, EditorRequired]
        public Func<VaultItemData, bool, string> GetDataText { get; set; }

        [Parameter, EditorRequired]
        public Func<VaultItemData, Task> ClearDataPoint { get; set; }

        [Parameter, EditorRequired]
        public VaultItemData Settings { get; set; }

        [Parameter, EditorRequired]
        public Action SaveChanges { get; set; }

        [Parameter, EditorRequired]
        public Action<string> SetName { get; set; }

        [Parameter, EditorRequired]
        public Action<string> SetDescription { get; set; }

        [Parameter, EditorRequired]
        public Action<string> SetPreview { get; set; }

        [Parameter, EditorRequired]
        public VaultItem Item { get; set; }
    }
}
