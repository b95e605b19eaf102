/*
 * Runs the main window of a Windows Mobile app that photographs pages with the camera and turns
 * them into a PDF. Scan opens the camera dialog, saves each shot in a data folder beside the
 * executable, wraps it in a PageFile and a Page, and adds it to the SmoothListbox. A half-second
 * timer keeps the title counter and the empty-list hint up to date. Save and Send first check the
 * license or trial through ShowActivation, then pass the pages' files, in list order, to
 * PDF.CreatePDF. The static PagePositionMemory carries the list's scroll offset across the camera
 * and other dialogs so that OnGotFocus can restore it. Usage statistics are loaded in the
 * constructor and gain uptime on exit or before going online, and closing deletes the files of
 * every page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Draridex.Mobile.Activation;
using Draridex.Mobile.Info;
using Draridex.Mobile.Activation.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Reflection;
using System.Drawing;
using Microsoft.WindowsCE.Forms;

namespace PDF_Scanner
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Help file path that menuItemHelp_Click passes to Help.ShowHelp.
        /// </summary>
        private const string helppath = "\\Windows\\PDF_Scanner.htm";
        private IContainer components;
        private MainMenu mainMenu1;
        public SmoothListbox smoothListbox;
        private MenuItem menuItemScan;
        private MenuItem menuItemMenu;
        private MenuItem menuItemNew;
        private MenuItem menuItemSend;
        private MenuItem menuItemSave;
        private MenuItem menuItemMoreApps;
        private MenuItem menuItemUpdate;
        private MenuItem menuItemActivate;
        private MenuItem menuItemAbout;
        private MenuItem menuItemExit;
        private MenuItem menuItemHelp;
        private System.Windows.Forms.Timer timer1;
        private Label label1;
        private Label labelInstructions;
        private MenuItem menuItemBuy;
        private System.Windows.Forms.Timer timerScanProtection;
        private MenuItem menuItemLanguage;
        private MenuItem menuItemEnglish;
        private MenuItem menuItemGerman;
        private MenuItem menuItemItalian;
        private MenuItem menuItemFrench;
        private MenuItem menuItemSpanish;
        private MenuItem menuItemChinese;
        private MenuItem menuItemPortuguese;
        /// <summary>
        /// Shared background colour, applied to this form and to the activation dialog in
        /// ShowActivation.
        /// </summary>
        public static Color backColor = Color.Silver;
        /// <summary>
        /// Set once in the constructor. Scan builds the data folder path from it, and the
        /// statistics file lives under it.
        /// </summary>
        public static string AppPath;
        public ZoomForm zoomForm;
        /// <summary>
        /// Window handle passed to the constructor. While it is non-zero the form has no menu; the
        /// first OnGotFocus sends that window a message, attaches mainMenu1 and clears the handle.
        /// </summary>
        private IntPtr _splashScreenHandle;
        /// <summary>
        /// Whole-number ratio of screen DPI to 96, set in the constructor and truncated: 96 DPI
        /// gives 1, 192 gives 2 and 144 gives 1.
        /// </summary>
        public static int dpiFactor = 0;
        public static int threadsRunning = 0;
        /// <summary>
        /// True only while Scan's camera dialog is open.
        /// </summary>
        public static bool takingAphoto = false;
        /// <summary>
        /// Saved itemsPanel.Top, restored by OnGotFocus. After a restore it holds 5000, and
        /// OnGotFocus skips the restore while it holds that value.
        /// </summary>
        public static int PagePositionMemory = 0;
        /// <summary>
        /// Environment.TickCount at start-up, or at the last online menu action; uptime added to
        /// the statistics is measured from here.
        /// </summary>
        private int startTick;
        private string statisticsPath;
        private Draridex.Mobile.Statistics.ApplicationStatistics appStats;
        /// <summary>
        /// OnPaint calls base painting only while this is true.
        /// </summary>
        private bool visible;
        /// <summary>
        /// Set after a successful capture, so the next OnGotFocus scrolls the list to the newly
        /// added page instead of the saved offset.
        /// </summary>
        private bool ReturnFromCamera;
        /// <summary>
        /// While true, Scan returns at once. timerScanProtection clears it 5000 ms after a scan
        /// starts.
        /// </summary>
        private bool ScanProtection;
       
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItemLanguage = new System.Windows.Forms.MenuItem();
            this.menuItemEnglish = new System.Windows.Forms.MenuItem();
            this.menuItemFrench = new System.Windows.Forms.MenuItem();
            this.menuItemSpanish = new System.Windows.Forms.MenuItem();
            this.menuItemItalian = new System.Windows.Forms.MenuItem();
            this.menuItemGerman = new System.Windows.Forms.MenuItem();
            this.menuItemChinese = new System.Windows.Forms.MenuItem();
            this.menuItemPortuguese = new System.Windows.Forms.MenuItem();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemScan = new System.Windows.Forms.MenuItem();
            this.menuItemMenu = new System.Windows.Forms.MenuItem();
            this.menuItemNew = new System.Windows.Forms.MenuItem();
            this.menuItemSend = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemBuy = new System.Windows.Forms.MenuItem();
            this.menuItemActivate = new System.Windows.Forms.MenuItem();
            this.menuItemUpdate = new System.Windows.Forms.MenuItem();
            this.menuItemMoreApps = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.timer1 = new System.Windows.Forms.Timer();
            this.label1 = new System.Windows.Forms.Label();
            this.labelInstructions = new System.Windows.Forms.Label();
            this.smoothListbox = new PDF_Scanner.SmoothListbox();
            this.timerScanProtection = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // menuItemLanguage
            // 
            this.menuItemLanguage.MenuItems.Add(this.menuItemEnglish);
            this.menuItemLanguage.MenuItems.Add(this.menuItemFrench);
            this.menuItemLanguage.MenuItems.Add(this.menuItemSpanish);
            this.menuItemLanguage.MenuItems.Add(this.menuItemItalian);
            this.menuItemLanguage.MenuItems.Add(this.menuItemGerman);
            this.menuItemLanguage.MenuItems.Add(this.menuItemPortuguese);
            this.menuItemLanguage.MenuItems.Add(this.menuItemChinese);
            this.menuItemLanguage.Text = "Language";
            // 
            // menuItemEnglish
            // 
            this.menuItemEnglish.Text = "English";
            this.menuItemEnglish.Click += new System.EventHandler(this.menuItemLanguage_Click);
            // 
            // menuItemFrench
            // 
            this.menuItemFrench.Text = "Français";
            this.menuItemFrench.Click += new System.EventHandler(this.menuItemLanguage_Click);
            // 
            // menuItemSpanish
            // 
            this.menuItemSpanish.Text = "Español";
            this.menuItemSpanish.Click += new System.EventHandler(this.menuItemLanguage_Click);
            // 
            // menuItemItalian
            // 
            this.menuItemItalian.Text = "Italiano";
            this.menuItemItalian.Click += new System.EventHandler(this.menuItemLanguage_Click);
            // 
            // menuItemGerman
            // 
            this.menuItemGerman.Text = "Deutsch";
            this.menuItemGerman.Click += new System.EventHandler(this.menuItemLanguage_Click);
            // 
            // menuItemChinese
            // 
            this.menuItemChinese.Text = "Chinese";
            this.menuItemChinese.Click += new System.EventHandler(this.menuItemLanguage_Click);
            // 
            // menuItemPortuguese
            // 
            this.menuItemPortuguese.Text = "Portuguese";
            this.menuItemPortuguese.Click += new System.EventHandler(this.menuItemLanguage_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemScan);
            this.mainMenu1.MenuItems.Add(this.menuItemMenu);
            // 
            // menuItemScan
            // 
            this.menuItemScan.Text = "Scan";
            this.menuItemScan.Click += new System.EventHandler(this.menuItemScan_Click);
            // 
            // menuItemMenu
            // 
            this.menuItemMenu.MenuItems.Add(this.menuItemNew);
            this.menuItemMenu.MenuItems.Add(this.menuItemSend);
            this.menuItemMenu.MenuItems.Add(this.menuItemSave);
            this.menuItemMenu.MenuItems.Add(this.menuItemBuy);
            this.menuItemMenu.MenuItems.Add(this.menuItemActivate);
            this.menuItemMenu.MenuItems.Add(this.menuItemUpdate);
            this.menuItemMenu.MenuItems.Add(this.menuItemMoreApps);
            this.menuItemMenu.MenuItems.Add(this.menuItemLanguage);
            this.menuItemMenu.MenuItems.Add(this.menuItemHelp);
            this.menuItemMenu.MenuItems.Add(this.menuItemAbout);
            this.menuItemMenu.MenuItems.Add(this.menuItemExit);
            this.menuItemMenu.Text = "Menu";
            this.menuItemMenu.Popup += new System.EventHandler(this.menuItemMenu_Popup);
            this.menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);
            // 
            // menuItemNew
            // 
            this.menuItemNew.Text = "New Project";
            this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
            // 
            // menuItemSend
            // 
            this.menuItemSend.Text = "Send via Email";
            this.menuItemSend.Click += new System.EventHandler(this.menuItemSend_Click);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Text = "Save As";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemBuy
            // 
            this.menuItemBuy.Text = "Buy Online";
            this.menuItemBuy.Click += new System.EventHandler(this.menuItemOnline_Click);
            // 
            // menuItemActivate
            // 
            this.menuItemActivate.Text = "Activate";
            this.menuItemActivate.Click += new System.EventHandler(this.menuItemActivate_Click);
            // 
            // menuItemUpdate
            // 
            this.menuItemUpdate.Text = "Check for update";
            this.menuItemUpdate.Click += new System.EventHandler(this.menuItemOnline_Click);
            // 
            // menuItemMoreApps
            // 
            this.menuItemMoreApps.Text = "More applications";
            this.menuItemMoreApps.Click += new System.EventHandler(this.menuItemOnline_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Text = "Help";
            this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Text = "About";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Text = "Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(66, 113);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 36);
            this.label1.Text = "Rendering ... Please wait...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label1.Visible = false;
            // 
            // labelInstructions
            // 
            this.labelInstructions.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.labelInstructions.Location = new System.Drawing.Point(18, 102);
            this.labelInstructions.Name = "labelInstructions";
            this.labelInstructions.Size = new System.Drawing.Size(203, 80);
            this.labelInstructions.Text = "To add pages, please click \"Scan\" button";
            this.labelInstructions.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // smoothListbox
            // 
            this.smoothListbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.smoothListbox.Location = new System.Drawing.Point(0, 0);
            this.smoothListbox.Name = "smoothListbox";
            this.smoothListbox.Size = new System.Drawing.Size(240, 268);
            this.smoothListbox.TabIndex = 0;
            // 
            // timerScanProtection
            // 
            this.timerScanProtection.Interval = 5000;
            this.timerScanProtection.Tick += new System.EventHandler(this.timerScanProtection_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelInstructions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.smoothListbox);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.Text = "PDF Scanner";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MainForm_KeyPress);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.ResumeLayout(false);
            
        }
        #endregion

        /// <summary>
        /// Asks every Page in the list to dispose its image, without removing any page.
        /// </summary>
        public void ForceRelease()
        {
            foreach (Page p in smoothListbox.Items)
            {
                p.DisposeImage();
            }
        }
        /// <summary>
        /// Calls Repaint on every Page in the list.
        /// </summary>
        public void ForceRepaint()
        {
            foreach (Page p in smoothListbox.Items)
            {
                p.Repaint();
            }
        }
        /// <summary>
        /// Reads every menu caption and the hint text from Localization.Strings.Language, then lets
        /// each Page relocalize itself. It runs once from the constructor and again after a
        /// language choice.
        /// </summary>
        private void Localize()
        {
            menuItemAbout.Text = Localization.Strings.Language.GetString(Localization.Strings.About);
            menuItemActivate.Text = Localization.Strings.Language.GetString(Localization.Strings.Activate);
            menuItemBuy.Text = Localization.Strings.Language.GetString(Localization.Strings.Buy_Online);
            menuItemExit.Text = Localization.Strings.Language.GetString(Localization.Strings.Exit);
            menuItemHelp.Text = Localization.Strings.Language.GetString(Localization.Strings.Help);
            menuItemMenu.Text = Localization.Strings.Language.GetString(Localization.Strings.Menu);
            menuItemMoreApps.Text = Localization.Strings.Language.GetString(Localization.Strings.More_Apps);
            menuItemNew.Text = Localization.Strings.Language.GetString(Localization.Strings.New_Project);
            menuItemSave.Text = Localization.Strings.Language.GetString(Localization.Strings.Save_As);
            menuItemScan.Text = Localization.Strings.Language.GetString(Localization.Strings.Scan);
            menuItemSend.Text = Localization.Strings.Language.GetString(Localization.Strings.Send_Via_Email);
            menuItemUpdate.Text = Localization.Strings.Language.GetString(Localization.Strings.Check_For_Update);
            menuItemLanguage.Text = Localization.Strings.Language.GetString(Localization.Strings.Language_Menu);
            labelInstructions.Text = Localization.Strings.Language.GetString(Localization.Strings.To_Add_Pages_Click_Scan);
            foreach (Page p in smoothListbox.Items)
            {
                p.OnLocalize(); ;
            }
        }

        private bool showMeActivation = false;

        /// <summary>
        /// The handle is the splash window, and IntPtr.Zero means there is none. dpiFactor is
        /// measured before InitializeComponent, and the statistics are updated and saved once per
        /// start.
        /// </summary>
        public MainForm(IntPtr handle)
        {

            using (Graphics g = this.CreateGraphics())
            {
                // DpiX / 96 is converted to int, so fractional scales round down.
                dpiFactor = (int)(g.DpiX / 96);
            }
            this.BackColor = backColor;
            InitializeComponent();
            _splashScreenHandle = handle;
            zoomForm = new ZoomForm();
            // Starts the scrolling panel at the list's full size; OnResize adjusts its width
            // afterwards.
            smoothListbox.itemsPanel.Size = smoothListbox.Size;
            // Location gives the folder of the executable. AppPath always ends with the platform's
            // separator, and captured pages go in its data subfolder.
            AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
            // The data folder is created on first run. A failure to create it is ignored here, and
            // Scan then uses the same folder.
            if (!Directory.Exists(AppPath + "\\data\\"))
            {
                try
                {
                    Directory.CreateDirectory(AppPath + "\\data\\");
                }
                catch
                {
                }
            }
            // With no splash window the menu is attached at once; otherwise OnGotFocus attaches it
            // when the splash is dismissed.
            if (handle == IntPtr.Zero)
            {

                this.Menu = mainMenu1;
            }

            this.BackColor = backColor;
            Localize();
            statisticsPath = AppPath + "\\pdfscanner.sts";

            // Loads the statistics record for this product from pdfscanner.sts in the application
            // folder.
            appStats = Draridex.Mobile.Statistics.ApplicationStatistics.Load(statisticsPath, Constants.ProductCode, true);
            appStats.Language = 1;
            appStats.TimesStarted += 1;
            // The install folder is recorded only while the stored value is empty, so the first
            // one recorded is kept.
            if(appStats.InstalledOnDrive == string.Empty)
            {
                appStats.InstalledOnDrive = AppPath;
            }
            // Reading isActivated runs a full license check against the device serial number; its
            // setter discards any value.
            appStats.IsActivated = isActivated;
            appStats.Save();
            // Uptime is counted from this point.
            startTick = Environment.TickCount;

        }

        /// <summary>
        /// Does nothing when no item is selected (-1). Otherwise it opens the selected page's file
        /// in the shared zoomForm, then forces a garbage collection.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (smoothListbox.SelectedItem == -1)
            {
                return;
            }

            Page p = smoothListbox.Items[smoothListbox.SelectedItem] as Page;
            zoomForm.ShowPage(p.pageFile, this);
            GC.Collect();
        }

        /// <summary>
        /// Captures one page with the camera and appends it to the list. The guard flag and the
        /// 5-second timer reject a second call that arrives while one is still in progress or just
        /// finished.
        /// </summary>
        private void Scan()
        {
            // The flag is set before any check, so even the 20-page early return blocks scanning
            // until the timer fires.
            if (ScanProtection) return;
            ScanProtection = true;
            this.timerScanProtection.Enabled = true;
            try
            {
                // The project holds at most 20 pages. Because the limit is 20, fileNumber stays
                // under 40. That gives two-digit names from page01.jpg upward.
                if (smoothListbox.Items.Count >= 20)
                {
                    MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Max_Pages), Localization.Strings.Language.GetString(Localization.Strings.Warning), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }
                // The next file number is Count + 1, and numbers under 10 get a leading zero, so 3
                // becomes "03". This keeps the names in page order when they are sorted as text.
                // After a delete Count + 1 may still be a page's file, so the next free one is taken.
                int fileNumber = smoothListbox.Items.Count+1;
                while (File.Exists(AppPath + "data" + "\\" + "page" + fileNumber.ToString("00") + ".jpg")) fileNumber++;
                // Two-digit form of fileNumber, matching the "00" format used in the existence
                // check: 7 gives "07" and 12 gives "12".
                string strFileName;
                if (fileNumber < 10)
                {
                    strFileName = "0" + fileNumber;
                }
                else
                {
                    strFileName = fileNumber.ToString();
                }
                
                // Still-photo capture at 1280x960 and high quality, with the suggested name, such
                // as page03.jpg, placed in the data folder.
                Microsoft.WindowsMobile.Forms.CameraCaptureDialog scanDialog = new Microsoft.WindowsMobile.Forms.CameraCaptureDialog();
                scanDialog.InitialDirectory = AppPath + "data" + "\\";
                scanDialog.DefaultFileName = "page" + strFileName + ".jpg";
                scanDialog.Mode = Microsoft.WindowsMobile.Forms.CameraCaptureMode.Still;
                scanDialog.Title = Localization.Strings.Language.GetString(Localization.Strings.Scan_Window);
                scanDialog.Resolution = new System.Drawing.Size(1280, 960);
                scanDialog.StillQuality = Microsoft.WindowsMobile.Forms.CameraCaptureStillQuality.High;
                // The flag marks the camera as open, and the current scroll offset is saved so
                // OnGotFocus can put the list back when the form regains focus.
                takingAphoto = true;
                PagePositionMemory = smoothListbox.itemsPanel.Top;
                DialogResult res = scanDialog.ShowDialog();
                takingAphoto = false;
                Cursor.Current = Cursors.WaitCursor;
                // A page is added only when the user confirmed and the dialog returned a file
                // name.
                if (res == DialogResult.OK && scanDialog.FileName != string.Empty)
                {
                    ReturnFromCamera = true;
                    string path = scanDialog.FileName;
                    scanDialog.Dispose();
                    // Keeps a copy of the capture with "b" appended to its name. Any old copy is
                    // deleted first because File.Copy without the overwrite flag throws when the
                    // target exists.
                    if (File.Exists(path + "b"))
                    {
                        File.Delete(path + "b");
                    }
                    File.Copy(path,path+"b");
                    // The Page is sized to the form's client area and takes the PageFile for the
                    // captured path.
                    PageFile pageFile = new PageFile(path);
                    //Dodavanje slike kao nova stranica u panel
                    
                    Page page = new Page(this.ClientSize, pageFile);
                    // The new page goes to the end of the list. The timer handler is then called
                    // directly so the title counter and hint update at once instead of on the next
                    // 500 ms tick.
                    smoothListbox.AddItem(page);
                    
                    //Micanje itemsPanel-a prema gore za velicinu visine
                    //slike
                   
                    
                    timer1_Tick(page, new EventArgs());

                    // Scrolls so the last slot is at the top, assuming equal slots. For example,
                    // with a panel height of 1200 and 4 pages, Top = 300 - 1200 = -900.
                    this.smoothListbox.itemsPanel.Top = smoothListbox.itemsPanel.Height / smoothListbox.Items.Count - smoothListbox.itemsPanel.Height;
                }
                else
                {
                    // Cancelled or empty result: the dialog is released and no page is added.
                    scanDialog.Dispose();
                }
                
             
                Cursor.Current = Cursors.Default;
            }
            catch
            {
                // Any exception during capture or page creation is reported as the low-memory
                // warning.
                MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Low_Memory), Localization.Strings.Language.GetString(Localization.Strings.Warning), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                
            }
            // Blocks the UI thread for one second. It is reached on every path except the 20-page
            // return, which leaves the try block early.
            System.Threading.Thread.Sleep(1000);
            // Re-enables the Scan menu item, again on every path except the 20-page return.
            this.menuItemScan.Enabled = true;
        }


        #region Event Handlers

        /// <summary>
        /// Runs a scan, then forces a garbage collection after the captured images are loaded.
        /// </summary>
        private void menuItemScan_Click(object sender, EventArgs e)
        {
            
            
                Scan();
                
         
                    GC.Collect();
                
            
        }

        /// <summary>
        /// Does nothing when nothing is selected; otherwise it passes the selected item to
        /// RemoveItem with true.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (smoothListbox.SelectedItem == -1)
            {
                return;
            }
            smoothListbox.RemoveItem(smoothListbox.Items[smoothListbox.SelectedItem],true);
        }

        /// <summary>
        /// Puts "selected/count" before the localized app name in the title. With item index 2 of 5
        /// it reads "3/5"; with nothing selected (-1) it reads "0/5". The hint label shows only
        /// while the list is empty. It runs every 500 ms and directly after each scan.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            string text = string.Empty;
            text += (smoothListbox.SelectedItem+1).ToString();
            text += "/";
            int numberOfItems = smoothListbox.Items.Count;
            text += numberOfItems.ToString();

            this.Text = text + " " + Localization.Strings.Language.GetString(Localization.Strings.PDF_Scanner_Str);
            if (numberOfItems == 0)
            {
                labelInstructions.Visible = true;
            }
            else
            {
                labelInstructions.Visible = false;
            }
        }

        /// <summary>
        /// Keeps the same page at the top across a resize. The scroll offset is turned into a slot
        /// index before the listbox is resized, then turned back into an offset using the new slot
        /// height.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            int TopMemory = 0;
            if (smoothListbox.Items.Count != 0)
            {
                // Integer slot index. For example, Top -600, height 1200 and 4 pages give a 300
                // slot and index -2. The count check keeps a division by zero away when the list
                // is empty.
                TopMemory = smoothListbox.itemsPanel.Top / (smoothListbox.itemsPanel.Height / smoothListbox.Items.Count);
            }

            base.OnResize(e);
            // The listbox and its panel follow the form's size, so the slot height may change
            // here.
            smoothListbox.Size = this.Size;
            smoothListbox.itemsPanel.Width = this.Width;
            if (smoothListbox.Items.Count != 0)
            {
                
                    // Continuing the example, if the height becomes 1600 the slot is 400 and Top
                    // becomes -800.
                    smoothListbox.itemsPanel.Top = TopMemory * (smoothListbox.itemsPanel.Height / smoothListbox.Items.Count);
            }
        }

        /// <summary>
        /// Up and Down move the selection by one; Return starts a scan the same way the Scan menu
        /// item does.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                smoothListbox.SelectedItem -= 1;
            }
            if (e.KeyCode == Keys.Down)
            {
                smoothListbox.SelectedItem += 1;
            }

            if (e.KeyCode == Keys.Return)
            {
                Scan();
            }

        }

        private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
        {

        }
        /// <summary>
        /// Sets the language code that matches the clicked item: en, fr, es, it, de, zh or pt. It
        /// then resets Language to null and runs Localize so every caption and every page is read
        /// again.
        /// </summary>
        private void menuItemLanguage_Click(object sender, EventArgs e)
        {
            if (sender == menuItemItalian)
            {
                Localization.Strings.choosenLang = "it";
            }
            if (sender == menuItemEnglish)
            {
                Localization.Strings.choosenLang = "en";
            }
            if (sender == menuItemFrench)
            {
                Localization.Strings.choosenLang = "fr";
            }
            if (sender == menuItemGerman)
            {
                Localization.Strings.choosenLang = "de";
            }
            if (sender == menuItemSpanish)
            {
                Localization.Strings.choosenLang = "es";
            }
            if (sender == menuItemChinese)
            {
                Localization.Strings.choosenLang = "zh";
            }
            if (sender == menuItemPortuguese)
            {
                Localization.Strings.choosenLang = "pt";
            }
            Localization.Strings.Language = null;
            Localize();
        }
        /// <summary>
        /// When pages exist, the user must confirm and answering No keeps the app running. On exit
        /// the elapsed seconds are added to the total uptime and saved before Close, which then
        /// deletes the page files through MainForm_Closing.
        /// </summary>
        private void menuItemExit_Click(object sender, EventArgs e)
        {
            if (smoothListbox.Items.Count > 0)
            {
                DialogResult result = MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Are_You_Sure_Exit), Localization.Strings.Language.GetString(Localization.Strings.Exit), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    long currentTick = Environment.TickCount - startTick;
                    // Whole seconds from milliseconds, truncated: 125,400 ms adds 125.
                    int seconds = (int)(currentTick / 1000);
                    appStats.TotalAppUptime += (ulong)seconds;
                    appStats.Save();
                    Close();
                }
            }
            else
            {
                long currentTick = Environment.TickCount - startTick;
                // TimeSpan ticks are 100 ns, so milliseconds times 10,000 gives the same span:
                // 125,400 ms becomes 125.4 s and then 125.
                TimeSpan timeSpan = TimeSpan.FromTicks(currentTick*10000);
                int seconds = (int)timeSpan.TotalSeconds;
                appStats.TotalAppUptime += (ulong)seconds;
                appStats.Save();
                Close();
            }

        }

        /// <summary>
        /// Opens the activation dialog as the second screen, which does not close the app when the
        /// user answers No.
        /// </summary>
        private void menuItemActivate_Click(object sender, EventArgs e)
        {
            ShowActivation(false);
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs each time the form regains focus, including after the camera and other dialogs
        /// close. It may dismiss the splash once, restores the saved scroll offset once, and
        /// swallows any exception, including one from base.OnGotFocus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            try
            {
                if (showMeActivation && !isActivated)
                {
                    showMeActivation = true;
                    ShowActivation(false);
                }
                

                // The splash window is sent a message and forgotten, so this happens on the first
                // focus only, and the menu is attached then.
                if (_splashScreenHandle != IntPtr.Zero)
                {
                    Microsoft.WindowsCE.Forms.Message m = Microsoft.WindowsCE.Forms.Message.Create(_splashScreenHandle, 0x0002, IntPtr.Zero, IntPtr.Zero);
                    Microsoft.WindowsCE.Forms.MessageWindow.SendMessage(ref m);
                    _splashScreenHandle = IntPtr.Zero;
                    this.Menu = mainMenu1;
                }
                // A restore is pending whenever the value is not 5000. The offset is applied and
                // the marker set again, and after a capture the offset moves to the last page
                // using the same formula as Scan.
                if (PagePositionMemory != 5000)
                {
                    smoothListbox.itemsPanel.Top = PagePositionMemory;
                    PagePositionMemory = 5000;
                    if (ReturnFromCamera)
                    {
                        ReturnFromCamera = false;
                        this.smoothListbox.itemsPanel.Top = smoothListbox.itemsPanel.Height / smoothListbox.Items.Count - smoothListbox.itemsPanel.Height;
                    }
                }
                base.OnGotFocus(e);
            }
            catch
            {
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        /// <summary>
        /// Base painting is skipped while visible is false.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (visible)
            {
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// Left empty, so the form paints no background of its own under its controls.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Shows the activation dialog with product constants, version and trial settings, styled
        /// in the app colours. On No it closes the form and returns false if this is the first
        /// screen, or if the device is neither activated nor in trial. Otherwise it returns the
        /// current license result, so Save and Send go on only when the device ended up activated.
        /// </summary>
        private bool ShowActivation(bool isFirstScreen)
        {
            ActivationArgs ActivationArgs = new ActivationArgs(
                isFirstScreen,              //Prva ili druga forma
                Constants.ProductName,    	//Naziv aplikacije
                Constants.ProductCode,   	//Šifra proizvoda
                Constants.Lang,    	//Međunarodna šifra za jezik
                Assembly.GetExecutingAssembly().GetName().Version,    //Verzija aplikacije
                Constants.PartnerCode,    	        //Šifra partnera
                true,		                        //Da li da šalje statistiku
                Constants.TrialKey,			//Registry ili file lokacija
                Constants.TrialMaxCount);    	        //Dani za probni rad

            using (DefaultActivationForm Activation = new Draridex.Mobile.Activation.Forms.DefaultActivationForm(ActivationArgs))
            {

                Activation.Text = Localization.Strings.Language.GetString(Localization.Strings.PDF_Scanner_Str);
                Activation.BackColor = MainForm.backColor;
                Activation.ForeColor = Color.Black;
                Activation.HeaderFont = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold);
                Activation.BodyBackColor = MainForm.backColor;
                DialogResult result = Activation.ShowDialog();
                if (result == DialogResult.No)
                {
                    if (isFirstScreen)
                    {
                        this.Close();
                        return false;
                    }
                }
                if (result == DialogResult.No)
                {
                    if (!isActivated && !inTrial)
                    {
                        this.Close();
                        return false;
                    }
                }
            }

            // The license is checked again after the dialog, so an activation made in the dialog
            // removes the Activate item straight away.
            if (isActivated)
            {
                mainMenu1.MenuItems.Remove(menuItemActivate);
            }
            if (Constants.ProductCode == "6404214230")
            {
                mainMenu1.MenuItems.Remove(menuItemMoreApps);
            }
            return isActivated;

        }
        /// <summary>
        /// Every read checks the license again with the product code, language, version, partner
        /// code and device serial. Assigning a value has no effect.
        /// </summary>
        public static bool isActivated
        {
            get
            {
                bool activated = LicenseActivator.VerifyLicense(Constants.ProductCode, Constants.Lang, Assembly.GetExecutingAssembly().GetName().Version, Constants.PartnerCode, DeviceInfo.GetInfo().SerialNumber);
                return activated;
            }
            set
            {
            }
        }
        /// <summary>
        /// Builds a fresh TrialPeriod from the trial key and its maximum count on every read and
        /// returns its InTrial.
        /// </summary>
        private bool inTrial
        {
            get
            {
                Draridex.Mobile.Activation.TrialPeriod trialPeriod = new Draridex.Mobile.Activation.TrialPeriod(Constants.TrialKey, Constants.TrialMaxCount);
                return trialPeriod.InTrial;
            }
            set
            {
            }
        }

        /// <summary>
        /// Writes every page, in list order, into one PDF at a path the user chooses. When the
        /// device is neither licensed nor in trial, the activation dialog must leave it activated
        /// first. The scroll offset is saved for OnGotFocus to restore after the dialogs.
        /// </summary>
        private void menuItemSave_Click(object sender, EventArgs e)
        {
            PagePositionMemory = smoothListbox.itemsPanel.Top;
            if (isActivated == false && inTrial == false)
            {
                if (ShowActivation(true) == false)
                {
                    return;
                }
            }
            if (smoothListbox.Items.Count == 0)
            {
                MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Please_Add_Pages), Localization.Strings.Language.GetString(Localization.Strings.Warning), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = "New Document.pdf";
            saveDialog.Filter = "pdf Files (*.pdf)|*.pdf";
            DialogResult res = saveDialog.ShowDialog();
            if (res == DialogResult.OK)
            {
                List<PageFile> FileList = new List<PageFile>();
                foreach (Page p in smoothListbox.Items)
                {
                    FileList.Add(p.pageFile);
                }
                Cursor.Current = Cursors.WaitCursor;
                // Processes pending window messages before PDF.CreatePDF runs on the UI thread; a
                // false result is shown as the generic error.
                Application.DoEvents();
                if (!PDF.CreatePDF(FileList, saveDialog.FileName))
                {
                    MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Error));
                }
                else
                {
                    MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.PDF_Successfuly_Created), Localization.Strings.Language.GetString(Localization.Strings.Success));
                }
                Cursor.Current = Cursors.Default;
            }
            saveDialog.Dispose();

        }

        /// <summary>
        /// Builds a PDF of all pages and opens an email compose form with it attached. It uses the
        /// same license gate and empty-list check as Save, but no file dialog.
        /// </summary>
        private void menuItemSend_Click(object sender, EventArgs e)
        {
            if (isActivated == false && inTrial == false)
            {
                if (ShowActivation(true) == false)
                {
                    return;
                }
            }

            if (smoothListbox.Items.Count == 0)
            {
                MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Please_Add_Pages), Localization.Strings.Language.GetString(Localization.Strings.Warning), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            string emailPath;
            int counter = 0;
            List<PageFile> FileList = new List<PageFile>();
            foreach (Page p in smoothListbox.Items)
            {
                FileList.Add(p.pageFile);
            }
            // Takes the first name not already taken: if Document1.pdf and Document2.pdf exist,
            // Document3.pdf is used.
            do
            {
                counter++;
                emailPath = "My Documents\\Document" + counter + ".pdf";
            } while (File.Exists(emailPath));
            if (!PDF.CreatePDF(FileList, emailPath))
            {
                MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Error));
            }
            else
            {
                // The compose form is only shown, not sent; the PDF file stays in place
                // afterwards.
                EmailMessage email = new EmailMessage();
                email.Attachments.Add(new Attachment(emailPath));
                MessagingApplication.DisplayComposeForm(email);
            }
            Cursor.Current = Cursors.Default;
        
        }

        
        #endregion

        /// <summary>
        /// Centres the hint label. With a form height of 268 and a label height of 80, Top = (268 -
        /// 80) / 2 = 94.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            labelInstructions.Top = (this.Height - labelInstructions.Height) / 2;
            labelInstructions.Left = (this.Width - labelInstructions.Width) / 2;
        }

        /// <summary>
        /// Shows the About dialog modally and disposes it after it closes.
        /// </summary>
        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            AboutForm af = new AboutForm();
            af.ShowDialog();
            af.Dispose();
        }

        /// <summary>
        /// Opens the help file at the fixed device path with this form as parent.
        /// </summary>
        private void menuItemHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, helppath);
        }

        /// <summary>
        /// Calls DeleteFiles on every page's PageFile when the form closes, whichever way the close
        /// was started.
        /// </summary>
        private void MainForm_Closing(object sender, CancelEventArgs e)
        {
            foreach (Page p in smoothListbox.Items)
            {
                p.pageFile.DeleteFiles();
            }
        }

        /// <summary>
        /// After confirmation, deletes every page's files and removes the pages without further
        /// prompts, under a wait cursor.
        /// </summary>
        private void menuItemNew_Click(object sender, EventArgs e)
        {
            DialogResult res = MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.All_Pages_Will_Be_Deleted), Localization.Strings.Language.GetString(Localization.Strings.New_Project), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (res == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();
                try
                {
                    // The first page is removed until none is left. Any exception ends the loop
                    // and is reported, as pages may remain.
                    while (smoothListbox.Items.Count > 0)
                    {
                        Page p = (Page)smoothListbox.Items[0];
                        p.pageFile.DeleteFiles();
                        this.smoothListbox.RemoveItemDirectly(p);
                    }
                }
                catch
                {
                    MessageBox.Show(Localization.Strings.Language.GetString(Localization.Strings.Error));
                }
                Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// Adds the uptime so far and restarts the count, so the same seconds are not added again
        /// on exit. After the user agrees to go online, with No as the default, it sets up the
        /// library's URLs and opens the one that matches the clicked item.
        /// </summary>
        private void menuItemOnline_Click(object sender, EventArgs e)
        {
            long currentTick = Environment.TickCount - startTick;
            startTick = Environment.TickCount;
            int seconds = (int)(currentTick / 1000);
            appStats.TotalAppUptime += (ulong)seconds;
            appStats.Save();

            string caption = Localization.Strings.Language.GetString(Localization.Strings.Warning);
            string msg = Localization.Strings.Language.GetString(Localization.Strings.Connect_To_Internet);
            if (MessageBox.Show(msg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                LicenseActivator.InitialiazeUrls(Constants.ProductCode, Constants.ProductName, Constants.Lang, Constants.PartnerCode, Assembly.GetExecutingAssembly().GetName().Version, DeviceInfo.GetInfo().SerialNumber, statisticsPath, true);
                string url = string.Empty;
                // Buy, Update and More apps share this handler; the url stays empty for any other
                // sender, and then nothing is opened.
                if (sender == menuItemBuy)
                {
                    url = LicenseActivator.BuyOnlineUrl;
                }
                else if (sender == menuItemUpdate)
                {
                    url = Draridex.Mobile.Activation.LicenseActivator.CheckForUpdateUrl;
                }
                else if (sender == menuItemMoreApps)
                {
                    url = LicenseActivator.MoreAppsUrl;
                }
                if (url.Length > 0)
                {
                    // Mono 6.8 never hands a URL given to Process.Start on to xdg-open, so xdg-open is started itself.
                    Process.Start("xdg-open", url);
                }
            }
        }

        /// <summary>
        /// Removes menu items according to the partner code, the product code and the license
        /// state. Each item is removed both from the top-level menu and from MenuItems[1], which is
        /// menuItemMenu, the second item added in InitializeComponent.
        /// </summary>
        private void menuItemMenu_Click(object sender, EventArgs e)
        {
            if (Constants.PartnerCode == "6666940490")
            {
                this.mainMenu1.MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems.Remove(menuItemMoreApps);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemMoreApps);
            }
            if (Constants.PartnerCode == "700")
            {
                this.mainMenu1.MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems.Remove(menuItemMoreApps);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemMoreApps);
            }
            if (Constants.PartnerCode == "6404214230")
            {
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemMoreApps);
                mainMenu1.MenuItems.Remove(menuItemMoreApps);
            }
            if (Constants.ProductCode == "02") mainMenu1.MenuItems.Remove(menuItemBuy);
            if (isActivated)
            {
                mainMenu1.MenuItems.Remove(menuItemBuy);
                mainMenu1.MenuItems.Remove(menuItemActivate);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Runs as the Menu submenu opens and removes items as menuItemMenu_Click does. Here the
        /// Buy check compares PartnerCode rather than ProductCode, and Buy and Activate are removed
        /// from the submenu only.
        /// </summary>
        private void menuItemMenu_Popup(object sender, EventArgs e)
        {
            if (Constants.PartnerCode == "6666940490")
            {
                this.mainMenu1.MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems.Remove(menuItemMoreApps);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemMoreApps);
            }
            if (Constants.PartnerCode == "700")
            {
                this.mainMenu1.MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemUpdate);
                mainMenu1.MenuItems.Remove(menuItemMoreApps);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemMoreApps);
            }
            if (Constants.PartnerCode == "6404214230")
            {
                this.mainMenu1.MenuItems.Remove(menuItemMoreApps);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemMoreApps);
            }
            if (Constants.PartnerCode == "02") mainMenu1.MenuItems[1].MenuItems.Remove(menuItemBuy);
            if (isActivated)
            {
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemBuy);
                mainMenu1.MenuItems[1].MenuItems.Remove(menuItemActivate);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// One-shot: the timer turns itself off and clears the guard 5000 ms after Scan started it,
        /// so scanning is allowed again.
        /// </summary>
        private void timerScanProtection_Tick(object sender, EventArgs e)
        {
            this.timerScanProtection.Enabled = false;
            ScanProtection = false;
        }
    }
}
