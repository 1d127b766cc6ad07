using System.Runtime.InteropServices;

unsafe partial class Module1 {
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool WriteTiffPlane(_iobuf* fd, MCA2M* myTiff, void* bitmap, int plane) {
        byte* pbitmap = (byte*)bitmap;
        int planeBytes, offset, written;

        // bits(16 bits per pixel), and padded to a BYTE boundary per scan line
        planeBytes = myTiff->pixels_high * myTiff->pixels_wide * ((myTiff->bits_per_pixel + 7) / 8);

        // HEADER
        offset = 1122;
        // IMAGEBYTES
        offset += myTiff->bits_per_pixel;
        for (int i = 1; i <= plane; i++) {
            offset += planeBytes; // SKIP PREVIOUS IMAGE(s)
            offset += 524; // SLAVE
            offset += myTiff->bits_per_pixel;
        }

        //write image to disk
        fseek(fd, offset, 0);
        written = (int)fwrite(bitmap, 1, (uint)planeBytes, fd);
        if (written != planeBytes) {
            written = 0;
            return false;
        }
        return true;
    }
}
