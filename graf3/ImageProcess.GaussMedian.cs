/*
 * Applies two neighbourhood filters, a weighted smoothing and a 7×7 median, to a rectangle of a
 * bitmap in place. Each method locks the whole bitmap and copies the rectangle's first three
 * channel bytes into per-channel arrays indexed from the rectangle's corner. It then walks an
 * inner area that leaves a border of 2 (smoothing) or 3 (median) pixels, computes new values only
 * from those untouched copies, and writes them back through the locked pointer. Writing can be
 * limited to the pixels of a Region, and the three bool flags choose which channel bytes may
 * change. The two methods share no state.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace graf3
{
	public partial class ImageProcess
	{
		/// <summary>
		/// Smooths the pixels of rs that lie at least 2 pixels inside its edges, using a 13-pixel
		/// diamond around each pixel. A pixel changes only if the standard deviation of green over
		/// the diamond is below Noise, and, when r is not null, only if r contains it. IsB, IsG and
		/// IsR enable bytes 0, 1 and 2. _smooth sets the centre weight to 10/_smooth.
		/// </summary>
		public unsafe void gauss_smooth(System.Drawing.Bitmap t, System.Drawing.Rectangle rs, Region r, int _smooth, int Noise, bool IsR,bool IsG ,bool IsB ,bool IsSmooth)
		{
			int pixelSize=0;
			Rectangle TheImageSize = new Rectangle(0, 0, t.Width, t.Height);
			BitmapData imgData = null;
			imgData = t.LockBits(TheImageSize, ImageLockMode.ReadWrite,(t.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
			// A 24bpp bitmap is locked as it is and any other as 32bppArgb, so ptr[0], ptr[1] and
			// ptr[2] are blue, green and red (libgdiplus refuses an indexed bitmap in the lock).
			if(imgData.PixelFormat==PixelFormat.Format8bppIndexed) pixelSize=1;
			if(imgData.PixelFormat==PixelFormat.Format24bppRgb) pixelSize=3;
			if(imgData.PixelFormat==PixelFormat.Format32bppArgb) pixelSize=4;
			// Index [x,y] is relative to rs, not to the image. Because every output is computed
			// from these copies, a pixel already smoothed in this pass never feeds into its
			// neighbours' results.
			byte[,] data_oR = new byte[t.Width+5,t.Height+5];
			byte[,] data_oG = new byte[t.Width+5,t.Height+5];
			byte[,] data_oB = new byte[t.Width+5,t.Height+5];

			byte *ptr;
			uint x,y;
			float smooth,wt24,wt32,wt33;
			float R,G,B;
			double n;
			
			// Starts at pixel (rs.X, rs.Y). After each row the step adds one stride and goes back
			// over the rs.Width pixels just read, so it lands at rs.X on the next line.
			ptr=(byte*)imgData.Scan0+imgData.Stride*rs.Y+rs.X*pixelSize;
			for(y=0;y<rs.Height;y++)
			{
				for(x=0;x<rs.Width;x++)
				{
					data_oR[x,y]=ptr[0];
					data_oG[x,y]=ptr[1];
					data_oB[x,y]=ptr[2];
					ptr=ptr+pixelSize;
				}
				ptr=ptr+imgData.Stride-rs.Width*pixelSize;
			}

			// The neighbour weights are wt24/8 for the 4 adjacent pixels and wt24/16 for the 8
			// outer ones, so they sum to wt24 = 1 - 1/smooth, and the total with the centre is 1.
			// Example: _smooth 20 gives smooth 2 and centre 0.5, each adjacent pixel 0.0625 and
			// each outer one 0.03125. _smooth 10 gives wt24 0, the divisors become infinite and
			// the pixel keeps its value.
			smooth=(float)(_smooth/10.0);
			wt24=(float)(1-1/smooth);
			wt33=(float)(1/(wt24/8));
			wt32=(float)(1/(wt24/16));

			n=0;
			G=0;
			ptr=(byte*)imgData.Scan0+imgData.Stride*(rs.Y+2)+(rs.X+2)*pixelSize;
			// The loops run from 2 to size-2 so the diamond's reach of ±2 stays inside the copied
			// rectangle. A rectangle 4 pixels wide or high processes nothing.
			for(y=2;y<rs.Height-2;y++)
			{
				for(x=2;x<rs.Width-2;x++)
				{
					// The region is tested in image coordinates, so the rectangle offset is added
					// back. The r == null block below repeats the same work for the case without a
					// region.
					if((r!=null)&&(r.IsVisible(x+rs.Left,y+rs.Top)))
					{
						// G is the mean of the 13 green values, truncated by integer division. n
						// then becomes their standard deviation, sqrt(sum of squares/13 - G²).
						// Example: if all 13 values are 100, G is 100 and n is 0, so the pixel is
						// smoothed for any Noise above 0. With Noise 0 or less no pixel changes.
						G=(data_oG[x,y]+data_oG[x,y-2]+data_oG[x-1,y-1]+data_oG[x,y-1]+data_oG[x+1,y-1]+data_oG[x-2,y]+data_oG[x-1,y]+data_oG[x+1,y]+data_oG[x+2,y]+data_oG[x-1,y+1]+data_oG[x,y+1]+data_oG[x+1,y+1]+data_oG[x,y+2])/13;
						n=data_oG[x,y]*data_oG[x,y]+data_oG[x,y-2]*data_oG[x,y-2]+data_oG[x-1,y-1]*data_oG[x-1,y-1]+data_oG[x,y-1]*data_oG[x,y-1]+data_oG[x+1,y-1]*data_oG[x+1,y-1]+data_oG[x-2,y]*data_oG[x-2,y]+data_oG[x-1,y]*data_oG[x-1,y]+data_oG[x+1,y]*data_oG[x+1,y]+data_oG[x+2,y]*data_oG[x+2,y]+data_oG[x-1,y+1]*data_oG[x-1,y+1]+data_oG[x,y+1]*data_oG[x,y+1]+data_oG[x+1,y+1]*data_oG[x+1,y+1]+data_oG[x,y+2]*data_oG[x,y+2];
						n=Math.Sqrt((n-13*Math.Pow(G,2))/13);
						if(n<Noise)
						{	
							if(IsB)
							{
								// IsB drives data_oR and byte 0, IsG drives green and byte 1, and
								// IsR drives data_oB and byte 2. The temporary name B is reused
								// for all three.
								B=(float)(data_oR[x,y]/smooth+data_oR[x,y-2]/wt32+data_oR[x-1,y-1]/wt32+data_oR[x,y-1]/wt33+data_oR[x+1,y-1]/wt32+data_oR[x-2,y]/wt32+data_oR[x-1,y]/wt33+data_oR[x+1,y]/wt33+data_oR[x+2,y]/wt32+data_oR[x-1,y+1]/wt32+data_oR[x,y+1]/wt33+data_oR[x+1,y+1]/wt32+data_oR[x,y+2]/wt32);
								// _smooth below 10 makes wt24 negative, which gives the neighbours
								// negative weights and a centre weight above 1. The result can
								// then leave 0..255, and this clamp keeps it a byte.
								if(B>255)B=255;if(B<0)B=0;
								ptr[0]=(byte)((uint)B & 0x0FF);;
							}  
							if(IsG)
							{
								B=(float)(data_oG[x,y]/smooth+data_oG[x,y-2]/wt32+data_oG[x-1,y-1]/wt32+data_oG[x,y-1]/wt33+data_oG[x+1,y-1]/wt32+data_oG[x-2,y]/wt32+data_oG[x-1,y]/wt33+data_oG[x+1,y]/wt33+data_oG[x+2,y]/wt32+data_oG[x-1,y+1]/wt32+data_oG[x,y+1]/wt33+data_oG[x+1,y+1]/wt32+data_oG[x,y+2]/wt32);
								if(B>255)B=255;if(B<0)B=0;
								ptr[1]=(byte)((uint)B & 0x0FF);;
							}  
							if(IsR)
							{
								B=(float)(data_oB[x,y]/smooth+data_oB[x,y-2]/wt32+data_oB[x-1,y-1]/wt32+data_oB[x,y-1]/wt33+data_oB[x+1,y-1]/wt32+data_oB[x-2,y]/wt32+data_oB[x-1,y]/wt33+data_oB[x+1,y]/wt33+data_oB[x+2,y]/wt32+data_oB[x-1,y+1]/wt32+data_oB[x,y+1]/wt33+data_oB[x+1,y+1]/wt32+data_oB[x,y+2]/wt32);
								if(B>255)B=255;if(B<0)B=0;
								ptr[2]=(byte)((uint)B & 0x0FF);;
							}
						}
					}
					if(r==null)
					{
						G=(data_oG[x,y]+data_oG[x,y-2]+data_oG[x-1,y-1]+data_oG[x,y-1]+data_oG[x+1,y-1]+data_oG[x-2,y]+data_oG[x-1,y]+data_oG[x+1,y]+data_oG[x+2,y]+data_oG[x-1,y+1]+data_oG[x,y+1]+data_oG[x+1,y+1]+data_oG[x,y+2])/13;
						n=data_oG[x,y]*data_oG[x,y]+data_oG[x,y-2]*data_oG[x,y-2]+data_oG[x-1,y-1]*data_oG[x-1,y-1]+data_oG[x,y-1]*data_oG[x,y-1]+data_oG[x+1,y-1]*data_oG[x+1,y-1]+data_oG[x-2,y]*data_oG[x-2,y]+data_oG[x-1,y]*data_oG[x-1,y]+data_oG[x+1,y]*data_oG[x+1,y]+data_oG[x+2,y]*data_oG[x+2,y]+data_oG[x-1,y+1]*data_oG[x-1,y+1]+data_oG[x,y+1]*data_oG[x,y+1]+data_oG[x+1,y+1]*data_oG[x+1,y+1]+data_oG[x,y+2]*data_oG[x,y+2];
						n=Math.Sqrt((n-13*Math.Pow(G,2))/13);
						if(n<Noise)
						{	
							if(IsB)
							{
								R=(float)(data_oR[x,y]/smooth+data_oR[x,y-2]/wt32+data_oR[x-1,y-1]/wt32+data_oR[x,y-1]/wt33+data_oR[x+1,y-1]/wt32+data_oR[x-2,y]/wt32+data_oR[x-1,y]/wt33+data_oR[x+1,y]/wt33+data_oR[x+2,y]/wt32+data_oR[x-1,y+1]/wt32+data_oR[x,y+1]/wt33+data_oR[x+1,y+1]/wt32+data_oR[x,y+2]/wt32);
								if(R>255)R=255;if(R<0)R=0;
								ptr[0]=(byte)((uint)R & 0x0FF);;
							}  
							if(IsG)
							{
								B=(float)(data_oG[x,y]/smooth+data_oG[x,y-2]/wt32+data_oG[x-1,y-1]/wt32+data_oG[x,y-1]/wt33+data_oG[x+1,y-1]/wt32+data_oG[x-2,y]/wt32+data_oG[x-1,y]/wt33+data_oG[x+1,y]/wt33+data_oG[x+2,y]/wt32+data_oG[x-1,y+1]/wt32+data_oG[x,y+1]/wt33+data_oG[x+1,y+1]/wt32+data_oG[x,y+2]/wt32);
								if(B>255)B=255;if(B<0)B=0;
								ptr[1]=(byte)((uint)B & 0x0FF);;
							}  
							if(IsR)
							{
								B=(float)(data_oB[x,y]/smooth+data_oB[x,y-2]/wt32+data_oB[x-1,y-1]/wt32+data_oB[x,y-1]/wt33+data_oB[x+1,y-1]/wt32+data_oB[x-2,y]/wt32+data_oB[x-1,y]/wt33+data_oB[x+1,y]/wt33+data_oB[x+2,y]/wt32+data_oB[x-1,y+1]/wt32+data_oB[x,y+1]/wt33+data_oB[x+1,y+1]/wt32+data_oB[x,y+2]/wt32);
								if(B>255)B=255;if(B<0)B=0;
								ptr[2]=(byte)((uint)B & 0x0FF);;
							}
						}
					}
					ptr=ptr+pixelSize;
				}
				// Each row processes rs.Width-4 pixels. Adding the stride, plus 4 pixels for the
				// two skipped columns on each side, minus the width, puts ptr at column rs.X+2 of
				// the next row.
				ptr=ptr+imgData.Stride+pixelSize*4-rs.Width*pixelSize;
			}
			t.UnlockBits(imgData);
			data_oR=null;data_oG=null;data_oB=null;
		}

		/// <summary>
		/// Replaces pixels of rs that lie at least 3 pixels inside its edges with per-channel
		/// medians of their 7×7 window. Only pixels whose brightness is at most minusN are
		/// considered. If IsSmooth is true, each enabled channel takes its median unconditionally.
		/// Otherwise green is the deciding channel, and blue and red follow it only when green
		/// changed.
		/// </summary>
		public unsafe void median(Bitmap t, Rectangle rs, Region r, int minusN, int Noise, bool IsR, bool IsG, bool IsB, bool IsSmooth)
		{		
			int pixelSize=0;
			Rectangle TheImageSize = new Rectangle(0, 0, t.Width, t.Height);
			BitmapData imgData = null;
			imgData = t.LockBits(TheImageSize, ImageLockMode.ReadWrite,(t.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
			if(imgData.PixelFormat==PixelFormat.Format8bppIndexed) pixelSize=1;
			if(imgData.PixelFormat==PixelFormat.Format24bppRgb) pixelSize=3;
			if(imgData.PixelFormat==PixelFormat.Format32bppArgb) pixelSize=4;

			byte[,] data_oR = new byte[t.Width+5,t.Height+5];
			byte[,] data_oG = new byte[t.Width+5,t.Height+5];
			byte[,] data_oB = new byte[t.Width+5,t.Height+5];

			byte *ptr;uint y,x;

			ptr=(byte*)imgData.Scan0+imgData.Stride*rs.Y+rs.X*pixelSize;
			for(y=0;y<rs.Height;y++)
			{
				for(x=0;x<rs.Width;x++)
				{
					data_oR[x,y]=ptr[0];
					data_oG[x,y]=ptr[1];
					data_oB[x,y]=ptr[2];
					ptr=ptr+pixelSize;
				}
				ptr=ptr+imgData.Stride-rs.Width*pixelSize;
			}

			byte [] N = new byte[49];
			int brightness;
			int i,j;
			byte cc;
			byte JR,JB;

			// The start is offset by 3 in both directions, matching the loop bounds, so the whole
			// 7×7 window stays inside the copied arrays.
			ptr=(byte*)imgData.Scan0+imgData.Stride*(rs.Y+3)+(rs.X+3)*pixelSize;
			for(y=3;y<rs.Height-3;y++)
			{
				for(x=3;x<rs.Width-3;x++)
				{
					// The original values are loaded first, so a channel that is disabled or not
					// replaced is written back unchanged.
					cc=data_oG[x,y];
					JB=data_oR[x,y];
					JR=data_oB[x,y];
					bool sk=false;
					// The weights 12, 64 and 32 sum to 108, so the result stays within 0..255. A
					// white pixel gives (255·108)/108 = 255. ptr still holds the original pixel
					// here, because each pixel is written only after this read.
					brightness=(ptr[0]*12+ptr[1]*64+ptr[2]*32)/108;
					if(brightness<=minusN)
					{
						if(IsG)
						{
							// The 49 window values are stored row by row, so before sorting N[24]
							// is the centre pixel.
							N[0]=data_oG[x-3,y-3];N[1]=data_oG[x-2,y-3];N[2]=data_oG[x-1,y-3];N[3] =data_oG[x,y-3];N[4] =data_oG[x+1,y-3];N[5] =data_oG[x+2,y-3];N[6] =data_oG[x+3,y-3];
							N[7]=data_oG[x-3,y-2];N[8]=data_oG[x-2,y-2];N[9]=data_oG[x-1,y-2];N[10]=data_oG[x,y-2];N[11]=data_oG[x+1,y-2];N[12]=data_oG[x+2,y-2];N[13]=data_oG[x+3,y-2];
							N[14]=data_oG[x-3,y-1];N[15]=data_oG[x-2,y-1];N[16]=data_oG[x-1,y-1];N[17]=data_oG[x,y-1];N[18]=data_oG[x+1,y-1];N[19]=data_oG[x+2,y-1];N[20]=data_oG[x+3,y-1];
							N[21]=data_oG[x-3,y];N[22]=data_oG[x-2,y];N[23]=data_oG[x-1,y];N[24]=data_oG[x,y];N[25]=data_oG[x+1,y];N[26]=data_oG[x+2,y];N[27]=data_oG[x+3,y];
							N[28]=data_oG[x-3,y+1];N[29]=data_oG[x-2,y+1];N[30]=data_oG[x-1,y+1];N[31]=data_oG[x,y+1];N[32]=data_oG[x+1,y+1];N[33]=data_oG[x+2,y+1];N[34]=data_oG[x+3,y+1];
							N[35]=data_oG[x-3,y+2];N[36]=data_oG[x-2,y+2];N[37]=data_oG[x-1,y+2];N[38]=data_oG[x,y+2];N[39]=data_oG[x+1,y+2];N[40]=data_oG[x+2,y+2];N[41]=data_oG[x+3,y+2];
							N[42]=data_oG[x-3,y+3];N[43]=data_oG[x-2,y+3];N[44]=data_oG[x-1,y+3];N[45]=data_oG[x,y+3];N[46]=data_oG[x+1,y+3];N[47]=data_oG[x+2,y+3];N[48]=data_oG[x+3,y+3];

							// This exchange sort compares each pair once and leaves N ascending,
							// so N[24], the 25th of 49 values, is the median.
							for(i=0;i<48;i++)
								for(j=i+1;j<49;j++)
								{
									if(N[i]>N[j])
									{
										byte vv=N[i];N[i]=N[j];N[j]=vv;
									}
								}
							// Without IsSmooth, green takes the median only when its own value
							// lies between the 11th and 39th ranked values (N[10] to N[38]). sk
							// records that the replacement happened.
							if((IsSmooth==false)&&((cc>=N[10])&&(cc<=N[38])))
							{
								cc=N[24];sk=true;
							}
							if(IsSmooth==true)
							{
								cc=N[24];
							}
						}
						if(IsB)
						{
							N[0]=data_oR[x-3,y-3];N[1]=data_oR[x-2,y-3];N[2]=data_oR[x-1,y-3];N[3] =data_oR[x,y-3];N[4] =data_oR[x+1,y-3];N[5] =data_oR[x+2,y-3];N[6] =data_oR[x+3,y-3];
							N[7]=data_oR[x-3,y-2];N[8]=data_oR[x-2,y-2];N[9]=data_oR[x-1,y-2];N[10]=data_oR[x,y-2];N[11]=data_oR[x+1,y-2];N[12]=data_oR[x+2,y-2];N[13]=data_oR[x+3,y-2];
							N[14]=data_oR[x-3,y-1];N[15]=data_oR[x-2,y-1];N[16]=data_oR[x-1,y-1];N[17]=data_oR[x,y-1];N[18]=data_oR[x+1,y-1];N[19]=data_oR[x+2,y-1];N[20]=data_oR[x+3,y-1];
							N[21]=data_oR[x-3,y];N[22]=data_oR[x-2,y];N[23]=data_oR[x-1,y];N[24]=data_oR[x,y];N[25]=data_oR[x+1,y];N[26]=data_oR[x+2,y];N[27]=data_oR[x+3,y];
							N[28]=data_oR[x-3,y+1];N[29]=data_oR[x-2,y+1];N[30]=data_oR[x-1,y+1];N[31]=data_oR[x,y+1];N[32]=data_oR[x+1,y+1];N[33]=data_oR[x+2,y+1];N[34]=data_oR[x+3,y+1];
							N[35]=data_oR[x-3,y+2];N[36]=data_oR[x-2,y+2];N[37]=data_oR[x-1,y+2];N[38]=data_oR[x,y+2];N[39]=data_oR[x+1,y+2];N[40]=data_oR[x+2,y+2];N[41]=data_oR[x+3,y+2];
							N[42]=data_oR[x-3,y+3];N[43]=data_oR[x-2,y+3];N[44]=data_oR[x-1,y+3];N[45]=data_oR[x,y+3];N[46]=data_oR[x+1,y+3];N[47]=data_oR[x+2,y+3];N[48]=data_oR[x+3,y+3];

							for(i=0;i<48;i++)
								for(j=i+1;j<49;j++)
								{
									if(N[i]>N[j])
									{
										byte vv=N[i];N[i]=N[j];N[j]=vv;
									}
								}
							// Without IsSmooth, this channel changes only when green was replaced
							// at this pixel. If IsG is false, sk stays false and this branch never
							// runs.
							if((IsSmooth==false)&&(sk==true))
								JB=N[24];
							if(IsSmooth==true)
								JB=N[24];
						}
						if(IsR)
						{
							N[0]=data_oB[x-3,y-3];N[1]=data_oB[x-2,y-3];N[2]=data_oB[x-1,y-3];N[3] =data_oB[x,y-3];N[4] =data_oB[x+1,y-3];N[5] =data_oB[x+2,y-3];N[6] =data_oB[x+3,y-3];
							N[7]=data_oB[x-3,y-2];N[8]=data_oB[x-2,y-2];N[9]=data_oB[x-1,y-2];N[10]=data_oB[x,y-2];N[11]=data_oB[x+1,y-2];N[12]=data_oB[x+2,y-2];N[13]=data_oB[x+3,y-2];
							N[14]=data_oB[x-3,y-1];N[15]=data_oB[x-2,y-1];N[16]=data_oB[x-1,y-1];N[17]=data_oB[x,y-1];N[18]=data_oB[x+1,y-1];N[19]=data_oB[x+2,y-1];N[20]=data_oB[x+3,y-1];
							N[21]=data_oB[x-3,y];N[22]=data_oB[x-2,y];N[23]=data_oB[x-1,y];N[24]=data_oB[x,y];N[25]=data_oB[x+1,y];N[26]=data_oB[x+2,y];N[27]=data_oB[x+3,y];
							N[28]=data_oB[x-3,y+1];N[29]=data_oB[x-2,y+1];N[30]=data_oB[x-1,y+1];N[31]=data_oB[x,y+1];N[32]=data_oB[x+1,y+1];N[33]=data_oB[x+2,y+1];N[34]=data_oB[x+3,y+1];
							N[35]=data_oB[x-3,y+2];N[36]=data_oB[x-2,y+2];N[37]=data_oB[x-1,y+2];N[38]=data_oB[x,y+2];N[39]=data_oB[x+1,y+2];N[40]=data_oB[x+2,y+2];N[41]=data_oB[x+3,y+2];
							N[42]=data_oB[x-3,y+3];N[43]=data_oB[x-2,y+3];N[44]=data_oB[x-1,y+3];N[45]=data_oB[x,y+3];N[46]=data_oB[x+1,y+3];N[47]=data_oB[x+2,y+3];N[48]=data_oB[x+3,y+3];

							for(i=0;i<48;i++)
								for(j=i+1;j<49;j++)
								{
									if(N[i]>N[j])
									{
										byte vv=N[i];N[i]=N[j];N[j]=vv;
									}
								}
							if((IsSmooth==false)&&(sk==true))
								JR=N[24];
							if(IsSmooth==true)
								JR=N[24];

						}
						// The region is tested in image coordinates. The r == null block writes
						// the same three bytes when no region is given.
						if((r!=null)&&(r.IsVisible(x+rs.Left,y+rs.Top)))
						{
							ptr[0]=JB;ptr[1]=cc;ptr[2]=JR;
						}
						if(r==null)
						{
							ptr[0]=JB;ptr[1]=cc;ptr[2]=JR;
						}
					}
					ptr=ptr+pixelSize;
				}
				// Each row processes rs.Width-6 pixels. Adding the stride, plus 6 pixels for the
				// three skipped columns on each side, minus the width, returns ptr to column
				// rs.X+3 of the next row.
				ptr=ptr+imgData.Stride+pixelSize*6-rs.Width*pixelSize;
			}	
			t.UnlockBits(imgData);
			data_oR=null;data_oG=null;data_oB=null;
		}
	}
}
