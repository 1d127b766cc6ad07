#pragma warning disable 1591

namespace GPSLOG
{
    using global::System;
    using global::System.Collections;
    using global::System.ComponentModel;
    using global::System.Data;
    using global::System.Diagnostics;
    using global::System.Drawing;
    using global::System.IO;
    using global::System.Runtime.InteropServices;
    using global::System.Runtime.CompilerServices;
    using global::System.Security.AccessControl;
    using global::System.Security.Principal;
    using global::Index2;
    using global::Microsoft.Win32;
    using global::System.Text;
    using global::System.Windows.Forms;
    using global::System.Xml;

    public partial class Form1 : global::System.Windows.Forms.Form
    {
        private global::System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private global::System.Windows.Forms.Label label1;
        private global::System.Windows.Forms.ListBox listBox1;
        private global::System.Windows.Forms.Button button1;
        private global::System.Windows.Forms.Button button2;
        private global::System.Windows.Forms.Panel panel1;
        private global::System.Windows.Forms.Label label2;
        private global::System.Windows.Forms.Panel panel2;
        private global::System.Windows.Forms.Label label3;
        private global::System.Windows.Forms.CheckBox eraseBox;
        private global::System.Windows.Forms.CheckBox autoBox;
        private global::System.Windows.Forms.Button button4;
        private global::System.Windows.Forms.Panel panel3;
        private global::System.Windows.Forms.ListBox listBox2;
        private global::System.Windows.Forms.Label label4;
        private global::System.Windows.Forms.Button save_settings;
        private global::System.Windows.Forms.CheckBox kmlBox;
        private global::System.Windows.Forms.Label label7;
        private global::System.Windows.Forms.MaskedTextBox imageBox;
        private global::System.Windows.Forms.ListBox listBox3;
        private global::System.Windows.Forms.Label label5;
        private global::System.Windows.Forms.MaskedTextBox expBox;
        private global::System.Windows.Forms.Label label6;
        private global::System.Windows.Forms.Label label11;
        private global::System.Windows.Forms.Label label10;
        private global::System.Windows.Forms.Label label12;
        private global::System.Windows.Forms.MaskedTextBox capdelayBox;
        private global::System.Windows.Forms.CheckBox usbBox;
        private global::System.Windows.Forms.ToolTip toolTip1;
        private global::System.Windows.Forms.ComboBox vidBox;
        private global::System.Windows.Forms.Label label13;
        private global::System.Windows.Forms.MaskedTextBox etBox;
        private global::System.Windows.Forms.Label label14;
        private global::System.Windows.Forms.Label label15;
        private global::System.Windows.Forms.Label label16;
        private global::System.Windows.Forms.Label label17;
        private global::System.Windows.Forms.ListBox listBox4;
        private global::System.Windows.Forms.MaskedTextBox serialBox;
        private global::System.Windows.Forms.Label label18;
        private global::System.Windows.Forms.CheckBox gps_dBox;
        private global::System.Windows.Forms.CheckBox gps_hBox;
        private global::System.Windows.Forms.Label label19;
        private global::System.Windows.Forms.ComboBox baudBox;
        private global::System.Windows.Forms.CheckBox shortDL;
        private global::System.Windows.Forms.CheckBox local_copy;
        private global::System.Windows.Forms.TabControl tabControl1;
        private global::System.Windows.Forms.TabPage tabPage1;
        private global::System.Windows.Forms.TabPage tabPage2;
        private global::System.Windows.Forms.Label label20;
        private global::System.Windows.Forms.Label label21;
        private global::System.Windows.Forms.Panel panel4;
        private global::System.Windows.Forms.NumericUpDown picBox;
        private global::System.Windows.Forms.Label label22;
        private global::System.Windows.Forms.NumericUpDown weekday1;
        private global::System.Windows.Forms.NumericUpDown interval1;
        private global::System.Windows.Forms.NumericUpDown minute1;
        private global::System.Windows.Forms.NumericUpDown hour1;
        private global::System.Windows.Forms.CheckBox status1;
        private global::System.Windows.Forms.Label label26;
        private global::System.Windows.Forms.Label label25;
        private global::System.Windows.Forms.Label label24;
        private global::System.Windows.Forms.Label label27;
        private global::System.Windows.Forms.Label label28;
        private global::System.Windows.Forms.CheckBox local_alarms;
        private global::System.Windows.Forms.Panel panel5;
        private global::System.Windows.Forms.Label label33;
        private global::System.Windows.Forms.Label label34;
        private global::System.Windows.Forms.Label label37;
        private global::System.Windows.Forms.Label label35;
        private global::System.Windows.Forms.CheckBox status2;
        private global::System.Windows.Forms.Label label36;
        private global::System.Windows.Forms.CheckBox enabled2;
        private global::System.Windows.Forms.NumericUpDown interval2;
        private global::System.Windows.Forms.NumericUpDown weekday2;
        private global::System.Windows.Forms.NumericUpDown hour2;
        private global::System.Windows.Forms.NumericUpDown minute2;
        private global::System.Windows.Forms.Button save_alarms;
        private global::System.Windows.Forms.ProgressBar progressBar1;
        private global::System.Windows.Forms.MaskedTextBox slBox;
        private global::System.Windows.Forms.Label label23;
        private global::System.Windows.Forms.Label label29;
        private global::System.Windows.Forms.ComboBox logBox;
        private global::System.Windows.Forms.Label label30;
        private global::System.Windows.Forms.ComboBox resBox;
        private global::System.Windows.Forms.Button button3;
        private global::System.Windows.Forms.Label label8;
        private global::System.Windows.Forms.CheckBox vBox;
        private global::System.Windows.Forms.Panel panel6;
        private global::System.Windows.Forms.Button convertSnap;
        private global::System.Windows.Forms.CheckBox checkBox_vid;
        private global::System.Windows.Forms.Button formatBtn;
        private global::System.Windows.Forms.Label label31;
        private global::System.Windows.Forms.Label label32;
        private global::System.Windows.Forms.ComboBox gainBox;
        private global::System.Windows.Forms.Label label9;
        private global::System.Windows.Forms.MaskedTextBox tickBox;
        private global::System.Windows.Forms.Button log_help;
        private global::System.IO.FileSystemWatcher FSW;
        private global::System.Windows.Forms.ComboBox capture;
        private global::System.Windows.Forms.Label label38;
        private global::System.Windows.Forms.MaskedTextBox tauDelay;
        private global::System.Windows.Forms.CheckBox tauBox;
        private IContainer components;
        public string target;
        public string last_target;
        public bool getout;
        public string[] settings;
        public string alarm_settings;
        public global::System.Globalization.CultureInfo ci;
        public string[] this_args;
        public int moved;
        public int sup_moved;
        public int cycle;
        public bool batchstart;
        public bool voice;
        public bool is_snap;
        public bool is_tau;
        public global::System.DateTime thetime;
        public DateTime xfer_start;
        public string xfer_rate;
        public string waketime;
        public string error;
        public string master_camera;
        public string image_folder;
        public string master_baud;
        public string current_camera;
        public int cam_count;
        public int threads;
        public int last_image;
        public int all_images;
        public string version;
        public int firmware;
        public string[] valid_drives;
        public global::System.ComponentModel.BackgroundWorker[] bWorker;
        public string this_dir;

