using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PDF_Scanner.Tests
{
    /// <summary>
    /// Runs a test on a thread of its own that owns its forms, and answers the dialogs the
    /// program opens on the way.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// The stand-in phone is a GSM phone with no trial key and English chosen.
        /// </summary>
        public static void ResetPhone()
        {
            Registry.CurrentUser.CreateSubKey(@"ControlPanel\Phone").SetValue("Features", 33998808);
            Registry.CurrentUser.CreateSubKey(@"System\State\Shell").DeleteValue("ThirdBootKey", false);
            Registry.CurrentUser.CreateSubKey("PDF Scanner").SetValue("Language", "en");
            // The program keeps its string table once loaded; this makes it load again.
            typeof(MainForm).Assembly.GetType("PDF_Scanner.Localization.Strings").GetProperty("Language").SetValue(null, null);
        }

        public static void StartTrial(int days)
        {
            Registry.CurrentUser.CreateSubKey(@"System\State\Shell").SetValue("ThirdBootKey", DateTime.Now.AddDays(days).AddMinutes(-5).Ticks.ToString());
        }

        public static void Run(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(120000))
            {
                throw new TimeoutException("The UI thread did not finish.");
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error is TargetInvocationException ? error.InnerException : error).Throw();
            }
        }

        /// <summary>
        /// Calls action while each form that opens meanwhile goes to answer, which gives back
        /// true once it has dealt with it. The forms seen are returned in order.
        /// </summary>
        public static List<Form> WithDialogs(Action action, Func<Form, bool> answer)
        {
            List<Form> seen = new List<Form>();
            List<Form> before = new List<Form>();
            foreach (Form f in Application.OpenForms) before.Add(f);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (!before.Contains(f) && !seen.Contains(f) && f.Visible && answer(f))
                    {
                        seen.Add(f);
                        break;
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Clicks the button of a dialog whose text is one of texts.
        /// </summary>
        public static bool Press(Form form, params string[] texts)
        {
            foreach (Control c in All(form))
            {
                Button b = c as Button;
                if (b != null && Array.IndexOf(texts, b.Text.Replace("&", "")) >= 0)
                {
                    b.PerformClick();
                    return true;
                }
            }
            return false;
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static void Click(object owner, string menuItem)
        {
            Field<MenuItem>(owner, menuItem).PerformClick();
        }
    }
}
