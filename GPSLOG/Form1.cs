/*
 * Runs a Windows Forms window that restores its options from a per-user registry key, reads a
 * camera card's SETTINGS.TXT into its controls and reads ALARMS.TXT into the alarm controls. A
 * settings file comes either from a local folder or from the root of a ready drive whose volume
 * label matches the entry selected in listBox3. Form1_Load fills last_target and batchstart, and
 * settings_Click and alarms later use both to skip their folder dialogs when a folder was named on
 * the command line. settings_Click also sets current_camera and is_tau, and calls alarms only when
 * image_folder lies on that card.
 */
#pragma warning disable 1591

namespace GPSLOG
{
    using global::System;
    using global::System.IO;
    using global::System.Windows.Forms;

    public partial class Form1
    {
        /// <summary>
        /// Keeps the command-line arguments for Form1_Load, which reads this_args to decide on
        /// batch mode.
        /// </summary>
        public Form1(string[] args)
        {
            this.this_args = args;
            this.InitializeComponent();
        }

        /// <summary>
        /// Windows Forms and its FolderBrowserDialog need a single-threaded apartment on the UI
        /// thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Visual styles must be enabled before any control is created, so this runs before the
            // Form1 constructor.
            global::System.Windows.Forms.Application.EnableVisualStyles();
            global::System.Windows.Forms.Application.Run(new Form1(args));
        }

        private void Form1_Load(object sender, global::System.EventArgs e)
        {
            // Support\ and the help file sit beside the program, whatever folder it was started from.
            this.this_dir = global::System.IO.Path.GetDirectoryName(typeof(Form1).Assembly.Location);
            // A single space rather than null, so last_target holds a string even when no registry
            // key exists.
            this.last_target = " ";
            // The key is opened read-only and is null when it was never created; in that case
            // every option keeps its designer default.
            global::Microsoft.Win32.RegistryKey distillerKey = global::Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Lanrolia\\DISTILLER");
            if (distillerKey != null)
            {
                // Mono's registry gives LaunchCycle back as a number, the rest as the strings they were stored as.
                this.cycle = global::System.Convert.ToInt32(distillerKey.GetValue("LaunchCycle", 0));
                // The default is the current position, so a missing value leaves the window where
                // it is.
                this.Left = global::System.Convert.ToInt32(distillerKey.GetValue("DistLeft", this.Left));
                this.Top = global::System.Convert.ToInt32(distillerKey.GetValue("DistTop", this.Top));
                this.last_target = (string)distillerKey.GetValue("LastTarget", " ");
                this.shortDL.Checked = global::System.Convert.ToBoolean(distillerKey.GetValue("TransferNew", false));
                this.eraseBox.Checked = global::System.Convert.ToBoolean(distillerKey.GetValue("Erase", false));
                this.vBox.Checked = global::System.Convert.ToBoolean(distillerKey.GetValue("UseVoice", false));
                this.tickBox.Text = (string)distillerKey.GetValue("TickTol", "1");
                distillerKey.Close();
            }
            // cycle counts launches: without a key it goes from 0 to 1.
            this.cycle = this.cycle + 1;
            // A folder named on the command line is distilled at once, without the folder dialogs.
            if (this.this_args != null && this.this_args.Length > 0)
            {
                // While batchstart is true, settings_Click and alarms use last_target instead of
                // showing their folder dialogs.
                this.batchstart = true;
                this.last_target = this.this_args[0];
                // Makes the form visible before the batch run starts inside Load.
                this.Show();
                this.button1_Click(sender, e);
            }
        }

