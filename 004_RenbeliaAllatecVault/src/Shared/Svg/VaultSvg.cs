/*
 * Draws a fixed 70-pixel vault icon as inline SVG, stroking its outlines in the theme's
 * light-palette Primary color with no fill. Two sibling groups sit under one styled group. The
 * first holds a single compound path of circles and thin segments, and the second holds one
 * zero-length path at the centre. The component takes no parameters, so size and shape are fixed,
 * and only the stroke color follows the injected MudTheme.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Svg;

public class VaultSvg : ComponentBase
{
    [Inject]
    MudTheme Theme { get; set; } = default!;
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
        builder.AddAttribute(2, "xmlns:xlink", "http://www.w3.org/1999/xlink");
        builder.AddAttribute(3, "version", "1.1");
        builder.AddAttribute(4, "width", "70");
        builder.AddAttribute(5, "height", "70");
        // The 70 by 70 box shows a 400 by 400 coordinate space, so one unit is 70 / 400 = 0.175
        // pixels.
        builder.AddAttribute(6, "viewBox", "0 0 400 400");
        builder.AddAttribute(7, "xml:space", "preserve");
        builder.AddMarkupContent(8, "<desc>Created with Fabric.js 4.6.0</desc>\r\n<defs></defs>\r\n");
        builder.OpenElement(9, "g");
        // Stroke color, stroke width 6 and the empty fill are set once here and inherited by both
        // paths below.
        builder.AddAttribute(10, "style", "stroke: " + Theme.PaletteLight.Primary + " ; stroke-width: 6; stroke-dasharray: none; stroke-dashoffset: 0;  fill: none; fill-rule: nonzero; opacity: 1; ");
        builder.OpenElement(11, "g");
        builder.AddAttribute(12, "transform", "matrix(1 0 0 1 200 200)");
        builder.AddAttribute(13, "id", "VaultIconOuter");
        builder.OpenElement(14, "path");
        // Inline style outranks presentation attributes, so these butt caps take precedence over
        // the round stroke-linecap attribute set further down.
        builder.AddAttribute(15, "style", "stroke-linecap: butt; stroke-linejoin: miter; stroke-miterlimit: 4;");
        builder.AddAttribute(16, "vector-effect", "non-scaling-stroke");
        // Together with the group's translate of (200, 200), this moves the path by a net +17 on
        // each axis. Its radius-183 circle centred on (183, 183) therefore ends up centred on
        // (200, 200), spanning 17 to 383.
        builder.AddAttribute(17, "transform", " translate(-183, -183)");
        builder.AddAttribute(18, "d", "M 183 0 C 284 0 366 82 366 183 C 366 284 284 366 183 366 C 82 366 0 284 0 183 C 0 82 82 0 183 0 z M 108.60324 182.92792 C 108.60324 223.99672 141.93444 257.32792 183.00324 257.32792 C 224.07204000000002 257.32792 257.40324 223.99672 257.40324 182.92792 C 257.40324 141.85912 224.07204 108.52792 183.00323999999998 108.52792 C 141.93443999999997 108.52792 108.60323999999997 141.85912 108.60323999999997 182.92792 z M 183.00325 174.22792 C 187.97125 174.22792 192.00325 178.25992000000002 192.00325 183.22792 C 192.00325 188.19592 187.97125 192.22792 183.00325 192.22792 C 178.03525000000002 192.22792 174.00325 188.19592 174.00325 183.22792 C 174.00325 178.25992000000002 178.03525000000002 174.22792 183.00325 174.22792 z M 183.00322 102.34792 L 183.00328 102.34792 L 183.00328 12.747920000000008 L 183.00322 12.747920000000008 z M 183.00322 298.51208 L 183.00328 298.51208 L 183.00328 258.76409 L 183.00322 258.76409 z M 28.07175 272.82476 L 28.07178 272.82481 L 117.76814 221.03860000000003 L 117.76811000000001 221.03855000000004 z M 251.26183 220.78231 L 251.2618 220.78235999999998 L 337.94822 270.83079 L 337.94825 270.83074 z M 82.88083 123.88413 L 82.88080000000001 123.88418 L 117.34861000000001 143.78418 L 117.34864 143.78413 z M 249.44232 144.78413 L 249.44235 144.78418 L 283.91016 124.88417999999999 L 283.91013000000004 124.88412999999998 z");
        builder.AddAttribute(19, "stroke-linecap", "round");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n");
        builder.OpenElement(21, "g");
        builder.AddAttribute(22, "transform", "matrix(1 0 0 1 200 200)");
        builder.AddAttribute(23, "id", "VaultIconInner");
        builder.OpenElement(24, "path");
        builder.AddAttribute(25, "style", "stroke-linecap: round; stroke-linejoin: round; stroke-miterlimit: 10;");
        builder.AddAttribute(26, "vector-effect", "non-scaling-stroke");
        builder.AddAttribute(27, "transform", " translate(-200, -200)");
        // A zero-length segment draws nothing with butt caps. With round caps it renders as a dot
        // whose diameter is the stroke width, and the -200 translate plus the group's +200 place
        // it at (200, 200).
        builder.AddAttribute(28, "d", "M 200 200 L 200 200");
        builder.AddAttribute(29, "stroke-linecap", "round");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // Closes the styled group, then the svg element.
        builder.CloseElement();
    }
}
