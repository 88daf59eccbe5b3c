/*
 * Builds photo sheets: pages of a chosen print size on which several pictures are cropped into the
 * slots of a named layout. SheetGeneratorSettings carries the choices (files, layout, sheet size,
 * orientations, selection), and SheetGenerator reads it either to draw a preview bitmap of one
 * page or to write every page as a JPEG. Layouts come from XML, an embedded document plus per-user
 * files, parsed once into a static dictionary of slot rectangles given as fractions of the page.
 * SheetImageLayouts scales those fractions to pixels for both rendering and hit testing, so a
 * click maps to the slot the preview drew.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;

namespace PhotoUtils
{
    /// <summary>
    /// Value type: each assignment or by-value argument, as in GeneratePhotoSheets and
    /// HitTestLayout, gets a copy, so changes made there never reach the caller. A default instance
    /// has null arrays and names, so Initialize must run before the settings are used.
    /// </summary>
    internal struct SheetGeneratorSettings
    {
        private Size _previewSize;
        private string[] _files;
        private int _selectedFileIndex;
        private bool _rotatePics;
        private int _imagecount;
        private string _layoutName;
        private string _sheetSize;
        private Orientation _layoutOrientation;
        private Orientation _sheetOrientation;

        /// <summary>
        /// Sets the defaults: a layout named "4" with four pictures, a 4 x 6 sheet turned
        /// Horizontal (wider than tall), no selection (-1) and a 50 x 50 preview. The count is set
        /// directly, not through SheetPageLayoutName, so it is not checked against that layout.
        /// Reading SheetNamesSizes here builds the static size tables on first use.
        /// </summary>
        public void Initialize()
        {
            _files = new string[0];
            _imagecount = 4;
            _layoutName = "4";
            _rotatePics = true;
            _sheetSize = SheetGenerator.SheetNamesSizes[new Size(4, 6)];
            _sheetOrientation = Orientation.Horizontal;
            _layoutOrientation = Orientation.Horizontal;
            _selectedFileIndex = -1;
            _previewSize = new Size(50, 50);
        }

        /// <summary>
        /// Pixel box that Zoom fits the preview page into.
        /// </summary>
        public Size PreviewSize
        {
            get { return _previewSize; }
            set { _previewSize = value; }
        }

        public string[] Files
        {
            get { return _files; }
        }

        /// <summary>
        /// -1 means none; otherwise an index into Files, which picks the page that is previewed and
        /// the slot that gets outlined.
        /// </summary>
        public int SelectedFileIndex
        {
            get { return _selectedFileIndex; }
            set { _selectedFileIndex = value; }
        }

        /// <summary>
        /// Fills exactly one page, with every slot holding the same file after a .lnk shortcut is
        /// replaced by its target. With four slots per page, one photo gives four copies on one
        /// sheet.
        /// </summary>
        private void FillWithClone(string filename)
        {
            _files = new string[_imagecount];
            filename = ShellLink.FollowLink(filename);
            for (int i = 0; i < _files.Length; i++)
            {
                _files[i] = filename;
            }
        }

        public void InitializeFiles(string filename)
        {
            FillWithClone(filename);
        }

        /// <summary>
        /// Pads several files with null up to a whole number of pages: 5 files with 4 per page give
        /// count 5 + (4 - 1) = 8, so slots 5 to 7 stay null and later render as empty frames. A
        /// single file takes the clone path instead, and an empty array gives an empty Files. The
        /// page size is read as it is now, so SheetPageLayoutName has to be set before this call.
        /// </summary>
        public void InitializeFiles(string[] filenames)
        {
            int count = filenames.Length;
            if (count == 1)
            {
                FillWithClone(filenames[0]);
                return;
            }

            if ((count % _imagecount) > 0)
                count += _imagecount - count % _imagecount;

            _files = new string[count];
            for (int i = 0; i < filenames.Length; i++)
            {
                _files[i] = ShellLink.FollowLink(filenames[i]);
            }
        }

        public bool RotatePics
        {
            get { return _rotatePics; }
            set { _rotatePics = value; }
        }

        /// <summary>
        /// Slots per page. GeneratePhotoSheets divides by it and steps through Files by it, so it
        /// has to be above zero and match the layout's rectangle count.
        /// </summary>
        public int SheetPageImageCount
        {
            get { return _imagecount; }
            set { _imagecount = value; }
        }

        /// <summary>
        /// Looks the current layout up in the static Layouts dictionary; an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public SheetGenerator.LayoutInfo LayoutInfo
        {
            get
            {
                return SheetGenerator.Layouts[_layoutName];
            }
        }

        /// <summary>
        /// Setting a name also sets SheetPageImageCount to that layout's rectangle count, keeping
        /// the two in step. The name must be a key of Layouts whose value is not null.
        /// </summary>
        public string SheetPageLayoutName
        {
            get { return _layoutName; }
            set
            {
                _imagecount = SheetGenerator.Layouts[value].LayoutRectangles.Count;
                _layoutName = value;
            }
        }

        public string SheetSize
        {
            get { return _sheetSize; }
            set { _sheetSize = value; }
        }

        internal Orientation LayoutOrientation
        {
            get { return _layoutOrientation; }
            set { _layoutOrientation = value; }
        }

        internal Orientation PhotoSheetOrientation
        {
            get { return _sheetOrientation; }
            set { _sheetOrientation = value; }
        }

        /// <summary>
        /// Gives the sheet size as width by height in units. Names store the smaller side first, so
        /// Horizontal swaps the sides: "4 x 6" gives 6 x 4. HitTestLayout uses it for the shape of
        /// the preview page.
        /// </summary>
        public Size SheetAspectRatio
        {
            get
            {
                Size sheetPageSize = SheetGenerator.SheetSizesNames[SheetSize];
                if (_sheetOrientation == Orientation.Horizontal)
                {
                    int t = sheetPageSize.Width;
                    sheetPageSize.Width = sheetPageSize.Height;
                    sheetPageSize.Height = t;
                }
                return sheetPageSize;
            }
        }
    }

    /// <summary>
    /// Instances hold only the output folder and the busy flag; the layout data and geometry
    /// helpers are static and shared by every instance.
    /// </summary>
    internal class SheetGenerator
    {
        private string _outputPath = string.Empty;
        private bool busy;

        #region Layout Support Code / Data
        /// <summary>
        /// Lazily built caches behind the three properties below; a null field means the cache has
        /// not been built yet.
        /// </summary>
        private static Dictionary<string, Size> _sheetSizesNames;
        private static Dictionary<Size, string> _sheetNamesSizes;
        private static Dictionary<string, LayoutInfo> layouts;

        /// <summary>
        /// Each name puts the smaller side first, so a size and its turned twin (6 x 4) never both
        /// appear; orientation is tracked separately.
        /// </summary>
        internal static Dictionary<string, Size> SheetSizesNames
        {
            get
            {
                if (_sheetSizesNames == null)
                {
                    _sheetSizesNames = new Dictionary<string, Size>();
                    _sheetSizesNames.Add("3 x 5", new Size(3, 5));
                    _sheetSizesNames.Add("4 x 4", new Size(4, 4));
                    _sheetSizesNames.Add("4 x 5", new Size(4, 5));
                    _sheetSizesNames.Add("4 x 6", new Size(4, 6));
                    _sheetSizesNames.Add("5 x 5", new Size(5, 5));
                    _sheetSizesNames.Add("5 x 7", new Size(5, 7));
                    _sheetSizesNames.Add("8 x 8", new Size(8, 8));
                    _sheetSizesNames.Add("8 x 10", new Size(8, 10));
                    _sheetSizesNames.Add("8 x 12", new Size(8, 12));
                    _sheetSizesNames.Add("10 x 10", new Size(10, 10));
                    _sheetSizesNames.Add("10 x 12", new Size(10, 12));
                    _sheetSizesNames.Add("11 x 14", new Size(11, 14));
                    _sheetSizesNames.Add("11 x 17", new Size(11, 17));
                    _sheetSizesNames.Add("12 x 12", new Size(12, 12));
                }
                return _sheetSizesNames;
            }
        }

        /// <summary>
        /// Inverse of SheetSizesNames, built from it on first read. This depends on every size in
        /// that table being distinct, since Add throws on a repeated key.
        /// </summary>
        internal static Dictionary<Size, string> SheetNamesSizes
        {
            get
            {
                if (_sheetNamesSizes == null)
                {
                    _sheetNamesSizes = new Dictionary<Size, string>();
                    foreach (string key in SheetSizesNames.Keys)
                    {
                        _sheetNamesSizes.Add(SheetSizesNames[key], key);
                    }
                }
                return _sheetNamesSizes;
            }
        }

        /// <summary>
        /// Builds the layout table once, in a fixed order: the embedded layouts, then the per-user
        /// custom file, then the downloaded file if it exists. A name that appears twice across
        /// these sources makes Dictionary.Add throw. Assigning null through the setter makes the
        /// next read rebuild the table from the files.
        /// </summary>
        public static Dictionary<string, LayoutInfo> Layouts
        {
            get
            {
                if (layouts == null)
                {
                    layouts = new Dictionary<string, LayoutInfo>();

                    XmlDocument xml = new XmlDocument();
                    xml.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("PhotoSheet.Layouts.xml"));
                    ParseLayoutsFromXML(xml);

                    xml = LoadCustomLayouts();
                    ParseLayoutsFromXML(xml);

                    if (File.Exists(SolveraLayoutFileLocation()))
                    {
                        xml = LoadSolveraLayouts();
                        ParseLayoutsFromXML(xml);
                    }

                    // These three entries have null values and follow the real layouts. They are
                    // menu commands, not layouts, so any code that reads a LayoutInfo must skip
                    // them.
                    layouts.Add("<Import Custom Layouts from Solvera...>", null);
                    layouts.Add("<Edit Custom Layouts...>", null);
                    layouts.Add("<Refresh Layouts>", null);
                }
                return layouts;
            }
            set
            {
                layouts = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns an empty document when the downloaded file is missing or fails to load. With
        /// XmlResolver set to null, no external DTD or entity is fetched.
        /// </summary>
        private static XmlDocument LoadSolveraLayouts()
        {
            XmlDocument result = new XmlDocument();
            result.XmlResolver = null;
            try
            {
                if (File.Exists(SolveraLayoutFileLocation()))
                {
                    result.Load(SolveraLayoutFileLocation());
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// If the per-user custom file does not exist, it is created, along with its folder, from
        /// the embedded default, and that default is returned; otherwise the file is loaded. Errors
        /// are swallowed, so the result may be empty, or may hold the default even when saving it
        /// failed.
        /// </summary>
        private static XmlDocument LoadCustomLayouts()
        {
            XmlDocument result = new XmlDocument();
            try
            {
                if (!File.Exists(CustomLayoutFileLocation()))
                {
                    result.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("PhotoSheet.CustomLayouts.xml"));

                    if (!Directory.Exists(Path.GetDirectoryName(CustomLayoutFileLocation())))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(CustomLayoutFileLocation()));
                    }

                    result.Save(CustomLayoutFileLocation());
                }
                else
                {
                    result.Load(CustomLayoutFileLocation());
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Downloads layouts XML and stores it as the per-user downloaded file. A response that
        /// contains a redirect element sends the loop to the URL held in the text of that element's
        /// first child. This repeats until a response has no redirect, and that last document is
        /// the one saved. Every error is swallowed. The cached Layouts table is not touched, so the
        /// new file only takes effect once the table is rebuilt.
        /// </summary>
        public static void ImportSolveraLayouts()
        {
            WebClient wc = new WebClient();
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try
            {
                string url = "http://www.solvera.example/PhotoSheetLayouts.xml";
                while (true)
                {
                    Stream stream = wc.OpenRead(url);
                    StreamReader sr = new StreamReader(stream);
                    string content = sr.ReadToEnd();
                    stream.Close();
                    xml.LoadXml(content);

                    XmlNodeList redirectList = xml.GetElementsByTagName("redirect");
                    if (redirectList.Count > 0)
                    {
                        url = redirectList[0].ChildNodes[0].Value;
                        sr.Dispose();
                        stream.Dispose();
                        continue;
                    }
                    break;
                }

                xml.Save(SolveraLayoutFileLocation());
            }
            catch { }
            finally { wc.Dispose(); }
        }

        /// <summary>
        /// Both file locations sit in the same subfolder of the per-user local application data
        /// folder; only the file name differs.
        /// </summary>
        internal static string CustomLayoutFileLocation()
        {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Solvera\PhotoSheet"), @"CustomLayouts.XML");
        }

        internal static string SolveraLayoutFileLocation()
        {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Solvera\PhotoSheet"), @"SolveraLayouts.XML");
        }

        /// <summary>
        /// Expects a root "layouts" element with "layout" children, each holding "rectangle"
        /// children. Their left, top, right and bottom attributes are percentages of the page,
        /// parsed with the invariant culture so "12.5" reads the same in every locale, then scaled
        /// by 0.01. Example: left 10, top 0, right 60, bottom 50 gives X 0.1, Y 0, width 0.5,
        /// height 0.5. Results go into the static layouts field, which the Layouts getter has
        /// already created.
        /// </summary>
        private static void ParseLayoutsFromXML(XmlDocument xml)
        {
            XmlNode layoutsNode = xml.SelectSingleNode("layouts");
            // An empty document, left when a layouts file fails to load, adds no layouts.
            if (layoutsNode == null)
                return;
            XmlNodeList layoutNodes = layoutsNode.SelectNodes("layout");
            string name = null;
            foreach (XmlNode layoutNode in layoutNodes)
            {
                // A layout without a name is stored under a fixed placeholder, so a second unnamed
                // layout collides with the first.
                name = layoutNode.Attributes["name"] != null ? layoutNode.Attributes["name"].Value : "[missing name attribute]";
                layouts.Add(name, new LayoutInfo(layoutNode));
                foreach (XmlNode imageNode in layoutNode.SelectNodes("rectangle"))
                {
                    PointF p = new PointF(0.01f * float.Parse(imageNode.Attributes["left"].Value, CultureInfo.InvariantCulture), 0.01f * float.Parse(imageNode.Attributes["top"].Value, CultureInfo.InvariantCulture));
                    SizeF s = new SizeF(0.01f * float.Parse(imageNode.Attributes["right"].Value, CultureInfo.InvariantCulture) - p.X, 0.01f * float.Parse(imageNode.Attributes["bottom"].Value, CultureInfo.InvariantCulture) - p.Y);
                    layouts[name].LayoutRectangles.Add(new RectangleF(p, s));
                }
            }
        }

        /// <summary>
        /// Turns the named layout's fractional rectangles into pixel rectangles inside photoArea,
        /// keeping layout order. The index of each result is therefore the slot index used for
        /// Files and for hit tests.
        /// </summary>
        public static Rectangle[] SheetImageLayouts(
            Rectangle photoArea, string layoutName, bool verticalLayout)
        {
            List<Rectangle> ret = new List<Rectangle>();

            foreach (RectangleF rS in Layouts[layoutName].LayoutRectangles)
            {
                RectangleF r;
                if (!verticalLayout)
                {
                    r = rS;
                }
                else
                {
                    // Vertical turns the whole layout a quarter turn: the new left is 1 - bottom,
                    // the new top is the old left, and width and height swap. A slot filling the
                    // top half (0, 0, 1, 0.5) becomes the right half (0.5, 0, 0.5, 1).
                    r = new RectangleF(1.0f - rS.Bottom, rS.Left, rS.Height, rS.Width);
                }
                // The int casts truncate, and the extra pixel on width and height covers the lost
                // fraction so neighbouring slots meet. Example: photoArea 1800 wide with r.Width
                // 0.5 gives 901.
                ret.Add(new Rectangle(
                    (int)(photoArea.Left + r.Left * photoArea.Width),
                    (int)(photoArea.Top + r.Top * photoArea.Height),
                    (int)(1 + r.Width * photoArea.Width),
                    (int)(1 + r.Height * photoArea.Height)));
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Rebuilds the preview geometry, fitting the page shape into PreviewSize less a 5% margin
        /// on each side. Returns the index of the slot on the current page that contains the point,
        /// or -1 if none does. The point must be in the coordinates of that fitted rectangle, whose
        /// origin includes Zoom's centring offset.
        /// </summary>
        public static int HitTestLayout(SheetGeneratorSettings settings, Rectangle bounds, Point hitTestPoint)
        {
            Rectangle photoArea = Rectangle.Round(Zoom(settings.PreviewSize, settings.SheetAspectRatio));
            photoArea.Inflate(-(int)Math.Round(0.05f * photoArea.Width), -(int)Math.Round(0.05f * photoArea.Height));
            Rectangle[] r = SheetImageLayouts(photoArea, settings.SheetPageLayoutName, settings.LayoutOrientation == Orientation.Vertical);
            // Searches from the last slot down because later slots are drawn over earlier ones, so
            // where slots overlap, the one on top wins.
            for (int i = r.Length - 1; i >= 0; i--)
            {
                if (r[i].Contains(hitTestPoint))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Empty means each sheet is written to the folder of its page's first file.
        /// </summary>
        public string OutputPath
        {
            get { return _outputPath; }
            set { _outputPath = value; }
        }

        /// <summary>
        /// Takes the first eight characters of the file name without folder or extension:
        /// "IMG_12345.jpg" gives "IMG_1234".
        /// </summary>
        private string GetShortName(string s)
        {
            s = Path.GetFileNameWithoutExtension(s);
            s = s.Substring(0, Math.Min(8, s.Length));
            return s;
        }

        /// <summary>
        /// One layout: its slot rectangles as fractions of the page, plus the sheet size and
        /// orientation named by its size attribute.
        /// </summary>
        public class LayoutInfo
        {
            public string PreferredSheetSize;
            public Orientation PreferredOrientation;
            public List<RectangleF> LayoutRectangles;

            public LayoutInfo()
            {
                PreferredSheetSize = string.Empty;
                PreferredOrientation = Orientation.Horizontal;
                LayoutRectangles = new List<RectangleF>();
            }

            /// <summary>
            /// The size attribute is normalized by CorrectSheetSize, so "6x4" becomes "4 x 6" with
            /// Horizontal. Without the attribute, the size stays empty and the orientation
            /// Horizontal.
            /// </summary>
            public LayoutInfo(XmlNode item) : this()
            {
                PreferredSheetSize = item.Attributes["size"] != null ? item.Attributes["size"].Value : "";
                CorrectSheetSize(ref PreferredSheetSize, ref PreferredOrientation);
            }
        }

        /// <summary>
        /// True while GeneratePhotoSheets runs; it is reset in that method's finally block, even on
        /// failure.
        /// </summary>
        public bool Busy
        {
            get { return busy; }
        }

        /// <summary>
        /// Preview draws only the page holding the selected file and returns it. Final writes one
        /// JPEG per page, starting at that page, and returns null. Any exception ends the run; a
        /// preview then quietly returns null, and a final run passes the exception on.
        /// </summary>
        public Bitmap GeneratePhotoSheets(SheetGeneratorMode mode, SheetGeneratorSettings settings)
        {
            busy = true;
            Bitmap sheet = null;
            try
            {
                int aspectX, aspectY;
                GetAspectRatio(settings.SheetSize, settings.PhotoSheetOrientation, out aspectX, out aspectY);

                // Uses 300 pixels per sheet unit, so a 4 x 6 Horizontal sheet is 1800 x 1200
                // pixels.
                int pixelsPerUnit = 300;
                int width = aspectX * pixelsPerUnit;
                int height = aspectY * pixelsPerUnit;

                Rectangle area;
                // Preview shrinks the page to the largest rectangle of the same shape inside
                // PreviewSize, rounded up. Only its size is used, so the bitmap starts at 0, 0.
                // Example: a 200 x 200 preview with an 1800 x 1200 page gives 200 x 134.
                if (mode == SheetGeneratorMode.Preview)
                {
                    area = Rectangle.Ceiling(Zoom(settings.PreviewSize, new Size(width, height)));
                    width = area.Width;
                    height = area.Height;
                }

                Rectangle photoArea = new Rectangle(0, 0, width, height);

                // The 5% margins, e.g. 10 and 7 for 200 x 134 (6.7 rounds to 7), also size the
                // preview shadow. Only the preview leaves these margins; a final page fills the
                // whole bitmap.
                int sx = (int)Math.Round(0.05f * width);
                int sy = (int)Math.Round(0.05f * height);
                if (mode == SheetGeneratorMode.Preview)
                    photoArea.Inflate(-sx, -sy);

                // Page of the selected file. With no selection (-1), page 0.
                int p = Math.Max(0, settings.SelectedFileIndex) / settings.SheetPageImageCount;
                Rectangle[] layout = SheetImageLayouts(photoArea, settings.SheetPageLayoutName, settings.LayoutOrientation == Orientation.Vertical);

                // One bitmap serves every page. Each pass clears the photo area to white and
                // redraws, and a final page is saved before the next pass overwrites it.
                sheet = new Bitmap(width, height);

                // A preview goes through the loop once and returns from inside it. A final run
                // steps one page at a time to the end of Files, which InitializeFiles padded to
                // whole pages, so i + k stays in range.
                for (int i = p * settings.SheetPageImageCount; mode == SheetGeneratorMode.Preview || (i < settings.Files.Length); i += settings.SheetPageImageCount)
                {
                    using (Graphics gfx = Graphics.FromImage(sheet))
                    {
                        if (mode == SheetGeneratorMode.Preview)
                            RenderShadow(gfx, photoArea, Color.Black, Math.Min(sx, sy));

                        gfx.FillRectangle(Brushes.White, photoArea);

                        for (int k = 0; k < settings.SheetPageImageCount; k++)
                        {
                            // Null slots are the padding after the last file; the preview outlines
                            // them, while a final sheet leaves them white.
                            if ((settings.Files == null) || (settings.Files.Length == 0) || (settings.Files[i + k] == null))
                            {
                                if (mode == SheetGeneratorMode.Preview)
                                    gfx.DrawRectangle(SystemPens.ControlDark, layout[k]);
                                continue;
                            }
                            Bitmap bmp = null;
                            Bitmap bmpClipped = null;
                            Graphics g = null;
                            try
                            {
                                bmp = new Bitmap(settings.Files[i + k]);
                                // Rotates when the picture and the slot differ in orientation. A
                                // square on either side has sign 0, so it is never turned and never
                                // turns another.
                                if (settings.RotatePics &&
                                    Math.Sign(bmp.Width - bmp.Height) * Math.Sign(layout[k].Width - layout[k].Height) < 0)
                                {
                                    // Rotate270FlipNone turns the picture 90° counter-clockwise.
                                    bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                }
                                // The crop rectangle from CalculateBestCrop is copied in pixel
                                // units into a bitmap of its size, keeping the source DPI, and
                                // that copy is then stretched into the slot.
                                Rectangle rC = CropperZoomer.CalculateBestCrop(bmp, layout[k].Width, layout[k].Height);

                                bmpClipped = new Bitmap(rC.Width, rC.Height);
                                bmpClipped.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
                                g = Graphics.FromImage(bmpClipped);
                                g.DrawImage(bmp, 0, 0, rC, GraphicsUnit.Pixel);
                                gfx.DrawImage(bmpClipped, layout[k]);
                            }
                            finally
                            {
                                // Releases the decoded file and the intermediate bitmap after each
                                // slot, including when a file fails to load; that failure then
                                // ends the run through the outer catch.
                                if (bmp != null)
                                    bmp.Dispose();
                                if (bmpClipped != null)
                                    bmpClipped.Dispose();
                                if (g != null)
                                    g.Dispose();
                            }
                        }

                        if (mode == SheetGeneratorMode.Preview)
                        {
                            // SelectedFileIndex modulo the page size picks the slot on this page;
                            // for example, index 6 with 4 per page is slot 2 of page 1.
                            if (settings.SelectedFileIndex >= 0)
                                RenderGlowEffect(gfx, layout[settings.SelectedFileIndex % settings.SheetPageImageCount], Color.SkyBlue, 3);
                            return sheet;
                        }
                    }

                    // The name lists the short names of the page's non-null files, e.g.
                    // "PhotoSheet 6x4 (IMG_1234,IMG_5678)", and goes in OutputPath or, if that is
                    // empty, the folder of the page's first file.
                    if (mode == SheetGeneratorMode.Final)
                    {
                        string subtext = "";
                        for (int m = i; m < i + settings.SheetPageImageCount; m++)
                        {
                            if (settings.Files[m] != null)
                                subtext += (subtext.Length > 0 ? "," : "") + GetShortName(settings.Files[m]);
                        }

                        string fn = Path.Combine(
                            _outputPath.Length > 0 ? _outputPath : Path.GetDirectoryName(settings.Files[i]),
                            string.Format("PhotoSheet {0}x{1} ({2})", aspectX, aspectY, subtext));

                        // A taken name gets the first free number: if "X.jpg" and "X 1.jpg" exist,
                        // the sheet becomes "X 2.jpg".
                        if (File.Exists(fn + ".jpg"))
                        {
                            int n = 1;
                            string t = fn + " {0}.jpg";
                            while (File.Exists(string.Format(t, n)))
                                n++;
                            fn = string.Format(t, n);
                        }
                        else
                        {
                            fn += ".jpg";
                        }

                        ImageGenerator.SaveJpeg(sheet, fn, 110);
                        // The sheet file's timestamps are copied from the page's first file.
                        FileDateTime.CopyDateTime(settings.Files[i], fn);
                    }
                }

                sheet.Dispose();
            }
            catch
            {
                if (sheet != null)
                    sheet.Dispose();
                if (mode == SheetGeneratorMode.Final)
                    throw;
            }
            finally
            {
                busy = false;
            }
            return null;
        }

        /// <summary>
        /// Returns the sheet units as width and height. Horizontal swaps the stored smaller-first
        /// pair, so "5 x 7" Horizontal gives 7 by 5. An unknown name throws KeyNotFoundException.
        /// </summary>
        private static void GetAspectRatio(string sheetSize, Orientation sheetOrientation, out int aspectX, out int aspectY)
        {
            Size t = SheetSizesNames[sheetSize];

            aspectX = t.Width;
            aspectY = t.Height;
            if (sheetOrientation == Orientation.Horizontal)
            {
                int tmp = aspectY;
                aspectY = aspectX;
                aspectX = tmp;
            }
        }

        /// <summary>
        /// Splits on X, x or comma and puts the smaller number first. "6x4" becomes "4 x 6" with
        /// Horizontal; "4,6" becomes "4 x 6" with Vertical; a square such as "5x5" is Vertical.
        /// int.Parse accepts the spaces around the numbers in "4 x 6", and a non-numeric part
        /// throws FormatException. An empty string leaves both arguments unchanged.
        /// </summary>
        internal static void CorrectSheetSize(ref string sheetSize, ref Orientation sheetOrientation)
        {
            if (sheetSize != string.Empty)
            {
                string[] split = sheetSize.Split(new char[] { 'X', 'x', ',' });
                sheetOrientation = int.Parse(split[0]) > int.Parse(split[1]) ? Orientation.Horizontal : Orientation.Vertical;
                sheetSize = string.Format("{0} x {1}", Math.Min(int.Parse(split[0]), int.Parse(split[1])), Math.Max(int.Parse(split[0]), int.Parse(split[1])));
            }
        }

        /// <summary>
        /// Searches the installed GDI+ encoders in order for the given MIME type, such as
        /// "image/jpeg", and returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Returns the largest rectangle with targetSize's shape that fits inside sourceSize,
        /// centred in it. Example: source 200 x 200 and target 1800 x 1200 (aspect 1.5). The target
        /// is wider, so the height becomes 200 / 1.5 = 133.3 and the top offset (200 - 133.3) / 2 =
        /// 33.3. A zero height in either size gives infinity or NaN from the float division rather
        /// than an exception.
        /// </summary>
        public static RectangleF Zoom(SizeF sourceSize, SizeF targetSize)
        {
            
            float targetAspect = targetSize.Width / targetSize.Height;
            float sourceAspect = sourceSize.Width / sourceSize.Height;
            SizeF size = sourceSize;
            PointF p = new Point(0, 0);

            if (targetAspect > sourceAspect)          // fit y
            {
                size.Height = size.Width / targetAspect;
                p.Y = (sourceSize.Height - size.Height) / 2;
            }
            else                           // fit x
            {
                size.Width = size.Height * targetAspect;
                p.X = (sourceSize.Width - size.Width) / 2;
            }

            return new RectangleF(p, size);
        }

        /// <summary>
        /// Draws a drop shadow as a glow around a copy of r, shrunk by width/2 on each side and
        /// moved width/5 right and down. With width 7, that is 3 pixels in and 1 across. Rectangle
        /// is a struct, so the caller's rectangle is unchanged.
        /// </summary>
        public static void RenderShadow(Graphics g, Rectangle r, Color shadow, int width)
        {
            r.Inflate((-width / 2), (-width / 2));
            r.Offset(width / 5, width / 5);
            RenderGlowEffect(g, r, shadow, width);
        }

        /// <summary>
        /// Strokes the rounded outline with pens from 1 to 2·width − 1 pixels thick, each fainter
        /// than the last. Strokes are centred on the path, so pixels near the edge are covered by
        /// every pass and the glow fades outward. Example: width 3 doubles to 6, and alpha runs
        /// from 127.5 · 5/6 ≈ 106 for the 1-pixel pen down to about 21 for the 5-pixel pen. The
        /// corner size is the original width/4, at least 1.
        /// </summary>
        public static void RenderGlowEffect(Graphics g, Rectangle r, Color glow, int width)
        {
            using (GraphicsPath gp = GetRoundedRectangle(Math.Max(1, width / 4), r))
            {
                width *= 2;

                for (float i = 1.0f; i < width; i++)
                {
                    int alpha = (int)((255f / Math.Max(1, width / 3)) * ((width - i) / width));
                    using (Pen p = new Pen(Color.FromArgb(alpha, glow), i))
                    {
                        g.DrawPath(p, gp);
                    }
                }
            }
        }

        /// <summary>
        /// Traces the outline clockwise from the lower left, with each side a line and each corner
        /// a quarter arc drawn in a radius-by-radius square. GraphicsPath links each segment to the
        /// next with a straight line, and CloseFigure joins the last arc back to the first line.
        /// The caller disposes the returned path.
        /// </summary>
        private static GraphicsPath GetRoundedRectangle(int radius, Rectangle r)
        {
            GraphicsPath gp = new GraphicsPath();

            gp.AddLine(r.Left, r.Bottom - radius, r.Left, r.Top + radius);
            gp.AddArc(r.Left, r.Top, radius, radius, 180, 90);
            gp.AddLine(r.Left + radius, r.Top, r.Right - radius, r.Top);
            gp.AddArc(r.Right - radius, r.Top, radius, radius, 270, 90);
            gp.AddLine(r.Right, r.Top + radius, r.Right, r.Bottom - radius);
            gp.AddArc(r.Right - radius, r.Bottom - radius, radius, radius, 0, 90);
            gp.AddLine(r.Right - radius, r.Bottom, r.Left + radius, r.Bottom);
            gp.AddArc(r.Left, r.Bottom - radius, radius, radius, 90, 90);
            gp.CloseFigure();

            return gp;
        }


        /// <summary>
        /// Sets high-quality compositing, bicubic interpolation and antialiasing on g; this affects
        /// only later drawing on that Graphics.
        /// </summary>
        private static void SetupGraphics(Graphics g)
        {
            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
        }
    }
}
