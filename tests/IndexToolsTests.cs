/*
 * Tests the index tools and the camera file formats by reaching private members of Form1 and
 * IndexTools through reflection. Helper methods invoke handlers and static writers by name, set
 * properties on private controls, and read a camera file back through ReadCameraFile's out
 * parameter. Files are written with WriteCameraFile or by hand in the temp directory, then opened
 * and compared pixel by pixel. The multi-plane TIF is also checked with Module1's C-style readers
 * and with GDI+.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PixelWrench2;
using Xunit;

namespace Tests
{
    // Index tools, the camera's .RAW and .DCM files and the multi-plane TIF (PixelWrench2/Form1.Index.cs).
    public class IndexToolsTests
    {
        /// <summary>
        /// Static is included so that Call can also reach static writers such as WriteCameraFile
        /// and WriteMcaTif.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static object Call(object o, string name, params object[] a)
        {
            // When a Type is passed, the method is looked up on it and invoked with a null target,
            // so it must be static. GetMethod by name alone needs the name to be unique on the
            // type.
            Type t = o as Type ?? o.GetType();
            return t.GetMethod(name, Any).Invoke(o is Type ? null : o, a);
        }

        static void Set(object o, string field, string prop, object v)
        {
            // The field holds a control, such as a combo box or text box, and the public property
            // is set on that control object.
            object c = o.GetType().GetField(field, Any).GetValue(o);
            c.GetType().GetProperty(prop).SetValue(c, v);
        }

        static Bitmap Open(Form1 f, string path)
        {
            // Invoke copies the out argument back into the array, so slot 1 holds the bitmap, or
            // null when the file was not opened.
            object[] a = { path, null };
            f.GetType().GetMethod("ReadCameraFile", Any).Invoke(f, a);
            return (Bitmap)a[1];
        }

        static string Temp(string name)
        {
            // Fixed names under the temp path, so a later run overwrites the earlier files.
            return Path.Combine(Path.GetTempPath(), "pw10_" + name);
        }

        // grey ramp 0..255 over an even width, so every value survives the stretch to min..max
        static Bitmap Ramp(int w, int h)
        {
            var b = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    // Rows below the first are shifted by 37 per row, wrapping at 256. For
                    // example, with w = 32, pixel (31,1) gives (255 + 37) % 256 = 36.
                    int v = (x * 255 / (w - 1) + y * 37) % 256;
                    // Row 0 is the pure ramp, so 0 and 255 are both present. A stretch from
                    // minimum to maximum is then the identity: x = 31 gives 31 * 255 / 31 = 255.
                    if (y == 0) v = x * 255 / (w - 1);
                    b.SetPixel(x, y, Color.FromArgb(v, v, v));
                }
            return b;
        }

        [Theory]
        [InlineData("ndvi", "1, 0, 0", "mean ndvi = 0.333")]
        [InlineData("ndvi", "one, 0, 0", "mean ndvi = 1.000")]
        [InlineData("canopy", "0, 100, 200, 100, 3000, 500, 0", "soil 1 of 2 pixels")]
        [InlineData("set_sieve", "0", "lowest red = 50, highest NIR = 100")]
        public void IndexToolsPreviewRunsTheRoutineAndShowsItsResult(string routine, string parms, string shown)
        {
            // pixel (0,0) is the background; one pixel of red 50, NIR (blue, band order 0) 100
            var b = new Bitmap(2, 1, PixelFormat.Format24bppRgb);
            b.SetPixel(0, 0, Color.Black);
            b.SetPixel(1, 0, Color.FromArgb(50, 0, 100));
            // Alpha 255 makes this equal to Color.FromArgb(1, 2, 3) in the canopy check below.
            TalkBack.soil_color = Color.FromArgb(255, 1, 2, 3);
            var owner = new Form();
            var t = new IndexTools { Owner = owner };
            // The rectangle covers only pixel (1,0), the one coloured pixel.
            t.SendToIndex(b, new Rectangle(1, 0, 1, 1), null);
            Set(t, "index_box", "SelectedItem", routine);
            Set(t, "parm_box", "Text", parms);
            // Reset so that the value 2 asserted below can only come from the preview.
            TalkBack.activeForm = 0;
            Call(t, "preview_btn_Click", t, EventArgs.Empty);

            Assert.StartsWith(shown, ((Control)t.GetType().GetField("result_box", Any).GetValue(t)).Text);
            Assert.Equal(2, TalkBack.activeForm);
            Assert.Equal(routine, TalkBack.index_type);
            // A preview alone leaves the result unaccepted.
            Assert.False(t.index_accept);
            if (routine == "canopy") Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), t.GetTempFromIndex().GetPixel(1, 0).ToArgb());
            // The preview leaves the bitmap that was passed in unchanged.
            Assert.Equal(Color.FromArgb(50, 0, 100).ToArgb(), b.GetPixel(1, 0).ToArgb());
        }

        [Fact]
        public void IndexToolsPreviewAndOkReachTheActiveImageThroughTheMainWindowsPaint()
        {
            var f = new Form1();
            var b = new Bitmap(2, 1, PixelFormat.Format24bppRgb);
            b.SetPixel(1, 0, Color.FromArgb(50, 0, 100));
            // The active image's pixel (1,0) has blue 100. Blue must differ from the index result
            // so that the preview and the map can be told apart.
            f.kid = new Kid(f, b, 1, "New", "", new PropertyItem[0], false);
            Call(f, "openindex_Click", f, EventArgs.Empty);
            Set(f.itools, "index_box", "SelectedItem", "ndvi");

            Call(f.itools, "preview_btn_Click", f.itools, EventArgs.Empty);
            // The paint handler is called with null arguments, so this path must not use them.
            Call(f, "Form1_Paint", f, null);
            // After the paint, the preview holds the index while the map still holds the original
            // blue. The paint also sets activeForm back to 0.
            Assert.Equal(170, f.kid.preview.GetPixel(1, 0).B);
            Assert.Equal(100, f.kid.map.GetPixel(1, 0).B);
            Assert.Equal(0, TalkBack.activeForm);

            Call(f.itools, "ok_btn_Click", f.itools, EventArgs.Empty);
            Call(f, "Form1_Paint", f, null);
            Assert.Null(f.kid.preview);
            // OK followed by a paint moves the index into the map and drops the preview. The
            // change can be undone.
            Assert.Equal(170, f.kid.map.GetPixel(1, 0).B);
            f.kid.Undo();
            Assert.Equal(100, f.kid.map.GetPixel(1, 0).B);
            f.itools.Close();
        }

        [Theory]
        [InlineData(false, ".RAW")]
        [InlineData(true, ".DCM")]
        public void CameraFileMadeFromAnImageOpensWithItsPixels(bool compress, string ext)
        {
            var f = new Form1();
            string path = Temp("cam" + ext);
            // 32 bpp, as Mono makes a pasted picture
            Bitmap src = new Bitmap(Ramp(32, 6));
            Call(typeof(Form1), "WriteCameraFile", path, src, compress);
            byte[] d = File.ReadAllBytes(path);
            // Byte 4 is the low byte of the third header word, the word that the depth test fills
            // with the bit depth.
            Assert.Equal(10, d[4]);
            // 32 × 6 samples at two bytes each take 384 bytes. Only the compressed .DCM may come
            // out smaller than that.
            Assert.Equal(compress, d.Length < 32 * 6 * 2);

            Bitmap b = Open(f, path);
            for (int y = 0; y < 6; y++)
                for (int x = 0; x < 32; x++)
                    Assert.Equal(src.GetPixel(x, y).ToArgb(), b.GetPixel(x, y).ToArgb());
        }

        [Theory]
        [InlineData(8, new int[] { 20, 200, 110, 65 })]
        [InlineData(10, new int[] { 100, 900, 500, 300 })]
        [InlineData(12, new int[] { 5, 4005, 2005, 1005 })]
        public void RawOfEachBitDepthIsStretchedFromItsMinimumToItsMaximum(int depth, int[] values)
        {
            string path = Temp("depth" + depth + ".RAW");
            var w = new BinaryWriter(File.Create(path));
            // one extra header word
            int words = depth == 8 ? 5 + 1 + 2 : 5 + 1 + 4;
            w.Write((ushort)words); w.Write((ushort)0); w.Write((ushort)(depth | 1 << 4)); w.Write((ushort)2); w.Write((ushort)2);
            w.Write((ushort)0xffff);
            // Samples go in row order. 8-bit samples take one byte each; the other depths take
            // two.
            foreach (int v in values)
                if (depth == 8) w.Write((byte)v); else w.Write((ushort)v);
            w.Close();

            Bitmap b = Open(new Form1(), path);
            Assert.Equal(new Size(2, 2), b.Size);
            // Stretch from minimum to maximum, for depth 8: (v - 20) × 255 / 180 gives 20 → 0, 200
            // → 255, 110 → 127.5 → 128 and 65 → 63.75 → 64. The other depths land on the same
            // fractions.
            Assert.Equal(0, b.GetPixel(0, 0).R);
            Assert.Equal(255, b.GetPixel(1, 0).G);
            Assert.Equal(128, b.GetPixel(0, 1).B);
            Assert.Equal(64, b.GetPixel(1, 1).R);
        }

        [Theory]
        [InlineData(".RAW")]
        [InlineData(".DCM")]
        public void CameraFileWhoseHeaderLiesIsNotOpened(string ext)
        {
            string path = Temp("lie" + ext);
            Call(typeof(Form1), "WriteCameraFile", path, Ramp(8, 4), ext == ".DCM");
            byte[] d = File.ReadAllBytes(path);
            // The file must come back as null from the out parameter, not as an exception from the
            // reader.
            d[0] += 7;  // the length word claims more than the file holds
            File.WriteAllBytes(path, d);
            Assert.Null(Open(new Form1(), path));
        }

        [Fact]
        public unsafe void BuildTifWritesPlanesThatTheReadersAndGdiOpen()
        {
            var f = new Form1();
            string a = Temp("plane_a.png"), c = Temp("plane_c.RAW"), tif = Temp("build.TIF");
            Bitmap ra = Ramp(6, 4);
            ra.Save(a);
            Call(typeof(Form1), "WriteCameraFile", c, Ramp(6, 4), false);
            var inv = new Bitmap(6, 4, PixelFormat.Format24bppRgb);
            // This plane is the inverse of the ramp, so each plane in the TIF can be told apart.
            for (int y = 0; y < 4; y++) for (int x = 0; x < 6; x++) { int v = 255 - ra.GetPixel(x, y).R; inv.SetPixel(x, y, Color.FromArgb(v, v, v)); }
            string b = Temp("plane_b.png");
            inv.Save(b);
            Call(f, "BuildTif", new[] { a, b, c }, tif);

            // Index2's TIF readers: header, the second slave, a plane's pixels
            byte[] name = System.Text.Encoding.UTF8.GetBytes(tif + "\0"), mode = { (byte)'r', (byte)'b', 0 };
            fixed (byte* n = name, m = mode)
            {
                _iobuf* fd = global::Module1.fopen((sbyte*)n, (sbyte*)m);
                MCA2M h;
                MCAWSLAVE s;
                Assert.True(global::Module1.ReadTiffHeader(fd, &h) != null);
                Assert.Equal(6, h.pixels_wide);
                // One 8-bit plane of 6 × 4 pixels takes 24 bytes.
                Assert.Equal(4 * 6, h.lengthOfImageBytes);
                Assert.True(global::Module1.ReadSlaveTiffHeader(fd, &h, &s, 2) != null);
                Assert.Equal(1, s.Tagtype);
                // In TIFF, a next-IFD offset of 0 marks the last directory.
                Assert.Equal(0, s.nextIFD);
                byte[] p = new byte[24];
                fixed (byte* q = p) Assert.True(global::Module1.ReadTiffPlane(fd, &h, q, 1));
                // Plane 1 is the inverse image. Index 23 is pixel (5,3) in row order: 3 × 6 + 5.
                Assert.Equal(255 - ra.GetPixel(5, 3).R, p[23]);
                global::Module1._fclose_nolock(fd);
            }

            // opened by the program: planes as red, green, blue
            Bitmap o = Open(f, tif);
            // The blue plane comes from the RAW file of the same ramp. Its stretch is the
            // identity, so blue equals the ramp value, as red does.
            Assert.Equal(Color.FromArgb(ra.GetPixel(2, 1).R, inv.GetPixel(2, 1).R, ra.GetPixel(2, 1).R).ToArgb(), o.GetPixel(2, 1).ToArgb());

            // and by GDI+ as a TIFF of three frames
            using (var g = new Bitmap(tif))
            {
                Assert.Equal(6, g.Width);
                Assert.Equal(3, g.GetFrameCount(FrameDimension.Page));
            }
        }

        [Fact]
        public void TifExportTurnsCameraFilesIntoOnePlaneTifs()
        {
            var f = new Form1();
            string raw = Temp("export.RAW"), dcm = Temp("export.DCM"), other = Temp("export.txt");
            Bitmap src = Ramp(8, 4);
            Call(typeof(Form1), "WriteCameraFile", raw, src, false);
            Call(typeof(Form1), "WriteCameraFile", dcm, src, true);
            File.WriteAllText(other, "not an image");
            // Removed first so that the Open below reads only what this export writes.
            File.Delete(Temp("export.TIF"));

            // Both camera files map to the same export.TIF name, and both come from the same
            // image. The text file is not counted.
            Assert.Equal(2, Call(f, "TifExport", (object)new[] { raw, dcm, other }));
            Bitmap t = Open(f, Temp("export.TIF"));
            Assert.Equal(src.GetPixel(7, 3).ToArgb(), t.GetPixel(7, 3).ToArgb());
            Assert.Null(Open(f, other));

            // a chosen camera TIF is not written over: its three planes stay
            string three = Temp("export3.TIF");
            // Each plane has 8 × 4 = 32 samples, matching the size passed below.
            var plane = new ushort[32];
            Call(typeof(Form1), "WriteMcaTif", three, new[] { plane, plane, plane }, 8, 4);
            Assert.Equal(0, Call(f, "TifExport", (object)new[] { three }));
            using (var g = new Bitmap(three)) Assert.Equal(3, g.GetFrameCount(FrameDimension.Page));
        }
    }
}
