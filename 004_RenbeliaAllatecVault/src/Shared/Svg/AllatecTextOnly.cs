/*
 * Draws a fixed wordmark as inline SVG and fills every glyph path with the theme's light-palette
 * Tertiary color. Width and Height size the svg element, while the viewBox keeps the drawing's
 * 1352 by 302 coordinate space, so the artwork scales to whatever box the parent gives it. The
 * glyph shapes are emitted as raw markup strings, so only the svg element and its two wrapping
 * groups are real render-tree elements. Update forces a re-render, which rebuilds the fill style
 * from the current Theme values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Svg;
public class AllatecTextOnly : ComponentBase
{
    [Inject]
    MudTheme Theme { get; set; } = default!;

    /// <summary>
    /// Written as-is into the svg width attribute. The 100% default makes the drawing stretch to
    /// its container's width.
    /// </summary>
    [Parameter]
    public string Width { get; set; } = "100%";

    [Parameter]
    public string Height { get; set; } = "100%";
    /// <summary>
    /// Sequence numbers are literal constants so Blazor's diff can match each frame across renders.
    /// Renumbering or reusing them breaks that matching.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // This markup is emitted ahead of the svg element as a sibling, not inside it.
        builder.AddMarkupContent(0, "\r\n<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\" ?>\r\n\r\n");
        builder.OpenElement(1, "svg");
        builder.AddAttribute(2, "xmlns", "http://www.w3.org/2000/svg");
        builder.AddAttribute(3, "xmlns:xlink", "http://www.w3.org/1999/xlink");
        builder.AddAttribute(4, "version", "1.1");
        builder.AddAttribute(5, "width", Width);
        builder.AddAttribute(6, "height", Height);
        // Each glyph sits under three translations that add up to a shift of (-115, -1060). For
        // the first glyph, 681.6 - 572.95 - 223.65 = -115 and -263.8 + 414.35 - 1210.55 = -1060,
        // so its x range 118.1..329.2 lands at 3.1..214.2 and its y range 1066.1..1355 lands at
        // 6.1..295, inside this viewBox.
        builder.AddAttribute(7, "viewBox", "0 0 1352 302");
        builder.AddAttribute(8, "xml:space", "preserve");
        builder.AddMarkupContent(9, "<desc>Created with Fabric.js 4.6.0</desc>\r\n<defs></defs>\r\n");
        builder.OpenElement(10, "g");
        builder.AddAttribute(11, "transform", "matrix(1 0 0 1 681.6 -263.8)");
        builder.AddAttribute(12, "id", "vRLHB3u8KlgbDI_WuywI1");
        builder.OpenElement(13, "g");
        // The fill is set once on this group and inherited by all six glyph paths, which carry no
        // fill of their own. Only PaletteLight is read here.
        builder.AddAttribute(14, "style", "fill: " + Theme.PaletteLight.Tertiary + "; fill-rule: nonzero; opacity: 1; stroke: none; stroke-width: 1; stroke-dasharray: none; stroke-linecap: butt; stroke-dashoffset: 0; stroke-linejoin: miter; stroke-miterlimit: 4;");
        // The stroke is none, so this vector-effect has no visible result unless a stroke is
        // added.
        builder.AddAttribute(15, "vector-effect", "non-scaling-stroke");
        // Each glyph is a pre-built markup string. Editing one means changing its path data while
        // keeping its two transforms consistent with the shared (-115, -1060) offset.
        builder.AddMarkupContent(16, "<g transform=\"matrix(1 0 0 1 -572.95 414.35)\" id=\"1sdA4OkJzzaingKL_0zzz\"><path transform=\" translate(-223.65, -1210.55)\" d=\"M 183.2 1255.5 L 183.2 1355 L 118.1 1355 L 118.1 1066.1 L 220 1066.1 C 292.8 1066.1 329.2 1096.8 329.2 1158.1999999999998 C 329.2 1187.1999999999998 318.8 1210.6999999999998 297.9 1228.6 C 277 1246.5 249.09999999999997 1255.5 214.2 1255.5 L 183.2 1255.5 z M 183.2 1116.1 L 183.2 1206.1 L 208.79999999999998 1206.1 C 243.39999999999998 1206.1 260.79999999999995 1190.8999999999999 260.79999999999995 1160.6 C 260.79999999999995 1130.8999999999999 243.49999999999994 1116.1 208.79999999999995 1116.1 L 183.2 1116.1 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t");
        builder.AddMarkupContent(17, "<g transform=\"matrix(1 0 0 1 -363.2 414.35)\" id=\"xkVdTbpFhow5FjmyC0zp9\"><path transform=\" translate(-433.4, -1210.55)\" d=\"M 520 1355 L 346.8 1355 L 346.8 1066.1 L 513.4 1066.1 L 513.4 1119.1 L 411.8 1119.1 L 411.8 1183.3999999999999 L 506.3 1183.3999999999999 L 506.3 1236.1999999999998 L 411.8 1236.1999999999998 L 411.8 1302.2999999999997 L 520 1302.2999999999997 L 520 1355 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t");
        builder.AddMarkupContent(18, "<g transform=\"matrix(1 0 0 1 -160.65 414.35)\" id=\"9OeyCQ_xrCbQeDLzgQQfq\"><path transform=\" translate(-635.95, -1210.55)\" d=\"M 721.9 1355 L 549.9 1355 L 549.9 1066.1 L 615 1066.1 L 615 1302.1999999999998 L 722 1302.1999999999998 L 722 1355 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t");
        builder.AddMarkupContent(19, "<g transform=\"matrix(1 0 0 1 13.2 414.45)\" id=\"dqOfaG466-oOKLlgTLVuw\"><path transform=\" translate(-809.8, -1210.65)\" d=\"M 866.5 1066.2 L 866.5 1116.6000000000001 L 842.3 1116.6000000000001 L 842.3 1304.7 L 866.5 1304.7 L 866.5 1355.1000000000001 L 753.1 1355.1000000000001 L 753.1 1304.7 L 777.3000000000001 1304.7 L 777.3000000000001 1116.6000000000001 L 753.1 1116.6000000000001 L 753.1 1066.2 L 866.5 1066.2 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t");
        builder.AddMarkupContent(20, "<g transform=\"matrix(1 0 0 1 234.85 414.5)\" id=\"Rn9A0c7IyFH4nMp_LvA1C\"><path transform=\" translate(-1031.45, -1210.7)\" d=\"M 1030.1 1360.1 C 988.6999999999999 1360.1 954.9999999999999 1346.6 928.9999999999999 1319.6999999999998 C 902.8999999999999 1292.7999999999997 889.8999999999999 1257.6999999999998 889.8999999999999 1214.3999999999999 C 889.8999999999999 1168.6999999999998 903.0999999999999 1131.8 929.5999999999999 1103.6 C 956.0999999999999 1075.3999999999999 991.0999999999999 1061.3 1034.8 1061.3 C 1076 1061.3 1109.3999999999999 1074.8 1134.8 1101.8 C 1160.2 1128.8 1173 1164.3999999999999 1173 1208.6 C 1173 1254 1159.8 1290.6 1133.4 1318.3999999999999 C 1106.9 1346.2 1072.5 1360.1 1030.1 1360.1 z M 1032.9 1117.3 C 1010.1000000000001 1117.3 991.9000000000001 1125.8999999999999 978.5000000000001 1143 C 965.1000000000001 1160.1 958.4000000000001 1182.8 958.4000000000001 1211 C 958.4000000000001 1239.6 965.1000000000001 1262.2 978.5000000000001 1278.9 C 991.9000000000001 1295.6000000000001 1009.5000000000001 1303.9 1031.3000000000002 1303.9 C 1053.7000000000003 1303.9 1071.5000000000002 1295.8000000000002 1084.7000000000003 1279.6000000000001 C 1097.9000000000003 1263.4 1104.4000000000003 1241.0000000000002 1104.4000000000003 1212.2 C 1104.4000000000003 1182.3 1098.0000000000002 1159 1085.3000000000004 1142.3 C 1072.5 1125.7 1055 1117.3 1032.9 1117.3 z\" stroke-linecap=\"round\"></path></g>\r\n\t\t");
        builder.AddMarkupContent(21, "<g transform=\"matrix(1 0 0 1 537.7 414.35)\" id=\"_IRYp31u0Rwk7uEcPy-ay\"><path transform=\" translate(-1334.3, -1210.55)\" d=\"M 1464.2 1355 L 1398.5 1355 L 1279.5 1173.5 C 1272.5 1162.9 1267.7 1154.9 1265 1149.5 L 1264.2 1149.5 C 1265.3 1159.7 1265.8 1175.3 1265.8 1196.2 L 1265.8 1355 L 1204.3999999999999 1355 L 1204.3999999999999 1066.1 L 1274.4999999999998 1066.1 L 1389 1242 C 1394.2 1249.9 1399.1 1257.8 1403.5 1265.6 L 1404.3 1265.6 C 1403.2 1258.8999999999999 1402.7 1245.6999999999998 1402.7 1225.8999999999999 L 1402.7 1066.1999999999998 L 1464.1000000000001 1066.1999999999998 L 1464.1000000000001 1355 z\" stroke-linecap=\"round\"></path></g>");
        // Closes the inner group, the outer group and the svg, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Runs StateHasChanged through the component's dispatcher, so it can be called from code
    /// outside the render context. The task completes once StateHasChanged has run there.
    /// </summary>
    public async Task Update()
    {
        await InvokeAsync(StateHasChanged);
    }
}
