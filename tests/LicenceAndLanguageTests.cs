/*
 * Drives the main form's licence, shop, about, language and help menu items inside a UI run, and
 * checks what their dialogs show and which addresses reach the browser. The nested Browser puts a
 * shell script first on PATH and in BROWSER; the script appends each address it gets to a log.
 * Tests that expect links create a Browser before the run and call Opened after it, which polls
 * that log. Start builds and shows a main form, Texts flattens menu captions for whole-menu
 * comparisons, and Uptime reads the seconds of use from a statistics text. The last two tests
 * cover the file-based resource manager and the substring helper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Draridex.Mobile.Activation.Forms;
using Draridex.Mobile.Info;
using Xunit;

namespace PDF_Scanner.Tests
{
    /// <summary>
    /// The licence dialog, the shop links, the language switch and help.
    /// </summary>
    public class LicenceAndLanguageTests
    {
        /// <summary>
        /// A browser of its own: a script, put first on the PATH as xdg-open and named by BROWSER,
        /// that writes each address it is given as a line of a log.
        /// </summary>
        private sealed class Browser : IDisposable
        {
            /// <summary>
            /// Each instance gets its own directory, so logs of different Browser instances do not
            /// mix.
            /// </summary>
            private readonly string _Dir = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// The PATH found at construction, which Dispose puts back.
            /// </summary>
            private readonly string _Path = Environment.GetEnvironmentVariable("PATH");

            public Browser()
            {
                Directory.CreateDirectory(_Dir);
                string script = Path.Combine(_Dir, "xdg-open");
                // The script appends its first argument as one line, so Opened can count addresses
                // by lines. Log is read here, which works because the field initializer has
                // already set _Dir.
                File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$1\" >> \"" + Log + "\"\n");
                // Waiting for chmod makes the script executable before any click can launch it.
                System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
                // Putting the directory first makes this xdg-open be found before any other on
                // PATH.
                Environment.SetEnvironmentVariable("PATH", _Dir + ":" + _Path);
                Environment.SetEnvironmentVariable("BROWSER", script);
                // The help viewer path is relative to the test assembly's directory, and Dispose
                // clears it again.
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "../stubs/help-viewer"));
            }

            public string Log
            {
                get { return Path.Combine(_Dir, "log"); }
            }

            /// <summary>
            /// The addresses opened so far, once count of them are there (at most 5 s).
            /// </summary>
            public string[] Opened(int count)
            {
                // Polls every 50 ms for up to 100 rounds, about 5 s, until the log exists and
                // holds at least count lines. The script runs in its own process, so its lines can
                // arrive after the click returns.
                for (int i = 0; i < 100 && (!File.Exists(Log) || File.ReadAllLines(Log).Length < count); i++)
                {
                    System.Threading.Thread.Sleep(50);
                }
                // After a timeout it returns whatever was logged, or an empty array, so the
                // caller's count assertions show the shortfall.
                return File.Exists(Log) ? File.ReadAllLines(Log) : new string[0];
            }

            public void Dispose()
            {
                // Restores PATH, clears the other two variables and deletes the script and log
                // with their directory.
                Environment.SetEnvironmentVariable("PATH", _Path);
                Environment.SetEnvironmentVariable("BROWSER", null);
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
                Directory.Delete(_Dir, true);
            }
        }

        /// <summary>
        /// IntPtr.Zero is passed as the form's constructor argument.
        /// </summary>
        private static MainForm Start()
        {
            MainForm form = new MainForm(IntPtr.Zero);
            form.Show();
            Ui.Pump(300);
            return form;
        }

        /// <summary>
        /// Collects captions in menu order, so a whole menu can be compared with one Assert.Equal.
        /// </summary>
        private static List<string> Texts(Menu.MenuItemCollection items)
        {
            List<string> texts = new List<string>();
            foreach (MenuItem item in items)
            {
                texts.Add(item.Text);
            }
            return texts;
        }

        /// <summary>
        /// Activation is refused, so the dialog stays open; Buy must open exactly one address, and
        /// Continue must leave the main form open.
        /// </summary>
        [Fact]
        public void ActivateShowsSerialAndTrialStateTheRefusalAndBuyThenContinueReturns()
        {
            Ui.ResetPhone();
            using (Browser browser = new Browser())
            {
                Ui.Run(() =>
                {
                    MainForm form = Start();
                    List<string> texts = new List<string>();
                    // A message box has its text recorded and OK pressed; the activation form has
                    // its serial and trial labels recorded before its buttons are pressed.
                    List<Form> seen = Ui.WithDialogs(() => Ui.Click(form, "menuItemActivate"), f =>
                    {
                        if (!(f is DefaultActivationForm))
                        {
                            texts.Add(Ui.Field<string>(f, "msgbox_text"));
                            return Ui.Press(f, "OK");
                        }
                        texts.Add(Ui.Field<Label>(f, "labelSerial").Text);
                        texts.Add(Ui.Field<Label>(f, "labelTrial").Text);
                        // Pressed after this answer returns, so that the refusal Activate waits on
                        // is answered in turn.
                        f.BeginInvoke((MethodInvoker)delegate
                        {
                            Ui.Press(f, "Activate");
                            Ui.Press(f, "Buy");
                            Ui.Press(f, "Continue");
                        });
                        return true;
                    });
                    // Two forms are expected, the activation form and the refusal message, so
                    // texts holds the serial, the trial state and then the refusal.
                    Assert.Equal(2, seen.Count);
                    Assert.Equal(new[] { "Device serial: " + DeviceInfo.GetInfo().SerialNumber, "Trial not started", "The licence service refused to activate this device." }, texts);
                    // Continue returns to the main form instead of closing the program.
                    Assert.False(form.IsDisposed);
                    form.Close();
                });
                // Read after the run because the script writes the log on its own; only Buy is
                // expected to open an address, and that address must carry the product field.
                string[] opened = browser.Opened(1);
                Assert.Single(opened);
                Assert.Contains("product=250050&", opened[0]);
            }
        }

        [Fact]
        public void ExitInTheLicenceDialogClosesTheProgramOnlyWhenNoTrialRuns()
        {
            Ui.ResetPhone();
            // With seven trial days left, Exit must leave the main form open.
            Ui.StartTrial(7);
            Ui.Run(() =>
            {
                MainForm form = Start();
                string trial = null;
                Ui.WithDialogs(() => Ui.Click(form, "menuItemActivate"), f =>
                {
                    trial = Ui.Field<Label>(f, "labelTrial").Text;
                    return Ui.Press(f, "Exit");
                });
                Assert.Equal("Trial: 7 days left", trial);
                Assert.False(form.IsDisposed);
                // With the trial reset, the same Exit must now dispose the main form.
                Ui.ResetPhone();
                Ui.WithDialogs(() => Ui.Click(form, "menuItemActivate"), f => Ui.Press(f, "Exit"));
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void ShopLinksSaveTheStatisticsAskFirstAndOpenThreeAddressesOfThisProduct()
        {
            Ui.ResetPhone();
            using (Browser browser = new Browser())
            {
                string stats = null;
                Ui.Run(() =>
                {
                    MainForm form = Start();
                    // Answering No must open nothing; the later count of exactly three addresses
                    // depends on that.
                    List<Form> seen = Ui.WithDialogs(() => Ui.Click(form, "menuItemBuy"), f => Ui.Press(f, "No"));
                    Assert.Equal("Connect to the Internet?", Ui.Field<string>(seen[0], "msgbox_text"));
                    // Three seconds of use, to be counted into the statistics before the first link.
                    typeof(MainForm).GetField("startTick", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, Environment.TickCount - 3000);
                    // Read after startTick is moved back but before any link, so this uptime is
                    // the baseline; each link must send statistics that count the extra three
                    // seconds.
                    stats = File.ReadAllText(MainForm.AppPath + "\\pdfscanner.sts");
                    // Each shop item asks the same question, and Yes lets it open its address.
                    foreach (string item in new[] { "menuItemBuy", "menuItemUpdate", "menuItemMoreApps" })
                    {
                        Ui.WithDialogs(() => Ui.Click(form, item), f => Ui.Press(f, "Yes"));
                    }
                    form.Close();
                });
                string[] opened = browser.Opened(3);
                Assert.Equal(3, opened.Length);
                // Three distinct addresses, one for each item and none repeated.
                Assert.Equal(3, new HashSet<string>(opened).Count);
                foreach (string url in opened)
                {
                    Assert.Contains("product=250050&", url);
                    // Every address must carry the partner, language, assembly version and device
                    // serial as consecutive query fields.
                    Assert.Contains("&partner=00&lang=1&version=" + typeof(MainForm).Assembly.GetName().Version + "&serial=" + DeviceInfo.GetInfo().SerialNumber + "&", url);
                    // The statistics went along as saved after the three seconds were counted.
                    Assert.True(Uptime(Uri.UnescapeDataString(url.Substring(url.IndexOf("&stats=") + 7))) >= Uptime(stats) + 3);
                }
            }
        }

        [Fact]
        public void AboutShowsPictureNameAndVersionAndBackReturnsToTheMainForm()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                MainForm form = Start();
                Bitmap picture = null;
                string name = null;
                List<Form> seen = Ui.WithDialogs(() => Ui.Click(form, "menuItemAbout"), f =>
                {
                    // Copied while the dialog is still open, before Back closes it.
                    picture = new Bitmap(Ui.Field<PictureBox>(f, "pictureBox").Image);
                    name = Ui.Field<Label>(f, "labelName").Text;
                    Ui.Click(f, "menuItemBack");
                    return true;
                });
                Assert.IsType<AboutForm>(Assert.Single(seen));
                Assert.True(seen[0].IsDisposed);
                Assert.Equal("PDF Scanner\r\n" + typeof(MainForm).Assembly.GetName().Version, name);
                // The expected picture comes by reflection from the non-public static pdfscanner
                // property of the program's resources class.
                Bitmap expected = (Bitmap)typeof(MainForm).Assembly.GetType("PDF_Scanner.Properties.Resources").GetProperty("pdfscanner", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Assert.Equal(expected.Size, picture.Size);
                // Compared pixel by pixel, because Bitmap equality compares references, not
                // contents.
                for (int x = 0; x < expected.Width; x++)
                {
                    for (int y = 0; y < expected.Height; y++)
                    {
                        Assert.Equal(expected.GetPixel(x, y), picture.GetPixel(x, y));
                    }
                }
                // Back must leave the main form open and visible.
                Assert.False(form.IsDisposed);
                Assert.True(form.Visible);
                form.Close();
            });
        }

        /// <summary>
        /// The "b" entry of a statistics text: the seconds of use.
        /// </summary>
        internal static int Uptime(string stats)
        {
            // Takes the second semicolon-separated field and drops its first two characters. For
            // an input such as "a=5;b=42", the field "b=42" gives 42. Text with fewer than two
            // fields throws.
            return int.Parse(stats.Split(';')[1].Substring(2));
        }

        [Fact]
        public void DeutschRenamesEveryMenuAndPageMenuHoldsAtTheNextStartAndHelpOpensTheGermanPage()
        {
            Ui.ResetPhone();
            // A unique path for a blank 60×80 JPEG, used as the page's picture file.
            string still = Path.Combine(Path.GetTempPath(), "page-" + Guid.NewGuid().ToString("N") + ".jpg");
            using (Bitmap bitmap = new Bitmap(60, 80))
            {
                bitmap.Save(still, ImageFormat.Jpeg);
            }
            using (Browser browser = new Browser())
            {
                Ui.Run(() =>
                {
                    MainForm form = Start();
                    // The page is added straight to the list, and the loop waits up to 100 rounds
                    // while its painting field is true, so the page is idle before the language
                    // switch.
                    Page page = new Page(form.Size, new PageFile(still));
                    form.smoothListbox.AddItem(page);
                    for (int i = 0; i < 100 && Ui.Field<bool>(page, "painting"); i++)
                    {
                        Ui.Pump(50);
                    }
                    // Switching to German must rename the main menu, its submenu and the page's
                    // context menu in place.
                    Ui.Click(form, "menuItemGerman");
                    Assert.Equal(new[] { "Scannen", "Menü" }, Texts(form.Menu.MenuItems));
                    Assert.Equal(new[] { "Neues Projekt", "Per E-Mail senden", "Speichern unter", "Online kaufen", "Aktivieren", "Nach Updates suchen", "Weitere Programme", "Sprache", "Hilfe", "Info", "Beenden" }, Texts(form.Menu.MenuItems[1].MenuItems));
                    Assert.Equal(new[] { "Nach oben", "Nach unten", "Löschen", "Drehen", "Vergrößern", "Abdunkeln", "Aufhellen", "Zurücksetzen" }, Texts(Ui.Field<ContextMenu>(page, "contextMenu").MenuItems));
                    form.Close();

                    // The next start loads its string table anew.
                    typeof(MainForm).Assembly.GetType("PDF_Scanner.Localization.Strings").GetProperty("Language").SetValue(null, null);
                    // The restarted form must come up in German, so the language choice persists
                    // across starts.
                    form = Start();
                    Assert.Equal(new[] { "Scannen", "Menü" }, Texts(form.Menu.MenuItems));
                    // No dialog is expected from Help; the address it hands the browser is checked
                    // after the run.
                    Assert.Empty(Ui.WithDialogs(() => Ui.Click(form, "menuItemHelp"), f => Ui.Press(f, "OK")));
                    form.Close();
                });
                string[] opened = browser.Opened(1);
                Assert.Single(opened);
                // The logged argument is a file path, and that file must be the German help page.
                Assert.Contains("<html lang=\"de\">", File.ReadAllText(opened[0]));
            }
            // Reset again so the German choice does not carry into other tests.
            Ui.ResetPhone();
        }

        [Fact]
        public void ResourceManagerHandsOverStringsAndIconsOfItsOwnFilesAlsoAsynchronously()
        {
            // A 16×16 icon is written as Icons.resources in a temporary directory and loaded by
            // its base name "Icons" from that directory.
            string dir = Path.Combine(Path.GetTempPath(), "resources-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (Bitmap bitmap = new Bitmap(16, 16))
            using (Icon icon = Icon.FromHandle(bitmap.GetHicon()))
            using (System.Resources.ResourceWriter writer = new System.Resources.ResourceWriter(Path.Combine(dir, "Icons.resources")))
            {
                writer.AddResource("Scanner", icon);
            }
            PDF_Scanner.Localization.Resources.ResourceManager icons = PDF_Scanner.Localization.Resources.ResourceManager.LoadFileBasedResources("Icons", dir, "en");
            // The strings come from the program's own Language.en file beside the test assembly.
            PDF_Scanner.Localization.Resources.ResourceManager texts = PDF_Scanner.Localization.Resources.ResourceManager.LoadFileBasedResources("Language.en", Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "en");
            try
            {
                using (Icon icon = icons.GetIcon("Scanner"))
                {
                    Assert.Equal(new Size(16, 16), icon.Size);
                }
                List<object> given = new List<object>();
                // One signal for each asynchronous call, so the wait fails after 5 s if either
                // callback never runs.
                System.Threading.CountdownEvent done = new System.Threading.CountdownEvent(2);
                // The callbacks may run on other threads, so the shared list is locked.
                texts.GetStringAsync("Send_Via_Email", delegate(object value) { lock (given) given.Add(value); done.Signal(); });
                icons.GetIconAsync("Scanner", delegate(object value) { lock (given) given.Add(value); done.Signal(); });
                Assert.True(done.Wait(5000));
                Assert.Contains("Send via Email", given);
                // The English text and exactly one icon must both arrive, in either order.
                Assert.Single(given.FindAll(value => value is Icon));
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary directory is removed.
                icons.Dispose();
                texts.Dispose();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void StringInBetweenKeepsWhatFollowsTheEndMarker()
        {
            // With both flags false the delimiters are dropped, and the last element keeps
            // everything after the first '>', semicolon included; with both flags true the match
            // keeps its '<' and '>'.
            Assert.Equal(new[] { "b", "c;d" }, Draridex.Mobile.HelperMethods.String.GetStringInBetween("<", ">", "a<b>c;d", false, false));
            Assert.Equal(new[] { "<b>", "c;d" }, Draridex.Mobile.HelperMethods.String.GetStringInBetween("<", ">", "a<b>c;d", true, true));
        }
    }
}
