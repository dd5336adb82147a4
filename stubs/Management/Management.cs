// Stand-in for WMI (System.Management), which throws NotImplementedException under Mono. It holds
// the System.Management types the back end calls and answers the WMI classes it queries from
// Linux: Win32_BaseBoard from /sys/class/dmi/id, Win32_DiskDrive from /sys/block,
// Win32_OperatingSystem from /etc/os-release. Other classes have no instances.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A property the class does not have throws, as WMI does; an unknown value is null.</summary>
        public object this[string propertyName]
        {
            get
            {
                if (!Properties.TryGetValue(propertyName, out object value))
                    throw new ManagementException("Not found");
                return value;
            }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects) { this.objects = objects; }

        public IEnumerator<ManagementBaseObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();

        public void Dispose() { }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string className;

        public ManagementClass(string path) { className = path; }

        public ManagementObjectCollection GetInstances() => new ManagementObjectCollection(Instances(className));

        internal static List<ManagementBaseObject> Instances(string className)
        {
            var result = new List<ManagementBaseObject>();
            switch (className.ToLowerInvariant())
            {
                case "win32_baseboard":
                    result.Add(Create(("Manufacturer", Read("/sys/class/dmi/id/board_vendor")), ("Name", Read("/sys/class/dmi/id/board_name")),
                        ("SerialNumber", Read("/sys/class/dmi/id/board_serial"))));
                    break;
                case "win32_diskdrive":
                    // DeviceID is a /dev path here, where WMI gives a \\.\PHYSICALDRIVE name, and
                    // TotalHeads is always null.
                    if (Directory.Exists("/sys/block"))
                        foreach (var disk in Directory.GetDirectories("/sys/block").OrderBy(d => d, StringComparer.Ordinal))
                            if (Directory.Exists(Path.Combine(disk, "device")))
                                result.Add(Create(("Model", Read(disk + "/device/model")), ("Manufacturer", Read(disk + "/device/vendor")),
                                    ("SerialNumber", Read(disk + "/device/serial") ?? Read(disk + "/serial")),
                                    ("DeviceID", "/dev/" + Path.GetFileName(disk)), ("TotalHeads", null)));
                    break;
                case "win32_operatingsystem":
                    var release = Read("/etc/os-release") ?? "";
                    var pretty = Regex.Match(release, "^PRETTY_NAME=\"?([^\"\\n]*)", RegexOptions.Multiline);
                    // Caption is the only property here, so asking for any other property, such as
                    // Version, throws Not found, where WMI gives a value.
                    result.Add(Create(("Caption", pretty.Success ? pretty.Groups[1].Value : null)));
                    break;
            }
            return result;
        }

        private static ManagementBaseObject Create(params (string Name, object Value)[] properties)
        {
            var o = new ManagementObject();
            foreach (var p in properties) o.Properties[p.Name] = p.Value;
            return o;
        }

        private static string Read(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path).Trim() : null; }
            catch (Exception) { return null; }
        }
    }

    /// <summary>Answers "SELECT ... FROM &lt;class&gt;" with the instances of that class.</summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString) { query = queryString; }

        public ManagementObjectCollection Get()
        {
            // Only the class after FROM is read: a WHERE clause and the selected property list are
            // ignored, so every instance comes back with all its properties, where WMI filters
            // both.
            var from = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            return new ManagementObjectCollection(from.Success ? ManagementClass.Instances(from.Groups[1].Value) : new List<ManagementBaseObject>());
        }

        public void Dispose() { }
    }
}
