// Stand-in for ImageProcessor.Plugins.WebP's WebPFormat, with only the members that Webp2PNG
// calls; neither ImageProcessor nor its WebP plug-in can be had here. It decodes with Debian's
// libwebp.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ImageProcessor.Plugins.WebP.Imaging.Formats
{
    public class WebPFormat
    {
        private const string WebP = "libwebp.so.7";

        /// <summary>Decodes the WebP data in <paramref name="stream"/> into a 32-bit ARGB bitmap; throws when it isn't WebP.</summary>
        public Image Load(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            IntPtr pixels = WebPDecodeBGRA(data.ToArray(), new UIntPtr((ulong)data.Length), out int width, out int height);
            if (pixels == IntPtr.Zero)
                throw new InvalidDataException("The data is not WebP.");
            try
            {
                using (var view = new Bitmap(width, height, width * 4, PixelFormat.Format32bppArgb, pixels))
                    return view.Clone(new Rectangle(0, 0, width, height), PixelFormat.Format32bppArgb);
            }
            finally
            {
                WebPFree(pixels);
            }
        }

        [DllImport(WebP)] private static extern IntPtr WebPDecodeBGRA(byte[] data, UIntPtr size, out int width, out int height);
        [DllImport(WebP)] private static extern void WebPFree(IntPtr pointer);
    }
}
