/*
 * Reads a whole plane's image bytes into bitmap and reports whether the full length was read.
 * Plane 0 takes offset and length from the main header. Later planes walk the record chain from
 * tiff->startOfSlave, reading each record in three layouts. They then take offset and length from
 * the MCAWSLAVE view of the last record read.
 */
using System.Runtime.InteropServices;

unsafe partial class Module1 {
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ReadTiffPlane(_iobuf* fd, MCA2M* tiff, void* bitmap, uint plane) {
        uint startOfImageBytes = (uint)tiff->startOfImageBytes;
        MCAWSLAVE* slave;
        MCA2RGBX* refim;
        MCA2SX* index;
        uint lengthOfImageBytes = 0;
        uint bytesRead = 0;

        lengthOfImageBytes = (uint)tiff->lengthOfImageBytes;

        fseek(fd, 0, 0);

        if (plane > 0) {
            startOfImageBytes = (uint)tiff->startOfSlave;
            slave = (MCAWSLAVE*)@new((uint)sizeof(MCAWSLAVE));
            index = (MCA2SX*)@new((uint)sizeof(MCA2SX));
            refim = (MCA2RGBX*)@new((uint)sizeof(MCA2RGBX));

            // Each pass may move the offset up to three times. The MCAWSLAVE test runs last, so
            // its nextIFD wins when several tags match. A record matching no tag is read again on
            // the next pass.
            for (int i = 1; i <= plane; i++) {
                //read ifd's
                fseek(fd, (int)startOfImageBytes, 0);
                fread(index, (uint)sizeof(MCA2SX), 1, fd);
                fseek(fd, (int)startOfImageBytes, 0);
                fread(refim, (uint)sizeof(MCA2RGBX), 1, fd);
                fseek(fd, (int)startOfImageBytes, 0);
                fread(slave, (uint)sizeof(MCAWSLAVE), 1, fd);

                //skip any axial images if any
                if (index->Tagtype == 3) {
                    startOfImageBytes = (uint)index->nextIFD;
                }
                if (refim->Tagtype == 2) {
                    startOfImageBytes = (uint)refim->nextIFD;
                }
                if (slave->Tagtype == 1) {
                    startOfImageBytes = (uint)slave->nextIFD;
                }
            }
            // No Tagtype check here: the last record's fields are read in the MCAWSLAVE layout
            // whatever its type.
            startOfImageBytes = (uint)slave->startOfImageBytes;
            lengthOfImageBytes = (uint)slave->lengthOfImageBytes;
            delete(slave);
            delete(index);
            delete(refim);
            slave = null;
            index = null;
            refim = null;
        }

        fseek(fd, (int)startOfImageBytes, 0);
        bytesRead = fread(bitmap, 1, lengthOfImageBytes, fd);
        if (bytesRead != lengthOfImageBytes) {
            bytesRead = 0;
            return false;
        }
        return true;
    }
}
