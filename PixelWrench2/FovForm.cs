using System;
using System.Drawing;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// Sets the field-of-view datum: the spatial resolution (ground size of one pixel) that
	/// HistoForm reads from the registry value FOV\SpatialRes into TalkBack.Spatial_res.
	/// </summary>
	public class FovForm : Form
	{
		private Label label1;
		private TextBox res_box;
		private Button ok_btn;

		public FovForm()
		{
			this.label1 = new Label();
			this.res_box = new TextBox();
			this.ok_btn = new Button();
			this.label1.Location = new Point(8, 8);
			this.label1.Size = new Size(240, 16);
			this.label1.Text = "Spatial resolution (size of one pixel):";
			this.res_box.Location = new Point(8, 28);
			this.res_box.Size = new Size(160, 20);
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\FOV");
			this.res_box.Text = (string) key.GetValue("SpatialRes", TalkBack.Spatial_res.ToString());
			key.Close();
			this.ok_btn.Location = new Point(176, 26);
			this.ok_btn.Size = new Size(72, 24);
			this.ok_btn.Text = "OK";
			this.ok_btn.Click += new System.EventHandler(this.ok_btn_Click);
			this.ClientSize = new Size(256, 58);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.res_box);
			this.Controls.Add(this.ok_btn);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.Text = "FOV";
		}

		// Stored as a string under the key HistoForm_Load reads; text that is not a number is not taken.
		private void ok_btn_Click(object sender, System.EventArgs e)
		{
			double r;
			if (!double.TryParse(res_box.Text, out r)) return;
			TalkBack.Spatial_res = r;
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\FOV");
			key.SetValue("SpatialRes", r.ToString());
			key.Close();
			this.Close();
		}
	}
}
