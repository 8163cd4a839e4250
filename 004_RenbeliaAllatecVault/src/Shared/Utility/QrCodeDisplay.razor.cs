/*
 * Renders Payload as a QR code image: each assignment regenerates a PNG data URI and requests a
 * re-render.
 */
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using QRCoder;

namespace Renbelia.Allatec.Vault.Shared.Utility {
    public partial class QrCodeDisplay : ComponentBase {

        #region Members
        string qr_code_str;
        string payload_backing;
        #endregion


        #region Parameters
        [Parameter, EditorRequired]
        public string Payload {
            get => payload_backing;
            set {
                payload_backing = value;
                var qr_generator = new QRCodeGenerator();
                // Error correction level Q can recover about a quarter of damaged codewords, and
                // GetGraphic(4) draws four pixels per module.
                var qr_code = new BitmapByteQRCode(qr_generator.CreateQrCode(value, QRCodeGenerator.ECCLevel.Q));
                qr_code_str = $"data:image/png;base64," + Convert.ToBase64String(qr_code.GetGraphic(4));

                // The call is not awaited, because a property setter cannot await.
                InvokeAsync(StateHasChanged);
            }
        }
        [Parameter]
        public string Style { get; set; }
        #endregion
    }
}
