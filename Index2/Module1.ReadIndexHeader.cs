unsafe partial class Module1 {
    /// <summary>
    /// Finds the plane-th record in the chain starting at tiff-&gt;startOfSlave and loads it into
    /// index as an MCA2SX. It returns null if index is null or the final read falls short. Each hop
    /// reads the current record in two layouts. Tagtype 3 in the MCA2SX view or 2 in the MCA2RGBX
    /// view moves to nextIFD and remembers the hop length.
    /// </summary>
    internal static MCA2SX* ReadIndexHeader(_iobuf* fd, MCA2M* tiff, MCA2SX* index, uint plane) {
        if (index == null) {
            return null;
        }

        // find slave in mca image file
        uint startOfSlave = (uint)tiff->startOfSlave;
        int prevIFDoffset = 0;

        fseek(fd, 0, 0);

        MCA2SX* a_index = (MCA2SX*)@new((uint)sizeof(MCA2SX));
        MCA2RGBX* refl = (MCA2RGBX*)@new((uint)sizeof(MCA2RGBX));

        for (int i = 1; i <= plane; i++) {
            fseek(fd, (int)startOfSlave, 0);
            fread(a_index, (uint)sizeof(MCA2SX), 1, fd);

            fseek(fd, (int)startOfSlave, 0);
            fread(refl, (uint)sizeof(MCA2RGBX), 1, fd);

            if (a_index->Tagtype == 3) {
                prevIFDoffset = a_index->nextIFD - (int)startOfSlave;
                startOfSlave = (uint)a_index->nextIFD;
                memcpy(index, a_index, (uint)sizeof(MCA2SX));
            }
            if (refl->Tagtype == 2) {
                prevIFDoffset = refl->nextIFD - (int)startOfSlave;
                startOfSlave = (uint)refl->nextIFD;
                memcpy(index, refl, (uint)sizeof(MCA2RGBX));
            }
        }
        delete(a_index);
        delete(refl);
        a_index = null;
        refl = null;

        // Undoes the last hop to land on the last record read. Starting at 2000 with nextIFD 5000
        // gives a hop of 3000, and 5000 - 3000 = 2000.
        startOfSlave -= (uint)prevIFDoffset;
        fseek(fd, (int)startOfSlave, 0);
        if (fread(index, (uint)sizeof(MCA2SX), 1, fd) != 1) {
            return null;
        }
        return index;
    }
}
