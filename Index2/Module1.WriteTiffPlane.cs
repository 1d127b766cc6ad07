using System.Runtime.InteropServices;

unsafe partial class Module1 {
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool WriteTiffPlane(_iobuf* fd, MCA2M* myTiff, void* bitmap, int plane) {
        byte* pbitmap = (byte*)bitmap;
        int length1, p, length2;

        // bits(16 bits per pixel), and padded to a BYTE boundary per scan line
        length1 = myTiff->pixels_high * myTiff->pixels_wide * ((myTiff->bits_per_pixel + 7) / 8);

        // HEADER
        p = 1122;
        // IMAGEBYTES
        p += myTiff->bits_per_pixel;
        for (int i = 1; i <= plane; i++) {
            p += length1; // SKIP PREVIOS IMAGE(s)
            p += 524; // SLAVE
            p += myTiff->bits_per_pixel;
        }

        //write image to disk
        fseek(fd, p, 0);
        length2 = (int)fwrite(bitmap, 1, (uint)length1, fd);
        if (length2 != length1) {
            length2 = 0;
            return false;
        }
        return true;
    }
}
