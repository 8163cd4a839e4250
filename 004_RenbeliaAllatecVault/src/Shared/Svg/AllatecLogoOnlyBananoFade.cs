/*
 * Renders an animated form of the polygon drawing. BuildRenderTree opens an svg element whose
 * inline style merges the Width, Height and Style parameters, then inserts three raw markup
 * groups. Each group sets its polygons to a starting fill at once and then animates that fill to a
 * second colour, so the three groups change colour in step.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared.Svg
{
    public class AllatecLogoOnlyBananoFade : ComponentBase
    {
        private const string XmlHeader = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n\r\n";

        /// <summary>
        /// The set element applies the starting colour immediately. The animate begins 0.8 s into
        /// the document timeline and runs for 0.4 s, and fill=freeze holds the end colour
        /// afterwards, so the change finishes at 1.2 s. RightFaces and LeftFaces use the same
        /// timing.
        /// </summary>
        private const string TopFaces =
            "<g><set attributeName=\"fill\" to=\"#49D6FA\"></set>\r\n" +
            "\t<polygon points=\"421.4,249.6 272.5,335.4 421.4,421.4 570.3,335.4\"></polygon> \r\n" +
            "    <polygon points=\"421.4,10 65.1,215.7 195.1,290.7 421.4,160.1 647.7,290.7 777.7,215.7\"></polygon> \r\n" +
            "    <animate attributeName=\"fill\" attributeType=\"CSS\" from=\"#49D6FA\" to=\"#FFF93E\" begin=\"0.8s\" dur=\"0.4s\" fill=\"freeze\"></animate></g>\r\n";

        private const string RightFaces =
            "<g><set attributeName=\"fill\" to=\"#10BADD\"></set>\r\n" +
            "\t<polygon points=\"421.4,421.4 421.4,593.6 570.3,507.4 570.3,335.4\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,682.7 421.4,832.8 777.7,627.1 777.7,215.7 647.7,290.7 647.7,552\"></polygon> \r\n" +
            "    <animate attributeName=\"fill\" attributeType=\"CSS\" from=\"#10BADD\" to=\"#FBDD11\" begin=\"0.8s\" dur=\"0.4s\" fill=\"freeze\"></animate></g>\r\n";

        private const string LeftFaces =
            "<g><set attributeName=\"fill\" to=\"#099FC1\"></set>\r\n" +
            "\t<polygon points=\"421.4,421.4 272.5,335.4 272.5,507.4 421.4,593.6\"></polygon> \r\n" +
            "\t<polygon points=\"65.1,215.7 65.1,627.1 195.1,702.1 195.1,290.7\"></polygon> \r\n" +
            "\t<polygon points=\"421.4,682.7 421.4,832.8 272.1,746.6 272.1,596.5\"></polygon> \r\n" +
            "    <animate attributeName=\"fill\" attributeType=\"CSS\" from=\"#099FC1\" to=\"#DCC100\" begin=\"0.8s\" dur=\"0.4s\" fill=\"freeze\"></animate></g>";

        /// <summary>
        /// Appended verbatim at the end of the svg style attribute, after the size rules, so a
        /// width or height declared here overrides the parameters; a null value interpolates as an
        /// empty string.
        /// </summary>
        [Parameter]
        public string Style { get; set; }
        [Parameter]
        public string Width { get; set; } = "100%";
        [Parameter]
        public string Height { get; set; } = "100%";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, XmlHeader);
            builder.OpenElement(1, "svg");
            builder.AddAttribute(2, "version", "1.1");
            builder.AddAttribute(3, "id", "AllatecLogoBananoFade");
            builder.AddAttribute(4, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(5, "xmlns:xlink", "http://www.w3.org/1999/xlink");
            builder.AddAttribute(6, "x", "0px");
            builder.AddAttribute(7, "y", "0px");
            builder.AddAttribute(8, "viewBox", "0 0 842.8 842.8");
            // Width and Height become CSS properties here rather than svg attributes. For Width
            // 48px, Height 48px and Style margin:4px the attribute reads enable-background:new 0 0
            // 842.8 842.8; width: 48px; height: 48px;margin:4px.
            builder.AddAttribute(9, "style", $"enable-background:new 0 0 842.8 842.8; width: {Width}; height: {Height};{Style}");
            builder.AddAttribute(10, "xml:space", "preserve");
            builder.AddMarkupContent(11, TopFaces);
            builder.AddMarkupContent(12, RightFaces);
            builder.AddMarkupContent(13, LeftFaces);
            builder.CloseElement();
        }
    }
}
