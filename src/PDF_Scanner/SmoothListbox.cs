/*
 * A vertical list with kinetic scrolling. Items are stacked in itemsPanel, and scrolling moves the
 * whole panel by changing its Top. The mouse handlers record a drag, move the panel at most once
 * per timer tick, and on release turn the last move into a velocity. The 50 ms timer then decays
 * that velocity, snaps the panel back when it is pulled past its ends, aligns it to a whole page
 * (one page being the control's height) and steps toward a target set through SelectedItem, which
 * is computed from Top.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PDF_Scanner
{
    public class SmoothListbox : UserControl
    {
        private MouseEventHandler mouseDownEventHandler;
        private MouseEventHandler mouseUpEventHandler;
        private MouseEventHandler mouseMoveEventHandler;
        private bool mouseIsDown;
        /// <summary>
        /// Holds only the Y change of the latest move, not the whole drag.
        /// </summary>
        private int draggedDistance;
        /// <summary>
        /// When set, the next mouse down starts no drag and clears it; being static, it is shared
        /// by all instances.
        /// </summary>
        public static bool skipThisClick;
        /// <summary>
        /// Set by a move and cleared on each timer tick, so the panel moves at most once per tick.
        /// </summary>
        private bool renderLockFlag;
        /// <summary>
        /// In pixels per second: each tick moves the panel by velocity times the timer interval in
        /// seconds.
        /// </summary>
        private float velocity;
        private IContainer components;
        public Panel itemsPanel;
        private Timer animationTimer;
        private Point mouseDownPoint = Point.Empty;
        private Point previousPoint = Point.Empty;
        /// <summary>
        /// Index the view is moving to, or -1 for none.
        /// </summary>
        private int pushAside = -1;
        private float keyAcceleration = 80f;
        private float snapBackFactor = 0.3f;
        private float dragDistanceFactor = 50f;
        private float maxVelocity = 500f;
        private float deaccelerationFactor = 0.9f;

        public SmoothListbox()
        {
            InitializeComponent();
            mouseDownEventHandler = new MouseEventHandler(MouseDownHandler);
            mouseUpEventHandler = new MouseEventHandler(MouseUpHandler);
            mouseMoveEventHandler = new MouseEventHandler(MouseMoveHandler);
            this.BackColor = MainForm.backColor;
            itemsPanel.BackColor = MainForm.backColor;
        }

        /// <summary>
        /// Every item must be a Page and the control must have a parent, since each page is resized
        /// to the parent's client size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            itemsPanel.Location = this.ClientRectangle.Location;
            foreach (Control control in itemsPanel.Controls)
            {
                Page page = control as Page;
                page.Resize(this.Parent.ClientSize);
            }
            LayoutItems();
        }

        /// <summary>
        /// Up and Down are not used to move the focus between the pages, so that they reach the
        /// form's KeyDown, which selects the page.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Up || keyData == Keys.Down)
            {
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void MouseDownHandler(object sender, MouseEventArgs e)
        {
            this.BackColor = MainForm.backColor;
            if (e.Button == MouseButtons.Left && !skipThisClick)
            {
                mouseIsDown = true;
                mouseDownPoint = Utils.GetAbsolute(new Point(e.X, e.Y), sender as Control, this);
                previousPoint = mouseDownPoint;
                return;
            }
            skipThisClick = false;
        }

        private void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !renderLockFlag)
            {
                renderLockFlag = true;
                Point currentPoint = Utils.GetAbsolute(new Point(e.X, e.Y), sender as Control, this);
                int delta = currentPoint.Y - previousPoint.Y;
                draggedDistance = delta;
                ScrollItems(delta);
                previousPoint = currentPoint;
            }
        }

        private void MouseUpHandler(object sender, MouseEventArgs e)
        {
            // Example: a last move of 4 px gives 50 × 4 = 200 px/s, and one of 15 px gives 750,
            // clamped to 500. The lock is still set only if a move came after the last tick, so a
            // release after the pointer rested adds no new velocity.
            if (renderLockFlag)
            {
                velocity = Math.Min(Math.Max(dragDistanceFactor * draggedDistance, -maxVelocity), maxVelocity);
                draggedDistance = 0;
                DoAutomaticMotion();
            }
            mouseIsDown = false;
        }

        /// <summary>
        /// With Height 200, pulling down is refused once Top passes 50, and pushing up once Bottom
        /// rises above 150.
        /// </summary>
        private void ScrollItems(int offset)
        {
            // Stop scrolling further once the list has been pulled too far off either edge
            if ((itemsPanel.Top > this.Height / 4 && offset > 0) || (itemsPanel.Bottom < this.Height * 0.75 && offset < 0))
            {
                offset = 0;
            }
            if (offset == 0)
            {
                return;
            }
            this.SuspendLayout();
            itemsPanel.Top += offset;
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Stacks items without gaps in collection order and sizes the panel to their total height,
        /// which is 0 with no items.
        /// </summary>
        public void LayoutItems()
        {
            int top = 0;
            foreach (Control control in itemsPanel.Controls)
            {
                control.Location = new Point(0, top);
                top += control.Height;
            }
            itemsPanel.Height = top;
        }

        /// <summary>
        /// A control already in the list throws; the new item is told its index, the last one.
        /// </summary>
        public void AddItem(Control control)
        {
            if (itemsPanel.Controls.Contains(control))
            {
                throw new ArgumentException("Each item in SmoothListbox must be a unique Control", "control");
            }
            itemsPanel.Controls.Add(control);
            LayoutItems();
            if (control is IExtendedListItem)
            {
                ((IExtendedListItem)control).PositionChanged(itemsPanel.Controls.Count - 1);
            }
            Utils.SetHandlers(this, mouseDownEventHandler, mouseUpEventHandler, mouseMoveEventHandler);
        }

        /// <summary>
        /// Lowering SelectedItem makes the view follow the moved item.
        /// </summary>
        public void MoveItemToLeft(Control control)
        {
            int index = Items.IndexOf(control);
            if (Items.Contains(control) && index > 0)
            {
                itemsPanel.Controls.SetChildIndex(control, index - 1);
                NotifyPositions();
                LayoutItems();
                SelectedItem -= 1;
            }
        }

        public void MoveItemToRight(Control control)
        {
            int index = Items.IndexOf(control);
            if (Items.Contains(control) && index < Items.Count - 1)
            {
                // The next item is moved to this index, which swaps the two: with A, B, C, moving
                // B right gives A, C, B.
                itemsPanel.Controls.SetChildIndex(Items[index + 1], index);
                NotifyPositions();
                LayoutItems();
                SelectedItem += 1;
            }
        }

        /// <summary>
        /// Expects a MainForm parent and a Page control. Top is saved to PagePositionMemory before
        /// asking. Declining only redoes the layout. Confirming deletes the page's files, then
        /// removes, unhooks and disposes the control, and renumbers the rest.
        /// </summary>
        public void RemoveItem(Control control, bool ask)
        {
            MainForm mainForm = this.Parent as MainForm;
            MainForm.PagePositionMemory = mainForm.smoothListbox.itemsPanel.Top;

            if (ask && DialogResult.Yes != MessageBox.Show(
                    PDF_Scanner.Localization.Strings.Language.GetString(PDF_Scanner.Localization.Strings.Delete_question),
                    PDF_Scanner.Localization.Strings.Language.GetString(PDF_Scanner.Localization.Strings.Delete),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                LayoutItems();
                // DoAutomaticMotion returns early while mouseIsDown is set, so clearing it lets
                // motion resume.
                mouseIsDown = false;
                return;
            }

            Page page = control as Page;
            page.pageFile.DeleteFiles();
            itemsPanel.Controls.Remove(control);
            Utils.RemoveHandlers(control, mouseDownEventHandler, mouseUpEventHandler, mouseMoveEventHandler);
            NotifyPositions();
            LayoutItems();
            control.Dispose();
            mouseIsDown = false;
        }

        /// <summary>
        /// Like RemoveItem, but with no prompt and no file deletion, and it touches neither
        /// mouseIsDown nor PagePositionMemory.
        /// </summary>
        public void RemoveItemDirectly(Control control)
        {
            itemsPanel.Controls.Remove(control);
            Utils.RemoveHandlers(control, mouseDownEventHandler, mouseUpEventHandler, mouseMoveEventHandler);
            NotifyPositions();
            LayoutItems();
            control.Dispose();
        }

        /// <summary>
        /// Items without IExtendedListItem get no call but still count toward the indexes.
        /// </summary>
        private void NotifyPositions()
        {
            for (int i = 0; i < itemsPanel.Controls.Count; i++)
            {
                IExtendedListItem item = itemsPanel.Controls[i] as IExtendedListItem;
                if (item != null)
                {
                    item.PositionChanged(i);
                }
            }
        }

        private void AnimationTick(object sender, EventArgs e)
        {
            renderLockFlag = false;
            DoAutomaticMotion();
        }

        private void DoAutomaticMotion()
        {
            if (mouseIsDown)
            {
                return;
            }

            // With the default factor 0.9, velocity 500 becomes 450, and 450 × 0.05 s = 22.5, so
            // the panel moves 22 px. Motion stops once the distance falls under 1 px, which means
            // a velocity under 20.
            velocity *= deaccelerationFactor;
            float elapsedSeconds = animationTimer.Interval / 1000f;
            float distance = elapsedSeconds * velocity;

            // Velocity is zeroed past the limits, but the distance already computed is still
            // applied on this tick.
            if (itemsPanel.Top > this.Height / 4 || itemsPanel.Bottom < this.Height * 0.75)
            {
                velocity = 0f;
            }

            if (Math.Abs(distance) >= 1f)
            {
                ScrollItems((int)distance);
                return;
            }

            // Snap back when the list has been pulled beyond its bounds
            if (itemsPanel.Top != 0)
            {
                // Example: Top 40 scrolls by -12, and the step stays at least 1 px so Top reaches
                // 0. For a panel shorter than the control, the last branch scrolls down by 30% of
                // how far Top is below 0.
                if (itemsPanel.Top > 0)
                {
                    ScrollItems(-Math.Max(1, (int)(snapBackFactor * itemsPanel.Top)));
                }
                else if (itemsPanel.Height > this.ClientSize.Height)
                {
                    int bottom = itemsPanel.Top + itemsPanel.Height;
                    if (bottom < this.ClientSize.Height)
                    {
                        ScrollItems(Math.Max(1, (int)(snapBackFactor * (this.ClientSize.Height - bottom))));
                    }
                }
                else
                {
                    ScrollItems(Math.Max(1, -(int)(snapBackFactor * itemsPanel.Top)));
                }
            }

            // Align the list to a whole page
            double fraction = (double)itemsPanel.Top / this.Height - itemsPanel.Top / this.Height;
            // Skipped while a pushAside target is pending. More than half a page past a boundary,
            // the list moves on by a tenth per tick: -0.75 with Height 200 scrolls by -15.
            if (fraction != 0d && pushAside == -1)
            {
                if (Math.Round(-fraction) == 1d)
                {
                    ScrollItems((int)(-Math.Max(1d, -(fraction * this.Height / 10d))));
                }
                else
                {
                    // Example: fraction -0.25 with Height 200 scrolls +17, back to the page
                    // boundary. Rounding up keeps the last 1 to 3 px from becoming a step of 0.
                    int step = (int)Math.Ceiling(Math.Max(-1d, -(fraction * this.Height / 3d)));
                    ScrollItems(step);
                }
            }

            // Moves 100 px per tick toward the target, comparing it with SelectedItem read from
            // Top, and clears it once they match after the step.
            if (pushAside != -1)
            {
                if (pushAside > SelectedItem)
                {
                    ScrollItems(-100);
                }
                else
                {
                    ScrollItems(100);
                }
                if (pushAside == SelectedItem)
                {
                    pushAside = -1;
                }
            }
        }

        /// <summary>
        /// Rounds -Top/Height and clamps it to the items, so Top -450 with Height 200 gives 2.25
        /// and item 2; an empty list gives -1. The setter only records an in-range target, and the
        /// timer does the moving.
        /// </summary>
        public int SelectedItem
        {
            get
            {
                if (Items.Count == 0)
                {
                    return -1;
                }
                int index = (int)Math.Round((double)(-itemsPanel.Top) / this.Height);
                if (index < 0)
                {
                    return 0;
                }
                if (index > Items.Count - 1)
                {
                    return Items.Count - 1;
                }
                return index;
            }
            set
            {
                if (value < 0 || value > Items.Count - 1)
                {
                    return;
                }
                pushAside = value;
            }
        }

        public float SnapBackFactor
        {
            get { return snapBackFactor; }
            set
            {
                if (value <= 0f || value >= 1f)
                {
                    throw new ArgumentException("SnapBackFactor must fall within exclusive range 0.0 < value < 1.0", "value");
                }
                snapBackFactor = value;
            }
        }

        public float DragDistanceFactor
        {
            get { return dragDistanceFactor; }
            set
            {
                if (value < 1f)
                {
                    throw new ArgumentException("DragDistanceFactor must be greater than or equal to 1.0", "value");
                }
                dragDistanceFactor = value;
            }
        }

        public float MaxVelocity
        {
            get { return maxVelocity; }
            set
            {
                if (value < 1f)
                {
                    throw new ArgumentException("MaxVelocity must be greater than or equal to 1.0", "value");
                }
                maxVelocity = value;
            }
        }

        /// <summary>
        /// Multiplied into velocity each tick; the open range makes a fling slow down without
        /// reversing.
        /// </summary>
        public float DeaccelerationFactor
        {
            get { return deaccelerationFactor; }
            set
            {
                if (value <= 0f || value >= 1f)
                {
                    throw new ArgumentException("DeaccelerationFactor must fall within exclusive range 0.0 < value < 1.0", "value");
                }
                deaccelerationFactor = value;
            }
        }

        public float KeyAcceleration
        {
            get { return keyAcceleration; }
            set { keyAcceleration = value; }
        }

        public Control.ControlCollection Items
        {
            get { return itemsPanel.Controls; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer starts enabled at 50 ms, which sets both the fling step size and how often a
        /// drag may move the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.itemsPanel = new Panel();
            this.animationTimer = new Timer(this.components);
            this.SuspendLayout();
            // 
            // itemsPanel
            // 
            this.itemsPanel.BackColor = Color.White;
            this.itemsPanel.Location = new Point(3, 3);
            this.itemsPanel.Name = "itemsPanel";
            this.itemsPanel.Size = new Size(166, 191);
            // 
            // animationTimer
            // 
            this.animationTimer.Enabled = true;
            this.animationTimer.Interval = 50;
            this.animationTimer.Tick += new EventHandler(this.AnimationTick);
            // 
            // SmoothListbox
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.itemsPanel);
            this.Name = "SmoothListbox";
            this.Size = new Size(174, 200);
            this.ResumeLayout(false);
        }
    }
}
