using System;
using System.IO;

/// <summary>
/// The module's FAT32 formatter. It writes the boot sector and its backup, the FSInfo sector and
/// its backup, two empty FATs and an empty root directory at cluster 2, straight onto what the
/// path names: a device (e.g. /dev/sdb1) or a disk-image file, whose length is the volume size.
/// </summary>
internal static class Format32
{
    /// <summary>
    /// Formats the volume vol with @as sectors per cluster; 0 picks the usual size for the volume
    /// (1 up to 260 MB, 8 up to 8 GB, 16 up to 16 GB, 32 up to 32 GB, else 64). Returns 1 when done.
    /// </summary>
    internal unsafe static int format_volume(string vol, int @as)
    {
        const uint BytesPerSect = 512;
        const uint ReservedSecCnt = 32;
        const uint NumFATs = 2;

        FileStream volume = new FileStream(vol, FileMode.Open, FileAccess.ReadWrite);
        // A device reports no length, so the size is where its end lies.
        uint TotalSectors = (uint)(volume.Seek(0L, SeekOrigin.End) / BytesPerSect);
        uint SecPerClus = (uint)@as;
        if (SecPerClus == 0)
        {
            SecPerClus = TotalSectors <= 532480u ? 1u : TotalSectors <= 16777216u ? 8u : TotalSectors <= 33554432u ? 16u : TotalSectors <= 67108864u ? 32u : 64u;
        }
        uint FatSize = Module1.get_fat_size_sectors(TotalSectors, ReservedSecCnt, SecPerClus, NumFATs, BytesPerSect);
        uint Clusters = (TotalSectors - ReservedSecCnt - NumFATs * FatSize) / SecPerClus;
        DateTime now = DateTime.Now;
        uint VolumeId = (uint)(now.Day + (now.Month << 8) + now.Millisecond / 10 + (now.Second << 8)) | (uint)(now.Minute + (now.Hour << 8) + now.Year) << 16;

        byte[] boot = new byte[BytesPerSect];
        byte[] info = new byte[BytesPerSect];
        fixed (byte* b = boot, f = info)
        {
            b[0] = 0xEB; b[1] = 0x58; b[2] = 0x90;
            for (int i = 0; i < 8; i++)
            {
                b[3 + i] = (byte)"MSWIN4.1"[i];
                b[82 + i] = (byte)"FAT32   "[i];
            }
            *(ushort*)(b + 11) = (ushort)BytesPerSect;
            b[13] = (byte)SecPerClus;
            *(ushort*)(b + 14) = (ushort)ReservedSecCnt;
            b[16] = (byte)NumFATs;
            b[21] = 0xF8;                       // fixed disk
            *(ushort*)(b + 24) = 63;            // sectors per track
            *(ushort*)(b + 26) = 255;           // heads
            *(uint*)(b + 32) = TotalSectors;
            *(uint*)(b + 36) = FatSize;
            *(uint*)(b + 44) = 2;               // root directory cluster
            *(ushort*)(b + 48) = 1;             // FSInfo sector
            *(ushort*)(b + 50) = 6;             // backup boot sector
            b[64] = 0x80;
            b[66] = 0x29;
            *(uint*)(b + 67) = VolumeId;
            for (int i = 0; i < 11; i++)
            {
                b[71 + i] = (byte)"NO NAME    "[i];
            }
            b[510] = 0x55; b[511] = 0xAA;

            *(uint*)f = 0x41615252;
            *(uint*)(f + 484) = 0x61417272;
            *(uint*)(f + 488) = Clusters - 1;   // the root directory takes one cluster
            *(uint*)(f + 492) = 3;              // next free cluster
            *(uint*)(f + 508) = 0xAA550000;
        }

        // Reserved sectors, FATs and the root cluster are zeroed, then the set sectors written.
        byte[] zero = new byte[BytesPerSect * SecPerClus];
        volume.Seek(0L, SeekOrigin.Begin);
        for (uint s = 0; s < ReservedSecCnt + NumFATs * FatSize + SecPerClus; s += SecPerClus)
        {
            volume.Write(zero, 0, zero.Length);
        }
        volume.Seek(0L, SeekOrigin.Begin);
        volume.Write(boot, 0, boot.Length);
        volume.Write(info, 0, info.Length);
        volume.Seek(6L * BytesPerSect, SeekOrigin.Begin);
        volume.Write(boot, 0, boot.Length);
        volume.Write(info, 0, info.Length);

        // FAT entries 0 and 1 are reserved; entry 2, the root directory, ends its chain.
        byte[] fat = new byte[12];
        BitConverter.GetBytes(0x0FFFFFF8).CopyTo(fat, 0);
        BitConverter.GetBytes(0x0FFFFFFF).CopyTo(fat, 4);
        BitConverter.GetBytes(0x0FFFFFFF).CopyTo(fat, 8);
        for (uint i = 0; i < NumFATs; i++)
        {
            volume.Seek((long)(ReservedSecCnt + i * FatSize) * BytesPerSect, SeekOrigin.Begin);
            volume.Write(fat, 0, fat.Length);
        }
        volume.Close();
        return 1;
    }
}
