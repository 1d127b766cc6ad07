using System;
using System.Runtime.InteropServices;

namespace PixelWrench2
{
	/// <summary>
	/// The camera driver library (camplug) and the C runtime allocator it shares its request
	/// blocks with. N in each name is the camera type: 0 ADC, 1 Clarity, 2 MCA, 3 serial.
	/// </summary>
	public unsafe class Module1
	{
		// msvcr90.dll is mapped to the C library in PixelWrench2.exe.config.
		[DllImport("msvcr90.dll")]
		public static extern void* @new(uint size);
		[DllImport("msvcr90.dll")]
		public static extern void delete(void* block);

		[DllImport("camplug")]
		public static extern void ProgrammerPlug_0(PixRequest* request);
		[DllImport("camplug")]
		public static extern void ProgrammerPlug_1(PixRequest* request);
		[DllImport("camplug")]
		public static extern void ProgrammerPlug_2(PixRequest* request);
		[DllImport("camplug")]
		public static extern void ProgrammerPlug_3(PixRequest* request);

		[DllImport("camplug")]
		public static extern void CloseCameraPort_0();
		[DllImport("camplug")]
		public static extern void CloseCameraPort_1();
		[DllImport("camplug")]
		public static extern void CloseCameraPort_2();
		[DllImport("camplug")]
		public static extern void CloseCameraPort_3();

		// The owner handle is passed on as it is; the driver shows its own options dialog.
		[DllImport("camplug")]
		public static extern void OptionDialog_0(IntPtr owner);
		[DllImport("camplug")]
		public static extern void OptionDialog_1(IntPtr owner);
		[DllImport("camplug")]
		public static extern void OptionDialog_2(IntPtr owner);
		[DllImport("camplug")]
		public static extern void OptionDialog_3(IntPtr owner);

		[DllImport("camplug")]
		public static extern void MeasureExposure_0(int unit);
	}

	/// <summary>
	/// One request to the camera: the command, then six slots, laid out as the driver reads them.
	/// The block takes 28 bytes on 32-bit and more on 64-bit, where its pointers are wider.
	/// </summary>
	public unsafe struct PixRequest
	{
		public int command;
		public int is_burst;
		public int subarray_n;
		// Pointer-wide: the driver reads this slot as a pointer (the updater's file path).
		public nint txspi_n;
		public int is_transparent;
		public int reg_int;
		public sbyte* filter_str;
	}
}
