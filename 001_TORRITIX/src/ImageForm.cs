/*
 * Lets the user view and replace one record's picture. The caller sets ImageWidth, ImageHeight and
 * OkAction, then calls InitializeControls with the current image and row id. Picking a file puts a
 * scaled copy in the picture box, and OK sends whatever the box holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace TORRITIX
{
    /// <summary>
    /// Shows a record's picture and lets the user pick an image file, scaled down to
    /// ImageWidth x ImageHeight by ImageHelper. OK hands the picture and the row id to OkAction.
    /// </summary>
    public class ImageForm : XtraForm
    {
        private int imageWidth;
        private int imageHeight;
        private long rowId;
        private Action<Image, long> okAction;

        public ImageForm()
        {
            InitializeComponent();
        }

        public int ImageWidth
        {
            get { return imageWidth; }
            set { imageWidth = value; }
        }

        public int ImageHeight
        {
            get { return imageHeight; }
            set { imageHeight = value; }
        }

        public Action<Image, long> OkAction
        {
            get { return okAction; }
            set { okAction = value; }
        }

        public void InitializeControls(Image img, long rowid, string code, string name)
        {
            rowId = rowid;
            pictureBox1.Image = img;
            // Trim removes the joining space when one part is empty: code "" and name "Bolt" give
            // "Bolt", not " Bolt".
            labelName.Text = string.Format("{0} {1}", code, name).Trim();
        }

        private void SetImageFile(string filepath)
        {
            // The sizes are read when the file is picked, so they must be set before the user can
            // click the file button.
            pictureBox1.Image = ImageHelper.GetImageFromFile(filepath, imageWidth, imageHeight);
        }

        private void buttonFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Obrazy (*.png;*.jpg;*.jpeg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                SetImageFile(dialog.FileName);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Without a picture there is nothing to store.
            if (pictureBox1.Image != null && okAction != null)
            {
                // The box is seeded by InitializeControls, so an unchanged original image is sent
                // back too; the 160x160 box with CenterImage may crop the view, but the whole
                // image is passed.
                okAction(pictureBox1.Image, rowId);
            }
            // Reached in every case, so OK with no picture behaves like Cancel.
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.labelName = new DevExpress.XtraEditors.LabelControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonFile = new DevExpress.XtraEditors.SimpleButton();
            this.buttonOK = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(12, 12);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(260, 13);
            this.labelName.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Location = new System.Drawing.Point(12, 34);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(160, 160);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 1;
            // 
            // buttonFile
            // 
            this.buttonFile.Location = new System.Drawing.Point(186, 34);
            this.buttonFile.Name = "buttonFile";
            this.buttonFile.Size = new System.Drawing.Size(90, 25);
            this.buttonFile.TabIndex = 2;
            this.buttonFile.Text = "Wybierz plik...";
            this.buttonFile.Click += new System.EventHandler(this.buttonFile_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(186, 138);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 25);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(186, 169);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 25);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Anuluj";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ImageForm
            // 
            this.ClientSize = new System.Drawing.Size(288, 206);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonFile);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageForm";
            this.Text = "Obraz";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.LabelControl labelName;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DevExpress.XtraEditors.SimpleButton buttonFile;
        private DevExpress.XtraEditors.SimpleButton buttonOK;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
    }
}
