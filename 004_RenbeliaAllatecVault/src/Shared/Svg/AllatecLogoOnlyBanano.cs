/*
 * Renders a fixed SVG drawing by writing two raw markup blocks, an XML declaration and a complete
 * svg element, without building any element through the render tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared.Svg
{
    public class AllatecLogoOnlyBanano : ComponentBase
    {
        private const string XmlHeader = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n\r\n";

        /// <summary>
        /// A self-contained svg in which three CSS classes fill the three polygon groups in three
        /// shades. It carries no width or height attributes, so its size comes from the 842.8
        /// square viewBox and whatever box the page gives it.
        /// </summary>
        private const string Logo =
            "<svg version=\"1.1\" id=\"AllatecLogoBanano\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\" viewBox=\"0 0 842.8 842.8\" style=\"enable-background:new 0 0 842.8 842.8;\" xml:space=\"preserve\">" +
            "<style type=\"text/css\">\r\n\t.st0{fill:#FFF93E;} \r\n\t.st1{fill:#FBDD11;} \r\n\t.st2{fill:#DCC100;} </style>\r\n" +
            "<g class=\"st0\"><polygon points=\"421.4,249.6 272.5,335.4 421.4,421.4 570.3,335.4\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,10 65.1,215.7 195.1,290.7 421.4,160.1 647.7,290.7 777.7,215.7\"></polygon></g>\r\n" +
            "<g class=\"st1\"><polygon points=\"421.4,421.4 421.4,593.6 570.3,507.4 570.3,335.4\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,682.7 421.4,832.8 777.7,627.1 777.7,215.7 647.7,290.7 647.7,552\"></polygon></g>\r\n" +
            "<g class=\"st2\"><polygon points=\"421.4,421.4 272.5,335.4 272.5,507.4 421.4,593.6\"></polygon> \r\n" +
            "\t<polygon points=\"65.1,215.7 65.1,627.1 195.1,702.1 195.1,290.7\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,682.7 421.4,832.8 272.1,746.6 272.1,596.5\"></polygon></g></svg>";

        [Parameter]
        public string Width { get; set; } = "100%";
        [Parameter]
        public string Height { get; set; } = "100%";

        /// <summary>
        /// Both calls use AddMarkupContent, so the strings are inserted unescaped; an unbalanced
        /// quote or tag in Logo would break the rendered SVG rather than show as text.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, XmlHeader);
            builder.AddMarkupContent(1, Logo);
        }
    }
}
