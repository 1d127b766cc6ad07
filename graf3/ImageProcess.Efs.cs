/*
 * Smooths a rectangle of a bitmap in place while keeping edges. efs copies the rectangle's blue,
 * green and red bytes into three snapshot arrays, then visits each pixel at least two pixels
 * inside the rectangle. For each one it reads neighbours from the snapshots and writes results
 * straight into the locked bitmap. Each enabled channel becomes a 5x5 weighted average, pulled
 * back toward its original value according to how many green neighbours fall outside a tolerance
 * band, and can be faded by a position-based weight. A non-null region limits which pixels change.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace graf3
{
	public partial class ImageProcess
	{
		public unsafe void efs(Bitmap t, Rectangle @as, Region by, int dh, int di, [MarshalAs(UnmanagedType.U1)] bool dj, [MarshalAs(UnmanagedType.U1)] bool dk, [MarshalAs(UnmanagedType.U1)] bool dl, [MarshalAs(UnmanagedType.U1)] bool dm)
		{
			int bytesPerPixel = 0;
			byte[,] green;
			byte[,] blue;
			byte[,] red;
			byte* pixel;
			int upper;
			int lower;
			int outliers;
			BitmapData bitmapData = null;
			int centerWeight;
			int divisor;
			uint col;
			uint row;
			// A 24bpp bitmap is locked as it is and any other as 32bppArgb, so bytes 0-2 of every pixel
			// are blue, green and red (libgdiplus refuses an indexed bitmap here).
			PixelFormat pixelFormat = (t.PixelFormat == PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
			float tolerance;
			Rectangle bounds = new Rectangle(0, 0, t.Width, t.Height);
			bitmapData = t.LockBits(bounds, ImageLockMode.ReadWrite, pixelFormat);
			if (pixelFormat == PixelFormat.Format8bppIndexed)
			{
				bytesPerPixel = 1;
			}
			if (pixelFormat == PixelFormat.Format24bppRgb)
			{
				bytesPerPixel = 3;
			}
			if (pixelFormat == PixelFormat.Format32bppArgb)
			{
				bytesPerPixel = 4;
			}
			// The arrays are indexed [column, row] relative to the top-left of @as. Filtering
			// reads only these copies, so pixels already written in this pass never feed into
			// their neighbours' results.
			red = new byte[t.Width + 5, t.Height + 5];
			green = new byte[t.Width + 5, t.Height + 5];
			blue = new byte[t.Width + 5, t.Height + 5];
			// The pointer starts at the top-left pixel of @as in the locked buffer.
			pixel = (byte*)bitmapData.Scan0.ToPointer() + bitmapData.Stride * @as.Y + @as.X * bytesPerPixel;
			for (row = 0u; row < (uint)@as.Height; row++)
			{
				for (col = 0u; col < (uint)@as.Width; col++)
				{
					blue[col, row] = *pixel;
					green[col, row] = *(pixel + 1);
					red[col, row] = *(pixel + 2);
					pixel += bytesPerPixel;
				}
				// This skips the rest of the stride, so the next row starts again at @as.X.
				pixel += bitmapData.Stride - @as.Width * bytesPerPixel;
			}
			// For example, dh = 10 gives a tolerance of 0.1.
			tolerance = (float)((double)dh / 100.0);
			centerWeight = -10;
			// Both values are negative, so (center - sum) / divisor works out to (10 * centre +
			// neighbour sum) / 34. That is a weighted average where the centre counts ten times
			// and each of the 24 neighbours counts once, with integer division truncating.
			divisor = centerWeight - 24;
			// This starts two pixels in from the rectangle's corner to match y = 2 and x = 2. The
			// two-pixel margin keeps every 5x5 window inside the copied data.
			pixel = (byte*)bitmapData.Scan0.ToPointer() + bitmapData.Stride * (@as.Y + 2) + (@as.X + 2) * bytesPerPixel;
			for (uint y = 2u; y < (uint)(@as.Height - 2); y++)
			{
				for (uint x = 2u; x < (uint)(@as.Width - 2); x++)
				{
					// Without dm the new value fully replaces the pixel.
					double weight = 1.0;
					if (dm)
					{
						// A rectangle that starts at the top of the image fades linearly from full
						// strength at its first row toward zero at its last.
						if (@as.Top < 3)
						{
							weight = 1.0 - (double)y / @as.Height;
						}
						// A rectangle that spans almost the full width fades only vertically. The
						// sine peaks at 1 on the middle row, e.g. y = Height / 2 gives sin(pi /
						// 2).
						if (@as.Top >= 3 && @as.Width >= t.Width - 3)
						{
							weight = Math.Sin(3.14159 * ((double)y / @as.Height));
						}
						// A narrower rectangle fades in both directions, reaching full strength
						// only near its centre.
						if (@as.Top >= 3 && @as.Width < t.Width - 3)
						{
							weight = Math.Sin(3.14159 * ((double)y / @as.Height)) * Math.Sin(3.14159 * ((double)x / @as.Width));
						}
					}
					// With tolerance 0.1 and a green centre of 100, upper is 115 and lower is 85.
					// The extra 5 widens the band for dark pixels.
					upper = (int)(green[x, y] * (1.0 + tolerance) + 5.0);
					lower = (int)(green[x, y] * (1.0 - tolerance) - 5.0);
					outliers = 0;
					// These checks test 20 positions: the 5x5 window minus its four corners and
					// the centre. Only green is tested, and the count applies to all three
					// channels.
					if (green[x - 1, y - 2] < lower || green[x - 1, y - 2] > upper)
					{
						outliers++;
					}
					if (green[x, y - 2] < lower || green[x, y - 2] > upper)
					{
						outliers++;
					}
					if (green[x + 1, y - 2] < lower || green[x + 1, y - 2] > upper)
					{
						outliers++;
					}
					if (green[x - 2, y - 1] < lower || green[x - 2, y - 1] > upper)
					{
						outliers++;
					}
					if (green[x - 1, y - 1] < lower || green[x - 1, y - 1] > upper)
					{
						outliers++;
					}
					if (green[x, y - 1] < lower || green[x, y - 1] > upper)
					{
						outliers++;
					}
					if (green[x + 1, y - 1] < lower || green[x + 1, y - 1] > upper)
					{
						outliers++;
					}
					if (green[x + 2, y - 1] < lower || green[x + 2, y - 1] > upper)
					{
						outliers++;
					}
					if (green[x - 2, y] < lower || green[x - 2, y] > upper)
					{
						outliers++;
					}
					if (green[x - 1, y] < lower || green[x - 1, y] > upper)
					{
						outliers++;
					}
					if (green[x + 1, y] < lower || green[x + 1, y] > upper)
					{
						outliers++;
					}
					if (green[x + 2, y] < lower || green[x + 2, y] > upper)
					{
						outliers++;
					}
					if (green[x - 2, y + 1] < lower || green[x - 2, y + 1] > upper)
					{
						outliers++;
					}
					if (green[x - 1, y + 1] < lower || green[x - 1, y + 1] > upper)
					{
						outliers++;
					}
					if (green[x, y + 1] < lower || green[x, y + 1] > upper)
					{
						outliers++;
					}
					if (green[x + 1, y + 1] < lower || green[x + 1, y + 1] > upper)
					{
						outliers++;
					}
					if (green[x + 2, y + 1] < lower || green[x + 2, y + 1] > upper)
					{
						outliers++;
					}
					if (green[x - 1, y + 2] < lower || green[x - 1, y + 2] > upper)
					{
						outliers++;
					}
					if (green[x, y + 2] < lower || green[x, y + 2] > upper)
					{
						outliers++;
					}
					if (green[x + 1, y + 2] < lower || green[x + 1, y + 2] > upper)
					{
						outliers++;
					}
					// The region is in bitmap coordinates, so the rectangle offset is added.
					// Pixels outside it are left unchanged, but the pointer still advances.
					if (by != null && by.IsVisible((float)(x + @as.Left), (float)(y + @as.Top)))
					{
						// Each channel block computes a smoothed value, clamps it to 0-255, then
						// writes back a mix of the current byte and that value by weight.
						if (dl)
						{
							// This sums all 24 neighbours, including the corners that the outlier
							// count skips.
							int sum = blue[x - 2, y - 2] + blue[x - 1, y - 2] + blue[x, y - 2] + blue[x + 1, y - 2] + blue[x + 2, y - 2] + blue[x - 2, y - 1] + blue[x - 1, y - 1] + blue[x, y - 1] + blue[x + 1, y - 1] + blue[x + 2, y - 1] + blue[x - 2, y] + blue[x - 1, y] + blue[x + 1, y] + blue[x + 2, y] + blue[x - 2, y + 1] + blue[x - 1, y + 1] + blue[x, y + 1] + blue[x + 1, y + 1] + blue[x + 2, y + 1] + blue[x - 2, y + 2] + blue[x - 1, y + 2] + blue[x, y + 2] + blue[x + 1, y + 2] + blue[x + 2, y + 2];
							int center = blue[x, y] * centerWeight;
							// For example, a centre of 100 with every neighbour 66 gives (-1000 -
							// 1584) / -34 = 76.
							sum = (center - sum) / divisor;
							// Each outlier moves 5% of the result back toward the original. With 0
							// outliers the pixel is fully smoothed; with all 20 it keeps its own
							// value, so edges stay sharp.
							sum = (int)(blue[x, y] * (outliers * 5.0 / 100.0) + sum * (1.0 - outliers * 5.0 / 100.0));
							if (sum > 255)
							{
								sum = 255;
							}
							if (sum < 0)
							{
								sum = 0;
							}
							*pixel = (byte)((uint)(*pixel * (1.0 - weight) + sum * weight) & 0xFFu);
						}
						// This repeats the blue computation on the green snapshot and writes byte
						// 1.
						if (dk)
						{
							int sum = green[x - 2, y - 2] + green[x - 1, y - 2] + green[x, y - 2] + green[x + 1, y - 2] + green[x + 2, y - 2] + green[x - 2, y - 1] + green[x - 1, y - 1] + green[x, y - 1] + green[x + 1, y - 1] + green[x + 2, y - 1] + green[x - 2, y] + green[x - 1, y] + green[x + 1, y] + green[x + 2, y] + green[x - 2, y + 1] + green[x - 1, y + 1] + green[x, y + 1] + green[x + 1, y + 1] + green[x + 2, y + 1] + green[x - 2, y + 2] + green[x - 1, y + 2] + green[x, y + 2] + green[x + 1, y + 2] + green[x + 2, y + 2];
							int center = green[x, y] * centerWeight;
							sum = (center - sum) / divisor;
							sum = (int)(green[x, y] * (outliers * 5.0 / 100.0) + sum * (1.0 - outliers * 5.0 / 100.0));
							if (sum > 255)
							{
								sum = 255;
							}
							if (sum < 0)
							{
								sum = 0;
							}
							*(pixel + 1) = (byte)((uint)(*(pixel + 1) * (1.0 - weight) + sum * weight) & 0xFFu);
						}
						// This repeats the computation on the red snapshot and writes byte 2.
						if (dj)
						{
							int sum = red[x - 2, y - 2] + red[x - 1, y - 2] + red[x, y - 2] + red[x + 1, y - 2] + red[x + 2, y - 2] + red[x - 2, y - 1] + red[x - 1, y - 1] + red[x, y - 1] + red[x + 1, y - 1] + red[x + 2, y - 1] + red[x - 2, y] + red[x - 1, y] + red[x + 1, y] + red[x + 2, y] + red[x - 2, y + 1] + red[x - 1, y + 1] + red[x, y + 1] + red[x + 1, y + 1] + red[x + 2, y + 1] + red[x - 2, y + 2] + red[x - 1, y + 2] + red[x, y + 2] + red[x + 1, y + 2] + red[x + 2, y + 2];
							int center = red[x, y] * centerWeight;
							sum = (center - sum) / divisor;
							sum = (int)(red[x, y] * (outliers * 5.0 / 100.0) + sum * (1.0 - outliers * 5.0 / 100.0));
							if (sum > 255)
							{
								sum = 255;
							}
							if (sum < 0)
							{
								sum = 0;
							}
							*(pixel + 2) = (byte)((uint)(*(pixel + 2) * (1.0 - weight) + sum * weight) & 0xFFu);
						}
					}
					// With no region, every inner pixel of the rectangle is filtered.
					if (by == null)
					{
						if (dl)
						{
							int sum = blue[x - 2, y - 2] + blue[x - 1, y - 2] + blue[x, y - 2] + blue[x + 1, y - 2] + blue[x + 2, y - 2] + blue[x - 2, y - 1] + blue[x - 1, y - 1] + blue[x, y - 1] + blue[x + 1, y - 1] + blue[x + 2, y - 1] + blue[x - 2, y] + blue[x - 1, y] + blue[x + 1, y] + blue[x + 2, y] + blue[x - 2, y + 1] + blue[x - 1, y + 1] + blue[x, y + 1] + blue[x + 1, y + 1] + blue[x + 2, y + 1] + blue[x - 2, y + 2] + blue[x - 1, y + 2] + blue[x, y + 2] + blue[x + 1, y + 2] + blue[x + 2, y + 2];
							int center = blue[x, y] * centerWeight;
							sum = (center - sum) / divisor;
							sum = (int)(blue[x, y] * (outliers * 5.0 / 100.0) + sum * (1.0 - outliers * 5.0 / 100.0));
							if (sum > 255)
							{
								sum = 255;
							}
							if (sum < 0)
							{
								sum = 0;
							}
							*pixel = (byte)((uint)(*pixel * (1.0 - weight) + sum * weight) & 0xFFu);
						}
						if (dk)
						{
							int sum = green[x - 2, y - 2] + green[x - 1, y - 2] + green[x, y - 2] + green[x + 1, y - 2] + green[x + 2, y - 2] + green[x - 2, y - 1] + green[x - 1, y - 1] + green[x, y - 1] + green[x + 1, y - 1] + green[x + 2, y - 1] + green[x - 2, y] + green[x - 1, y] + green[x + 1, y] + green[x + 2, y] + green[x - 2, y + 1] + green[x - 1, y + 1] + green[x, y + 1] + green[x + 1, y + 1] + green[x + 2, y + 1] + green[x - 2, y + 2] + green[x - 1, y + 2] + green[x, y + 2] + green[x + 1, y + 2] + green[x + 2, y + 2];
							int center = green[x, y] * centerWeight;
							sum = (center - sum) / divisor;
							sum = (int)(green[x, y] * (outliers * 5.0 / 100.0) + sum * (1.0 - outliers * 5.0 / 100.0));
							if (sum > 255)
							{
								sum = 255;
							}
							if (sum < 0)
							{
								sum = 0;
							}
							*(pixel + 1) = (byte)((uint)(*(pixel + 1) * (1.0 - weight) + sum * weight) & 0xFFu);
						}
						if (dj)
						{
							int sum = red[x - 2, y - 2] + red[x - 1, y - 2] + red[x, y - 2] + red[x + 1, y - 2] + red[x + 2, y - 2] + red[x - 2, y - 1] + red[x - 1, y - 1] + red[x, y - 1] + red[x + 1, y - 1] + red[x + 2, y - 1] + red[x - 2, y] + red[x - 1, y] + red[x + 1, y] + red[x + 2, y] + red[x - 2, y + 1] + red[x - 1, y + 1] + red[x, y + 1] + red[x + 1, y + 1] + red[x + 2, y + 1] + red[x - 2, y + 2] + red[x - 1, y + 2] + red[x, y + 2] + red[x + 1, y + 2] + red[x + 2, y + 2];
							int center = red[x, y] * centerWeight;
							sum = (center - sum) / divisor;
							sum = (int)(red[x, y] * (outliers * 5.0 / 100.0) + sum * (1.0 - outliers * 5.0 / 100.0));
							if (sum > 255)
							{
								sum = 255;
							}
							if (sum < 0)
							{
								sum = 0;
							}
							*(pixel + 2) = (byte)((uint)(*(pixel + 2) * (1.0 - weight) + sum * weight) & 0xFFu);
						}
					}
					pixel += bytesPerPixel;
				}
				// The inner loop advanced Width - 4 pixels. Adding back four pixels' worth plus
				// the stride lands on column 2 of the next row.
				pixel += bitmapData.Stride + bytesPerPixel * 4 - @as.Width * bytesPerPixel;
			}
			// Unlocking copies the written bytes back into the bitmap. It must come after both
			// loops, since the pointer is invalid afterwards.
			t.UnlockBits(bitmapData);
			red = null;
			green = null;
			blue = null;
		}
	}
}
