/*
 * Renders a data point as a MonKey image when it carries the ShowAsMonKey flag, inside a
 * MudTooltip whose text follows the same ShowToolTip rule as VidField. Without that flag the
 * component emits nothing, which is the inverse of VidField's condition. Only context is read
 * during rendering; the remaining parameters mirror those of the sibling components.
 */
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Newtonsoft.Json.Linq;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public class VidImage : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This is the exact opposite of VidField's test, so for any data point one of the two
            // draws and the other stays empty.
            if (context.Value.HasFlag(VaultItemDataFlags.ShowAsMonKey))
            {
                builder.OpenComponent<MudTooltip>(0);
                builder.AddAttribute(1, "Text", context.Value.HasFlag(VaultItemDataFlags.ShowToolTip())
                    ? context.Value.GetFlag(VaultItemDataFlags.ShowToolTip())[1]
                    : "");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MonKeyView>(3);
                    // The stored Data is passed through ToString, so whatever object it holds
                    // becomes the Address string given to MonKeyView.
                    tooltip.AddAttribute(4, "Address", context.Value.Data.ToString());
                    // The image is a fixed 158 px square and does not adapt to the size of its
                    // container.
                    tooltip.AddAttribute(5, "Style", "width: 158px; height: 158px;");
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Only Value's flags and Data are used when rendering this pair.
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
