// Stand-in for Microsoft.WindowsCE.Forms: SendMessage hands the message to the WndProc of the window that has the handle.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wparam;
            m.LParam = lparam;
            return m;
        }
    }

    public class MessageWindow
    {
        public static void SendMessage(ref Message m)
        {
            Control control = Control.FromHandle(m.HWnd);
            if (control == null)
            {
                return;
            }
            // WndProc is protected; Mono gives no public way to send a message to a window.
            System.Windows.Forms.Message message = System.Windows.Forms.Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
            object[] args = new object[] { message };
            control.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, args);
            m.Result = ((System.Windows.Forms.Message)args[0]).Result;
        }
    }
}
