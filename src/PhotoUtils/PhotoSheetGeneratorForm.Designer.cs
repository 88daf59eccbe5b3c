namespace PhotoUtils
{
    partial class PhotoSheetGeneratorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelSourceImages = new System.Windows.Forms.Label();
            this.listBoxSourceImages = new System.Windows.Forms.ListBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
            this.labelLayout = new System.Windows.Forms.Label();
            this.comboBoxLayout = new System.Windows.Forms.ComboBox();
            this.labelSheetSize = new System.Windows.Forms.Label();
            this.comboBoxSheetSize = new System.Windows.Forms.ComboBox();
            this.labelSheetOrientation = new System.Windows.Forms.Label();
            this.comboBoxSheetOrientation = new System.Windows.Forms.ComboBox();
            this.labelLayoutOrientation = new System.Windows.Forms.Label();
            this.comboBoxLayoutOrientation = new System.Windows.Forms.ComboBox();
            this.checkBoxRotatePics = new System.Windows.Forms.CheckBox();
            this.labelOutputFolder = new System.Windows.Forms.Label();
            this.textBoxOutputFolder = new System.Windows.Forms.TextBox();
            this.buttonGenerate = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // labelSourceImages
            // 
            this.labelSourceImages.Location = new System.Drawing.Point(12, 12);
            this.labelSourceImages.Name = "labelSourceImages";
            this.labelSourceImages.Size = new System.Drawing.Size(250, 15);
            this.labelSourceImages.TabIndex = 0;
            this.labelSourceImages.Text = "Pictures:";
            // 
            // listBoxSourceImages
            // 
            this.listBoxSourceImages.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.listBoxSourceImages.HorizontalScrollbar = true;
            this.listBoxSourceImages.IntegralHeight = false;
            this.listBoxSourceImages.Location = new System.Drawing.Point(12, 30);
            this.listBoxSourceImages.Name = "listBoxSourceImages";
            this.listBoxSourceImages.Size = new System.Drawing.Size(250, 488);
            this.listBoxSourceImages.TabIndex = 1;
            this.listBoxSourceImages.SelectedIndexChanged += new System.EventHandler(this.listBoxSourceImages_SelectedIndexChanged);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.buttonAdd.Location = new System.Drawing.Point(12, 525);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(90, 23);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = "Add...";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // pictureBoxPreview
            // 
            this.pictureBoxPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.pictureBoxPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxPreview.Location = new System.Drawing.Point(274, 12);
            this.pictureBoxPreview.Name = "pictureBoxPreview";
            this.pictureBoxPreview.Size = new System.Drawing.Size(414, 536);
            this.pictureBoxPreview.TabIndex = 3;
            this.pictureBoxPreview.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPreview_MouseClick);
            this.pictureBoxPreview.Resize += new System.EventHandler(this.pictureBoxPreview_Resize);
            // 
            // labelLayout
            // 
            this.labelLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.labelLayout.Location = new System.Drawing.Point(700, 12);
            this.labelLayout.Name = "labelLayout";
            this.labelLayout.Size = new System.Drawing.Size(180, 15);
            this.labelLayout.TabIndex = 4;
            this.labelLayout.Text = "Layout:";
            // 
            // comboBoxLayout
            // 
            this.comboBoxLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.comboBoxLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLayout.Location = new System.Drawing.Point(700, 30);
            this.comboBoxLayout.Name = "comboBoxLayout";
            this.comboBoxLayout.Size = new System.Drawing.Size(180, 23);
            this.comboBoxLayout.TabIndex = 5;
            this.comboBoxLayout.SelectedIndexChanged += new System.EventHandler(this.comboBoxLayout_SelectedIndexChanged);
            // 
            // labelSheetSize
            // 
            this.labelSheetSize.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.labelSheetSize.Location = new System.Drawing.Point(700, 60);
            this.labelSheetSize.Name = "labelSheetSize";
            this.labelSheetSize.Size = new System.Drawing.Size(180, 15);
            this.labelSheetSize.TabIndex = 6;
            this.labelSheetSize.Text = "Sheet size:";
            // 
            // comboBoxSheetSize
            // 
            this.comboBoxSheetSize.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.comboBoxSheetSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSheetSize.Location = new System.Drawing.Point(700, 78);
            this.comboBoxSheetSize.Name = "comboBoxSheetSize";
            this.comboBoxSheetSize.Size = new System.Drawing.Size(180, 23);
            this.comboBoxSheetSize.TabIndex = 7;
            this.comboBoxSheetSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxSheetSize_SelectedIndexChanged);
            // 
            // labelSheetOrientation
            // 
            this.labelSheetOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.labelSheetOrientation.Location = new System.Drawing.Point(700, 108);
            this.labelSheetOrientation.Name = "labelSheetOrientation";
            this.labelSheetOrientation.Size = new System.Drawing.Size(180, 15);
            this.labelSheetOrientation.TabIndex = 8;
            this.labelSheetOrientation.Text = "Sheet orientation:";
            // 
            // comboBoxSheetOrientation
            // 
            this.comboBoxSheetOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.comboBoxSheetOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSheetOrientation.Items.AddRange(new object[] {
            "Horizontal",
            "Vertical"});
            this.comboBoxSheetOrientation.Location = new System.Drawing.Point(700, 126);
            this.comboBoxSheetOrientation.Name = "comboBoxSheetOrientation";
            this.comboBoxSheetOrientation.Size = new System.Drawing.Size(180, 23);
            this.comboBoxSheetOrientation.TabIndex = 9;
            this.comboBoxSheetOrientation.SelectedIndexChanged += new System.EventHandler(this.comboBoxSheetOrientation_SelectedIndexChanged);
            // 
            // labelLayoutOrientation
            // 
            this.labelLayoutOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.labelLayoutOrientation.Location = new System.Drawing.Point(700, 156);
            this.labelLayoutOrientation.Name = "labelLayoutOrientation";
            this.labelLayoutOrientation.Size = new System.Drawing.Size(180, 15);
            this.labelLayoutOrientation.TabIndex = 10;
            this.labelLayoutOrientation.Text = "Layout orientation:";
            // 
            // comboBoxLayoutOrientation
            // 
            this.comboBoxLayoutOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.comboBoxLayoutOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLayoutOrientation.Items.AddRange(new object[] {
            "Horizontal",
            "Vertical"});
            this.comboBoxLayoutOrientation.Location = new System.Drawing.Point(700, 174);
            this.comboBoxLayoutOrientation.Name = "comboBoxLayoutOrientation";
            this.comboBoxLayoutOrientation.Size = new System.Drawing.Size(180, 23);
            this.comboBoxLayoutOrientation.TabIndex = 11;
            this.comboBoxLayoutOrientation.SelectedIndexChanged += new System.EventHandler(this.comboBoxLayoutOrientation_SelectedIndexChanged);
            // 
            // checkBoxRotatePics
            // 
            this.checkBoxRotatePics.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.checkBoxRotatePics.Checked = true;
            this.checkBoxRotatePics.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRotatePics.Location = new System.Drawing.Point(700, 206);
            this.checkBoxRotatePics.Name = "checkBoxRotatePics";
            this.checkBoxRotatePics.Size = new System.Drawing.Size(180, 19);
            this.checkBoxRotatePics.TabIndex = 12;
            this.checkBoxRotatePics.Text = "Rotate pictures";
            this.checkBoxRotatePics.CheckedChanged += new System.EventHandler(this.checkBoxRotatePics_CheckedChanged);
            // 
            // labelOutputFolder
            // 
            this.labelOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.labelOutputFolder.Location = new System.Drawing.Point(700, 236);
            this.labelOutputFolder.Name = "labelOutputFolder";
            this.labelOutputFolder.Size = new System.Drawing.Size(180, 15);
            this.labelOutputFolder.TabIndex = 13;
            this.labelOutputFolder.Text = "Output folder:";
            // 
            // textBoxOutputFolder
            // 
            this.textBoxOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.textBoxOutputFolder.Location = new System.Drawing.Point(700, 254);
            this.textBoxOutputFolder.Name = "textBoxOutputFolder";
            this.textBoxOutputFolder.Size = new System.Drawing.Size(180, 23);
            this.textBoxOutputFolder.TabIndex = 14;
            this.textBoxOutputFolder.TextChanged += new System.EventHandler(this.textBoxOutputFolder_TextChanged);
            // 
            // buttonGenerate
            // 
            this.buttonGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.buttonGenerate.Location = new System.Drawing.Point(700, 290);
            this.buttonGenerate.Name = "buttonGenerate";
            this.buttonGenerate.Size = new System.Drawing.Size(90, 23);
            this.buttonGenerate.TabIndex = 15;
            this.buttonGenerate.Text = "Generate";
            this.buttonGenerate.Click += new System.EventHandler(this.buttonGenerate_Click);
            // 
            // PhotoSheetGeneratorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(892, 560);
            this.Controls.Add(this.labelSourceImages);
            this.Controls.Add(this.listBoxSourceImages);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.pictureBoxPreview);
            this.Controls.Add(this.labelLayout);
            this.Controls.Add(this.comboBoxLayout);
            this.Controls.Add(this.labelSheetSize);
            this.Controls.Add(this.comboBoxSheetSize);
            this.Controls.Add(this.labelSheetOrientation);
            this.Controls.Add(this.comboBoxSheetOrientation);
            this.Controls.Add(this.labelLayoutOrientation);
            this.Controls.Add(this.comboBoxLayoutOrientation);
            this.Controls.Add(this.checkBoxRotatePics);
            this.Controls.Add(this.labelOutputFolder);
            this.Controls.Add(this.textBoxOutputFolder);
            this.Controls.Add(this.buttonGenerate);
            this.Name = "PhotoSheetGeneratorForm";
            this.Text = "PhotoSheet";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelSourceImages;
        private System.Windows.Forms.ListBox listBoxSourceImages;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.PictureBox pictureBoxPreview;
        private System.Windows.Forms.Label labelLayout;
        private System.Windows.Forms.ComboBox comboBoxLayout;
        private System.Windows.Forms.Label labelSheetSize;
        private System.Windows.Forms.ComboBox comboBoxSheetSize;
        private System.Windows.Forms.Label labelSheetOrientation;
        private System.Windows.Forms.ComboBox comboBoxSheetOrientation;
        private System.Windows.Forms.Label labelLayoutOrientation;
        private System.Windows.Forms.ComboBox comboBoxLayoutOrientation;
        private System.Windows.Forms.CheckBox checkBoxRotatePics;
        private System.Windows.Forms.Label labelOutputFolder;
        private System.Windows.Forms.TextBox textBoxOutputFolder;
        private System.Windows.Forms.Button buttonGenerate;
    }
}
