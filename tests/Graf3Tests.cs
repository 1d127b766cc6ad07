/*
 * Exercises the image filters of one shared ImageProcess instance through xUnit facts. Each fact
 * builds a small synthetic bitmap, runs one filter over a rectangle, and compares the read-back
 * pixels with values worked out by hand. The builders Flat, Gray, Spot and Ramp fill bitmaps
 * through SetPixel, and Px and V read them back through GetPixel, so expected values are stated in
 * red, green, blue order whatever the storage byte order. Most calls pass the whole bitmap as the
 * rectangle, a null region and all three channel flags. Separate facts vary the rectangle, region,
 * flags, pixel format and the trailing boolean, whose meaning differs from filter to filter.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using graf3;
using Xunit;

namespace Tests
{
    // Expected values are worked out from each method's own rule (see the comment by each call).
    public class Graf3Tests
    {
        /// <summary>
        /// One static instance serves every fact and every lambda in the region test. Any state it
        /// kept between calls would therefore carry across facts, whose order xUnit does not fix.
        /// </summary>
        static readonly ImageProcess ip = new ImageProcess();

        /// <summary>
        /// Fills a w by h bitmap of format f with one opaque colour, since Color.FromArgb(r, g, b)
        /// sets alpha to 255. SetPixel throws for indexed formats, so the indexed bitmaps further
        /// down are created directly instead of through this helper.
        /// </summary>
        static Bitmap Flat(int w, int h, int r, int g, int b, PixelFormat f = PixelFormat.Format24bppRgb)
        {
            var bmp = new Bitmap(w, h, f);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) bmp.SetPixel(x, y, Color.FromArgb(r, g, b));
            return bmp;
        }

        /// <summary>
        /// Red, green and blue are equal here, so V, which reads only green, stands for every
        /// channel in single-value asserts.
        /// </summary>
        static Bitmap Gray(int w, int h, int v) => Flat(w, h, v, v, v);

        // 9x9 grey `back` with one grey `spot` at (4,4).
        static Bitmap Spot(int back, int spot, PixelFormat f = PixelFormat.Format24bppRgb)
        {
            var bmp = Flat(9, 9, back, back, back, f);
            // (4,4) is the centre of the 9x9 grid, so a 5x5 window around it stays two pixels
            // inside every edge and the spot is seen whole by windowed filters.
            bmp.SetPixel(4, 4, Color.FromArgb(spot, spot, spot));
            return bmp;
        }

        // Grey levels rising by `step` per column.
        static Bitmap Ramp(int w, int h, int step)
        {
            // step * x must stay at most 255 or Color.FromArgb throws. The calls below reach 100
            // with (11, 10), 180 with (10, 20) and 234 with (40, 6).
            var bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) bmp.SetPixel(x, y, Color.FromArgb(step * x, step * x, step * x));
            return bmp;
        }

        static Rectangle All(Bitmap b) => new Rectangle(0, 0, b.Width, b.Height);
        /// <summary>
        /// Returns the three channels as one tuple so a single Assert.Equal compares them all;
        /// alpha is dropped here, and the ARGB fact reads it separately.
        /// </summary>
        static (int, int, int) Px(Bitmap b, int x, int y) { var c = b.GetPixel(x, y); return (c.R, c.G, c.B); }
        /// <summary>
        /// Green is the channel the efs, gauss_smooth and median facts describe as deciding, so it
        /// is the one read back.
        /// </summary>
        static int V(Bitmap b, int x, int y) => b.GetPixel(x, y).G;

        [Fact]
        public void LiteDarkAddsTheLevelAboveNeutral()
        {
            var bmp = Flat(8, 8, 100, 250, 5);
            // Level 110 adds 10 to each channel: 100 becomes 110, 250 becomes 260 and is clamped
            // to 255, and 5 becomes 15.
            ip.lite_dark(bmp, All(bmp), null, 110, 0, true, true, true, false);
            Assert.Equal((110, 255, 15), Px(bmp, 4, 4));
            // Works on the already changed pixel. Level 80 subtracts 20, giving 110 to 90, 255 to
            // 235, and 15 to -5, which is clamped to 0.
            ip.lite_dark(bmp, All(bmp), null, 80, 0, true, true, true, false);
            Assert.Equal((90, 235, 0), Px(bmp, 4, 4));
        }

        [Fact]
        public void ContrastMapsLevelToValOntoTheFullRange()
        {
            // d = 255 / (200 - 50) = 1.7: 125 -> 127.5, 30 -> below 0, 220 -> above 255
            var bmp = Flat(8, 8, 125, 30, 220);
            ip.contrast(bmp, All(bmp), null, 50, 200, true, true, true, false);
            // 127.5 comes back as 127, so fractions are truncated rather than rounded.
            Assert.Equal((127, 0, 255), Px(bmp, 4, 4));
            // (255, 0) is the invert button: 255 - v
            bmp = Flat(8, 8, 100, 50, 200);
            ip.contrast(bmp, All(bmp), null, 255, 0, true, true, true, false);
            Assert.Equal((155, 205, 55), Px(bmp, 4, 4));
        }

        [Fact]
        public void SaturationMovesChannelsTowardOrAwayFromGrey()
        {
            // grey (200*32 + 100*64 + 50*12)/12/9 = 124; level 50 goes halfway to it
            var bmp = Flat(8, 8, 200, 100, 50);
            ip.saturation(bmp, All(bmp), null, 50, 0, true, true, true, false);
            // Halfway toward 124: 124 + 76/2 = 162, 124 - 24/2 = 112, 124 - 74/2 = 87.
            Assert.Equal((162, 112, 87), Px(bmp, 4, 4));
            // above 100 the divisor is 40: level 140 gives c*2 - 124
            bmp = Flat(8, 8, 200, 100, 50);
            ip.saturation(bmp, All(bmp), null, 140, 0, true, true, true, false);
            // 2*200 - 124 = 276 clamps to 255, 2*100 - 124 = 76, and 2*50 - 124 = -24 clamps to 0.
            Assert.Equal((255, 76, 0), Px(bmp, 4, 4));
        }

        [Fact]
        public void EfsSmoothsAndGivesBackFivePercentPerGreenOutlier()
        {
            // A lone bright centre on a flat ground: the centre differs from every neighbour,
            // while a pixel beside it has the spot as its only outlier.
            var bmp = Spot(100, 200);
            ip.efs(bmp, All(bmp), null, 10, 0, true, true, true, false);
            Assert.Equal(200, V(bmp, 4, 4));   // all 20 checked neighbours are outliers: kept
            Assert.Equal(101, V(bmp, 3, 4));   // (10*100 + 2500)/34 = 102, one outlier: 5 + 102*0.95
            Assert.Equal(102, V(bmp, 2, 2));   // the spot is a window corner: summed, not checked
        }

        [Fact]
        public void SharpBlurSharpensWithPmMinus24()
        {
            // sh 100: pm 85, rm 61
            var bmp = Spot(100, 110);
            ip.sharp_blur(bmp, All(bmp), null, 100, 0, true, true, true, false);
            Assert.Equal(113, V(bmp, 4, 4));   // (85*110 - 2400)/61
            Assert.Equal(99, V(bmp, 3, 4));    // (85*100 - 2410)/61
            // sh 15: pm 0, rm -24, the mean of the 24 neighbours
            bmp = Spot(100, 124);
            ip.sharp_blur(bmp, All(bmp), null, 15, 0, true, true, true, false);
            // With pm 0 the centre's own weight vanishes: (0*124 - 24*100)/-24 = 100, leaving only
            // the mean of its neighbours.
            Assert.Equal(100, V(bmp, 4, 4));
            // The neighbours of (3,4) are 23 ground pixels and the spot, so the mean is (2300 +
            // 124)/24 = 101.
            Assert.Equal(101, V(bmp, 3, 4));
        }

        [Fact]
        public void SharpBlurAt39KeepsFlatAreas()
        {
            var bmp = Gray(9, 9, 100);
            // On a flat field (pm*100 - 24*100)/rm equals 100 whenever rm is pm - 24, as in both
            // cases above. This level checks that a flat area still comes back as 100.
            ip.sharp_blur(bmp, All(bmp), null, 39, 0, true, true, true, false);
            Assert.Equal(100, V(bmp, 4, 4));
        }

        [Fact]
        public void TopomapShiftsRowsByBrightnessAndWritesEachRowInPlace()
        {
            // H 300: kf 0.15, rows land at 128..172, value 27 moves them 100 down (sm 10: rm 1)
            var bmp = Gray(4, 300, 27);
            ip.topomap(bmp, All(bmp), null, 0, 10, true, true, true, false);
            Assert.Equal(27, V(bmp, 0, 0));      // rows 0, 1 are not written
            Assert.Equal(0, V(bmp, 0, 150));     // nothing landed here
            Assert.Equal(13, V(bmp, 0, 227));    // gap filled: (0 + 0 + 27 + 27) >> 2
            Assert.Equal(27, V(bmp, 0, 250));
            Assert.Equal(0, V(bmp, 0, 297));     // the last written row
        }

        [Fact]
        public void TopomapTakesShortImagesAndSmBelowTen()
        {
            // under 255 rows all rows land on row 128; 227 moves 100 up (sm 10: rm 1)
            var bmp = Gray(4, 100, 227);
            ip.topomap(bmp, All(bmp), null, 0, 10, true, true, true, false);
            // 128 - 100 = 28 is the one row that receives the short image's value.
            Assert.Equal(227, V(bmp, 0, 28));
            // sm 0 is taken as 10
            bmp = Gray(4, 300, 27);
            ip.topomap(bmp, All(bmp), null, 0, 0, true, true, true, false);
            // The input matches the first topomap fact, so 27 at row 250 shows that sm 0 produced
            // the same result as sm 10.
            Assert.Equal(27, V(bmp, 0, 250));
        }

        [Fact]
        public void SwapZeroesTheOthersOrExchangesTwo()
        {
            var bmp = Flat(8, 8, 10, 20, 30);
            ip.swap(bmp, All(bmp), null, 0, 0, true, false, false, false);
            // With only the first flag set, red keeps 10 and green and blue become 0.
            Assert.Equal((10, 0, 0), Px(bmp, 4, 4));
            bmp = Flat(8, 8, 10, 20, 30);
            ip.swap(bmp, All(bmp), null, 0, 0, true, true, false, false);
            // With the first two flags set, red and green trade 10 and 20, and blue stays 30.
            Assert.Equal((20, 10, 30), Px(bmp, 4, 4));
        }

        [Fact]
        public void DifferenceHalvesTheInvertedDifferenceAndDisposesTheSecond()
        {
            var bmp = Flat(8, 8, 200, 100, 50);
            var other = Gray(8, 8, 100);
            // Blue gives 50 - 100 = -50, so (255 + 50) >> 1 = 152: a negative difference lands
            // above 127 and stays within a byte. Red gives 155 >> 1 = 77, and green gives 255 >> 1
            // = 127.
            ip.difference(bmp, other, All(bmp), null, true, true, true);
            Assert.Equal((77, 127, 152), Px(bmp, 4, 4));   // (255 - (a - b)) >> 1
            // Reading Width from a disposed Bitmap throws ArgumentException, so this assertion
            // shows the call disposed the second bitmap.
            Assert.Throws<ArgumentException>(() => other.Width);
        }

        [Fact]
        public void SubtractClampsAtZero()
        {
            var bmp = Flat(8, 8, 200, 100, 50);
            ip.subtract(bmp, Gray(8, 8, 100), All(bmp), null, true, true, true);
            // 200 - 100 = 100, 100 - 100 = 0, and 50 - 100 = -50, which is clamped to 0.
            Assert.Equal((100, 0, 0), Px(bmp, 4, 4));
        }

        [Fact]
        public void HueSatValScalesEachChannelByItsSectorFactor()
        {
            // hue 90: sector 1, f 0.5; R * (1 - f), G * value, B * (1 - sat)
            var bmp = Flat(8, 8, 200, 100, 50);
            ip.hue_sat_val(bmp, All(bmp), null, 90, 1, 1, true, true, true, false);
            // 200 * (1 - 0.5) = 100, 100 * 1 = 100, and 50 * (1 - 1) = 0.
            Assert.Equal((100, 100, 0), Px(bmp, 4, 4));
            // sat 0, value 2 doubles every channel, clamped
            bmp = Flat(8, 8, 200, 100, 50);
            ip.hue_sat_val(bmp, All(bmp), null, 0, 0, 2, true, true, true, false);
            Assert.Equal((255, 200, 100), Px(bmp, 4, 4));
        }

        [Fact]
        public void DistortRemapsAlongTheRadius()
        {
            // k 130, fast: step 1; (9,5) is 4 from the centre, dr = -0.508, so it reads x = 9.508
            var bmp = Ramp(11, 11, 10);
            ip.distort(bmp, All(bmp), null, 130, 5, 5, true, true, true, true);
            // The ramp holds 10x at column x, so reading x = 9.508 blends 90 and 100 with weights
            // 0.492 and 0.508. The first product is cast to int before the second is added, and
            // the sum is truncated again.
            Assert.Equal(94, V(bmp, 9, 5));    // (int)(0.492 * 90) + 0.508 * 100
            Assert.Equal(50, V(bmp, 5, 5));    // the centre stays
        }

        [Fact]
        public void DistortAtNeutralKeepsEveryPixel()
        {
            var bmp = Gray(10, 10, 100);
            // At k 100 no pixel moves, so the left edge, top edge and corner all keep 100.
            ip.distort(bmp, All(bmp), null, 100, 5, 5, true, true, true, false);
            Assert.Equal(100, V(bmp, 0, 5));
            Assert.Equal(100, V(bmp, 5, 0));
            Assert.Equal(100, V(bmp, 0, 0));
        }

        [Fact]
        public void DistortsSampleTheEdgeForPointsPastIt()
        {
            // k 130 has (10,5) read x = 11.2, past the last column 10
            var bmp = Gray(11, 11, 100);
            ip.distort(bmp, All(bmp), null, 130, 5, 5, true, true, true, true);
            // On a flat field every inside sample is 100, so 100 at (10,5) shows that the point
            // past the last column still got the edge value.
            Assert.Equal(100, V(bmp, 10, 5));
            // K3 -0.01 has (10,5) read x = 10.7, past it too; 99 as the weights are floats
            bmp = Gray(11, 11, 100);
            ip.un_distort(bmp, All(bmp), null, new float[] { -0.01f, 0, 0, 0.5f, 0.5f, 1 }, true, true, true, false);
            Assert.Equal(99, V(bmp, 10, 5));
        }

        [Fact]
        public void GaussSmoothOnlyWhereGreenIsQuiet()
        {
            // _smooth 20: centre 1/2, four nearest 1/16, other eight 1/32; green std-dev here is 22
            var bmp = Spot(100, 164);
            ip.gauss_smooth(bmp, All(bmp), null, 20, 50, true, true, true, false);
            // Centre: 164/2 = 82, the four nearest give 400/16 = 25, and the eight diagonal and
            // outer ones give 800/32 = 25.
            Assert.Equal(132, V(bmp, 4, 4));   // 82 + 25 + 25
            Assert.Equal(104, V(bmp, 4, 3));   // 50 + (300 + 164)/16 + 25
            bmp = Spot(100, 164);
            // Threshold 10 is below the green standard deviation of 22, so the spot is kept. With
            // 50, which is above it, the first call smoothed.
            ip.gauss_smooth(bmp, All(bmp), null, 20, 10, true, true, true, false);
            Assert.Equal(164, V(bmp, 4, 4));
        }

        [Fact]
        public void MedianReplacesPixelsNoBrighterThanMinusN()
        {
            var bmp = Spot(100, 250);
            // With the last flag true and level 255, the spot is no brighter than 255, so it takes
            // the neighbourhood value of 100.
            ip.median(bmp, All(bmp), null, 255, 0, true, true, true, true);
            Assert.Equal(100, V(bmp, 4, 4));
            bmp = Spot(100, 250);
            ip.median(bmp, All(bmp), null, 200, 0, true, true, true, true);
            Assert.Equal(250, V(bmp, 4, 4));   // brightness 250 > 200
            bmp = Spot(100, 250);
            ip.median(bmp, All(bmp), null, 255, 0, true, true, true, false);
            Assert.Equal(250, V(bmp, 4, 4));   // green outside ranks 11..39
        }

        [Fact]
        public void MeanIsTheThirteenSampleDiamond()
        {
            var bmp = Spot(200, 70);
            ip.mean(bmp, All(bmp), null, 0, 0, true, true, true, false);
            Assert.Equal(190, V(bmp, 4, 4));   // (12*200 + 70)/13
            // (3,3) is one column and one row from the spot, a diamond distance of 2, so its 13
            // samples include the spot as well.
            Assert.Equal(190, V(bmp, 3, 3));
            Assert.Equal(200, V(bmp, 2, 2));   // (4,4) is not in its diamond
        }

        [Fact]
        public void DilateErodeTakesTheThreeByThreeMaxOrMin()
        {
            var bmp = Spot(100, 200);
            ip.dilate_erode(bmp, All(bmp), null, 0, 0, true, true, true, true);
            // Dilate with the last flag true: (3,3) touches the spot diagonally and takes the 3x3
            // maximum of 200, while (2,2), two steps away, keeps 100.
            Assert.Equal(200, V(bmp, 3, 3));
            Assert.Equal(100, V(bmp, 2, 2));
            bmp = Spot(100, 200);
            ip.dilate_erode(bmp, All(bmp), null, 0, 0, true, true, true, false);
            // Erode with the last flag false: the spot takes the 3x3 minimum of its ground.
            Assert.Equal(100, V(bmp, 4, 4));
        }

        [Fact]
        public void WhitebalanceShiftsTheWholeBitmapByTheRectsGreyOffsets()
        {
            var bmp = Flat(8, 8, 250, 150, 20);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 4; x++) bmp.SetPixel(x, y, Color.FromArgb(200, 100, 50));
            // grey of the left half 124: shifts -76, +24, +74
            ip.whitebalance(bmp, new Rectangle(0, 0, 4, 8), null, 0, 0, true, true, true, false);
            Assert.Equal((124, 124, 124), Px(bmp, 1, 1));
            Assert.Equal((174, 174, 94), Px(bmp, 6, 6));
        }

        [Fact]
        public void WhitebalanceSumsAPhotoOfNineMillionPixels()
        {
            // 250 * 9,000,000 passes an int; grey (250*32 + 240*64 + 230*12)/108 = 241
            var bmp = new Bitmap(3000, 3000, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp)) g.Clear(Color.FromArgb(250, 240, 230));
            ip.whitebalance(bmp, All(bmp), null, 0, 0, true, true, true, false);
            // Each channel is shifted by 241 minus its own value, so all three land on 241 only if
            // the large sums are carried without wrapping.
            Assert.Equal((241, 241, 241), Px(bmp, 5, 5));
        }

        [Fact]
        public void BuildplanesCopiesTheChosenChannelsFromTheSecond()
        {
            var bmp = Flat(8, 8, 10, 20, 30);
            ip.buildplanes(bmp, Flat(8, 8, 200, 100, 50), All(bmp), null, true, false, true);
            // The first and third flags take red 200 and blue 50 from the second bitmap; green
            // keeps 20.
            Assert.Equal((200, 20, 50), Px(bmp, 4, 4));
        }

        [Fact]
        public void ColorToGrayWritesTheSecondsGreyIntoByteZero()
        {
            var bmp = Flat(8, 8, 10, 20, 30);
            // (200*32 + 100*64 + 50*12)/108: red weighs 32, blue 12
            ip.color_to_gray(bmp, Flat(8, 8, 200, 100, 50), All(bmp), null, true, true, true);
            // Byte zero of a 24-bit pixel is blue, so only blue becomes 124, while red and green
            // keep 10 and 20.
            Assert.Equal((10, 20, 124), Px(bmp, 4, 4));
            // an 8bpp indexed bitmap takes the grey as each pixel's index, one byte a pixel
            var gray = new Bitmap(40, 30, PixelFormat.Format8bppIndexed);
            // Grey is (30*32 + 60*64 + 90*12)/108 = 5880/108 = 54. The probes (10,8) and (25,19)
            // are the rectangle's first and last pixels; (9,8) and (26,19), just outside it, must
            // stay 0.
            ip.color_to_gray(gray, Flat(40, 30, 30, 60, 90), new Rectangle(10, 8, 16, 12), null, true, true, true);
            // GetPixel on an indexed bitmap returns the palette colour, so the raw index bytes are
            // read through LockBits instead.
            var d = gray.LockBits(All(gray), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            // Rows lie Stride bytes apart, which can exceed the width because of padding, so the
            // offset of (x,y) is y*Stride + x.
            Func<int, int, byte> index = (x, y) => System.Runtime.InteropServices.Marshal.ReadByte(d.Scan0, y * d.Stride + x);
            Assert.Equal((54, 54, 0, 0), (index(10, 8), index(25, 19), index(9, 8), index(26, 19)));
            gray.UnlockBits(d);
        }

        [Fact]
        public void PasteGradientFadesLinearlyFromTheTopRow()
        {
            var bmp = Gray(8, 8, 0);
            ip.paste_gradient(bmp, Gray(8, 8, 200), All(bmp), null, true, true, true);
            // Over a black base the values fit a weight of 1 - y/8 on the 8-row rect: row 0 gets
            // 200, row 2 gets 200*6/8 = 150, and row 4 gets 200*4/8 = 100.
            Assert.Equal(200, V(bmp, 3, 0));
            Assert.Equal(150, V(bmp, 3, 2));
            Assert.Equal(100, V(bmp, 3, 4));
        }

        [Fact]
        public void ContGammaAppliesTheGammaThenStretchesOrCompresses()
        {
            // gamma 200%: 255 * sqrt(64/255) = 127.75
            var bmp = Gray(8, 8, 64);
            ip.cont_gamma(bmp, All(bmp), null, new float[] { 0, 255, 200, 0 }, true, true, true, false);
            // 127.75 is truncated to 127.
            Assert.Equal(127, V(bmp, 4, 4));
            // compress 0..255 into 50..150: 100 * 100/255 + 50
            bmp = Gray(8, 8, 100);
            ip.cont_gamma(bmp, All(bmp), null, new float[] { 50, 150, 100, 1 }, true, true, true, false);
            // 100*100/255 + 50 = 89.2, truncated to 89.
            Assert.Equal(89, V(bmp, 4, 4));
        }

        [Fact]
        public void ExpandContractBendsAwayFromMidGreyAbove100()
        {
            // level 200: pole[i] = 127*(i/127)^2 - i below 128, mirrored above
            var bmp = Gray(8, 8, 27);
            // 27 lies below 128 and 227 above it, so the one call checks both halves of the curve.
            bmp.SetPixel(2, 2, Color.FromArgb(227, 227, 227));
            ip.expand_contract(bmp, All(bmp), null, 200, 0, true, true, true, false);
            Assert.Equal(5, V(bmp, 4, 4));     // 729/127
            Assert.Equal(248, V(bmp, 2, 2));   // 227 + 28 - 784/127
        }

        [Fact]
        public void SaltPepperReplacesOutliersByTheTwelveNeighbourMean()
        {
            var bmp = Spot(100, 200);
            ip.salt_pepper(bmp, All(bmp), null, 1000, 1000, true, true, true, false);
            Assert.Equal(100, V(bmp, 4, 4));   // its own 1000s are replaced by 20 and 30
            bmp = Spot(100, 115);
            ip.salt_pepper(bmp, All(bmp), null, 0, 0, true, true, true, false);
            // The spot is only 15 above its neighbours' mean of 100 and is expected to stay as it
            // is.
            Assert.Equal(115, V(bmp, 4, 4));
        }

        [Fact]
        public void VignetteScalesByDistanceFromTheCentre()
        {
            // b -0.5, exponent 1; the corner is at distance 1 (the half-diagonal)
            var bmp = Gray(10, 10, 200);
            ip.vignette(bmp, All(bmp), null, new float[] { -50, 100, 0, 0 }, true, true, true, false);
            Assert.Equal(200, V(bmp, 5, 5));
            // The values fit a factor of 1 + b*d: 200 * (1 - 0.5*1) = 100 at the corner, while
            // (5,5) at distance 0 keeps 200.
            Assert.Equal(100, V(bmp, 0, 0));
        }

        [Fact]
        public void VignetteCentreIsInImageCoordinatesForASelection()
        {
            var bmp = Gray(10, 10, 200);
            ip.vignette(bmp, new Rectangle(4, 4, 6, 6), null, new float[] { -50, 100, 0, 0 }, true, true, true, false);
            // The selection's own centre would be (7,7), which would darken (5,5). Reading 200
            // there shows the image centre (5,5) is used.
            Assert.Equal(200, V(bmp, 5, 5));
        }

        [Fact]
        public void UnsharpMaskAddsTheScaledLaplacianAndScalesBy098()
        {
            var bmp = Spot(90, 100);
            ip.unsharp_mask(bmp, All(bmp), null, 50, 0, true, true, true, false);
            // The Laplacian is eight times the pixel minus its eight neighbours: 800 - 720 = 80 at
            // the spot, 720 - 730 = -10 beside it, and 0 at (2,2), whose 3x3 window misses the
            // spot.
            Assert.Equal(137, V(bmp, 4, 4));   // (100 + 80*0.5) * 0.98
            Assert.Equal(83, V(bmp, 3, 4));    // (90 - 10*0.5) * 0.98
            Assert.Equal(88, V(bmp, 2, 2));    // 90 * 0.98
        }

        [Fact]
        public void UnDistortMovesPixelsAlongTheRadius()
        {
            // K3 0.01, centre (5.5, 5.5): (9,5) reads (8.5625, 5.0625), (1,5) reads (1.9225, 5.1025)
            var bmp = Ramp(10, 10, 20);
            ip.un_distort(bmp, All(bmp), null, new float[] { 0.01f, 0, 0, 0.5f, 0.5f, 1 }, true, true, true, false);
            Assert.Equal(170, V(bmp, 9, 5));
            Assert.Equal(38, V(bmp, 1, 5));

            // no offset: the centre (20, 15) is a pixel; at neutral nothing moves, K3 0.001 has (30,15) read
            // (29,15), a hair short of it as K3 is a float: 173
            bmp = Ramp(40, 30, 6);
            ip.un_distort(bmp, All(bmp), null, new float[] { 0, 0, 0, 0, 0, 1 }, true, true, true, false);
            // At K3 0, every pixel of row 15 keeps its ramp value of 6x.
            for (int x = 0; x < 40; x++) Assert.Equal(6 * x, V(bmp, x, 15));
            // This call works on the bitmap the first call left unchanged.
            ip.un_distort(bmp, All(bmp), null, new float[] { 0.001f, 0, 0, 0, 0, 1 }, true, true, true, false);
            // (20,15) is the centre, at radius 0, so it keeps 6*20 = 120.
            Assert.Equal(120, V(bmp, 20, 15));
            Assert.Equal(173, V(bmp, 30, 15));
        }

        [Fact]
        public void RegionMasksPixelsOutInImageCoordinates()
        {
            // Each job's settings change (100,60,30), for example inverting it to (155,195,225) or
            // subtracting 50 to give (50,10,0). An unchanged pixel can therefore only mean it was
            // masked out or lay outside the rect.
            var jobs = new Action<Bitmap, Rectangle, Region>[]
            {
                (b, r, g) => ip.lite_dark(b, r, g, 150, 0, true, true, true, false),
                (b, r, g) => ip.contrast(b, r, g, 255, 0, true, true, true, false),
                (b, r, g) => ip.saturation(b, r, g, 0, 0, true, true, true, false),
                (b, r, g) => ip.swap(b, r, g, 0, 0, true, false, false, false),
                (b, r, g) => ip.hue_sat_val(b, r, g, 0, 0, 2, true, true, true, false),
                (b, r, g) => ip.expand_contract(b, r, g, 200, 0, true, true, true, false),
                (b, r, g) => ip.subtract(b, Gray(8, 8, 50), r, g, true, true, true),
            };
            foreach (var job in jobs)
            {
                var bmp = Flat(8, 8, 100, 60, 30);
                // The region uses bitmap coordinates, like the rect. Region columns 2..3 by rows
                // 2..5 lie inside rect columns 2..5 by rows 2..5, so (3,5) is in both, (4,3) is in
                // the rect but not the region, and (1,3) is in neither.
                job(bmp, new Rectangle(2, 2, 4, 4), new Region(new Rectangle(2, 2, 2, 4)));
                Assert.NotEqual((100, 60, 30), Px(bmp, 3, 5));
                Assert.Equal((100, 60, 30), Px(bmp, 4, 3));
                Assert.Equal((100, 60, 30), Px(bmp, 1, 3));
            }
        }

        [Fact]
        public void ChannelFlagsPickTheirBytes()
        {
            var bmp = Gray(8, 8, 100);
            ip.lite_dark(bmp, All(bmp), null, 110, 0, true, false, false, false);
            // Each call works on the same bitmap and adds 10 to one more channel; here the first
            // flag writes red.
            Assert.Equal((110, 100, 100), Px(bmp, 4, 4));
            ip.lite_dark(bmp, All(bmp), null, 110, 0, false, true, false, false);
            Assert.Equal((110, 110, 100), Px(bmp, 4, 4));
            ip.lite_dark(bmp, All(bmp), null, 110, 0, false, false, true, false);
            Assert.Equal((110, 110, 110), Px(bmp, 4, 4));
            // the flags named blue, green, red are taken by position: the first writes R
            bmp = Gray(8, 8, 0);
            ip.paste_gradient(bmp, Gray(8, 8, 200), All(bmp), null, true, false, false);
            Assert.Equal((200, 0, 0), Px(bmp, 4, 0));
            bmp = Spot(100, 200);
            ip.dilate_erode(bmp, All(bmp), null, 0, 0, false, true, false, true);
            // The middle flag on dilate lets only green take the 200 maximum at (3,3).
            Assert.Equal((100, 200, 100), Px(bmp, 3, 3));
        }

        [Fact]
        public void EdgeFadeFollowsTheRectsPlace()
        {
            // top rect: 1 - i/H; lower full-width rect: sin over rows; narrower: sin over rows and columns
            var bmp = Gray(8, 8, 0);
            ip.lite_dark(bmp, All(bmp), null, 200, 0, true, true, true, true);
            // Level 200 adds up to 100, faded by row: row 0 gets the full 100, and row 4 of 8 gets
            // half.
            Assert.Equal(100, V(bmp, 3, 0));
            Assert.Equal(50, V(bmp, 3, 4));
            bmp = Gray(8, 8, 0);
            ip.lite_dark(bmp, new Rectangle(0, 4, 8, 4), null, 200, 0, true, true, true, true);
            Assert.Equal(0, V(bmp, 3, 4));
            // Row 4 is the rect's first row, at sin(0) = 0. Row 5 is offset 1 of 4, and sin(pi/4)
            // * 100 = 70.7, truncated to 70.
            Assert.Equal(70, V(bmp, 3, 5));
            bmp = Gray(16, 16, 0);
            ip.lite_dark(bmp, new Rectangle(4, 4, 8, 8), null, 200, 0, true, true, true, true);
            Assert.Equal(100, V(bmp, 8, 8));
            // (8,8) is offset 4 of 8 on both axes, giving sin(pi/2) = 1 twice. (6,8) is column
            // offset 2, giving sin(pi/4) = 0.707, so 70.
            Assert.Equal(70, V(bmp, 6, 8));
        }

        [Fact]
        public void Argb32StepsFourBytesAndKeepsAlpha()
        {
            var bmp = Flat(7, 5, 100, 60, 30, PixelFormat.Format32bppArgb);
            ip.lite_dark(bmp, All(bmp), null, 110, 0, true, true, true, false);
            // (6,4) is the last pixel of the last row, reached only when each row is walked four
            // bytes a pixel across its full width. Its alpha must come back as 255.
            Assert.Equal(Color.FromArgb(255, 110, 70, 40), bmp.GetPixel(6, 4));
            bmp = Spot(200, 70, PixelFormat.Format32bppArgb);
            ip.mean(bmp, All(bmp), null, 0, 0, true, true, true, false);
            Assert.Equal(190, V(bmp, 4, 4));
            Assert.Equal(200, V(bmp, 2, 2));
            bmp = Spot(90, 100, PixelFormat.Format32bppArgb);
            ip.unsharp_mask(bmp, All(bmp), null, 50, 0, true, true, true, false);
            // This is the same result as the 24-bit unsharp fact, with alpha still 255.
            Assert.Equal(Color.FromArgb(255, 137, 137, 137), bmp.GetPixel(4, 4));
        }

        [Fact]
        public void Rgb32AndPArgb32StepFourBytes()
        {
            foreach (var f in new[] { PixelFormat.Format32bppRgb, PixelFormat.Format32bppPArgb })
            {
                // Alpha is 255, so premultiplied storage holds the same channel values and the
                // result matches the straight formats.
                var bmp = Flat(7, 5, 100, 60, 30, f);
                ip.lite_dark(bmp, All(bmp), null, 110, 0, true, true, true, false);
                Assert.Equal((110, 70, 40), Px(bmp, 6, 4));
            }
        }

        [Fact]
        public void IndexedBitmapIsRefusedUntouched()
        {
            // its bytes are palette indices, not blue, green and red
            var bmp = new Bitmap(8, 8, PixelFormat.Format8bppIndexed);
            // GetPixel works on an indexed bitmap and returns the palette colour. It is read
            // before and after to show that nothing was written.
            var before = bmp.GetPixel(3, 3);
            // Both a per-pixel filter and a windowed one are expected to throw ArgumentException
            // rather than touch the palette indices.
            Assert.Throws<ArgumentException>(() => ip.lite_dark(bmp, All(bmp), null, 110, 0, true, true, true, false));
            Assert.Throws<ArgumentException>(() => ip.efs(bmp, All(bmp), null, 10, 0, true, true, true, false));
            Assert.Equal(before, bmp.GetPixel(3, 3));
        }
    }
}
