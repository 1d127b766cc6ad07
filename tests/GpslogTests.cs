/*
 * Exercises the GPSLOG card tool's Form1 by calling its private handlers and fields through
 * reflection, against card folders /J/, /K/ and /L/ built fresh for each test. CAMERA_CARDS makes
 * the tool's DriveInfo list those folders as labelled removable volumes. Each card gets a
 * SETTINGS.TXT of space-separated code and value pairs and an image folder of small files. Tests
 * click Info (button4) to scan the cards, then choose a card, save, format, erase, transfer,
 * distill or time-sort, and check the files on disk and the lines the tool lists. Dispose removes
 * the cards and the temporary target, so each test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GPSLOG;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    // The card tool's jobs through its own handlers, on stand-in cards made here: /J/ an MCA master
    // (TTCDISK8), /K/ its slave (TTCDISK1), /L/ an ADC camera (TTCDISK0).
    public class GpslogTests : IDisposable
    {
        /// <summary>
        /// Code and value pairs, read by Pairs as the tool writes them. In the tests below, 257
        /// shows in serialBox, 259 in baudBox, and 267 takes imageBox's value when saved.
        /// </summary>
        const string Master = " 257    123456 259      9600 260         0 264         1 267         3 270         0 271        10 281         1 290         2 291     10000 293         0 294         0 299         0";
        const string Slave = " 257    123457 259      9600 260         0 264         1 267         3 299         0";
        const string Adc = " 257    200001 259      4800 260         1 267        12 269         5 270         1 271        11 281         0 290         1 291      2500 293         1 294         1 299         1";
        /// <summary>
        /// Alarm pairs: 256 is read into hour1, and 266 and 268 are written from weekday2 and
        /// enabled2.
        /// </summary>
        const string Alarms = " 256         9 257        30 258        51 259         5 260         7 261         1 262        24 263        60 264         0 265         1 266         7 267         0 268         0";
        /// <summary>
        /// The folder of the built tool, used as its own directory and restored as the current
        /// directory after each test.
        /// </summary>
        static readonly string Bin = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets its own form.
        /// </summary>
        readonly Form1 form = new Form1(new string[0]);
        /// <summary>
        /// Unique per test; created in the constructor and deleted with its contents in Dispose.
        /// </summary>
        readonly string tmp = Path.Combine(Path.GetTempPath(), "gpslog-" + Guid.NewGuid().ToString("N"));

        public GpslogTests()
        {
            // Cards left behind by an interrupted run are removed before new ones are written.
            RemoveCards();
            Card("/J/", "TTCMCA0", Master, "TTC00001.RAW", "TTC00002.RAW");
            Card("/K/", "TTCMCA1", Slave, "TTC10001.RAW", "TTC10002.RAW");
            // Three images and one log in the ADC folder, which Info reports as 3 images and 1
            // log.
            Card("/L/", "ADC", Adc, "TTC00011.RAW", "TTC00012.RAW", "TTC00013.RAW", "TTC00011.LOG");
            File.WriteAllText("/L/ADC/ALARMS.TXT", Alarms);
            // The part before '=' becomes the drive name and the part after it the volume label;
            // one test reorders this list.
            Environment.SetEnvironmentVariable("CAMERA_CARDS", "/J/=TTCDISK8;/K/=TTCDISK1;/L/=TTCDISK0");
            Directory.CreateDirectory(tmp);
            // Set directly, so the tool works from the build folder and sends transfers and its
            // log into tmp.
            Set("this_dir", Bin);
            Set("last_target", tmp);
        }

        public void Dispose()
        {
            form.Dispose();
            // Reset so a directory change made by a handler does not carry into the next test.
            Directory.SetCurrentDirectory(Bin);
            RemoveCards();
            Directory.Delete(tmp, true);
        }

        static void RemoveCards()
        {
            foreach (string root in new[] { "/J/", "/K/", "/L/" })
                if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        static void Card(string root, string folder, string settings, params string[] files)
        {
            // The image folder sits under the card root, and SETTINGS.TXT at the root itself.
            Directory.CreateDirectory(root + folder);
            File.WriteAllText(root + "SETTINGS.TXT", settings);
            // Each file holds its own name, so a copy can be told apart by its contents.
            foreach (string f in files) File.WriteAllText(root + folder + "/" + f, f);
        }

        /// <summary>
        /// Get and Set build on this lookup of any instance field, public or not.
        /// </summary>
        static FieldInfo Field(string name) => typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        T Get<T>(string name) => (T)Field(name).GetValue(form);
        void Set(string name, object value) => Field(name).SetValue(form, value);
        /// <summary>
        /// Non-public instance methods only, which is what the form's handlers are.
        /// </summary>
        void Call(string name, params object[] args) =>
            typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        /// <summary>
        /// A named control is passed as sender, or null when no name is given.
        /// </summary>
        void Click(string handler, string sender = null) => Call(handler, sender == null ? null : Get<object>(sender), EventArgs.Empty);
        void Info() => Click("button4_Click", "button4");
        string[] Listed() => Get<ListBox>("listBox1").Items.Cast<object>().Select(o => o.ToString()).ToArray();

        static Dictionary<string, string> Pairs(string path)
        {
            // Splits on spaces and line ends and takes the tokens two at a time. A trailing odd
            // token is dropped, and a repeated code keeps its last value.
            string[] t = File.ReadAllText(path).Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var pairs = new Dictionary<string, string>();
            for (int i = 0; i + 1 < t.Length; i += 2) pairs[t[i]] = t[i + 1];
            return pairs;
        }

        // The tool's own registry key, put back as it was after the test.
        static void KeepingRegistry(Action test)
        {
            const string path = @"Software\Lanrolia\DISTILLER";
            // CreateSubKey opens the key, creating it if it does not exist.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(path);
            var saved = key.GetValueNames().ToDictionary(n => n, n => key.GetValue(n));
            key.Close();
            try { test(); }
            finally
            {
                // Whatever the test did, the key is deleted and rewritten with only the saved
                // values, so anything the test added is gone.
                Registry.CurrentUser.DeleteSubKey(path, false);
                key = Registry.CurrentUser.CreateSubKey(path);
                foreach (var v in saved) key.SetValue(v.Key, v.Value);
                key.Close();
            }
        }

        [Fact]
        public void StartRestoresTheLastSessionAndCountsTheLaunch()
        {
            KeepingRegistry(() =>
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Lanrolia\DISTILLER");
                // LaunchCycle 4 must become cycle 5, one launch counted.
                key.SetValue("LaunchCycle", 4);
                key.SetValue("LastTarget", tmp);
                key.SetValue("TransferNew", true);
                key.SetValue("TickTol", "3");
                key.Close();
                // Cleared so the value checked afterwards can only come from the registry's
                // LastTarget.
                Set("last_target", null);
                Click("Form1_Load");
                Assert.Equal(5, Get<int>("cycle"));
                Assert.Equal(tmp, Get<string>("last_target"));
                // TransferNew true checks shortDL, and TickTol fills tickBox.
                Assert.True(Get<CheckBox>("shortDL").Checked);
                Assert.Equal("3", Get<MaskedTextBox>("tickBox").Text);
                Assert.Equal(Bin, Get<string>("this_dir"));
            });
        }

        [Fact]
        public void ATooltipShowsAndTheToolRunsOn()
        {
            // Mono's tooltip timer, as when the pointer rests on Distill Logs: its tick shows the tip and times how long it stays.
            ToolTip tip = Get<ToolTip>("toolTip1");
            const BindingFlags inner = BindingFlags.Instance | BindingFlags.NonPublic;
            // The control the pointer rests on is set directly, then the tick is invoked by hand
            // instead of waiting for the timer.
            typeof(ToolTip).GetField("active_control", inner).SetValue(tip, Get<Button>("button1"));
            typeof(ToolTip).GetMethod("timer_Tick", inner).Invoke(tip, new object[] { null, EventArgs.Empty });
            // Visible is read through reflection because it is not public.
            Assert.True((bool)typeof(ToolTip).GetProperty("Visible", inner).GetValue(tip));
        }

        [Fact]
        public void InfoListsEachCardWithItsTypeAndCountsAndSelectsTheMaster()
        {
            Info();
            string[] listed = Listed();
            Assert.Contains("/J/TTCDISK8", listed);
            Assert.Contains("Camera type is: MCA MASTER", listed);
            Assert.Contains("Camera type is: MCA SLAVE 1", listed);
            Assert.Contains("Camera type is: ADC CAMERA", listed);
            Assert.Contains("3 images on drive", listed);
            Assert.Contains("1 logs on drive", listed);
            Assert.Contains("Image folder is /L/ADC", listed);
            // valid_drives holds each card's root plus its image folder; sorted so the scan order
            // does not matter.
            Assert.Equal(new[] { "/J/TTCMCA0", "/K/TTCMCA1", "/L/ADC" }, Get<string[]>("valid_drives").OrderBy(s => s));
            // After the scan the master's label is selected, and its serial 123456 fills
            // serialBox.
            Assert.Equal("TTCDISK8", Get<ListBox>("listBox3").SelectedItem);
            Assert.Equal("123456", Get<MaskedTextBox>("serialBox").Text);
            Assert.True(Get<Button>("button2").Enabled);
            form.Show();   // a hidden form's panels read as hidden
            Assert.True(Get<Panel>("panel6").Visible);
        }

        [Fact]
        public void ChoosingACardReadsItsSettingsAndAlarms()
        {
            Info();
            // Choosing a label makes its root current_camera and loads that card's settings and
            // alarms.
            Get<ListBox>("listBox3").SelectedItem = "TTCDISK0";
            Assert.Equal("/L/", Get<string>("current_camera"));
            Assert.Equal("4800", Get<ComboBox>("baudBox").SelectedItem);
            Assert.Equal(2, Get<ComboBox>("capture").SelectedIndex);
            Assert.True(Get<MaskedTextBox>("capdelayBox").Enabled);
            Assert.Equal("02.50", Get<MaskedTextBox>("etBox").Text);
            Assert.Equal(0, Get<ListBox>("listBox2").SelectedIndex);
            Assert.True(Get<CheckBox>("usbBox").Checked);
            Assert.True(Get<Button>("save_settings").Enabled);
            // hour1 takes the 9 stored under 256 in ALARMS.TXT.
            Assert.Equal(9m, Get<NumericUpDown>("hour1").Value);
            Assert.Equal(3m, Get<NumericUpDown>("picBox").Value);
            Assert.True(Get<Button>("save_alarms").Enabled);
        }

        [Fact]
        public void SavedSettingsReachTheCardAndTheMastersSlaves()
        {
            Info();
            Get<MaskedTextBox>("imageBox").Text = "00042";
            Get<CheckBox>("usbBox").Checked = true;
            // Saving writes the changed image number 00042 under 267, while untouched pairs such
            // as 291 keep their values.
            Click("save_set_Click", "save_settings");
            var master = Pairs("/J/SETTINGS.TXT");
            Assert.Equal("00042", master["267"]);
            Assert.Equal("10000", master["291"]);
            Assert.Equal("1", master["299"]);   // the last pair too
            // The master's 267 is copied into the slave card's file as well.
            Assert.Equal("00042", Pairs("/K/SETTINGS.TXT")["267"]);
            // A checked usbBox also writes USBDISK.INI at the master's root.
            Assert.True(File.Exists("/J/USBDISK.INI"));
        }

        [Fact]
        public void SavedAlarmsKeepEveryPair()
        {
            Info();
            Get<ListBox>("listBox3").SelectedItem = "TTCDISK0";
            Get<NumericUpDown>("hour1").Value = 10;
            Get<CheckBox>("enabled2").Checked = true;
            Get<NumericUpDown>("weekday2").Value = 3;
            // hour1 10 replaces 256's 9, weekday2 sets 266 to 3, and enabled2 turns 268 from 0 to
            // 1.
            Click("save_alarms_Click", "save_alarms");
            var alarms = Pairs("/L/ADC/ALARMS.TXT");
            Assert.Equal("10", alarms["256"]);
            // 258 keeps 51: pairs that no control changed are written back too.
            Assert.Equal("51", alarms["258"]);
            Assert.Equal("3", alarms["266"]);
            Assert.Equal("1", alarms["268"]);
        }

        [Fact]
        public void FormatEmptiesOnlyTheSelectedCard()
        {
            Info();
            Get<ListBox>("listBox3").SelectedItem = "TTCDISK1";
            // Format on TTCDISK1 empties the whole /K/ root, settings file included, while the
            // master card keeps its images.
            Click("formatBtn_Click", "formatBtn");
            Assert.Empty(Directory.GetFileSystemEntries("/K/"));
            Assert.True(File.Exists("/J/TTCMCA0/TTC00001.RAW"));
        }

        [Fact]
        public void VoiceAlertsSayWhatInfoFound()
        {
            TextWriter console = Console.Out;
            var said = new StringWriter();
            // Speech goes to standard output, so Console.Out is captured here and restored in
            // finally even if Info throws.
            Console.SetOut(said);
            try
            {
                Get<CheckBox>("vBox").Checked = true;
                Info();
            }
            finally { Console.SetOut(console); }
            Assert.Contains("searching", said.ToString());
            Assert.Contains("found3cameras", said.ToString());
        }

        [Fact]
        public void ACardWithoutImageFolderIsListedButHasNoImagesToTransfer()
        {
            // Without its TTCMCA1 folder, /K/ is still listed by label but gets no valid_drives
            // entry, so it has no images to transfer.
            Directory.Delete("/K/TTCMCA1", true);
            Info();
            Assert.Contains("/K/TTCDISK1", Listed());
            Assert.Equal(new[] { "/J/TTCMCA0", "/L/ADC" }, Get<string[]>("valid_drives").OrderBy(s => s));
        }

        [Fact]
        public void ASettingsValueTheControlsDoNotHoldLeavesTheFileUnsaved()
        {
            // The padding keeps the file's column width; 14400 is not among baudBox's values.
            File.WriteAllText("/L/SETTINGS.TXT", Adc.Replace("      4800", "     14400"));
            Info();
            Get<ListBox>("listBox3").SelectedItem = "TTCDISK0";
            // With a value the controls cannot show, saving is disabled, and label8 names the pair
            // as code = value.
            Assert.False(Get<Button>("save_settings").Enabled);
            Assert.Contains("259 = 14400", Get<Label>("label8").Text);
        }

        [Fact]
        public void LocalCopyReadsTheSettingsFileOfAFolder()
        {
            // local_copy reads SETTINGS.TXT from last_target instead of from a card.
            File.WriteAllText(Path.Combine(tmp, "SETTINGS.TXT"), Slave.Replace("123457", "777777"));
            Get<CheckBox>("local_copy").Checked = true;
            Set("batchstart", true);
            Info();
            // The path is joined with a backslash, and serialBox shows the file's 777777.
            Assert.Equal(tmp + "\\SETTINGS.TXT", Get<ListBox>("listBox3").SelectedItem);
            Assert.Equal("777777", Get<MaskedTextBox>("serialBox").Text);
            Assert.True(Get<Button>("save_settings").Enabled);
        }

        void Transfer()
        {
            Set("batchstart", true);
            // The copying runs on the window's thread, through its handle.
            Assert.NotEqual(IntPtr.Zero, form.Handle);
            Click("button2_Click", "button2");
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!Get<Button>("button4").Enabled && DateTime.Now < end) Application.DoEvents();
            Assert.True(Get<Button>("button4").Enabled, "transfer did not finish");
        }

        [Fact]
        public void TransferCopiesTheCardsImagesWithTheirTimes()
        {
            var shot = new DateTime(2020, 5, 1, 12, 0, 0);
            File.SetLastWriteTime("/J/TTCMCA0/TTC00001.RAW", shot);
            // A known time on one image, to check the copy carries it over.
            File.SetCreationTime("/J/TTCMCA0/TTC00001.RAW", shot);
            // the card with the log first: the progress takes every card's logs, not the last card's only
            Environment.SetEnvironmentVariable("CAMERA_CARDS", "/L/=TTCDISK0;/J/=TTCDISK8;/K/=TTCDISK1");
            Info();
            Transfer();
            // Seven RAW files: two from the master, two from the slave and three from the ADC
            // card. The ADC log makes the eight transferred.
            Assert.Equal(7, Directory.GetFiles(tmp, "*.RAW").Length);
            Assert.Equal(shot, File.GetLastWriteTime(Path.Combine(tmp, "TTC00001.RAW")));
            Assert.Contains(Listed(), l => l.StartsWith("Transferred 8 files"));
            Assert.DoesNotContain(Listed(), l => l.StartsWith("Write Error"));
        }

        [Fact]
        public void OnlyNewTransferSkipsImageNumbersAlreadyInTheTarget()
        {
            File.WriteAllText(Path.Combine(tmp, "TTC00012.RAW"), "old");
            Info();
            // shortDL turns on the only-new transfer.
            Get<CheckBox>("shortDL").Checked = true;
            Transfer();
            // One file, TTC00013, is moved, and the TTC00012 already in the target keeps its "old"
            // contents.
            Assert.Equal(1, Get<int>("moved"));
            Assert.True(File.Exists(Path.Combine(tmp, "TTC00013.RAW")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(tmp, "TTC00012.RAW")));
        }

        [Fact]
        public void TransferWithEraseCopiesTheImageFoldersLogsFirst()
        {
            // A log placed in the master's image folder.
            File.WriteAllText("/J/TTCMCA0/GPS00002.LOG", "log");
            Info();
            Get<CheckBox>("eraseBox").Checked = true;
            Transfer();
            // With erase on, the log is copied to the target before the card is emptied.
            Assert.False(File.Exists("/J/TTCMCA0/GPS00002.LOG"));
            Assert.Equal("log", File.ReadAllText(Path.Combine(tmp, "GPS00002.LOG")));
        }

        [Fact]
        public void EraseEmptiesTheImageFoldersAndKeepsTheSettings()
        {
            Info();
            // Erase empties each image folder except ALARMS.TXT, and each root keeps its
            // SETTINGS.TXT.
            Click("button3_Click", "button3");
            Assert.Empty(Directory.GetFiles("/J/TTCMCA0"));
            Assert.Equal(new[] { "/L/ADC/ALARMS.TXT" }, Directory.GetFiles("/L/ADC"));
            Assert.True(File.Exists("/L/SETTINGS.TXT"));
            // The ADC card's three images plus one log make the 4 erased files.
            Assert.Contains("Erased 4 files from /L/ADC", Listed());
        }

        [Fact]
        public void EscDuringTransferLeavesTheCardsUnerased()
        {
            Info();
            Get<CheckBox>("eraseBox").Checked = true;
            // target is set as a started transfer would have set it.
            Set("target", tmp);
            // Escape followed by finishup must skip the erase, even with eraseBox checked.
            Call("Escape");
            Call("finishup");
            Assert.True(File.Exists("/J/TTCMCA0/TTC00001.RAW"));
        }

        void Distill(string name, string log)
        {
            // The log goes into tmp, the last target, which is where Distill looks.
            File.WriteAllText(Path.Combine(tmp, name), log);
            Get<CheckBox>("kmlBox").Checked = true;
            Click("button1_Click", "button2");
        }

        [Fact]
        public void DistillTurnsRawGpsLogsIntoGpsAndKmlFiles()
        {
            Distill("TTC00001.LOG", "CAMERA LOG\r\nSTATUS,OK\r\nGPS,TTC00001.RAW,37.3874,-121.9726,102.5\r\nGPS,TTC00002.RAW,37.3875,-121.9727,103\r\n");
            // Only GPS lines are kept, without their tag, in a .GPS file named after the log.
            Assert.Equal(new[] { "TTC00001.RAW,37.3874,-121.9726,102.5", "TTC00002.RAW,37.3875,-121.9727,103" },
                File.ReadAllLines(Path.Combine(tmp, "TTC00001.GPS")));
            // KML coordinates are written longitude first, then latitude and altitude.
            Assert.Contains("<coordinates>-121.9726,37.3874,102.5</coordinates>", File.ReadAllText(Path.Combine(tmp, "TTC00001.KML")));
        }

        [Fact]
        public void DistillGivesEachImageTagTheTelemetryBeforeIt()
        {
            // Each IMG takes the latest $RBT or $MAV before it. Image 1 has none, so it is dropped
            // and counted; 2 takes the first record and 3 the second. The output is named after
            // the S_LINK first line.
            Distill("FLIGHT.LOG", "S_LINK\r\nIMG,TTC00001.RAW\r\n$RBT,1,37.1,-122.1,50\r\nIMG,TTC00002.RAW\r\n$MAV,2,37.2,-122.2,55\r\nIMG,TTC00003.RAW\r\n");
            Assert.Equal(new[] { "TTC00002.RAW,37.1,-122.1,50", "TTC00003.RAW,37.2,-122.2,55" },
                File.ReadAllLines(Path.Combine(tmp, "S_LINK.GPS")));
            Assert.Contains("1 image tags came before any telemetry and were left out", Listed());
        }

        [Fact]
        public void DistillReadsEachRecordWholeAfterABlankLine()
        {
            // Mixed line ends and blank lines between records lose nothing: both images take the
            // one $RBT record.
            Distill("FLIGHT.LOG", "S_LINK\n$RBT,1,37.1,-122.1,50\n\nIMG,TTC00001.RAW\r\n\r\nIMG,TTC00002.RAW\n");
            Assert.Equal(new[] { "TTC00001.RAW,37.1,-122.1,50", "TTC00002.RAW,37.1,-122.1,50" },
                File.ReadAllLines(Path.Combine(tmp, "S_LINK.GPS")));
        }

        [Fact]
        public void DistillReadsTheLogsInNameOrder()
        {
            // ext4 lists B.LOG before A.LOG; B's first image takes the last telemetry of A.
            File.WriteAllText(Path.Combine(tmp, "B.LOG"), "S_LINK\r\nIMG,TTC00002.RAW\r\n$RBT,2,37.2,-122.2,55\r\nIMG,TTC00003.RAW\r\n");
            // A.LOG is read before B.LOG, so B's first image takes A's last telemetry and all
            // three images go into one S_LINK.GPS.
            Distill("A.LOG", "S_LINK\r\n$RBT,1,37.1,-122.1,50\r\nIMG,TTC00001.RAW\r\n");
            Assert.Equal(new[] { "TTC00001.RAW,37.1,-122.1,50", "TTC00002.RAW,37.1,-122.1,50", "TTC00003.RAW,37.2,-122.2,55" },
                File.ReadAllLines(Path.Combine(tmp, "S_LINK.GPS")));
        }

        [Fact]
        public void DistillWithoutLogsSaysSo()
        {
            // No .LOG files in the target: label1 says so and nothing is written.
            Click("button1_Click", "button2");
            Assert.Equal("No raw gps or S_Link .LOG files were found", Get<Label>("label1").Text);
        }

        [Fact]
        public void EscStopsDistill()
        {
            // getout is set beforehand, as Esc would set it, so the run stops before any GPS file
            // is written.
            Set("getout", true);
            Distill("TTC00001.LOG", "CAMERA LOG\r\nGPS,TTC00001.RAW,1,2,3\r\n");
            Assert.Equal("Process Terminated", Get<Label>("label1").Text);
            Assert.False(File.Exists(Path.Combine(tmp, "TTC00001.GPS")));
        }

        // Time Sort with these folders chosen in its two folder dialogs: while each runs, a timer sets
        // its path and presses its OK button, as a user would (Cancel for a null folder).
        void TimeSort(string source, string target)
        {
            var dlg = Get<FolderBrowserDialog>("folderBrowserDialog1");
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic;
            string done = null;
            // A Windows Forms timer ticks on the UI thread, and the dialogs' modal loops keep it
            // running while they are open.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Acts only while the dialog's form is visible, and once for each Description, so
                // each of the two dialogs is answered once.
                if (!((Form)typeof(CommonDialog).GetField("form", any).GetValue(dlg)).Visible || dlg.Description == done) return;
                done = dlg.Description;
                // The dialog whose description mentions Source gets the source folder; the other
                // gets the target.
                string path = done.Contains("Source") ? source : target;
                // A null folder presses Cancel instead of OK.
                dlg.SelectedPath = path;
                ((Button)typeof(FolderBrowserDialog).GetField(path == null ? "cancelButton" : "okButton", any).GetValue(dlg)).PerformClick();
            };
            timer.Start();
            // The handler blocks inside each dialog until the timer answers it; disposing in
            // finally stops the timer even if the handler throws.
            try { Click("convertSnap_Click", "convertSnap"); }
            finally { timer.Dispose(); }
        }

        // An MCA file set: the master and a slave shot the given seconds after it, under the slave's own number.
        string[] FileSet(int slaveSeconds)
        {
            string source = Directory.CreateDirectory(Path.Combine(tmp, "set")).FullName;
            string target = Directory.CreateDirectory(Path.Combine(tmp, "sorted")).FullName;
            // UTC times keep the gap between the two shots independent of the local time zone.
            var shot = new DateTime(2020, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            File.WriteAllText(Path.Combine(source, "TTC000003.RAW"), "master");
            File.WriteAllText(Path.Combine(source, "TTC100042.RAW"), "slave");
            File.SetLastWriteTimeUtc(Path.Combine(source, "TTC000003.RAW"), shot);
            File.SetLastWriteTimeUtc(Path.Combine(source, "TTC100042.RAW"), shot.AddSeconds(slaveSeconds));
            TimeSort(source, target);
            // The target's file names, sorted.
            return Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void TimeSortCopiesTheMasterAndItsSlaveUnderTheMastersNumber()
        {
            // One second apart, the slave matches and is copied as TTC100003, taking the master's
            // number 3 in place of its own 42.
            Assert.Equal(new[] { "TTC000003.RAW", "TTC100003.RAW" }, FileSet(1));
            Assert.Equal("slave", File.ReadAllText(Path.Combine(tmp, "sorted", "TTC100003.RAW")));
            Assert.Contains("Process Complete. Copied 1 matching slave images", Listed());
        }

        [Fact]
        public void TimeSortLeavesASlaveOutsideTheTolerance()
        {
            // Two seconds apart the slave is not matched, so only the master is copied.
            Assert.Equal(new[] { "TTC000003.RAW" }, FileSet(2));
            Assert.Contains("Process Complete. Copied 0 matching slave images", Listed());
        }

        [Fact]
        public void TimeSortWithoutASourceFolderDoesNothing()
        {
            // Cancelling the source dialog ends Time Sort before it lists anything.
            TimeSort(null, tmp);
            Assert.Empty(Listed());
        }

        [Fact]
        public void ClosingWritesTheToolsOwnLogInTheLastTarget()
        {
            // Closing writes to the tool's registry key, hence KeepingRegistry, and writes
            // DISTILLER.LOG into last_target, which is tmp here.
            KeepingRegistry(() => Call("Form1_FormClosing", null, new FormClosingEventArgs(CloseReason.UserClosing, false)));
            Assert.Contains("no errors", File.ReadAllText(Path.Combine(tmp, "DISTILLER.LOG")));
        }
    }
}
