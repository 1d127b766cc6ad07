using System;

unsafe partial class Module1 {
    internal static void DoStretchGamma(byte* bitmap8, ushort* bitmap16, float gamma, int wide, int high, int* out_min, int* out_max) {
        int pixel, min, max, i;
        float ratio;
        float[] lut = null;
        float[] lut16 = null;

        // inverse gamma adjustment
        gamma = (float)(1d / gamma);

        // Get min and max gray values of bitmap
        min = 70000;
        max = 0;

        if (bitmap8 != null) {
            for (pixel = 0; pixel < wide * high; pixel++) {
                if ((*(bitmap8 + pixel) < min) && (*(bitmap8 + pixel) > 2))
                    min = *(bitmap8 + pixel);
                if (*(bitmap8 + pixel) > max)
                    max = *(bitmap8 + pixel);
            }

            // Precompute scale factor so division isn't applied to every pixel
            ratio = (float)(256d / Math.Max(max - min, 1));

            // Make a LUT for our lighting pleasure
            lut = new float[256];
            for (i = 0; i < 256; ++i)
                lut[i] = 0;
            for (i = 0; i < 256; ++i) {
                lut[i] = (float)(Math.Exp((Math.Log((float)i / (double)255) * gamma)) * 255.0 - i);
            }

            // Truncate min gray, max gray, and set min to darkest gray and stretch to max possible gray
            for (pixel = 0; pixel < wide * high; pixel++) {
                float value;
                // saturate fast
                if (254 < (double)(*(bitmap8 + pixel) - min) * ratio)
                    value = 254;
                else
                    value = (float)Math.Max(0d, (double)(*(bitmap8 + pixel) - min) * ratio);
                *(bitmap8 + pixel) = (byte)((uint)value & 0xff);

                // Inverse gamma lookup for 8-bit w/o round-off errors
                *(bitmap8 + pixel) = (byte)((uint)((double)*(bitmap8 + pixel) + lut[*(bitmap8 + pixel)]) & 0xff);
            }
        }

        if (bitmap16 != null) {
            for (pixel = 0; pixel < wide * high; pixel++) {
                if ((*(bitmap16 + pixel) < min) && (*(bitmap16 + pixel) > 2))
                    min = *(bitmap16 + pixel);
                if (*(bitmap16 + pixel) > max)
                    max = *(bitmap16 + pixel);
            }
            out_min[0] = min;
            out_max[0] = max;

            ratio = (float)(65535d / Math.Max(max - min, 1));
            // Make a LUT for our lighting pleasure
            lut16 = new float[65536];
            for (i = 0; i < 65536; ++i)
                lut16[i] = 0;
            for (i = 0; i < 65536; ++i) {
                lut16[i] = (float)(Math.Exp((Math.Log((float)i / (double)65535) * gamma)) * 65535.0 - i);
            }
            for (pixel = 0; pixel < wide * high; pixel++) {
                float value;
                // saturate fast
                if (65534 < ((double)(*(bitmap16 + pixel) - min) * ratio))
                    value = 65534;
                else
                    value = (float)Math.Max(0d, (double)(*(bitmap16 + pixel) - min) * ratio);
                *(bitmap16 + pixel) = (ushort)((uint)value & 0xffff);

                // Inverse gamma lookup for 16-bit w/o round-off errors
                *(bitmap16 + pixel) = (ushort)((uint)((double)*(bitmap16 + pixel) + lut16[*(bitmap16 + pixel)]) & 0xffff);
            }
        }
    }
}
