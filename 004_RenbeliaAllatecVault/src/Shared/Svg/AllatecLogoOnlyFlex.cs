/*
 * Renders the polygon drawing with colours taken from the injected MudBlazor theme.
 * BuildRenderTree writes a style element that defines classes st0, st1 and st2 from three
 * PaletteLight colours, then inserts three raw polygon groups that use those classes. The colours
 * are read during each render, so after the palette changes, calling Update re-renders the
 * component with the new fills.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared.Svg
{
    public class AllatecLogoOnlyFlex : ComponentBase
    {
        private const string XmlHeader = "\r\n<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n\r\n";

        private const string TopFaces =
            "<g class=\"st0\"><polygon points=\"421.4,249.6 272.5,335.4 421.4,421.4 570.3,335.4\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,10 65.1,215.7 195.1,290.7 421.4,160.1 647.7,290.7 777.7,215.7\"></polygon></g>\r\n";

        private const string RightFaces =
            "<g class=\"st1\"><polygon points=\"421.4,421.4 421.4,593.6 570.3,507.4 570.3,335.4\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,682.7 421.4,832.8 777.7,627.1 777.7,215.7 647.7,290.7 647.7,552\"></polygon></g>\r\n";

        private const string LeftFaces =
            "<g class=\"st2\"><polygon points=\"421.4,421.4 272.5,335.4 272.5,507.4 421.4,593.6\"></polygon> \r\n" +
            "\t<polygon points=\"65.1,215.7 65.1,627.1 195.1,702.1 195.1,290.7\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,682.7 421.4,832.8 272.1,746.6 272.1,596.5\"></polygon></g>";

        /// <summary>
        /// Resolved by dependency injection before the first render; BuildRenderTree reads three
        /// colours from its PaletteLight on each render.
        /// </summary>
        [Inject]
        private MudBlazor.MudTheme Theme { get; set; }
        [Parameter]
        public string Width { get; set; } = "100%";
        [Parameter]
        public string Height { get; set; } = "100%";
        /// <summary>
        /// InvokeAsync runs StateHasChanged on the renderer's dispatcher, so Update can be called
        /// from code outside this component's own event flow, such as another component or a
        /// background task.
        /// </summary>
        public async Task Update() => await InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, XmlHeader);
            builder.OpenElement(1, "svg");
            builder.AddAttribute(2, "version", "1.1");
            builder.AddAttribute(3, "id", "AllatecLogoBanano");
            builder.AddAttribute(4, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(5, "xmlns:xlink", "http://www.w3.org/1999/xlink");
            builder.AddAttribute(6, "x", "0px");
            builder.AddAttribute(7, "y", "0px");
            builder.AddAttribute(8, "viewBox", "0 0 842.8 842.8");
            builder.AddAttribute(9, "style", "enable-background:new 0 0 842.8 842.8;");
            builder.AddAttribute(10, "xml:space", "preserve");

            // The style element is built node by node because its text mixes fixed CSS, written
            // with AddMarkupContent, and theme colours, written with AddContent, which
            // HTML-encodes its text.
            builder.OpenElement(11, "style");
            builder.AddAttribute(12, "type", "text/css");
            builder.AddMarkupContent(13, "\r\n\t.st0{fill: ");
            builder.AddContent(14, Theme.PaletteLight.DrawerText.ToString());
            builder.AddMarkupContent(15, ";} \r\n\t.st1{fill: ");
            builder.AddContent(16, Theme.PaletteLight.Tertiary.ToString());
            builder.AddMarkupContent(17, ";} \r\n\t.st2{fill: ");
            builder.AddContent(18, Theme.PaletteLight.DrawerIcon.ToString());
            builder.AddContent(19, ";} ");
            builder.CloseElement();

            builder.AddMarkupContent(20, "\r\n");
            // The groups come after the style element, so their class names resolve to the fills
            // just defined. The order top, right, left is also the paint order: where shapes
            // overlap, later groups are drawn over earlier ones.
            builder.AddMarkupContent(21, TopFaces);
            builder.AddMarkupContent(22, RightFaces);
            builder.AddMarkupContent(23, LeftFaces);
            builder.CloseElement();
        }
    }
}
