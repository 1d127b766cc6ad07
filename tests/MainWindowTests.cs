/*
 * Drives the main window through its own handlers and reads its private fields by reflection. The
 * constructor saves and clears the preferences key, then points the camera log and units at test
 * values; Dispose restores the key, the working directory and the log. Start, Stop and Restart
 * stand for one or two runs of the program, so preferences must pass through the registry between
 * them. Camera actions are checked against the lines written to the log file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Main = PixelWrench2.Form1;

namespace Tests
{
    // The main window's start, preferences and camera toolbar through its own handlers; the
    // preferences live under the registry key below, which each test starts from empty.
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// No Static flag, so these helpers reach only instance members.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        const string KeyName = "Software\\Lanrolia\\PixelWrench2";
        /// <summary>
        /// Kept so that Dispose can restore a working directory that the form may change.
        /// </summary>
        readonly string cwd = Directory.GetCurrentDirectory();
        readonly string log = Path.Combine(Path.GetTempPath(), "mainwindow-camera.log");
        readonly System.Collections.Generic.Dictionary<string, object> saved = new System.Collections.Generic.Dictionary<string, object>();
        Main form;

        public MainWindowTests()
        {
            // The user's own preferences are put back afterwards.
            using (var key = Registry.CurrentUser.OpenSubKey(KeyName))
                if (key != null) foreach (var n in key.GetValueNames()) saved[n] = key.GetValue(n);
            // The false argument keeps the call from throwing when the key does not exist.
            Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
            File.Delete(log);
            Environment.SetEnvironmentVariable("CAMERA_LOG", log);
            // The expected log lines use unit 0 for camera type 0 and unit 8 for type 2, matching
            // this list.
            Environment.SetEnvironmentVariable("CAMERA_UNITS", "0,8");
        }

        public void Dispose()
        {
            form?.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
            using (var key = Registry.CurrentUser.CreateSubKey(KeyName))
                foreach (var v in saved) key.SetValue(v.Key, v.Value);
            Directory.SetCurrentDirectory(cwd);
            Environment.SetEnvironmentVariable("CAMERA_LOG", null);
            File.Delete(log);
        }

        // One run of the program: the window is shown (Load) and, on Restart, closed (Closing).
        void Start()
        {
            form = new Main();
            form.Show();
            // Handles the messages queued by showing the window before the test reads its state.
            Application.DoEvents();
        }

        void Stop()
        {
            // Close raises Closing only for a shown window. A form that was already closed is just
            // disposed.
            if (form.Visible) form.Close();
            form.Dispose();
            // The closed windows' last events (the preferences' own Closing writes the registry)
            // are handled before a test changes what they would write.
            Application.DoEvents();
        }

        void Restart()
        {
            Stop();
            Start();
        }

        T Get<T>(string name) => (T)typeof(Main).GetField(name, Any).GetValue(form);
        static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);
        void Click(string handler, object sender, EventArgs e = null) =>
            typeof(Main).GetMethod(handler, Any).Invoke(form, new[] { sender, e ?? EventArgs.Empty });
        /// <summary>
        /// Builds the event arguments a click on this toolbar button would carry and passes them to
        /// the toolbar's handler.
        /// </summary>
        void Button(string name) =>
            Click("toolBar1_ButtonClick", Get<ToolBar>("toolBar1"), new ToolBarButtonClickEventArgs(Get<ToolBarButton>(name)));

        [Fact]
        public void PreferenceSetInPreferencesIsThereAfterRestart()
        {
            Start();
            Click("openuserprefs_Click", form);
            var prefs = form.userform;
            Get<TextBox>(prefs, "widthbox").Text = "321";
            // A gamma setting of 2.00 is expected back as a monitor gamma of 0.5.
            Get<NumericUpDown>(prefs, "gamma_control").Value = 2.00m;
            Get<CheckBox>(prefs, "LZWbox").Checked = true;
            Click("spec_choice_item_Click", Get<MenuItem>("blur_item"));
            // Left open at exit, so it comes back with the next start.
            Stop();
            // Cleared so that the values asserted after the next start can only come from the
            // registry.
            TalkBack.new_width = 0;
            TalkBack.monitor_gamma = 0;
            TalkBack.tif_compression = 0;
            TalkBack.special_tool = 0;
            Start();
            Assert.Equal(321, TalkBack.new_width);
            Assert.Equal(0.5f, TalkBack.monitor_gamma);
            Assert.Equal(2, TalkBack.tif_compression);
            Assert.Equal(4, TalkBack.special_tool);
            Assert.True(Get<MenuItem>("blur_item").Checked);
            Assert.Equal("Special Tool : Blur", Get<MenuItem>("spectool_item").Text);
            prefs = form.userform;
            Assert.True(prefs != null && prefs.Visible);
            Assert.Equal("321", Get<TextBox>(prefs, "widthbox").Text);
            Assert.Equal(2.00m, Get<NumericUpDown>(prefs, "gamma_control").Value);
            Assert.True(Get<CheckBox>(prefs, "LZWbox").Checked);
            Assert.Equal("Blur", Get<ComboBox>(prefs, "spec_toolbox").Text);
        }

        [Fact]
        public void CameraButtonsReachTheCamera()
        {
            Start();
            // The handler takes the sender's menu item as the chosen camera, here type 2.
            Click("adc_item_Click", Get<MenuItem>("mca_item"));
            Button("toolBarButton3");
            Button("toolBarButton4");
            // Each button press hooks up the unit, does one action and closes it. The image count
            // seen at the second hook-up has risen from 0 to 1.
            Assert.Equal(new[] {
                "type 2: hook-up unit 8: 0 images", "type 2: fast shot unit 8: image 1", "type 2: close unit 8",
                "type 2: hook-up unit 8: 1 images", "type 2: option dialog unit 8 (owner 0x" + form.Handle.ToString("x") + ")",
                "type 2: close unit 8" }, File.ReadAllLines(log));
        }

        [Fact]
        public void CameraTypeIsChosenAndKept()
        {
            Start();
            Click("adc_item_Click", Get<MenuItem>("adc_item"));
            Assert.Equal(0, form.my_camtype);
            Assert.True(Get<MenuItem>("adc_item").Checked);
            Assert.False(Get<MenuItem>("mca_item").Checked);
            Assert.Equal("ADC", Get<ToolBarButton>("status").Text);
            Assert.True(Get<ToolBarButton>("toolBarButton10").Enabled);
            Button("toolBarButton10");
            Assert.Contains("type 0: fast shot unit 0: image 1", File.ReadAllLines(log));

            Restart();
            Assert.Equal(0, form.my_camtype);
            Assert.True(Get<MenuItem>("adc_item").Checked);
        }

        [Fact]
        public void FirstStartWithAnEmptyRegistryHasWorkingDefaults()
        {
            // Zeroed so that each value asserted below must come from the start itself.
            TalkBack.new_width = TalkBack.new_height = TalkBack.renderquality = TalkBack.jpegquality = 0;
            TalkBack.monitor_gamma = 0;
            Start();
            Assert.True(Directory.Exists(form.this_dir));
            Assert.Equal(form.this_dir, TalkBack.home_dir);
            // Constructing the Bitmap throws when either default size is zero.
            using (var b = new System.Drawing.Bitmap(TalkBack.new_width, TalkBack.new_height)) { }
            Assert.Equal(1f, TalkBack.monitor_gamma);
            Assert.InRange(TalkBack.renderquality, 0, 7);
            Assert.Equal(75, TalkBack.jpegquality);
            Assert.True(Get<MenuItem>("smear_item").Checked);
            Assert.True(Get<MenuItem>("mca_item").Checked);
            // With no recent files stored, none of the six recent entries is shown.
            for (int i = 1; i <= 6; i++) Assert.False(Get<MenuItem>("op" + i).Visible);
            TalkBack.StatBarText("status", 2);
            Assert.Equal("status", Get<StatusBarPanel>("sbPanel2").Text);
            Assert.Null(form.userform);

            // Closed by the window's own button: nothing is reopened at the next start.
            Restart();
            // The preferences window was never opened, so a restart does not open it.
            Assert.Null(form.userform);
        }

        [Fact]
        public void FullRecentListIsKeptAndTheOldestDropsOff()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyName))
                for (int i = 1; i <= 6; i++) key.SetValue("Recent" + i, "/pics/" + i + ".jpg");
            Start();
            for (int i = 1; i <= 6; i++) Assert.Equal("/pics/" + i + ".jpg", Get<MenuItem>("op" + i).Text);

            // The new path goes first. The other entries move down one place, and the sixth,
            // "/pics/6.jpg", drops off.
            typeof(Main).GetMethod("managemenu", Any).Invoke(form, new object[] { "/pics/new.jpg" });
            Restart();
            Assert.Equal("/pics/new.jpg", Get<MenuItem>("op1").Text);
            for (int i = 2; i <= 6; i++)
            {
                Assert.True(Get<MenuItem>("op" + i).Visible);
                Assert.Equal("/pics/" + (i - 1) + ".jpg", Get<MenuItem>("op" + i).Text);
            }
        }
    }
}