        private void settings_Click(object sender, global::System.EventArgs e)
        {
            string settingsPath = null;
            // In local mode the path comes from the list entry's own text, not from a drive
            // lookup.
            if (this.local_copy.Checked == true)
            {
                if (sender != this.listBox3)
                {
                    string folder = this.last_target;
                    if (this.batchstart != true)
                    {
                        this.folderBrowserDialog1.Description = "Select folder containing the SETTINGS.TXT file";
                        this.folderBrowserDialog1.ShowNewFolderButton = false;
                        if (this.folderBrowserDialog1.ShowDialog() != global::System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }
                        folder = this.folderBrowserDialog1.SelectedPath;
                    }
                    // The local file stands in the list in the place of a camera; selecting it reads it.
                    this.listBox3.Items.Clear();
                    this.listBox3.Items.Add(String.Concat(folder, "\\SETTINGS.TXT"));
                    this.listBox3.SetSelected(0, true);
                    return;
                }
                // Reached when the handler is raised by listBox3; the entry holds the full path
                // added below.
                settingsPath = this.listBox3.SelectedItem.ToString();
            }
            else
            {
                // In card mode, nothing selected means nothing changes.
                if (this.listBox3.SelectedItem == null)
                {
                    return;
                }
                global::System.IO.DriveInfo[] drives = global::System.IO.DriveInfo.GetDrives();
                for (int driveIndex = 0; driveIndex < drives.Length; driveIndex++)
                {
                    // IsReady is tested first because reading VolumeLabel on a drive that is not
                    // ready throws. If several ready drives carry the label, the last one wins.
                    if (drives[driveIndex].IsReady == true && drives[driveIndex].VolumeLabel == this.listBox3.SelectedItem.ToString())
                    {
                        this.current_camera = drives[driveIndex].RootDirectory.ToString();
                        settingsPath = String.Concat(this.current_camera, "\\SETTINGS.TXT");
                    }
                }
                // No ready drive has that label: current_camera and the controls keep their
                // previous values.
                if (settingsPath == null)
                {
                    return;
                }
                // is_tau decides whether the tau controls are shown and whether keys 288 and 289
                // are applied.
                this.is_tau = this.listBox3.SelectedItem.ToString().Contains("TTCTAU");
                // Info keeps the image folder of the ADC camera, the one with alarms; other cards have none.
                this.save_alarms.Enabled = false;
                // Alarms are read quietly, with no "No alarm file" message, and only when the
                // image folder is on this card.
                if (this.image_folder != null && this.image_folder.StartsWith(this.current_camera))
                {
                    this.alarms("getcard", true);
                }
            }
            // Saving is disabled first, so a missing or unreadable file leaves it off.
            this.save_settings.Enabled = false;
            if (global::System.IO.File.Exists(settingsPath) == false)
            {
                this.label8.Text = String.Concat("No settings file ", settingsPath);
                return;
            }
            global::System.IO.StreamReader reader = new global::System.IO.StreamReader(settingsPath);
            this.settings = new String[1];
            this.settings[0] = reader.ReadToEnd();
            reader.Close();
            this.tauBox.Visible = this.is_tau;
            this.tauDelay.Visible = this.is_tau;
            // This flag only gates key 291; if it is false, etBox keeps its old value.
            bool isMasterOrSingle = this.listBox3.SelectedItem.ToString().Contains("TTCDISK8") || this.listBox3.SelectedItem.ToString().Contains("TTCDISKU") || this.listBox3.SelectedItem.ToString().Contains("TTCDISK0") || this.listBox3.SelectedItem.ToString().Contains("TTCDISKS") || this.listBox3.SelectedItem.ToString().Contains("TTCSNAP8");
            // Spaces and line breaks both separate tokens, so "257 12\r\n259 9600" yields four
            // tokens, taken as key, value, key, value.
            string[] parts = this.settings[0].Split(new char[] { ' ', '\n', '\r' }, global::System.StringSplitOptions.RemoveEmptyEntries);
            string badEntry = null;
            // If the token count is odd, the last token has no value and is skipped.
            for (int key = 0; key + 1 < parts.Length; key = key + 2)
            {
                string value = parts[key + 1];
                // A failed pair is recorded and the loop goes on, so later keys are still applied;
                // only the last failed pair is kept.
                try
                {
                    switch (parts[key])
                    {
                        case "257":
                            // Pads to a fixed width: "123" becomes "000123", and longer values
                            // stay as they are.
                            this.serialBox.Text = value.PadLeft(6, '0');
                            break;
                        case "259":
                            // A baud rate not in the list gives -1, which SelectChoice refuses, so
                            // the pair is recorded as not understood.
                            this.SelectChoice(this.baudBox, this.baudBox.Items.IndexOf(value));
                            break;
                        case "260":
                            this.SelectChoice(this.vidBox, global::System.Convert.ToInt32(value));
                            break;
                        case "264":
                            this.slBox.Text = value.PadLeft(2, '0');
                            break;
                        case "267":
                            this.imageBox.Text = value.PadLeft(5, '0');
                            break;
                        case "269":
                            this.capdelayBox.Text = value.PadLeft(2, '0');
                            break;
                        case "270":
                            this.SelectChoice(this.resBox, global::System.Convert.ToInt32(value));
                            break;
                        case "271":
                            // The camera's capture codes 10, 12, 11 are the list's entries 0, 1, 2.
                            this.SelectChoice(this.capture, global::System.Array.IndexOf(new string[] { "10", "12", "11" }, value));
                            break;
                        case "277":
                        case "282":
                            this.checkBox_vid.Visible = true;
                            // Keys 277 and 282 drive the same box, so when both appear, the one
                            // later in the file wins.
                            this.checkBox_vid.Checked = value == "1";
                            break;
                        case "281":
                            this.SelectChoice(this.logBox, global::System.Convert.ToInt32(value));
                            break;
                        case "285":
                            this.gps_hBox.Checked = value == "1";
                            break;
                        case "286":
                            this.gps_dBox.Checked = value == "1";
                            break;
                        case "287":
                            this.expBox.Text = value.PadLeft(3, '0');
                            break;
                        case "288":
                            if (this.is_tau == true)
                            {
                                this.tauDelay.Text = value.PadLeft(4, '0');
                            }
                            break;
                        case "289":
                            if (this.is_tau == true)
                            {
                                // The box is checked when the stored value is "0", the opposite
                                // sense of the other flags.
                                this.tauBox.Checked = value == "0";
                            }
                            break;
                        case "290":
                            // The stored value is one-based: 1 selects entry 0, and 0 gives -1,
                            // which is refused.
                            this.SelectChoice(this.listBox2, global::System.Convert.ToInt32(value) - 1);
                            break;
                        case "291":
                            // Microseconds for a SNAP camera (saved x 0.8175), else milliseconds (saved x 1000).
                            if (isMasterOrSingle == true && this.is_snap == true)
                            {
                                this.etBox.Mask = "00000";
                                // Adding 0.5 before truncating rounds to the nearest unit: 8175 /
                                // 0.8175 = 10000, shown as "10000".
                                this.etBox.Text = ((int)(global::System.Convert.ToDouble(value) / 0.8175 + 0.5)).ToString("00000");
                            }
                            else if (isMasterOrSingle == true)
                            {
                                this.etBox.Mask = "00.00";
                                // For example, 12340 / 1000 = 12.34 becomes "12.34"; the invariant
                                // culture keeps the dot that the mask expects.
                                this.etBox.Text = (global::System.Convert.ToDouble(value) / 1000d).ToString("00.00", global::System.Globalization.CultureInfo.InvariantCulture);
                            }
                            break;
                        case "293":
                            this.SelectChoice(this.gainBox, global::System.Convert.ToInt32(value));
                            break;
                        case "294":
                            this.SelectChoice(this.listBox4, global::System.Convert.ToInt32(value));
                            break;
                        case "299":
                            this.usbBox.Checked = value == "1";
                            break;
                    }
                }
                catch (global::System.Exception)
                {
                    badEntry = String.Concat(parts[key], " = ", value);
                }
            }
            // This status stands only if no pair failed; otherwise it is replaced below.
            this.label8.Text = String.Concat("Read Settings for camera ", this.listBox3.SelectedItem.ToString());
            if (badEntry != null)
            {
                // Saving would write a value the camera did not have: the file stays as it is.
                this.label8.Text = String.Concat("Settings value not understood: ", badEntry);
                return;
            }
            // Editing is unlocked only after a parse with no failed pair.
            this.save_settings.Enabled = true;
            this.serialBox.Enabled = true;
            this.etBox.Enabled = true;
            this.vidBox.Enabled = true;
            this.imageBox.Enabled = true;
            this.logBox.Enabled = true;
            this.resBox.Enabled = true;
            this.listBox4.Enabled = true;
            this.gps_dBox.Enabled = true;
            this.gps_hBox.Enabled = true;
        }

