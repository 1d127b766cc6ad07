/*
 * Brightness, contrast and saturation adjustments applied in place to a rectangle of a bitmap. The
 * three methods share one pattern: lock the whole bitmap, point at the rectangle's first pixel,
 * and walk it row by row. For each pixel the method computes a per-channel result, clamps it to
 * 0–255, and writes only the channels whose flag is set. An optional Region limits which pixels
 * change, and an optional weight fades the effect across the rectangle. The bitmap is unlocked
 * once the last row is done.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Color = System.Drawing.Color;
namespace graf3
{
	/// <summary>
	/// Image Processing routines working directly on locked bitmap data.
	/// </summary>
	public partial class ImageProcess
	{
/// <summary>
/// Adds level-100 to bytes 0–2 of each selected pixel, scaled by the fade weight; ch3, ch2 and ch1
/// gate bytes 0, 1 and 2 respectively. For example, level 130 with weight 1 turns 240 into 270,
/// which clamps to 255, while level 100 leaves the image unchanged.
/// </summary>
public unsafe void lite_dark(Bitmap b,Rectangle rr,
		                           Region areas,
		                           int level,int val,
		                           bool ch1,bool ch2,bool ch3,
		                           bool sv)
		{
			int k=0;
			bool alpha=true;
			double val1,val2;
			byte* ptr;
			float tm;
			BitmapData bData=null;
			PixelFormat pixelformat=(b.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
			Rectangle r = new Rectangle(0, 0, b.Width, b.Height);
			
			// The whole bitmap is locked, as 24bpp if it is one and as 32bppArgb otherwise, so bytes
			// 0-2 of every pixel are blue, green and red (libgdiplus refuses an indexed bitmap here).
			bData =b.LockBits(r,ImageLockMode.ReadWrite,pixelformat);
			
			
			if (pixelformat==PixelFormat.Format8bppIndexed) {   
				k = 1;
				
			}  //8bpp
			if (pixelformat==PixelFormat.Format24bppRgb) {   
				k = 3;
			}  //24bpp
			if (pixelformat==PixelFormat.Format32bppArgb) {   
				k = 4;
			}//32bpp
			// Points at pixel (rr.X, rr.Y) with k bytes per pixel; rr must lie inside the bitmap,
			// because the pointer walk assumes it does.
			ptr = (byte*)bData.Scan0+ bData.Stride * rr.Y + rr.X * k;
			
			val1=(level-100);
			
			for (uint i=0; i< rr.Height; i++)
			{
				for (uint j=0; j< rr.Width; j++)
				{
					// The weight is 1 unless sv is true, in which case one of the three shapes
					// below is chosen from the rectangle's position and width.
					val2=1;
					if (sv==alpha)
					{
						// The rectangle touches the top edge, so the weight falls linearly from 1
						// on the first row towards 0 on the last row.
						if (rr.Top<3)
						{
							val2=(1-(double)(float)i/(float)rr.Height);
						}
						// A near full-width band gets a sine bump over its rows: 0 at the top,
						// about 1 at the middle row (sin of pi/2), and back towards 0.
						if(rr.Top>=3 && rr.Width>=b.Width-3)
						{
							val2=(Math.Sin((3.141590)*(double)((float)i/(float)rr.Height)));
						}
						// Otherwise the row and column sine bumps are multiplied, so the effect
						// peaks at the centre and fades towards all four sides.
						if (rr.Top>=3 && rr.Width<b.Width-3)
						{
							val2=(Math.Sin((3.141590)*(double)((float)i/(float)rr.Height)))*Math.Sin((3.141590)*(double)((float)j/(float)rr.Width));
						}
	           
					}
					// The Region is tested in bitmap coordinates, hence the offsets j+rr.Left and
					// i+rr.Top.
					if (areas!=null)
						
					{if (areas.IsVisible(j+rr.Left,i+rr.Top))
					 {
						// Each byte is offset and clamped first, and written only if its channel
						// flag is set.
						tm=*(ptr);
					   tm=(float)(tm+val1*val2);
					   if (tm>255)
						{
							tm=255;
						}
						if (tm<0)
						{
							tm=0;	
						}	
					   if (ch3==true)
					   { 
						*ptr = (byte)((int)(tm) & 0xFF);
					                                            }	
						
					   tm=*(ptr+1);
					   tm=(float)(tm+val1*val2);
					  if (tm>255)
						{
							tm=255;
						}
					    if (tm<0)
						{
							tm=0;	
						}	
					    if (ch2==true)
					    { 
						  *(ptr+1) = (byte)((int)(tm) & 0xFF);
					        }
					   tm=*(ptr+2);
					   tm=(float)(tm+val1*val2);
					   if (tm>255)
						{
							tm=255;
						}
					   if (tm<0)
						{
							tm=0;	
						}	
					   if (ch1==true)
					   { 
						*(ptr+2) = (byte)((int)(tm) & 0xFF);
					                                            }	
					}
					}
						// Without a Region, every pixel of the rectangle gets the same treatment
						// as a visible pixel above.
						if (areas==null)
						{	tm=*(ptr);
					   tm=(float)(tm+val1*val2);
					   if (tm>255)
						{
							tm=255;
						}
						if (tm<0)
						{
							tm=0;	
						}	
					   if (ch3==true)
					   { 
						*ptr = (byte)((int)(tm) & 0xFF);
					                                            }	
						
					   tm=*(ptr+1);
					   tm=(float)(tm+val1*val2);
					  if (tm>255)
						{
							tm=255;
						}
					    if (tm<0)
						{
							tm=0;	
						}	
					    if (ch2==true)
					    { 
						  *(ptr+1) = (byte)((int)(tm) & 0xFF);
					        }
					   tm=*(ptr+2);
					   tm=(float)(tm+val1*val2);
					   if (tm>255)
						{
							tm=255;
						}
					   if (tm<0)
						{
							tm=0;	
						}	
					   if (ch1==true)
					   { 
						*(ptr+2) = (byte)((int)(tm) & 0xFF);
					                                            }	
					}
					
					ptr+= k ;}
				// After a row, skipping Stride minus the bytes already walked lands on column rr.X
				// of the next row.
				ptr += (bData.Stride - rr.Width*k);}
				/* unlockbits is need to access real picture values*/
				            b.UnlockBits(bData);
		
		}
