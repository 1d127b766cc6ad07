using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

unsafe partial class Module1 {
/// <summary>
/// Rotates by rot degrees about the image centre, translates by xtran,ytran and scales by scl. The
/// result goes back into bitmap8 or bitmap16, as bits selects. 16-bit data keeps only its high
/// byte, e.g. 0x12AB returns as 0x1200.
/// </summary>
internal static void TRSbitplane(byte *bitmap8, ushort *bitmap16, int xtran, int ytran,
float rot, float scl, int bits, int wide, int high) {
	Bitmap  bmp = null, bmp2=null;
	byte *ptr;
	Graphics g = null;
	BitmapData data = null;

	// Create the source bitmap, 24 bits/pixel
	bmp = new Bitmap(wide,high,PixelFormat.Format24bppRgb);

	// Copy 8-bit grayscale data into 24-bit RGB
	uint x,y;
	int pixelsize = 3;

	// Lock the bitmap bits.  This permits "unsafe" access to the pixel data
	// We have to use a "PixelFormat" that is compatible with the original
	// pixel data.
	PixelFormat pxformat = bmp.PixelFormat;
	Rectangle rect = new Rectangle(0, 0, wide, high);
	data=bmp.LockBits(rect, ImageLockMode.ReadWrite, pxformat);
	// Pointer to the pixels
	ptr=((byte *)data.Scan0.ToPointer());
	for(y = 0; y < high; ++y){
		for(x = 0; x < wide; ++x){
			// Gray is copied into all three channels, so any one channel recovers it on the way
			// back.
			if(bits==8)
				*ptr = *(bitmap8+(y*wide) + x);
			if(bits==16)
				*ptr = (byte)(*(bitmap16+(y*wide) + x) >> 8);
			*(ptr+1) = *ptr;
			*(ptr+2) = *ptr;
			ptr += pixelsize;
		}
		// Skip row padding, since Stride rounds up to 4 bytes; wide 5 gives 15 pixel bytes and a
		// stride of 16.
		ptr += (data.Stride - (wide * pixelsize));
	}
	// unlock pixels
	bmp.UnlockBits(data);

	// Create destination bitmap, 24 bits/pixel, scaled
	bmp2 = new Bitmap(wide, high, PixelFormat.Format24bppRgb);
	// Draw the source image into the bitmap with the Graphics object
	// transformed to scale, rotate & translate the image to
	// the desired location for superimpose step
	g = Graphics.FromImage(bmp2);
	Matrix mtx = new Matrix();
	PointF pntf = new PointF(wide / 2, high / 2);
	mtx.RotateAt(rot, pntf);
	g.Transform = mtx;
	// TranslateTransform prepends by default, so the translation is applied before the rotation
	// about the centre.
	g.TranslateTransform(xtran,ytran);

	//use high quality rendering for TRS
	g.SmoothingMode = SmoothingMode.HighQuality;

	Rectangle srect = new Rectangle(0, 0, bmp.Width, bmp.Height);
	// Scaling comes from the destination rectangle, anchored at the origin rather than the centre.
	Rectangle drect = new Rectangle(0,0,(int)((float)bmp.Width*scl),(int)((float)bmp.Height*scl));
	g.DrawImage(bmp, drect, srect, GraphicsUnit.Pixel);
	if (bmp != null) {
		// Dispose of any existing bitmap
		bmp.Dispose();
	}
	g.Dispose();

	// Create the source bitmap, 24 bits per pixel
	bmp = new Bitmap(wide, high, PixelFormat.Format24bppRgb);
	// Copy the transformed image back into the new bitmap
	g = Graphics.FromImage(bmp); // create grpx sucker
	Rectangle drect2 = new Rectangle(0, 0, bmp.Width, bmp.Height);
	Rectangle srect2 = new Rectangle(0, 0, bmp.Width, bmp.Height);
	g.DrawImage(bmp2, srect2, drect2, GraphicsUnit.Pixel);
	g.Dispose();
	mtx.Dispose();
	if (bmp2 != null) {
		// Dispose of any existing bitmap
		bmp2.Dispose();
	}

	// convert from rgb to gray -- pxformat should be the same as before
	rect = new Rectangle(0, 0, wide, high);
	data = bmp.LockBits(rect, ImageLockMode.ReadWrite,pxformat);
	// Pointer to pixels (now scaled & transformed)
	ptr = ((byte *)data.Scan0.ToPointer());
	for(y = 0; y < high; ++y)
	{
		for(x = 0; x < wide; ++x){
			if(bits==8)
				*(bitmap8+y*wide+x) = *ptr;
			if(bits==16)
				*(bitmap16+y*wide+x) = (ushort)(*ptr << 8);
			ptr += pixelsize;
		}
		ptr += (data.Stride - (wide * pixelsize));
	}
	// Unlock pixels
	bmp.UnlockBits(data);
	if (bmp != null) {
		// Dispose of any existing bitmap
		bmp.Dispose();
	}
}
}
