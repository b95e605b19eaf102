/*
 * A user control that shows one scanned page as a framed thumbnail inside a SmoothListbox, with a
 * context menu to move, delete, rotate, zoom, darken, lighten or reset the page. PaintMe sizes the
 * picture box to the page's orientation, puts a white placeholder in place and starts a
 * low-priority thread. That thread, DoHardWork, waits for the shared MainForm.threadsRunning slot,
 * rewrites the large and small JPEG files when needed, draws the frame and the overlay buttons,
 * and hands the bitmap to setImage on the UI thread through Invoke. The painting flag blocks most
 * actions while a thread runs, and forceRepaint makes setImage start a fresh paint after a resize
 * in mid-paint.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.IO;
using Draridex.Mobile.Info;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using static PDF_Scanner.Localization.Strings;
using System.Threading;
using System.Reflection;
using PDF_Scanner.Localization;
using Microsoft.WindowsMobile.PocketOutlook;
using Draridex.Mobile.Threading;
using PDF_Scanner.AlphaBlending;
using PDF_Scanner.Properties;

namespace PDF_Scanner
{
    public class Page : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox PicBox;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem menuItemMoveLeft;
        private System.Windows.Forms.MenuItem menuItemMoveRight;
        private System.Windows.Forms.MenuItem menuItemDelete;
        private System.Windows.Forms.MenuItem menuItemRotate;
        private System.Windows.Forms.MenuItem menuItemZoomIn;
        private System.Windows.Forms.MenuItem menuItemDarken;
        private System.Windows.Forms.MenuItem menuItemLighten;
        private System.Windows.Forms.MenuItem menuItemRestore;
        private System.Windows.Forms.Label labelLoading;

        /// <summary>
        /// Supplies the large file path (NameBig), the thumbnail path (NameSmall) and the
        /// orientation that every paint reads and rewrites.
        /// </summary>
        private PageFile _pageFile;
        /// <summary>
        /// Hit areas of the overlay buttons in picture coordinates; they stay empty until the first
        /// paint finishes, so clicks before then match nothing.
        /// </summary>
        private Rectangle btnDelete;
        private Rectangle btnZoom;
        /// <summary>
        /// False until a paint has fully succeeded; while false, the next paint runs the first-load
        /// processing on the large file again.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Set by the Rotate menu item and cleared by the worker once it has rotated the files.
        /// </summary>
        private bool rotateMe;
        /// <summary>
        /// True from PaintMe until setImage accepts a bitmap; menu actions and button clicks check
        /// it.
        /// </summary>
        private bool painting;
        private bool forceRepaint;
        /// <summary>
        /// A pending brightness step of -1, 0 or 1, set by the menu; the worker scales it to a
        /// pixel offset and resets it to 0.
        /// </summary>
        private int brightness;
        /// <summary>
        /// Lets the worker thread run setImage on the UI thread through Invoke.
        /// </summary>
        public AddImage myDelegate;

        /// <summary>
        /// The first paint starts right away, so newPageFile must not be null, because PaintMe
        /// reads its orientation.
        /// </summary>
        public Page(Size size, PageFile newPageFile)
        {
            
            InitializeComponent();
            myDelegate = new AddImage(this.setImage);
            
            this.BackColor = MainForm.backColor;
            this.pageFile = newPageFile;
            this.Size = size;
            this.PaintMe(true);

            OnLocalize();

        }

        public delegate void AddImage(Bitmap bitmap);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces the designer texts with localized ones; the items named MoveLeft and MoveRight
        /// get the MoveUp and MoveDown strings.
        /// </summary>
        public void OnLocalize()
        {
            this.menuItemDelete.Text = Language.GetString("Delete");
            this.menuItemMoveLeft.Text = Language.GetString("MoveUp");
            this.menuItemMoveRight.Text = Language.GetString("MoveDown");
            this.menuItemRotate.Text = Language.GetString("Rotate");
            this.menuItemZoomIn.Text = Language.GetString("ZoomIn");
            this.menuItemDarken.Text = Language.GetString("Darken");
            this.menuItemLighten.Text = Language.GetString("Lighten");
            this.menuItemRestore.Text = Language.GetString("Reset");
        }

        private void InitializeComponent()
        {
            this.PicBox = new System.Windows.Forms.PictureBox();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemMoveLeft = new System.Windows.Forms.MenuItem();
            this.menuItemMoveRight = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItemRotate = new System.Windows.Forms.MenuItem();
            this.menuItemZoomIn = new System.Windows.Forms.MenuItem();
            this.menuItemDarken = new System.Windows.Forms.MenuItem();
            this.menuItemLighten = new System.Windows.Forms.MenuItem();
            this.menuItemRestore = new System.Windows.Forms.MenuItem();
            this.labelLoading = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // PicBox
            // 
            this.PicBox.ContextMenu = this.contextMenu;
            this.PicBox.Location = new System.Drawing.Point(23, 0);
            this.PicBox.Name = "PicBox";
            this.PicBox.Size = new System.Drawing.Size(162, 194);
            this.PicBox.Click += new System.EventHandler(this.PicBox_Click);
            this.PicBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PicBox_MouseDown);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.Add(this.menuItemMoveLeft);
            this.contextMenu.MenuItems.Add(this.menuItemMoveRight);
            this.contextMenu.MenuItems.Add(this.menuItemDelete);
            this.contextMenu.MenuItems.Add(this.menuItemRotate);
            this.contextMenu.MenuItems.Add(this.menuItemZoomIn);
            this.contextMenu.MenuItems.Add(this.menuItemDarken);
            this.contextMenu.MenuItems.Add(this.menuItemLighten);
            this.contextMenu.MenuItems.Add(this.menuItemRestore);
            // 
            // menuItemMoveLeft
            // 
            this.menuItemMoveLeft.Text = "Move up";
            this.menuItemMoveLeft.Click += new System.EventHandler(this.menuItemMoveLeft_Click);
            // 
            // menuItemMoveRight
            // 
            this.menuItemMoveRight.Text = "Move down";
            this.menuItemMoveRight.Click += new System.EventHandler(this.menuItemMoveRight_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Text = "Delete";
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemRotate
            // 
            this.menuItemRotate.Text = "Rotate";
            this.menuItemRotate.Click += new System.EventHandler(this.menuItemRotate_Click);
            // 
            // menuItemZoomIn
            // 
            this.menuItemZoomIn.Text = "Zoom In";
            this.menuItemZoomIn.Click += new System.EventHandler(this.menuItemZoomIn_Click);
            // 
            // menuItemDarken
            // 
            this.menuItemDarken.Text = "Darken";
            this.menuItemDarken.Click += new System.EventHandler(this.menuItemDarken_Click);
            // 
            // menuItemLighten
            // 
            this.menuItemLighten.Text = "Lighten";
            this.menuItemLighten.Click += new System.EventHandler(this.menuItemLighten_Click);
            // 
            // menuItemRestore
            // 
            this.menuItemRestore.Text = "Restore";
            this.menuItemRestore.Click += new System.EventHandler(this.menuItemRestore_Click);
            // 
            // labelLoading
            // 
            this.labelLoading.BackColor = System.Drawing.Color.White;
            this.labelLoading.Location = new System.Drawing.Point(36, 99);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Size = new System.Drawing.Size(136, 16);
            this.labelLoading.Text = "Loading...";
            this.labelLoading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Page
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Silver;
            this.Controls.Add(this.labelLoading);
            this.Controls.Add(this.PicBox);
            this.Name = "Page";
            this.Size = new System.Drawing.Size(214, 332);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Assumes the page sits in a panel inside a SmoothListbox, and gives null otherwise; the
        /// setter ignores its value.
        /// </summary>
        private SmoothListbox mySmoothListbox
        {
            get
            {
                return this.Parent.Parent as SmoothListbox;
            }

            set
            {
            }

        }

        public PageFile pageFile
        {
            get
            {
                return (this._pageFile);
            }

            set
            {
                this._pageFile = value;
            }

        }

        public Image image
        {
            get
            {
                return (this.PicBox.Image);
            }

            set
            {
                this.PicBox.Image = value;
            }

        }

        private void InitializeIImages()
        {
        }

        /// <summary>
        /// Runs on the UI thread; it sets painting at once, so that menu actions stay blocked until
        /// setImage clears it.
        /// </summary>
        private void PaintMe(bool withLoadingTag)
        {

            painting = true;
            this.labelLoading.Left = (this.Width - labelLoading.Width) / 2;
            this.labelLoading.Top = (this.Height - labelLoading.Height) / 2;

            if (this.pageFile.orientation == Orientation.Portrait)
            {
                
                // A portrait control taller than about 4:3 is sized from its width; for example,
                // 200x400 with dpiFactor 1 gives a 196x265 picture. Otherwise the height drives
                // the size: 300x300 gives 225x299.
                if ((double)this.Size.Height / this.Size.Width > 1.3)
                {
                    // Portrait with wide blank borders
                    this.PicBox.Size = new Size(this.Size.Width - 4 * MainForm.dpiFactor, (int)(this.Size.Width * 1.33 - 1));
                }
                else
                {
                    // Portrait normal
                    this.PicBox.Size = new Size((int)(this.Size.Height / 1.33), this.Size.Height - 1);
                }
            }
            else
            {

                // A landscape control wider than 4:3 is sized from its height; for example,
                // 400x200 with dpiFactor 1 gives 265x196. Otherwise the width drives the size:
                // 300x300 gives 299x224.
                if ((double)this.Size.Height / this.Size.Width < (0.75))
                {
                    // Landscape with big blank borders
                    this.PicBox.Size = new Size((int)(this.Size.Height * 1.33 - 1), this.Size.Height - 4 * MainForm.dpiFactor);
                }
                else
                {
                    // Landscape normal
                    this.PicBox.Size = new Size(this.Size.Width - MainForm.dpiFactor, (int)(this.Size.Width / 1.33 - MainForm.dpiFactor));
                }
            }

            // Centres the picture box, leaving equal blank margins of the control's BackColor on
            // both sides.
            this.PicBox.Top = (this.Size.Height - this.PicBox.Height) / 2;
            this.PicBox.Left = (this.Size.Width - this.PicBox.Width) / 2;

            Image previous = this.image;
            this.image = new Bitmap(this.PicBox.Width, this.PicBox.Height);
            // While a thread still paints (forceRepaint), it may read the old picture, which is
            // then left to the collector.
            if (previous != null && !forceRepaint) previous.Dispose();

            // Fills the new bitmap with white, so the centred "Loading..." label shows on a blank
            // page.
            if (withLoadingTag)
            {
                labelLoading.Visible = true;
                Graphics graphics = Graphics.FromImage(this.image);
                graphics.FillRegion(new SolidBrush(Color.White), new Region(new Rectangle(0, 0, this.image.Width, this.image.Height)));
                graphics.Dispose();
            }

            // During a forced repaint no second thread is started; the running thread finishes,
            // and setImage then clears forceRepaint and calls PaintMe again.
            if (forceRepaint)
                return;
            // Lowest priority, so that thumbnail work yields to the UI thread.
            Thread newThread = new Thread(new ThreadStart(DoHardWork));
            newThread.Priority = ThreadPriority.Lowest;

            this.labelLoading.Left = (this.Width - labelLoading.Width) / 2;
            this.labelLoading.Top = (this.Height - labelLoading.Height) / 2;
            newThread.Start();
        }

        private void DoHardWork()
        {
            try
            {
                // Thumbnail building is serialized through the shared MainForm.threadsRunning
                // counter, which is checked and taken in one atomic step.
                while (Interlocked.CompareExchange(ref MainForm.threadsRunning, 1, 0) != 0)
                {
                    // Polls every 50 ms until the counter goes from 0 to 1, so only one page
                    // thread builds images at a time.
                    Thread.Sleep(50);
                }
                Bitmap tn;

                if (!this.initialized)
                {
                    // Load fresh file
                    Bitmap originalFile = new Bitmap(this.pageFile.NameBig);
                    // Anything larger than 1280 on either side is rescaled to a fixed 1280x960, or
                    // 960x1280 when taller than wide, and written back over the large file.
                    if ((originalFile.Height > 1280) || (originalFile.Width > 1280))
                    {
                        // The fixed target size changes the aspect ratio; for example, 2592x1944
                        // becomes 1280x960, and 1944x2592 becomes 960x1280.
                        Bitmap buffer = originalFile.Height > originalFile.Width ? new Bitmap(960, 1280) : new Bitmap(1280, 960);
                        Graphics gbuffer = Graphics.FromImage(buffer);
                        gbuffer.DrawImage(originalFile,
                            new Rectangle(0, 0, buffer.Width, buffer.Height),
                            new Rectangle(0, 0, originalFile.Width, originalFile.Height),
                            GraphicsUnit.Pixel);
                        gbuffer.Dispose();
                        // A Bitmap opened from a path keeps the file locked, so the original is
                        // disposed before the same path is saved over.
                        originalFile.Dispose();
                        buffer.Save(this.pageFile.NameBig, ImageFormat.Jpeg);
                        originalFile = buffer;
                    }

                    // Wider-than-tall pictures are turned 90 degrees and saved, so the large file
                    // is always stored portrait after the first load.
                    if ((originalFile.Width > (originalFile.Height)))
                    {
                        Bitmap newTN = Rotator.RotateImage(90, originalFile);
                        originalFile.Dispose();
                        newTN.Save(this.pageFile.NameBig, ImageFormat.Jpeg);
                        originalFile = newTN;
                    }
                    
                    // The thumbnail is always 240x320, whatever the source's exact proportions.
                    tn = new Bitmap(240, 320); 
                    Graphics gtn = Graphics.FromImage(tn);
                    gtn.DrawImage(originalFile,
                        new Rectangle(0, 0, 240, 320),
                        new Rectangle(0, 0, originalFile.Width, originalFile.Height),
                        GraphicsUnit.Pixel);

                    gtn.Dispose();

                    originalFile.Dispose();
                
                    // Later paints with no pending change read this file back instead of redoing
                    // the work.
                    tn.Save(this.pageFile.NameSmall, ImageFormat.Jpeg);
                }
                else
                {
                    if (this.rotateMe)
                    {
                        // Do rotate onto the big one
                        Bitmap originalFile = new Bitmap(this.pageFile.NameBig);
                        // Each Rotate click turns the large file once by 270 degrees and rebuilds
                        // the thumbnail from it; the orientation flag itself was already toggled
                        // by the menu handler.
                        Bitmap newTN = Rotator.RotateImage(270, originalFile);
                        originalFile.Dispose();
                        newTN.Save(this.pageFile.NameBig, ImageFormat.Jpeg);
                        originalFile = newTN;

                        // Then do the thumbnail
                        tn = Resizer.ResizeBitmap(originalFile, 320);
                        originalFile.Dispose();
                        tn.Save(this.pageFile.NameSmall, ImageFormat.Jpeg);

                        this.rotateMe = false;
                    }
                    else
                    {
                        // Any nonzero step means Darken or Lighten is pending.
                        if ((brightness > 0) || (brightness < 0))
                        {                           
                            // One step shifts every channel by 20; for example, Lighten turns 250
                            // into 270, which Clamp limits to 255, and Darken turns 10 into -10,
                            // which becomes 0.
                            brightness *= 20;
                            try
                            {
                                // Loaded from memory, so the file is free to be saved over below.
                                Bitmap originalFile = new Bitmap(new MemoryStream(File.ReadAllBytes(pageFile.NameBig)));
                                // Format24bppRgb gives 3 bytes per pixel, and each row starts at Y
                                // times Stride because rows may be padded. The channel names do
                                // not matter here, since each byte gets the same offset and is
                                // written back to its own place.
                                BitmapData imageData = originalFile.LockBits(new Rectangle(0, 0, originalFile.Width, originalFile.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                                unsafe
                                {
                                    byte* bytes = (byte*)imageData.Scan0.ToPointer();
                                    int blue, green, red;
                                    for (int Y = 0; Y < imageData.Height; Y++)
                                    {
                                        byte* bytesY = bytes + (Y * imageData.Stride);
                                        for (int X = 0; X < imageData.Width; X++)
                                        {
                                            byte* byteX = bytesY + X * 3;
                                            red = *(byteX + 0);
                                            green = *(byteX + 1);
                                            blue = *(byteX + 2);
                                            

                                            blue = blue + brightness;
                                            green = green + brightness;
                                            red = red + brightness;

                                            *(byteX + 0) = Clamp(red, 255, 0);
                                            *(byteX + 1) = Clamp(green, 255, 0);
                                            *(byteX + 2) = Clamp(blue, 255, 0);
                                        }
                                    }
                                }
                                
                                // The bits must be unlocked before the bitmap can be saved or
                                // resized.
                                originalFile.UnlockBits(imageData);
                                originalFile.Save(pageFile.NameBig, ImageFormat.Jpeg);
                                tn = Resizer.ResizeBitmap(originalFile, 320);
                                originalFile.Dispose();
                                tn.Save(pageFile.NameSmall, ImageFormat.Jpeg);
                                // Reset after success so that later paints do not apply the step
                                // again.
                                this.brightness = 0;
                            }
                            catch (Exception e)
                            {
                                // Reset even on failure, then rethrown to the outer catch, which
                                // passes null to setImage.
                                this.brightness = 0;
                                throw e;
                            }
                        }
                        else
                        {
                            // No pending change, so the saved thumbnail is reused as it is.
                            tn = new Bitmap(this.pageFile.NameSmall);
                        }
                    }
                }

                Bitmap tnFormat = new Bitmap(this.image.Size.Width, this.image.Size.Height);
                Graphics g = Graphics.FromImage(tnFormat);
                Color pageBorder = Color.FromArgb(158, 165, 157);
                Color pageInnerBorder = Color.FromArgb(217, 225, 216);
                // Fills everything with the border colour, then paints the left and top strips of
                // 4*dpiFactor in the background colour. The page covers all but the right and
                // bottom strips, so a shadow shows along those two edges with background-coloured
                // corners; for example, with dpiFactor 1 and a 200-wide image, the page is 196
                // wide.
                g.FillRectangle(new SolidBrush(pageBorder), 0, 0, this.image.Size.Width, this.image.Size.Height);
                g.FillRectangle(new SolidBrush(MainForm.backColor), 0, 0, 4 * MainForm.dpiFactor, this.image.Size.Height);
                g.FillRectangle(new SolidBrush(MainForm.backColor), 0, 0, this.image.Size.Width, 4 * MainForm.dpiFactor);

                g.DrawImage(tn,
                    new Rectangle(0, 0, this.image.Size.Width - 4 * MainForm.dpiFactor, this.image.Size.Height - 4 * MainForm.dpiFactor),
                    new Rectangle(0, 0, tn.Width, tn.Height),
                    GraphicsUnit.Pixel);

                tn.Dispose();

                g.DrawRectangle(new Pen(pageInnerBorder), new Rectangle(0, 0, this.image.Size.Width - 4 * MainForm.dpiFactor, this.image.Size.Height - 4 * MainForm.dpiFactor));

                // The delete button sits at the top-left and the zoom button at the top-right of
                // the picture, with their resource sizes multiplied by dpiFactor.
                this.btnDelete = new Rectangle(0, 0, PDF_Scanner.Properties.Resources.dlbtn.Width * MainForm.dpiFactor, PDF_Scanner.Properties.Resources.dlbtn.Height * MainForm.dpiFactor);
                this.btnZoom = new Rectangle(this.PicBox.Image.Width - PDF_Scanner.Properties.Resources.zoombtn.Width * MainForm.dpiFactor, 0, PDF_Scanner.Properties.Resources.zoombtn.Width * MainForm.dpiFactor, PDF_Scanner.Properties.Resources.zoombtn.Height * MainForm.dpiFactor);

                // The PNG overlays go through the imaging factory and AlphaGraphics rather than
                // Graphics.DrawImage, drawn straight onto tnFormat.
                ImageFactory factory = new ImageFactory();
                IImage imgdelbtn;
                IImage imgzoombtn;
                factory.CreateImageFromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("PDF_Scanner.dlbtn.png"), out imgdelbtn);
                factory.CreateImageFromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("PDF_Scanner.zoombtn.png"), out imgzoombtn);
                using (AlphaGraphics ag = AlphaGraphics.FromImage(tnFormat))
                {
                    ag.DrawImage(imgdelbtn, btnDelete);
                    ag.DrawImage(imgzoombtn, btnZoom);
                }
                g.Dispose();

                // Set only after every step above succeeded, so a failed first load is retried in
                // full on the next paint.
                this.initialized = true;

                // Invoke waits for setImage to finish on the UI thread, so the slot is freed only
                // after the image has been swapped in.
                this.Invoke(myDelegate, tnFormat);
                MainForm.threadsRunning -= 1;
            }
            catch
            {
                // Any failure passes a null bitmap to setImage. setImage treats that as low memory
                // and removes the page. The counter is released here, once, on every failure.
                MainForm.threadsRunning -= 1;
                // Invoke itself can throw, for example once the control's handle is gone; that is
                // swallowed so the thread ends quietly.
                try
                {
                    Bitmap tnFormat = null;
                    this.Invoke(myDelegate, tnFormat);
                }
                catch
                {
                }
            }
        }

        public void setImage(Bitmap bitmap)
        {
            // The page's Parent.Parent must be the SmoothListbox; the page is taken out of the
            // list without asking, and then the warning is shown.
            if (bitmap == null)
            {
                SmoothListbox mySmoothListbox = this.Parent.Parent as SmoothListbox;
                mySmoothListbox.RemoveItem(this, false);

                MessageBox.Show(Language.GetString(Strings.Low_Memory),
                Language.GetString(Strings.Warning),
                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            // The bitmap was built for the old size, so a new paint starts in its place, and
            // painting stays true until that paint's bitmap arrives.
            if (forceRepaint)
            {
                forceRepaint = false;
                PaintMe(true);
                return;
            }

            this.PicBox.SuspendLayout();
            Image placeholder = this.image;
            this.image = bitmap;
            // The placeholder from PaintMe is disposed only after the new image is in place, so
            // the picture box always has an image to show.
            placeholder.Dispose();
            this.labelLoading.Visible = false;
            // Clearing painting unblocks the menu actions and the overlay buttons.
            painting = false;
        }

        /// <summary>
        /// Ignored while MainForm.takingAphoto is set, and when the size is unchanged, since every
        /// real resize rereads and redraws the page files.
        /// </summary>
        public void Resize(Size size)
        {
            if (MainForm.takingAphoto)
                return;

            if (this.Size.Equals(size))
                return;

            // In mid-paint, the flag makes PaintMe resize the box without starting a second
            // thread, and setImage then repaints at the new size.
            if (painting)
            {
                forceRepaint = true;
            }
            this.Size = size;
            this.PaintMe(true);
        }

        private void menuItemDelete_Click(object sender, EventArgs e)
        {
            if (!painting)
            {
                mySmoothListbox.RemoveItem(this, true);
            }
        }

        private void menuItemMoveLeft_Click(object sender, EventArgs e)
        {
            if (!painting)
            {
                mySmoothListbox.MoveItemToLeft(this);
            }
        }

        private void menuItemMoveRight_Click(object sender, EventArgs e)
        {
            if (!painting)
            {
                mySmoothListbox.MoveItemToRight(this);
            }
        }

        private void menuItemZoomIn_Click(object sender, EventArgs e)
        {
            if (!painting)
            {
                this.ZoomIn();
            }
        }

        /// <summary>
        /// Disposes the picture box's current image in place; it must not be drawn again afterwards
        /// unless a new paint replaces it.
        /// </summary>
        public void DisposeImage()
        {
            this.PicBox.Image.Dispose();
        }

        public void Repaint()
        {
            this.PaintMe(true);
        }

        /// <summary>
        /// The MainForm sits three parents up; the list panel's Top is stored in
        /// MainForm.PagePositionMemory both before and after ShowPage opens the zoom view.
        /// </summary>
        private void ZoomIn()
        {
            MainForm frmMain = this.Parent.Parent.Parent as MainForm;
            MainForm.PagePositionMemory = frmMain.smoothListbox.itemsPanel.Top;
            frmMain.zoomForm.ShowPage(this.pageFile, frmMain);
            MainForm.PagePositionMemory = frmMain.smoothListbox.itemsPanel.Top;
        }

        private void PicBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.painting)
                return;

            Point px = new Point(e.X, e.Y);
            // Both hit tests run on every press, so each button works independently of the other.
            if (this.btnZoom.Contains(px))
            {
                this.ZoomIn();
            }

            if (this.btnDelete.Contains(px))
            {
                // The static skipThisClick flag is set before the page is removed, and the list
                // then handles it.
                SmoothListbox.skipThisClick = true;
                mySmoothListbox.RemoveItem(this, true);
            }
        }

        private void PicBox_Click(object sender, EventArgs e)
        {
        }

        private void menuItemRotate_Click(object sender, EventArgs e)
        {
            if (painting)
                return;
            // Toggling the orientation makes the next PaintMe size the box the other way, while
            // rotateMe makes the worker rotate the stored files.
            if (pageFile.orientation == Orientation.Portrait)
                pageFile.orientation = Orientation.Landscape;
            else
                pageFile.orientation = Orientation.Portrait;
            rotateMe = true;

            if (painting)
            {
                forceRepaint = true;
                return;
            }

            this.PaintMe(true);
        }

        private void menuItemDarken_Click(object sender, EventArgs e)
        {
            // The step is stored even while painting, so a later paint can apply it.
            this.brightness = -1;
            if (painting)
                return;
            this.PaintMe(true);
        }

        private void menuItemLighten_Click(object sender, EventArgs e)
        {
            this.brightness = 1;
            if (painting)
                return;
            this.PaintMe(true);
        }

        private void menuItemRestore_Click(object sender, EventArgs e)
        {
            // Reset copies the backup file, named NameBig plus "b", over the large file. Clearing
            // initialized makes the next paint redo the full first-load processing. Like the
            // other actions, it is ignored while a running paint still works on the files.
            if (painting)
                return;
            // Portrait matches what the first-load step leaves on disk, since it turns wide
            // pictures upright.
            this.pageFile.orientation = Orientation.Portrait;
            // File.Copy without overwrite throws if the target exists, so the large file is
            // deleted first.
            File.Delete(this.pageFile.NameBig);
            File.Copy(this.pageFile.NameBig + "b", this.pageFile.NameBig);
            // Forces the next paint through the first-load branch, which rescales, rotates and
            // rebuilds the thumbnail from the restored file.
            this.initialized = false;
            if (painting)
                return;
            this.PaintMe(true);
        }

        /// <summary>
        /// The cast wraps in the default unchecked context, and the checks then replace the wrapped
        /// value; for example, 270 first casts to 14 and then becomes 255, and -15 casts to 241 and
        /// then becomes 0.
        /// </summary>
        private byte Clamp(int value, byte max, byte min)
        {
            byte byteVal = (byte)value;

            if (value.CompareTo(max) > 0) { byteVal = max; }

            if (value.CompareTo(min) < 0) { byteVal = min; }

            return (byteVal);
        }
   }
}
