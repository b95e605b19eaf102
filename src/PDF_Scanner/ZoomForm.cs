/*
 * Shows one scanned page at full size in a maximised form and lets the user pan it by dragging,
 * with flick momentum and an elastic snap-back at the edges. ShowPage draws the page's large
 * image, scaled by the DPI factor, into the picture box and shows the form. The mouse handlers
 * move the picture box while the button is held. A 50 ms timer drives DoAutomaticMotion, which
 * coasts with decaying velocity after release and then pulls any edge that left the client area
 * back into place. Every drag and motion step goes through ScrollItems.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace PDF_Scanner
{
	/// <summary>
	/// Summary description for ZoomForm.
	/// </summary>
	public class ZoomForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
    private System.ComponentModel.IContainer components;

    private PDF_Scanner.Controls.myButton buttonZoomOut;
    public System.Windows.Forms.PictureBox pictureBox;
    private System.Windows.Forms.Timer Animation;

    MouseEventHandler mouseDownEventHandler;  // Store the Handler handles.   
    MouseEventHandler mouseUpEventHandler;   
    MouseEventHandler mouseMoveEventHandler;

    public Bitmap bitmap;
    private PageFile myPageFile;

    /// <summary>
    /// Set when ShowPage had to call MainForm.ForceRelease to free memory; the zoom-out click then
    /// asks MainForm to repaint once and clears it.
    /// </summary>
    bool forceRepaint = false; // If true, forces a ForceRelease/ForceRepaint

    MainForm mf;

    Point mouseDownPoint = Point.Empty;
    Point previousPoint = Point.Empty;
    bool mouseIsDown = false;
    int draggedDistance = 0;
    int draggedDistanceY = 0;
    /// <summary>
    /// Allows at most one drag step per timer tick: MouseMoveHandler sets it and Animation_Tick
    /// clears it. Dropped moves leave previousPoint unchanged, so the next accepted move covers
    /// their distance. MouseUpHandler reads it to tell whether a step happened since the last tick.
    /// </summary>
    bool renderLockFlag = false;

    /// <summary>
    /// Velocities are in pixels per second. Example with the defaults: a last drag step of 4 px
    /// gives 4 × 50 = 200, capped at ±500. Each tick multiplies it by 0.9 and moves velocity × 0.05
    /// s, so 180 gives 9 px.
    /// </summary>
    float velocityX = 0, velocityY = 0;
    float keyAcceleration = 80;
    float snapBackFactor = 0.3f;
    float dragDistanceFactor = 50;
    float maxVelocity = 500;
    float deaccelerationFactor = 0.9f;

    [DllImport(@"coredll.dll")] // This is PINVOKE in managed code
    public static extern int GetAsyncKeyState(int vkey);

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.pictureBox = new System.Windows.Forms.PictureBox();
      this.Animation = new System.Windows.Forms.Timer();
      this.buttonZoomOut = new PDF_Scanner.Controls.myButton();
      this.SuspendLayout();
      // 
      // pictureBox
      // 
      this.pictureBox.Location = new System.Drawing.Point(19, 42);
      this.pictureBox.Name = "pictureBox";
      this.pictureBox.Size = new System.Drawing.Size(100, 50);
      this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveHandler);
      this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDownHandler);
      this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUpHandler);
      // 
      // Animation
      // 
      this.Animation.Enabled = true;
      this.Animation.Interval = 50;
      this.Animation.Tick += new System.EventHandler(this.Animation_Tick);
      // 
      // buttonZoomOut
      // 
      this.buttonZoomOut.Location = new System.Drawing.Point(19, 94);
      this.buttonZoomOut.Name = "buttonZoomOut";
      this.buttonZoomOut.TabIndex = 0;
      this.buttonZoomOut.Text = "Zoom Out";
      this.buttonZoomOut.Click += new System.EventHandler(this.buttonZoomOut_Click);
      this.buttonZoomOut.Resize += new System.EventHandler(this.buttonZoomOut_Resize);
      // 
      // ZoomForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(240, 294);
      this.Controls.Add(this.buttonZoomOut);
      this.Controls.Add(this.pictureBox);
      this.Location = new System.Drawing.Point(0, 0);
      this.Name = "ZoomForm";
      this.Text = "PDF Scanner";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUpHandler);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDownHandler);
      this.Resize += new System.EventHandler(this.ZoomForm_Resize);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveHandler);
      this.ResumeLayout(false);

		}
		#endregion

		public ZoomForm()
		{
			InitializeComponent();
			this.Hide();
      mouseDownEventHandler = new MouseEventHandler(MouseDownHandler);  // instantiate the handles.   
      mouseUpEventHandler = new MouseEventHandler(MouseUpHandler);   
      mouseMoveEventHandler = new MouseEventHandler(MouseMoveHandler);
      this.BackColor = MainForm.backColor;
      this.buttonZoomOut.SetRectangle(new Rectangle(0, 0, Properties.Resources.zoom1.Width * MainForm.dpiFactor, Properties.Resources.zoom1_over.Height * MainForm.dpiFactor));
      this.buttonZoomOut.Location = new Point(this.ClientSize.Width - this.buttonZoomOut.Width, 0);
		}

    public void ShowPage(PageFile pageFile, MainForm mf)
    {
      this.mf = mf;
      myPageFile = pageFile;

      
      try
      {
        bitmap = new Bitmap(pageFile.NameBig);
        // The picture box and its image are the bitmap size times MainForm.dpiFactor, and the page
        // is stretched into that image. The source bitmap is disposed once drawn, leaving the
        // picture box holding the scaled copy.
        this.pictureBox.Size = new Size(bitmap.Width * MainForm.dpiFactor, bitmap.Height * MainForm.dpiFactor);
        this.pictureBox.Left = this.pictureBox.Top = 0;
        this.pictureBox.Image = new Bitmap(bitmap.Width * MainForm.dpiFactor, bitmap.Height * MainForm.dpiFactor);
        using (Graphics g = Graphics.FromImage(pictureBox.Image))
        {
          Rectangle destRect = new Rectangle(0, 0, pictureBox.Size.Width, pictureBox.Size.Height);

          g.DrawImage(
                bitmap,
                destRect,
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                GraphicsUnit.Pixel);
        }
        bitmap.Dispose();
        this.Show();
        GC.Collect();
      }
      catch
      {
        // Out of memory. What the first try holds is freed before the retry; disposing twice
        // does no harm.
        if (bitmap != null) bitmap.Dispose();
        if (pictureBox.Image != null) pictureBox.Image.Dispose();
        // The retry has no handler of its own, so a second failure reaches the caller.
        mf.ForceRelease();
        GC.Collect();
        forceRepaint = true;

        bitmap = new Bitmap(pageFile.NameBig);
        this.pictureBox.Size = new Size(bitmap.Width * MainForm.dpiFactor, bitmap.Height * MainForm.dpiFactor);
        this.pictureBox.Left = this.pictureBox.Top = 0;
        this.pictureBox.Image = new Bitmap(bitmap.Width * MainForm.dpiFactor, bitmap.Height * MainForm.dpiFactor);
        Graphics g = Graphics.FromImage(pictureBox.Image);
        Rectangle destRect = new Rectangle(0, 0, pictureBox.Size.Width, pictureBox.Size.Height);

        g.DrawImage(
              bitmap,
              destRect,
              new Rectangle(0, 0, bitmap.Width, bitmap.Height),
              GraphicsUnit.Pixel);
        g.Dispose();
        bitmap.Dispose();
        this.Show();
      }
    }

    private void buttonZoomOut_Click(object sender, System.EventArgs e)
    {
      if (forceRepaint)
      {
        mf.ForceRepaint();
        forceRepaint = false;
      }
      this.Hide();
      pictureBox.Image.Dispose();
      GC.Collect();
    }

    private void button1_Click(object sender, System.EventArgs e)
    {
      pictureBox.Top -= 50;
      pictureBox.Left -= 50;
    }

    private void MouseDownHandler(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if(e.Button == MouseButtons.Left)
      {
        mouseIsDown = true;
        mouseDownPoint = Utils.GetAbsolute(new Point(e.X, e.Y), sender as Control, this);
        previousPoint = mouseDownPoint;
      }
    }

    private void MouseMoveHandler(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if(e.Button == MouseButtons.Left && !renderLockFlag)
      {
        renderLockFlag = true;
        // Both the picture box and the form route here, so the point goes through
        // Utils.GetAbsolute with the sender and this form. The offset is measured from the
        // previous accepted point, not the press point.
        Point abs = Utils.GetAbsolute(new Point(e.X, e.Y), sender as Control, this);
        int offsetX = abs.X - previousPoint.X;
        int offsetY = abs.Y - previousPoint.Y;
        draggedDistance = offsetX;
        draggedDistanceY = offsetY;
        ScrollItems(offsetX, offsetY);
        previousPoint = abs;
      }
    }

    private void MouseUpHandler(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if(renderLockFlag)
      {
        // Only the last accepted step sets the fling speed. Example: a final step of -12 px gives
        // -600, clamped to -500. A release with no accepted move since the last tick starts no
        // fling here.
        velocityX = Math.Min(Math.Max(dragDistanceFactor * draggedDistance, -maxVelocity), maxVelocity);
        velocityY = Math.Min(Math.Max(dragDistanceFactor * draggedDistanceY, -maxVelocity), maxVelocity);
        draggedDistance = 0;
        DoAutomaticMotion();
      }
      mouseIsDown = false;
    }

    private void ScrollItems(int offsetX, int offsetY)
    {
      if(offsetX == 0 && offsetY == 0) return;
 
      SuspendLayout();
      // Once an edge of the picture sits more than 30 px inside the client area, further movement
      // that would widen that gap is dropped. Movement back toward the edge is always allowed.
      if (((pictureBox.Left > 30) && offsetX > 0) || ((pictureBox.Right < this.ClientSize.Width -30) && offsetX < 0))
        offsetX = 0;
      if (((pictureBox.Top > 30) && offsetY > 0) || ((pictureBox.Bottom < this.ClientSize.Height - 30) && offsetY < 0))
        offsetY = 0;
      
      pictureBox.Left += offsetX;
      pictureBox.Top += offsetY;

      ResumeLayout(true);
    }

    private void Animation_Tick(object sender, System.EventArgs e)
    {
      renderLockFlag = false;
      DoAutomaticMotion();
    }

    private void DoAutomaticMotion()
    {
      if(!mouseIsDown)
      {
        velocityX *= deaccelerationFactor;
        velocityY *= deaccelerationFactor;
        float time = Animation.Interval / 1000.0f;
        float distanceX = time * velocityX;
        float distanceY = time * velocityY;
        // Reaching the 30 px overshoot limit stops the fling on that axis at once and hands over
        // to the snap-back below.
        if (((pictureBox.Left > 30) && distanceX > 0) || ((pictureBox.Right < this.ClientSize.Width - 30) && distanceX < 0))
          velocityX = 0;
        if (((pictureBox.Top > 30) && distanceY > 0) || ((pictureBox.Bottom < this.ClientSize.Height - 30) && distanceY < 0))
          velocityY = 0;
        // Coasting goes on while either axis moves at least 1 px, so a straight fling coasts too.
        // Otherwise the snap-back below runs, and any remaining distance under 1 px becomes 0 when
        // cast.
        if(Math.Abs(distanceX) >= 1 || Math.Abs(distanceY) >= 1)
        {
          ScrollItems((int)distanceX, (int)distanceY);
          return;
        }
        // Each snap-back step closes 30% of the gap, at least 1 px. Example: Left 20 gives -6,
        // then 14 gives -4, and so on down to 0. If the picture is narrower than the client, both
        // horizontal checks hold and the later one sets distanceX.
        if(pictureBox.Left > 0)
        {
          distanceX = -Math.Max(1, (int)(snapBackFactor * pictureBox.Left));
        }
        if(pictureBox.Right < this.ClientSize.Width)
        {
          distanceX = Math.Max(1, (int)(snapBackFactor * (this.ClientSize.Width - pictureBox.Right)));
        }
        if(pictureBox.Top > 0)
        {
          distanceY = -Math.Max(1, (int)(snapBackFactor * pictureBox.Top));
        }
        if(pictureBox.Bottom < this.ClientSize.Height)
        {
          distanceY = Math.Max(1, (int)(snapBackFactor * (this.ClientSize.Height - pictureBox.Bottom)));
        }
        ScrollItems((int)distanceX, (int)distanceY);
      }
    }

    public float SnapBackFactor
    {
      get
      {
        return snapBackFactor;
      }
      set
      {
        if(value <= 0 || value >= 1) throw new ArgumentException("SnapBackFactor must fall within exclusive range 0.0 < value < 1.0", "value");
        snapBackFactor = value;
      }
    }

    public float DragDistanceFactor
    {
      get
      {
        return dragDistanceFactor;
      }
      set
      {
        if(value < 1) throw new ArgumentException("DragDistanceFactor must be greater than or equal to 1.0", "value");
        dragDistanceFactor = value;
      }
    }

    public float MaxVelocity
    {
      get
      {
        return maxVelocity;
      }
      set
      {
        if(value < 1) throw new ArgumentException("MaxVelocity must be greater than or equal to 1.0", "value");
        maxVelocity = value;
      }
    }

    public float DeaccelerationFactor
    {
      get
      {
        return deaccelerationFactor;
      }
      set
      {
        // A factor of 1 or more would never slow the fling, and 0 or less would stop or reverse it
        // on the first tick.
        if(value <= 0 || value >= 1) throw new ArgumentException("DeaccelerationFactor must fall within exclusive range 0.0 < value < 1.0", "value");
        deaccelerationFactor = value;
      }
    }

    public float KeyAcceleration
    {
      get
      {
        return keyAcceleration;
      }
      set
      {
        keyAcceleration = value;
      }
    }

    private void buttonZoomOut_Resize(object sender, EventArgs e)
    {
      this.buttonZoomOut.Location = new Point(this.ClientSize.Width - this.buttonZoomOut.Width, 0);
    }

    /// <summary>
    /// Keeps the zoom-out button in the top right corner when the form resizes; the button's own
    /// Resize handler does the same when its width changes.
    /// </summary>
    private void ZoomForm_Resize(object sender, EventArgs e)
    {
      this.buttonZoomOut.Location = new Point(this.ClientSize.Width - this.buttonZoomOut.Width, 0);
    }
	}
}
