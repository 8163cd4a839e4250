/*
 * Builds a collapsible panel for adding a crypto address, with its content on the second slide of
 * an outer carousel so the panel is blank while collapsed to 1px. Inside, an inner carousel offers
 * three buttons: two slide to a seed entry or a mnemonic entry slide, and the third navigates to
 * the generator page. Submitting either entry slide runs ItemAdd, which raises OnItemAdd for the
 * parent and then runs Close. Open and Close move the panel and both carousels together, and Close
 * also resets both entry slides. All of these depend on component references that are captured
 * during rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Threading.Tasks;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility;

namespace Renbelia.Allatec.Vault.Shared.ExpandDivs;

public class AddCryptoAddress_ExpandDiv : ComponentBase {
	/// <summary>
	/// SVG markup handed to the Seed button's Icon attribute. It is public, while the three icons
	/// below are private to this class.
	/// </summary>
	public const string Eco = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M6.05,8.05c-2.73,2.73-2.73,7.15-0.02,9.88c1.47-3.4,4.09-6.24,7.36-7.93c-2.77,2.34-4.71,5.61-5.39,9.32 c2.6,1.23,5.8,0.78,7.95-1.37C19.43,14.47,20,4,20,4S9.53,4.57,6.05,8.05z\"/></g></g>";
	private const string TextIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M2.5,4v3h5v12h3V7h5V4H2.5z M21.5,9h-9v3h3v7h3v-7h3V9z\"/></g></g></g>";
	private const string GenerateIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.990 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14zm-2.17-1.5l2.14-1.53 2.14 1.53-.83-2.46 2.15-1.5h-2.62L9.47 6l-.84 2.54H6l2.14 1.49z\"/>";
	private const string CancelIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";

	/// <summary>
	/// Used only by the Generate button, which navigates away to the generator route.
	/// </summary>
	[Inject]
	private NavigationManager? nav { get; set; }

	[Inject]
	private IFolderPicker? folder_picker { get; set; }

	/// <summary>
	/// These five fields are filled by AddComponentReferenceCapture as the tree renders, so they
	/// stay null until the first render; Open dereferences div and outer_carousel with !, so it
	/// must not run before then.
	/// </summary>
	private ExpandDiv? div;
	private MudCarousel<object>? outer_carousel;
	private MudCarousel<object>? inner_carousel;
	private CryptoSeedEntrySlide? seed_entry;
	private MnemonicEntrySlide? mnemonic_entry;

	/// <summary>
	/// Raised by ItemAdd after an entry slide submits, before the panel collapses.
	/// </summary>
	[Parameter]
	public EventCallback OnItemAdd { get; set; }

	/// <summary>
	/// Each sequence number is a fixed literal so Blazor's diff can match frames between renders;
	/// computing or reusing them would break that matching. Nesting: ExpandDiv, then outer
	/// carousel, then its slide 1, then a row stack with the inner carousel and a Cancel button.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder) {
		builder.OpenComponent<ExpandDiv>(0);
		builder.AddAttribute(1, "ClosedHeight", "1px");
		// Equals the outer carousel's height below, so the open panel shows one whole slide.
		builder.AddAttribute(2, "OpenHeight", "310px");
		builder.AddAttribute(3, "AnimationTime", "0.25s");
		builder.AddAttribute(4, "ChildContent", (RenderFragment)(outer => {
			outer.OpenComponent<FakeCryptoSelect>(5);
			outer.CloseComponent();
			outer.AddMarkupContent(6, "\r\n    ");
			// Slide 0 is left empty and slide 1 holds the content; Open selects index 1 and Close
			// returns to 0.
			outer.OpenComponent<MudCarousel<object>>(7);
			outer.AddAttribute(8, "Style", "width: 100%; height: 310px;");
			// Bullets, arrows and auto-cycling are off, so slides change only through this class's
			// MoveTo calls.
			outer.AddAttribute(9, "ShowBullets", false);
			outer.AddAttribute(10, "ShowArrows", false);
			outer.AddAttribute(11, "AutoCycle", false);
			outer.AddAttribute(12, "ChildContent", (RenderFragment)(slides => {
				slides.OpenComponent<MudCarouselItem>(13);
				slides.CloseComponent();
				slides.AddMarkupContent(14, "\r\n        ");
				slides.OpenComponent<MudCarouselItem>(15);
				slides.AddAttribute(16, "ChildContent", (RenderFragment)(item => {
					item.OpenComponent<MudStack>(17);
					item.AddAttribute(18, "Row", true);
					item.AddAttribute(19, "AlignItems", AlignItems.Center);
					item.AddAttribute(20, "ChildContent", (RenderFragment)(stack => {
						// Inner slide order: 0 holds the three choice buttons, 1 the seed entry
						// and 2 the mnemonic entry; MoveTo(1) and MoveTo(2) below rely on this
						// order.
						stack.OpenComponent<MudCarousel<object>>(21);
						stack.AddAttribute(22, "Style", "width: 100%; height: 250px;");
						stack.AddAttribute(23, "ShowBullets", false);
						stack.AddAttribute(24, "ShowArrows", false);
						stack.AddAttribute(25, "AutoCycle", false);
						stack.AddAttribute(26, "ChildContent", (RenderFragment)(inner => {
							inner.OpenComponent<MudCarouselItem>(27);
							inner.AddAttribute(28, "ChildContent", (RenderFragment)(choices => {
								choices.OpenComponent<MudTooltip>(29);
								choices.AddAttribute(30, "Text", "Enter a seed.");
								choices.AddAttribute(31, "ChildContent", (RenderFragment)(tip => {
									tip.OpenComponent<BigMudButton>(32);
									tip.AddAttribute(33, "Color", Color.Primary);
									tip.AddAttribute(34, "Icon", Eco);
									tip.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => inner_carousel!.MoveTo(1)));
									tip.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddContent(37, "Seed")));
									tip.CloseComponent();
								}));
								choices.CloseComponent();
								choices.AddMarkupContent(38, "\r\n                        ");
								choices.OpenComponent<MudTooltip>(39);
								choices.AddAttribute(40, "Text", "Enter a backup phrase.");
								choices.AddAttribute(41, "ChildContent", (RenderFragment)(tip => {
									tip.OpenComponent<BigMudButton>(42);
									tip.AddAttribute(43, "Color", Color.Primary);
									tip.AddAttribute(44, "Icon", TextIcon);
									tip.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => inner_carousel!.MoveTo(2)));
									tip.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, "Mnemonic")));
									tip.CloseComponent();
								}));
								choices.CloseComponent();
								choices.AddMarkupContent(48, "\r\n                        ");
								choices.OpenComponent<MudTooltip>(49);
								choices.AddAttribute(50, "Text", "Use Generator to create a new address!");
								choices.AddAttribute(51, "ChildContent", (RenderFragment)(tip => {
									tip.OpenComponent<BigMudButton>(52);
									tip.AddAttribute(53, "Color", Color.Primary);
									tip.AddAttribute(54, "Icon", GenerateIcon);
									// forceLoad and replace are both false, so the route changes
									// in-app and a new history entry is added.
									tip.AddAttribute(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => nav!.NavigateTo("/mainview/generator", false, false)));
									tip.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(57, "Generate")));
									tip.CloseComponent();
								}));
								choices.CloseComponent();
							}));
							inner.CloseComponent();
							inner.AddMarkupContent(58, "\r\n\r\n                    ");
							inner.OpenComponent<MudCarouselItem>(59);
							inner.AddAttribute(60, "ChildContent", (RenderFragment)(seed => {
								seed.OpenComponent<CryptoSeedEntrySlide>(61);
								// Both entry slides share ItemAdd, so a submit from either
								// notifies the parent and then collapses and resets the panel.
								seed.AddAttribute(62, "OnSubmit", EventCallback.Factory.Create(this, ItemAdd));
								seed.AddComponentReferenceCapture(63, value => seed_entry = (CryptoSeedEntrySlide)value);
								seed.CloseComponent();
							}));
							inner.CloseComponent();
							inner.AddMarkupContent(64, "\r\n\r\n                    ");
							inner.OpenComponent<MudCarouselItem>(65);
							inner.AddAttribute(66, "ChildContent", (RenderFragment)(mnemonic => {
								mnemonic.OpenComponent<MnemonicEntrySlide>(67);
								mnemonic.AddAttribute(68, "OnSubmit", EventCallback.Factory.Create(this, ItemAdd));
								mnemonic.AddComponentReferenceCapture(69, value => mnemonic_entry = (MnemonicEntrySlide)value);
								mnemonic.CloseComponent();
							}));
							inner.CloseComponent();
						}));
						stack.AddComponentReferenceCapture(70, value => inner_carousel = (MudCarousel<object>)value);
						stack.CloseComponent();
						stack.AddMarkupContent(71, "\r\n                ");
						stack.OpenComponent<MudTooltip>(72);
						stack.AddAttribute(73, "Text", "Cancel.");
						stack.AddAttribute(74, "ChildContent", (RenderFragment)(tip => {
							tip.OpenComponent<MudIconButton>(75);
							// Collapses without raising OnItemAdd.
							tip.AddAttribute(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
							tip.AddAttribute(77, "Color", Color.Error);
							tip.AddAttribute(78, "Icon", CancelIcon);
							tip.CloseComponent();
						}));
						stack.CloseComponent();
					}));
					item.CloseComponent();
				}));
				slides.CloseComponent();
			}));
			outer.AddComponentReferenceCapture(79, value => outer_carousel = (MudCarousel<object>)value);
			outer.CloseComponent();
		}));
		builder.AddComponentReferenceCapture(80, value => div = (ExpandDiv)value);
		builder.CloseComponent();
	}

	/// <summary>
	/// The parent's handler is awaited first; only after it finishes does Close reset the carousels
	/// and entry slides.
	/// </summary>
	public async Task ItemAdd() {
		await OnItemAdd.InvokeAsync();
		await Close();
	}

	//Public 
	public async Task Open() {
		// Resetting the inner carousel makes each opening start at the choice buttons; outer slide
		// 1 is selected before the panel expands, so the content is in place as it opens.
		inner_carousel?.MoveTo(0);
		outer_carousel!.MoveTo(1);
		await div!.Open();
	}

	public async Task Close() {
		// Both carousels return to slide 0 and both entry slides are cleared before collapsing, so
		// the next Open starts fresh; only div is dereferenced with !.
		inner_carousel?.MoveTo(0);
		outer_carousel?.MoveTo(0);
		seed_entry?.Reset();
		mnemonic_entry?.Reset();
		await div!.Close();
	}
}
