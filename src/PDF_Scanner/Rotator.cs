using System.Drawing;

namespace PDF_Scanner
{
    public static class Rotator
    {
        /// <summary>
        /// Returns a new bitmap turned clockwise by angle degrees, 90 or 270. Other angles give
        /// an unturned copy.
        /// </summary>
        public static Bitmap RotateImage(int angle, Bitmap bitmap)
        {
            Bitmap result = new Bitmap(bitmap);
            switch (angle)
            {
                case 90:
                    result.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
                case 270:
                    result.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }
            return result;
        }
    }
}
