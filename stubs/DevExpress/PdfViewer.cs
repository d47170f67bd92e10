// Stand-in for DevExpress.XtraPdfViewer (not served by any registry): shows a PDF's pages, one below
// the other in a scrolling panel, as the PNG images that Debian's pdftoppm makes of them.
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraPdfViewer
{
    public class PdfViewer : FlowLayoutPanel
    {
        public PdfViewer()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
        }

        /// <summary>Shows the pages of the whole stream, read from its start.</summary>
        public void LoadDocument(Stream stream)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string pdf = Path.Combine(folder, "document.pdf");
            stream.Position = 0;
            using (FileStream file = File.Create(pdf))
                stream.CopyTo(file);
            using (Process process = Process.Start(new ProcessStartInfo("pdftoppm", $"-png -r 80 \"{pdf}\" \"{Path.Combine(folder, "page")}\"") { UseShellExecute = false }))
                process.WaitForExit();
            // pdftoppm pads the page numbers to one width, so the names sort in page order.
            foreach (string png in Directory.GetFiles(folder, "page*.png").OrderBy(name => name))
                using (Image image = Image.FromFile(png))
                    Controls.Add(new PictureBox { Image = new Bitmap(image), SizeMode = PictureBoxSizeMode.AutoSize, BorderStyle = BorderStyle.FixedSingle });
            Directory.Delete(folder, true);
        }
    }
}
