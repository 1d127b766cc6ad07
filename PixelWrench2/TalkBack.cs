/*
 * Holds program-wide editor state in static fields: three status bar panels, the clone tool's
 * source bitmap and point, a preview picture box, and many settings that other code reads and
 * writes directly. Callers register panels with SetStat before StatBarText can write to them, and
 * SetSpybox must run before SpyboxImage has any effect. Because every field is static, creating an
 * instance resets the clone, spy and text state for all users.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

public class TalkBack
{
    /// <summary>
    /// Slots 1 to 3, filled by SetStat and written by StatBarText.
    /// </summary>
    private static StatusBarPanel statbar1, statbar2, statbar3;

    /// <summary>
    /// Set through SetCloneSource and SetCloneing and read back through the two getters.
    /// </summary>
    private static Bitmap clonemap = null;
    private static bool cloneing = false;
    private static PictureBox spybox = null;
    private static Form kidform = null;
    public static int cloneX, cloneY;
    public static bool cloneAligned;

    public static bool source_is_set;
    public static bool do_transparent;
    public static float drop_transparency;
    public static float monitor_gamma;

    public static System.Drawing.Font edit_font;
    public static System.Drawing.Font pallet_font;
    public static bool spying = false;
    public static int spysize;
    public static bool setting_text = false;
    public static bool set_blackpoint;
    public static bool use_groundlog;
    public static int special_tool;
    public static int new_width;
    public static int new_height;
    public static int clone_width;
    public static int renderquality;
    public static string edit_text = "";
    public static double Spatial_res;
    public static int jpegquality;
    public static int tif_compression;
    public static int image_type;
    /// <summary>
    /// Static fields only, so one current bitmap, rectangle and pair of paths is shared by the
    /// whole program.
    /// </summary>
    public class ActiveImage
    {
        public static Bitmap active_map;
        public static Rectangle active_rect;
        public static GraphicsPath active_path, active_scrn_path;
    }
    public static int activeForm;
    public static int matrix_type;
    public static string index_type;
    public static string image_comment;
    public static Color color;
    public static Color font_color;
    public static Color soil_color;
    public static string camera_dll;
    public static string home_dir;
    public static int Xpos, Ypos;
    public static string ImageTypeString;
    public static string SerialNumber;
    public static string date_time;
    public static string exposure;
    public static string tempdata;
    public static int tif_pos;

    public static string therm_zero;
    public static string therm_step;
    public static string therm_gamma;

    /// <summary>
    /// Clears shared static state rather than per-instance data, so any new TalkBack undoes an
    /// earlier SetCloneSource or SetSpybox.
    /// </summary>
    public TalkBack()
    {
        clonemap = null;
        source_is_set = false;
        cloneing = false;
        spybox = null;
        spying = false;
        setting_text = false;
        edit_text = "";
    }

    /// <summary>
    /// A number outside 1 to 3 matches no case and stores nothing.
    /// </summary>
    public static void SetStat(StatusBarPanel panel, int number)
    {
        switch (number)
        {
            case 1:
                statbar1 = panel;
                break;
            case 2:
                statbar2 = panel;
                break;
            case 3:
                statbar3 = panel;
                break;
        }

    }

    /// <summary>
    /// Null text returns early and leaves the panel's current text unchanged; numbers outside 1 to
    /// 3 are ignored.
    /// </summary>
    public static void StatBarText(string text, int number)
    {
        if (text == null)
        {
            return;
        }
        switch (number)
        {
            case 1:
                statbar1.Text = text;
                break;
            case 2:
                statbar2.Text = text;
                break;
            case 3:
                statbar3.Text = text;
                break;
        }
    }

    /// <summary>
    /// source_is_set stays true after this call until the constructor clears it.
    /// </summary>
    public static void SetCloneSource(Bitmap b, int x, int y)
    {
        clonemap = b;
        cloneX = x;
        cloneY = y;
        source_is_set = true;
    }

    public static void SetCloneing(bool b)
    {
        cloneing = b;
    }

    public static Bitmap get_CloneSource()
    {
        return clonemap;
    }

    public static bool get_Cloneing()
    {
        return cloneing;
    }

    public static void SetSpybox(PictureBox b)
    {
        spybox = b;
        spying = true;
    }


    /// <summary>
    /// Does nothing until SetSpybox has supplied a box.
    /// </summary>
    public static void SpyboxImage(Bitmap b)
    {
        if (spybox != null)
        {
            spybox.Image = b;
        }
    }

    /// <summary>
    /// Stops the garbage collector from running a finalizer for this instance.
    /// </summary>
    public void SuppressFinalize()
    {
        GC.SuppressFinalize(this);
    }

}
