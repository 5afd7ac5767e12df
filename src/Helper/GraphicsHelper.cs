/*
 * Converts images between GDI+ bitmaps, JPEG bytes and WPF bitmap sources, builds WPF brushes from
 * color strings, and stretches bitmaps to a fixed size.
 */
using CefSharp;
using PWResources.Downloads;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ElbeVex.Helper
{
    internal class GraphicsHelper
    {
        public static byte[] BitmapToByteArray(Bitmap imageIn)
        {
            MemoryStream ms = new MemoryStream();
            // JPEG has no alpha channel, so any transparency is lost in the stored bytes.
            imageIn.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            return ms.ToArray();
        }


        public static Bitmap ByteArrayToBitmap(byte[] byteArrayIn)
        {
            // The stream is left open because GDI+ needs it for the whole lifetime of an Image
            // created from a stream.
            MemoryStream ms = new MemoryStream(byteArrayIn);
            Bitmap returnImage = (Bitmap)System.Drawing.Image.FromStream(ms);
            return returnImage;
        }

        public static BitmapImage BitmapToWPFBitmap(Bitmap bitmap)
        {
            var memory = new MemoryStream();
            bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // The PNG bytes are copied into a fresh stream, which becomes the BitmapImage's
            // source.
            bitmapImage.StreamSource = new MemoryStream(memory.ToArray());
            bitmapImage.EndInit();

            return bitmapImage;
        }

        public static System.Windows.Media.Brush HexToBrush(string hex)
        {
            var bc = new System.Windows.Media.BrushConverter();
            // Accepts strings such as "#FF336699" or a named color like "Red".
            return (System.Windows.Media.Brush)bc.ConvertFromString(hex);
        }

        private static Bitmap ResizeMe(System.Drawing.Image srcImg, double dblWidth, double dblHeight)
        {
            //Create a new bitmap with the required sizes
            Bitmap bmp = new Bitmap((int)dblWidth, (int)dblHeight);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode =
                    System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

                //Draw the image (srcImage) as a new rectangle (0,0 - dblWidth x dblHeight)
                g.DrawImage(srcImg, new Rectangle(0, 0, (int)dblWidth, (int)dblHeight));
            }

            //Return and accept the result
            return bmp;
        }

        /// <summary>
        /// Returns a new bitmap and does not dispose the input. Smaller sources are enlarged,
        /// because ResizeMe stretches to the exact size and truncates fractional sizes, so 250.9
        /// becomes 250.
        /// </summary>
        public static Bitmap ShrinkBitmap(Bitmap bmp, double w, double h)
        {
            bmp = ResizeMe(bmp, w, h);

            return bmp;
        }

    }
}
