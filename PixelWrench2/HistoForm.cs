/*
 * Shows a tool window with histograms and statistics for a selection of a bitmap. A caller passes
 * a bitmap, a rectangle and an optional region to SendToHisto. It counts pixel values into
 * per-channel Histogram256 objects, fills the mean, deviation, SNR and NDVI labels, and
 * invalidates the picture box. pictureBox1_Paint then draws either the histograms or, for a
 * selection one pixel wide or high, a line profile read back from the stored bitmap. doline sets
 * two vertical markers drawn over either view. Load reads the window position and two check box
 * states from the current user's registry as strings, and Closing writes them back the same way.
 */
namespace PixelWrench2
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class HistoForm : Form
    {
        private PictureBox pictureBox1;
        /// <summary>
        /// These arrays are replaced with new ones on every SendToHisto call, so a reference kept
        /// from an earlier call still holds the old counts.
        /// </summary>
        public Histogram256 lum_ary;
        public Histogram256 red_ary;
        public Histogram256 grn_ary;
        public Histogram256 blu_ary;
        /// <summary>
        /// Counts 5G - B values, but only those that fall in 0..1023.
        /// </summary>
        public Histogram1024 tenbit_ary;
        public int BWx;
        public int BWy;
        private Label lum_lab;
        private Label red_lab;
        private Label grn_lab;
        private Label blu_lab;
        private CheckBox l_box;
        private CheckBox r_box;
        private CheckBox g_box;
        private CheckBox b_box;
        private Label val_lab;
        private Panel panel1;
        private Label label1;
        private Label samp_size;
        private Label label3;
        private Label std_lum;
        private Label std_red;
        private Label std_grn;
        private Label std_blu;
        private Button save_trace_btn;
        private SaveFileDialog saveFileDialog1;
        private Label label2;
        private Label label4;
        private Label label5;
        private Label label6;
        private CheckBox bayerBox;
        private CheckBox zeroBox;
        private Label label7;
        private Label snrLabel;
        private Label label8;
        /// <summary>
        /// Set by SendToHisto. It switches Paint, MouseMove and the save button between histogram
        /// mode and line mode.
        /// </summary>
        private bool doing_lines;
        private bool is_tau;
        private Label label9;
        private Label label10;
        private int samplesize;
        /// <summary>
        /// The x positions of the two markers in the 256-pixel picture box. A value of 0 or less
        /// draws no marker.
        /// </summary>
        public int val1;
        public int val2;
        private float area;
        /// <summary>
        /// The selection after clipping to the bitmap bounds. LinePixel and all line-mode code read
        /// it.
        /// </summary>
        private Rectangle therect;
        /// <summary>
        /// Kept so the line view can read pixels later through GetPixel. The caller's bitmap
        /// therefore has to stay usable while this form paints.
        /// </summary>
        private Bitmap map;
        private Region myreg;
        private Container components;
        /// <summary>
        /// Running sums of the channel values that were counted.
        /// </summary>
        private int totred;
        private int totgrn;
        private int totblu;
        private int totlum;
        private int tot10bit;
        private string redlab;
        private string grnlab;
        private string blulab;

        public HistoForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new PictureBox();
            this.lum_lab = new Label();
            this.red_lab = new Label();
            this.grn_lab = new Label();
            this.blu_lab = new Label();
            this.l_box = new CheckBox();
            this.r_box = new CheckBox();
            this.g_box = new CheckBox();
            this.b_box = new CheckBox();
            this.val_lab = new Label();
            this.panel1 = new Panel();
            this.snrLabel = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.zeroBox = new CheckBox();
            this.bayerBox = new CheckBox();
            this.label6 = new Label();
            this.save_trace_btn = new Button();
            this.label5 = new Label();
            this.std_blu = new Label();
            this.std_grn = new Label();
            this.std_red = new Label();
            this.std_lum = new Label();
            this.label3 = new Label();
            this.samp_size = new Label();
            this.label1 = new Label();
            this.saveFileDialog1 = new SaveFileDialog();
            this.label2 = new Label();
            this.label4 = new Label();
            this.label9 = new Label();
            this.label10 = new Label();
            ((System.ComponentModel.ISupportInitialize) this.pictureBox1).BeginInit();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            this.pictureBox1.BackColor = Color.White;
            this.pictureBox1.Cursor = Cursors.Cross;
            this.pictureBox1.Location = new Point(6, 6);
            this.pictureBox1.MaximumSize = new Size(256, 256);
            this.pictureBox1.MinimumSize = new Size(256, 256);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(256, 256);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseMove += new MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox1_Paint);
            this.lum_lab.Location = new Point(296, 24);
            this.lum_lab.Name = "lum_lab";
            this.lum_lab.Size = new Size(86, 20);
            this.lum_lab.TabIndex = 1;
            this.lum_lab.Text = "Lum:";
            this.lum_lab.TextAlign = ContentAlignment.MiddleLeft;
            this.red_lab.Location = new Point(296, 48);
            this.red_lab.Name = "red_lab";
            this.red_lab.Size = new Size(86, 20);
            this.red_lab.TabIndex = 2;
            this.red_lab.Text = "Red:";
            this.red_lab.TextAlign = ContentAlignment.MiddleLeft;
            this.grn_lab.Location = new Point(296, 72);
            this.grn_lab.Name = "grn_lab";
            this.grn_lab.Size = new Size(86, 20);
            this.grn_lab.TabIndex = 3;
            this.grn_lab.Text = "Grn:";
            this.grn_lab.TextAlign = ContentAlignment.MiddleLeft;
            this.blu_lab.Location = new Point(296, 96);
            this.blu_lab.Name = "blu_lab";
            this.blu_lab.Size = new Size(86, 22);
            this.blu_lab.TabIndex = 4;
            this.blu_lab.Text = "Blue:";
            this.blu_lab.TextAlign = ContentAlignment.MiddleLeft;
            this.l_box.BackColor = Color.Silver;
            this.l_box.Checked = true;
            this.l_box.CheckState = CheckState.Checked;
            this.l_box.Location = new Point(272, 22);
            this.l_box.Name = "l_box";
            this.l_box.Size = new Size(24, 24);
            this.l_box.TabIndex = 5;
            this.l_box.UseVisualStyleBackColor = false;
            this.l_box.Click += new EventHandler(this.l_box_Click);
            this.r_box.BackColor = Color.Red;
            this.r_box.Checked = true;
            this.r_box.CheckState = CheckState.Checked;
            this.r_box.Location = new Point(272, 46);
            this.r_box.Name = "r_box";
            this.r_box.Size = new Size(24, 24);
            this.r_box.TabIndex = 6;
            this.r_box.UseVisualStyleBackColor = false;
            this.r_box.Click += new EventHandler(this.l_box_Click);
            this.g_box.BackColor = Color.Green;
            this.g_box.Checked = true;
            this.g_box.CheckState = CheckState.Checked;
            this.g_box.Location = new Point(272, 70);
            this.g_box.Name = "g_box";
            this.g_box.Size = new Size(24, 24);
            this.g_box.TabIndex = 7;
            this.g_box.UseVisualStyleBackColor = false;
            this.g_box.Click += new EventHandler(this.l_box_Click);
            this.b_box.BackColor = Color.Blue;
            this.b_box.Checked = true;
            this.b_box.CheckState = CheckState.Checked;
            this.b_box.Location = new Point(272, 94);
            this.b_box.Name = "b_box";
            this.b_box.Size = new Size(24, 24);
            this.b_box.TabIndex = 8;
            this.b_box.UseVisualStyleBackColor = false;
            this.b_box.Click += new EventHandler(this.l_box_Click);
            this.val_lab.Location = new Point(268, 226);
            this.val_lab.Name = "val_lab";
            this.val_lab.Size = new Size(50, 32);
            this.val_lab.TabIndex = 9;
            this.val_lab.TextAlign = ContentAlignment.MiddleLeft;
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.snrLabel);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.zeroBox);
            this.panel1.Controls.Add(this.bayerBox);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.save_trace_btn);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.std_blu);
            this.panel1.Controls.Add(this.std_grn);
            this.panel1.Controls.Add(this.std_red);
            this.panel1.Controls.Add(this.std_lum);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.samp_size);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new Point(388, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(136, 256);
            this.panel1.TabIndex = 11;
            this.snrLabel.AutoSize = true;
            this.snrLabel.Location = new Point(42, 95);
            this.snrLabel.Name = "snrLabel";
            this.snrLabel.Size = new Size(21, 13);
            this.snrLabel.TabIndex = 20;
            this.snrLabel.Text = "snr";
            this.snrLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.label8.AutoSize = true;
            this.label8.Location = new Point(8, 95);
            this.label8.Name = "label8";
            this.label8.Size = new Size(33, 13);
            this.label8.TabIndex = 19;
            this.label8.Text = "SNR:";
            this.label8.TextAlign = ContentAlignment.MiddleLeft;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(8, 220);
            this.label7.Name = "label7";
            this.label7.Size = new Size(46, 13);
            this.label7.TabIndex = 18;
            this.label7.Text = "mca dist";
            this.zeroBox.Location = new Point(8, 152);
            this.zeroBox.Name = "zeroBox";
            this.zeroBox.Size = new Size(112, 17);
            this.zeroBox.TabIndex = 17;
            this.zeroBox.Text = "Ignore Soil Color";
            this.zeroBox.UseVisualStyleBackColor = true;
            this.bayerBox.FlatStyle = FlatStyle.System;
            this.bayerBox.Location = new Point(8, 170);
            this.bayerBox.Name = "bayerBox";
            this.bayerBox.Size = new Size(116, 16);
            this.bayerBox.TabIndex = 16;
            this.bayerBox.Text = "Plot Bayer Samples";
            this.bayerBox.UseVisualStyleBackColor = true;
            this.label6.AutoSize = true;
            this.label6.Location = new Point(8, 189);
            this.label6.Name = "label6";
            this.label6.Size = new Size(55, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "line length";
            this.save_trace_btn.Enabled = false;
            this.save_trace_btn.FlatStyle = FlatStyle.System;
            this.save_trace_btn.Location = new Point(12, 236);
            this.save_trace_btn.Name = "save_trace_btn";
            this.save_trace_btn.Size = new Size(116, 19);
            this.save_trace_btn.TabIndex = 7;
            this.save_trace_btn.Text = "Save Line to File";
            this.save_trace_btn.UseVisualStyleBackColor = true;
            this.save_trace_btn.Click += new EventHandler(this.save_trace_btn_Click);
            this.label5.AutoSize = true;
            this.label5.Location = new Point(8, 205);
            this.label5.Name = "label5";
            this.label5.Size = new Size(52, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "line angle";
            this.std_blu.ForeColor = Color.Blue;
            this.std_blu.Location = new Point(8, 74);
            this.std_blu.Name = "std_blu";
            this.std_blu.Size = new Size(68, 20);
            this.std_blu.TabIndex = 6;
            this.std_blu.Text = "blu";
            this.std_blu.TextAlign = ContentAlignment.MiddleLeft;
            this.std_grn.ForeColor = Color.Green;
            this.std_grn.Location = new Point(8, 55);
            this.std_grn.Name = "std_grn";
            this.std_grn.Size = new Size(72, 16);
            this.std_grn.TabIndex = 5;
            this.std_grn.Text = "grn";
            this.std_grn.TextAlign = ContentAlignment.MiddleLeft;
            this.std_red.ForeColor = Color.Red;
            this.std_red.Location = new Point(8, 36);
            this.std_red.Name = "std_red";
            this.std_red.Size = new Size(76, 18);
            this.std_red.TabIndex = 4;
            this.std_red.Text = "red";
            this.std_red.TextAlign = ContentAlignment.MiddleLeft;
            this.std_lum.ForeColor = Color.DarkGray;
            this.std_lum.Location = new Point(8, 20);
            this.std_lum.Name = "std_lum";
            this.std_lum.Size = new Size(72, 14);
            this.std_lum.TabIndex = 3;
            this.std_lum.Text = "lum";
            this.std_lum.TextAlign = ContentAlignment.MiddleLeft;
            this.label3.Font = new Font("Microsoft Sans Serif", 7f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(4, 4);
            this.label3.Name = "label3";
            this.label3.Size = new Size(88, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Standard Deviation:";
            this.label3.TextAlign = ContentAlignment.TopCenter;
            this.samp_size.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.samp_size.Location = new Point(27, 131);
            this.samp_size.Name = "samp_size";
            this.samp_size.Size = new Size(100, 16);
            this.samp_size.TabIndex = 1;
            this.samp_size.Text = "sample";
            this.samp_size.TextAlign = ContentAlignment.MiddleLeft;
            this.label1.Font = new Font("Microsoft Sans Serif", 7f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(8, 110);
            this.label1.Name = "label1";
            this.label1.Size = new Size(71, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Sample Size: ";
            this.label1.TextAlign = ContentAlignment.BottomLeft;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(272, 140);
            this.label2.Name = "label2";
            this.label2.Size = new Size(33, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "NDVI";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;
            this.label4.BackColor = Color.White;
            this.label4.Location = new Point(308, 140);
            this.label4.Name = "label4";
            this.label4.Size = new Size(58, 19);
            this.label4.TabIndex = 13;
            this.label4.Text = "0";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            this.label9.AutoSize = true;
            this.label9.Location = new Point(281, 176);
            this.label9.Name = "label9";
            this.label9.Size = new Size(35, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "label9";
            this.label10.AutoSize = true;
            this.label10.Location = new Point(281, 195);
            this.label10.Name = "label10";
            this.label10.Size = new Size(41, 13);
            this.label10.TabIndex = 15;
            this.label10.Text = "label10";
            this.AccessibleName = "";
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoSize = true;
            base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            base.ClientSize = new Size(527, 266);
            base.Controls.Add(this.label10);
            base.Controls.Add(this.label9);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.val_lab);
            base.Controls.Add(this.b_box);
            base.Controls.Add(this.g_box);
            base.Controls.Add(this.r_box);
            base.Controls.Add(this.l_box);
            base.Controls.Add(this.blu_lab);
            base.Controls.Add(this.grn_lab);
            base.Controls.Add(this.red_lab);
            base.Controls.Add(this.lum_lab);
            base.Controls.Add(this.pictureBox1);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.Location = new Point(600, 50);
            base.MaximizeBox = false;
            base.MaximumSize = new Size(535, 295);
            base.MinimizeBox = false;
            base.MinimumSize = new Size(375, 295);
            base.Name = "HistoForm";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "Histogram";
            base.TopMost = true;
            base.Load += new EventHandler(this.HistoForm_Load);
            base.Closing += new CancelEventHandler(this.HistoForm_Closing);
            base.MouseLeave += new EventHandler(this.HistoForm_MouseLeave);
            ((System.ComponentModel.ISupportInitialize) this.pictureBox1).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// All four channel check boxes share this handler, and repainting picks up their new
        /// Checked states.
        /// </summary>
        private void l_box_Click(object sender, EventArgs e)
        {
            this.pictureBox1.Invalidate();
        }

        /// <summary>
        /// When lo is true the value goes to val1, otherwise to val2; the picture box then
        /// repaints.
        /// </summary>
        public void doline(int val, bool lo)
        {
            if (lo)
            {
                this.val1 = val;
            }
            else
            {
                this.val2 = val;
            }
            this.pictureBox1.Invalidate();
        }

        private void HistoForm_Load(object sender, EventArgs e)
        {
            Microsoft.Win32.RegistryKey softwareKey = null;
            Microsoft.Win32.RegistryKey vendorKey = null;
            Microsoft.Win32.RegistryKey subKey = null;
            Screen primaryScreen = null;
            string spatialRes = null;
            // CreateSubKey opens each key, or creates it when it is absent, so a first run reads
            // from empty keys instead of failing.
            softwareKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software");
            vendorKey = softwareKey.CreateSubKey("Lanrolia");
            subKey = vendorKey.CreateSubKey("PixelWrench2");
            // Missing values come back null, which Convert turns into false for the check boxes
            // and 0 for the position, so a first run opens at the top-left.
            string left = (string) subKey.GetValue("HistoLeft");
            string top = (string) subKey.GetValue("HistoTop");
            string ignoreSoil = (string) subKey.GetValue("Histo_ISC");
            string plotBayer = (string) subKey.GetValue("Histo_PB");
            // Closing stores "True" or "False", which Convert.ToBoolean parses. Other text throws
            // FormatException.
            this.zeroBox.Checked = Convert.ToBoolean(ignoreSoil);
            this.bayerBox.Checked = Convert.ToBoolean(plotBayer);
            primaryScreen = Screen.PrimaryScreen;
            Rectangle workingArea = primaryScreen.WorkingArea;
            // Convert.ToInt16 throws on text that is not a whole number between -32768 and 32767.
            this.Left = Convert.ToInt16(left);
            // Only the upper bound is clamped, leaving 300 pixels of room; a 1920-wide work area
            // caps Left at 1620.
            if (this.Left > (workingArea.Width - 300))
            {
                this.Left = workingArea.Width - 300;
            }
            this.Top = Convert.ToInt16(top);
            // The same clamp applies to the height: a work area 1040 pixels high caps Top at 740.
            if (this.Top > (workingArea.Height - 300))
            {
                this.Top = workingArea.Height - 300;
            }
            // 375 equals the minimum width and leaves panel1, which starts at x 388, outside the
            // window.
            this.Width = 375;
            subKey.Close();
            // A sibling key under the vendor key holds the field-of-view settings.
            subKey = vendorKey.CreateSubKey("FOV");
            // A missing SpatialRes reads as null and converts to 0.
            spatialRes = (string) subKey.GetValue("SpatialRes");
            // Parsed with the current culture's number format. SendToHisto uses this shared value
            // as the length of one pixel when it reports line length.
            TalkBack.Spatial_res = Convert.ToDouble(spatialRes);
            subKey.Close();
            vendorKey.Close();
            softwareKey.Close();
        }

        /// <summary>
        /// Counts the pixels of amap inside zrect (and areg, when set) into the 256-bin arrays and
        /// fills the statistics. A selection one pixel high or wide is taken as a line: the
        /// trace then shows the values along it, and Save Line to File writes them.
        /// </summary>
        public unsafe void SendToHisto(Bitmap amap, Rectangle zrect, Region areg)
        {
            int psize = 0;
            this.map = amap;
            // Clipping keeps the pointer loop inside the locked bits. For example, zrect
            // (-5,-5,20,20) on a 100x100 bitmap becomes (0,0,15,15). A selection fully outside the
            // bitmap leaves an empty rectangle and a sample size of 0.
            this.therect = Rectangle.Intersect(zrect, new Rectangle(0, 0, amap.Width, amap.Height));
            this.myreg = areg;
            this.lum_ary = new Histogram256();
            this.red_ary = new Histogram256();
            this.grn_ary = new Histogram256();
            this.blu_ary = new Histogram256();
            this.tenbit_ary = new Histogram1024();
            this.samplesize = 0;
            this.totred = this.totgrn = this.totblu = this.totlum = this.tot10bit = 0;
            // A 1x1 selection also counts as a line, with a length of one.
            this.doing_lines = (this.therect.Width == 1) || (this.therect.Height == 1);
            this.save_trace_btn.Enabled = this.doing_lines;
            // Only these two formats are read. Any other format leaves psize at 0, so the loop is
            // skipped and every statistic reads 0.
            if (amap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb) psize = 3;
            if (amap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb) psize = 4;
            if (psize != 0)
            {
                // The whole bitmap is locked, so Stride * y + x * psize from Scan0 addresses
                // pixels by bitmap coordinates. Bytes sit in B, G, R order, with alpha last for
                // 32bpp, so p[2] is red and p[0] is blue.
                System.Drawing.Imaging.BitmapData bd = amap.LockBits(new Rectangle(0, 0, amap.Width, amap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, amap.PixelFormat);
                for (int y = this.therect.Top; y < this.therect.Bottom; y++)
                {
                    byte* p = (byte*)bd.Scan0 + (bd.Stride * y) + (this.therect.Left * psize);
                    for (int x = this.therect.Left; x < this.therect.Right; x++, p += psize)
                    {
                        // Pixels outside areg are skipped before anything is counted, including
                        // samplesize.
                        if ((areg != null) && !areg.IsVisible(x, y))
                        {
                            continue;
                        }
                        // Soil colour pixels are left out when asked.
                        if (this.zeroBox.Checked && (p[2] == TalkBack.soil_color.R) && (p[1] == TalkBack.soil_color.G) && (p[0] == TalkBack.soil_color.B))
                        {
                            continue;
                        }
                        // The weights sum to 108, so the result stays within 0..255. For example,
                        // R,G,B = 200,100,50 gives (6400+6400+600)/108 = 124 after integer
                        // division.
                        int lum = ((32 * p[2]) + (64 * p[1]) + (12 * p[0])) / 108;
                        // Bayer samples: red sits on even rows and columns, blue on odd ones, green
                        // on the rest; each channel counts only its own sites.
                        bool bayer = this.bayerBox.Checked;
                        if (!bayer || (((x & 1) == 0) && ((y & 1) == 0))) { this.red_ary[p[2]]++; this.totred += p[2]; }
                        if (!bayer || (((x ^ y) & 1) == 1)) { this.grn_ary[p[1]]++; this.totgrn += p[1]; }
                        if (!bayer || (((x & 1) == 1) && ((y & 1) == 1))) { this.blu_ary[p[0]]++; this.totblu += p[0]; }
                        this.lum_ary[lum]++;
                        this.totlum += lum;
                        // The raw 10-bit value these images carry as 5G - B.
                        int ten = (5 * p[1]) - p[0];
                        // For example, G=200, B=10 gives 990, which is counted. G=220, B=50 gives
                        // 1050, and any B larger than 5G gives a negative value; both are dropped.
                        if ((ten >= 0) && (ten < 1024)) { this.tenbit_ary[ten]++; this.tot10bit += ten; }
                        // Counts every pixel that passes the region and soil tests, even in Bayer
                        // mode where each colour histogram gets only some of them.
                        this.samplesize++;
                    }
                }
                amap.UnlockBits(bd);
            }
            this.area = this.samplesize;

            // Means come from the histograms, not the tot sums. An empty histogram yields 0.
            float ml = this.Mean(this.lum_ary), mr = this.Mean(this.red_ary), mg = this.Mean(this.grn_ary), mb = this.Mean(this.blu_ary);
            float sl = this.Std(this.lum_ary, ml);
            this.lum_lab.Text = "Lum: " + ml.ToString("0.0");
            this.redlab = "Red: " + mr.ToString("0.0");
            this.grnlab = "Grn: " + mg.ToString("0.0");
            this.blulab = "Blue: " + mb.ToString("0.0");
            this.red_lab.Text = this.redlab;
            this.grn_lab.Text = this.grnlab;
            this.blu_lab.Text = this.blulab;
            this.std_lum.Text = sl.ToString("0.00");
            this.std_red.Text = this.Std(this.red_ary, mr).ToString("0.00");
            this.std_grn.Text = this.Std(this.grn_ary, mg).ToString("0.00");
            this.std_blu.Text = this.Std(this.blu_ary, mb).ToString("0.00");
            this.samp_size.Text = this.samplesize.ToString();
            // For example, a luminance mean of 120 with deviation 8 shows 15.00. A flat selection
            // has deviation 0 and shows "-".
            this.snrLabel.Text = (sl > 0f) ? (ml / sl).ToString("0.00") : "-";
            // NIR in the red channel and red in the green one.
            this.label4.Text = ((mr + mg) > 0f) ? ((mr - mg) / (mr + mg)).ToString("0.000") : "0";
            this.label9.Text = "";
            this.label10.Text = "";
            if (this.doing_lines)
            {
                // n is the line length in pixels. The label multiplies it by the spatial
                // resolution, falling back to 1 so the length reads in pixels when none is stored.
                int n = Math.Max(this.therect.Width, this.therect.Height);
                double res = (TalkBack.Spatial_res > 0.0) ? TalkBack.Spatial_res : 1.0;
                this.label9.Text = (n * res).ToString("0.##");
                // One of the two spans is always 0 here, so this shows 0 for a horizontal line, 90
                // for a vertical one, and 0 for a single pixel.
                this.label10.Text = (Math.Atan2(this.therect.Height - 1, this.therect.Width - 1) * 180.0 / Math.PI).ToString("0");
            }
            this.pictureBox1.Invalidate();
        }

        /// <summary>
        /// Weighted by bin count. For example, two pixels at 10 and one at 40 give 60/3 = 20.
        /// </summary>
        private float Mean(Histogram256 ary)
        {
            float n = 0f, t = 0f;
            for (int k = 0; k < 256; k++) { n += ary[k]; t += ary[k] * k; }
            return (n > 0f) ? (t / n) : 0f;
        }

        /// <summary>
        /// Divides by n, not n - 1. Using the example in Mean, (2*100 + 400)/3 = 200 gives 14.14.
        /// </summary>
        private float Std(Histogram256 ary, float mean)
        {
            float n = 0f, t = 0f;
            for (int k = 0; k < 256; k++) { n += ary[k]; t += ary[k] * (k - mean) * (k - mean); }
            return (n > 0f) ? (float)Math.Sqrt(t / n) : 0f;
        }

        /// <summary>
        /// The pixel at step k of the line (0 .. length - 1) from the top-left to the
        /// bottom-right of therect.
        /// </summary>
        private Color LinePixel(int k)
        {
            // For a 1xN line only one coordinate advances. With width 1 and height 50, x stays
            // fixed and y = Y + k*49/49 = Y + k. When n is 1, the single pixel is returned.
            int n = Math.Max(this.therect.Width, this.therect.Height);
            int x = this.therect.X + ((n > 1) ? ((k * (this.therect.Width - 1)) / (n - 1)) : 0);
            int y = this.therect.Y + ((n > 1) ? ((k * (this.therect.Height - 1)) / (n - 1)) : 0);
            return this.map.GetPixel(x, y);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            // Nothing is drawn until SendToHisto has filled the arrays.
            if (this.lum_ary == null)
            {
                return;
            }
            Graphics g = e.Graphics;
            CheckBox[] boxes = new CheckBox[] { this.l_box, this.r_box, this.g_box, this.b_box };
            Pen[] pens = new Pen[] { Pens.Silver, Pens.Red, Pens.Green, Pens.Blue };
            if (this.doing_lines)
            {
                // The line profile: position across, value up.
                int n = Math.Max(this.therect.Width, this.therect.Height);
                Point[][] trace = new Point[4][];
                for (int c = 0; c < 4; c++) trace[c] = new Point[n];
                for (int k = 0; k < n; k++)
                {
                    Color col = this.LinePixel(k);
                    // Spreads n samples across 0..255. For example, n = 11 gives x = 0, 25, 51,
                    // ... 255.
                    int px = (n > 1) ? ((k * 255) / (n - 1)) : 0;
                    // Values are flipped because picture box y grows downward, so 255 sits at the
                    // top.
                    trace[0][k] = new Point(px, 255 - (((32 * col.R) + (64 * col.G) + (12 * col.B)) / 108));
                    trace[1][k] = new Point(px, 255 - col.R);
                    trace[2][k] = new Point(px, 255 - col.G);
                    trace[3][k] = new Point(px, 255 - col.B);
                }
                for (int c = 0; c < 4; c++)
                {
                    // DrawLines needs at least two points, so a one-pixel line draws no trace.
                    if (boxes[c].Checked && (n > 1)) g.DrawLines(pens[c], trace[c]);
                }
            }
            else
            {
                Histogram256[] arys = new Histogram256[] { this.lum_ary, this.red_ary, this.grn_ary, this.blu_ary };
                // Scaled to the largest count of the checked traces.
                int max = 1;
                for (int c = 0; c < 4; c++)
                {
                    for (int k = 0; boxes[c].Checked && (k < 256); k++) max = Math.Max(max, arys[c][k]);
                }
                // Luminance is drawn as filled bars and the colour channels as polylines. For
                // example, a count of 500 with max 2000 reaches y = 255 - 63 = 192.
                for (int k = 0; (k < 256) && this.l_box.Checked; k++)
                {
                    g.DrawLine(Pens.Silver, k, 255, k, 255 - ((this.lum_ary[k] * 255) / max));
                }
                for (int c = 1; c < 4; c++)
                {
                    if (!boxes[c].Checked) continue;
                    Point[] pts = new Point[256];
                    for (int k = 0; k < 256; k++) pts[k] = new Point(k, 255 - ((arys[c][k] * 255) / max));
                    g.DrawLines(pens[c], pts);
                }
            }
            // The markers set through doline.
            if (this.val1 > 0) g.DrawLine(Pens.Black, this.val1, 0, this.val1, 255);
            if (this.val2 > 0) g.DrawLine(Pens.Black, this.val2, 0, this.val2, 255);
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            // Ignores the pointer before any data arrives or outside the 256 plotted columns.
            if ((this.lum_ary == null) || (e.X < 0) || (e.X > 255))
            {
                return;
            }
            if (this.doing_lines)
            {
                int n = Math.Max(this.therect.Width, this.therect.Height);
                // Maps the pointer column back to a line step, so e.X = 255 gives step n - 1.
                int k = (e.X * (n - 1)) / 255;
                Color col = this.LinePixel(k);
                this.val_lab.Text = k.ToString() + "\n" + col.R + "," + col.G + "," + col.B;
                return;
            }
            // Always shows the luminance count for that bin, whichever boxes are checked.
            this.val_lab.Text = e.X.ToString() + "\n" + this.lum_ary[e.X].ToString();
        }

        /// <summary>
        /// Writes the line's values, one step a row: position, red, green, blue, luminance.
        /// </summary>
        private void save_trace_btn_Click(object sender, EventArgs e)
        {
            this.saveFileDialog1.Filter = "Text (*.txt)|*.txt|All files (*.*)|*.*";
            if (this.saveFileDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            int n = Math.Max(this.therect.Width, this.therect.Height);
            // The StreamWriter path constructor replaces an existing file. Columns are
            // tab-separated.
            using (System.IO.StreamWriter w = new System.IO.StreamWriter(this.saveFileDialog1.FileName))
            {
                for (int k = 0; k < n; k++)
                {
                    Color col = this.LinePixel(k);
                    w.WriteLine(k + "\t" + col.R + "\t" + col.G + "\t" + col.B + "\t" + (((32 * col.R) + (64 * col.G) + (12 * col.B)) / 108));
                }
            }
        }

        private void HistoForm_Closing(object sender, CancelEventArgs e)
        {
            // Stored as strings, as Load reads them.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("Lanrolia").CreateSubKey("PixelWrench2");
            key.SetValue("HistoLeft", this.Left.ToString());
            key.SetValue("HistoTop", this.Top.ToString());
            key.SetValue("Histo_ISC", this.zeroBox.Checked.ToString());
            key.SetValue("Histo_PB", this.bayerBox.Checked.ToString());
            key.Close();
        }

        private void HistoForm_MouseLeave(object sender, EventArgs e)
        {
            // Returns activation to the owner form once the pointer leaves this topmost window.
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
        }
    }
}

namespace PixelWrench2
{
    /// <summary>
    /// A 256-bin histogram.
    /// </summary>
    public class Histogram256
    {
        /// <summary>
        /// The indexer throws IndexOutOfRangeException outside 0..255. SendToHisto only indexes it
        /// with byte values or luminance, which stay in that range.
        /// </summary>
        private int[] bins = new int[256];

        public int this[int n]
        {
            get { return this.bins[n]; }
            set { this.bins[n] = value; }
        }
    }

    /// <summary>
    /// A 1024-bin histogram, for 10-bit values.
    /// </summary>
    public class Histogram1024
    {
        /// <summary>
        /// Valid indexes are 0..1023. SendToHisto checks the range before it counts a value.
        /// </summary>
        private int[] bins = new int[1024];

        public int this[int n]
        {
            get { return this.bins[n]; }
            set { this.bins[n] = value; }
        }
    }
}
