using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// The MDI image window. It holds one picture, its selection in image pixels, one undo step,
	/// the file name and the property items, and draws the picture at its zoom the way EditTools
	/// draws its preview (TalkBack.renderquality and monitor_gamma).
	/// </summary>
	public partial class Kid : Form
	{
		public Form1 parent;
		public Bitmap map;
		public Rectangle rect;
		public Region region;
		public string file_name;
		public PropertyItem[] props;
		public Bitmap preview;
		public float zoom;
		/// <summary>
		/// menuItem16's check ("Paste As Raw") for a clipboard image, false otherwise: the pixels hold
		/// a raw mosaic, read as 10-bit values the way Index2 reads them (5 * green - blue), so the
		/// status bar shows that value.
		/// </summary>
		public bool raw;
		public bool ctrl_key;

		// The dragged rectangle; rect and region are made from it. Empty when nothing is selected.
		private Rectangle sel;
		private Point drag_start;
		private bool dragging;
		private Bitmap undomap;

		public Kid(Form1 parent, Bitmap image, int number, string name, string dir, PropertyItem[] props, bool raw)
		{
			this.parent = parent;
			this.map = image;
			this.file_name = name;
			this.props = props;
			this.raw = raw;
			this.zoom = 1;
			this.rect = new Rectangle(0, 0, image.Width, image.Height);
			this.region = null;

			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.AutoScroll = true;
			this.AutoScrollMinSize = image.Size;
			this.BackColor = Color.DimGray;
			this.MdiParent = parent;
			this.Text = System.IO.Path.GetFileName(name);
			this.ClientSize = new Size(Math.Min(image.Width, 640), Math.Min(image.Height, 480));

			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Kid_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Kid_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Kid_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Kid_MouseUp);
			this.Activated += new System.EventHandler(this.Kid_Activated);
			this.Closed += new System.EventHandler(this.Kid_Closed);
		}

		partial void ToolMouseDown(Point p, MouseEventArgs e, ref bool handled);
		partial void ToolMouseMove(Point p, MouseEventArgs e, ref bool handled);
		partial void ToolMouseUp(Point p, MouseEventArgs e, ref bool handled);

		/// <summary>
		/// Client coordinates to image pixels, through the scroll position and the zoom.
		/// </summary>
		public Point ToImage(Point client)
		{
			return new Point((int)Math.Floor((client.X - this.AutoScrollPosition.X) / zoom),
				(int)Math.Floor((client.Y - this.AutoScrollPosition.Y) / zoom));
		}

		private Rectangle ToClient(Rectangle r)
		{
			return new Rectangle((int)(r.X * zoom) + this.AutoScrollPosition.X, (int)(r.Y * zoom) + this.AutoScrollPosition.Y,
				(int)(r.Width * zoom), (int)(r.Height * zoom));
		}

		public void SaveUndo()
		{
			undomap = map.Clone(new Rectangle(0, 0, map.Width, map.Height), map.PixelFormat);
		}

		public void Undo()
		{
			if (undomap == null) return;
			Bitmap b = undomap;
			undomap = null;
			SetMap(b);
		}

		/// <summary>
		/// Replaces the picture. A new size drops the selection, since it no longer fits.
		/// </summary>
		public void SetMap(Bitmap b)
		{
			if (b.Size != map.Size)
			{
				sel = Rectangle.Empty;
				rect = new Rectangle(0, 0, b.Width, b.Height);
				region = null;
			}
			map = b;
			this.AutoScrollMinSize = new Size((int)(map.Width * zoom), (int)(map.Height * zoom));
			this.Invalidate();
			parent.KidChanged(this);
		}

		public void SetZoom(float z)
		{
			zoom = z;
			this.AutoScrollMinSize = new Size((int)(map.Width * zoom), (int)(map.Height * zoom));
			this.Invalidate();
		}

		/// <summary>
		/// A plain rectangle becomes the whole picture less that rectangle, and back again. With
		/// nothing selected there is nothing to invert.
		/// </summary>
		public void InvertSelection()
		{
			if (sel.IsEmpty) return;
			if (region == null)
			{
				rect = new Rectangle(0, 0, map.Width, map.Height);
				region = new Region(rect);
				region.Exclude(sel);
			}
			else
			{
				region = null;
				rect = sel;
			}
			this.Invalidate();
			parent.KidChanged(this);
		}

		/// <summary>
		/// The selection as a path, in image pixels or, with screen true, in client pixels.
		/// </summary>
		public GraphicsPath SelectionPath(bool screen)
		{
			GraphicsPath path = new GraphicsPath();
			if (region != null) path.AddRectangle(screen ? ToClient(rect) : rect);
			if (!sel.IsEmpty) path.AddRectangle(screen ? ToClient(sel) : sel);
			return path;
		}

		// Mono does not always raise the parent's MdiChildActivate when a window is clicked, but
		// it does raise the window's own Activated.
		private void Kid_Activated(object sender, System.EventArgs e)
		{
			parent.KidChanged(this);
		}

		// A closed window is no longer the one the menus work on; the next one activated takes its place.
		private void Kid_Closed(object sender, System.EventArgs e)
		{
			if (parent.kid == this) parent.kid = null;
		}

		private void Kid_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Bitmap b = preview != null ? preview : map;
			Graphics g = e.Graphics;
			g.InterpolationMode = (InterpolationMode) TalkBack.renderquality;
			ImageAttributes ia = new ImageAttributes();
			ia.SetGamma(TalkBack.monitor_gamma, ColorAdjustType.Bitmap);
			Rectangle dst = new Rectangle(this.AutoScrollPosition.X, this.AutoScrollPosition.Y, (int)(b.Width * zoom), (int)(b.Height * zoom));
			g.DrawImage(b, dst, 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, ia);

			if (!sel.IsEmpty) ControlPaint.DrawFocusRectangle(g, ToClient(sel), Color.White, Color.Black);
			if (region != null) ControlPaint.DrawFocusRectangle(g, ToClient(rect), Color.White, Color.Black);
		}

		private void Kid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point p = ToImage(new Point(e.X, e.Y));
			bool handled = false;
			ToolMouseDown(p, e, ref handled);
			if (handled || e.Button != MouseButtons.Left) return;
			dragging = true;
			drag_start = p;
		}

		private void Kid_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point p = ToImage(new Point(e.X, e.Y));
			TalkBack.Xpos = p.X;
			TalkBack.Ypos = p.Y;
			TalkBack.StatBarText("X: " + p.X + "  Y: " + p.Y, 1);
			if (p.X >= 0 && p.Y >= 0 && p.X < map.Width && p.Y < map.Height)
			{
				Color c = map.GetPixel(p.X, p.Y);
				if (raw) TalkBack.StatBarText("Raw: " + (c.G * 5 - c.B), 2);
				else TalkBack.StatBarText("R: " + c.R + "  G: " + c.G + "  B: " + c.B, 2);
			}
			if (TalkBack.spying && TalkBack.spysize > 0)
			{
				// The patch under the cursor, cut to the picture; the spyglass magnifies it.
				Rectangle r = new Rectangle(p.X - TalkBack.spysize / 2, p.Y - TalkBack.spysize / 2, TalkBack.spysize, TalkBack.spysize);
				r.Intersect(new Rectangle(0, 0, map.Width, map.Height));
				if (!r.IsEmpty) TalkBack.SpyboxImage(map.Clone(r, map.PixelFormat));
			}

			bool handled = false;
			ToolMouseMove(p, e, ref handled);
			if (handled || !dragging) return;
			sel = Rectangle.FromLTRB(Math.Min(drag_start.X, p.X), Math.Min(drag_start.Y, p.Y), Math.Max(drag_start.X, p.X), Math.Max(drag_start.Y, p.Y));
			TalkBack.StatBarText(sel.Width + " x " + sel.Height, 3);
			this.Invalidate();
		}

		private void Kid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point p = ToImage(new Point(e.X, e.Y));
			bool handled = false;
			ToolMouseUp(p, e, ref handled);
			if (handled || !dragging) return;
			dragging = false;
			// The part of the drag that lies outside the picture is dropped; a click, or a drag
			// wholly outside, selects nothing, which means the whole picture.
			sel = Rectangle.FromLTRB(Math.Min(drag_start.X, p.X), Math.Min(drag_start.Y, p.Y), Math.Max(drag_start.X, p.X), Math.Max(drag_start.Y, p.Y));
			sel.Intersect(new Rectangle(0, 0, map.Width, map.Height));
			if (sel.Width == 0 || sel.Height == 0) sel = Rectangle.Empty;
			rect = sel.IsEmpty ? new Rectangle(0, 0, map.Width, map.Height) : sel;
			region = null;
			this.Invalidate();
			parent.KidChanged(this);
		}
	}
}
