/*
 * Drives the main form on a separate STA thread through Ui.Run, puts in pages by writing
 * single-colour JPEG stills into the program's data folder, and checks what Save As, Send via
 * Email, New Project and Exit leave behind. SavePages adds the pages and answers dialogs. The
 * tests pass its Answer, or callbacks of their own, to Ui.WithDialogs, which polls the open forms
 * on a timer while a menu click runs. Registry values set by Ui.ResetPhone and Ui.StartTrial
 * decide whether saving and sending get past the licence dialog, so each UI test resets them
 * before it opens the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Draridex.Mobile.Activation;
using Draridex.Mobile.Activation.Forms;
using Xunit;

namespace PDF_Scanner.Tests
{
    /// <summary>
    /// Pages put into the list the way MainForm.Scan adds a camera still, and the dialogs of
    /// Save As, Send via Email and New Project.
    /// </summary>
    static class SavePages
    {
        /// <summary>
        /// Pumps messages for 300 ms after showing the form so its startup work has run before
        /// pages are added; it is called inside Ui.Run so the form belongs to that thread.
        /// </summary>
        public static MainForm Start()
        {
            MainForm form = new MainForm(IntPtr.Zero);
            form.Show();
            Ui.Pump(300);
            return form;
        }

        /// <summary>
        /// Writes a portrait still of one colour as data\pageNN.jpg (with the "b" copy Scan makes)
        /// and adds it as the next page.
        /// </summary>
        public static Page Add(MainForm form, Color color)
        {
            // The number is one more than the current item count, in two digits: with two pages
            // already in the list, the third still goes to data\page03.jpg.
            string path = MainForm.AppPath + "data\\page" + (form.smoothListbox.Items.Count + 1).ToString("00") + ".jpg";
            using (Bitmap still = new Bitmap(60, 80))
            {
                using (Graphics g = Graphics.FromImage(still))
                {
                    g.Clear(color);
                }
                still.Save(path, ImageFormat.Jpeg);
            }
            // Overwrite is true, so a copy left by an earlier run does not make File.Copy throw.
            File.Copy(path, path + "b", true);
            Page page = new Page(form.ClientSize, new PageFile(path));
            form.smoothListbox.AddItem(page);
            Painted(page);
            return page;
        }

        /// <summary>
        /// Waits (at most 5 s) until the page's background thread is done with its files.
        /// </summary>
        public static void Painted(Page page)
        {
            // Polls the private painting flag every 50 ms for at most 100 rounds; if the flag
            // stays set, the loop just ends and the test goes on without failing here.
            for (int i = 0; i < 100 && Ui.Field<bool>(page, "painting"); i++)
            {
                Ui.Pump(50);
            }
        }

        /// <summary>
        /// The licence dialog goes on, a message box is acknowledged, any other dialog is
        /// cancelled and a compose window is closed, so that no test waits on a dialog.
        /// </summary>
        public static bool Answer(Form form)
        {
            // Press walks the dialog's controls in tree order and clicks the first button whose
            // text matches any of the three, so the order of the texts does not set the priority.
            if (Ui.Press(form, "Continue", "OK", "Cancel"))
            {
                return true;
            }
            // With no such button, closing the form still counts as handled, so WithDialogs
            // records it in seen and does not offer it again.
            form.Close();
            return true;
        }

        public static string Message(Form box)
        {
            // Ui.Field finds the field by reflection and fails with an exception if the box's type
            // has no field of that name.
            return Ui.Field<string>(box, "msgbox_text");
        }
    }

    /// <summary>
    /// Checks the PDF that Save As writes, how colour values are formatted, and that CreatePDF
    /// reports failure.
    /// </summary>
    public class SaveTests
    {
        [Fact]
        public void SaveAsWritesThePagesInListOrderIntoOnePdf()
        {
            Ui.ResetPhone();
            // A trial with seven days left lets Save As past the licence check instead of showing
            // the licence dialog.
            Ui.StartTrial(7);
            // A unique temporary name keeps repeated runs from reading each other's output.
            string path = Path.Combine(Path.GetTempPath(), "SaveTests-" + Guid.NewGuid().ToString("N") + ".pdf");
            Ui.Run(() =>
            {
                MainForm form = SavePages.Start();
                Page[] pages = { SavePages.Add(form, Color.Red), SavePages.Add(form, Color.Green), SavePages.Add(form, Color.Blue) };
                // Rotating the middle page makes it landscape, which shows up below as the swapped
                // MediaBox of the second page.
                Ui.Click(pages[1], "menuItemRotate");
                SavePages.Painted(pages[1]);
                // The Save As dialog's file box is recognised by its default text, filled with the
                // temp path, and Save is pressed; any other dialog, here the success message, goes
                // to SavePages.Answer.
                List<Form> seen = Ui.WithDialogs(() => Ui.Click(form, "menuItemSave"), f =>
                {
                    foreach (Control c in Ui.All(f))
                    {
                        if (c is ComboBox && c.Text == "New Document.pdf")
                        {
                            c.Text = path;
                            return Ui.Press(f, "Save");
                        }
                    }
                    return SavePages.Answer(f);
                });
                // Exactly two dialogs, the file dialog and then the confirmation, so no licence or
                // error dialog came up.
                Assert.Equal(2, seen.Count);
                Assert.Equal("Save As", seen[0].Text);
                Assert.Equal("PDF successfully created", SavePages.Message(seen[1]));

                // Latin-1 keeps every byte as one character, so offsets and JPEG bytes compare.
                Encoding bytes = Encoding.GetEncoding("iso-8859-1");
                // The file is deleted as soon as it is read, so a failing check below does not
                // leave it behind.
                string pdf = bytes.GetString(File.ReadAllBytes(path));
                File.Delete(path);
                // The header must match these exact bytes, including the carriage-return line
                // ends.
                Assert.StartsWith("%PDF-1.4\r%\xE2\xE3\xCF\xD3\r\n", pdf);
                // Each JPEG is searched for verbatim, so a still that was re-encoded gives -1 and
                // fails; starting from 0, each later page must sit after the one before.
                int last = 0;
                foreach (Page p in pages)
                {
                    int at = pdf.IndexOf(bytes.GetString(File.ReadAllBytes(p.pageFile.NameBig)), StringComparison.Ordinal);
                    Assert.True(at > last, "each page's JPEG follows the one before it");
                    last = at;
                }
                // Portrait pages and the rotated page must appear in list order, because
                // MediaBoxes returns boxes in file order.
                Assert.Equal(new[] { "595 842", "842 595", "595 842" }, MediaBoxes(pdf));

                // Each xref entry points at its object, and startxref at the table.
                int xref = int.Parse(pdf.Substring(pdf.LastIndexOf("startxref\r\n") + 11).Split('\r')[0]);
                string[] lines = pdf.Substring(xref).Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Equal("xref", lines[0]);
                // "0 12" means twelve entries from object 0: the free entry and objects 1 to 11.
                Assert.Equal("0 12", lines[1]);
                for (int n = 1; n <= 11; n++)
                {
                    Assert.StartsWith(n + " 0 obj", pdf.Substring(int.Parse(lines[2 + n].Substring(0, 10))));
                }
                form.Close();
            });
        }

        /// <summary>
        /// Collects the text between the 15-character prefix "/MediaBox [0 0 " and the next ']' for
        /// each match, in file order; a PDF without boxes gives an empty list.
        /// </summary>
        private static List<string> MediaBoxes(string pdf)
        {
            List<string> boxes = new List<string>();
            for (int at = pdf.IndexOf("/MediaBox [0 0 "); at >= 0; at = pdf.IndexOf("/MediaBox [0 0 ", at + 1))
            {
                boxes.Add(pdf.Substring(at + 15, pdf.IndexOf(']', at) - at - 15));
            }
            return boxes;
        }

        [Fact]
        public void ColourOperandsTakeAPointUnderACommaCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as decimal separator, yet 128/255 = 0.50196 must come
            // out as "0.502", and 0 and 255 as "0" and "1".
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                ColorSpec color = new ColorSpec(128, 0, 255);
                Assert.Equal(new[] { "0.502", "0", "1" }, new[] { color.red, color.green, color.blue });
            }
            finally
            {
                // Restoring the culture in finally keeps it from leaking into other tests on this
                // thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CreatePdfIsFalseWhenAPageCannotBeRead()
        {
            string path = Path.Combine(Path.GetTempPath(), "SaveTests-" + Guid.NewGuid().ToString("N") + ".pdf");
            // The page names a JPEG that was never written, so reading it fails, and CreatePDF is
            // expected to return false rather than throw.
            List<PageFile> pages = new List<PageFile> { new PageFile(path + ".jpg") };
            Assert.False(PDF.CreatePDF(pages, path));
            // Removes any output CreatePDF may have begun; File.Delete does nothing if the file is
            // absent.
            File.Delete(path);
        }
    }

    public class SendTests
    {
        [Fact]
        public void SendWritesTheFirstFreeDocumentAndOpensTheComposeWindowWithIt()
        {
            Ui.ResetPhone();
            Ui.StartTrial(7);
            // Relative paths resolve against the working directory; deleting both first means the
            // first send should take Document1.pdf and the second Document2.pdf.
            string[] names = { "My Documents\\Document1.pdf", "My Documents\\Document2.pdf" };
            foreach (string name in names)
            {
                File.Delete(name);
            }
            List<string> listed = new List<string>();
            Ui.Run(() =>
            {
                MainForm form = SavePages.Start();
                SavePages.Add(form, Color.Red);
                List<Form> seen = Ui.WithDialogs(() =>
                {
                    Ui.Click(form, "menuItemSend");
                    Ui.Click(form, "menuItemSend");
                    // The pump lets the second compose window come up before WithDialogs stops its
                    // timer.
                    Ui.Pump(500);
                }, f =>
                {
                    // Only the compose window has a control named attachments; its first item is
                    // recorded in the order the windows appear.
                    ListBox attachments = f.Controls["attachments"] as ListBox;
                    if (attachments != null)
                    {
                        listed.Add((string)attachments.Items[0]);
                    }
                    return SavePages.Answer(f);
                });
                // One compose window for each send, and no licence dialog, because the trial is
                // running.
                Assert.Equal(2, seen.Count);
                form.Close();
            });
            for (int i = 0; i < names.Length; i++)
            {
                // An attachment is listed as full path and then size, e.g. a 1234-byte file reads
                // "<full path> (1234 bytes)".
                Assert.Equal(string.Format("{0} ({1} bytes)", Path.GetFullPath(names[i]), new FileInfo(names[i]).Length), listed[i]);
                Assert.StartsWith("%PDF-1.4", File.ReadAllText(names[i]));
                File.Delete(names[i]);
            }
        }
    }

    public class NewProjectTests
    {
        [Fact]
        public void NewProjectAsksThenRemovesEveryPageAndItsFiles()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                MainForm form = SavePages.Start();
                List<string> files = new List<string>();
                foreach (Color color in new[] { Color.Red, Color.Green, Color.Blue })
                {
                    PageFile pageFile = SavePages.Add(form, color).pageFile;
                    // Each page owns three files: the still, its small version and the "b" copy.
                    files.AddRange(new[] { pageFile.NameBig, pageFile.NameSmall, pageFile.NameBig + "b" });
                }
                Assert.True(files.TrueForAll(File.Exists));
                // Answering Yes to the single confirmation must empty the list and delete every
                // file gathered above.
                List<Form> seen = Ui.WithDialogs(() => Ui.Click(form, "menuItemNew"), f => Ui.Press(f, "Yes"));
                Assert.Single(seen);
                Assert.Equal("New Project", seen[0].Text);
                Assert.Empty(form.smoothListbox.Items);
                // Comparing with an empty list makes a failure print the files still present.
                Assert.Equal(new List<string>(), files.FindAll(File.Exists));
                form.Close();
            });
        }
    }

    public class ExitTests
    {
        [Fact]
        public void ExitAsksThenCountsTheUptimeRemovesEveryPageAndItsFilesAndCloses()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                MainForm form = SavePages.Start();
                List<string> files = new List<string>();
                foreach (Color color in new[] { Color.Red, Color.Green })
                {
                    // These pages go through the scan path, so the program itself writes their
                    // files.
                    CameraScan.Scan(form, CameraScan.Picture(color, 400, 300));
                }
                foreach (Page page in form.smoothListbox.Items)
                {
                    files.AddRange(new[] { page.pageFile.NameBig, page.pageFile.NameSmall, page.pageFile.NameBig + "b" });
                }
                // Two pages with three files each makes 6.
                Assert.Equal(6, files.FindAll(File.Exists).Count);

                // Answering No must leave the form open with both pages and all their files.
                List<Form> seen = Ui.WithDialogs(() => Ui.Click(form, "menuItemExit"), f => Ui.Press(f, "No"));
                Assert.Equal("Are you sure you want to exit?", SavePages.Message(Assert.Single(seen)));
                Assert.False(form.IsDisposed);
                Assert.Equal(2, form.smoothListbox.Items.Count);
                Assert.True(files.TrueForAll(File.Exists));

                // Three seconds of use, to be counted into the statistics on the way out.
                typeof(MainForm).GetField("startTick", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, Environment.TickCount - 3000);
                // The statistics are read before the exit that is answered Yes, so the uptime
                // after closing can be compared with the uptime before.
                string stats = File.ReadAllText(MainForm.AppPath + "\\pdfscanner.sts");
                Assert.Single(Ui.WithDialogs(() => Ui.Click(form, "menuItemExit"), f => Ui.Press(f, "Yes")));
                Assert.True(form.IsDisposed);
                Assert.Equal(new List<string>(), files.FindAll(File.Exists));
                Assert.True(LicenceAndLanguageTests.Uptime(File.ReadAllText(MainForm.AppPath + "\\pdfscanner.sts")) >= LicenceAndLanguageTests.Uptime(stats) + 3);
            });
        }
    }

    public class LicenceGateTests
    {
        [Fact]
        public void WithNoTrialSaveAndSendShowTheLicenceDialogAndWriteNothing()
        {
            // ResetPhone deletes the trial key, so no trial is running.
            Ui.ResetPhone();
            File.Delete("My Documents\\Document1.pdf");
            Ui.Run(() =>
            {
                MainForm form = SavePages.Start();
                SavePages.Add(form, Color.Red);
                List<Form> seen = Ui.WithDialogs(() =>
                {
                    Ui.Click(form, "menuItemSave");
                    Ui.Click(form, "menuItemSend");
                }, SavePages.Answer);
                Assert.Equal(2, seen.Count);
                Assert.All(seen, f => Assert.IsType<DefaultActivationForm>(f));
                Assert.False(File.Exists("My Documents\\Document1.pdf"));
                form.Close();
            });
        }

        [Fact]
        public void TrialRunsOnlyWhileTwoToMaxCountDaysAreLeft()
        {
            Ui.ResetPhone();
            // The same TrialPeriod is asked again after each registry change, so InTrial has to
            // read the key afresh. StartTrial(2) stores an expiry two days minus five minutes
            // ahead, which counts as in trial, while 1 day or MaxCount + 1 days does not.
            TrialPeriod trial = new TrialPeriod(Constants.TrialKey, Constants.TrialMaxCount);
            Ui.StartTrial(Constants.TrialMaxCount + 1);
            Assert.False(trial.InTrial);
            Ui.StartTrial(2);
            Assert.True(trial.InTrial);
            Ui.StartTrial(1);
            Assert.False(trial.InTrial);
            // Clears the key written here so it does not carry into later tests.
            Ui.ResetPhone();
        }
    }
}
