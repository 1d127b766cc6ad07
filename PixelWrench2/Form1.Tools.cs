using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// The edit tools and histogram windows, clone, white balance and the clipboard filters.
	/// </summary>
	public partial class Form1
	{
		partial void IndexToolsPaint();

		/// <summary>
		/// Called when the active image or its selection changes: the open tools take the new
		/// picture, and any tool preview on the image windows is dropped.
		/// </summary>
		partial void EditToolsUpdate(Kid k)
		{
			foreach (Form f in this.MdiChildren)
			{
				Kid other = f as Kid;
				if ((other != null) && (other.preview != null))
				{
					other.preview = null;
					other.Invalidate();
				}
			}
			if ((etools != null) && (etools.Visible == true))
			{
				etools.SendUpdateToEdit(k.map, k.rect, k.region);
				// SendUpdateToEdit leaves the repaint to its caller.
				etools.Invalidate(true);
			}
			if ((histo != null) && (histo.Visible == true)) histo.SendToHisto(k.map, k.rect, k.region);
		}

		private void edittools_Click(object sender, System.EventArgs e)
		{
			if ((kid == null) || kid.IsDisposed) return;

			if ((etools == null) || (etools.Visible == false))
			{
				etools = new EditTools();
				// EditTools repaints its owner for the preview and for Ok.
				etools.Owner = this;
				etools.Show();
			}
			etools.SendToEdit(kid.map, kid.rect, kid.region);
			etools.Activate();
		}

		private void openhisto_Click(object sender, System.EventArgs e)
		{
			if ((kid == null) || kid.IsDisposed) return;

			if ((histo == null) || (histo.Visible == false))
			{
				histo = new HistoForm();
				histo.Owner = this;
				histo.Show();
			}
			histo.SendToHisto(kid.map, kid.rect, kid.region);
		}

		/// <summary>
		/// EditTools sets TalkBack.activeForm to 1 and invalidates this form: Ok commits its
		/// result into the active image with undo, otherwise its preview is shown there. 2 is the
		/// index tools' turn.
		/// </summary>
		private void Form1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if ((TalkBack.activeForm == 1) && (etools != null) && (kid != null) && !kid.IsDisposed)
			{
				if (etools.edit_accept && etools.Visible)
				{
					Bitmap b = etools.GetFromEdit();
					kid.preview = null;
					kid.SaveUndo();
					// A copy, since EditTools goes on working on the bitmap it hands out.
					kid.SetMap(b.Clone(new Rectangle(0, 0, b.Width, b.Height), b.PixelFormat));
					etools.edit_accept = false;
				}
				else
				{
					kid.preview = etools.Visible ? etools.GetTempFromEdit() : null;
					kid.Invalidate();
				}
			}
			if (TalkBack.activeForm == 2)
			{
				IndexToolsPaint();
			}
			TalkBack.activeForm = 0;
		}

		/// <summary>
		/// Clone on: the source is the active image where the mouse last was (for the right-click
		/// menu, where it was clicked); a left drag then paints from it. Clone again turns it off.
		/// </summary>
		private void clone_Click(object sender, System.EventArgs e)
		{
			if (TalkBack.get_Cloneing() || (kid == null) || kid.IsDisposed)
			{
				TalkBack.SetCloneing(false);
			}
			else
			{
				TalkBack.SetCloneSource((Bitmap)kid.map.Clone(), TalkBack.Xpos, TalkBack.Ypos);
				TalkBack.SetCloneing(true);
			}
			clone.Checked = TalkBack.get_Cloneing();
			clone2.Checked = TalkBack.get_Cloneing();
		}

		private void white_balance_Click(object sender, System.EventArgs e)
		{
			if ((kid == null) || kid.IsDisposed) return;

			// graf3 averages the selection's cast and takes it out of the whole picture.
			kid.SaveUndo();
			LateBind.CallDLL("Graf3.dll", "whitebalance", kid.map, kid.rect, kid.region, 0, 0, true, true, true, false);
			kid.SetMap(kid.map);
		}

		/// <summary>
		/// The bitmap copy and paste keep in process (Mono holds none under DataFormats.Bitmap),
		/// in the active image's format, or null.
		/// </summary>
		private Bitmap ClipboardMap()
		{
			IDataObject data_thing = Clipboard.GetDataObject();
			if ((kid == null) || kid.IsDisposed || (data_thing == null) || !data_thing.GetDataPresent(typeof(Bitmap).FullName))
			{
				return null;
			}
			Bitmap clip = (Bitmap)data_thing.GetData(typeof(Bitmap).FullName);
			return clip.Clone(new Rectangle(0, 0, clip.Width, clip.Height), kid.map.PixelFormat);
		}

		/// <summary>
		/// Runs a two-bitmap graf3 filter with the clipboard image as the second operand, on the
		/// part of the selection both pictures cover.
		/// </summary>
		private void ClipboardFilter(string op, bool r, bool g, bool b)
		{
			Bitmap clip = ClipboardMap();
			if (clip == null) return;

			Rectangle area = Rectangle.Intersect(kid.rect, new Rectangle(0, 0, clip.Width, clip.Height));
			kid.SaveUndo();
			LateBind.CallDLL2("Graf3.dll", op, kid.map, clip, area, kid.region, r, g, b);
			kid.SetMap(kid.map);
		}

		private void subtractItem_Click(object sender, System.EventArgs e)
		{
			ClipboardFilter("subtract", true, true, true);
		}

		/// <summary>
		/// Blends the clipboard image in, fading towards the selection's edges.
		/// </summary>
		private void paste5_Click(object sender, System.EventArgs e)
		{
			ClipboardFilter("paste_gradient", true, true, true);
		}

		/// <summary>
		/// The difference of the image and the clipboard image, 127 where they agree.
		/// </summary>
		private void paste7_Click(object sender, System.EventArgs e)
		{
			ClipboardFilter("difference", true, true, true);
		}

		/// <summary>
		/// Pastes one channel of the clipboard image, picked by the R, G or B item.
		/// </summary>
		private void paste6_Click(object sender, System.EventArgs e)
		{
			ClipboardFilter("buildplanes", sender == red_item, sender == green_item, sender == blue_item);
		}

		/// <summary>
		/// Pastes the clipboard image at the selection's corner, inside the selection. With the
		/// transparency preference on, pixels of TalkBack.color are left out; drop_transparency
		/// (percent) lets the picture below show through.
		/// </summary>
		private void paste4_Click(object sender, System.EventArgs e)
		{
			Bitmap clip = ClipboardMap();
			if (clip == null) return;

			if (TalkBack.do_transparent)
			{
				// Keyed per pixel: Mono's MakeTransparent, like SetColorKey, leaves them white.
				clip = EditTools.ColorKey(clip, TalkBack.color, TalkBack.color);
			}
			ColorMatrix mat = new ColorMatrix();
			mat.Matrix33 = (100 - TalkBack.drop_transparency) / 100;
			ImageAttributes ia = new ImageAttributes();
			ia.SetColorMatrix(mat, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

			kid.SaveUndo();
			Graphics g = Graphics.FromImage(kid.map);
			g.SetClip(kid.rect);
			if (kid.region != null)
			{
				g.SetClip(kid.region, CombineMode.Intersect);
			}
			g.DrawImage(clip, new Rectangle(kid.rect.X, kid.rect.Y, clip.Width, clip.Height), 0, 0, clip.Width, clip.Height, GraphicsUnit.Pixel, ia);
			g.Dispose();
			kid.SetMap(kid.map);
		}
	}
}
