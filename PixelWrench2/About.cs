/*
 * A fixed-size About dialog built in code, with a label showing the product name and version and
 * an OK button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// Shows the program's name and version (LateBind.version, set when the main window loads).
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label name_label;
		private System.Windows.Forms.Button ok_btn;

		public About()
		{
			this.name_label = new System.Windows.Forms.Label();
			this.ok_btn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// name_label
			// 
			this.name_label.Location = new System.Drawing.Point(12, 12);
			this.name_label.Size = new System.Drawing.Size(256, 40);
			this.name_label.Name = "name_label";
			// LateBind.version is read here in the constructor, so it must be set before the
			// dialog is created.
			this.name_label.Text = Application.ProductName + "\nVersion " + LateBind.version;
			// 
			// ok_btn
			// 
			this.ok_btn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_btn.Location = new System.Drawing.Point(193, 60);
			this.ok_btn.Size = new System.Drawing.Size(75, 23);
			this.ok_btn.Name = "ok_btn";
			this.ok_btn.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.ok_btn;
			this.ClientSize = new System.Drawing.Size(280, 95);
			this.Controls.Add(this.name_label);
			this.Controls.Add(this.ok_btn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			// The dialog is centred over its owner when it is opened with ShowDialog.
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Name = "About";
			this.Text = "About " + Application.ProductName;
			this.ResumeLayout(false);
		}
	}
}
