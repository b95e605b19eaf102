/*
 * Describes one scanned page by the path of its full image, derives the thumbnail path from it,
 * and deletes every file belonging to the page.
 */
namespace PDF_Scanner
{
    public class PageFile
    {
        private Orientation _orientation;
        private string _NameBig;
        private string _NameSmall;

        public Orientation orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public string NameBig
        {
            get { return _NameBig; }
        }

        public string NameSmall
        {
            get { return _NameSmall; }
        }

        /// <summary>
        /// The path needs at least 4 characters or Insert throws; "page1.jpg" gives "page1s.jpg".
        /// </summary>
        public PageFile(string filename)
        {
            _NameBig = filename;
            // The thumbnail sits beside the full image with an "s" before the extension
            _NameSmall = NameBig.Insert(NameBig.Length - 4, "s");
            orientation = Orientation.Portrait;
        }

        public System.Drawing.Size getSize()
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(NameBig);
            System.Drawing.Size size = new System.Drawing.Size(bitmap.Size.Width, bitmap.Size.Height);
            bitmap.Dispose();
            return size;
        }

        /// <summary>
        /// Deletes the full image, the thumbnail and the path with "b" appended. Any exception is
        /// swallowed, and one on an earlier delete skips the later ones.
        /// </summary>
        public void DeleteFiles()
        {
            try
            {
                System.IO.File.Delete(NameBig);
                System.IO.File.Delete(NameSmall);
                System.IO.File.Delete(NameBig + "b");
            }
            catch
            {
            }
        }
    }
}