/// <summary>
/// Stretches the byte range [level, val] to [0, 255], clamps the result, and blends it with the
/// original by the fade weight.
/// </summary>
public unsafe void contrast(Bitmap b,Rectangle rr,
		                           Region areas,
		                           int level,int val,
		                           bool ch1,bool ch2,bool ch3,
		                           bool sv)
		                           {double mix;int k=0;
			bool alpha=true;
			byte* ptr;
			float tm,c,d,k2;
			BitmapData bData=null;
			PixelFormat pixelformat=(b.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
			Rectangle r = new Rectangle(0, 0, b.Width, b.Height);
			
			bData =b.LockBits(r,ImageLockMode.ReadWrite,pixelformat);
			if (pixelformat==PixelFormat.Format8bppIndexed) {   
				k = 1;
				
			}  //8bpp
			if (pixelformat==PixelFormat.Format24bppRgb) {   
				k = 3;
			}  //24bpp
			if (pixelformat==PixelFormat.Format32bppArgb) {   
				k = 4;
			}//32bpp
			ptr = (byte*)bData.Scan0+ bData.Stride * rr.Y + rr.X * k;
			

			
			
			
			c=level;
			k2=val;
			
			// For example, level 50 and val 200 give d = 1.7, so a byte of 125 maps to 127.5 and
			// is stored as 127. If val equals level, the float division gives infinity: bytes
			// above level then become 255, bytes below become 0, and a byte equal to level gives
			// NaN, which fails the test and becomes 255.
			d=(float)(255/(k2-c));
			
			
			for (uint i=0; i< rr.Height; i++)
			{
				for (uint j=0; j< rr.Width; j++)
				{
					// Here the weight is a blend factor rather than a scale on the offset: a value
					// of 0 keeps the original byte.
					mix=1;
					
					if (sv==alpha)
					{
						if (rr.Top<3)
						{
							mix=(float)(1-(double)(float)i/(float)rr.Height);
						}
						if(rr.Top>=3 && rr.Width>=b.Width-3)
						{
							mix=(float)(Math.Sin((3.141590)*(double)((float)i/(float)rr.Height)));
						}
						if (rr.Top>=3 && rr.Width<b.Width-3)
						{
							mix=(float)((Math.Sin((3.141590)*(double)((float)i/(float)rr.Height)))*Math.Sin((3.141590)*(double)((float)j/(float)rr.Width)));
						}
						
					}
					
					if (areas!=null)
						
					{if (areas.IsVisible(j+rr.Left,i+rr.Top))
					{
					   tm=*(ptr);
					   if (((tm-c)*d)<=255)
					   {
					    tm=(float)((tm-c)*d);
	                   }
					    else
					    {
					    	tm=255;
					    }
					   if (tm<0)
						{
							tm=0;	
						}	
					   if (ch3==true)
					   { 
						*ptr = (byte)((int)((*ptr)*(1-mix)+(double)tm*(double)mix) & 0xFF);
					                                            }	
						
					   tm=*(ptr+1);
					   if (((tm-c)*d)<=255)
					   { 
					    tm=(float)((tm-c)*d);
					    }
					    else
					    { tm=255;
					    }
					  if (tm<0)
						{
							tm=0;	
						}	
					    if (ch2==true)
					    { 
						*(ptr+1) = (byte)((int)((*(ptr+1))*(1-mix)+(double)tm*(double)mix) & 0xFF);
					        }
					   tm=*(ptr+2);
					   if (((tm-c)*d)<=255)
					   {
					     tm=(float)((tm-c)*d);
	                   }
					    else
					    {
					    	tm=255;
					    }
					   if (tm<0)
						{
							tm=0;	
						}	
					   if (ch1==true)
					   { 
						*(ptr+2) = (byte)((int)((*(ptr+2))*(1-mix)+(double)tm*(double)mix) & 0xFF);
					                                            }	
					}
					}
										
						// The Region-free case applies the same mapping and blend to every pixel
						// in the rectangle.
						if (areas==null)
						{
							 tm=*(ptr);
						   if (((tm-c)*d)<=255)
						   {
						    tm=(float)((tm-c)*d);
		                   }
						    else
						    {
						    	tm=255;
						    }
						   if (tm<0)
							{
								tm=0;	
							}	
						   if (ch3==true)
						   { 
							*ptr = (byte)((int)((*ptr)*(1-mix)+(double)tm*(double)mix) & 0xFF);
						                                            }	
							
						   tm=*(ptr+1);
						   if (((tm-c)*d)<=255)
						   { 
						    tm=(float)((tm-c)*d);
						    }
						    else
						    { tm=255;
						    }
						  if (tm<0)
							{
								tm=0;	
							}	
						    if (ch2==true)
						    { 
							*(ptr+1) = (byte)((int)((*(ptr+1))*(1-mix)+(double)tm*(double)mix) & 0xFF);
						        }
						   tm=*(ptr+2);
						   if (((tm-c)*d)<=255)
						   {
						     tm=(float)((tm-c)*d);
		                   }
						    else
						    {
						    	tm=255;
						    }
						   if (tm<0)
							{
								tm=0;	
							}	
						   if (ch1==true)
						   { 
							*(ptr+2) = (byte)((int)((*(ptr+2))*(1-mix)+(double)tm*(double)mix) & 0xFF);
						                                            }	
						}
						ptr+= k ;}
				ptr += (bData.Stride - rr.Width*k);}
				
				            b.UnlockBits(bData);
				            
		
		}
		
/// <summary>
/// Moves each channel towards or away from a grey value computed per pixel, then blends the result
/// with the original by the fade weight.
/// </summary>
public unsafe void saturation(Bitmap b,Rectangle rr,
		                           Region areas,
		                           int level,int val,
		                           bool ch1,bool ch2,bool ch3,
		                           bool sv)
		{double mix;
		   int k=0;
			bool alpha=true;
			float tm,k2;
			byte* ptr;
			BitmapData bData=null;
			PixelFormat pixelformat=(b.PixelFormat==PixelFormat.Format24bppRgb) ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
			int d;
			Rectangle r = new Rectangle(0, 0, b.Width, b.Height);
			
			bData =b.LockBits(r,ImageLockMode.ReadWrite,pixelformat);
			if (pixelformat==PixelFormat.Format8bppIndexed) {   
				k = 1;
				
			}  //8bpp
			if (pixelformat==PixelFormat.Format24bppRgb) {   
				k = 3;
			}  //24bpp
			if (pixelformat==PixelFormat.Format32bppArgb) {   
				k = 4;
			}//32bpp
			ptr = (byte*)bData.Scan0+ bData.Stride * rr.Y + rr.X * k;
			
			
			
			// Level 100 gives k2 = 0 and no change, and level 0 gives k2 = 1, which is full grey.
			// Above 100 the divisor of 40 steepens the push away from grey: level 140 gives k2 =
			// -1.
			k2=-((float)(level)-100)/100;
			if (level>100)
			{
			k2=-((float)(level)-100)/40;
			}
			for (uint i=0; i< rr.Height; i++)
			{
				for (uint j=0; j< rr.Width; j++)
				{
					mix=1;
					if (sv==alpha)
					{
						if (rr.Top<3)
						{
							mix=(float)(1-(double)(float)i/(float)rr.Height);
						}
						if(rr.Top>=3 && rr.Width>=b.Width-3)
						{
							mix=(float)(Math.Sin((3.141590)*(double)((float)i/(float)rr.Height)));
						}
						if (rr.Top>=3 && rr.Width<b.Width-3)
						{
							mix=(float)((Math.Sin((3.141590)*(double)((float)i/(float)rr.Height)))*Math.Sin((3.141590)*(double)((float)j/(float)rr.Width)));
						}
						
					}
					// Grey reference is a weighted mean with weights 32 for byte 2 (red), 64 for
					// byte 1 and 12 for byte 0 (blue), divided by 108 (12*9) in integer arithmetic.
					// For example, all three bytes at 108 give (3456+6912+1296)/108 = 108.
					d=(int)((*(ptr+2)<<5)+(*(ptr+1)<<6)+*(ptr)*12)/12/9;
					if (areas!=null)
					{if (areas.IsVisible(j+rr.Left,i+rr.Top))
					 {
					   // The result is byte*(1-k2) + k2*grey. With k2 = -1, a byte of 200 and a
					   // grey of 150 give 250; a negative result clamps to 0.
					   tm=(float)((float)(*(ptr))*(1-k2)+k2*(float)d);
					 
					   if (tm>255)
						{
							tm=255;
						}
					   if (tm<0)
						{
							tm=0;	
						}	
					   // ch3 writes byte 0, ch2 byte 1 and ch1 byte 2, each blended as
					   // original*(1-mix) + tm*mix.
					   if (ch3==true)
					   { 
						*ptr = (byte)((int)((*ptr)*(1-mix)+(double)tm*(double)mix) & 0xFF);
					                                            }	
						
					   tm=(float)((float)(*(ptr+1))*(1-k2)+k2*(float)d);
					
					   if (tm>255)
						{
							tm=255;
						}
					  if (tm<0)
						{
							tm=0;	
						}	
					    if (ch2==true)
					    { 
						*(ptr+1) = (byte)((int)((*(ptr+1))*(1-mix)+(double)tm*(double)mix) & 0xFF);
					        }
					   tm=(float)((float)(*(ptr+2))*(1-k2)+k2*(float)d);
					 
					   if (tm>255)
						{
							tm=255;
						}
					   if (tm<0)
						{
							tm=0;	
						}	
					   if (ch1==true)
					   { 
						*(ptr+2) = (byte)((int)((*(ptr+2))*(1-mix)+(double)tm*(double)mix) & 0xFF);
					                                            }	
					}
					}
						// Without a Region, the saturation step and blend apply to the whole
						// rectangle.
						if (areas==null)
						{
						   tm=(float)((float)(*(ptr))*(1-k2)+k2*(float)d);
						 
						   if (tm>255)
							{
								tm=255;
							}
						   if (tm<0)
							{
								tm=0;	
							}	
						   if (ch3==true)
						   { 
							*ptr = (byte)((int)((*ptr)*(1-mix)+(double)tm*(double)mix) & 0xFF);
						                                            }	
							
						   tm=(float)((float)(*(ptr+1))*(1-k2)+k2*(float)d);
						
						   if (tm>255)
							{
								tm=255;
							}
						  if (tm<0)
							{
								tm=0;	
							}	
						    if (ch2==true)
						    { 
							*(ptr+1) = (byte)((int)((*(ptr+1))*(1-mix)+(double)tm*(double)mix) & 0xFF);
						        }
						   tm=(float)((float)(*(ptr+2))*(1-k2)+k2*(float)d);
						 
						   if (tm>255)
							{
								tm=255;
							}
						   if (tm<0)
							{
								tm=0;	
							}	
						   if (ch1==true)
						   { 
							*(ptr+2) = (byte)((int)((*(ptr+2))*(1-mix)+(double)tm*(double)mix) & 0xFF);
						                                            }	
						}
						ptr+= k ;}
				// Moves on to column rr.X of the next row, matching the walk used in the other two
				// methods.
				ptr += (bData.Stride - rr.Width*k);}
				
				            b.UnlockBits(bData);
				            
		
		}
	}
}
