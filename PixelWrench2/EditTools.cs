/*
 * Runs a tool window that previews image filters on a bitmap handed over by its owner. SendToEdit
 * or SendUpdateToEdit copies that bitmap into editmap, the base, and tempmap, the preview that
 * pictureBox1 paints. Most filters clone editmap into tempmap, so each run replaces the last. They
 * then call a Graf3.dll routine through LateBind, limited to therect, the optional region myreg
 * and the colour channels ticked in rbox, gbox and bbox. A slider-driven filter button stores its
 * number in action and resets the sliders in set_action_Click, and releasing either slider reruns
 * that filter through trackBar1_MouseUp. The owner reads the result through GetFromEdit or
 * GetTempFromEdit, while shared settings such as the text, font, colour and active form pass
 * through the static TalkBack fields.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Resources ;

namespace PixelWrench2
{
	public partial class EditTools : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage basic_page;
		private System.Windows.Forms.Button gam_btn;
		private System.Windows.Forms.Button cont_btn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button flip_btn;
		private System.Windows.Forms.Button rotate_btn;
		private System.Windows.Forms.Button ld_btn;
		private System.Windows.Forms.Button sat_btn;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.CheckBox bbox;
		private System.Windows.Forms.CheckBox gbox;
		private System.Windows.Forms.CheckBox rbox;
		private System.Windows.Forms.Button scale_btn;
		private System.Windows.Forms.TrackBar trackBar1;
		private System.Windows.Forms.TrackBar trackBar2;
		private System.Windows.Forms.Button freerotate_btn;
		private System.Windows.Forms.Button shrpblr_btn;
		private System.Windows.Forms.Button efs_btn;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button topo_btn;
		private System.Windows.Forms.Button bitplane_btn;
		private System.Windows.Forms.Button swap_btn;
		private System.Windows.Forms.Button colorkey_btn;
		private System.Windows.Forms.Button is_ok_btn;
		private System.Windows.Forms.Button not_ok_btn;
		private System.Windows.Forms.Button invert_btn;
		private System.Windows.Forms.TabPage hsv_page;
		private System.Windows.Forms.TrackBar valueBar;
		private System.Windows.Forms.TrackBar satBar;
		private System.Windows.Forms.TrackBar hueBar;
		private System.Windows.Forms.Label valueLabel;
		private System.Windows.Forms.Label satLabel;
		private System.Windows.Forms.Label hueLabel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button distort_btn;
		private System.Windows.Forms.Button gauss_btn;
		private System.Windows.Forms.Label hue_val_label;
		private System.Windows.Forms.Label sat_val_label;
		private System.Windows.Forms.Label value_val_label;
		private System.Windows.Forms.Button erode_btn;
		private System.Windows.Forms.Button dilate_btn;
		private System.Windows.Forms.TabPage curve_page;
		private System.Windows.Forms.Panel curv_panel;
		private System.Windows.Forms.Label xlabel;
		private System.Windows.Forms.Button mean_btn;
		private System.Windows.Forms.CheckBox prebox;
		private System.Windows.Forms.TabPage text_page;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.Button fontBtn;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Button median_btn;
		private System.Windows.Forms.Button salt_pepper_btn;
		private System.Windows.Forms.Button vig_btn;
		private System.Windows.Forms.NumericUpDown vig_up_dn;
		private System.Windows.Forms.Button usm_btn;
		private System.Windows.Forms.Button edit_help;
		private System.ComponentModel.Container components = null;
		private System.Resources.ResourceManager rm ;
		private System.Globalization.CultureInfo ci ;

		/// <summary>
		/// Base bitmap the filters start from. It is null until SendToEdit runs, so every filter
		/// button needs that call first, because each reads editmap's size. GetFromEdit replaces it
		/// with tempmap.
		/// </summary>
		public Bitmap editmap ;
		/// <summary>
		/// Preview bitmap. pictureBox1 paints it, GetTempFromEdit hands it out, and most filters
		/// rebuild it from editmap on every run, while flip and rotate turn it further.
		/// </summary>
		public Bitmap tempmap ;
		/// <summary>
		/// Area of the bitmap, in bitmap pixels, that filters change. Several handlers set its
		/// width and height to editmap's when it reaches outside editmap, and rotations set it to
		/// the whole of tempmap.
		/// </summary>
		public Rectangle therect ;
		public Point pvLocation ;
        /// <summary>
        /// Margins added on each side of select when the view is rebuilt after a rotation.
        /// SendToEdit sets them to 0 and rotate_btn_Click swaps them.
        /// </summary>
        public int zaw ;
        public int zah ;
        /// <summary>
        /// Rectangle in pictureBox1 coordinates into which tempmap is drawn when Ctrl is not held.
        /// Shift-drag moves it, a Ctrl click recentres it, and new images or scaling reset it to
        /// the whole box.
        /// </summary>
        public Rectangle select ;
		/// <summary>
		/// Last mouse position in the box, used as the anchor of a Shift pan and as the centre of
		/// the Ctrl zoom frame.
		/// </summary>
		public int oldx, oldy ;
		/// <summary>
		/// Point in bitmap pixels that vignette and distort use as their centre, set by a plain
		/// click on the preview.
		/// </summary>
		public double centx, centy ;
		public GraphicsPath path ;
		/// <summary>
		/// Optional clip region. When null, only therect limits a filter.
		/// </summary>
		public Region myreg ;
		/// <summary>
		/// True only after OK. It is cleared on new images, on cancel and on closing.
		/// </summary>
		public bool edit_accept ;
		public bool settingText;
		public int trkbar1_val ;
		public int trkbar2_val ;
		/// <summary>
		/// Mirrors Ctrl as of the last key press. Because KeyPreview is on, the form sees keys
		/// before its controls. Any key release clears it.
		/// </summary>
		public bool ctrl_key ;
 	    public bool shift_key ;
		/// <summary>
		/// Number of the slider filter last chosen in set_action_Click, 1 to 15. At 0,
		/// trackBar1_MouseUp only checks therect.
		/// </summary>
		public int action ;
		/// <summary>
		/// Points of the stroke drawn on the curve panel. A left press creates it with room for
		/// 1000 points, with the press at index 0.
		/// </summary>
		private Point[] point_ary ;
		/// <summary>
		/// Index of the last stored stroke point, so the stroke holds num_points + 1 points.
		/// </summary>
		private int num_points ;
		/// <summary>
		/// For each input level 0..255, the offset (output minus input) the drawn curve adds. It is
		/// null when no curve is set.
		/// </summary>
		private int[] curv_ary ;

		public EditTools()
		{
			editmap = null ;
			action = 0 ;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTools));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.basic_page = new System.Windows.Forms.TabPage();
            this.usm_btn = new System.Windows.Forms.Button();
            this.vig_up_dn = new System.Windows.Forms.NumericUpDown();
            this.vig_btn = new System.Windows.Forms.Button();
            this.salt_pepper_btn = new System.Windows.Forms.Button();
            this.median_btn = new System.Windows.Forms.Button();
            this.prebox = new System.Windows.Forms.CheckBox();
            this.mean_btn = new System.Windows.Forms.Button();
            this.dilate_btn = new System.Windows.Forms.Button();
            this.erode_btn = new System.Windows.Forms.Button();
            this.gauss_btn = new System.Windows.Forms.Button();
            this.distort_btn = new System.Windows.Forms.Button();
            this.invert_btn = new System.Windows.Forms.Button();
            this.colorkey_btn = new System.Windows.Forms.Button();
            this.swap_btn = new System.Windows.Forms.Button();
            this.bitplane_btn = new System.Windows.Forms.Button();
            this.topo_btn = new System.Windows.Forms.Button();
            this.efs_btn = new System.Windows.Forms.Button();
            this.shrpblr_btn = new System.Windows.Forms.Button();
            this.freerotate_btn = new System.Windows.Forms.Button();
            this.trackBar2 = new System.Windows.Forms.TrackBar();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.scale_btn = new System.Windows.Forms.Button();
            this.sat_btn = new System.Windows.Forms.Button();
            this.ld_btn = new System.Windows.Forms.Button();
            this.rotate_btn = new System.Windows.Forms.Button();
            this.flip_btn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cont_btn = new System.Windows.Forms.Button();
            this.gam_btn = new System.Windows.Forms.Button();
            this.hsv_page = new System.Windows.Forms.TabPage();
            this.value_val_label = new System.Windows.Forms.Label();
            this.sat_val_label = new System.Windows.Forms.Label();
            this.hue_val_label = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.valueLabel = new System.Windows.Forms.Label();
            this.satLabel = new System.Windows.Forms.Label();
            this.hueLabel = new System.Windows.Forms.Label();
            this.hueBar = new System.Windows.Forms.TrackBar();
            this.satBar = new System.Windows.Forms.TrackBar();
            this.valueBar = new System.Windows.Forms.TrackBar();
            this.curve_page = new System.Windows.Forms.TabPage();
            this.curv_panel = new System.Windows.Forms.Panel();
            this.xlabel = new System.Windows.Forms.Label();
            this.text_page = new System.Windows.Forms.TabPage();
            this.fontBtn = new System.Windows.Forms.Button();
            this.textBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.bbox = new System.Windows.Forms.CheckBox();
            this.gbox = new System.Windows.Forms.CheckBox();
            this.rbox = new System.Windows.Forms.CheckBox();
            this.is_ok_btn = new System.Windows.Forms.Button();
            this.not_ok_btn = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.edit_help = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.basic_page.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vig_up_dn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.hsv_page.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hueBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.satBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valueBar)).BeginInit();
            this.curve_page.SuspendLayout();
            this.curv_panel.SuspendLayout();
            this.text_page.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.basic_page);
            this.tabControl1.Controls.Add(this.hsv_page);
            this.tabControl1.Controls.Add(this.curve_page);
            this.tabControl1.Controls.Add(this.text_page);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // basic_page
            // 
            this.basic_page.BackColor = System.Drawing.SystemColors.Control;
            this.basic_page.Controls.Add(this.usm_btn);
            this.basic_page.Controls.Add(this.vig_up_dn);
            this.basic_page.Controls.Add(this.vig_btn);
            this.basic_page.Controls.Add(this.salt_pepper_btn);
            this.basic_page.Controls.Add(this.median_btn);
            this.basic_page.Controls.Add(this.prebox);
            this.basic_page.Controls.Add(this.mean_btn);
            this.basic_page.Controls.Add(this.dilate_btn);
            this.basic_page.Controls.Add(this.erode_btn);
            this.basic_page.Controls.Add(this.gauss_btn);
            this.basic_page.Controls.Add(this.distort_btn);
            this.basic_page.Controls.Add(this.invert_btn);
            this.basic_page.Controls.Add(this.colorkey_btn);
            this.basic_page.Controls.Add(this.swap_btn);
            this.basic_page.Controls.Add(this.bitplane_btn);
            this.basic_page.Controls.Add(this.topo_btn);
            this.basic_page.Controls.Add(this.efs_btn);
            this.basic_page.Controls.Add(this.shrpblr_btn);
            this.basic_page.Controls.Add(this.freerotate_btn);
            this.basic_page.Controls.Add(this.trackBar2);
            this.basic_page.Controls.Add(this.trackBar1);
            this.basic_page.Controls.Add(this.scale_btn);
            this.basic_page.Controls.Add(this.sat_btn);
            this.basic_page.Controls.Add(this.ld_btn);
            this.basic_page.Controls.Add(this.rotate_btn);
            this.basic_page.Controls.Add(this.flip_btn);
            this.basic_page.Controls.Add(this.label1);
            this.basic_page.Controls.Add(this.cont_btn);
            this.basic_page.Controls.Add(this.gam_btn);
            resources.ApplyResources(this.basic_page, "basic_page");
            this.basic_page.Name = "basic_page";
            // 
            // usm_btn
            // 
            resources.ApplyResources(this.usm_btn, "usm_btn");
            this.usm_btn.Name = "usm_btn";
            this.usm_btn.UseVisualStyleBackColor = true;
            this.usm_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // vig_up_dn
            // 
            this.vig_up_dn.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.vig_up_dn.DecimalPlaces = 1;
            resources.ApplyResources(this.vig_up_dn, "vig_up_dn");
            this.vig_up_dn.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.vig_up_dn.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.vig_up_dn.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            65536});
            this.vig_up_dn.Name = "vig_up_dn";
            this.vig_up_dn.Value = new decimal(new int[] {
            20,
            0,
            0,
            65536});
            // 
            // vig_btn
            // 
            resources.ApplyResources(this.vig_btn, "vig_btn");
            this.vig_btn.Name = "vig_btn";
            this.vig_btn.UseVisualStyleBackColor = true;
            this.vig_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // salt_pepper_btn
            // 
            resources.ApplyResources(this.salt_pepper_btn, "salt_pepper_btn");
            this.salt_pepper_btn.Name = "salt_pepper_btn";
            this.salt_pepper_btn.UseVisualStyleBackColor = true;
            this.salt_pepper_btn.Click += new System.EventHandler(this.erode__dilate_Click);
            // 
            // median_btn
            // 
            resources.ApplyResources(this.median_btn, "median_btn");
            this.median_btn.Name = "median_btn";
            this.median_btn.UseVisualStyleBackColor = true;
            this.median_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // prebox
            // 
            resources.ApplyResources(this.prebox, "prebox");
            this.prebox.Name = "prebox";
            // 
            // mean_btn
            // 
            resources.ApplyResources(this.mean_btn, "mean_btn");
            this.mean_btn.Name = "mean_btn";
            this.mean_btn.Click += new System.EventHandler(this.erode__dilate_Click);
            // 
            // dilate_btn
            // 
            this.dilate_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.dilate_btn, "dilate_btn");
            this.dilate_btn.Name = "dilate_btn";
            this.dilate_btn.UseVisualStyleBackColor = false;
            this.dilate_btn.Click += new System.EventHandler(this.erode__dilate_Click);
            // 
            // erode_btn
            // 
            resources.ApplyResources(this.erode_btn, "erode_btn");
            this.erode_btn.Name = "erode_btn";
            this.erode_btn.Click += new System.EventHandler(this.erode__dilate_Click);
            // 
            // gauss_btn
            // 
            resources.ApplyResources(this.gauss_btn, "gauss_btn");
            this.gauss_btn.Name = "gauss_btn";
            this.gauss_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // distort_btn
            // 
            resources.ApplyResources(this.distort_btn, "distort_btn");
            this.distort_btn.Name = "distort_btn";
            this.distort_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // invert_btn
            // 
            resources.ApplyResources(this.invert_btn, "invert_btn");
            this.invert_btn.Name = "invert_btn";
            this.invert_btn.Click += new System.EventHandler(this.bitplane_btn_Click);
            // 
            // colorkey_btn
            // 
            resources.ApplyResources(this.colorkey_btn, "colorkey_btn");
            this.colorkey_btn.Name = "colorkey_btn";
            this.colorkey_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // swap_btn
            // 
            resources.ApplyResources(this.swap_btn, "swap_btn");
            this.swap_btn.Name = "swap_btn";
            this.swap_btn.Click += new System.EventHandler(this.swap_btn_Click);
            // 
            // bitplane_btn
            // 
            resources.ApplyResources(this.bitplane_btn, "bitplane_btn");
            this.bitplane_btn.Name = "bitplane_btn";
            this.bitplane_btn.Click += new System.EventHandler(this.bitplane_btn_Click);
            // 
            // topo_btn
            // 
            resources.ApplyResources(this.topo_btn, "topo_btn");
            this.topo_btn.Name = "topo_btn";
            this.topo_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // efs_btn
            // 
            resources.ApplyResources(this.efs_btn, "efs_btn");
            this.efs_btn.Name = "efs_btn";
            this.efs_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // shrpblr_btn
            // 
            this.shrpblr_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.shrpblr_btn, "shrpblr_btn");
            this.shrpblr_btn.Name = "shrpblr_btn";
            this.shrpblr_btn.UseVisualStyleBackColor = false;
            this.shrpblr_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // freerotate_btn
            // 
            this.freerotate_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.freerotate_btn, "freerotate_btn");
            this.freerotate_btn.Name = "freerotate_btn";
            this.freerotate_btn.UseVisualStyleBackColor = false;
            this.freerotate_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // trackBar2
            // 
            resources.ApplyResources(this.trackBar2, "trackBar2");
            this.trackBar2.LargeChange = 1;
            this.trackBar2.Maximum = 255;
            this.trackBar2.Name = "trackBar2";
            this.trackBar2.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar2.Value = 255;
            this.trackBar2.Scroll += new System.EventHandler(this.trackBar2_Scroll);
            this.trackBar2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseUp);
            // 
            // trackBar1
            // 
            resources.ApplyResources(this.trackBar1, "trackBar1");
            this.trackBar1.LargeChange = 1;
            this.trackBar1.Maximum = 199;
            this.trackBar1.Minimum = 1;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.TickFrequency = 20;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBar1.Value = 100;
            this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            this.trackBar1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseUp);
            // 
            // scale_btn
            // 
            this.scale_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.scale_btn, "scale_btn");
            this.scale_btn.Name = "scale_btn";
            this.scale_btn.UseVisualStyleBackColor = false;
            this.scale_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // sat_btn
            // 
            this.sat_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.sat_btn, "sat_btn");
            this.sat_btn.Name = "sat_btn";
            this.sat_btn.UseVisualStyleBackColor = false;
            this.sat_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // ld_btn
            // 
            this.ld_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.ld_btn, "ld_btn");
            this.ld_btn.Name = "ld_btn";
            this.ld_btn.UseVisualStyleBackColor = false;
            this.ld_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // rotate_btn
            // 
            this.rotate_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.rotate_btn, "rotate_btn");
            this.rotate_btn.Name = "rotate_btn";
            this.rotate_btn.UseVisualStyleBackColor = false;
            this.rotate_btn.Click += new System.EventHandler(this.rotate_btn_Click);
            // 
            // flip_btn
            // 
            this.flip_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.flip_btn, "flip_btn");
            this.flip_btn.Name = "flip_btn";
            this.flip_btn.UseVisualStyleBackColor = false;
            this.flip_btn.Click += new System.EventHandler(this.flip_btn_Click);
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cont_btn
            // 
            this.cont_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.cont_btn, "cont_btn");
            this.cont_btn.Name = "cont_btn";
            this.cont_btn.UseVisualStyleBackColor = false;
            this.cont_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // gam_btn
            // 
            this.gam_btn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.gam_btn, "gam_btn");
            this.gam_btn.Name = "gam_btn";
            this.gam_btn.UseVisualStyleBackColor = false;
            this.gam_btn.Click += new System.EventHandler(this.set_action_Click);
            // 
            // hsv_page
            // 
            this.hsv_page.BackColor = System.Drawing.SystemColors.Control;
            this.hsv_page.Controls.Add(this.value_val_label);
            this.hsv_page.Controls.Add(this.sat_val_label);
            this.hsv_page.Controls.Add(this.hue_val_label);
            this.hsv_page.Controls.Add(this.panel2);
            this.hsv_page.Controls.Add(this.panel1);
            this.hsv_page.Controls.Add(this.valueLabel);
            this.hsv_page.Controls.Add(this.satLabel);
            this.hsv_page.Controls.Add(this.hueLabel);
            this.hsv_page.Controls.Add(this.hueBar);
            this.hsv_page.Controls.Add(this.satBar);
            this.hsv_page.Controls.Add(this.valueBar);
            resources.ApplyResources(this.hsv_page, "hsv_page");
            this.hsv_page.Name = "hsv_page";
            // 
            // value_val_label
            // 
            this.value_val_label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.value_val_label, "value_val_label");
            this.value_val_label.Name = "value_val_label";
            // 
            // sat_val_label
            // 
            this.sat_val_label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.sat_val_label, "sat_val_label");
            this.sat_val_label.Name = "sat_val_label";
            // 
            // hue_val_label
            // 
            this.hue_val_label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.hue_val_label, "hue_val_label");
            this.hue_val_label.Name = "hue_val_label";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // valueLabel
            // 
            this.valueLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.valueLabel, "valueLabel");
            this.valueLabel.Name = "valueLabel";
            // 
            // satLabel
            // 
            this.satLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.satLabel, "satLabel");
            this.satLabel.Name = "satLabel";
            // 
            // hueLabel
            // 
            this.hueLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.hueLabel, "hueLabel");
            this.hueLabel.Name = "hueLabel";
            // 
            // hueBar
            // 
            resources.ApplyResources(this.hueBar, "hueBar");
            this.hueBar.BackColor = System.Drawing.SystemColors.Control;
            this.hueBar.Maximum = 359;
            this.hueBar.Name = "hueBar";
            this.hueBar.TickFrequency = 18;
            this.hueBar.Value = 180;
            this.hueBar.Scroll += new System.EventHandler(this.hsvBar_Scroll);
            this.hueBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.hsvBar_MouseUp);
            // 
            // satBar
            // 
            resources.ApplyResources(this.satBar, "satBar");
            this.satBar.Maximum = 100;
            this.satBar.Name = "satBar";
            this.satBar.TickFrequency = 5;
            this.satBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.satBar.Value = 100;
            this.satBar.Scroll += new System.EventHandler(this.hsvBar_Scroll);
            this.satBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.hsvBar_MouseUp);
            // 
            // valueBar
            // 
            resources.ApplyResources(this.valueBar, "valueBar");
            this.valueBar.Maximum = 200;
            this.valueBar.Name = "valueBar";
            this.valueBar.TickFrequency = 10;
            this.valueBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.valueBar.Value = 100;
            this.valueBar.Scroll += new System.EventHandler(this.hsvBar_Scroll);
            this.valueBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.hsvBar_MouseUp);
            // 
            // curve_page
            // 
            this.curve_page.Controls.Add(this.curv_panel);
            this.curve_page.Cursor = System.Windows.Forms.Cursors.Cross;
            resources.ApplyResources(this.curve_page, "curve_page");
            this.curve_page.Name = "curve_page";
            // 
            // curv_panel
            // 
            this.curv_panel.BackColor = System.Drawing.Color.White;
            this.curv_panel.Controls.Add(this.xlabel);
            resources.ApplyResources(this.curv_panel, "curv_panel");
            this.curv_panel.Name = "curv_panel";
            this.curv_panel.Paint += new System.Windows.Forms.PaintEventHandler(this.curv_panel_Paint);
            this.curv_panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.curv_panel_MouseMove);
            this.curv_panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.curv_panel_MouseDown);
            this.curv_panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.curv_panel_MouseUp);
            // 
            // xlabel
            // 
            this.xlabel.BackColor = System.Drawing.Color.Transparent;
            this.xlabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.xlabel.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.xlabel, "xlabel");
            this.xlabel.Name = "xlabel";
            // 
            // text_page
            // 
            this.text_page.BackColor = System.Drawing.SystemColors.Control;
            this.text_page.Controls.Add(this.fontBtn);
            this.text_page.Controls.Add(this.textBox);
            this.text_page.Controls.Add(this.label2);
            resources.ApplyResources(this.text_page, "text_page");
            this.text_page.Name = "text_page";
            // 
            // fontBtn
            // 
            resources.ApplyResources(this.fontBtn, "fontBtn");
            this.fontBtn.Name = "fontBtn";
            this.fontBtn.Click += new System.EventHandler(this.fontBtn_Click);
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.TabStop = false;
            this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // bbox
            // 
            this.bbox.BackColor = System.Drawing.Color.Blue;
            this.bbox.Checked = true;
            this.bbox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.bbox, "bbox");
            this.bbox.Name = "bbox";
            this.bbox.UseVisualStyleBackColor = false;
            // 
            // gbox
            // 
            this.gbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.gbox.Checked = true;
            this.gbox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.gbox, "gbox");
            this.gbox.Name = "gbox";
            this.gbox.UseVisualStyleBackColor = false;
            // 
            // rbox
            // 
            this.rbox.BackColor = System.Drawing.Color.Red;
            this.rbox.Checked = true;
            this.rbox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.rbox, "rbox");
            this.rbox.Name = "rbox";
            this.rbox.UseVisualStyleBackColor = false;
            // 
            // is_ok_btn
            // 
            this.is_ok_btn.BackColor = System.Drawing.SystemColors.Control;
            this.is_ok_btn.DialogResult = System.Windows.Forms.DialogResult.Yes;
            resources.ApplyResources(this.is_ok_btn, "is_ok_btn");
            this.is_ok_btn.Name = "is_ok_btn";
            this.is_ok_btn.TabStop = false;
            this.is_ok_btn.UseVisualStyleBackColor = false;
            this.is_ok_btn.Click += new System.EventHandler(this.is_ok_btn_Click);
            // 
            // not_ok_btn
            // 
            this.not_ok_btn.BackColor = System.Drawing.SystemColors.Control;
            this.not_ok_btn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.not_ok_btn, "not_ok_btn");
            this.not_ok_btn.Name = "not_ok_btn";
            this.not_ok_btn.TabStop = false;
            this.not_ok_btn.UseVisualStyleBackColor = false;
            this.not_ok_btn.Click += new System.EventHandler(this.not_ok_btn_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Cross;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // fontDialog1
            // 
            this.fontDialog1.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.fontDialog1.ShowColor = true;
            // 
            // edit_help
            // 
            this.edit_help.BackColor = System.Drawing.Color.CornflowerBlue;
            resources.ApplyResources(this.edit_help, "edit_help");
            this.edit_help.Name = "edit_help";
            this.edit_help.UseVisualStyleBackColor = false;
            this.edit_help.Click += new System.EventHandler(this.edit_help_Click);
            // 
            // EditTools
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.edit_help);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.not_ok_btn);
            this.Controls.Add(this.is_ok_btn);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.rbox);
            this.Controls.Add(this.gbox);
            this.Controls.Add(this.bbox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditTools";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.EditTools_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EditTools_Closing);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.EditTools_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EditTools_KeyDown);
            this.tabControl1.ResumeLayout(false);
            this.basic_page.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vig_up_dn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.hsv_page.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.hueBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.satBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valueBar)).EndInit();
            this.curve_page.ResumeLayout(false);
            this.curv_panel.ResumeLayout(false);
            this.text_page.ResumeLayout(false);
            this.text_page.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gamma filter. It starts from a fresh clone of editmap and stops quietly on any format
		/// other than 24 bit RGB or 32 bit ARGB, since only those are passed on.
		/// </summary>
		private void gam_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			// i only records whether the format is supported. Its values 1 and 3 are not read
			// again.
			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			float [] parmlist = new float[4] ;
 
			// cont_gamma serves both gamma and contrast. Here the first two slots are fixed at 0
			// and 255 and the slider goes in the third, while cont_btn_Click fixes the third at
			// 100 and passes the slider pair in the first two.
			parmlist[0] = 0f ;
			parmlist[1] = 255f ;
			parmlist[2] = (float) trackBar1.Value ;
			parmlist[3] = 0f ;

			LateBind.CallDLL_PARS ("Graf3.dll","cont_gamma",tempmap,therect, myreg,parmlist,rbox.Checked, gbox.Checked, bbox.Checked,ctrl_key) ;

			// Every Graf3 filter here ends the same way: tempmap's area is drawn onto itself at
			// the same place, the preview is marked for repaint, and the Graphics is disposed.
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Nothing has been sent to edit yet.
			if (tempmap is null)
			{
				return;
			}

			pictureBox1.SuspendLayout();

			// With prebox ticked, every repaint of the preview also makes the owner repaint. This
			// branch needs Owner to be set.
			if (prebox.Checked==true)
			{
				TalkBack.activeForm = 1 ;
				this.Owner.Invalidate() ;
			}

			{
				// Fits the box to the bitmap's shape. A taller or square bitmap gets height 250,
				// and any other gets width 260. For example, 400 by 200 gives 260 by 130.
				if (tempmap.Height >= tempmap.Width)
				{
					pictureBox1.Height = 250 ;
					pictureBox1.Width = (int) (250 * ( (float) tempmap.Width / (float) tempmap.Height)) ;
				} 
				else
				{
					pictureBox1.Width = 260 ;
					pictureBox1.Height = (int) (260 * ( (float) tempmap.Height / (float) tempmap.Width)) ;
				}
			}

			Graphics g = e.Graphics ;
			// Interpolation and the monitor gamma affect only this display, never tempmap's
			// pixels.
			g.InterpolationMode = (InterpolationMode) TalkBack.renderquality ;
			ImageAttributes ia = new ImageAttributes() ;
			ia.SetGamma(TalkBack.monitor_gamma, ColorAdjustType.Bitmap);

			// With Ctrl held, the whole bitmap fills the box and a focus frame around oldx, oldy
			// shows the part a Ctrl click will centre on.
			if (ctrl_key)
			{
				Rectangle dstrect1 = new Rectangle(0,0,pictureBox1.Width,pictureBox1.Height);

				g.DrawImage(tempmap,dstrect1,0,0,tempmap.Width,tempmap.Height,GraphicsUnit.Pixel,ia);

                // The frame is 2w wide, with w = boxWidth * boxWidth / (2 * select.Width).
                // Unzoomed, select equals the box and the frame covers the whole box. With box 260
                // and select 520, w = 260 * 260 / 1040 = 65, so the frame is 130, half the box.
                int w = (int)((float)pictureBox1.Width * ((float)pictureBox1.Width / (float)(select.Width * 2)));
                int h = (int)((float)pictureBox1.Height * ((float)pictureBox1.Height / (float)(select.Height * 2)));

                Rectangle srcrect1 = new Rectangle(oldx - w, oldy - h, w * 2, h * 2);

				ControlPaint.DrawFocusRectangle(g, srcrect1, Color.White, Color.Black) ;
			} 

			// Without Ctrl, tempmap is stretched into select, which may be offset from or larger
			// than the box, so only part of it shows.
			if (!ctrl_key)
			{
				g.DrawImage(tempmap,select,0,0,tempmap.Width,tempmap.Height,GraphicsUnit.Pixel,ia);
			}
			ia.Dispose() ;
			pictureBox1.ResumeLayout();
		}

		/// <summary>
		/// Takes a new image. Both bitmaps are separate clones of map, so the caller's bitmap is
		/// never drawn on here. Box size, view rectangle, zoom margins and centre are all reset.
		/// </summary>
		public void SendToEdit(Bitmap map, Rectangle zrect, Region areg)
		{
			therect = zrect ;
			myreg = areg ;

			Rectangle r = new Rectangle (0, 0, map.Width, map.Height);

			editmap = map.Clone(r, map.PixelFormat) ;

			Rectangle r2 = new Rectangle(0, 0, map.Width, map.Height);

			tempmap = map.Clone(r2, map.PixelFormat) ;
			zaw = 0 ;
            zah = 0;
            this.SuspendLayout() ;

			// Uses > where Paint uses >=, so a square bitmap is sized 260 by 260 here and becomes
			// 250 by 250 at the next paint.
			if (tempmap.Height>tempmap.Width)
			{
				pictureBox1.Height = 250 ;
				pictureBox1.Width = (int) (250 * ( (float) tempmap.Width / (float) tempmap.Height)) ;
			} 
			else
			{
				pictureBox1.Width = 260 ;
				pictureBox1.Height = (int) (260 * ( (float) tempmap.Height / (float) tempmap.Width)) ;
			}

			Rectangle selrect = new Rectangle(0,0,pictureBox1.Width, pictureBox1.Height);
			select = selrect ;

			// Reduces to half the bitmap size. For a 520 by 300 bitmap, centx is 260 and centy
			// 150.
			centx = ((float)tempmap.Width/(float)pictureBox1.Width)*(pictureBox1.Width/2.0) ;
			centy = ((float)tempmap.Height/(float)pictureBox1.Height)*(pictureBox1.Height/2.0) ;

			this.ResumeLayout() ;

			pictureBox1.Invalidate() ;
			edit_accept = false ;
		}

		/// <summary>
		/// Replaces the bitmaps, area and region like SendToEdit, but keeps the box size, select,
		/// centre and margins, so the current zoom and pan stay in place.
		/// </summary>
		public void SendUpdateToEdit(Bitmap map, Rectangle zrect, Region areg)
		{
			Rectangle r1 = new Rectangle (0, 0, map.Width, map.Height);
			editmap = map.Clone(r1, map.PixelFormat) ;

			Rectangle r2 = new Rectangle (0, 0, map.Width, map.Height);
			tempmap = map.Clone(r2, map.PixelFormat) ;

			therect = zrect ;
			myreg = areg ;
			edit_accept = false ;
		}

		/// <summary>
		/// Commits the preview by making editmap and tempmap the same Bitmap, so later filters
		/// start from the accepted result.
		/// </summary>
		public Bitmap GetFromEdit()
		{
			editmap = tempmap;
			return editmap;
		}

		/// <summary>
		/// Hands out the preview without committing it. The caller gets the same Bitmap object
		/// tempmap holds.
		/// </summary>
		public Bitmap GetTempFromEdit()
		{
			return tempmap;
		}

		/// <summary>
		/// Drops the preview by pointing tempmap back at editmap. Unlike OK, it asks only the
		/// preview to repaint, not the owner.
		/// </summary>
		private void not_ok_btn_Click(object sender, System.EventArgs e)
		{
			tempmap = editmap ;
			edit_accept = false;
			pictureBox1.Invalidate();
		}

		/// <summary>
		/// Marks the edit accepted and asks the owner to repaint. The owner is expected to read the
		/// result through GetFromEdit or GetTempFromEdit.
		/// </summary>
		private void is_ok_btn_Click(object sender, System.EventArgs e)
		{
			edit_accept = true;

			TalkBack.activeForm = 1 ;

			this.Owner.Invalidate() ;
		}

		private void flip_btn_Click(object sender, System.EventArgs e)
		{
			// Works on tempmap, so repeated clicks toggle instead of starting again from editmap.
			// With Ctrl, Rotate180FlipX is the same as a vertical flip. A fresh copy is turned:
			// libgdiplus fails on a bitmap that a filter has drawn onto itself.
			tempmap = (Bitmap) tempmap.Clone() ;
			if (ctrl_key == false)
			{
				tempmap.RotateFlip(RotateFlipType.RotateNoneFlipX) ;
			}

			if (ctrl_key==true)
			{
				tempmap.RotateFlip(RotateFlipType.Rotate180FlipX) ;
			}

			pictureBox1.Invalidate();
		}

		private void rotate_btn_Click(object sender, System.EventArgs e)
		{
			// When therect reaches outside editmap, its size becomes editmap's. Its X and Y are
			// kept.
			if (therect.Top < 0
				|| therect.Bottom > editmap.Height
				|| therect.Left < 0
				|| therect.Right > editmap.Width)
			{
				therect.Width = editmap.Width;
				therect.Height = editmap.Height;
			}

			// Cumulative, on a fresh copy as in flip_btn_Click. Rotate90FlipNone turns clockwise;
			// Ctrl turns the other way.
			tempmap = (Bitmap) tempmap.Clone() ;
			if (ctrl_key == false)
			{
				tempmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}

			if (ctrl_key==true)
			{
                tempmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}

            Rectangle r3 ;
            int tmp ;

			// After a quarter turn the whole turned bitmap becomes the work area.
			Rectangle r1 = new Rectangle(0,0,tempmap.Width, tempmap.Height);
			therect = r1 ;

            this.SuspendLayout();

			// The preview box turns with the image: 260 by 130 becomes 130 by 260. The margins are
			// swapped to match.
			tmp = pictureBox1.Width ;
			pictureBox1.Width = pictureBox1.Height ;
			pictureBox1.Height = tmp ;

			tmp = zaw ;
			zaw = zah ;
			zah = tmp ;

			// Rebuilds the view from the margins alone, so any pan offset is dropped.
			r3 = new Rectangle(0-zaw,0-zah,pictureBox1.Width + (zaw*2),pictureBox1.Height+ (zah*2));
			select = r3;

			this.ResumeLayout() ;
			pictureBox1.Invalidate();
		}

		/// <summary>
		/// Any key release clears both modifier flags, even while the other key is still down.
		/// </summary>
		private void EditTools_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ctrl_key = false ;
			shift_key = false ;
			pictureBox1.Invalidate() ;
		}

		/// <summary>
		/// Lighten/darken with trackBar1 as its value and the same supported-format check as gamma.
		/// </summary>
		private void ld_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			LateBind.CallDLL("Graf3.dll","lite_dark",tempmap, therect,myreg, trackBar1.Value, 0, rbox.Checked, gbox.Checked, bbox.Checked, ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Vignette, centred on the last plain click.
		/// </summary>
		private void vig_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g = null ;

			float [] parmlist = new float[4] ;
 
			// trackBar1 - 100, so the start value 100 gives 0 and the range is -99..99.
			parmlist[0] = ((float) trackBar1.Value - 100.0f) ;
			// The up-down box runs 0.2..5 in steps of 0.1 and starts at 2.0, so this value is
			// 20..500 and starts at 200.
			parmlist[1] = Convert.ToSingle(vig_up_dn.Value * 100) ;
			// The centre is passed as an offset from the bitmap's middle, using integer halves. In
			// a 520 wide bitmap, centx 200 gives -60.
			parmlist[2] = (float) centx - (tempmap.Width/2) ;
			parmlist[3] = (float) centy - (tempmap.Height/2) ;

            LateBind.CallDLL_PARS("Graf3.dll", "vignette", tempmap, therect,myreg,parmlist,rbox.Checked, gbox.Checked, bbox.Checked,ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Contrast. set_action_Click gives trackBar1 0..255 at 0 and trackBar2 0..255 at 255 for
		/// this filter, and nothing keeps the first below the second.
		/// </summary>
		private void cont_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			float [] parmlist = new float[4] ;
 
			parmlist[0] = (float) trackBar1.Value ;
			parmlist[1] = (float) trackBar2.Value ;
			parmlist[2] = 100f ;
			parmlist[3] = 0f ;

			LateBind.CallDLL_PARS ("Graf3.dll","cont_gamma",tempmap,therect, myreg,parmlist,rbox.Checked, gbox.Checked, bbox.Checked,ctrl_key) ;

			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Saturation with trackBar1 as its value.
		/// </summary>
		private void sat_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			LateBind.CallDLL("Graf3.dll","saturation",tempmap, therect,myreg, trackBar1.Value, 0, rbox.Checked, gbox.Checked, bbox.Checked, ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Ctrl with the left button only repaints, because the zoom happens on release. Shift
		/// starts a pan and resets the filter centre to the bitmap's middle. A plain click sets the
		/// filter centre.
		/// </summary>
		private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (ctrl_key && e.Button == MouseButtons.Left)
			{
				pictureBox1.Cursor = Cursors.Cross ;
				pictureBox1.Invalidate();
			} 
			else if(shift_key)
			{
				oldx = e.X;
				oldy = e.Y;
				centx = ((float)tempmap.Width/(float)pictureBox1.Width)*(pictureBox1.Width/2.0) ;
				centy = ((float)tempmap.Height/(float)pictureBox1.Height)*(pictureBox1.Height/2.0) ;
				pictureBox1.Cursor = Cursors.SizeAll ;
			} 
			else 
			{
				// Scales the click by bitmap size over box size, ignoring select. Under zoom or
				// pan, the click is read as if the whole bitmap filled the box. With a 520 wide
				// bitmap in a 260 box, x = 100 gives centx 200.
				centx = ((float)tempmap.Width/(float)pictureBox1.Width)*(e.X)  ;
				centy = ((float)tempmap.Height/(float)pictureBox1.Height)*(e.Y) ;
			}
		}

		private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Rectangle r ;

                int px = e.X;
                int py = e.Y;
			// Acts only while the left button is held.
			if (e.Button == MouseButtons.Left)
			{
				if (ctrl_key)
				{
					oldx = px;
					oldy = py;
					pictureBox1.Invalidate();
				}
				else if (shift_key)
				{
					// Pans by the movement since the last event. Going from (50,40) to (60,35)
					// moves select by (10,-5).
					r = select;
					r.Offset(px - oldx, py - oldy);	
					select = r;
					oldx = px ;
					oldy = py ;
					pictureBox1.Invalidate();
				}
			}
		}


		private void pictureBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (ctrl_key) 
			{
				//zoom in on point

				Rectangle r1;
				int newWidth ;
                int newHeight ;

				// Converts the release point into select's scale, then places select so that this
				// point lands at the box centre. The size becomes the box plus twice the margins.
				// With box and select 260 by 130, a release at (200,30) gives select at (-70,35).
				newWidth = (int)((float)e.X * ((float)select.Width / (float)pictureBox1.Width));
				newHeight = (int)((float)e.Y * ((float)select.Height / (float)pictureBox1.Height));

   				r1 = new Rectangle(-newWidth + (pictureBox1.Width >> 1), - newHeight + (pictureBox1.Height >> 1), pictureBox1.Width + (zaw*2), pictureBox1.Height + (zah*2));
    			select = r1 ;
			}
			pictureBox1.Cursor = Cursors.Cross ;
		}

		/// <summary>
		/// A left press starts a new stroke and discards the old points. A right press removes the
		/// curve and copies editmap back over tempmap inside therect, undoing it in the preview.
		/// </summary>
		private void curv_panel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Graphics g = null ;
			Rectangle r1, r2 ;

			if (e.Button == MouseButtons.Left) 
			{
				point_ary = new Point[1000] ;

				Point t1 = new Point (e.X, e.Y) ;
				point_ary[0] = t1 ;
				num_points = 0 ;
			} 


			if (e.Button == MouseButtons.Right)
			{
				num_points = 0 ;
				if (curv_ary != null)
				{
					curv_ary = null ;
				}
				curv_panel.Invalidate();
				
				g = Graphics.FromImage(tempmap);
				r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
				r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
				g.DrawImage(editmap,r2,r1,GraphicsUnit.Pixel);
				g.Dispose () ;
				pictureBox1.Invalidate();
			}
		}

		private void curv_panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			int i1 ;

			Graphics g = null ;

			g = e.Graphics ;
			// The silver diagonal is the identity curve, from level 0 at the bottom left to 255 at
			// the top right.
			g.DrawLine (Pens.Silver, 0,190,255,0) ;

			if (num_points>5)
			{
				// Draws only the segment ending at every fifth point and stops five points short,
				// so the stroke shows as a dashed trace. With num_points 12, segments 0-1 and 5-6
				// are drawn.
				for (i1=1; i1<num_points-5; i1=i1+5)
				{
					g.DrawLine(Pens.Blue, point_ary[i1], point_ary[i1-1]) ;
				}
			}

			// Red curve of the applied mapping. curv_ary[i] + i is the output level, and dividing
			// by 1.342107 turns 0..255 back into 190..0 on the panel. Since a right press sets
			// num_points to 0, the curve is hidden after a reset.
			if ((num_points>0) && (curv_ary != null))
			{
				for (i1=0; i1<255; i1=i1+1)
				{
					g.DrawLine(Pens.Red, i1,(int)(190-((curv_ary[i1]+i1)/1.342107)),i1+1,(int)(190-((curv_ary[i1+1]+i1)/1.342107))) ;
				}
			}
		}

		/// <summary>
		/// Both sliders' MouseUp events land here, and set_action_Click calls it with e null. The
		/// dispatched handlers do not read e. It reruns whichever filter action names, so releasing
		/// a slider redoes that filter from editmap with the new value.
		/// </summary>
		private void trackBar1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			if (therect.Top < 0
				|| therect.Bottom > editmap.Height
				|| therect.Left < 0
				|| therect.Right > editmap.Width)
			{
				therect.Width = editmap.Width;
				therect.Height = editmap.Height;
			}

			// Erode, dilate, mean, salt-and-pepper, bitplane, invert, swap, flip and rotate have
			// no number here, so slider releases never rerun them.
			switch (action)
			{
				case 1:
				{
					gam_btn_Click(sender,e) ;
					break;
				}
				case 2:
				{
					ld_btn_Click(sender,e) ;
					break;
				}

				case 3:
				{
					sat_btn_Click(sender,e) ;
					break;
				}
				case 4:
				{
					cont_btn_Click(sender,e) ;
					break;
				}

				case 5:
				{
					scale_btn_Click(sender,e) ;
					break;
				}
				case 6:
				{
					freerotate_btn_Click(sender,e) ;
					break;
				}

				case 7:
				{
					shrpblr_btn_Click(sender,e) ;
					break;
				}
				case 8:
				{
					efs_btn_Click(sender,e) ;
					break;
				}

				case 9:
				{
					topo_btn_Click(sender,e) ;
					break;
				}
				case 10:
				{
					colorkey_btn_Click(sender,e) ;
					break;
				}
				case 11:
				{
					distort_btn_Click(sender,e) ;
					break;
				}
				case 12:
				{
					gauss_btn_Click(sender,e) ;
					break;
				}
				case 13:
				{
					median_btn_Click(sender,e) ;
					break;
				}
				case 14:
				{
					vig_btn_Click(sender,e) ;
					break;
				}
				case 15:
				{
					usm_btn_Click(sender,e) ;
					break;
				}
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Mirrors trackBar1_Scroll for the second slider. For scale without Ctrl, trackBar1
		/// follows and the label shows the new size: a 400 by 300 bitmap at 150 shows 600 x 450.
		/// For colour key, the low key is pushed down so it never exceeds the high one.
		/// </summary>
		private void trackBar2_Scroll(object sender, System.EventArgs e)
		{
			trkbar2_val = trackBar2.Value ;

			int neww, newh ;
			float real_w, real_h ;

			label1.Text = trackBar2.Value.ToString() ;

			if (action == 5)
			{
				if (!ctrl_key)
				{
					trackBar1.Value = trackBar2.Value ;
				}
				real_w = ((float)trackBar1.Value/100) ;
				real_h = ((float)trackBar2.Value/100) ;
				neww = (int)(editmap.Width * real_w) ;
				newh = (int)(editmap.Height * real_h) ;
 
				label1.Text = neww.ToString() + " x " + newh.ToString();
			}

			if ((action == 10) && (trackBar2.Value < trackBar1.Value))
			{
				trackBar1.Value = trackBar2.Value ;
			}
		}

		private void scale_btn_Click(object sender, System.EventArgs e)
		{
			Graphics g = null ;

			// Without Ctrl, height follows width and the aspect is kept. With Ctrl, the two
			// percentages are independent.
			if (ctrl_key == false)
			{
				this.trackBar2.Value = this.trackBar1.Value ;
			}

			Rectangle r1, r2, r3 ;

			float real_w, real_h ;
			real_w = ((float)trackBar1.Value/100) ;
			real_h = ((float)trackBar2.Value/100) ;

			// Size is editmap's times the percentage, truncated: 400 by 300 at 50 gives 200 by
			// 150. A side that truncates to 0 makes the Bitmap constructor throw.
			tempmap = new Bitmap((int)(editmap.Width * real_w),(int) (editmap.Height * real_h),editmap.PixelFormat);

			if (tempmap is null) 
			{
				return ;
			}

			g = Graphics.FromImage(tempmap);
			// Bicubic resampling of the whole of editmap into the new size.
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			r3 = new Rectangle(0, 0, editmap.Width, editmap.Height);
			r2 = new Rectangle(0, 0, tempmap.Width, tempmap.Height);

			g.DrawImage(editmap,r2,r3,GraphicsUnit.Pixel);

			if (tempmap.Height >= tempmap.Width)
			{
				pictureBox1.Height = 250 ;
				pictureBox1.Width = (int) (250 * ( (float) tempmap.Width / (float) tempmap.Height)) ;
			} 
			else
			{
				pictureBox1.Width = 260 ;
				pictureBox1.Height = (int) (260 * ( (float) tempmap.Height / (float) tempmap.Width)) ;
			}

			//re-set viewing rect to entire image
			r1 = new Rectangle(0,0,pictureBox1.Width, pictureBox1.Height);
			// The view shows the whole scaled image again, and any zoom or pan is dropped.
			select = r1 ;
			pictureBox1.Invalidate();

			g.Dispose ();
		}

		private void freerotate_btn_Click(object sender, System.EventArgs e)
		{
			Graphics g = null ;

			Matrix m1 = null ;

			double realang ;
			double xcos_val,ysin_val ;

			// Maps slider 0..358 (the range set_action_Click gives it) to -179..179 degrees.
			realang = ((double)trackBar1.Value - 179) ;

			// Ctrl gives fine steps of a tenth, -17.9..17.9 degrees, except when called for topo.
			if (ctrl_key && (action!=9))
			realang = realang/10;

			xcos_val = Math.Cos(realang * (Math.PI/180)) ;
			ysin_val = Math.Sin(realang * (Math.PI/180)) ;

			//new bitmap with margins equal to image

			tempmap = new Bitmap((int) (Math.Abs(editmap.Width * xcos_val) + (int) Math.Abs(editmap.Height * ysin_val)), (int) (Math.Abs(editmap.Width * ysin_val) + (int) Math.Abs(editmap.Height * xcos_val)),editmap.PixelFormat);

			// Offsets that centre editmap in the larger bitmap: (211 - 200) >> 1 = 5 and (211 -
			// 100) >> 1 = 55 in that example.
			float xoffset = ((tempmap.Width - editmap.Width) >> 1) ;
			float yoffset = (tempmap.Height - editmap.Height) >> 1 ;

			if (tempmap is null)
				{return;}

			g = Graphics.FromImage(tempmap);

			System.Drawing.SolidBrush b2 = new SolidBrush(TalkBack.color);
			// Corners left uncovered by the turned image take TalkBack.color.
			g.FillRectangle(b2,0,0,tempmap.Width,tempmap.Height);
			// TranslateTransform prepends to the RotateAt matrix, so the image is first shifted to
			// the middle and then turned about the new bitmap's centre. In GDI+'s y-down space,
			// positive angles turn clockwise on screen.
			m1 = new Matrix() ;
			PointF p1 = new PointF(tempmap.Width>>1,tempmap.Height>>1);
			m1.RotateAt((float) realang,p1);
			g.Transform = m1;
			g.TranslateTransform(xoffset,yoffset);

			Rectangle r1 = new Rectangle(0, 0, editmap.Width, editmap.Height);
			Rectangle r2 = new Rectangle(0, 0, editmap.Width, editmap.Height);

			g.DrawImage(editmap,r2,r1,GraphicsUnit.Pixel);

			if (tempmap.Height >= tempmap.Width)
			{
				pictureBox1.Height = 250 ;
				pictureBox1.Width = (int) (250 * ( (float) tempmap.Width / (float) tempmap.Height)) ;
			} 
			else
			{
				pictureBox1.Width = 260 ;
				pictureBox1.Height = (int) (260 * ( (float) tempmap.Height / (float) tempmap.Width)) ;
			}

			Rectangle selrect = new Rectangle(0-zaw,0-zah,pictureBox1.Width + (zaw*2),pictureBox1.Height+ (zah*2));
     		select = selrect ;

			Rectangle r3 = new Rectangle(0, 0, tempmap.Width, tempmap.Height);
			// Later filters work on the whole turned bitmap. Unlike rotate_btn_Click, each run
			// starts from editmap, so angles do not add up.
			therect = r3 ;

			pictureBox1.Invalidate();
			g.Dispose();
		}

		/// <summary>
		/// Sharpen/blur with trackBar1 as its value.
		/// </summary>
		private void shrpblr_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			LateBind.CallDLL("Graf3.dll","sharp_blur",tempmap, therect,myreg, trackBar1.Value, 0, rbox.Checked, gbox.Checked, bbox.Checked, ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Unsharp mask with trackBar1 as its value.
		/// </summary>
		private void usm_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;

			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

            LateBind.CallDLL("Graf3.dll", "unsharp_mask", tempmap, therect, myreg, trackBar1.Value, 0, rbox.Checked, gbox.Checked, bbox.Checked, ctrl_key);
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// The efs routine with trackBar1 as its value.
		/// </summary>
		private void efs_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;

			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			LateBind.CallDLL("Graf3.dll","efs",tempmap, therect,myreg, trackBar1.Value, 0, rbox.Checked, gbox.Checked, bbox.Checked, ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Topographic effect on a turned copy. freerotate_btn_Click first builds tempmap from
		/// editmap at the slider's angle, and topomap then runs over the whole turned bitmap with
		/// both slider values.
		/// </summary>
		private void topo_btn_Click(object sender, System.EventArgs e)
		{ 
			int i;
			freerotate_btn_Click(sender,e) ;
			therect.Width = tempmap.Width ;
			therect.Height = tempmap.Height ;

			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			LateBind.CallDLL("Graf3.dll","topomap",tempmap, therect,myreg, trackBar1.Value, trackBar2.Value, rbox.Checked, gbox.Checked, bbox.Checked, ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Shared by bitplane and invert. A new ColorMatrix is the identity, and drawing tempmap
		/// onto itself through it changes only what the matrix changes.
		/// </summary>
		private void bitplane_btn_Click(object sender, System.EventArgs e)
		{
			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			if (therect.Top < 0
				|| therect.Bottom > editmap.Height
				|| therect.Left < 0
				|| therect.Right > editmap.Width)
			{
				therect.Width = editmap.Width;
				therect.Height = editmap.Height;
			}

			Graphics g ;
			
			g = Graphics.FromImage(tempmap);
			if (myreg != null)
			{
				// The redraw is clipped to myreg, so pixels outside the region keep editmap's
				// values.
				g.SetClip(myreg, CombineMode.Replace);
			}

			ColorMatrix mat = new ColorMatrix();

			if (sender == bitplane_btn)
			{
				// For bitplane, each unticked channel gets 0 on the diagonal and drops to black.
				// With only red ticked, green and blue become 0.
				if (rbox.CheckState == CheckState.Unchecked)
				{
					mat.Matrix00 = 0;
				}
				if (gbox.CheckState == CheckState.Unchecked)
				{
					mat.Matrix11 = 0;
				}
				if (bbox.CheckState == CheckState.Unchecked)
				{
					mat.Matrix22 = 0;
				}
			}

			if (sender == invert_btn)
			{
 				// For invert, the matrix stays the identity and the change comes from the Graf3
 				// contrast call with 255 and 0. Ctrl is not passed on.
 				mat.Matrix00 = 1;
				mat.Matrix11 = 1;
				mat.Matrix22 = 1;
				LateBind.CallDLL ("Graf3.dll","contrast",tempmap,therect,myreg,255,0,rbox.Checked,gbox.Checked,bbox.Checked, false) ;
			}

			mat.Matrix33 = 1;

			ImageAttributes attr = new ImageAttributes() ;
			attr.SetColorMatrix(mat,ColorMatrixFlag.Default,ColorAdjustType.Bitmap);

			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);

			g.DrawImage(tempmap,r1,therect.X,therect.Y,therect.Width,therect.Height,GraphicsUnit.Pixel,attr);
			pictureBox1.Invalidate();
			g.Dispose () ;
		}

		/// <summary>
		/// Graf3 swap on the ticked channels, with no slider values.
		/// </summary>
		private void swap_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			if (therect.Top < 0
				|| therect.Bottom > editmap.Height
				|| therect.Left < 0
				|| therect.Right > editmap.Width)
			{
				therect.Width = editmap.Width;
				therect.Height = editmap.Height;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			LateBind.CallDLL("Graf3.dll","swap",tempmap,therect,myreg,0,0,rbox.Checked,gbox.Checked,bbox.Checked,ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Shared by dilate, erode, mean and salt-and-pepper, which run once per click from a fresh
		/// editmap clone, so repeated clicks do not stack. The last argument carries the dilate
		/// flag only for dilate_erode, and false otherwise.
		/// </summary>
		private void erode__dilate_Click(object sender, System.EventArgs e)
		{
			int i;

			bool dilate = false ;

			Cursor.Current = Cursors.WaitCursor;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			if (therect.Top < 0
				|| therect.Bottom > editmap.Height
				|| therect.Left < 0
				|| therect.Right > editmap.Width)
			{
				therect.Width = editmap.Width;
				therect.Height = editmap.Height;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			if ((sender == dilate_btn)||(sender == erode_btn))
			{
				if (sender == dilate_btn)
				{
					dilate = true ;
				} 

				if (sender == erode_btn)
				{
					dilate = false ;
				}
				LateBind.CallDLL("Graf3.dll","dilate_erode",tempmap, therect,myreg, 0, 0, rbox.Checked, gbox.Checked, bbox.Checked, dilate) ;
			}

			if (sender == mean_btn)
			{
			LateBind.CallDLL("Graf3.dll","mean",tempmap, therect,myreg, 0, 0, rbox.Checked, gbox.Checked, bbox.Checked, false) ;
			}

			if (sender == salt_pepper_btn)
			{
			LateBind.CallDLL("Graf3.dll","salt_pepper",tempmap, therect,myreg, 0, 0, rbox.Checked, gbox.Checked, bbox.Checked, false) ;
			}

			Graphics g ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();

			Cursor.Current = Cursors.Default;
		}

		private void colorkey_btn_Click(object sender, System.EventArgs e)
		{
			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			if (therect.Top < 0
				|| therect.Bottom > editmap.Height
				|| therect.Left < 0
				|| therect.Right > editmap.Width)
			{
				therect.Width = editmap.Width;
				therect.Height = editmap.Height;
			}

			Graphics g ;

			g = Graphics.FromImage(tempmap);
			if (myreg != null)
			{
				g.SetClip(myreg,CombineMode.Replace);
			}			

			ImageAttributes ia = new ImageAttributes() ;
			int high, low;

			low = trackBar1.Value ;
			high = trackBar2.Value ;
			Color low_key, high_key ;

			high_key = Color.FromArgb(high,high,high) ;
			low_key = Color.FromArgb(low,low,low);
			// Pixels whose red, green and blue all fall between the two grey keys draw as
			// transparent. The bitmap is drawn onto itself with default SourceOver compositing, so
			// those pixels stay as they were and only pixels outside the range are tinted. The key
			// is made per pixel, since libgdiplus' SetColorKey draws keyed pixels white.
			Bitmap keyed = ColorKey(tempmap, low_key, high_key) ;

			ColorMatrix mat = new ColorMatrix();

			// Ticked channels are scaled by TalkBack.color's component over 255, and unticked ones
			// stay at 1. With colour (255,128,0) and all ticked, red is kept, green halved and
			// blue zeroed outside the key range.
			if (rbox.CheckState!=CheckState.Unchecked)
			{
				mat.Matrix00 = TalkBack.color.R / 255f;
			}
			else
			{
				mat.Matrix00 = 1f ;
			}

			if (gbox.CheckState!=CheckState.Unchecked)
			{
				mat.Matrix11 = TalkBack.color.G / 255f;
			} 
			else
			{
				mat.Matrix11 = 1f ;
			}
			if (bbox.CheckState!=CheckState.Unchecked)
			{
				mat.Matrix22 = TalkBack.color.B / 255f;
			}
			else
			{
				mat.Matrix22 = 1f ;
			} 

			// Alpha is scaled by (100 - drop_transparency) / 100. At 25, tinted pixels are drawn
			// at 0.75 opacity over the originals.
			mat.Matrix33 = (float) (100 - TalkBack.drop_transparency)/100;
			mat.Matrix40 = 0 ;
			mat.Matrix41 = 0 ;
			mat.Matrix42 = 0 ;
			mat.Matrix44 = 1 ;

			ia.SetColorMatrix(mat,ColorMatrixFlag.Default,ColorAdjustType.Bitmap);

			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);

			// Draws the keyed copy through the matrix onto tempmap, clipped to myreg and placed at
			// therect.
			g.DrawImage(keyed,r1,therect.X,therect.Y,therect.Width,therect.Height,GraphicsUnit.Pixel,ia);
			pictureBox1.Invalidate();
			g.Dispose () ;
			keyed.Dispose () ;

		}

		/// <summary>
		/// A 32 bit copy of map in which the pixels whose red, green and blue all lie between low
		/// and high are transparent.
		/// </summary>
		public static Bitmap ColorKey(Bitmap map, Color low, Color high)
		{
			// Both bounds are inclusive for every channel. With grey keys 50 and 200, (100,150,60)
			// is keyed and (100,150,30) is not. If low is above high, nothing matches.
			Rectangle r = new Rectangle(0, 0, map.Width, map.Height) ;
			// Drawn rather than cloned: libgdiplus' 32 bit clone of a 24 bit bitmap keeps no alpha.
			Bitmap keyed = new Bitmap(map.Width, map.Height, PixelFormat.Format32bppArgb) ;
			Graphics g = Graphics.FromImage(keyed) ;
			g.DrawImage(map, r, r, GraphicsUnit.Pixel) ;
			g.Dispose () ;
			BitmapData bd = keyed.LockBits(r, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb) ;
			// 32 bit rows are width * 4 bytes, so the rows are contiguous and one int per pixel
			// covers the whole bitmap in a single copy.
			int [] px = new int[map.Width * map.Height] ;
			System.Runtime.InteropServices.Marshal.Copy(bd.Scan0, px, 0, px.Length) ;
			for (int i = 0; i < px.Length; i++)
			{
				// FromArgb(int) reads each int as 0xAARRGGBB, which is how Format32bppArgb pixels
				// lie in memory on little-endian machines.
				Color c = Color.FromArgb(px[i]) ;
				if ((c.R >= low.R) && (c.R <= high.R) && (c.G >= low.G) && (c.G <= high.G) && (c.B >= low.B) && (c.B <= high.B))
				{
					// 0 is fully transparent black.
					px[i] = 0 ;
				}
			}
			System.Runtime.InteropServices.Marshal.Copy(px, 0, bd.Scan0, px.Length) ;
			keyed.UnlockBits(bd) ;
			return keyed ;
		}

		private void distort_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			// Distort takes trackBar1 and the click centre in absolute bitmap pixels, whereas
			// vignette takes an offset from the middle.
			LateBind.CallDLL3 ("Graf3.dll","distort",tempmap,therect,myreg,trackBar1.Value,(float)centx,(float)centy, rbox.Checked,gbox.Checked,bbox.Checked,ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		private void gauss_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			// Gaussian smoothing with both slider values. The last flag is fixed at false, so Ctrl
			// does not reach it.
			LateBind.CallDLL("Graf3.dll","gauss_smooth",tempmap,therect,myreg,trackBar1.Value, trackBar2.Value,rbox.Checked,gbox.Checked,bbox.Checked, false) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		private void median_btn_Click(object sender, System.EventArgs e)
		{
			int i;

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			if (tempmap is null)
			{
				return;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			// Median filter with trackBar1 as its value.
			LateBind.CallDLL("Graf3.dll","median",tempmap,therect,myreg,trackBar1.Value,0,rbox.Checked,gbox.Checked,bbox.Checked,ctrl_key) ;
			
			g = Graphics.FromImage(tempmap);
			Rectangle r1 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r2,r1,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
		}

		/// <summary>
		/// Shows the colour the HSV settings give on a mid-grey swatch in panel2, without touching
		/// the bitmap.
		/// </summary>
		private void hsvBar_Scroll(object sender, System.EventArgs e)
		{
			float hue, sat, value ;
			int hi ;
			float v,m,n,f ;
			int r, g, b ;
			int ri, gi, bi ;

			if (sender==hueBar)
			{
				// hue is 360 degrees
				hue_val_label.Text = hueBar.Value.ToString() ;
			}

			if (sender==satBar)
			{
				sat_val_label.Text = satBar.Value.ToString() ;
			}

			if (sender==valueBar)
			{
				value_val_label.Text = valueBar.Value.ToString() ;
			}

			hue = hueBar.Value ;
			sat = (float) satBar.Value/100 ;
			value = (float) valueBar.Value/100 ;

			// Splits hue into a 60 degree sector hi, 0..5 since hueBar stops at 359, and a
			// fraction f. m, n and v are the usual V(1-S), V(1-Sf) and V(1-S(1-f)) terms.
			hi = (int) Math.Floor(hue/60) ;
			f = (float) (((hue/60) - hi)) ;

			m = (float) (value * (1 - sat)) ;
			n = (float) (value * (1 - (sat * f))) ;
			v = (float) (value * (1 - (sat * (1 - f)))) ;

			// Each ticked channel starts at 127 and is scaled by its sector's term, while unticked
			// channels stay 0. At hue 180, saturation 100 and value 100, hi is 3 and f is 0,
			// giving (0,127,127). Value runs to 2.0, so results reach 254 before the clamp.
			r = 127 ;
			g = 0 ;
			b = 0 ;
			ri = 0 ;
			gi = 0 ;
			bi = 0 ;

			if (rbox.Checked)
			{
				r = 127 ;

				if (hi==0)
				{
					r = (int) (r * value) ;
				}
				if (hi==1)
				{
					r = (int) (r * n) ;
				}
				if (hi==2)
				{
					r = (int) (r * m) ;
				}
				if (hi==3)
				{
					r = (int) (r * m) ;
				}
				if (hi==4)
				{
					r = (int) (r * v) ;
				}
				if (hi==5)
				{
					r = (int) (r * value) ;
				}
				ri = (int) Math.Max(Math.Min(255,r),0) ;
			}

			if (gbox.Checked)
			{
				g = 127;
				if (hi==0)
				{
					g = (int) (g * v) ;
				}
				if (hi==1)
				{
					g = (int) (g * value);
				}
				if (hi==2)
				{
					g = (int) (g * value);
				}
				if (hi==3)
				{
					g = (int) (g * n) ;
				}
				if (hi==4)
				{
					g = (int) (g * m) ;
				}
				if (hi==5)
				{
					g = (int) (g * m) ;
				}
				gi = (int) Math.Max(Math.Min(255,g),0) ;
			}

			if (bbox.Checked)
			{
				b = 127 ;
				if (hi==0)
				{
					b = (int) (b * m) ;
				}
				if (hi==1)
				{
					b = (int) (b * m) ;
				}
				if (hi==2)
				{
					b = (int) (b * v) ;
				}
				if (hi==3)
				{
					b = (int) (b * value) ;
				}
				if (hi==4)
				{
					b = (int) (b * value) ;
				}
				if (hi==5)
				{
					b = (int) (b * n) ;
				}
				bi = (int) Math.Max(Math.Min(255,b),0) ;
			}

			panel2.BackColor = Color.FromArgb(ri,gi,bi) ;
		}

		/// <summary>
		/// Applies hue_sat_val to a fresh editmap clone when a bar is released. Hue is passed as
		/// 0..359, saturation as 0..1 and value as 0..2.
		/// </summary>
		private void hsvBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (sender==hueBar)
			{
				// hue is 360 degrees
				hue_val_label.Text = hueBar.Value.ToString() ;
			}

			if (sender==satBar)
			{
				sat_val_label.Text = satBar.Value.ToString() ;
			}

			if (sender==valueBar)
			{
				value_val_label.Text = valueBar.Value.ToString() ;
			}

			Cursor.Current = Cursors.WaitCursor;

			float hue, sat, value ;
			int i;

			hue = hueBar.Value ;
			sat = (float) satBar.Value/100 ;
			value = (float) valueBar.Value/100 ;

			Rectangle r1 = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r1, editmap.PixelFormat) ;

			if (tempmap is null)
			{
				return;
			}

			if (therect.Top < 0
				|| therect.Bottom > editmap.Height
				|| therect.Left < 0
				|| therect.Right > editmap.Width)
			{
				therect.Width = editmap.Width;
				therect.Height = editmap.Height;
			}

			PixelFormat pfx = tempmap.PixelFormat ;

			i = 0 ;

			// 24 bit color
			if (pfx == PixelFormat.Format24bppRgb)
			{
				i = 1 ;
			}

			// 32 bit color
			if (pfx == PixelFormat.Format32bppArgb)
			{
				i = 3 ;
			}

			if (i == 0)
			{
				return;
			}

			Graphics g ;

			LateBind.CallDLL3("Graf3.dll","hue_sat_val",tempmap,therect,myreg,hue,sat,value,rbox.Checked,gbox.Checked,bbox.Checked,ctrl_key) ;
			

			g = Graphics.FromImage(tempmap);
			Rectangle r2 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			Rectangle r3 = new Rectangle(therect.X,therect.Y,therect.Width,therect.Height);
			g.DrawImage(tempmap,r3,r2,GraphicsUnit.Pixel);
			pictureBox1.Invalidate();
			g.Dispose ();
			Cursor.Current = Cursors.Default;
		}  

		/// <summary>
		/// The chosen font and colour go to TalkBack for the owner and are shown in the text box.
		/// </summary>
		private void fontBtn_Click(object sender, System.EventArgs e)
		{
			// dialog to enter text in a font

			if (fontDialog1.ShowDialog() == DialogResult.OK)
			{
				TalkBack.edit_font = fontDialog1.Font ;
				this.textBox.Font = TalkBack.edit_font ;
				TalkBack.font_color = fontDialog1.Color ;
				this.textBox.ForeColor = TalkBack.font_color ;
          
				// to answer the question of the text box being white (and invisible if text is white)

				this.textBox.BackColor = Color.White ;

				// The box background turns black only when the colour equals Color.White.
				if (TalkBack.font_color == Color.White)
				{
					this.textBox.BackColor = Color.Black ;
				}
				this.textBox.Refresh() ;
			}
		}

		/// <summary>
		/// Text placing is on only while the text tab is selected. Closing the window also turns it
		/// off.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (tabControl1.SelectedTab == text_page)
			{
				TalkBack.setting_text = true ;
			}
			else 
			{
				TalkBack.setting_text = false ;
			}
		}

		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			// Each edit is kept in TalkBack, and EditTools_Load puts it back into the box next
			// time.
			TalkBack.edit_text = textBox.Text ;
		}

		/// <summary>
		/// The fifteen slider filters share this handler: it picks the filter that trackBar1_MouseUp
		/// reruns, puts the sliders in the range and start value that filter reads, and runs it
		/// once.
		/// </summary>
		private void set_action_Click(object sender, System.EventArgs e)
		{
			// The sender must be one of these fifteen buttons, because the label line below casts
			// it to Button.
			if (sender == gam_btn) action = 1 ;
			if (sender == ld_btn) action = 2 ;
			if (sender == sat_btn) action = 3 ;
			if (sender == cont_btn) action = 4 ;
			if (sender == scale_btn) action = 5 ;
			if (sender == freerotate_btn) action = 6 ;
			if (sender == shrpblr_btn) action = 7 ;
			if (sender == efs_btn) action = 8 ;
			if (sender == topo_btn) action = 9 ;
			if (sender == colorkey_btn) action = 10 ;
			if (sender == distort_btn) action = 11 ;
			if (sender == gauss_btn) action = 12 ;
			if (sender == median_btn) action = 13 ;
			if (sender == vig_btn) action = 14 ;
			if (sender == usm_btn) action = 15 ;

			// The designer's 1..199 at 100 (neutral for most filters) and 0..255 at 255.
			trackBar1.SetRange(1, 199) ;
			trackBar1.Value = 100 ;
			trackBar2.SetRange(0, 255) ;
			trackBar2.Value = 255 ;

			// Contrast maps trackBar1..trackBar2 onto 0..255, so 0 and 255 leave the image as it is.
			if (action == 4)
			{
				trackBar1.SetRange(0, 255) ;
				trackBar1.Value = 0 ;
			}

			// Scale copies one slider into the other and makes a bitmap of that percentage, so
			// both stay within 1..199.
			if (action == 5)
			{
				trackBar2.SetRange(1, 199) ;
				trackBar2.Value = 100 ;
			}

			// The angle is trackBar1 - 179, so 0..358 turns -179..179 degrees and starts at 0.
			// topomap divides by trackBar2 / 10, which must be at least 1.
			if ((action == 6) || (action == 9))
			{
				trackBar1.SetRange(0, 358) ;
				trackBar1.Value = 179 ;
			}
			if (action == 9)
			{
				trackBar2.SetRange(10, 255) ;
			}

			// The colour keys are grey levels; 0..255 keys every pixel, which leaves all as they are.
			if (action == 10)
			{
				trackBar1.SetRange(0, 255) ;
				trackBar1.Value = 0 ;
			}

			// The slider ranges were just reset, so the mirrored values match the new start
			// values.
			trkbar1_val = trackBar1.Value ;
			trkbar2_val = trackBar2.Value ;
			label1.Text = ((Button) sender).Text ;

			// Runs the chosen filter at once with the start values.
			trackBar1_MouseUp(sender, null) ;
		}

		/// <summary>
		/// The label shows the plain value, the angle for rotate and topo (179 shows 0, 0 shows
		/// -179), or the resulting size for scale.
		/// </summary>
		private void trackBar1_Scroll(object sender, System.EventArgs e)
		{
			trkbar1_val = trackBar1.Value ;

			label1.Text = trackBar1.Value.ToString() ;

			// Free rotate and topo show the angle.
			if ((action == 6) || (action == 9))
			{
				label1.Text = (trackBar1.Value - 179).ToString() ;
			}

			// When scaling without Ctrl, the height follows the width.
			if (action == 5)
			{
				if (!ctrl_key)
				{
					trackBar2.Value = trackBar1.Value ;
				}
				label1.Text = ((int)(editmap.Width * (float)trackBar1.Value/100)).ToString() + " x " + ((int)(editmap.Height * (float)trackBar2.Value/100)).ToString();
			}

			// The high colour key (trackBar2) is kept no lower than the low key.
			if ((action == 10) && (trackBar1.Value > trackBar2.Value))
			{
				trackBar2.Value = trackBar1.Value ;
			}
		}

		/// <summary>
		/// At y = 100 the readout is (190 - 100) * 1.342107 = 120.8, shown as 120.
		/// </summary>
		private void curv_panel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The panel's diagonal runs from (0,190) to (255,0): x is the input level and
			// (190 - y) * 1.342107 the output.
			xlabel.Text = e.X.ToString() + " > " + ((int)((190 - e.Y) * 1.342107)).ToString() ;

			// The cap of 999 keeps num_points inside the 1000 point array. point_ary is null until
			// the first left press.
			if ((e.Button == MouseButtons.Left) && (point_ary != null) && (num_points < 999))
			{
				num_points++ ;
				point_ary[num_points] = new Point(e.X, e.Y) ;
				curv_panel.Invalidate() ;
			}
		}

		/// <summary>
		/// Turns the stroke into curv_ary, the offset each input level gets, and applies it to the
		/// checked channels of a fresh copy of editmap inside therect and myreg.
		/// </summary>
		private unsafe void curv_panel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A stroke needs at least two points.
			if ((e.Button != MouseButtons.Left) || (point_ary == null) || (num_points < 1))
			{
				return ;
			}

			int i1, x, y, last ;
			int [] outv = new int[256] ;
			bool [] set = new bool[256] ;

			// Points are clamped to 0..255 on both axes. A later point at the same x overwrites an
			// earlier one.
			for (i1 = 0; i1 <= num_points; i1++)
			{
				x = Math.Max(0, Math.Min(255, point_ary[i1].X)) ;
				outv[x] = Math.Max(0, Math.Min(255, (int)((190 - point_ary[i1].Y) * 1.342107))) ;
				set[x] = true ;
			}

			// Levels the stroke did not reach take the stroke's nearest end beyond it and are
			// joined by straight lines in between.
			for (x = 0; !set[x]; x++) ;
			outv[0] = outv[x] ;
			set[0] = true ;
			for (x = 255; !set[x]; x--) ;
			outv[255] = outv[x] ;
			set[255] = true ;
			last = 0 ;
			// Linear interpolation in integers between neighbouring set levels. With 10 set to 50
			// and 20 set to 100, level 15 gets 50 + 50 * 5 / 10 = 75.
			for (i1 = 1; i1 < 256; i1++)
			{
				if (set[i1])
				{
					for (x = last + 1; x < i1; x++)
					{
						outv[x] = outv[last] + (outv[i1] - outv[last]) * (x - last) / (i1 - last) ;
					}
					last = i1 ;
				}
			}

			curv_ary = new int[256] ;
			for (i1 = 0; i1 < 256; i1++)
			{
				// Stored as offsets: level 100 mapped to 120 is stored as +20.
				curv_ary[i1] = outv[i1] - i1 ;
			}

			Rectangle r = new Rectangle (0, 0, editmap.Width, editmap.Height);
			tempmap = editmap.Clone(r, editmap.PixelFormat) ;
			curv_panel.Invalidate() ;

			int psize = 0 ;
			if (tempmap.PixelFormat == PixelFormat.Format24bppRgb) psize = 3 ;
			if (tempmap.PixelFormat == PixelFormat.Format32bppArgb) psize = 4 ;
			// Other formats leave tempmap as the unchanged clone.
			if (psize == 0)
			{
				return ;
			}

			// Intersecting with the bitmap bounds keeps the pointer loop inside the locked bits.
			Rectangle area = Rectangle.Intersect(therect, r) ;
			BitmapData bd = tempmap.LockBits(r, ImageLockMode.ReadWrite, tempmap.PixelFormat) ;
			for (y = area.Top; y < area.Bottom; y++)
			{
				// Row start plus the left edge: Scan0 + Stride * y + Left * pixel size. The alpha
				// byte of 32 bit pixels is never written.
				byte* p = (byte*) bd.Scan0 + bd.Stride * y + area.Left * psize ;
				for (x = area.Left; x < area.Right; x++, p += psize)
				{
					// Pixels in therect but outside myreg are skipped.
					if ((myreg != null) && !myreg.IsVisible(x, y))
					{
						continue ;
					}
					// Bytes are blue, green, red.
					if (bbox.Checked) p[0] = (byte) (p[0] + curv_ary[p[0]]) ;
					// p + curv_ary[p] equals outv[p], which always lies in 0..255, so the byte
					// casts never wrap.
					if (gbox.Checked) p[1] = (byte) (p[1] + curv_ary[p[1]]) ;
					if (rbox.Checked) p[2] = (byte) (p[2] + curv_ary[p[2]]) ;
				}
			}
			tempmap.UnlockBits(bd) ;
			pictureBox1.Invalidate() ;
		}

		private void EditTools_Load(object sender, System.EventArgs e)
		{
			// The text tab starts with the font dialog's font and colour until one is chosen. The
			// font is made again here: Mono's FontDialog gives back 6 point for the 20 pixel one.
			if (TalkBack.edit_font == null)
			{
				TalkBack.edit_font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0))) ;
				TalkBack.font_color = fontDialog1.Color ;
			}
			textBox.Font = TalkBack.edit_font ;
			textBox.ForeColor = TalkBack.font_color ;
			// Restores the text typed the last time the window was open.
			textBox.Text = TalkBack.edit_text ;
		}

		/// <summary>
		/// Drops the preview and lets the owner repaint without it; text placing ends with the
		/// window.
		/// </summary>
		private void EditTools_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			TalkBack.setting_text = false ;
			tempmap = editmap ;
			edit_accept = false ;
			TalkBack.activeForm = 1 ;
			if (this.Owner != null)
			{
				this.Owner.Invalidate() ;
			}
		}

		private void EditTools_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Both flags follow the modifiers held at each key press, and the preview repaints so
			// the Ctrl zoom frame appears or disappears.
			ctrl_key = e.Control ;
			shift_key = e.Shift ;
			pictureBox1.Invalidate() ;
		}

		private void edit_help_Click(object sender, System.EventArgs e)
		{
			// Opens the help file from the program's start-up folder.
			System.Windows.Forms.Help.ShowHelp(this, System.IO.Path.Combine(Application.StartupPath, "PW2help.chm")) ;
		}
	}



}
