/*
 * Applies three in-place filters to a bitmap, each limited to a rectangle, optionally to a Region,
 * and to the blue, green and red bytes picked by the B, G and R flags. Each method locks the whole
 * bitmap as 24bpp or 32bppArgb, walks it with a byte pointer that skips the padding at the end of
 * each row, and unlocks it at the end. vignette scales each pixel by a factor that grows with its
 * distance from a movable centre. unsharp_mask adds a weighted 3×3 Laplacian to each inner pixel
 * of the rectangle. un_distort resamples pixels from radially shifted source points with bilinear
 * interpolation. The last two first copy the channels into padded arrays, so every read sees the
 * unmodified image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace graf3
{
    public partial class ImageProcess
    {
        /// <summary>
        /// Multiplies the chosen channels of each pixel in ret by value = 1 + f(distance)·b, where
        /// b is quv[0]/100 and the exponent is quv[1]/100. quv[2] and quv[3] shift the centre from
        /// the middle of the image, in pixels. A positive b brightens toward the edges and a
        /// negative b darkens them. With ir non-null only pixels inside the region change; with ir
        /// null every pixel in ret changes. ret must lie inside the bitmap, because the pointer
        /// walk does no bounds check.
        /// </summary>
        public unsafe void vignette(Bitmap t, Rectangle ret, Region ir, float[] quv, [MarshalAs(UnmanagedType.U1)] bool R, [MarshalAs(UnmanagedType.U1)] bool G, [MarshalAs(UnmanagedType.U1)] bool B, [MarshalAs(UnmanagedType.U1)] bool simple)
        {
            int pixelSize = 0;
            float temp;

            BitmapData bitmapData = null;
            // The locked PixelFormat picks the byte step per pixel. A 24bpp bitmap is locked as
            // it is and any other as 32bppArgb, so bytes 0-2 of every pixel are blue, green and red
            // (libgdiplus refuses an indexed bitmap in the lock).
            PixelFormat format = (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            Rectangle rect = new Rectangle(0, 0, t.Width, t.Height);

            bitmapData = t.LockBits(rect, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed) pixelSize = 1;
            if (format == PixelFormat.Format24bppRgb) pixelSize = 3;
            if (format == PixelFormat.Format32bppArgb) pixelSize = 4;

            uint cy, cx;
            // uti starts at ret's top-left pixel, ret.Y rows of Stride bytes down and ret.X pixels
            // across, and from there it only moves forward.
            byte* uti = (byte*)bitmapData.Scan0 + bitmapData.Stride * ret.Y + ret.X * pixelSize;
            // quv[0] and quv[1] are given as percentages: 50 gives b = 0.5 and 200 gives an
            // exponent of 2.
            float b = (float)(quv[0] / 100.0);
            float intensity = (float)(quv[1] / 100.0);

            // length is half the image diagonal, so distance reaches 1 at that far from the
            // centre; for an 800×600 image that is sqrt(400² + 300²) = 500 pixels.
            double length = System.Math.Sqrt(System.Math.Pow(t.Width / 2.0, 2) + System.Math.Pow(t.Height / 2.0, 2));
            // t.Width / 2 is integer division done before the cast, so for a width of 101 the
            // centre starts at 50, not 50.5.
            double centerX = (float)(t.Width / 2) + quv[2];
            double centerY = (float)(t.Height / 2) + quv[3];

            for (cy = 0; cy < ret.Height; cy++)
            {
                for (cx = 0; cx < ret.Width; cx++)
                {

                    // cx and cy are offsets within ret, so ret's corner is taken off the centre,
                    // which is given in image coordinates.
                    double distance = Math.Sqrt(Math.Pow(Math.Abs(centerX - ret.X - cx), 2) + Math.Pow(Math.Abs(centerY - ret.Y - cy), 2)) / length;

                    // Traced: with b = 0.5, exponent 2 and distance 0.5, the factor is 1 +
                    // 0.25·0.5 = 1.125, so a blue byte of 200 becomes 225. With an exponent of 0,
                    // Math.Pow gives 1 even at distance 0, so every pixel is scaled by 1 + b. A
                    // centre moved off the image can give distances above 1.
                    float value = (float)(1 + System.Math.Pow(distance, intensity) * b);
                    // simple raises a sine of the distance instead of the distance itself; the
                    // sine is 0 at the centre, so the factor there is still 1 when the exponent is
                    // positive.
                    if (simple == true)
                    {
                        value = (float)(1 + Math.Pow(Math.Sin(distance * 180 * 0.017453292), intensity) * b);
                    }

                    // Region coordinates are image coordinates, so ret's corner is added back to
                    // the offsets before the test.
                    if ((ir != null) && (ir.IsVisible(cx + ret.Left, cy + ret.Top)))
                    {

                        // Each channel is scaled, clamped to 0..255 and truncated. It is read and
                        // clamped even when its flag is off, but it is written only when the flag
                        // is on.
                        temp = *uti;
                        temp *= value;
                        if (temp > 255) temp = 255;
                        if (temp < 0) temp = 0;
                        if (B)
                            * (sbyte*)uti = (sbyte)((uint)(temp) & 0xff);
                        if (pixelSize > 1)
                        {
                            temp = *(uti + 1);
                            temp *= value;
                            if (temp > 255) temp = 255;
                            if (temp < 0) temp = 0;
                            if (G)
                                * (sbyte*)(uti + 1) = (sbyte)((uint)(temp) & 0xff);

                            temp = *(uti + 2);
                            temp *= value;
                            if (temp > 255) temp = 255;
                            if (temp < 0) temp = 0;
                            if (R)
                                * (sbyte*)(uti + 2) = (sbyte)((uint)(temp) & 0xff);
                        }
                    }
                    // This repeats the scaling with no region test, so with ir null every pixel in
                    // ret changes. At most one of the two blocks runs for a given pixel.
                    if (ir == null)
                    {
                        temp = *uti;
                        temp *= value;
                        if (temp > 255) temp = 255;
                        if (temp < 0) temp = 0;
                        if (B)
                            * (sbyte*)uti = (sbyte)((uint)(temp) & 0xff);
                        if (pixelSize > 1)
                        {
                            temp = *(uti + 1);
                            temp *= value;
                            if (temp > 255) temp = 255;
                            if (temp < 0) temp = 0;
                            if (G)
                                * (sbyte*)(uti + 1) = (sbyte)((uint)(temp) & 0xff);

                            temp = *(uti + 2);
                            temp *= value;
                            if (temp > 255) temp = 255;
                            if (temp < 0) temp = 0;
                            if (R)
                                * (sbyte*)(uti + 2) = (sbyte)((uint)(temp) & 0xff);
                        }
                    }
                    // The pointer moves one pixel on whether or not the pixel was changed, which
                    // keeps it in step with cx.
                    uti += pixelSize;

                }
                // After ret.Width pixels the pointer skips the rest of the row, Stride minus the
                // bytes walked, and lands on ret's left edge one row down.
                uti += (bitmapData.Stride - ret.Width * pixelSize);
            }

            t.UnlockBits(bitmapData);

        }


        /// <summary>
        /// Sharpens the inner pixels of ret. Each chosen channel gets (current +
        /// sharpRate·(8·centre − sum of 8 neighbours))·0.98, clamped to 0..255, with sharpRate =
        /// sharpnesss/100. With global true the result is blended with the current value by a
        /// weight that fades across ret; otherwise it replaces the current value. The outer
        /// one-pixel ring of ret is never changed, and ret needs at least 3 rows and 3 columns for
        /// any pixel to change.
        /// </summary>
        public unsafe void unsharp_mask(Bitmap t, Rectangle ret, Region ir, int sharpnesss, int umask, [MarshalAs(UnmanagedType.U1)] bool R, [MarshalAs(UnmanagedType.U1)] bool G, [MarshalAs(UnmanagedType.U1)] bool B, [MarshalAs(UnmanagedType.U1)] bool global)
        {
            BitmapData bitmapData = null;

            int pixelSize = 0;
            bool test = true;

            byte[,] sharpen0 = null;
            byte[,] sharpen1 = null;
            byte[,] sharpen2 = null;

            PixelFormat format = (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;

            Rectangle rect = new Rectangle(0, 0, t.Width, t.Height);

            bitmapData = t.LockBits(rect, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed) pixelSize = 1;
            if (format == PixelFormat.Format24bppRgb) pixelSize = 3;
            if (format == PixelFormat.Format32bppArgb) pixelSize = 4;

            // The copies are indexed [column, row] from ret's corner, not from the image's. They
            // are sized from the whole image, so any ret inside the bitmap fits.
            sharpen0 = new byte[t.Width + 5, t.Height + 5];
            sharpen1 = new byte[t.Width + 5, t.Height + 5];
            sharpen2 = new byte[t.Width + 5, t.Height + 5];

            uint cx, cy;

            byte* ptww = (byte*)bitmapData.Scan0 + bitmapData.Stride * ret.Y + ret.X * pixelSize;

            // This first pass takes a snapshot of ret's blue, green and red bytes. The second pass
            // reads neighbours only from these copies, so pixels already sharpened above or to the
            // left do not feed into later ones.
            for (cy = 0; cy < ret.Height; cy++)
            {
                for (cx = 0; cx < ret.Width; cx++)
                {
                    sharpen0[cx, cy] = *ptww;
                    sharpen1[cx, cy] = *(ptww + 1);
                    sharpen2[cx, cy] = *(ptww + 2);
                    ptww += pixelSize;
                }
                ptww += (bitmapData.Stride - ret.Width * pixelSize);
            }

            float sharpRate = (float)((float)sharpnesss / 100.0);
            // 0.98 scales every sharpened value down by 2%, so even a flat area, where the
            // Laplacian is 0, darkens slightly: 200 becomes 196 when ration is 1.
            float contrastration = 0.98f;

            // The second pass starts one pixel in from ret's top-left corner and covers rows and
            // columns 1 to size−2, where all eight neighbours exist in the copy.
            ptww = (byte*)bitmapData.Scan0 + bitmapData.Stride * (ret.Y + 1) + (ret.X + 1) * pixelSize;

            int values = 0;
            int line = 0;
            uint px = 0;
            uint py = 0;

            for (py = 1; py < ret.Height - 1; py++)
            {
                for (px = 1; px < ret.Width - 1; px++)
                {

                    // ration is the blend weight of the sharpened value: 1 takes it in full, and 0
                    // leaves the pixel as it is.
                    double ration = 1.0;

                    if (global == test)
                    {

                        // With global set, the weight depends on where ret lies. With ret.Top
                        // below 3 it falls linearly from 1 toward 0 down the rows. For a ret of
                        // nearly full image width it follows a sine over the rows and peaks at
                        // mid-height. Otherwise it is the product of a row sine and a column sine,
                        // which peaks at ret's centre and is near 0 at its edges.
                        if (ret.Top < 3) { ration = 1.0f - ((float)py / (float)(ret.Height)); }
                        if (ret.Top >= 3 && ret.Width >= t.Width - 3) { ration = Math.Sin(3.14159 * ((float)py / (float)(ret.Height))); }
                        if (ret.Top >= 3 && ret.Width < t.Width - 3) { ration = Math.Sin(3.14159 * ((float)py / (float)(ret.Height))) * Math.Sin(3.14159 * ((float)px / (float)(ret.Width))); }
                    }

                    if ((ir != null) && (ir.IsVisible(px + ret.Left, py + ret.Top)))
                    {
                        if (B == true)
                        {
                            // Traced: a centre of 100 with all neighbours at 90 gives 800 − 720 =
                            // 80. With sharpRate 0.5 that is (100 + 40)·0.98 = 137.2, truncated to
                            // 137. With ration 0.5 the byte becomes 100·0.5 + 137·0.5 = 118.5,
                            // stored as 118.
                            line = +sharpen0[px - 1, py - 1] + sharpen0[px, py - 1] + sharpen0[px + 1, py - 1] + sharpen0[px - 1, py] + sharpen0[px + 1, py] + sharpen0[px - 1, py + 1] + sharpen0[px, py + 1] + sharpen0[px + 1, py + 1];
                            values = sharpen0[px, py] * 8;
                            // *ptww still holds this pixel's own byte here, because each pixel is
                            // written only once, so it equals the copied centre value.
                            line = (int)((*ptww + (-line + values) * sharpRate) * contrastration);
                            if (line > 255) line = 255;
                            if (line < 0) line = 0;
                            *(sbyte*)ptww = (sbyte)((uint)(*ptww * (1.0 - ration) + line * ration) & 0xff);

                        }

                        if (G == true)
                        {
                            line = +sharpen1[px - 1, py - 1] + sharpen1[px, py - 1] + sharpen1[px + 1, py - 1] + sharpen1[px - 1, py] + sharpen1[px + 1, py] + sharpen1[px - 1, py + 1] + sharpen1[px, py + 1] + sharpen1[px + 1, py + 1];
                            values = sharpen1[px, py] * 8;
                            line = (int)((*(ptww + 1) + (-line + values) * sharpRate) * contrastration);
                            if (line > 255) line = 255;
                            if (line < 0) line = 0;
                            if (G)
                                *(sbyte*)(ptww + 1) = (sbyte)((uint)(*(ptww + 1) * (1.0 - ration) + line * ration) & 0xff);
                        }


                        if (R == true)
                        {
                            line = +sharpen2[px - 1, py - 1] + sharpen2[px, py - 1] + sharpen2[px + 1, py - 1] + sharpen2[px - 1, py] + sharpen2[px + 1, py] + sharpen2[px - 1, py + 1] + sharpen2[px, py + 1] + sharpen2[px + 1, py + 1];
                            values = sharpen2[px, py] * 8;
                            line = (int)((*(ptww + 2) + (-line + values) * sharpRate) * contrastration);
                            if (line > 255) line = 255;
                            if (line < 0) line = 0;
                            if (R)
                                *(sbyte*)(ptww + 2) = (sbyte)((uint)(*(ptww + 2) * (1.0 - ration) + line * ration) & 0xff);
                        }
                    }

                    // Same sharpening with no region test: with ir null every inner pixel of ret
                    // is processed, while with a region only the pixels it contains are.
                    if (ir == null)
                    {
                        if (B == true)
                        {
                            line = +sharpen0[px - 1, py - 1] + sharpen0[px, py - 1] + sharpen0[px + 1, py - 1] + sharpen0[px - 1, py] + sharpen0[px + 1, py] + sharpen0[px - 1, py + 1] + sharpen0[px, py + 1] + sharpen0[px + 1, py + 1];
                            values = sharpen0[px, py] * 8;
                            line = (int)((*ptww + (-line + values) * sharpRate) * contrastration);
                            if (line > 255) line = 255;
                            if (line < 0) line = 0;
                            if (B)
                                *(sbyte*)ptww = (sbyte)((uint)(*ptww * (1.0 - ration) + line * ration) & 0xff);
                        }


                        if (G == true)
                        {
                            line = +sharpen1[px - 1, py - 1] + sharpen1[px, py - 1] + sharpen1[px + 1, py - 1] + sharpen1[px - 1, py] + sharpen1[px + 1, py] + sharpen1[px - 1, py + 1] + sharpen1[px, py + 1] + sharpen1[px + 1, py + 1];
                            values = sharpen1[px, py] * 8;
                            line = (int)((*(ptww + 1) + (-line + values) * sharpRate) * contrastration);
                            if (line > 255) line = 255;
                            if (line < 0) line = 0;
                            if (G)
                                *(sbyte*)(ptww + 1) = (sbyte)((uint)(*(ptww + 1) * (1.0 - ration) + line * ration) & 0xff);
                        }


                        if (R == true)
                        {
                            line = +sharpen2[px - 1, py - 1] + sharpen2[px, py - 1] + sharpen2[px + 1, py - 1] + sharpen2[px - 1, py] + sharpen2[px + 1, py] + sharpen2[px - 1, py + 1] + sharpen2[px, py + 1] + sharpen2[px + 1, py + 1];
                            values = sharpen2[px, py] * 8;
                            line = (int)((*(ptww + 2) + (-line + values) * sharpRate) * contrastration);
                            if (line > 255) line = 255;
                            if (line < 0) line = 0;
                            if (R)
                                *(sbyte*)(ptww + 2) = (sbyte)((uint)(*(ptww + 2) * (1.0 - ration) + line * ration) & 0xff);
                        }

                    }

                    ptww += pixelSize;
                }
                // The inner loop walks Width−2 pixels, so adding Stride plus two pixels minus
                // Width pixels moves from column Width−1 of this row to column 1 of the next.
                ptww += (bitmapData.Stride + pixelSize * 2 - ret.Width * pixelSize);
            }

            t.UnlockBits(bitmapData);

            sharpen0 = null;
            sharpen1 = null;
            sharpen2 = null;
        }

        /// <summary>
        /// Corrects radial lens distortion inside ret. Each pixel takes the colour at a point moved
        /// along the line to the centre. sf holds K3, K5, K7, the centre's x and y offsets, and
        /// Zoom at index 5. The offsets are divided by Zoom, so Zoom must not be 0. Sources are
        /// sampled from a copy of the whole image, so points outside ret can still be read.
        /// </summary>
        public unsafe void un_distort(Bitmap t, Rectangle ret, Region ir, float[] sf, [MarshalAs(UnmanagedType.U1)] bool R, [MarshalAs(UnmanagedType.U1)] bool G, [MarshalAs(UnmanagedType.U1)] bool B, [MarshalAs(UnmanagedType.U1)] bool invert)
        {

            BitmapData bitmapData = null;
            byte[,] sharpen0 = null;
            byte[,] sharpen1 = null;
            byte[,] sharpen2 = null;

            int pixelSize = 0;
            PixelFormat format = (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;

            Rectangle rect = new Rectangle(0, 0, t.Width, t.Height);

            bitmapData = t.LockBits(rect, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed) pixelSize = 1;
            if (format == PixelFormat.Format24bppRgb) pixelSize = 3;
            if (format == PixelFormat.Format32bppArgb) pixelSize = 4;

            // Unlike in unsharp_mask, these copies are indexed by image coordinates and hold every
            // pixel, because a source point can lie anywhere in the image.
            sharpen0 = new byte[t.Width + 5, t.Height + 5];
            sharpen1 = new byte[t.Width + 5, t.Height + 5];
            sharpen2 = new byte[t.Width + 5, t.Height + 5];
            byte* ptww = (byte*)bitmapData.Scan0;

            uint cx, cy;

            // This copy pass walks the full image. The resampling pass below reads only from these
            // arrays, so a pixel that has been written is never sampled again.
            for (cy = 0; cy < t.Height; cy++)
            {
                for (cx = 0; cx < t.Width; cx++)
                {
                    sharpen0[cx, cy] = *ptww;
                    sharpen1[cx, cy] = *(ptww + 1);
                    sharpen2[cx, cy] = *(ptww + 2);
                    ptww += pixelSize;
                }
                ptww += (bitmapData.Stride - t.Width * pixelSize);
            }

            float K3 = sf[0];
            float K5 = sf[1];
            float K7 = sf[2];
            float Zoom = sf[5];
            double centerX = t.Width / 2.0 + sf[3] / Zoom;
            double centerY = t.Height / 2.0 + sf[4] / Zoom;

            double rX = 0;
            double rY = 0;
            double r_ = 0;
            double rateDistort = 0;

            double sx = 0;
            double sy = 0;
            double x = 0;
            double y = 0;

            // pt_ walks every pixel of the image in step with cx and cy, and it is written only
            // where the pixel lies inside ret.
            byte* pt_ = (byte*)bitmapData.Scan0;

            for (cy = 0; cy < t.Height; cy++)
            {
                for (cx = 0; cx < t.Width; cx++)
                {
                    if (ret.Contains((int)cx, (int)cy))
                    {
                        rX = cx - centerX;
                        rY = cy - centerY;

                        // r_ is the distance scaled by Zoom. rateDistort is multiplied by Zoom and
                        // then divided by r_ below, so the shift along the unit direction works
                        // out to K3·r_³ + K5·r_⁵ + K7·r_⁷ pixels.
                        r_ = Math.Sqrt(rX * rX + rY * rY) * Zoom;
                        // Traced with Zoom 1 and K3 = 0.00001: a pixel 100 to the right of the
                        // centre has r_ = 100 and a shift of 10, so it samples from 90 to the
                        // right. Positive coefficients pull sources toward the centre and negative
                        // ones push them out.
                        rateDistort = K3 * (r_ * r_ * r_) + K5 * (r_ * r_ * r_ * r_ * r_) + K7 * (r_ * r_ * r_ * r_ * r_ * r_ * r_);
                        rateDistort *= Zoom;

                        // At the centre itself r_ is 0 and nothing moves.
                        x = (r_ == 0) ? cx : cx - rX * rateDistort / r_;
                        y = (r_ == 0) ? cy : cy - rY * rateDistort / r_;

                        // The source point is clamped to 0..Width-1 and 0..Height-1, so points
                        // outside the image sample its edge. The +1 reads below then still land
                        // inside the padded copy.
                        if (x >= t.Width - 1) x = t.Width - 1;
                        if (y >= t.Height - 1) y = t.Height - 1;
                        if (x <= 0) x = 0;
                        if (y <= 0) y = 0;

                        // sx and sy are the fractional parts of the clamped source point. For
                        // example, x = 12.25 reads columns 12 and 13 with weights 0.75 and 0.25;
                        // the four products below are the bilinear weights.
                        sy = y - (int)y;
                        sx = x - (int)x;

                        // With ir null every pixel of ret is resampled; with a region only the
                        // pixels inside it are. The test uses cx and cy directly, because they are
                        // already image coordinates.
                        if ((ir == null))
                        {
                            // The weighted sum of the four neighbours is truncated to a whole
                            // value and only its low byte is stored.
                            if (B == true)
                                *(sbyte*)pt_ = (sbyte)((uint)(((uint)((1 - sx) * (1 - sy) * sharpen0[(int)x, (int)y]) & 0xff) + (1 - sx) * sy * sharpen0[(int)(x), (int)(y + 1)] + (sx) * (1 - sy) * sharpen0[(int)(x + 1), (int)(y)] + (sx) * sy * sharpen0[(int)(x + 1), (int)(y + 1)]) & 0xff);
                            if (G == true)
                                *(sbyte*)(pt_ + 1) = (sbyte)((uint)(((uint)((1 - sx) * (1 - sy) * sharpen1[(int)x, (int)y]) & 0xff) + (1 - sx) * sy * sharpen1[(int)(x), (int)(y + 1)] + (sx) * (1 - sy) * sharpen1[(int)(x + 1), (int)(y)] + (sx) * sy * sharpen1[(int)(x + 1), (int)(y + 1)]) & 0xff);
                            if (R == true)
                                *(sbyte*)(pt_ + 2) = (sbyte)((uint)(((uint)((1 - sx) * (1 - sy) * sharpen2[(int)x, (int)y]) & 0xff) + (1 - sx) * sy * sharpen2[(int)(x), (int)(y + 1)] + (sx) * (1 - sy) * sharpen2[(int)(x + 1), (int)(y)] + (sx) * sy * sharpen2[(int)(x + 1), (int)(y + 1)]) & 0xff);
                        }

                        if ((ir != null) && (ir.IsVisible(cx, cy)))
                        {
                            if (B == true)
                                * (sbyte*)pt_ = (sbyte)((uint)(((uint)((1 - sx) * (1 - sy) * sharpen0[(int)x, (int)y]) & 0xff) + (1 - sx) * sy * sharpen0[(int)(x), (int)(y + 1)] + (sx) * (1 - sy) * sharpen0[(int)(x + 1), (int)(y)] + (sx) * sy * sharpen0[(int)(x + 1), (int)(y + 1)]) & 0xff);
                            if (G == true)
                                *(sbyte*)(pt_ + 1) = (sbyte)((uint)(((uint)((1 - sx) * (1 - sy) * sharpen1[(int)x, (int)y]) & 0xff) + (1 - sx) * sy * sharpen1[(int)(x), (int)(y + 1)] + (sx) * (1 - sy) * sharpen1[(int)(x + 1), (int)(y)] + (sx) * sy * sharpen1[(int)(x + 1), (int)(y + 1)]) & 0xff);
                            if (R == true)
                                *(sbyte*)(pt_ + 2) = (sbyte)((uint)(((uint)((1 - sx) * (1 - sy) * sharpen2[(int)x, (int)y]) & 0xff) + (1 - sx) * sy * sharpen2[(int)(x), (int)(y + 1)] + (sx) * (1 - sy) * sharpen2[(int)(x + 1), (int)(y)] + (sx) * sy * sharpen2[(int)(x + 1), (int)(y + 1)]) & 0xff);
                        }

                    }
                    pt_ += pixelSize;
                }
                pt_ += (bitmapData.Stride - t.Width * pixelSize);
            }

            // UnlockBits ends the lock taken before the copy pass, and the three copies are
            // released after it.
            t.UnlockBits(bitmapData);
            sharpen0 = null;
            sharpen1 = null;
            sharpen2 = null;

        }
    }
}
