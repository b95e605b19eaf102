/*
 * Builds the About screen: the main form's colour, a picture from the resources, and the product
 * name above the running assembly's version. Back closes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PDF_Scanner
{
    /// <summary>
    /// Shows the program's picture, name and version. Back closes it.
    /// </summary>
    public class AboutForm : Form
    {
        private MainMenu mainMenu;
        private MenuItem menuItemBack;
        private PictureBox pictureBox;
        private Label labelName;

        public AboutForm()
        {
            InitializeComponent();
            this.BackColor = MainForm.backColor;
            this.pictureBox.Image = Properties.Resources.pdfscanner;
            this.labelName.Text = Constants.ProductName + "\r\n" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Replaces the fixed "Back" set in InitializeComponent with the current language's
            // word.
            this.menuItemBack.Text = Localization.Strings.Language.GetString(Localization.Strings.Back);
        }

        private void InitializeComponent()
        {
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemBack = new System.Windows.Forms.MenuItem();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.labelName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemBack);
            // 
            // menuItemBack
            // 
            this.menuItemBack.Text = "Back";
            this.menuItemBack.Click += new System.EventHandler(this.menuItemBack_Click);
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(88, 30);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(64, 64);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(20, 110);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(200, 40);
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // AboutForm
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.labelName);
            this.Menu = this.mainMenu;
            this.Name = "AboutForm";
            this.Text = "About";
            this.ResumeLayout(false);
        }

        private void menuItemBack_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
