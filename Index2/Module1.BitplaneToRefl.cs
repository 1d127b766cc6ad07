unsafe partial class Module1 {
	/// <summary>
	/// Scales each pixel of every non-null buffer by gamma in place; each buffer must hold
	/// wide*high pixels.
	/// </summary>
	internal static void BitplaneToRefl(byte* bitmap8, ushort* bitmap16, float gamma, int wide, int high) {
		int pixel;
		float R;

		if (bitmap8 != null) {
			// Do nominal floor truncate and left bit shift saturation
			for (pixel = 0; pixel < wide * high; pixel++) {
				float value;
				// Gain resets for each pixel; near-full pixels keep gain 1, and larger products
				// clamp, e.g. 200*1.5=300 stores 255.
				R = gamma;
				// floor leak
				if (*(bitmap8 + pixel) > 253)
					R = 1;

				// saturate relfection values
				if (255 < (*(bitmap8 + pixel) * R))
					value = 255;
				else
					value = (*(bitmap8 + pixel) * R);
				*(bitmap8 + pixel) = (byte)((uint)value & 0xff);
			}
		}

		if (bitmap16 != null) {
			// Do nominal floor truncate and left bit shift saturation
			for (pixel = 0; pixel < wide * high; pixel++) {
				float value;
				R = gamma;
				// floor leak
				if (*(bitmap16 + pixel) > 64900)
					R = 1;

				// saturate reflection values
				if (65535 < (*(bitmap16 + pixel) * R))
					value = 65535;
				else
					value = (*(bitmap16 + pixel) * R);
				*(bitmap16 + pixel) = (ushort)((uint)value & 0xffff);
			}
		}
	}
}
