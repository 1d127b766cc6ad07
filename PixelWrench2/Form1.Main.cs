using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PixelWrench2
{
	public partial class Form1
	{
		/// <summary>
		/// Reads the folders, the preferences, the recent files and the camera type from the
		/// registry key that UserPrefs and HistoForm use. Values that are missing take the
		/// defaults, so a first start works with an empty registry.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// The help file, Updater.exe and gpslog.exe are looked for beside the program.
			this_dir = Path.GetDirectoryName(Application.ExecutablePath);
			TalkBack.home_dir = this_dir;
			LateBind.version = typeof(Form1).Assembly.GetName().Version.ToString();

			TalkBack.SetStat(sbPanel1, 1);
			TalkBack.SetStat(sbPanel2, 2);
			TalkBack.SetStat(sbPanel3, 3);

			RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\PixelWrench2");
			// Every value is stored as a string, so each one is read back with a default.
			TalkBack.new_width = Convert.ToInt32(key.GetValue("NewWidth", "640"));
			TalkBack.new_height = Convert.ToInt32(key.GetValue("NewHeight", "480"));
			TalkBack.monitor_gamma = Convert.ToSingle(key.GetValue("MonitorGamma", "1"), CultureInfo.InvariantCulture);
			TalkBack.renderquality = Convert.ToInt32(key.GetValue("RenderQuality", "0"));
			TalkBack.jpegquality = Convert.ToInt32(key.GetValue("JpegQuality", "75"));
			TalkBack.tif_compression = Convert.ToInt32(key.GetValue("TifCompression", "6"));
			TalkBack.color = Color.FromArgb(Convert.ToInt32(key.GetValue("Color", Color.Black.ToArgb().ToString())));
			TalkBack.special_tool = Convert.ToInt32(key.GetValue("SpecialTool", "1"));
			TalkBack.clone_width = Convert.ToInt32(key.GetValue("CloneWidth", "100"));
			TalkBack.cloneAligned = Convert.ToBoolean(key.GetValue("CloneAligned", "false"));
			TalkBack.drop_transparency = Convert.ToSingle(key.GetValue("DropTransparency", "0"), CultureInfo.InvariantCulture);
			TalkBack.do_transparent = Convert.ToBoolean(key.GetValue("DoTransparent", "false"));
			TalkBack.image_comment = (string)key.GetValue("ImageComment", "");
			TalkBack.set_blackpoint = Convert.ToBoolean(key.GetValue("SetBlackpoint", "true"));
			TalkBack.use_groundlog = Convert.ToBoolean(key.GetValue("UseGroundlog", "false"));

			// The menu check and caption of the special tool follow the stored choice.
			MenuItem[] tools = { smear_item, desat_item, sat_item, blur_item, pick_item };
			spec_choice_item_Click(tools[TalkBack.special_tool - 1], e);

			OpenDir = (string)key.GetValue("OpenDir", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			SaveDir = (string)key.GetValue("SaveDir", OpenDir);

			// The oldest name goes in first, so managemenu leaves the newest in op1.
			for (int i = 6; i > 0; i--)
			{
				string name = (string)key.GetValue("Recent" + i);
				if (name != null) managemenu(name);
			}

			my_camtype = Convert.ToInt32(key.GetValue("CameraType", "2"));
			adc_item_Click(contextMenu2.MenuItems[my_camtype], e);

			string index_open = (string)key.GetValue("SI", "false");
			string prefs_open = (string)key.GetValue("SU", "false");
			key.Close();

			// The index tools and the preferences come back if they were open at exit.
			if (index_open == "true") openindex_Click(openindex, e);
			if (prefs_open == "true") openuserprefs_Click(openuserprefs, e);
		}

		/// <summary>
		/// Saves what Form1_Load reads and lets go of the camera port.
		/// </summary>
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// exit_Click sets SI and SU; closing by the window's own button leaves them unset.
			if (SI == null) SI = ((itools != null) && itools.Visible) ? "true" : "false";
			if (SU == null) SU = ((userform != null) && userform.Visible) ? "true" : "false";

			UserPrefs.Update_Registry();
			RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Lanrolia\\PixelWrench2");
			MenuItem[] recent = { op1, op2, op3, op4, op5, op6 };
			for (int i = 0; i < 6; i++)
			{
				if (recent[i].Visible) key.SetValue("Recent" + (i + 1), recent[i].Text);
				else key.DeleteValue("Recent" + (i + 1), false);
			}
			key.SetValue("OpenDir", OpenDir);
			key.SetValue("SaveDir", SaveDir);
			key.SetValue("CameraType", my_camtype.ToString());
			key.SetValue("SI", SI);
			key.SetValue("SU", SU);
			key.Close();

			ToggleCamButtons(-1);
		}

		/// <summary>
		/// The camera type menu of the status button: ADC 0, Clarity 1, MCA 2, serial 3.
		/// </summary>
		private void adc_item_Click(object sender, System.EventArgs e)
		{
			// The port of the camera type in use is closed before the type changes.
			ToggleCamButtons(-1);

			adc_item.Checked=false;
			clarity_item.Checked=false;
			mca_item.Checked=false;
			serial_item.Checked=false;

			if (sender == adc_item) my_camtype=0;
			if (sender == clarity_item) my_camtype=1;
			if (sender == mca_item) my_camtype=2;
			if (sender == serial_item) my_camtype=3;

			((MenuItem)sender).Checked=true;
			status.Text=((MenuItem)sender).Text;
			ToggleCamButtons(0);
		}

		/// <summary>
		/// The camera toolbar. Each button opens the port for my_camtype, sends its request and
		/// closes the port again.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			//snap, the fast bursts and the dark shot are fast shots
			if ((e.Button == toolBarButton3) || (e.Button == toolBarButton6) || (e.Button == toolBarButton7)
				|| (e.Button == toolBarButton8) || (e.Button == toolBarButton9) || (e.Button == toolBarButton10))
			{
				FastShot(my_camtype);
			}

			//port open, hardware options, port closed
			if (e.Button == toolBarButton4) SetUp(my_camtype);

			//clear soft readbuff: hooking up again starts the read buffer afresh
			if (e.Button == toolBarButton11)
			{
				HookUp(my_camtype);
				if (my_camtype == 0) PixelWrench2.Module1.CloseCameraPort_0();
				if (my_camtype == 1) PixelWrench2.Module1.CloseCameraPort_1();
				if (my_camtype == 2) PixelWrench2.Module1.CloseCameraPort_2();
				if (my_camtype == 3) PixelWrench2.Module1.CloseCameraPort_3();
			}
		}

		/// <summary>
		/// Starts the firmware updater beside this program with the camera type as its argument.
		/// </summary>
		private void update_Click(object sender, System.EventArgs e)
		{
			// The Updater opens the camera port itself, so this program closes its own first.
			if (my_camtype == 0) PixelWrench2.Module1.CloseCameraPort_0();
			if (my_camtype == 1) PixelWrench2.Module1.CloseCameraPort_1();
			if (my_camtype == 2) PixelWrench2.Module1.CloseCameraPort_2();
			if (my_camtype == 3) PixelWrench2.Module1.CloseCameraPort_3();

			System.Diagnostics.Process.Start(Path.Combine(this_dir, "Updater.exe"), my_camtype.ToString());
		}
	}
}
