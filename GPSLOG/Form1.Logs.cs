/*
 * Turns GPS logs into per-image position files. ShowLogs reads each raw GPS log on the UI thread
 * and keeps only its position records. ParseRBT works on S_Link/Mavlink tag lines already read
 * into an array, pairing each image tag with the telemetry record before it. Both hand their
 * "<image>,<latitude>,<longitude>,<altitude>" lines to WritePositions, which writes the .GPS file
 * into target and, when kmlBox is checked, a KML file beside it. WriteLog appends one session line
 * to DISTILLER.LOG in last_target.
 */
#pragma warning disable 1591

namespace GPSLOG
{
    using global::System;
    using global::System.IO;
    using global::System.Windows.Forms;
    using global::System.Xml;

    public partial class Form1
    {
        // Raw GPS logs: a header line, then one record per line. A position record is
        // "GPS,<image file>,<latitude>,<longitude>,<altitude>"; other records are dropped. Each log becomes
        // <log name>.GPS in the target folder: one "<image file>,<latitude>,<longitude>,<altitude>" line per image.
        private void ShowLogs(global::System.String[] gps_logs)
        {
            // The wait cursor goes back to Default only after the last log; the Esc path returns
            // before that.
            this.Cursor = global::System.Windows.Forms.Cursors.WaitCursor;
            int written = 0;
            for (int logIndex = 0; logIndex < gps_logs.Length; logIndex++)
            {
                // Null or empty entries in gps_logs are skipped and not counted in written.
                if (String.IsNullOrEmpty(gps_logs[logIndex]))
                {
                    continue;
                }
                string[] positions = new String[0];
                global::System.IO.StreamReader reader = new global::System.IO.StreamReader(gps_logs[logIndex]);
                // The header line is read and thrown away.
                reader.ReadLine();
                // ReadLine has already taken the line's terminator, so this takes one more CR, LF
                // or CR LF and a single blank line after the line is swallowed. At end of stream
                // Peek gives -1, which matches neither.
                sbyte next = (sbyte)reader.Peek();
                if (next == 10 || next == 13)
                {
                    next = (sbyte)reader.Read();
                    if (next == 13 && reader.Peek() == 10)
                    {
                        reader.Read();
                    }
                }
                while (reader.EndOfStream == false)
                {
                    string line = reader.ReadLine();
                    // The same blank-line skip follows every record; a second blank line comes
                    // back from ReadLine as an empty string, splits into one field and is dropped.
                    next = (sbyte)reader.Peek();
                    if (next == 10 || next == 13)
                    {
                        next = (sbyte)reader.Read();
                        if (next == 13 && reader.Peek() == 10)
                        {
                            reader.Read();
                        }
                    }
                    string[] fields = line.Split(new char[] { ',' });
                    // Fields past the fifth are dropped: "GPS,T00012.RAW,45.1,-93.2,300,7" keeps
                    // "T00012.RAW,45.1,-93.2,300".
                    if (fields.Length >= 5 && fields[0].Trim() == "GPS")
                    {
                        global::System.Array.Resize<global::System.String>(ref positions, positions.Length + 1);
                        positions[positions.Length - 1] = String.Join(",", fields, 1, 4);
                    }
                    // DoEvents lets Esc set getout while this loop holds the UI thread; once it is
                    // set, the current log gets no .GPS file and no later log is read.
                    global::System.Windows.Forms.Application.DoEvents();
                    if (this.getout)
                    {
                        reader.Close();
                        this.Escape();
                        return;
                    }
                }
                reader.Close();
                // The output takes the log's name without its extension: C:\in\T0001.LOG becomes
                // <target>\T0001.GPS, replacing any file of that name.
                string gpsPath = String.Concat(this.target, "\\", global::System.IO.Path.GetFileNameWithoutExtension(gps_logs[logIndex]), ".GPS");
                this.WritePositions(gpsPath, positions);
                this.listBox1.Items.Add(String.Concat("Wrote ", positions.Length.ToString(), " image positions to ", global::System.IO.Path.GetFileName(gpsPath)));
                // A log with no position records still counts and still gets an empty .GPS file.
                written = written + 1;
            }
            this.label1.Text = String.Concat("Distilled ", written.ToString(), " GPS logs");
            this.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.SpeakAlert("distillation complete");
        }

