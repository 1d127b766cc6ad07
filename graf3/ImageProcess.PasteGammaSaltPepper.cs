/*
 * Edits a bitmap in place inside rectangle r, optionally only where a Region covers a pixel. Each
 * of the four methods locks the whole bitmap as 24bpp or 32bppArgb and walks r row by row with a
 * byte pointer, skipping each row's stride padding. It unlocks the bitmap when the walk is done.
 * paste_gradient blends a second bitmap into the first, cont_gamma applies a gamma curve and a
 * levels map, expand_contract pushes channels away from or toward mid grey, and salt_pepper
 * replaces values that stray from their neighbours' mean. The methods share no state, so each call
 * stands alone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace graf3
{
	public partial class ImageProcess
	{
		
		
		/// <summary>
		/// Blends instr into t over r: each written byte becomes old*(1-alfa)+src*alfa, where alfa
		/// depends on the row and, for rectangles away from the top, on the column too. instr must
		/// cover r at the same coordinates, because both buffers are addressed with the same r
		/// offsets. For example, old 100, src 200 and alfa 0.25 give 75+50 = 125.
		/// </summary>
		public unsafe void paste_gradient(Bitmap t, Bitmap instr, Rectangle r, System.Drawing.Region region, bool blue, bool green, bool red)
		{
			BitmapData objecta = null;
			
			BitmapData instra = null;
			int bytesPerPixel = 0;
			uint i, j;
			byte* scan;
			byte* iscan;
			double alfa;
			int T_PIXEL;
			
			// A 24bpp t is locked as it is and any other as 32bppArgb, so bytes 0-2 of every pixel
			// are blue, green and red (libgdiplus refuses an indexed bitmap in the lock).
			T_PIXEL = (t.PixelFormat == PixelFormat.Format24bppRgb) ? (int)PixelFormat.Format24bppRgb : (int)PixelFormat.Format32bppArgb;
			
			objecta = t.LockBits(new Rectangle(0, 0, t.Width, t.Height),
				ImageLockMode.ReadWrite,
				(PixelFormat)T_PIXEL);
			// instr is locked in the same format as t, so GDI+ converts it to match; both buffers
			// then share the same byte offsets per pixel.
			instra = instr.LockBits(new Rectangle(0, 0, instr.Width, instr.Height),
				ImageLockMode.ReadWrite,
				(PixelFormat)T_PIXEL);
			// bytesPerPixel follows T_PIXEL, so it is 3 or 4 here; it steps both pointers and
			// sizes the end-of-row skip.
			if (T_PIXEL == (int)PixelFormat.Format8bppIndexed) bytesPerPixel = 1;
			else if (T_PIXEL == (int)PixelFormat.Format24bppRgb) bytesPerPixel = 3;
			else if (T_PIXEL == (int)PixelFormat.Format32bppArgb) bytesPerPixel = 4;
			
			// Points at the top-left pixel of r: r.Y whole rows of Stride bytes, which include any
			// row padding, plus r.X pixels.
			scan = (byte*)objecta.Scan0 + objecta.Stride * r.Y + r.X * bytesPerPixel;
			iscan = (byte*)instra.Scan0 + instra.Stride * r.Y + r.X * bytesPerPixel;
			
			for (i = 0; i < r.Height; i++)
			{
				for (j = 0; j < r.Width; j++)
				{
					// Default weight, kept when r.Top is below 3: a linear fade from 1 on the
					// first row of r toward 0 on the last. With Height 4 the rows get 1, 0.75, 0.5
					// and 0.25.
					alfa = 1.0 - (float)i / (float)r.Height;
					
					// Full-width rectangle away from the top: alfa rises from 0 on the first row
					// to about 1 at mid-height and falls again, so the pasted band fades in at
					// both its top and bottom.
					if (r.Top >= 3 && r.Width >= t.Width - 3)
					{
						alfa = System.Math.Sin(3.14159 * (float)i / r.Height);
					}
					
					// Narrower rectangle away from the top: the product of a row sine and a column
					// sine, so alfa is 0 along the top and left edges and peaks at the centre. In
					// a 10x10 rectangle, i=j=5 gives sin(pi/2)*sin(pi/2) = 1.
					if (r.Top >= 3 && r.Width < (t.Width - 3))
					{
						alfa = System.Math.Sin(3.14159 * (float)i / r.Height) *
							System.Math.Sin(3.14159 * (float)j / r.Width);
					}
					
					// Region coordinates are image coordinates, so the loop indices are offset by
					// r's corner. The non-null and null region blocks exclude each other, so a
					// pixel is never blended twice.
					if (region != null && region.IsVisible((float)((int)j + r.Left), (float)((int)i + r.Top)))
					{
						// Each flag gates one of bytes 0, 1 and 2; a channel whose flag is false
						// keeps its value.
						if (red)
						{
							*scan = (byte)((int)(((float)(*scan) * (1.0 - alfa) + (*iscan * alfa))) & 255);
						}
						if (green)
						{
							*(scan + 1) = (byte)((int)(((float)(*(scan + 1)) * (1.0 - alfa) + (*(iscan + 1)) * alfa)) & 255);
						}
						if (blue)
						{
							*(scan + 2) = (byte)((int)(((float)(*(scan + 2)) * (1.0 - alfa) + (*(iscan + 2)) * alfa)) & 255);
						}
					}
					
					if (region == null)
					{
						if (red)
						{
							*scan = (byte)((int)(((float)(*scan) * (1.0 - alfa) + (*iscan * alfa))) & 255);
						}
						if (green)
						{
							*(scan + 1) = (byte)((int)(((float)(*(scan + 1)) * (1.0 - alfa) + (*(iscan + 1)) * alfa)) & 255);
						}
						if (blue)
						{
							*(scan + 2) = (byte)((int)(((float)(*(scan + 2)) * (1.0 - alfa) + (*(iscan + 2)) * alfa)) & 255);
						}
					}
					scan += bytesPerPixel;
					iscan += bytesPerPixel;
				}
				// After r.Width pixels the pointer is r.Width*bytesPerPixel past column r.X;
				// adding the rest of the stride lands on column r.X of the next row.
				scan += (objecta.Stride - r.Width * bytesPerPixel);
				iscan += (instra.Stride - r.Width * bytesPerPixel);
			}
			// Unlocking writes t's changed buffer back into the bitmap. instr's buffer was only
			// read.
			t.UnlockBits(objecta);
			instr.UnlockBits(instra);
		}
		
		/// <summary>
		/// Runs each channel in r through a gamma curve and then a linear levels map, and blends
		/// the result with the original by alfa. pom needs at least four entries: levels bounds
		/// pom[0] and pom[1], a gamma percentage pom[2], and a mode switch pom[3].
		/// </summary>
		public unsafe void cont_gamma(Bitmap t, Rectangle r, System.Drawing.Region region, float[] pom, bool blue, bool green, bool red, bool filtr)
		{
			BitmapData objecta = null;
			int bytesPerPixel = 0;
			uint i, j;
			float show;
			byte* scan;
			
			float f1, f2;
			double alfa;
			float[] pole = null;
			int i1;
			int T_PIXEL;
			
			T_PIXEL = (t.PixelFormat == PixelFormat.Format24bppRgb) ? (int)PixelFormat.Format24bppRgb : (int)PixelFormat.Format32bppArgb;
			
			objecta = t.LockBits(new Rectangle(0, 0, t.Width, t.Height),
				ImageLockMode.ReadWrite,
				(PixelFormat)T_PIXEL);
			if (T_PIXEL == (int)PixelFormat.Format8bppIndexed) bytesPerPixel = 1;
			else if (T_PIXEL == (int)PixelFormat.Format24bppRgb) bytesPerPixel = 3;
			else if (T_PIXEL == (int)PixelFormat.Format32bppArgb) bytesPerPixel = 4;
			scan = (byte*)objecta.Scan0 + objecta.Stride * r.Y + r.X * bytesPerPixel;
			
			f1 = pom[0];
			f2 = pom[1];
			// When pom[3] is not positive, f2f1 = 255/(f2-f1) stretches the input range f1..f2
			// onto 0..255; for example, f1=20 and f2=220 give 1.275.
			float f2f1 = (float)(255.0 / (f2 - f1));
			
			// FR
			if (pom[3] > 0.0)
			{
				// When pom[3] is positive, the map runs the other way and compresses 0..255 into
				// f1..f2 by the factor (f2-f1)/255.
				f2f1 = (float)((f2 - f1) / 255.0);
			}
			
			// nul. pole
			pole = new float[256];
			for (i1 = 0; i1 < 256; i1++)
			{
				pole[i1] = 0;
			}
			
			// vypocet pole
			float delta;
			// delta = 100/pom[2] is the gamma exponent: pom[2]=50 gives 2, 200 gives 0.5 and 100
			// gives 1.
			delta = (float)(1.0 / (pom[2] / 100.0));
			
			// vypocet pole
			for (i1 = 0; i1 < 256; i1++)
			{
				// pole[v] is the offset the curve adds to v, so v + pole[v] = 255*(v/255)^delta.
				// With delta 2, v=128 gives about 64.25, so pole[128] is about -63.75. For v=0 and
				// a positive delta, the log is negative infinity and Exp returns 0, so pole[0] is
				// 0. With delta 1 every entry is 0 and only the levels map acts.
				pole[i1] = (float)(System.Math.Exp(System.Math.Log((float)i1 / 255.0) * delta) * 255.0 - (i1));
			}
			
			for (i = 0; i < r.Height; i++)
			{
				for (j = 0; j < r.Width; j++)
				{
					alfa = 1.0;
					// alfa stays 1, which replaces the channel outright, unless filtr is set; then
					// the same row and column weights as in paste_gradient apply.
					if (filtr == true)
					{
						// gradient na horni strane
						if (r.Top < 3)
						{
							alfa = 1.0 - (float)i / (float)r.Height;
						}
						
						if (r.Top >= 3 && r.Width >= t.Width - 3)
						{
							alfa = System.Math.Sin(3.14159 * (float)i / r.Height);
						}
						
						if (r.Top >= 3 && r.Width < (t.Width - 3))
						{
							alfa = System.Math.Sin(3.14159 * (float)i / r.Height) *
								System.Math.Sin(3.14159 * (float)j / r.Width);
						}
					}
					
					if (region != null && region.IsVisible((float)((int)j + r.Left), (float)((int)i + r.Top)))
					{
						
						// Gamma-corrected value of byte 0, computed whether or not its flag is
						// set; the flag decides only the write.
						show = (*scan) + pole[(int)(*scan)];
						
						// uprava FR
						if (pom[3] > 0.0)
						{
							// Positive pom[3]: a plain linear map with no clamping, sending 0 to
							// f1 and 255 to f2.
							show = show * f2f1 + f1;
						}
						else
						{
							// Otherwise subtract f1, scale and clamp to 0..255, so values at or
							// below f1 become 0 and values above f2 become 255. With f1=20 and
							// f2=220, show 120 becomes 127.5, which is written as 127 when alfa is
							// 1.
							if (((show - f1) * f2f1) <= 255.0)
							{
								show = (show - f1) * f2f1;
							}
							else
							{
								show = 255.0f;
							}
							if (show < 0.0) show = 0.0f;
						}
						
						if (red)
						{
							*scan = (byte)((int)(((float)(*scan) * (1.0 - alfa) + show * alfa)) & 255);
						}
						
						
						// Each channel reads only its own byte, so writing byte 0 first does not
						// change byte 1's result.
						show = (*(scan + 1)) + pole[(int)(*(scan + 1))];
						
						// uprava FR
						if (pom[3] > 0.0)
						{
							show = show * f2f1 + f1;
						}
						else
						{
							if (((show - f1) * f2f1) <= 255.0)
							{
								show = (show - f1) * f2f1;
							}
							else
							{
								show = 255.0f;
							}
							if (show < 0.0) show = 0.0f;
						}
						
						if (green)
						{
							*(scan + 1) = (byte)((int)(((float)(*(scan + 1)) * (1.0 - alfa) + show * alfa)) & 255);
						}
						
						
						show = (*(scan + 2)) + pole[(int)(*(scan + 2))];
						
						// uprava FR
						if (pom[3] > 0.0)
						{
							show = show * f2f1 + f1;
						}
						else
						{
							if (((show - f1) * f2f1) <= 255.0)
							{
								show = (show - f1) * f2f1;
							}
							else
							{
								show = 255.0f;
							}
							if (show < 0.0) show = 0.0f;
						}
						
						if (blue)
						{
							*(scan + 2) = (byte)((int)(((float)(*(scan + 2)) * (1.0 - alfa) + show * alfa)) & 255);
						}
					}
					
					// Same per-channel steps as above, applied to every pixel of r when no region
					// is given.
					if (region == null)
					{
						
						// bez oblasti
						show = (*scan) + pole[(int)(*scan)];
						// uprava FR
						if (pom[3] > 0.0)
						{
							show = show * f2f1 + f1;
						}
						else
						{
							if (((show - f1) * f2f1) <= 255.0)
							{
								show = (show - f1) * f2f1;
							}
							else
							{
								show = 255.0f;
							}
							if (show < 0.0) show = 0.0f;
						}
						
						if (red)
						{
							*scan = (byte)((int)(((float)(*scan) * (1.0 - alfa) + show * alfa)) & 255);
						}
						
						show = (*(scan + 1)) + pole[(int)(*(scan + 1))];
						// uprava FR
						if (pom[3] > 0.0)
						{
							show = show * f2f1 + f1;
						}
						else
						{
							if (((show - f1) * f2f1) <= 255.0)
							{
								show = (show - f1) * f2f1;
							}
							else
							{
								show = 255.0f;
							}
							if (show < 0.0) show = 0.0f;
						}
						
						if (green)
						{
							*(scan + 1) = (byte)((int)(((float)(*(scan + 1)) * (1.0 - alfa) + show * alfa)) & 255);
						}
						
						show = (*(scan + 2)) + pole[(int)(*(scan + 2))];
						// uprava FR
						if (pom[3] > 0.0)
						{
							show = show * f2f1 + f1;
						}
						else
						{
							if (((show - f1) * f2f1) <= 255.0)
							{
								show = (show - f1) * f2f1;
							}
							else
							{
								show = 255.0f;
							}
							if (show < 0.0) show = 0.0f;
						}
						if (blue)
						{
							*(scan + 2) = (byte)((int)(((float)(*(scan + 2)) * (1.0 - alfa) + show * alfa)) & 255);
						}
					}
					scan += bytesPerPixel;
				}
				// Skips the stride padding and the columns outside r to reach column r.X of the
				// next row.
				scan += (objecta.Stride - r.Width * bytesPerPixel);
			}
			t.UnlockBits(objecta);
		}

        /// <summary>
        /// Expands or compresses contrast around mid grey, scaling each channel's shift by how that
        /// channel compares to the pixel's brightness; level is a percentage, above 100 expands,
        /// below 100 compresses.
        /// </summary>
        public unsafe void expand_contract(Bitmap t, Rectangle r, Region region, int level, 
                int level_contrast, bool blue, bool green, bool red, bool filtr)
        {
            BitmapData objecta = null;
            int bytesPerPixel = 0;
            uint i, j;
            float show;
            byte* scan;

            double alfa;
            float[] pole = null;
            int i1;
            int T_PIXEL;

            T_PIXEL = (t.PixelFormat == PixelFormat.Format24bppRgb) ? (int)PixelFormat.Format24bppRgb : (int)PixelFormat.Format32bppArgb;


            objecta = t.LockBits(new Rectangle(0, 0, t.Width, t.Height),
                    ImageLockMode.ReadWrite,
                    (PixelFormat)T_PIXEL);
            if (T_PIXEL == (int)PixelFormat.Format8bppIndexed) bytesPerPixel = 1;
            else if (T_PIXEL == (int)PixelFormat.Format24bppRgb) bytesPerPixel = 3;
            else if (T_PIXEL == (int)PixelFormat.Format32bppArgb) bytesPerPixel = 4;
            scan = (byte*)objecta.Scan0 + objecta.Stride * r.Y +
                            r.X * bytesPerPixel;

            //////////////////////////////////////////////////////
            // pomocna pole
            pole = new float[256];
            for (i1 = 0; i1 < 256; i1++)
            {
                pole[i1] = 0;
            }
            //////////////////////////////////////////////////////
            float delta1;
            // delta1 = 100/level: level 200 gives 0.5 (expand branch), level 50 gives 2 (contract
            // branch), and level 100 gives 1, which takes the contract branch with every offset 0.
            delta1 = (float)(1.0 / ((float)level / 100.0));

            // expand
            if (delta1 < 1.0)
            {
            // Expand: for the lower half, pole[i] = 127*(i/127)^(level/100) - i, which pushes
            // values below mid grey further down. At level 200, i=64 gives 32.25-64 = -31.75.
            for (i1 = 0; i1 < 128 + 1; i1++)
            {
                pole[i1] = (float)(System.Math.Exp(System.Math.Log((float)i1 / 127.0) * (1.0 / delta1)) * 127.0 - i1);
            }
            }
            //////////////////////////////////////////////////////

            // contract
            if (delta1 >= 1.0)
            {
            for (i1 = 0; i1 < 128 + 1; i1++)
            {
                // Contract: the curve is reflected about 127 and negated, so low values move up
                // toward mid grey. At level 50, i=64 gives -(31.25-63) = +31.75. Entry 128 takes
                // the log of a negative ratio here, but the next loop overwrites it.
                pole[i1] = (float)(-(System.Math.Exp(System.Math.Log((127.0 - (float)i1) / 127.0) * delta1) * 127.0 - (127 - i1)));
            }
            }
            // The upper half is the negated mirror of the lower half, pole[i] = -pole[255-i]. For
            // example, pole[255] = -pole[0] = 0 and pole[128] = -pole[127]; this replaces whatever
            // the branch loops wrote at 128.
            for (i1 = 128; i1 < 256; i1++)
            {
                pole[i1] = -pole[128 - (i1 - 127)];
            }

            // The two centre entries end up at half their neighbours' size, pole[127] =
            // pole[126]/2 and pole[128] = -pole[126]/2, so the offset changes sign in smaller
            // steps at mid grey.
            pole[127] = (float)(pole[126] / 2.0f);
            pole[128] = (float)(pole[129] / 2.0f);
            //////////////////////////////////////////////////////

            float low;
            float high_r, high_g, high_b;

            for (i = 0; i < r.Height; i++)
            {
                for (j = 0; j < r.Width; j++)
                {
                    alfa = 1.0;
                    // Same alfa rules as cont_gamma: 1 without filtr, otherwise a weight from r's
                    // row and column.
                    if (filtr == true)
                    {
                        // gradient na horni strane
                        if (r.Top < 3)
                        {
                            alfa = 1.0 - (float)i / r.Height;
                        }

                        if (r.Top >= 3 && r.Width >= t.Width - 3)
                        {
                            alfa = System.Math.Sin(3.14159 * ((float)i / r.Height));
                        }

                        if (r.Top >= 3 && r.Width < (t.Width - 3))
                        {
                            alfa = System.Math.Sin(3.14159 * ((float)i / r.Height)) *
                                System.Math.Sin(3.14159 * ((float)j / r.Width));
                        }
                    }

                    // Weighted brightness, (32*c2 + 64*c1 + 12*c0) / 108 in integer division; for
                    // 100,100,100 it gives 100.
                    low = ((*(scan + 2) << 5) + (*(scan + 1) << 6) + *(scan) * 12) / 108;

                    // Each channel's factor is the brightness divided by that channel, so a
                    // channel above the brightness gets a smaller shift. For bytes 200,100,100,
                    // low = (3200+6400+2400)/108 = 111, and high_r = 111/200 = 0.555.
                    high_b = (float)((float)low / (float)(*(scan + 2)));
                    high_r = (float)((float)low / (float)(*(scan)));
                    high_g = (float)((float)low / (float)(*(scan + 1)));
                    if (region != null && region.IsVisible((float)((int)j + r.Left), (float)((int)i + r.Top)))
                    {

                        // The shift is scaled by the channel's factor and the result is clamped to
                        // 0..255. A pixel of 100,100,100 at level 200 has factor 1 and pole[100]
                        // of about -21.26, so it becomes 78.74, written as 78.
                        show = (*scan) + pole[(int)(*scan)] * high_r;

                        if (show >= 255.0f) show = 255.0f;
                        if (show < 0.0f) show = 0.0f;



                        if (red)
                        {
                            *scan = (byte)((int)(((float)(*scan) * (1.0 - alfa) + show * alfa)) & 255);
                        }

                        show = (*(scan + 1)) + pole[(int)(*(scan + 1))] * high_g;
                        if (show >= 255.0f) show = 255.0f;
                        if (show < 0.0f) show = 0.0f;

                        if (green)
                        {
                            *(scan + 1) = (byte)((int)(((float)(*(scan + 1)) * (1.0 - alfa) + show * alfa)) & 255);
                        }



                        show = (*(scan + 2)) + pole[(int)(*(scan + 2))] * high_b;
                        if (show >= 255.0f) show = 255.0f;
                        if (show < 0.0f) show = 0.0f;

                        if (blue)
                        {
                            *(scan + 2) = (byte)((int)(((float)(*(scan + 2)) * (1.0 - alfa) + show * alfa)) & 255);
                        }
                    }

                    // Same steps as above when no region is given, covering every pixel of r.
                    if (region == null)
                    {
                        show = (*scan) + pole[(int)(*scan)] * high_r;
                        if (show >= 255.0f) show = 255.0f;
                        if (show < 0.0f) show = 0.0f;


                        if (red)
                        {
                            *scan = (byte)((int)(((float)(*scan) * (1.0 - alfa) + show * alfa)) & 255);
                        }


                        show = (*(scan + 1)) + pole[(int)(*(scan + 1))] * high_g;
                        if (show >= 255.0f) show = 255.0f;
                        if (show < 0.0f) show = 0.0f;

                        if (green)
                        {
                            *(scan + 1) = (byte)((int)(((float)(*(scan + 1)) * (1.0 - alfa) + show * alfa)) & 255);
                        }

                        show = (*(scan + 2)) + pole[(int)(*(scan + 2))] * high_b;
                        if (show >= 255.0f) show = 255.0f;
                        if (show < 0.0f) show = 0.0f;

                        if (blue)
                        {
                            *(scan + 2) = (byte)((int)(((float)(*(scan + 2)) * (1.0 - alfa) + show * alfa)) & 255);
                        }
                    }

                    scan += bytesPerPixel;
                }
                // Skips the stride padding and the columns outside r to reach column r.X of the
                // next row.
                scan += (objecta.Stride - r.Width * bytesPerPixel);
            }
            t.UnlockBits(objecta);
        }

        /// <summary>
        /// Replaces outliers: a channel value inside r, except a 2-pixel margin, that sits too far
        /// above or below the mean of its 12 neighbours is set to that mean. Neighbours are read
        /// from copies made first, so earlier replacements do not feed later means.
        /// </summary>
        public unsafe void salt_pepper(Bitmap t, Rectangle r, Region region, int plus, 
                    int mines, bool blue, bool green, bool red, bool filtr)
        {
            BitmapData objecta = null;
            int bytesPerPixel = 0;
            uint i, j;
            byte* scan;

            byte[,] r_pole = null;
            byte[,] g_pole = null;
            byte[,] b_pole = null;

            r_pole = null;
            g_pole = null;
            b_pole = null;

            float a;
            int T_PIXEL;

            T_PIXEL = (t.PixelFormat == PixelFormat.Format24bppRgb) ? (int)PixelFormat.Format24bppRgb : (int)PixelFormat.Format32bppArgb;


            objecta = t.LockBits(new Rectangle(0, 0, t.Width, t.Height),
                    ImageLockMode.ReadWrite,
                    (PixelFormat)T_PIXEL);
            if (T_PIXEL == (int)PixelFormat.Format8bppIndexed) bytesPerPixel = 1;
            else if (T_PIXEL == (int)PixelFormat.Format24bppRgb) bytesPerPixel = 3;
            else if (T_PIXEL == (int)PixelFormat.Format32bppArgb) bytesPerPixel = 4;

            // The copies are indexed [column, row] relative to r's corner and sized from t, so any
            // r inside t fits.
            b_pole = new byte[t.Width + 5, t.Height + 5];
            g_pole = new byte[t.Width + 5, t.Height + 5];
            r_pole = new byte[t.Width + 5, t.Height + 5];

            scan = (byte*)objecta.Scan0 + objecta.Stride * r.Y +
                        r.X * bytesPerPixel;

            // First pass: copies bytes 0, 1 and 2 of every pixel in r.
            for (i = 0; i < r.Height; i++)
            {
                for (j = 0; j < r.Width; j++)
                {
                    r_pole[j, i] = (byte)(*scan);
                    g_pole[j, i] = (byte)(*(scan + 1));
                    b_pole[j, i] = (byte)(*(scan + 2));
                    scan += bytesPerPixel;
                }
                scan += (objecta.Stride - r.Width * bytesPerPixel);
            }

            // From here the thresholds are fixed: a value more than 20 above or 30 below the
            // neighbour mean is replaced, whatever values were passed in.
            plus = 20;
            mines = 30;

            // The second pass starts 2 rows and 2 columns into r, so every neighbour within
            // distance 2 lies inside the copied area.
            scan = (byte*)objecta.Scan0 + objecta.Stride * (r.Y + 2) +
                        (r.X + 2) * bytesPerPixel;

            // Only rows 2..Height-3 and columns 2..Width-3 are filtered, so an r narrower or
            // shorter than 5 pixels is left unchanged; Height 4 makes 2 < 2 false. The uint-to-int
            // comparison goes through long, so Height 1 gives -1 without wrapping.
            for (i = 2; i < r.Height - 2; i++)
            {
                for (j = 2; j < r.Width - 2; j++)
                {
                    if (region != null && region.IsVisible((float)((int)j + r.Left), (float)((int)i + r.Top)))
                    {
                        // a is the integer mean of the 12 pixels within city-block distance 2 of
                        // the centre, the centre itself excluded; for example, a sum of 1210 gives
                        // 100.
                        if (green)
                        {
                            // Filtr
                            a = (g_pole[j, i - 2] + g_pole[j - 1, i - 1] +g_pole[j, i - 1] + g_pole[j + 1, i - 1] + g_pole[j - 2, i] +
                                g_pole[j - 1, i] + g_pole[j + 1, i] + g_pole[j + 2, i] + g_pole[j - 1, i + 1]+ g_pole[j, i + 1] +
                                g_pole[j + 1, i + 1]+ g_pole[j, i + 2]) / 12;

                            // With a mean of 100, a value above 120 or below 70 becomes 100; a
                            // value of 75 is kept.
                            if ((*(scan+1) > a + plus) || (*(scan+1) < a - mines))
                            {
                                *(scan + 1) = (byte)((int)(a)&255);
                            }
                        }
                        if (red)
                        {
                            // Filtr
                            a = (r_pole[j, i - 2] + r_pole[j - 1, i - 1] +r_pole[j, i - 1] + r_pole[j + 1, i - 1] + r_pole[j - 2, i] +
                                r_pole[j - 1, i] + r_pole[j + 1, i] + r_pole[j + 2, i] + r_pole[j - 1, i + 1] + r_pole[j, i + 1] +
                                r_pole[j + 1, i + 1] + r_pole[j, i + 2]) / 12;

                            if ((*(scan) > a + plus) || (*(scan) < a - mines))
                            {
                                *(scan) = (byte)((int)(a) & 255);
                            }
                        }

                        if (blue)
                        {
                            // Filtr
                            a = (b_pole[j, i - 2] + b_pole[j - 1, i - 1] +b_pole[j, i - 1] + b_pole[j + 1, i - 1] + b_pole[j - 2, i] +
                                b_pole[j - 1, i] + b_pole[j + 1, i] + b_pole[j + 2, i] + b_pole[j - 1, i + 1] + b_pole[j, i + 1] +
                                b_pole[j + 1, i + 1] + b_pole[j, i + 2]) / 12;

                            if ((*(scan + 2) > a + plus) || (*(scan + 2) < a - mines))
                            {
                                *(scan + 2) = (byte)((int)(a) & 255);
                            }
                        }

                    }

                    // Same filtering as above when no region is given, covering every pixel of the
                    // inner area.
                    if (region == null)
                    {
                        // Filtr
                        if (green)
                        {
                            a = (g_pole[j, i - 2] + g_pole[j - 1, i - 1] + g_pole[j, i - 1] + g_pole[j + 1, i - 1] + g_pole[j - 2, i] +
                                g_pole[j - 1, i] + g_pole[j + 1, i] + g_pole[j + 2, i] + g_pole[j - 1, i + 1] + g_pole[j, i + 1] +
                                g_pole[j + 1, i + 1] + g_pole[j, i + 2]) / 12;

                            if ((*(scan + 1) > a + plus) || (*(scan + 1) < a - mines))
                            {
                                *(scan + 1) = (byte)((int)(a) & 255);
                            }
                        }

                        if (red)
                        {
                            // Filtr
                            a = (r_pole[j, i - 2] + r_pole[j - 1, i - 1] + r_pole[j, i - 1] + r_pole[j + 1, i - 1] + r_pole[j - 2, i] +
                                r_pole[j - 1, i] + r_pole[j + 1, i] + r_pole[j + 2, i] + r_pole[j - 1, i + 1] + r_pole[j, i + 1] +
                                r_pole[j + 1, i + 1] + r_pole[j, i + 2]) / 12;

                            if ((*(scan) > a + plus) || (*(scan) < a - mines))
                            {
                                *(scan) = (byte)((int)(a) & 255);
                            }
                        }
                        if (blue)
                        {
                            // Filtr
                            a = (b_pole[j, i - 2] + b_pole[j - 1, i - 1] + b_pole[j, i - 1] + b_pole[j + 1, i - 1] + b_pole[j - 2, i] +
                                b_pole[j - 1, i] + b_pole[j + 1, i] + b_pole[j + 2, i] + b_pole[j - 1, i + 1] + b_pole[j, i + 1] +
                                b_pole[j + 1, i + 1] + b_pole[j, i + 2]) / 12;

                            if ((*(scan + 2) > a + plus) || (*(scan + 2) < a - mines))
                            {
                                *(scan + 2) = (byte)((int)(a) & 255);
                            }
                        }
                    }
                    scan += bytesPerPixel;
                }
                // Processing Width-4 pixels leaves the pointer at column r.X+Width-2; adding the
                // stride minus (Width-4) pixels returns it to column r.X+2 on the next row.
                scan += (objecta.Stride + bytesPerPixel * 4 - r.Width * bytesPerPixel);
            }
            t.UnlockBits(objecta);

            r_pole = null;
            g_pole = null;
            b_pole = null;
        }
	}
}
