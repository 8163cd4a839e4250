/*
 * Shows a collapsible panel with a name field and an editable key/value form view on the second
 * slide of an outer carousel. Committing the form runs Submit, which validates, opens a save
 * dialog with the name and entries, and on confirmation raises OnItemAdd and collapses and resets.
 * Cancelling the form, like Close, collapses the panel and restores the default name and two blank
 * entries.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Utility;
namespace Renbelia.Allatec.Vault.Shared.ExpandDivs;

public class AddForm_ExpandDiv : ComponentBase {
	[Inject]
	private ISnackbar? snack_bar { get; set; }
	[Inject]
	private IDialogService? dialog { get; set; }

	/// <summary>
	/// Starting state that ClearEdit restores.
	/// </summary>
	private List<string> values = new() { "", "" };
	private string name = "My Form";

	/// <summary>
	/// Set by reference capture while rendering, so Open must follow the first render.
	/// </summary>
	private ExpandDiv? div;
	private MudCarousel<object>? outer_carousel;
	private VaultFormView? form;

	[Parameter]
	public EventCallback OnItemAdd { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder) {
		builder.OpenComponent<ExpandDiv>(0);
		builder.AddAttribute(1, "ClosedHeight", "1px");
		builder.AddAttribute(2, "OpenHeight", "370px");
		builder.AddAttribute(3, "AnimationTime", "0.25s");
		builder.AddAttribute(4, "ChildContent", (RenderFragment)(outer => {
			// Slide 0 is empty and slide 1 holds the fields; Open shows index 1 and Close returns
			// to 0.
			outer.OpenComponent<MudCarousel<object>>(5);
			outer.AddAttribute(6, "Style", "width: 100%; height: 370px;");
			outer.AddAttribute(7, "ShowBullets", false);
			outer.AddAttribute(8, "ShowArrows", false);
			outer.AddAttribute(9, "AutoCycle", false);
			outer.AddAttribute(10, "ChildContent", (RenderFragment)(slides => {
				slides.OpenComponent<MudCarouselItem>(11);
				slides.CloseComponent();
				slides.AddMarkupContent(12, "\r\n        ");
				slides.OpenComponent<MudCarouselItem>(13);
				slides.AddAttribute(14, "ChildContent", (RenderFragment)(item => {
					item.OpenComponent<MudTextField<string>>(15);
					item.AddAttribute(16, "Label", "Name");
					item.AddAttribute(17, "Text", name);
					// Keeps name current with each edit, so Submit reads what was typed.
					item.AddAttribute(18, "TextChanged", EventCallback.Factory.Create<string>(this, value => name = value));
					item.CloseComponent();
					item.AddMarkupContent(19, "\r\n            ");
					item.OpenComponent<VaultFormView>(20);
					item.AddAttribute(21, "KeyValues", values);
					// The list passed to the handler is ignored; Submit reads the values field.
					item.AddAttribute(22, "OnEditCommit", EventCallback.Factory.Create<List<string>>(this, v => Submit()));
					item.AddAttribute(23, "OnEditCancel", EventCallback.Factory.Create(this, Close));
					item.AddAttribute(24, "IsEditMode", true);
					item.AddComponentReferenceCapture(25, value => form = (VaultFormView)value);
					item.CloseComponent();
				}));
				slides.CloseComponent();
			}));
			outer.AddComponentReferenceCapture(26, value => outer_carousel = (MudCarousel<object>)value);
			outer.CloseComponent();
		}));
		builder.AddComponentReferenceCapture(27, value => div = (ExpandDiv)value);
		builder.CloseComponent();
	}

	public async Task ItemAdd() {
		await OnItemAdd.InvokeAsync();
		await Close();
	}

	//Public 
	public async Task Open() {
		outer_carousel!.MoveTo(1);
		await div!.Open();
	}
	/// <summary>
	/// Entries are cleared only after the panel's Close has finished.
	/// </summary>
	public async Task Close() {
		outer_carousel?.MoveTo(0);
		await div!.Close();
		ClearEdit();
	}

	public async Task Submit() {
		// Only an empty list is rejected; the two blank starting entries pass.
		if (!values.Any()) {
			snack_bar!.Add("No values added.", Severity.Error);
			return;
		}
		// A name of only spaces passes.
		if (string.IsNullOrEmpty(name)) {
			snack_bar!.Add("New form must have a name.", Severity.Error);
			return;
		}

		NewFormArgs args = new(name, values);

		DialogParameters parameters = new() {
			["NewAccount"] = args
		};

		DialogResult? result = await dialog!.Show<SaveAccount_Dialog>(
			  "Add Form to Vault",
			  parameters
			 ).Result;

		// A confirmed save notifies the parent, collapses the panel and clears the entries and
		// name; a cancelled dialog leaves the panel open with them.
		if (!result!.Canceled) {
			await ItemAdd();
			ClearEdit();
		}
	}
	/// <summary>
	/// Refills the same List instance given to the view as KeyValues instead of replacing it, then
	/// has the view clear its own edit state.
	/// </summary>
	private void ClearEdit() {
		values!.Clear();
		values.AddRange(new[] { "", "" });
		name = "My Form";
		form?.ClearEdit();
	}
}
