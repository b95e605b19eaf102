/*
 * Opens the main form on the UI thread that Ui.Run makes and checks its title, its menu layout and
 * its English menu text, including under the invariant culture.
 */
using System;
using Xunit;

namespace PDF_Scanner.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormComesUpTitledWithNoPages()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                using (MainForm form = new MainForm(IntPtr.Zero))
                {
                    form.Show();
                    Ui.Pump(700);
                    Assert.Equal("0/0 PDF Scanner", form.Text);
                    Assert.Equal("Scan", form.Menu.MenuItems[0].Text);
                    // The second top-level menu holds eleven items, with Send via Email second.
                    Assert.Equal(11, form.Menu.MenuItems[1].MenuItems.Count);
                    Assert.Equal("Send via Email", form.Menu.MenuItems[1].MenuItems[1].Text);
                }
            });
        }

        [Fact]
        public void MainFormComesUpInEnglishUnderACultureWithNoName()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                // The invariant culture has an empty name, and the menu is still expected in
                // English; the thread ends with the test, and the ResetPhone after it makes the
                // strings load again.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                using (MainForm form = new MainForm(IntPtr.Zero))
                {
                    form.Show();
                    Assert.Equal("Send via Email", form.Menu.MenuItems[1].MenuItems[1].Text);
                }
            });
            Ui.ResetPhone();
        }
    }
}
