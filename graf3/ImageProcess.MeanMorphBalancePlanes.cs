/*
 * Five unsafe per-pixel operations on System.Drawing bitmaps: a 13-pixel mean blur, a 3x3 minimum
 * or maximum filter, an additive white balance, a channel copy between two bitmaps, and a weighted
 * grey conversion. Each method locks the whole bitmap for reading and writing, and points a raw
 * pointer at the top-left of the rectangle m by adding m.Y strides and m.X pixel sizes to Scan0.
 * It then walks m row by row, and after each row adds the rest of the stride so the pointer lands
 * on the same column of the next row. A non-null Region limits the touched pixels to points it
 * contains, tested in bitmap coordinates as x + m.Left, y + m.Top; a null Region means every pixel
 * of m. Pointers are not bounds-checked, so m must lie inside every bitmap it is applied to, and
 * the bitmaps are unlocked after the last pointer access.
 */
namespace graf3
{
	using System;
	using System.Linq;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Resources;

	public partial class ImageProcess
	{
		/// <summary>
		/// Replaces each selected channel of the inner pixels of m with the integer mean of a
		/// 13-pixel diamond around the pixel. The diamond is every offset with |dx| + |dy| at most
		/// 2. Pixels in the 2-pixel band along the edges of m, pixels outside s and unselected
		/// channels keep their values. The result depends only on the original pixels, because all
		/// reads come from copies taken before any write.
		/// </summary>
		public unsafe void mean(Bitmap t, Rectangle m, Region s,int o1, int o2, bool r, bool g, bool b, bool t2)
		{
            int psize;

            uint x, y;

            //temporary structures(три канала цвета)
            byte[,] tmpr = null;
            byte[,] tmpg = null;
            byte[,] tmpb = null;

            //locker for any processing
            BitmapData bmpDat = null;

            //pixel size for processing algorithm
            psize = 0;
            // The lock covers the whole bitmap rather than m, so m.X and m.Y can be turned into
            // byte offsets from Scan0 through Stride.
            Rectangle rect1 = new Rectangle(0, 0, t.Width, t.Height);

            //output(get pixels)=>input(filter one)=>filtering=>output(set pixels)

            //set pixel data
            // A 24bpp bitmap is locked as it is and any other as 32bppArgb, so bytes 0-2 of every
            // pixel are blue, green and red (libgdiplus refuses an indexed bitmap here).
            bmpDat = t.LockBits(rect1, System.Drawing.Imaging.ImageLockMode.ReadWrite, (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);


            // psize becomes the byte step from one pixel to the next in a row: 3 for 24bpp and 4
            // for 32bpp.
            if (bmpDat.PixelFormat == PixelFormat.Format8bppIndexed) psize = 1; //8bpp

            if (bmpDat.PixelFormat == PixelFormat.Format24bppRgb) psize = 3; //24rgb

            if (bmpDat.PixelFormat == PixelFormat.Format32bppArgb) psize = 4; //32rgba

            //map rgb
            tmpr = new byte[t.Width + 5, t.Height + 5];
            // The copies are indexed relative to m, starting at 0. Their size comes from the whole
            // bitmap plus 5, so x and y stay inside them only while m fits inside the bitmap.
            tmpg = new byte[t.Width + 5, t.Height + 5];
            tmpb = new byte[t.Width + 5, t.Height + 5];


            // Address of the top-left pixel of m: m.Y whole rows of Stride bytes, plus m.X pixels
            // of psize bytes.
            byte* scan0 = (byte*)bmpDat.Scan0 + bmpDat.Stride * m.Y + m.X * psize;       

            // The first pass only copies m into the three channel arrays. Without these copies, a
            // pixel already blurred would feed into the means of the pixels after it.
            for (y = 0; y < m.Height; y++)
            {
                for (x = 0; x < m.Width; x++)
                {
                    tmpb[x, y] = *scan0; //b
                    tmpg[x, y] = *(scan0 + 1);//g

                    tmpr[x, y] = *(scan0 + 2);//r

                    scan0 += psize;
                }
                // The inner loop moved m.Width * psize bytes, so adding the rest of the stride
                // puts the pointer on column m.X of the next row.
                scan0 += (bmpDat.Stride - m.Width * psize);
            }

            // The write pass starts two rows and two columns inside m, because the kernel reaches
            // two pixels each way. For a 10x10 rectangle, the centre 6x6 pixels change.
            scan0 = (byte*)bmpDat.Scan0
                + bmpDat.Stride * (m.Y+2)
                + (m.X+2) * psize;


            // Comparing the uint counter with the int bound widens both to long. When m is less
            // than 5 pixels wide or high, a loop never runs and nothing changes: for a height of 1
            // the bound is -1.
            for (y = 2; y < m.Height-2; y++)
            {
                for (x = 2; x < m.Width - 2; x++)
                {
                                       
                    // update pixel
                    // go inside the kernel

                    {
                        // The region test uses bitmap coordinates. With a region, a pixel outside
                        // it is skipped but still stepped over.
                        if (s != null 
                            && s.IsVisible(x + m.Left, y + m.Top)
                            )
                        {
                            // The sum of 13 bytes is at most 3315, and 3315 / 13 = 255, so the
                            // mean always fits a byte. In the default unchecked context the SByte
                            // cast keeps the low eight bits, so a mean of 200 is stored as byte
                            // 200. Example: 13 greens summing to 1306 give 100, since integer
                            // division truncates 100.46.
                            if (g)
                            {
                                //set blur for rgb
                                *(SByte*)(scan0 + 1) = (SByte)
                                    ((tmpg[x, y] +
                                                        tmpg[x, y - 2] +
                                                        tmpg[x - 1, y - 1] +
                                                        tmpg[x, y - 1] +
                                                        tmpg[x + 1, y - 1] +
                                                        tmpg[x - 2, y] +
                                                        tmpg[x - 1, y] +
                                                        tmpg[x + 1, y] +
                                                        tmpg[x + 2, y] +
                                                        tmpg[x - 1, y + 1] +
                                                        tmpg[x, y + 1] +
                                                        tmpg[x + 1, y + 1] +
                                                        tmpg[x, y + 2]) / 13);
                            }
                            // Same diamond on the red copy, written to byte 2.
                            if (r)
                            {

                                //set blur for rgb
                                *(SByte*)(scan0 + 2) = (SByte)
                                    ((tmpr[x, y] +
                                    tmpr[x, y - 2] +
                                    tmpr[x - 1, y - 1] +
                                    tmpr[x, y - 1] +
                                    tmpr[x + 1, y - 1] +
                                    tmpr[x - 2, y] +
                                    tmpr[x - 1, y] +
                                    tmpr[x + 1, y] +
                                    tmpr[x + 2, y] +
                                    tmpr[x - 1, y + 1] +
                                    tmpr[x, y + 1] +
                                    tmpr[x + 1, y + 1] +
                                    tmpr[x, y + 2]) / 13);
                            }
                            // Same diamond on the blue copy, written to byte 0.
                            if (b)
                            {
                                //set blur for rgb
                                *(SByte*)(scan0) = (SByte)
                                ((tmpb[x, y] +
                                                    tmpb[x, y - 2] +
                                                    tmpb[x - 1, y - 1] +
                                                    tmpb[x, y - 1] +
                                                    tmpb[x + 1, y - 1] +
                                                    tmpb[x - 2, y] +
                                                    tmpb[x - 1, y] +
                                                    tmpb[x + 1, y] +
                                                    tmpb[x + 2, y] +
                                                    tmpb[x - 1, y + 1] +
                                                    tmpb[x, y + 1] +
                                                    tmpb[x + 1, y + 1] +
                                                        tmpb[x, y + 2]) / 13);
                            }


                        }


                        //end of operation
                        {
                            // Without a region every inner pixel gets the same means. For any one
                            // pixel only one of the two branches can run, since one needs s
                            // non-null and the other s null.
                            if (s == null)
                            {
                                if (g)
                                {
                                    //set blur for rgb
                                    *(SByte*)(scan0 + 1) = (SByte)
                                        ((tmpg[x, y] +
                                                            tmpg[x, y - 2] +
                                                            tmpg[x - 1, y - 1] +
                                                            tmpg[x, y - 1] +
                                                            tmpg[x + 1, y - 1] +
                                                            tmpg[x - 2, y] +
                                                            tmpg[x - 1, y] +
                                                            tmpg[x + 1, y] +
                                                            tmpg[x + 2, y] +
                                                            tmpg[x - 1, y + 1] +
                                                            tmpg[x, y + 1] +
                                                            tmpg[x + 1, y + 1] +
                                                            tmpg[x, y + 2]) / 13);
                                }
                                if (r)
                                {

                                    //set blur for rgb
                                    *(SByte*)(scan0 + 2) = (SByte)
                                        ((tmpr[x, y] +
                                        tmpr[x, y - 2] +
                                        tmpr[x - 1, y - 1] +
                                        tmpr[x, y - 1] +
                                        tmpr[x + 1, y - 1] +
                                        tmpr[x - 2, y] +
                                        tmpr[x - 1, y] +
                                        tmpr[x + 1, y] +
                                        tmpr[x + 2, y] +
                                        tmpr[x - 1, y + 1] +
                                        tmpr[x, y + 1] +
                                        tmpr[x + 1, y + 1] +
                                        tmpr[x, y + 2]) / 13);
                                }
                                if (b)
                                {
                                    //set blur for rgb
                                    *(SByte*)(scan0) = (SByte)
                                    ((tmpb[x, y] +
                                                        tmpb[x, y - 2] +
                                                        tmpb[x - 1, y - 1] +
                                                        tmpb[x, y - 1] +
                                                        tmpb[x + 1, y - 1] +
                                                        tmpb[x - 2, y] +
                                                        tmpb[x - 1, y] +
                                                        tmpb[x + 1, y] +
                                                        tmpb[x + 2, y] +
                                                        tmpb[x - 1, y + 1] +
                                                        tmpb[x, y + 1] +
                                                        tmpb[x + 1, y + 1] +
                                                            tmpb[x, y + 2]) / 13);
                                }

                            }
                        }
                        //next pixel of image
                        scan0 += psize;
                    }
                }

                // Across one row the inner loop moved (m.Width - 4) * psize bytes. Adding Stride +
                // 4 * psize - m.Width * psize makes the total exactly one Stride, landing on
                // column m.X + 2 of the next row.
                scan0 += (bmpDat.Stride + (psize*4) - m.Width * psize);
            }

            // Unlocking commits the writes to the bitmap; no pointer into bmpDat may be used after
            // this.
            t.UnlockBits(bmpDat);

            //free
            tmpr = null;
            tmpg = null;
            tmpb = null;

            //end            
		}

		/// <summary>
        /// Morphology
		/// </summary>
		public unsafe void dilate_erode(Bitmap t, Rectangle m, Region s,int o1, int o2, bool r, bool g, bool b,bool t2)
		{
            // Replaces each selected channel of the inner pixels of m with the minimum (t2 false)
            // or the maximum (t2 true) of its 3x3 neighbourhood, centre included. Reads come from
            // copies taken before any write, so each output sees only original values. The 1-pixel
            // edge of m and pixels outside s are left unchanged.
            int psize;

            uint x, y;

            // Output bytes for the current pixel, written back to all three channel bytes
            // together.
            byte r1;
            byte g1; 
            byte b1;
         

            //temporary structures(три канала цвета)
            byte[,] tmpr = null;
            byte[,] tmpg = null;
            byte[,] tmpb = null;

            //locker for any processing
            BitmapData bmpDat = null;

            //pixel size for processing algorithm
            psize = 0;
            // The whole bitmap is locked, so offsets into m can be computed from Stride.
            Rectangle rect1 = new Rectangle(0, 0, t.Width, t.Height);

            //output(get pixels)=>input(filter one)=>filtering=>output(set pixels)

            //set pixel data
            bmpDat = t.LockBits(rect1, System.Drawing.Imaging.ImageLockMode.ReadWrite, (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);


            if (bmpDat.PixelFormat == PixelFormat.Format8bppIndexed) psize = 1; //8bpp

            if (bmpDat.PixelFormat == PixelFormat.Format24bppRgb) psize = 3; //24rgb

            if (bmpDat.PixelFormat == PixelFormat.Format32bppArgb) psize = 4; //32rgba

            //map rgb
            tmpr = new byte[t.Width+5, t.Height+5];
            // The copies are indexed relative to m and sized from the whole bitmap plus 5, so m
            // must fit inside the bitmap.
            tmpg = new byte[t.Width+5, t.Height+5];
            tmpb = new byte[t.Width+5, t.Height+5];
         

            // Address of the top-left pixel of m.
            byte* scan0 = (byte*)bmpDat.Scan0 + bmpDat.Stride * m.Y + m.X * psize;       

            // The first pass only copies m, so later minimums and maximums never see already
            // filtered pixels.
            for (y = 0; y < m.Height; y++)
            {


                for (x = 0; x < m.Width; x++)
                {
                    tmpb[x, y] = *scan0; //b
                    tmpg[x, y] = *(scan0 + 1);//g

                    tmpr[x, y] = *(scan0 + 2);//r

                    scan0 += psize;
                }
                // The rest of the stride takes the pointer to column m.X of the next row.
                scan0 += (bmpDat.Stride - m.Width * psize);
            }

            // The write pass starts one row and one column inside m, because the 3x3 kernel
            // reaches one pixel each way.
            scan0 = (byte*)bmpDat.Scan0
                + bmpDat.Stride * (m.Y+1)
                + (m.X+1) * psize;

          
            // Holds the chosen minimum or maximum before it is narrowed to a byte; it is reset for
            // each channel.
            double extreme=0;
            byte max, min;

            // When m is less than 3 pixels wide or high, the bound is at most 1 and no pixel
            // changes.
            for( y=1;y<m.Height-1;y++)
            {
                for( x=1;x<m.Width-1;x++)
                {
                    // update pixel
                    // go inside the kernel
                   
                    //try to find the low/hi according to kernel

                    r1 = tmpr[x, y];
                    // Each output starts as the original value, so a channel whose flag is false
                    // is written back unchanged.
                    g1 = tmpg[x, y];
                    b1 = tmpb[x, y];

                    //search min/max in kernel

                    if (g)
                    {
                        // min starts at 255 and max at 0, so the first neighbour compared replaces
                        // each of them. Example: greens 40, 90 and 200 in the window, with the
                        // rest in between, give min 40 and max 200.
                        min = 255;

                        //get min
                        if (tmpg[x - 1, y - 1] < min)
                        {
                            min = tmpg[x - 1, y - 1];
                        }
                        if (tmpg[x, y - 1] < min)
                        {
                            min = tmpg[x, y - 1];
                        }
                        if (tmpg[x + 1, y - 1] < min)
                        {
                            min = tmpg[x + 1, y - 1];
                        }
                        if (tmpg[x - 1, y] < min)
                        {
                            min = tmpg[x - 1, y];
                        }
                        if (tmpg[x, y] < min)
                        {
                            min = tmpg[x, y];
                        }
                        if (tmpg[x + 1, y] < min)
                        {
                            min = tmpg[x + 1, y];
                        }
                        if (tmpg[x - 1, y + 1] < min)
                        {
                            min = tmpg[x - 1, y + 1];
                        }
                        if (tmpg[x, y + 1] < min)
                        {
                            min = tmpg[x, y + 1];
                        }
                        if (tmpg[x + 1, y + 1] < min)
                        {
                            min = tmpg[x + 1, y + 1];
                        }


                        //get max
                        max = 0;


                        if (tmpg[x - 1, y - 1] > max)
                        {
                            max = tmpg[x - 1, y - 1];
                        }
                        if (tmpg[x, y - 1] > max)
                        {
                            max = tmpg[x, y - 1];
                        }
                        if (tmpg[x + 1, y - 1] > max)
                        {
                            max = tmpg[x + 1, y - 1];
                        }
                        if (tmpg[x - 1, y] > max)
                        {
                            max = tmpg[x - 1, y];
                        }
                        if (tmpg[x, y] > max)
                        {
                            max = tmpg[x, y];
                        }
                        if (tmpg[x + 1, y] > max)
                        {
                            max = tmpg[x + 1, y];
                        }
                        if (tmpg[x - 1, y + 1] > max)
                        {
                            max = tmpg[x - 1, y + 1];
                        }
                        if (tmpg[x, y + 1] > max)
                        {
                            max = tmpg[x, y + 1];
                        }
                        if (tmpg[x + 1, y + 1] > max)
                        {
                            max = tmpg[x + 1, y + 1];
                        }


                        // With t2 false the minimum spreads low values, which grows darker areas;
                        // with t2 true the maximum spreads high values.
                        if (!t2)
                        {
                            extreme = min;
                        }

                        if (t2)
                        {
                            extreme = max;
                        }


                        g1 = (byte)extreme;
                    }

                    // Same 3x3 search on the red copy.
                    if (r)
                    {
                        min = 255;

                        //get min
                        if (tmpr[x - 1, y - 1] < min)
                        {
                            min = tmpr[x - 1, y - 1];
                        }
                        if (tmpr[x, y - 1] < min)
                        {
                            min = tmpr[x, y - 1];
                        }
                        if (tmpr[x + 1, y - 1] < min)
                        {
                            min = tmpr[x + 1, y - 1];
                        }
                        if (tmpr[x - 1, y] < min)
                        {
                            min = tmpr[x - 1, y];
                        }
                        if (tmpr[x, y] < min)
                        {
                            min = tmpr[x, y];
                        }
                        if (tmpr[x + 1, y] < min)
                        {
                            min = tmpr[x + 1, y];
                        }
                        if (tmpr[x - 1, y + 1] < min)
                        {
                            min = tmpr[x - 1, y + 1];
                        }
                        if (tmpr[x, y + 1] < min)
                        {
                            min = tmpr[x, y + 1];
                        }
                        if (tmpr[x + 1, y + 1] < min)
                        {
                            min = tmpr[x + 1, y + 1];
                        }


                        //get max
                        max = 0;


                        if (tmpr[x - 1, y - 1] > max)
                        {
                            max = tmpr[x - 1, y - 1];
                        }
                        if (tmpr[x, y - 1] > max)
                        {
                            max = tmpr[x, y - 1];
                        }
                        if (tmpr[x + 1, y - 1] > max)
                        {
                            max = tmpr[x + 1, y - 1];
                        }
                        if (tmpr[x - 1, y] > max)
                        {
                            max = tmpr[x - 1, y];
                        }
                        if (tmpr[x, y] > max)
                        {
                            max = tmpr[x, y];
                        }
                        if (tmpr[x + 1, y] > max)
                        {
                            max = tmpr[x + 1, y];
                        }
                        if (tmpr[x - 1, y + 1] > max)
                        {
                            max = tmpr[x - 1, y + 1];
                        }
                        if (tmpr[x, y + 1] > max)
                        {
                            max = tmpr[x, y + 1];
                        }
                        if (tmpr[x + 1, y + 1] > max)
                        {
                            max = tmpr[x + 1, y + 1];
                        }


                        if (!t2)
                        {
                            extreme = min;
                        }

                        if (t2)
                        {
                            extreme = max;
                        }


                        r1 = (byte)extreme;

                    }

                    // Same 3x3 search on the blue copy.
                    if (b)
                    {
                        min = 255;

                        //get min
                        if (tmpb[x - 1, y - 1] < min)
                        {
                            min = tmpb[x - 1, y - 1];
                        }
                        if (tmpb[x, y - 1] < min)
                        {
                            min = tmpb[x, y - 1];
                        }
                        if (tmpb[x + 1, y - 1] < min)
                        {
                            min = tmpb[x + 1, y - 1];
                        }
                        if (tmpb[x - 1, y] < min)
                        {
                            min = tmpb[x - 1, y];
                        }
                        if (tmpb[x, y] < min)
                        {
                            min = tmpb[x, y];
                        }
                        if (tmpb[x + 1, y] < min)
                        {
                            min = tmpb[x + 1, y];
                        }
                        if (tmpb[x - 1, y + 1] < min)
                        {
                            min = tmpb[x - 1, y + 1];
                        }
                        if (tmpb[x, y + 1] < min)
                        {
                            min = tmpb[x, y + 1];
                        }
                        if (tmpb[x + 1, y + 1] < min)
                        {
                            min = tmpb[x + 1, y + 1];
                        }


                        //get max
                        max = 0;


                        if (tmpb[x - 1, y - 1] > max)
                        {
                            max = tmpb[x - 1, y - 1];
                        }
                        if (tmpb[x, y - 1] > max)
                        {
                            max = tmpb[x, y - 1];
                        }
                        if (tmpb[x + 1, y - 1] > max)
                        {
                            max = tmpb[x + 1, y - 1];
                        }
                        if (tmpb[x - 1, y] > max)
                        {
                            max = tmpb[x - 1, y];
                        }
                        if (tmpb[x, y] > max)
                        {
                            max = tmpb[x, y];
                        }
                        if (tmpb[x + 1, y] > max)
                        {
                            max = tmpb[x + 1, y];
                        }
                        if (tmpb[x - 1, y + 1] > max)
                        {
                            max = tmpb[x - 1, y + 1];
                        }
                        if (tmpb[x, y + 1] > max)
                        {
                            max = tmpb[x, y + 1];
                        }
                        if (tmpb[x + 1, y + 1] > max)
                        {
                            max = tmpb[x + 1, y + 1];
                        }


                        if (!t2)
                        {
                            extreme = min;
                        }

                        if (t2)
                        {
                            extreme = max;
                        }


                        b1 = (byte)extreme;
                    }

                    //the regional area
                  
                    if (s != null && s.IsVisible(x + m.Left , y + m.Top))
                    {

                        *(scan0) = b1;
                        *(scan0 + 1) = g1;
                        *(scan0 + 2) = r1;
                    }

                    // All three bytes are written together, but unselected channels carry their
                    // original values. With a region, only pixels inside it are written.
                    if (s == null)
                    {
                        *(scan0) = b1;
                        *(scan0 + 1) = g1;
                        *(scan0 + 2) = r1;
                    }
                    //end of operation
                    
                    //next pixel of image
                    scan0 += psize;
                }

                // The inner loop moved (m.Width - 2) * psize bytes, so this adds exactly one
                // Stride and lands on column m.X + 1 of the next row.
                scan0 += (bmpDat.Stride + (psize*2) - m.Width * psize);
            }

            // Commits the filtered pixels; no pointer use may follow.
            t.UnlockBits(bmpDat);

            //free
            tmpr = null;
            tmpg = null;
            tmpb = null;

            //end            
		}

		/// <summary>
		/// Measures the mean red, green, blue and grey over the pixels of m inside s (all of m when
		/// s is null). It then adds grey mean minus channel mean to that channel of every pixel in
		/// the whole bitmap, clamped to 0 to 255. Only the measurement uses m and s.
		/// </summary>
		public unsafe void whitebalance(Bitmap t, Rectangle m, Region s,int o1, int o2, bool r, bool g, bool b,bool t2)
		{
            int psize;
            
            // The sums are longs, since 255 times the pixel count of a photo passes an int.
            long r_sr=0, g_sr=0, b_sr=0, gray_sr=0, c_sr=0;
           
            BitmapData bmpDat = null;

            int x, y;
            int val;
            byte* scan0;

            // The byte step per pixel is set from the locked format, 3 for 24bpp or 4 for 32bpp.
            psize = 0;

            r_sr = 0;
            g_sr = 0;
            b_sr = 0;
            c_sr = 0;
            gray_sr = 0;

            // Offsets added to each channel in the second pass. They come from long divisions, so
            // they are whole numbers stored as doubles. Example: a region of uniform (r 150, g
            // 120, b 90) has grey (4800 + 7680 + 1080) / 108 = 125, so the offsets are r -25, g +5
            // and b +35.
            double bal_r = 0, bal_g = 0, bal_b = 0;   
            
            Rectangle tr = new Rectangle(0,0,t.Width,t.Height);

            // The whole bitmap is locked, because the second pass writes beyond m.
            bmpDat = t.LockBits(tr, System.Drawing.Imaging.ImageLockMode.ReadWrite, (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);

            if (bmpDat.PixelFormat == PixelFormat.Format8bppIndexed) psize = 1; //8bpp

            if (bmpDat.PixelFormat == PixelFormat.Format24bppRgb) psize = 3; //24rgb

            if (bmpDat.PixelFormat == PixelFormat.Format32bppArgb) psize = 4; //32rgba

            // Address of the top-left pixel of m, where measuring starts.
            scan0 = (byte*)bmpDat.Scan0 + bmpDat.Stride * m.Y + m.X * psize;



            //pass true on calculatng
            for (y = 0; y < m.Height; y++)
            {
                // The first pass only reads; no pixel changes until every average is known.
                for (x = 0; x < m.Width; x++)
                {
                    //if the region is overlaps - calc middle rgb
                    if (s != null
                        && s.IsVisible(
                        x + m.Left,
                        y + m.Top))
                    {
                        b_sr += *(scan0);
                        g_sr += *(scan0 + 1);
                        r_sr += *(scan0 + 2);

                        // Grey is weighted 32:64:12 for R:G:B. The weights sum to 108, so white
                        // maps to 255: (8160 + 16320 + 3060) / 108 = 255. Each pixel's grey value
                        // is truncated before it is added.
                        gray_sr += ((*(scan0 + 2) << 5) + (*(scan0 + 1) << 6) + (*(scan0) * 12)) / 108;


                        // c_sr counts the measured pixels and is the divisor for every average.
                        c_sr++;
                    }

                    // With no region, every pixel of m is measured.
                    if (s == null)
                    {
                        b_sr += *(scan0);
                        g_sr += *(scan0 + 1);
                        r_sr += *(scan0 + 2);

                        gray_sr += ((*(scan0 + 2) << 5) + (*(scan0 + 1) << 6) + (*(scan0) * 12)) / 108;
                        
                        c_sr++;
                    }
                    
                    scan0 += psize;
                }
                // Moves to column m.X of the next row.
                scan0 += (bmpDat.Stride - m.Width * psize);
            }

            //calculates average sum
            bal_r =(gray_sr / c_sr) - (r_sr / c_sr);
            // Each average is a truncating long division before the subtraction, so a red sum of
            // 1501 over 10 pixels counts as 150. If no pixel was measured, c_sr is 0 and the
            // division throws DivideByZeroException before any pixel is changed.
            bal_g =(gray_sr / c_sr) - (g_sr / c_sr);
            bal_b =(gray_sr / c_sr) - (b_sr / c_sr);


            //begin of rebalancing,
            //whole image
            m.X = 0;
            m.Y = 0;
            m.Width = t.Width;
            m.Height = t.Height;

            // m now spans the whole bitmap, so this pointer is Scan0 and the second pass adjusts
            // every pixel, inside or outside the measured area. Rectangle is a struct, so the
            // caller's rectangle keeps its value.
            scan0 = (byte*)bmpDat.Scan0 + bmpDat.Stride * m.Y + m.X * psize; //calculate result        
           
            for (y = 0; y < m.Height; y++)
            {
                for (x = 0; x < m.Width; x++)
                {
                    //get (b)
                    val = (int)(*(scan0) + bal_b);
                    // Clamping keeps the shifted value a valid byte. With offset -25, 240 becomes
                    // 215 and 20 becomes -5, then 0.
                    if (val > 255) val = 255;
                    if (val < 0) val = 0;
                    *(scan0) = (byte)val;

                    //get (g)
                    val = (int)(*(scan0 + 1) + bal_g);
                    if (val > 255) val = 255;
                    if (val < 0) val = 0;
                    *(scan0 + 1) = (byte)val;

                    //get (r)
                    val = (int)(*(scan0 + 2) + bal_r);
                    if (val > 255) val = 255;
                    if (val < 0) val = 0;
                    *(scan0 + 2) = (byte)val;

                    // Steps to the next pixel; the row end adds the rest of the stride.
                    scan0 += psize;

                }
                scan0 += (bmpDat.Stride - m.Width * psize);
            }

            // Commits the balanced pixels.
            t.UnlockBits(bmpDat);
		}


		/// <summary>
		/// Copies the chosen channel bytes of each pixel of m from the bitmap `to` into the bitmap
		/// `from`: the pointer into `from` is the one written. Only pixels inside s are copied when
		/// s is given. The same m selects pixels in both bitmaps, so it must fit inside each of
		/// them.
		/// </summary>
		public unsafe void buildplanes(Bitmap from, Bitmap to, Rectangle m, Region s,  bool r, bool g, bool b)
		{
            // The two bitmaps may be locked in different formats, 24bpp or 32bpp, so each keeps
            // its own byte step.
            int psize_from,psize_to;

            byte* scan01;
            byte* scan02;
            BitmapData bmpDat1, bmpDat2;


            uint x, y;

            psize_from = 0;
            psize_to = 0;

            // Each lock rectangle covers its whole bitmap, so m can be turned into offsets through
            // each bitmap's own Stride.
            Rectangle tr1 = new Rectangle(0,0,from.Width,from.Height);

            Rectangle tr2 = new Rectangle(0, 0, to.Width, to.Height);


            
            // Both bitmaps stay locked for the whole copy and are unlocked together at the end.
            bmpDat1 = from.LockBits(tr1, System.Drawing.Imaging.ImageLockMode.ReadWrite, (from.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            bmpDat2 = to.LockBits(tr2, System.Drawing.Imaging.ImageLockMode.ReadWrite, (to.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            
            
            if (bmpDat1.PixelFormat == PixelFormat.Format8bppIndexed) psize_from = 1; //8bpp

            if (bmpDat1.PixelFormat == PixelFormat.Format24bppRgb) psize_from = 3; //24rgb

            if (bmpDat1.PixelFormat == PixelFormat.Format32bppArgb) psize_from = 4; //32rgba


            if (bmpDat2.PixelFormat == PixelFormat.Format8bppIndexed) psize_to = 1; //8bpp

            if (bmpDat2.PixelFormat == PixelFormat.Format24bppRgb) psize_to = 3; //24rgb

            if (bmpDat2.PixelFormat == PixelFormat.Format32bppArgb) psize_to = 4; //32rgba



            // Both pointers start at the top-left of m, each computed from its own Stride and
            // pixel size.
            scan01 = (byte*)bmpDat1.Scan0 + bmpDat1.Stride * m.Y + m.X * psize_from;
            scan02 = (byte*)bmpDat2.Scan0 + bmpDat2.Stride * m.Y + m.X * psize_to; 


            for (y = 0; y < m.Height; y++)
            {
                // x and y count from the corner of m; the region test adds m.Left and m.Top to get
                // bitmap coordinates.
                for (x = 0; x < m.Width; x++)
                {
                    //uses regional map
                    if (s != null
                        && s.IsVisible(
                        x + m.Left,
                        y + m.Top))
                    {
                        // Bytes 0, 1 and 2 are blue, green and red in both locked formats, so each
                        // flag copies one plane.
                        if (b) *(scan01) = *(scan02);
                        if (g) *(scan01 + 1) = *(scan02 + 1);
                        if (r) *(scan01 + 2) = *(scan02 + 2);
                    }

                    // Without a region, every pixel of m gets the selected planes.
                    if (s == null)
                    {
                        if (b) *(scan01) = *(scan02);
                        if (g) *(scan01 + 1) = *(scan02 + 1);
                        if (r) *(scan01 + 2) = *(scan02 + 2);
                    }

                    // Each pointer steps by its own pixel size, so a 24bpp and a 32bpp bitmap stay
                    // aligned pixel for pixel.
                    scan01 += psize_from;
                    scan02 += psize_to;
                }

                // Each pointer adds the rest of its own stride, reaching column m.X of the next
                // row.
                scan01 += (bmpDat1.Stride - m.Width * psize_from);
                scan02 += (bmpDat2.Stride - m.Width * psize_to);
            }

            // Both locks are released after the last pointer access.
            from.UnlockBits(bmpDat1);
            to.UnlockBits(bmpDat2);
		}


		/// <summary>
		/// Writes the weighted grey value of each pixel of m in `to` into the first byte of the
		/// same pixel of `from`, limited to s when s is given. The grey weights are 32, 64 and 12
		/// for red, green and blue, divided by their sum of 108.
		/// </summary>
		public unsafe void color_to_gray(Bitmap from, Bitmap to, Rectangle m, Region s, bool r, bool g, bool b)
		{
            // The bitmaps can have different pixel sizes, so each keeps its own step.
            int psize1,psize2;

            byte* scan01;
            byte* scan02;
            BitmapData bmpDat1, bmpDat2;


            uint x, y;

            psize1 = 0;
            psize2 = 0;

            Rectangle tr1 = new Rectangle(0,0,from.Width,from.Height);

            Rectangle tr2 = new Rectangle(0, 0, to.Width, to.Height);


            
            // `from` keeps its own format when it is 24bpp or 8bpp indexed and is otherwise locked
            // as 32bppArgb. For an 8bpp indexed `from`, psize1 is 1 and the written byte is the
            // pixel's palette index.
            bmpDat1 = from.LockBits(tr1, System.Drawing.Imaging.ImageLockMode.ReadWrite, (from.PixelFormat == PixelFormat.Format24bppRgb || from.PixelFormat == PixelFormat.Format8bppIndexed) ? from.PixelFormat : PixelFormat.Format32bppArgb);
            bmpDat2 = to.LockBits(tr2, System.Drawing.Imaging.ImageLockMode.ReadWrite, (to.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            
            
            // psize1 is 1, 3 or 4 from the locked format of `from`.
            if (bmpDat1.PixelFormat == PixelFormat.Format8bppIndexed) psize1 = 1; //8bpp

            if (bmpDat1.PixelFormat == PixelFormat.Format24bppRgb) psize1 = 3; //24rgb

            if (bmpDat1.PixelFormat == PixelFormat.Format32bppArgb) psize1 = 4; //32rgba


            if (bmpDat2.PixelFormat == PixelFormat.Format8bppIndexed) psize2 = 1; //8bpp

            if (bmpDat2.PixelFormat == PixelFormat.Format24bppRgb) psize2 = 3; //24rgb

            if (bmpDat2.PixelFormat == PixelFormat.Format32bppArgb) psize2 = 4; //32rgba


            // Both pointers start at the top-left of m; m must fit inside both bitmaps.
            scan01 = (byte*)bmpDat1.Scan0 + bmpDat1.Stride * m.Y + m.X * psize1;
            scan02 = (byte*)bmpDat2.Scan0 + bmpDat2.Stride * m.Y + m.X * psize2; 


            for (y = 0; y < m.Height; y++)
            {
                // Only byte 0 of each `from` pixel is written: the blue byte for 24bpp or 32bpp,
                // or the whole pixel for 8bpp. Example: a pure red `to` pixel gives (255 << 5) /
                // 108 = 8160 / 108 = 75.
                for (x = 0; x < m.Width; x++)
                {
                    //uses regional map
                    if (s != null
                        && s.IsVisible(
                        x + m.Left,
                        y + m.Top))
                    {
                        * (scan01) = (byte)(((*(scan02 + 2) << 5) + (*(scan02 + 1) << 6) + (*(scan02) * 12)) / 108);

                    }
                    

                    // Without a region, every pixel of m is converted.
                    if (s == null)
                    {
                        *(scan01) = (byte)(((*(scan02 + 2) << 5) + (*(scan02 + 1) << 6) + (*(scan02) * 12)) / 108);

                    }
                    

                    // Each pointer steps by its own pixel size, so pixels stay paired across
                    // formats.
                    scan01 += psize1;
                    scan02 += psize2;
                }

                // Each pointer adds the rest of its own stride, reaching column m.X of the next
                // row.
                scan01 += (bmpDat1.Stride - m.Width * psize1);
                scan02 += (bmpDat2.Stride - m.Width * psize2);
            }

            // Releases both locks; `from` now holds the grey bytes.
            from.UnlockBits(bmpDat1);
            to.UnlockBits(bmpDat2);

		}
	}
}
