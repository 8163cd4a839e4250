/*
 * Renders a contact as two columns of MudBlazor text fields plus two VaultFormView child lists for
 * crypto addresses and custom fields, building the render tree by hand. The text fields read and
 * write a working copy, edit_contact. That copy is cloned from the Contact parameter at
 * initialization and again whenever IsEditMode changes, so switching mode drops unsaved field
 * edits. The child lists receive Contact's own lists and hold their pending edits themselves;
 * their references are captured during rendering. Saving runs TryCommit, which commits both child
 * views, replaces Contact with a clone of the working copy plus copies of the child lists, and
 * raises OnEditCommit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public class VaultContactView : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed as the Edit button's StartIcon.
        /// </summary>
        private const string AddIconSvg = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

        /// <summary>
        /// Assigned by AddComponentReferenceCapture while rendering, so both are null until the
        /// first render; ClearEdit uses null-conditional calls for that reason.
        /// </summary>
        private VaultFormView crypto_form_view;
        private VaultFormView custom_form_view;

        [Inject]
        private ISnackbar snack_bar { get; set; }

        [Parameter]
        public EventCallback<NewContactArgs> OnEditCommit { get; set; }

        [Parameter]
        public EventCallback OnEditCancel { get; set; }

        [Parameter][EditorRequired]
        public NewContactArgs Contact { get; set; }

        private bool is_edit_mode_backing = false;
        [Parameter]
        public bool IsEditMode
        {
            get => is_edit_mode_backing;
            // An unchanged value returns early, so a parent passing the same flag on every render
            // does not re-clone and wipe edits in progress; a real change rebuilds the working
            // copy from Contact, discarding whatever the fields held.
            set
            {
                if (value == is_edit_mode_backing) return;

                if (Contact != null)
                {
                    edit_contact = Contact.Clone();
                }
                is_edit_mode_backing = value;
            }
        }

        [Parameter]
        public bool HideButtons { get; set; }

        /// <summary>
        /// Working copy bound to every text field; Contact itself is reassigned only in TryCommit.
        /// </summary>
        public NewContactArgs edit_contact;
        protected override void OnInitialized()
        {
            // Contact must be set before the first render, as EditorRequired signals, because
            // every render reads edit_contact.
            edit_contact = Contact.Clone();
            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The two branches use disjoint sequence numbers (0 to 3 versus 10 to 16), so Blazor's
            // diff treats a mode switch as replacing the subtree rather than patching it.
            if (IsEditMode)
            {
                builder.OpenElement(0, "div");
                AddContactFields(builder, 1, false);
                if (!HideButtons)
                {
                    builder.OpenComponent<MudCardActions>(2);
                    // The nested RenderFragment gets its own builder, so its sequence numbers
                    // restart at 0 without clashing with the outer ones.
                    builder.AddAttribute(3, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudButton>(0);
                        actions.AddAttribute(1, "Color", Color.Error);
                        // With this as receiver the component re-renders after the handler;
                        // CancelEdit leaves edit mode before notifying the parent.
                        actions.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEdit));
                        actions.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
                        actions.CloseComponent();

                        actions.OpenComponent<MudSpacer>(4);
                        actions.CloseComponent();

                        actions.OpenComponent<MudButton>(5);
                        actions.AddAttribute(6, "Color", Color.Primary);
                        actions.AddAttribute(7, "Variant", Variant.Filled);
                        actions.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TryCommit));
                        actions.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save")));
                        actions.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(10, "div");
                AddContactFields(builder, 11, true);

                builder.OpenComponent<MudButton>(12);
                builder.AddAttribute(13, "StartIcon", AddIconSvg);
                builder.AddAttribute(14, "Color", Color.Success);
                // Goes through the IsEditMode setter, which re-clones Contact, so editing starts
                // from the last saved values.
                builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { IsEditMode = true; }));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Edit")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "margin: 20px;");
            builder.OpenComponent<VaultFormView>(22);
            // Both child views follow this component's mode but always hide their own buttons,
            // leaving save and cancel to TryCommit and CancelEdit here.
            builder.AddAttribute(23, "IsEditMode", IsEditMode);
            // Contact's list, not edit_contact's, is passed, so the child view starts from the
            // saved values.
            builder.AddAttribute(24, "KeyValues", Contact.CryptoFields);
            builder.AddAttribute(25, "Header", "Crypto Addresses");
            builder.AddAttribute(26, "HideButtons", true);
            builder.AddAttribute(27, "IsCryptoAddressList", true);
            builder.AddComponentReferenceCapture(28, reference => crypto_form_view = (VaultFormView)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "style", "margin: 20px;");
            builder.OpenComponent<VaultFormView>(32);
            builder.AddAttribute(33, "IsEditMode", IsEditMode);
            builder.AddAttribute(34, "KeyValues", Contact.CustomFields);
            builder.AddAttribute(35, "Header", "Custom Fields");
            builder.AddAttribute(36, "HideButtons", true);
            builder.AddComponentReferenceCapture(37, reference => custom_form_view = (VaultFormView)reference);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void AddContactFields(RenderTreeBuilder builder, int sequence, bool readOnly)
        {
            // The region gives the fields their own sequence space, so the inner numbers 0 to 21
            // cannot collide with the caller's numbers.
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: inline-block; width: 49%;");
            AddTextField(builder, 2, "Title", edit_contact.Title, v => edit_contact.Title = v, readOnly);
            AddTextField(builder, 3, "First Name", edit_contact.FirstName, v => edit_contact.FirstName = v, readOnly);
            AddTextField(builder, 4, "Middle Name", edit_contact.MiddleName, v => edit_contact.MiddleName = v, readOnly);
            AddTextField(builder, 5, "Last Name", edit_contact.LastName, v => edit_contact.LastName = v, readOnly);
            AddTextField(builder, 6, "Suffix", edit_contact.Suffix, v => edit_contact.Suffix = v, readOnly);
            AddTextField(builder, 7, "Nickname", edit_contact.Nickname, v => edit_contact.Nickname = v, readOnly);
            AddTextField(builder, 8, "Relationship", edit_contact.Relationship, v => edit_contact.Relationship = v, readOnly);
            AddTextField(builder, 9, "Username", edit_contact.UserName, v => edit_contact.UserName = v, readOnly);
            AddTextField(builder, 10, "Company", edit_contact.Company, v => edit_contact.Company = v, readOnly);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "style", "display: inline-block; width: 49%;");
            AddTextField(builder, 13, "E-Mail", edit_contact.Email, v => edit_contact.Email = v, readOnly);
            AddTextField(builder, 14, "Phone", edit_contact.Phone, v => edit_contact.Phone = v, readOnly);
            AddTextField(builder, 15, "Address Line 1", edit_contact.Address1, v => edit_contact.Address1 = v, readOnly);
            AddTextField(builder, 16, "Address Line 2", edit_contact.Address2, v => edit_contact.Address2 = v, readOnly);
            AddTextField(builder, 17, "Address Line 3", edit_contact.Address3, v => edit_contact.Address3 = v, readOnly);
            AddTextField(builder, 18, "City/Town", edit_contact.CityTown, v => edit_contact.CityTown = v, readOnly);
            AddTextField(builder, 19, "State/Province", edit_contact.StateProvince, v => edit_contact.StateProvince = v, readOnly);
            AddTextField(builder, 20, "Zip/Postal Code", edit_contact.ZipPostalCode, v => edit_contact.ZipPostalCode = v, readOnly);
            AddTextField(builder, 21, "Country", edit_contact.Country, v => edit_contact.Country = v, readOnly);
            builder.CloseElement();

            builder.CloseRegion();
        }

        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setter, bool readOnly)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            // When editable, the ReadOnly attribute is omitted rather than passed as false; the
            // binding is otherwise identical in both modes.
            if (readOnly)
            {
                builder.AddAttribute(1, "ReadOnly", true);
            }
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Text", value);
            // Using this as receiver re-renders the component after each setter call, so Text
            // shows the updated edit_contact value.
            builder.AddAttribute(4, "TextChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        public IEnumerable<string> Validate()
        {
            yield break;
        }

        private async Task CancelEdit()
        {
            IsEditMode = false;
            await OnEditCancel.InvokeAsync();
        }

        /// <summary>
        /// Empties the working copy and both child views' pending edits but leaves Contact alone,
        /// so a later IsEditMode change restores the saved values.
        /// </summary>
        public void ClearEdit()
        {
            edit_contact?.Clear();
            crypto_form_view?.ClearEdit();
            custom_form_view?.ClearEdit();
        }

        public async Task TryCommit()
        {
            // Custom fields commit first and crypto fields second; a false result from either
            // stops the save with Contact unchanged.
            bool committed = await custom_form_view.TryCommit();

            if(!committed)
            {
                return;
            }

            committed = await crypto_form_view.TryCommit();

            if (!committed)
            {
                return;
            }

            // Any message from Validate aborts the save, and the first one is shown as an error
            // snackbar; Validate is enumerated a second time to get it.
            if(Validate().Any())
            {
                snack_bar.Add(Validate().First(), Severity.Error);
                return;
            }

            // Reached only after both child commits return true.
            Contact = edit_contact.Clone();

            //special considerations
            Contact.CryptoFields = new List<string>(crypto_form_view.KeyValues);
            // New lists are built so the committed Contact shares no list instance with the child
            // views' KeyValues.
            Contact.CustomFields = new List<string>(custom_form_view.KeyValues);

            // The parent receives the new Contact; IsEditMode is not changed here, so leaving edit
            // mode after a save depends on the parent.
            await OnEditCommit.InvokeAsync(Contact);
        }
    }
}
