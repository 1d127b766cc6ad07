using System;
using System.Drawing;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// A magnified view of the picture under the cursor. The image window cuts a patch of
	/// TalkBack.spysize pixels around the cursor and hands it in through TalkBack.SpyboxImage.
	/// </summary>
	public class Spyglass : Form
	{
		private PictureBox pictureBox1;
		private NumericUpDown size_control;

		public Spyglass()
		{
			this.pictureBox1 = new PictureBox();
			this.size_control = new NumericUpDown();
			this.pictureBox1.Location = new Point(0, 24);
			this.pictureBox1.Size = new Size(256, 256);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBox1.BackColor = Color.Black;
			this.size_control.Location = new Point(0, 0);
			this.size_control.Size = new Size(256, 24);
			this.size_control.Minimum = 4;
			this.size_control.Maximum = 128;
			this.size_control.ValueChanged += new System.EventHandler(this.size_control_ValueChanged);
			this.ClientSize = new Size(256, 280);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.size_control);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			// At the right of the screen, clear of the image windows it looks into.
			this.StartPosition = FormStartPosition.Manual;
			this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - 280, 40);
			this.Text = "Spyglass";
			this.Load += new System.EventHandler(this.Spyglass_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Spyglass_Closing);
		}

		private void Spyglass_Load(object sender, System.EventArgs e)
		{
			// 32 pixels across is eight times magnified in the 256 pixel box.
			if (TalkBack.spysize < 4 || TalkBack.spysize > 128) TalkBack.spysize = 32;
			size_control.Value = TalkBack.spysize;
			TalkBack.SetSpybox(pictureBox1);
		}

		private void size_control_ValueChanged(object sender, System.EventArgs e)
		{
			TalkBack.spysize = (int)size_control.Value;
		}

		private void Spyglass_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			TalkBack.spying = false;
		}
	}
}
