/*
 * Converts WebP images named by the last argument, which may hold wildcards, into PNG or JPEG
 * files in the same directory. Main reads an optional -f flag, splits that argument into a
 * directory and a file-name pattern, then decodes each match and saves it under a new extension.
 */
using ImageProcessor.Plugins.WebP.Imaging.Formats;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Webp2PNG
{
    class Program
    {
        static void Main(string[] args)
        {
            int format = 0;

            if (args.Length < 1)
            {
                Console.WriteLine("Usage : Webp2PNG <file-path>");
                Console.WriteLine("\toption");
                Console.WriteLine("\t -f 0:png(default), 1:jpeg");

                return;
            }

            for (int i=0;i< args.Length; i++)
            {
                if (args[i] == "-f" && i + 1 < args.Length)
                {
                    // Any value other than 0 selects JPEG, and a non-numeric value makes int.Parse
                    // throw.
                    format = int.Parse(args[i + 1]);
                    i++;
                }

            }

            WebPFormat webpDecode = new WebPFormat();

            string files = args[args.Length - 1];
            string dir = Path.GetDirectoryName(files);

            // A bare name such as "a.webp" yields an empty directory, so the current directory is
            // searched instead.
            if (dir == null || dir=="")
            {
                dir = ".";
            }

            string file = Path.GetFileName(files);

            var saveFormat = ImageFormat.Png;
            var extension = ".PNG";

            if (format != 0)
            {
                saveFormat = ImageFormat.Jpeg;
                extension = ".JPG";
            }

            foreach (string f in Directory.GetFiles(dir, file))
            {
                Console.WriteLine(String.Format("Pricessing : {0}", f));

                using (Bitmap webp = (Bitmap)webpDecode.Load(new FileStream(f, FileMode.Open, FileAccess.Read)))
                {
                    // The base name is kept, so "a.webp" becomes "a.PNG" beside it.
                    string f2 = Path.Combine(dir, Path.GetFileNameWithoutExtension(f) + extension);

                    webp.Save(f2, saveFormat);
                }
            }
        }
    }
}
