/*
 * Reads and writes the AllShare program's persisted settings. Most values live in the registry:
 * under the per-user Root key, its \Setting, \Player, \DLNA and \DB subkeys, and two machine-wide
 * keys for install and DMS data. The two remote-agent port numbers live in small text files
 * instead. Booleans are stored as "True"/"False" strings and read back through GetBoolValue, while
 * numbers are stored either as DWORDs or as strings. Paths built as Root + SettingKey or Root +
 * DBKey evaluate that property first, and the property creates its subkey, so the static
 * Registry.GetValue finds the key and returns the given default instead of null. Nothing is
 * cached, so every access goes back to the registry or the file.
 */
namespace Common.Util
{
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public static class RegistryManager
    {
        /// <summary>
        /// Hive-qualified paths for the static Registry.GetValue and Registry.SetValue calls.
        /// Registry.GetValue returns null when the key itself is missing, and returns the default
        /// only when the key exists but the value does not.
        /// </summary>
        public static string Root = @"HKEY_CURRENT_USER\Software\Quavilor\AllShare";
        public static string KiesRoot = @"HKEY_CURRENT_USER\Software\Quavilor\Kies";
        public static string LocalMachineRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare";
        /// <summary>
        /// Relative paths with no hive, used with OpenSubKey and CreateSubKey on a hive's
        /// RegistryKey. AllShareRootPath joins AllShareRoot to the roaming application-data folder.
        /// </summary>
        private static string AllShareRegRoot = @"Software\Quavilor\AllShare";
        private static string AllShareRoot = @"Quavilor\AllShare";
        private static string AllShareRootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AllShareRoot);
        /// <summary>
        /// Subkey suffixes start with a backslash so they can be appended directly to Root or
        /// AllShareRegRoot, e.g. Root + "\Setting".
        /// </summary>
        private static readonly string PlayerKey = @"\Player";
        private static string DlnaKey = @"\DLNA";
        private static string settingKey = @"\Setting";
        /// <summary>
        /// Computed once when the type initializes, e.g. "[PC]" followed by the machine name.
        /// ServerFriendlyName falls back to it.
        /// </summary>
        private static string DefaultServerName = "[PC]" + Environment.MachineName;
        /// <summary>
        /// The file name is appended to RemoteServerPortPath as plain text, with no separator
        /// inserted.
        /// </summary>
        private static string UIRemoteAgentPortFileName = AllShareConfigurationData.RemoteServerPortPath + "UIRAPort";
        private static string TrayRemoteAgentPortFileName = AllShareConfigurationData.RemoteServerPortPath + "TrayRAPort";
        private static string dbKey = @"\DB";
        private static string DmsRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\AllShare\DMS";

        /// <summary>
        /// Returns a writable key for AllShareRegRoot + subkey. It first tries HKEY_USERS with that
        /// relative path. If that fails, it creates (or opens) the key under HKEY_CURRENT_USER, the
        /// hive Root points at. The caller gets an open key that is never disposed here.
        /// </summary>
        private static RegistryKey GetSubKey(string subkey)
        {
            string path = AllShareRegRoot + subkey;
            RegistryKey root = Registry.Users.OpenSubKey(path, true);
            if (root == null)
            {
                root = Registry.CurrentUser.CreateSubKey(path);
            }
            return root;
        }

