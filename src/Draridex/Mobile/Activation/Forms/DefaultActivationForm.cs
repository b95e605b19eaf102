/*
 * Shows a licence dialog built from the ActivationArgs it is given: the product name in a header,
 * the device serial, and a trial line worked out from the trial key and maximum count. Activate
 * asks LicenseActivator to activate, then closes with Yes on success or shows the server's
 * message. Buy builds the shop links and opens the buy link through xdg-open.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Draridex.Mobile.Activation.Forms
{
    /// <summary>
    /// The licence dialog: the product, the device serial and the trial's state. Continue closes
    /// with Yes, Exit with No. It writes no trial key and no licence.
    /// </summary>
    public class DefaultActivationForm : Form
    {
        private ActivationArgs _Args;
        private Panel panelHeader;
        private Label labelHeader;
        private Panel panelBody;
        private Label labelSerial;
        private Label labelTrial;
        private Button buttonActivate;
        private Button buttonBuy;
        private Button buttonContinue;
        private Button buttonExit;

        public DefaultActivationForm(ActivationArgs args)
        {
            // _Args is kept for the two button handlers, which pass it on unchanged.
            _Args = args;
            InitializeComponent();
            labelHeader.Text = args.ProductName;
            labelSerial.Text = "Device serial: " + args.DeviceSerialNumber;
            labelTrial.Text = TrialText(new TrialPeriod(args.TrialKey, args.TrialMaxCount));
            // Buy is shown only when the product offers buying, and its handler passes the same
            // flag on when it builds the links.
            buttonBuy.Visible = args.SupportsBuy;
        }

        public Font HeaderFont
        {
            get { return labelHeader.Font; }
            set { labelHeader.Font = value; }
        }

        public Color BodyBackColor
        {
            get { return panelBody.BackColor; }
            set { panelBody.BackColor = value; }
        }

        private static string TrialText(TrialPeriod trial)
        {
            int count = trial.Count;
            // A count of -1 means the trial has not begun; any other count shows the days left
            // while InTrial holds, and "Trial ended" otherwise.
            if (count == -1)
            {
                return "Trial not started";
            }
            if (trial.InTrial)
            {
                return string.Format("Trial: {0} days left", count);
            }
            return "Trial ended";
        }

        private void InitializeComponent()
        {
            this.panelHeader = new Panel();
            this.labelHeader = new Label();
            this.panelBody = new Panel();
            this.labelSerial = new Label();
            this.labelTrial = new Label();
            this.buttonActivate = new Button();
            this.buttonBuy = new Button();
            this.buttonContinue = new Button();
            this.buttonExit = new Button();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.Controls.Add(this.labelHeader);
            this.panelHeader.Dock = DockStyle.Top;
            this.panelHeader.Height = 30;
            // 
            // labelHeader
            // 
            this.labelHeader.Dock = DockStyle.Fill;
            this.labelHeader.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panelBody
            // 
            this.panelBody.Controls.Add(this.labelSerial);
            this.panelBody.Controls.Add(this.labelTrial);
            this.panelBody.Controls.Add(this.buttonActivate);
            this.panelBody.Controls.Add(this.buttonBuy);
            this.panelBody.Controls.Add(this.buttonContinue);
            this.panelBody.Controls.Add(this.buttonExit);
            this.panelBody.Dock = DockStyle.Fill;
            // 
            // labelSerial
            // 
            this.labelSerial.Location = new Point(8, 8);
            this.labelSerial.Size = new Size(224, 20);
            // 
            // labelTrial
            // 
            this.labelTrial.Location = new Point(8, 32);
            this.labelTrial.Size = new Size(224, 20);
            // 
            // buttonActivate
            // 
            this.buttonActivate.Location = new Point(8, 64);
            this.buttonActivate.Size = new Size(108, 28);
            this.buttonActivate.Text = "Activate";
            this.buttonActivate.Click += new EventHandler(this.buttonActivate_Click);
            // 
            // buttonBuy
            // 
            this.buttonBuy.Location = new Point(124, 64);
            this.buttonBuy.Size = new Size(108, 28);
            this.buttonBuy.Text = "Buy";
            this.buttonBuy.Click += new EventHandler(this.buttonBuy_Click);
            // 
            // buttonContinue
            // 
            this.buttonContinue.DialogResult = DialogResult.Yes;
            this.buttonContinue.Location = new Point(8, 100);
            this.buttonContinue.Size = new Size(108, 28);
            this.buttonContinue.Text = "Continue";
            // 
            // buttonExit
            // 
            this.buttonExit.DialogResult = DialogResult.No;
            this.buttonExit.Location = new Point(124, 100);
            this.buttonExit.Size = new Size(108, 28);
            this.buttonExit.Text = "Exit";
            // 
            // DefaultActivationForm
            // 
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.panelBody);
            this.Controls.Add(this.panelHeader);
            this.Name = "DefaultActivationForm";
            this.ResumeLayout(false);
        }

        private void buttonActivate_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so a successful activation ends the
            // dialog just as Continue would.
            LicenseActivatorResultArgs result = LicenseActivator.Activate(_Args);
            if (result.Activated)
            {
                this.DialogResult = DialogResult.Yes;
                return;
            }
            MessageBox.Show(result.ServerMessage, "Activate", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }

        private void buttonBuy_Click(object sender, EventArgs e)
        {
            LicenseActivator.InitialiazeUrls(_Args.ProductCode, _Args.ProductName, _Args.ProductLang, _Args.PartnerCode, _Args.ProductVersion, _Args.DeviceSerialNumber, _Args.StatisticsFilename, _Args.SupportsBuy);
            // Mono 6.8 never hands a URL given to Process.Start on to xdg-open, so xdg-open is started itself.
            Process.Start("xdg-open", LicenseActivator.BuyOnlineUrl);
        }
    }
}
