using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Index2;

namespace PixelWrench2
{
	/// <summary>
	/// Index tools, the camera's raw files (.RAW, .DCM) and its multi-plane TIF.
	/// </summary>
	public partial class Form1
	{
		private void openindex_Click(object sender, System.EventArgs e)
		{
			Boolean visible_check=true;

			//if already open...return
			if ((itools != null) && (itools.Visible == visible_check))
				return;
			itools=new IndexTools();
			itools.Owner=this;
			itools.Show();
			if (kid != null) itools.SendToIndex(kid.map, kid.rect, kid.region);
		}

		partial void IndexToolsUpdate(Kid k)
		{
			if ((itools != null) && itools.Visible) itools.SendToIndex(k.map, k.rect, k.region);
		}

		// Form1_Paint calls this for TalkBack.activeForm 2: the index tools' preview is shown, or
		// on Ok their result becomes the image.
		partial void IndexToolsPaint()
		{
			TalkBack.activeForm = 0;
			if ((kid == null) || kid.IsDisposed || (itools == null))
				return;
			if (itools.index_accept)
			{
				kid.preview = null;
				kid.SaveUndo();
				kid.SetMap(itools.GetFromIndex());
			}
			else
			{
				kid.preview = itools.GetTempFromIndex();
			}
			kid.Invalidate();
		}

		// The camera files open as grey images: .RAW and .DCM stretched from their smallest to
		// their largest value, the multi-plane TIF through Index2's TIF readers. Anything else is left to
		// GDI+.
		partial void ReadCameraFile(string path, ref Bitmap b)
		{
			string ext = Path.GetExtension(path).ToUpper();
			if (ext == ".RAW") b = ReadRaw(path);
			if (ext == ".DCM") b = ReadDCM(path);
			if ((ext == ".TIF") || (ext == ".TIFF")) b = ReadMcaTif(path);
		}

		/// <summary>
		/// A .RAW file: 5 header words (length in words low and high; bit depth in bits 0-3 and
		/// the count of extra header words in bits 4-7; width; height), the extra words, then the
		/// pixels, two to a word at 8 bits, one at 10 and 12. Get_MaxMin checks the length and
		/// gives the range; a file whose header does not match is not opened.
		/// </summary>
		internal unsafe Bitmap ReadRaw(string path)
		{
			int max = -1, min = 0;
			if (ip == null) ip = new IndexProcess();
			ip.Get_MaxMin(path, &max, &min);
			if (max < min)
				return null;
			byte[] f = System.IO.File.ReadAllBytes(path);
			fixed (byte* p = f)
			{
				ushort* w = (ushort*)p;
				return RawToBitmap(w + 5 + ((w[2] >> 4) & 15), w[3], w[4], (w[2] & 15) == 8, min, max);
			}
		}

		/// <summary>
		/// A .DCM file: the same header, then the pixels DPCM-coded (DCM.DPCMExpandBitmap).
		/// </summary>
		internal unsafe Bitmap ReadDCM(string path)
		{
			byte[] f = System.IO.File.ReadAllBytes(path);
			long dl = 0;
			if (f.Length < 10)
				return null;
			fixed (byte* p = f)
			{
				ushort* c = (ushort*)p;
				DCM.GetDCMDataLength(c, &dl);
				if ((dl > f.Length) || (dl < 10))
					return null;
				ushort[] pix = new ushort[c[3] * c[4]];
				int max = 0, min = 5000;
				fixed (ushort* q = pix)
				{
					DCM.DPCMExpandBitmap(c, q);
					for (int i = 0; i < pix.Length; i++)
					{
						if (q[i] > max) max = q[i];
						if (q[i] < min) min = q[i];
					}
					return RawToBitmap(q, c[3], c[4], false, min, max);
				}
			}
		}

