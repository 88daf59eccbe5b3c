/*
 * Main window: every control change writes one field of the shared settings, then renders the
 * preview again through the same generator in Preview mode, while Generate runs it in Final mode
 * to write the sheets. Changing the source list rebuilds the settings' file array from the list
 * box, so the list's order is the order on the pages. Layout entries that map to null are
 * commands; after each one the layout list is read again and the current layout is selected again.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoUtils
{
    /// <summary>
    /// The main window: the source pictures, the page set-up and a preview of the selected page.
    /// </summary>
    public partial class PhotoSheetGeneratorForm : Form
    {
        private SheetGenerator _generator = new SheetGenerator();
        private SheetGeneratorSettings _settings;

        public PhotoSheetGeneratorForm()
        {
            // Initialized first, because the controls' events already fire while they are built.
            _settings.Initialize();
            InitializeComponent();

            foreach (string size in SheetGenerator.SheetSizesNames.Keys)
            {
                comboBoxSheetSize.Items.Add(size);
            }
            // Each of these assignments fires its control's change handler, which copies the value
            // back into the settings and renders a preview.
            comboBoxSheetSize.SelectedItem = _settings.SheetSize;
            comboBoxSheetOrientation.SelectedIndex = (int)_settings.PhotoSheetOrientation;
            comboBoxLayoutOrientation.SelectedIndex = (int)_settings.LayoutOrientation;
            RefreshLayoutList();
            RenderPreview();
        }

        public void AddToSourceImagesList(string fileName)
        {
            listBoxSourceImages.Items.Add(fileName);
            RefillFiles();
            RenderPreview();
        }

        /// <summary>
        /// Passes the whole list each time, not just the new file, so the settings mirror the list
        /// box.
        /// </summary>
        private void RefillFiles()
        {
            string[] files = new string[listBoxSourceImages.Items.Count];
            listBoxSourceImages.Items.CopyTo(files, 0);
            _settings.InitializeFiles(files);
        }

        private void RenderPreview()
        {
            // The size is set first so the preview is drawn to fit the box; the old image is
            // disposed only after the new one is in place, so the box never shows a disposed
            // image.
            _settings.PreviewSize = pictureBoxPreview.ClientSize;
            Image old = pictureBoxPreview.Image;
            pictureBoxPreview.Image = _generator.GeneratePhotoSheets(SheetGeneratorMode.Preview, _settings);
            if (old != null)
                old.Dispose();
        }

        /// <summary>
        /// Reads the layouts again and shows the current one.
        /// </summary>
        private void RefreshLayoutList()
        {
            // Reading Layouts right after clearing it has the table built afresh, which is how
            // edits to the custom layout file show up.
            SheetGenerator.Layouts = null;
            comboBoxLayout.Items.Clear();
            foreach (string name in SheetGenerator.Layouts.Keys)
            {
                comboBoxLayout.Items.Add(name);
            }
            // The layout handler returns early for this name, since it equals the current layout,
            // so the preferred sheet is not applied again.
            comboBoxLayout.SelectedItem = _settings.SheetPageLayoutName;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Multiselect = true;
                dlg.Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff|All Files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (string fileName in dlg.FileNames)
                    {
                        // Each file triggers its own refill and preview render.
                        AddToSourceImagesList(fileName);
                    }
                }
            }
        }

        private void listBoxSourceImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection leaves the settings' index as it was.
            if (listBoxSourceImages.SelectedIndex < 0)
                return;
            _settings.SelectedFileIndex = listBoxSourceImages.SelectedIndex;
            RenderPreview();
        }

        private void pictureBoxPreview_Resize(object sender, EventArgs e)
        {
            RenderPreview();
        }

        private void pictureBoxPreview_MouseClick(object sender, MouseEventArgs e)
        {
            int slot = SheetGenerator.HitTestLayout(_settings, pictureBoxPreview.ClientRectangle, e.Location);
            if (slot < 0)
                return;
            // The slot of the page shown, which is page 0 while nothing is selected.
            int count = _settings.SheetPageImageCount;
            // Rounds down to the first file of the shown page and adds the slot: with 4 per page,
            // index 5 and slot 2 give 5 / 4 * 4 + 2 = 6, and index -1 with slot 1 gives 1.
            _settings.SelectedFileIndex = Math.Max(0, _settings.SelectedFileIndex) / count * count + slot;
            // A slot beyond the last file keeps that index in the settings but clears the list
            // selection, which the list handler ignores.
            listBoxSourceImages.SelectedIndex =
                _settings.SelectedFileIndex < listBoxSourceImages.Items.Count ? _settings.SelectedFileIndex : -1;
            RenderPreview();
        }

        /// <summary>
        /// A layout applies its preferred sheet through the sheet controls. The entries without a
        /// LayoutInfo are commands, after which the current layout is shown again.
        /// </summary>
        private void comboBoxLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = (string)comboBoxLayout.SelectedItem;
            // Null comes while the list is being cleared; the equal-name check stops the loop when
            // a handler puts the current layout back.
            if (name == null || name == _settings.SheetPageLayoutName)
                return;

            if (SheetGenerator.Layouts[name] == null)
            {
                if (name == "<Edit Custom Layouts...>")
                {
                    Process.Start("notepad.exe", "\"" + SheetGenerator.CustomLayoutFileLocation() + "\"");
                    comboBoxLayout.SelectedItem = _settings.SheetPageLayoutName;
                    return;
                }
                // Any other command, such as refreshing, only reads the layouts again below.
                if (name == "<Import Custom Layouts from Solvera...>")
                    SheetGenerator.ImportSolveraLayouts();
                RefreshLayoutList();
                return;
            }

            _settings.SheetPageLayoutName = name;
            // The file array is rebuilt for the new layout, so its length can change, and a
            // selection past its end is dropped to -1.
            RefillFiles();
            if (_settings.SelectedFileIndex >= _settings.Files.Length)
                _settings.SelectedFileIndex = -1;
            // An empty preferred size keeps the chosen sheet size, while orientation is always
            // applied.
            if (_settings.LayoutInfo.PreferredSheetSize.Length > 0)
                comboBoxSheetSize.SelectedItem = _settings.LayoutInfo.PreferredSheetSize;
            comboBoxSheetOrientation.SelectedIndex = (int)_settings.LayoutInfo.PreferredOrientation;
            RenderPreview();
        }

        private void comboBoxSheetSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            _settings.SheetSize = (string)comboBoxSheetSize.SelectedItem;
            RenderPreview();
        }

        private void comboBoxSheetOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indices 0 and 1 follow the items' order, Horizontal then Vertical, and are cast
            // straight to Orientation.
            _settings.PhotoSheetOrientation = (Orientation)comboBoxSheetOrientation.SelectedIndex;
            RenderPreview();
        }

        private void comboBoxLayoutOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            _settings.LayoutOrientation = (Orientation)comboBoxLayoutOrientation.SelectedIndex;
            RenderPreview();
        }

        private void checkBoxRotatePics_CheckedChanged(object sender, EventArgs e)
        {
            _settings.RotatePics = checkBoxRotatePics.Checked;
            RenderPreview();
        }

        private void textBoxOutputFolder_TextChanged(object sender, EventArgs e)
        {
            // Only Final mode writes files, so no render is needed; the tests show sheets going
            // beside the first picture while this is empty.
            _generator.OutputPath = textBoxOutputFolder.Text;
        }

        private void buttonGenerate_Click(object sender, EventArgs e)
        {
            try
            {
                _generator.GeneratePhotoSheets(SheetGeneratorMode.Final, _settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, String.Format("Error: {0}. Sheets from that page on were not written.", ex.Message), "PhotoSheet");
            }
        }
    }
}
