// Stand-in for Magick.NET's MagickImage, with only the members that webp2png calls. Magick.NET's
// own native library can't share a Mono Windows Forms process with libgdiplus, so this class hands
// the work to Debian's ImageMagick through its MagickWand C library.
using System;
using System.Runtime.InteropServices;

namespace ImageMagick
{
    public sealed class MagickImage : IDisposable
    {
        private const string Wand = "libMagickWand-6.Q16.so.6";

        private IntPtr wand;

        static MagickImage()
        {
            MagickWandGenesis();
        }

        /// <summary>Reads the image at <paramref name="fileName"/>; throws with ImageMagick's message when it can't.</summary>
        public MagickImage(string fileName)
        {
            wand = NewMagickWand();
            Check(MagickReadImage(wand, fileName));
        }

        public uint Quality
        {
            set { MagickSetImageCompressionQuality(wand, new UIntPtr(value)); }
        }

        /// <summary>Sets the image's comment; an empty one removes it.</summary>
        public string Comment
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                    MagickDeleteImageProperty(wand, "comment");
                else
                    Check(MagickCommentImage(wand, value));
            }
        }

        /// <summary>Writes the image in the format that the extension of <paramref name="fileName"/> names.</summary>
        public void Write(string fileName)
        {
            Check(MagickWriteImage(wand, fileName));
        }

        public void Dispose()
        {
            if (wand != IntPtr.Zero)
                wand = DestroyMagickWand(wand);
        }

        private void Check(bool ok)
        {
            if (ok)
                return;
            IntPtr text = MagickGetException(wand, out _);
            string message = Marshal.PtrToStringAnsi(text);
            MagickRelinquishMemory(text);
            throw new InvalidOperationException(message);
        }

        [DllImport(Wand)] private static extern void MagickWandGenesis();
        [DllImport(Wand)] private static extern IntPtr NewMagickWand();
        [DllImport(Wand)] private static extern IntPtr DestroyMagickWand(IntPtr wand);
        [DllImport(Wand)] private static extern bool MagickReadImage(IntPtr wand, string fileName);
        [DllImport(Wand)] private static extern bool MagickWriteImage(IntPtr wand, string fileName);
        [DllImport(Wand)] private static extern bool MagickSetImageCompressionQuality(IntPtr wand, UIntPtr quality);
        [DllImport(Wand)] private static extern bool MagickCommentImage(IntPtr wand, string comment);
        [DllImport(Wand)] private static extern bool MagickDeleteImageProperty(IntPtr wand, string property);
        [DllImport(Wand)] private static extern IntPtr MagickGetException(IntPtr wand, out int severity);
        [DllImport(Wand)] private static extern IntPtr MagickRelinquishMemory(IntPtr memory);
    }
}
