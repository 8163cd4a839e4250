/*
 * Renders the search builder in one of two shapes, chosen by mode. While collapsed, it shows a
 * menu whose single item switches into regex mode. In regex mode, it shows a text field bound to
 * the regex object's key phrase, with Submit, Cancel and help buttons. The markup reads mode and
 * regex directly from the partial class and calls back into SetMode, SubmitRegex and Cancel. Any
 * mode value other than "Regex" renders nothing.
 */
using System.Linq;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared
{
    public partial class AdvancedSearchCreator
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            // The early return keeps the collapsed markup and the expanded markup apart. Sequence
            // numbers 0 to 13 belong to this branch only.
            if (mode is null) {
                builder.OpenComponent<MudMenu>(0);
                // The menu and its activator button are both disabled while the beta lockout
                // reports a soft lock, so no mode can be chosen then.
                builder.AddAttribute(1, "Disabled", Data.Static.StaticRuntime.BetaLockout.IsSoftLocked);
                builder.AddAttribute(2, "ActivatorContent", (RenderFragment)(activator => {
                    activator.OpenComponent<MudButton>(3);
                    activator.AddAttribute(4, "Disabled", Data.Static.StaticRuntime.BetaLockout.IsSoftLocked);
                    activator.AddAttribute(5, "Color", Color.Primary);
                    activator.AddAttribute(6, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                    activator.AddAttribute(7, "ChildContent", (RenderFragment)(text => {
                        text.AddContent(8, "Add Advanced Search");
                    }));
                    activator.CloseComponent();
                }));
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(items => {
                    items.OpenComponent<MudMenuItem>(10);
                    // Choosing this item is the only way to leave the collapsed state here, and
                    // SetMode also raises OnExpand on the way.
                    items.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs e) => {
                        await SetMode("Regex");
                    }));
                    items.AddAttribute(12, "ChildContent", (RenderFragment)(text => {
                        text.AddContent(13, "Regex Match");
                    }));
                    items.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            if (mode == "Regex") {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "style", "display: inline-block;");
                builder.OpenComponent<MudTextField<string>>(16);
                // Pressing Enter in the field submits without a click. SubmitRegex is queued
                // through InvokeAsync, and its task is not awaited inside the key handler.
                builder.AddAttribute(17, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) =>
                    EventHelper.InvokeIfEnter(e, () => {
                        InvokeAsync(SubmitRegex);
                    })));
                // The label doubles as the error display. It shows the first validation message,
                // or nothing when the phrase is valid, and the error icon appears only in that
                // same invalid case.
                builder.AddAttribute(18, "Label", regex.ValidateKeyPhrase().FirstOrDefault());
                // Immediate makes TextChanged fire on each keystroke, so the label and icon
                // re-validate as the user types instead of waiting for blur.
                builder.AddAttribute(19, "Immediate", true);
                builder.AddAttribute(20, "Adornment", regex.ValidateKeyPhrase().Any() ? Adornment.End : Adornment.None);
                builder.AddAttribute(21, "AdornmentColor", Color.Error);
                builder.AddAttribute(22, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>");
                builder.AddAttribute(23, "TextUpdateSuppression", false);
                // Text and TextChanged form a manual two-way binding to KeyPhraseProtected. With
                // TextUpdateSuppression off, the field accepts a re-rendered value even while it
                // has focus.
                builder.AddAttribute(24, "Text", regex.KeyPhraseProtected);
                builder.AddAttribute(25, "TextChanged", EventCallback.Factory.Create<string>(this, (string value) => {
                    regex.KeyPhraseProtected = value;
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(26, "\r\n    ");

                builder.OpenComponent<MudButton>(27);
                builder.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitRegex));
                builder.AddAttribute(29, "Style", "display: inline-block;");
                builder.AddAttribute(30, "Color", Color.Primary);
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(32, "Submit");
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(33, "\r\n    ");

                builder.OpenComponent<MudButton>(34);
                builder.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                builder.AddAttribute(36, "Style", "display: inline-block;");
                builder.AddAttribute(37, "Color", Color.Error);
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(39, "Cancel");
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(40, "\r\n    ");

                builder.OpenComponent<MudButton>(41);
                builder.AddAttribute(42, "Style", "display: block;");
                builder.AddAttribute(43, "Color", Color.Info);
                builder.AddAttribute(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                    // The cheat sheet opens as a dialog and its result is not awaited, so the
                    // builder stays in regex mode behind it.
                    dialog_service.Show<Dialog.RegexCheatSheet_Dialog>("Regex Cheat Sheet");
                }));
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(46, "Regex Help");
                }));
                builder.CloseComponent();
            }
        }
    }
}