        // S_Link and Mavlink logs: telemetry records "$RBT,<time>,<latitude>,<longitude>,<altitude>" (or $MAV)
        // and image records "IMG,<image file>" (same line habit as the GPS logs). Each image takes the position
        // of the last telemetry record before it; all logs together become S_LINK.GPS in the target folder.
        private void ParseRBT(global::System.String[] tags, int count)
        {
            string[] positions = new String[0];
            string[] telemetry = null;
            int unplaced = 0;
            // Only the first count entries of tags are read.
            for (int tagIndex = 0; tagIndex < count; tagIndex++)
            {
                string[] fields = tags[tagIndex].Trim().Split(new char[] { ',' });
                // A telemetry record with fewer than five fields neither replaces the held one nor
                // places any images.
                if ((fields[0] == "$RBT" || fields[0] == "$MAV") && fields.Length >= 5)
                {
                    // Every image that follows shares this array until the next telemetry record
                    // arrives.
                    telemetry = fields;
                }
                else if (tags[tagIndex].StartsWith("IMG") && fields.Length >= 2 && telemetry != null)
                {
                    global::System.Array.Resize<global::System.String>(ref positions, positions.Length + 1);
                    // Telemetry fields 2 to 4 are taken and its time is skipped:
                    // "$RBT,120000,45.1,-93.2,300" followed by "IMG,T00012.RAW" gives
                    // "T00012.RAW,45.1,-93.2,300".
                    positions[positions.Length - 1] = String.Concat(fields[1], ",", String.Join(",", telemetry, 2, 3));
                }
                else if (tags[tagIndex].StartsWith("IMG"))
                {
                    // This also counts an IMG line with no file field after telemetry. The IMG
                    // test is on the untrimmed tag, so a line with leading spaces is neither
                    // placed nor counted.
                    unplaced = unplaced + 1;
                }
            }
            // All logs go into this one file, which is replaced on each run.
            string gpsPath = String.Concat(this.target, "\\S_LINK.GPS");
            this.WritePositions(gpsPath, positions);
            this.listBox1.Items.Add(String.Concat("Wrote ", positions.Length.ToString(), " image positions to ", global::System.IO.Path.GetFileName(gpsPath)));
            if (unplaced > 0)
            {
                this.listBox1.Items.Add(String.Concat(unplaced.ToString(), " image tags came before any telemetry and were left out"));
            }
            this.label1.Text = "Distilled S_Link/Mavlink logs";
            this.SpeakAlert("distillation complete");
        }

        // The .GPS file, and beside it the .KML file of the same positions when "Write matching KML file" is checked.
        private void WritePositions(string gpsPath, string[] positions)
        {
            // Creates or overwrites the .GPS file; an empty positions array leaves it empty.
            global::System.IO.File.WriteAllLines(gpsPath, positions);
            if (this.kmlBox.Checked == false)
            {
                return;
            }
            // The KML path is the .GPS path with its extension changed.
            global::System.Xml.XmlTextWriter kml = new global::System.Xml.XmlTextWriter(global::System.IO.Path.ChangeExtension(gpsPath, ".KML"), global::System.Text.Encoding.UTF8);
            kml.Formatting = global::System.Xml.Formatting.Indented;
            kml.WriteStartDocument();
            kml.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
            kml.WriteStartElement("Document");
            kml.WriteElementString("name", global::System.IO.Path.GetFileName(gpsPath));
            for (int index = 0; index < positions.Length; index++)
            {
                string[] fields = positions[index].Split(new char[] { ',' });
                kml.WriteStartElement("Placemark");
                kml.WriteElementString("name", fields[0]);
                kml.WriteStartElement("Point");
                // KML orders coordinates longitude, latitude, altitude, so the first two swap:
                // "T00012.RAW,45.1,-93.2,300" gives a Placemark named T00012.RAW at
                // "-93.2,45.1,300".
                kml.WriteElementString("coordinates", String.Concat(fields[2], ",", fields[1], ",", fields[3]));
                // Closes Point, then Placemark.
                kml.WriteEndElement();
                kml.WriteEndElement();
            }
            // Closes Document, then kml.
            kml.WriteEndElement();
            kml.WriteEndElement();
            kml.WriteEndDocument();
            kml.Close();
        }

        // The tool's own log (the log scan skips it by its name): one line per session, written on closing.
        private void WriteLog(global::System.String message)
        {
            // No line is written when last_target is not an existing folder, such as the " " that
            // button2_Click treats as no folder.
            if (global::System.IO.Directory.Exists(this.last_target) == false)
            {
                return;
            }
            // AppendText creates DISTILLER.LOG when it is missing and otherwise adds to its end.
            global::System.IO.StreamWriter writer = global::System.IO.File.AppendText(String.Concat(this.last_target, "\\DISTILLER.LOG"));
            // A null message is written as "no errors".
            writer.WriteLine(String.Concat(global::System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), " launch ", this.cycle.ToString(), ", ", this.moved.ToString(), " files transferred, ", message ?? "no errors"));
            writer.Close();
        }
    }
}
