using System;
using System.Drawing;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// Displays metadata info for the zoom window
	/// </summary>
	public partial class MetaForm : Form
	{
		/// <summary>
		/// Anchored on all four sides, so it grows and shrinks with the window.
		/// </summary>
		private System.Windows.Forms.ListBox listBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public MetaForm()
		{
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
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.HorizontalScrollbar = true;
            this.listBox1.Location = new System.Drawing.Point(4, 4);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(474, 251);
            this.listBox1.TabIndex = 0;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // MetaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(484, 264);
            this.Controls.Add(this.listBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(490, 100);
            this.Name = "MetaForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Image Metadata";
            this.Load += new System.EventHandler(this.MetaForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MetaForm_Closing);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Lists the first count entries of lines and skips nulls, so count must not exceed the
		/// array's length. BeginUpdate and EndUpdate avoid a redraw for each line.
		/// </summary>
		public void listItems(string[] lines, int count, string title )
		{
			this.Text = "Image Metadata:  " + title;
			listBox1.BeginUpdate();
			listBox1.Items.Clear();
			for (int i = 0; i < count; i++)
				if (lines[i] != null) listBox1.Items.Add(lines[i]);
			listBox1.EndUpdate();
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Opens where it was last closed, as HistoForm does, under the same key. A first run
		/// opens at the top-left with the designer's size.
		/// </summary>
		private void MetaForm_Load(object sender, System.EventArgs e)
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\PixelWrench2");
			string left = (string) key.GetValue("MetaLeft");
			string top = (string) key.GetValue("MetaTop");
			string width = (string) key.GetValue("MetaWidth");
			string height = (string) key.GetValue("MetaHeight");
			key.Close();
			this.Left = Convert.ToInt16(left);
			this.Top = Convert.ToInt16(top);
			if (width != null) this.Size = new Size(Convert.ToInt16(width), Convert.ToInt16(height));
		}

		private void MetaForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\PixelWrench2");
			key.SetValue("MetaLeft", this.Left.ToString());
			key.SetValue("MetaTop", this.Top.ToString());
			key.SetValue("MetaWidth", this.Width.ToString());
			key.SetValue("MetaHeight", this.Height.ToString());
			key.Close();
		}
 
	}
}
