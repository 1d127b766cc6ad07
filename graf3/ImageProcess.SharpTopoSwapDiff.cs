using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace graf3
{
	public partial class ImageProcess
	{
		// obostrit' i razmitj' izobrazhenie
		public unsafe void sharp_blur(Bitmap im, Rectangle rect, Region border, int sh, int sm, bool r, bool g, bool b, bool ram)
		{
			int bpp = 0;
			int gx, gy, ph, ps, pm;
			int rm;
			Boolean sm1 = true;
			BitmapData imgData = null;
			byte[,] blurR, blurG, blurB;

			Rectangle imgrect = new Rectangle(0, 0, im.Width, im.Height);
			// A 24bpp bitmap is locked as it is and any other as 32bppArgb, so bytes 0-2 of every
			// pixel are blue, green and red (libgdiplus refuses an indexed bitmap here).
			imgData = im.LockBits(imgrect, ImageLockMode.ReadWrite, (im.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);

			if(imgData.PixelFormat==PixelFormat.Format8bppIndexed) bpp=1;
			if(imgData.PixelFormat==PixelFormat.Format24bppRgb) bpp=3;
			if(imgData.PixelFormat==PixelFormat.Format32bppArgb) bpp=4;

			// Five spare rows and columns beyond the image size. Only the rect area is filled,
			// starting at index 0, so the 5x5 window indexes relative to the rect.
			blurB = new byte[im.Width+5, im.Height+5];
			blurG = new byte[im.Width+5, im.Height+5];
			blurR = new byte[im.Width+5, im.Height+5];

			byte* p = (byte*)imgData.Scan0 + imgData.Stride*rect.Y + rect.X*bpp;

			for(gy=0; gy<rect.Height; gy++)
			{
				for(gx=0; gx<rect.Width; gx++)
				{
					// The buffer called blurR takes the first byte of each pixel. The b flag below
					// writes that same first byte back.
					blurR[gx, gy] = *p; blurG[gx, gy] = *(p+1); blurB[gx, gy] = *(p+2);
					p+=bpp;
				}

				p+=imgData.Stride-rect.Width*bpp;
			}

			// The kernel is centre*pm minus the 24 neighbours, divided by rm = pm-24. On a flat
			// area of value v this gives v*(pm-24)/rm = v, so flat areas stay unchanged for any
			// sh. For example, sh=40 gives pm=25 and rm=1, which is the strongest sharpening.
			pm=sh-15;
			rm=pm-24;
			// With sh=39, rm would be 0. It is taken as sh=40 (pm=25, rm=1), so flat areas stay unchanged.
			if(rm==0) {pm=25; rm=1;}

			// Filtering starts two pixels inside the rect on every side, so the 5x5 window never
			// reads outside the copied area. The two-pixel frame is left untouched.
			p = (byte*)imgData.Scan0 + imgData.Stride*(rect.Y+2) + (rect.X+2)*bpp;

			for(gy=2; gy<rect.Height-2; gy++)
			{
				for(gx=2; gx<rect.Width-2; gx++)
				{
					// k is the weight of the filtered value against the original: 1 replaces the
					// pixel, 0 keeps it.
					double k = 1.0;

					// Ramki izobrazhenii
					if(ram == sm1)
					{
						// Fade weights when ram is set. If the rect touches the top, k falls
						// linearly from 1 at the top row towards 0 at the bottom. Otherwise it is
						// a sine bump along y, and also along x when the rect is narrower than the
						// image, peaking at the centre and near 0 at the edges.
						if(rect.Top<3) k=1.0-(double)gy/(float)rect.Height;
						if(rect.Top>=3 && rect.Width>=im.Width-3) k=(System.Math.Sin(3.14159*((double)gy/(float)rect.Height)));
                        if (rect.Top>=3 && rect.Width<im.Width-3) k=(System.Math.Sin(3.14159*((double)gy/(float)rect.Height))*System.Math.Sin(3.14159*((double)gx/(float)rect.Width)));
                    }

					// Pixels outside the region are skipped. The region is tested in image
					// coordinates.
					if(border!=null && border.IsVisible(gx+rect.Left, gy+rect.Top))
					{
	                    // korrektiruemoe izobrazhenie
						if(b)
						{
							// nakhozhdenie znachenij svetovykh komponentov kazhdogo pixela
							ps = blurR[gx-2,gy-2] + blurR[gx-1,gy-2] + blurR[gx,gy-2] + blurR[gx+1,gy-2] + blurR[gx+2,gy-2] +
								 blurR[gx-2,gy-1] + blurR[gx-1,gy-1] + blurR[gx,gy-1] + blurR[gx+1,gy-1] + blurR[gx+2,gy-1] +
								 blurR[gx-2,gy]   + blurR[gx-1,gy]   + blurR[gx+1,gy]   + blurR[gx+2,gy]   +
								 blurR[gx-2,gy+1] + blurR[gx-1,gy+1] + blurR[gx,gy+1] + blurR[gx+1,gy+1] + blurR[gx+2,gy+1] +
								 blurR[gx-2,gy+2] + blurR[gx-1,gy+2] + blurR[gx,gy+2] + blurR[gx+1,gy+2] + blurR[gx+2,gy+2];

							// nakhozhdenie raznicy mezhdu centralnomj komponentom i obschim svechveniiem
							ph=blurR[gx,gy]*pm;
							// The result is clamped to 0..255 before blending, because a strong
							// sharpen can overshoot either way.
							ps=(ph - ps)/rm;

							if(ps>255) ps=255; if(ps<0) ps=0;

							// sozdanie novogo pixela
							*p = (byte)((1-k)*(*p) + ps*k);
						}

						if(g)
						{
							ps = blurG[gx-2,gy-2] + blurG[gx-1,gy-2] + blurG[gx,gy-2] + blurG[gx+1,gy-2] + blurG[gx+2,gy-2] +
								 blurG[gx-2,gy-1] + blurG[gx-1,gy-1] + blurG[gx,gy-1] + blurG[gx+1,gy-1] + blurG[gx+2,gy-1] +
								 blurG[gx-2,gy]   + blurG[gx-1,gy]   + blurG[gx+1,gy]   + blurG[gx+2,gy]   +
								 blurG[gx-2,gy+1] + blurG[gx-1,gy+1] + blurG[gx,gy+1] + blurG[gx+1,gy+1] + blurG[gx+2,gy+1] +
								 blurG[gx-2,gy+2] + blurG[gx-1,gy+2] + blurG[gx,gy+2] + blurG[gx+1,gy+2] + blurG[gx+2,gy+2];

							ph=blurG[gx,gy]*pm;
							ps=(ph - ps)/rm;

							if(ps>255) ps=255; if(ps<0) ps=0;
							*(p+1) = (byte)((1-k)*(*(p+1)) + ps*k);
						}
						if(r)
						{
							ps = blurB[gx-2,gy-2] + blurB[gx-1,gy-2] + blurB[gx,gy-2] + blurB[gx+1,gy-2] + blurB[gx+2,gy-2] +
								 blurB[gx-2,gy-1] + blurB[gx-1,gy-1] + blurB[gx,gy-1] + blurB[gx+1,gy-1] + blurB[gx+2,gy-1] +
								 blurB[gx-2,gy]   + blurB[gx-1,gy]   + blurB[gx+1,gy]   + blurB[gx+2,gy]   +
								 blurB[gx-2,gy+1] + blurB[gx-1,gy+1] + blurB[gx,gy+1] + blurB[gx+1,gy+1] + blurB[gx+2,gy+1] +
								 blurB[gx-2,gy+2] + blurB[gx-1,gy+2] + blurB[gx,gy+2] + blurB[gx+1,gy+2] + blurB[gx+2,gy+2];

							ph=blurB[gx,gy]*pm;
							ps=(ph - ps)/rm;

							if(ps>255) ps=255; if(ps<0) ps=0;
							*(p+2) = (byte)((1-k)*(*(p+2)) + ps*k);
						}
					}
	                
					// bez regiona - korrektsiia vsego izobrazheniia
					if(border==null)
					{
						if(b)
						{
							// nakhozhdenie znachenij svetovykh komponentov kazhdogo pixela
							ps = blurR[gx-2,gy-2] + blurR[gx-1,gy-2] + blurR[gx,gy-2] + blurR[gx+1,gy-2] + blurR[gx+2,gy-2] +
								blurR[gx-2,gy-1] + blurR[gx-1,gy-1] + blurR[gx,gy-1] + blurR[gx+1,gy-1] + blurR[gx+2,gy-1] +
								blurR[gx-2,gy]   + blurR[gx-1,gy]   + blurR[gx+1,gy]   + blurR[gx+2,gy]   +
								blurR[gx-2,gy+1] + blurR[gx-1,gy+1] + blurR[gx,gy+1] + blurR[gx+1,gy+1] + blurR[gx+2,gy+1] +
								blurR[gx-2,gy+2] + blurR[gx-1,gy+2] + blurR[gx,gy+2] + blurR[gx+1,gy+2] + blurR[gx+2,gy+2];

							// nakhozhdenie raznicy mezhdu centralnomj komponentom i obschim svechveniiem
							ph=blurR[gx,gy]*pm;
							ps=(ph - ps)/rm;

							if(ps>255) ps=255; if(ps<0) ps=0;

							// sozdanie novogo pixela
							*p = (byte)((1-k)*(*p) + ps*k);
						}

						if(g)
						{
							ps = blurG[gx-2,gy-2] + blurG[gx-1,gy-2] + blurG[gx,gy-2] + blurG[gx+1,gy-2] + blurG[gx+2,gy-2] +
								 blurG[gx-2,gy-1] + blurG[gx-1,gy-1] + blurG[gx,gy-1] + blurG[gx+1,gy-1] + blurG[gx+2,gy-1] +
								 blurG[gx-2,gy]   + blurG[gx-1,gy]   + blurG[gx+1,gy]   + blurG[gx+2,gy]   +
								 blurG[gx-2,gy+1] + blurG[gx-1,gy+1] + blurG[gx,gy+1] + blurG[gx+1,gy+1] + blurG[gx+2,gy+1] +
								 blurG[gx-2,gy+2] + blurG[gx-1,gy+2] + blurG[gx,gy+2] + blurG[gx+1,gy+2] + blurG[gx+2,gy+2];

							ph=blurG[gx,gy]*pm;
							ps=(ph - ps)/rm;

							if(ps>255) ps=255; if(ps<0) ps=0;
							*(p+1) = (byte)((1-k)*(*(p+1)) + ps*k);
						}

						if(r)
						{
							ps = blurB[gx-2,gy-2] + blurB[gx-1,gy-2] + blurB[gx,gy-2] + blurB[gx+1,gy-2] + blurB[gx+2,gy-2] +
								 blurB[gx-2,gy-1] + blurB[gx-1,gy-1] + blurB[gx,gy-1] + blurB[gx+1,gy-1] + blurB[gx+2,gy-1] +
								 blurB[gx-2,gy]   + blurB[gx-1,gy]   + blurB[gx+1,gy]   + blurB[gx+2,gy]   +
								 blurB[gx-2,gy+1] + blurB[gx-1,gy+1] + blurB[gx,gy+1] + blurB[gx+1,gy+1] + blurB[gx+2,gy+1] +
								 blurB[gx-2,gy+2] + blurB[gx-1,gy+2] + blurB[gx,gy+2] + blurB[gx+1,gy+2] + blurB[gx+2,gy+2];

							ph=blurB[gx,gy]*pm;
							ps=(ph - ps)/rm;

							if(ps>255) ps=255; if(ps<0) ps=0;
							*(p+2) = (byte)((1-k)*(*(p+2)) + ps*k);
						}
					}

					p+=bpp;
				}

				// After the inner loop p has moved (Width-4) pixels from column 2. Adding Stride,
				// minus Width pixels, plus 4 pixels lands p on column 2 of the next row.
				p+=imgData.Stride+bpp*4-rect.Width*bpp;
			}

			im.UnlockBits(imgData);

			blurR = null;
			blurB = null;
			blurG = null;
		}

		// postroenie topograficheskogo kanala
		public unsafe void topomap(Bitmap im, Rectangle rect, Region border, int sh, int sm, bool r, bool g, bool b, bool ram)
		{
			int bpp = 0;
			Boolean sm1=true;
			BitmapData imgData = null;
			byte[,] blurR, blurG, blurB;

			int gx, gy, baseRow;
			double rm;
			float kf;
			Rectangle imgrect = new Rectangle(0, 0, im.Width, im.Height);
			imgData = im.LockBits(imgrect, ImageLockMode.ReadWrite, (im.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);

			if(imgData.PixelFormat==PixelFormat.Format8bppIndexed) bpp=1;
			if(imgData.PixelFormat==PixelFormat.Format24bppRgb) bpp=3;
			if(imgData.PixelFormat==PixelFormat.Format32bppArgb) bpp=4;

			// The passed rect and border are ignored: the whole image is always processed.
			rect.X=0; rect.Y=0; rect.Width=im.Width; rect.Height=im.Height;

			// There are 255 spare rows because each pixel is moved vertically by its own
			// brightness, which can push it below the image height.
			blurG = new byte[im.Width, im.Height+255];
			blurR = new byte[im.Width, im.Height+255];
			blurB = new byte[im.Width, im.Height+255];

			byte* p = (byte*)imgData.Scan0 + imgData.Stride*rect.Y + rect.X*bpp;

			for(gy=0; gy<rect.Height+255; gy++)
			{
				for(gx=0; gx<rect.Width; gx++)
				{
					blurB[gx, gy]=0;
					blurG[gx, gy]=0;
					blurR[gx, gy]=0;
				}
			}

			// The divisor rm scales the vertical shift, so a larger sm gives a flatter relief.
			// sm=100 sets rm to 1000, which makes the shift almost nil. Below sm=10 the shift
			// would pass the 255 spare rows, so rm is at least 1.
			rm = sm/10.0;  if(rm==10.0) rm=1000.0;  if(rm<1.0) rm=1.0;

			// kf squeezes the rows so that baseRow runs from 128 to about Height-127. For example, with
			// Height=1000, kf=0.745 and the last row maps to 872+128=1000. Adding the largest
			// shift of +127 (value 0, rm=1) gives 1127, which still fits in the 1255 rows. An image
			// under 255 rows has no rows to spread, so all of them land on row 128.
			kf = (float)((Convert.ToSingle(im.Height) - 255.0)/im.Height);  if(kf<0) kf=0;

			for(gy=0; gy<rect.Height; gy++)
			{
				for(gx=0; gx<rect.Width; gx++)
				{
					baseRow = (int)((double)gy*kf)+128;

					if(ram == sm1)
					{
						// A darker value is shifted further down: value 0 moves +127/rm rows and
						// value 255 moves -128/rm rows. Where two pixels land on the same cell,
						// the later one wins.
						blurR[gx, baseRow + (int)((127 - *p)/rm)] = *p;
						blurG[gx, baseRow + (int)((127 - *(p+1))/rm)] = *(p+1);
						blurB[gx, baseRow + (int)((127 - *(p+2))/rm)] = *(p+2);
					}
					else
					{
						// Without ram, all three channels are shifted by the second byte's value,
						// so the channels stay aligned.
						blurR[gx, baseRow + (int)((127 - *(p+1))/rm)] = *p;
						blurG[gx, baseRow + (int)((127 - *(p+1))/rm)] = *(p+1);
						blurB[gx, baseRow + (int)((127 - *(p+1))/rm)] = *(p+2);
					}

					p+=bpp;
				}

				p+=imgData.Stride-rect.Width*bpp;
			}

			p = (byte*)imgData.Scan0 + imgData.Stride*(rect.Y+2) + rect.X*bpp;

			for(gy=2; gy<rect.Height-2; gy++)
			{
				for(gx=0; gx<rect.Width; gx++)
				{
					if(b)
					{
						// A zero cell was never written. It is filled with the average of the two
						// cells above and the two below. The addition binds tighter than >> 2, so
						// the four are summed first.
						if(blurR[gx, gy]==0)
						{
							*p = (byte)(blurR[gx, gy-2] + blurR[gx, gy-1] + blurR[gx, gy+1] + blurR[gx, gy+2] >> 2);
						}
						else *p = blurR[gx, gy];
					}
					else  *p=0;

					if(g){
						if(blurG[gx, gy]==0)
						{
							*(p+1) = (byte)(blurG[gx, gy-2] + blurG[gx, gy-1] + blurG[gx, gy+1] + blurG[gx, gy+2] >> 2);
						}
						else *(p+1) = blurG[gx, gy];
					}
					else   *(p+1)=0;

					if(r)
					{
						if(blurB[gx, gy]==0)
						{
							*(p+2) = (byte)(blurB[gx, gy-2] + blurB[gx, gy-1] + blurB[gx, gy+1] + blurB[gx, gy+2] >> 2);
						}
						else *(p+2) = blurB[gx, gy];
					}
					else *(p+2)=0;

					p+=bpp;
				}

				p+=imgData.Stride-rect.Width*bpp;
			}

			im.UnlockBits(imgData);

			blurR = null;
			blurG = null;
			blurB = null;
		}

		// smena mestami kanalov izobrazheniia
		public unsafe void swap(Bitmap im, Rectangle rect, Region border, int sh, int sm, bool r, bool g, bool b, bool ram)
		{
			int bpp=0;
			bool sm1 = true;
			BitmapData imgData = null;

			byte* p;
			double k;
			uint gx, gy;
			int ps;

			// schet counts the selected channels. With none or all three selected there is nothing
			// to swap.
			int schet = Convert.ToInt32(r)+Convert.ToInt32(g)+Convert.ToInt32(b);
			if((schet == 0)||(schet == 3)) return;

			Rectangle imgrect = new Rectangle(0, 0, im.Width, im.Height);
			imgData = im.LockBits(imgrect, ImageLockMode.ReadWrite, (im.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);

			if(imgData.PixelFormat==PixelFormat.Format8bppIndexed) bpp=1;
			if(imgData.PixelFormat==PixelFormat.Format24bppRgb) bpp=3;
			if(imgData.PixelFormat==PixelFormat.Format32bppArgb) bpp=4;

			p = (byte*)imgData.Scan0 + imgData.Stride*rect.Y + rect.X*bpp;

			for(gy=0; gy<rect.Height; gy++)
			{
				for(gx=0; gx<rect.Width; gx++)
				{
					k = 1.0;

					// Ramki izobrazhenii
					if(ram == sm1)
					{
						if(rect.Top<3) k=1.0-(double)gy/(float)rect.Height;
						if(rect.Top>=3 && rect.Width>=im.Width-3) k=(System.Math.Sin(3.14159*((double)gy/(float)rect.Height)));
                        if (rect.Top>=3 && rect.Width<im.Width-3) k=(System.Math.Sin(3.14159*((double)gy/(float)rect.Height))*System.Math.Sin(3.14159*((double)gx/(float)rect.Width)));						
					}

					if(border!=null && border.IsVisible((float)(gx+rect.Left), (float)(gy+rect.Top)))
					{
						// With one channel selected, the two unselected channels are faded towards
						// 0 by weight k. With k=1 they become 0.
						if(schet == 1)
						{
							if(r==false) *(p+2) = (byte)((byte)((float)(*(p+2))*(1.0-k))&255);
							if(g==false) *(p+1) = (byte)((byte)((float)(*(p+1))*(1.0-k))&255);
							if(b==false) *(p) = (byte)((byte)((float)(*p)*(1.0-k))&255);
						}

						// With two selected channels, their contents are exchanged (blended by k).
						// The unselected one stays as it is. ps holds the first value so that it
						// is not lost when it is overwritten.
						if(schet == 2)
						{
							if(r==false) 
							{
								ps = *(p+1);
								*(p+1) = (byte)((byte)((float)(*(p+1))*(1.0-k)+(*p)*k)&255);
								*p = (byte)((byte)((float)(*p)*(1.0-k)+ps*k)&255);
							}

							if(g==false) 
							{
								ps = *(p+2);
								*(p+2) = (byte)((byte)((float)(*(p+2))*(1.0-k)+(*p)*k)&255);
								*p = (byte)((byte)((float)(*p)*(1.0-k)+ps*k)&255);
							}

							if(b==false) 
							{
								ps = *(p+1);
								*(p+1) = (byte)((byte)((float)(*(p+1))*(1.0-k)+(*(p+2))*k)&255);
								*(p+2) = (byte)((byte)((float)(*(p+2))*(1.0-k)+ps*k)&255);
							}
						}
					}

					if(border==null)
					{
						if(schet == 1)
						{
							if(r==false) *(p+2) = (byte)((byte)((float)(*(p+2))*(1.0-k))&255);
							if(g==false) *(p+1) = (byte)((byte)((float)(*(p+1))*(1.0-k))&255);
							if(b==false) *(p) = (byte)((byte)((float)(*p)*(1.0-k))&255);
						}

						if(schet == 2)
						{
							if(r==false) 
							{
								ps = *(p+1);
								*(p+1) = (byte)((byte)((float)(*(p+1))*(1.0-k)+(*p)*k)&255);
								*p = (byte)((byte)((float)(*p)*(1.0-k)+ps*k)&255);
							}

							if(g==false) 
							{
								ps = *(p+2);
								*(p+2) = (byte)((byte)((float)(*(p+2))*(1.0-k)+(*p)*k)&255);
								*p = (byte)((byte)((float)(*p)*(1.0-k)+ps*k)&255);
							}

							if(b==false) 
							{
								ps = *(p+1);
								*(p+1) = (byte)((byte)((float)(*(p+1))*(1.0-k)+(*(p+2))*k)&255);
								*(p+2) = (byte)((byte)((float)(*(p+2))*(1.0-k)+ps*k)&255);
							}
						}
					}

					p+=bpp;
				}

				p+=imgData.Stride-rect.Width*bpp;
			}

			im.UnlockBits(imgData);
		}

		/// <summary>
		/// Find and display difference between two images.
		/// </summary>
		/// <param name="image">Image to be modified.</param>
		/// <param name="image2">Image to compare to.</param>
		/// <param name="rect">Area to operate in.</param>
		/// <param name="border">Border region. (may contain paths and or areas)</param>
		/// <param name="red">Should red color channel be subtracted from image color.</param>
		/// <param name="green">Should green color channel be subtracted from image color.</param>
		/// <param name="blue">Should blue color channel be subtracted from image color.</param>
		public unsafe void difference(Bitmap image, Bitmap image2, Rectangle rect, Region border, bool red, bool green, bool blue)
		{
			int bpp = 0;    //byte offset
			byte* p;		//pointer to subject bitmap
            byte* p2;       //pointer to compared bitmap
			BitmapData imgData = null;
			BitmapData imgData2;

			Rectangle imgrect = new Rectangle(0, 0, image.Width, image.Height);
			imgData = image.LockBits(imgrect, ImageLockMode.ReadWrite, (image.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);

            Rectangle imgrect2 = new Rectangle(0, 0, image2.Width, image2.Height);
            // The second image is locked in the format the first was locked in, so both step the
            // same bpp per pixel.
            imgData2 = image2.LockBits(imgrect2, ImageLockMode.ReadWrite, imgData.PixelFormat);

			// operate only where both images have pixels
			rect = Rectangle.Intersect(rect, imgrect);
			// Clipping to both image bounds keeps both pointers inside their locked buffers.
			rect = Rectangle.Intersect(rect, imgrect2);

			PixelFormat pixel = imgData.PixelFormat;

			if(pixel==PixelFormat.Format8bppIndexed) bpp=1;
			if(pixel==PixelFormat.Format24bppRgb) bpp=3;
			if(pixel==PixelFormat.Format32bppArgb) bpp=4;

			p = (byte*)imgData.Scan0 + imgData.Stride*rect.Y + rect.X*bpp;
            p2 = (byte*)imgData2.Scan0 + imgData2.Stride * rect.Y + rect.X * bpp;

			for(uint gy=0; gy<rect.Height; gy++)
			{
				for (uint gx = 0; gx < rect.Width; gx++)
				{
					if (border != null && border.IsVisible(gx + rect.Left, gy + rect.Top))
					{
						// The output is (255 - (a - b)) / 2. Equal values give 127, a=255 with b=0
						// gives 0, and a=0 with b=255 gives 255, so the result always fits a byte.
						if (blue) *(p) = (byte)((0xff - (*p - *p2)) >> 1);
						if (green) *(p + 1) = (byte)((0xff - (*(p + 1) - *(p2 + 1))) >> 1);
						if (red) *(p + 2) = (byte)((0xff - (*(p + 2) - *(p2 + 2))) >> 1);
					}

					if (border == null)
					{
						if (blue) *(p) = (byte)((0xff - (*p - *p2)) >> 1);
						if (green) *(p + 1) = (byte)((0xff - (*(p + 1) - *(p2 + 1))) >> 1);
						if (red) *(p + 2) = (byte)((0xff - (*(p + 2) - *(p2 + 2))) >> 1);
					}

					p+=bpp;         //increase the pointer
					p2 += bpp;      //increase the compared pointer
				}

				//increase pointers by stride
                p += imgData.Stride - rect.Width * bpp;
                // Each image advances by its own stride, because the widths may differ.
                p2 += imgData2.Stride - rect.Width * bpp;
			}

            //unlock images
			image.UnlockBits(imgData);
            // image2 is disposed here, so the caller must not use it after this call.
            image2.UnlockBits(imgData2);

            //free image2 object
            image2.Dispose();
		}
	}
}
