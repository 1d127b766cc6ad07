using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// Prints a picture on one page, fitted inside the margins, and shows that page first. The
	/// page is drawn by the same code for the preview and for the printer; with no printer
	/// installed the preview uses a Letter page with inch margins and the Print button stays off.
	/// </summary>
	public class PrintForm : Form
	{
		private PictureBox preview_box;
		private Button print_btn;
		private PrintDocument doc;
		private Bitmap image;

		public PrintForm(Bitmap image, string title)
		{
			this.image = image;
			this.doc = new PrintDocument();
			this.doc.DocumentName = title;
			this.doc.PrintPage += new PrintPageEventHandler(this.doc_PrintPage);
			this.preview_box = new PictureBox();
			this.print_btn = new Button();
			this.print_btn.Dock = DockStyle.Top;
			this.print_btn.Text = "Print";
			this.print_btn.Click += new System.EventHandler(this.print_btn_Click);
			this.preview_box.Dock = DockStyle.Fill;
			this.preview_box.SizeMode = PictureBoxSizeMode.Zoom;
			this.preview_box.BackColor = Color.Gray;
			this.ClientSize = new Size(425, 600);
			this.Controls.Add(this.preview_box);
			this.Controls.Add(this.print_btn);
			this.ShowInTaskbar = false;
			this.Text = "Print: " + title;

			// Page and margins in hundredths of an inch, as PrintPageEventArgs gives them.
			Rectangle page = new Rectangle(0, 0, 850, 1100);
			Rectangle margins = new Rectangle(100, 100, 650, 900);
			this.print_btn.Enabled = PrinterSettings.InstalledPrinters.Count > 0;
			if (this.print_btn.Enabled)
			{
				page = this.doc.DefaultPageSettings.Bounds;
				Margins m = this.doc.DefaultPageSettings.Margins;
				margins = new Rectangle(m.Left, m.Top, page.Width - m.Left - m.Right, page.Height - m.Top - m.Bottom);
			}
			else this.print_btn.Text = "Print (no printer installed)";

			Bitmap sheet = new Bitmap(page.Width, page.Height);
			Graphics g = Graphics.FromImage(sheet);
			g.Clear(Color.White);
			DrawPage(g, margins);
			g.Dispose();
			this.preview_box.Image = sheet;
		}

		/// <summary>
		/// The picture as large as fits inside the margins, its shape kept, centred.
		/// </summary>
		private void DrawPage(Graphics g, Rectangle margins)
		{
			float s = Math.Min((float)margins.Width / image.Width, (float)margins.Height / image.Height);
			int w = (int)(image.Width * s);
			int h = (int)(image.Height * s);
			g.DrawImage(image, margins.X + (margins.Width - w) / 2, margins.Y + (margins.Height - h) / 2, w, h);
		}

		private void doc_PrintPage(object sender, PrintPageEventArgs e)
		{
			DrawPage(e.Graphics, e.MarginBounds);
			e.HasMorePages = false;
		}

		private void print_btn_Click(object sender, System.EventArgs e)
		{
			doc.Print();
		}
	}
}
