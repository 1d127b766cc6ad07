using System;
using System.Drawing;
using System.IO;
using System.Reflection;

public class LateBind
{
    public static string version;

    public LateBind()
    {
    }

    /// <summary>
    /// Stops the runtime from running a finalizer for this instance.
    /// </summary>
    public void SuppressFinalize()
    {
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Filters that take two whole numbers, e.g. lite_dark(bitmap, rect, region, level, 0, r, g, b, fade).
    /// </summary>
    public static object CallDLL(string thedll, string op, Bitmap map, Rectangle rect, Region reg, int v1, int v2, bool r, bool g, bool b, bool flag)
    {
        object[] arguments = new object[] { map, rect, reg, v1, v2, r, g, b, flag };
        return CallGraf(thedll, op, arguments);
    }

    /// <summary>
    /// Filters that take three floats: distort (k, centre x, centre y) and hue_sat_val.
    /// </summary>
    public static object CallDLL3(string thedll, string op, Bitmap map, Rectangle rect, Region reg, float v1, float v2, float v3, bool r, bool g, bool b, bool flag)
    {
        object[] arguments = new object[] { map, rect, reg, v1, v2, v3, r, g, b, flag };
        return CallGraf(thedll, op, arguments);
    }

    /// <summary>
    /// Filters that take a parameter list: cont_gamma and vignette.
    /// </summary>
    public static object CallDLL_PARS(string thedll, string op, Bitmap map, Rectangle rect, Region reg, float[] pars, bool r, bool g, bool b, bool flag)
    {
        object[] arguments = new object[] { map, rect, reg, pars, r, g, b, flag };
        return CallGraf(thedll, op, arguments);
    }

    /// <summary>
    /// Filters of two bitmaps (subtract, difference, paste_gradient, buildplanes); the first is changed.
    /// </summary>
    public static object CallDLL2(string thedll, string op, Bitmap map, Bitmap map2, Rectangle rect, Region reg, bool r, bool g, bool b)
    {
        object[] arguments = new object[] { map, map2, rect, reg, r, g, b };
        return CallGraf(thedll, op, arguments);
    }

    private static object CallGraf(string thedll, string op, object[] arguments)
    {
        // The program's folder, joined with Path.Combine since a "\\" join names no file on Linux.
        // The type is found by name because the compiler may put attribute types ahead of it.
        string dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, thedll);
        if (File.Exists(dllPath) == false)
        {
            return null;
        }
        Type type = Assembly.LoadFrom(dllPath).GetType("graf3.ImageProcess");
        object instance = Activator.CreateInstance(type);
        return type.InvokeMember(op, BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, instance, arguments);
    }
}