		// min..max becomes 0..255 in a grey 24bpp image
		private static unsafe Bitmap RawToBitmap(ushort* data, int wide, int high, bool bytes, int min, int max)
		{
			Bitmap b = new Bitmap(wide, high, PixelFormat.Format24bppRgb);
			BitmapData bd = b.LockBits(new Rectangle(0, 0, wide, high), ImageLockMode.WriteOnly, b.PixelFormat);
			float scale = 255f / Math.Max(1, max - min);
			for (int y = 0; y < high; y++)
			{
				byte* o = (byte*)bd.Scan0 + y * bd.Stride;
				for (int x = 0; x < wide; x++, o += 3)
				{
					int v = bytes ? ((byte*)data)[y * wide + x] : data[y * wide + x];
					o[0] = o[1] = o[2] = (byte)Math.Min(255, Math.Max(0, (v - min) * scale + 0.5f));
				}
			}
			b.UnlockBits(bd);
			return b;
		}

		// one 8-bit plane of an image: 0 red, 1 green, 2 blue, 3 the mean of the three; or the
		// 10-bit value Index2 reads from a 24-bit pixel (5 green - blue, process_color) for 4
		private static unsafe ushort[] GetPlane(Bitmap map, int plane)
		{
			Bitmap b = map.Clone(new Rectangle(0, 0, map.Width, map.Height), PixelFormat.Format24bppRgb);
			// libgdiplus' Clone keeps a 32 bpp picture's format; LockBits gives it as 24 bpp.
			BitmapData bd = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			ushort[] p = new ushort[b.Width * b.Height];
			for (int y = 0; y < b.Height; y++)
			{
				byte* o = (byte*)bd.Scan0 + y * bd.Stride;
				for (int x = 0; x < b.Width; x++, o += 3)
				{
					int v = (plane == 3) ? (o[0] + o[1] + o[2]) / 3 : (plane == 4) ? Math.Min(1023, Math.Max(0, 5 * o[1] - o[0])) : o[2 - plane];
					p[y * b.Width + x] = (ushort)v;
				}
			}
			b.UnlockBits(bd);
			b.Dispose();
			return p;
		}

		// Make AUK RAW writes a 10-bit .RAW, Make HAWK RAW the same DPCM-coded as a .DCM.
		private void makeAUKRAW_Click(object sender, System.EventArgs e)
		{
			if (kid == null)
				return;
			bool compress = (sender == makeHAWKRAW);
			saveFileDialog1.InitialDirectory = SaveDir;
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// the extension is what Open goes by
				SaveDir = Path.GetDirectoryName(saveFileDialog1.FileName);
				WriteCameraFile(Path.ChangeExtension(saveFileDialog1.FileName, compress ? ".DCM" : ".RAW"), kid.map, compress);
			}
		}

		internal static unsafe void WriteCameraFile(string path, Bitmap map, bool compress)
		{
			ushort wide = (ushort)map.Width, high = (ushort)map.Height;
			ushort[] pix = GetPlane(map, 4);
			fixed (ushort* p = pix)
			{
				if (compress)
				{
					ushort* c = global::Module1.DPCMCompressBitmap(p, 10, wide, high);
					long dl;
					DCM.GetDCMDataLength(c, &dl);
					byte[] o = new byte[dl];
					Marshal.Copy((IntPtr)c, o, 0, o.Length);
					global::Module1.delete(c);
					System.IO.File.WriteAllBytes(path, o);
					return;
				}
			}
			BinaryWriter bw = new BinaryWriter(System.IO.File.Create(path));
			int len = pix.Length + 5;
			bw.Write((ushort)len);
			bw.Write((ushort)(len >> 16));
			bw.Write((ushort)10);
			bw.Write(wide);
			bw.Write(high);
			foreach (ushort v in pix) bw.Write(v);
			bw.Close();
		}

