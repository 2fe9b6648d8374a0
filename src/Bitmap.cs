/*
 * Draws into an in-memory GDI+ bitmap and saves it as an image file. The constructor creates the
 * bitmap and sets the inherited Graphics to draw on it. Drawing done through the GDIGraphics base
 * therefore lands in the bitmap until Close writes it to the file name given at construction.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;


namespace DRAVOLIA.Vision.Vissig
{
    class Bitmap : GDIGraphics
    {
        private string fileName_;

        private System.Drawing.Bitmap bitmap_;

        public Bitmap(string fileName, int width, int height)
        {
            fileName_ = fileName;

            bitmap_ = new System.Drawing.Bitmap(width, height);

            Graphics = System.Drawing.Graphics.FromImage(bitmap_);
        }

        #region Public methods

        public bool Close()
        {
            ImageFormat imageFormat;

            // Takes the text after the last dot and lowercases it, so "Plan.PNG" gives "png"; with
            // no dot, LastIndexOf returns -1 and the whole name is compared.
            string extension = fileName_.Substring(fileName_.LastIndexOf(".") + 1).ToLower();

            switch (extension)
            {
                case "bmp":
                    imageFormat = ImageFormat.Bmp;
                    break;
                case "gif":
                    imageFormat = ImageFormat.Gif;
                    break;
                case "jpg":
                    imageFormat = ImageFormat.Jpeg;
                    break;
                case "png":
                    imageFormat =ImageFormat.Png;
                    break;
                case "tif":
                    imageFormat = ImageFormat.Tiff;
                    break;
                // Any other extension, such as "jpeg" or "tiff", returns false without writing
                // anything.
                default:
                    return false;
            }


            try
            {
                bitmap_.Save(fileName_, imageFormat);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
