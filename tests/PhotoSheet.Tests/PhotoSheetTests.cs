/*
 * Runs the real form and generator end to end. Each test gets a fresh temporary folder that is
 * also its data folder, clears the cached layouts on entry and exit, and drives the form through
 * its public method, its named controls and reflection. Sheets land beside the first picture
 * unless an output folder is given, so most assertions look in the test folder for files by their
 * generated names. They check sizes, timestamps, pixel colours, shortcut targets, a redirected
 * layout import and the re-reading of the custom layout file.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PhotoUtils;
using Xunit;

// The layouts and the data folder are shared by the whole program, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoSheet.Tests
{
    /// <summary>
    /// Each test works in a folder of its own, which also stands in for the user's data folder.
    /// </summary>
    public class PhotoSheetTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a new folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PhotoSheetTests", Guid.NewGuid().ToString("N"));

        public PhotoSheetTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);
            // Dropping the cached layouts makes the next read load them from this test's data
            // folder instead of an earlier test's.
            SheetGenerator.Layouts = null;
        }

        public void Dispose()
        {
            SheetGenerator.Layouts = null;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A picture with a red left half and a blue right half.
        /// </summary>
        private string MakePicture(string name, int width, int height)
        {
            string path = Path.Combine(_folder, name);
            using (Bitmap bmp = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Blue);
                g.FillRectangle(Brushes.Red, 0, 0, width / 2, height);
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; a missing name throws on the [0] index.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void GenerateWritesSheetsBesideTheFirstPictureOrInTheOutputFolder()
        {
            string first = MakePicture("IMG_0001.png", 60, 40);
            string second = MakePicture("IMG_0002.png", 60, 40);
            // The sheet is expected to take this picture's write time, which is checked below.
            File.SetLastWriteTime(first, new DateTime(2020, 5, 17, 10, 30, 0));
            string output = Directory.CreateDirectory(Path.Combine(_folder, "out")).FullName;
            using (PhotoSheetGeneratorForm form = new PhotoSheetGeneratorForm())
            {
                form.Show();
                form.AddToSourceImagesList(first);
                form.AddToSourceImagesList(second);
                Button generate = Find<Button>(form, "buttonGenerate");
                // The second click finds the first sheet present and writes one with a " 1" suffix
                // instead; the third click goes to the output folder.
                generate.PerformClick();
                generate.PerformClick();
                Find<TextBox>(form, "textBoxOutputFolder").Text = output;
                generate.PerformClick();
            }

            string sheet = Path.Combine(_folder, "PhotoSheet 6x4 (IMG_0001,IMG_0002).jpg");
            using (Image image = Image.FromFile(sheet))
            {
                // A 6 x 4 sheet at 300 pixels per inch is 1800 x 1200; the 5 x 7 sheet further
                // down gives 1500 x 2100 the same way.
                Assert.Equal(new Size(1800, 1200), image.Size);
            }
            Assert.Equal(File.GetLastWriteTime(first), File.GetLastWriteTime(sheet));
            Assert.True(File.Exists(Path.Combine(_folder, "PhotoSheet 6x4 (IMG_0001,IMG_0002) 1.jpg")));
            Assert.True(File.Exists(Path.Combine(output, "PhotoSheet 6x4 (IMG_0001,IMG_0002).jpg")));

            // A picture that can't be read fails the run.
            SheetGeneratorSettings settings = new SheetGeneratorSettings();
            settings.Initialize();
            settings.InitializeFiles(new[] { Path.Combine(_folder, "missing.png"), first });
            Assert.ThrowsAny<Exception>(() => new SheetGenerator().GeneratePhotoSheets(SheetGeneratorMode.Final, settings));
        }

        [Fact]
        public void ImageGeneratorSavesJpegDataForPicturesMadeInMemory()
        {
            string copy = Path.Combine(_folder, "copy.jpg");
            ImageGenerator generator = new ImageGenerator(MakePicture("photo.png", 60, 40));
            generator.GenerateImage(30);
            generator.SaveJpeg(copy);
            // FF D8 is the JPEG start-of-image marker, so the file holds JPEG data although the
            // source was a PNG.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(copy).Take(2));

            // Overwriting the original.
            generator = new ImageGenerator(copy);
            // Saving without a path writes back over the file that was loaded.
            generator.LoadOriginalImage();
            generator.SaveJpeg();
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(copy).Take(2));
        }

        [Fact]
        public void ClickingASlotOfThePreviewSelectsItsFile()
        {
            using (PhotoSheetGeneratorForm form = new PhotoSheetGeneratorForm())
            {
                form.Show();
                form.AddToSourceImagesList(MakePicture("a.png", 60, 40));
                form.AddToSourceImagesList(MakePicture("b.png", 60, 40));
                PictureBox preview = Find<PictureBox>(form, "pictureBoxPreview");
                Assert.NotNull(preview.Image);

                // The top right slot of the "4" layout on the horizontal "4 x 6" sheet.
                RectangleF sheet = SheetGenerator.Zoom(preview.ClientSize, new Size(6, 4));
                // Zoom fits the 6 x 4 sheet into the box. Three quarters across and a quarter down
                // lands in the top right quadrant, which is slot 1, and with nothing selected the
                // index becomes 0 / 4 * 4 + 1 = 1.
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1,
                    (int)(sheet.X + sheet.Width * 3 / 4), (int)(sheet.Y + sheet.Height / 4), 0);
                // OnMouseClick is protected, so reflection raises the MouseClick event the form
                // listens to.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(preview, new object[] { click });

                Assert.Equal(1, Find<ListBox>(form, "listBoxSourceImages").SelectedIndex);
            }
        }

        [Fact]
        public void ChoosingALayoutAppliesItsPreferredSheet()
        {
            using (PhotoSheetGeneratorForm form = new PhotoSheetGeneratorForm())
            {
                form.Show();
                form.AddToSourceImagesList(MakePicture("a.png", 60, 40));
                // Layout "1" prefers a vertical "5 x 7" sheet.
                Find<ComboBox>(form, "comboBoxLayout").SelectedItem = "1";
                // Setting SelectedItem above already ran the layout handler, which applied the
                // preferred sheet, so this click writes a 5 x 7 sheet.
                Find<Button>(form, "buttonGenerate").PerformClick();
            }

            using (Image image = Image.FromFile(Path.Combine(_folder, "PhotoSheet 5x7 (a).jpg")))
            {
                Assert.Equal(new Size(1500, 2100), image.Size);
            }
        }

        [Fact]
        public void OnlyNonSquarePicturesOfTheOtherOrientationAreTurned()
        {
            SheetGeneratorSettings settings = new SheetGeneratorSettings();
            settings.Initialize();
            settings.InitializeFiles(new[] { MakePicture("square.png", 40, 40), MakePicture("tall.png", 40, 60) });
            // No output folder is set, so the sheet is written beside square.png.
            new SheetGenerator().GeneratePhotoSheets(SheetGeneratorMode.Final, settings);

            // The first two slots are 900 x 600. A quarter in from a slot's top left corner, a
            // picture kept upright shows its red left half, and one turned shows its blue right half.
            using (Bitmap sheet = new Bitmap(Path.Combine(_folder, "PhotoSheet 6x4 (square,tall).jpg")))
            {
                Assert.True(sheet.GetPixel(225, 150).R > 128);
                // tall.png, at 40 x 60, is upright against a 900 x 600 slot and so is turned;
                // square.png, at 40 x 40, is not.
                Assert.True(sheet.GetPixel(900 + 225, 150).R < 128);
            }
        }

        [Fact]
        public void AShortcutGivenAsAPicturePutsItsTargetOnTheSheet()
        {
            string target = MakePicture("target.png", 60, 40);
            string link = Path.Combine(_folder, "shortcut.lnk");
            byte[] path = Encoding.UTF8.GetBytes(target + "\0");
            using (BinaryWriter w = new BinaryWriter(File.Create(link)))
            {
                // Shell Link header: its size, a class id, LinkFlags HasLinkTargetIDList | HasLinkInfo.
                w.Write(0x4C);
                // With the size written above, these 16 bytes of class id and the 4 bytes of flags
                // bring the header to 0x18, and zeros fill it out to 0x4C.
                w.Write(new byte[16]);
                w.Write(0x3);
                w.Write(new byte[0x4C - 0x18]);
                // An ID list holding only its terminator.
                w.Write((short)2);
                // The size 2 counts only this two-byte terminator, so LinkInfo starts at 0x4C + 2
                // + 2 = 0x50.
                w.Write((short)0);
                // LinkInfo: size, header size, flags, VolumeIDOffset, LocalBasePathOffset, two more offsets.
                w.Write(28 + path.Length);
                w.Write(28);
                w.Write(1);
                w.Write(0);
                // The local base path sits right after the 28-byte header of seven 4-byte fields.
                w.Write(28);
                w.Write(0);
                w.Write(0);
                w.Write(path);
            }

            using (PhotoSheetGeneratorForm form = new PhotoSheetGeneratorForm())
            {
                form.Show();
                form.AddToSourceImagesList(link);
                Find<Button>(form, "buttonGenerate").PerformClick();
            }

            // The single target fills all four slots of the default layout, so its name appears
            // four times.
            Assert.True(File.Exists(Path.Combine(_folder, "PhotoSheet 6x4 (target,target,target,target).jpg")));
        }

        [Fact]
        public void ImportFollowsARedirectAndListsTheServedLayouts()
        {
            // The first address redirects to a copy of the layouts file the stand-in server ships with.
            string stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");
            // Creating served/moved and taking its parent gives the served folder with both levels
            // present.
            string served = Directory.CreateDirectory(Path.Combine(_folder, "served", "moved")).Parent.FullName;
            File.WriteAllText(Path.Combine(served, "PhotoSheetLayouts.xml"),
                "<redirect>http://www.solvera.example/moved/PhotoSheetLayouts.xml</redirect>");
            File.Copy(Path.Combine(stubs, "PhotoSheetLayouts.xml"), Path.Combine(served, "moved", "PhotoSheetLayouts.xml"));

            // The script's first line of output is read below as the proxy address.
            ProcessStartInfo start = new ProcessStartInfo("python3",
                string.Format("\"{0}\" 0 \"{1}\"", Path.Combine(stubs, "layouts-server.py"), served));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process server = Process.Start(start))
            using (PhotoSheetGeneratorForm form = new PhotoSheetGeneratorForm())
            {
                try
                {
                    // What http_proxy does for the program when it is started as the README says.
                    WebRequest.DefaultWebProxy = new WebProxy(server.StandardOutput.ReadLine());
                    ComboBox layouts = Find<ComboBox>(form, "comboBoxLayout");
                    // The import and the refresh both run inside the change handler, so the list
                    // is up to date when the setter returns.
                    layouts.SelectedItem = "<Import Custom Layouts from Solvera...>";

                    Assert.Contains("6", layouts.Items.Cast<string>());
                    // After the refresh the selection goes back to the default layout.
                    Assert.Equal("4", layouts.SelectedItem);
                }
                finally
                {
                    // Killed in finally so the server doesn't outlive a failing assertion.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void RefreshRereadsTheCustomFileAndKeepsTheRestWhenItIsMalformed()
        {
            using (PhotoSheetGeneratorForm form = new PhotoSheetGeneratorForm())
            {
                ComboBox layouts = Find<ComboBox>(form, "comboBoxLayout");
                // Defines one layout whose rectangle spans 0 to 62.5 percent across, read below as
                // a width of 0.625.
                File.WriteAllText(SheetGenerator.CustomLayoutFileLocation(),
                    "<layouts><layout name=\"Changed\"><rectangle left=\"0\" top=\"0\" right=\"62.5\" bottom=\"100\" /></layout></layouts>");
                // Percentages read the same where the decimal separator is a comma.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // de-DE writes decimals with a comma, so parsing 62.5 by the current culture would
                // misread it.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    layouts.SelectedItem = "<Refresh Layouts>";
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.Contains("Changed", layouts.Items.Cast<string>());
                Assert.Equal(0.625, SheetGenerator.Layouts["Changed"].LayoutRectangles[0].Width, 3);

                // A cut-off file: the refresh drops the custom layouts but keeps the built-in ones
                // and the command entries, and selects "4" again.
                File.WriteAllText(SheetGenerator.CustomLayoutFileLocation(), "<layouts><layout");
                layouts.SelectedItem = "<Refresh Layouts>";
                Assert.Equal(new[] { "1", "2", "4", "<Import Custom Layouts from Solvera...>", "<Edit Custom Layouts...>", "<Refresh Layouts>" },
                    layouts.Items.Cast<string>());
                Assert.Equal("4", layouts.SelectedItem);
            }
        }
    }
}
