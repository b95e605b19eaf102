/*
 * Exercises the page list and a scanned page: the page menu, the thumbnail's corner buttons,
 * keyboard and drag selection, and the zoom view. Most tests show a fresh main form and add pages
 * with CameraScan.Scan from solid 400×300 pictures. Rotation and shading repaint in the
 * background, so each check first waits on the page's painting field, the form title or a
 * position. The try/finally around each form test calls CameraScan.CleanUp even when an assertion
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PDF_Scanner.Tests
{
    public class PageTests
    {
        /// <summary>
        /// A label that records the last index PositionChanged gave it; it is -1 until the list
        /// reports one.
        /// </summary>
        private sealed class PlacedItem : Label, IExtendedListItem
        {
            public int Place = -1;

            public void PositionChanged(int index)
            {
                Place = index;
            }
        }

        [Fact]
        public void ListItemsAreToldTheirPlaceWhenAddedAndMoved()
        {
            Ui.Run(() =>
            {
                using (SmoothListbox list = new SmoothListbox())
                {
                    PlacedItem[] items = { new PlacedItem(), new PlacedItem(), new PlacedItem() };
                    foreach (PlacedItem item in items)
                    {
                        list.AddItem(item);
                        // Each item must learn its index as soon as it is added.
                        Assert.Equal(list.Items.IndexOf(item), item.Place);
                    }
                    // Moving the last item left and the first item right shifts several places,
                    // and every item must then hold its current index.
                    list.MoveItemToLeft(items[2]);
                    list.MoveItemToRight(items[0]);
                    foreach (PlacedItem item in items)
                    {
                        Assert.Equal(list.Items.IndexOf(item), item.Place);
                    }
                }
            });
        }

        [Fact]
        public void PageMenuTurnsShadesResetsMovesAndDeletesThePage()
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
                        // Items[1] is the blue page, the second one scanned.
                        Page page = (Page)form.smoothListbox.Items[1];
                        string big = page.pageFile.NameBig;
                        // The centre pixel of the 960×1280 portrait image is the baseline for the
                        // shading checks.
                        Color taken = CameraScan.Pixel(big, 480, 640);

                        // Rotate turns the big image to 1280×960 and rebuilds the thumbnail at a
                        // quarter of each side, 320×240.
                        Ui.Click(page, "menuItemRotate");
                        CameraScan.Until(() => !Ui.Field<bool>(page, "painting"));
                        Assert.Equal(new Size(1280, 960), CameraScan.SizeOf(big));
                        Assert.Equal(new Size(320, 240), CameraScan.SizeOf(page.pageFile.NameSmall));

                        Ui.Click(page, "menuItemDarken");
                        CameraScan.Until(() => !Ui.Field<bool>(page, "painting"));
                        // Darken must lower blue by about 20, between 17 and 23 below the
                        // baseline, at the centre, which after the turn is (640, 480).
                        Assert.InRange((int)CameraScan.Pixel(big, 640, 480).B, taken.B - 23, taken.B - 17);
                        Ui.Click(page, "menuItemLighten");
                        CameraScan.Until(() => !Ui.Field<bool>(page, "painting"));
                        // Lighten must bring blue back to within 3 of the baseline, allowing for
                        // small rounding.
                        Assert.InRange((int)CameraScan.Pixel(big, 640, 480).B, taken.B - 3, taken.B + 3);

                        // Restore must undo the rotation too, giving a 960×1280 image in portrait
                        // orientation.
                        Ui.Click(page, "menuItemRestore");
                        CameraScan.Until(() => !Ui.Field<bool>(page, "painting"));
                        Assert.Equal(new Size(960, 1280), CameraScan.SizeOf(big));
                        Assert.Equal(Orientation.Portrait, page.pageFile.orientation);

                        // With two pages, moving the second left puts it first, and moving it
                        // right puts it back.
                        Ui.Click(page, "menuItemMoveLeft");
                        Assert.Equal(0, form.smoothListbox.Items.IndexOf(page));
                        Ui.Click(page, "menuItemMoveRight");
                        Assert.Equal(1, form.smoothListbox.Items.IndexOf(page));

                        // Delete asks first; No keeps the page.
                        List<Form> asked = Ui.WithDialogs(() => Ui.Click(page, "menuItemDelete"), f => Ui.Press(f, "No"));
                        Assert.Equal("Delete?", Ui.Field<string>(Assert.Single(asked), "msgbox_text"));
                        Assert.Equal(2, form.smoothListbox.Items.Count);
                        // The thumbnail's top-left button deletes too; Yes removes the page and its files.
                        PictureBox picture = Ui.Field<PictureBox>(page, "PicBox");
                        // A press at (3, 3), in the thumbnail's top-left corner, must raise
                        // exactly one question.
                        Assert.Single(Ui.WithDialogs(() => CameraScan.Mouse(picture, "Down", 3, 3), f => Ui.Press(f, "Yes")));
                        Assert.Single(form.smoothListbox.Items);
                        // Yes must remove the big image, its companion with a trailing "b" and the
                        // thumbnail.
                        Assert.False(File.Exists(big));
                        Assert.False(File.Exists(big + "b"));
                        Assert.False(File.Exists(page.pageFile.NameSmall));
                    }
                    finally
                    {
                        CameraScan.CleanUp(form);
                    }
                }
            });
        }

        [Fact]
        public void UpDownAndDraggingSelectAPageAndTheTitleCountsIt()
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
                        // The title shows the selected page over the count; after two scans the
                        // second page is selected.
                        CameraScan.Until(() => form.Text == "2/2 PDF Scanner");
                        Assert.Equal("2/2 PDF Scanner", form.Text);

                        // Up must select the first page, and Down must select the second again.
                        CameraScan.Key(form, Keys.Up);
                        CameraScan.Until(() => form.Text == "1/2 PDF Scanner");
                        Assert.Equal("1/2 PDF Scanner", form.Text);
                        CameraScan.Key(form, Keys.Down);
                        CameraScan.Until(() => form.Text == "2/2 PDF Scanner");
                        Assert.Equal("2/2 PDF Scanner", form.Text);

                        // Dragging the second page down by more than half a page brings the first.
                        PictureBox picture = Ui.Field<PictureBox>(form.smoothListbox.Items[1], "PicBox");
                        // Pressed at y 20 and moved in steps of 40 up to 180, which is 160 pixels
                        // down, with pauses between the moves.
                        CameraScan.Mouse(picture, "Down", 100, 20);
                        for (int y = 60; y <= 180; y += 40)
                        {
                            Ui.Pump(60);
                            CameraScan.Mouse(picture, "Move", 100, y);
                        }
                        CameraScan.Mouse(picture, "Up", 100, 180);
                        // After release, the list must settle with its panel at the top and the
                        // first page selected.
                        CameraScan.Until(() => form.Text == "1/2 PDF Scanner" && form.smoothListbox.itemsPanel.Top == 0);
                        Assert.Equal("1/2 PDF Scanner", form.Text);
                        Assert.Equal(0, form.smoothListbox.itemsPanel.Top);
                    }
                    finally
                    {
                        CameraScan.CleanUp(form);
                    }
                }
            });
        }

        [Fact]
        public void ZoomViewShowsThePagePansToItsEdgesAndZoomsOut()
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
                        Page page = (Page)form.smoothListbox.Items[0];
                        PictureBox thumbnail = Ui.Field<PictureBox>(page, "PicBox");
                        // A press and release near the thumbnail's top-right corner opens the zoom
                        // view.
                        CameraScan.Mouse(thumbnail, "Down", thumbnail.Width - 3, 3);
                        CameraScan.Mouse(thumbnail, "Up", thumbnail.Width - 3, 3);

                        ZoomForm zoom = form.zoomForm;
                        Assert.True(zoom.Visible);
                        // The zoom view shows the full 960×1280 big image, and its centre pixel
                        // must match the file's.
                        Assert.Equal(new Size(960, 1280), zoom.pictureBox.Image.Size);
                        Assert.Equal(CameraScan.Pixel(page.pageFile.NameBig, 480, 640), ((Bitmap)zoom.pictureBox.Image).GetPixel(480, 640));

                        // A drag moves the page with the finger, and letting go flings it on,
                        // also straight sideways.
                        CameraScan.Mouse(zoom.pictureBox, "Down", 100, 100);
                        Ui.Pump(60);
                        CameraScan.Mouse(zoom.pictureBox, "Move", 60, 100);
                        // A 40-pixel move left shifts the picture at once to (-40, 0), with no
                        // vertical change.
                        Assert.Equal(new Point(-40, 0), zoom.pictureBox.Location);
                        CameraScan.Mouse(zoom.pictureBox, "Up", 60, 100);
                        // After release the picture must keep moving left past -100 and stay at
                        // top 0.
                        CameraScan.Until(() => zoom.pictureBox.Left < -100);
                        Assert.True(zoom.pictureBox.Left < -100);
                        Assert.Equal(0, zoom.pictureBox.Top);

                        // Pulled past the far corner, it settles with that corner in view.
                        CameraScan.Mouse(zoom.pictureBox, "Down", 100, 100);
                        Ui.Pump(60);
                        // Moving far beyond the image overshoots; after release the picture must
                        // settle with its right and bottom edges on the client edges.
                        CameraScan.Mouse(zoom.pictureBox, "Move", -2000, -2000);
                        CameraScan.Mouse(zoom.pictureBox, "Up", -2000, -2000);
                        CameraScan.Until(() => zoom.pictureBox.Right == zoom.ClientSize.Width && zoom.pictureBox.Bottom == zoom.ClientSize.Height);
                        Assert.Equal(zoom.ClientSize.Width, zoom.pictureBox.Right);
                        Assert.Equal(zoom.ClientSize.Height, zoom.pictureBox.Bottom);

                        Control zoomOut = Ui.Field<Control>(zoom, "buttonZoomOut");
                        // The zoom-out button must sit flush with the right edge.
                        Assert.Equal(zoom.ClientSize.Width, zoomOut.Right);
                        // OnClick is non-public, so it is invoked by reflection to raise Click
                        // without a mouse.
                        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(zoomOut, new object[] { EventArgs.Empty });
                        // Zooming out must hide the zoom view.
                        Assert.False(zoom.Visible);
                    }
                    finally
                    {
                        CameraScan.CleanUp(form);
                    }
                }
            });
        }
    }
}
