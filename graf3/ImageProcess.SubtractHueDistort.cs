/*
 * Edits a System.Drawing bitmap in place with three pixel operations, each of which locks the
 * bitmap bits, walks the raw bytes with a pointer and unlocks them at the end. subtract lowers t's
 * channels by the matching pixels of a second bitmap. hue_sat_val multiplies channels by the RGB
 * factors of a given hue, saturation and value, and can fade the result by pixel position. distort
 * first copies the channels into arrays, then resamples each pixel from a radially displaced point
 * with bilinear interpolation. Each method changes only pixels inside area (and inside touch when
 * touch is non-null), and only the channels whose flag is set; bytes 0-2 are treated as blue,
 * green and red, and any fourth byte is left unchanged.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using System.Drawing;

namespace graf3
{
    public partial class ImageProcess
    {

        /// <summary>
        /// Subtracts the matching pixel of three from t, per enabled channel, inside area and, when
        /// touch is set, only where touch covers the pixel. Both bitmaps are locked in the format
        /// chosen for t, so three is read as if laid out like t.
        /// </summary>
        public unsafe void subtract(Bitmap t, Bitmap three, Rectangle area, Region touch, [MarshalAs(UnmanagedType.U1)] bool red, [MarshalAs(UnmanagedType.U1)] bool green, [MarshalAs(UnmanagedType.U1)] bool blue)
        {

            // bytesPerPixel stays 0 only if no format test below matches, but format is only ever
            // one of 24bppRgb or 32bppArgb.
            int bytesPerPixel =0;
            int colorChannel;
            BitmapData dstData = null;
            BitmapData threeData = null;
            byte* ptr ;
            byte* ptr2 ;
            uint row;


            // Any pixel format other than 24bpp is locked as 32bppArgb, so the loops below only
            // need to handle a 3-byte or a 4-byte pixel.
            PixelFormat format = (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;

            Rectangle t_area = new Rectangle(0, 0,  t.Width, t.Height);
            // The whole bitmap is locked, not just area, so Scan0 is pixel (0,0) and the area
            // offset is added by hand below.
            dstData = t.LockBits(t_area, ImageLockMode.ReadWrite, format);
            
            
            Rectangle three_area = new Rectangle(0, 0, three.Width, three.Height);
            // three is locked over its own full size but in t's format, so its pixels line up byte
            // for byte with t's, though its Stride can differ.
            threeData = three.LockBits(three_area, ImageLockMode.ReadWrite, format);
            

            // format is 24bpp for a 24bpp t and 32bppArgb for any other, so bytes 0-2 of every pixel
            // are blue, green and red (libgdiplus refuses an indexed bitmap in the lock above).
            if (format == PixelFormat.Format8bppIndexed) bytesPerPixel = 1;
            if (format == PixelFormat.Format24bppRgb) bytesPerPixel = 3;
            if (format == PixelFormat.Format32bppArgb) bytesPerPixel = 4;


                //
                // Gets a pointer to the first pixel of the area.
                //
                ptr = (byte*)dstData.Scan0 + dstData.Stride * area.Y + area.X * bytesPerPixel;
                // ptr2 uses the same area.X and area.Y offsets as ptr, so three must be at least
                // as large as area's right and bottom edges or the reads go past its locked bits.
                ptr2 = (byte*)threeData.Scan0 + threeData.Stride * area.Y + area.X * bytesPerPixel; 
                

                //
                // Loops rows.
                //
                for (row = 0; row < area.Height; row++)
                {
                  // Loops column.
                    
                    for (uint column = 0; column < area.Width; column++)
                    {
                        // IsVisible is tested at image coordinates (area offset plus column and
                        // row), so touch is given in t's coordinates, not area-relative ones.
                        if (touch != null && touch.IsVisible(column + area.Left, row + area.Top))
                        {

                            if (red)
                            {
                                colorChannel = *(ptr + 2);
                                // The difference is taken in int, so it can go negative before
                                // being clamped; for example red 200 minus 230 gives -30, which is
                                // stored as 0.
                                colorChannel = colorChannel - *(ptr2 + 2);
                                if (colorChannel > 255)
                                    colorChannel = 255;
                                if (colorChannel < 0)
                                    colorChannel = 0;
                                *(ptr + 2) = (byte)colorChannel;
                            }

                            if (green)
                            {
                                colorChannel = *(ptr + 1);
                                colorChannel = colorChannel - *(ptr2 + 1);
                                if (colorChannel > 255)
                                    colorChannel = 255;
                                if (colorChannel < 0)
                                    colorChannel = 0;
                                *(ptr + 1) = (byte)colorChannel;
                            }

                            if (blue)
                            {
                                colorChannel = *(ptr + 0);
                                colorChannel = colorChannel - *(ptr2 + 0);
                                if (colorChannel > 255)
                                    colorChannel = 255;
                                if (colorChannel < 0)
                                    colorChannel = 0;
                                *(ptr + 0) = (byte)colorChannel;
                            }
                        }
                        // With no touch region, every pixel of area is processed; the two branches
                        // repeat the same channel code and differ only in this test.
                        if (touch == null)
                        {
                            if (red)
                            {
                                colorChannel = *(ptr + 2);
                                colorChannel = colorChannel - *(ptr2 + 2);
                                if (colorChannel > 255)
                                    colorChannel = 255;
                                if (colorChannel < 0)
                                    colorChannel = 0;
                                *(ptr + 2) = (byte)colorChannel;
                            }

                            if (green)
                            {
                                colorChannel = *(ptr + 1);
                                colorChannel = colorChannel - *(ptr2 + 1);
                                if (colorChannel > 255)
                                    colorChannel = 255;
                                if (colorChannel < 0)
                                    colorChannel = 0;
                                *(ptr + 1) = (byte)colorChannel;
                            }

                            if (blue)
                            {
                                colorChannel = *(ptr + 0);
                                colorChannel = colorChannel - *(ptr2 + 0);
                                if (colorChannel > 255)
                                    colorChannel = 255;
                                if (colorChannel < 0)
                                    colorChannel = 0;
                                *(ptr + 0) = (byte)colorChannel;
                            }
                        }
                        // move on to the next pixel in the row 
                        ptr = ptr + bytesPerPixel;
                        // Both pointers step together, so ptr2 always points to the same x and y
                        // in three as ptr does in t.
                        ptr2 = ptr2 + bytesPerPixel;
                    }

                    // After a row, each pointer skips the bytes between area's right edge and the
                    // next row's start at area.X, each using its own bitmap's Stride.
                    ptr = ptr + (dstData.Stride - area.Width * bytesPerPixel);
                    ptr2 = ptr2 + (threeData.Stride - area.Width * bytesPerPixel);
                    
                }

                // Both bitmaps are unlocked only on this path; the changes made through ptr are
                // written back to t here.
                t.UnlockBits(dstData);
                three.UnlockBits(threeData);
                return;
            
        }




        /// <summary>
        /// Multiplies each enabled channel by the RGB value that hue (degrees), saturation and
        /// value map to under the standard HSV-to-RGB formula, then blends the result with the old
        /// byte by a weight that is 1 unless distance is set.
        /// </summary>
        public unsafe void hue_sat_val(Bitmap t, Rectangle area, Region touch, float hue, float saturation , float value, [MarshalAs(UnmanagedType.U1)] bool red, [MarshalAs(UnmanagedType.U1)] bool green, [MarshalAs(UnmanagedType.U1)] bool blue, [MarshalAs(UnmanagedType.U1)] bool distance)
        {
            int bytesPerPixel = 0;

            BitmapData dstData = null;

            // As in subtract, only 24bpp is kept; other formats are locked as 32bppArgb, so the
            // pointer arithmetic uses 3 or 4 bytes per pixel.
            PixelFormat format = (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            
            Rectangle t_area = new Rectangle(0, 0, t.Width, t.Height);
            dstData = t.LockBits(t_area, ImageLockMode.ReadWrite, format);


            if (format == PixelFormat.Format8bppIndexed) bytesPerPixel = 1;
            if (format == PixelFormat.Format24bppRgb) bytesPerPixel = 3;
            if (format == PixelFormat.Format32bppArgb) bytesPerPixel = 4;

            // ptr starts at area's top-left pixel inside the fully locked bitmap.
            byte* ptr = (byte*)dstData.Scan0 + dstData.Stride * area.Y + area.X * bytesPerPixel;
            
            float colorch;
            float f = 0;
            float bcolorch;
            float gcolorch;
            float rcolorch;

            // hi picks the 60-degree sector i of the hue wheel and f is the position within it;
            // for hue 90 this gives hi 1.5, i 1, f 0.5.
            float hi = hue / 60;
            int i = (int)System.Math.Floor(hi);

            f = hi - i;
            // gcolorch is v(1-s), bcolorch v(1-s·f) and rcolorch v(1-s(1-f)); with hue 90,
            // saturation 0.5 and value 1 they are 0.5, 0.75 and 0.75.
            gcolorch = value * (1 - saturation);
            bcolorch = value * (1 - saturation * f);
            rcolorch = value * (1 - saturation * (1 - f));
            // correction is the blend weight for the new value: 1 replaces the byte, 0 leaves it
            // as it was.
            double correction= 1;
            for (uint row = 0; row < area.Height; row++)
            {
                //
                // Loops column.
                // 

                for (uint column = 0; column < area.Width; column++)
                {
                   // The weight is reset for every pixel, so without distance each pixel is fully
                   // replaced.
                   correction = 1;
                    
                        // With distance set, the weight depends on the row and column inside area,
                        // and the three tests below choose exactly one formula from area.Top and
                        // area.Width.
                        if (distance == true)
                        {

                            // An area starting within 3 pixels of the top fades linearly from 1 on
                            // its first row toward 0 on its last; at row 50 of a 100-row area the
                            // weight is 0.5.
                            if (area.Top < 3)
                                correction = 1 - (float)row / (float)area.Height;

                            // An area at least as wide as the bitmap minus 3 gets a vertical sine
                            // weight, 0 on the first row and 1 in the middle; row 25 of 100 gives
                            // about 0.707.
                            if (area.Top >= 3 && area.Width >= t.Width - 3)
                                correction = System.Math.Sin(3.14159 * (float)row / (float)area.Height);

                            // A narrower area gets the product of a vertical and a horizontal
                            // sine, so the effect peaks at its centre and falls to 0 on its first
                            // row and first column.
                            if (area.Top >= 3 && area.Width < t.Width - 3)
                                correction = System.Math.Sin(3.14159 * (float)row / (float)area.Height) * System.Math.Sin(3.14159 * (float)column / (float)area.Width);

                        }

                    // The region test uses image coordinates, like subtract.
                    if (touch != null && touch.IsVisible(column + area.Left, row + area.Top))
                    {
                        if (red)
                        {


                            colorch = *(ptr + 2);
                            // The switch takes the red share of the HSV colour in sector i: value,
                            // bcolorch, gcolorch, gcolorch, rcolorch, value for sectors 0 to 5.
                            // With the sector 1 example above, red 200 becomes 150. A hue outside
                            // 0 to 360 gives an i that no case matches, so the channel keeps its
                            // own value.
                            switch (i)
                            {
                                case 0:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 1:
                                    colorch = (float)(colorch * bcolorch);
                                    break;
                                case 2:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 3:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 4:
                                    colorch = (float)(colorch * rcolorch);
                                    break;
                                case 5:
                                    colorch = (float)(colorch * value);
                                    break;
                            }
                            // A value above 1 can push the product past 255, so the channel is
                            // capped before the blend.
                            if (colorch > 255) colorch = 255;
                            if (colorch < 0) colorch = 0;
                            *(ptr + 2) = (byte)((uint)((float)*(ptr + 2) * (1.0 - correction) + colorch * correction) & 255);

                        }

                        //
                        // GREENS
                        // 

                        if (green)
                        {

                            // The green share per sector is rcolorch, value, value, bcolorch,
                            // gcolorch, gcolorch; in the sector 1 example green is multiplied by
                            // 1.
                            colorch = *(ptr + 1);
                            switch (i)
                            {
                                case 0:
                                    colorch = (float)(colorch * rcolorch);
                                    break;
                                case 1:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 2:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 3:
                                    colorch = (float)(colorch * bcolorch);
                                    break;
                                case 4:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 5:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                            }
                            if (colorch > 255) colorch = 255;
                            if (colorch < 0) colorch = 0;
                            *(ptr + 1) = (byte)((uint)((float)*(ptr + 1) * (1.0 - correction) + colorch * correction) & 255);

                        }
                        //
                        // BLUES
                        // 

                        if (blue)
                        {

                            // The blue share per sector is gcolorch, gcolorch, rcolorch, value,
                            // value, bcolorch; in the sector 1 example blue 80 becomes 40.
                            colorch = *ptr;
                            switch (i)
                            {
                                case 0:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 1:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 2:
                                    colorch = (float)(colorch * rcolorch);
                                    break;
                                case 3:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 4:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 5:
                                    colorch = (float)(colorch * bcolorch);
                                    break;
                            }
                            if (colorch > 255) colorch = 255;
                            if (colorch < 0) colorch = 0;
                            *(ptr) = (byte)((uint)((float)*ptr * (1.0 - correction) + colorch * correction) & 255);

                        }
                    }

                    // With no region, every pixel of area takes the same channel steps as above.
                    if (touch == null)
                    {
                        if (red)
                        {


                            colorch = *(ptr + 2);
                            switch (i)
                            {
                                case 0:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 1:
                                    colorch = (float)(colorch * bcolorch);
                                    break;
                                case 2:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 3:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 4:
                                    colorch = (float)(colorch * rcolorch);
                                    break;
                                case 5:
                                    colorch = (float)(colorch * value);
                                    break;
                            }
                            if (colorch > 255) colorch = 255;
                            if (colorch < 0) colorch = 0;
                            *(ptr + 2) = (byte)((uint)((float)*(ptr + 2) * (1.0 - correction) + colorch * correction) & 255);

                        }
                        //
                        // GREENS
                        // 

                        if (green)
                        {

                            colorch = *(ptr + 1);
                            switch (i)
                            {
                                case 0:
                                    colorch = (float)(colorch * rcolorch);
                                    break;
                                case 1:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 2:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 3:
                                    colorch = (float)(colorch * bcolorch);
                                    break;
                                case 4:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 5:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                            }
                            if (colorch > 255) colorch = 255;
                            if (colorch < 0) colorch = 0;
                            *(ptr + 1) = (byte)((uint)((float)*(ptr + 1) * (1.0 - correction) + colorch * correction) & 255);

                        }
                        //
                        // BLUES
                        // 

                        if (blue)
                        {

                            colorch = *ptr;
                            switch (i)
                            {
                                case 0:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 1:
                                    colorch = (float)(colorch * gcolorch);
                                    break;
                                case 2:
                                    colorch = (float)(colorch * rcolorch);
                                    break;
                                case 3:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 4:
                                    colorch = (float)(colorch * value);
                                    break;
                                case 5:
                                    colorch = (float)(colorch * bcolorch);
                                    break;
                            }
                            if (colorch > 255) colorch = 255;
                            if (colorch < 0) colorch = 0;
                            *(ptr) = (byte)((uint)((float)*ptr * (1.0 - correction) + colorch * correction) & 255);

                        }
                    }
                    // Moves to the next pixel on every column, whether or not that pixel was
                    // changed.
                    ptr = ptr + bytesPerPixel;
                }

                // Skips the rest of the row and the part left of area.X to reach area's next row.
                ptr = ptr + (dstData.Stride - area.Width * bytesPerPixel);
            }

            

            // Unlocking writes the changed bytes back into t.
            t.UnlockBits(dstData);
            return;

        }
        /// <summary>
        /// Warps t radially around the point (m, n): each pixel inside area (and touch, if given)
        /// takes the bilinearly interpolated colour of a displaced source point, read from a copy
        /// of the bitmap taken before any pixel is written; k 100 gives no displacement.
        /// </summary>
        public unsafe void distort(Bitmap t, Rectangle area, Region touch, float k, float m, float n, [MarshalAs(UnmanagedType.U1)] bool red, [MarshalAs(UnmanagedType.U1)] bool green, [MarshalAs(UnmanagedType.U1)] bool blue, [MarshalAs(UnmanagedType.U1)] bool makefast)
        {

            int bytesPerPixel = 0;
            
            PixelFormat format = (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            BitmapData dstData = null;
            
            double xfinal;
            double yfinal;

            // Per-channel copies indexed [x, y]; reading from them instead of from the bitmap
            // means pixels already written in this pass never feed the samples of later pixels.
            byte[,] blues ;
            byte[,] greens ;
            byte[,] reds ;
        
            reds = null;
            greens = null;
            blues = null;
            
            Rectangle t_area = new Rectangle(0, 0, t.Width, t.Height);
            // The full bitmap is locked because source points can fall anywhere in it, not only
            // inside area.
            dstData = t.LockBits(t_area, ImageLockMode.ReadWrite, format);
                        

            if (format == PixelFormat.Format8bppIndexed) bytesPerPixel = 1;
            if (format == PixelFormat.Format24bppRgb) bytesPerPixel = 3;
            if (format == PixelFormat.Format32bppArgb) bytesPerPixel = 4;

            // The copies are 5 larger in each direction, so the bilinear reads at xfinal + 1 and
            // yfinal + 1 stay in bounds even after xfinal is clamped to Width - 1.
            reds= new byte[t.Width + 5, t.Height+5];
            greens =  new byte[t.Width + 5, t.Height+5];
            blues = new byte[t.Width + 5, t.Height+5];

            // Copying starts at row 0 and column 0, so at k 100 every pixel reads its own value.
            byte* ptr = (byte*)dstData.Scan0;
                
            // The copy covers the whole bitmap row by row, skipping each row's padding at the
            // Stride step below.
            for (uint row = 0; row < t.Height; row++)
            {
                blues[0, row] = 0; greens[0, row] = 0;reds[0, row] = 0;

                for (uint column = 0; column < t.Width; column++)
                {
                    // Only bytes 0-2 are copied; the alpha byte of a 32bpp pixel is never read or
                    // written.
                    blues[column, row] = *ptr; greens[column, row] = *(ptr + 1);reds[column, row] = *(ptr + 2);
                    ptr = ptr + bytesPerPixel;
                }

                ptr = ptr + (dstData.Stride - t.Width * bytesPerPixel);
            }
            // r_max is the distance from the centre of the bitmap to a corner; for 200 by 100 it
            // is about 111.8, and it normalises each pixel's distance.
            double r_max = Math.Sqrt(Math.Pow(t.Width / 2.0, 2) + Math.Pow(t.Height / 2.0, 2));
            // The warp centre comes from m and n and need not be the bitmap centre, so dd can
            // exceed 1 for pixels far from it.
            double xcenter = m;
            double ycenter = n;

            // iterations is used only as the divisor of k minus 100, so makefast makes the same k
            // about 3.3 times stronger: k 130 gives step 0.3 normally and 1.0 with makefast.
            int iterations = 100;
            if (makefast == true)
                iterations = 30;

            // step is 0 at k 100, negative below it and positive above it.
            double step = (k - 100.0) / iterations;

            // The second pass walks the whole bitmap again from its first pixel and tests area per
            // pixel.
            ptr = (byte*)dstData.Scan0;

            for (uint row = 0; row < t.Height; row++)
            {
                for (uint column = 0; column < t.Width; column++)
                {
                    // area is tested at image coordinates, and pixels outside it keep their bytes.
                    if (area.Contains((int)column, (int)row))
                    {
                        double distance = Math.Sqrt(Math.Pow(Math.Abs((double)xcenter - column), 2) + Math.Pow(Math.Abs((double)ycenter - row), 2));
                        // Atan2 takes ycenter minus row, so the angle is measured with y pointing
                        // up.
                        double angle = Math.Atan2((double)ycenter - row,(double) column - xcenter);
                        double dd = distance / r_max;
                        // dr is the radial shift: distance·(-step·dd³) + step·dd⁵. For a 200 by
                        // 100 bitmap centred at (100,50), step 0.3 and pixel (150,50): distance
                        // 50, dd 0.447, dr about -1.34.
                        double dr = distance * (-((double)step) * (Math.Pow(dd, 3))) + (((double)step) * Math.Pow(dd, 5));
                        // With that example the angle is 0, so xfinal is 150 + 1.34 = 151.34 and
                        // yfinal stays 50; a negative dr samples farther from the centre.
                        xfinal = (double)column + (Math.Cos(angle) * (-dr));
                        yfinal = (double)row + (Math.Sin((double)angle) * (dr));

                        // Source coordinates are clamped to 0..Width-1 and 0..Height-1, so points
                        // mapped outside the image sample its edge.
                        if (xfinal >= t.Width - 1)
                            xfinal = (double)(t.Width - 1);
                        if (yfinal >= t.Height - 1)
                            yfinal = (double)(t.Height - 1);
                        if (xfinal <= 0)
                            xfinal = 0;
                        if (yfinal <= 0)
                            yfinal = 0;

                        // The fractional parts give the bilinear weights; in the example deltax is
                        // 0.34 and deltay is 0, so the sample is mostly column 151 and partly
                        // column 152.
                        double deltax = xfinal - (int)xfinal;
                        double one_minus_deltax = (double)1.0 - deltax;
                        double deltay = yfinal- (int)yfinal;
                        double one_minus_deltay = (double)1.0 - deltay;


                        // The no-region and region branches compute the same interpolation and
                        // differ only in which pixels pass.
                        if (touch == null)
                        {
                            if (blue == true)
                            {
                                *(ptr) = (byte) ((uint) ((int) ((uint) (one_minus_deltax * one_minus_deltay * blues[(int) (xfinal), (int) (yfinal)]) & 255) +
                                                        one_minus_deltax * deltay * blues[(int) (xfinal), (int) (yfinal + (double) 1.0)] + deltax * one_minus_deltay * blues[(int) (xfinal + (double) 1.0), (int) (yfinal)] + deltax * deltay * blues[(int) (xfinal + (double) 1.0), (int) (yfinal + (double) 1.0)]) & 255);
                            }
                            if (green == true)
                            {
                                *(ptr + 1) = (byte) ((uint) ((int) ((uint) (one_minus_deltax * one_minus_deltay * greens[(int) (xfinal), (int) (yfinal)]) & 255) +
                                                        one_minus_deltax * deltay * greens[(int) (xfinal), (int) (yfinal + (double) 1.0)] + deltax * one_minus_deltay * greens[(int) (xfinal + (double) 1.0), (int) (yfinal)] + deltax * deltay * greens[(int) (xfinal + (double) 1.0), (int) (yfinal + (double) 1.0)]) & 255);
                            }
                            if (red == true)
                            {
                                *(ptr + 2) = (byte) ((uint) ((int) ((uint) (one_minus_deltax * one_minus_deltay * reds[(int) (xfinal), (int) (yfinal)]) & 255) +
                                                        one_minus_deltax * deltay * reds[(int) (xfinal), (int) (yfinal + (double) 1.0)] + deltax * one_minus_deltay * reds[(int) (xfinal + (double) 1.0), (int) (yfinal)] + deltax * deltay * reds[(int) (xfinal + (double) 1.0), (int) (yfinal + (double) 1.0)]) & 255);
                            }
                        }

                        // touch is tested at the plain column and row, which here are already
                        // image coordinates because this loop covers the whole bitmap.
                        if (touch != null && touch.IsVisible((float)column,(float) row))
                        {
                            if (blue == true)
                            {
                                *(ptr) = (byte) ((uint) ((int) ((uint) (one_minus_deltax * one_minus_deltay * blues[(int) (xfinal), (int) (yfinal)]) & 255) +
                                                        one_minus_deltax * deltay * blues[(int) (xfinal), (int) (yfinal + (double) 1.0)] + deltax * one_minus_deltay * blues[(int) (xfinal + (double) 1.0), (int) (yfinal)] + deltax * deltay * blues[(int) (xfinal + (double) 1.0), (int) (yfinal + (double) 1.0)]) & 255);
                            }
                            if (green == true)
                            {
                                *(ptr + 1) = (byte) ((uint) ((int) ((uint) (one_minus_deltax * one_minus_deltay * greens[(int) (xfinal), (int) (yfinal)]) & 255) +
                                                        one_minus_deltax * deltay * greens[(int) (xfinal), (int) (yfinal + (double) 1.0)] + deltax * one_minus_deltay * greens[(int) (xfinal + (double) 1.0), (int) (yfinal)] + deltax * deltay * greens[(int) (xfinal + (double) 1.0), (int) (yfinal + (double) 1.0)]) & 255);
                            }
                            if (red == true)
                            {
                                *(ptr + 2) = (byte) ((uint) ((int) ((uint) (one_minus_deltax * one_minus_deltay * reds[(int) (xfinal), (int) (yfinal)]) & 255) +
                                                        one_minus_deltax * deltay * reds[(int) (xfinal), (int) (yfinal + (double) 1.0)] + deltax * one_minus_deltay * reds[(int) (xfinal + (double) 1.0), (int) (yfinal)] + deltax * deltay * reds[(int) (xfinal + (double) 1.0), (int) (yfinal + (double) 1.0)]) & 255);
                            }
                        }
                    }

                    // The pointer advances for every pixel, whether or not it is inside area.
                    ptr = ptr + bytesPerPixel;
                }

                // Adds the row padding so ptr lands on the first pixel of the next row.
                ptr = ptr + (dstData.Stride - t.Width * bytesPerPixel);
            }

            // Unlocking writes the warped bytes back into t.
            t.UnlockBits(dstData);

            // Dropping the three copies leaves them for the garbage collector; nothing else holds
            // them.
            reds = null;
            greens = null;
            blues = null;

        }

    }
    
}
