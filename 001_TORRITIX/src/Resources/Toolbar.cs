/*
 * Every toolbar image comes from one getter that draws a 16x16 bitmap with a gray outline. Each
 * property read builds a new Bitmap, so two reads never share an Image.
 */
using System.Drawing;

namespace TORRITIX.Resources
{
    /// <summary>
    /// Toolbar images. The art is missing, so each one is a blank 16x16 placeholder, framed so
    /// that the button can be seen.
    /// </summary>
    public static class Toolbar
    {
        private static Image Blank
        {
            get
            {
                Bitmap bitmap = new Bitmap(16, 16);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // With a one-pixel pen, a 15x15 rectangle at 0,0 covers pixels 0 through 15,
                    // so the outline runs along the bitmap's outer edge.
                    graphics.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
                }
                return bitmap;
            }
        }

        /// <summary>
        /// All twenty properties return the same picture, so buttons are told apart only by their
        /// text.
        /// </summary>
        public static Image _new => Blank;
        public static Image property => Blank;
        public static Image delete => Blank;
        public static Image refresh => Blank;
        public static Image resize => Blank;
        public static Image exceldoc => Blank;
        public static Image collapse => Blank;
        public static Image expand => Blank;
        public static Image document_pdf => Blank;
        public static Image printer => Blank;
        public static Image error => Blank;
        public static Image exclamation => Blank;
        public static Image information => Blank;
        public static Image node_insert => Blank;
        public static Image node_insert_child => Blank;
        public static Image node_design => Blank;
        public static Image node_delete => Blank;
        public static Image image => Blank;
        public static Image arrow_up => Blank;
        public static Image arrow_down => Blank;
    }
}