		/// <summary>
		/// The multi-plane TIF: the 1122-byte master (TIFF header and IFD0 with a grey colour map),
		/// the first plane's pixels, then for each further plane a 524-byte slave IFD and its
		/// pixels; the colour map follows the last plane. Each IFD's values sit where Index2's structs
		/// read them. Every plane is preceded by bits_per_pixel pad bytes, as WriteTiffPlane counts.
		/// The IFDs are written here, the pixels by WriteTiffPlane.
		/// </summary>
		internal static unsafe void WriteMcaTif(string path, ushort[][] planes, int wide, int high)
		{
			int bpp = 8, len = wide * high, n = planes.Length;
			int map = 1122 + bpp + n * len + (n - 1) * (524 + bpp);
			byte[] f = new byte[map + 1536];
			BinaryWriter bw = new BinaryWriter(new MemoryStream(f));
			bw.Write((ushort)0x4949);
			bw.Write((ushort)42);
			bw.Write(8);
			WriteIfd(bw, 8, new int[,] { { 254, 4, 1, 0 }, { 256, 4, 1, wide }, { 257, 4, 1, high }, { 258, 3, 1, bpp },
				{ 259, 3, 1, 1 }, { 262, 3, 1, 3 }, { 273, 4, 1, 1122 + bpp }, { 277, 3, 1, 1 }, { 278, 4, 1, high },
				{ 279, 4, 1, len }, { 320, 3, 768, map } }, (n > 1) ? 1122 + bpp + len : 0);
			for (int k = 1; k < n; k++)
			{
				int at = 1122 + bpp + k * len + (k - 1) * (524 + bpp);
				WriteIfd(bw, at, new int[,] { { 254, 4, 1, 1 }, { 256, 4, 1, wide }, { 257, 4, 1, high }, { 258, 3, 1, bpp },
					{ 259, 3, 1, 1 }, { 262, 3, 1, 1 }, { 273, 4, 1, at + 524 + bpp }, { 277, 3, 1, 1 }, { 278, 4, 1, high },
					{ 279, 4, 1, len } }, (k < n - 1) ? at + 524 + bpp + len : 0);
			}
			bw.Seek(map, SeekOrigin.Begin);
			for (int i = 0; i < 768; i++) bw.Write((ushort)((i & 255) * 257));
			bw.Close();
			System.IO.File.WriteAllBytes(path, f);

			MCA2M m;
			_iobuf* fd = OpenC(path, "r+b");
			global::Module1.ReadTiffHeader(fd, &m);
			for (int k = 0; k < n; k++)
			{
				byte[] b = Array.ConvertAll(planes[k], v => (byte)v);
				fixed (byte* p = b)
				{
					global::Module1.WriteTiffPlane(fd, &m, p, k);
				}
			}
			global::Module1._fclose_nolock(fd);
		}

		// one IFD: the entry count, entries of {tag, type, count, value}, the next IFD's offset
		private static void WriteIfd(BinaryWriter bw, int at, int[,] e, int next)
		{
			bw.Seek(at, SeekOrigin.Begin);
			bw.Write((ushort)e.GetLength(0));
			for (int i = 0; i < e.GetLength(0); i++)
			{
				bw.Write((ushort)e[i, 0]);
				bw.Write((ushort)e[i, 1]);
				bw.Write(e[i, 2]);
				bw.Write(e[i, 3]);
			}
			bw.Write(next);
		}

		private static unsafe _iobuf* OpenC(string path, string mode)
		{
			byte[] name = System.Text.Encoding.UTF8.GetBytes(path + "\0");
			byte[] how = System.Text.Encoding.ASCII.GetBytes(mode + "\0");
			fixed (byte* n = name, h = how)
			{
				return global::Module1.fopen((sbyte*)n, (sbyte*)h);
			}
		}

