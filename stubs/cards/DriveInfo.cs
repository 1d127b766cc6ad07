// Stand-in for the camera's removable cards (volumes with labels), which Linux does not show as drives.
// Compiled into gpslog.exe, where this System.IO.DriveInfo is used instead of the runtime's (warning CS0436).
// The setting CAMERA_CARDS (environment) names the card folders and their volume labels, e.g.
//   CAMERA_CARDS="/E/=TTCDISK8;/F/=TTCDISK1"
// Each existing folder is listed as a ready removable volume; format and free space are those of the
// file system the folder lives on. The card tool takes a card's root as its first three characters,
// so card folders are three-character roots such as /E/.
namespace System.IO
{
    internal sealed class DriveInfo
    {
        private readonly string name;
        private readonly string label;

        private DriveInfo(string name, string label)
        {
            this.name = name;
            this.label = label;
        }

        public static DriveInfo[] GetDrives()
        {
            var cards = new Collections.Generic.List<DriveInfo>();
            string setting = Environment.GetEnvironmentVariable("CAMERA_CARDS") ?? "";
            foreach (string entry in setting.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('=');
                cards.Add(new DriveInfo(parts[0].TrimEnd('/') + "/", parts.Length > 1 ? parts[1] : ""));
            }
            return cards.ToArray();
        }

        public string Name
        {
            get { return this.name; }
        }

        public string VolumeLabel
        {
            get { return this.label; }
        }

        public DriveType DriveType
        {
            get { return DriveType.Removable; }
        }

        public bool IsReady
        {
            get { return Directory.Exists(this.name); }
        }

        public DirectoryInfo RootDirectory
        {
            get { return new DirectoryInfo(this.name); }
        }

        public string DriveFormat
        {
            get { return (string)Mount("DriveFormat"); }
        }

        public long AvailableFreeSpace
        {
            get { return (long)Mount("AvailableFreeSpace"); }
        }

        // A property of the runtime's own drive (mount) that holds the card folder: the longest mount path
        // that begins the folder's full path.
        private object Mount(string property)
        {
            Type runtimeDrive = typeof(string).Assembly.GetType("System.IO.DriveInfo");
            string path = Path.GetFullPath(this.name);
            object best = null;
            int bestLength = -1;
            foreach (object drive in (Array)runtimeDrive.GetMethod("GetDrives").Invoke(null, null))
            {
                string mount = (string)runtimeDrive.GetProperty("Name").GetValue(drive, null);
                if (path.StartsWith(mount.TrimEnd('/') + "/") && mount.Length > bestLength)
                {
                    best = drive;
                    bestLength = mount.Length;
                }
            }
            return runtimeDrive.GetProperty(property).GetValue(best, null);
        }
    }
}