        // A list entry by number; a number the list does not hold is refused like a value that does not parse
        // (past the end the list itself refuses it).
        private void SelectChoice(global::System.Windows.Forms.ListControl list, int index)
        {
            if (index < 0)
            {
                throw new global::System.ArgumentOutOfRangeException("index");
            }
            list.SelectedIndex = index;
        }

        /// <summary>
        /// mode "getlocal" takes the file from a chosen folder or last_target; any other mode uses
        /// image_folder. quiet suppresses only the missing-file message.
        /// </summary>
        private void alarms(string mode, bool quiet)
        {
            // A null image_folder is concatenated as empty, which is why the check below also
            // tests image_folder itself.
            string alarmPath = String.Concat(this.image_folder, "\\ALARMS.TXT");
            if (mode == "getlocal")
            {
                string folder = this.last_target;
                if (this.batchstart != true)
                {
                    this.folderBrowserDialog1.Description = "Select folder containing the ALARMS.TXT file";
                    this.folderBrowserDialog1.ShowNewFolderButton = false;
                    if (this.folderBrowserDialog1.ShowDialog() != global::System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    folder = this.folderBrowserDialog1.SelectedPath;
                }
                alarmPath = String.Concat(folder, "\\ALARMS.TXT");
            }
            this.save_alarms.Enabled = false;
            // && binds tighter than ||: the method returns when image_folder is null outside
            // "getlocal", or whenever the file is missing.
            if (this.image_folder == null && mode != "getlocal" || global::System.IO.File.Exists(alarmPath) == false)
            {
                if (quiet == false)
                {
                    this.label8.Text = String.Concat("No alarm file ", alarmPath);
                }
                return;
            }
            global::System.IO.StreamReader reader = new global::System.IO.StreamReader(alarmPath);
            // Only the first line is read, so every key and value must sit on that line, separated
            // by spaces.
            this.alarm_settings = reader.ReadLine();
            reader.Close();
            string[] parts = this.alarm_settings.Split(new char[] { ' ' }, global::System.StringSplitOptions.RemoveEmptyEntries);
            int pictures = 1;
            try
            {
                // One try covers the whole loop, so the first bad value stops parsing; controls
                // already set keep their new values, and saving stays off.
                for (int key = 0; key + 1 < parts.Length; key = key + 2)
                {
                    // The value is converted before the key is checked, so a non-numeric value
                    // fails even under an unknown key.
                    decimal value = global::System.Convert.ToDecimal(parts[key + 1]);
                    switch (parts[key])
                    {
                        // NumericUpDown.Value throws when the value lies outside its Minimum and
                        // Maximum, and that counts as a value not understood.
                        case "256": this.hour1.Value = value; break;
                        case "257": this.minute1.Value = value; break;
                        // The file stores the picture count times 17, so 51 gives 3; when key 258
                        // is absent, the count stays 1.
                        case "258": pictures = (int)value / 17; break;
                        case "259": this.interval1.Value = value; break;
                        case "260": this.weekday1.Value = value; break;
                        case "261": this.status1.Checked = value == 1; break;
                        case "262": this.hour2.Value = value; break;
                        case "263": this.minute2.Value = value; break;
                        case "265": this.interval2.Value = value; break;
                        case "266": this.weekday2.Value = value; break;
                        case "267": this.status2.Checked = value == 1; break;
                        case "268": this.enabled2.Checked = value == 1; break;
                    }
                }
                // Last, as the other alarm values cap the number of pictures (weekday1_ValueChanged).
                this.picBox.Value = pictures;
            }
            catch (global::System.Exception exception)
            {
                this.label8.Text = String.Concat("Alarm value not understood in ", alarmPath, ": ", exception.Message);
                return;
            }
            // Saving is enabled only after every value and the picture count have been set.
            this.save_alarms.Enabled = true;
        }
    }
}
