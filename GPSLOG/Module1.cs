#pragma warning disable 1591

namespace GPSLOG
{
    // The card tool's own Module1: Index2's Module1 is internal to that library.
    internal static class Module1
    {
        // kernel32's Sleep: milliseconds.
        public static void Sleep(uint dwMilliseconds)
        {
            global::System.Threading.Thread.Sleep((int)dwMilliseconds);
        }
    }

    // The window handle type of SHFormatDrive's first parameter.
    public struct HWND__
    {
        public int unused;
    }
}
