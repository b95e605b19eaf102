/*
 * Draws an image button: zoom1 normally and zoom1_over while the mouse is held down, scaled by
 * MainForm.dpiFactor. Pressing and releasing draw straight onto the control through
 * CreateGraphics, while OnPaint draws the normal image.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PDF_Scanner.Controls
{
    public class myButton : Control
    {
        private IContainer components;
        private Rectangle rectangle1;
        private ImageAttributes transparentWhite;

        public myButton()
        {
            InitializeComponent();
            BackColor = MainForm.backColor;
            // Width comes from zoom1 and height from zoom1_over, each multiplied by dpiFactor;
            // with factor 2, a 32-pixel-wide zoom1 gives a 64-pixel-wide control.
            rectangle1 = new Rectangle(0, 0,
                PDF_Scanner.Properties.Resources.zoom1.Width * MainForm.dpiFactor,
                PDF_Scanner.Properties.Resources.zoom1_over.Height * MainForm.dpiFactor);
            Size = new Size(rectangle1.Width, rectangle1.Height);
            transparentWhite = new ImageAttributes();
            // Only pixels that are exactly black are drawn transparent.
            transparentWhite.SetColorKey(Color.Black, Color.Black);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        /// <summary>
        /// Changes only where later draws go; the control's Size and the screen stay as they are
        /// until the next draw.
        /// </summary>
        public void SetRectangle(Rectangle r)
        {
            rectangle1 = r;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            DrawButton(pe.Graphics, PDF_Scanner.Properties.Resources.zoom1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            using (Graphics graphics = CreateGraphics())
            {
                DrawButton(graphics, PDF_Scanner.Properties.Resources.zoom1_over);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            using (Graphics graphics = CreateGraphics())
            {
                DrawButton(graphics, PDF_Scanner.Properties.Resources.zoom1);
            }
        }

        private void DrawButton(Graphics graphics, Image image)
        {
            graphics.DrawImage(image, rectangle1, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, transparentWhite);
        }

        /// <summary>
        /// Left empty, so no background is painted and only DrawButton draws on the control.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
