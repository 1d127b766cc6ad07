using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Updater
{
    /// <summary>
    /// The camera's request block: the command, then six slots. rows carries the firmware file's
    /// path with command 11, so it is a pointer and the block is larger on 64-bit than the 28
    /// bytes it takes on 32-bit.
    /// </summary>
    unsafe struct PixRequest
    {
        public int command;
        public int trigger;
        public int image;
        public sbyte* rows;
        public int columns;
        public int depth;
        public sbyte* image_ptr;
    }

    unsafe class Module1
    {
        // The camera driver library; N is the camera type (0 = ADC, 2 = MCA).
        [DllImport("camplug")]
        public static extern void ProgrammerPlug_0(PixRequest* request);

        [DllImport("camplug")]
        public static extern void ProgrammerPlug_2(PixRequest* request);

        [DllImport("camplug")]
        public static extern void CloseCameraPort_0();

        [DllImport("camplug")]
        public static extern void CloseCameraPort_2();

        [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        public static extern void* @new(uint size);

        [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        public static extern void delete(void* block);

        // kernel32's Sleep has no counterpart in milliseconds in libc.
        public static void Sleep(uint milliseconds)
        {
            System.Threading.Thread.Sleep((int)milliseconds);
        }
    }
}
