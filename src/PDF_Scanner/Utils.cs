using System.Drawing;
using System.Windows.Forms;

namespace PDF_Scanner
{
    public static class Utils
    {
        /// <summary>
        /// Turns a point given in the coordinates of control into the coordinates of target.
        /// </summary>
        public static Point GetAbsolute(Point point, Control control, Control target)
        {
            if (control == null || control == target)
            {
                return point;
            }
            return target.PointToClient(control.PointToScreen(point));
        }

        /// <summary>
        /// Hooks the three mouse handlers to control and all its children, so that dragging any
        /// of them moves the list. A handler already hooked is taken off first, so none runs twice.
        /// </summary>
        public static void SetHandlers(Control control, MouseEventHandler mouseDown, MouseEventHandler mouseUp, MouseEventHandler mouseMove)
        {
            RemoveHandlers(control, mouseDown, mouseUp, mouseMove);
            control.MouseDown += mouseDown;
            control.MouseUp += mouseUp;
            control.MouseMove += mouseMove;
            foreach (Control child in control.Controls)
            {
                SetHandlers(child, mouseDown, mouseUp, mouseMove);
            }
        }

        public static void RemoveHandlers(Control control, MouseEventHandler mouseDown, MouseEventHandler mouseUp, MouseEventHandler mouseMove)
        {
            control.MouseDown -= mouseDown;
            control.MouseUp -= mouseUp;
            control.MouseMove -= mouseMove;
            foreach (Control child in control.Controls)
            {
                RemoveHandlers(child, mouseDown, mouseUp, mouseMove);
            }
        }
    }
}
