/*
 * Reads one plane's raw image bytes into bitmap and reports whether the full length arrived. Plane
 * 0 uses the image offset and length in the main header. Later planes walk the record chain from
 * tiff->startOfSlave as ReadIndexHeader does. For those planes, the last record read gives the
 * image location, and its header is copied into index.
 */
using System.Runtime.InteropServices;

unsafe partial class Module1 {
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ReadIndexPlane(_iobuf* fd, MCA2M* tiff, MCA2SX* index, byte* bitmap, uint plane) {
        // Get the bitmap data for the first, topmost layer
        fseek(fd, 0, 0);

        if (plane == 0) {
            fseek(fd, tiff->startOfImageBytes, 0);
            uint bytesRead = fread(bitmap, 1, (uint)tiff->lengthOfImageBytes, fd);
            // On a short read false is returned and bitmap may hold part of the data.
            if ((int)bytesRead != tiff->lengthOfImageBytes) {
                bytesRead = 0;
                return false;
            }
            return true;
        }
        else if (plane > 0) {
            uint startOfImageBytes = (uint)tiff->startOfSlave;
            MCA2SX* a_index = (MCA2SX*)@new((uint)sizeof(MCA2SX));
            MCA2RGBX* refim = (MCA2RGBX*)@new((uint)sizeof(MCA2RGBX));

            uint lengthOfImageBytes = 0;
            uint bytesRead = 0;
            // A record matching neither tag leaves the offset unchanged, so later passes reread
            // the same record.
            for (int i = 1; i <= plane; i++) {
                // Read in the ifd's
                fseek(fd, (int)startOfImageBytes, 0);
                fread(a_index, (uint)sizeof(MCA2SX), 1, fd);
                fseek(fd, (int)startOfImageBytes, 0);
                fread(refim, (uint)sizeof(MCA2RGBX), 1, fd);

                // Skip any axial images if any
                if (a_index->Tagtype == 3) {
                    startOfImageBytes = (uint)a_index->nextIFD;
                }
                if (refim->Tagtype == 2) {
                    startOfImageBytes = (uint)refim->nextIFD;
                }
            }

            // These tests use the records from the final pass, so the plane-th record supplies
            // offset and length; when both tags match, the MCA2RGBX view is applied last and wins.
            if (a_index->Tagtype == 3) {
                startOfImageBytes = (uint)a_index->startOfImageBytes;
                lengthOfImageBytes = (uint)a_index->lengthOfImageBytes;
                memcpy(index, a_index, (uint)sizeof(MCA2SX));
            }
            if (refim->Tagtype == 2) {
                startOfImageBytes = (uint)refim->startOfImageBytes;
                lengthOfImageBytes = (uint)refim->lengthOfImageBytes;
                memcpy(index, refim, (uint)sizeof(MCA2RGBX));
            }

            delete(a_index);
            delete(refim);
            a_index = null;
            refim = null;

            // If neither tag matched, the length stays 0, nothing is read, and the call returns
            // true.
            fseek(fd, (int)startOfImageBytes, 0);
            bytesRead = fread(bitmap, 1, lengthOfImageBytes, fd);
            if (bytesRead != lengthOfImageBytes) {
                bytesRead = 0;
                return false;
            }
        }
        return true;
    }
}
