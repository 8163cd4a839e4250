// Stand-in for the BlazorBarcodeScanner.ZXing.JS camera component: only the members this program
// uses. Instead of reading a camera's video stream it offers, while decoding, a file input for an
// image of a code; the image is decoded with ZXing.Net and raised through OnBarcodeReceived, as a
// camera read would be.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.IO;
using System.Threading.Tasks;
using ZXing;

namespace BlazorBarcodeScanner.ZXing.JS
{
    public class BarcodeReceivedEventArgs : EventArgs
    {
        public string BarcodeText { get; set; }
    }

    public class BarcodeReader : ComponentBase
    {
        [Parameter] public bool ShowResult { get; set; }
        [Parameter] public bool ShowReset { get; set; }
        [Parameter] public bool ShowStart { get; set; }
        [Parameter] public bool ShowToggleTorch { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string ChangeVideoSourceDescription { get; set; }
        [Parameter] public string VideoStyle { get; set; }
        [Parameter] public EventCallback<BarcodeReceivedEventArgs> OnBarcodeReceived { get; set; }

        private bool decoding;
        private string error;

        public Task StartDecoding() { decoding = true; error = null; return InvokeAsync(StateHasChanged); }
        public Task StopDecoding() { decoding = false; return InvokeAsync(StateHasChanged); }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!decoding) { return; }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", VideoStyle);
            builder.OpenComponent<InputFile>(2);
            builder.AddAttribute(3, "accept", "image/*");
            builder.AddAttribute(4, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileChosen));
            builder.CloseComponent();
            builder.AddContent(5, error);
            builder.CloseElement();
        }

        private async Task OnFileChosen(InputFileChangeEventArgs args)
        {
            using var stream = new MemoryStream();
            await args.File.OpenReadStream(20 * 1024 * 1024).CopyToAsync(stream);
            var text = Decode(stream.ToArray());
            error = text is null ? "No code was found in that image." : null;
            if (text is not null) { await OnBarcodeReceived.InvokeAsync(new BarcodeReceivedEventArgs { BarcodeText = text }); }
        }

        /// <summary>
        /// The text of the first QR code found in an image file's bytes, or null.
        /// </summary>
        public static string Decode(byte[] image_file)
        {
            using var image = Image.Load<Rgb24>(image_file);
            var pixels = new byte[image.Width * image.Height * 3];
            image.CopyPixelDataTo(pixels);
            var source = new RGBLuminanceSource(pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGB24);
            var reader = new BarcodeReaderGeneric { AutoRotate = true, Options = { TryHarder = true, PossibleFormats = new[] { BarcodeFormat.QR_CODE } } };
            return reader.Decode(source)?.Text;
        }
    }
}
