/*
 * Keeps a private copy of an image and its selection, handed in through SendToIndex. Each run
 * clones that copy into tempmap and reads the numbers typed into parm_box. It passes them to the
 * chosen IndexProcess routine, as floats or through int slot arrays, and writes what comes back
 * into result_box. Preview, Ok and Cancel only change tempmap and index_accept, set
 * TalkBack.activeForm and repaint the owner. The routine chosen, the Bayer matrix type and the
 * soil colour live in TalkBack, so they carry over to the next IndexTools.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Index2;

namespace PixelWrench2
{
	/// <summary>
	/// The index tools: runs one of Index2.IndexProcess's routines on a copy of the active image
	/// and its selection, and shows what the routine leaves in pixel (0,0) or in its settings.
	/// Preview and Ok hand the copy to the main window with TalkBack.activeForm = 2, the way
	/// EditTools does with 1, so Owner must be set.
	/// </summary>
	public class IndexTools : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox index_box;
		private System.Windows.Forms.Label parm_label;
		private System.Windows.Forms.TextBox parm_box;
		private System.Windows.Forms.CheckBox water_box;
		private System.Windows.Forms.Button soil_btn;
		private System.Windows.Forms.Button preview_btn;
		private System.Windows.Forms.Button ok_btn;
		private System.Windows.Forms.Button not_ok_btn;
		private System.Windows.Forms.TextBox result_box;
		private System.Windows.Forms.ColorDialog colorDialog1;

		/// <summary>
		/// True only after Ok; Preview, Cancel and SendToIndex all set it back to false.
		/// </summary>
		public bool index_accept;
		private IndexProcess ip;
		/// <summary>
		/// The base every run starts from; GetFromIndex swaps in tempmap, so later runs build on an
		/// accepted result.
		/// </summary>
		private Bitmap indexmap;
		/// <summary>
		/// Null until a run, and set back to null by SendToIndex and Cancel; it is what
		/// GetTempFromIndex and GetFromIndex hand out.
		/// </summary>
		private Bitmap tempmap;
		private Rectangle therect;
		private Region myreg;

		// The routines, the numbers each one takes (typed comma-separated into parm_box) and the
		// numbers it starts with. {0} is TalkBack.matrix_type, make_cpf's Bayer matrix type.
		private static readonly string[] names = { "ndvi", "green_ndvi", "savi", "arvi", "nirg", "channel",
			"process_color", "colorize_index", "colorize_index_scaled", "canopy", "calibrate", "set_sieve",
			"get_fiber_values", "xlate", "rotateplanes", "scaleplanes" };
		/// <summary>
		/// names, parms and defaults are parallel arrays indexed by index_box.SelectedIndex, so all
		/// three must keep the same order and the same count of 16.
		/// </summary>
		private static readonly string[] parms = { "gain, band order, soil factor", "gain, band order, soil factor",
			"gain, band order, soil factor", "gain, band order, soil factor", "gain, band order",
			"channel (5-8), band order",
			"matrix type, clip, advanced, vignette %, vignette power, centre x, centre y, auto exposure, exposure limit",
			"(none)", "low, high (0 and 255: the image's own)",
			"band order, red limit, NIR limit, NIR offset, NIR/red (1/1000), slope (1/1000), cloud shadow",
			"band order, calibration type", "band order", "x, y, x, y ... , mode (8 green, 9 raw)",
			"blue x, blue y, green x, green y, red x, red y", "blue, green, red angle", "blue, green, red scale" };
		/// <summary>
		/// Only the process_color entry holds a {0}; the rest have no braces, so String.Format
		/// returns them unchanged.
		/// </summary>
		private static readonly string[] defaults = { "1, 0, 0", "1, 0, 0", "1, 0, 0.5", "1, 0, 0", "1, 0", "5, 0",
			"{0}, 0, 0, 0, 2, 0, 0, 0, 250", "", "0, 255", "0, 200, 100, 10, 1200, 500, 1", "0, 0", "0", "10, 10, 8",
			"0, 0, 0, 0, 0, 0", "0, 0, 0", "1, 1, 1" };

		public IndexTools()
		{
			InitializeComponent();
			ip = new IndexProcess();
			index_box.Items.AddRange(names);
			// A stored type that is not in names falls back to entry 0 (ndvi). Setting
			// SelectedIndex from -1 raises SelectedIndexChanged, which fills in the label and the
			// defaults.
			int i = Array.IndexOf(names, TalkBack.index_type);
			index_box.SelectedIndex = (i < 0) ? 0 : i;
			soil_btn.BackColor = TalkBack.soil_color;
		}

		private void InitializeComponent()
		{
			this.index_box = new System.Windows.Forms.ComboBox();
			this.parm_label = new System.Windows.Forms.Label();
			this.parm_box = new System.Windows.Forms.TextBox();
			this.water_box = new System.Windows.Forms.CheckBox();
			this.soil_btn = new System.Windows.Forms.Button();
			this.preview_btn = new System.Windows.Forms.Button();
			this.ok_btn = new System.Windows.Forms.Button();
			this.not_ok_btn = new System.Windows.Forms.Button();
			this.result_box = new System.Windows.Forms.TextBox();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.SuspendLayout();
			this.index_box.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.index_box.Location = new System.Drawing.Point(8, 8);
			this.index_box.Size = new System.Drawing.Size(284, 21);
			this.index_box.SelectedIndexChanged += new System.EventHandler(this.index_box_SelectedIndexChanged);
			this.parm_label.Location = new System.Drawing.Point(8, 36);
			this.parm_label.Size = new System.Drawing.Size(284, 30);
			this.parm_box.Location = new System.Drawing.Point(8, 68);
			this.parm_box.Size = new System.Drawing.Size(284, 20);
			this.water_box.Location = new System.Drawing.Point(8, 96);
			this.water_box.Size = new System.Drawing.Size(130, 22);
			this.water_box.Text = "Mask water";
			this.soil_btn.Location = new System.Drawing.Point(172, 96);
			this.soil_btn.Size = new System.Drawing.Size(120, 23);
			this.soil_btn.Text = "Soil colour...";
			this.soil_btn.Click += new System.EventHandler(this.soil_btn_Click);
			this.preview_btn.Location = new System.Drawing.Point(8, 128);
			this.preview_btn.Size = new System.Drawing.Size(88, 23);
			this.preview_btn.Text = "Preview";
			this.preview_btn.Click += new System.EventHandler(this.preview_btn_Click);
			this.ok_btn.Location = new System.Drawing.Point(106, 128);
			this.ok_btn.Size = new System.Drawing.Size(88, 23);
			this.ok_btn.Text = "Ok";
			this.ok_btn.Click += new System.EventHandler(this.ok_btn_Click);
			this.not_ok_btn.Location = new System.Drawing.Point(204, 128);
			this.not_ok_btn.Size = new System.Drawing.Size(88, 23);
			this.not_ok_btn.Text = "Cancel";
			this.not_ok_btn.Click += new System.EventHandler(this.not_ok_btn_Click);
			this.result_box.Location = new System.Drawing.Point(8, 160);
			this.result_box.Multiline = true;
			this.result_box.ReadOnly = true;
			this.result_box.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.result_box.Size = new System.Drawing.Size(284, 96);
			this.ClientSize = new System.Drawing.Size(300, 264);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.index_box, this.parm_label, this.parm_box,
				this.water_box, this.soil_btn, this.preview_btn, this.ok_btn, this.not_ok_btn, this.result_box });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Text = "Index Tools";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Takes a private copy of the image to work on; a preview or result still shown is dropped.
		/// </summary>
		public void SendToIndex(Bitmap map, Rectangle zrect, Region areg)
		{
			// Cloning the whole bitmap keeps the caller's image untouched by any run.
			indexmap = map.Clone(new Rectangle(0, 0, map.Width, map.Height), map.PixelFormat);
			therect = zrect;
			myreg = areg;
			tempmap = null;
			index_accept = false;
		}

		public Bitmap GetFromIndex()
		{
			indexmap = tempmap;
			return tempmap;
		}

		public Bitmap GetTempFromIndex()
		{
			return tempmap;
		}

		private void index_box_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TalkBack.index_type = names[index_box.SelectedIndex];
			parm_label.Text = parms[index_box.SelectedIndex];
			// With matrix_type 3, process_color's box reads "3, 0, 0, 0, 2, 0, 0, 0, 250".
			parm_box.Text = String.Format(defaults[index_box.SelectedIndex], TalkBack.matrix_type);
		}

		private void soil_btn_Click(object sender, System.EventArgs e)
		{
			colorDialog1.Color = TalkBack.soil_color;
			if (colorDialog1.ShowDialog() == DialogResult.OK)
			{
				TalkBack.soil_color = colorDialog1.Color;
				soil_btn.BackColor = TalkBack.soil_color;
			}
		}

		/// <summary>
		/// Runs the chosen routine on a fresh copy of the image and shows its results.
		/// </summary>
		private void run_index()
		{
			if (indexmap == null) return;
			string[] t = parm_box.Text.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// At least 12 slots, so routines reading up to p[8] see 0 for numbers left out; "2, 1"
			// gives p = {2, 1, 0, 0, ...}.
			float[] p = new float[Math.Max(12, t.Length)];
			// a word that is no number counts as 0, as the numbers left out do
			for (int i = 0; i < t.Length; i++) float.TryParse(t[i], NumberStyles.Float, CultureInfo.InvariantCulture, out p[i]);
			// One in/out block of 40 ints; each routine reads some slots and writes its results
			// into others.
			int[] s = new int[40];
			string name = names[index_box.SelectedIndex];
			string result = "";

			// A fresh clone each run, so pressing Preview twice does not apply the routine twice.
			tempmap = indexmap.Clone(new Rectangle(0, 0, indexmap.Width, indexmap.Height), indexmap.PixelFormat);
			switch (name)
			{
				case "ndvi":
				case "green_ndvi":
				case "savi":
				case "arvi":
				case "nirg":
					if (name == "ndvi") ip.ndvi(tempmap, therect, myreg, p[0], p[1], p[2], false, false, false, water_box.Checked);
					if (name == "green_ndvi") ip.green_ndvi(tempmap, therect, myreg, p[0], p[1], p[2], false, false, false, water_box.Checked);
					if (name == "savi") ip.savi(tempmap, therect, myreg, p[0], p[1], p[2], false, false, false, water_box.Checked);
					if (name == "arvi") ip.arvi(tempmap, therect, myreg, p[0], p[1], p[2], false, false, false, water_box.Checked);
					// nirg takes no soil factor, so 0 is passed in its place.
					if (name == "nirg") ip.nirg(tempmap, therect, myreg, p[0], p[1], 0, false, false, false, water_box.Checked);
					// the mean comes back in pixel (0,0) as a grey: (index + 1) * 127.5, or ratio * 255
					int grey = tempmap.GetPixel(0, 0).B;
					// A grey of 191 gives 191 / 127.5 - 1 = 0.498 for the indices; for nirg a grey
					// of 128 gives 128 / 255 = 0.502.
					double mean = (name == "nirg") ? grey / 255.0 : grey / 127.5 - 1;
					result = "mean " + name + " = " + mean.ToString("0.000");
					break;
				case "channel":
					ip.channel(tempmap, therect, myreg, p[0], p[1], 0, false, false, false, false);
					break;
				case "process_color":
					// make_cpf builds the gains and the matrix from the raw image; process_color
					// takes the matrix in [0..8] and the gains of first, second, third in [12], [11], [10]
					TalkBack.matrix_type = (int)p[0];
					s[13] = TalkBack.matrix_type;
					s[12] = (int)p[1];
					s[14] = (int)p[2];
					ip.make_cpf(tempmap, therect, myreg, s);
					int[] c = new int[20];
					// make_cpf leaves the gains in s[0..2] and the matrix in s[3..11]; the matrix
					// is copied to c[0..8].
					for (int i = 0; i < 9; i++) c[i] = s[i + 3];
					c[12] = s[0];
					c[11] = s[1];
					c[10] = s[2];
					c[15] = (int)p[3];
					c[17] = (int)p[4];
					c[18] = (int)p[5];
					c[19] = (int)p[6];
					c[9] = (int)p[7];
					c[14] = (int)p[8];
					ip.process_color(tempmap, therect, myreg, c);
					result = "gains " + c[12] + " " + c[11] + " " + c[10] + "\r\nmatrix " + String.Join(" ", Array.ConvertAll(c, x => x.ToString()), 0, 9);
					break;
				case "colorize_index":
				case "colorize_index_scaled":
					// 17 colours from red (lowest level, [17]) to green (highest, [1])
					for (int i = 1; i <= 17; i++) s[i] = Color.FromArgb((i - 1) * 255 / 16, (17 - i) * 255 / 16, 0).ToArgb();
					s[35] = (int)p[0];
					s[36] = (int)p[1];
					if (name == "colorize_index") ip.colorize_index(tempmap, therect, myreg, s);
					else ip.colorize_index_scaled(tempmap, therect, myreg, s);
					// The 17 per-level shares are read from s[18] to s[34].
					result = "1/1000 of the area per level, high to low:\r\n" + String.Join(" ", Array.ConvertAll(s, x => x.ToString()), 18, 17);
					break;
				case "canopy":
					s[6] = (int)p[0];
					s[0] = (int)p[1];
					s[1] = (int)p[2];
					s[2] = (int)p[3];
					s[3] = (int)p[4];
					s[8] = (int)p[5];
					s[9] = (int)p[6];
					s[7] = TalkBack.soil_color.ToArgb();
					ip.canopy(tempmap, therect, myreg, s);
					// s[4] is the soil count and s[5] the total; 250 of 1000 shows canopy 75.0 %.
					result = "soil " + s[4] + " of " + s[5] + " pixels, canopy " + (100.0 - 100.0 * s[4] / s[5]).ToString("0.0") + " %";
					break;
				case "calibrate":
					result = "calibration = " + ip.calibrate(tempmap, therect, myreg, (int)p[0], (int)p[1]);
					break;
				case "set_sieve":
					s[0] = (int)p[0];
					ip.set_sieve(tempmap, therect, myreg, s);
					result = "lowest red = " + s[1] + ", highest NIR = " + s[2];
					break;
				case "get_fiber_values":
					// the spots' x, y pairs, then the mode, then their count
					int[] points = new int[t.Length + 1];
					for (int i = 0; i < t.Length; i++) points[i] = (int)p[i];
					// The count of pairs is whatever precedes the mode. "10, 10, 20, 20, 8" has 5
					// words, so the count is 2 and points = {10, 10, 20, 20, 8, 2}.
					points[t.Length] = (t.Length - 1) / 2;
					ip.get_fiber_values(tempmap, therect, myreg, points);
					// The routine writes its means over the first count entries, which are the
					// ones shown.
					result = "means " + String.Join(" ", Array.ConvertAll(points, x => x.ToString()), 0, points[t.Length]);
					break;
				case "xlate":
					int[] offsets = new int[6];
					for (int i = 0; i < 6; i++) offsets[i] = (int)p[i];
					ip.xlate(tempmap, therect, myreg, offsets);
					break;
				case "rotateplanes":
					ip.rotateplanes(tempmap, therect, myreg, p[0], p[1], p[2], false, false, false, false);
					break;
				case "scaleplanes":
					ip.scaleplanes(tempmap, therect, myreg, p[0], p[1], p[2], false, false, false, false);
					break;
			}
			result_box.Text = result;
		}

		private void preview_btn_Click(object sender, System.EventArgs e)
		{
			run_index();
			// Preview always reruns with the current numbers and leaves the result unaccepted.
			index_accept = false;
			TalkBack.activeForm = 2;
			this.Owner.Invalidate();
		}

		private void ok_btn_Click(object sender, System.EventArgs e)
		{
			// Ok keeps the tempmap from the last Preview and runs only when there is none.
			if (tempmap == null) run_index();
			index_accept = true;
			TalkBack.activeForm = 2;
			this.Owner.Invalidate();
		}

		private void not_ok_btn_Click(object sender, System.EventArgs e)
		{
			// Dropping the result makes GetTempFromIndex return null.
			tempmap = null;
			index_accept = false;
			TalkBack.activeForm = 2;
			this.Owner.Invalidate();
		}
	}
}
