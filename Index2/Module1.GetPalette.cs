unsafe partial class Module1 {
    /// <summary>
    /// Builds a 256-entry ARGB palette in pal from a 16-bit colour map in the file. Plane 0 takes
    /// the map's offset and length from tiff, any other plane from index. The map is read into a
    /// scratch buffer, reduced to 8 bits per channel, and the buffer is released.
    /// </summary>
    internal static void GetPalette(_iobuf* f, MCA2M* tiff, MCA2SX* index, uint plane, int* pal) {
        ushort* g = default;

        if (plane == 0) {
            // Read in the grayscale reflection logical map intensity table
            int PaletteOffset = tiff->startOfColorMap;
            int length = tiff->lengthOfColorMap;
            // The buffer holds at least 768 two-byte entries, so the red, green and blue blocks
            // indexed below exist even when the stored map is shorter.
            uint count = (uint)length < 768u ? 768u : (uint)length;
            int size;
            if (count <= int.MaxValue)
                size = (int)(count * 2);
            else
                size = -1;
            g = (ushort*)@new((uint)size);
            for (int j = 0; j < 768; j++)
                g[j] = 0;
            fseek(f, PaletteOffset, 0);
            fread(g, 2, (uint)length, f);
        }

        if (plane > 0) {
            // Store plane 1 color table in palette[] array
            int PaletteOffset = index->startOfColorMap;
            int length = index->lengthOfColorMap;
            uint count = (uint)length < 768u ? 768u : (uint)length;
            int size;
            if (count <= int.MaxValue)
                size = (int)(count * 2);
            else
                size = -1;
            g = (ushort*)@new((uint)size);
            for (int j = 0; j < 768; j++)
                g[j] = 0;
            fseek(f, PaletteOffset, 0);
            fread(g, 2, (uint)length, f);
        }

        // We need 3, 8 bit components instead of 3,16 bit components
        for (int i = 0; i < 256; i++) {
            short r, g1, b;
            r = (short)(g[i] >> 8);
            g1 = (short)(g[i + 256] >> 8);
            b = (short)(g[i + 512] >> 8);
            // Alpha 0xFF, then the high byte of each channel: g[i]=0xABCD, g[i+256]=0x1200,
            // g[i+512]=0xFF00 gives 0xFFAB12FF.
            pal[i] = unchecked((int)0xff000000) + (r << 16) + (g1 << 8) + b;
        }
        delete(g);
    }
}
