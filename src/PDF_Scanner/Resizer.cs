using System;
using System.Drawing;

namespace PDF_Scanner
{
    public static class Resizer
    {
        /// <summary>
        /// Scales the bitmap so that its longer side is size pixels, keeping the aspect ratio.
        /// Example: 1280x960 at 320 gives 320x240.
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap bitmap, int size)
        {
            int longer = Math.Max(bitmap.Width, bitmap.Height);
            int width = Math.Max(1, bitmap.Width * size / longer);
            int height = Math.Max(1, bitmap.Height * size / longer);
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(bitmap, new Rectangle(0, 0, width, height), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
