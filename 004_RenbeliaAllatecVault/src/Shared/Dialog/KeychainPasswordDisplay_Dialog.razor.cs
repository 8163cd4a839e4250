/*
 * Dialog that shows a Keychain master password once, in a read-only text field with a copy button
 * in the field's end adornment. CopyPassword writes Password to the clipboard through TextCopy's
 * BlazorClipboard using the injected JS runtime and confirms with a snackbar; Confirm closes the
 * dialog with an Ok(true) result.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using TextCopy;
using Component = Microsoft.AspNetCore.Components.ComponentBase;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
	public class KeychainPasswordDisplay_Dialog : Component
	{
		/* Layout */
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudBlazor.MudDialog>(0);
			builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
			{
				content.OpenComponent<MudText>(2);
				content.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
				{
					text.AddMarkupContent(4, "<strong>Your Keychain master password will not be shown after this.</strong>");
				}));
				content.CloseComponent();
				// ReadOnly blocks typing, but TextChanged still binds back to Password, so
				// CopyPassword copies the same value the field holds.
				content.OpenComponent<MudTextField<string>>(6);
				content.AddAttribute(7, "ReadOnly", true);
				content.AddAttribute(8, "Adornment", Adornment.End);
				content.AddAttribute(9, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm-1 4H8c-1.1 0-1.99.9-1.99 2L6 21c0 1.1.89 2 1.99 2H19c1.1 0 2-.9 2-2V11l-6-6zM8 21V7h6v5h5v9H8z\"/>");
				content.AddAttribute(10, "AdornmentColor", Color.Info);
				content.AddAttribute(11, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyPassword));
				content.AddAttribute(12, "Variant", Variant.Outlined);
				content.AddAttribute(13, "FullWidth", false);
				content.AddAttribute(14, "Text", Password);
				content.AddAttribute(15, "TextChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => Password = value)));
				content.CloseComponent();
			}));
			builder.AddAttribute(16, "DialogActions", (RenderFragment)(actions =>
			{
				actions.OpenComponent<MudSpacer>(17);
				actions.CloseComponent();
				actions.OpenComponent<MudButton>(19);
				actions.AddAttribute(20, "Color", Color.Primary);
				actions.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
				actions.AddAttribute(22, "Variant", Variant.Filled);
				actions.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
				{
					text.AddContent(24, "Confirm");
				}));
				actions.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/* Methods */
		private void Confirm()
		{
			// Closing with DialogResult.Ok(true) makes the caller's awaited Result report the
			// dialog as not cancelled.
			this.MudDialog.Close(DialogResult.Ok(true));
		}
		private void Cancel()
		{
			this.MudDialog.Cancel();
		}
		private async Task CopyPassword()
		{
			// A new BlazorClipboard is created for each copy, wrapping the injected JS runtime.
			var clip = new BlazorClipboard(js);
			await clip.SetTextAsync(Password);
			this.sb.Add("Copied password to clipboard.", Severity.Info);
		}

		/* Properties */
		[CascadingParameter]
		private MudDialogInstance MudDialog { get; set; }
		/// <summary>
		/// Supplied by the caller through DialogParameters when the dialog is opened; this dialog
		/// only displays and copies it.
		/// </summary>
		[Parameter]
		public string Password { get; set; }
		[Inject] private ISnackbar sb { get; set; }
		[Inject] private IJSRuntime js { get; set; }
	}
}
