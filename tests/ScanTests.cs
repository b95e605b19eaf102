using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PDF_Scanner.Tests
{
    /// <summary>
    /// Scans through the menu with the camera stand-in, whose file dialog is answered here, and
    /// sends mouse and key input the way the message loop hands it to the controls.
    /// </summary>
    static class CameraScan
    {
        /// <summary>
        /// A picture of one colour with a white top-left quarter, in a new folder: Mono's file
        /// dialog makes thumbnails of the pictures in the folder it shows (the last one used),
        /// and pressing Open meanwhile can deadlock it, so it is never shown a picture.
        /// </summary>
        public static string Picture(Color color, int width, int height)
        {
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine("camera", Guid.NewGuid().ToString())).FullName, color.Name + ".png");
            using (Bitmap picture = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.Clear(color);
                    g.FillRectangle(Brushes.White, 0, 0, width / 4, height / 4);
                }
                picture.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Answers the camera's file dialog: types picture into its file name box and presses
        /// Open, or presses Cancel when picture is null.
        /// </summary>
        public static bool Answer(Form dialog, string picture)
        {
            if (dialog.Text != "Scan Window")
            {
                return false;
            }
            if (picture == null)
            {
                return Ui.Press(dialog, "Cancel");
            }
            foreach (Control c in Ui.All(dialog))
            {
                ComboBox box = c as ComboBox;
                if (box != null && box.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    box.Text = picture;
                    return Ui.Press(dialog, "Open");
                }
            }
            return false;
        }

        /// <summary>
        /// Scan from the menu with picture in front of the camera, then waits for the thumbnails.
        /// The 5 s guard against a second scan is lifted first so that tests need not wait it out.
        /// The picture is deleted afterwards, so the next dialog shows no picture.
        /// </summary>
        public static List<Form> Scan(MainForm form, string picture)
        {
            typeof(MainForm).GetField("ScanProtection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, false);
            List<Form> seen = Ui.WithDialogs(() => Ui.Click(form, "menuItemScan"), f => Answer(f, picture) || Ui.Press(f, "OK"));
            if (picture != null)
            {
                File.Delete(picture);
            }
            Until(() =>
            {
                foreach (Control c in form.smoothListbox.Items)
                {
                    if (c is Page && Ui.Field<bool>(c, "painting"))
                    {
                        return false;
                    }
                }
                return true;
            });
            return seen;
        }

        /// <summary>
        /// Pumps until done gives true, at most 5 s.
        /// </summary>
        public static void Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Ui.Pump(50);
            }
        }

        /// <summary>
        /// A key press as the message loop delivers it to the focused control: first offered
        /// for dialog keys, then to the control, whose form previews it.
        /// </summary>
        public static void Key(Form form, Keys key)
        {
            Control focused = form;
            while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
            {
                focused = ((ContainerControl)focused).ActiveControl;
            }
            Message m = Message.Create(focused.Handle, 0x0100, (IntPtr)key, IntPtr.Zero);
            if (focused.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
            {
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(focused, new object[] { m });
            }
        }

        /// <summary>
        /// Raises MouseDown, MouseMove or MouseUp of the left button on control.
        /// </summary>
        public static void Mouse(Control control, string what, int x, int y)
        {
            typeof(Control).GetMethod("OnMouse" + what, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Deletes the files of the pages left and closes the zoom view.
        /// </summary>
        public static void CleanUp(MainForm form)
        {
            foreach (Control c in form.smoothListbox.Items)
            {
                Page page = c as Page;
                if (page != null)
                {
                    page.pageFile.DeleteFiles();
                }
            }
            form.zoomForm.Dispose();
        }

        public static Color Pixel(string file, int x, int y)
        {
            using (Bitmap bitmap = new Bitmap(file))
            {
                return bitmap.GetPixel(x, y);
            }
        }

        public static Size SizeOf(string file)
        {
            using (Bitmap bitmap = new Bitmap(file))
            {
                return bitmap.Size;
            }
        }
    }

    public class ScanTests
    {
        [Fact]
        public void ScanAddsTheCameraStillAsAFramedPage()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                using (MainForm form = new MainForm(IntPtr.Zero))
                {
                    try
                    {
                        form.Show();
                        Ui.Pump(300);
                        CameraScan.Scan(form, CameraScan.Picture(Color.Red, 400, 300));

                        Assert.Equal("1/1 PDF Scanner", form.Text);
                        Page page = Assert.IsType<Page>(Assert.Single(form.smoothListbox.Items));
                        // The page fills the list, so one page is one list height.
                        Assert.Equal(form.smoothListbox.Size, page.Size);
                        Assert.Equal(MainForm.AppPath + "data\\page01.jpg", page.pageFile.NameBig);
                        // The camera's 1280x960 still is kept as taken and stored upright.
                        Assert.Equal(new Size(1280, 960), CameraScan.SizeOf(page.pageFile.NameBig + "b"));
                        Assert.Equal(new Size(960, 1280), CameraScan.SizeOf(page.pageFile.NameBig));
                        Assert.Equal(new Size(240, 320), CameraScan.SizeOf(page.pageFile.NameSmall));

                        // The thumbnail: the photo, its shadow on the right, the delete button
                        // top left and the zoom button top right.
                        Bitmap thumbnail = (Bitmap)page.image;
                        Assert.True(thumbnail.GetPixel(thumbnail.Width / 2, thumbnail.Height / 2).R > 200);
                        Assert.Equal(Color.FromArgb(158, 165, 157), thumbnail.GetPixel(thumbnail.Width - 2, thumbnail.Height / 2));
                        Assert.Equal(Color.FromArgb(192, 57, 43), thumbnail.GetPixel(4, 4));
                        Assert.Equal(Color.FromArgb(42, 111, 176), thumbnail.GetPixel(thumbnail.Width - 8, 4));
                    }
                    finally
                    {
                        CameraScan.CleanUp(form);
                    }
                }
            });
        }

        [Fact]
        public void ScanAfterADeleteKeepsTheOtherPagesPhoto()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                using (MainForm form = new MainForm(IntPtr.Zero))
                {
                    try
                    {
                        form.Show();
                        Ui.Pump(300);
                        CameraScan.Scan(form, CameraScan.Picture(Color.Red, 400, 300));
                        CameraScan.Scan(form, CameraScan.Picture(Color.Blue, 400, 300));
                        form.smoothListbox.RemoveItem(form.smoothListbox.Items[0], false);
                        CameraScan.Scan(form, CameraScan.Picture(Color.Lime, 400, 300));

                        Page blue = (Page)form.smoothListbox.Items[0];
                        Page green = (Page)form.smoothListbox.Items[1];
                        Assert.NotEqual(blue.pageFile.NameBig, green.pageFile.NameBig);
                        Assert.True(CameraScan.Pixel(blue.pageFile.NameBig, 480, 640).B > 200);
                        Assert.True(CameraScan.Pixel(green.pageFile.NameBig, 480, 640).G > 200);
                    }
                    finally
                    {
                        CameraScan.CleanUp(form);
                    }
                }
            });
        }

        [Fact]
        public void CancelInTheCameraAddsNoPage()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                using (MainForm form = new MainForm(IntPtr.Zero))
                {
                    try
                    {
                        form.Show();
                        Ui.Pump(700);
                        List<Form> seen = Ui.WithDialogs(() => CameraScan.Key(form, Keys.Return), f => CameraScan.Answer(f, null));

                        Assert.Equal("Scan Window", Assert.Single(seen).Text);
                        Assert.Empty(form.smoothListbox.Items);
                        Assert.False(File.Exists(MainForm.AppPath + "data\\page01.jpg"));
                        Assert.Equal("0/0 PDF Scanner", form.Text);
                    }
                    finally
                    {
                        CameraScan.CleanUp(form);
                    }
                }
            });
        }

        [Fact]
        public void TwentyPagesWarnInsteadOfOpeningTheCamera()
        {
            Ui.ResetPhone();
            Ui.Run(() =>
            {
                using (MainForm form = new MainForm(IntPtr.Zero))
                {
                    try
                    {
                        form.Show();
                        Ui.Pump(300);
                        for (int i = 0; i < 20; i++)
                        {
                            form.smoothListbox.AddItem(new Label());
                        }
                        List<Form> seen = CameraScan.Scan(form, null);

                        // Only the warning comes up, no camera.
                        Assert.Equal("Warning", Assert.Single(seen).Text);
                        Assert.Contains("max number of pages", Ui.Field<string>(seen[0], "msgbox_text"));
                        Assert.Equal(20, form.smoothListbox.Items.Count);
                    }
                    finally
                    {
                        form.smoothListbox.Items.Clear();
                        CameraScan.CleanUp(form);
                    }
                }
            });
        }
    }
}
