/*
 * Reads one 8- or 16-bit sample into pixel from a plane's image data, where spot is a byte offset
 * into that data.
 */
using System.Runtime.InteropServices;

unsafe partial class Module1 {
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ReadTiffPixel(_iobuf* fd, MCA2M* tiff, void* pixel, uint spot, uint plane, int bits) {
        uint startOfImageBytes = (uint)tiff->startOfImageBytes + spot;
        MCAWSLAVE* slave;
        uint bytes = 0;
        uint bytesRead = 0;

        // Any other bits value leaves bytes at 0, so nothing is read and the call returns true.
        if (bits == 8)
            bytes = 1;

        if (bits == 16)
            bytes = 2;

        fseek(fd, 0, 0);

        if (plane > 0) {
            startOfImageBytes = (uint)tiff->startOfSlave;
            slave = (MCAWSLAVE*)@new((uint)sizeof(MCAWSLAVE));

            // Follows nextIFD plane times without checking Tagtype, reading each record as
            // MCAWSLAVE; the last one read supplies the image start.
            for (int i = 1; i <= plane; i++) {
                // Slave TIFF IFD
                fseek(fd, (int)startOfImageBytes, 0);
                fread(slave, (uint)sizeof(MCAWSLAVE), 1, fd);
                startOfImageBytes = (uint)slave->nextIFD;
            }
            startOfImageBytes = (uint)slave->startOfImageBytes + spot;
            delete(slave);
            slave = null;
        }

        // Move to the SPOTDATA and read either 1 or 2 bytes for the specified spot
        fseek(fd, (int)startOfImageBytes, 0);
        bytesRead = fread(pixel, 1, bytes, fd);
        if (bytesRead != bytes) {
            bytesRead = 0;
            return false;
        }
        return true;
    }
}
