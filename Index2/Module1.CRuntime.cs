/*
 * Binds Module1 to C runtime functions exported by msvcr90.dll with the cdecl convention. The
 * Module1 readers and writer work on one open _iobuf* stream: they position it with fseek, then
 * move raw bytes with fread or fwrite, so each transfer depends on the seek just before it.
 * Scratch header records come from @new and are handed back through delete, and memcpy copies
 * records into caller buffers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

unsafe partial class Module1 {
    /// <summary>
    /// Returns the stream's current position as a byte offset from its start.
    /// </summary>
    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ftell(_iobuf* p0);

    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern _iobuf* fopen(sbyte* p0, sbyte* p1);

    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _fclose_nolock(_iobuf* p0);

    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int fopen_s(_iobuf** p0, sbyte* p1, sbyte* p2);

    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void delete(void* p0);

    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint fwrite(void* p0, uint p1, uint p2, _iobuf* p3);

    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* memcpy(void* p0, void* p1, uint p2);

    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* @new(uint p0);

    /// <summary>
    /// Returns the count of whole p1-sized elements read, so callers compare it with p2 to catch a
    /// short read.
    /// </summary>
    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint fread(void* p0, uint p1, uint p2, _iobuf* p3);

    /// <summary>
    /// The readers pass 0 as p2, the C SEEK_SET origin, so p1 is an absolute byte offset from the
    /// file start.
    /// </summary>
    [DllImport("msvcr90.dll", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int fseek(_iobuf* p0, int p1, int p2);
}
