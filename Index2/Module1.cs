/*
 * Works on 10-bit image samples: it widens 8-bit and packed 3-byte input to 10 bits, spreads a row
 * of alternating-colour samples into 3-ushort pixels and fills missing channels from horizontal
 * and vertical neighbours, applies a percent colour matrix and YUV conversions, runs an 8x8
 * integer transform in place, and codes bitmaps by splitting each row into even and odd columns
 * and packing their differences with a prefix code. The row functions share rowPixels, rowCount
 * and sampleMax, which must be set before use, and xformPix reads the matrix fields. Decoding
 * keeps its bit reader in the statics fb, fc and fd; DecodeDiffRow resets them for each row before
 * getNextValue and runValue read through them, so only one decode can use them at a time. The
 * kernel32 and C runtime imports and the structs at the end cover memory, files, device control,
 * timing and time of day.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;

internal partial class Module1
{
    // Row geometry and sample ceiling for InterpolateRows, DemosaicRow and CopyImageBorders.
    internal static int rowPixels;
    /// <summary>
    /// Read only by CopyImageBorders in this class; InterpolateRows and DemosaicRow work on one row
    /// at a time and use rowPixels alone.
    /// </summary>
    internal static int rowCount;
    /// <summary>
    /// Ceiling for every sample DemosaicRow writes: with sampleMax 1023, an input of 1100 is
    /// written as 1023, and so is the average 1060 of 1020 and 1100.
    /// </summary>
    internal static ushort sampleMax;

    // xformPix: 3x3 colour matrix and channel gains, all in percent.
    internal static int redFromBlue, redFromGreen, redFromRed;
    /// <summary>
    /// Each output channel is (FromBlue*b + FromGreen*g + FromRed*r)/100, so 100 for redFromRed,
    /// greenFromGreen and blueFromBlue with 0 elsewhere leaves a pixel unchanged before the gains.
    /// </summary>
    internal static int greenFromBlue, greenFromGreen, greenFromRed;
    internal static int blueFromBlue, blueFromGreen, blueFromRed;
    /// <summary>
    /// Gains scale each channel after the matrix, with 100 as unity: redGain 150 turns a red of 400
    /// into 600 before the 0..1023 clamp.
    /// </summary>
    internal static int redGain, greenGain, blueGain;

    // idct_int32: butterfly temporaries, and ca, the centre of a clip table for -512..511.
    internal static long bo, bp, bq, br, bs, bt, bu, bv, bw, bz;
    internal unsafe static short* bx;
    /// <summary>
    /// ca[i] is valid for negative i because ca points 512 entries into its table.
    /// </summary>
    internal unsafe static short* ca;

    // Bit reader of DecodeDiffRow: bits left in fc, the accumulator, and fd, the next word.
    internal static ushort fb;
    /// <summary>
    /// Unread bits sit at the top of fc, so the next bit to read is always bit 31, and fb says how
    /// many of the top bits are valid.
    /// </summary>
    internal static uint fc;
    /// <summary>
    /// Points at the word after the last one merged into fc; each refill reads it and moves it on
    /// by one word.
    /// </summary>
    internal unsafe static ushort* fd;

    /// <summary>
    /// Runs once before the first use of any Module1 member, so ca is ready before idct_int32 runs.
    /// The table is unmanaged memory from Marshal.AllocHGlobal, which the garbage collector does
    /// not move, so a raw pointer into it stays valid.
    /// </summary>
    unsafe static Module1()
    {
        // The column pass of idct_int32 can index ca from -512 to 511; results clip to -256..255.
        short* table = (short*)Marshal.AllocHGlobal(1024 * sizeof(short));
        for (int i = -512; i < 512; i++)
        {
            // Index i+512 maps -512..511 onto 0..1023; for example, i = -300 stores -256, i = 100
            // stores 100 and i = 400 stores 255.
            table[i + 512] = (short)(i < -256 ? -256 : (i > 255 ? 255 : i));
        }
        // Centring ca lets idct_int32 index it directly with a signed result, so ca[-300] and
        // ca[400] read the clipped values -256 and 255.
        ca = table + 512;
    }

    /// <summary>
    /// The kernel32 imports use StdCall and SetLastError = true, so after a failed call
    /// Marshal.GetLastWin32Error returns the Win32 error code the function set.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* GlobalFree(void* p0);
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GlobalUnlock(void* p0);
    /// <summary>
    /// Returns milliseconds since system start as a 32-bit count that wraps to zero after about
    /// 49.7 days; a difference of two readings taken in uint arithmetic stays correct across one
    /// wrap.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetTickCount();
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* GlobalLock(void* p0);
    /// <summary>
    /// p0 takes the allocation flags and p1 the size in bytes. The returned handle is turned into a
    /// usable pointer with GlobalLock, then released with GlobalUnlock and GlobalFree.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* GlobalAlloc(uint p0, uint p1);
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CloseHandle(void* p0);
    /// <summary>
    /// p0 is a device handle such as one from CreateFileW, p1 the control code, p2 and p3 the input
    /// buffer and its size, and p4 and p5 the output buffer and its size; p6 receives the number of
    /// bytes returned, and a zero result means failure.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeviceIoControl(void* p0, uint p1, void* p2, uint p3, void* p4, uint p5, uint* p6, _OVERLAPPED* p7);
    /// <summary>
    /// p0 is a null-terminated UTF-16 path; the other arguments are access, share mode, security
    /// attributes, creation disposition, flags and a template handle. Failure returns
    /// INVALID_HANDLE_VALUE (-1) rather than null, and the handle is released with CloseHandle.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);
    /// <summary>
    /// Writes the current tick count into QuadPart. Dividing the difference of two readings by the
    /// QueryPerformanceFrequency value gives seconds, so 3,000,000 ticks at 10,000,000 per second
    /// is 0.3 s.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int QueryPerformanceCounter(_LARGE_INTEGER* p0);
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int QueryPerformanceFrequency(_LARGE_INTEGER* p0);
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* VirtualAlloc(void* p0, uint p1, uint p2, uint p3);
    /// <summary>
    /// p2 is the byte count and p3 receives how many bytes were written, which can be fewer than
    /// p2, so a caller checks both the result and p3.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);
    /// <summary>
    /// p1 holds the low 32 bits of the signed move, p2 optionally points at the high 32 bits and
    /// receives the high part of the new position, and p3 picks the origin. The return value is the
    /// low 32 bits of the new position.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint SetFilePointer(void* p0, int p1, int* p2, uint p3);
    /// <summary>
    /// The C runtime's exit uses Cdecl, unlike the kernel32 imports; it ends the process and does
    /// not return.
    /// </summary>
    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void exit(int p0);
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* LocalFree(void* p0);
    /// <summary>
    /// With the allocate-buffer flag, p4 is passed as the address of a pointer that receives a
    /// system-allocated text buffer, later released with LocalFree. The result is the number of
    /// characters written, or zero on failure.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint FormatMessageW(uint p0, void* p1, uint p2, uint p3, char* p4, uint p5, sbyte** p6);
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();
    /// <summary>
    /// Fills _SYSTEMTIME with the local date and time, as eight ushort fields in the order declared
    /// below.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetLocalTime(_SYSTEMTIME* p0);
    /// <summary>
    /// Suspends the calling thread for at least p0 milliseconds.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImplAttribute(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);
    /// <summary>
    /// Converts one 10-bit YUV sample to RGB and writes blue to rgbTriplet[0], green to [1] and red
    /// to [2]. Y is offset by 64 and U and V by 512, each channel uses fixed-point weights scaled
    /// by 256 with +128 for rounding, and each result is clamped to 0..1023. For Y=940 and U=V=512:
    /// y=876, luma=261048, and (261048+128)&gt;&gt;8 = 1020 for all three channels.
    /// </summary>
    internal unsafe static void YuvToRgb(ushort* rgbTriplet, int Y, int U, int V)
    {
        ushort* redPtr = (ushort*)((byte*)rgbTriplet + 4);
        ushort* greenPtr = (ushort*)((byte*)rgbTriplet + 2);
        int y = Y - 64;
        int u = U - 512;
        int v = V - 512;
        // luma is shared by all three channels, so it is computed once.
        int luma = y * 298;
        // + binds tighter than >>, so the rounding term is added before the shift and the sum is
        // divided by 256, rounding to nearest.
        int red = luma + v * 409 + 128 >> 8;
        if (red > 1023)
        {
            red = 1023;
        }
        else if (red < 0)
        {
            red = 0;
        }
        *(short*)redPtr = (short)red;
        int green = luma + (u * -100 - v * 208) + 128 >> 8;
        if (green > 1023)
        {
            green = 1023;
        }
        else if (green < 0)
        {
            green = 0;
        }
        *(short*)greenPtr = (short)green;
        int blue = luma + u * 516 + 128 >> 8;
        if (blue > 1023)
        {
            blue = 1023;
        }
        else if (blue < 0)
        {
            blue = 0;
        }
        *(short*)rgbTriplet = (short)blue;
    }

    /// <summary>
    /// Converts packed Y,U,V triplets in place; pixSize counts ushorts, not pixels.
    /// </summary>
    internal unsafe static void ConvertYuvToRgb(ushort* data, int pixSize)
    {
        if (0 < pixSize)
        {
            // Rounds up: pixSize 9 gives 3 triplets and pixSize 10 gives 4. The do-while needs at
            // least one triplet, which the pixSize > 0 test guarantees.
            uint triplets = (uint)(pixSize - 1) / 3u + 1u;
            do
            {
                // In-place conversion works because YuvToRgb receives Y, U and V by value before
                // it overwrites the same three ushorts.
                YuvToRgb(data, *data, *(ushort*)((byte*)data + 2), *(ushort*)((byte*)data + 4));
                data = (ushort*)((byte*)data + 6);
            }
            while (--triplets > 0);
        }
    }

    /// <summary>
    /// Makes size 10-bit samples from 3-byte groups. Each sample is the group's middle byte times
    /// 4, plus the low two bits of (middle minus first byte); the third byte is not read. For bytes
    /// 0x11 and 0x20: 32*4 + (15 &amp; 3) = 131.
    /// </summary>
    internal unsafe static void Expand24to10(ushort* procData, byte* rawData, int size)
    {
        ushort* dst = procData;
        if (0 < size)
        {
            // src starts at the middle byte, so src-1 reaches the first byte of the same group.
            byte* src = rawData + 1;
            int count = size;
            do
            {
                byte middle = *src;
                *(short*)dst = (short)(middle * 4 + ((middle - *(src - 1)) & 3));
                dst++;
                src += 3;
            }
            while (--count > 0);
        }
    }

    /// <summary>
    /// Scales 8-bit samples to 10 bits by shifting left 2, so 255 becomes 1020 and the low two bits
    /// are always zero.
    /// </summary>
    internal unsafe static void expand8to10(ushort* procData, byte* rawData, int size)
    {
        byte* src = rawData;
        ushort* dst = procData;
        if (0 < size)
        {
            int count = size;
            do
            {
                *(short*)dst = (short)(*src << 2);
                dst++;
                src++;
            }
            while (--count > 0);
        }
    }

    /// <summary>
    /// Fills in the missing colour samples of outRow from the rows directly above and below, two
    /// pixels per loop step. Pixels are 3 ushorts (6 bytes), and bytesPerRow is in ushorts, because
    /// every row offset is bytesPerRow*2 bytes. The row before and the row after outRow must both
    /// exist. rowPixels bounds every loop.
    /// </summary>
    internal unsafe static void InterpolateRows(ushort* outRow, uint bytesPerRow, int rowNumber, int order)
    {
        // channel receives the vertical average on rows of one phase and otherChannel on rows of
        // the other. Order 0 gives channel 0 and otherChannel 2; any other order swaps them.
        ushort channel = 0;
        ushort otherChannel = 2;
        if (order != 0)
        {
            channel = 2;
            otherChannel = 0;
        }
        // With order 0, even rows take this branch and odd rows the else branch; order 1 reverses
        // that.
        if (((rowNumber ^ order) & 1) == 0)
        {
            ushort num3 = 0;
            // ptr points at the start of the row above; offsets of bytesPerRow*2 and bytesPerRow*4
            // bytes from it reach outRow and the row below.
            ushort* ptr = (ushort*)((byte*)outRow - (nint)(bytesPerRow * 2));
            if (0 < rowPixels)
            {
                int num4 = channel * 2;
                // p and ptr2 sit on the green of pixel 1 above and below, and p2 on the green of
                // pixel 2 in outRow. num5 = channel*2-14 brings p2 back to pixel 0's channel, so
                // the averaged write lands on even pixels.
                ushort* p = (ushort*)((byte*)ptr + 8);
                ushort* ptr2 = (ushort*)((byte*)ptr + (nint)(bytesPerRow * 4) + 8);
                ushort* p2 = (ushort*)((byte*)ptr + (nint)(bytesPerRow * 2) + 14);
                int num5 = num4 - 14;
                do
                {
                    *(short*)((nint)num5 + (nint)p2) = (short)(*(ushort*)((nint)num4 - 8 + (nint)p) + *(ushort*)((nint)num4 - 8 + (nint)ptr2) + 1 >> 1);
                    // Edge test on odd pixels: when the green difference between pixels n-1 and
                    // n+1 exceeds the vertical one at pixel n, pixel n's green becomes the
                    // vertical average. Greens 100 and 140 beside it and 118 and 122 above and
                    // below give 40 > 4, so green becomes 120.
                    if ((uint)Math.Abs(*(ushort*)((byte*)p2 - 12) - *p2) > (uint)Math.Abs(*p - *ptr2))
                    {
                        *(short*)((byte*)p2 - 6) = (short)((*ptr2 + *p + 1) / 2);
                    }
                    ptr2 = (ushort*)((byte*)ptr2 + 12);
                    p = (ushort*)((byte*)p + 12);
                    p2 = (ushort*)((byte*)p2 + 12);
                    num3 += 2;
                }
                while (num3 < rowPixels);
            }
            // The second pass does the odd pixels: the same channel of pixels 1, 3, ... becomes
            // the rounded mean of the pixels above and below, so 100 and 103 give (203+1)>>1 =
            // 102.
            ushort* ptr3 = (ushort*)((byte*)outRow + 6);
            ushort num6 = 0;
            ushort* ptr4 = (ushort*)((byte*)ptr3 - (nint)(bytesPerRow * 2));
            ushort* ptr5 = (ushort*)((nint)(bytesPerRow * 2) + (byte*)ptr3);
            if (0 < rowPixels)
            {
                int num7 = channel * 2;
                ushort* ptr6 = (ushort*)((nint)num7 + (byte*)ptr3);
                ushort* ptr7 = (ushort*)((nint)num7 + (byte*)ptr4);
                ushort* ptr8 = (ushort*)((nint)num7 + (byte*)ptr5);
                do
                {
                    *(short*)ptr6 = (short)(*ptr7 + *ptr8 + 1 >> 1);
                    ptr6 = (ushort*)((byte*)ptr6 + 12);
                    ptr7 = (ushort*)((byte*)ptr7 + 12);
                    ptr8 = (ushort*)((byte*)ptr8 + 12);
                    num6 += 2;
                }
                while (num6 < rowPixels);
            }
        }
        else
        {
            // On rows of the other phase, the vertical average goes into the channel chosen by
            // otherChannel rather than channel.
            ushort num9 = 0;
            ushort* ptr = (ushort*)((byte*)outRow - (nint)(bytesPerRow * 2));
            if (0 < rowPixels)
            {
                int num10 = otherChannel * 2;
                ushort* ptr6 = (ushort*)((nint)num10 + (byte*)ptr);
                ushort* ptr7 = (ushort*)((nint)num10 + (nint)(bytesPerRow * 2) + (byte*)ptr);
                ushort* ptr9 = (ushort*)((nint)num10 + (nint)(bytesPerRow * 4) + (byte*)ptr);
                do
                {
                    *(short*)ptr7 = (short)(*ptr9 + *ptr6 + 1 >> 1);
                    ptr9 = (ushort*)((byte*)ptr9 + 12);
                    ptr6 = (ushort*)((byte*)ptr6 + 12);
                    ptr7 = (ushort*)((byte*)ptr7 + 12);
                    num9 += 2;
                }
                while (num9 < rowPixels);
            }
            ushort* ptr3 = (ushort*)((byte*)outRow + 6);
            ushort num6 = 0;
            ushort* ptr4 = (ushort*)((byte*)ptr3 - (nint)(bytesPerRow * 2));
            ushort* ptr10 = (ushort*)((nint)(bytesPerRow * 2) + (byte*)ptr3);
            if (0 < rowPixels)
            {
                // ptr11 and ptr12 sit on the green of pixel 0 above and below, and ptr13 on the
                // green of pixel 1 in outRow. This edge test therefore works on even pixels, and
                // on the first step it reads the green one pixel before outRow.
                ushort* ptr11 = (ushort*)((byte*)ptr4 - 4);
                ushort* ptr12 = (ushort*)((byte*)ptr10 - 4);
                ushort* ptr13 = (ushort*)((byte*)ptr3 + 2);
                int num11 = otherChannel * 2;
                ushort* ptr14 = (ushort*)((nint)num11 + (byte*)ptr3);
                ushort* ptr15 = (ushort*)((nint)num11 + (byte*)ptr4);
                ushort* ptr16 = (ushort*)((nint)num11 + (byte*)ptr10);
                do
                {
                    *(short*)ptr14 = (short)(*ptr16 + *ptr15 + 1 >> 1);
                    // If the green difference between pixels n-1 and n+1 exceeds the vertical one
                    // at pixel n, pixel n's green becomes the rounded vertical mean; (a+b+1)/2
                    // equals (a+b+1)>>1 for these non-negative sums.
                    if ((uint)Math.Abs(*(ushort*)((byte*)ptr13 - 12) - *ptr13) > (uint)Math.Abs(*ptr11 - *ptr12))
                    {
                        *(short*)((byte*)ptr13 - 6) = (short)((*ptr11 + *ptr12 + 1) / 2);
                    }
                    ptr14 = (ushort*)((byte*)ptr14 + 12);
                    ptr13 = (ushort*)((byte*)ptr13 + 12);
                    ptr15 = (ushort*)((byte*)ptr15 + 12);
                    ptr11 = (ushort*)((byte*)ptr11 + 12);
                    ptr16 = (ushort*)((byte*)ptr16 + 12);
                    ptr12 = (ushort*)((byte*)ptr12 + 12);
                    num6 += 2;
                }
                while (num6 < rowPixels);
            }
        }
    }

    /// <summary>
    /// Spreads one row of raw sensor samples into RGB triplets (6 bytes each). Each pair of input
    /// samples fills two pixels, and the gaps are filled by averaging horizontal neighbours. Every
    /// written value is capped at sampleMax. inputRow[-1] is read, so at least one readable sample
    /// must sit before the row.
    /// </summary>
    internal unsafe static void DemosaicRow(ushort* outRow, ushort* inputRow, int rowNumber, int order)
    {
        int num;
        int num2;
        int num3;
        int num4;
        // num picks the channel of the even-pixel sample on rows of the first phase, and num2 =
        // num+3 is the same channel one pixel on. num3 and num4 play the same parts for the other
        // channel on rows of the second phase. Order 0 gives channels 0 and 2; any other order
        // swaps them.
        if (order != 0)
        {
            num = 2;
            num2 = 5;
            num3 = 3;
            num4 = 0;
        }
        else
        {
            num = 0;
            num2 = 3;
            num3 = 5;
            num4 = 2;
        }

        // & binds tighter than ^, so this is (rowNumber & 1) ^ order, the same phase split
        // InterpolateRows uses for order 0 or 1.
        if ((rowNumber & 1 ^ order) == 0)
        {
            ushort num5 = 0;
            if (0 < rowPixels)
            {
                // ptr tracks pixel 0's green and ptr2 pixel 0's channel num. Both advance two
                // pixels (12 bytes) while inputRow advances two samples.
                ushort* ptr = (ushort*)((byte*)outRow + 2);
                ushort* ptr2 = (ushort*)((nint)(num * 2) + (byte*)outRow);
                do
                {
                    // in[0] is the colour sample of the even pixel, in[1] the green of the odd
                    // pixel, in[2] the next colour sample and in[-1] the previous green.
                    ushort num6 = *inputRow;
                    ushort num8;
                    ushort num7 = *(ushort*)((byte*)inputRow + 4);
                    ushort num9 = *(ushort*)((byte*)inputRow + 2);
                    ushort num10 = *(ushort*)((byte*)inputRow - 2);
                    if (num6 > sampleMax)
                    {
                        num8 = sampleMax;
                    }
                    else
                    {
                        num8 = num6;
                    }

                    *ptr2 = num8;
                    ushort num11;
                    if (num9 > sampleMax)
                    {
                        num11 = sampleMax;
                    }
                    else
                    {
                        num11 = num9;
                    }

                    *(ushort*)((byte*)ptr + 6) = num11;
                    num5 += 2;
                    // The odd pixel's colour is the mean of the colour samples either side, so 100
                    // and 110 give 105. This is skipped once num5 reaches rowPixels, and the last
                    // odd pixel then keeps whatever that channel held.
                    if (num5 < rowPixels)
                    {
                        ushort num13 = (ushort)((uint)num7 + (uint)num6 >> 1);
                        ushort num12;
                        if (num13 > sampleMax)
                        {
                            num12 = sampleMax;
                        }
                        else
                        {
                            num12 = num13;
                        }

                        *(ushort*)((nint)(num2 * 2) + (byte*)ptr - 2) = num12;
                    }

                    // The even pixel's green is the mean of the green before it, in[-1], and the
                    // green after it, in[1].
                    if (num5 > 1)
                    {
                        ushort num15 = (ushort)((uint)num10 + (uint)num9 >> 1);
                        ushort num14;
                        if (num15 > sampleMax)
                        {
                            num14 = sampleMax;
                        }
                        else
                        {
                            num14 = num15;
                        }

                        *ptr = num14;
                    }

                    inputRow = (ushort*)((byte*)inputRow + 4);
                    ptr2 = (ushort*)((byte*)ptr2 + 12);
                    ptr = (ushort*)((byte*)ptr + 12);
                }
                while (num5 < rowPixels);
            }
        }
        else
        {
            ushort num16 = 0;
            if (0 < rowPixels)
            {
                // ptr3 tracks pixel 1's green and ptr4 pixel 1's channel num3; here in[0] is the
                // green of the even pixel and in[1] the colour sample of the odd pixel.
                ushort* ptr3 = (ushort*)((byte*)outRow + 8);
                ushort* ptr4 = (ushort*)((nint)(num3 * 2) + (byte*)outRow);
                do
                {
                    ushort num17 = *inputRow;
                    ushort num19;
                    ushort num18 = *(ushort*)((byte*)inputRow + 4);
                    ushort num20 = *(ushort*)((byte*)inputRow + 2);
                    ushort num21 = *(ushort*)((byte*)inputRow - 2);
                    if (num17 > sampleMax)
                    {
                        num19 = sampleMax;
                    }
                    else
                    {
                        num19 = num17;
                    }

                    *(ushort*)((byte*)ptr3 - 6) = num19;
                    ushort num22;
                    if (num20 > sampleMax)
                    {
                        num22 = sampleMax;
                    }
                    else
                    {
                        num22 = num20;
                    }

                    *ptr4 = num22;
                    num16 += 2;
                    // The odd pixel's green is the mean of the greens either side; this is skipped
                    // once num16 reaches rowPixels.
                    if (num16 < rowPixels)
                    {
                        ushort num24 = (ushort)((uint)num18 + (uint)num17 >> 1);
                        ushort num23;
                        if (num24 > sampleMax)
                        {
                            num23 = sampleMax;
                        }
                        else
                        {
                            num23 = num24;
                        }

                        *ptr3 = num23;
                    }

                    // The even pixel's colour in channel num4 is the mean of the colour samples
                    // before and after it, in[-1] and in[1].
                    if (num16 > 1)
                    {
                        ushort num26 = (ushort)((uint)num21 + (uint)num20 >> 1);
                        ushort num25;
                        if (num26 > sampleMax)
                        {
                            num25 = sampleMax;
                        }
                        else
                        {
                            num25 = num26;
                        }

                        *(ushort*)((nint)(num4 * 2) + (byte*)ptr3 - 8) = num25;
                    }

                    inputRow = (ushort*)((byte*)inputRow + 4);
                    ptr4 = (ushort*)((byte*)ptr4 + 12);
                    ptr3 = (ushort*)((byte*)ptr3 + 12);
                }
                while (num16 < rowPixels);
            }
        }
    }

    /// <summary>
    /// Applies a 3x3 colour matrix in percent (redFromBlue..blueFromRed) and per-channel gains in
    /// percent (redGain, greenGain, blueGain), then clamps to 0..1023. It then rewrites the three
    /// shorts as a YUV-like triple: blue receives the luma value and green and red receive colour
    /// differences offset by 512.
    /// </summary>
    internal unsafe static void xformPix(short* red, short* green, short* blue, int* ILS, int xFactor)
    {
        int r = *red;
        int g = *green;
        int b = *blue;
        int luma;
        // Only whether ILS is null matters here. When it is set, xFactor scales luma and all three
        // outputs in percent, so xFactor 80 turns a green of 500 into a luma of 400.
        if (ILS != null)
        {
            luma = g * xFactor / 100;
        }
        else
        {
            luma = g;
        }

        *red = (short)((redFromBlue * b + redFromGreen * g + redFromRed * r) / 100);
        *green = (short)((greenFromBlue * b + greenFromGreen * g + greenFromRed * r) / 100);
        *blue = (short)((blueFromBlue * b + blueFromGreen * g + blueFromRed * r) / 100);
        *red = (short)(*red * redGain / 100);
        *green = (short)(*green * greenGain / 100);
        *blue = (short)(*blue * blueGain / 100);
        // Same percent scaling as luma, applied after the gains.
        if (ILS != null)
        {
            *red = (short)(*red * xFactor / 100);
            *green = (short)(*green * xFactor / 100);
            *blue = (short)(*blue * xFactor / 100);
        }

        // The upper clamps run for all three channels first and the lower clamps after, so each
        // channel ends in 0..1023. luma comes from the input green and is not clamped.
        short num6 = *red;
        int num7;
        if (num6 > 1023)
        {
            num7 = 1023;
        }
        else
        {
            num7 = num6;
        }

        *red = (short)num7;
        short num8 = *green;
        int num9;
        if (num8 > 1023)
        {
            num9 = 1023;
        }
        else
        {
            num9 = num8;
        }

        *green = (short)num9;
        short num10 = *blue;
        int num11;
        if (num10 > 1023)
        {
            num11 = 1023;
        }
        else
        {
            num11 = num10;
        }

        short num12 = (short)num11;
        *blue = num12;
        int num13;
        if (num12 < 0)
        {
            num13 = 0;
        }
        else
        {
            num13 = num12;
        }

        *blue = (short)num13;
        short num14 = *green;
        int num15;
        if (num14 < 0)
        {
            num15 = 0;
        }
        else
        {
            num15 = num14;
        }

        *green = (short)num15;
        short num16 = *red;
        int num17;
        if (num16 < 0)
        {
            num17 = 0;
        }
        else
        {
            num17 = num16;
        }

        short num19 = (short)num17;
        *red = num19;
        short num20 = *green;
        short num21 = *blue;
        // These are BT.601 colour-difference weights scaled by 256, with +128 for rounding and a
        // re-centre on 512. For example, R=G=B=500 gives (500*0+128>>8)+512 = 512 for both
        // outputs.
        int num18 = (num21 * 112 - num19 * 38 - num20 * 74 + 128 >> 8) + 512;
        // The second colour difference goes to red. For B=1023 and R=G=0, green receives
        // ((114576+128)>>8)+512 = 960, and red receives (-18414+128)>>8 = -72, plus 512 = 440,
        // because >> rounds down on negatives.
        int num22 = (num19 * 112 - num21 * 18 - num20 * 94 + 128 >> 8) + 512;
        *blue = (short)luma;
        *green = (short)num18;
        *red = (short)num22;
    }

    /// <summary>
    /// Duplicates the second and second-to-last rows into the first and last rows, then the second
    /// and second-to-last columns into the first and last columns, for an image of rowCount rows by
    /// rowPixels pixels of 3 ushorts. The row copy runs first, so each corner ends up with the value
    /// of its diagonal inner neighbour.
    /// </summary>
    internal unsafe static void CopyImageBorders(ushort* image)
    {
        ushort* ptr = image;
        // Bytes per row, 6 per pixel: rowPixels 640 gives 3840.
        int num = rowPixels * 6;
        ushort* ptr2 = (ushort*)((byte*)image + num);
        // rowCount must be at least 2, otherwise these row pointers fall before the image.
        ushort* ptr3 = (ushort*)((byte*)image + (rowCount - 2) * rowPixels * 6);
        // Each step copies one pixel's three ushorts from row 1 into row 0 and from row rowCount-2
        // into row rowCount-1.
        ushort* ptr4 = (ushort*)((byte*)image + (rowCount - 1) * rowPixels * 6);
        ushort num2 = 0;
        if (0 < rowPixels)
        {
            do
            {
                *ptr = *ptr2;
                ptr++;
                ptr2++;
                *ptr = *ptr2;
                ptr++;
                ptr2++;
                *ptr = *ptr2;
                ptr++;
                ptr2++;
                *ptr4 = *ptr3;
                ptr4++;
                ptr3++;
                *ptr4 = *ptr3;
                ptr4++;
                ptr3++;
                *ptr4 = *ptr3;
                ptr4++;
                ptr3++;
                num2 = (ushort)(num2 + 1);
            }
            while (num2 < rowPixels);
        }

        // ptr5 walks column 0 and ptr6 column rowPixels-2 down every row, both stepping num bytes;
        // rowPixels must be at least 2 for ptr6 to stay inside the row.
        ushort* ptr5 = image;
        ushort* ptr6 = (ushort*)((byte*)image + (rowPixels - 2) * 6);
        ushort num3 = 0;
        if (0 < rowCount)
        {
            do
            {
                *ptr5 = *(ushort*)((byte*)ptr5 + 6);
                *(ushort*)((byte*)ptr5 + 2) = *(ushort*)((byte*)ptr5 + 8);
                *(ushort*)((byte*)ptr5 + 4) = *(ushort*)((byte*)ptr5 + 10);
                ptr5 = (ushort*)(num + (byte*)ptr5);
                *(ushort*)((byte*)ptr6 + 6) = *ptr6;
                *(ushort*)((byte*)ptr6 + 8) = *(ushort*)((byte*)ptr6 + 2);
                *(ushort*)((byte*)ptr6 + 10) = *(ushort*)((byte*)ptr6 + 4);
                ptr6 = (ushort*)(num + (byte*)ptr6);
                num3 = (ushort)(num3 + 1);
            }
            while (num3 < rowCount);
        }
    }

    /// <summary>
    /// Solves F*BytesPerSect*SecPerClus = 4*(DskSize - ReservedSecCnt - NumFATs*F) for F, which
    /// covers NumFATs tables of 4-byte entries, one entry per cluster, sharing the disk with those
    /// clusters. The result is F = (DskSize - ReservedSecCnt)*4 / (SecPerClus*BytesPerSect +
    /// NumFATs*4), truncated, plus 1.
    /// </summary>
    internal static uint get_fat_size_sectors(uint DskSize, uint ReservedSecCnt, uint SecPerClus, uint NumFATs, uint BytesPerSect)
    {
        // Example: DskSize 1,000,000, ReservedSecCnt 32, SecPerClus 8, NumFATs 2 and BytesPerSect
        // 512 give 3,999,872 / 4,104 = 974, plus 1 = 975. The +1 is added even when the division
        // is exact. DskSize - ReservedSecCnt and SecPerClus*BytesPerSect are computed in uint
        // before widening to ulong.
        return (uint)((DskSize - ReservedSecCnt) * 4ul / (SecPerClus * BytesPerSect + NumFATs * 4ul) + 1ul);
    }
    /// <summary>
    /// Transforms an 8x8 block of 64 shorts in place, row-major: a row pass over 8 rows, then a
    /// column pass over 8 columns that clips results through ca. The row pass leaves values scaled
    /// by 8 and the column pass divides by 64 with rounding. A block whose only non-zero entry is
    /// 10 at [0] therefore ends with 1 everywhere: 10*8 = 80, then (80+32)&gt;&gt;6 = 1.
    /// </summary>
    internal unsafe static void idct_int32(short* block)
    {
        // ptr points at entry 2 of the current row, so offsets of -4..+10 bytes reach entries
        // 0..7: bw holds entry 4, bv entry 6, bu entry 2, bt entry 1, bs entry 7, br entry 5 and
        // bq entry 3.
        short* ptr = (short*)((byte*)block + 4);
        for (uint num = 8u; num > 0; num--)
        {
            bw = *(short*)((byte*)ptr + 4) << 11;
            bv = *(short*)((byte*)ptr + 8);
            bu = *(short*)((byte*)ptr + 0);
            bt = *(short*)((byte*)ptr - 2);
            bs = *(short*)((byte*)ptr + 10);
            br = *(short*)((byte*)ptr + 6);
            bq = *(short*)((byte*)ptr + 2);
            // When entries 1 to 7 are all zero, every output of the row is entry 0 times 8. This
            // is the value the general path gives too, since (e0*2048+128)>>8 = e0*8.
            if ((bq | br | bs | bt | bu | bv | bw) == 0)
            {
                short num2 = (short)(*(short*)((byte*)ptr - 4) << 3);
                *(short*)((byte*)ptr + 10) = num2;
                *(short*)((byte*)ptr + 8) = num2;
                *(short*)((byte*)ptr + 6) = num2;
                *(short*)((byte*)ptr + 4) = num2;
                *(short*)((byte*)ptr + 2) = num2;
                *(short*)((byte*)ptr + 0) = num2;
                *(short*)((byte*)ptr - 2) = num2;
                *(short*)((byte*)ptr - 4) = num2;
            }
            else
            {
                // +128 rounds the final >>8 of each output; entries 0 and 4 both carry a scale of
                // 2048.
                bp = *(short*)((byte*)ptr - 4) * 2048 + 128;
                bo = (bs + bt) * 565;
                bt = bt * 2276 + bo;
                bs = bo - bs * 3406;
                bo = (bq + br) * 2408;
                br = bo - br * 799;
                bq = bo - bq * 4017;
                bo = bp + bw;
                bp -= bw;
                bw = (bu + bv) * 1108;
                bv = bw - bv * 3784;
                bu = bu * 1568 + bw;
                bw = br + bt;
                bt -= br;
                br = bq + bs;
                bs -= bq;
                bq = bo + bu;
                bo -= bu;
                bu = bp + bv;
                bp -= bv;
                bv = (bs + bt) * 181 + 128 >> 8;
                bt = (bt - bs) * 181 + 128 >> 8;
                *(short*)((byte*)ptr - 4) = (short)(bq + bw >> 8);
                *(short*)((byte*)ptr - 2) = (short)(bu + bv >> 8);
                *(short*)((byte*)ptr + 0) = (short)(bp + bt >> 8);
                *(short*)((byte*)ptr + 2) = (short)(bo + br >> 8);
                *(short*)((byte*)ptr + 4) = (short)(bo - br >> 8);
                *(short*)((byte*)ptr + 6) = (short)(bp - bt >> 8);
                *(short*)((byte*)ptr + 8) = (short)(bu - bv >> 8);
                *(short*)((byte*)ptr + 10) = (short)(bq - bw >> 8);
            }
            // Rows are 16 bytes (8 shorts) apart.
            ptr = (short*)((byte*)ptr + 16);
        }

        // ptr2 starts at row 2 of column 0 and ptr3 at row 0; offsets in steps of 16 bytes reach
        // rows 1..7 of the same column.
        short* ptr2 = (short*)((byte*)block + 32);
        bz = 8;
        for (uint num3 = 8u; num3 > 0; num3--)
        {
            short* ptr3 = (short*)((byte*)ptr2 - 32);
            bx = ptr3;
            // Row 4 gets a scale of 256, matching bp below.
            bw = *(short*)((byte*)ptr2 + 32 * 1) << 8;
            bv = *(short*)((byte*)ptr2 + 32 * 2);
            bu = *(short*)((byte*)ptr2 + 0);
            bt = *(short*)((byte*)ptr2 + -16 * 1);
            bs = *(short*)((byte*)ptr2 + 16 * 5);
            br = *(short*)((byte*)ptr2 + 16 * 3);
            bq = *(short*)((byte*)ptr2 + 16 * 1);
            // Column shortcut: with rows 1..7 zero, every output is ca[(row0+32)>>6], which equals
            // what the general path gives, ((row0+32)*256)>>14.
            if ((bq | br | bs | bt | bu | bv | bw) == 0)
            {
                short num4 = *(short*)(((long)*ptr3 + 32 >> 6) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + 16 * 5) = num4;
                *(short*)((byte*)ptr2 + 32 * 2) = num4;
                *(short*)((byte*)ptr2 + 16 * 3) = num4;
                *(short*)((byte*)ptr2 + 32 * 1) = num4;
                *(short*)((byte*)ptr2 + 16 * 1) = num4;
                *(short*)((byte*)ptr2 + 0) = num4;
                *(short*)((byte*)ptr2 + -16 * 1) = num4;
                *(short*)((byte*)ptr3 + 0) = num4;
            }
            else
            {
                // +32 in bp rounds the final >>14, which together with the factor 256 divides by
                // 64; the +4 terms round the >>3 on the other products.
                bp = (*ptr3 + 32) * 256;
                bo = (bs + bt) * 565 + 4;
                bt = bt * 2276 + bo >> 3;
                bs = bo - bs * 3406 >> 3;
                bo = (bq + br) * 2408 + 4;
                br = bo - br * 799 >> 3;
                bq = bo - bq * 4017 >> 3;
                bo = bp + bw;
                bp -= bw;
                bw = (bu + bv) * 1108 + 4;
                bv = bw - bv * 3784 >> 3;
                bu = bu * 1568 + bw >> 3;
                bw = br + bt;
                bt -= br;
                br = bq + bs;
                bs -= bq;
                bq = bo + bu;
                bo -= bu;
                bu = bp + bv;
                bp -= bv;
                bv = (bs + bt) * 181 + 128 >> 8;
                bt = (bt - bs) * 181 + 128 >> 8;
                *(short*)ptr3 = *(short*)((bq + bw >> 14) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + -16 * 1) = *(short*)((bu + bv >> 14) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + 0) = *(short*)((bp + bt >> 14) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + 16 * 1) = *(short*)((bo + br >> 14) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + 32 * 1) = *(short*)((bo - br >> 14) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + 16 * 3) = *(short*)((bp - bt >> 14) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + 32 * 2) = *(short*)((bu - bv >> 14) * sizeof(short) + (byte*)ca);
                *(short*)((byte*)ptr2 + 16 * 5) = *(short*)((bq - bw >> 14) * sizeof(short) + (byte*)ca);
            }

            // Next column, one short to the right.
            ptr2 = (short*)((byte*)ptr2 + 2);
        }
    }

    /// <summary>
    /// Packs width signed differences into 16-bit words with a variable-length prefix code and
    /// returns the number of words written. freeBits counts the free bits left in the 32-bit
    /// accumulator, and when 16 or fewer bits are free the top 16 bits are flushed. Each value is
    /// coded as a prefix for its bit-length category, followed by that many bits of the value.
    /// Negatives are stored as value-1 masked to the category width, so -1 in category 1 is stored
    /// as bit 0 and +1 as bit 1.
    /// </summary>
    internal unsafe static int EncodeDiffRow(ushort* cPtr, short* diffArray, ushort width)
    {
        ushort* start = cPtr;
        ushort freeBits = 32;
        uint accumulator = 0u;
        ushort i = 0;
        if (0u < width)
        {
            do
            {
                // Flushes the top 16 bits whenever 16 or fewer bits are free, so at least 17 are
                // free when a value's code starts and codes of up to 16 bits fit in one write.
                if (freeBits <= 16)
                {
                    *(short*)cPtr = (short)(accumulator >> 16);
                    cPtr = (ushort*)((byte*)cPtr + 2);
                    freeBits = (ushort)(freeBits + 16);
                    accumulator <<= 16;
                }

                int value = *diffArray;
                diffArray = (short*)((byte*)diffArray + 2);
                // bitLength counts the significant bits of |value|: 0 for 0, 1 for 1, 2 for 2..3,
                // up to 12 for 2048..4095. The switch has cases only up to 12, so a larger
                // magnitude writes no bits.
                ushort magnitude = (ushort)Math.Abs(value);
                ushort bitLength = 0;
                if (magnitude != 0)
                {
                    do
                    {
                        magnitude = (ushort)(magnitude >> 1);
                        bitLength = (ushort)(bitLength + 1);
                    }
                    while (magnitude != 0);
                }

                int shift;
                switch (bitLength)
                {
                // The code for 0 is two zero bits. The accumulator's free bits are already zero,
                // because it starts at 0 and only left shifts bring in new bits, so moving
                // freeBits is enough.
                case 0:
                    freeBits = (ushort)(freeBits - 2);
                    break;
                case 1:
                    if (value < 0)
                    {
                        value = value - 1 & 1;
                    }

                    // value|4 in a 4-bit field gives the prefix 010 followed by one value bit: +1
                    // becomes 0101 and -1 becomes 0100.
                    shift = freeBits - 4;
                    accumulator |= (uint)((value | 4) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 2:
                    if (value < 0)
                    {
                        // For bit length 2, -2 stores (-3)&3 = 01 and -3 stores 00, while 2 and 3
                        // store 10 and 11. The first value bit is therefore 1 for positives and 0
                        // for negatives.
                        value = value - 1 & 3;
                    }

                    shift = freeBits - 5;
                    accumulator |= (uint)((value | 0xC) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 3:
                    if (value < 0)
                    {
                        value = value - 1 & 7;
                    }

                    shift = freeBits - 6;
                    accumulator |= (uint)((value | 0x20) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 4:
                    if (value < 0)
                    {
                        value = value - 1 & 0xF;
                    }

                    shift = freeBits - 7;
                    accumulator |= (uint)((value | 0x50) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 5:
                    if (value < 0)
                    {
                        value = value - 1 & 0x1F;
                    }

                    shift = freeBits - 8;
                    accumulator |= (uint)((value | 0xC0) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 6:
                    if (value < 0)
                    {
                        value = value - 1 & 0x3F;
                    }

                    // From bit length 6 on, the prefix grows by one 1 per length: 0x380 in 10 bits
                    // is 1110 followed by six value bits.
                    shift = freeBits - 10;
                    accumulator |= (uint)((value | 0x380) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 7:
                    if (value < 0)
                    {
                        value = value - 1 & 0x7F;
                    }

                    shift = freeBits - 12;
                    accumulator |= (uint)((value | 0xF00) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 8:
                    if (value < 0)
                    {
                        value = value - 1 & 0xFF;
                    }

                    shift = freeBits - 14;
                    accumulator |= (uint)((value | 0x3E00) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 9:
                    if (value < 0)
                    {
                        value = value - 1 & 0x1FF;
                    }

                    shift = freeBits - 16;
                    accumulator |= (uint)((value | 0xFC00) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 10:
                    if (value < 0)
                    {
                        value = value - 1 & 0x3FF;
                    }

                    // Codes for lengths 10 to 12 are longer than 16 bits. The leading 1s are
                    // written first, a word is flushed if fewer than 16 bits are then free, and
                    // the rest goes in a 16-bit write. The upper bits of 0x3F800 fall on the two
                    // 1s already written, so OR-ing them again changes nothing. The 16-bit part
                    // adds five 1s and a 0, giving seven 1s, a 0 and ten value bits.
                    shift = freeBits - 2;
                    accumulator |= 3u << shift;
                    freeBits = (ushort)shift;
                    if (freeBits < 16)
                    {
                        *(short*)cPtr = (short)(accumulator >> 16);
                        cPtr = (ushort*)((byte*)cPtr + 2);
                        freeBits = (ushort)(freeBits + 16);
                        accumulator <<= 16;
                    }

                    shift = freeBits - 16;
                    accumulator |= (uint)((value | 0x3F800) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 11:
                    if (value < 0)
                    {
                        value = value - 1 & 0x7FF;
                    }

                    // Four 1s here and four from the 16-bit part give eight 1s, a 0 separator and
                    // eleven value bits.
                    shift = freeBits - 4;
                    accumulator |= 15u << shift;
                    freeBits = (ushort)shift;
                    if (freeBits < 16)
                    {
                        *(short*)cPtr = (short)(accumulator >> 16);
                        cPtr = (ushort*)((byte*)cPtr + 2);
                        freeBits = (ushort)(freeBits + 16);
                        accumulator <<= 16;
                    }

                    shift = freeBits - 16;
                    accumulator |= (uint)((value | 0xFF000) << shift);
                    freeBits = (ushort)shift;
                    break;
                case 12:
                    if (value < 0)
                    {
                        value = value - 1 & 0xFFF;
                    }

                    // Six 1s here and four in the 16-bit part give ten 1s followed directly by
                    // twelve value bits, with no 0 separator; getNextValue stops counting at ten.
                    shift = freeBits - 6;
                    accumulator |= 63u << shift;
                    freeBits = (ushort)shift;
                    if (freeBits < 16)
                    {
                        *(short*)cPtr = (short)(accumulator >> 16);
                        cPtr = (ushort*)((byte*)cPtr + 2);
                        freeBits = (ushort)(freeBits + 16);
                        accumulator <<= 16;
                    }

                    shift = freeBits - 16;
                    accumulator |= (uint)((value | 0x3FF000) << shift);
                    freeBits = (ushort)shift;
                    break;
                }
                i = (ushort)(i + 1);
            }
            while (i < width);
            // At the row end, a full word is written if more than 16 bits are used, then any
            // remaining bits go out in a last word padded with zeros. A row using 20 bits writes
            // two words here; a row holding one 0 writes one.
            if (freeBits < 16)
            {
                *(short*)cPtr = (short)(accumulator >> 16);
                cPtr = (ushort*)((byte*)cPtr + 2);
                freeBits = (ushort)(freeBits + 16);
                accumulator <<= 16;
            }

            if (freeBits < 32)
            {
                *(short*)cPtr = (short)(accumulator >> 16);
                cPtr = (ushort*)((byte*)cPtr + 2);
            }
        }

        // Returns the count of 16-bit words written: the pointer difference in bytes divided by 2.
        // A width of 0 writes nothing and returns 0.
        return (int)((nint)((byte*)cPtr - (byte*)start) >> 1);
    }

    /// <summary>
    /// Reads bits value bits from fc and turns them back into the signed difference EncodeDiffRow
    /// stored.
    /// </summary>
    internal unsafe static short runValue(ushort bits)
    {
        if (fb < 16)
        {
            // The fb valid bits are at the top, so the next word is shifted to start just below
            // them, at 16 - fb.
            fc |= (uint)(*fd << 16 - fb);
            fd = (ushort*)((byte*)fd + 2);
            fb = (ushort)(fb + 16);
        }

        uint value;
        // A leading 1 marks a positive value, read as is; otherwise the bits are inverted and
        // negated. For 2 bits, 01 gives -(10b) = -2 and 00 gives -3.
        if ((fc & 0x80000000u) != 0)
        {
            value = fc >> 32 - bits;
        }
        else
        {
            value = (uint)(-(int)(~fc >> 32 - bits));
        }

        // Consumes the value bits; fb may drop below 16 and is topped up on the next read.
        fc <<= bits;
        fb = (ushort)((uint)fb - (uint)bits);
        return (short)value;
    }

    /// <summary>
    /// Reads one difference written by EncodeDiffRow. The prefix gives the bit length of the value:
    /// 00 is 0, 010..110 are 1..5, then 1110 is 6, one more 1 per length, up to ten 1s for 12.
    /// runValue then reads that many value bits; length 0 has none, so runValue is not called.
    /// </summary>
    internal unsafe static short getNextValue()
    {
        // Refill before decoding the prefix, so at least 16 bits are valid; the longest prefix is
        // 10 bits.
        if (fb < 16)
        {
            fc |= (uint)(*fd << 16 - fb);
            fd = (ushort*)((byte*)fd + 2);
            fb = (ushort)(fb + 16);
        }

        ushort bits;
        ushort length;
        // The top three bits decide the short codes: 000 or 001 is the two-bit code for 0, and 010
        // to 110 are three-bit prefixes for lengths 1 to 5.
        uint top = fc >> 29;
        if (top < 2)
        {
            bits = 0;
            length = 2;
        }
        else if (top < 7)
        {
            bits = (ushort)(top - 1);
            length = 3;
        }
        else
        {
            ushort ones = 3;
            // Counts 1s from bit 3 on, up to ten in all. Four 1s and a 0 give length 7 with a
            // five-bit prefix; ten 1s give length 12 with no separator.
            while (ones < 10 && (fc << ones & 0x80000000u) != 0)
            {
                ones = (ushort)(ones + 1);
            }
            bits = (ushort)(ones > 8 ? 12 : ones + 3);
            length = (ushort)(ones > 8 ? 10 : ones + 1);
        }

        // Drops the prefix; runValue then reads the value bits.
        fc <<= length;
        fb = (ushort)((uint)fb - (uint)length);
        if (bits == 0)
        {
            return 0;
        }
        return runValue(bits);
    }

    /// <summary>
    /// Decodes width differences starting at cPtr and returns how many 16-bit words the row used,
    /// so the caller can step to the next row. Each call resets fb, fc and fd and preloads two
    /// words.
    /// </summary>
    internal unsafe static uint DecodeDiffRow(ushort* cPtr, ushort width, short* diffs)
    {
        ushort* start = cPtr;
        fc = (uint)(*cPtr << 16);
        cPtr = (ushort*)((byte*)cPtr + 2);
        fc = *cPtr + fc;
        fd = (ushort*)((byte*)cPtr + 2);
        fb = 32;
        ushort i = 0;
        if (0u < width)
        {
            do
            {
                *diffs = getNextValue();
                diffs = (short*)((byte*)diffs + 2);
                i = (ushort)(i + 1);
            }
            while (i < width);
        }

        // The reader has fetched every word up to fd. When 16 or more bits in fc are still unread,
        // the last fetched word belongs to the next row, so one is subtracted (adding 65535 wraps
        // to -1). A row holding one 0 fetches 2 words, leaves fb at 30 and returns 1, the count
        // EncodeDiffRow returned.
        ushort words = (ushort)((nint)((byte*)fd - (byte*)start) >> 1);
        if (fb >= 16)
        {
            words = (ushort)(words + 65535);
        }

        return words;
    }

    /// <summary>
    /// Rebuilds a bitmap from the stream DPCMCompressBitmap writes. Each row holds two coded
    /// halves, the even columns then the odd columns, and each half is a running difference from a
    /// start value of 1 &lt;&lt; (depth-1).
    /// </summary>
    internal unsafe static void DPCMExpandBitmap(ushort* cData, ushort* bitmap)
    {
        ushort* ptr = (ushort*)((byte*)cData + 4);
        ushort depth = *ptr;
        ptr = (ushort*)((byte*)ptr + 2);
        // The upper nibble of word 2 counts extra header words to skip and the lower nibble is the
        // sample depth. DPCMCompressBitmap stores bits there, so bits 10 gives 0 extra words and
        // depth 10.
        ushort headerWords = (ushort)((depth & 0xF0) >> 4);
        depth = (ushort)(depth & 0xF);
        ushort width = *ptr;
        ptr = (ushort*)((byte*)ptr + 2);
        ushort height = *ptr;
        // ptr is on the height word (word 4); adding the extra words plus one places it on the
        // first coded row, which is word 5 when there are none.
        ptr = (ushort*)((byte*)(headerWords * sizeof(short) + (byte*)ptr) + 2);
        short* diffs = (short*)@new((uint)(width * sizeof(short)));
        fb = 31;
        ushort row = 0;
        if (0u < height)
        {
            // For depth 10 the predictor starts at 512, matching DPCMCompressBitmap.
            short midScale = (short)(1 << depth - 1);
            ushort halfWidth = (ushort)((uint)width >> 1);
            do
            {
                // Advances by the word count DecodeDiffRow returns, reusing diffs for both halves
                // of the row.
                ptr = (ushort*)((byte*)ptr + (ushort)DecodeDiffRow(ptr, halfWidth, diffs) * sizeof(short));
                ushort i = 0;
                short* evenDiff = diffs;
                short evenPrevious = midScale;
                // Even columns are 4 bytes apart. Each sample is the previous sample minus the
                // decoded difference, so a start of 512 with diffs -8 and 5 rebuilds 520 and 515.
                ushort* rowStart = (ushort*)((byte*)bitmap + (nint)(row * width * sizeof(short)));
                ushort* evenSample = rowStart;
                if (0u < halfWidth)
                {
                    do
                    {
                        *(short*)evenSample = (short)(evenPrevious - *evenDiff);
                        evenDiff = (short*)((byte*)evenDiff + 2);
                        evenPrevious = (short)(*evenSample);
                        evenSample = (ushort*)((byte*)evenSample + 4);
                        i = (ushort)(i + 1);
                    }
                    while (i < halfWidth);
                }

                ptr = (ushort*)((byte*)ptr + (ushort)DecodeDiffRow(ptr, halfWidth, diffs) * sizeof(short));
                ushort j = 0;
                short* oddDiff = diffs;
                short oddPrevious = midScale;
                ushort* oddSample = (ushort*)((byte*)rowStart + 2);
                if (0u < halfWidth)
                {
                    do
                    {
                        *(short*)oddSample = (short)(oddPrevious - *oddDiff);
                        oddDiff = (short*)((byte*)oddDiff + 2);
                        oddPrevious = (short)(*oddSample);
                        oddSample = (ushort*)((byte*)oddSample + 4);
                        j = (ushort)(j + 1);
                    }
                    while (j < halfWidth);
                }

                row = (ushort)(row + 1);
            }
            while (row < height);
        }

        // diffs is released with delete after all rows, matching the @new above.
        delete(diffs);
    }

    internal unsafe static ushort* DPCMCompressBitmap(ushort* bitmap, ushort bits, ushort width, ushort height)
    {
        // Reserves 4 words, 8 bytes, per pixel; a size past int.MaxValue words becomes
        // uint.MaxValue bytes instead of being doubled.
        uint outputWords = height * (uint)width * 4;
        uint outputBytes;
        if (outputWords <= int.MaxValue)
        {
            outputBytes = outputWords * 2;
        }
        else
        {
            outputBytes = uint.MaxValue;
        }

        ushort* output = (ushort*)@new(outputBytes);
        if (output == null)
        {
            return null;
        }

        // Only the first 2*halfWidth samples of each row are coded.
        uint halfWidth = (uint)width >> 1;
        uint evenBytes;
        if (halfWidth <= int.MaxValue)
        {
            evenBytes = halfWidth * 2;
        }
        else
        {
            evenBytes = uint.MaxValue;
        }

        short* evenDiffs = (short*)@new(evenBytes);
        if (evenDiffs == null)
        {
            delete(output);
            return null;
        }

        uint oddBytes;
        if (halfWidth <= int.MaxValue)
        {
            oddBytes = halfWidth * 2;
        }
        else
        {
            oddBytes = uint.MaxValue;
        }

        short* oddDiffs = (short*)@new(oddBytes);
        if (oddDiffs == null)
        {
            delete(evenDiffs);
            delete(output);
            return null;
        }

        *(short*)output = 0;
        // Header: words 0 and 1 later hold the total word count, low and high, once it is known;
        // word 2 holds the sample depth, word 3 the width and word 4 the height.
        ushort* dst = (ushort*)((byte*)output + 2);
        *(short*)dst = 0;
        dst = (ushort*)((byte*)dst + 2);
        *dst = bits;
        dst = (ushort*)((byte*)dst + 2);
        *dst = width;
        dst = (ushort*)((byte*)dst + 2);
        *dst = height;
        dst = (ushort*)((byte*)dst + 2);
        // Starts by counting the five header words, so the total covers the whole stream;
        // GetDCMDataLength turns it into bytes.
        uint totalWords = 5u;
        short row = 0;
        if (0 < height)
        {
            // Both halves start from 1 << (bits-1), which is 512 for bits 10. Each difference is
            // previous minus current, so samples 520 then 515 give -8 then 5. With samples below 1
            // << bits and bits at most 12, every difference has a magnitude of at most 4095 and
            // fits the cases of EncodeDiffRow.
            ushort midScale = (ushort)(1u << bits - 1);
            do
            {
                short i = 0;
                short* evenDiff = evenDiffs;
                ushort evenPrevious = midScale;
                // Rows are width ushorts apart, and within each half, consecutive samples are 4
                // bytes apart.
                ushort* rowStart = (ushort*)((nint)(row * width * sizeof(short)) + (byte*)bitmap);
                ushort* evenSample = rowStart;
                if (0u < halfWidth)
                {
                    do
                    {
                        *evenDiff = (short)(evenPrevious - *evenSample);
                        evenDiff = (short*)((byte*)evenDiff + 2);
                        evenPrevious = *evenSample;
                        evenSample = (ushort*)((byte*)evenSample + 4);
                        i++;
                    }
                    while (i < halfWidth);
                }

                uint evenWords = (uint)EncodeDiffRow(dst, evenDiffs, (ushort)halfWidth);
                dst = (ushort*)((nint)(evenWords * 2) + (byte*)dst);
                totalWords += evenWords;
                short j = 0;
                short* oddDiff = oddDiffs;
                ushort oddPrevious = midScale;
                ushort* oddSample = (ushort*)((byte*)rowStart + 2);
                if (0u < halfWidth)
                {
                    do
                    {
                        *oddDiff = (short)(oddPrevious - *oddSample);
                        oddDiff = (short*)((byte*)oddDiff + 2);
                        oddPrevious = *oddSample;
                        oddSample = (ushort*)((byte*)oddSample + 4);
                        j++;
                    }
                    while (j < halfWidth);
                }

                uint oddWords = (uint)EncodeDiffRow(dst, oddDiffs, (ushort)halfWidth);
                dst = (ushort*)((nint)(oddWords * 2) + (byte*)dst);
                totalWords += oddWords;
                row = (short)(row + 1);
            }
            while (row < height);
        }

        *(short*)output = (short)totalWords;
        *(short*)((byte*)output + 2) = (short)(totalWords >> 16);
        // Frees the two difference buffers; the output buffer goes to the caller.
        delete(oddDiffs);
        delete(evenDiffs);
        return output;
    }

    /// <summary>
    /// Turns the two-word count at the start of a stream into a byte count: the low word plus the
    /// high word times 65536, times 2. For words 5 and 1 it writes (65536+5)*2 = 131082.
    /// </summary>
    internal unsafe static void GetDCMDataLength(ushort* cData, long* dl)
    {
        *dl = (*((ushort*)((byte*)cData + 2)) << 16 | *cData) << 1;
    }
}

// Parameter blocks of the Win32 volume calls declared in Module1.
internal struct _OVERLAPPED
{
    internal UIntPtr Internal;
    internal UIntPtr InternalHigh;
    /// <summary>
    /// Offset and OffsetHigh form the 64-bit file position an overlapped call starts at.
    /// </summary>
    internal uint Offset;
    internal uint OffsetHigh;
    internal IntPtr hEvent;
}

/// <summary>
/// Matches the Win32 SECURITY_ATTRIBUTES layout: nLength is set to the struct size, a null
/// lpSecurityDescriptor gives the default descriptor, and a non-zero bInheritHandle makes the
/// handle inheritable.
/// </summary>
internal struct _SECURITY_ATTRIBUTES
{
    internal uint nLength;
    internal IntPtr lpSecurityDescriptor;
    internal int bInheritHandle;
}

/// <summary>
/// QuadPart holds the whole 64-bit value the performance counter calls write.
/// </summary>
internal struct _LARGE_INTEGER
{
    internal long QuadPart;
}

internal struct _SYSTEMTIME
{
    /// <summary>
    /// Field order matches Win32 SYSTEMTIME, which GetLocalTime fills; wDayOfWeek counts from 0 for
    /// Sunday.
    /// </summary>
    internal ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
}
