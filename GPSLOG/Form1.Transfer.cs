/*
 * Copies the camera cards' files into a chosen folder and clears the cards afterwards when asked.
 * button2_Click picks the target and finds the highest image number already there for the
 * only-new-files option. It then resets the transfer counters and starts one BackgroundWorker per
 * camera on its valid_drives entry. finishup copies the card logs, reports the count and rate, and
 * then runs button3_Click and button1_Click as their check boxes ask. button3_Click deletes image
 * and log files from each card and then calls button4_Click.
 */
#pragma warning disable 1591

namespace GPSLOG
{
    using global::System;
    using global::System.IO;
    using global::System.Windows.Forms;

    public partial class Form1
    {
        private void button2_Click(object sender, global::System.EventArgs e)
        {
            // In batch mode no dialog is shown and last_target is used as it stands.
            if (this.batchstart != true)
            {
                this.folderBrowserDialog1.Description = "Select or create the folder to transfer the camera files to";
                this.folderBrowserDialog1.ShowNewFolderButton = true;
                // " " stands for no earlier folder, so the dialog then opens at its default path.
                if (this.last_target != " ")
                {
                    this.folderBrowserDialog1.SelectedPath = this.last_target;
                }
                // Cancelling starts nothing and leaves target and every counter as they were.
                if (this.folderBrowserDialog1.ShowDialog() != global::System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                this.last_target = this.folderBrowserDialog1.SelectedPath;
            }
            this.target = this.last_target;
            this.label21.Text = this.target;
            // "Transfer only new files": XferFiles skips image numbers up to the highest one already in the target.
            this.last_image = 0;
            if (this.shortDL.Checked == true)
            {
                string[] targetFiles = global::System.IO.Directory.GetFiles(this.target, "T*");
                for (int fileIndex = 0; fileIndex < targetFiles.Length; fileIndex++)
                {
                    string bareName = global::System.IO.Path.GetFileNameWithoutExtension(targetFiles[fileIndex]);
                    int imageNumber;
                    // The image number is the last five characters of the name without extension,
                    // so T0300012.RAW gives 12. Names of five characters or fewer, or whose tail
                    // is not a number, are passed over.
                    if (bareName.Length > 5 && int.TryParse(bareName.Substring(bareName.Length - 5), out imageNumber) && imageNumber > this.last_image)
                    {
                        this.last_image = imageNumber;
                    }
                }
            }
            this.moved = 0;
            this.sup_moved = 0;
            this.threads = 0;
            // This is cleared so that an Esc from an earlier run cannot stop this one.
            this.getout = false;
            // This is the start time for the rate that finishup reports.
            this.xfer_start = global::System.DateTime.Now;
            // These three buttons stay disabled until finishup enables them again.
            this.button2.Enabled = false;
            this.button3.Enabled = false;
            this.button4.Enabled = false;
            this.progressBar1.Value = 0;
            this.progressBar1.Visible = true;
            this.listBox1.Items.Clear();
            this.listBox1.Items.Add(String.Concat("Transferring files to ", this.target, "   (Esc stops)"));
            // A new worker array is made on each run, with one worker per camera. They all run at
            // once, share the same two handlers, and each gets its camera's valid_drives entry as
            // its DoWork argument.
            this.bWorker = new global::System.ComponentModel.BackgroundWorker[this.cam_count];
            for (int index = 0; index < this.cam_count; index++)
            {
                this.bWorker[index] = new global::System.ComponentModel.BackgroundWorker();
                this.bWorker[index].WorkerReportsProgress = true;
                this.bWorker[index].WorkerSupportsCancellation = true;
                this.bWorker[index].DoWork += new global::System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
                this.bWorker[index].RunWorkerCompleted += new global::System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
                this.bWorker[index].RunWorkerAsync(this.valid_drives[index]);
            }
        }

        /// <summary>
        /// stopped must be read from label1 before the completion text below overwrites it.
        /// </summary>
        private void finishup()
        {
            // Escape leaves this text: a stopped transfer erases nothing, as not every file was copied.
            bool stopped = this.label1.Text == "Process Terminated";
            // The logs are no image files; they go along too, from the places Info counted them and Erase
            // clears them: the card's root and the image folder, where XferFiles took those named T* already.
            for (int camera = 0; camera < this.cam_count; camera++)
            {
                // Folder 0 is the camera's image folder, and folder 1 is its first three
                // characters, a drive root such as E:\.
                string[] folders = new string[] { this.valid_drives[camera], this.valid_drives[camera].Substring(0, 3) };
                for (int folderIndex = 0; folderIndex < folders.Length; folderIndex++)
                {
                    string[] logs = global::System.IO.Directory.GetFiles(folders[folderIndex], "*.LOG");
                    for (int fileIndex = 0; fileIndex < logs.Length; fileIndex++)
                    {
                        if (folderIndex == 0 && global::System.IO.Path.GetFileName(logs[fileIndex]).StartsWith("T"))
                        {
                            continue;
                        }
                        // Overwrite is on, so a log of the same name already in the target, or one
                        // copied from another card, is replaced.
                        global::System.IO.File.Copy(logs[fileIndex], String.Concat(this.target, "\\", global::System.IO.Path.GetFileName(logs[fileIndex])), true);
                        this.sup_moved = this.sup_moved + 1;
                    }
                }
            }
            global::System.TimeSpan elapsed = global::System.DateTime.Now - this.xfer_start;
            // The rate is moved divided by elapsed seconds, with a floor of 0.001 s so a zero time
            // cannot divide by zero; 240 files in 80 s gives "3.0".
            this.xfer_rate = ((double)this.moved / global::System.Math.Max(elapsed.TotalSeconds, 0.001)).ToString("0.0");
            this.progressBar1.Visible = false;
            this.button2.Enabled = true;
            this.button3.Enabled = true;
            this.button4.Enabled = true;
            this.listBox1.Items.Add(String.Concat("Transferred ", this.moved.ToString(), " files and ", this.sup_moved.ToString(), " card logs to ", this.target));
            this.listBox1.Items.Add(String.Concat("Rate ", this.xfer_rate, " files per second"));
            this.label1.Text = String.Concat("Transfer complete, ", this.moved.ToString(), " files");
            // Erasing runs only after a transfer that was not stopped, and before button1_Click
            // for autoBox. In both calls the sender is button2.
            if (this.eraseBox.Checked == true && stopped == false)
            {
                this.button3_Click(this.button2, global::System.EventArgs.Empty);
            }
            if (this.autoBox.Checked == true)
            {
                this.button1_Click(this.button2, global::System.EventArgs.Empty);
            }
            this.SpeakAlert(String.Concat("transfer complete, ", this.moved.ToString(), " files"));
        }

        /// <summary>
        /// Files are deleted with no prompt and no check of the target, whether this is called from
        /// finishup or pressed directly.
        /// </summary>
        private void button3_Click(object sender, global::System.EventArgs e)
        {
            // Patterns 0 to 3 are image files and pattern 4 is the logs; the root skip below
            // relies on this order.
            string[] patterns = new string[] { "*.DCM", "*.RAW", "*.DCS", "*.RWS", "*.LOG" };
            string[] report = new string[this.cam_count];
            for (int camera = 0; camera < this.cam_count; camera++)
            {
                int erased = 0;
                // These are the same two folders as in finishup: the image folder and its drive
                // root.
                string[] folders = new string[] { this.valid_drives[camera], this.valid_drives[camera].Substring(0, 3) };
                for (int folderIndex = 0; folderIndex < folders.Length; folderIndex++)
                {
                    for (int patternIndex = 0; patternIndex < patterns.Length; patternIndex++)
                    {
                        // The card's root holds no images, only logs.
                        if (folderIndex == 1 && patternIndex < 4)
                        {
                            continue;
                        }
                        string[] files = global::System.IO.Directory.GetFiles(folders[folderIndex], patterns[patternIndex]);
                        for (int fileIndex = 0; fileIndex < files.Length; fileIndex++)
                        {
                            global::System.IO.File.Delete(files[fileIndex]);
                            // erased counts the files from both folders of this camera.
                            erased = erased + 1;
                        }
                    }
                }
                report[camera] = String.Concat("Erased ", erased.ToString(), " files from ", this.valid_drives[camera]);
            }
            // Info lists the emptied cards anew; the erase counts follow.
            this.button4_Click(sender, e);
            this.listBox1.Items.AddRange(report);
        }
    }
}
