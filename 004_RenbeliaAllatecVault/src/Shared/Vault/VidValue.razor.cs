/*
 * Renders the value half of a vault item data point, choosing one view from the flags on
 * context.Value and writing edits back into Item.Values. BuildRenderTree tests the flags in a
 * fixed order, and the first match wins. The candidates, in order, are plain MudText, a title
 * selector, a note editor, contact, login and questionnaire views fed by JSON strings, a key/value
 * form fed by a JArray, and a read-only text field as the fallback. Each editable view's callback
 * replaces the stored Data under the same key the view was read from, then calls the parent's
 * SaveChanges. Data points flagged ShowAsMonKey render nothing, leaving them to VidImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MudBlazor;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Bip39Fast.RecoveryCore;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public class VidValue : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
                // This outer guard means MonKey data points produce no output here, whatever other
                // flags they carry.
                if (!context.Value.HasFlag(VaultItemDataFlags.ShowAsMonKey))
                {
                    // Branch order matters: a data point with both ShowAsMudText and EditPreview
                    // renders only as plain MudText.
                    if (context.Value.HasFlag(VaultItemDataFlags.ShowAsMudText))
                    {
                        builder.OpenComponent<MudText>(0);
                        // UseCodeFont switches the text to the OverpassMono family; both variants
                        // keep display inline-block.
                        builder.AddAttribute(1, "Style", context.Value.HasFlag(VaultItemDataFlags.UseCodeFont) ? "font-family: OverpassMono; display: inline-block;" : "display: inline-block;");
                        builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => {
                            text.AddContent(3, GetDataText(context.Value, false)); 
                        }));
                        builder.CloseComponent();
                    }
                    else if (context.Value.HasFlag(VaultItemDataFlags.EditPreview))
                    {
                        builder.OpenComponent<VaultItemTitleSelect>(4);
                        // The value is read from the item's Address entry, not from the current
                        // data point, and the cast expects its Data to be a string.
                        builder.AddAttribute(5, "PublicId", (string)Item.Values["Address"].Data);
                        // Settings must carry a VaultItemDataType flag whose second element is the
                        // exact name of a VaultItemType member. Enum.Parse throws on any other
                        // text, and that exception fails the render.
                        builder.AddAttribute(6, "Type", Enum.Parse<VaultItemType>(Settings.GetFlag(VaultItemDataFlags.VaultItemDataType(0))[1]));
                        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, PreviewChanged));
                        builder.AddAttribute(27, "Value", (string)context.Value.Data);
                        builder.CloseComponent();
                    }
                    else if (context.Value.HasFlag(VaultItemDataFlags.MultilineEditable(5)))
                    {
                        builder.OpenComponent<VaultNoteView>(8);
                        // Note text comes from the item's Content entry; commits go to SetContent,
                        // which writes that same entry back.
                        builder.AddAttribute(9, "Note", (string)Item.Values["Content"].Data);
                        builder.AddAttribute(10, "OnEditCommit", EventCallback.Factory.Create<string>(this, SetContent));
                        builder.CloseComponent();
                    }
                    else if (context.Value.HasFlag(VaultItemDataFlags.FormatContactJSON))
                    {
                        builder.OpenComponent<VaultContactView>(11);
                        // Contact data is stored as a JSON string and deserialized again on every
                        // render. SaveContact serializes it back to a string, so this read keeps
                        // working after an edit.
                        builder.AddAttribute(12, "Contact", JsonConvert.DeserializeObject<NewContactArgs>((string)Item.Values["Contact"].Data));
                        builder.AddAttribute(13, "OnEditCommit", EventCallback.Factory.Create<NewContactArgs>(this, SaveContact));
                        builder.CloseComponent();
                    }
                    else if (context.Value.HasFlag(VaultItemDataFlags.FormatLoginJSON))
                    {
                        builder.OpenComponent<VaultLoginView>(14);
                        builder.AddAttribute(15, "Login", JsonConvert.DeserializeObject<NewLoginArgs>((string)Item.Values["Login"].Data));
                        builder.AddAttribute(16, "OnEditCommit", EventCallback.Factory.Create<NewLoginArgs>(this, SaveLogin));
                        builder.CloseComponent();
                    }
                    else if (context.Value.HasFlag(VaultItemDataFlags.FormatQuestionnaireJSON))
                    {
                        builder.OpenComponent<VaultQuestionnaireView>(17);
                        builder.AddAttribute(18, "Questionnaire", JsonConvert.DeserializeObject<NewQuestionnaireArgs>((string)Item.Values["Questions"].Data));
                        builder.AddAttribute(19, "OnEditCommit", EventCallback.Factory.Create<NewQuestionnaireArgs>(this, SaveQuestionnaire));
                        builder.CloseComponent();
                    }
                    else if (context.Value.HasFlag(VaultItemDataFlags.KeyValueEntryGroup))
                    {
                        // Unlike the JSON-string views, the Values entry holds a JArray. SetValues
                        // stores a new JArray, so this cast still holds after an edit.
                        JArray values = (JArray)Item.Values["Values"].Data;
                        builder.OpenComponent<VaultFormView>(20);
                        // Each array element is converted to a string and collected into a new
                        // list, so the form can change that list without touching the stored
                        // array.
                        builder.AddAttribute(21, "KeyValues", values.Values<string>().Select(x => x).ToList());
                        builder.AddAttribute(22, "OnEditCommit", EventCallback.Factory.Create<List<string>>(this, SetValues));
                        builder.CloseComponent();
                    }
                    else
                    {
                        // This is the fallback for a data point with none of the flags above: a
                        // read-only field showing the text returned by GetDataText.
                        builder.OpenComponent<MudTextField<string>>(23);
                            builder.AddAttribute(24, "Style", context.Value.HasFlag(VaultItemDataFlags.UseCodeFont) ? "font-family: OverpassMono; display: inline-block;" : "display: inline-block;");
                            builder.AddAttribute(25, "Text", GetDataText(context.Value, false));
                            builder.AddAttribute(26, "ReadOnly", true);
                        builder.CloseComponent();
                    }
                }
        }

        #region Component Parameters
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

        /// <summary>
        /// The snackbar confirms saves made through the contact, login and questionnaire views.
        /// </summary>
        [Inject] private ISnackbar snack_bar { get; set; }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Writes the edited contact back as JSON under the key it was read from, then persists
        /// through the parent. The success message appears only after SaveChanges returns.
        /// </summary>
        private void SaveContact(NewContactArgs contact) 
        {
            Item.Values["Contact"].Data = JsonConvert.SerializeObject(contact);
            SaveChanges();
            snack_bar.Add("Saved changes to contact.", Severity.Success);
        }

        private void SaveLogin(NewLoginArgs login) 
        {
            Item.Values["Login"].Data = JsonConvert.SerializeObject(login);
            SaveChanges();
            snack_bar.Add("Saved changes to login.", Severity.Success);
        }

        private void SaveQuestionnaire(NewQuestionnaireArgs questionnaire) 
        {
            Item.Values["Questions"].Data = JsonConvert.SerializeObject(questionnaire);
            SaveChanges();
            snack_bar.Add("Saved changes to questionnaire.", Severity.Success);
        }
        #endregion 

        #region Custom Data Bindings
        string ContentBind { get { return (string)this.Item.Values["Content"].Data; } set { Item.Values["Content"].Data = value; } }

        private void SetContent(string value)
        {
            Item.Values["Content"].Data = value;
            SaveChanges();
        }

        /// <summary>
        /// Wraps the list in a new JArray that replaces the stored array rather than editing it in
        /// place, then saves. Neither this path nor SetContent shows a snackbar.
        /// </summary>
        private void SetValues(List<string> values) 
        {
            Item.Values["Values"].Data = new JArray(values);
            SaveChanges();
        }

        private void PreviewChanged(string value)
        {
            // Updates the rendered data point first, then passes the value to SetPreview, and only
            // then calls SaveChanges, so both updates are made before the save runs.
            context.Value.Data = value;
            SetPreview(value);
            SaveChanges();
        }
        #endregion
    }
}