        [global::System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "SHFormatDrive")]
        private static extern unsafe uint SHFormatDrive(HWND__* hwnd, uint drive, uint fmtID, uint options);

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GPSLOG.Form1));
            folderBrowserDialog1 = new global::System.Windows.Forms.FolderBrowserDialog();
            label1 = new global::System.Windows.Forms.Label();
            listBox1 = new global::System.Windows.Forms.ListBox();
            button1 = new global::System.Windows.Forms.Button();
            button2 = new global::System.Windows.Forms.Button();
            panel1 = new global::System.Windows.Forms.Panel();
            this.label31 = new global::System.Windows.Forms.Label();
            this.formatBtn = new global::System.Windows.Forms.Button();
            vBox = new global::System.Windows.Forms.CheckBox();
            this.button3 = new global::System.Windows.Forms.Button();
            shortDL = new global::System.Windows.Forms.CheckBox();
            button4 = new global::System.Windows.Forms.Button();
            autoBox = new global::System.Windows.Forms.CheckBox();
            label2 = new global::System.Windows.Forms.Label();
            eraseBox = new global::System.Windows.Forms.CheckBox();
            local_copy = new global::System.Windows.Forms.CheckBox();
            panel2 = new global::System.Windows.Forms.Panel();
            kmlBox = new global::System.Windows.Forms.CheckBox();
            label3 = new global::System.Windows.Forms.Label();
            panel3 = new global::System.Windows.Forms.Panel();
            this.tauDelay = new global::System.Windows.Forms.MaskedTextBox();
            this.tauBox = new global::System.Windows.Forms.CheckBox();
            this.label38 = new global::System.Windows.Forms.Label();
            this.capture = new global::System.Windows.Forms.ComboBox();
            this.label32 = new global::System.Windows.Forms.Label();
            this.gainBox = new global::System.Windows.Forms.ComboBox();
            this.checkBox_vid = new global::System.Windows.Forms.CheckBox();
            this.label30 = new global::System.Windows.Forms.Label();
            this.resBox = new global::System.Windows.Forms.ComboBox();
            this.label29 = new global::System.Windows.Forms.Label();
            this.logBox = new global::System.Windows.Forms.ComboBox();
            this.label23 = new global::System.Windows.Forms.Label();
            this.slBox = new global::System.Windows.Forms.MaskedTextBox();
            this.label19 = new global::System.Windows.Forms.Label();
            this.baudBox = new global::System.Windows.Forms.ComboBox();
            this.gps_dBox = new global::System.Windows.Forms.CheckBox();
            this.gps_hBox = new global::System.Windows.Forms.CheckBox();
            this.serialBox = new global::System.Windows.Forms.MaskedTextBox();
            this.label18 = new global::System.Windows.Forms.Label();
            this.listBox4 = new global::System.Windows.Forms.ListBox();
            this.label17 = new global::System.Windows.Forms.Label();
            this.label15 = new global::System.Windows.Forms.Label();
            this.label14 = new global::System.Windows.Forms.Label();
            this.etBox = new global::System.Windows.Forms.MaskedTextBox();
            this.label13 = new global::System.Windows.Forms.Label();
            this.vidBox = new global::System.Windows.Forms.ComboBox();
            this.usbBox = new global::System.Windows.Forms.CheckBox();
            this.label12 = new global::System.Windows.Forms.Label();
            this.capdelayBox = new global::System.Windows.Forms.MaskedTextBox();
            this.label11 = new global::System.Windows.Forms.Label();
            this.label10 = new global::System.Windows.Forms.Label();
            this.label6 = new global::System.Windows.Forms.Label();
            this.label5 = new global::System.Windows.Forms.Label();
            this.expBox = new global::System.Windows.Forms.MaskedTextBox();
            this.listBox3 = new global::System.Windows.Forms.ListBox();
            this.label7 = new global::System.Windows.Forms.Label();
            this.imageBox = new global::System.Windows.Forms.MaskedTextBox();
            this.save_settings = new global::System.Windows.Forms.Button();
            this.label4 = new global::System.Windows.Forms.Label();
            this.listBox2 = new global::System.Windows.Forms.ListBox();
            this.toolTip1 = new global::System.Windows.Forms.ToolTip(this.components);
            this.label16 = new global::System.Windows.Forms.Label();
            this.tabControl1 = new global::System.Windows.Forms.TabControl();
            this.tabPage1 = new global::System.Windows.Forms.TabPage();
            this.tabPage2 = new global::System.Windows.Forms.TabPage();
            this.local_alarms = new global::System.Windows.Forms.CheckBox();
            this.panel5 = new global::System.Windows.Forms.Panel();
            this.label33 = new global::System.Windows.Forms.Label();
            this.label34 = new global::System.Windows.Forms.Label();
            this.label37 = new global::System.Windows.Forms.Label();
            this.label35 = new global::System.Windows.Forms.Label();
            this.status2 = new global::System.Windows.Forms.CheckBox();
            this.label36 = new global::System.Windows.Forms.Label();
            this.enabled2 = new global::System.Windows.Forms.CheckBox();
            this.interval2 = new global::System.Windows.Forms.NumericUpDown();
            this.weekday2 = new global::System.Windows.Forms.NumericUpDown();
            this.hour2 = new global::System.Windows.Forms.NumericUpDown();
            this.minute2 = new global::System.Windows.Forms.NumericUpDown();
            this.panel4 = new global::System.Windows.Forms.Panel();
            this.label28 = new global::System.Windows.Forms.Label();
            this.label27 = new global::System.Windows.Forms.Label();
            this.label26 = new global::System.Windows.Forms.Label();
            this.label25 = new global::System.Windows.Forms.Label();
            this.label24 = new global::System.Windows.Forms.Label();
            this.status1 = new global::System.Windows.Forms.CheckBox();
            this.weekday1 = new global::System.Windows.Forms.NumericUpDown();
            this.interval1 = new global::System.Windows.Forms.NumericUpDown();
            this.minute1 = new global::System.Windows.Forms.NumericUpDown();
            this.hour1 = new global::System.Windows.Forms.NumericUpDown();
            this.label22 = new global::System.Windows.Forms.Label();
            this.picBox = new global::System.Windows.Forms.NumericUpDown();
            this.save_alarms = new global::System.Windows.Forms.Button();
            this.label20 = new global::System.Windows.Forms.Label();
            this.label21 = new global::System.Windows.Forms.Label();
            this.progressBar1 = new global::System.Windows.Forms.ProgressBar();
            this.label8 = new global::System.Windows.Forms.Label();
            this.panel6 = new global::System.Windows.Forms.Panel();
            this.label9 = new global::System.Windows.Forms.Label();
            this.tickBox = new global::System.Windows.Forms.MaskedTextBox();
            this.convertSnap = new global::System.Windows.Forms.Button();
            this.log_help = new global::System.Windows.Forms.Button();
            this.FSW = new global::System.IO.FileSystemWatcher();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.interval2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.weekday2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hour2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minute2)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.weekday1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.interval1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minute1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hour1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox)).BeginInit();
            this.panel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FSW)).BeginInit();
            this.SuspendLayout();
            //
            // folderBrowserDialog1
            //
            folderBrowserDialog1.ShowNewFolderButton = false;
            //
            // label1
            //
            label1.AutoEllipsis = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(4, 12);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(415, 18);
            label1.TabIndex = 0;
            label1.Text = "Status:";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // listBox1
            //
            listBox1.Anchor = (((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            listBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            listBox1.FormattingEnabled = true;
            listBox1.Location = new System.Drawing.Point(8, 276);
            listBox1.Name = "listBox1";
            listBox1.SelectionMode = System.Windows.Forms.SelectionMode.None;
            listBox1.Size = new System.Drawing.Size(409, 394);
            listBox1.TabIndex = 2;
            toolTip1.SetToolTip(listBox1, "This panel displays the status of each camera or\r\nLanrolia formatted CF card foun" +
                    "d.");
            listBox1.DrawItem += new global::System.Windows.Forms.DrawItemEventHandler(listBox1_DrawItem);
            //
            // button1
            //
            button1.Location = new System.Drawing.Point(4, 95);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(140, 23);
            button1.TabIndex = 3;
            button1.Text = "Distill Logs";
            toolTip1.SetToolTip(button1, "Distill raw camera GPS logs into compact form for use by PW2.");
            button1.UseVisualStyleBackColor = true;
            button1.Click += new global::System.EventHandler(button1_Click);
            //
            // button2
            //
            button2.Enabled = false;
            button2.Location = new System.Drawing.Point(92, 64);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(96, 23);
            button2.TabIndex = 4;
            button2.Text = "Transfer Files";
            toolTip1.SetToolTip(button2, "Transfer files from camera or Lanrolia \r\nformatted CF cards to a folder on disk.")
                    ;
            button2.UseVisualStyleBackColor = true;
            button2.Click += new global::System.EventHandler(button2_Click);
            //
            // panel1
            //
            this.panel1.BackColor = global::System.Drawing.SystemColors.ButtonHighlight;
            this.panel1.Controls.Add(this.label31);
            this.panel1.Controls.Add(this.formatBtn);
            this.panel1.Controls.Add(vBox);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(shortDL);
            this.panel1.Controls.Add(button4);
            this.panel1.Controls.Add(autoBox);
            this.panel1.Controls.Add(label2);
            this.panel1.Controls.Add(eraseBox);
            this.panel1.Controls.Add(button2);
            panel1.Location = new System.Drawing.Point(8, 72);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(256, 198);
            panel1.TabIndex = 5;
            //
            // label31
            //
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(56, 173);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(192, 13);
            this.label31.TabIndex = 16;
            this.label31.Text = "Format Currently Selected Camera Card";
            this.label31.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // formatBtn
            //
            this.formatBtn.Location = new System.Drawing.Point(4, 168);
            this.formatBtn.Name = "formatBtn";
            this.formatBtn.Size = new System.Drawing.Size(50, 23);
            this.formatBtn.TabIndex = 15;
            this.formatBtn.Text = "Format";
            this.formatBtn.UseVisualStyleBackColor = true;
            this.formatBtn.Click += new global::System.EventHandler(this.formatBtn_Click);
            //
            // vBox
            //
            vBox.AutoSize = true;
            vBox.Location = new System.Drawing.Point(28, 145);
            vBox.Name = "vBox";
            vBox.Size = new System.Drawing.Size(104, 17);
            vBox.TabIndex = 11;
            vBox.Text = "Use Voice Alerts";
            vBox.UseVisualStyleBackColor = true;
            vBox.CheckedChanged += new global::System.EventHandler(vBox_CheckedChanged);
            //
            // button3
            //
            this.button3.Enabled = false;
            this.button3.Location = new System.Drawing.Point(4, 64);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(84, 23);
            this.button3.TabIndex = 10;
            this.button3.Text = "Erase Camera";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new global::System.EventHandler(this.button3_Click);
            //
            // shortDL
            //
            shortDL.Location = new System.Drawing.Point(28, 92);
            shortDL.Name = "shortDL";
            shortDL.Size = new System.Drawing.Size(131, 17);
            shortDL.TabIndex = 9;
            shortDL.Text = "Transfer only new files";
            shortDL.UseVisualStyleBackColor = true;
            //
            // button4
            //
            button4.Location = new System.Drawing.Point(192, 64);
            button4.Name = "button4";
            button4.Size = new System.Drawing.Size(57, 23);
            button4.TabIndex = 8;
            button4.Text = "Info";
            toolTip1.SetToolTip(button4, "Search for cameras or Lanrolia formatted CF cards.");
            button4.UseVisualStyleBackColor = true;
            button4.Click += new global::System.EventHandler(button4_Click);
            //
            // autoBox
            //
            autoBox.Location = new System.Drawing.Point(28, 128);
            autoBox.Name = "autoBox";
            autoBox.Size = new System.Drawing.Size(157, 17);
            autoBox.TabIndex = 8;
            autoBox.Text = "Distill new logs after transfer";
            autoBox.UseVisualStyleBackColor = true;
            //
            // label2
            //
            label2.AutoEllipsis = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.Location = new System.Drawing.Point(8, 5);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(240, 51);
            label2.TabIndex = 6;
            label2.Text = "Transfer all images and logs from Lanrolia USB Diskmode cameras and cards";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // eraseBox
            //
            eraseBox.Location = new System.Drawing.Point(28, 110);
            eraseBox.Name = "eraseBox";
            eraseBox.Size = new System.Drawing.Size(136, 17);
            eraseBox.TabIndex = 7;
            eraseBox.Text = "Erase files after transfer";
            eraseBox.UseVisualStyleBackColor = true;
            //
            // local_copy
            //
            local_copy.BackColor = System.Drawing.Color.Transparent;
            local_copy.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            local_copy.Location = new System.Drawing.Point(12, 663);
            local_copy.Name = "local_copy";
            local_copy.Size = new System.Drawing.Size(168, 32);
            local_copy.TabIndex = 40;
            local_copy.Text = "Edit && Save local settings files";
            local_copy.ThreeState = true;
            local_copy.UseVisualStyleBackColor = false;
            local_copy.CheckStateChanged += new global::System.EventHandler(this.local_copy_CheckStateChanged);
            //
            // panel2
            //
            this.panel2.BackColor = global::System.Drawing.SystemColors.ButtonHighlight;
            panel2.Controls.Add(kmlBox);
            panel2.Controls.Add(label3);
            panel2.Controls.Add(button1);
            panel2.Location = new System.Drawing.Point(268, 72);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(148, 145);
            panel2.TabIndex = 6;
            //
            // kmlBox
            //
            kmlBox.AutoSize = true;
            kmlBox.Location = new System.Drawing.Point(4, 125);
            kmlBox.Name = "kmlBox";
            kmlBox.Size = new System.Drawing.Size(138, 17);
            kmlBox.TabIndex = 5;
            kmlBox.Text = "Write matching KML file";
            toolTip1.SetToolTip(kmlBox, "Write a Google Earth KML file containing image locations.");
            kmlBox.UseVisualStyleBackColor = true;
            //
            // label3
            //
            label3.AutoEllipsis = true;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label3.Location = new System.Drawing.Point(4, 4);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(140, 88);
            label3.TabIndex = 4;
            label3.Text = "Distill raw camera image/gps data logs into a GPS file used for auto refining LAT" +
                    "/LON  information in RAW and DCM files.";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // panel3
            //
            panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BackColor = global::System.Drawing.Color.LightSteelBlue;
            panel3.Controls.Add(this.tauDelay);
            panel3.Controls.Add(this.tauBox);
            panel3.Controls.Add(this.label38);
            panel3.Controls.Add(this.capture);
            panel3.Controls.Add(this.label32);
            panel3.Controls.Add(this.gainBox);
            panel3.Controls.Add(this.checkBox_vid);
            panel3.Controls.Add(this.label30);
            panel3.Controls.Add(this.resBox);
            panel3.Controls.Add(this.label29);
            panel3.Controls.Add(this.logBox);
            panel3.Controls.Add(this.label23);
            panel3.Controls.Add(this.slBox);
            panel3.Controls.Add(local_copy);
            panel3.Controls.Add(this.label19);
            panel3.Controls.Add(this.baudBox);
            panel3.Controls.Add(this.gps_dBox);
            panel3.Controls.Add(this.gps_hBox);
            panel3.Controls.Add(this.serialBox);
            panel3.Controls.Add(this.label18);
            panel3.Controls.Add(this.listBox4);
            panel3.Controls.Add(this.label17);
            panel3.Controls.Add(this.label15);
            panel3.Controls.Add(this.label14);
            panel3.Controls.Add(this.etBox);
            panel3.Controls.Add(this.label13);
            panel3.Controls.Add(this.vidBox);
            panel3.Controls.Add(this.usbBox);
            panel3.Controls.Add(this.label12);
            panel3.Controls.Add(this.capdelayBox);
            panel3.Controls.Add(this.label11);
            panel3.Controls.Add(this.label10);
            panel3.Controls.Add(this.label6);
            panel3.Controls.Add(this.label5);
            panel3.Controls.Add(this.expBox);
            panel3.Controls.Add(this.listBox3);
            panel3.Controls.Add(this.label7);
            panel3.Controls.Add(this.imageBox);
            panel3.Controls.Add(this.save_settings);
            panel3.Controls.Add(this.label4);
            panel3.Controls.Add(this.listBox2);
            panel3.Location = new System.Drawing.Point(0, 0);
            panel3.Margin = new global::System.Windows.Forms.Padding(0);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(189, 698);
            panel3.TabIndex = 7;
            //
            // tauDelay
            //
            this.tauDelay.Location = new System.Drawing.Point(141, 640);
            this.tauDelay.Mask = "0000";
            this.tauDelay.Name = "tauDelay";
            this.tauDelay.Size = new System.Drawing.Size(39, 20);
            this.tauDelay.TabIndex = 53;
            this.tauDelay.Visible = false;
            //
            // tauBox
            //
            this.tauBox.AutoSize = true;
            this.tauBox.Location = new System.Drawing.Point(11, 642);
            this.tauBox.Name = "tauBox";
            this.tauBox.Size = new System.Drawing.Size(134, 17);
            this.tauBox.TabIndex = 52;
            this.tauBox.Text = "TAU Linear         Delay";
            this.tauBox.UseVisualStyleBackColor = true;
            this.tauBox.Visible = false;
            //
            // label38
            //
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(13, 226);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(74, 13);
            this.label38.TabIndex = 51;
            this.label38.Text = "Capture Type:";
            this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // capture
            //
            this.capture.FormattingEnabled = true;
            this.capture.Items.AddRange(new object[] {
            "Manual (vid)",
            "Manual (no vid) ",
            "Continuous"});
            this.capture.Location = new System.Drawing.Point(93, 223);
            this.capture.Name = "capture";
            this.capture.Size = new System.Drawing.Size(88, 21);
            this.capture.TabIndex = 50;
            this.capture.SelectedIndexChanged += new global::System.EventHandler(this.capture_SelectedIndexChanged);
            //
            // label32
            //
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(43, 618);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(68, 13);
            this.label32.TabIndex = 49;
            this.label32.Text = "Sensor Gain:";
            //
            // gainBox
            //
            this.gainBox.FormattingEnabled = true;
            this.gainBox.Items.AddRange(new object[] {
            "Unity",
            "Step1",
            "Step2",
            "Max"});
            this.gainBox.Location = new System.Drawing.Point(114, 615);
            this.gainBox.Name = "gainBox";
            this.gainBox.Size = new System.Drawing.Size(66, 21);
            this.gainBox.TabIndex = 48;
            this.gainBox.Text = "Gain";
            //
            // checkBox_vid
            //
            this.checkBox_vid.AutoSize = true;
            this.checkBox_vid.Location = new System.Drawing.Point(51, 565);
            this.checkBox_vid.Name = "checkBox_vid";
            this.checkBox_vid.Size = new System.Drawing.Size(15, 14);
            this.checkBox_vid.TabIndex = 47;
            this.checkBox_vid.UseVisualStyleBackColor = true;
            this.checkBox_vid.Visible = false;
            //
            // label30
            //
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(51, 591);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(60, 13);
            this.label30.TabIndex = 46;
            this.label30.Text = "Resolution:";
            this.label30.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // resBox
            //
            this.resBox.Enabled = false;
            this.resBox.FormattingEnabled = true;
            this.resBox.Items.AddRange(new object[] {
            "Full",
            "Half",
            "Quarter"});
            this.resBox.Location = new System.Drawing.Point(114, 588);
            this.resBox.Name = "resBox";
            this.resBox.Size = new System.Drawing.Size(65, 21);
            this.resBox.TabIndex = 45;
            this.resBox.Text = "resfactor";
            //
            // label29
            //
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(63, 537);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(48, 13);
            this.label29.TabIndex = 44;
            this.label29.Text = "Logging:";
            //
            // logBox
            //
            this.logBox.Enabled = false;
            this.logBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.logBox.FormattingEnabled = true;
            this.logBox.Items.AddRange(new object[] {
            "Off",
            "On",
            "Verbose"});
            this.logBox.Location = new System.Drawing.Point(114, 534);
            this.logBox.Name = "logBox";
            this.logBox.Size = new System.Drawing.Size(65, 21);
            this.logBox.TabIndex = 43;
            this.logBox.Text = "Off";
            //
            // label23
            //
            this.label23.Location = new System.Drawing.Point(125, 23);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(32, 14);
            this.label23.TabIndex = 42;
            this.label23.Text = "Slv#";
            this.label23.Visible = false;
            //
            // slBox
            //
            this.slBox.Location = new System.Drawing.Point(160, 20);
            this.slBox.Mask = "00";
            this.slBox.Name = "slBox";
            this.slBox.Size = new System.Drawing.Size(20, 20);
            this.slBox.TabIndex = 41;
            this.slBox.Text = "03";
            this.toolTip1.SetToolTip(this.slBox, "Enter the number of slave cameras on you MCA");
            this.slBox.Visible = false;
            //
            // label19
            //
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(48, 458);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(60, 13);
            this.label19.TabIndex = 39;
            this.label19.Text = "GPS Baud:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // baudBox
            //
            this.baudBox.FormattingEnabled = true;
            this.baudBox.Items.AddRange(new object[] {
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.baudBox.Location = new System.Drawing.Point(114, 455);
            this.baudBox.Name = "baudBox";
            this.baudBox.Size = new System.Drawing.Size(65, 21);
            this.baudBox.TabIndex = 38;
            this.baudBox.Text = "Baud";
            //
            // gps_dBox
            //
            this.gps_dBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.gps_dBox.Enabled = false;
            this.gps_dBox.Location = new System.Drawing.Point(58, 505);
            this.gps_dBox.Name = "gps_dBox";
            this.gps_dBox.Size = new System.Drawing.Size(121, 17);
            this.gps_dBox.TabIndex = 37;
            this.gps_dBox.Text = "Enable GPS Display";
            this.gps_dBox.UseVisualStyleBackColor = true;
            //
            // gps_hBox
            //
            this.gps_hBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.gps_hBox.Enabled = false;
            this.gps_hBox.Location = new System.Drawing.Point(45, 482);
            this.gps_hBox.Name = "gps_hBox";
            this.gps_hBox.Size = new System.Drawing.Size(134, 17);
            this.gps_hBox.TabIndex = 36;
            this.gps_hBox.Text = "Enable GPS Heartbeat";
            this.gps_hBox.UseVisualStyleBackColor = true;
            //
            // serialBox
            //
            this.serialBox.BackColor = System.Drawing.Color.White;
            this.serialBox.Enabled = false;
            this.serialBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serialBox.Location = new System.Drawing.Point(73, 20);
            this.serialBox.Mask = "000000";
            this.serialBox.Name = "serialBox";
            this.serialBox.Size = new System.Drawing.Size(45, 20);
            this.serialBox.TabIndex = 33;
            //
            // label18
            //
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(25, 23);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(46, 13);
            this.label18.TabIndex = 32;
            this.label18.Text = "Ser ial #";
            //
            // listBox4
            //
            this.listBox4.Enabled = false;
            this.listBox4.FormattingEnabled = true;
            this.listBox4.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.listBox4.Location = new System.Drawing.Point(129, 346);
            this.listBox4.Name = "listBox4";
            this.listBox4.Size = new System.Drawing.Size(52, 30);
            this.listBox4.TabIndex = 31;
            //
            // label17
            //
            this.label17.Location = new System.Drawing.Point(63, 346);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(60, 32);
            this.label17.TabIndex = 30;
            this.label17.Text = "Auto Exp. Method";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // label15
            //
            this.label15.ForeColor = System.Drawing.Color.Red;
            this.label15.Location = new System.Drawing.Point(45, 327);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(136, 17);
            this.label15.TabIndex = 29;
            this.label15.Text = "Set 0000 to use Auto Exp.";
            //
            // label14
            //
            this.label14.BackColor = System.Drawing.Color.Transparent;
            this.label14.Location = new System.Drawing.Point(41, 304);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(92, 16);
            this.label14.TabIndex = 28;
            this.label14.Text = "Exposure (mSec.)";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // etBox
            //
            this.etBox.Enabled = false;
            this.etBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.etBox.Location = new System.Drawing.Point(139, 301);
            this.etBox.Mask = "00.00";
            this.etBox.Name = "etBox";
            this.etBox.Size = new System.Drawing.Size(43, 23);
            this.etBox.TabIndex = 27;
            //
            // label13
            //
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(68, 565);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(40, 13);
            this.label13.TabIndex = 26;
            this.label13.Text = "Video: ";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // vidBox
            //
            this.vidBox.Enabled = false;
            this.vidBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.vidBox.FormattingEnabled = true;
            this.vidBox.Items.AddRange(new object[] {
            "NTSC",
            "PAL B",
            "PAL M",
            "PAL N",
            "PAL C",
            "LCD"});
            this.vidBox.Location = new System.Drawing.Point(113, 562);
            this.vidBox.MaxDropDownItems = 6;
            this.vidBox.Name = "vidBox";
            this.vidBox.Size = new System.Drawing.Size(66, 21);
            this.vidBox.TabIndex = 25;
            this.vidBox.Text = "Video";
            //
            // usbBox
            //
            this.usbBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.usbBox.Location = new System.Drawing.Point(74, 642);
            this.usbBox.Name = "usbBox";
            this.usbBox.Size = new System.Drawing.Size(106, 17);
            this.usbBox.TabIndex = 24;
            this.usbBox.Text = "Set as USBDISK";
            this.toolTip1.SetToolTip(this.usbBox, "Check to make this camera a USB mass storage device, \r\nuncheck to use camera in " +
                    "native mode.");
            this.usbBox.UseVisualStyleBackColor = true;
            //
            // label12
            //
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(50, 253);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(105, 13);
            this.label12.TabIndex = 23;
            this.label12.Text = "Capture Delay (Sec.)";
            //
            // capdelayBox
            //
            this.capdelayBox.Enabled = false;
            this.capdelayBox.Location = new System.Drawing.Point(161, 250);
            this.capdelayBox.Mask = "00";
            this.capdelayBox.Name = "capdelayBox";
            this.capdelayBox.Size = new System.Drawing.Size(20, 20);
            this.capdelayBox.TabIndex = 22;
            //
            // label11
            //
            this.label11.Location = new System.Drawing.Point(90, 4);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(72, 13);
            this.label11.TabIndex = 20;
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // label10
            //
            this.label10.Location = new System.Drawing.Point(25, 4);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(62, 13);
            this.label10.TabIndex = 19;
            this.label10.Text = "Firmware: V";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // label6
            //
            this.label6.Location = new System.Drawing.Point(8, 77);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(81, 32);
            this.label6.TabIndex = 14;
            this.label6.Text = "Select Settings to Retrieve:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // label5
            //
            this.label5.Location = new System.Drawing.Point(51, 429);
            this.label5.Margin = new global::System.Windows.Forms.Padding(0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Relative Exposure:";
            //
            // expBox
            //
            this.expBox.Location = new System.Drawing.Point(151, 426);
            this.expBox.Mask = "000";
            this.expBox.Name = "expBox";
            this.expBox.Size = new System.Drawing.Size(28, 20);
            this.expBox.TabIndex = 12;
            //
            // listBox3
            //
            this.listBox3.FormattingEnabled = true;
            this.listBox3.Location = new System.Drawing.Point(93, 46);
            this.listBox3.Name = "listBox3";
            this.listBox3.Size = new System.Drawing.Size(88, 108);
            this.listBox3.Sorted = true;
            this.listBox3.TabIndex = 10;
            this.toolTip1.SetToolTip(this.listBox3, "Select the camera (or card) to inspect or configure.");
            this.listBox3.SelectedIndexChanged += new global::System.EventHandler(settings_Click);
            //
            // label7
            //
            this.label7.Location = new System.Drawing.Point(54, 279);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(81, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "Next Image No.";
            //
            // imageBox
            //
            this.imageBox.Enabled = false;
            this.imageBox.Location = new System.Drawing.Point(141, 276);
            this.imageBox.Mask = "00000";
            this.imageBox.Name = "imageBox";
            this.imageBox.Size = new System.Drawing.Size(40, 20);
            this.imageBox.TabIndex = 8;
            //
            // save_settings
            //
            this.save_settings.Enabled = false;
            this.save_settings.Location = new System.Drawing.Point(6, 382);
            this.save_settings.Name = "save_settings";
            this.save_settings.Size = new System.Drawing.Size(176, 38);
            this.save_settings.TabIndex = 6;
            this.save_settings.Text = "Save Settings";
            this.toolTip1.SetToolTip(this.save_settings, "Click to save the modified settings file\r\n to the selected camera or CF card.");
            this.save_settings.UseVisualStyleBackColor = true;
            this.save_settings.Click += new global::System.EventHandler(this.save_set_Click);
            //
            // label4
            //
            this.label4.Location = new System.Drawing.Point(27, 171);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 34);
            this.label4.TabIndex = 2;
            this.label4.Text = "Save Files as Type:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // listBox2
            //
            this.listBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBox2.FormattingEnabled = true;
            this.listBox2.Items.AddRange(new object[] {
            "DCM",
            "RAW",
            "DCS",
            "RWS"});
            this.listBox2.Location = new System.Drawing.Point(93, 159);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(88, 56);
            this.listBox2.TabIndex = 1;
            this.listBox2.DrawItem += new global::System.Windows.Forms.DrawItemEventHandler(listBox2_DrawItem);
            //
            // toolTip1
            //
            // Tips at once; AutomaticDelay = 0 would also zero the display time, which Mono's timer refuses.
            this.toolTip1.InitialDelay = 0;
            this.toolTip1.BackColor = global::System.Drawing.Color.LightSteelBlue;
            //
            // label16
            //
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.ForeColor = global::System.Drawing.SystemColors.ControlText;
            this.label16.Location = new System.Drawing.Point(4, 54);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(416, 18);
            this.label16.TabIndex = 8;
            this.label16.Text = "Images:";
            this.label16.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.HotTrack = true;
            this.tabControl1.ItemSize = new System.Drawing.Size(50, 15);
            this.tabControl1.Location = new System.Drawing.Point(420, 0);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(197, 721);
            this.tabControl1.TabIndex = 9;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(panel3);
            this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage1.Location = new System.Drawing.Point(4, 19);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new global::System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(189, 698);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "    Settings    ";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // tabPage2
            //
            this.tabPage2.Controls.Add(this.local_alarms);
            this.tabPage2.Controls.Add(this.panel5);
            this.tabPage2.Controls.Add(this.panel4);
            this.tabPage2.Controls.Add(this.save_alarms);
            this.tabPage2.Location = new System.Drawing.Point(4, 19);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new global::System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(189, 698);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "     Alarms     ";
            this.tabPage2.UseVisualStyleBackColor = true;
            //
            // local_alarms
            //
            this.local_alarms.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.local_alarms.Location = new System.Drawing.Point(36, 620);
            this.local_alarms.Name = "local_alarms";
            this.local_alarms.Size = new System.Drawing.Size(104, 31);
            this.local_alarms.TabIndex = 37;
            this.local_alarms.Text = "Edit && Save local alarm files";
            this.local_alarms.UseVisualStyleBackColor = true;
            //
            // panel5
            //
            this.panel5.BackColor = global::System.Drawing.SystemColors.Control;
            this.panel5.Controls.Add(this.label33);
            this.panel5.Controls.Add(this.label34);
            this.panel5.Controls.Add(this.label37);
            this.panel5.Controls.Add(this.label35);
            this.panel5.Controls.Add(this.status2);
            this.panel5.Controls.Add(this.label36);
            this.panel5.Controls.Add(this.enabled2);
            this.panel5.Controls.Add(this.interval2);
            this.panel5.Controls.Add(this.weekday2);
            this.panel5.Controls.Add(this.hour2);
            this.panel5.Controls.Add(this.minute2);
            this.panel5.Location = new System.Drawing.Point(0, 364);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(186, 220);
            this.panel5.TabIndex = 1;
            //
            // label33
            //
            this.label33.Location = new System.Drawing.Point(4, 173);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(84, 30);
            this.label33.TabIndex = 36;
            this.label33.Text = "Stay awake for (minutes)";
            //
            // label34
            //
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(44, 139);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(39, 13);
            this.label34.TabIndex = 35;
            this.label34.Text = "Minute";
            //
            // label37
            //
            this.label37.AutoSize = true;
            this.label37.Font = new System.Drawing.Font("Verdana", 8.25F, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label37.Location = new System.Drawing.Point(12, 4);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(121, 13);
            this.label37.TabIndex = 26;
            this.label37.Text = "ALARM 2 - Access";
            //
            // label35
            //
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(20, 103);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(64, 13);
            this.label35.TabIndex = 34;
            this.label35.Text = "Hour of Day";
            //
            // status2
            //
            this.status2.AutoSize = true;
            this.status2.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.status2.Location = new System.Drawing.Point(20, 39);
            this.status2.Name = "status2";
            this.status2.Size = new System.Drawing.Size(116, 17);
            this.status2.TabIndex = 27;
            this.status2.Text = "Scheduled as Next";
            this.status2.UseVisualStyleBackColor = true;
            this.status2.CheckedChanged += new global::System.EventHandler(enabled2_CheckedChanged);
            //
            // label36
            //
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(12, 67);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(70, 13);
            this.label36.TabIndex = 33;
            this.label36.Text = "Day of Week";
            //
            // enabled2
            //
            this.enabled2.AutoSize = true;
            this.enabled2.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.enabled2.Location = new System.Drawing.Point(71, 20);
            this.enabled2.Name = "enabled2";
            this.enabled2.Size = new System.Drawing.Size(65, 17);
            this.enabled2.TabIndex = 28;
            this.enabled2.Text = "Enabled";
            this.enabled2.UseVisualStyleBackColor = true;
            this.enabled2.CheckedChanged += new global::System.EventHandler(enabled2_CheckedChanged);
            //
            // interval2
            //
            this.interval2.Enabled = false;
            this.interval2.Location = new System.Drawing.Point(88, 171);
            this.interval2.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.interval2.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.interval2.Name = "interval2";
            this.interval2.Size = new System.Drawing.Size(48, 20);
            this.interval2.TabIndex = 32;
            this.interval2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.interval2.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.interval2.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            //
            // weekday2
            //
            this.weekday2.Enabled = false;
            this.weekday2.Location = new System.Drawing.Point(88, 63);
            this.weekday2.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.weekday2.Name = "weekday2";
            this.weekday2.Size = new System.Drawing.Size(48, 20);
            this.weekday2.TabIndex = 29;
            this.weekday2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.weekday2.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.weekday2.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // hour2
            //
            this.hour2.Enabled = false;
            this.hour2.Location = new System.Drawing.Point(88, 99);
            this.hour2.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.hour2.Name = "hour2";
            this.hour2.Size = new System.Drawing.Size(48, 20);
            this.hour2.TabIndex = 31;
            this.hour2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.hour2.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.hour2.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // minute2
            //
            this.minute2.Enabled = false;
            this.minute2.Location = new System.Drawing.Point(88, 135);
            this.minute2.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.minute2.Name = "minute2";
            this.minute2.Size = new System.Drawing.Size(48, 20);
            this.minute2.TabIndex = 30;
            this.minute2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.minute2.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.minute2.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // panel4
            //
            this.panel4.BackColor = global::System.Drawing.SystemColors.Control;
            this.panel4.Controls.Add(this.label28);
            this.panel4.Controls.Add(this.label27);
            this.panel4.Controls.Add(this.label26);
            this.panel4.Controls.Add(this.label25);
            this.panel4.Controls.Add(this.label24);
            this.panel4.Controls.Add(this.status1);
            this.panel4.Controls.Add(this.weekday1);
            this.panel4.Controls.Add(this.interval1);
            this.panel4.Controls.Add(this.minute1);
            this.panel4.Controls.Add(this.hour1);
            this.panel4.Controls.Add(this.label22);
            this.panel4.Controls.Add(this.picBox);
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Margin = new global::System.Windows.Forms.Padding(0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(186, 364);
            this.panel4.TabIndex = 0;
            //
            // label28
            //
            this.label28.Location = new System.Drawing.Point(12, 308);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(116, 28);
            this.label28.TabIndex = 13;
            this.label28.Text = "Number of pictures in each alarm event";
            //
            // label27
            //
            this.label27.Location = new System.Drawing.Point(12, 244);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(128, 28);
            this.label27.TabIndex = 12;
            this.label27.Text = "Minutes between pictures in each alarm event; ";
            //
            // label26
            //
            this.label26.Location = new System.Drawing.Point(12, 180);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(100, 28);
            this.label26.TabIndex = 11;
            this.label26.Text = "Minute to trigger at;  0-59,  60 = Off";
            //
            // label25
            //
            this.label25.Location = new System.Drawing.Point(12, 116);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(96, 28);
            this.label25.TabIndex = 10;
            this.label25.Text = "Hour to trigger at;  0-23,  24 = All";
            //
            // label24
            //
            this.label24.BackColor = System.Drawing.Color.Transparent;
            this.label24.Location = new System.Drawing.Point(12, 52);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(128, 32);
            this.label24.TabIndex = 9;
            this.label24.Text = "Day of week to trigger; 0-6 = Sun. > Sat.  7 = All";
            //
            // status1
            //
            this.status1.AutoSize = true;
            this.status1.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.status1.Checked = true;
            this.status1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.status1.Location = new System.Drawing.Point(20, 24);
            this.status1.Name = "status1";
            this.status1.Size = new System.Drawing.Size(116, 17);
            this.status1.TabIndex = 8;
            this.status1.Text = "Scheduled as Next";
            this.status1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.status1.UseVisualStyleBackColor = true;
            this.status1.CheckedChanged += new global::System.EventHandler(enabled2_CheckedChanged);
            //
            // weekday1
            //
            this.weekday1.Location = new System.Drawing.Point(88, 84);
            this.weekday1.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.weekday1.Name = "weekday1";
            this.weekday1.Size = new System.Drawing.Size(48, 20);
            this.weekday1.TabIndex = 7;
            this.weekday1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.weekday1.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.weekday1.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // interval1
            //
            this.interval1.Location = new System.Drawing.Point(88, 272);
            this.interval1.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.interval1.Name = "interval1";
            this.interval1.Size = new System.Drawing.Size(48, 20);
            this.interval1.TabIndex = 6;
            this.interval1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.interval1.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.interval1.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // minute1
            //
            this.minute1.Location = new System.Drawing.Point(88, 208);
            this.minute1.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.minute1.Name = "minute1";
            this.minute1.Size = new System.Drawing.Size(48, 20);
            this.minute1.TabIndex = 5;
            this.minute1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.minute1.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.minute1.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // hour1
            //
            this.hour1.Location = new System.Drawing.Point(88, 144);
            this.hour1.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.hour1.Name = "hour1";
            this.hour1.Size = new System.Drawing.Size(48, 20);
            this.hour1.TabIndex = 4;
            this.hour1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.hour1.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.hour1.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // label22
            //
            this.label22.AutoSize = true;
            this.label22.Font = new System.Drawing.Font("Verdana", 8.25F, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label22.Location = new System.Drawing.Point(12, 8);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(124, 13);
            this.label22.TabIndex = 2;
            this.label22.Text = "ALARM 1 - Trigger";
            //
            // picBox
            //
            this.picBox.Location = new System.Drawing.Point(88, 336);
            this.picBox.Maximum = new decimal(new int[] {
            127,
            0,
            0,
            0});
            this.picBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.picBox.Name = "picBox";
            this.picBox.Size = new System.Drawing.Size(48, 20);
            this.picBox.TabIndex = 1;
            this.picBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.picBox.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.picBox.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.picBox.ValueChanged += new global::System.EventHandler(weekday1_ValueChanged);
            //
            // save_alarms
            //
            this.save_alarms.Enabled = false;
            this.save_alarms.Location = new System.Drawing.Point(36, 590);
            this.save_alarms.Name = "save_alarms";
            this.save_alarms.Size = new System.Drawing.Size(132, 23);
            this.save_alarms.TabIndex = 25;
            this.save_alarms.Text = "Save Alarms";
            this.save_alarms.UseVisualStyleBackColor = true;
            this.save_alarms.Click += new global::System.EventHandler(save_alarms_Click);
            //
            // label20
            //
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(5, 676);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(73, 13);
            this.label20.TabIndex = 10;
            this.label20.Text = "Target Folder:";
            //
            // label21
            //
            this.label21.Location = new System.Drawing.Point(82, 676);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(332, 40);
            this.label21.TabIndex = 11;
            this.label21.Text = "Not Defined";
            //
            // progressBar1
            //
            this.progressBar1.Location = new System.Drawing.Point(0, 0);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(420, 11);
            this.progressBar1.TabIndex = 12;
            this.progressBar1.Visible = false;
            //
            // label8
            //
            this.label8.ForeColor = System.Drawing.Color.Red;
            this.label8.Location = new System.Drawing.Point(0, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(420, 18);
            this.label8.TabIndex = 13;
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // panel6
            //
            this.panel6.BackColor = global::System.Drawing.SystemColors.ButtonHighlight;
            this.panel6.Controls.Add(this.label9);
            this.panel6.Controls.Add(this.tickBox);
            this.panel6.Controls.Add(this.convertSnap);
            this.panel6.Location = new System.Drawing.Point(268, 220);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(148, 50);
            this.panel6.TabIndex = 14;
            this.panel6.Visible = false;
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(22, 30);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(72, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "Tolerance +/-";
            //
            // tickBox
            //
            this.tickBox.Location = new System.Drawing.Point(100, 27);
            this.tickBox.Mask = "0";
            this.tickBox.Name = "tickBox";
            this.tickBox.Size = new System.Drawing.Size(20, 20);
            this.tickBox.TabIndex = 1;
            this.tickBox.Text = "1";
            this.tickBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            //
            // convertSnap
            //
            this.convertSnap.Location = new System.Drawing.Point(7, 5);
            this.convertSnap.Name = "convertSnap";
            this.convertSnap.Size = new System.Drawing.Size(135, 22);
            this.convertSnap.TabIndex = 0;
            this.convertSnap.Text = "Time Sort MCA Filesets";
            this.convertSnap.UseVisualStyleBackColor = true;
            this.convertSnap.Click += new global::System.EventHandler(this.convertSnap_Click);
            //
            // log_help
            //
            this.log_help.BackColor = System.Drawing.Color.CornflowerBlue;
            this.log_help.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.log_help.Location = new System.Drawing.Point(8, 692);
            this.log_help.Name = "log_help";
            this.log_help.Size = new System.Drawing.Size(25, 25);
            this.log_help.TabIndex = 15;
            this.log_help.Text = "?";
            this.log_help.UseVisualStyleBackColor = false;
            this.log_help.Click += new global::System.EventHandler(this.log_help_Click);
            //
            // FSW
            //
            this.FSW.EnableRaisingEvents = true;
            this.FSW.NotifyFilter = global::System.IO.NotifyFilters.Size;
            this.FSW.SynchronizingObject = this;
            this.FSW.Changed += new global::System.IO.FileSystemEventHandler(FSW_Changed);
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(619, 721);
            this.Controls.Add(this.log_help);
            this.Controls.Add(this.panel6);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label16);
            this.Controls.Add(panel2);
            this.Controls.Add(panel1);
            this.Controls.Add(listBox1);
            this.Controls.Add(label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(625, 750);
            this.MinimumSize = new System.Drawing.Size(625, 750);
            this.Name = "Form1";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Image Transfer and GPS Log Distiller Tool";
            this.Load += new global::System.EventHandler(Form1_Load);
            this.KeyUp += new global::System.Windows.Forms.KeyEventHandler(Form1_KeyUp);
            this.FormClosing += new global::System.Windows.Forms.FormClosingEventHandler(Form1_FormClosing);
            this.KeyDown += new global::System.Windows.Forms.KeyEventHandler(Form1_KeyDown);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.interval2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.weekday2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hour2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minute2)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.weekday1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.interval1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minute1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hour1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBox)).EndInit();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FSW)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private static bool IsAdministrator()
        {
            return new global::System.Security.Principal.WindowsPrincipal(global::System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(global::System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        private void Form1_FormClosing(object sender, global::System.Windows.Forms.FormClosingEventArgs e)
        {
            if (this.bWorker != null)
            {
                for (int index = 0; index < this.bWorker.Length; index++)
                {
                    this.bWorker[index].CancelAsync();
                }
            }
            global::Microsoft.Win32.RegistryKey softwareKey = global::Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software");
            global::Microsoft.Win32.RegistryKey vendorKey = softwareKey.CreateSubKey("Lanrolia");
            global::Microsoft.Win32.RegistryKey distillerKey = vendorKey.CreateSubKey("DISTILLER");
            distillerKey.SetValue("LaunchCycle", this.cycle);
            distillerKey.SetValue("DistLeft", this.Left.ToString());
            distillerKey.SetValue("DistTop", this.Top.ToString());
            if (this.last_target != null)
            {
                distillerKey.SetValue("LastTarget", this.last_target);
            }
            distillerKey.SetValue("TransferNew", this.shortDL.Checked);
            distillerKey.SetValue("Erase", this.eraseBox.Checked);
            distillerKey.SetValue("UseVoice", this.vBox.Checked);
            distillerKey.SetValue("TickTol", this.tickBox.Text);
            distillerKey.Close();
            vendorKey.Close();
            softwareKey.Close();
            if (this.last_target != null)
            {
                this.WriteLog(this.error);
            }
        }

        private void SpeakAlert(global::System.String message)
        {
            if (this.voice)
            {
                global::System.Speech.Synthesis.SpeechSynthesizer synthesizer = new global::System.Speech.Synthesis.SpeechSynthesizer();
                synthesizer.Volume = 100;
                synthesizer.Rate = 0;
                synthesizer.SelectVoiceByHints(global::System.Speech.Synthesis.VoiceGender.Female, global::System.Speech.Synthesis.VoiceAge.Teen);
                synthesizer.Speak(message);
                synthesizer.Dispose();
            }
        }

        private void button1_Click(object sender, global::System.EventArgs e)
        {
            if (sender != this.button2 && this.batchstart != true)
            {
                this.folderBrowserDialog1.Description = "Select folder containing *.LOG files for distillation to *.GPS";
                this.folderBrowserDialog1.ShowNewFolderButton = false;
                if (this.last_target != " ")
                {
                    this.folderBrowserDialog1.SelectedPath = this.last_target;
                }
                if (this.folderBrowserDialog1.ShowDialog() != global::System.Windows.Forms.DialogResult.OK)
                {
                    this.Cursor = global::System.Windows.Forms.Cursors.Default;
                    return;
                }
                string selectedPath = this.folderBrowserDialog1.SelectedPath;
                this.target = selectedPath;
                this.last_target = selectedPath;
                this.label1.Text = selectedPath;
                this.listBox1.Items.Clear();
                this.listBox1.Items.Add("Searching for raw GPS logs: ");
                global::System.Windows.Forms.Application.DoEvents();
            }
            else
            {
                this.target = this.last_target;
            }
            global::System.IO.DirectoryInfo targetInfo = new global::System.IO.DirectoryInfo(this.target);
            string userName = String.Concat(global::System.Environment.UserDomainName, "\\", global::System.Environment.UserName);
            // Folder rights are Windows ACLs; other systems have none to grant (Mono throws PlatformNotSupportedException).
            if (global::System.Environment.OSVersion.Platform == global::System.PlatformID.Win32NT)
            {
                global::System.Security.AccessControl.DirectorySecurity security = targetInfo.GetAccessControl();
                security.AddAccessRule(new global::System.Security.AccessControl.FileSystemAccessRule(userName, global::System.Security.AccessControl.FileSystemRights.FullControl, global::System.Security.AccessControl.AccessControlType.Allow));
                targetInfo.SetAccessControl(security);
            }
            global::System.IO.FileInfo[] logFiles = targetInfo.GetFiles("*.LOG");
            // The readers carry telemetry from one log into the next, so they take the logs in name order, as Windows lists them.
            global::System.Array.Sort(logFiles, (first, second) => String.Compare(first.Name, second.Name, global::System.StringComparison.OrdinalIgnoreCase));
            string[] gpsLogs = new String[logFiles.Length];
            string[] autoLogs = new String[logFiles.Length];
            int gpsCount = -1;
            int autoCount = -1;
            for (int fileIndex = 0; fileIndex < logFiles.Length; fileIndex++)
            {
                string upperName = logFiles[fileIndex].Name.ToUpper();
                if (global::System.IO.Path.GetExtension(logFiles[fileIndex].Name.ToUpper()).EndsWith("LOG") == true && upperName.Contains("DISTILLER") == false)
                {
                    global::System.IO.StreamReader reader = new global::System.IO.StreamReader(logFiles[fileIndex].FullName);
                    reader.ReadLine();
                    sbyte next = (sbyte)reader.Peek();
                    if (next == 10 || next == 13)
                    {
                        next = (sbyte)reader.Read();
                        if (next == 13 && reader.Peek() == 10)
                        {
                            reader.Read();
                        }
                    }
                    while (true)
                    {
                        string line = reader.ReadLine();
                        if (line == null)
                        {
                            reader.Close();
                            break;
                        }
                        next = (sbyte)reader.Peek();
                        if (next == 10 || next == 13)
                        {
                            next = (sbyte)reader.Read();
                            if (next == 13 && reader.Peek() == 10)
                            {
                                reader.Read();
                            }
                        }
                        if (line.Contains("$RBT") || line.Contains("$MAV"))
                        {
                            autoCount = autoCount + 1;
                            autoLogs[autoCount] = logFiles[fileIndex].FullName;
                            reader.Close();
                            break;
                        }
                        if (line.Contains("GPS"))
                        {
                            gpsCount = gpsCount + 1;
                            gpsLogs[gpsCount] = logFiles[fileIndex].FullName;
                            reader.Close();
                            break;
                        }
                        if (reader.EndOfStream)
                        {
                            reader.Close();
                            break;
                        }
                    }
                }
            }
            for (int index = gpsLogs.Length - 1; index > 0; index--)
            {
                if (String.IsNullOrEmpty(gpsLogs[index]))
                {
                    global::System.Array.Resize<global::System.String>(ref gpsLogs, gpsLogs.Length - 1);
                }
            }
            for (int index = autoLogs.Length - 1; index > 0; index--)
            {
                if (String.IsNullOrEmpty(autoLogs[index]))
                {
                    global::System.Array.Resize<global::System.String>(ref autoLogs, autoLogs.Length - 1);
                }
            }
            if (gpsCount > -1)
            {
                this.listBox1.Items.Add("Distiller found the following raw GPS logs: ");
                this.listBox1.Items.Add("  ");
                for (int index = 0; index < gpsLogs.Length; index++)
                {
                    if (String.IsNullOrEmpty(gpsLogs[index]) == false)
                    {
                        this.listBox1.Items.Add(global::System.IO.Path.GetFileName(gpsLogs[index]));
                    }
                }
                this.listBox1.Items.Add("  ");
                this.listBox1.Items.Add("Continuing in 3 seconds....");
                this.listBox1.Items.Add("  ");
                global::System.Windows.Forms.Application.DoEvents();
                if (this.getout)
                {
                    this.Escape();
                    this.Cursor = global::System.Windows.Forms.Cursors.Default;
                }
                else
                {
                    Module1.Sleep(3000u);
                    this.ShowLogs(gpsLogs);
                }
            }
            else if (autoCount > -1)
            {
                this.listBox1.Items.Add("");
                this.listBox1.Items.Add("Distiller found the following raw S_Link or Mavlink logs: ");
                this.listBox1.Items.Add("  ");
                for (int index = 0; index < autoLogs.Length; index++)
                {
                    if (String.IsNullOrEmpty(autoLogs[index]) == false)
                    {
                        this.listBox1.Items.Add(global::System.IO.Path.GetFileName(autoLogs[index]));
                    }
                }
                this.listBox1.Items.Add("  ");
                this.listBox1.Items.Add("Continuing in 3 seconds....");
                this.listBox1.Items.Add("  ");
                global::System.Windows.Forms.Application.DoEvents();
                if (this.getout)
                {
                    this.Escape();
                    this.Cursor = global::System.Windows.Forms.Cursors.Default;
                }
                else
                {
                    Module1.Sleep(3000u);
                    this.ShowAutoLogs(autoLogs);
                }
            }
            else
            {
                this.Cursor = global::System.Windows.Forms.Cursors.Default;
                this.listBox1.Items.Add(String.Concat("No gps or S_Link .LOG files were found in ", this.target));
                this.label1.Text = "No raw gps or S_Link .LOG files were found";
            }
        }

        private void ShowAutoLogs(global::System.String[] auto_logs)
        {
            int logCount = auto_logs.Length;
            int tagCount = 0;
            int imageCount = 0;
            if (0 < logCount)
            {
                for (int logIndex = 0; logIndex < logCount; logIndex++)
                {
                    global::System.IO.StreamReader reader = new global::System.IO.StreamReader(auto_logs[logIndex]);
                    do
                    {
                        string line = reader.ReadLine();
                        sbyte next = (sbyte)reader.Peek();
                        if (next == 10 || next == 13)
                        {
                            next = (sbyte)reader.Read();
                            if (next == 13 && reader.Peek() == 10)
                            {
                                reader.Read();
                            }
                        }
                        if (line.Contains("$RBT") == true || line.Contains("$MAV") == true || line.StartsWith("IMG") == true)
                        {
                            tagCount = tagCount + 1;
                        }
                        if (line.StartsWith("IMG") == true)
                        {
                            imageCount = imageCount + 1;
                        }
                    }
                    while (reader.EndOfStream == false);
                    reader.Close();
                }
                if (imageCount != 0 && tagCount != imageCount)
                {
                    string[] tagLines = new string[tagCount];
                    tagCount = 0;
                    for (int logIndex = 0; logIndex < logCount; logIndex++)
                    {
                        global::System.IO.StreamReader reader = new global::System.IO.StreamReader(auto_logs[logIndex]);
                        do
                        {
                            string line = reader.ReadLine();
                            sbyte next = (sbyte)reader.Peek();
                            if (next == 10 || next == 13)
                            {
                                next = (sbyte)reader.Read();
                                if (next == 13 && reader.Peek() == 10)
                                {
                                    reader.Read();
                                }
                            }
                            if (line.Contains("$RBT") == true || line.Contains("$MAV") == true || line.StartsWith("IMG") == true)
                            {
                                tagLines[tagCount] = line;
                                tagCount = tagCount + 1;
                            }
                        }
                        while (reader.EndOfStream == false);
                        reader.Close();
                    }
                    if (this.getout)
                    {
                        this.Escape();
                        this.Cursor = global::System.Windows.Forms.Cursors.Default;
                    }
                    else
                    {
                        this.ParseRBT(tagLines, tagCount);
                        this.Cursor = global::System.Windows.Forms.Cursors.Default;
                    }
                    return;
                }
            }
            this.listBox1.Items.Add("The log(s) contain no image tags or matching RBT tags, process terminated.");
            this.label1.Text = "Only empty *.LOG files were found";
        }

        private void Form1_KeyDown(object sender, global::System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == global::System.Windows.Forms.Keys.Escape)
            {
                this.getout = true;
            }
            global::System.Windows.Forms.Application.DoEvents();
        }

        private void Form1_KeyUp(object sender, global::System.Windows.Forms.KeyEventArgs e)
        {
            global::System.Windows.Forms.Application.DoEvents();
        }

        private void Escape()
        {
            if (this.bWorker != null)
            {
                for (int index = 0; index < this.bWorker.Length; index++)
                {
                    this.bWorker[index].CancelAsync();
                }
            }
            this.button4.Enabled = true;
            this.getout = false;
            this.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.label1.Text = "Process Terminated";
            this.listBox1.Items.Add("           ");
            this.listBox1.Items.Add("Process Terminated");
            global::System.Windows.Forms.Application.DoEvents();
            if (this.voice == true)
            {
                global::System.Speech.Synthesis.SpeechSynthesizer synthesizer = new global::System.Speech.Synthesis.SpeechSynthesizer();
                synthesizer.Volume = 100;
                synthesizer.Rate = 0;
                synthesizer.SelectVoiceByHints(global::System.Speech.Synthesis.VoiceGender.Female, global::System.Speech.Synthesis.VoiceAge.Teen);
                synthesizer.SpeakAsync("Process Terminated by user");
            }
        }

        private void button4_Click(object sender, global::System.EventArgs e)
        {
            global::System.Speech.Synthesis.SpeechSynthesizer synthesizer = null;
            string[] folderFiles = null;
            int selectIndex = 0;
            if (this.local_copy.Checked == true)
            {
                this.settings_Click(sender, e);
            }
            else if (this.local_alarms.Checked == true)
            {
                this.alarms("getlocal", false);
            }
            else
            {
                this.label1.Text = "Searching........";
                this.label1.Update();
                if (this.voice == true && sender != this.save_settings)
                {
                    synthesizer = new global::System.Speech.Synthesis.SpeechSynthesizer();
                    synthesizer.Volume = 100;
                    synthesizer.Rate = 0;
                    synthesizer.SelectVoiceByHints(global::System.Speech.Synthesis.VoiceGender.Female, global::System.Speech.Synthesis.VoiceAge.Teen);
                    synthesizer.Speak("searching");
                }
                global::System.IO.DriveInfo[] drives = global::System.IO.DriveInfo.GetDrives();
                int firstImageCount = 0;
                int imageCount = 0;
                this.all_images = 0;
                int logCount = 0;
                bool hasUsbDisk = false;
                bool countsEqual = true;
                this.button2.Enabled = false;
                this.button3.Enabled = false;
                this.valid_drives = new String[100];
                this.listBox1.Items.Clear();
                this.listBox3.Items.Clear();
                this.cam_count = 0;
                this.slBox.Visible = false;
                this.label23.Visible = false;
                this.panel6.Visible = false;
                this.is_snap = false;
                this.label14.Text = "Exposure (mSec.)";
                for (int driveIndex = 0; driveIndex < drives.Length; driveIndex++)
                {
                    global::System.IO.DriveInfo drive = drives[driveIndex];
                    if (drive.DriveType.ToString() == "Removable" && drive.IsReady == true)
                    {
                        global::System.IO.Directory.SetCurrentDirectory(drive.Name);
                        if (global::System.IO.Directory.Exists(drive.Name))
                        {
                            bool hasRootLog = false;
                            hasUsbDisk = false;
                            global::System.IO.DirectoryInfo rootInfo = new global::System.IO.DirectoryInfo(drive.Name);
                            global::System.IO.DirectoryInfo[] folders = rootInfo.GetDirectories();
                            folderFiles = global::System.IO.Directory.GetFiles(rootInfo.FullName, "*.*");
                            for (int fileIndex = 0; fileIndex < folderFiles.Length; fileIndex++)
                            {
                                if (global::System.IO.Path.GetExtension(folderFiles[fileIndex]) == ".LOG")
                                {
                                    hasRootLog = true;
                                }
                                if (folderFiles[fileIndex].ToUpper().Contains("USBDISK"))
                                {
                                    hasUsbDisk = true;
                                }
                            }
                            bool folderFound = false;
                            if (folders.Length > 0)
                            {
                                global::System.Collections.IEnumerator folderEnumerator = folders.GetEnumerator();
                                while (folderEnumerator.MoveNext() && folderFound == false)
                                {
                                    global::System.IO.DirectoryInfo folder = (global::System.IO.DirectoryInfo)folderEnumerator.Current;
                                    if (folder.ToString().EndsWith("ADC") || folder.ToString().Contains("TTCMCA") || folder.ToString().Contains("TTCSNAP"))
                                    {
                                        if (folder.ToString().Contains("TTCMCA"))
                                        {
                                            string diskLabel = drive.VolumeLabel;
                                            string lastChar = drive.VolumeLabel.Substring(drive.VolumeLabel.Length - 1, 1);
                                            if (folder.Name.EndsWith(lastChar))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (lastChar == "8" && folder.Name.EndsWith("0"))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (diskLabel == "TTCDISK9" && folder.Name.EndsWith("8"))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (diskLabel == "TTCDISKA" && folder.Name.EndsWith("9"))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (diskLabel == "TTCDISKB" && (folder.Name.EndsWith("10") || folder.Name.EndsWith("A")))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (diskLabel == "TTCDISKC" && (folder.Name.EndsWith("11") || folder.Name.EndsWith("B")))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (diskLabel == "TTCDISKD" && (folder.Name.EndsWith("12") || folder.Name.EndsWith("C")))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                        }
                                        if (folder.ToString().Contains("TTCSNAP"))
                                        {
                                            string snapLabel = drive.VolumeLabel;
                                            string snapLastChar = drive.VolumeLabel.Substring(drive.VolumeLabel.Length - 1, 1);
                                            if (folder.Name.EndsWith(snapLastChar))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (snapLastChar == "8" && folder.Name.EndsWith("0"))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (snapLabel == "TTCSNAP9" && folder.Name.EndsWith("8"))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (snapLabel == "TTCSNAPA" && folder.Name.EndsWith("9"))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (snapLabel == "TTCSNAPB" && (folder.Name.EndsWith("10") || folder.Name.EndsWith("A")))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                            if (snapLabel == "TTCSNAPC" && (folder.Name.EndsWith("11") || folder.Name.EndsWith("B")))
                                            {
                                                global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                                folderFound = true;
                                            }
                                        }
                                        if (folder.ToString().EndsWith("ADC"))
                                        {
                                            global::System.IO.Directory.SetCurrentDirectory(folder.Name);
                                            folderFound = true;
                                            this.image_folder = folder.FullName;
                                        }
                                        try
                                        {
                                            logCount = global::System.IO.Directory.GetFiles(folder.FullName, "*.LOG").Length;
                                            imageCount = 0;
                                            try
                                            {
                                                folderFiles = global::System.IO.Directory.GetFiles(folder.FullName, "*.*");
                                            }
                                            catch (global::System.Exception readException)
                                            {
                                                this.listBox1.Items.Add(String.Concat("Error Reading ", folder.FullName, " image folder."));
                                                this.listBox1.Items.Add(readException.Message);
                                                this.listBox1.Items.Add("*********************");
                                                this.label8.Text = String.Concat("Error Reading ", folder.FullName, " image folder.");
                                                folderFiles = global::System.IO.Directory.GetFiles(folder.FullName, "*.RWS");
                                                if (folderFiles.Length == 0)
                                                {
                                                    folderFiles = global::System.IO.Directory.GetFiles(folder.FullName, "*.RAW");
                                                }
                                                if (folderFiles.Length == 0)
                                                {
                                                    folderFiles = global::System.IO.Directory.GetFiles(folder.FullName, "*.DCM");
                                                }
                                                if (folderFiles.Length == 0)
                                                {
                                                    folderFiles = global::System.IO.Directory.GetFiles(folder.FullName, "*.DCS");
                                                }
                                            }
                                            for (int fileIndex = 0; fileIndex < folderFiles.Length; fileIndex++)
                                            {
                                                string extension = global::System.IO.Path.GetExtension(folderFiles[fileIndex].ToUpper());
                                                if (extension.EndsWith("DCM") || extension.EndsWith("RAW") || extension.EndsWith("DCS") || extension.EndsWith("RWS"))
                                                {
                                                    imageCount = imageCount + 1;
                                                }
                                            }
                                            if (this.cam_count == 0)
                                            {
                                                firstImageCount = imageCount;
                                            }
                                            if (countsEqual == true && firstImageCount != imageCount)
                                            {
                                                countsEqual = false;
                                            }
                                            this.valid_drives[this.cam_count] = folder.FullName;
                                            this.cam_count = this.cam_count + 1;
                                        }
                                        catch (global::System.Exception folderException)
                                        {
                                            this.listBox1.Items.Add(String.Concat("Error Reading ", folder.FullName, " image folder."));
                                            this.listBox1.Items.Add(folderException.Message);
                                            this.listBox1.Items.Add("*********************");
                                            this.label8.Text = String.Concat("Error Reading ", folder.FullName, " image folder.");
                                        }
                                    }
                                }
                            }
                            if (hasRootLog == true)
                            {
                                logCount = logCount + 1;
                            }
                        }
                        long freeSpace = drive.AvailableFreeSpace;
                        string driveFormat = drive.DriveFormat;
                        global::System.IO.DirectoryInfo rootDirectory = drive.RootDirectory;
                        this.current_camera = rootDirectory.ToString();
                        string volumeLabel = drive.VolumeLabel;
                        if (volumeLabel.Contains("TTCDISK0") || volumeLabel.Contains("TTCDISKU") || volumeLabel.Contains("TTCDISKS") || volumeLabel.Contains("TTCDISK8"))
                        {
                            this.master_camera = rootDirectory.ToString();
                        }
                        if (volumeLabel.Contains("TTCDISK8") || volumeLabel.Contains("TTCSNAP8"))
                        {
                            this.slBox.Visible = true;
                            this.label23.Visible = true;
                            this.panel6.Visible = true;
                        }
                        if (volumeLabel.Contains("TTCSNAP8") || volumeLabel.Contains("TTCDISKS"))
                        {
                            this.is_snap = true;
                            this.label14.Text = "Exposure (uSec.)";
                        }
                        string currentDirectory = global::System.IO.Directory.GetCurrentDirectory();
                        this.all_images = this.all_images + imageCount + logCount;
                        string cameraType = " ";
                        if (volumeLabel.Contains("TTCDISK0"))
                        {
                            cameraType = " ADC CAMERA";
                        }
                        if (volumeLabel.Contains("TTCDISKU"))
                        {
                            cameraType = " ADC MICRO";
                        }
                        if (volumeLabel.Contains("TTCDISKS"))
                        {
                            cameraType = " ADC SNAP";
                        }
                        if (volumeLabel.Contains("TTCDISK8") || volumeLabel.Contains("TTCSNAP8"))
                        {
                            cameraType = " MCA MASTER";
                        }
                        if (volumeLabel.Contains("TTCDISK1") || volumeLabel.Contains("TTCSNAP1"))
                        {
                            cameraType = " MCA SLAVE 1";
                        }
                        if (volumeLabel.Contains("TTCDISK2") || volumeLabel.Contains("TTCSNAP2"))
                        {
                            cameraType = " MCA SLAVE 2";
                        }
                        if (volumeLabel.Contains("TTCDISK3") || volumeLabel.Contains("TTCSNAP3"))
                        {
                            cameraType = " MCA SLAVE 3";
                        }
                        if (volumeLabel.Contains("TTCDISK4") || volumeLabel.Contains("TTCSNAP4"))
                        {
                            cameraType = " MCA SLAVE 4";
                        }
                        if (volumeLabel.Contains("TTCDISK5") || volumeLabel.Contains("TTCSNAP5"))
                        {
                            cameraType = " MCA SLAVE 5";
                        }
                        if (volumeLabel.Contains("TTCDISK6") || volumeLabel.Contains("TTCSNAP6"))
                        {
                            cameraType = " MCA SLAVE 6";
                        }
                        if (volumeLabel.Contains("TTCDISK7") || volumeLabel.Contains("TTCSNAP7"))
                        {
                            cameraType = " MCA SLAVE 7";
                        }
                        if (volumeLabel.Contains("TTCDISK9") || volumeLabel.Contains("TTCSNAP9"))
                        {
                            cameraType = " MCA SLAVE 8";
                        }
                        if (volumeLabel.Contains("TTCDISKA") || volumeLabel.Contains("TTCSNAPA"))
                        {
                            cameraType = " MCA SLAVE 9";
                        }
                        if (volumeLabel.Contains("TTCDISKB") || volumeLabel.Contains("TTCSNAPB"))
                        {
                            cameraType = " MCA SLAVE 10";
                        }
                        if (volumeLabel.Contains("TTCDISKC") || volumeLabel.Contains("TTCSNAPC"))
                        {
                            cameraType = " MCA SLAVE 11";
                        }
                        if (volumeLabel.Contains("TTCDISKD"))
                        {
                            cameraType = " MCA SLAVE 12";
                        }
                        if (volumeLabel.Contains("TTCTAU6"))
                        {
                            cameraType = " THERMAL SLAVE 6";
                        }
                        if (volumeLabel.Contains("TTCTAU7"))
                        {
                            cameraType = " THERMAL SLAVE 7";
                        }
                        this.listBox1.Items.Add(String.Concat(rootDirectory.ToString(), volumeLabel));
                        this.listBox1.Items.Add(String.Concat("Camera type is:", cameraType));
                        this.listBox1.Items.Add(String.Concat("Formatted ", driveFormat));
                        this.listBox1.Items.Add(String.Concat(imageCount, " images on drive"));
                        this.listBox1.Items.Add(String.Concat(logCount, " logs on drive"));
                        this.listBox1.Items.Add(String.Concat("Free space ", freeSpace.ToString()));
                        this.listBox1.Items.Add(String.Concat("Image folder is ", currentDirectory));
                        this.listBox1.Items.Add(String.Concat("USBDISK ", hasUsbDisk.ToString()));
                        this.listBox1.Items.Add(" ");
                        this.listBox3.Items.Add(volumeLabel);
                    }
                }
                global::System.Array.Resize<global::System.String>(ref this.valid_drives, this.cam_count);
                if (this.cam_count > 0)
                {
                    this.button2.Enabled = true;
                    this.button3.Enabled = true;
                    if (countsEqual == true)
                    {
                        this.label16.ForeColor = global::System.Drawing.Color.Black;
                        this.label16.Text = String.Concat(firstImageCount.ToString(), " images in camera");
                    }
                    else
                    {
                        this.label16.ForeColor = global::System.Drawing.Color.Red;
                        this.label16.Text = "Image counts are not equal!";
                    }
                }
                else
                {
                    this.label16.ForeColor = global::System.Drawing.Color.Black;
                    this.label16.Text = " ";
                }
                if (this.cam_count == 1)
                {
                    this.label1.Text = String.Concat("Done, found ", this.cam_count.ToString(), " camera");
                }
                if (this.cam_count != 1)
                {
                    this.label1.Text = String.Concat("Done, found ", this.cam_count.ToString(), " cameras");
                }
                string cameraWord = "camera";
                if (this.cam_count != 1)
                {
                    cameraWord = "cameras";
                }
                if (sender != this.save_settings && this.voice == true)
                {
                    synthesizer.SpeakAsync(String.Concat("done, distiller found", this.cam_count.ToString(), cameraWord));
                    if (countsEqual != true)
                    {
                        synthesizer.SpeakAsync("Image counts are not equal!");
                    }
                }
                try
                {
                    this.listBox3.Refresh();
                    if (this.is_snap == false)
                    {
                        selectIndex = this.listBox3.FindString("TTCDISK8");
                    }
                    if (this.is_snap == true)
                    {
                        selectIndex = this.listBox3.FindString("TTCSNAP8");
                    }
                    if (selectIndex > -1)
                    {
                        this.listBox3.SetSelected(selectIndex, true);
                    }
                    else
                    {
                        this.listBox3.SetSelected(0, true);
                    }
                }
                catch (global::System.Exception)
                {
                    this.listBox3.Items.Add("No Camera");
                    this.listBox3.Refresh();
                    this.listBox3.SetSelected(0, true);
                }
            }
        }

        private void enabled2_CheckedChanged(object sender, global::System.EventArgs e)
        {
            this.weekday2.Enabled = false;
            this.hour2.Enabled = false;
            this.minute2.Enabled = false;
            this.interval2.Enabled = false;
            if (this.enabled2.Checked == true)
            {
                this.weekday2.Enabled = true;
                this.hour2.Enabled = true;
                this.minute2.Enabled = true;
                this.interval2.Enabled = true;
                if (this.weekday2.Value < 7 || this.hour2.Value < 24 || this.minute2.Value < 60)
                {
                    this.panel5.BackColor = global::System.Drawing.Color.LightGreen;
                }
            }
            if (!(this.enabled2.Checked))
            {
                this.panel5.BackColor = global::System.Drawing.Color.LightCoral;
            }
            if (sender == this.status1 && this.status1.Checked == true)
            {
                this.status2.Checked = false;
            }
            if (sender == this.status2 && this.status2.Checked == true)
            {
                this.status1.Checked = false;
            }
            if (this.interval1.Value == 0 && this.weekday1.Value == 7 && this.hour1.Value == 24 && this.minute1.Value == 60)
            {
                this.panel4.BackColor = global::System.Drawing.Color.LightCoral;
            }
            if (this.interval1.Value > 0 || this.weekday1.Value < 7 || this.hour1.Value < 24 || this.minute1.Value < 60)
            {
                this.panel4.BackColor = global::System.Drawing.Color.LightGreen;
            }
        }

        private void weekday1_ValueChanged(object sender, global::System.EventArgs e)
        {
            if (this.interval1.Value == 0 || (this.weekday1.Value == 7 && this.hour1.Value == 24 && this.minute1.Value == 60))
            {
                this.picBox.Value = 1;
            }
            if (this.interval1.Value == 0 && this.weekday1.Value == 7 && this.hour1.Value == 24 && this.minute1.Value == 60)
            {
                this.panel4.BackColor = global::System.Drawing.Color.LightCoral;
            }
            if (this.interval1.Value > 0 || this.weekday1.Value < 7 || this.hour1.Value < 24 || this.minute1.Value < 60)
            {
                this.panel4.BackColor = global::System.Drawing.Color.LightGreen;
            }
            if (this.minute1.Value < 60)
            {
                this.label24.Text = "Day of week to trigger; 0-6 = Sun. > Sat.  7 = All";
                this.label25.Text = "Hour to trigger at;  0-23,  24 = All";
            }
            else
            {
                this.label24.Text = "Day of week to trigger; 0-6 = Sun. > Sat.  7 = Off";
                this.label25.Text = "Hour to trigger at;  0-23,  24 = Off";
            }
            if (this.weekday2.Value == 7 && this.hour2.Value == 24 && this.minute2.Value == 60)
            {
                this.enabled2.Checked = false;
                this.panel5.BackColor = global::System.Drawing.Color.LightCoral;
            }
            if (this.weekday2.Value < 7 || this.hour2.Value < 24 || this.minute2.Value < 60)
            {
                this.panel5.BackColor = global::System.Drawing.Color.LightGreen;
            }
            if (!(this.enabled2.Checked))
            {
                this.panel5.BackColor = global::System.Drawing.Color.LightCoral;
            }
            if (this.hour1.Value == 24 && this.interval1.Value > 0)
            {
                int maxPictures = 60 / (int)this.interval1.Value;
                if (this.picBox.Value > maxPictures)
                {
                    this.picBox.Value = maxPictures;
                }
            }
        }

        private void write_all_baud(global::System.String m_baud, byte usb_state)
        {
            string videoIndex = this.vidBox.SelectedIndex.ToString();
            if (this.vidBox.SelectedIndex == 6)
            {
                videoIndex = "0";
            }
            string exposureMethod = this.listBox4.SelectedIndex.ToString();
            string resolution = this.resBox.SelectedIndex.ToString();
            string[] settingsText = new global::System.String[1];
            int camera = 0;
            while (camera < this.cam_count)
            {
                if (this.valid_drives[camera].Contains("TTCMCA0") == false && this.valid_drives[camera].Contains("TTCSNAP0") == false)
                {
                    string[] textFiles = global::System.IO.Directory.GetFiles(this.valid_drives[camera].Substring(0, 3), "*.TXT");
                    for (int fileIndex = 0; fileIndex < textFiles.Length; fileIndex++)
                    {
                        string fullPath = global::System.IO.Path.GetFullPath(textFiles[fileIndex].ToUpper());
                        if (fullPath.Contains("SETTINGS.TXT") == true)
                        {
                            global::System.IO.StreamReader reader = new global::System.IO.StreamReader(fullPath);
                            do
                            {
                                settingsText[0] = reader.ReadToEnd();
                            }
                            while (reader.EndOfStream == false);
                            reader.Close();
                        }
                    }
                    this.label8.Text = String.Concat("Read Settings for camera ", this.valid_drives[camera]);
                    global::System.Windows.Forms.Application.DoEvents();
                    Module1.Sleep(500u);
                    string[] parts = settingsText[0].Split(new char[] { ' ' });
                    string[] entries = new String[100];
                    int entryCount = 0;
                    for (int partIndex = 0; partIndex < parts.Length; partIndex++)
                    {
                        if (String.IsNullOrEmpty(parts[partIndex]) == false)
                        {
                            entries[entryCount] = parts[partIndex];
                            entryCount = entryCount + 1;
                        }
                    }
                    for (int index = entries.Length - 1; index > 0; index--)
                    {
                        if (String.IsNullOrEmpty(entries[index]))
                        {
                            global::System.Array.Resize<global::System.String>(ref entries, entries.Length - 1);
                        }
                    }
                    for (int index = 1; index < entries.Length; index++)
                    {
                        int parity = (index - 1) % 2;
                        if (parity == 0)
                        {
                            if (entries[index - 1].Equals("257"))
                            {
                                entries[index] = this.serialBox.Text + "\n";
                            }
                            if (entries[index - 1].Equals("259"))
                            {
                                entries[index] = m_baud + "\n";
                            }
                            if (entries[index - 1].Equals("260"))
                            {
                                entries[index] = videoIndex + "\n";
                            }
                            if (entries[index - 1].Equals("264"))
                            {
                                entries[index] = this.slBox.Text + "\n";
                            }
                            if (entries[index - 1].Equals("267"))
                            {
                                entries[index] = this.imageBox.Text + "\n";
                            }
                            if (entries[index - 1].Equals("270"))
                            {
                                entries[index] = resolution + "\n";
                            }
                            if (entries[index - 1].Contains("282"))
                            {
                                if (this.checkBox_vid.Checked == true)
                                {
                                    entries[index] = "1\n";
                                }
                                else
                                {
                                    entries[index] = "0\n";
                                }
                            }
                            if (entries[index - 1].Equals("294"))
                            {
                                entries[index] = exposureMethod + "\n";
                            }
                            if (entries[index - 1].Equals("298") && this.firmware > 5173)
                            {
                                entries[index] = "3\n";
                            }
                            if (entries[index - 1].Equals("299"))
                            {
                                entries[index] = usb_state.ToString() + "\n";
                            }
                        }
                        if ((parity == 0 && entries[index] == "") || entries[index].Equals("-"))
                        {
                            entries[index] = "0\n";
                        }
                    }
                    string settingsLine = String.Concat(" ", entries[0]);
                    for (int index = 1; index < entries.Length; index++)
                    {
                        if (String.IsNullOrEmpty(entries[index]) == false)
                        {
                            int parity = index % 2;
                            if (parity == 0)
                            {
                                settingsLine = String.Concat(settingsLine, " ", entries[index]);
                            }
                            if (parity == 1)
                            {
                                for (int pad = 10 - entries[index].Length; pad > 0; pad--)
                                {
                                    entries[index] = String.Concat(" ", entries[index]);
                                }
                                settingsLine = String.Concat(settingsLine, entries[index]);
                            }
                        }
                    }
                    settingsLine = settingsLine.TrimEnd(new char[] { '\n', '\r' });
                    string cameraSettingsPath = String.Concat(this.valid_drives[camera].Substring(0, 3), "\\SETTINGS.TXT");
                    string tempSettingsPath = String.Concat(this.this_dir, "\\Support\\SETTINGS.TXT");
                    this.label8.Text = String.Concat("Writing Settings for camera ", this.valid_drives[camera]);
                    global::System.Windows.Forms.Application.DoEvents();
                    try
                    {
                        global::System.IO.StreamWriter writer = new global::System.IO.StreamWriter(tempSettingsPath);
                        writer.NewLine = "";
                        writer.WriteLine(settingsLine);
                        writer.Close();
                        writer.Dispose();
                        if (global::System.IO.File.Exists(tempSettingsPath) && global::System.IO.File.Exists(cameraSettingsPath))
                        {
                            global::System.IO.File.Delete(cameraSettingsPath);
                        }
                        global::System.IO.File.Move(tempSettingsPath, cameraSettingsPath);
                        this.label8.Text = String.Concat("Wrote Settings for camera ", this.valid_drives[camera]);
                        global::System.Windows.Forms.Application.DoEvents();
                        Module1.Sleep(500u);
                    }
                    catch (global::System.Exception exception)
                    {
                        this.label8.Text = String.Concat("Error :", exception, "writing camera ", this.valid_drives[camera]);
                    }
                    string cameraUsbPath = String.Concat(this.valid_drives[camera].Substring(0, 3), "\\USBDISK.INI");
                    string tempUsbPath = String.Concat(this.this_dir, "\\USBDISK.INI");
                    if (usb_state == 1)
                    {
                        if (global::System.IO.File.Exists(cameraUsbPath) == false)
                        {
                            global::System.IO.File.Create(tempUsbPath).Dispose();
                            global::System.IO.File.Move(tempUsbPath, cameraUsbPath);
                        }
                    }
                    else if (global::System.IO.File.Exists(cameraUsbPath))
                    {
                        global::System.IO.File.Delete(cameraUsbPath);
                    }
                }
                camera = camera + 1;
            }
        }

        private void save_set_Click(object sender, global::System.EventArgs e)
        {
            this.Cursor = global::System.Windows.Forms.Cursors.WaitCursor;
            bool isMasterOrSingle = false;
            if (this.listBox3.SelectedItem.ToString().Contains("TTCDISK8") || this.listBox3.SelectedItem.ToString().Contains("TTCDISKU") || this.listBox3.SelectedItem.ToString().Contains("TTCDISK0") || this.listBox3.SelectedItem.ToString().Contains("TTCDISKS") || this.listBox3.SelectedItem.ToString().Contains("TTCSNAP8"))
            {
                isMasterOrSingle = true;
            }
            string fileType = (this.listBox2.SelectedIndex + 1).ToString();
            string videoIndex = this.vidBox.SelectedIndex.ToString();
            string exposureMethod = this.listBox4.SelectedIndex.ToString();
            string baud = this.baudBox.SelectedItem.ToString();
            string logging = this.logBox.SelectedIndex.ToString();
            string resolution = this.resBox.SelectedIndex.ToString();
            string gain = this.gainBox.SelectedIndex.ToString();
            byte gpsHeartbeat = (byte)(this.gps_hBox.Checked ? 1 : 0);
            byte gpsDisplay = (byte)(this.gps_dBox.Checked ? 1 : 0);
            byte usbState = (byte)(this.usbBox.Checked ? 1 : 0);
            if (this.listBox3.SelectedItem.ToString().Contains("TTCDISK8") || this.listBox3.SelectedItem.ToString().Contains("TTCSNAP8"))
            {
                this.write_all_baud(baud, usbState);
            }
            string[] parts = this.settings[0].Split(new char[] { ' ' });
            string[] entries = new String[100];
            int entryCount = 0;
            for (int partIndex = 0; partIndex < parts.Length; partIndex++)
            {
                if (String.IsNullOrEmpty(parts[partIndex]) == false)
                {
                    entries[entryCount] = parts[partIndex];
                    entryCount = entryCount + 1;
                }
            }
            for (int index = entries.Length - 1; index > 0; index--)
            {
                if (String.IsNullOrEmpty(entries[index]))
                {
                    global::System.Array.Resize<global::System.String>(ref entries, entries.Length - 1);
                }
            }
            int key = 0;
            int value = 1;
            do
            {
                if (String.IsNullOrEmpty(entries[key]) == false)
                {
                    int parity = key % 2;
                    if (parity == 0)
                    {
                        if (entries[key].Contains("257"))
                        {
                            entries[value] = this.serialBox.Text + "\n";
                        }
                        if (entries[key].Contains("259"))
                        {
                            entries[value] = baud + "\n";
                        }
                        if (entries[key].Contains("260"))
                        {
                            entries[value] = videoIndex + "\n";
                        }
                        if (entries[key].Contains("264"))
                        {
                            entries[value] = this.slBox.Text + "\n";
                        }
                        if (entries[key].Contains("267"))
                        {
                            entries[value] = this.imageBox.Text + "\n";
                        }
                        if (entries[key].Contains("269"))
                        {
                            entries[value] = this.capdelayBox.Text + "\n";
                        }
                        if (entries[key].Contains("270"))
                        {
                            entries[value] = resolution + "\n";
                        }
                        if (entries[key].Contains("271"))
                        {
                            if (this.capture.SelectedIndex == 0)
                            {
                                entries[value] = "10\n";
                            }
                            if (this.capture.SelectedIndex == 1)
                            {
                                entries[value] = "12\n";
                            }
                            if (this.capture.SelectedIndex == 2)
                            {
                                entries[value] = "11\n";
                            }
                        }
                        if (entries[key].Contains("277"))
                        {
                            if (this.checkBox_vid.Checked == true)
                            {
                                entries[value] = "1\n";
                            }
                            else
                            {
                                entries[value] = "0\n";
                            }
                        }
                        if (entries[key].Contains("281"))
                        {
                            entries[value] = logging + "\n";
                        }
                        if (entries[key].Contains("282"))
                        {
                            if (this.checkBox_vid.Checked == true)
                            {
                                entries[value] = "1\n";
                            }
                            else
                            {
                                entries[value] = "0\n";
                            }
                        }
                        if (entries[key].Contains("285"))
                        {
                            entries[value] = gpsHeartbeat.ToString() + "\n";
                        }
                        if (entries[key].Contains("286"))
                        {
                            entries[value] = gpsDisplay.ToString() + "\n";
                        }
                        if (entries[key].Contains("287"))
                        {
                            entries[value] = this.expBox.Text + "\n";
                        }
                        if (entries[key].Contains("288") && this.is_tau == true)
                        {
                            entries[value] = this.tauDelay.Text + "\n";
                        }
                        if (entries[key].Contains("288") && this.is_tau == false)
                        {
                            entries[value] = "2\n";
                        }
                        if (entries[key].Contains("289") && this.is_tau == true)
                        {
                            if (this.tauBox.Checked == true)
                            {
                                entries[value] = "0\n";
                            }
                            else
                            {
                                entries[value] = "1\n";
                            }
                        }
                        if (entries[key].Contains("289") && this.is_tau == false)
                        {
                            entries[value] = "2\n";
                        }
                        if (entries[key].Contains("290"))
                        {
                            entries[value] = fileType + "\n";
                        }
                        if (entries[key].Contains("291") && isMasterOrSingle == true)
                        {
                            // Read before the mask is set again: Mono's MaskedTextBox empties its text on a Mask assignment.
                            string exposureText = this.etBox.Text;
                            double exposureScale = 1000d;
                            if (this.is_snap == true)
                            {
                                exposureScale = 0.8175;
                                this.etBox.Mask = "00000";
                            }
                            else
                            {
                                this.etBox.Mask = "00.00";
                            }
                            double exposure = global::System.Convert.ToDouble(exposureText) * exposureScale;
                            int exposureValue = (int)exposure;
                            entries[value] = exposureValue.ToString() + "\n";
                        }
                        if (entries[key].Contains("293"))
                        {
                            entries[value] = gain + "\n";
                        }
                        if (entries[key].Contains("294"))
                        {
                            entries[value] = exposureMethod + "\n";
                        }
                        if (entries[key].Contains("298"))
                        {
                            entries[value] = "3\n";
                        }
                        if (entries[key].Contains("299"))
                        {
                            entries[value] = usbState.ToString() + "\n";
                        }
                    }
                    if (parity != 1 && entries[value] == "")
                    {
                        entries[value] = "0\n";
                    }
                }
                key = key + 1;
                value = key + 1;
            }
            while (key < entries.Length - 1);
            string settingsLine = String.Concat(" ", entries[0]);
            for (int index = 1; index < entries.Length; index++)
            {
                if (String.IsNullOrEmpty(entries[index]) == false)
                {
                    int parity = index % 2;
                    if (parity == 0)
                    {
                        settingsLine = String.Concat(settingsLine, " ", entries[index]);
                    }
                    if (parity == 1)
                    {
                        for (int pad = 10 - entries[index].Length; pad > 0; pad--)
                        {
                            entries[index] = String.Concat(" ", entries[index]);
                        }
                        settingsLine = String.Concat(settingsLine, entries[index]);
                    }
                }
            }
            settingsLine = settingsLine.TrimEnd(new char[] { '\n', '\r' });
            string cameraSettingsPath = String.Concat(this.current_camera, "\\SETTINGS.TXT");
            string tempSettingsPath = String.Concat(this.this_dir, "\\Support\\SETTINGS.TXT");
            if (this.local_copy.Checked == true)
            {
                this.folderBrowserDialog1.Description = "Select or create a folder for SETTINGS.TXT file";
                this.folderBrowserDialog1.ShowNewFolderButton = true;
                if (this.folderBrowserDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
                {
                    cameraSettingsPath = String.Concat(this.folderBrowserDialog1.SelectedPath, "\\SETTINGS.TXT");
                }
            }
            try
            {
                global::System.IO.StreamWriter writer = new global::System.IO.StreamWriter(tempSettingsPath);
                writer.NewLine = "";
                writer.WriteLine(settingsLine);
                writer.Close();
                writer.Dispose();
                if (global::System.IO.File.Exists(tempSettingsPath) && global::System.IO.File.Exists(cameraSettingsPath))
                {
                    global::System.IO.File.Delete(cameraSettingsPath);
                }
                global::System.IO.File.Move(tempSettingsPath, cameraSettingsPath);
                this.label8.Text = String.Concat("Wrote Settings for camera ", this.listBox3.SelectedItem.ToString());
                global::System.Windows.Forms.Application.DoEvents();
                Module1.Sleep(1000u);
            }
            catch (global::System.Exception exception)
            {
                this.label8.Text = String.Concat("Error :", exception, "writing camera ", this.listBox3.SelectedItem.ToString());
            }
            string cameraUsbPath = String.Concat(this.current_camera, "\\USBDISK.INI");
            string tempUsbPath = String.Concat(this.this_dir, "\\USBDISK.INI");
            if (this.usbBox.Checked == true)
            {
                if (global::System.IO.File.Exists(cameraUsbPath) == false)
                {
                    global::System.IO.File.Create(tempUsbPath).Dispose();
                    global::System.IO.File.Move(tempUsbPath, cameraUsbPath);
                }
            }
            else if (global::System.IO.File.Exists(cameraUsbPath))
            {
                global::System.IO.File.Delete(cameraUsbPath);
            }
            global::System.Windows.Forms.Application.DoEvents();
            Module1.Sleep(500u);
            this.button4_Click(sender, e);
            this.Cursor = global::System.Windows.Forms.Cursors.Default;
        }

        private void save_alarms_Click(object sender, global::System.EventArgs e)
        {
            byte status1Value = (byte)(this.status1.Checked ? 1 : 0);
            byte status2Value = (byte)(this.status2.Checked ? 1 : 0);
            byte enabled2Value = (byte)(this.enabled2.Checked ? 1 : 0);
            string[] parts = this.alarm_settings.Split(new char[] { ' ' });
            string[] entries = new String[60];
            int entryCount = 0;
            for (int partIndex = 0; partIndex < parts.Length; partIndex++)
            {
                if (String.IsNullOrEmpty(parts[partIndex]) == false)
                {
                    entries[entryCount] = parts[partIndex];
                    entryCount = entryCount + 1;
                }
            }
            for (int index = entries.Length - 1; index > 0; index--)
            {
                if (String.IsNullOrEmpty(entries[index]))
                {
                    global::System.Array.Resize<global::System.String>(ref entries, entries.Length - 1);
                }
            }
            int key = 0;
            int value = 1;
            do
            {
                if (String.IsNullOrEmpty(entries[key]) == false)
                {
                    int parity = key % 2;
                    if (parity == 0)
                    {
                        if (entries[key].Contains("256"))
                        {
                            entries[value] = this.hour1.Value.ToString();
                        }
                        if (entries[key].Contains("257"))
                        {
                            entries[value] = this.minute1.Value.ToString();
                        }
                        if (entries[key].Contains("258"))
                        {
                            int pictures = global::System.Convert.ToInt32(this.picBox.Value);
                            int pictureCode = (int)this.picBox.Value + (pictures * 16);
                            entries[value] = pictureCode.ToString();
                        }
                        if (entries[key].Contains("259"))
                        {
                            entries[value] = this.interval1.Value.ToString();
                        }
                        if (entries[key].Contains("260"))
                        {
                            entries[value] = this.weekday1.Value.ToString();
                        }
                        if (entries[key].Contains("261"))
                        {
                            entries[value] = status1Value.ToString();
                        }
                        if (entries[key].Contains("262"))
                        {
                            entries[value] = this.hour2.Value.ToString();
                        }
                        if (entries[key].Contains("263"))
                        {
                            entries[value] = this.minute2.Value.ToString();
                        }
                        if (entries[key].Contains("264"))
                        {
                            entries[value] = "0";
                        }
                        if (entries[key].Contains("265"))
                        {
                            entries[value] = this.interval2.Value.ToString();
                        }
                        if (entries[key].Contains("266"))
                        {
                            entries[value] = this.weekday2.Value.ToString();
                        }
                        if (entries[key].Contains("267"))
                        {
                            entries[value] = status2Value.ToString();
                        }
                        if (entries[key].Contains("268"))
                        {
                            if (this.weekday2.Value == 7 && this.hour2.Value == 24 && this.minute2.Value == 60)
                            {
                                enabled2Value = 0;
                            }
                            entries[value] = enabled2Value.ToString();
                        }
                    }
                }
                key = key + 1;
                value = key + 1;
            }
            while (key < entries.Length - 1);
            string alarmLine = String.Concat(" ", entries[0]);
            for (int index = 1; index < entries.Length; index++)
            {
                if (String.IsNullOrEmpty(entries[index]) == false)
                {
                    int parity = index % 2;
                    if (parity == 0)
                    {
                        alarmLine = String.Concat(alarmLine, " ", entries[index]);
                    }
                    if (parity == 1)
                    {
                        for (int pad = 10 - entries[index].Length; pad > 0; pad--)
                        {
                            entries[index] = String.Concat(" ", entries[index]);
                        }
                        alarmLine = String.Concat(alarmLine, entries[index]);
                    }
                }
            }
            string alarmPath = String.Concat(this.image_folder, "\\ALARMS.TXT");
            if (this.local_alarms.Checked == true)
            {
                this.folderBrowserDialog1.Description = "Select or create a folder for ALARMS.TXT file";
                this.folderBrowserDialog1.ShowNewFolderButton = true;
                if (this.folderBrowserDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
                {
                    alarmPath = String.Concat(this.folderBrowserDialog1.SelectedPath, "\\ALARMS.TXT");
                }
            }
            if (global::System.IO.File.Exists(alarmPath))
            {
                global::System.IO.File.Delete(alarmPath);
            }
            global::System.IO.StreamWriter writer = new global::System.IO.StreamWriter(alarmPath);
            writer.WriteLine(alarmLine);
            writer.Close();
        }

        private void SendToCamera(global::System.String afile)
        {
            string cameraName = null;
            global::System.IO.DriveInfo[] drives = global::System.IO.DriveInfo.GetDrives();
            string[] parts = afile.Split(new char[] { '/' });
            if (String.IsNullOrEmpty(parts[0]) == false)
            {
                cameraName = parts[0];
            }
            if (String.IsNullOrEmpty(parts[1]) == false)
            {
                afile = parts[1];
            }
            bool noRemovableDrive = true;
            for (int driveIndex = 0; driveIndex < drives.Length; driveIndex++)
            {
                global::System.IO.DriveInfo drive = drives[driveIndex];
                if (drive.DriveType.ToString() == "Removable" && drive.IsReady == true)
                {
                    global::System.IO.Directory.SetCurrentDirectory(drive.Name);
                    if (global::System.IO.Directory.Exists(drive.Name) && drive.Name.Contains(cameraName))
                    {
                        noRemovableDrive = false;
                        string destination = String.Concat(drive.Name, "\\", afile);
                        afile = String.Concat(this.last_target, "\\", afile);
                        if (global::System.IO.File.Exists(afile))
                        {
                            if (global::System.IO.File.Exists(destination))
                            {
                                global::System.IO.File.Delete(destination);
                            }
                            global::System.IO.File.Copy(afile, destination);
                        }
                        else
                        {
                            this.error = String.Concat("Can't find ", afile, " for copy to camera.");
                        }
                    }
                }
            }
            if (noRemovableDrive)
            {
                this.error = String.Concat("Can't find a camera called ", cameraName, " to copy ", afile, " to.");
            }
        }

        public object CallDLL6(global::System.String thedll, global::System.String op, global::System.String data)
        {
            object[] arguments = new global::System.Object[1];
            arguments[0] = data;
            string dllPath = global::System.Windows.Forms.Application.StartupPath;
            dllPath = dllPath + "\\" + thedll;
            if (global::System.IO.File.Exists(dllPath) == false)
            {
                return data;
            }
            global::System.Type[] types = global::System.Reflection.Assembly.LoadFrom(dllPath).GetTypes();
            types[0].GetMethod(op);
            object instance = global::System.Activator.CreateInstance(types[0]);
            return types[0].InvokeMember(op, global::System.Reflection.BindingFlags.IgnoreCase | global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.InvokeMethod, null, instance, arguments);
        }

        private void backgroundWorker1_DoWork(object sender, global::System.ComponentModel.DoWorkEventArgs e)
        {
            global::System.ComponentModel.BackgroundWorker worker = sender as global::System.ComponentModel.BackgroundWorker;
            do
            {
                string address = (string)e.Argument;
                // XferFiles works the form's controls; Mono's controls are not safe from another thread
                // (Windows hands such calls to the form's thread), so the form's thread runs it.
                int result = (int)this.Invoke(new global::System.Func<global::System.String, int>(this.XferFiles), address);
                worker.ReportProgress((int)((double)this.moved / (double)this.all_images * 100d));
                if (result > -1)
                {
                    worker.CancelAsync();
                }
            }
            while (worker.CancellationPending == false);
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, global::System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            global::System.ComponentModel.BackgroundWorker worker = sender as global::System.ComponentModel.BackgroundWorker;
            for (int index = 0; index < this.bWorker.Length; index++)
            {
                if (worker == this.bWorker[index] && e.Cancelled == true)
                {
                    this.listBox1.Items.Add(String.Concat("Transfer thread ", index, " closed"));
                    worker.Dispose();
                    this.threads = this.threads + 1;
                }
            }
            if (this.threads == this.cam_count)
            {
                this.listBox1.Items.Add(" ");
                this.finishup();
            }
        }

        private void FSW_Changed(object sender, global::System.IO.FileSystemEventArgs e)
        {
            string fileName = global::System.IO.Path.GetFileName(e.FullPath);
            this.label1.Text = String.Concat(fileName, " (", this.moved, ") Files");
        }

        private int XferFiles(global::System.String address)
        {
            string[] sourceFiles = null;
            string destination = null;
            int numberOffset = 3;
            try
            {
                sourceFiles = global::System.IO.Directory.GetFiles(address, "T*");
            }
            catch (global::System.Exception)
            {
                sourceFiles = global::System.IO.Directory.GetFiles(address, "*.RWS");
                if (sourceFiles.Length == 0)
                {
                    sourceFiles = global::System.IO.Directory.GetFiles(address, "*.RAW");
                }
                if (sourceFiles.Length == 0)
                {
                    sourceFiles = global::System.IO.Directory.GetFiles(address, "*.DCM");
                }
                if (sourceFiles.Length == 0)
                {
                    sourceFiles = global::System.IO.Directory.GetFiles(address, "*.DCS");
                }
            }
            global::System.DateTime creationTime = new global::System.DateTime();
            this.FSW.Path = this.target;
            this.FSW.Filter = "*.*";
            this.FSW.NotifyFilter = global::System.IO.NotifyFilters.FileName | global::System.IO.NotifyFilters.Size | global::System.IO.NotifyFilters.LastAccess;
            for (int fileIndex = 0; fileIndex < sourceFiles.Length; fileIndex++)
            {
                if (address.Contains("TTCMCA") && sourceFiles[fileIndex].Contains("TTC"))
                {
                    numberOffset = 4;
                }
                try
                {
                    int imageNumber = global::System.Convert.ToInt32(global::System.IO.Path.GetFileNameWithoutExtension(sourceFiles[fileIndex]).Substring(numberOffset));
                    if (imageNumber != 0 && imageNumber <= this.last_image)
                    {
                        continue;
                    }
                }
                catch (global::System.Exception)
                {
                    this.listBox1.Items.Add(String.Concat("File Does Not Contain Valid Image Number: ", sourceFiles[fileIndex]));
                    global::System.Windows.Forms.Application.DoEvents();
                    if (this.getout == true)
                    {
                        this.Escape();
                        this.button2.Enabled = true;
                        return 2;
                    }
                    continue;
                }
                int copied = 0;
                global::System.Windows.Forms.Application.DoEvents();
                if (this.getout == true)
                {
                    this.Escape();
                    this.button2.Enabled = true;
                    return 2;
                }
                try
                {
                    creationTime = global::System.IO.File.GetCreationTime(sourceFiles[fileIndex]);
                    string fileName = global::System.IO.Path.GetFileName(sourceFiles[fileIndex]);
                    destination = String.Concat(this.target, "\\", fileName);
                    if (this.getout == true)
                    {
                        this.Escape();
                        this.button2.Enabled = true;
                        return 2;
                    }
                    global::System.IO.File.Copy(sourceFiles[fileIndex], destination, true);
                    copied = 1;
                }
                catch (global::System.Exception readException)
                {
                    this.listBox1.Items.Add(String.Concat("Read Error: ", sourceFiles[fileIndex]));
                    this.listBox1.Items.Add(readException.Message);
                    global::System.Windows.Forms.Application.DoEvents();
                    copied = 0;
                    if (this.getout == true)
                    {
                        this.Escape();
                        this.button2.Enabled = true;
                        return 2;
                    }
                    continue;
                }
                if (copied > 0)
                {
                    try
                    {
                        this.moved = this.moved + 1;
                        this.progressBar1.Value = (int)((double)this.moved / (double)this.all_images * 100d);
                    }
                    catch (global::System.Exception writeException)
                    {
                        this.listBox1.Items.Add(String.Concat("Write Error: ", destination));
                        this.listBox1.Items.Add(writeException.Message);
                        continue;
                    }
                }
                try
                {
                    global::System.IO.File.SetCreationTime(destination, creationTime);
                    global::System.IO.File.SetLastWriteTime(destination, creationTime);
                }
                catch (global::System.Exception)
                {
                    this.listBox1.Items.Add("Write Error: Can't set filetime");
                }
            }
            global::System.Windows.Forms.Application.DoEvents();
            return 1;
        }

        private void listBox2_DrawItem(object sender, global::System.Windows.Forms.DrawItemEventArgs e)
        {
        }

        private void listBox1_DrawItem(object sender, global::System.Windows.Forms.DrawItemEventArgs e)
        {
        }

        private void vBox_CheckedChanged(object sender, global::System.EventArgs e)
        {
            if (this.vBox.Checked == true)
            {
                this.voice = true;
                return;
            }
            this.voice = false;
        }

        private void convertSnap_Click(object sender, global::System.EventArgs e)
        {
            string sourceFolder = null;
            this.getout = false;
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            this.folderBrowserDialog1.Description = "Select Source Image Folder";
            if (this.folderBrowserDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                sourceFolder = this.folderBrowserDialog1.SelectedPath;
            }
            this.folderBrowserDialog1.ShowNewFolderButton = true;
            this.folderBrowserDialog1.Description = "Select or Create Target Folder";
            if (sourceFolder != null && this.folderBrowserDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                global::Index2.IndexProcess indexProcess = new global::Index2.IndexProcess();
                this.listBox1.Items.Clear();
                this.listBox1.Items.Add("Sorting image sets by time signature.....please wait");
                this.listBox1.Items.Add(" ");
                this.listBox1.Items.Add("Hit Escape to Abort");
                this.Cursor = global::System.Windows.Forms.Cursors.WaitCursor;
                global::System.Windows.Forms.Application.DoEvents();
                string targetFolder = this.folderBrowserDialog1.SelectedPath;
                global::System.IO.DirectoryInfo targetInfo = new global::System.IO.DirectoryInfo(targetFolder);
                string userName = String.Concat(global::System.Environment.UserDomainName, "\\", global::System.Environment.UserName);
                // Folder rights are Windows ACLs; other systems have none to grant (Mono throws PlatformNotSupportedException).
                if (global::System.Environment.OSVersion.Platform == global::System.PlatformID.Win32NT)
                {
                    global::System.Security.AccessControl.DirectorySecurity security = targetInfo.GetAccessControl();
                    security.AddAccessRule(new global::System.Security.AccessControl.FileSystemAccessRule(userName, global::System.Security.AccessControl.FileSystemRights.FullControl, global::System.Security.AccessControl.AccessControlType.Allow));
                    targetInfo.SetAccessControl(security);
                }
                global::System.IO.FileInfo[] imageFiles = new global::System.IO.DirectoryInfo(sourceFolder).GetFiles("*.R**");
                string[] masterFileNames = new String[imageFiles.Length];
                string[] slaveFileNames = new String[imageFiles.Length];
                this.progressBar1.Visible = true;
                this.progressBar1.Value = 0;
                int masterCount = -1;
                for (int fileIndex = 0; fileIndex < imageFiles.Length; fileIndex++)
                {
                    string upperName = imageFiles[fileIndex].Name.ToUpper();
                    if (upperName.StartsWith("TC0") || upperName.StartsWith("TTC0"))
                    {
                        masterCount = masterCount + 1;
                        masterFileNames[masterCount] = upperName;
                        string sourcePath = String.Concat(sourceFolder, "\\", masterFileNames[masterCount]);
                        string targetPath = String.Concat(targetFolder, "\\", masterFileNames[masterCount]);
                        global::System.IO.File.Copy(sourcePath, targetPath, true);
                    }
                }
                global::System.Array.Resize<global::System.String>(ref masterFileNames, masterCount + 1);
                int slaveCount = -1;
                for (int fileIndex = 0; fileIndex < imageFiles.Length; fileIndex++)
                {
                    string upperName = imageFiles[fileIndex].Name.ToUpper();
                    if (upperName.StartsWith("TC0") == false && upperName.StartsWith("TTC0") == false)
                    {
                        slaveCount = slaveCount + 1;
                        slaveFileNames[slaveCount] = upperName;
                    }
                }
                global::System.Array.Resize<global::System.String>(ref slaveFileNames, slaveCount + 1);
                this.listBox1.Items.Add("");
                this.listBox1.Items.Add(String.Concat("Copied ", masterFileNames.Length.ToString(), " masters to target. Sorting ", slaveFileNames.Length.ToString(), " slaves.....please wait"));
                int masterTotal = masterFileNames.Length;
                int matchedCount = 0;
                int tolerance = global::System.Convert.ToInt32(this.tickBox.Text);
                string prefix = "\\TC";
                for (int masterIndex = 0; masterIndex < masterTotal; masterIndex++)
                {
                    this.label8.Text = String.Concat("Sorting for master file ", masterIndex.ToString(), " of ", masterTotal.ToString());
                    string masterPath = String.Concat(sourceFolder, "\\", masterFileNames[masterIndex]);
                    string extension = global::System.IO.Path.GetExtension(masterFileNames[masterIndex]);
                    string imageNumber = masterFileNames[masterIndex].Substring(3, 5);
                    if (extension.Contains("RAW"))
                    {
                        imageNumber = masterFileNames[masterIndex].Substring(4, 5);
                    }
                    int masterTicks = indexProcess.GetTicks(masterPath);
                    for (int slaveIndex = 0; slaveIndex < slaveFileNames.Length; slaveIndex++)
                    {
                        global::System.Windows.Forms.Application.DoEvents();
                        if (this.getout == true)
                        {
                            this.listBox1.Items.Add("");
                            this.listBox1.Items.Add("Process aborted");
                            this.label8.Text = "Time Sort Aborted";
                            this.progressBar1.Visible = false;
                            this.Cursor = global::System.Windows.Forms.Cursors.Default;
                            return;
                        }
                        if (slaveFileNames[slaveIndex] != null)
                        {
                            string cameraDigit = slaveFileNames[slaveIndex].Substring(2, 1);
                            if (extension.Contains("RAW"))
                            {
                                cameraDigit = slaveFileNames[slaveIndex].Substring(3, 1);
                                prefix = "\\TTC";
                            }
                            string slavePath = String.Concat(sourceFolder, "\\", slaveFileNames[slaveIndex]);
                            int slaveTicks = indexProcess.GetTicks(slavePath);
                            if (slaveTicks >= masterTicks - tolerance && slaveTicks <= masterTicks + tolerance)
                            {
                                string targetPath = String.Concat(targetFolder, prefix, cameraDigit, imageNumber, extension);
                                global::System.IO.File.Copy(slavePath, targetPath, true);
                                global::System.Array.Clear(slaveFileNames, slaveIndex, 1);
                                matchedCount = matchedCount + 1;
                            }
                        }
                    }
                    this.progressBar1.Value = (int)((double)masterIndex / (double)global::System.Math.Max(masterFileNames.Length - 1, 1) * 100d);
                }
                this.listBox1.Items.Add("");
                this.listBox1.Items.Add(String.Concat("Process Complete. Copied ", matchedCount.ToString(), " matching slave images"));
                this.label8.Text = "Time Sort Completed";
                this.Cursor = global::System.Windows.Forms.Cursors.Default;
                this.progressBar1.Visible = false;
            }
        }

        private unsafe void formatBtn_Click(object sender, global::System.EventArgs e)
        {
            HWND__* windowHandle = (HWND__*)this.Handle.ToPointer();
            string cameraPath = this.current_camera;
            if (cameraPath != null)
            {
                uint driveNumber = global::System.Convert.ToUInt32(cameraPath.TrimStart('/').ToCharArray()[0]) - 65u;
                SHFormatDrive(windowHandle, driveNumber, 65535u, 1u);
            }
        }

        private void log_help_Click(object sender, global::System.EventArgs e)
        {
            global::System.IO.Directory.SetCurrentDirectory(this.this_dir);
            // The topic rides in the URL ("file::/topic"): Mono's Topic overload does nothing, its URL overload
            // hands the URL to the viewer named by MONO_HELP_VIEWER.
            global::System.Windows.Forms.Help.ShowHelp(this, "PW2help.chm::/html/gpslog.htm");
        }

        private void capture_SelectedIndexChanged(object sender, global::System.EventArgs e)
        {
            if (this.capture.SelectedIndex == 2)
            {
                this.capdelayBox.Enabled = true;
                return;
            }
            this.capdelayBox.Enabled = false;
        }

        private void local_copy_CheckStateChanged(object sender, global::System.EventArgs e)
        {
            if (this.local_copy.CheckState == global::System.Windows.Forms.CheckState.Checked)
            {
                this.local_copy.Text = "Edit & Save loacal settings file (ROLLING shutter)";
                this.is_snap = false;
            }
            if (this.local_copy.CheckState == global::System.Windows.Forms.CheckState.Indeterminate)
            {
                this.local_copy.Text = "Edit & Save loacal settings file (SNAP shutter)";
                this.is_snap = true;
            }
            if (this.local_copy.CheckState == global::System.Windows.Forms.CheckState.Unchecked)
            {
                this.local_copy.Text = "Edit & Save loacal settings files";
            }
        }
    }
}
