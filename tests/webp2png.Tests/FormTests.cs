/*
 * Drives Form1 in process: each test shows a new form, copies data files into its own temporary
 * directory and raises the form's protected drag handlers through reflection as a real drop would.
 * It then checks which files were written, kept or deleted, and their dates. One test instead
 * starts the program through MyApplication.Main and inspects the window it opens from an
 * Application.Idle handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Mono's Windows Forms wants every window on one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace webp2png.Tests
{
    public class FormTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly Form1 form = new Form1();

        public FormTests()
        {
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        private string Copy(string data, string name)
        {
            string path = Path.Combine(dir, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", data), path);
            return path;
        }

        /// <summary>
        /// Looks the box up by name among the form's own controls; a name that isn't there yields
        /// null and the assignment throws.
        /// </summary>
        private void Check(string box, bool value)
        {
            ((CheckBox)form.Controls[box]).Checked = value;
        }

        private DragEventArgs Raise(string handler, IDataObject data)
        {
            // The effect starts at None, so a handler that leaves it alone reports None.
            var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            // OnDragEnter and OnDragDrop are protected on Control, so reflection reaches them; the
            // call runs Form1's handlers without a real drag.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { e });
            return e;
        }

        private void Drop(params string[] files)
        {
            Raise("OnDragDrop", new DataObject(DataFormats.FileDrop, files));
        }

        [Fact]
        public void StartOpensTheWindowAndEndsWhenItCloses()
        {
            Form shown = null;
            bool[] boxes = null;
            bool allowDrop = false;
            System.Drawing.Icon icon = null;
            decimal[] quality = null;
            EventHandler idle = null;
            // Runs once the message loop started by Main goes idle; it unsubscribes first so it
            // runs only once, reads the window that isn't the test's own form, then closes it so
            // that Main returns.
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                shown = Application.OpenForms.Cast<Form>().Single(f => f != form);
                boxes = new[] { "cbEXjpg", "cbEXpng", "chkKeepDate", "chkAutoDelete" }.Select(n => ((CheckBox)shown.Controls[n]).Checked).ToArray();
                var nud = (NumericUpDown)shown.Controls["nudQuality"];
                quality = new[] { nud.Value, nud.Minimum };
                allowDrop = shown.AllowDrop;
                icon = shown.Icon;
                shown.Close();
            };
            Application.Idle += idle;

            // Main is static and not public; it blocks until the window it shows closes.
            typeof(Form1).Assembly.GetType("webp2png.My.MyApplication").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });

            Assert.IsType<Form1>(shown);
            Assert.True(allowDrop);
            Assert.Equal(new System.Drawing.Size(1, 1), icon.Size);
            // In name order: JPEG on, PNG off, keep date on, auto-delete off.
            Assert.Equal(new[] { true, false, true, false }, boxes);
            Assert.Equal(new[] { 90m, 75m }, quality);
        }

        [Fact]
        public void DragGivesCopyForFilesOnly()
        {
            Assert.Equal(DragDropEffects.Copy, Raise("OnDragEnter", new DataObject(DataFormats.FileDrop, new[] { "a.webp" })).Effect);
            Assert.Equal(DragDropEffects.None, Raise("OnDragEnter", new DataObject(DataFormats.Text, "a.webp")).Effect);
        }

        [Fact]
        public void DropWritesJpgAndPngBesideTheSourceWithItsDate()
        {
            string source = Copy("sample.webp", "a.webp");
            var date = new DateTime(2001, 2, 3, 4, 5, 6);
            // Setting a known date first lets the asserts show that both outputs copied it.
            File.SetLastWriteTime(source, date);
            // JPEG output is left as the form sets it, which the asserts show is on.
            Check("cbEXpng", true);

            Drop(source);

            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(dir, "a.jpg")).Take(2));
            using (var png = new System.Drawing.Bitmap(Path.Combine(dir, "a.png")))
            {
                Assert.Equal(new System.Drawing.Size(3, 2), png.Size);
                Assert.Equal(System.Drawing.Color.FromArgb(128, 255, 255, 0), png.GetPixel(0, 1));
            }
            Assert.Equal(date, File.GetLastWriteTime(Path.Combine(dir, "a.jpg")));
            Assert.Equal(date, File.GetLastWriteTime(Path.Combine(dir, "a.png")));
            // Auto-delete isn't checked, so the source stays.
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void AutoDeleteRemovesTheSourceOnlyWhenAnotherFileWasWritten()
        {
            string deleted = Copy("commented.png", "b.png");
            string overwritten = Copy("commented.png", "c.png");
            string unwritten = Copy("commented.png", "d.png");
            var date = new DateTime(2001, 2, 3, 4, 5, 6);
            File.SetLastWriteTime(overwritten, date);
            Check("chkAutoDelete", true);

            // Each drop uses the boxes as set at that moment: b.png gets JPEG only, c.png gets PNG
            // only, which writes it over itself, and d.png gets neither, so nothing is written for
            // it.
            Drop(deleted);
            Check("cbEXjpg", false);
            Check("cbEXpng", true);
            Drop(overwritten);
            Check("cbEXpng", false);
            Drop(unwritten);

            Assert.False(File.Exists(deleted));
            // The comment is cleared from what is written.
            Assert.DoesNotContain("kept comment", File.ReadAllText(Path.Combine(dir, "b.jpg")));
            Assert.DoesNotContain("kept comment", File.ReadAllText(overwritten));
            // A source written over in place keeps its own date from before.
            Assert.Equal(date, File.GetLastWriteTime(overwritten));
            Assert.True(File.Exists(unwritten));
            // Only b.png was deleted: b.jpg replaced it, c.png was rewritten in place and d.png
            // was left as copied.
            Assert.Equal(new[] { "b.jpg", "c.png", "d.png" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void AFileThatCannotBeConvertedShowsTheErrorAndStopsTheDrop()
        {
            string before = Copy("sample.webp", "e.webp");
            string broken = Path.Combine(dir, "f.webp");
            File.WriteAllText(broken, "not an image");
            string after = Copy("sample.webp", "g.webp");
            string caption = null;
            // The error box is modal and blocks the drop handler inside its own message loop; the
            // timer's ticks still run there, record the caption and close the box.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (box != null)
                    {
                        caption = box.Text;
                        box.Close();
                    }
                };
                timer.Start();

                Drop(before, broken, after);
            }

            Assert.Equal("エラー", caption);
            // The conversion ran for the file before the broken one but not for the one after, so
            // the first failure ends the drop.
            Assert.True(File.Exists(Path.Combine(dir, "e.jpg")));
            Assert.False(File.Exists(Path.Combine(dir, "g.jpg")));
        }
    }
}
