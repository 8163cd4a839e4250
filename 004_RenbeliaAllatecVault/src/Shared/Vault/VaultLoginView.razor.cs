/*
 * Renders one login entry (username, e-mail and password) either as read-only MudBlazor fields or
 * as an editable form, depending on IsEditMode. Every field reads from and writes to edit_login.
 * This is a working copy cloned from the Login parameter at initialization, on each change of
 * IsEditMode and, outside edit mode, on each new parameter set. Save runs TryCommit, which hands a
 * clone of the working copy to OnEditCommit. Cancel leaves edit mode, which re-clones from Login,
 * and then raises OnEditCancel.
 */
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Security.Cryptography;
using System.Text;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public partial class VaultLoginView : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed as AdornmentIcon: the outlined eye is shown while the password is
        /// masked, and the filled one while it is visible.
        /// </summary>
        private const string visibility_outlined_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 6.5c3.79 0 7.17 2.13 8.82 5.5-1.65 3.37-5.02 5.5-8.82 5.5S4.83 15.37 3.18 12C4.83 8.63 8.21 6.5 12 6.5m0-2C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zm0 5c1.38 0 2.5 1.12 2.5 2.5s-1.12 2.5-2.5 2.5-2.5-1.12-2.5-2.5 1.12-2.5 2.5-2.5m0-2c-2.48 0-4.5 2.02-4.5 4.5s2.02 4.5 4.5 4.5 4.5-2.02 4.5-4.5-2.02-4.5-4.5-4.5z\"/>";
        private const string visibility_filled_icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z\"/>";
        private const string add_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

        [Parameter]
        public EventCallback<NewLoginArgs> OnEditCommit { get; set; }
        [Parameter]
        public EventCallback OnEditCancel { get; set; }

        [Parameter,EditorRequired]
        public NewLoginArgs Login { get; set; }

        /// <summary>
        /// Backing value for IsEditMode; changes must go through the setter so the working copy is
        /// refreshed.
        /// </summary>
        private bool is_edit_mode_backing = false;
        [Parameter]
        public bool IsEditMode
        {
            get => is_edit_mode_backing;
            set
            {
                // Returning early on an unchanged value keeps edits in progress. Blazor reassigns
                // parameters whenever the parent re-renders, and re-cloning then would overwrite
                // what the user typed.
                if (value == is_edit_mode_backing)
                    return;

                // Cloning in both directions means that entering edit mode starts from Login's
                // current values, and leaving it, as CancelEdit does, drops unsaved edits. With a
                // null Login the previous working copy is kept.
                if (Login != null)
                    edit_login = Login.Clone();

                is_edit_mode_backing = value;
            }
        }

        [Parameter]
        public bool HideButtons { get; set; } = false;

        /// <summary>
        /// Working copy that every rendered field reads and every TextChanged callback writes;
        /// Login itself is replaced only in TryCommit.
        /// </summary>
        public NewLoginArgs edit_login;
        /// <summary>
        /// Shared by the edit and read-only password fields, so the masked or shown state carries
        /// over when the mode switches.
        /// </summary>
        InputType input_type = InputType.Password;


        [Inject]
        ISnackbar snack_bar { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Both values follow input_type. Password gives the outlined icon with Color.Default,
            // and Text gives the filled icon with Color.Dark.
            string visibility_icon = input_type == InputType.Password ? visibility_outlined_icon : visibility_filled_icon;
            Color visibility_color = input_type == InputType.Password ? Color.Default : Color.Dark;

            if (IsEditMode)
            {
                // Sequence numbers 0 to 41 belong to this branch and 42 to 71 to the read-only
                // one, so Blazor's diff never pairs an edit field with a read-only field when the
                // mode flips.
                builder.OpenElement(0, "div");

                builder.OpenComponent<MudTextField<string>>(1);
                builder.AddAttribute(2, "Label", "Username");
                builder.AddAttribute(3, "Text", edit_login.Username);
                builder.AddAttribute(4, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_login.Username = value));
                builder.CloseComponent();

                builder.OpenComponent<MudTextField<string>>(6);
                builder.AddAttribute(7, "Label", "E-Mail");
                builder.AddAttribute(8, "Text", edit_login.Email);
                builder.AddAttribute(9, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_login.Email = value));
                builder.CloseComponent();

                builder.OpenComponent<MudTextField<string>>(11);
                builder.AddAttribute(12, "Label", "Password");
                builder.AddAttribute(13, "InputType", input_type);
                builder.AddAttribute(14, "AdornmentIcon", visibility_icon);
                builder.AddAttribute(15, "Adornment", Adornment.End);
                builder.AddAttribute(16, "AdornmentColor", visibility_color);
                // The callback has this component as receiver, so after ToggleView flips
                // input_type the component re-renders and the field picks up the new InputType,
                // icon and color.
                builder.AddAttribute(17, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleView));
                builder.AddAttribute(18, "Text", edit_login.Password);
                builder.AddAttribute(19, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_login.Password = value));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(21);
                builder.AddAttribute(22, "Color", Color.Info);
                builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GeneratePassword));
                builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(25, "Generate Password")));
                builder.CloseComponent();

                // With HideButtons set, no Cancel or Save buttons are drawn. TryCommit and
                // ClearEdit are public, so the edit can still be finished from outside the
                // component.
                if (!HideButtons)
                {
                    builder.OpenComponent<MudCardActions>(26);
                    builder.AddAttribute(27, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudButton>(28);
                        actions.AddAttribute(29, "Color", Color.Error);
                        actions.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEdit));
                        actions.AddAttribute(31, "ChildContent", (RenderFragment)(content => content.AddContent(32, "Cancel")));
                        actions.CloseComponent();

                        actions.OpenComponent<MudSpacer>(34);
                        actions.CloseComponent();

                        actions.OpenComponent<MudButton>(36);
                        actions.AddAttribute(37, "Color", Color.Primary);
                        actions.AddAttribute(38, "Variant", Variant.Filled);
                        actions.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TryCommit));
                        actions.AddAttribute(40, "ChildContent", (RenderFragment)(content => content.AddContent(41, "Save")));
                        actions.CloseComponent();
                    }));
                    builder.CloseComponent();
                }

                builder.CloseElement();
                return;
            }

            // The read-only view renders edit_login, not Login. Every mode change and every new
            // parameter set re-clones from Login, so the two hold the same values here.
            builder.OpenElement(42, "div");

            builder.OpenComponent<MudTextField<string>>(43);
            builder.AddAttribute(44, "ReadOnly", true);
            builder.AddAttribute(45, "Label", "Username");
            builder.AddAttribute(46, "Text", edit_login.Username);
            builder.AddAttribute(47, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_login.Username = value));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(49);
            builder.AddAttribute(50, "ReadOnly", true);
            builder.AddAttribute(51, "Label", "E-Mail");
            builder.AddAttribute(52, "Text", edit_login.Email);
            builder.AddAttribute(53, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_login.Email = value));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(55);
            builder.AddAttribute(56, "ReadOnly", true);
            builder.AddAttribute(57, "Label", "Password");
            builder.AddAttribute(58, "InputType", input_type);
            builder.AddAttribute(59, "AdornmentIcon", visibility_icon);
            builder.AddAttribute(60, "Adornment", Adornment.End);
            builder.AddAttribute(61, "AdornmentColor", visibility_color);
            builder.AddAttribute(62, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleView));
            builder.AddAttribute(63, "Text", edit_login.Password);
            builder.AddAttribute(64, "TextChanged", EventCallback.Factory.Create<string>(this, value => edit_login.Password = value));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(66);
            builder.AddAttribute(67, "StartIcon", add_icon);
            builder.AddAttribute(68, "Color", Color.Success);
            // Setting IsEditMode goes through its setter, which re-clones the working copy from
            // Login before the edit form renders.
            builder.AddAttribute(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => IsEditMode = true));
            builder.AddAttribute(70, "ChildContent", (RenderFragment)(content => content.AddContent(71, "Edit")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Unlike the IsEditMode setter and OnParametersSet, this has no null check on Login,
            // and the render code reads edit_login without checks as well.
            edit_login = Login.Clone();
            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            // The read-only view follows the Login the parent passes now, such as another item's;
            // in edit mode the working copy keeps the edits in progress.
            if (!IsEditMode && Login != null)
                edit_login = Login.Clone();
        }

        public IEnumerable<string> Validate()
        {
            yield break;
        }

        private async Task CancelEdit()
        {
            // Leaving edit mode re-clones from Login, discarding the working copy's changes,
            // before the parent is told of the cancel.
            IsEditMode = false;
            await OnEditCancel.InvokeAsync();
        }

        public void ClearEdit()
        {
            // Does nothing while no working copy exists.
            edit_login?.Clear();
        }

        public async Task TryCommit()
        {
            // Validate is enumerated twice: once to test for any message and again to take the
            // first. Any message is shown as an error snackbar, and then nothing is committed or
            // raised.
            if (Validate().Any())
            {
                snack_bar.Add(Validate().First(), Severity.Error);
                return;
            }

            // Login receives a clone of the working copy, not the working copy itself, and
            // OnEditCommit carries that clone to the parent. IsEditMode is left unchanged here.
            Login = edit_login.Clone();
            await OnEditCommit.InvokeAsync(Login);
        }

        private void ToggleView()
        {
            if (input_type == InputType.Password)
                input_type = InputType.Text;
            else
                input_type = InputType.Password;
        }

        private void GeneratePassword()
        {
            StringBuilder builder = new StringBuilder();

            // 62 symbols: ten digits plus the lowercase and uppercase Latin letters.
            string chars = "1234567890qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM";
            for (int i = 0; i < 16; i++)
            {
                // RandomNumberGenerator.GetInt32 gives a cryptographically random index uniform
                // over 0 to 61. Each of the 16 characters therefore adds about 5.95 bits, roughly
                // 95 bits in total.
                builder.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            }

            edit_login.Password = builder.ToString();
            // Unmasks the field so the generated password is visible. It replaces the working
            // copy's password only; Login keeps its value until Save.
            input_type = InputType.Text;

        }
    }
}
