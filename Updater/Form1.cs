/*
 * A Windows Forms tool that finds cameras of one of two kinds, ADC (type 0) or MCA (type 2), lists
 * each unit's firmware version, and sends .bin files to them through Module1's native calls.
 * Status runs HookUp then GetStat for each unit and records in got_cam which units answered.
 * OpenFile is enabled only after Status gets a reply (for MCA, from unit 8), and it reads got_cam
 * to decide which MCA units get a file. Each device exchange fills a PixRequest block allocated
 * with Module1.@new, passes it to ProgrammerPlug_0 or ProgrammerPlug_2 by type, reads back an ANSI
 * string, and deletes the block. All work runs on the UI thread, so labels and the list call
 * Update to repaint during long steps.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace Updater
{
public partial class Form1 : Form
{
	/// <summary>
	/// Keeps the command-line arguments only when there is at least one, so this_args stays null
	/// otherwise and Form1_Load treats null as no type given.
	/// </summary>
	public Form1(string[] args)
	{
                this_dir = Directory.GetCurrentDirectory();
                if (args.Length >= 1)
                {
                    this_args = args;
                }
                
		//
		// Required for Windows Form Designer support
		//
	
		InitializeComponent();
               
	}
        
            /// <summary>
            /// Selected camera type: 0 for ADC, 2 for MCA; statBtn_Click and binBtn_Click do
            /// nothing type-specific for any other value.
            /// </summary>
            public int cam_type;
            public string this_dir;
            public string rootfile;
            public string[] this_args;
            /// <summary>
            /// One flag per unit, set to 1 when GetStat got a reply: index 0 for ADC, index unit-1
            /// for MCA units 1 to 12. Status reallocates it on each run, so it holds only the
            /// latest run's results.
            /// </summary>
            public int[] got_cam;

        private void Form1_Load(object sender, EventArgs e)
        {
            // Replaces the directory captured in the constructor with the executable's folder and
            // makes it the working directory, whichever folder the program was started from.
            this_dir = Path.GetDirectoryName(Application.ExecutablePath);
            Directory.SetCurrentDirectory(this_dir);
            // Shows the form before a command-line Status run so the list and label are visible
            // while it searches.
            this.Show();
            cam_type = 2;
            if (this_args != null)
            {
                // The first argument picks the type, e.g. "0" for ADC; a non-number throws
                // FormatException. Status then runs at once, before the radio buttons are set
                // below, which works because statBtn_Click reads cam_type, not the buttons.
                cam_type = Convert.ToInt32(this_args[0]);
                statBtn_Click(sender, e);
            }
            // Only 0 and 2 move the radio selection; for any other value MCA stays checked as set
            // in the designer while cam_type keeps that other value.
            if (cam_type == 0) { adcBtn.Checked = true;}
            if (cam_type == 2) { mcaBtn.Checked = true; }
        }

        private void Form1_Activated(object sender, EventArgs e)
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Handles Click for both radio buttons, so it reads which one is checked rather than which
        /// was clicked.
        /// </summary>
        private void adcBtn_Click(object sender, EventArgs e)
        {
            int last_type = cam_type;
            if (adcBtn.Checked == true) { cam_type = 0; }
            if (mcaBtn.Checked == true) { cam_type = 2; }
            // Status found the units of the type it ran for (got_cam is sized for it), so another
            // type must run Status again before a load.
            if (cam_type != last_type) { binBtn.Enabled = false; }
        }

        private void statBtn_Click(object sender, EventArgs e)
        {
            // Clear and Update repaint the list before the device calls, which block the UI
            // thread.
            listBox1.Items.Clear();
            listBox1.Update();
            // found is taken only from the ADC unit or MCA unit 8, so OpenFile is enabled only if
            // that unit replies; replies from other MCA units only fill got_cam.
            int found = 0;
            if (cam_type == 0)
            {
                got_cam = new int[1];
                Module1.CloseCameraPort_0();
                HookUp(0, 0);
                found = GetStat(0, 0);
                Module1.CloseCameraPort_0();
            }
            if (cam_type == 2)
            {
                // Thirteen slots so units 1 to 12 can be indexed as unit-1.
                got_cam = new int[13];
                Module1.CloseCameraPort_2();
                // Unit 8 is queried first and on its own, as its result alone decides found.
                HookUp(2, 8);
                found = GetStat(2, 8);
                Module1.CloseCameraPort_2();
                // Polls units 1 to 12 except 8: on reaching 8 the counter steps to 9, so 11 units
                // are checked here.
                for (int camera = 1; camera < 13; camera++)
                {
                    if (camera == 8) { camera++; }
                    HookUp(2, camera);
                    GetStat(2, camera);
                    Module1.CloseCameraPort_2();
                }
            }
            if (found != 0)
            {
                label1.Text = ("Search complete, camera ready");
                label1.Update();
                binBtn.Enabled = true;
            }
            else { binBtn.Enabled = false; }
        }

        /// <summary>
        /// Sends command 8 with image_ptr pointing at a 400-byte reply buffer and treats any
        /// non-empty reply as a found unit. Returns 1 and sets the unit's got_cam flag when found,
        /// else 0 and clears it.
        /// </summary>
        unsafe private int GetStat(int the_camtype, int camera)
        {
            sbyte* reply;
            PixRequest* pix;
            string rstr = null;
            int return_val;
            // Both buffers come from Module1.@new and must be returned with Module1.delete once
            // the reply string has been read. The request block takes the size of PixRequest (28
            // bytes on 32-bit, more on 64-bit, where its pointers are wider).
            reply = (sbyte*)Module1.@new(400);
            pix = (PixRequest*)Module1.@new((uint)sizeof(PixRequest));
            (*pix).command = 8;
            (*pix).trigger = 1;
            (*pix).image = 0;
            (*pix).rows = (sbyte*)0;
            (*pix).columns = 0;
            (*pix).depth = 0;
            (*pix).image_ptr = reply;
            if (the_camtype == 0)
            {
                Module1.ProgrammerPlug_0(pix);
            }
            if (the_camtype == 2)
            {
                Module1.ProgrammerPlug_2(pix);
            }
            // Reads the reply as a NUL-terminated ANSI string.
            rstr = Marshal.PtrToStringAnsi(new IntPtr(reply));
            return_val = 0;
            if (rstr != "")
            {
                return_val = 1;
                rstr = rstr.Substring(rstr.IndexOf("V"), 5);
                // The four characters after V are read as hex and shown in decimal: a reply
                // containing V0012 is listed as V18.
                int version = ParseHextoInt(rstr.Substring(1), 4);
                rstr = version.ToString();
                listBox1.Items.Add("Camera " + camera + "   V" + rstr);
                listBox1.Update();
                if (the_camtype == 0) { got_cam[0] = 1; }
                if (the_camtype == 2) { got_cam[camera - 1] = 1; }
            }
            else
            {
                return_val = 0;
                listBox1.Items.Add("Camera " + camera + "   No camera found");
                listBox1.Update();
                if (the_camtype == 0) { got_cam[0] = 0; }
                if (the_camtype == 2) { got_cam[camera - 1] = 0; }
            }
            Module1.delete(pix);
            Module1.delete(reply);
            return return_val;
        }

        /// <summary>
        /// Reads the first len characters of hexstr as a hexadecimal number: "0012" gives 18.
        /// </summary>
        private int ParseHextoInt(string hexstr, int len)
        {
            return Convert.ToInt32(hexstr.Substring(0, len), 16);
        }

        /// <summary>
        /// Opens a session with one unit by sending command 0 with the unit number in image, after
        /// closing that type's port. Returns the image value left in the block when a reply string
        /// comes back, or -1 when the reply is empty; load_adc and load_mca treat a negative result
        /// as not found.
        /// </summary>
        unsafe private int HookUp(int the_camtype, int camera)
        {
            PixRequest* pix;
            sbyte* status;
            int return_val;
            string rstr = null;
            string image_count = null;
            if (the_camtype == 0) { Module1.CloseCameraPort_0(); }
            if (the_camtype == 2) { Module1.CloseCameraPort_2(); }
            status = (sbyte*)Module1.@new(400);
            // For MCA, unit 0 stands for unit 8, so HookUp(2, 0) and HookUp(2, 8) address the same
            // unit.
            if ((camera == 0) && (the_camtype == 2)) { camera = 8; }
            pix = (PixRequest*)Module1.@new((uint)sizeof(PixRequest));
            (*pix).command = 0;
            (*pix).trigger = 1;
            (*pix).image = camera;
            (*pix).rows = (sbyte*)0;
            (*pix).columns = 0;
            (*pix).depth = 0;
            (*pix).image_ptr = status;
            if (the_camtype == 0)
            {
                Module1.ProgrammerPlug_0(pix);
            }
            if (the_camtype == 2)
            {
                Module1.ProgrammerPlug_2(pix);
            }
            return_val = -1;
            rstr = Marshal.PtrToStringAnsi(new IntPtr(status));
            // Any non-empty reply counts as a hookup. The image count returned comes from the image
            // field, which the device writes back.
            if (rstr.Length > 0)
            {
                image_count = (*pix).image.ToString();
                label1.Text = "Hooked to camera: " + camera + ",  Imagecount: " + image_count;
                label1.Update();
                return_val = (*pix).image;
            }
            else
            {
                label1.Text = "Camera " + camera + " Not Found";
                label1.Update();
            }
            Module1.delete(pix);
            Module1.delete(status);
            return return_val;
        }


        
        /// <summary>
        /// Validates the chosen files and loads them. For ADC one file whose name starts with A is
        /// sent. For MCA every name must start with MC and carry the same build number in the four
        /// characters before the last four: a name ending 0042.bin gives 42. The fourth character
        /// picks the unit. All checks finish before any load, so a bad name aborts with nothing
        /// sent.
        /// </summary>
        private void binBtn_Click(object sender, EventArgs e)
        {
            string rootfile = null;
            int rootbuildnum = 0;
            int sub_camera;
            string[] bin_files = null;
            string suffix = null;
            int[] bin_units = null;
            int buildnum;
            string filename = null;
            string prefix = null;
            listBox1.Items.Clear();
            if (cam_type == 0) { openFileDialog1.Multiselect = false; }  //only allow 1 bin file for ADC
            if (cam_type == 2) { openFileDialog1.Multiselect = true; }   //up to 12 bin files for MCA
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Application.DoEvents();
                if (cam_type == 0) //ADC 
                {
                    prefix = Path.GetFileName(openFileDialog1.FileName).Substring(0, 1);
                    if (prefix.Equals("A") == false)
                    {
                        label1.Text = "Terminating. The file selected is not an ADC bin file";
                        label1.Update();
                        return;
                    }
                    load_adc(openFileDialog1.FileName);
                }
                if (cam_type == 2) //MCA 
                {
                    rootfile = null;
                    // Eleven slots for units 1 to 7 and 9 to 12; unit 8's file is kept apart in
                    // rootfile.
                    bin_files = new string[11];
                    for (sub_camera = 0; sub_camera < bin_files.Length; sub_camera++)
                    {
                        bin_files[sub_camera] = null;
                    }
                    bin_units = new int[11];
                    for (sub_camera = 0; sub_camera < openFileDialog1.FileNames.Length; sub_camera++)
                    {
                        prefix = Path.GetFileName(openFileDialog1.FileNames[sub_camera]).Substring(0, 2);
                        if (prefix.Equals("MC") == false)
                        {
                            label1.Text = "Terminating. One of the files selected is not an MCA bin file";
                            label1.Update();
                            return;
                        }
                        filename = Path.GetFileName(openFileDialog1.FileNames[sub_camera]);
                        // Convert.ToInt16 parses these four characters as decimal, so a non-digit
                        // throws FormatException.
                        buildnum = Convert.ToInt16(filename.Substring(filename.Length - 8, 4));
                        if (sub_camera == 0) { rootbuildnum = buildnum; }
                        if (buildnum != rootbuildnum)
                        {
                            label1.Text = "Terminating. Versions of selected files do not match";
                            label1.Update();
                            return;
                        }
                        suffix = Path.GetFileName(openFileDialog1.FileNames[sub_camera]).Substring(3, 1);
                        // Suffix 0 is unit 8's file. Suffixes 1 to 7 map to units 1 to 7 and 8, 9,
                        // A, B to units 9 to 12, skipping 8; e.g. suffix A fills slot 9 with unit
                        // 11. A later file with the same suffix replaces an earlier one, and any
                        // other suffix, including lowercase letters, is ignored.
                        if (suffix == "0") { rootfile = openFileDialog1.FileNames[sub_camera]; }
                        if (suffix == "1")
                        {
                            bin_files[0] = openFileDialog1.FileNames[sub_camera];
                            bin_units[0] = 1;
                        }
                        if (suffix == "2")
                        {
                            bin_files[1] = openFileDialog1.FileNames[sub_camera];
                            bin_units[1] = 2;
                        }
                        if (suffix == "3")
                        {
                            bin_files[2] = openFileDialog1.FileNames[sub_camera];
                            bin_units[2] = 3;
                        }
                        if (suffix == "4")
                        {
                            bin_files[3] = openFileDialog1.FileNames[sub_camera];
                            bin_units[3] = 4;
                        }
                        if (suffix == "5")
                        {
                            bin_files[4] = openFileDialog1.FileNames[sub_camera];
                            bin_units[4] = 5;
                        }
                        if (suffix == "6")
                        {
                            bin_files[5] = openFileDialog1.FileNames[sub_camera];
                            bin_units[5] = 6;
                        }
                        if (suffix == "7")
                        {
                            bin_files[6] = openFileDialog1.FileNames[sub_camera];
                            bin_units[6] = 7;
                        }
                        if (suffix == "8")
                        {
                            bin_files[7] = openFileDialog1.FileNames[sub_camera];
                            bin_units[7] = 9;
                        }
                        if (suffix == "9")
                        {
                            bin_files[8] = openFileDialog1.FileNames[sub_camera];
                            bin_units[8] = 10;
                        }
                        if (suffix == "A")
                        {
                            bin_files[9] = openFileDialog1.FileNames[sub_camera];
                            bin_units[9] = 11;
                        }
                        if (suffix == "B")
                        {
                            bin_files[10] = openFileDialog1.FileNames[sub_camera];
                            bin_units[10] = 12;
                        }
                    }
                    // Loads each file whose unit answered the last Status run, in unit order,
                    // checking got_cam at unit-1.
                    for (sub_camera = 0; sub_camera < 11; sub_camera++)
                    {
                        if ((bin_files[sub_camera] != null) && (got_cam[bin_units[sub_camera] - 1] == 1)) { load_mca(bin_files[sub_camera], bin_units[sub_camera]); }
                    }
                    // Unit 8's file is sent after all the others.
                    if ((rootfile != null) && (got_cam[7] == 1)) { load_mca(rootfile, 8); }
                }
            }
            // Runs after loads and after a cancelled dialog; the early returns above leave the
            // button enabled, so a corrected selection can be tried without running Status again.
            binBtn.Enabled = false;
        }

        /// <summary>
        /// Sends one file to the ADC camera: hooks up, waits, then sends command 11 with the file's
        /// ANSI path in the rows field and no reply buffer. The path string from
        /// StringToHGlobalAnsi is freed on both branches. Returns -1 when HookUp finds no camera,
        /// else 1.
        /// </summary>
        unsafe private short load_adc(string thefile)
        {
            sbyte* ansi_path;
            PixRequest* pix;
            int time_thru;
            short return_val;
            IntPtr hglobal = Marshal.StringToHGlobalAnsi(thefile);
            ansi_path = (sbyte*)hglobal.ToPointer();
            Module1.CloseCameraPort_0();
            if (HookUp(0, 0) < 0)
            {
                listBox1.Items.Add("ADC Camera Not Found");
                listBox1.Update();
                return_val = -1;
            }
            else
            {
                // Waits 3500 after hookup before sending; the countdown below counts each
                // Module1.Sleep(1000) as one second.
                Module1.Sleep(3500);
                label1.Text = ("Sending and storing " + Path.GetFileName(thefile) + " to camera........");
                label1.Update();
                pix = (PixRequest*)Module1.@new((uint)sizeof(PixRequest));
                (*pix).command = 11;
                (*pix).trigger = 1;
                (*pix).image = 0;
                (*pix).rows = ansi_path;
                (*pix).columns = 0;
                (*pix).depth = 0;
                (*pix).image_ptr = (sbyte*)0;
                Module1.ProgrammerPlug_0(pix);
                Module1.delete(pix);
                Module1.CloseCameraPort_0();
                // Thirty-five one-second waits showing 34 down to 0, holding the user about 35
                // seconds after the send returns and the port is closed.
                for (time_thru = 0; time_thru < 35; time_thru++)
                {
                    Module1.Sleep(1000);
                    label1.Text = ("Update finishing in " + (34 - time_thru) + " seconds");
                    label1.Update();
                }
                label1.Text = "Update Complete";
                label1.Update();
                listBox1.Items.Add("ADC Camera Update Complete");
                listBox1.Items.Add("  ");
                listBox1.Items.Add("Disconnect and reconnect USB to access camera.");
                listBox1.Update();
                return_val = 1;
            }
            Marshal.FreeHGlobal(hglobal);
            return return_val;
        }

        /// <summary>
        /// Same sequence as load_adc for one MCA unit, with camera 0 taken as 8, but with no
        /// countdown after the send. Unit 8 is reported as the master camera and followed by the
        /// reconnect prompt.
        /// </summary>
        unsafe private short load_mca(string thefile, int camera)
        {
            sbyte* ansi_path;
            PixRequest* pix;
            string rstr = null;
            short return_val;

            IntPtr hglobal = Marshal.StringToHGlobalAnsi(thefile);
            ansi_path = (sbyte*)hglobal.ToPointer();
            if (camera == 0) { camera = 8; }
            Module1.CloseCameraPort_2();
            if (HookUp(2, camera) < 0)
            {
                listBox1.Items.Add("Camera " + (camera) + " Not Found");
                listBox1.Update();
                return_val = -1;
            }
            else
            {
                Module1.Sleep(3500);
                label1.Text = ("Sending and storing " + Path.GetFileName(thefile) + " to unit " + camera + ".......");
                label1.Update();
                pix = (PixRequest*)Module1.@new((uint)sizeof(PixRequest));
                (*pix).command = 11;
                (*pix).trigger = 1;
                (*pix).image = 0;
                (*pix).rows = ansi_path;
                (*pix).columns = 0;
                (*pix).depth = 0;
                (*pix).image_ptr = (sbyte*)0;
                Module1.ProgrammerPlug_2(pix);
                Module1.delete(pix);
                Module1.CloseCameraPort_2();
                rstr = ("Camera " + camera + " Update Complete");
                if (camera == 8) { rstr = ("Master Camera Update Complete"); }
                label1.Text = rstr;
                label1.Update();
                listBox1.Items.Add(rstr);
                listBox1.Update();
                if (camera == 8)
                {
                    listBox1.Items.Add("  ");
                    listBox1.Items.Add("Disconnect and reconnect USB to access camera.");
                    listBox1.Update();
                }
                // Lets queued messages run before binBtn_Click's loop moves on to the next load.
                Application.DoEvents();

                return_val = 1;
            }
            Marshal.FreeHGlobal(hglobal);
            return return_val;
        }
    }
}
