using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PixelWrench2
{
	/// <summary>
	/// The File, Edit and View jobs on the image windows.
	/// </summary>
	public partial class Form1
	{
		partial void EditToolsUpdate(Kid k);
		partial void IndexToolsUpdate(Kid k);
		partial void ReadCameraFile(string path, ref Bitmap b);

		/// <summary>
		/// Makes k the window the menus work on and tells the tool windows.
		/// </summary>
		public void KidChanged(Kid k)
		{
			kid = k;
			this_file = k.file_name;
			TalkBack.ActiveImage.active_map = k.map;
			TalkBack.ActiveImage.active_rect = k.rect;
			TalkBack.ActiveImage.active_path = k.SelectionPath(false);
			TalkBack.ActiveImage.active_scrn_path = k.SelectionPath(true);
			if ((meta != null) && meta.Visible) ListMeta(k);
			EditToolsUpdate(k);
			IndexToolsUpdate(k);
		}

		private void Form1_MdiChildActivate(object sender, System.EventArgs e)
		{
			Kid k = this.ActiveMdiChild as Kid;
			if (k != null) KidChanged(k);
			else kid = null;
		}

		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (kid == null) return;
			kid.ctrl_key = e.Control;
		}

		// As in EditTools, releasing any key clears it.
		private void Form1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (kid == null) return;
			kid.ctrl_key = false;
		}

		/// <summary>
		/// Reads a picture file into a 24bpp (or 32bpp with alpha) copy, so the file is not held
		/// open. Returns null and says so in the status bar when the file cannot be read.
		/// </summary>
		private Bitmap ReadImage(string name, out PropertyItem[] pix_props)
		{
			Bitmap b = null;
			pix_props = new PropertyItem[0];
			try
			{
				ReadCameraFile(name, ref b);
				if (b != null) return b;
				using (Bitmap src = new Bitmap(new MemoryStream(System.IO.File.ReadAllBytes(name))))
				{
					PixelFormat f = (src.PixelFormat == PixelFormat.Format32bppArgb) ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
					b = src.Clone(new Rectangle(0, 0, src.Width, src.Height), f);
					// libgdiplus' Clone keeps an indexed format (a GIF, a palette PNG), whose pixels
					// SetPixel and the filters cannot write, so such a picture is drawn instead.
					if (b.PixelFormat != f)
					{
						b = new Bitmap(src.Width, src.Height, f);
						using (Graphics g = Graphics.FromImage(b)) g.DrawImage(src, 0, 0, src.Width, src.Height);
					}
					pix_props = src.PropertyItems;
				}
			}
			catch (Exception ex)
			{
				TalkBack.StatBarText("Cannot open " + name + ": " + ex.Message, 1);
			}
			return b;
		}

		private bool OpenImage(string name)
		{
			PropertyItem[] pix_props;
			Bitmap b = ReadImage(name, out pix_props);
			if (b == null) return false;
			numkids++;
			// Only clipboard images follow menuItem16 ("Paste As Raw"); files open as plain pictures.
			kid = new Kid(this, b, numkids, name, this_dir, pix_props, false);
			kid.Show();
			this_file = name;
			OpenDir = Path.GetDirectoryName(name);
			return true;
		}

		private void open_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.Filter = "Images|*.bmp;*.jpg;*.jpeg;*.tif;*.tiff;*.TIF;*.png;*.gif;*.RAW;*.raw;*.DCM;*.dcm|All files|*.*";
			if (OpenDir != null) openFileDialog1.InitialDirectory = OpenDir;
			if (openFileDialog1.ShowDialog() != DialogResult.OK) return;
			foreach (string name in openFileDialog1.FileNames)
				if (OpenImage(name)) managemenu(name);
		}

		// The recent list: each item's text is a path.
		private void op1_Click(object sender, System.EventArgs e)
		{
			OpenImage(((MenuItem)sender).Text);
		}

		private void Form1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			string[] names = (string[])e.Data.GetData(DataFormats.FileDrop);
			if (names == null) return;
			foreach (string name in names)
				if (OpenImage(name)) managemenu(name);
		}

		// The files named on the command line open once this window is on screen.
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (args == null) return;
			foreach (string name in args)
				if (OpenImage(Path.GetFullPath(name))) managemenu(Path.GetFullPath(name));
		}

		/// <summary>
		/// Reads the active window's file again into the same window; Undo brings back what was there.
		/// </summary>
		private void reopen_Click(object sender, System.EventArgs e)
		{
			if ((kid == null) || !System.IO.File.Exists(this_file)) return;
			PropertyItem[] pix_props;
			Bitmap b = ReadImage(this_file, out pix_props);
			if (b == null) return;
			kid.SaveUndo();
			kid.props = pix_props;
			kid.SetMap(b);
		}

		/// <summary>
		/// Writes the window's picture in the format its extension names: JPEG at
		/// TalkBack.jpegquality, TIFF with TalkBack.tif_compression (2 LZW, 6 none), others plainly.
		/// The text property items and the comment (ImageDescription) go with it. Returns false,
		/// and says so in the status bar, when the file cannot be written.
		/// </summary>
		private bool SaveImage(Kid k, string name)
		{
			string ext = Path.GetExtension(name).ToLower();
			// libgdiplus takes property items only on a bitmap read from a file or stream, so the
			// copy is made through one; it writes only text items back into a file (a copied
			// numeric TIFF layout tag corrupts its TIFF writer), so the others are left to the encoder.
			MemoryStream ms = new MemoryStream();
			k.map.Save(ms, ImageFormat.Png);
			Bitmap b = new Bitmap(ms);
			foreach (PropertyItem p in k.props)
				if (p.Type == 2) b.SetPropertyItem(p);
			if ((TalkBack.image_comment != null) && (TalkBack.image_comment.Length > 0))
			{
				PropertyItem c = (PropertyItem)Activator.CreateInstance(typeof(PropertyItem), true);
				c.Id = 0x010E;
				c.Type = 2;
				c.Value = System.Text.Encoding.ASCII.GetBytes(TalkBack.image_comment + "\0");
				c.Len = c.Value.Length;
				b.SetPropertyItem(c);
			}

			EncoderParameters ep = new EncoderParameters(1);
			string mime = null;
			if ((ext == ".jpg") || (ext == ".jpeg"))
			{
				mime = "image/jpeg";
				ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)TalkBack.jpegquality);
			}
			if ((ext == ".tif") || (ext == ".tiff"))
			{
				mime = "image/tiff";
				ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)TalkBack.tif_compression);
			}
			try
			{
				if (mime != null)
				{
					foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
						if (codec.MimeType == mime) b.Save(name, codec, ep);
				}
				else if (ext == ".png") b.Save(name, ImageFormat.Png);
				else if (ext == ".gif") b.Save(name, ImageFormat.Gif);
				else b.Save(name, ImageFormat.Bmp);
			}
			catch (Exception ex)
			{
				TalkBack.StatBarText("Cannot save " + name + ": " + ex.Message, 1);
				return false;
			}
			finally
			{
				b.Dispose();
			}
			return true;
		}

		private void save_Click(object sender, System.EventArgs e)
		{
			if (kid == null) return;
			// A window with no file, or from a camera file (.RAW, .DCM, written by their own items),
			// is saved through Save As in a picture format.
			string[] formats = { ".jpg", ".jpeg", ".tif", ".tiff", ".png", ".gif", ".bmp" };
			if (!System.IO.File.Exists(kid.file_name) || (Array.IndexOf(formats, Path.GetExtension(kid.file_name).ToLower()) < 0))
			{
				saveAs_Click(sender, e);
				return;
			}
			SaveImage(kid, kid.file_name);
		}

		private void saveAs_Click(object sender, System.EventArgs e)
		{
			if (kid == null) return;
			saveFileDialog1.Filter = "JPEG|*.jpg|TIFF|*.tif|PNG|*.png|BMP|*.bmp|GIF|*.gif";
			if (SaveDir != null) saveFileDialog1.InitialDirectory = SaveDir;
			if (saveFileDialog1.ShowDialog() != DialogResult.OK) return;
			SaveAs(kid, saveFileDialog1.FileName);
		}

		private void SaveAs(Kid k, string name)
		{
			if (!SaveImage(k, name)) return;
			SaveDir = Path.GetDirectoryName(name);
			k.file_name = name;
			k.Text = Path.GetFileName(name);
			this_file = name;
			managemenu(name);
		}

		private void undo_Click(object sender, System.EventArgs e)
		{
			if (kid != null) kid.Undo();
		}

		/// <summary>
		/// The selection's bounds go to the clipboard under the format Mono keeps a bitmap in
		/// (typeof(Bitmap).FullName), which paste_Click reads.
		/// </summary>
		private void copy_Click(object sender, System.EventArgs e)
		{
			if (kid == null) return;
			Bitmap b = kid.map.Clone(kid.rect, kid.map.PixelFormat);
			DataObject d = new DataObject();
			d.SetData(typeof(System.Drawing.Bitmap).FullName, b);
			Clipboard.SetDataObject(d, false);
		}

		private void crop_Click(object sender, System.EventArgs e)
		{
			if (kid == null) return;
			Bitmap b = kid.map.Clone(kid.rect, kid.map.PixelFormat);
			kid.SaveUndo();
			kid.SetMap(b);
		}

		private void invert_selection2_Click(object sender, System.EventArgs e)
		{
			if (kid != null) kid.InvertSelection();
		}

		// Both items: zoom_in doubles, zoom_out halves, between 1/16 and 16.
		private void zoom_in_Click(object sender, System.EventArgs e)
		{
			if (kid == null) return;
			if ((sender == zoom_in) && (kid.zoom < 16)) kid.SetZoom(kid.zoom * 2);
			if ((sender == zoom_out) && (kid.zoom > 0.0625f)) kid.SetZoom(kid.zoom / 2);
		}

		private void ShowMeta_Click(object sender, System.EventArgs e)
		{
			if ((meta == null) || meta.IsDisposed)
			{
				meta = new MetaForm();
				meta.Owner = this;
			}
			meta.Show();
			if (kid != null) ListMeta(kid);
		}

		/// <summary>
		/// One line for the picture, then one per property item: its tag number and its value,
		/// text as text, numbers as numbers.
		/// </summary>
		private void ListMeta(Kid k)
		{
			string[] lines = new string[k.props.Length + 1];
			lines[0] = k.map.Width + " x " + k.map.Height + "  " + k.map.PixelFormat;
			for (int i = 0; i < k.props.Length; i++)
			{
				PropertyItem p = k.props[i];
				string v = "";
				byte[] d = p.Value;
				if (p.Type == 2) v = System.Text.Encoding.ASCII.GetString(d).TrimEnd('\0');
				else if (p.Type == 3) for (int j = 0; j + 1 < d.Length; j += 2) v += BitConverter.ToUInt16(d, j) + " ";
				else if ((p.Type == 4) || (p.Type == 9)) for (int j = 0; j + 3 < d.Length; j += 4) v += BitConverter.ToInt32(d, j) + " ";
				else if ((p.Type == 5) || (p.Type == 10)) for (int j = 0; j + 7 < d.Length; j += 8) v += BitConverter.ToInt32(d, j) + "/" + BitConverter.ToInt32(d, j + 4) + " ";
				else v = d.Length + " bytes";
				lines[i + 1] = "0x" + p.Id.ToString("X4") + ": " + v;
			}
			meta.listItems(lines, lines.Length, k.Text);
		}

		private void ShowSpy_Click(object sender, System.EventArgs e)
		{
			if ((spy == null) || spy.IsDisposed)
			{
				spy = new Spyglass();
				spy.Owner = this;
			}
			spy.Show();
		}

		private void ShowFOV_Click(object sender, System.EventArgs e)
		{
			FovForm f = new FovForm();
			f.Owner = this;
			f.Show();
		}

		private void print_Click(object sender, System.EventArgs e)
		{
			if (kid == null) return;
			pform = new PrintForm(kid.map, kid.Text);
			pform.Owner = this;
			pform.Show();
		}
	}
}
