/*
 * Dialog that brings keys into the active vault from three sources: a .peli file, a Banano Vault
 * .json export, or a QR code. File imports go through ImportFromFile, which sends .peli files to
 * ImportPeli and .json files to ImportJson. QR codes are read by a QrImporter shown inside an
 * ExpandDiv, which either finishes its own import and closes the dialog or hands a Banano Vault
 * code to BananoVaultQrCodeRead, which also ends in ImportJson. Each path asks for confirmation
 * through ConfirmImport_Dialog before storing, then saves all state and reports the outcome
 * through the snackbar.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.JsonModels.BananoVaultWallet;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Attribute = System.Attribute;
using Component = Microsoft.AspNetCore.Components.ComponentBase;
using Convert = System.Convert;
using Encoding = System.Text.Encoding;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
	public class Import_Dialog : Component
	{
		/* Layout */
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sequence numbers passed to the builder are fixed literals so Blazor's diffing can
			// match frames across renders; gaps in the numbering are allowed, but reusing or
			// computing them would break that matching.
			builder.OpenComponent<MudBlazor.MudDialog>(0);
			builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
			{
				content.OpenComponent<MudText>(2);
				content.AddAttribute(3, "Style", "max-width: 300px;");
				content.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
				{
					text.AddContent(5, "Import a file from Banano Vault or Allatec Vault. Encrypted QR Code import only supports other instances of Allatec Vault.");
				}));
				content.CloseComponent();

				content.OpenComponent<BigMudButton>(7);
				content.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportFromFile));
				content.AddAttribute(9, "Style", "display: inline-block; margin: 10px;");
				content.AddAttribute(10, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M15,22H6c-1.1,0-2-0.9-2-2V4c0-1.1,0.9-2,2-2h8l6,6v6h-2V9h-5V4H6v16h9V22z M19,21.66l0-2.24l2.95,2.95l1.41-1.41L20.41,18 h2.24v-2H17v5.66H19z\"/></g>");
				content.AddAttribute(11, "Color", Color.Primary);
				content.AddAttribute(12, "ChildContent", (RenderFragment)(button =>
				{
					button.OpenComponent<MudText>(13);
					button.AddAttribute(14, "ChildContent", (RenderFragment)(text =>
					{
						text.AddContent(15, "From Export");
					}));
					button.CloseComponent();
				}));
				content.CloseComponent();

				content.OpenComponent<BigMudButton>(17);
				content.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportFromQrCode));
				content.AddAttribute(19, "Style", "display: inline-block; margin: 10px;");
				content.AddAttribute(20, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M3,11h8V3H3V11z M5,5h4v4H5V5z\"/><path d=\"M3,21h8v-8H3V21z M5,15h4v4H5V15z\"/><path d=\"M13,3v8h8V3H13z M19,9h-4V5h4V9z\"/><rect height=\"2\" width=\"2\" x=\"19\" y=\"19\"/><rect height=\"2\" width=\"2\" x=\"13\" y=\"13\"/><rect height=\"2\" width=\"2\" x=\"15\" y=\"15\"/><rect height=\"2\" width=\"2\" x=\"13\" y=\"17\"/><rect height=\"2\" width=\"2\" x=\"15\" y=\"19\"/><rect height=\"2\" width=\"2\" x=\"17\" y=\"17\"/><rect height=\"2\" width=\"2\" x=\"17\" y=\"13\"/><rect height=\"2\" width=\"2\" x=\"19\" y=\"15\"/></g></g>");
				content.AddAttribute(21, "Color", Color.Primary);
				content.AddAttribute(22, "ChildContent", (RenderFragment)(button =>
				{
					button.OpenComponent<MudText>(23);
					button.AddAttribute(24, "ChildContent", (RenderFragment)(text =>
					{
						text.AddContent(25, "QR Code");
					}));
					button.CloseComponent();
				}));
				content.CloseComponent();

				content.OpenComponent<ExpandDiv>(27);
				content.AddAttribute(28, "OpenHeight", "280px;");
				content.AddAttribute(29, "AnimationTime", "0.5s");
				content.AddAttribute(30, "ChildContent", (RenderFragment)(expand =>
				{
					expand.OpenComponent<QrImporter>(31);
					expand.AddAttribute(32, "OnBananoVaultExportDetect", EventCallback.Factory.Create<BlazorBarcodeScanner.ZXing.JS.BarcodeReceivedEventArgs>(this, BananoVaultQrCodeRead));
					expand.AddAttribute(33, "OnCompletedImport", EventCallback.Factory.Create(this, Close));
					// These reference captures fill importer and barcode_div during rendering;
					// both stay null until the first render, so ImportFromQrCode depends on the
					// dialog having been shown.
					expand.AddComponentReferenceCapture(34, reference => importer = (QrImporter)reference);
					expand.CloseComponent();
				}));
				content.AddComponentReferenceCapture(35, reference => barcode_div = (ExpandDiv)reference);
				content.CloseComponent();
			}));
			builder.AddAttribute(36, "DialogActions", (RenderFragment)(actions =>
			{
				actions.OpenComponent<MudSpacer>(37);
				actions.CloseComponent();
				actions.OpenComponent<MudButton>(39);
				actions.AddAttribute(40, "Color", Color.Primary);
				actions.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
				actions.AddAttribute(42, "Variant", Variant.Filled);
				actions.AddAttribute(43, "ChildContent", (RenderFragment)(text =>
				{
					text.AddContent(44, "Close");
				}));
				actions.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/* Methods */
		private void Close()
		{
			this.MudDialog.Close();
		}
		private async Task ImportFromQrCode()
		{
			// The panel is opened before the scanner starts, so the scanner runs inside an area
			// that is already expanding into view.
			await this.barcode_div.Open();
			await this.importer.Start();
		}
		private async Task ImportFromFile()
		{
			// Only the first picked path is used; a null, empty or blank result ends the method
			// here without closing the dialog.
			string[] files = await fp.PickFile();
			if (files == null || !files.Any() || String.IsNullOrEmpty(files.First()))
				return;

			string filePath = files.First();
			// The extension is lowercased so names such as .PELI or .Json match too.
			string ext = Path.GetExtension(filePath).ToLower();
			if (ext == ".peli")
			{
				await ImportPeli(filePath);
			}
			else if (ext == ".json")
			{
				try
				{
					var json = JsonConvert.DeserializeObject<Root>(File.ReadAllText(filePath));
					await ImportJson(json);
				}
				catch (Exception ex)
				{
					sb.Add("Error while importing: " + ex.Message, Severity.Error);
				}
			}
			else
			{
				sb.Add("Error: Extension " + ext + " is not supported for imports.", Severity.Normal);
			}

			// Reached after every extension branch, supported or not, so the dialog closes with
			// result true even after an error message.
			MudDialog.Close(true);
		}
		private async Task BananoVaultQrCodeRead(BlazorBarcodeScanner.ZXing.JS.BarcodeReceivedEventArgs args)
		{
			await this.barcode_div.Close();
			try
			{
				string text = args.BarcodeText;
				// Only the length of this prefix is used: that many characters are skipped without
				// checking that the text starts with them, and the rest is Base64-decoded. Text
				// shorter than the prefix makes Substring throw, which the catch below reports.
				string start = "https://vault.banano.cc/import-wallet#";
				int i = start.Length;
				byte[] data = Convert.FromBase64String(text.Substring(i, text.Length - i));
				// The decoded bytes are read as UTF-8 JSON in the same Root shape as a .json
				// export file, so both sources share ImportJson.
				var json = JsonConvert.DeserializeObject<Root>(Encoding.UTF8.GetString(data));
				await this.ImportJson(json);
			}
			catch (Exception exc)
			{
				this.sb.Add("Failed to parse banano url from QR code.", Severity.Normal);
			}
		}
		private async Task ImportPeli(string path)
		{
			try
			{
				// The stream stays open for the whole ImportFromStream call, including while the
				// confirmation dialog waits for the user.
				using (var rs = System.IO.File.OpenRead(path))
				{
					// The callback shows ConfirmImport_Dialog with the parsed import and returns
					// true unless the user cancels; state is saved and success reported only when
					// ImportFromStream returns true.
					var imported = await ad.State.Vaults.Active.ImportFromStream(rs, async (import) =>
					{
						return !(await this.dialog.Show<ConfirmImport_Dialog>("Confirm Import", new DialogParameters()
						{
							["Import"] = import
						}).Result).Canceled;
					});

					if (imported)
					{
						ad.State.SaveAll();
						this.sb.Add("Imported from file.", Severity.Success);
					}
				}
			}
			catch (Exception exc)
			{
				this.sb.Add("Error while importing item: " + exc.Message, Severity.Error);
			}
		}
		private async Task ImportJson(Root import)
		{
			try
			{
				// An export with accountsIndex 0 would derive no accounts, so it is rejected
				// before any decryption is tried.
				if (import.accountsIndex == 0)
				{
					this.sb.Add("Import is invalid.", Severity.Error);
					return;
				}

				string seed = null;
				try
				{
					// The first attempt passes an empty password; any exception is ignored and
					// leaves seed null, which falls through to the password prompt.
					seed = await js.InvokeAsync<string>("MyLib.Decrypt", import.seed, "");
				}
				catch (Exception exc)
				{

				}
				// A usable seed must be exactly 64 characters; anything else, including null,
				// triggers the password prompt.
				if (String.IsNullOrEmpty(seed) || seed.Length != 64)
				{
					// The validation callback runs for each password entered: it assigns the
					// captured seed and returns an error message to keep the dialog open, or null
					// to accept. After an accepted password, seed holds the decrypted value used
					// by the loop below.
					var pw_result = await this.dialog.Show<Decrypt_Dialog>("Enter Banano Vault Password", new DialogParameters()
					{
						["CustomValidation"] = new Func<string, Task<string>>(async password =>
						{
							try
							{
								seed = await js.InvokeAsync<string>("MyLib.Decrypt", import.seed, password);
								if (String.IsNullOrEmpty(seed) || seed.Length != 64)
								{
									return "Banano Vault password is incorrect. You must enter the same password used at the time you exported your private keys from Banano Vault.";
								}
							}
							catch (Exception exc)
							{
								return "You must enter the same password used at the time you exported your private keys from Banano Vault.";
							}
							return null;
						}),
						["Summary"] = "Banano Vault encrypts export files using the same password you use to lock and unlock the wallet. You must use that same password in order to decrypt the file and import the contents into Allatec Vault."
					}).Result;
					if (pw_result.Canceled)
						return;
				}
				var summary = new ImportSummary();
				// One account is derived per index from 0 to accountsIndex - 1; for accountsIndex
				// 3 this gives indices 0, 1 and 2, named Banano Vault Import 1 to 3.
				for (int i = 0; i < import.accountsIndex; i++)
				{
					var account = NewBananoAccountArgs.FromSeed(seed, (uint)i);
					VaultItemDescription desc = new VaultItemDescription();
					desc.Name = $"Banano Vault Import {i + 1}";
					desc.TextDescription = "Imported from a Banano Vault file.";
					desc.Preview = account.GetPreview();
					desc.PasswordHint = null;
					desc.Section = account.Category;
					desc.Subsection = account.SubCategory;
					// The PasswordUnlock is added to the description before the item is built, and
					// Unlocks.Update is called only after ToVaultItem because it takes the
					// finished item.
					PasswordUnlock unlock = new PasswordUnlock();
					desc.Unlocks.Add(unlock);
					VaultItem item = account.ToVaultItem(desc);
					desc.Unlocks.Update(item);
					summary.Items.Add(item.Description);
				}
				// Nothing is stored until the user confirms the whole summary; cancelling leaves
				// the vault untouched.
				var imp = await this.dialog.Show<ConfirmImport_Dialog>("Import Keys from Banano Vault", new DialogParameters()
				{
					["Import"] = summary
				}).Result;
				if (imp.Canceled)
					return;

				// Items are stored one by one, then saved once with SaveAll.
				foreach (var item in summary.Items)
				{
					this.ad.State.Vaults.Active.Store(item);
				}
				this.ad.State.SaveAll();
				this.sb.Add($"Imported {summary.Items.Count} key(s) from the Banano Vault file.", Severity.Success);
			}
			catch (Exception exc)
			{
				this.sb.Add("Error while importing: " + exc.Message, Severity.Error);
			}
		}

		/* Properties */
		[CascadingParameter]
		private MudDialogInstance MudDialog { get; set; }
		[Inject] private IJSRuntime js { get; set; }
		[Inject] private IDialogService dialog { get; set; }
		[Inject] private AppData ad { get; set; }
		[Inject] private ISnackbar sb { get; set; }
		[Inject] private IFolderPicker fp { get; set; }

		/* Fields */
		private ExpandDiv barcode_div;
		private QrImporter importer;
	}
}
