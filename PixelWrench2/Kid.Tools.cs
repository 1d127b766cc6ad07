using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// What the image window does under the mouse besides selecting: the text stamp (left click)
	/// while the edit tools' text tab is chosen, clone painting (left drag) while clone is on, and
	/// the special tool of the preferences (1 smear, 2 desaturate, 3 saturate, 4 blur, 5 pick)
	/// with Ctrl held (ctrl_key, which the main window's keys set); the brushes are round and
	/// TalkBack.clone_width wide.
	/// </summary>
	public partial class Kid
	{
		private bool tool_down;
		// The stroke clones (left button with clone on) rather than using the special tool.
		private bool tool_clone;
		private Point tool_last;
		// Source minus target of the clone brush; with cloneAligned it is kept for later strokes.
		private static Size clone_offset;
		private static Bitmap clone_offset_for;

		partial void ToolMouseDown(Point p, MouseEventArgs e, ref bool handled)
		{
			if ((e.Button == MouseButtons.Left) && TalkBack.setting_text)
			{
				StampText(p);
				handled = true;
				return;
			}
			tool_clone = (e.Button == MouseButtons.Left) && TalkBack.get_Cloneing();
			if (tool_clone || ((e.Button == MouseButtons.Left) && ctrl_key))
			{
				if (tool_clone && (!TalkBack.cloneAligned || (clone_offset_for != TalkBack.get_CloneSource())))
				{
					clone_offset = new Size(TalkBack.cloneX - p.X, TalkBack.cloneY - p.Y);
					clone_offset_for = TalkBack.get_CloneSource();
				}
				SaveUndo();
				tool_down = true;
				tool_last = p;
				Brush(p);
				handled = true;
			}
		}

		partial void ToolMouseMove(Point p, MouseEventArgs e, ref bool handled)
		{
			// Where the mouse was last in an image, for clone's source point.
			TalkBack.Xpos = p.X;
			TalkBack.Ypos = p.Y;
			if (tool_down)
			{
				Brush(p);
				tool_last = p;
				handled = true;
			}
		}

		partial void ToolMouseUp(Point p, MouseEventArgs e, ref bool handled)
		{
			if (tool_down)
			{
				tool_down = false;
				handled = true;
				SetMap(map);
			}
		}

		private void StampText(Point p)
		{
			if ((TalkBack.edit_text == null) || (TalkBack.edit_text.Length == 0) || (TalkBack.edit_font == null))
			{
				return;
			}
			SaveUndo();
			Graphics g = Graphics.FromImage(map);
			SolidBrush b = new SolidBrush(TalkBack.font_color);
			g.DrawString(TalkBack.edit_text, TalkBack.edit_font, b, p.X, p.Y);
			b.Dispose();
			g.Dispose();
			SetMap(map);
		}

		/// <summary>
		/// One dab of the clone brush or the special tool at p.
		/// </summary>
		private void Brush(Point p)
		{
			int w = Math.Max(TalkBack.clone_width, 1);
			Rectangle bounds = new Rectangle(0, 0, map.Width, map.Height);
			Rectangle dab = new Rectangle(p.X - (w / 2), p.Y - (w / 2), w, w);
			GraphicsPath gp = new GraphicsPath();
			gp.AddEllipse(dab);
			Region round = new Region(gp);
			Rectangle area = Rectangle.Intersect(dab, bounds);
			if (area.Width <= 0 || area.Height <= 0)
			{
				return;
			}

			if (tool_clone)
			{
				Bitmap src = TalkBack.get_CloneSource();
				Point s = p + clone_offset;
				CopyDab(src, new Rectangle(s.X - (w / 2), s.Y - (w / 2), w, w), dab, round, 1f);
			}
			else if (TalkBack.special_tool == 1)
			{
				// Smear: the paint under the last position is dragged half-way along.
				CopyDab(map, new Rectangle(tool_last.X - (w / 2), tool_last.Y - (w / 2), w, w), dab, round, 0.5f);
			}
			else if (TalkBack.special_tool == 2)
			{
				LateBind.CallDLL("Graf3.dll", "saturation", map, area, round, 90, 0, true, true, true, false);
			}
			else if (TalkBack.special_tool == 3)
			{
				LateBind.CallDLL("Graf3.dll", "saturation", map, area, round, 110, 0, true, true, true, false);
			}
			else if (TalkBack.special_tool == 4)
			{
				LateBind.CallDLL("Graf3.dll", "mean", map, area, round, 0, 0, true, true, true, false);
			}
			else if ((TalkBack.special_tool == 5) && bounds.Contains(p))
			{
				TalkBack.color = map.GetPixel(p.X, p.Y);
				if ((parent.userform != null) && parent.userform.Visible) parent.userform.UpdateColorButton();
			}
			Invalidate();
		}

		/// <summary>
		/// Draws the part of src under from onto the picture at to, inside the round brush, with
		/// the given opacity.
		/// </summary>
		private void CopyDab(Bitmap src, Rectangle from, Rectangle to, Region round, float opacity)
		{
			Rectangle part = Rectangle.Intersect(from, new Rectangle(0, 0, src.Width, src.Height));
			if (part.Width <= 0 || part.Height <= 0)
			{
				return;
			}
			// A copy, since the source may be the picture being drawn on.
			Bitmap patch = src.Clone(part, src.PixelFormat);
			ColorMatrix mat = new ColorMatrix();
			mat.Matrix33 = opacity;
			ImageAttributes ia = new ImageAttributes();
			ia.SetColorMatrix(mat, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			Graphics g = Graphics.FromImage(map);
			g.SetClip(round, CombineMode.Replace);
			Rectangle dest = new Rectangle(to.X + (part.X - from.X), to.Y + (part.Y - from.Y), part.Width, part.Height);
			g.DrawImage(patch, dest, 0, 0, part.Width, part.Height, GraphicsUnit.Pixel, ia);
			g.Dispose();
			patch.Dispose();
		}
	}
}
