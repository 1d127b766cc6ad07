/*
 * Drives the updater's Form1 through xUnit facts and checks its list box, status label, open-file
 * button, cam_type and got_cam against the requests logged to CAMERA_LOG. Each fact builds a new
 * form from command-line arguments, in a temporary folder the constructor empties and Dispose
 * deletes. Private controls are read by reflection. OpenFile runs the file button's handler while
 * a timer fills in and confirms the modal dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Updater;
using Xunit;

namespace Tests
{
    // The updater's jobs through its own form, against the camera stand-in (bin/libcamplug.so),
    // which answers the units in CAMERA_UNITS and logs each request to CAMERA_LOG.
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// Includes non-public instance members, so private designer fields such as listBox1
        /// resolve.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        readonly string cwd = Directory.GetCurrentDirectory();
        readonly string dir = Path.Combine(Path.GetTempPath(), "updater-tests");
        readonly string log;
        Form1 form;

        public UpdaterTests()
        {
            // Removes a folder left by an earlier run, so Log shows only this fact's requests.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            log = Path.Combine(dir, "camera.log");
            Environment.SetEnvironmentVariable("CAMERA_LOG", log);
            // xUnit builds a new instance for every fact, so each fact starts with units 8 and 3
            // unless it sets its own list before Start.
            Environment.SetEnvironmentVariable("CAMERA_UNITS", "8,3");
        }

        public void Dispose()
        {
            // The null check lets Dispose run even when Start threw before the form was assigned.
            form?.Dispose();
            // Form1_Load moves to the executable's folder.
            Directory.SetCurrentDirectory(cwd);
            Environment.SetEnvironmentVariable("CAMERA_LOG", null);
            Directory.Delete(dir, true);
        }

        void Start(params string[] args)
        {
            form = new Form1(args);
            form.Show();
            // Lets messages queued by Show, such as Load, run before the fact reads the form.
            Application.DoEvents();
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field fails with
        /// NullReferenceException rather than a clear message.
        /// </summary>
        T Get<T>(string name) => (T)typeof(Form1).GetField(name, Any).GetValue(form);
        /// <summary>
        /// Looks the field up on the base of the object's runtime type, where the dialog's inner
        /// form, combo box and button are declared.
        /// </summary>
        static T Get<T>(object o, string name) => (T)o.GetType().BaseType.GetField(name, Any).GetValue(o);
        /// <summary>
        /// Items are turned into strings so they compare directly with expected string arrays.
        /// </summary>
        string[] List => Get<ListBox>("listBox1").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        /// <summary>
        /// A missing log means the library was never asked anything, read as no lines.
        /// </summary>
        string[] Log => File.Exists(log) ? File.ReadAllLines(log) : new string[0];

        // OpenFile with these files chosen in its dialog: while the dialog runs, a timer types the
        // names into it and presses its open button, as a user would.
        void OpenFile(params string[] names)
        {
            // Content only has to exist; the log records the path, not the bytes.
            foreach (var n in names) File.WriteAllText(Path.Combine(dir, n), "firmware " + n);
            var dlg = Get<OpenFileDialog>("openFileDialog1");
            dlg.InitialDirectory = dir;
            // A Forms timer ticks on the UI thread, and the modal dialog's message loop keeps it
            // ticking while binBtn_Click waits on the dialog.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Until the dialog window is shown, typing would be lost, so the tick waits for
                // the next one.
                if (!Get<Form>(dlg, "form").Visible) return;
                timer.Stop();
                // Several names are quoted and space-joined, e.g. "MCA0_0100.bin" "MCA3_0100.bin",
                // as a multi-select dialog expects.
                Get<ComboBox>(dlg, "fileNameComboBox").Text = names.Length == 1 ? names[0] : string.Join(" ", names.Select(n => "\"" + n + "\""));
                Get<Button>(dlg, "openSaveButton").PerformClick();
            };
            timer.Start();
            // Invoke returns only after the handler, including the dialog and any transfers, has
            // finished.
            typeof(Form1).GetMethod("binBtn_Click", Any).Invoke(form, new object[] { form, EventArgs.Empty });
            timer.Dispose();
        }

        [Fact]
        public void StartWithoutArgumentTakesMcaAndAsksNoCamera()
        {
            Start();
            Assert.Equal(2, form.cam_type);
            Assert.True(Get<RadioButton>("mcaBtn").Checked);
            Assert.Empty(List);
            Assert.Empty(Log);
        }

        [Fact]
        public void RadioButtonsSetTheCameraType()
        {
            Start();
            Get<RadioButton>("adcBtn").PerformClick();
            Assert.Equal(0, form.cam_type);
            Get<RadioButton>("mcaBtn").PerformClick();
            Assert.Equal(2, form.cam_type);
        }

        [Fact]
        public void StatusScanListsEveryUnitAndEnablesOpenFile()
        {
            Start("2");
            // Unit 8 is listed first, then 1 to 12 without it; only 8 and 3 answer with a version.
            var expected = new[] { 8, 1, 2, 3, 4, 5, 6, 7, 9, 10, 11, 12 }
                .Select(n => "Camera " + n + (n == 8 || n == 3 ? "   V100" : "   No camera found"));
            Assert.Equal(expected, List);
            Assert.Equal("Search complete, camera ready", Get<Label>("label1").Text);
            Assert.True(Get<Button>("binBtn").Enabled);
            // Thirteen slots, indexes 0 to 12; unit 3 sets index 2 and unit 8 sets index 7, each
            // one below its unit.
            Assert.Equal(new[] { 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0 }, form.got_cam);
        }

        [Fact]
        public void StatusWithoutTheMasterLeavesOpenFileOff()
        {
            Environment.SetEnvironmentVariable("CAMERA_UNITS", "3");
            Start("2");
            // Because 8 leads the list, List[3] holds unit 3 (order 8, 1, 2, 3).
            Assert.Equal("Camera 8   No camera found", List[0]);
            Assert.Equal("Camera 3   V100", List[3]);
            Assert.False(Get<Button>("binBtn").Enabled);
        }

        [Fact]
        public void AdcStatusAsksItsOneUnit()
        {
            Environment.SetEnvironmentVariable("CAMERA_UNITS", "0");
            Start("0");
            Assert.Equal(new[] { "Camera 0   V100" }, List);
            Assert.True(Get<Button>("binBtn").Enabled);
            // got_cam holds the ADC unit alone, which MCA files would index past.
            Get<RadioButton>("mcaBtn").PerformClick();
            Assert.False(Get<Button>("binBtn").Enabled);
        }

        [Fact]
        public void OpenFileSendsEachFileToItsUnitAndTheMasterLast()
        {
            Start("2");
            // Build 0100: the version the stand-in's units start with, so later scans read the same.
            OpenFile("MCA0_0100.bin", "MCA3_0100.bin");
            var stored = Log.Where(l => l.Contains("store firmware")).ToArray();
            Assert.Equal(2, stored.Length);
            // MCA3 goes to unit 3 before MCA0 goes to master unit 8.
            Assert.StartsWith("type 2: store firmware unit 3: " + Path.Combine(dir, "MCA3_0100.bin"), stored[0]);
            Assert.StartsWith("type 2: store firmware unit 8: " + Path.Combine(dir, "MCA0_0100.bin"), stored[1]);
            Assert.Equal(new[] { "Camera 3 Update Complete", "Master Camera Update Complete", "  ",
                "Disconnect and reconnect USB to access camera." }, List);
            Assert.False(Get<Button>("binBtn").Enabled);
        }

        [Fact]
        public void OpenFileGatesTheUpperUnitsOnTheirOwnUnit()
        {
            // From suffix 8 on a file's unit is one above its slot: MCA9 goes to unit 10.
            Environment.SetEnvironmentVariable("CAMERA_UNITS", "8,10");
            Start("2");
            OpenFile("MCA0_0100.bin", "MCA9_0100.bin");
            var stored = Log.Where(l => l.Contains("store firmware")).ToArray();
            Assert.Equal(2, stored.Length);
            Assert.StartsWith("type 2: store firmware unit 10: " + Path.Combine(dir, "MCA9_0100.bin"), stored[0]);
            // The master is still stored last.
            Assert.StartsWith("type 2: store firmware unit 8: ", stored[1]);
        }

        [Fact]
        public void OpenFileRefusesWrongNamesAndMixedBuilds()
        {
            Start("2");
            // The XCA prefix fails the name check.
            OpenFile("MCA0_0102.bin", "XCA3_0102.bin");
            Assert.Equal("Terminating. One of the files selected is not an MCA bin file", Get<Label>("label1").Text);
            // Builds 0102 and 0103 differ.
            OpenFile("MCA0_0102.bin", "MCA3_0103.bin");
            Assert.Equal("Terminating. Versions of selected files do not match", Get<Label>("label1").Text);
            Get<RadioButton>("adcBtn").PerformClick();
            // An MCA-named file is refused in ADC mode.
            OpenFile("MCA3_0102.bin");
            Assert.Equal("Terminating. The file selected is not an ADC bin file", Get<Label>("label1").Text);
            // None of the three refusals stores anything on a camera.
            Assert.DoesNotContain(Log, l => l.Contains("store firmware"));
        }
    }
}
