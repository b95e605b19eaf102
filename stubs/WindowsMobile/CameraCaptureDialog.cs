// Stand-in for the phone's camera (Microsoft.WindowsMobile.Forms.CameraCaptureDialog): a file dialog picks the picture the camera sees, and it is saved as the JPEG still the camera would take.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
    public enum CameraCaptureMode
    {
        Still,
        VideoOnly,
        VideoWithAudio
    }

    public enum CameraCaptureStillQuality
    {
        Default,
        Low,
        Normal,
        High
    }

    public class CameraCaptureDialog : Component
    {
        public string InitialDirectory = string.Empty;
        public string DefaultFileName = string.Empty;
        public string Title = string.Empty;
        public string FileName = string.Empty;
        public CameraCaptureMode Mode;
        public CameraCaptureStillQuality StillQuality;
        public Size Resolution = new Size(640, 480);

        /// <summary>
        /// On OK the picture is drawn into a frame of Resolution and written, as JPEG, over
        /// InitialDirectory + DefaultFileName.
        /// </summary>
        public DialogResult ShowDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Title;
                dialog.Filter = "Pictures (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files (*.*)|*.*";
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return DialogResult.Cancel;
                }
                string path = InitialDirectory + DefaultFileName;
                using (Image seen = Image.FromFile(dialog.FileName))
                using (Bitmap still = new Bitmap(Resolution.Width, Resolution.Height))
                {
                    // A phone held upright sees a tall page turned a quarter left in its wide frame.
                    if ((seen.Height > seen.Width) != (still.Height > still.Width))
                    {
                        seen.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    }
                    using (Graphics g = Graphics.FromImage(still))
                    {
                        g.DrawImage(seen, new Rectangle(0, 0, still.Width, still.Height));
                    }
                    still.Save(path, ImageFormat.Jpeg);
                }
                FileName = path;
                return DialogResult.OK;
            }
        }
    }
}
