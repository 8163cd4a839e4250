/*
 * Shows a payload as one or more QR codes in a carousel, one code per page with an "n / total"
 * counter above it. Setting Payload builds the list of page strings that BuildRenderTree reads.
 * When ConvertToJson is true, the list comes from QrExport.CreateExport; otherwise the whole
 * payload is the only page. Changing ConvertToJson sends the current payload through the Payload
 * setter again, so the list is rebuilt in the new mode. While there is no list, as for a null
 * payload, a loading text is shown instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;

namespace Renbelia.Allatec.Vault.Shared.Utility
{
    public class QrCodeExporter : ComponentBase
    {
        [Parameter]
        public string Payload
        {
            get => payload_backing; set
            {
                // The equality guard stops repeated sets of the same string from rebuilding the
                // list and re-rendering.
                if (payload_backing == value) { return; }
                payload_backing = value;

                if(payload_backing == null)
                {
                    qr_payloads = null;
                }
                else
                {
                    // ConvertToJson is read at the moment Payload is set; setting it afterwards
                    // chunks the payload again.
                    qr_payloads = ConvertToJson ? QrExport.CreateExport(Payload, 1000) : new List<string> { Payload };
                }

                // InvokeAsync runs StateHasChanged through the renderer's dispatcher, whether
                // Payload is set by parameter binding or by the ConvertToJson setter.
                InvokeAsync(StateHasChanged);
            }
        }

        [Parameter]
        public bool ConvertToJson
        {
            get => convert_to_json; set
            {
                if (convert_to_json == value) { return; }
                convert_to_json = value;
                // Clearing the backing field first defeats the setter's equality guard, so
                // assigning the same payload rebuilds qr_payloads in the new mode. A null payload
                // meets the guard and leaves the list as it is.
                var payload = payload_backing;
                payload_backing = null;
                Payload = payload;
            }
        }
        /// <summary>
        /// Defaults to true, so payloads go through QrExport.CreateExport unless a parent passes
        /// false.
        /// </summary>
        private bool convert_to_json = true;

        /// <summary>
        /// Null means there is nothing to show; otherwise each string is one carousel page.
        /// </summary>
        private List<string> qr_payloads;
        private string payload_backing;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (qr_payloads == null)
            {
                builder.OpenComponent<MudText>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(loading => loading.AddContent(2, "Loading...")));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudCarousel<object>>(3);
            builder.AddAttribute(4, "AutoCycle", false);
            builder.AddAttribute(5, "Style", "width: 100%; height: 100%;");
            builder.AddAttribute(6, "ShowBullets", false);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(carousel =>
            {
                for (int i = 0; i < qr_payloads.Count; i++)
                {
                    // Copies the loop variable because the item fragment runs later, when i would
                    // already equal Count; page keeps each item tied to its own string. For three
                    // payloads the counters read 1 / 3, 2 / 3 and 3 / 3.
                    int page = i;
                    carousel.OpenComponent<MudCarouselItem>(8);
                    carousel.AddAttribute(9, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenElement(10, "div");
                        item.AddAttribute(11, "style", "margin: 60px;");

                        item.OpenComponent<MudText>(12);
                        item.AddAttribute(13, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(14, page + 1);
                            text.AddContent(15, " / ");
                            text.AddContent(16, qr_payloads.Count);
                            text.AddContent(17, " QR Codes");
                        }));
                        item.CloseComponent();

                        item.OpenComponent<QrCodeDisplay>(18);
                        item.AddAttribute(19, "Style", "width: 100%;");
                        item.AddAttribute(20, "Payload", qr_payloads[page]);
                        item.CloseComponent();

                        item.CloseElement();
                    }));
                    carousel.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
