/*
 * Window whose only content is a PdfViewer filling the client area; assigning InputStream loads
 * that stream into the viewer, and the property has no getter, so the stream cannot be read back.
 */
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraPdfViewer;

namespace TORRITIX.GenericReport
{
    /// <summary>
    /// Shows the pages of a PDF document given as a stream.
    /// </summary>
    public class PdfViewerForm : XtraForm
    {
        private PdfViewer pdfViewer = new PdfViewer();

        public PdfViewerForm()
        {
            this.Text = "PDF";
            this.Size = new System.Drawing.Size(760, 900);
            this.pdfViewer.Dock = DockStyle.Fill;
            this.Controls.Add(this.pdfViewer);
        }

        public Stream InputStream
        {
            set
            {
                this.pdfViewer.LoadDocument(value);
            }
        }
    }
}
