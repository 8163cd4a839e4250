using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using SharedViews = Renbelia.Allatec.Vault.Shared.MainView;

namespace Renbelia.Allatec.Vault.Electron.Pages
{
    [Route("/mainview/{section}")]
    public class MainView : ComponentBase
    {
        private string section;

        private int current_index = 0;

        private MudCarousel<object> carousel;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCarousel<object>>(0);
            builder.AddAttribute(1, "Style", "width: 100%; height: 90vh; margin: 0px;");
            builder.AddAttribute(2, "AutoCycle", false);
            builder.AddAttribute(3, "ShowArrows", false);
            builder.AddAttribute(4, "ShowBullets", false);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(items =>
            {
                AddSection(items, 6, Page<SharedViews.Dashboard>(11));
                items.AddMarkupContent(12, "\r\n    ");
                AddSection(items, 13, Page<SharedViews.Vault>(18));
                items.AddMarkupContent(19, "\r\n    ");
                AddSection(items, 20, Page<SharedViews.KeyChain>(25));
                items.AddMarkupContent(26, "\r\n    ");
                AddSection(items, 27, Page<SharedViews.Generator>(32));
                items.AddMarkupContent(33, "\r\n    ");
                AddSection(items, 34, page =>
                {
                    page.OpenComponent<SharedViews.Breaker>(39);
                    page.AddAttribute(40, "Target", VaultItemType.Mnemonic);
                    page.CloseComponent();
                });
                items.AddMarkupContent(41, "\r\n    ");
                AddSection(items, 42, Page<SharedViews.Guide>(47));
                items.AddMarkupContent(48, "\r\n    ");
                AddSection(items, 49, Page<SharedViews.BananoInfo>(54));
                items.AddMarkupContent(55, "\r\n    ");
                AddSection(items, 56, Page<SharedViews.Settings>(61));
                items.AddMarkupContent(62, "\r\n    ");
                AddSection(items, 63, Page<SharedViews.Trash>(68));
            }));
            builder.AddComponentReferenceCapture(69, value => carousel = (MudCarousel<object>)value);
            builder.CloseComponent();
        }

        private static void AddSection(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenComponent<MudCarouselItem>(sequence);
            builder.AddAttribute(sequence + 1, "Style", "overflow:scroll;");
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MainViewDiv>(sequence + 3);
                item.AddAttribute(sequence + 4, "ChildContent", content);
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static RenderFragment Page<TComponent>(int sequence) where TComponent : IComponent
        {
            return page =>
            {
                page.OpenComponent<TComponent>(sequence);
                page.CloseComponent();
            };
        }

        [Parameter]
        public string Section
        {
            get => section;
            set
            {
                if (section == value)
                    return;

                section = value;

                UpdateNavigation();
            }
        }

        private int GetIndex()
        {
            return Section switch
            {
                "dashboard" => 0,
                "vault" => 1,
                "keychain" => 2,
                "generator" => 3,
                "breaker" => 4,
                "guide" => 5,
                "bananoinfo" => 6,
                "settings" => 7,
                "trash" => 8,
                _ => 0,
            };

        }

        private void UpdateNavigation()
        {
            var navIndex = GetIndex();

            if (navIndex == current_index)
            {
                return; 
            }

            // Before the first render there is no carousel to move; OnAfterRender comes back.
            if (carousel is null)
            {
                return;
            }
            carousel.MoveTo(navIndex);

            current_index = navIndex;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            UpdateNavigation();
            base.OnAfterRender(firstRender);
        }

        [Inject]
        private IJSRuntime js { get; set; }
    }
}
