/*
 * Drives an emoji picker: selection and closing are reported to the parent through two callbacks,
 * and NavTo moves the carousel to the slide at a category's position in EmojiList.Categories.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Utility {
    public partial class EmojiKeyboard : ComponentBase {

        #region Members
        MudCarousel<EmojiTabCollection> view;
        #endregion


        #region Parameters
        [Parameter]
        public EventCallback<string> OnSelect { get; set; }
        [Parameter]
        public EventCallback<MouseEventArgs> OnCloseButton { get; set; }

        #endregion


        #region Routines
        void NavTo(EmojiTabCollection c) {
            // The slide index is the category's position in the list, so slide order must follow
            // the order of Categories.
            view.MoveTo(EmojiList.Categories.IndexOf(c));
        }
        #endregion



        #region Injects
        [Inject]
        MudTheme Theme { get; set; }
        #endregion


    }
}
