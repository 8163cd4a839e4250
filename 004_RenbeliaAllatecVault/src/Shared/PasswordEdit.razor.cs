/*
 * Renders a Blazor form with two password fields, an emoji picker popover beside each, and a
 * button that generates a random password. The entered text lives in private fields that the
 * fields' change handlers, the emoji handlers and the generator all write to, so every source of
 * input ends up in the same state. TrySubmit checks both entries and hands the result to the
 * parent's OnSubmit callback. Clear resets both entries and is public so other code can call it.
 */
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Security.Cryptography;
using System.Text;

namespace Renbelia.Allatec.Vault.Shared
{
	public class PasswordEdit : ComponentBase
	{
		/// <summary>
		/// Compared against string.Length, which counts UTF-16 code units, so a character outside
		/// the Basic Multilingual Plane counts as two toward this minimum.
		/// </summary>
		private const int MIN_PASSWORD_LENGTH = 12;

		private const string EMOJI_ICON = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g/><g><circle cx=\"15.5\" cy=\"9.5\" r=\"1.5\"/><circle cx=\"8.5\" cy=\"9.5\" r=\"1.5\"/><path d=\"M12,18c2.28,0,4.22-1.66,5-4H7C7.78,16.34,9.72,18,12,18z\"/><path d=\"M11.99,2C6.47,2,2,6.48,2,12c0,5.52,4.47,10,9.99,10C17.52,22,22,17.52,22,12C22,6.48,17.52,2,11.99,2z M12,20 c-4.42,0-8-3.58-8-8c0-4.42,3.58-8,8-8s8,3.58,8,8C20,16.42,16.42,20,12,20z\"/></g></g>";

		[Inject]
		private ISnackbar snack_bar { get; set; }

		[Parameter, EditorRequired]
		public EventCallback<string?> OnSubmit { get; set; }

		[Parameter]
		public bool AllowEmpty { get; set; } = false;



		/// <summary>
		/// Both entries are null until something is typed, picked or generated, and Clear sets them
		/// back to null.
		/// </summary>
		private string? new_password_1 = null;
		private string? new_password_2 = null;
		/// <summary>
		/// Each flag is flipped by its icon button and set to false by its keyboard's close button;
		/// it drives the matching popover's Open attribute.
		/// </summary>
		private bool emoji_menu_open_1 = false;
		private bool emoji_menu_open_2 = false;