        /// <summary>
        /// This looks under HKEY_CURRENT_USER, where GetSubKey creates a missing subkey. The key
        /// it opens is not disposed.
        /// </summary>
        public static bool checkSubKey(string subkey)
        {
            string path = AllShareRegRoot + subkey;
            RegistryKey root = Registry.CurrentUser.OpenSubKey(path);
            if (root == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks in three places: the per-user value, then the machine-wide value, then the current
        /// thread's culture name. The last one is written back to the per-user key, so later reads
        /// stop at the first step. For example, if neither key holds a value and the thread culture
        /// is "en-US", "en-US" is stored and returned. The cast assumes the stored value is a
        /// string.
        /// </summary>
        public static string LanguageCulture
        {
            get
            {
                string str = (string)Registry.GetValue(Root, "Language", string.Empty);
                if (string.IsNullOrEmpty(str))
                {
                    str = (string)Registry.GetValue(LocalMachineRoot, "Language", string.Empty);
                    if (string.IsNullOrEmpty(str))
                    {
                        str = Thread.CurrentThread.CurrentCulture.Name;
                        Registry.SetValue(Root, "Language", str, RegistryValueKind.String);
                    }
                }
                return str;
            }
            set
            {
                Registry.SetValue(Root, "Language", value, RegistryValueKind.String);
            }
        }

        public static string LocalVersion
        {
            get
            {
                // "as string" yields null, not an exception, when the key is missing or the value
                // is not a string.
                string str = Registry.GetValue(LocalMachineRoot, "LocalVer", "") as string;
                return str;
            }
        }

        public static string WorkingFolder
        {
            get
            {
                // The setter calls SetValue without a kind, so a string value is stored with the
                // type the registry API infers for it.
                return (string)Registry.GetValue(Root, "WorkingFolder", "");
            }
            set
            {
                Registry.SetValue(Root, "WorkingFolder", value);
            }
        }

        public static string IntallPath
        {
            get
            {
                // Any failure, such as access being denied or a value that is not a string, is
                // turned into an empty string.
                try
                {
                    return (string)Registry.GetValue(LocalMachineRoot, "InstallPath", string.Empty);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public static string DMSInstallPath
        {
            get
            {
                try
                {
                    return (string)Registry.GetValue(DmsRoot, "InstallPath", string.Empty);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public static string ServerUrl
        {
            get
            {
                return (string)Registry.GetValue(Root, "ServerUrl", "");
            }
        }

        /// <summary>
        /// Any stored value other than "t" or "T", including an empty or missing one, gives "A". If
        /// the Root key itself is absent, GetValue returns null, which also gives "A".
        /// </summary>
        public static string GetUpdateMode()
        {
            object value = Registry.GetValue(Root, "UpdateMode", "");
            string str = Convert.ToString(value);
            if (str.ToUpper() == "T")
            {
                return "T";
            }
            return "A";
        }

        /// <summary>
        /// A nonzero integer counts as true, so "2" gives true and "0" gives false. Text that is
        /// not a number makes int.Parse throw, and a missing Root key gives null so ToString
        /// throws. Both cases are caught and return false.
        /// </summary>
        public static bool IsDMSTestMode()
        {
            try
            {
                object obj2 = Registry.GetValue(Root, "DMSTestMode", "");
                string str = obj2.ToString();
                if (str.Length > 0)
                {
                    int num = int.Parse(str);
                    return Convert.ToBoolean(num);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsDebugMode
        {
            get
            {
                // The setter below stores bool.ToString(), which is "True" or "False".
                // GetBoolValue compares without regard to case, so the two round-trip.
                return GetBoolValue(Root, "DebugMode", "False");
            }
            set
            {
                Registry.SetValue(Root, "DebugMode", value.ToString(), RegistryValueKind.String);
            }
        }

        public static bool IsConnectWizardOn
        {
            get
            {
                // Constant: no registry value is read.
                return true;
            }
        }

        public static bool IsUsedMinSizeTest
        {
            get
            {
                return GetBoolValue(Root, "IsUsedMinSizeTest", "False");
            }
            set
            {
                Registry.SetValue(Root, "IsUsedMinSizeTest", value.ToString(), RegistryValueKind.String);
            }
        }

        public static string MainMinSize
        {
            get
            {
                // The default is a comma-separated pair of numbers kept as a single string.
                // Callers parse it themselves.
                return (string)Registry.GetValue(Root, "MainMinSize", "900,500");
            }
            set
            {
                Registry.SetValue(Root, "MainMinSize", value, RegistryValueKind.String);
            }
        }

        public static string PlayerMinSize
        {
            get
            {
                return (string)Registry.GetValue(Root, "PlayerMinSize", "900,500");
            }
            set
            {
                Registry.SetValue(Root, "PlayerMinSize", value, RegistryValueKind.String);
            }
        }

        public static string SettingMinSize
        {
            get
            {
                return (string)Registry.GetValue(Root, "SettingMinSize", "650,524");
            }
            set
            {
                Registry.SetValue(Root, "SettingMinSize", value, RegistryValueKind.String); 
            }
        }

        public static bool LiveUpdateTestMode
        {
            get
            {
                return GetBoolValue(Root, "LiveUpdateTestMode", "False");
            }
        }

        public static string LatestAllShare
        {
            get
            {
                // Falls back to a built-in download address when the value is absent.
                return (string)Registry.GetValue(Root, "LatestAllShare", @"http://www.vendor.example/global/allshare/pcsw/download/AllSharePCSW.exe");
            }
        }

        /// <summary>
        /// When create is false, this just reads the value. When create is true, it reads the value
        /// or its default and writes it straight back with the given kind, so the default is saved
        /// the first time it is read. Errors are swallowed. If the read itself throws, null is
        /// returned; if only the write fails, the value that was read is still returned.
        /// </summary>
        private static object GetValue(this RegistryKey key, string name, object defaultValue, bool create, RegistryValueKind kind)
        {
            if (!create)
            {
                return key.GetValue(name, defaultValue);
            }
            object o = null;
            try
            {
                o = key.GetValue(name, defaultValue);
                key.SetValue(name, o, kind);
            }
            catch
            {
                // Ignore errors
            }
            return o;
        }

        public static string StreamFolder
        {
            get
            {
                RegistryKey key = GetSubKey(PlayerKey);
                // On the first read, "PlayerTemp" is stored under \Player\Temp and returned from
                // then on.
                string s = GetValue(key, "Temp", "PlayerTemp", true, RegistryValueKind.String) as string;
                return s;
            }
        }

        public static double Volume
        {
            get
            {
                double dVal = 0.5;
                RegistryKey key = GetSubKey(PlayerKey);
                // double.TryParse sets dVal to 0 when parsing fails, so an unparsable stored
                // string gives 0 rather than 0.5. The default is written as the current culture's
                // text for 0.5 and parsed back with that same culture.
                double.TryParse(GetValue(key, "Volume", (0.5).ToString(), true, RegistryValueKind.String) as string, out dVal);
                return dVal;
            }
            set
            {
                RegistryKey key = GetSubKey(PlayerKey);
                key.SetValue("Volume", value.ToString(), RegistryValueKind.String);
            }
        }

        public static int RendererType
        {
            get
            {
                RegistryKey key = GetSubKey(PlayerKey);
                // The unboxing cast requires a DWORD value. The default 0 is used only when the
                // value is absent.
                return (int)key.GetValue("RendererType", 0);
            }
        }

        public static int WebRequestTimeout
        {
            get
            {
                RegistryKey key = GetSubKey(DlnaKey);
                // Going through ToString and int.Parse accepts either a DWORD or a numeric string.
                // Non-numeric text throws, because there is no catch here. The default is 3000.
                return int.Parse(key.GetValue("WebRequestTimeout", 3000).ToString());
            }
        }

        public static int BrowseAmountAtOnce
        {
            get
            {
                RegistryKey key = GetSubKey(DlnaKey);
                // Same read pattern as WebRequestTimeout, with a default of 50.
                return int.Parse(key.GetValue("BrowseAmountAtOnce", 50).ToString());
            }
        }

        public static int BrowseRequestTimeout
        {
            get
            {
                RegistryKey key = GetSubKey(DlnaKey);
                return int.Parse(key.GetValue("BrowseRequestTimeout", 3000).ToString());
            }
        }

        public static string SettingKey
        {
            get
            {
                // Called for its side effect: it makes sure the \Setting subkey exists. Without
                // the key, Registry.GetValue on Root + SettingKey would return null, and every
                // boolean getter would read false even when its default is "True". The suffix
                // itself is what gets returned.
                RegistryKey subKey = GetSubKey(settingKey);
                return settingKey;
            }
        }

        public static bool PrevShufflePlayIndex
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "PrevShufflePlayIndex", "False");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "PrevShufflePlayIndex", value.ToString(), RegistryValueKind.String);
            }
        }

        public static int PrevRepeatMode
        {
            get
            {
                // Stored as a DWORD by the setter, which is why the (int) cast works. A string
                // value written any other way would make the cast throw.
                return (int)Registry.GetValue(Root + SettingKey, "PrevRepeatMode", 0);
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "PrevRepeatMode", value, RegistryValueKind.DWord);
            }
        }

        public static double PrevVolumeValue
        {
            get
            {
                double val = 0.5;
                // Only the conversion is inside the try. When it fails, a debug message is written
                // and 0.5 is returned.
                string defaultData = (string)Registry.GetValue(Root + SettingKey, "PrevVolumeValue", val.ToString());
                try
                {
                    val = Convert.ToDouble(defaultData);
                }
                catch (Exception e)
                {
                    AllShareLogger.OutputDebugString("Excepction at PrevVolumeValue converting " + e.ToString());
                }
                return val;
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "PrevVolumeValue", value.ToString(), RegistryValueKind.String);
            }
        }

        public static int PlayingTime
        {
            get
            {
                // The default is 5, read and written as a DWORD.
                return (int)Registry.GetValue(Root + SettingKey, "PlayingTime", 5);
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "PlayingTime", value, RegistryValueKind.DWord);
            }
        }

        public static bool IsPlayContinously
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsPlayContinously", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsPlayContinously", value.ToString(), RegistryValueKind.String);
            }
        }
        public static bool UseScreenSavorOnPlaying
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "UseScreenSavorOnPlaying", "False");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "UseScreenSavorOnPlaying", value.ToString(), RegistryValueKind.String);
            }
        }
        public static bool IsAutoUpdateCheck
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsAutoUpdateCheck", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsAutoUpdateCheck", value.ToString(), RegistryValueKind.String);
            }
        }
        // for auto wizard
        public static bool IsExecuteWizardAutomatically
        {
            get
            {
                // The value name ends with a space, and the getter and setter both use that exact
                // name. Changing either one would make existing stored values unreachable.
                return GetBoolValue(Root + SettingKey, "IsExecuteWizardAutomatically ", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsExecuteWizardAutomatically ", value.ToString(), RegistryValueKind.String);
            }
        }

        public static bool IsPlayerScreenAnimationCheck
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsPlayerScreenAnimationCheck", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsPlayerScreenAnimationCheck", value.ToString(), RegistryValueKind.String);
            }
        }

        public static bool IsSaveFolderShared
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsSaveFolderShared", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsSaveFolderShared", value.ToString(), RegistryValueKind.String);
            }
        }

        public static string VideoSaveFolder
        {
            get
            {
                return (string)Registry.GetValue(Root + SettingKey, "VideoSaveFolder", "");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "VideoSaveFolder", value, RegistryValueKind.String);
            }
        }
        public static string PhotoSaveFolder
        {
            get
            {
                return (string)Registry.GetValue(Root + SettingKey, "PhotoSaveFolder", "");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "PhotoSaveFolder", value, RegistryValueKind.String);
            }
        }

        public static string AudioSaveFolder
        {
            get
            {
                return (string)Registry.GetValue(Root + SettingKey, "AudioSaveFolder", "");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "AudioSaveFolder", value, RegistryValueKind.String);
            }
        }
        public static bool IsDefalutAccessAllow
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsDefalutAccessAllow", "False");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsDefalutAccessAllow", value.ToString(), RegistryValueKind.String);
            }
        }

        public static bool IsAllowRemotePlay
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsAllowRemotePlay", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsAllowRemotePlay", value.ToString(), RegistryValueKind.String);
            }

        }

        public static bool IsAskPopupChecked
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsAskPopupChecked", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsAskPopupChecked", value.ToString(), RegistryValueKind.String);
            }
        }
        /// <summary>
        /// Returns true only when the value's text equals "true" in any case. "1", "yes" and an
        /// empty string all give false. When the key is missing, GetValue returns null and ToString
        /// throws, which is caught. So, for example, a missing key gives false even for
        /// IsShareMyContents, whose default is "True".
        /// </summary>
        private static bool GetBoolValue(string Key,string valueName, string defaultValue)
        {
            try
            {
                string strValue = Registry.GetValue(Key, valueName, defaultValue).ToString();
                if (strValue.ToLower().Equals("true"))
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsShareMyContents
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsShareMyContents", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsShareMyContents", value.ToString(), RegistryValueKind.String);
                
            }
        }

        public static bool IsFirstAllShareExecution
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsFirstAllShareExecution", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsFirstAllShareExecution", value.ToString(), RegistryValueKind.String);
            }
        }

        public static bool IsContentsMode
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsContentsMode", "False");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsContentsMode", value.ToString(), RegistryValueKind.String);
            }
        }

        public static bool IsKiesInstalled()
        {
            try
            {
                // Tests whether the Kies key exists, not whether it has a value. An existing key
                // with no WorkingFolder still yields the "" default, which is non-null, so the
                // result is true. Only a missing key makes GetValue return null.
                object valueObj = Registry.GetValue(KiesRoot, "WorkingFolder", "");
                if (valueObj != null)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        public static int MaxThread
        {
            get
            {
                // The (int) cast requires a DWORD. The default is 10.
                return (int)Registry.GetValue(Root + SettingKey, "MaxThread", 10);
            }
        }

        public static string ServerFriendlyName
        {
            get
            {
                try
                {
                    // Evaluating SettingKey creates the key, so when the value is absent the
                    // result is DefaultServerName. Errors such as a value that is not a string
                    // also fall back to it.
                    return (string)Registry.GetValue(Root + SettingKey, "ServerFriendlyName",
                                        DefaultServerName);
                }
                catch
                {
                    return DefaultServerName;
                }
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "ServerFriendlyName", value, RegistryValueKind.String);
            }
        }
        public static bool IsCheckedMoveToSelectedPlayer
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsCheckedMoveToSelectedPlayer", "True");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsCheckedMoveToSelectedPlayer", value.ToString(), RegistryValueKind.String);
            }
        }
        public static string LastSelectedPath
        {
            get
            {
                // The default is the current user's desktop folder.
                string defaultfolderpath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                try
                {
                    return (string)Registry.GetValue(Root + SettingKey, "LastSelectedPath",
                                        defaultfolderpath);
                }
                catch
                {
                    return defaultfolderpath;
                }
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "LastSelectedPath", value, RegistryValueKind.String);
            }
        }

        public static string UIRemoteAgentPortNumber
        {
            get
            {
                try
                {
                    // Only the file's first line is used. It is returned as its original text when
                    // it parses to a number strictly between 41010 and 65536. For example, "41011"
                    // is returned, while "41010", "40000" or an empty first line fall through to
                    // "41010", and "abc" makes Parse throw, which also yields "41010".
                    if (File.Exists(UIRemoteAgentPortFileName) == true)
                    {
                        using (StreamReader sread = new StreamReader(UIRemoteAgentPortFileName))
                        {
                            string portnumber = sread.ReadLine();
                            if (string.IsNullOrEmpty(portnumber) == false)
                            {
                                int convertedportnumber = Int32.Parse(portnumber);
                                if (convertedportnumber > 41010 && convertedportnumber < 65536)
                                {
                                    return portnumber;
                                }
                            }
                        }
                    }
                    return "41010";
                }
                catch
                {
                    return "41010";
                }
            }
            set
            {
                try
                {
                    // The old file is deleted, then the value is written with a newline. The value
                    // is not checked, so a number outside the range the getter accepts reads back
                    // as "41010". Every error is swallowed.
                    if (File.Exists(UIRemoteAgentPortFileName) == true)
                    {
                        FileInfo fileinfo = new FileInfo(UIRemoteAgentPortFileName);
                        fileinfo.Delete();
                    }
                    StreamWriter swrite = new StreamWriter(UIRemoteAgentPortFileName);
                    swrite.WriteLine(value);
                    swrite.Flush();
                    swrite.Close();
                }
                catch
                {
                    
                }
            }
        }

        public static string TrayRemoteAgentPortNumber
        {
            get
            {
                try
                {
                    // Same logic as UIRemoteAgentPortNumber, but the range is strictly between
                    // 42010 and 65536 and the fallback is "42010". For example, "42011" is
                    // returned and "41500" gives "42010".
                    if (File.Exists(TrayRemoteAgentPortFileName) == true)
                    {
                        using (StreamReader sread = new StreamReader(TrayRemoteAgentPortFileName))
                        {
                            string portnumber = sread.ReadLine();
                            if(string.IsNullOrEmpty(portnumber) == false)
                            {
                                int convertedportnumber = Int32.Parse(portnumber);
                                if (convertedportnumber > 42010 && convertedportnumber < 65536)
                                {
                                    return portnumber;
                                }
                            }
                        }
                    }
                    return "42010";
                }
                catch
                {
                    return "42010";
                }
            }
            set
            {
                try
                {
                    // Deletes and rewrites the file. The value is not validated, and errors are
                    // ignored.
                    if(File.Exists(TrayRemoteAgentPortFileName) == true)
                    {
                        FileInfo fileinfo = new FileInfo(TrayRemoteAgentPortFileName);
                        fileinfo.Delete();
                    }
                    StreamWriter swrite = new StreamWriter(TrayRemoteAgentPortFileName);
                    swrite.WriteLine(value);
                    swrite.Flush();
                    swrite.Close();
                }
                catch
                {
                    
                }
            }
        }
        public static bool IsMiniPlayerMode
        {
            get
            {
                return GetBoolValue(Root + SettingKey, "IsMiniPlayerMode", "False");
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "IsMiniPlayerMode", value.ToString(), RegistryValueKind.String);
            }
        }
        public static string DMR_UDN
        {
            get
            {
                return (string)Registry.GetValue(Root + SettingKey, "DMR_UDN", string.Empty);
            }
            set
            {
                Registry.SetValue(Root + SettingKey, "DMR_UDN", value, RegistryValueKind.String);
            }
        }

        public static string DBKey
        {
            get
            {
                // Like SettingKey, this creates the \DB subkey so that reads through Root + DBKey
                // get their defaults, and then returns the suffix.
                RegistryKey subKey = GetSubKey(dbKey);
                return dbKey;
            }
        }
        public static bool IsRegInfo
        {
            get
            {
                // Depends on DBKey having created the key. Otherwise GetBoolValue would return
                // false without looking at the default.
                return GetBoolValue(Root + DBKey, "IsRegInfo", "False");
            }
            set
            {
                Registry.SetValue(Root + DBKey, "IsRegInfo", value.ToString(), RegistryValueKind.String);
            }
        }
        public static string AggregationDBName
        {
            get
            {
                return (string)Registry.GetValue(Root + DBKey, "AggregationDBName", "");
            }
            set
            {
                Registry.SetValue(Root + DBKey, "AggregationDBName", value, RegistryValueKind.String);
            }
        }

        public static string AggregationDBPath
        {
            get
            {
                return (string)Registry.GetValue(Root + DBKey, "AggregationDBPath", "");
            }
            set
            {
                Registry.SetValue(Root + DBKey, "AggregationDBPath", value, RegistryValueKind.String);
            }
        }
        public static int SlideShowPortNumber
        {
            get
            {
                // Reads from the machine-wide DMS key, default 54010. Nothing creates that key
                // here: if it is absent, GetValue returns null and the (int) unboxing throws.
                return (int)Registry.GetValue(DmsRoot, "SlideShowPortNumber", 54010);
            }
            set
            {
                // The setter sends the new port to the debugger output before storing it as a
                // DWORD. Writing under HKEY_LOCAL_MACHINE normally requires administrative rights.
                AllShareLogger.OutputDebugString("Set portnumber: " + value);
                Registry.SetValue(DmsRoot, "SlideShowPortNumber", value, RegistryValueKind.DWord);
            }
        }

        public static string SlideShowIPAddress
        {
            get
            {
                return (string)Registry.GetValue(DmsRoot, "SlideShowIPAddress", string.Empty);
            }
            set
            {
                Registry.SetValue(DmsRoot, "SlideShowIPAddress", value, RegistryValueKind.String);
            }
        }

        public static string SlideShowTempFolder
        {
            get
            {
                // When the value is absent, the default comes from
                // AllShareConfigurationData.PhotoSlideFilePath.
                return (string)Registry.GetValue(DmsRoot, "SlideShowTempFolder", AllShareConfigurationData.PhotoSlideFilePath);
            }
            set
            {
                Registry.SetValue(DmsRoot, "SlideShowTempFolder", value, RegistryValueKind.String);
            }
        }
    }
}
