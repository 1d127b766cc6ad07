unsafe partial class Module1 {
    /// <summary>
    /// Walks the record chain from mTiff-&gt;startOfSlave plane times, reading each record in the
    /// MCA2SX, MCA2RGBX and MCAWSLAVE layouts; the caller's slave buffer holds the third. Tagtype
    /// 3, 2 or 1 in the matching view moves to nextIFD, and a later match overrides an earlier one.
    /// The last hop is then undone and that record is reread into slave. It returns slave, or null
    /// if slave is null or the final read falls short.
    /// </summary>
    internal static MCAWSLAVE* ReadSlaveTiffHeader(_iobuf* fd, MCA2M* mTiff, MCAWSLAVE* slave, uint plane) {
        if (slave == null) {
            return null;
        }

        // find slave in mca image file
        uint startOfSlave = (uint)mTiff->startOfSlave;
        int prevIFDoffset = 0;

        fseek(fd, 0, 0);

        MCA2SX* index = (MCA2SX*)@new((uint)sizeof(MCA2SX));
        MCA2RGBX* refl = (MCA2RGBX*)@new((uint)sizeof(MCA2RGBX));

        for (int i = 1; i <= plane; i++) {
            fseek(fd, (int)startOfSlave, 0);
            fread(index, (uint)sizeof(MCA2SX), 1, fd);

            fseek(fd, (int)startOfSlave, 0);
            fread(refl, (uint)sizeof(MCA2RGBX), 1, fd);

            fseek(fd, (int)startOfSlave, 0);
            fread(slave, (uint)sizeof(MCAWSLAVE), 1, fd);

            //skip any axial images if any
            if (index->Tagtype == 3) {
                prevIFDoffset = index->nextIFD - (int)startOfSlave;
                startOfSlave = (uint)index->nextIFD;
            }
            if (refl->Tagtype == 2) {
                prevIFDoffset = refl->nextIFD - (int)startOfSlave;
                startOfSlave = (uint)refl->nextIFD;
            }
            if (slave->Tagtype == 1) {
                prevIFDoffset = slave->nextIFD - (int)startOfSlave;
                startOfSlave = (uint)slave->nextIFD;
            }

        }
        delete(index);
        delete(refl);
        index = null;
        refl = null;

        // For plane 0 the hop stays 0, so the first record in the chain is read.
        startOfSlave -= (uint)prevIFDoffset;
        fseek(fd, (int)startOfSlave, 0);
        if (fread(slave, (uint)sizeof(MCAWSLAVE), 1, fd) != 1) {
            return null;
        }
        return slave;
    }
}