		/// <summary>
		/// The sequence numbers are fixed constants so Blazor's diffing can match elements between
		/// renders; new elements need their own unique numbers.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudTextField<string>>(0);
			builder.AddAttribute(1, "Label", "Enter New Password");
			builder.AddAttribute(2, "HelperText", AllowEmpty ? "Optional" : "Required");
			// No submit button is rendered, so pressing Enter in either field, or calling
			// TrySubmit from outside, is the only way to submit.
			builder.AddAttribute(3, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this,
				new Func<KeyboardEventArgs, Task>(e => EventHelper.InvokeIfEnter(e, async () => await TrySubmit()))));
			builder.AddAttribute(4, "Text", new_password_1);
			builder.AddAttribute(5, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => new_password_1 = value)));
			builder.CloseComponent();
			builder.AddMarkupContent(6, "\r\n");

			builder.OpenComponent<MudIconButton>(7);
			builder.AddAttribute(8, "Icon", EMOJI_ICON);
			builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => emoji_menu_open_1 = !emoji_menu_open_1)));
			builder.AddAttribute(10, "Size", Size.Small);
			builder.CloseComponent();
			builder.AddMarkupContent(11, "\r\n");

			builder.OpenComponent<MudPopover>(12);
			builder.AddAttribute(13, "Open", emoji_menu_open_1);
			builder.AddAttribute(14, "Fixed", true);
			builder.AddAttribute(15, "AnchorOrigin", Origin.BottomLeft);
			builder.AddAttribute(16, "Class", "px-4 pt-4");
			builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenComponent<EmojiKeyboard>(18);
				content.AddAttribute(19, "OnSelect", EventCallback.Factory.Create<string>(this, new Action<string>(AddEmoji1)));
				content.AddAttribute(20, "OnCloseButton", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () =>
				{
					emoji_menu_open_1 = false;
					// The explicit re-render makes the popover read the new false value and close.
					await InvokeAsync(StateHasChanged);
				})));
				content.CloseComponent();
			}));
			builder.CloseComponent();
			builder.AddMarkupContent(21, "\r\n\r\n");

			builder.OpenComponent<MudTextField<string>>(22);
			builder.AddAttribute(23, "Label", "Re-enter New Password");
			builder.AddAttribute(24, "HelperText", AllowEmpty ? "Optional" : "Required");
			builder.AddAttribute(25, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this,
				new Func<KeyboardEventArgs, Task>(e => EventHelper.InvokeIfEnter(e, async () => await TrySubmit()))));
			builder.AddAttribute(26, "Text", new_password_2);
			builder.AddAttribute(27, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => new_password_2 = value)));
			builder.CloseComponent();
			builder.AddMarkupContent(28, "\r\n");

			builder.OpenComponent<MudIconButton>(29);
			builder.AddAttribute(30, "Icon", EMOJI_ICON);
			builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => emoji_menu_open_2 = !emoji_menu_open_2)));
			builder.AddAttribute(32, "Size", Size.Small);
			builder.CloseComponent();
			builder.AddMarkupContent(33, "\r\n");

			builder.OpenComponent<MudPopover>(34);
			builder.AddAttribute(35, "Open", emoji_menu_open_2);
			builder.AddAttribute(36, "Fixed", true);
			builder.AddAttribute(37, "AnchorOrigin", Origin.BottomLeft);
			builder.AddAttribute(38, "Class", "px-4 pt-4");
			builder.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenComponent<EmojiKeyboard>(40);
				content.AddAttribute(41, "OnSelect", EventCallback.Factory.Create<string>(this, new Action<string>(AddEmoji2)));
				content.AddAttribute(42, "OnCloseButton", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () =>
				{
					emoji_menu_open_2 = false;
					await InvokeAsync(StateHasChanged);
				})));
				content.CloseComponent();
			}));
			builder.CloseComponent();
			builder.AddMarkupContent(43, "\r\n\r\n");

			builder.OpenComponent<MudButton>(44);
			builder.AddAttribute(45, "Color", Color.Primary);
			builder.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(GeneratePassword)));
			builder.AddAttribute(47, "ChildContent", (RenderFragment)(content =>
			{
				content.AddContent(48, "Generate Password");
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Appends the chosen emoji to the end of the first entry, or starts the entry with it when
		/// the entry is null.
		/// </summary>
		private void AddEmoji1(string e)
		{
			if(new_password_1 == null)
			{
				new_password_1 = e;
				return;
			}

			new_password_1 += e;
		}

		private void AddEmoji2(string e)
		{
			if (new_password_2 == null)
			{
				new_password_2 = e;
				return;
			}

			new_password_2 += e;
		}

		public async Task TrySubmit()
		{
			await InvokeAsync(async () =>
			{
				// The null path applies only when both entries are null or empty. If just one is
				// empty, the mismatch check below rejects the input.
				if(AllowEmpty == true && string.IsNullOrEmpty(new_password_1) && string.IsNullOrEmpty(new_password_2))
				{
					await OnSubmit.InvokeAsync(null);
					return;
				}

				// The order matters: the mismatch check runs first. For example, a first entry of
				// "" and a second of null gives "Passwords do not match." rather than "No new
				// password given."
				if(new_password_1 != new_password_2)
				{
					snack_bar.Add("Passwords do not match.", Severity.Error);
					return;
				}
				else if(string.IsNullOrEmpty(new_password_1))
				{
					snack_bar.Add("No new password given.", Severity.Error);
					return;
				}
				else if(new_password_1.Length < MIN_PASSWORD_LENGTH)
				{
					snack_bar.Add(@$"Given password needs to be at least {MIN_PASSWORD_LENGTH} characters long.", Severity.Error);
					return;
				}

				await OnSubmit.InvokeAsync(new_password_1);
			});
		}

		public async Task Clear()
		{
			// Running through InvokeAsync lets callers outside the renderer's context reset the
			// fields and trigger a re-render.
			await InvokeAsync(() =>
			{
				new_password_1 = null;
				new_password_2 = null;
				StateHasChanged();
			});
		}

		private void GeneratePassword()
		{
			var psb = new StringBuilder();

			// The set holds 72 characters: 10 digits, 26 lowercase letters, 26 uppercase letters
			// and 10 symbols. Twenty independent draws give about 20 × log2(72) ≈ 123 bits.
			var cs = "1234567890qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM!@#$%^&*()";

			for (int i = 0; i < 20; i++)
			{
				// RandomNumberGenerator.GetInt32 returns a uniformly distributed cryptographic
				// random index in [0, cs.Length).
				psb.Append(cs[RandomNumberGenerator.GetInt32(cs.Length)]);
			}

			// Both fields get the same value, so the generated password passes the match check,
			// and its 20 characters exceed the minimum length. The button's EventCallback
			// re-renders the component afterwards.
			new_password_1 = psb.ToString();
			new_password_2 = new_password_1;
		}

	}
}