		/// <summary>
		/// A multi-plane TIF as the camera writes it (its first plane right after the 1122-byte
		/// master): planes 0, 1, 2 become red, green, blue; a single plane is shown through its
		/// colour map. An ordinary TIF gives null.
		/// </summary>
		internal unsafe Bitmap ReadMcaTif(string path)
		{
			MCA2M m;
			MCAWSLAVE s;
			Bitmap b = null;
			_iobuf* fd = OpenC(path, "rb");
			if (fd == null)
				return null;
			if ((global::Module1.ReadTiffHeader(fd, &m) != null) && (m.byteOrder == 0x4949) && (m.startOfImageBytes == 1122 + m.bits_per_pixel)
				&& (m.lengthOfImageBytes == m.pixels_wide * m.pixels_high * ((m.bits_per_pixel + 7) / 8)))
			{
				int wide = m.pixels_wide, high = m.pixels_high, size = (m.bits_per_pixel + 7) / 8, n = 1;
				// count the planes along the slaves' chain
				if (m.startOfSlave != 0)
				{
					do
					{
						global::Module1.ReadSlaveTiffHeader(fd, &m, &s, (uint)n);
						n++;
					}
					while ((s.nextIFD != 0) && (n < 256));
				}
				byte[][] planes = new byte[3][];
				for (int k = 0; k < 3; k++)
				{
					planes[k] = new byte[m.lengthOfImageBytes];
					if (k < n)
						fixed (byte* p = planes[k])
						{
							global::Module1.ReadTiffPlane(fd, &m, p, (uint)k);
						}
				}
				int[] pal = new int[256];
				fixed (int* p = pal)
				{
					global::Module1.GetPalette(fd, &m, null, 0, p);
				}
				b = new Bitmap(wide, high, PixelFormat.Format24bppRgb);
				BitmapData bd = b.LockBits(new Rectangle(0, 0, wide, high), ImageLockMode.WriteOnly, b.PixelFormat);
				for (int y = 0; y < high; y++)
				{
					byte* o = (byte*)bd.Scan0 + y * bd.Stride;
					for (int x = 0; x < wide; x++, o += 3)
					{
						// 16-bit samples keep their high byte
						int i = (y * wide + x) * size + size - 1;
						if (n == 1)
						{
							Color c = Color.FromArgb(pal[planes[0][i]]);
							o[0] = c.B;
							o[1] = c.G;
							o[2] = c.R;
						}
						else
						{
							o[0] = planes[2][i];
							o[1] = planes[1][i];
							o[2] = planes[0][i];
						}
					}
				}
				b.UnlockBits(bd);
			}
			global::Module1._fclose_nolock(fd);
			return b;
		}

		// Save AUK TIF: the active image's red, green and blue as three planes
		private void saveAUKTIF_Click(object sender, System.EventArgs e)
		{
			if (kid == null)
				return;
			saveFileDialog1.InitialDirectory = SaveDir;
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				SaveDir = Path.GetDirectoryName(saveFileDialog1.FileName);
				WriteMcaTif(Path.ChangeExtension(saveFileDialog1.FileName, ".TIF"), new ushort[][] { GetPlane(kid.map, 0), GetPlane(kid.map, 1), GetPlane(kid.map, 2) }, kid.map.Width, kid.map.Height);
			}
		}

		// Build TIF: several chosen images, one grey plane each, in the first one's size
		private void buildTif_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.InitialDirectory = OpenDir;
			if (openFileDialog1.ShowDialog() != DialogResult.OK)
				return;
			OpenDir = Path.GetDirectoryName(openFileDialog1.FileName);
			saveFileDialog1.InitialDirectory = SaveDir;
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				SaveDir = Path.GetDirectoryName(saveFileDialog1.FileName);
				BuildTif(openFileDialog1.FileNames, Path.ChangeExtension(saveFileDialog1.FileName, ".TIF"));
			}
		}

		internal void BuildTif(string[] files, string path)
		{
			ushort[][] planes = new ushort[files.Length][];
			PropertyItem[] props;
			Bitmap first = null;
			for (int k = 0; k < files.Length; k++)
			{
				// a file that cannot be read is named in the status bar, and no TIF is made
				Bitmap b = ReadImage(files[k], out props);
				if (b == null)
					return;
				if (first == null) first = b;
				// planes of another size are drawn to the first one's
				if (b.Size != first.Size) b = new Bitmap(b, first.Size);
				planes[k] = GetPlane(b, 3);
			}
			WriteMcaTif(path, planes, first.Width, first.Height);
		}

		// TIF Export: chosen camera files each become a one-plane TIF beside them
		private void tifExport_launch_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.InitialDirectory = OpenDir;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				OpenDir = Path.GetDirectoryName(openFileDialog1.FileName);
				TalkBack.StatBarText(TifExport(openFileDialog1.FileNames) + " TIF files written", 1);
			}
		}

		internal int TifExport(string[] files)
		{
			int done = 0;
			foreach (string name in files)
			{
				Bitmap b = null;
				string tif = Path.ChangeExtension(name, ".TIF");
				// a chosen .TIF would be written over by its own export
				if (tif == name)
					continue;
				ReadCameraFile(name, ref b);
				if (b == null)
					continue;
				WriteMcaTif(tif, new ushort[][] { GetPlane(b, 3) }, b.Width, b.Height);
				done++;
			}
			return done;
		}
	}
}
