/*
 * Edits the program's shared preferences, which live in static fields of TalkBack. Load copies
 * those fields into the controls, and each control's handler copies its value back into TalkBack.
 * Most handlers then call Update_Registry, which writes every preference to the current user's
 * registry, and closing the form writes them all again. Many handlers also call Owner.Activate to
 * give focus back to the owning window. Several of these handlers also run during Load, when it
 * sets control values in code, so the Owner must already be set when the form loads.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel;

namespace PixelWrench2
{
	/// <summary>
	/// Gets and then sets user preferences in the registry
	/// </summary>
	public partial class UserPrefs : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NumericUpDown drop_control;
		private System.Windows.Forms.CheckBox trans_color_checkbox;
		private System.Windows.Forms.Label new_image_label;
		private System.Windows.Forms.TextBox widthbox;
		private System.Windows.Forms.TextBox heightbox;
		/// <summary>
		/// The designer sets a minimum of 4, a step of 2 and a starting value of 100. The maximum
		/// comes from the resources.
		/// </summary>
		private System.Windows.Forms.NumericUpDown clone_width_control;
		private System.Windows.Forms.Label clone_label;
		private System.Windows.Forms.Label drop_trans_label;
		private System.Windows.Forms.Button color_diag;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox spec_toolbox;
		private System.Windows.Forms.CheckBox clone_al_box;
		private System.Windows.Forms.Panel color_panel;
		private System.Windows.Forms.ComboBox renderBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox jpeg_box;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown gamma_control;
		public System.Windows.Forms.TextBox commBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox LZWbox;
		private System.Windows.Forms.CheckBox blackpointBox;
		private System.Windows.Forms.CheckBox groundBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UserPrefs()
		{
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
				if (components != null) 
					components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPrefs));
            this.drop_control = new System.Windows.Forms.NumericUpDown();
            this.trans_color_checkbox = new System.Windows.Forms.CheckBox();
            this.widthbox = new System.Windows.Forms.TextBox();
            this.heightbox = new System.Windows.Forms.TextBox();
            this.drop_trans_label = new System.Windows.Forms.Label();
            this.new_image_label = new System.Windows.Forms.Label();
            this.clone_width_control = new System.Windows.Forms.NumericUpDown();
            this.clone_label = new System.Windows.Forms.Label();
            this.color_diag = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.spec_toolbox = new System.Windows.Forms.ComboBox();
            this.clone_al_box = new System.Windows.Forms.CheckBox();
            this.color_panel = new System.Windows.Forms.Panel();
            this.renderBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.jpeg_box = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.gamma_control = new System.Windows.Forms.NumericUpDown();
            this.commBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.LZWbox = new System.Windows.Forms.CheckBox();
            this.blackpointBox = new System.Windows.Forms.CheckBox();
            this.groundBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.drop_control)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clone_width_control)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gamma_control)).BeginInit();
            this.SuspendLayout();
            // 
            // drop_control
            // 
            this.drop_control.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            resources.ApplyResources(this.drop_control, "drop_control");
            this.drop_control.Name = "drop_control";
            this.drop_control.ValueChanged += new System.EventHandler(this.drop_control_ValueChanged);
            // 
            // trans_color_checkbox
            // 
            resources.ApplyResources(this.trans_color_checkbox, "trans_color_checkbox");
            this.trans_color_checkbox.Name = "trans_color_checkbox";
            this.trans_color_checkbox.Click += new System.EventHandler(this.trans_color_checkbox_Click);
            // 
            // widthbox
            // 
            resources.ApplyResources(this.widthbox, "widthbox");
            this.widthbox.Name = "widthbox";
            this.widthbox.TabStop = false;
            this.widthbox.TextChanged += new System.EventHandler(this.widthbox_TextChanged);
            // 
            // heightbox
            // 
            resources.ApplyResources(this.heightbox, "heightbox");
            this.heightbox.Name = "heightbox";
            this.heightbox.TabStop = false;
            this.heightbox.TextChanged += new System.EventHandler(this.widthbox_TextChanged);
            // 
            // drop_trans_label
            // 
            this.drop_trans_label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.drop_trans_label, "drop_trans_label");
            this.drop_trans_label.Name = "drop_trans_label";
            // 
            // new_image_label
            // 
            resources.ApplyResources(this.new_image_label, "new_image_label");
            this.new_image_label.Name = "new_image_label";
            // 
            // clone_width_control
            // 
            this.clone_width_control.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            resources.ApplyResources(this.clone_width_control, "clone_width_control");
            this.clone_width_control.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.clone_width_control.Name = "clone_width_control";
            this.clone_width_control.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.clone_width_control.ValueChanged += new System.EventHandler(this.clone_width_control_ValueChanged);
            // 
            // clone_label
            // 
            this.clone_label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.clone_label, "clone_label");
            this.clone_label.Name = "clone_label";
            // 
            // color_diag
            // 
            resources.ApplyResources(this.color_diag, "color_diag");
            this.color_diag.Name = "color_diag";
            this.color_diag.Click += new System.EventHandler(this.color_diag_Click);
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            this.colorDialog1.FullOpen = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // spec_toolbox
            // 
            resources.ApplyResources(this.spec_toolbox, "spec_toolbox");
            this.spec_toolbox.Name = "spec_toolbox";
            this.spec_toolbox.SelectedIndexChanged += new System.EventHandler(this.spec_toolbox_SelectedIndexChanged);
            // 
            // clone_al_box
            // 
            resources.ApplyResources(this.clone_al_box, "clone_al_box");
            this.clone_al_box.Name = "clone_al_box";
            this.clone_al_box.Click += new System.EventHandler(this.clone_al_box_Click);
            // 
            // color_panel
            // 
            resources.ApplyResources(this.color_panel, "color_panel");
            this.color_panel.Name = "color_panel";
            // 
            // renderBox
            // 
            resources.ApplyResources(this.renderBox, "renderBox");
            this.renderBox.Items.AddRange(new object[] {
            resources.GetString("renderBox.Items"),
            resources.GetString("renderBox.Items1"),
            resources.GetString("renderBox.Items2"),
            resources.GetString("renderBox.Items3"),
            resources.GetString("renderBox.Items4"),
            resources.GetString("renderBox.Items5"),
            resources.GetString("renderBox.Items6"),
            resources.GetString("renderBox.Items7")});
            this.renderBox.Name = "renderBox";
            this.renderBox.SelectedIndexChanged += new System.EventHandler(this.renderBox_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // jpeg_box
            // 
            resources.ApplyResources(this.jpeg_box, "jpeg_box");
            this.jpeg_box.FormattingEnabled = true;
            this.jpeg_box.Items.AddRange(new object[] {
            resources.GetString("jpeg_box.Items"),
            resources.GetString("jpeg_box.Items1"),
            resources.GetString("jpeg_box.Items2"),
            resources.GetString("jpeg_box.Items3")});
            this.jpeg_box.Name = "jpeg_box";
            this.jpeg_box.SelectedIndexChanged += new System.EventHandler(this.jpeg_box_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // gamma_control
            // 
            this.gamma_control.DecimalPlaces = 2;
            this.gamma_control.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            resources.ApplyResources(this.gamma_control, "gamma_control");
            this.gamma_control.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            131072});
            this.gamma_control.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.gamma_control.Name = "gamma_control";
            this.gamma_control.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.gamma_control.ValueChanged += new System.EventHandler(this.gamma_control_ValueChanged);
            // 
            // commBox
            // 
            resources.ApplyResources(this.commBox, "commBox");
            this.commBox.Name = "commBox";
            this.commBox.TextChanged += new System.EventHandler(this.commBox_TextChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // LZWbox
            // 
            resources.ApplyResources(this.LZWbox, "LZWbox");
            this.LZWbox.Name = "LZWbox";
            this.LZWbox.UseVisualStyleBackColor = true;
            this.LZWbox.CheckedChanged += new System.EventHandler(this.LZWbox_CheckedChanged);
            // 
            // blackpointBox
            // 
            resources.ApplyResources(this.blackpointBox, "blackpointBox");
            this.blackpointBox.Checked = true;
            this.blackpointBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.blackpointBox.Name = "blackpointBox";
            this.blackpointBox.UseVisualStyleBackColor = true;
            this.blackpointBox.CheckedChanged += new System.EventHandler(this.blackpointBox_CheckedChanged);
            // 
            // groundBox
            // 
            resources.ApplyResources(this.groundBox, "groundBox");
            this.groundBox.Name = "groundBox";
            this.groundBox.UseVisualStyleBackColor = true;
            this.groundBox.CheckedChanged += new System.EventHandler(this.groundBox_CheckedChanged);
            // 
            // UserPrefs
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groundBox);
            this.Controls.Add(this.blackpointBox);
            this.Controls.Add(this.LZWbox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.commBox);
            this.Controls.Add(this.gamma_control);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.jpeg_box);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.renderBox);
            this.Controls.Add(this.color_panel);
            this.Controls.Add(this.clone_al_box);
            this.Controls.Add(this.spec_toolbox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.color_diag);
            this.Controls.Add(this.clone_label);
            this.Controls.Add(this.clone_width_control);
            this.Controls.Add(this.new_image_label);
            this.Controls.Add(this.drop_trans_label);
            this.Controls.Add(this.heightbox);
            this.Controls.Add(this.widthbox);
            this.Controls.Add(this.trans_color_checkbox);
            this.Controls.Add(this.drop_control);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPrefs";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.UserPrefs_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.UserPrefs_Closing);
            this.MouseLeave += new System.EventHandler(this.UserPrefs_MouseLeave);
            ((System.ComponentModel.ISupportInitialize)(this.drop_control)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clone_width_control)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gamma_control)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// NumericUpDown raises ValueChanged when Load sets Value in code, so opening the form can
		/// already write the registry.
		/// </summary>
		private void drop_control_ValueChanged(object sender, System.EventArgs e)
		{
			TalkBack.drop_transparency = (float)this.drop_control.Value;
			Update_Registry();
		}

		/// <summary>
		/// Setting Checked in code does not raise Click, so Load's assignment does not reach this
		/// handler. Only a user's click does.
		/// </summary>
		private void trans_color_checkbox_Click(object sender, System.EventArgs e)
		{
			TalkBack.do_transparent = this.trans_color_checkbox.Checked;		
			Update_Registry();
			// The form must be shown with an Owner, because each option change hands activation
			// back to it.
			this.Owner.Activate();
		}

		private void clone_al_box_Click(object sender, System.EventArgs e)
		{
			TalkBack.cloneAligned = this.clone_al_box.Checked;
			Update_Registry();
			this.Owner.Activate();
		}

		/// <summary>
		/// The decimal value is cast to int. The control has no decimal places, so this cast drops
		/// nothing.
		/// </summary>
		private void clone_width_control_ValueChanged(object sender, System.EventArgs e)
		{
			TalkBack.clone_width = (int)this.clone_width_control.Value;
			Update_Registry();
		}

		/// <summary>
		/// The width and height boxes share this handler, and the sender picks the field. Text that
		/// does not parse as a short (empty, non-numeric, above 32767) keeps the earlier size, but
		/// the registry is still written.
		/// </summary>
		private void widthbox_TextChanged(object sender, System.EventArgs e)
		{
             short size;
             if (sender == this.widthbox)
             {
                 if (short.TryParse(this.widthbox.Text, out size))
                     TalkBack.new_width = size;
             }
             if (sender == this.heightbox)
             {
                 if (short.TryParse(this.heightbox.Text, out size))
                     TalkBack.new_height = size;
             }
             Update_Registry();
		}

		/// <summary>
		/// spec_toolbox must already hold its items, as Load ensures, and special_tool must be
		/// between 0 and the item count. A special_tool of 0 gives index -1, which clears the
		/// selection; a larger value makes the index setter throw.
		/// </summary>
		public void UpdateColorButton()
		{
			 this.color_panel.BackColor = TalkBack.color;
			 // special_tool is one-based and the combo index is zero-based, so tool 1 selects the
			 // first item. Changing the index raises SelectedIndexChanged, which writes the same
			 // value back.
			 this.spec_toolbox.SelectedIndex = TalkBack.special_tool - 1;
		}

		/// <summary>
		/// This also runs when UpdateColorButton changes the index in code. Owner.Activate is then
		/// called during Load.
		/// </summary>
		private void spec_toolbox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TalkBack.special_tool = this.spec_toolbox.SelectedIndex + 1;
			this.Owner.Activate();
		}

		/// <summary>
		/// renderBox holds eight items, so renderquality is an index from 0 to 7, or -1 with no
		/// selection.
		/// </summary>
		private void renderBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TalkBack.renderquality = this.renderBox.SelectedIndex;
			this.Owner.Activate();
		}

		private void jpeg_box_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Maps the four JPEG choices to quality 25, 50, 75 and 100, so index 2 gives (2+1)*25
			// = 75. With no selection the index is -1 and the result is 0.
			TalkBack.jpegquality = (this.jpeg_box.SelectedIndex + 1) * 25;
			Update_Registry();
			this.Owner.Activate();
		}

		private void UserPrefs_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing writes everything again. This also saves the special tool, render quality,
			// colour and comment, whose handlers do not write the registry themselves.
			Update_Registry();
		}

		private void color_diag_Click(object sender, System.EventArgs e)
		{    
			colorDialog1.Color = TalkBack.color;
			// The panel is reset before the dialog opens, and Cancel leaves TalkBack.color
			// unchanged.
			color_panel.BackColor = TalkBack.color;
			if (colorDialog1.ShowDialog() == DialogResult.OK) 
			{
				TalkBack.color = colorDialog1.Color;				
				color_panel.BackColor = TalkBack.color;
			}
		}

		/// <summary>
		/// Moving the pointer out of the form hands activation back to the owner. Without this, the
		/// preferences window would keep focus.
		/// </summary>
		private void UserPrefs_MouseLeave(object sender, System.EventArgs e)
		{
			this.Owner.Activate();
		}

		private void gamma_control_ValueChanged(object sender, System.EventArgs e)
		{
			decimal gamma = this.gamma_control.Value;
			// Stores the reciprocal of the shown gamma, so 2.00 is kept as 0.5. The control's
			// range of 0.50 to 5.00 keeps the stored value between 0.2 and 2.0 and never divides
			// by zero.
			TalkBack.monitor_gamma = 1 / (float)gamma;
			Update_Registry ();
		}

		private void commBox_TextChanged(object sender, System.EventArgs e)
		{
			TalkBack.image_comment = this.commBox.Text;
		}

		/// <summary>
		/// Load checks the box only when tif_compression is exactly 2. Any other stored code shows
		/// as unchecked and stays in TalkBack until the box is toggled.
		/// </summary>
		private void LZWbox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool check = true;
			if (sender != this.LZWbox) return;

			else
			{
			    // Unchecked stores code 6.
			    if (LZWbox.Checked == check) TalkBack.tif_compression = 2;  // LZW
			    else TalkBack.tif_compression = 6;
				Update_Registry();
				Owner.Activate();
			}
		}

		/// <summary>
		/// The designer starts this box checked. If set_blackpoint is false, Load's assignment
		/// raises CheckedChanged, which writes the registry and activates the owner.
		/// </summary>
		private void blackpointBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool check = true;
			if (sender != this.blackpointBox) return;

			else
			{
				if (blackpointBox.Checked == check) TalkBack.set_blackpoint = true;
				else TalkBack.set_blackpoint = false;
				Update_Registry();
				Owner.Activate();
			}
		}

		private void groundBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool check = true;
			if (sender != this.groundBox) return;

			else
			{
				if (groundBox.Checked == check) TalkBack.use_groundlog = true;
				else TalkBack.use_groundlog = false;
				Update_Registry();
				Owner.Activate();
			}
		}

		/// <summary>
		/// Fills the controls from TalkBack. The special-tool list holds the tools in the order of
		/// their special_tool codes: smear 1, desaturate 2, saturate 3, blur 4, pick 5.
		/// </summary>
		private void UserPrefs_Load(object sender, System.EventArgs e)
		{
			// The tool names come from the PixelWrench2.Strings resources. The names are added
			// here rather than in the designer, so they must be in place before UpdateColorButton
			// sets an index.
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("PixelWrench2.Strings", typeof(UserPrefs).Assembly);
			this.spec_toolbox.Items.AddRange(new object[] {
				rm.GetString("smear"),
				rm.GetString("desaturate"),
				rm.GetString("saturate"),
				rm.GetString("blur"),
				rm.GetString("pick")});
			UpdateColorButton();

			// Each NumericUpDown value set below must lie within that control's range, or the
			// Value setter throws. For example, clone_width must be at least 4.
			this.drop_control.Value = (decimal)TalkBack.drop_transparency;
			this.trans_color_checkbox.Checked = TalkBack.do_transparent;
			this.widthbox.Text = TalkBack.new_width.ToString();
			this.heightbox.Text = TalkBack.new_height.ToString();
			this.clone_width_control.Value = TalkBack.clone_width;
			this.clone_al_box.Checked = TalkBack.cloneAligned;
			// renderquality must be 0 to 7, because a larger index throws.
			this.renderBox.SelectedIndex = TalkBack.renderquality;
			// Integer division maps stored quality to a list index: 75 gives 75/25-1 = 2, and 60
			// gives 1, which shows 50. A quality below 25 gives -1, so nothing is selected. Above
			// 124 the index is 4 or more, which throws with only four items.
			this.jpeg_box.SelectedIndex = TalkBack.jpegquality / 25 - 1;
			// The control shows the gamma itself and TalkBack keeps its reciprocal.
			this.gamma_control.Value = Math.Round((decimal)(1 / TalkBack.monitor_gamma), 2);
			this.commBox.Text = TalkBack.image_comment;
			this.LZWbox.Checked = (TalkBack.tif_compression == 2);
			this.blackpointBox.Checked = TalkBack.set_blackpoint;
			this.groundBox.Checked = TalkBack.use_groundlog;
		}

		/// <summary>
		/// Writes every preference from TalkBack, as strings, under the key Form1_Load reads.
		/// </summary>
		public static void Update_Registry()
		{
			// CreateSubKey opens the key if it exists and creates it otherwise. Every value is
			// stored as a string, so readers must parse them back.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\PixelWrench2");
			// The floats use the invariant culture so their decimal point is '.' whatever the
			// user's locale is. This keeps them parseable the same way on any machine.
			System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
			key.SetValue("NewWidth", TalkBack.new_width.ToString());
			key.SetValue("NewHeight", TalkBack.new_height.ToString());
			key.SetValue("MonitorGamma", TalkBack.monitor_gamma.ToString(inv));
			key.SetValue("RenderQuality", TalkBack.renderquality.ToString());
			key.SetValue("JpegQuality", TalkBack.jpegquality.ToString());
			key.SetValue("TifCompression", TalkBack.tif_compression.ToString());
			// The colour is stored as its signed ARGB integer, so opaque red is written as
			// "-65536".
			key.SetValue("Color", TalkBack.color.ToArgb().ToString());
			key.SetValue("SpecialTool", TalkBack.special_tool.ToString());
			key.SetValue("CloneWidth", TalkBack.clone_width.ToString());
			// bool.ToString writes "True" or "False".
			key.SetValue("CloneAligned", TalkBack.cloneAligned.ToString());
			key.SetValue("DropTransparency", TalkBack.drop_transparency.ToString(inv));
			key.SetValue("DoTransparent", TalkBack.do_transparent.ToString());
			// Appending "" turns a null comment into an empty string. SetValue throws on a null
			// value.
			key.SetValue("ImageComment", TalkBack.image_comment + "");
			key.SetValue("SetBlackpoint", TalkBack.set_blackpoint.ToString());
			key.SetValue("UseGroundlog", TalkBack.use_groundlog.ToString());
			key.Close();
		}
	}
}
