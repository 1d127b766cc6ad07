/*
 * Drives the main window through its non-public event handlers by reflection, as a user would by
 * dropping files, clicking menus or moving the mouse, then checks the windows, pictures, menus,
 * status bar and files that result. xUnit builds a new instance for each test, so every test gets
 * its own shown Form1 and its own temporary folder, and Dispose removes both. Picture writes a
 * known 60x40 PNG whose red and blue halves and single lime pixel let assertions find pixels again
 * after crop, zoom, paste or save. Tests that change static TalkBack settings or registry values
 * put them back before they end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PixelWrench2;
using Xunit;

namespace Tests
{
    // The image window and the File, Edit and View jobs, driven through Form1's own handlers.
    public class ImageWindowTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form (no dashes) makes the folder unique to this instance, so files
        /// written by one test never meet another's.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "pw8_" + Guid.NewGuid().ToString("N"));
        readonly Form1 f = new Form1();

        public ImageWindowTests()
        {
            Directory.CreateDirectory(dir);
            // Showing the form and pumping messages lets whatever the form does on being shown
            // finish before any handler is called.
            f.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Child and owned windows are closed first so the form is disposed with nothing still
            // open, and the recursive delete also removes every file a test saved.
            foreach (Form c in f.MdiChildren) c.Close();
            foreach (Form o in f.OwnedForms) o.Close();
            f.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Finds a field by name whether it is public or not; GetField returns null for an unknown
        /// name, so a misspelt name fails with a NullReferenceException.
        /// </summary>
        static object Get(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Any exception thrown inside the handler reaches the test wrapped in a
        /// TargetInvocationException, which fails the test.
        /// </summary>
        object Call(string name, params object[] a) =>
            typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(f, a);

        /// <summary>
        /// The sender is the form itself or the named menu item, for handlers that look at their
        /// sender: op1_Click with "op2" receives the op2 item, and zoom_in_Click with "zoom_out"
        /// zooms out.
        /// </summary>
        void Click(string handler, string item = null) =>
            Call(handler, item == null ? f : Get(f, item), EventArgs.Empty);

        // A 60x40 picture, left half red, right half blue, with a green pixel at (10, 5).
        string Picture(string name)
        {
            // Blue fills x 30 to 59, so columns 0 to 29 stay red, and the lime pixel at (10, 5)
            // sits in the red half.
            var b = new Bitmap(60, 40, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(b)) { g.Clear(Color.Red); g.FillRectangle(Brushes.Blue, 30, 0, 30, 40); }
            b.SetPixel(10, 5, Color.Lime);
            string path = Path.Combine(dir, name);
            b.Save(path, ImageFormat.Png);
            return path;
        }

        // The keys HistoForm reads; the tests put back what they change there.
        static Microsoft.Win32.RegistryKey Key(string name) =>
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\" + name);

        /// <summary>
        /// Builds a FileDrop data object and calls the DragDrop handler directly with zero
        /// coordinates and key state, then pumps messages so the new windows settle.
        /// </summary>
        void Drop(params string[] names)
        {
            var d = new DataObject(DataFormats.FileDrop, names);
            Call("Form1_DragDrop", f, new DragEventArgs(d, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            Application.DoEvents();
        }

        /// <summary>
        /// what is "Down", "Move" or "Up"; x and y are client coordinates in the Kid window, given
        /// with the left button and one click.
        /// </summary>
        static void Mouse(Kid k, string what, int x, int y) =>
            typeof(Kid).GetMethod("Kid_Mouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(k, new object[] { k, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

        /// <summary>
        /// A drag here is one move between press and release, so the selection comes only from the
        /// end points.
        /// </summary>
        static void Drag(Kid k, int x0, int y0, int x1, int y1)
        {
            Mouse(k, "Down", x0, y0); Mouse(k, "Move", x1, y1); Mouse(k, "Up", x1, y1);
        }

        [Fact]
        public void DroppedFilesOpenInWindowsAndJoinTheRecentList()
        {
            string a = Picture("a.png"), b = Picture("b.png");
            Drop(a, b);
            // The second file dropped is the active window, and the recent list puts the newest
            // first: b in op1, a in op2.
            Assert.Equal(2, f.MdiChildren.Length);
            Assert.Equal(b, f.kid.file_name);
            Assert.Equal(Color.Lime.ToArgb(), f.kid.map.GetPixel(10, 5).ToArgb());
            Assert.Equal(b, ((MenuItem)Get(f, "op1")).Text);
            Assert.Equal(a, ((MenuItem)Get(f, "op2")).Text);
            Assert.Equal(dir, f.OpenDir);

            // the recent list opens by the item's text
            Click("op1_Click", "op2");
            // Opening a from the recent list adds a third window even though a is already open.
            Assert.Equal(3, f.MdiChildren.Length);
            Assert.Equal(a, f.kid.file_name);

            // close all leaves the menus nothing to work on
            Click("close_all_Click");
            Application.DoEvents();
            Assert.Empty(f.MdiChildren);
            // With every window closed kid is null, and crop_Click must return quietly; a throw
            // would fail the test through Call.
            Assert.Null(f.kid);
            Click("crop_Click");
        }

        [Fact]
        public void FilesOnTheCommandLineOpenOnceTheWindowIsShown()
        {
            // args is set before Show, and the file opens only after the window is shown and
            // messages are pumped.
            var g = new Form1 { args = new[] { Picture("c.png") } };
            g.Show();
            Application.DoEvents();
            Assert.Single(g.MdiChildren);
            Assert.Equal(60, g.kid.map.Width);
            // This second form is disposed here, since Dispose only cleans up f.
            g.Dispose();
        }

        [Fact]
        public void AnUnreadableFileOpensNoWindow()
        {
            string bad = Path.Combine(dir, "bad.jpg");
            // Text saved under a .jpg name cannot be read as a picture: no window opens and its
            // path does not reach the top of the recent list.
            File.WriteAllText(bad, "not a picture");
            Drop(bad);
            Assert.Empty(f.MdiChildren);
            Assert.StartsWith("Cannot open", ((StatusBarPanel)Get(f, "sbPanel1")).Text);
            Assert.NotEqual(bad, ((MenuItem)Get(f, "op1")).Text);

            // a camera file that is gone is said the same way
            Drop(Path.Combine(dir, "gone.RAW"));
            Assert.Empty(f.MdiChildren);
            Assert.StartsWith("Cannot open", ((StatusBarPanel)Get(f, "sbPanel1")).Text);
        }

        [Fact]
        public void AGifOpensAsA24BitPicture()
        {
            string gif = Path.Combine(dir, "a.gif");
            // GIF is 8-bit indexed, so the expected colour is read back from the GIF file itself,
            // not taken from the PNG.
            new Bitmap(Picture("a.png")).Save(gif, ImageFormat.Gif);
            Drop(gif);
            Assert.Equal(PixelFormat.Format24bppRgb, f.kid.map.PixelFormat);
            Assert.Equal(new Bitmap(gif).GetPixel(10, 5), f.kid.map.GetPixel(10, 5));
        }

        [Fact]
        public void CropKeepsTheDraggedRectangleAndUndoBringsThePictureBack()
        {
            Drop(Picture("a.png"));
            Kid k = f.kid;
            // Dragging from (5, 2) to (35, 22) gives a 30x20 rectangle, and the same rectangle is
            // published through TalkBack.ActiveImage.
            Drag(k, 5, 2, 35, 22);
            Assert.Equal(new Rectangle(5, 2, 30, 20), k.rect);
            Assert.Equal(new Rectangle(5, 2, 30, 20), TalkBack.ActiveImage.active_rect);
            Click("crop_Click");
            Assert.Equal(new Size(30, 20), k.map.Size);
            // After the crop, lime moves from (10, 5) to (10-5, 5-2) = (5, 3), and (29, 0) was
            // (34, 2), inside the blue half.
            Assert.Equal(Color.Lime.ToArgb(), k.map.GetPixel(5, 3).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), k.map.GetPixel(29, 0).ToArgb());
            // Once the crop is done the selection becomes the whole new picture.
            Assert.Equal(new Rectangle(0, 0, 30, 20), k.rect);
            Click("undo_Click");
            Assert.Equal(new Size(60, 40), k.map.Size);
            Assert.Equal(Color.Lime.ToArgb(), k.map.GetPixel(10, 5).ToArgb());
        }

        [Fact]
        public void ASelectionKeepsOnlyItsPartInsideThePicture()
        {
            Drop(Picture("a.png"));
            Kid k = f.kid;
            // The drag runs past the 60x40 picture, so the rectangle is cut at its edges: 50..60
            // by 30..40, 10x10.
            Drag(k, 50, 30, 90, 70);
            Assert.Equal(new Rectangle(50, 30, 10, 10), k.rect);
            // A drag wholly outside the picture leaves nothing inside, and the selection falls
            // back to the whole picture.
            Drag(k, 70, 50, 90, 70);
            Assert.Equal(new Rectangle(0, 0, 60, 40), k.rect);
        }

        [Fact]
        public void InvertSelectionMakesTheRestOfThePictureARegionAndBack()
        {
            Drop(Picture("a.png"));
            Kid k = f.kid;
            Drag(k, 5, 2, 35, 22);
            Click("invert_selection2_Click");
            // The region is everything outside the rectangle: (10, 5) lies inside the selection
            // and is left out, (50, 30) lies outside and is kept.
            Assert.False(k.region.IsVisible(10, 5));
            Assert.True(k.region.IsVisible(50, 30));
            // A second invert drops the region and brings the rectangle back unchanged.
            Click("invert_selection2_Click");
            Assert.Null(k.region);
            Assert.Equal(new Rectangle(5, 2, 30, 20), k.rect);
        }

        [Fact]
        public void CopyThenPasteOpensTheSelectionInANewWindow()
        {
            Drop(Picture("a.png"));
            Drag(f.kid, 5, 2, 35, 22);
            Click("copy_Click");
            ((MenuItem)Get(f, "menuItem16")).Checked = true;
            // menuItem16 was checked just before this, which is the Paste As Raw choice the status
            // bar reading below relies on.
            Click("paste_Click");
            Assert.Equal(2, f.MdiChildren.Length);
            Assert.Equal("Clipboard Image", f.kid.file_name);
            Assert.Equal(new Size(30, 20), f.kid.map.Size);
            Assert.Equal(Color.Lime.ToArgb(), f.kid.map.GetPixel(5, 3).ToArgb());
            // "Paste As Raw": the status bar reads the pixel as 10-bit raw, 5 * green - blue
            Mouse(f.kid, "Move", 5, 3);
            // Lime has green 255 and blue 0, so 5 * 255 - 0 = 1275.
            Assert.Equal("Raw: 1275", ((StatusBarPanel)Get(f, "sbPanel2")).Text);
        }

        [Fact]
        public void PasteWithAnEmptyClipboardOpensNothing()
        {
            // With the clipboard empty, paste must open no window and must not throw.
            Clipboard.Clear();
            Click("paste_Click");
            Assert.Empty(f.MdiChildren);
        }

        [Fact]
        public void SaveAsWritesEachFormatByItsExtension()
        {
            // These static settings are set before the drop; the TIFF check below reads the
            // comment back from the file.
            TalkBack.image_comment = "field 7";
            TalkBack.jpegquality = 100;
            TalkBack.tif_compression = 2;
            Drop(Picture("a.png"));
            // Each file is checked at (45, 20), in the blue half, with loose bounds because JPEG
            // and GIF may change colours slightly.
            foreach (string ext in new[] { ".jpg", ".tif", ".png", ".bmp", ".gif" })
            {
                string path = Path.Combine(dir, "out" + ext);
                Call("SaveAs", f.kid, path);
                using (var b = new Bitmap(path))
                {
                    Assert.Equal(new Size(60, 40), b.Size);
                    Color c = b.GetPixel(45, 20);
                    Assert.True(c.B > 200 && c.R < 50, ext + " " + c);
                    if (ext == ".jpg") Assert.Equal(ImageFormat.Jpeg, b.RawFormat);
                    if (ext == ".tif")
                    {
                        Assert.Equal(ImageFormat.Tiff, b.RawFormat);
                        Assert.Equal(Color.Lime.ToArgb(), b.GetPixel(10, 5).ToArgb());
                        // Property 0x010E holds the comment as ASCII ending in a zero byte.
                        Assert.Equal("field 7\0", System.Text.Encoding.ASCII.GetString(b.GetPropertyItem(0x010E).Value));
                    }
                }
                // Every save moves the saved path to the top of the recent list.
                Assert.Equal(path, ((MenuItem)Get(f, "op1")).Text);
            }
            // SaveDir follows the folder saved to, and the window title takes the name of the last
            // file saved.
            Assert.Equal(dir, f.SaveDir);
            Assert.Equal("out.gif", f.kid.Text);

            // a folder that is not there: nothing written, the window keeps its name
            Call("SaveAs", f.kid, Path.Combine(dir, "none", "x.jpg"));
            // The save into a folder that does not exist changes neither the title nor anything on
            // disk, only the status bar.
            Assert.Equal("out.gif", f.kid.Text);
            Assert.StartsWith("Cannot save", ((StatusBarPanel)Get(f, "sbPanel1")).Text);

            // a picture made in memory takes the comment too
            Click("newbox_Click");
            // newbox_Click makes a picture that did not come from a file, and its TIFF gets the
            // comment as well.
            Call("SaveAs", f.kid, Path.Combine(dir, "new.tif"));
            using (var b = new Bitmap(Path.Combine(dir, "new.tif")))
                Assert.Equal("field 7\0", System.Text.Encoding.ASCII.GetString(b.GetPropertyItem(0x010E).Value));
            // The comment is cleared so later tests save without one.
            TalkBack.image_comment = null;
        }

        [Fact]
        public void SaveWritesBackAndReopenReadsTheFileAgain()
        {
            string a = Picture("a.png");
            Drop(a);
            Kid k = f.kid;
            // Cropping to the left half and saving writes a 30x40 picture back over the file it
            // was opened from.
            Drag(k, 0, 0, 30, 40);
            Click("crop_Click");
            Click("save_Click");
            using (var b = new Bitmap(a)) Assert.Equal(30, b.Width);
            // The second crop is not saved, so reopening reads the 30x40 file again; lime at (10,
            // 5) was in the left half and stays there.
            Drag(k, 0, 0, 10, 10);
            Click("crop_Click");
            Click("reopen_Click");
            Assert.Equal(new Size(30, 40), k.map.Size);
            Assert.Equal(Color.Lime.ToArgb(), k.map.GetPixel(10, 5).ToArgb());
        }

        [Fact]
        public void ZoomScalesTheWindowAndItsMouse()
        {
            Drop(Picture("a.png"));
            // The zoom_in item as sender doubles the zoom from 1 to 2.
            Click("zoom_in_Click", "zoom_in");
            Assert.Equal(2f, f.kid.zoom);
            // At zoom 2 window coordinates are halved: (10, 4) becomes (5, 2) and (70, 44) becomes
            // (35, 22), giving 30x20.
            Drag(f.kid, 10, 4, 70, 44);
            Assert.Equal(new Rectangle(5, 2, 30, 20), f.kid.rect);
            // The same handler with the zoom_out item as sender halves the zoom back to 1.
            Click("zoom_in_Click", "zoom_out");
            Assert.Equal(1f, f.kid.zoom);
        }

        [Fact]
        public void ModifierKeysReachTheActiveWindow()
        {
            Drop(Picture("a.png"));
            // Key events on the main form set and clear the active window's ctrl_key flag.
            Call("Form1_KeyDown", f, new KeyEventArgs(Keys.ControlKey | Keys.Control));
            Assert.True(f.kid.ctrl_key);
            Call("Form1_KeyUp", f, new KeyEventArgs(Keys.ControlKey));
            Assert.False(f.kid.ctrl_key);
        }

        [Fact]
        public void MetadataListsThePictureAndKeepsItsPlace()
        {
            Drop(Picture("a.png"));
            Click("ShowMeta_Click");
            object kept;
            // The stored MetaLeft value is read first, with "0" when it is missing, so the last
            // line can put it back.
            using (var key = Key("PixelWrench2")) kept = key.GetValue("MetaLeft", "0");
            var list = (ListBox)Get(f.meta, "listBox1");
            // The first line of the list gives width x height and the pixel format name.
            Assert.Equal("60 x 40  Format24bppRgb", list.Items[0]);
            // Closing the window keeps its left edge, and opening it again puts it back at 123.
            f.meta.Left = 123;
            f.meta.Close();
            Click("ShowMeta_Click");
            Assert.Equal(123, f.meta.Left);
            f.meta.Close();
            using (var key = Key("PixelWrench2")) key.SetValue("MetaLeft", kept);
        }

        [Fact]
        public void TheSpyglassShowsThePatchUnderTheCursor()
        {
            Drop(Picture("a.png"));
            Click("ShowSpy_Click");
            // spysize is set after the spyglass opens; the mouse move at (10, 5) then yields an
            // 8x8 patch with the lime pixel at its centre (4, 4).
            TalkBack.spysize = 8;
            Mouse(f.kid, "Move", 10, 5);
            var box = (PictureBox)Get(f.spy, "pictureBox1");
            Assert.Equal(new Size(8, 8), box.Image.Size);
            Assert.Equal(Color.Lime.ToArgb(), ((Bitmap)box.Image).GetPixel(4, 4).ToArgb());
            // Closing the spyglass clears the TalkBack.spying flag.
            f.spy.Close();
            Assert.False(TalkBack.spying);
        }

        [Fact]
        public void FovStoresTheSpatialResolutionWhereTheHistogramReadsIt()
        {
            object kept;
            // kept is null when no value existed, and the last line then deletes the value instead
            // of writing one.
            using (var key = Key("FOV")) kept = key.GetValue("SpatialRes");
            Click("ShowFOV_Click");
            // The FOV dialog is found among the owned forms by its title.
            Form fov = f.OwnedForms.Single(o => o.Text == "FOV");
            ((TextBox)Get(fov, "res_box")).Text = "0.5";
            ((Button)Get(fov, "ok_btn")).PerformClick();
            Assert.Equal(0.5, TalkBack.Spatial_res);
            // The value is stored as text, compared with 0.5 formatted in the current culture.
            using (var key = Key("FOV")) Assert.Equal(0.5.ToString(), key.GetValue("SpatialRes"));
            using (var key = Key("FOV"))
                if (kept != null) key.SetValue("SpatialRes", kept); else key.DeleteValue("SpatialRes");
        }

        [Fact]
        public void PrintPreviewShowsTheActivePictureOnAPage()
        {
            Drop(Picture("a.png"));
            // The preview has a white margin at (50, 50), and at mid-height the left quarter of
            // the page shows the red half and the right quarter the blue half.
            Click("print_Click");
            var page = (Bitmap)((PictureBox)Get(f.pform, "preview_box")).Image;
            Assert.Equal(Color.White.ToArgb(), page.GetPixel(50, 50).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), page.GetPixel(page.Width / 4, page.Height / 2).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), page.GetPixel(page.Width * 3 / 4, page.Height / 2).ToArgb());
        }
    }
}
