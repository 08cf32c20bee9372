// Stand-in for WMI (System.Management) objects read by the main program's models (005), compiled in
// like ManagementEventWatcher.cs: Mono's ManagementObject throws. It serves the two classes the code
// asks for from this machine: Win32_LogicalDisk.FreeSpace (free bytes of that drive, or of "/"
// where there are no drive letters) and Win32_Service.StartMode / ChangeStartMode, kept where
// Windows keeps a service's start type (HKLM\SYSTEM\CurrentControlSet\Services\<name>\Start).
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace System.Management
{
    internal class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    internal class ManagementPath
    {
        public string Path;

        public ManagementPath(string path)
        {
            Path = path;
        }
    }

    internal class ManagementObject
    {
        private const string ServicesKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\";
        private static readonly string[] startModes = { "Boot", "System", "Auto", "Manual", "Disabled" };

        private readonly string className;
        private readonly string key;
        private Dictionary<string, object> properties;

        public ManagementObject(string path)
        {
            // "Class.Property='value'" or "Class.Property=\"value\""
            int dot = path.IndexOf('.');
            className = (dot < 0 ? path : path.Substring(0, dot)).ToLowerInvariant();
            int eq = path.IndexOf('=');
            key = eq < 0 ? string.Empty : path.Substring(eq + 1).Trim('\'', '"');
        }

        public ManagementObject(ManagementPath path)
            : this(path.Path)
        {
        }

        public object this[string propertyName]
        {
            get
            {
                Get();
                object value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public void Get()
        {
            properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (className == "win32_logicaldisk")
            {
                string root = Path.DirectorySeparatorChar == '\\' ? key + "\\" : "/";
                properties["FreeSpace"] = (ulong)new DriveInfo(root).AvailableFreeSpace;
            }
            else if (className == "win32_service")
            {
                object start = Registry.GetValue(ServicesKey + key, "Start", null);
                if (start == null)
                {
                    throw new ManagementException("Not found");
                }
                int mode = Convert.ToInt32(start);
                properties["Name"] = key;
                properties["StartMode"] = mode >= 0 && mode < startModes.Length ? startModes[mode] : "Unknown";
            }
        }

        /// <summary>Win32_Service.ChangeStartMode("Automatic" | "Manual" | "Disabled"): 0 when done, 21 for another value.</summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            if (className != "win32_service" || methodName != "ChangeStartMode")
            {
                throw new ManagementException("Invalid method");
            }
            string mode = args[0] as string;
            int start = mode == "Automatic" ? 2 : mode == "Manual" ? 3 : mode == "Disabled" ? 4 : -1;
            if (start < 0)
            {
                return (uint)21;
            }
            Registry.SetValue(ServicesKey + key, "Start", start, RegistryValueKind.DWord);
            return (uint)0;
        }
    }
}
