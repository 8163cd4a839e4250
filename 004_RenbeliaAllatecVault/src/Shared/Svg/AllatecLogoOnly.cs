/*
 * Renders a fixed SVG drawing as a Blazor component. BuildRenderTree writes an XML declaration as
 * raw markup, then opens an svg element whose width and height come from the two parameters. It
 * then inserts a description block and a block of seven filled paths as raw markup and closes the
 * element. Nothing is computed and no state is kept beyond the two parameters, so each render
 * produces the same markup apart from the size values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared.Svg
{
    public class AllatecLogoOnly : ComponentBase
    {
        /// <summary>
        /// Emitted as raw markup ahead of the svg element, so in the rendered output it sits beside
        /// the svg rather than inside it.
        /// </summary>
        private const string XmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\" ?>\r\n\r\n";

        private const string Description = "<desc>Created with Fabric.js 4.6.0</desc>\r\n<defs></defs>\r\n";

        /// <summary>
        /// Seven path groups sit under one outer group translated by (360, 415). Each path is
        /// shifted back by its own translate and then placed by its group matrix. For the first
        /// path, point (945.5, 439.2) maps to x = 945.5 - 871.05 + 74.45 + 360 = 508.9 and y =
        /// 439.2 - 568.2 + 43 + 415 = 329, which is inside the 720 by 830 viewBox set in
        /// BuildRenderTree. Changing the viewBox without these offsets would crop or shift the
        /// shapes.
        /// </summary>
        private const string Shapes =
            "<g transform=\"matrix(1 0 0 1 360 415)\" id=\"MpBzcwFa7ax_c5vHEUNk_\"><g style vector-effect=\"non-scaling-stroke\">" +
            "<g transform=\"matrix(1 0 0 1 74.45 43)\" id=\"xaXPtlN8hGiUaa9g8tFez\"><path style=\"stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4; fill: rgb(90,186,221); fill-rule: nonzero; opacity: 1;\" vector-effect=\"non-scaling-stroke\" transform=\" translate(-871.05, -568.2)\" d=\"M 945.5 439.2 L 796.6 525.2 L 796.6 697.2 L 796.6 697.2 L 945.5 611.2 L 945.5 439.2 L 945.5 439.2 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t" +
            "<g transform=\"matrix(1 0 0 1 0 -86)\" id=\"7DYk0wvqQnAa7JYkaKn-b\"><path style=\"stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4; fill: rgb(120,214,250); fill-rule: nonzero; opacity: 1;\" vector-effect=\"non-scaling-stroke\" transform=\" translate(-796.6, -439.2)\" d=\"M 796.6 353.2 L 647.7 439.2 L 647.7 439.2 L 796.6 525.2 L 945.5 439.20000000000005 L 945.5 439.20000000000005 L 796.6 353.2 L 796.6 353.2 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t" +
            "<g transform=\"matrix(1 0 0 1 -74.45 43)\" id=\"bWSj061iFwnQrR_UQmt38\"><path style=\"stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4; fill: rgb(57,159,193); fill-rule: nonzero; opacity: 1;\" vector-effect=\"non-scaling-stroke\" transform=\" translate(-722.15, -568.2)\" d=\"M 647.7 439.2 L 647.7 439.2 L 647.7 611.2 L 796.6 697.2 L 796.6 697.2 L 796.6 525.2 L 647.7 439.2 L 647.7 439.2 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t" +
            "<g transform=\"matrix(1 0 0 1 -291.3 37.5)\" id=\"OsojjpTtEzMjIkBfzL6FD\"><path style=\"stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4; fill: rgb(57,159,193); fill-rule: nonzero; opacity: 1;\" vector-effect=\"non-scaling-stroke\" transform=\" translate(-505.3, -562.7)\" d=\"M 440.3 319.5 L 440.3 730.9 L 570.3 805.9 L 570.3 655.8 L 570.3 548.3 L 570.3 394.49999999999994 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t" +
            "<g transform=\"matrix(1 0 0 1 178.15 102.85)\" id=\"TvShyH4iP8PUu4K-wVLEm\"><path style=\"stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4; fill: rgb(90,186,221); fill-rule: nonzero; opacity: 1;\" vector-effect=\"non-scaling-stroke\" transform=\" translate(-974.75, -628.05)\" d=\"M 796.6 936.6 L 1152.9 730.9000000000001 L 1152.9 319.5000000000001 L 1022.9000000000001 394.5000000000001 L 1022.9000000000001 655.8000000000002 L 796.6000000000001 786.5000000000002 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t" +
            "<g transform=\"matrix(1 0 0 1 -74.65 293.25)\" id=\"cespTIORRb_lvgZzrQAeY\"><path style=\"stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4; fill: rgb(57,159,193); fill-rule: nonzero; opacity: 1;\" vector-effect=\"non-scaling-stroke\" transform=\" translate(-721.95, -818.45)\" d=\"M 796.6 786.5 L 647.3 700.3 L 647.3 850.4 L 796.5999999999999 936.6 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t" +
            "<g transform=\"matrix(1 0 0 1 0 -271.05)\" id=\"3MfxVLC9ajDI2Uh1Uci-X\"><path style=\"stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4; fill: rgb(120,214,250); fill-rule: nonzero; opacity: 1;\" vector-effect=\"non-scaling-stroke\" transform=\" translate(-796.6, -254.15)\" d=\"M 570.3 394.5 L 796.5999999999999 263.9 L 1022.8999999999999 394.5 L 1152.8999999999999 319.5 L 796.5999999999999 113.80000000000001 L 440.2999999999999 319.5 z\" stroke-linecap=\"round\"></path></g>" +
            "</g></g>";

        /// <summary>
        /// Passed straight into the svg width attribute, so any CSS length string works; the
        /// default fills the containing box.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "100%";
        [Parameter]
        public string Height { get; set; } = "100%";

        /// <summary>
        /// The integer in each builder call is a sequence number that Blazor uses to diff renders.
        /// The values must stay constant for each call site and unique within this method, so a new
        /// step needs a fresh number rather than a renumbering of the others.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, XmlHeader);
            builder.OpenElement(1, "svg");
            builder.AddAttribute(2, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(3, "xmlns:xlink", "http://www.w3.org/1999/xlink");
            builder.AddAttribute(4, "version", "1.1");
            builder.AddAttribute(5, "width", Width);
            builder.AddAttribute(6, "height", Height);
            // Fixes the user coordinate space at 720 by 830, so the width and height parameters
            // scale the drawing uniformly. With the default aspect handling, a box of another
            // ratio gets empty margins rather than a stretched drawing.
            builder.AddAttribute(7, "viewBox", "0 0 720 830");
            builder.AddAttribute(8, "xml:space", "preserve");
            builder.AddMarkupContent(9, Description);
            // Shapes are added after the description and before CloseElement, so both blocks
            // remain children of the svg opened above.
            builder.AddMarkupContent(10, Shapes);
            builder.CloseElement();
        }
    }
}
