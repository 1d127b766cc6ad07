/*
 * Drives PixelWrench2's edit tools window, histogram form and image window (Kid) by calling their
 * private handlers through reflection, then checks pixel values. Each test builds flat-coloured
 * bitmaps and hands them to EditTools through SendToEdit, or to a Kid attached to a Form1. It then
 * fires the button, slider, panel or mouse handlers a user would, and reads the result from
 * GetTempFromEdit, the Kid's map or the histogram arrays. Settings such as colour, tool choice,
 * brush width and gamma are TalkBack statics shared by every form. For that reason, each test sets
 * the statics it relies on before it acts.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using PixelWrench2;
using Xunit;

namespace Tests
{
    // The edit tools, histogram, special tools, clone, text and clipboard filters, driven through
    // the forms' own handlers.
    public class EditToolsTests
    {
        /// <summary>
        /// Instance members of any visibility, so the forms' private handlers and fields can be
        /// reached from the tests.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Looks the method up by name alone, so an overloaded name makes GetMethod throw
        /// AmbiguousMatchException. An exception from the handler arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        /// <summary>
        /// A misspelt field name makes GetField return null, and the test then fails with
        /// NullReferenceException rather than a clear message.
        /// </summary>
        static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        /// <summary>
        /// Tests that need an alpha channel or an unsupported layout pass their own pixel format;
        /// the rest get 24bpp RGB.
        /// </summary>
        static Bitmap Flat(int w, int h, Color c, PixelFormat f = PixelFormat.Format24bppRgb)
        {
            var b = new Bitmap(w, h, f);
            using (var g = Graphics.FromImage(b)) g.Clear(c);
            return b;
        }

        static EditTools Tools(Bitmap b, Rectangle r)
        {
            // monitor_gamma is a shared static that another test may have changed, so it is reset
            // to 1 before each EditTools is built.
            TalkBack.monitor_gamma = 1;
            var et = new EditTools();
            // The whole bitmap goes in along with the selection rectangle the filters are limited
            // to.
            et.SendToEdit(b, r, null);
            return et;
        }

        // Picks a slider filter by its button, sets trackBar1 and releases the slider.
        static void Slide(EditTools et, string button, int value)
        {
            // The clicked button is passed as sender, which is how set_action_Click tells the
            // filters apart.
            Call(et, "set_action_Click", Get<Button>(et, button), EventArgs.Empty);
            Get<TrackBar>(et, "trackBar1").Value = value;
            // Filter results are read after this call, so the value set on the slider has no
            // effect until the release handler runs.
            Call(et, "trackBar1_MouseUp", Get<TrackBar>(et, "trackBar1"), null);
        }

        static Kid Image(Form1 f, Bitmap b)
        {
            // Scale 1 and an empty property list keep the window plain.
            var k = new Kid(f, b, 1, "test", ".", new PropertyItem[0], false);
            // Made Form1's current kid so the menu handlers called on f act on this image.
            f.kid = k;
            return k;
        }

        static void Mouse(Kid k, MouseButtons button, params Point[] path)
        {
            // One argument array serves every call: only the point in slot 0 changes between
            // calls, while the event args and the false flag stay the same.
            var args = new object[] { path[0], new MouseEventArgs(button, 1, 0, 0, 0), false };
            Call(k, "ToolMouseDown", args);
            // The first point is both the press and the first move, so a one-point path still
            // makes one move before the release.
            foreach (var p in path) { args[0] = p; Call(k, "ToolMouseMove", args); }
            Call(k, "ToolMouseUp", args);
        }

        [Fact]
        public void SliderFilterRunsInGraf3ThroughLateBind()
        {
            // The ld_btn filter at 120 turns grey 100 into 120 in the preview while editmap still
            // reads 100. So a filter writes only to the temporary copy until it is committed.
            var et = Tools(Flat(16, 16, Color.FromArgb(100, 100, 100)), new Rectangle(0, 0, 16, 16));
            Slide(et, "ld_btn", 120);
            Assert.Equal(120, et.GetTempFromEdit().GetPixel(8, 8).R);
            Assert.Equal(100, et.editmap.GetPixel(8, 8).R);
        }

        [Fact]
        public void FlipAfterAFilterMirrorsThePreview()
        {
            var b = Flat(16, 8, Color.Red, PixelFormat.Format32bppArgb);
            // Left half red, right half blue; after the flip the blue half should start at x = 0.
            using (var g = Graphics.FromImage(b)) g.FillRectangle(Brushes.Blue, 8, 0, 8, 8);
            var et = Tools(b, new Rectangle(0, 0, 16, 8));
            Slide(et, "gam_btn", 120);
            Call(et, "flip_btn_Click", null, EventArgs.Empty);
            Assert.Equal(255, et.GetTempFromEdit().GetPixel(0, 0).B);
            // Rotating after a filter and a flip still swaps the preview's sides, so 16x8 becomes
            // 8x16.
            Call(et, "rotate_btn_Click", null, EventArgs.Empty);
            Assert.Equal(new Size(8, 16), et.GetTempFromEdit().Size);
        }

        [Fact]
        public void EachFilterGetsTheSliderRangeItsCodeNeeds()
        {
            // topomap needs a tall picture
            var et = Tools(Flat(16, 300, Color.FromArgb(100, 100, 100)), new Rectangle(0, 0, 16, 300));
            var t1 = Get<TrackBar>(et, "trackBar1");
            var t2 = Get<TrackBar>(et, "trackBar2");
            // freerotate puts trackBar1 at 0..358 and starts it at 179, where the preview keeps
            // its 16-pixel width.
            Call(et, "set_action_Click", Get<Button>(et, "freerotate_btn"), EventArgs.Empty);
            Assert.Equal(new[] { 0, 358, 179 }, new[] { t1.Minimum, t1.Maximum, t1.Value });
            Assert.Equal(16, et.GetTempFromEdit().Width);
            // The 300-pixel height of this picture lets topo_btn set trackBar2's minimum to 10.
            Call(et, "set_action_Click", Get<Button>(et, "topo_btn"), EventArgs.Empty);
            Assert.Equal(10, t2.Minimum);
            Call(et, "set_action_Click", Get<Button>(et, "scale_btn"), EventArgs.Empty);
            Assert.Equal(new[] { 1, 199, 100 }, new[] { t2.Minimum, t2.Maximum, t2.Value });
            // contrast starts at 0..255, which leaves the picture as it is
            Call(et, "set_action_Click", Get<Button>(et, "cont_btn"), EventArgs.Empty);
            Assert.Equal(0, t1.Value);
            Assert.Equal(100, et.GetTempFromEdit().GetPixel(3, 3).G);
            // the colour key: grey levels 0..99 keep their pixels, the rest are tinted
            Call(et, "set_action_Click", Get<Button>(et, "colorkey_btn"), EventArgs.Empty);
            // Scrolling trackBar1 to 200 past trackBar2's 100 pushes trackBar2 up to 200, so the
            // key range's low end never exceeds its high end.
            t1.Value = 200; t2.Value = 100;
            Call(et, "trackBar1_Scroll", t1, EventArgs.Empty);
            Assert.Equal(200, t2.Value);
            TalkBack.color = Color.FromArgb(255, 0, 0);
            TalkBack.drop_transparency = 0;
            // With the range 0..99, grey 100 lies outside it and is tinted red to (100,0,0) at
            // zero transparency.
            t1.Value = 0; t2.Value = 99;
            Call(et, "trackBar1_MouseUp", t1, null);
            Assert.Equal(Color.FromArgb(100, 0, 0).ToArgb(), et.GetTempFromEdit().GetPixel(3, 3).ToArgb());
            // Raising the top to 100 brings grey 100 inside the range, so it keeps its
            // (100,100,100).
            t2.Value = 100;
            Call(et, "trackBar1_MouseUp", t1, null);
            Assert.Equal(Color.FromArgb(100, 100, 100).ToArgb(), et.GetTempFromEdit().GetPixel(3, 3).ToArgb());
        }

        [Fact]
        public void OkCommitsIntoTheImageWithUndoAndCancelShowsTheOriginal()
        {
            var f = new Form1();
            var k = Image(f, Flat(16, 16, Color.FromArgb(100, 100, 100)));
            var et = Tools(k.map, k.rect);
            // The tools are owned by f, registered as f.etools and shown, as the OK, cancel and
            // repaint paths expect.
            et.Owner = f;
            f.etools = et;
            et.Show();
            Slide(et, "ld_btn", 150);
            // After OK and a repaint the image holds 150 and activeForm drops to 0. editmap is
            // also a different bitmap from k.map, so later edits do not reach the committed image.
            Call(et, "is_ok_btn_Click", null, EventArgs.Empty);
            Call(f, "Form1_Paint", f, null);
            Assert.Equal(150, k.map.GetPixel(4, 4).R);
            Assert.Equal(0, TalkBack.activeForm);
            Assert.NotSame(et.editmap, k.map);

            Slide(et, "ld_btn", 180);
            // A second filter at 180 is cancelled. With activeForm set back to 1, the repaint
            // shows the preview at the committed 150, not at 180.
            Call(et, "not_ok_btn_Click", null, EventArgs.Empty);
            TalkBack.activeForm = 1;
            Call(f, "Form1_Paint", f, null);
            Assert.Equal(150, k.preview.GetPixel(4, 4).R);
            Assert.Equal(150, k.map.GetPixel(4, 4).R);
            // Undo goes back past the OK commit to 100, so committing records an undo step.
            k.Undo();
            Assert.Equal(100, k.map.GetPixel(4, 4).R);
            // closing the tools drops the preview
            et.Close();
            Call(f, "Form1_Paint", f, null);
            Assert.Null(k.preview);
            f.Dispose();
        }

        [Fact]
        public void CurveStrokeRemapsTheCheckedChannels()
        {
            var et = Tools(Flat(8, 8, Color.FromArgb(100, 50, 200)), new Rectangle(0, 0, 8, 8));
            // Green is left out of the curve; red and blue still follow it.
            Get<CheckBox>(et, "gbox").Checked = false;
            var panel = Get<Panel>(et, "curv_panel");
            // a falling line: level x comes out as 255 - x
            Call(et, "curv_panel_MouseDown", panel, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // The panel's y runs from 0 to 190, so y = x * 190 / 255 traces the line from (0,0) to
            // (255,190).
            for (int x = 0; x <= 255; x += 5)
                Call(et, "curv_panel_MouseMove", panel, new MouseEventArgs(MouseButtons.Left, 1, x, x * 190 / 255, 0));
            Call(et, "curv_panel_MouseUp", panel, new MouseEventArgs(MouseButtons.Left, 1, 255, 190, 0));
            Color c = et.GetTempFromEdit().GetPixel(4, 4);
            // Red 100 comes out near 255 - 100 = 155 and blue 200 near 55. The ranges allow for
            // rounding along the stroke, and green stays 50.
            Assert.InRange(c.R, 152, 158);
            Assert.Equal(50, c.G);
            Assert.InRange(c.B, 52, 58);
        }

        [Fact]
        public void HistogramCountsThePixelsOfTheSelection()
        {
            var b = Flat(10, 10, Color.FromArgb(200, 0, 0));
            // Left five columns red 200, right five blue 50: fifty pixels each.
            using (var g = Graphics.FromImage(b)) g.FillRectangle(new SolidBrush(Color.FromArgb(0, 0, 50)), 5, 0, 5, 10);
            var h = new HistoForm();
            h.SendToHisto(b, new Rectangle(0, 0, 10, 10), null);
            Assert.Equal(50, h.red_ary[200]);
            Assert.Equal(50, h.red_ary[0]);
            Assert.Equal(50, h.blu_ary[50]);
            // For pure red 200 the luminance bucket is 32 * 200 / 108 = 6400 / 108 = 59.
            Assert.Equal(50, h.lum_ary[(32 * 200) / 108]);
            // The region limits counting to the left half: red 200 still counts 50, and the blue
            // half's zero red drops out.
            h.SendToHisto(b, new Rectangle(0, 0, 10, 10), new Region(new Rectangle(0, 0, 5, 10)));
            Assert.Equal(50, h.red_ary[200]);
            Assert.Equal(0, h.red_ary[0]);
            // the position is kept as strings, which Load reads back
            h.Show();
            h.Close();
            // Shown after the first form has closed, so its Load reads the position the first one
            // stored; the test passes if neither throws.
            var again = new HistoForm();
            again.Show();
            again.Close();
        }

        [Fact]
        public void SpecialToolsWorkWithCtrlHeld()
        {
            var f = new Form1();
            // Cloning is switched off and the brush set to 6 pixels, so Ctrl strokes go to the
            // tool chosen by special_tool.
            TalkBack.SetCloneing(false);
            TalkBack.clone_width = 6;
            var k = Image(f, Flat(20, 20, Color.FromArgb(200, 100, 100)));
            // Pink on the left, black from x = 10 to 19.
            using (var g = Graphics.FromImage(k.map)) g.FillRectangle(Brushes.Black, 10, 0, 10, 20);
            k.ctrl_key = true;

            TalkBack.special_tool = 5;
            // Tool 5 picks the colour under the cursor into TalkBack.color.
            Mouse(k, MouseButtons.Left, new Point(3, 3));
            Assert.Equal(Color.FromArgb(200, 100, 100).ToArgb(), TalkBack.color.ToArgb());

            TalkBack.special_tool = 2;
            // Tool 2 narrows pink's red-green gap of 100 to less than 100.
            Mouse(k, MouseButtons.Left, new Point(4, 4));
            Color d = k.map.GetPixel(4, 4);
            Assert.True(d.R - d.G < 100, "desaturate");

            TalkBack.special_tool = 3;
            // At (4,14), beyond the reach of the earlier stroke at (4,4), tool 3 widens the gap
            // past 100.
            Mouse(k, MouseButtons.Left, new Point(4, 14));
            Color s = k.map.GetPixel(4, 14);
            Assert.True(s.R - s.G > 100, "saturate");

            TalkBack.special_tool = 4;
            // Tool 4 on the border at x = 10 mixes the two colours, so red lands strictly between
            // black's 0 and pink's 200.
            Mouse(k, MouseButtons.Left, new Point(10, 10));
            Assert.InRange(k.map.GetPixel(10, 10).R, 1, 199);

            TalkBack.special_tool = 1;
            // Tool 1 dragged from pink into black carries red to (12,4); Undo then puts that pixel
            // back to black.
            Mouse(k, MouseButtons.Left, new Point(6, 4), new Point(8, 4), new Point(10, 4), new Point(12, 4));
            Assert.True(k.map.GetPixel(12, 4).R > 0, "smear");
            k.Undo();
            Assert.Equal(0, k.map.GetPixel(12, 4).R);
            f.Dispose();
        }

        [Fact]
        public void ClonePaintsFromTheSourcePointAndTextIsStamped()
        {
            var f = new Form1();
            TalkBack.clone_width = 4;
            TalkBack.cloneAligned = false;
            // Red covers x 0..7, blue the rest.
            var k = Image(f, Flat(20, 20, Color.Blue));
            using (var g = Graphics.FromImage(k.map)) g.FillRectangle(Brushes.Red, 0, 0, 8, 20);
            // The source point (3,10) lies in the red band. With cloneAligned off, clone_Click
            // starts cloning from Xpos and Ypos.
            TalkBack.Xpos = 3; TalkBack.Ypos = 10;
            Call(f, "clone_Click", null, EventArgs.Empty);
            // A click at (15,10) paints the source's red there. (15,3) is seven rows away, beyond
            // the 4-pixel brush, so it stays blue.
            Mouse(k, MouseButtons.Left, new Point(15, 10));
            Assert.Equal(Color.Red.ToArgb(), k.map.GetPixel(15, 10).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), k.map.GetPixel(15, 3).ToArgb());
            // A second clone_Click switches cloning off again.
            Call(f, "clone_Click", null, EventArgs.Empty);
            Assert.False(TalkBack.get_Cloneing());

            var t = Image(f, Flat(40, 30, Color.White));
            TalkBack.setting_text = true;
            TalkBack.edit_text = "W";
            TalkBack.edit_font = new Font(FontFamily.GenericSansSerif, 20, GraphicsUnit.Pixel);
            TalkBack.font_color = Color.Black;
            // With setting_text on, a click stamps the 20-pixel black W at the point. More than
            // ten dark pixels in the white picture shows that it was drawn.
            Mouse(t, MouseButtons.Left, new Point(2, 2));
            // Switched off again so later tests' clicks are not taken as text.
            TalkBack.setting_text = false;
            int dark = 0;
            for (int y = 0; y < 30; y++) for (int x = 0; x < 40; x++) if (t.map.GetPixel(x, y).R < 128) dark++;
            Assert.True(dark > 10, "text");
            f.Dispose();
        }

        static Kid WithClipboard(Form1 f, Color image, Color clip, int size = 10)
        {
            var d = new DataObject();
            // Stored under the Bitmap type's full name, which is the format the paste handlers
            // read.
            d.SetData(typeof(Bitmap).FullName, Flat(size, size, clip));
            // false leaves the data on the clipboard only while the process runs.
            Clipboard.SetDataObject(d, false);
            return Image(f, Flat(10, 10, image));
        }

        [Fact]
        public void ClipboardFiltersUseTheClipboardImage()
        {
            var f = new Form1();
            var k = WithClipboard(f, Color.FromArgb(100, 100, 100), Color.FromArgb(30, 30, 30));
            // Subtracting clipboard 30 from picture 100 leaves 70.
            Call(f, "subtractItem_Click", null, EventArgs.Empty);
            Assert.Equal(70, k.map.GetPixel(5, 5).R);

            k = WithClipboard(f, Color.FromArgb(100, 100, 100), Color.FromArgb(100, 100, 100));
            // paste7 with both images at 100 gives 127 in green.
            Call(f, "paste7_Click", null, EventArgs.Empty);
            Assert.Equal(127, k.map.GetPixel(5, 5).G);

            // the blend fades from the clipboard image at the top to the picture at the bottom
            k = WithClipboard(f, Color.FromArgb(0, 0, 0), Color.FromArgb(200, 200, 200));
            Call(f, "paste5_Click", null, EventArgs.Empty);
            Assert.True(k.map.GetPixel(5, 0).R > 180 && k.map.GetPixel(5, 9).R < 40, "gradient");

            k = WithClipboard(f, Color.FromArgb(100, 100, 100), Color.FromArgb(10, 20, 30));
            // With green_item as sender, only green is taken from the clipboard: (100,100,100)
            // with clip green 20 becomes (100,20,100).
            Call(f, "paste6_Click", Get<MenuItem>(f, "green_item"), EventArgs.Empty);
            Assert.Equal(Color.FromArgb(100, 20, 100).ToArgb(), k.map.GetPixel(5, 5).ToArgb());

            k = WithClipboard(f, Color.FromArgb(100, 100, 100), Color.FromArgb(10, 20, 30), 4);
            // The 4x4 clipboard image is pasted into the 6x6 selection at (2,2), so it covers x
            // and y 2..5.
            k.rect = new Rectangle(2, 2, 6, 6);
            TalkBack.do_transparent = false;
            TalkBack.drop_transparency = 0;
            Call(f, "paste4_Click", null, EventArgs.Empty);
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), k.map.GetPixel(3, 3).ToArgb());
            // (1,1) lies outside the selection and (7,7) past the pasted 4x4, so both keep 100.
            Assert.Equal(100, k.map.GetPixel(1, 1).R);
            Assert.Equal(100, k.map.GetPixel(7, 7).R);
            // with the key colour that of the clipboard image nothing is pasted
            k = WithClipboard(f, Color.FromArgb(100, 100, 100), Color.FromArgb(10, 20, 30), 4);
            TalkBack.do_transparent = true;
            TalkBack.color = Color.FromArgb(10, 20, 30);
            Call(f, "paste4_Click", null, EventArgs.Empty);
            // Reset so later tests paste without a key colour.
            TalkBack.do_transparent = false;
            Assert.Equal(100, k.map.GetPixel(1, 1).R);

            // white balance takes the selection's cast out of the whole picture
            k = Image(f, Flat(10, 10, Color.FromArgb(120, 100, 80)));
            // The cast of (120,100,80) is removed until red and blue are within 2 of each other.
            Call(f, "white_balance_Click", null, EventArgs.Empty);
            Color w = k.map.GetPixel(0, 0);
            Assert.True(Math.Abs(w.R - w.B) <= 2, "white balance");
            f.Dispose();
        }

        [Fact]
        public void UnsupportedPixelFormatLeavesThePictureAsItIs()
        {
            // An 8bpp indexed bitmap, a format the filters do not process.
            var b = new Bitmap(16, 16, PixelFormat.Format8bppIndexed);
            var et = Tools(b, new Rectangle(0, 0, 16, 16));
            int before = et.editmap.GetPixel(8, 8).ToArgb();
            // Neither the slider filter nor the curve stroke changes the pixel in this format.
            Slide(et, "ld_btn", 150);
            Call(et, "curv_panel_MouseDown", Get<Panel>(et, "curv_panel"), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Call(et, "curv_panel_MouseMove", Get<Panel>(et, "curv_panel"), new MouseEventArgs(MouseButtons.Left, 1, 200, 0, 0));
            Call(et, "curv_panel_MouseUp", Get<Panel>(et, "curv_panel"), new MouseEventArgs(MouseButtons.Left, 1, 200, 0, 0));
            Assert.Equal(before, et.GetTempFromEdit().GetPixel(8, 8).ToArgb());
            var h = new HistoForm();
            h.SendToHisto(b, new Rectangle(0, 0, 16, 16), null);
            // The histogram also skips the indexed bitmap, so bucket 0 stays empty.
            Assert.Equal(0, h.lum_ary[0]);
        }

        [Fact]
        public void SelectionsAndBrushesAtTheImageEdgeStayInside()
        {
            // a kernel filter on a selection in the corner changes only the selection
            var b = Flat(16, 16, Color.White);
            // Black covers x 0..13 and white x 14..15.
            using (var g = Graphics.FromImage(b)) g.FillRectangle(Brushes.Black, 0, 0, 14, 16);
            var et = Tools(b, new Rectangle(10, 10, 6, 6));
            // The mean filter runs on the 6x6 selection at (10,10). Pixel (13,5) lies above it (y
            // 5 < 10), so it must stay black.
            Call(et, "erode__dilate_Click", Get<Button>(et, "mean_btn"), EventArgs.Empty);
            Assert.Equal(0, et.GetTempFromEdit().GetPixel(13, 5).R);

            // a brush half off the picture and a clipboard image smaller than the selection
            var f = new Form1();
            TalkBack.clone_width = 10;
            TalkBack.special_tool = 4;
            var k = WithClipboard(f, Color.FromArgb(100, 100, 100), Color.FromArgb(10, 10, 10), 4);
            k.ctrl_key = true;
            // A 10-pixel brush dragged from (0,0) reaches off the picture's edge; tool 4 must not
            // fail there.
            Mouse(k, MouseButtons.Left, new Point(0, 0), new Point(9, 9));
            Call(f, "subtractItem_Click", null, EventArgs.Empty);
            // Inside the 4x4 clipboard image, 100 - 10 = 90. At (5,5), past the image's edge, the
            // picture keeps 100.
            Assert.Equal(90, k.map.GetPixel(3, 3).R);
            Assert.Equal(100, k.map.GetPixel(5, 5).R);
            var h = new HistoForm();
            // The 10-wide rectangle starting at x = 5 reaches past the 10-pixel map, and only the
            // 5 pixels inside are counted.
            h.SendToHisto(k.map, new Rectangle(5, 5, 10, 1), null);
            Assert.Equal(5, h.red_ary[100]);
            f.Dispose();
        }
    }
}
