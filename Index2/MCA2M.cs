using System.Runtime.InteropServices;

// The MCA file is a little-endian TIFF: the master image (header and IFD0, 1122 bytes), then one
// 524-byte IFD per further plane. The structs are read raw from the file, so each field sits at the
// value of its IFD entry ({ushort tag, ushort type, int count, int value}, entries from offset 2
// of an IFD, 12 bytes each). Tagtype is the NewSubfileType (254) value of a plane's IFD: 1 for a
// slave plane, 2 for a reflectance plane, 3 for an index plane with its own colour map.

// C runtime FILE, only handed between fopen and the other C runtime calls.
internal struct _iobuf
{
}

[StructLayout(LayoutKind.Explicit, Size = 1122)]
internal struct MCA2M
{
    [FieldOffset(0)] internal ushort byteOrder;      // "II"
    [FieldOffset(2)] internal ushort version;        // 42
    [FieldOffset(4)] internal int firstIFD;          // 8
    [FieldOffset(8)] internal ushort entries;        // 11
    [FieldOffset(30)] internal int pixels_wide;      // 256 ImageWidth
    [FieldOffset(42)] internal int pixels_high;      // 257 ImageLength
    [FieldOffset(54)] internal int bits_per_pixel;   // 258 BitsPerSample
    [FieldOffset(90)] internal int startOfImageBytes;    // 273 StripOffsets
    [FieldOffset(126)] internal int lengthOfImageBytes;  // 279 StripByteCounts
    [FieldOffset(134)] internal int lengthOfColorMap;    // 320 ColorMap count (16-bit values)
    [FieldOffset(138)] internal int startOfColorMap;     // 320 ColorMap offset
    [FieldOffset(142)] internal int startOfSlave;        // next IFD: the first plane after the master
}

[StructLayout(LayoutKind.Explicit, Size = 524)]
internal struct MCAWSLAVE
{
    [FieldOffset(0)] internal ushort entries;        // 10
    [FieldOffset(10)] internal int Tagtype;          // 254 NewSubfileType: 1
    [FieldOffset(82)] internal int startOfImageBytes;
    [FieldOffset(118)] internal int lengthOfImageBytes;
    [FieldOffset(122)] internal int nextIFD;
}

[StructLayout(LayoutKind.Explicit, Size = 524)]
internal struct MCA2RGBX
{
    [FieldOffset(0)] internal ushort entries;        // 10
    [FieldOffset(10)] internal int Tagtype;          // 2
    [FieldOffset(82)] internal int startOfImageBytes;
    [FieldOffset(118)] internal int lengthOfImageBytes;
    [FieldOffset(122)] internal int nextIFD;
}

[StructLayout(LayoutKind.Explicit, Size = 524)]
internal struct MCA2SX
{
    [FieldOffset(0)] internal ushort entries;        // 11: the ten of a slave and the ColorMap
    [FieldOffset(10)] internal int Tagtype;          // 3
    [FieldOffset(82)] internal int startOfImageBytes;
    [FieldOffset(118)] internal int lengthOfImageBytes;
    [FieldOffset(126)] internal int lengthOfColorMap;
    [FieldOffset(130)] internal int startOfColorMap;
    [FieldOffset(134)] internal int nextIFD;
}
