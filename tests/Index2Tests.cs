/*
 * Exercises the public image routines of Index2's IndexProcess and the internal Module1 routines
 * through unsafe pointers. Small helpers build tiny 24-bit bitmaps (a row of RGB triples, a flat
 * fill, a single white dot) whose values let each expected byte be worked out by hand. File tests
 * write raw images, a disk image and multi-plane TIFF files under the temporary folder and read
 * them back, partly through Module1's own fopen and fclose. Several Module1 tests set its static
 * fields (colour matrix gains, row sizes, sample maximum) before calling, so those values stay
 * shared between tests.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Index2;
using Xunit;

namespace Tests
{
    // Index2.dll: IndexProcess's public methods and the internal Module1 routines of 004 and 005.
    public unsafe class Index2Tests
    {
        /// <summary>
        /// One IndexProcess serves every test; all3 is the whole 3x1 row.
        /// </summary>
        static readonly IndexProcess ip = new IndexProcess();
        static readonly Rectangle all3 = new Rectangle(0, 0, 3, 1);

        // a row of pixels given as R, G, B triples
        static Bitmap Row(params int[] rgb)
        {
            // The argument count must be a multiple of three; the width is count / 3.
            var bmp = new Bitmap(rgb.Length / 3, 1, PixelFormat.Format24bppRgb);
            for (int i = 0; i < rgb.Length / 3; i++) bmp.SetPixel(i, 0, Color.FromArgb(rgb[3 * i], rgb[3 * i + 1], rgb[3 * i + 2]));
            return bmp;
        }

        static Bitmap Flat(int w, int h, Color c)
        {
            var bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp)) g.Clear(c);
            return bmp;
        }

        /// <summary>
        /// Names are fixed, so each run overwrites the previous run's file of the same name.
        /// </summary>
        static string Temp(string name) { return Path.Combine(Path.GetTempPath(), "idx_" + name); }

        // --- the index family: background pixel (0,0), band order, mask, mean in pixel (0,0) ---

        [Fact]
        public void NdviSkipsTheBackgroundAndStoresTheMean()
        {
            // Pixel (0,0) at 1,1,1 is the background; with order 0 red is R and NIR is B, so (1,0)
            // gives +1/3 and (2,0) gives -1/3.
            var bmp = Row(1, 1, 1, 50, 0, 100, 200, 0, 100);
            ip.ndvi(bmp, all3, null, 1f, 0f, 0f, false, false, false, false);
            Assert.Equal(170, bmp.GetPixel(1, 0).B);   // (100-50)/(100+50)
            Assert.Equal(84, bmp.GetPixel(2, 0).B);    // (100-200)/(100+200)
            // The two kept indices, +1/3 and -1/3, average to 0, which comes back as the mid byte
            // 127.
            Assert.Equal(127, bmp.GetPixel(0, 0).B);   // mean 0
        }

        [Fact]
        public void NdviOfAnAreaAllBackgroundStoresMeanZero()
        {
            var bmp = Flat(4, 4, Color.FromArgb(50, 0, 100));
            // Every pixel equals the background pixel (0,0), so none is counted and the mean falls
            // back to 0, written as 127.
            ip.ndvi(bmp, new Rectangle(0, 0, 4, 4), null, 1f, 0f, 0f, false, false, false, false);
            Assert.Equal(127, bmp.GetPixel(0, 0).B);
        }

        [Fact]
        public void NdviBandOrderMaskAndWater()
        {
            // order 2: NIR in R, red in B
            var bmp = Row(1, 1, 1, 100, 0, 50, 100, 0, 200);
            // Only (1,0) is in the mask; with order 2 it has NIR 100 and red 50, giving +1/3 and
            // 170 as in the first test.
            ip.ndvi(bmp, all3, new Region(new Rectangle(1, 0, 1, 1)), 1f, 2f, 0f, false, false, false, false);
            Assert.Equal(170, bmp.GetPixel(1, 0).B);
            Assert.Equal(Color.FromArgb(100, 0, 200), bmp.GetPixel(2, 0));   // outside the mask
            // maskWater: red below 6 is water, index 0
            bmp = Row(1, 1, 1, 5, 0, 100, 50, 0, 100);
            // The last flag turns water masking on: (1,0) has red 5, so its index is 0, written as
            // 127.
            ip.ndvi(bmp, all3, null, 1f, 0f, 0f, false, false, false, true);
            Assert.Equal(127, bmp.GetPixel(1, 0).B);
        }

        [Fact]
        public void GreenNdviUsesGreen()
        {
            // Green takes red's place: (1,0) gives (100-50)/(100+50) and (2,0) gives
            // (100-200)/(100+200).
            var bmp = Row(1, 1, 1, 200, 50, 100, 200, 200, 100);
            ip.green_ndvi(bmp, all3, null, 1f, 0f, 0f, false, false, false, false);
            Assert.Equal(170, bmp.GetPixel(1, 0).B);
            Assert.Equal(84, bmp.GetPixel(2, 0).B);
        }

        [Fact]
        public void SaviAddsTheSoilFactor()
        {
            var bmp = Row(1, 1, 1, 50, 0, 100, 200, 0, 100);
            ip.savi(bmp, all3, null, 1f, 0f, 0.5f, false, false, false, false);
            // (100-50)/(150+127.5)*1.5 = 0.2703 -> 161
            Assert.Equal(161, bmp.GetPixel(1, 0).B);
        }

        [Fact]
        public void ArviCorrectsRedByBlue()
        {
            // order 5: NIR in R, red in G, blue in B; RB = 2*50 - 30 = 70, (200-70)/(200+70) -> 188
            var bmp = Row(1, 1, 1, 200, 50, 30, 200, 50, 60);
            ip.arvi(bmp, all3, null, 1f, 5f, 0f, false, false, false, false);
            Assert.Equal(188, bmp.GetPixel(1, 0).B);
            Assert.Equal(212, bmp.GetPixel(2, 0).B);   // RB 40: 160/240
        }

        [Fact]
        public void NirgRatioAndItsCutOff()
        {
            // The ratio is green over blue: (1,0) gives 100/200 and (2,0) gives 50/100 = 2, which
            // is cut to 0.
            var bmp = Row(1, 1, 1, 0, 200, 100, 0, 50, 100);
            ip.nirg(bmp, all3, null, 1f, 0f, 0f, false, false, false, false);
            Assert.Equal(127, bmp.GetPixel(1, 0).B);   // 100/200*255
            Assert.Equal(0, bmp.GetPixel(2, 0).B);     // ratio 2 >= 1
        }

        [Fact]
        public void ChannelPicksTheBand()
        {
            var bmp = Row(30, 20, 10, 60, 50, 40, 0, 0, 0);
            // The first float, 8, chooses the band; each output is grey, and the two differing
            // inputs give different greys.
            ip.channel(bmp, all3, null, 8f, 0f, 0f, false, false, false, false);
            var grey = new[] { bmp.GetPixel(0, 0), bmp.GetPixel(1, 0) };
            Assert.All(grey, c => Assert.True(c.R == c.G && c.G == c.B));
            Assert.NotEqual(grey[0].B, grey[1].B);
        }

        // --- colour and develop ---

        [Fact]
        public void ProcessColorIdentityKeepsGrey()
        {
            var bmp = Flat(12, 12, Color.FromArgb(100, 100, 100));
            // 100 at indices 0, 4 and 8, the diagonal when the first nine are read as a 3x3 grid,
            // and 100 at 10 to 12 leave a mid grey as it was.
            var s = new int[20];
            s[0] = s[4] = s[8] = 100;
            s[10] = s[11] = s[12] = 100;
            ip.process_color(bmp, new Rectangle(0, 0, 12, 12), null, s);
            Assert.Equal(Color.FromArgb(100, 100, 100), bmp.GetPixel(6, 6));
        }

        [Fact]
        public void MakeCpfGainsFromTheBayerPhases()
        {
            // phase values by parity of (x, y) in the blue byte
            var bmp = new Bitmap(9, 9, PixelFormat.Format24bppRgb);
            for (int y = 0; y < 9; y++)
                for (int x = 0; x < 9; x++)
                    bmp.SetPixel(x, y, Color.FromArgb(0, 0, (x & 1) == 1 && (y & 1) == 1 ? 50 : (y & 1) == 1 ? 100 : 200));
            var s = new int[20];
            ip.make_cpf(bmp, new Rectangle(0, 0, 9, 9), null, s);
            // from (1,1): A = 200, B (both diagonal phases) = (50 + 200) / 2, C = 100: C is lowest
            Assert.Equal(100, s[13]);
            // Each gain is 100 x lowest level / phase level: 100 x 100/200 = 50, 100 x 100/125 =
            // 80, and 100 x 100/100 = 100.
            Assert.Equal(new[] { 50, 80, 100 }, new[] { s[0], s[1], s[2] });
        }

        [Fact]
        public void MakeCpfKeepsFractionalLevelsAndLeavesATinyMask()
        {
            // A 3, B 4, C alternately 2 and 1: its level is 1.5, not 1
            var bmp = new Bitmap(9, 9, PixelFormat.Format24bppRgb);
            for (int y = 0; y < 9; y++)
                for (int x = 0; x < 9; x++)
                    bmp.SetPixel(x, y, Color.FromArgb(0, 0, (x & 1) == (y & 1) ? 4 : (y & 1) == 0 ? 3 : x % 4 == 2 ? 2 : 1));
            var s = new int[20];
            ip.make_cpf(bmp, new Rectangle(0, 0, 9, 9), null, s);
            // With the lowest level 1.5: 100 x 1.5/3 = 50, 100 x 1.5/4 = 37.5 kept as 37, and 100
            // x 1.5/1.5 = 100.
            Assert.Equal(new[] { 50, 37, 100 }, new[] { s[0], s[1], s[2] });
            // a mask of one pixel: no levels, the settings stay as they were
            s = new int[20];
            // One pixel in the mask gives too little for levels, so all twenty settings stay zero.
            ip.make_cpf(bmp, new Rectangle(0, 0, 9, 9), new Region(new Rectangle(3, 3, 1, 1)), s);
            Assert.Equal(new int[20], s);
        }

        static int[] Palette()
        {
            // Entries 1 to 17 hold colours whose red is 10 x the index (10 to 170); the rest start
            // at zero, and 18 to 35 receive per-mille counts.
            var s = new int[37];
            for (int i = 1; i <= 17; i++) s[i] = Color.FromArgb(255, i * 10, 0, 0).ToArgb();
            return s;
        }

        [Fact]
        public void ColorizeIndexBucketsAndPerMille()
        {
            // The blue bytes are 10, 250, 14 and 15.
            var bmp = Row(0, 0, 10, 0, 0, 250, 0, 0, 14, 0, 0, 15);
            var s = Palette();
            ip.colorize_index(bmp, new Rectangle(0, 0, 4, 1), null, s);
            Assert.Equal(170, bmp.GetPixel(0, 0).R);   // < 15: settings[17]
            Assert.Equal(10, bmp.GetPixel(1, 0).R);    // 240..255: settings[1]
            Assert.Equal(160, bmp.GetPixel(3, 0).R);   // 15: settings[16]
            // Two of the four pixels (10 and 14) lie below 15, which is 500 per mille; one lies in
            // 240..255, which is 250.
            Assert.Equal(500, s[34]);
            Assert.Equal(250, s[18]);
        }

        [Fact]
        public void ColorizeIndexScaledPaintsTheThresholdAndTheRuler()
        {
            // low 0, high 170 from the area, step 10: 10 is the lowest bucket's threshold
            var bmp = Row(0, 0, 0, 0, 0, 10, 0, 0, 170, 0, 0, 9, 0, 0, 10);
            var s = Palette();
            s[36] = 255;
            ip.colorize_index_scaled(bmp, new Rectangle(0, 0, 5, 1), null, s);
            Assert.Equal(Color.FromArgb(0, 0, 0), bmp.GetPixel(0, 0));         // ruler: low
            Assert.Equal(Color.FromArgb(170, 170, 170), bmp.GetPixel(1, 0));   // ruler: high
            // (3,0) at 9 is below the threshold and (4,0) at 10 is on it; both get entry 17, red
            // 170.
            Assert.Equal(170, bmp.GetPixel(3, 0).R);
            Assert.Equal(170, bmp.GetPixel(4, 0).R);
            int sum = 0;
            // The per-mille counts in entries 18 to 35 add up to 1000.
            for (int i = 18; i < 36; i++) sum += s[i];
            Assert.Equal(1000, sum);
        }

        [Fact]
        public void GetFiberValuesAveragesTheSpots()
        {
            var bmp = Flat(60, 60, Color.FromArgb(0, 80, 20));
            // On the flat fill of green 80 and blue 20 every spot averages the same; the -1 in
            // p[2] comes back unchanged.
            var p = new[] { 30, 30, -1, 0, 8, 2 };
            ip.get_fiber_values(bmp, new Rectangle(0, 0, 60, 60), null, p);
            Assert.Equal(80, p[0]);
            Assert.Equal(-1, p[2]);
            p = new[] { 30, 30, 9, 1 };
            ip.get_fiber_values(bmp, new Rectangle(0, 0, 60, 60), null, p);
            // Here the result is 5 x 80 - 20 = 380.
            Assert.Equal(380, p[0]);   // 5G - B
        }

        // --- plane geometry: one bright pixel per plane ---

        static Bitmap Dot(int w, int h, int x, int y)
        {
            var bmp = Flat(w, h, Color.Black);
            bmp.SetPixel(x, y, Color.FromArgb(255, 255, 255));
            return bmp;
        }

        [Fact]
        public void XlateShiftsEachPlane()
        {
            var bmp = Dot(20, 20, 10, 10);
            // Blue moves 2 in x to (12, 10) and green 3 in y to (10, 13); red does not move, so
            // (10, 10) keeps only red.
            ip.xlate(bmp, new Rectangle(0, 0, 20, 20), null, new[] { 2, 0, 0, 3, 0, 0 });
            Assert.Equal(255, bmp.GetPixel(12, 10).B);
            Assert.Equal(255, bmp.GetPixel(10, 13).G);
            Assert.Equal(255, bmp.GetPixel(10, 10).R);
            Assert.Equal(0, bmp.GetPixel(10, 10).B);
        }

        [Fact]
        public void RotatePlanesTurnsAboutTheCentre()
        {
            // source of (x, y) at 90 degrees: (20 - y, x)
            var bmp = Dot(20, 20, 15, 10);
            ip.rotateplanes(bmp, new Rectangle(0, 0, 20, 20), null, 90f, 0f, 0f, false, false, false, false);
            // (10, 5) reads its blue from (20 - 5, 10) = (15, 10), where the dot is; green is not
            // turned and still has 255 there.
            Assert.True(bmp.GetPixel(10, 5).B > 250);
            Assert.Equal(0, bmp.GetPixel(15, 10).B);
            Assert.Equal(255, bmp.GetPixel(15, 10).G);
        }

        [Fact]
        public void ScalePlanesScalesFromTheOrigin()
        {
            var bmp = Dot(20, 20, 4, 4);
            // The blue dot moves from (4, 4) to (8, 8), both coordinates doubled from (0, 0);
            // green stays at (4, 4).
            ip.scaleplanes(bmp, new Rectangle(0, 0, 20, 20), null, 2f, 1f, 0f, false, false, false, false);
            Assert.Equal(255, bmp.GetPixel(8, 8).B);
            Assert.Equal(0, bmp.GetPixel(4, 4).B);
            Assert.Equal(255, bmp.GetPixel(4, 4).G);
        }

        // --- canopy, calibrate, sieve ---

        [Fact]
        public void CanopyPaintsWhatIsNotCanopy()
        {
            // order 0: NIR in B, red in R; (0,0) soil (red 200 > 100, NIR < red), (1,0) canopy,
            // (2,0) soil
            var bmp = Row(200, 0, 50, 20, 0, 180, 210, 0, 40);
            var s = new int[10];
            // s[7] is the colour painted over non-canopy pixels, here yellow.
            s[0] = 100; s[1] = 250; s[2] = 0; s[3] = 1000; s[7] = Color.Yellow.ToArgb(); s[8] = 0;
            ip.canopy(bmp, all3, null, s);
            // Soil at (2,0) is painted yellow and canopy at (1,0) is kept; s[4] and s[5] come back
            // as 2 and 4.
            Assert.Equal(Color.FromArgb(255, 255, 0), bmp.GetPixel(2, 0));
            Assert.Equal(Color.FromArgb(20, 0, 180), bmp.GetPixel(1, 0));
            Assert.Equal(2, s[4]);
            Assert.Equal(4, s[5]);
        }

        [Fact]
        public void CalibrateAndSieve()
        {
            var bmp = Row(20, 0, 140, 35, 0, 180);
            // order 0: first = NIR (B), third = red (R); 2 - mean(third)/mean(first)
            float c = (float)ip.calibrate(bmp, new Rectangle(0, 0, 2, 1), null, 0, 0);
            // Red averages (20 + 35) / 2 = 27.5 and NIR (140 + 180) / 2 = 160, so the result is 2
            // - 0.171875, about 1.828.
            Assert.Equal(2f - 27.5f / 160f, c, 3);
            var s = new int[3];
            ip.set_sieve(bmp, new Rectangle(0, 0, 2, 1), null, s);
            // s[1] becomes 20, the lower red, and s[2] becomes 180, the higher blue.
            Assert.Equal(20, s[1]);
            Assert.Equal(180, s[2]);
        }

        // --- files: raw min/max, FAT32 volume ---

        // data: `extra` header words, then the pixels
        static string RawFile(int depth, int extra, params ushort[] data)
        {
            // words[0] is the total length in words, words[2] holds the depth in its low four bits
            // and the header-word count above them, words[3] is the width (two pixels per word at
            // 8 bits) and words[4] the height 1; depth 12 with 2 header words and 6 data words
            // gives length 11, words[2] = 12 | 2 << 4 = 44, width 4.
            var words = new ushort[5 + data.Length];
            int len = words.Length, pixels = data.Length - extra;
            words[0] = (ushort)len; words[2] = (ushort)(depth | extra << 4); words[3] = (ushort)(depth == 8 ? 2 * pixels : pixels); words[4] = 1;
            data.CopyTo(words, 5);
            var b = new byte[words.Length * 2];
            // Words are copied as little-endian bytes on the usual platforms, so each low byte
            // comes first in the file.
            Buffer.BlockCopy(words, 0, b, 0, b.Length);
            string path = Temp("raw" + depth);
            File.WriteAllBytes(path, b);
            return path;
        }

        [Theory]
        [InlineData(12)]
        [InlineData(10)]
        public void GetMaxMinOfDeepFiles(int depth)
        {
            int max = -1, min = -1;
            // two extra header words; the largest value is the last pixel
            ip.Get_MaxMin(RawFile(depth, 2, 1, 1, 100, 700, 5, 900), &max, &min);
            Assert.Equal(900, max);
            Assert.Equal(5, min);
        }

        [Fact]
        public void GetMaxMinOfEightBitFile()
        {
            int max = -1, min = -1;
            // Each word packs two 8-bit pixels, low byte first: 100, 70, 5, 200.
            ip.Get_MaxMin(RawFile(8, 2, 1, 1, 100 | 70 << 8, 5 | 200 << 8), &max, &min);
            Assert.Equal(200, max);
            Assert.Equal(5, min);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct MallInfo2 { public UIntPtr arena, ordblks, smblks, hblks, hblkhd, usmblks, fsmblks, uordblks, fordblks, keepcost; }
        [DllImport("libc")] static extern MallInfo2 mallinfo2();
        /// <summary>
        /// glibc's mallinfo2 reports bytes in use from ordinary allocations (uordblks) and from
        /// mmap (hblkhd); their sum is the heap in use.
        /// </summary>
        static long Heap() { var m = mallinfo2(); return (long)m.uordblks + (long)m.hblkhd; }

        [Fact]
        public void GetMaxMinFreesTheFileWhoseHeaderDoesNotMatch()
        {
            // 4 MB of a 12-bit file whose length word is not 5 + width x height
            var b = new byte[4 << 20];
            // Length word 7, depth 12, width 1, height 1: 5 + 1 x 1 = 6, not 7.
            b[0] = 7; b[4] = 12; b[6] = 1; b[8] = 1;
            string path = Temp("wrong.raw");
            File.WriteAllBytes(path, b);
            int max = -1, min = 0;
            // The first call is made and not measured; only the second call's growth counts.
            ip.Get_MaxMin(path, &max, &min);
            long before = Heap();
            ip.Get_MaxMin(path, &max, &min);
            // The file is 4 MB, so a buffer of its size left allocated would show up as more than
            // 1 MB of growth.
            Assert.True(Heap() - before < 1 << 20);
        }

        [Fact]
        public void FormatVolumeWritesFat32()
        {
            string path = Temp("vol.img");
            // 64 MB of 512-byte sectors is 131072 sectors; 1 means success.
            using (var f = File.Create(path)) f.SetLength(64L << 20);   // 131072 sectors
            Assert.Equal(1, ip.Format_Volume(path, 0));
            var b = new byte[4096];
            using (var f = File.OpenRead(path)) f.Read(b, 0, b.Length);
            // The boot sector field at offset 36 is the FAT32 sectors-per-FAT count, expected to
            // equal what Module1 computes for this geometry.
            uint fat = BitConverter.ToUInt32(b, 36);
            Assert.Equal(Module1.get_fat_size_sectors(131072, 32, 1, 2, 512), fat);
            Assert.Equal("FAT32   ", System.Text.Encoding.ASCII.GetString(b, 82, 8));
            Assert.Equal(0xAA55, BitConverter.ToUInt16(b, 510));
            Assert.Equal(131072u, BitConverter.ToUInt32(b, 32));
            Assert.Equal(0x41615252u, BitConverter.ToUInt32(b, 512));            // FSInfo
            // The volume serial at offset 67 must match the backup boot sector in sector 6.
            Assert.Equal(BitConverter.ToUInt32(b, 67), BitConverter.ToUInt32(b, 6 * 512 + 67));   // backup
            // The FAT starts after the 32 reserved sectors; entry 0 holds 0x0FFFFFF8 and entry 2,
            // the root directory's cluster, is marked as the end of its chain.
            using (var f = File.OpenRead(path)) { f.Seek(32 * 512, SeekOrigin.Begin); f.Read(b, 0, 12); }
            Assert.Equal(0x0FFFFFF8u, BitConverter.ToUInt32(b, 0));
            Assert.Equal(0x0FFFFFFFu, BitConverter.ToUInt32(b, 8));               // root cluster
            File.Delete(path);
        }

        // --- Module1: DPCM codec ---

        [Fact]
        public void DpcmRoundTripIsExact()
        {
            const int bits = 12;   // random samples reach every length category 0..12
            const int w = 16, h = 5;
            var img = new ushort[w * h];
            var rnd = new Random(bits);
            int top = (1 << bits) - 1;
            // Row 0 alternates 0 and the maximum for the largest jumps, row 1 follows i * 7 % top,
            // and the rest is random from a fixed seed, so every run codes the same samples.
            for (int i = 0; i < img.Length; i++) img[i] = (ushort)(i < w ? (i & 1) * top : i < 2 * w ? i * 7 % top : rnd.Next(top + 1));
            var back = new ushort[w * h];
            fixed (ushort* p = img, q = back)
            {
                ushort* c = Module1.DPCMCompressBitmap(p, (ushort)bits, w, h);
                long bytes;
                Module1.GetDCMDataLength(c, &bytes);
                // The first two words give the compressed length in words, low then high, and
                // GetDCMDataLength reports twice that in bytes.
                Assert.Equal(2L * (c[0] | c[1] << 16), bytes);
                Assert.Equal(bits, c[2] & 15);
                Module1.DPCMExpandBitmap(c, q);
                // The compressed buffer belongs to the caller and is released with Module1.delete.
                Module1.delete(c);
            }
            Assert.Equal(img, back);
        }

        // --- Module1: raw helpers ---

        [Fact]
        public void ExpandAndYuvHelpers()
        {
            var o = new ushort[3];
            var raw = new byte[] { 0x7F, 0x80, 0, 10, 12, 0 };
            fixed (ushort* p = o)
            fixed (byte* r = raw)
            {
                Module1.Expand24to10(p, r, 2);
                Assert.Equal(new ushort[] { 513, 50, 0 }, o);      // (12, 10): 48 + 2
                raw[0] = 255;
                // One 8-bit 255 becomes 255 x 4 = 1020 in ten bits.
                Module1.expand8to10(p, r, 1);
                Assert.Equal(1020, o[0]);
                o[0] = 940; o[1] = 512; o[2] = 512;
                // Y 940 with both chroma at the 512 midpoint is video white, giving 1020 on all
                // three channels.
                Module1.ConvertYuvToRgb(p, 3);
                Assert.Equal(new ushort[] { 1020, 1020, 1020 }, o);
            }
        }

        [Fact]
        public void XformPixIdentityMatrix()
        {
            // These gains are static fields of Module1, so the values set here stay in place for
            // later tests.
            Module1.redFromBlue = 100; Module1.redFromGreen = 0; Module1.redFromRed = 0; Module1.greenFromBlue = 0; Module1.greenFromGreen = 100; Module1.greenFromRed = 0;
            Module1.blueFromBlue = 0; Module1.blueFromGreen = 0; Module1.blueFromRed = 100; Module1.redGain = Module1.greenGain = Module1.blueGain = 100;
            short r = 500, g = 500, b = 500;
            Module1.xformPix(&r, &g, &b, null, 100);
            Assert.Equal(new short[] { 512, 512, 500 }, new[] { r, g, b });
        }

        [Fact]
        public void IdctOfADcBlockIsFlat()
        {
            var block = new short[64];
            // A lone DC term of 80 spreads evenly: 80 / 8 = 10 in every sample.
            block[0] = 80;
            fixed (short* p = block) Module1.idct_int32(p);
            Assert.All(block, v => Assert.Equal(10, v));
            block = new short[64];
            block[0] = 4000;   // 500 clipped by ca
            fixed (short* p = block) Module1.idct_int32(p);
            Assert.All(block, v => Assert.Equal(255, v));
            block = new short[64];
            block[0] = -80;   // negative results index ca below its centre
            fixed (short* p = block) Module1.idct_int32(p);
            Assert.All(block, v => Assert.Equal(-10, v));
            block = new short[64];
            // A nonzero AC term leaves the DC-only shortcut, so the block is no longer exactly
            // flat, only between -11 and -8.
            block[0] = -80; block[1] = 8;   // the full column path
            fixed (short* p = block) Module1.idct_int32(p);
            Assert.All(block, v => Assert.InRange(v, -11, -8));
        }

        [Fact]
        public void DemosaicInterpolateAndBordersOnAFlatMosaic()
        {
            // 4 x 4 pixels of 3 samples, flat 300, capped at 250 by bf
            Module1.rowPixels = 4; Module1.rowCount = 4; Module1.sampleMax = 250;
            var input = new ushort[6];
            for (int i = 0; i < 6; i++) input[i] = 300;
            var img = new ushort[4 * 4 * 3];
            fixed (ushort* p = img, s = input)
            {
                for (int row = 0; row < 4; row++) Module1.DemosaicRow(p + row * 12, s + 1, row, 0);
                Assert.All(img, v => Assert.True(v == 0 || v == 250));
                Assert.Contains((ushort)250, img);
                // rows 0 and 2 at 100 and 300: the gaps of row 1 get their mean
                for (int i = 0; i < img.Length; i++) img[i] = (ushort)(i < 12 ? 100 : i >= 24 ? 300 : 0);
                // Offset 12 starts row 1 and the stride of 12 is one row, so its empty samples
                // take the mean of rows 0 and 2: (100 + 300) / 2 = 200.
                Module1.InterpolateRows(p + 12, 12, 1, 0);
                Assert.All(new ArraySegment<ushort>(img, 12, 12), v => Assert.True(v == 0 || v == 200));
                Assert.Contains((ushort)200, new ArraySegment<ushort>(img, 12, 12));
                img[12] = 7; img[12 + 3] = 9;   // row 1, pixels 0 and 1
                Module1.CopyImageBorders(p);
                Assert.Equal(9, img[12]);       // first column copied from the second
                Assert.Equal(img[12 + 3], img[0 + 3]);   // first row copied from the second
            }
        }

        // --- 005: MCA TIFF files ---

        const int W = 6, H = 4;

        // the layout WriteTiffPlane assumes: master, pad, plane 0, then per plane a 524-byte IFD,
        // pad and pixels; the colour map at the end. Slave planes (Tagtype 1), or for an index
        // file a reflectance plane (2) and an index plane (3).
        static string McaFile(int bpp, bool indexPlane)
        {
            // L is one plane's pixel bytes (24 at 8 bits, 48 at 16); s1 is the first slave IFD's
            // offset and size the colour map's; at 8 bits s1 = 1122 + 8 + 24 = 1154 and size =
            // 1154 + 2 x 556 = 2266.
            int L = W * H * ((bpp + 7) / 8), planes = 3;
            int s1 = 1122 + bpp + L, size = 1122 + bpp + L + (planes - 1) * (524 + bpp + L);
            var f = new byte[size + 1536];
            Action<int, int> i32 = (o, v) => BitConverter.GetBytes(v).CopyTo(f, o);
            Action<int, int> i16 = (o, v) => BitConverter.GetBytes((ushort)v).CopyTo(f, o);
            Action<int, int, int, int> entry = (o, tag, count, v) => { i16(o, tag); i16(o + 2, 4); i32(o + 4, count); i32(o + 8, v); };
            // "II" marks a little-endian TIFF, 42 is its magic number, and the first IFD at offset
            // 8 has 11 entries, each of type 4, a 32-bit value.
            f[0] = f[1] = (byte)'I'; i16(2, 42); i32(4, 8); i16(8, 11);
            int[] tags = { 254, 256, 257, 258, 259, 262, 273, 277, 278, 279, 320 };
            // Photometric 3 marks a palette picture, the strip starts at 1122 + bpp, and tag 320,
            // the colour map, has 768 values at size.
            int[] vals = { 0, W, H, bpp, 1, 3, 1122 + bpp, 1, H, L, size };
            for (int t = 0; t < 11; t++) entry(10 + 12 * t, tags[t], t == 10 ? 768 : 1, vals[t]);
            // 10 + 11 x 12 = 142 is the next-IFD pointer after the master's 11 entries.
            i32(142, s1);
            for (int p = 1; p < planes; p++)
            {
                int s = 1122 + bpp + L + (p - 1) * (524 + bpp + L);
                int type = indexPlane ? p + 1 : 1;
                bool idx = type == 3;
                int n = idx ? 11 : 10;
                i16(s, n);
                // Entry 0 carries the plane's Tagtype and entry 6 points at its pixels, 524 + bpp
                // past the IFD; only an index plane adds entry 10, the colour map.
                for (int t = 0; t < n; t++) entry(s + 2 + 12 * t, tags[t], t == 10 ? 768 : 1, t == 0 ? type : t == 6 ? s + 524 + bpp : t == 10 ? size : vals[t]);
                // Each IFD points to the next plane's IFD, and the last one points to 0.
                i32(s + 2 + 12 * n, p + 1 < planes ? s + 524 + bpp + L : 0);
            }
            for (int p = 0; p < planes; p++)
                for (int k = 0; k < W * H; k++)
                {
                    int at = 1122 + bpp + p * (524 + bpp + L) + k * (bpp / 8);
                    // Pixel k of plane p holds 10p + k, and at 16 bits its high byte is p, so a
                    // value read back names both plane and pixel.
                    f[at] = (byte)(10 * p + k);
                    if (bpp == 16) f[at + 1] = (byte)p;
                }
            // The first 256 entries put k in the high byte, the next 256 hold 0x1000 and the last
            // 0x2000, so palette entry 7 has red 7, green 0x10 and blue 0x20.
            for (int k = 0; k < 768; k++) i16(size + 2 * k, k < 256 ? k << 8 : k < 512 ? 0x1000 : 0x2000);
            string path = Temp("mca" + bpp + indexPlane + ".tif");
            File.WriteAllBytes(path, f);
            return path;
        }

        static _iobuf* Open(string path, string mode)
        {
            // The ANSI copies are freed right after fopen returns, as it receives them only for
            // the call.
            IntPtr n = Marshal.StringToHGlobalAnsi(path), m = Marshal.StringToHGlobalAnsi(mode);
            _iobuf* fd = Module1.fopen((sbyte*)n, (sbyte*)m);
            Marshal.FreeHGlobal(n); Marshal.FreeHGlobal(m);
            Assert.True(fd != null);
            return fd;
        }

        [Fact]
        public void McaHeaderPlanesPixelAndPalette()
        {
            // The struct sizes must match the 1122-byte master header and the 524-byte slave IFD
            // the file layout uses.
            Assert.Equal(1122, sizeof(MCA2M));
            Assert.Equal(524, sizeof(MCAWSLAVE));
            _iobuf* fd = Open(McaFile(8, false), "rb");
            MCA2M m;
            MCAWSLAVE sl;
            var plane = new byte[W * H];
            var pal = new int[256];
            byte px = 0;
            Assert.True(Module1.ReadTiffHeader(fd, &m) != null);
            Assert.Equal(new[] { W, H, 8, 768 }, new[] { m.pixels_wide, m.pixels_high, m.bits_per_pixel, m.lengthOfColorMap });
            fixed (byte* b = plane)
            {
                for (uint p = 0; p < 3; p++)
                {
                    Assert.True(Module1.ReadTiffPlane(fd, &m, b, p));
                    Assert.Equal(10 * p + 5, plane[5]);
                }
            }
            Assert.True(Module1.ReadTiffPixel(fd, &m, &px, 7, 2, 8));
            // Pixel 7 of plane 2 holds 10 x 2 + 7 = 27.
            Assert.Equal(27, px);
            Assert.True(Module1.ReadSlaveTiffHeader(fd, &m, &sl, 2) != null);
            Assert.Equal(1, sl.Tagtype);
            Assert.Equal(0, sl.nextIFD);   // the last plane
            fixed (int* q = pal) Module1.GetPalette(fd, &m, null, 0, q);
            // Alpha 0xFF, then red 7, green 0x10 and blue 0x20 from the colour map's high bytes.
            Assert.Equal(unchecked((int)0xFF071020), pal[7]);
            Module1._fclose_nolock(fd);
        }

        [Fact]
        public void McaWritePlaneChangesOnlyThatPlane()
        {
            string path = McaFile(16, false);
            _iobuf* fd = Open(path, "r+b");
            MCA2M m;
            Module1.ReadTiffHeader(fd, &m);
            var plane = new ushort[W * H];
            for (int k = 0; k < plane.Length; k++) plane[k] = 60000;
            fixed (ushort* b = plane)
            {
                Assert.True(Module1.WriteTiffPlane(fd, &m, b, 1));
                Assert.True(Module1.ReadTiffPlane(fd, &m, b, 0));
                Assert.Equal(5, plane[5]);
                Assert.True(Module1.ReadTiffPlane(fd, &m, b, 2));
                // Plane 0 still holds 5 and plane 2 still holds 2 << 8 | 25, so writing plane 1
                // reached only plane 1.
                Assert.Equal(2 << 8 | 25, plane[5]);
                Assert.True(Module1.ReadTiffPlane(fd, &m, b, 1));
                Assert.Equal(60000, plane[5]);
            }
            Module1._fclose_nolock(fd);
        }

        [Fact]
        public void McaIndexPlaneAndItsPalette()
        {
            _iobuf* fd = Open(McaFile(8, true), "rb");
            MCA2M m;
            MCA2SX x;
            Module1.ReadTiffHeader(fd, &m);
            var plane = new byte[W * H];
            // Plane 2 of this file is the index plane, Tagtype 3, and its pixel 5 still holds 10 x
            // 2 + 5 = 25.
            fixed (byte* b = plane) Assert.True(Module1.ReadIndexPlane(fd, &m, &x, b, 2));
            Assert.Equal(25, plane[5]);
            Assert.Equal(3, x.Tagtype);
            Assert.True(Module1.ReadIndexHeader(fd, &m, &x, 2) != null);
            Assert.Equal(768, x.lengthOfColorMap);
            var pal = new int[256];
            fixed (int* q = pal) Module1.GetPalette(fd, &m, &x, 2, q);
            // The index plane's palette comes from its own colour map, with the same layout as the
            // master's: entry 9 has red 9.
            Assert.Equal(unchecked((int)0xFF091020), pal[9]);
            Module1._fclose_nolock(fd);
        }

        // --- 005: plane routines ---

        [Fact]
        public void ReflectanceGainAndStretch()
        {
            var p8 = new byte[] { 0, 10, 100, 254 };
            // Gain 2 doubles 10 and 100 to 20 and 200, while 254 stays at 254 and 0 at 0.
            fixed (byte* b = p8) Module1.BitplaneToRefl(b, null, 2f, 4, 1);
            Assert.Equal(new byte[] { 0, 20, 200, 254 }, p8);
            // stretch 3..103 onto 0..254 with gamma 1; 0 lies below the floor and stays dark
            p8 = new byte[] { 0, 3, 53, 103 };
            int lo = -1, hi = -1;
            fixed (byte* b = p8) Module1.DoStretchGamma(b, null, 1f, 4, 1, &lo, &hi);
            // 53 lies halfway between 3 and 103 and lands on 128; 3 goes to 0 and 103 to the top,
            // 254.
            Assert.Equal(new byte[] { 0, 0, 128, 254 }, p8);
            var p16 = new ushort[] { 1, 1000, 2000 };
            fixed (ushort* b = p16) Module1.DoStretchGamma(null, b, 1f, 3, 1, &lo, &hi);
            // The 16-bit call reports the range found, 1000 to 2000; 1 lies below it and becomes
            // 0, and 2000 becomes 65534.
            Assert.Equal(new[] { 1000, 2000 }, new[] { lo, hi });
            Assert.Equal(0, p16[0]);
            Assert.Equal(65534, p16[2]);
        }

        [Fact]
        public void StretchOfAPlaneWithNoRangeStaysDark()
        {
            // every value 2 or below: no grey above the floor to stretch from
            var p8 = new byte[] { 1, 2, 0 };
            int lo, hi;
            fixed (byte* b = p8) Module1.DoStretchGamma(b, null, 1f, 3, 1, &lo, &hi);
            Assert.Equal(new byte[3], p8);
            var p16 = new ushort[] { 1, 2, 0 };
            fixed (ushort* b = p16) Module1.DoStretchGamma(null, b, 1f, 3, 1, &lo, &hi);
            Assert.Equal(new ushort[3], p16);
        }

        [Fact]
        public void TrsBitplaneTranslates()
        {
            var p8 = new byte[8 * 8];
            p8[2 * 8 + 2] = 200;
            // The value at x 2, y 2 moves 3 in x and 1 in y, to x 5, y 3, and its old place is
            // left 0.
            fixed (byte* b = p8) Module1.TRSbitplane(b, null, 3, 1, 0f, 1f, 8, 8, 8);
            Assert.Equal(200, p8[3 * 8 + 5]);
            Assert.Equal(0, p8[2 * 8 + 2]);
        }
    }
}
