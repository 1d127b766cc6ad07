// Stand-in for the CHM help viewer, which Linux does not have. Mono's Help.ShowHelp starts the
// program named by MONO_HELP_VIEWER with one argument, "file.chm" or "file.chm::/topic"; this one
// shows what it was asked to open, where that file is and its size, and writes the same to stdout.
using System;
using System.IO;
using System.Windows.Forms;

static class HelpViewer
{
    [STAThread]
    static void Main(string[] args)
    {
        string request = string.Join(" ", args);
        string file = request, topic = "";
        int split = request.IndexOf("::");
        if (split >= 0)
        {
            file = request.Substring(0, split);
            topic = request.Substring(split + 2);
        }
        string path = Path.GetFullPath(file);
        string text = "Help file: " + file + Environment.NewLine
            + "Topic: " + (topic == "" ? "(contents)" : topic) + Environment.NewLine
            + "Looked for: " + path + Environment.NewLine
            + (File.Exists(path) ? "Found, " + new FileInfo(path).Length + " bytes" : "Not found");
        Console.WriteLine(text.Replace(Environment.NewLine, "; "));

        Form form = new Form();
        form.Text = "Help - " + Path.GetFileName(file);
        form.ClientSize = new System.Drawing.Size(480, 120);
        Label box = new Label();
        box.Dock = DockStyle.Fill;
        box.Text = text;
        form.Controls.Add(box);
        Application.Run(form);
    }
}
