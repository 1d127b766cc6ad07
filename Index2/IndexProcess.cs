/*
 * Computes per-pixel vegetation indices, colour remaps, mosaic interpolation, per-channel shifts
 * and area statistics on GDI+ bitmaps, changing them in place. Almost every method follows one
 * pattern: it picks bytes per pixel from the pixel format and locks the whole bitmap. It then
 * points a byte pointer at the top-left of the area rectangle and walks rows and columns, testing
 * an optional Region mask at each absolute coordinate. It writes results into the first three
 * bytes of each pixel and unlocks. Results that are not pixels come back through the caller's
 * arrays (settings, points, offsets), through pixel (0,0) or through a return value, so callers
 * read them after the call. The index methods leave a grey 0–255 image, which is the first-byte
 * level that colorize_index and colorize_index_scaled map through a palette.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Index2
{

    /// <summary>
    /// Holds no fields, so every result depends only on the arguments. Each method locks the entire
    /// bitmap, and a second LockBits on a bitmap that is already locked fails, so calls on one
    /// bitmap must not overlap.
    /// </summary>
    public class IndexProcess
    {
        #region Image Processing Methods

        // NDVI --------------------------
        public unsafe void ndvi(Bitmap bitmap, Rectangle area, Region mask, float gain, float bandOrder, float soilFactor, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool maskWater)
        {
            // Writes (nir − gain·red)/(nir + gain·red) as a grey level for each non-background
            // pixel of the area, then stores the area's mean over pixel (0,0).
            float nir = 0f;
            float red = 0f;
            // sum collects the index values themselves (−1 to 1), not the grey levels, and count
            // the pixels that were written; the mean is formed from both after the loop.
            float sum = 0f;
            float count = 0f;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            // The colour of pixel (0,0) acts as the background key: pixels whose blue, green and
            // red bytes all equal it are skipped and keep their colour. It is read with GetPixel
            // before the bits are locked. Because this method ends by overwriting pixel (0,0) with
            // the mean grey, a second call on the same bitmap uses that mean as its background
            // key.
            Color background = bitmap.GetPixel(0, 0);
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locks the full bitmap in its own format, so Stride and byte layout are the native
            // ones; the area is reached by a byte offset from Scan0 below.
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            // In these GDI+ layouts a pixel stores blue, green, red (then alpha for 32-bit) in
            // that byte order, which is why byte 0 is compared with background.B. Any other format
            // leaves bytesPerPixel at 0.
            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            // Offset of the area's top-left pixel: Stride·area.Y + area.X·bytesPerPixel. For
            // example, area (10, 4) in a 24-bit bitmap with Stride 1200 starts 4·1200 + 30 = 4830
            // bytes after Scan0.
            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);
            // bandOrder arrives as a float and is truncated toward zero, so 2.9 selects case 2 and
            // −0.5 selects case 0.
            int order = (int)bandOrder;

            // Loop counters are relative to the area; they are added to area.Left and area.Top
            // only for the mask test.
            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    // A pixel is processed if any one of its three colour bytes differs from the
                    // background key.
                    if (pixel[0] != background.B || pixel[1] != background.G || pixel[2] != background.R)
                    {
                        // order names the byte slots for NIR and red; order 0 takes NIR from byte
                        // 0 (the blue slot) and red from byte 2, and order 2 the reverse. Orders 4
                        // and 5 read the same slots, and a value outside 0–6 matches no case, so
                        // nothing is assigned for that pixel.
                        switch (order)
                        {
                            case 0:
                                nir = pixel[0];
                                red = pixel[2];
                                break;
                            case 1:
                                nir = pixel[1];
                                red = pixel[2];
                                break;
                            case 2:
                                nir = pixel[2];
                                red = pixel[0];
                                break;
                            case 3:
                                nir = pixel[1];
                                red = pixel[0];
                                break;
                            case 4:
                                nir = pixel[2];
                                red = pixel[1];
                                break;
                            case 5:
                                nir = pixel[2];
                                red = pixel[1];
                                break;
                            case 6:
                                red = pixel[2];
                                break;
                        }

                        if (mask != null)
                        {
                            // The mask is tested at the pixel's absolute bitmap position, so the
                            // Region must be given in bitmap coordinates, not relative to area;
                            // pixels outside it are neither changed nor counted in the mean.
                            if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                            {
                                // With nir 0 both bands become 1e-11, so the index is (1 −
                                // gain)/(1 + gain) regardless of the red byte; gain 1 gives 0,
                                // which maps to grey 127.
                                if (nir == 0f)
                                {
                                    // avoid divide by zero
                                    nir = 1e-11f;
                                    red = 1e-11f;
                                }
                                // Gain scales red before the difference: nir 200, red 50, gain 1
                                // give scaled 50 and index 150/250 = 0.6.
                                double scaled = (double)red * (double)gain;
                                // For non-negative bands and gain, and with nir above 0 after the
                                // guard, the quotient lies in −1..1.
                                float value = (float)((nir - scaled) / (nir + scaled));
                                if (maskWater)
                                {
                                    // The water test works on the bands, not on the index: red
                                    // below 6, or nir/red above 9.5, forces the index to 0 (grey
                                    // 127), and that 0 is what enters the mean. A red of 0 already
                                    // satisfies the first condition.
                                    if (red < 6f || (double)nir / (double)red > 9.5)
                                    {
                                        // water
                                        value = 0f;
                                    }
                                }
                                // Maps −1..1 onto 0..255: 0.6 gives 1.6·127.5 = 204, −1 gives 0
                                // and 1 gives 255; the cast truncates and the mask keeps the low
                                // eight bits.
                                byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                                // The same level goes into all three colour bytes, producing grey;
                                // the alpha byte of a 32-bit pixel keeps its old value.
                                pixel[0] = level;
                                pixel[1] = level;
                                pixel[2] = level;
                                // The mean is built from index values and converted to a grey
                                // level once, after the loop, using the same mapping as the
                                // pixels.
                                sum = (float)((double)value + (double)sum);
                                count = count + 1f;
                            }
                        }
                        else
                        {
                            // Unmasked path: the same arithmetic as the masked branch, applied to
                            // every non-background pixel of the area.
                            if (nir == 0f)
                            {
                                // avoid divide by zero
                                nir = 1e-11f;
                                red = 1e-11f;
                            }
                            double scaled = (double)red * (double)gain;
                            float value = (float)((nir - scaled) / (nir + scaled));
                            if (maskWater)
                            {
                                if (red < 6f || (double)nir / (double)red > 9.5)
                                {
                                    // water
                                    value = 0f;
                                }
                            }
                            byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                            pixel[0] = level;
                            pixel[1] = level;
                            pixel[2] = level;
                            sum = (float)((double)value + (double)sum);
                            count = count + 1f;
                        }
                    }

                    // Advances for every pixel, skipped ones included, so the pointer stays in
                    // step with x.
                    pixel += bytesPerPixel;
                }

                // Moves back by the area width and forward by one Stride; with width 100, 24-bit
                // pixels and Stride 1200 that is −300 + 1200 = +900 bytes, landing on the area's
                // first column one row down.
                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            // Unlocks before SetPixel below, which goes through GDI+ instead of the raw pointer.
            bitmap.UnlockBits(data);

            // store the mean index in the first pixel
            sum = (float)(((double)sum / (double)Math.Max(count, 1f) + 1d) * 127.5);
            // Mean grey = (sum/count + 1)·127.5, truncated; a mean index of 0.2 gives 1.2·127.5 =
            // 153. Math.Max(count, 1) makes an area with no processed pixels yield 127 instead of
            // dividing by zero.
            int mean = (int)sum;
            // Alpha is 0: a 24-bit bitmap drops it, but in a 32-bit ARGB bitmap pixel (0,0)
            // becomes fully transparent. SetPixel throws for indexed formats such as
            // Format8bppIndexed.
            Color meanColor = Color.FromArgb(0, mean, mean, mean);
            bitmap.SetPixel(0, 0, meanColor);
        }
        //END NDVI ----------------

        // Green NDVI
        public unsafe void green_ndvi(Bitmap bitmap, Rectangle area, Region mask, float gain, float bandOrder, float soilFactor, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool maskWater)
        {
            // Same walk as ndvi, but NIR is set against green: (nir − gain·green)/(nir +
            // gain·green). Red is still read because the water test uses it.
            float nir = 0f;
            float red = 0f;
            // green is assigned by orders 0–4 and 6 only; with order 5 it stays 0 for the whole
            // call, scaled is 0, and every processed pixel with non-zero NIR gets index 1 (grey
            // 255) unless the water test zeroes it.
            float green = 0f;
            float sum = 0f;
            float count = 0f;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Color background = bitmap.GetPixel(0, 0);
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);
            int order = (int)bandOrder;

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    if (pixel[0] != background.B || pixel[1] != background.G || pixel[2] != background.R)
                    {
                        // Each order places the three bands in different byte slots; order 1, for
                        // instance, reads NIR from byte 1, green from byte 0 and red from byte 2.
                        switch (order)
                        {
                            case 0:
                                nir = pixel[0];
                                green = pixel[1];
                                red = pixel[2];
                                break;
                            case 1:
                                nir = pixel[1];
                                green = pixel[0];
                                red = pixel[2];
                                break;
                            case 2:
                                nir = pixel[2];
                                green = pixel[1];
                                red = pixel[0];
                                break;
                            case 3:
                                nir = pixel[1];
                                green = pixel[2];
                                red = pixel[0];
                                break;
                            case 4:
                                nir = pixel[2];
                                green = pixel[0];
                                red = pixel[1];
                                break;
                            case 5:
                                nir = pixel[2];
                                red = pixel[1];
                                break;
                            case 6:
                                red = pixel[2];
                                green = pixel[1];
                                break;
                        }

                        if (mask != null)
                        {
                            if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                            {
                                // This guard replaces green rather than red: with nir 0 the index
                                // becomes (1 − gain)/(1 + gain), while red keeps its byte value
                                // for the water test.
                                if (nir == 0f)
                                {
                                    // avoid divide by zero
                                    nir = 1e-11f;
                                    green = 1e-11f;
                                }
                                // Example: nir 180, green 60, gain 1.5 give scaled 90 and index
                                // 90/270 ≈ 0.333, so the grey level is 1.333·127.5 = 170.
                                double scaled = (double)green * (double)gain;
                                float value = (float)((nir - scaled) / (nir + scaled));
                                if (maskWater)
                                {
                                    // The water test reads red and nir, not green, so a pixel with
                                    // red below 6 is forced to index 0 however its green compares.
                                    if (red < 6f || (double)nir / (double)red > 9.5)
                                    {
                                        // water
                                        value = 0f;
                                    }
                                }
                                // Same level mapping as ndvi: −1 → 0, 0 → 127, 1 → 255.
                                byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                                pixel[0] = level;
                                pixel[1] = level;
                                pixel[2] = level;
                                sum = (float)((double)value + (double)sum);
                                count = count + 1f;
                            }
                        }
                        else
                        {
                            // Unmasked path, identical to the masked branch above.
                            if (nir == 0f)
                            {
                                // avoid divide by zero
                                nir = 1e-11f;
                                green = 1e-11f;
                            }
                            double scaled = (double)green * (double)gain;
                            float value = (float)((nir - scaled) / (nir + scaled));
                            if (maskWater)
                            {
                                if (red < 6f || (double)nir / (double)red > 9.5)
                                {
                                    // water
                                    value = 0f;
                                }
                            }
                            byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                            pixel[0] = level;
                            pixel[1] = level;
                            pixel[2] = level;
                            sum = (float)((double)value + (double)sum);
                            count = count + 1f;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);

            // store the mean index in the first pixel
            sum = (float)(((double)sum / (double)Math.Max(count, 1f) + 1d) * 127.5);
            // Same mean storage as ndvi: the average index is mapped to grey and written into
            // pixel (0,0) with alpha 0.
            int mean = (int)sum;
            Color meanColor = Color.FromArgb(0, mean, mean, mean);
            bitmap.SetPixel(0, 0, meanColor);
        }
        // END Green NDVI

        // Soil Adjusted Vegetation Index
        public unsafe void savi(Bitmap bitmap, Rectangle area, Region mask, float gain, float bandOrder, float soilFactor, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool maskWater)
        {
            // Soil-adjusted walk: bytes, mask, background skip and water test as in ndvi, with
            // soilFactor L adding L·255 to the denominator and the quotient multiplied by (1 + L).
            // With L = 0 the formula is exactly ndvi's.
            float nir = 0f;
            float red = 0f;
            float sum = 0f;
            float count = 0f;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Color background = bitmap.GetPixel(0, 0);
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);
            int order = (int)bandOrder;

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    if (pixel[0] != background.B || pixel[1] != background.G || pixel[2] != background.R)
                    {
                        switch (order)
                        {
                            case 0:
                                nir = pixel[0];
                                red = pixel[2];
                                break;
                            case 1:
                                nir = pixel[1];
                                red = pixel[2];
                                break;
                            case 2:
                                nir = pixel[2];
                                red = pixel[0];
                                break;
                            case 3:
                                nir = pixel[1];
                                red = pixel[0];
                                break;
                            case 4:
                                nir = pixel[2];
                                red = pixel[1];
                                break;
                            case 5:
                                nir = pixel[2];
                                red = pixel[1];
                                break;
                            case 6:
                                red = pixel[2];
                                break;
                        }

                        if (mask != null)
                        {
                            if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                            {
                                // With nir 0 both bands become 1e-11, so for any L above 0 the
                                // L·255 term dominates the denominator and the index is
                                // practically 0 (grey 127).
                                if (nir == 0f)
                                {
                                    // avoid divide by zero
                                    nir = 1e-11f;
                                    red = 1e-11f;
                                }
                                double scaled = (double)red * (double)gain;
                                // Example: nir 200, red 50, gain 1, L 0.5 give 150/(250 +
                                // 127.5)·1.5 ≈ 0.596, and grey (1.596·127.5) = 203. Because bands
                                // are at most 255, nir/(nir + 255L) ≤ 1/(1 + L), so with gain ≥ 0
                                // the (1 + L) factor keeps the result at most 1.
                                float value = (float)((nir - scaled) / (nir + scaled + soilFactor * 255d) * (soilFactor + 1d));
                                if (maskWater)
                                {
                                    if (red < 6f || (double)nir / (double)red > 9.5)
                                    {
                                        // water
                                        value = 0f;
                                    }
                                }
                                // Level mapping as in ndvi: the index is shifted by 1 and scaled
                                // by 127.5.
                                byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                                pixel[0] = level;
                                pixel[1] = level;
                                pixel[2] = level;
                                sum = (float)((double)value + (double)sum);
                                count = count + 1f;
                            }
                        }
                        else
                        {
                            // Unmasked path with the same soil-adjusted arithmetic.
                            if (nir == 0f)
                            {
                                // avoid divide by zero
                                nir = 1e-11f;
                                red = 1e-11f;
                            }
                            double scaled = (double)red * (double)gain;
                            float value = (float)((nir - scaled) / (nir + scaled + soilFactor * 255d) * (soilFactor + 1d));
                            if (maskWater)
                            {
                                if (red < 6f || (double)nir / (double)red > 9.5)
                                {
                                    // water
                                    value = 0f;
                                }
                            }
                            byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                            pixel[0] = level;
                            pixel[1] = level;
                            pixel[2] = level;
                            sum = (float)((double)value + (double)sum);
                            count = count + 1f;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);

            // store the mean index in the first pixel
            sum = (float)(((double)sum / (double)Math.Max(count, 1f) + 1d) * 127.5);
            // Mean of the soil-adjusted indices, mapped to grey and stored over pixel (0,0).
            int mean = (int)sum;
            Color meanColor = Color.FromArgb(0, mean, mean, mean);
            bitmap.SetPixel(0, 0, meanColor);
        }
        // END Soil Adjusted Vegetation Index

        // Atmospherically Resistant Vegetation Index ------------------
        public unsafe void arvi(Bitmap bitmap, Rectangle area, Region mask, float gain, float bandOrder, float soilFactor, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool maskWater)
        {
            // Contrasts NIR with a blue-corrected red, adjusted = 2·gain·red − blue, as (nir −
            // adjusted)/(nir + adjusted). Mask, background skip, water test and mean storage
            // follow ndvi.
            float nir = 0f;
            float red = 0f;
            // blue is set only by orders 5 and 6; since order is fixed for the call, any other
            // order leaves blue at 0 and adjusted becomes 2·gain·red.
            float blue = 0f;
            float sum = 0f;
            float count = 0f;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Color background = bitmap.GetPixel(0, 0);
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);
            int order = (int)bandOrder;

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    if (pixel[0] != background.B || pixel[1] != background.G || pixel[2] != background.R)
                    {
                        // Unlike ndvi, order 5 here also reads blue from byte 0, and order 6 reads
                        // red from byte 2 and blue from byte 0.
                        switch (order)
                        {
                            case 0:
                                nir = pixel[0];
                                red = pixel[2];
                                break;
                            case 1:
                                nir = pixel[1];
                                red = pixel[2];
                                break;
                            case 2:
                                nir = pixel[2];
                                red = pixel[0];
                                break;
                            case 3:
                                nir = pixel[1];
                                red = pixel[0];
                                break;
                            case 4:
                                nir = pixel[2];
                                red = pixel[1];
                                break;
                            case 5:
                                nir = pixel[2];
                                blue = pixel[0];
                                red = pixel[1];
                                break;
                            case 6:
                                red = pixel[2];
                                blue = pixel[0];
                                break;
                        }

                        if (mask != null)
                        {
                            if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                            {
                                // With nir 0 both nir and red become 1e-11 while blue keeps its
                                // byte, so adjusted ≈ −blue and for any blue above 0 the index is
                                // about (blue)/(−blue) = −1, grey near 0.
                                if (nir == 0f)
                                {
                                    // avoid divide by zero
                                    nir = 1e-11f;
                                    red = 1e-11f;
                                }
                                double scaled = (double)red * (double)gain;
                                // adjusted = scaled − (blue − scaled) = 2·scaled − blue; nir 200,
                                // red 50, blue 30, gain 1 give adjusted 70.
                                float adjusted = (float)(scaled - (blue - scaled));
                                // Continuing the example: (200 − 70)/(70 + 200) ≈ 0.481, so grey
                                // (1.481·127.5) = 188; nir equal to adjusted gives 0 (grey 127).
                                float value = (float)(((double)nir - (double)adjusted) / ((double)adjusted + (double)nir));
                                if (maskWater)
                                {
                                    if (red < 6f || (double)nir / (double)red > 9.5)
                                    {
                                        // water
                                        value = 0f;
                                    }
                                }
                                byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                                pixel[0] = level;
                                pixel[1] = level;
                                pixel[2] = level;
                                sum = (float)((double)value + (double)sum);
                                count = count + 1f;
                            }
                        }
                        else
                        {
                            if (nir == 0f)
                            {
                                // avoid divide by zero
                                nir = 1e-11f;
                                red = 1e-11f;
                            }
                            double scaled = (double)red * (double)gain;
                            float adjusted = (float)(scaled - (blue - scaled));
                            float value = (float)(((double)nir - (double)adjusted) / ((double)adjusted + (double)nir));
                            if (maskWater)
                            {
                                if (red < 6f || (double)nir / (double)red > 9.5)
                                {
                                    // water
                                    value = 0f;
                                }
                            }
                            byte level = (byte)((uint)((value + 1d) * 127.5) & 255u);
                            pixel[0] = level;
                            pixel[1] = level;
                            pixel[2] = level;
                            sum = (float)((double)value + (double)sum);
                            count = count + 1f;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);

            // store the mean index in the first pixel
            sum = (float)(((double)sum / (double)Math.Max(count, 1f) + 1d) * 127.5);
            // Mean of the ARVI values, stored as grey over pixel (0,0) like the other index
            // methods.
            int mean = (int)sum;
            Color meanColor = Color.FromArgb(0, mean, mean, mean);
            bitmap.SetPixel(0, 0, meanColor);
        }
        // END Atmospherically Resistant Vegetation Index

        // Band ratio index
        public unsafe void nirg(Bitmap bitmap, Rectangle area, Region mask, float gain, float bandOrder, float soilFactor, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool option4)
        {
            // Writes nir/green/gain as grey ratio·255, clearing any ratio of 1 or more to 0. There
            // is no water test. The mean of the written ratios, times 255, is stored over pixel
            // (0,0).
            float nir = 0f;
            float green = 0f;
            float sum = 0f;
            float count = 0f;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Color background = bitmap.GetPixel(0, 0);
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);
            int order = (int)bandOrder;

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    if (pixel[0] != background.B || pixel[1] != background.G || pixel[2] != background.R)
                    {
                        // Orders 0–4 set both bands; order 5 sets only NIR and order 6 only green.
                        switch (order)
                        {
                            case 0:
                                nir = pixel[0];
                                green = pixel[1];
                                break;
                            case 1:
                                nir = pixel[1];
                                green = pixel[0];
                                break;
                            case 2:
                                nir = pixel[2];
                                green = pixel[1];
                                break;
                            case 3:
                                nir = pixel[1];
                                green = pixel[2];
                                break;
                            case 4:
                                nir = pixel[2];
                                green = pixel[0];
                                break;
                            case 5:
                                nir = pixel[2];
                                break;
                            case 6:
                                green = pixel[1];
                                break;
                        }

                        if (mask != null)
                        {
                            if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                            {
                                // The guard here watches the divisor, green: with green 0 both
                                // become 1e-11, the ratio is 1/gain, and for gain 1 that ratio of
                                // 1 is then cleared to 0 below.
                                if (green == 0f)
                                {
                                    // avoid divide by zero
                                    green = 1e-11f;
                                    nir = 1e-11f;
                                }

                                // Example: nir 150, green 100, gain 2 give 150/100/2 = 0.75.
                                float ratio = (float)((double)nir / (double)green / gain);
                                // Only ratios below 1 are kept; anything from 1 up becomes 0, and
                                // that 0 also enters the mean. A gain of 0 turns any positive NIR
                                // into infinity, which this test sets to 0 as well.
                                if (ratio >= 1f)
                                {
                                    ratio = 0f;
                                }

                                // Ratio 0..1 maps straight to 0..255: 0.75 gives 191 and 0.5 gives
                                // 127.
                                byte level = (byte)((uint)(ratio * 255d) & 255u);
                                pixel[0] = level;
                                pixel[1] = level;
                                pixel[2] = level;
                                sum = (float)((double)ratio + (double)sum);
                                count = count + 1f;
                            }
                        }
                        else
                        {
                            if (green == 0f)
                            {
                                // avoid divide by zero
                                green = 1e-11f;
                                nir = 1e-11f;
                            }

                            float ratio = (float)((double)nir / (double)green / gain);
                            if (ratio >= 1f)
                            {
                                ratio = 0f;
                            }

                            byte level = (byte)((uint)(ratio * 255d) & 255u);
                            pixel[0] = level;
                            pixel[1] = level;
                            pixel[2] = level;
                            sum = (float)((double)ratio + (double)sum);
                            count = count + 1f;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);

            // store the mean ratio in the first pixel
            sum = (float)((double)sum / (double)Math.Max(count, 1f) * 255d);
            // Mean ratio times 255, truncated: a mean of 0.4 gives 102, and with no processed
            // pixels Math.Max makes it 0.
            int mean = (int)sum;
            Color meanColor = Color.FromArgb(0, mean, mean, mean);
            bitmap.SetPixel(0, 0, meanColor);
        }
        // END band ratio index

        // Color plane sets
        public unsafe void channel(Bitmap bitmap, Rectangle area, Region mask, float selection, float bandOrder, float unused, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool option4)
        {
            // Turns the area grey from one chosen band: order maps bytes to band1–band4, selection
            // picks one of them, and that byte is copied into all three colour bytes. There is no
            // background skip, so every pixel of the area, or of the mask within it, is rewritten.
            byte band1 = 0;
            byte band2 = 0;
            byte band3 = 0;
            // band4 is set only by orders 5 and 6; with any other order it stays 0 for the call,
            // so plane 7 writes black.
            byte band4 = 0;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);
            // selection is truncated like bandOrder. Planes 5, 6, 7 and 8 select band3, band2,
            // band4 and band1; any other plane leaves byte 0 as it is, so the pixel becomes grey
            // at its byte-0 value.
            int plane = (int)selection;
            int order = (int)bandOrder;

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    // Example: order 2 with plane 8 puts byte 2 (band1) into byte 0 and then into
                    // bytes 1 and 2, spreading the red-slot value over the pixel.
                    switch (order)
                    {
                        case 0:
                            band1 = pixel[0];
                            band2 = pixel[1];
                            band3 = pixel[2];
                            break;
                        case 1:
                            band1 = pixel[1];
                            band2 = pixel[0];
                            band3 = pixel[2];
                            break;
                        case 2:
                            band1 = pixel[2];
                            band2 = pixel[1];
                            band3 = pixel[0];
                            break;
                        case 3:
                            band1 = pixel[1];
                            band2 = pixel[2];
                            band3 = pixel[0];
                            break;
                        case 4:
                            band1 = pixel[2];
                            band2 = pixel[0];
                            band3 = pixel[1];
                            break;
                        case 5:
                            band1 = pixel[2];
                            band4 = pixel[0];
                            band3 = pixel[1];
                            break;
                        case 6:
                            band3 = pixel[2];
                            band4 = pixel[0];
                            band2 = pixel[1];
                            break;
                    }

                    // The mask is tested at absolute bitmap coordinates, as in the index methods;
                    // hidden pixels keep their colour.
                    if (mask != null)
                    {
                        if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                        {
                            if (plane == 5)
                            {
                                pixel[0] = band3;
                            }
                            else if (plane == 6)
                            {
                                pixel[0] = band2;
                            }
                            else if (plane == 7)
                            {
                                pixel[0] = band4;
                            }
                            else if (plane == 8)
                            {
                                pixel[0] = band1;
                            }

                            // Byte 0 is read back after the assignment so the chosen band, or the
                            // untouched first byte, fills bytes 1 and 2.
                            byte value = pixel[0];
                            pixel[1] = value;
                            pixel[2] = value;
                        }
                    }
                    else
                    {
                        if (plane == 5)
                        {
                            pixel[0] = band3;
                        }
                        else if (plane == 6)
                        {
                            pixel[0] = band2;
                        }
                        else if (plane == 7)
                        {
                            pixel[0] = band4;
                        }
                        else if (plane == 8)
                        {
                            pixel[0] = band1;
                        }

                        byte value = pixel[0];
                        pixel[1] = value;
                        pixel[2] = value;
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            // Unlike the index methods, nothing is stored over pixel (0,0) here.
            bitmap.UnlockBits(data);
        }
        // END channel plane

        // Process Color Infrared Imagery
        public unsafe void process_color(Bitmap bitmap, Rectangle area, Region mask, int[] settings)
        {
            // Rebuilds three colour bands from a single-channel mosaic in the bitmap. A raw sample
            // is formed from bytes 0 and 1 of each pixel, then interpolated from its 3×3
            // neighbourhood by column and row parity. Each result is scaled by three gains, mixed
            // into blue, green and red with percentage weights from settings, brightened by a
            // radial vignette factor, clamped and written back. If settings[9] is set and more
            // than 500 pixels exceed settings[14], the pass restarts with lower gains.
            int bytesPerPixel = 0;
            int first = 0;
            int second = 0;
            int third = 0;

            // read sliders
            double vignetteAmount = (float)settings[15] / 100d;
            // settings[15] is a percentage (30 → 0.3) and settings[17] the exponent of the radial
            // factor; settings[18] and settings[19] move its centre by that many pixels.
            double vignettePower = settings[17];
            double offsetX = settings[18];
            double offsetY = settings[19];

            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            // 48-bit pixels take six bytes here, but only bytes 0 to 2 of each pixel are read or
            // written below.
            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format48bppRgb)
            {
                bytesPerPixel = 6;
            }

            // raw is indexed [column, row] in area-relative coordinates and padded by 5 in each
            // direction; the area must fit within the bitmap for its indices to stay inside the
            // array.
            ushort[,] raw = new ushort[bitmap.Width + 5, bitmap.Height + 5];

            // First pass: walks the whole area once to fill raw before any pixel is overwritten,
            // so interpolation reads only original samples.
            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            // read the raw mosaic
            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    // Each sample is five times byte 1 minus byte 0: bytes (30, 40) give 5·40 − 30
                    // = 170. The ushort cast keeps the low 16 bits of the int result.
                    // get_fiber_values mode 9 uses the same combination.
                    raw[(int)x, (int)y] = (ushort)(pixel[1] * 5 - pixel[0]);
                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            // Gains are percentages from settings[12], [11] and [10] for the first, second and
            // third bands: 100 gives 1.0, 80 gives 0.8.
            float gainFirst = (float)((float)settings[12] / 100d);
            float gainSecond = (float)((float)settings[11] / 100d);
            float gainThird = (float)((float)settings[10] / 100d);

            // Repeats full passes until one finishes without reaching the overexposure limit; each
            // restart lowers the gains, so later passes give darker output.
            bool finished = false;
            while (!finished)
            {
                int overCount = 0;
                bool restart = false;

                // Each pass starts at area offset (2, 2); the outer two rows and columns of the
                // area are never written by this method. Resetting here means a restarted pass
                // rewrites pixels the aborted pass had already written.
                pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * (area.Y + 2) + (area.X + 2) * bytesPerPixel);

                // Half the bitmap diagonal, used to normalise distance: an 800×600 bitmap gives
                // √(400² + 300²) = 500, so a pixel 500 pixels from the centre has distance 1.
                double radius = Math.Sqrt(Math.Pow(bitmap.Width * 0.5, 2d) + Math.Pow(bitmap.Height * 0.5, 2d));
                // Vignette centre: integer half of the bitmap size plus the offsets; y and column
                // below count from the area's corner.
                double centerX = bitmap.Width / 2 + offsetX;
                double centerY = bitmap.Height / 2 + offsetY;

                // Rows 2 to Height − 3 of the area; y also serves directly as the row index into
                // raw.
                for (uint y = 2u; y < (uint)(area.Height - 2); y++)
                {
                    int row = (int)y;

                    // column = x − 1 runs from 2 to Width − 3, so raw[x − 2, …], raw[x − 1, …] and
                    // raw[x, …] are the left, centre and right columns of the 3×3 neighbourhood.
                    for (int x = 3; (uint)(x - 1) < (uint)(area.Width - 2); x++)
                    {
                        double column = (uint)(x - 1);
                        // IEEERemainder(n, 2) gives 0 for even integers and ±1 for odd ones, so
                        // each of the four blocks below covers one column/row parity and exactly
                        // one runs per pixel. Shift binds looser than +, so a + b >> 1 is (a +
                        // b)/2.
                        int partial;

                        // interpolate the mosaic
                        if (Math.IEEERemainder(column, 2d) == 0d && Math.IEEERemainder((double)y, 2d) == 0d)
                        {
                            // Even column, even row: first is the mean of the left and right
                            // neighbours, second half the centre plus half the mean of the four
                            // diagonals, third the mean of the upper and lower neighbours. Left
                            // 100 and right 120 give first 110.
                            partial = raw[x - 2, row];
                            first = raw[x, row] + partial >> 1;
                            partial = raw[x - 2, row - 1] + raw[x, row - 1] + raw[x - 2, row + 1];
                            partial = raw[x, row + 1] + partial >> 3;
                            second = (raw[x - 1, row] >> 1) + partial;
                            partial = raw[x - 1, row - 1];
                            third = raw[x - 1, row + 1] + partial >> 1;
                        }

                        // Odd column, even row: first is the centre sample, second the mean of the
                        // four orthogonal neighbours, third the mean of the four diagonals.
                        if (Math.IEEERemainder(column, 2d) != 0d && Math.IEEERemainder((double)y, 2d) == 0d)
                        {
                            first = raw[x - 1, row];
                            partial = raw[x - 1, row - 1] + raw[x - 1, row + 1] + raw[x - 2, row];
                            second = raw[x, row] + partial >> 2;
                            partial = raw[x - 2, row - 1] + raw[x, row - 1] + raw[x - 2, row + 1];
                            third = raw[x, row + 1] + partial >> 2;
                        }

                        // Even column, odd row: the roles of the odd/even case swap, so first is
                        // the diagonal mean, second the orthogonal mean and third the centre.
                        if (Math.IEEERemainder(column, 2d) == 0d && Math.IEEERemainder((double)y, 2d) != 0d)
                        {
                            partial = raw[x - 2, row - 1] + raw[x, row - 1] + raw[x - 2, row + 1];
                            first = raw[x, row + 1] + partial >> 2;
                            partial = raw[x - 1, row - 1] + raw[x - 1, row + 1] + raw[x - 2, row];
                            second = raw[x, row] + partial >> 2;
                            third = raw[x - 1, row];
                        }

                        // Odd column, odd row: first is the mean of the upper and lower
                        // neighbours, second half the centre plus half the diagonal mean, third
                        // the mean of the left and right neighbours.
                        if (Math.IEEERemainder(column, 2d) != 0d && Math.IEEERemainder((double)y, 2d) != 0d)
                        {
                            partial = raw[x - 1, row - 1];
                            first = raw[x - 1, row + 1] + partial >> 1;
                            partial = raw[x - 2, row - 1] + raw[x, row - 1] + raw[x - 2, row + 1];
                            partial = raw[x, row + 1] + partial >> 3;
                            second = (raw[x - 1, row] >> 1) + partial;
                            partial = raw[x - 2, row];
                            third = raw[x, row] + partial >> 1;
                        }

                        // GET/PROCESS RGB
                        float levelFirst = (float)((double)(float)first * (double)gainFirst * 0.25);
                        // Levels are interpolated value × gain × 0.25: a raw 400 at gain 1.00
                        // gives 100, and the largest raw value, 5·255 = 1275, gives about 319 at
                        // gain 1.
                        float levelSecond = (float)((double)(float)second * (double)gainSecond * 0.25);
                        float levelThird = (float)((double)(float)third * (double)gainThird * 0.25);

                        // count overexposed pixels
                        if ((double)levelFirst > (double)(float)settings[14] && settings[9] != 0)
                        {
                            // Only the first level is checked against settings[14], and only while
                            // settings[9] is non-zero; the 501st pixel over the limit aborts the
                            // pass.
                            overCount = overCount + 1;
                            if (overCount > 500)
                            {
                                // restart leaves the column loop here and the row loop just below;
                                // the gains are lowered in the outer loop.
                                restart = true;
                                break;
                            }
                        }

                        // distance from the center
                        double distance = Math.Sqrt(Math.Pow(Math.Abs(centerY - y), 2d) + Math.Pow(Math.Abs(centerX - column), 2d)) / radius;
                        // Factor = distance^power × amount + 1: at the centre it is 1 for any
                        // positive power; with power 2 and amount 0.3 it is 1.075 at half the
                        // diagonal and 1.3 at distance 1.
                        float vignette = (float)(Math.Pow(distance, vignettePower) * vignetteAmount + 1d);

                        // apply Blue
                        float blue = (float)(((double)(float)settings[7] * (double)levelSecond + (double)(float)settings[8] * (double)levelFirst + (double)(float)settings[6] * (double)levelThird) / 100d * vignette);
                        // Each channel is a percentage-weighted sum of the three levels times the
                        // vignette factor, clamped to 0..255. For blue the weights are
                        // settings[7], [8] and [6] on second, first and third, so 100, 0, 0 copies
                        // the second level; green uses settings[4], [5], [3] and red settings[1],
                        // [2], [0] in the same roles.
                        if (blue > 255d)
                        {
                            blue = 255f;
                        }
                        else if (blue < 0f)
                        {
                            blue = 0f;
                        }

                        // apply Green
                        float green = (float)(((double)(float)settings[4] * (double)levelSecond + (double)(float)settings[5] * (double)levelFirst + (double)(float)settings[3] * (double)levelThird) / 100d * vignette);
                        if (green > 255d)
                        {
                            green = 255f;
                        }
                        else if (green < 0f)
                        {
                            green = 0f;
                        }

                        // apply Red
                        float red = (float)(((double)(float)settings[1] * (double)levelSecond + (double)(float)settings[2] * (double)levelFirst + (double)(float)settings[0] * (double)levelThird) / 100d * vignette);
                        if (red > 255d)
                        {
                            red = 255f;
                        }
                        else if (red < 0f)
                        {
                            red = 0f;
                        }

                        // commit colors to image
                        pixel[0] = (byte)((uint)blue & 255u);
                        // Bytes are written in B, G, R order; after clamping the & 255 leaves each
                        // value unchanged.
                        pixel[1] = (byte)((uint)green & 255u);
                        pixel[2] = (byte)((uint)red & 255u);

                        // Advances one pixel per interpolated column.
                        pixel += bytesPerPixel;
                    }

                    // If the pass continues, the step below moves one Stride down and back by
                    // Width − 4 pixels, the number the column loop wrote, returning to column 2 of
                    // the next row.
                    if (restart)
                    {
                        break;
                    }

                    // escape right edge
                    pixel = pixel + data.Stride + (4 - area.Width) * bytesPerPixel;
                }

                if (restart)
                {
                    // lower the gains by 10% and start over
                    gainFirst = (float)(gainFirst * 0.9);
                    // Each restart multiplies all three gains by 0.9, so after three restarts a
                    // gain of 1.00 is 0.729; the over-limit count starts again from 0 in the next
                    // pass.
                    gainSecond = (float)(gainSecond * 0.9);
                    gainThird = (float)(gainThird * 0.9);
                }
                else
                {
                    finished = true;
                }
            }

            // Unlocked only after the final, completed pass.
            bitmap.UnlockBits(data);
        }
        // END process color infrared

        // colorize index
        public unsafe void colorize_index(Bitmap bitmap, Rectangle area, Region mask, int[] settings)
        {
            // Replaces each pixel of the area with a palette colour chosen from its first byte (a
            // grey index level) and counts pixels per band, then turns the counts into parts per
            // thousand of the area. Palette colours are ARGB integers in settings[1]–settings[17];
            // counters live in settings[18]–settings[34].
            byte level;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            // For every level 0–255 exactly one of the seventeen range tests matches, since the
            // ranges cover that span without gaps or overlaps.
            Color color = default(Color);

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    if (mask != null)
                    {
                        if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                        {
                            // Band k (k = 0 to 15) covers levels 15k to 15k + 14 and uses colour
                            // settings[17 − k] with counter settings[34 − k]; the last band,
                            // 240–255, is one level wider and uses settings[1] and settings[18].
                            // Level 100 falls in band 6 (90–104), taking settings[11] and
                            // incrementing settings[28].
                            if (*pixel < 15u)
                            {
                                color = Color.FromArgb(settings[17]);
                                // Counters add to whatever the caller left in these slots; this
                                // method does not clear them.
                                settings[34] = settings[34] + 1;
                            }

                            // Rereading *pixel before each test yields the same value, since the
                            // pixel's bytes are written only after all tests.
                            level = *pixel;
                            if (level > 14u && level < 30u)
                            {
                                color = Color.FromArgb(settings[16]);
                                settings[33] = settings[33] + 1;
                            }

                            level = *pixel;
                            if (level > 29u && level < 45u)
                            {
                                color = Color.FromArgb(settings[15]);
                                settings[32] = settings[32] + 1;
                            }

                            level = *pixel;
                            if (level > 44u && level < 60u)
                            {
                                color = Color.FromArgb(settings[14]);
                                settings[31] = settings[31] + 1;
                            }

                            level = *pixel;
                            if (level > 59u && level < 75u)
                            {
                                color = Color.FromArgb(settings[13]);
                                settings[30] = settings[30] + 1;
                            }

                            level = *pixel;
                            if (level > 74u && level < 90u)
                            {
                                color = Color.FromArgb(settings[12]);
                                settings[29] = settings[29] + 1;
                            }

                            level = *pixel;
                            if (level > 89u && level < 105u)
                            {
                                color = Color.FromArgb(settings[11]);
                                settings[28] = settings[28] + 1;
                            }

                            level = *pixel;
                            if (level > 104u && level < 120u)
                            {
                                color = Color.FromArgb(settings[10]);
                                settings[27] = settings[27] + 1;
                            }

                            level = *pixel;
                            if (level > 119u && level < 135u)
                            {
                                color = Color.FromArgb(settings[9]);
                                settings[26] = settings[26] + 1;
                            }

                            level = *pixel;
                            if (level > 134u && level < 150u)
                            {
                                color = Color.FromArgb(settings[8]);
                                settings[25] = settings[25] + 1;
                            }

                            level = *pixel;
                            if (level > 149u && level < 165u)
                            {
                                color = Color.FromArgb(settings[7]);
                                settings[24] = settings[24] + 1;
                            }

                            level = *pixel;
                            if (level > 164u && level < 180u)
                            {
                                color = Color.FromArgb(settings[6]);
                                settings[23] = settings[23] + 1;
                            }

                            level = *pixel;
                            if (level > 179u && level < 195u)
                            {
                                color = Color.FromArgb(settings[5]);
                                settings[22] = settings[22] + 1;
                            }

                            level = *pixel;
                            if (level > 194u && level < 210u)
                            {
                                color = Color.FromArgb(settings[4]);
                                settings[21] = settings[21] + 1;
                            }

                            level = *pixel;
                            if (level > 209u && level < 225u)
                            {
                                color = Color.FromArgb(settings[3]);
                                settings[20] = settings[20] + 1;
                            }

                            level = *pixel;
                            if (level > 224u && level < 240u)
                            {
                                color = Color.FromArgb(settings[2]);
                                settings[19] = settings[19] + 1;
                            }

                            level = *pixel;
                            if (level > 239u && level < 256)
                            {
                                color = Color.FromArgb(settings[1]);
                                settings[18] = settings[18] + 1;
                            }

                            // The colour's blue, green and red are written; its alpha is dropped,
                            // and a 32-bit pixel keeps its old alpha byte.
                            pixel[0] = color.B;
                            pixel[1] = color.G;
                            pixel[2] = color.R;
                        }
                    }
                    else
                    {
                        // Unmasked path: the same seventeen tests and counters for every pixel of
                        // the area.
                        if (*pixel < 15u)
                        {
                            color = Color.FromArgb(settings[17]);
                            settings[34] = settings[34] + 1;
                        }

                        level = *pixel;
                        if (level > 14u && level < 30u)
                        {
                            color = Color.FromArgb(settings[16]);
                            settings[33] = settings[33] + 1;
                        }

                        level = *pixel;
                        if (level > 29u && level < 45u)
                        {
                            color = Color.FromArgb(settings[15]);
                            settings[32] = settings[32] + 1;
                        }

                        level = *pixel;
                        if (level > 44u && level < 60u)
                        {
                            color = Color.FromArgb(settings[14]);
                            settings[31] = settings[31] + 1;
                        }

                        level = *pixel;
                        if (level > 59u && level < 75u)
                        {
                            color = Color.FromArgb(settings[13]);
                            settings[30] = settings[30] + 1;
                        }

                        level = *pixel;
                        if (level > 74u && level < 90u)
                        {
                            color = Color.FromArgb(settings[12]);
                            settings[29] = settings[29] + 1;
                        }

                        level = *pixel;
                        if (level > 89u && level < 105u)
                        {
                            color = Color.FromArgb(settings[11]);
                            settings[28] = settings[28] + 1;
                        }

                        level = *pixel;
                        if (level > 104u && level < 120u)
                        {
                            color = Color.FromArgb(settings[10]);
                            settings[27] = settings[27] + 1;
                        }

                        level = *pixel;
                        if (level > 119u && level < 135u)
                        {
                            color = Color.FromArgb(settings[9]);
                            settings[26] = settings[26] + 1;
                        }

                        level = *pixel;
                        if (level > 134u && level < 150u)
                        {
                            color = Color.FromArgb(settings[8]);
                            settings[25] = settings[25] + 1;
                        }

                        level = *pixel;
                        if (level > 149u && level < 165u)
                        {
                            color = Color.FromArgb(settings[7]);
                            settings[24] = settings[24] + 1;
                        }

                        level = *pixel;
                        if (level > 164u && level < 180u)
                        {
                            color = Color.FromArgb(settings[6]);
                            settings[23] = settings[23] + 1;
                        }

                        level = *pixel;
                        if (level > 179u && level < 195u)
                        {
                            color = Color.FromArgb(settings[5]);
                            settings[22] = settings[22] + 1;
                        }

                        level = *pixel;
                        if (level > 194u && level < 210u)
                        {
                            color = Color.FromArgb(settings[4]);
                            settings[21] = settings[21] + 1;
                        }

                        level = *pixel;
                        if (level > 209u && level < 225u)
                        {
                            color = Color.FromArgb(settings[3]);
                            settings[20] = settings[20] + 1;
                        }

                        level = *pixel;
                        if (level > 224u && level < 240u)
                        {
                            color = Color.FromArgb(settings[2]);
                            settings[19] = settings[19] + 1;
                        }

                        level = *pixel;
                        if (level > 239u && level < 256)
                        {
                            color = Color.FromArgb(settings[1]);
                            settings[18] = settings[18] + 1;
                        }

                        pixel[0] = color.B;
                        pixel[1] = color.G;
                        pixel[2] = color.R;
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            // The denominator is the whole area even when a mask limited counting, so with a mask
            // the bands sum to less than 1000.
            float pixelArea = area.Height * area.Width;

            // convert counts to per-mille of the area
            for (int i = 18; i < 36; i++)
            {
                // Counts become per-mille, truncated: 2,500 pixels in a band of a 100×100 area
                // give 250. The loop runs over indices 18 through 35.
                settings[i] = (int)((double)(float)settings[i] / (double)pixelArea * 1000d);
            }

            // The settings loop does not touch the bitmap, so unlocking after it gives the same
            // result as unlocking before.
            bitmap.UnlockBits(data);
        }
        // END colorize index

        // average values inside circular spots
        public unsafe void get_fiber_values(Bitmap bitmap, Rectangle area, Region mask, int[] points)
        {
            // Averages a sample value inside a circle of diameter 20 around each requested point,
            // writing the averages back into the front of points; the bitmap is only read. Spots
            // and results share the one array, so its layout changes during the call.
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }

            // points holds x, y pairs followed by two control words: the second-to-last is the
            // mode and the last the number of spots. {40, 60, 120, 80, 8, 2} averages two spots in
            // mode 8.
            int length = points.Length;
            int mode = points[length - 2];
            int count = points[length - 1];
            uint result = 0u;

            // Only a count of 0 skips the loop.
            if (0u < (uint)count)
            {
                int index = 1;
                do
                {
                    // A negative x skips the spot; its result slot keeps the −1 written by the
                    // previous iteration or, for the first spot, its own negative x.
                    if (points[index - 1] >= 0)
                    {
                        // Starts at the top-left of the 20×20 box around (x, y); the spot must lie
                        // at least 10 pixels inside the bitmap for every byte read to stay inside
                        // the locked data.
                        byte* pixel = (byte*)data.Scan0.ToPointer() + ((points[index - 1] - 10) * bytesPerPixel + data.Stride * (points[index] - 10));
                        float sum = 0f;
                        float samples = 0f;
                        // The circle is the ellipse inscribed in that box, so only pixels within
                        // about 10 pixels of the centre are summed.
                        Rectangle spot = new Rectangle(points[index - 1] - 10, points[index] - 10, 20, 20);
                        GraphicsPath path = new GraphicsPath();
                        path.AddEllipse(spot);
                        Region region = new Region(path);
                        // rowSkip rewinds the 20 pixels the inner loop advanced, so each row
                        // starts again at x − 10.
                        int rowSkip = bytesPerPixel * 20;

                        for (uint y = (uint)(points[index] - 10); y < (uint)(points[index] + 10); y++)
                        {
                            for (uint x = (uint)(points[index - 1] - 10); x < (uint)(points[index - 1] + 10); x++)
                            {
                                // IsVisible takes the absolute bitmap coordinate, matching the
                                // absolute box the region was built from.
                                if (region != null && region.IsVisible((float)x, (float)y))
                                {
                                    // Mode 8 sums byte 1; mode 9 sums 5·byte 1 − byte 0, the
                                    // sample process_color builds. Any other mode counts samples
                                    // but sums nothing, giving 0.
                                    if (mode == 8)
                                    {
                                        sum = (float)((double)pixel[1] + (double)sum);
                                    }
                                    else if (mode == 9)
                                    {
                                        sum = (float)((double)(float)(pixel[1] * 5 - pixel[0]) + (double)sum);
                                    }
                                    samples = samples + 1f;
                                }

                                pixel += bytesPerPixel;
                            }

                            pixel = pixel + data.Stride - rowSkip;
                        }

                        // Math.Round's default sends halves to the even neighbour (100.5 → 100,
                        // 101.5 → 102). Spot k reads points[2k] and points[2k + 1] and writes only
                        // points[k] and points[k + 1], indices that no later spot still has to
                        // read.
                        points[(int)result] = (int)Math.Round((double)sum / (double)samples);
                        // Each spot builds its own path and region, so both are disposed here
                        // before the next spot.
                        region.Dispose();
                        path.Dispose();
                    }

                    // After spot k, points[k + 1] becomes −1, and the next spot overwrites it with
                    // its own average; after the loop points[0..count − 1] hold the averages and
                    // points[count] holds −1.
                    uint next = result + 1u;
                    points[(int)next] = -1;
                    result = next;
                    index = index + 2;
                }
                while (result < (uint)count);
            }

            bitmap.UnlockBits(data);
        }
        // END average values inside circular spots

        // DISPLAY SCALED INDEX
        public unsafe void colorize_index_scaled(Bitmap bitmap, Rectangle area, Region mask, int[] settings)
        {
            // Like colorize_index, but the seventeen bands are spread over a range low..high
            // instead of fixed 15-level steps. The range comes from settings[35] and settings[36],
            // or is measured from the area when they are exactly 0 and 255. After colouring, the
            // first two pixels of the area are overwritten with greys showing low and high, and
            // the band counts become per-mille values.
            byte level;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            // find the part of the bitmap data to process
            byte* scan = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            Color color = default(Color);
            // The pair 0 and 255 requests a measured range; any other pair is used as given.
            int low = settings[35];
            int high = settings[36];

            // first pass: find the limits
            if (low == 0 && high == 255)
            {
                // The limits start inverted so the first qualifying pixel sets both. If the mask
                // hides every pixel they stay inverted, and the range test below then accepts no
                // pixel.
                high = 0;
                low = 255;

                for (uint y = 0u; y < (uint)area.Height; y++)
                {
                    for (uint x = 0u; x < (uint)area.Width; x++)
                    {
                        if (mask != null)
                        {
                            if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                            {
                                // The measured limits come from the first byte only, the same byte
                                // that is binned below.
                                byte sample = *scan;

                                if (sample < low)
                                {
                                    low = sample;
                                }
                                if (sample > high)
                                {
                                    high = sample;
                                }
                            }
                        }
                        else
                        {
                            byte sample = *scan;

                            if (sample < low)
                            {
                                low = sample;
                            }
                            if (sample > high)
                            {
                                high = sample;
                            }
                        }

                        scan += bytesPerPixel;
                    }

                    scan = scan - area.Width * bytesPerPixel + data.Stride;
                }
            }

            // find bucket size
            int step = (high - low) / 17;

            // step above uses integer division, so the remainder falls into the lowest band. Low
            // 40, high 210 give step 10: levels 40–50 take settings[17], 51–60 settings[16], and
            // so on up to 201–210 with settings[1]. Low 0, high 100 give step 5, and the lowest
            // band covers 0–20. A range narrower than 17 gives step 0, and every pixel in range
            // lands in the settings[17] band.
            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    byte value = *pixel;

                    // Pixels outside low..high keep their colour and are not counted.
                    if (value >= low && value <= high)
                    {
                        if (mask != null)
                        {
                            if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                            {
                                // Bands count down from high: band k (k = 1 to 16) is (high −
                                // k·step, high − (k − 1)·step] with colour settings[k] and counter
                                // settings[17 + k]; everything at or below high − 16·step uses
                                // settings[17] and settings[34].
                                int threshold = high - step * 16;
                                if (*pixel <= threshold)
                                {
                                    color = Color.FromArgb(settings[17]);
                                    settings[34] = settings[34] + 1;
                                }

                                level = *pixel;
                                if (level > threshold && level <= high - step * 15)
                                {
                                    color = Color.FromArgb(settings[16]);
                                    settings[33] = settings[33] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 15 && level <= high - step * 14)
                                {
                                    color = Color.FromArgb(settings[15]);
                                    settings[32] = settings[32] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 14 && level <= high - step * 13)
                                {
                                    color = Color.FromArgb(settings[14]);
                                    settings[31] = settings[31] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 13 && level <= high - step * 12)
                                {
                                    color = Color.FromArgb(settings[13]);
                                    settings[30] = settings[30] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 12 && level <= high - step * 11)
                                {
                                    color = Color.FromArgb(settings[12]);
                                    settings[29] = settings[29] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 11 && level <= high - step * 10)
                                {
                                    color = Color.FromArgb(settings[11]);
                                    settings[28] = settings[28] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 10 && level <= high - step * 9)
                                {
                                    color = Color.FromArgb(settings[10]);
                                    settings[27] = settings[27] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 9 && level <= high - step * 8)
                                {
                                    color = Color.FromArgb(settings[9]);
                                    settings[26] = settings[26] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 8 && level <= high - step * 7)
                                {
                                    color = Color.FromArgb(settings[8]);
                                    settings[25] = settings[25] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 7 && level <= high - step * 6)
                                {
                                    color = Color.FromArgb(settings[7]);
                                    settings[24] = settings[24] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 6 && level <= high - step * 5)
                                {
                                    color = Color.FromArgb(settings[6]);
                                    settings[23] = settings[23] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 5 && level <= high - step * 4)
                                {
                                    color = Color.FromArgb(settings[5]);
                                    settings[22] = settings[22] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 4 && level <= high - step * 3)
                                {
                                    color = Color.FromArgb(settings[4]);
                                    settings[21] = settings[21] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 3 && level <= high - step * 2)
                                {
                                    color = Color.FromArgb(settings[3]);
                                    settings[20] = settings[20] + 1;
                                }

                                level = *pixel;
                                if (level > high - step * 2 && level <= high - step)
                                {
                                    color = Color.FromArgb(settings[2]);
                                    settings[19] = settings[19] + 1;
                                }

                                value = *pixel;
                                if (value > high - step && value <= high)
                                {
                                    color = Color.FromArgb(settings[1]);
                                    settings[18] = settings[18] + 1;
                                }

                                // Only blue, green and red are written; the alpha byte of a 32-bit
                                // pixel is left alone.
                                pixel[0] = color.B;
                                pixel[1] = color.G;
                                pixel[2] = color.R;
                            }
                        }
                        else
                        {
                            // Unmasked path: the same bands, thresholds and counters as the masked
                            // branch.
                            int threshold = high - step * 16;
                            if (value <= threshold)
                            {
                                color = Color.FromArgb(settings[17]);
                                settings[34] = settings[34] + 1;
                            }

                            level = *pixel;
                            if (level > threshold && level <= high - step * 15)
                            {
                                color = Color.FromArgb(settings[16]);
                                settings[33] = settings[33] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 15 && level <= high - step * 14)
                            {
                                color = Color.FromArgb(settings[15]);
                                settings[32] = settings[32] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 14 && level <= high - step * 13)
                            {
                                color = Color.FromArgb(settings[14]);
                                settings[31] = settings[31] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 13 && level <= high - step * 12)
                            {
                                color = Color.FromArgb(settings[13]);
                                settings[30] = settings[30] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 12 && level <= high - step * 11)
                            {
                                color = Color.FromArgb(settings[12]);
                                settings[29] = settings[29] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 11 && level <= high - step * 10)
                            {
                                color = Color.FromArgb(settings[11]);
                                settings[28] = settings[28] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 10 && level <= high - step * 9)
                            {
                                color = Color.FromArgb(settings[10]);
                                settings[27] = settings[27] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 9 && level <= high - step * 8)
                            {
                                color = Color.FromArgb(settings[9]);
                                settings[26] = settings[26] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 8 && level <= high - step * 7)
                            {
                                color = Color.FromArgb(settings[8]);
                                settings[25] = settings[25] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 7 && level <= high - step * 6)
                            {
                                color = Color.FromArgb(settings[7]);
                                settings[24] = settings[24] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 6 && level <= high - step * 5)
                            {
                                color = Color.FromArgb(settings[6]);
                                settings[23] = settings[23] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 5 && level <= high - step * 4)
                            {
                                color = Color.FromArgb(settings[5]);
                                settings[22] = settings[22] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 4 && level <= high - step * 3)
                            {
                                color = Color.FromArgb(settings[4]);
                                settings[21] = settings[21] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 3 && level <= high - step * 2)
                            {
                                color = Color.FromArgb(settings[3]);
                                settings[20] = settings[20] + 1;
                            }

                            level = *pixel;
                            if (level > high - step * 2 && level <= high - step)
                            {
                                color = Color.FromArgb(settings[2]);
                                settings[19] = settings[19] + 1;
                            }

                            value = *pixel;
                            if (value > high - step && value <= high)
                            {
                                color = Color.FromArgb(settings[1]);
                                settings[18] = settings[18] + 1;
                            }

                            pixel[0] = color.B;
                            pixel[1] = color.G;
                            pixel[2] = color.R;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            // paint min and max ruler
            byte* ruler = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            // The first pixel of the area is set to grey low and the next to grey high after
            // colouring, so a caller can read the limits back from the image; both overwrite the
            // colours just written there.
            byte shade = (byte)low;

            ruler[0] = shade;
            ruler[1] = shade;
            ruler[2] = shade;

            ruler += bytesPerPixel;

            shade = (byte)high;

            ruler[0] = shade;
            ruler[1] = shade;
            ruler[2] = shade;

            // As in colorize_index, the denominator is the whole area regardless of the mask.
            float pixelArea = area.Height * area.Width;

            for (int i = 18; i < 36; i++)
            {
                // Per-mille conversion over indices 18 to 35, truncated toward zero.
                settings[i] = (int)((double)(float)settings[i] / (double)pixelArea * 1000d);
            }

            bitmap.UnlockBits(data);
        }
        // END display scaled index

        // xlate a bitmap X,Y
        public unsafe void xlate(Bitmap bitmap, Rectangle area, Region mask, int[] offsets)
        {
            // Shifts each of the three colour bytes of the whole bitmap by its own whole-pixel
            // offset. The image is copied into three zero-filled planes with a 50-pixel margin,
            // and each output byte is read back from its plane at the shifted position. offsets
            // holds (dx, dy) for byte 0 in [0] and [1], for byte 1 in [2] and [3], and for byte 2
            // in [4] and [5].
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            // redefine image as multi-dimensional arrays
            byte[,] plane2 = new byte[bitmap.Width + 100, bitmap.Height + 100];
            // Planes are indexed [x, y] with the image placed at (50, 50); the margin stays 0, so
            // any part shifted in from outside the image is 0 in that channel.
            byte[,] plane1 = new byte[bitmap.Width + 100, bitmap.Height + 100];
            byte[,] plane0 = new byte[bitmap.Width + 100, bitmap.Height + 100];
            byte* source = (byte*)data.Scan0.ToPointer();

            // x and y run from 50 so the copy lands inside the margin, while source still walks
            // the bitmap from Scan0.
            for (uint y = 50u; y < (uint)(bitmap.Height + 50); y++)
            {
                for (uint x = 50u; x < (uint)(bitmap.Width + 50); x++)
                {
                    plane0[(int)x, (int)y] = source[0];
                    plane1[(int)x, (int)y] = source[1];
                    plane2[(int)x, (int)y] = source[2];
                    source += bytesPerPixel;
                }

                source = source - bitmap.Width * bytesPerPixel + data.Stride;
            }

            // The copies are complete before any byte is overwritten, so every shifted read sees
            // original values.
            byte* target = (byte*)data.Scan0.ToPointer();

            for (uint y = 50u; y < (uint)(bitmap.Height + 50); y++)
            {
                for (uint x = 50u; x < (uint)(bitmap.Width + 50); x++)
                {
                    // Output at (x, y) takes the plane at (x − dx, y − dy): dx 3 moves byte 0
                    // three pixels right, so column 10 shows what was at column 7. Offsets from
                    // −50 to 50 keep the index inside the padded array; larger ones throw
                    // IndexOutOfRangeException.
                    target[0] = plane0[(int)x - offsets[0], (int)y - offsets[1]];
                    target[1] = plane1[(int)x - offsets[2], (int)y - offsets[3]];
                    target[2] = plane2[(int)x - offsets[4], (int)y - offsets[5]];
                    target += bytesPerPixel;
                }

                // Row step as in the copy loop: back one bitmap width, forward one Stride.
                target = target - bitmap.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);
        }
        // END xlate a bitmap

        // rotate colors about each plane
        public unsafe void rotateplanes(Bitmap bitmap, Rectangle area, Region mask, float angle0, float angle1, float angle2, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool option4)
        {
            // Rotates each colour byte plane about the image centre by its own angle in degrees,
            // sampling bilinearly, over the whole bitmap.
            int bytesPerPixel = 0;

            // With all three angles 0 nothing is locked or changed; a channel whose angle is 0
            // keeps its bytes.
            if (angle0 != 0f || angle1 != 0f || angle2 != 0f)
            {
                PixelFormat format = bitmap.PixelFormat;
                Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

                if (format == PixelFormat.Format8bppIndexed)
                {
                    bytesPerPixel = 1;
                }
                else if (format == PixelFormat.Format24bppRgb)
                {
                    bytesPerPixel = 3;
                }
                else if (format == PixelFormat.Format32bppArgb)
                {
                    bytesPerPixel = 4;
                }

                // copy image to byte arrays to get +/- values from subpixel shifts
                byte[,] plane2 = new byte[bitmap.Width + 5, bitmap.Height + 5];
                // Output is written in place while other pixels still have to be sampled, so the
                // planes hold the unmodified image; the padding of 5 takes the x + 1 and y + 1
                // reads at the clamped edges, where it reads 0.
                byte[,] plane1 = new byte[bitmap.Width + 5, bitmap.Height + 5];
                byte[,] plane0 = new byte[bitmap.Width + 5, bitmap.Height + 5];

                byte* pixel = (byte*)data.Scan0.ToPointer();
                for (uint y = 0u; y < (uint)bitmap.Height; y++)
                {
                    for (uint x = 0u; x < (uint)bitmap.Width; x++)
                    {
                        plane0[(int)x, (int)y] = pixel[0];
                        plane1[(int)x, (int)y] = pixel[1];
                        plane2[(int)x, (int)y] = pixel[2];
                        pixel += bytesPerPixel;
                    }

                    pixel = pixel - bitmap.Width * bytesPerPixel + data.Stride;
                }

                // do calcs one iteration to save calc time
                pixel = (byte*)data.Scan0.ToPointer();

                // 57.29578 is degrees per radian; sines and cosines are computed once per call
                // instead of per pixel.
                double radians0 = angle0 / 57.29578;
                double cos0 = Math.Cos(radians0);
                double sin0 = Math.Sin(radians0);

                double radians1 = angle1 / 57.29578;
                double cos1 = Math.Cos(radians1);
                double sin1 = Math.Sin(radians1);

                double radians2 = angle2 / 57.29578;
                double cos2 = Math.Cos(radians2);
                double sin2 = Math.Sin(radians2);

                for (uint y = 0u; y < (uint)bitmap.Height; y++)
                {
                    double rowY = y;

                    for (uint x = 0u; x < (uint)bitmap.Width; x++)
                    {
                        // center around (0,0)
                        double dx = x - bitmap.Width * 0.5;
                        // dx, dy are the pixel's offset from the centre; the rotated offset is
                        // added back to the integer half size to find the source point.
                        double dy = rowY - bitmap.Height * 0.5;

                        if (angle0 != 0f)
                        {
                            // rotate
                            double srcX = bitmap.Width / 2 + (dx * cos0 - dy * sin0);
                            // At 90° a pixel 10 to the right of centre (dx 10, dy 0) samples srcX
                            // = centre, srcY = centre + 10, the point 10 rows below centre.
                            double srcY = bitmap.Height / 2 + (dx * sin0 + dy * cos0);

                            // constrain to bounds
                            if (srcX >= bitmap.Width)
                            {
                                // Source points are clamped to 0..Width and 0..Height: those past
                                // the right or bottom edge read the zero padding, and those past
                                // the left or top edge read column or row 0.
                                srcX = bitmap.Width;
                            }
                            if (srcY >= bitmap.Height)
                            {
                                srcY = bitmap.Height;
                            }
                            if (srcX <= 0d)
                            {
                                srcX = 0d;
                            }
                            if (srcY <= 0d)
                            {
                                srcY = 0d;
                            }

                            // x0, y0 are the integer parts and fracX, fracY the fractions; srcX
                            // 10.25, srcY 4.5 weight (10,4) and (10,5) by 0.75·0.5 each and (11,4)
                            // and (11,5) by 0.25·0.5 each.
                            int x0 = (int)srcX;
                            double fracX = srcX - x0;
                            double restX = 1d - fracX;
                            int y0 = (int)srcY;
                            double fracY = srcY - y0;
                            double restY = 1d - fracY;

                            // blend the four neighbors
                            int y1 = (int)(srcY + 1d);
                            double blend = plane0[x0, y1] * (fracY * restX);
                            blend = (int)((uint)(plane0[x0, y0] * (restY * restX)) & 255u) + blend;
                            int x1 = (int)(srcX + 1d);
                            blend = plane0[x1, y0] * (restY * fracX) + blend;
                            // The four weights sum to 1, so the blend stays within the byte range
                            // before the final mask.
                            pixel[0] = (byte)((uint)(plane0[x1, y1] * (fracY * fracX) + blend) & 255u);
                        }

                        // Byte 1 is rotated the same way with angle1 and plane1.
                        if (angle1 != 0f)
                        {
                            // rotate
                            double srcX = bitmap.Width / 2 + (dx * cos1 - dy * sin1);
                            double srcY = bitmap.Height / 2 + (dx * sin1 + dy * cos1);

                            // constrain to bounds
                            if (srcX >= bitmap.Width)
                            {
                                srcX = bitmap.Width;
                            }
                            if (srcY >= bitmap.Height)
                            {
                                srcY = bitmap.Height;
                            }
                            if (srcX <= 0d)
                            {
                                srcX = 0d;
                            }
                            if (srcY <= 0d)
                            {
                                srcY = 0d;
                            }

                            int x0 = (int)srcX;
                            double fracX = srcX - x0;
                            double restX = 1d - fracX;
                            int y0 = (int)srcY;
                            double fracY = srcY - y0;
                            double restY = 1d - fracY;

                            // blend the four neighbors
                            int y1 = (int)(srcY + 1d);
                            double blend = plane1[x0, y1] * (fracY * restX);
                            blend = (int)((uint)(plane1[x0, y0] * (restY * restX)) & 255u) + blend;
                            int x1 = (int)(srcX + 1d);
                            blend = plane1[x1, y0] * (restY * fracX) + blend;
                            pixel[1] = (byte)((uint)(plane1[x1, y1] * (fracY * fracX) + blend) & 255u);
                        }

                        // Byte 2 uses angle2 and plane2 in the same way.
                        if (angle2 != 0f)
                        {
                            // rotate
                            double srcX = bitmap.Width / 2 + (dx * cos2 - dy * sin2);
                            double srcY = bitmap.Height / 2 + (dx * sin2 + dy * cos2);

                            // constrain to bounds
                            if (srcX >= bitmap.Width)
                            {
                                srcX = bitmap.Width;
                            }
                            if (srcY >= bitmap.Height)
                            {
                                srcY = bitmap.Height;
                            }
                            if (srcX <= 0d)
                            {
                                srcX = 0d;
                            }
                            if (srcY <= 0d)
                            {
                                srcY = 0d;
                            }

                            int x0 = (int)srcX;
                            double fracX = srcX - x0;
                            double restX = 1d - fracX;
                            int y0 = (int)srcY;
                            double fracY = srcY - y0;
                            double restY = 1d - fracY;

                            // blend the four neighbors
                            int y1 = (int)(srcY + 1d);
                            double blend = plane2[x0, y1] * (fracY * restX);
                            blend = (int)((uint)(plane2[x0, y0] * (restY * restX)) & 255u) + blend;
                            int x1 = (int)(srcX + 1d);
                            blend = plane2[x1, y0] * (restY * fracX) + blend;
                            pixel[2] = (byte)((uint)(plane2[x1, y1] * (fracY * fracX) + blend) & 255u);
                        }

                        pixel += bytesPerPixel;
                    }

                    pixel = pixel - bitmap.Width * bytesPerPixel + data.Stride;
                }

                bitmap.UnlockBits(data);
            }
        }
        // END rotate colors about each plane

        // scale colors about each plane
        public unsafe void scaleplanes(Bitmap bitmap, Rectangle area, Region mask, float scale0, float scale1, float scale2, [MarshalAs(UnmanagedType.U1)] bool option1, [MarshalAs(UnmanagedType.U1)] bool option2, [MarshalAs(UnmanagedType.U1)] bool option3, [MarshalAs(UnmanagedType.U1)] bool option4)
        {
            // Scales each colour byte plane by its own factor about the top-left corner (0, 0),
            // sampling bilinearly over the whole bitmap.
            int bytesPerPixel = 0;

            // With all three factors 1 nothing is locked; a plane whose factor is 1 or 0 keeps its
            // bytes.
            if (scale0 != 1f || scale1 != 1f || scale2 != 1f)
            {
                PixelFormat format = bitmap.PixelFormat;
                Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

                if (format == PixelFormat.Format8bppIndexed)
                {
                    bytesPerPixel = 1;
                }
                else if (format == PixelFormat.Format24bppRgb)
                {
                    bytesPerPixel = 3;
                }
                else if (format == PixelFormat.Format32bppArgb)
                {
                    bytesPerPixel = 4;
                }

                // copy image to byte arrays to get +/- values from subpixel shifts
                byte[,] plane2 = new byte[bitmap.Width + 5, bitmap.Height + 5];
                byte[,] plane1 = new byte[bitmap.Width + 5, bitmap.Height + 5];
                // As in rotateplanes, the planes keep original values for sampling while pixels
                // are overwritten, and the padding absorbs the +1 reads at the edges.
                byte[,] plane0 = new byte[bitmap.Width + 5, bitmap.Height + 5];

                byte* pixel = (byte*)data.Scan0.ToPointer();
                for (uint y = 0u; y < (uint)bitmap.Height; y++)
                {
                    for (uint x = 0u; x < (uint)bitmap.Width; x++)
                    {
                        plane0[(int)x, (int)y] = pixel[0];
                        plane1[(int)x, (int)y] = pixel[1];
                        plane2[(int)x, (int)y] = pixel[2];
                        pixel += bytesPerPixel;
                    }

                    pixel = pixel - bitmap.Width * bytesPerPixel + data.Stride;
                }

                pixel = (byte*)data.Scan0.ToPointer();
                for (uint y = 0u; y < (uint)bitmap.Height; y++)
                {
                    for (uint x = 0u; x < (uint)bitmap.Width; x++)
                    {
                        // X * (old value / new width)
                        // Y * (old value / new height)

                        if (scale0 != 1f && scale0 != 0f)
                        {
                            // Destination (x, y) samples the source at (x/s, y/s): s 2 makes (10,
                            // 6) read (5, 3), enlarging the channel twofold from the corner, and s
                            // 0.5 makes it read (20, 12), shrinking it.
                            double srcX = (double)(float)x / (double)scale0;
                            double srcY = (double)(float)y / (double)scale0;

                            // constrain to bounds
                            if (srcX >= bitmap.Width)
                            {
                                // When shrinking, the right and lower part of the output reads
                                // beyond the image; the clamp sends those reads to column Width or
                                // row Height, which lie in the zero padding.
                                srcX = bitmap.Width;
                            }
                            if (srcY >= bitmap.Height)
                            {
                                srcY = bitmap.Height;
                            }
                            if (srcX <= 0d)
                            {
                                srcX = 0d;
                            }
                            if (srcY <= 0d)
                            {
                                srcY = 0d;
                            }

                            int x0 = (int)srcX;
                            double fracX = srcX - x0;
                            double restX = 1d - fracX;
                            int y0 = (int)srcY;
                            double fracY = srcY - y0;
                            double restY = 1d - fracY;

                            // blend the four neighbors
                            int y1 = (int)(srcY + 1d);
                            double blend = plane0[x0, y1] * (fracY * restX);
                            blend = (int)((uint)(plane0[x0, y0] * (restY * restX)) & 255u) + blend;
                            int x1 = (int)(srcX + 1d);
                            blend = plane0[x1, y0] * (restY * fracX) + blend;
                            // Same four-neighbour blend as rotateplanes, written into byte 0.
                            pixel[0] = (byte)((uint)(plane0[x1, y1] * (fracY * fracX) + blend) & 255u);
                        }

                        // Byte 1 uses scale1 and plane1 in the same way.
                        if (scale1 != 1f && scale1 != 0f)
                        {
                            double srcX = (double)(float)x / (double)scale1;
                            double srcY = (double)(float)y / (double)scale1;

                            // constrain to bounds
                            if (srcX >= bitmap.Width)
                            {
                                srcX = bitmap.Width;
                            }
                            if (srcY >= bitmap.Height)
                            {
                                srcY = bitmap.Height;
                            }
                            if (srcX <= 0d)
                            {
                                srcX = 0d;
                            }
                            if (srcY <= 0d)
                            {
                                srcY = 0d;
                            }

                            int x0 = (int)srcX;
                            double fracX = srcX - x0;
                            double restX = 1d - fracX;
                            int y0 = (int)srcY;
                            double fracY = srcY - y0;
                            double restY = 1d - fracY;

                            // blend the four neighbors
                            int y1 = (int)(srcY + 1d);
                            double blend = plane1[x0, y1] * (fracY * restX);
                            blend = (int)((uint)(plane1[x0, y0] * (restY * restX)) & 255u) + blend;
                            int x1 = (int)(srcX + 1d);
                            blend = plane1[x1, y0] * (restY * fracX) + blend;
                            pixel[1] = (byte)((uint)(plane1[x1, y1] * (fracY * fracX) + blend) & 255u);
                        }

                        if (scale2 != 1f && scale2 != 0f)
                        {
                            double srcX = (double)(float)x / (double)scale2;
                            double srcY = (double)(float)y / (double)scale2;

                            // constrain to bounds
                            if (srcX >= bitmap.Width)
                            {
                                srcX = bitmap.Width;
                            }
                            if (srcY >= bitmap.Height)
                            {
                                srcY = bitmap.Height;
                            }
                            if (srcX <= 0d)
                            {
                                srcX = 0d;
                            }
                            if (srcY <= 0d)
                            {
                                srcY = 0d;
                            }

                            int x0 = (int)srcX;
                            double fracX = srcX - x0;
                            double restX = 1d - fracX;
                            int y0 = (int)srcY;
                            double fracY = srcY - y0;
                            double restY = 1d - fracY;

                            // blend the four neighbors
                            int y1 = (int)(srcY + 1d);
                            double blend = plane2[x0, y1] * (fracY * restX);
                            blend = (int)((uint)(plane2[x0, y0] * (restY * restX)) & 255u) + blend;
                            int x1 = (int)(srcX + 1d);
                            blend = plane2[x1, y0] * (restY * fracX) + blend;
                            pixel[2] = (byte)((uint)(plane2[x1, y1] * (fracY * fracX) + blend) & 255u);
                        }

                        pixel += bytesPerPixel;
                    }

                    pixel = pixel - bitmap.Width * bytesPerPixel + data.Stride;
                }

                bitmap.UnlockBits(data);
            }
        }
        // END scale colors about each plane

        // Canopy detection
        public unsafe void canopy(Bitmap bitmap, Rectangle area, Region mask, int[] settings)
        {
            // Paints pixels of the area with an overlay colour when their red and NIR bytes meet
            // the threshold rules below, counting painted and tested pixels in settings; it then
            // stores the overlay colour over pixel (0,0).
            float red = 0f;
            float nir = 0f;
            bool shadow;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;

            // get settings from sliders
            int order = settings[6];
            Color overlay = Color.FromArgb(settings[7]); // color to overwrite green sets
            // maxRatio and slope come in thousandths: settings[3] = 1500 gives a NIR/red limit of
            // 1.5, and settings[8] = 500 a slope of 0.5.
            float maxRatio = (float)((float)settings[3] / 1000d);
            float slope = (float)((float)settings[8] / 1000d);
            // Starts at 1, not 0, so after the call it holds 1 plus the number of pixels tested;
            // settings[4], the painted count, is not reset and adds to its previous value.
            settings[5] = 1; // pixel count

            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    // Same slots as ndvi for orders 0–5; order 6 here reads red from byte 2 and
                    // NIR from byte 1. No background skip is made.
                    switch (order)
                    {
                        case 0:
                            nir = pixel[0];
                            red = pixel[2];
                            break;
                        case 1:
                            nir = pixel[1];
                            red = pixel[2];
                            break;
                        case 2:
                            nir = pixel[2];
                            red = pixel[0];
                            break;
                        case 3:
                            nir = pixel[1];
                            red = pixel[0];
                            break;
                        case 4:
                            nir = pixel[2];
                            red = pixel[1];
                            break;
                        case 5:
                            nir = pixel[2];
                            red = pixel[1];
                            break;
                        case 6:
                            red = pixel[2];
                            nir = pixel[1];
                            break;
                    }

                    if (mask != null)
                    {
                        if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                        {
                            // Lifts a red of 0 to about 1e-10 so nir/red below is a large finite
                            // number instead of a division by zero; for red 1 or more the addition
                            // is lost to float rounding.
                            red = (float)(red + 1e-10);
                            settings[5] = settings[5] + 1;
                            shadow = false;

                            // Shadow rule, enabled by settings[9]: red below 6 and NIR below 20
                            // are painted and flagged so the last rule does not paint the pixel
                            // again.
                            if (settings[9] != 0 && red < 6f && nir < 20f)
                            {
                                // cloud shadow control
                                pixel[0] = overlay.B;
                                pixel[1] = overlay.G;
                                pixel[2] = overlay.R;
                                settings[4] = settings[4] + 1;
                                shadow = true;
                            }

                            // Rule two: red above settings[0] with NIR below red. The last rule
                            // runs only when rule two fails and needs NIR at most settings[1], at
                            // most settings[2] + slope·red, and nir/red at most maxRatio. With
                            // settings[0] ≥ 60, settings[1] 120, settings[2] 30, slope 0.5 and
                            // maxRatio 1.5, red 60 with NIR 55 passes all three tests and is
                            // painted; NIR 100 fails the second and keeps its colour.
                            if (red > settings[0] && nir < red)
                            {
                                pixel[0] = overlay.B;
                                pixel[1] = overlay.G;
                                pixel[2] = overlay.R;
                                settings[4] = settings[4] + 1;
                            }
                            else if (!shadow && !((double)nir > (double)(float)settings[1]) && !(nir > (float)settings[2] + (double)red * (double)slope) && !((double)nir / (double)red > maxRatio))
                            {
                                // values in bounds and ratio below the limit (cleared / soil)
                                pixel[0] = overlay.B;
                                pixel[1] = overlay.G;
                                pixel[2] = overlay.R;
                                settings[4] = settings[4] + 1;
                            }
                        }
                    }
                    else
                    {
                        // Unmasked path: the same counting and rules for every pixel of the area.
                        red = (float)(red + 1e-10);
                        settings[5] = settings[5] + 1;
                        shadow = false;

                        if (settings[9] != 0 && red < 6f && nir < 20f)
                        {
                            // cloud shadow control
                            pixel[0] = overlay.B;
                            pixel[1] = overlay.G;
                            pixel[2] = overlay.R;
                            settings[4] = settings[4] + 1;
                            shadow = true;
                        }

                        if (red > settings[0] && nir < red)
                        {
                            pixel[0] = overlay.B;
                            pixel[1] = overlay.G;
                            pixel[2] = overlay.R;
                            settings[4] = settings[4] + 1;
                        }
                        else if (!shadow && !((double)nir > (double)(float)settings[1]) && !(nir > (float)settings[2] + (double)red * (double)slope) && !((double)nir / (double)red > maxRatio))
                        {
                            // values in bounds and ratio below the limit (cleared / soil)
                            pixel[0] = overlay.B;
                            pixel[1] = overlay.G;
                            pixel[2] = overlay.R;
                            settings[4] = settings[4] + 1;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);
            // Runs after UnlockBits because SetPixel works through GDI+; it overwrites pixel (0,0)
            // whether or not that pixel lies in the area, and throws for indexed formats.
            bitmap.SetPixel(0, 0, overlay); // save color
        }
        // END canopy detect

        // get peaks and valleys of infrared color
        public unsafe object calibrate(Bitmap bitmap, Rectangle area, Region mask, int itype, int caltype)
        {
            // Measures the area without changing it and returns a boxed float chosen by caltype.
            // Types 0, 1, 10, 11, 20 and 21 give a value built from the means of two bands; types
            // 2, 12 and 22 give the largest first/second ratio seen, never below 1. Any other
            // caltype, and any case with no usable pixels, returns 1.
            float second = 0f;
            float first = 0f;
            float third = 0f;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            float result = 1f;
            float sumFirst = 0f;
            float sumThird = 0f;
            float sumSecond = 0f;
            float ratio = 0f;
            int count = 0;

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    // itype plays the part of band order: 2 reads first from byte 2, second from
                    // byte 1 and third from byte 0. Type 5 sets no second and type 6 no first, so
                    // those stay 0 for the call.
                    switch (itype)
                    {
                        case 0:
                            first = pixel[0];
                            second = pixel[1];
                            third = pixel[2];
                            break;
                        case 1:
                            first = pixel[1];
                            second = pixel[0];
                            third = pixel[2];
                            break;
                        case 2:
                            first = pixel[2];
                            second = pixel[1];
                            third = pixel[0];
                            break;
                        case 3:
                            first = pixel[1];
                            second = pixel[2];
                            third = pixel[0];
                            break;
                        case 4:
                            first = pixel[2];
                            second = pixel[0];
                            third = pixel[1];
                            break;
                        case 5:
                            first = pixel[2];
                            third = pixel[1];
                            break;
                        case 6:
                            third = pixel[2];
                            second = pixel[1];
                            break;
                    }

                    if (mask != null)
                    {
                        if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                        {
                            // The three switches are independent, so each caltype enters at most
                            // one of them; the 0/10/20 group sums first and third, the 1/11/21
                            // group first and second, and both count the pixel.
                            switch (caltype)
                            {
                                case 0:
                                case 10:
                                case 20:
                                    sumFirst = (float)((double)first + (double)sumFirst);
                                    sumThird = (float)((double)third + (double)sumThird);
                                    count = count + 1;
                                    break;
                            }

                            switch (caltype)
                            {
                                case 1:
                                case 11:
                                case 21:
                                    sumFirst = (float)((double)first + (double)sumFirst);
                                    sumSecond = (float)((double)second + (double)sumSecond);
                                    count = count + 1;
                                    break;
                            }

                            switch (caltype)
                            {
                                case 2:
                                case 12:
                                case 22:
                                    // A second of 0 leaves ratio at its previous value, which
                                    // result has already absorbed, so such pixels change nothing.
                                    if (second != 0f)
                                    {
                                        ratio = (float)((double)first / (double)second);
                                    }
                                    if (result < ratio)
                                    {
                                        result = ratio;
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        switch (caltype)
                        {
                            case 0:
                            case 10:
                            case 20:
                                sumFirst = (float)((double)first + (double)sumFirst);
                                sumThird = (float)((double)third + (double)sumThird);
                                count = count + 1;
                                break;
                        }

                        switch (caltype)
                        {
                            case 1:
                            case 11:
                            case 21:
                                sumFirst = (float)((double)first + (double)sumFirst);
                                sumSecond = (float)((double)second + (double)sumSecond);
                                count = count + 1;
                                break;
                        }

                        switch (caltype)
                        {
                            case 2:
                            case 12:
                            case 22:
                                if (second != 0f)
                                {
                                    ratio = (float)((double)first / (double)second);
                                }
                                if (result < ratio)
                                {
                                    result = ratio;
                                }
                                break;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);

            float samples;
            // caltype 0: result = 2 − mean(third)/mean(first); means 120 and 90 give 2 − 0.75 =
            // 1.25, and equal means give 1.
            if (caltype == 0)
            {
                if (count != 0 && sumFirst != 0f)
                {
                    samples = count;
                    sumFirst = (float)((double)sumFirst / (double)samples);
                    sumThird = (float)((double)sumThird / (double)samples);
                    result = (float)(1d - (double)sumThird / (double)sumFirst + 1d);
                }
            }
            else if (caltype == 1)
            {
                // caltype 1: the same form with second in place of third.
                if (count != 0 && sumFirst != 0f)
                {
                    samples = count;
                    sumFirst = (float)((double)sumFirst / (double)samples);
                    sumSecond = (float)((double)sumSecond / (double)samples);
                    result = (float)(1d - (double)sumSecond / (double)sumFirst + 1d);
                }
            }
            else if (caltype == 10)
            {
                // Types 10 and 11 use the same ratio with other constants, 2.0612 − ratio and
                // 2.1046 − ratio, so a ratio of 1 gives about 1.06 and 1.10.
                if (count != 0 && sumFirst != 0f)
                {
                    samples = count;
                    sumFirst = (float)((double)sumFirst / (double)samples);
                    sumThird = (float)((double)sumThird / (double)samples);
                    result = (float)(1.28 - (double)sumThird / (double)sumFirst + 0.7812);
                }
            }
            else if (caltype == 11)
            {
                if (count != 0 && sumFirst != 0f)
                {
                    samples = count;
                    sumFirst = (float)((double)sumFirst / (double)samples);
                    sumSecond = (float)((double)sumSecond / (double)samples);
                    result = (float)(1.38 - (double)sumSecond / (double)sumFirst + 0.7246);
                }
            }
            else if (caltype == 20)
            {
                // Types 20 and 21 return the plain ratio of means, mean(first)/mean(third) or
                // mean(first)/mean(second); here the guard checks the divisor's sum.
                if (count != 0 && sumThird != 0f)
                {
                    samples = count;
                    sumFirst = (float)((double)sumFirst / (double)samples);
                    result = (float)((double)sumFirst / (double)(float)((double)sumThird / (double)samples));
                }
            }
            else if (caltype == 21 && count != 0 && sumSecond != 0f)
            {
                samples = count;
                result = (float)((double)(float)((double)sumFirst / (double)samples) / (double)(float)((double)sumSecond / (double)samples));
            }

            // A float returned through object is boxed, so callers must unbox it as float, not
            // double.
            return result;
        }
        // END get peaks and valleys of infrared color

        // SIEVE ROUTINE
        public unsafe void set_sieve(Bitmap bitmap, Rectangle area, Region mask, int[] settings)
        {
            // Scans the area, or its masked part, for the smallest red byte and the largest NIR
            // byte under band order settings[0], and returns them in settings[1] and settings[2].
            // The two limits come from different bands, and the image is not changed.
            int red = 0;
            int nir = 0;
            int bytesPerPixel = 0;
            PixelFormat format = bitmap.PixelFormat;
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else if (format == PixelFormat.Format32bppArgb)
            {
                bytesPerPixel = 4;
            }

            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            int order = settings[0];
            // Starting at the outer limits of a byte lets any pixel tighten them; an empty area,
            // or a mask that hides every pixel, returns 255 and 0.
            int minimum = 255;
            int maximum = 0;

            for (uint y = 0u; y < (uint)area.Height; y++)
            {
                for (uint x = 0u; x < (uint)area.Width; x++)
                {
                    // Same byte slots as canopy, including order 6 reading red from byte 2 and NIR
                    // from byte 1.
                    switch (order)
                    {
                        case 0:
                            nir = pixel[0];
                            red = pixel[2];
                            break;
                        case 1:
                            nir = pixel[1];
                            red = pixel[2];
                            break;
                        case 2:
                            nir = pixel[2];
                            red = pixel[0];
                            break;
                        case 3:
                            nir = pixel[1];
                            red = pixel[0];
                            break;
                        case 4:
                            nir = pixel[2];
                            red = pixel[1];
                            break;
                        case 5:
                            nir = pixel[2];
                            red = pixel[1];
                            break;
                        case 6:
                            red = pixel[2];
                            nir = pixel[1];
                            break;
                    }

                    if (mask != null)
                    {
                        if (mask.IsVisible((float)(area.Left + (int)x), (float)(area.Top + (int)y)))
                        {
                            if (red < minimum)
                            {
                                minimum = red;
                            }
                            if (nir > maximum)
                            {
                                maximum = nir;
                            }
                        }
                    }
                    else
                    {
                        if (red < minimum)
                        {
                            minimum = red;
                        }
                        if (nir > maximum)
                        {
                            maximum = nir;
                        }
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            bitmap.UnlockBits(data);
            // Written after UnlockBits; settings[0] still holds the order that was used.
            settings[1] = minimum;
            settings[2] = maximum;
        }
        // END SIEVE ROUTINE


        // MAKE CPF
        public unsafe void make_cpf(Bitmap bitmap, Rectangle area, Region mask, int[] settings)
        {
            // Derives channel-mix settings from a mosaic image. The first byte of each pixel in
            // the area is summed into three levels by column and row parity, the levels are
            // compared, and settings[0]–settings[13] are rewritten. A simple rule based on the
            // lowest level is used, unless settings[14] selects fixed advanced values combined
            // with level ratios. Formats other than 8bpp indexed and 24bpp RGB return at once, and
            // fewer than four counted pixels return without touching settings.
            float middle = 0f;
            // settings[13] is read as the source kind here; when the simple branch runs it is
            // overwritten with that branch's base value, 100 or 180.
            int source = settings[13];
            int advancedFlag;
            if (settings[14] == 0)
            {
                advancedFlag = 0;
            }
            else
            {
                advancedFlag = 1;
            }

            int bytesPerPixel;
            bool advanced = advancedFlag != 0;

            // Source 4 always takes the simple branch, whatever settings[14] says.
            if (source == 4)
            {
                advanced = false;
            }

            PixelFormat format = bitmap.PixelFormat;

            if (format == PixelFormat.Format8bppIndexed)
            {
                bytesPerPixel = 1;
            }
            else if (format == PixelFormat.Format24bppRgb)
            {
                bytesPerPixel = 3;
            }
            else
            {
                // Returns before locking, so bitmap and settings stay as they were for any other
                // format.
                return;
            }

            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, format);

            int sumA = 0;
            int sumB = 0;
            int sumC = 0;
            int count = 0;

            // start the area on odd coordinates
            if (Math.IEEERemainder((double)area.Left, 2d) == 0d)
            {
                // area is a copy (Rectangle is a struct), so this shift affects only this method:
                // (10, 20, 100, 50) becomes (11, 21, 99, 49). Col 0 and row 0 then always fall on
                // odd absolute coordinates, fixing which mosaic site each parity means.
                area.X = area.Left + 1;
                area.Width = area.Width - 1;
            }

            if (Math.IEEERemainder((double)area.Top, 2d) == 0d)
            {
                area.Y = area.Top + 1;
                area.Height = area.Height - 1;
            }

            // Start pointer computed from the adjusted area.
            byte* pixel = (byte*)data.Scan0.ToPointer() + (data.Stride * area.Y + area.X * bytesPerPixel);

            for (int row = 0; row < area.Height; row++)
            {
                for (int col = 0; col < area.Width; col++)
                {
                    if (mask != null)
                    {
                        if (mask.IsVisible((float)(area.Left + col), (float)(area.Top + row)))
                        {
                            double column = col;
                            // Parity of col and row picks the sum. For sources other than 3,
                            // (even, even) and (odd, odd) go to B, (odd col, even row) to C and
                            // (even col, odd row) to A. For source 3, (even, even) goes to A, the
                            // two mixed sites to B and (odd, odd) to C. Either way B collects half
                            // the sites and A and C a quarter each.
                            if (Math.IEEERemainder(column, 2d) == 0d && Math.IEEERemainder((double)row, 2d) == 0d)
                            {
                                if (source != 3)
                                {
                                    // Only the first byte of each pixel is read, in either format.
                                    sumB = *pixel + sumB;
                                }
                                else
                                {
                                    sumA = *pixel + sumA;
                                }
                            }

                            if (Math.IEEERemainder(column, 2d) != 0d && Math.IEEERemainder((double)row, 2d) == 0d)
                            {
                                if (source != 3)
                                {
                                    sumC = *pixel + sumC;
                                }
                                else
                                {
                                    sumB = *pixel + sumB;
                                }
                            }

                            if (Math.IEEERemainder(column, 2d) == 0d && Math.IEEERemainder((double)row, 2d) != 0d)
                            {
                                if (source != 3)
                                {
                                    sumA = *pixel + sumA;
                                }
                                else
                                {
                                    sumB = *pixel + sumB;
                                }
                            }

                            if (Math.IEEERemainder(column, 2d) != 0d && Math.IEEERemainder((double)row, 2d) != 0d)
                            {
                                if (source != 3)
                                {
                                    sumB = *pixel + sumB;
                                }
                                else
                                {
                                    sumC = *pixel + sumC;
                                }
                            }

                            // tally pixel
                            count = count + 1;
                        }
                    }
                    else
                    {
                        double column = col;
                        if (Math.IEEERemainder(column, 2d) == 0d && Math.IEEERemainder((double)row, 2d) == 0d)
                        {
                            if (source != 3)
                            {
                                sumB = *pixel + sumB;
                            }
                            else
                            {
                                sumA = *pixel + sumA;
                            }
                        }

                        if (Math.IEEERemainder(column, 2d) != 0d && Math.IEEERemainder((double)row, 2d) == 0d)
                        {
                            if (source != 3)
                            {
                                sumC = *pixel + sumC;
                            }
                            else
                            {
                                sumB = *pixel + sumB;
                            }
                        }

                        if (Math.IEEERemainder(column, 2d) == 0d && Math.IEEERemainder((double)row, 2d) != 0d)
                        {
                            if (source != 3)
                            {
                                sumA = *pixel + sumA;
                            }
                            else
                            {
                                sumB = *pixel + sumB;
                            }
                        }

                        if (Math.IEEERemainder(column, 2d) != 0d && Math.IEEERemainder((double)row, 2d) != 0d)
                        {
                            if (source != 3)
                            {
                                sumB = *pixel + sumB;
                            }
                            else
                            {
                                sumC = *pixel + sumC;
                            }
                        }

                        // tally pixel
                        count = count + 1;
                    }

                    pixel += bytesPerPixel;
                }

                pixel = pixel - area.Width * bytesPerPixel + data.Stride;
            }

            // The bitmap is only read, so unlocking leaves its pixels unchanged.
            bitmap.UnlockBits(data);

            // fewer than four pixels give no level for each phase
            if (count < 4)
            {
                // count counts visible pixels only, so a mask that hides most of the area can also
                // end the method here.
                return;
            }

            // grab values
            int quarter = count >> 2;
            // A and C are divided by count/4 and B by count/2, matching the quarter/half split,
            // which is exact when the adjusted area has even width and height; count 1000 gives
            // divisors 250 and 500.
            float levelA = (float)sumA / quarter;
            float levelB = (float)sumB / (count >> 1);
            float levelC = (float)sumC / quarter;

            // low and high are the smallest and largest of the three levels.
            float pair = Math.Min(levelB, levelC);
            float low = Math.Min(pair, levelA);

            pair = Math.Max(levelB, levelC);
            float high = Math.Max(pair, levelA);

            // find diff for advanced adjust
            float spread = (float)(((double)high - (double)low) / 255d + 1d);

            // find middle
            if (levelA > low && levelA < high)
            {
                // spread above is 1 + (high − low)/255, so levels 60 and 180 give about 1.47.
                // middle becomes the level strictly between low and high; if two levels are equal
                // none qualifies and middle stays 0.
                middle = levelA;
            }

            if (levelB > low && levelB < high)
            {
                middle = levelB;
            }

            if (levelC > low && levelC < high)
            {
                middle = levelC;
            }

            // Same form for the gap from middle to high; with middle 0 it is 1 + high/255.
            float upperSpread = (float)(((double)high - (double)middle) / 255d + 1d);

            if (!advanced)
            {
                // simple adjust
                settings[13] = 100;
                // Base is 100, or 180 for source 1, and is stored in settings[13].
                if (source == 1)
                {
                    settings[13] = 180;
                }

                // The lowest level gets the base, the others base × lowest/level, truncated:
                // levels A 60, B 90, C 120 with base 100 give settings[0] 100, settings[1] 66,
                // settings[2] 50. On ties the later test wins, so B's branch overrides C's, which
                // overrides A's.
                if (low == levelA)
                {
                    settings[0] = settings[13];
                    settings[1] = (int)((float)settings[13] * ((double)levelA / (double)levelB));
                    settings[2] = (int)((float)settings[13] * ((double)levelA / (double)levelC));
                }

                if (low == levelC)
                {
                    settings[2] = settings[13];
                    settings[0] = (int)((float)settings[13] * ((double)levelC / (double)levelA));
                    settings[1] = (int)((float)settings[13] * ((double)levelC / (double)levelB));
                }

                if (low == levelB)
                {
                    settings[1] = settings[13];
                    settings[0] = (int)((float)settings[13] * ((double)levelB / (double)levelA));
                    settings[2] = (int)((float)settings[13] * ((double)levelB / (double)levelC));
                }

                // These constants are added into settings[6] and settings[10]; a non-zero
                // settings[12] raises them from 100 to 128 and 138.
                int clipFirst = 100;
                int clipSecond = 100;
                if (settings[12] != 0)
                {
                    clipFirst = 128;
                    clipSecond = 138;
                }

                // settings[3] and settings[4] both get −100/spread truncated toward zero, and
                // settings[5] their absolute sum plus 100; with spread ≈ 1.47 that is about −68
                // each and about 236.
                settings[4] = (int)(-(100d / spread));
                settings[3] = settings[4];
                settings[5] = Math.Abs(settings[4] + settings[3]) + 100;

                // settings[7] and settings[8] take −150/upperSpread when A is the middle level and
                // −150/spread otherwise; settings[6] is their absolute sum plus clipFirst.
                // settings[9] to settings[11] repeat this for B with clipSecond.
                if (levelA == middle)
                {
                    settings[8] = (int)(-(150d / upperSpread));
                    settings[7] = settings[8];
                }
                else
                {
                    settings[8] = (int)(-(150d / spread));
                    settings[7] = settings[8];
                }

                settings[6] = Math.Abs(settings[8] + settings[7]) + clipFirst;

                if (levelB == middle)
                {
                    settings[11] = (int)(-(150d / upperSpread));
                    settings[9] = settings[11];
                }
                else
                {
                    settings[11] = (int)(-(150d / spread));
                    settings[9] = settings[11];
                }

                settings[10] = Math.Abs(settings[11] + settings[9]) + clipSecond;

                // Source 4 replaces the three ratio settings with fixed values and returns before
                // the advanced block.
                if (source == 4)
                {
                    settings[0] = 100;
                    settings[1] = 72;
                    settings[2] = 70;
                    return;
                }
            }

            // advanced auto-adjust
            if (source == 1 || source == 2 || source == 3)
            {
                // Runs only for sources 1–3 with the advanced flag set, in which case the simple
                // branch was skipped, so settings[0]–settings[11] all come from here.
                if (advanced)
                {
                    settings[5] = 205;
                    // Truncated toward zero: 205·0.146 ≈ 29.93 gives −29 and 205·0.195 ≈ 39.98
                    // gives −39; for source 3, 205·0.048 ≈ 9.84 and 205·0.122 ≈ 25.01 give −9 and
                    // −25.
                    settings[3] = (int)(-settings[5] * 0.146);
                    settings[4] = (int)(-settings[5] * 0.195);

                    if (source == 3)
                    {
                        settings[3] = (int)(-settings[5] * 0.048);
                        settings[4] = (int)(-settings[5] * 0.122);
                    }

                    // settings[6] = 90 gives settings[7] = −24 (24.93 truncated) and settings[8] =
                    // −124; settings[10] = 200 gives settings[9] = −70 and settings[11] = −120.
                    settings[6] = 90;
                    settings[7] = (int)(-settings[6] * 0.277);
                    settings[8] = (int)(-settings[6] * 1.388);
                    settings[10] = 200;
                    settings[9] = (int)(-settings[10] * 0.35);
                    settings[11] = (int)(-settings[10] * 0.6);

                    // calc total color with current normalized color settings
                    float totalFirst = (float)((double)(float)settings[8] * (double)levelC + (double)(float)settings[7] * (double)levelB + (double)(float)settings[6] * (double)levelA);
                    // totalFirst and totalSecond weight the three levels by these fixed settings;
                    // only source 3 uses them.
                    float totalSecond = (float)((double)(float)settings[11] * (double)levelC + (double)(float)settings[10] * (double)levelB + (double)(float)settings[9] * (double)levelA);
                    if (source == 1 || source == 2)
                    {
                        // Sources 1 and 2 scale level ratios by constants: levels A 60, B 90, C
                        // 120 give settings[0] = 31, settings[1] = 48 and settings[2] = 65.
                        settings[0] = (int)((double)levelA / (double)levelC * 63d);
                        settings[1] = (int)((double)levelB / (double)levelC * 65d);
                        settings[2] = (int)((double)levelA / (double)levelB * 98d);
                    }

                    if (source == 3)
                    {
                        // Source 3 fixes settings[0] at 110 and sets the other two from the ratio
                        // of the weighted totals and its inverse.
                        settings[0] = 110;
                        settings[1] = (int)((double)totalSecond / (double)totalFirst * 90d);
                        settings[2] = (int)((double)totalFirst / (double)totalSecond * 125d);
                    }

                    // Each value is cut to three quarters, then settings[1] and settings[2] are
                    // raised by 1.28 and 1.38, truncating after every step; 48 becomes 36 and then
                    // 46.
                    if (settings[12] != 0)
                    {
                        settings[0] = (int)(settings[0] * 0.75);
                        settings[1] = (int)(settings[1] * 0.75);
                        settings[2] = (int)(settings[2] * 0.75);
                        settings[1] = (int)(settings[1] * 1.28);
                        settings[2] = (int)(settings[2] * 1.38);
                    }
                }
            }
        }
        // END MAKE CPF



        // format image volume for histogram
        public int Format_Volume(string t, int @as)
        {
            // Passes both arguments straight to Format32.format_volume and returns its result
            // unchanged; no bitmap is involved.
            return Format32.format_volume(t, @as);
        }
        // END format image volume for histogram

        // get max/min values
        public unsafe void Get_MaxMin(string fileName, int* maximum, int* minimum)
        {
            // Reads a file of 16-bit words, checks a five-word header against the file's size,
            // scans the sample words for the smallest and largest value, and writes them through
            // the two pointers. On a short file or a mismatched header it returns without writing
            // either pointer, so callers set them beforehand.
            ushort* words = null;
            byte* bytes = null;

            FileStream stream = new FileInfo(fileName).OpenRead();
            // An odd trailing byte is not counted; BinaryReader reads each word little-endian.
            long wordCount = stream.Length / 2L;
            uint count = (uint)wordCount;
            uint size;
            if (count <= int.MaxValue)
            {
                // Byte size of the word buffer, capped at uint.MaxValue once the doubled count
                // would not fit.
                size = count << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            // Memory from Module1.@new; every return path below releases it with Module1.delete.
            ushort* buffer = (ushort*)Module1.@new(size);
            BinaryReader reader = new BinaryReader(stream);
            stream.Seek(0L, SeekOrigin.Begin);

            for (int i = 0; i < wordCount; i++)
            {
                buffer[i] = reader.ReadUInt16();
            }

            // Closing the reader also closes the file stream it wraps.
            reader.Close();

            // the header occupies the first five words
            if (wordCount < 5L)
            {
                // Fewer than five words cannot hold the header, so the method returns after
                // releasing the buffer.
                Module1.delete(buffer);
                return;
            }

            // The low byte of word 2 carries two fields: its low four bits are the sample depth
            // and its high four bits the count of extra header words. 0x2C gives depth 12 and 2
            // extra words, so samples start at word 7.
            byte header = (byte)buffer[2];
            short depth = (byte)(header & 15);
            short headerWords = (short)(header >> 4);
            // Words 0 and 1 form a 32-bit word count, low word first: 0x0010 and 0x0001 give
            // 0x00010010.
            uint fileWords = (uint)buffer[1] << 16 | buffer[0];
            long dataEnd = (uint)((int)(fileWords << 1) - headerWords);
            // min starts at 5000, above any 12-bit sample, and max at 0; when no sample is read,
            // these are the values written out, as for any depth other than 8, 10 or 12.
            int min = 5000;
            int max = 0;

            // The word count that depths above 8 must declare: header words plus the product of
            // words 3 and 4 plus 5.
            uint expected = (uint)headerWords + (uint)buffer[4] * (uint)buffer[3] + 5u;
            long capacity = 0L;

            if (depth == 8)
            {
                // Depth 8 checks a different relation, 2·fileWords − headerWords = expected + 5.
                if (dataEnd != (long)(ulong)(expected + 5u))
                {
                    Module1.delete(buffer);
                    return;
                }

                // capacity counts bytes for depth 8 and words for the deeper formats, matching the
                // output pointer it bounds.
                capacity = (uint)buffer[4] * (uint)buffer[3];
                bytes = (byte*)Module1.@new((uint)buffer[4] * (uint)buffer[3]);
            }
            else if (depth > 8)
            {
                if (fileWords != expected)
                {
                    Module1.delete(buffer);
                    return;
                }

                uint pixels = (uint)buffer[4] * (uint)buffer[3];
                uint pixelSize;
                if (pixels <= int.MaxValue)
                {
                    pixelSize = pixels << 1;
                }
                else
                {
                    pixelSize = uint.MaxValue;
                }
                capacity = pixelSize / 2u;
                words = (ushort*)Module1.@new(pixelSize);
            }

            // Samples begin right after the five fixed words and the extra header words.
            int index = headerWords + 5;

            // 8 bit load data
            if (depth == 8)
            {
                // Reading stops at the declared length or the words actually read, whichever is
                // smaller, or earlier once the output buffer is full.
                long end = Math.Min(fileWords, wordCount);
                byte* output = bytes;
                while (index < end && (output - bytes) + 2L <= capacity)
                {
                    // Each word holds two 8-bit samples: its low byte, then byte 2·index + 1 of
                    // the buffer, which is the high byte on a little-endian machine; both take
                    // part in min and max.
                    byte lowByte = (byte)buffer[index];
                    *output = lowByte;
                    if (lowByte < min)
                    {
                        min = lowByte;
                    }
                    if (lowByte > max)
                    {
                        max = lowByte;
                    }

                    output++;
                    byte highByte = ((byte*)buffer)[index * 2 + 1];
                    *output = highByte;
                    if (highByte < min)
                    {
                        min = highByte;
                    }
                    if (highByte > max)
                    {
                        max = highByte;
                    }

                    output++;
                    index = index + 1;
                }
            }
            // 10 bit load data
            else if (depth == 10)
            {
                // 10-bit and 12-bit samples are whole words, compared as they are; the two loops
                // are otherwise the same.
                long end = Math.Min(fileWords, wordCount);
                ushort* output = words;
                while (index < end && (output - words) < capacity)
                {
                    ushort value = buffer[index];
                    *output = value;
                    if (value < min)
                    {
                        min = value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }

                    output++;
                    index = index + 1;
                }
            }
            // 12 bit load data
            else if (depth == 12)
            {
                long end = Math.Min(fileWords, wordCount);
                ushort* output = words;
                while (index < end && (output - words) < capacity)
                {
                    ushort value = buffer[index];
                    *output = value;
                    if (value < min)
                    {
                        min = value;
                    }

                    if (value > max)
                    {
                        max = value;
                    }

                    output++;
                    index = index + 1;
                }
            }

            *minimum = min;
            *maximum = max;
            // Releases the sample buffer allocated for the depth: words for depths above 8, bytes
            // for depth 8.
            if (depth > 8)
            {
                Module1.delete(words);
            }

            if (depth == 8)
            {
                Module1.delete(bytes);
            }

            Module1.delete(buffer);
        }

        // get capture time: the seconds (since 1970) at which the camera wrote the image file, so
        // that the images of one set, shot together, lie within a second or two of each other
        public int GetTicks(string fileName)
        {
            // Subtracting DateTime values ignores their Kind, so the epoch built here acts as a
            // UTC reference for the UTC write time; the int cast drops the fraction of a second
            // toward zero.
            return (int)(File.GetLastWriteTimeUtc(fileName) - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        // END get capture time


        #endregion Image Processing Methods

    }
}
