/*
 * Converts images and files to Base64 text and back through Base64Transformation. Both directions
 * set CompresionType.DeflateStream, so a string made here decodes only with the same setting. The
 * path-based ImageToBase64 loads the picture through GetImageFromFile, which shrinks it only when
 * it is larger than the requested size. It then saves the image as BMP before encoding.
 * Base64ToImage reverses this by decoding the ASCII bytes of the string and reading an Image from
 * the resulting stream.
 */
using System;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TORRITIX
{
    public class ImageHelper
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);

        public static Image Base64ToImage(string imagecode)
        {
            Base64Transformation b64 = new Base64Transformation();
            b64.CompresionType = CompresionType.DeflateStream;
            b64.SetSource(System.Text.ASCIIEncoding.ASCII.GetBytes(imagecode));

            b64.DeCode();
            return Image.FromStream(b64.GetStream());
        }

        /// <summary>
        /// A width or height of 0 means the image's own size on that axis. For an 800x600 file with
        /// width 200 and height 0, height becomes 600, and since 800 &gt; 200 the result is a
        /// 200x600 thumbnail. Both values are passed as given, so the aspect ratio is not kept.
        /// </summary>
        public static Image GetImageFromFile(string filepath, int width, int height)
        {
            Image img = Image.FromFile(filepath);
            if (width == 0) width = img.Width;
            if (height == 0) height = img.Height;

            Image returnimage;
            if(img.Width > width || img.Height > height)
            {
                returnimage= img.GetThumbnailImage(width, height, null, IntPtr.Zero);
                // The thumbnail is a separate Image, so the loaded one is released here. In the
                // other branch the loaded image itself is returned, and the caller owns it either
                // way.
                img.Dispose();
            } else
            {
                returnimage = img;
            }
            return returnimage;
        }

        public static string ImageToBase64(string filepath, int width, int height)
        {
            using (Image img = GetImageFromFile(filepath, width, height))
            {
                return ImageToBase64(img);
            }
        }

        public static string ImageToBase64(Image img)
        {
            Base64Transformation b64 = new Base64Transformation();
            b64.CompresionType = CompresionType.DeflateStream;

            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            // BMP is written so the encoded bytes hold uncompressed pixels, whatever the source
            // file format was.
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);


            b64.SetSource(ms);
            b64.Code();
            return b64.GetString();
        }

        public static string BinToBase64(string filepath)
        {
            Base64Transformation b64 = new Base64Transformation();
            b64.CompresionType = CompresionType.DeflateStream;
            b64.SetSource(filepath);

            b64.Code();
            return b64.GetString();
        }
    }
}
