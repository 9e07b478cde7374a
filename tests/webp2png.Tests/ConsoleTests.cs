/*
 * Runs the built console program under mono in a fresh temporary directory that holds a copy of
 * the sample WebP file, then checks what it prints and the files it leaves there; Run fails the
 * test on a nonzero exit code.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace webp2png.Tests
{
    // Runs the built Webp2PNG.exe as a user does.
    public class ConsoleTests : IDisposable
    {
        /// <summary>
        /// Swaps tests/webp2png.Tests for src/Webp2PNG.Console in the test's base directory, so
        /// both projects must build to the same path below those folders.
        /// </summary>
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "webp2png.Tests"), Path.Combine("src", "Webp2PNG.Console")), "Webp2PNG.exe");

        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly string source;

        public ConsoleTests()
        {
            source = Path.Combine(dir, "a.webp");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.webp"), source);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Run(string arguments)
        {
            // The working directory is the temporary one, so a bare pattern resolves there; the
            // output is read to the end before waiting, so a full pipe can't stall the child.
            var start = new ProcessStartInfo("mono", $"\"{Exe}\" {arguments}") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        [Fact]
        public void NoArgumentsPrintsTheUsage()
        {
            Assert.StartsWith("Usage : Webp2PNG <file-path>", Run(""));
            // Only the copied source remains, so nothing was written.
            Assert.Single(Directory.GetFiles(dir));
        }

        [Fact]
        public void APatternWritesAPngOfTheSamePixelsBesideEachFile()
        {
            // The quotes keep the directory and pattern as one argument.
            Assert.Equal($"Pricessing : {source}", Run($"\"{dir}/*.webp\"").Trim());

            using (var png = new Bitmap(Path.Combine(dir, "a.PNG")))
            {
                Assert.Equal(new Size(3, 2), png.Size);
                Assert.Equal(Color.FromArgb(128, 255, 255, 0), png.GetPixel(0, 1));
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), png.GetPixel(2, 0));
            }
        }

        [Fact]
        public void FormatOneWritesJpeg()
        {
            Run($"-f 1 \"{dir}/*.webp\"");

            // FF D8 starts every JPEG file.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(dir, "a.JPG")).Take(2));
        }

        [Fact]
        public void ABarePatternSearchesTheCurrentDirectory()
        {
            Run("*.webp");

            Assert.True(File.Exists(Path.Combine(dir, "a.PNG")));
        }
    }
}
