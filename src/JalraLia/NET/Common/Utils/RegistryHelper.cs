/*
 * Reads and writes the installer's per-user settings under a fixed HKEY_CURRENT_USER key, plus a
 * few reads and deletes against HKEY_LOCAL_MACHINE. Each accessor appends a namespace sub-path to
 * the shared static key strings, so all callers address the same location. Getters take a default
 * that is returned when the key or value is absent, and the setters create missing keys on write.
 * Every delete swallows its exceptions, so a missing or inaccessible target becomes a silent
 * no-op. The stored kind matters: ints and bools go in as DWORD and longs as QWORD, and the int,
 * long and string getters cast to the matching type.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace JalraLia.NET.Common.Utils
{
    public class RegistryHelper
    {
        /// <summary>
        /// Path relative to HKEY_CURRENT_USER, ending in a backslash so a namespace can be appended
        /// directly. strRegKey is built from this field once, when the class initializes, so
        /// reassigning this field later leaves strRegKey on the old path.
        /// </summary>
        public static string strProgramKey = @"Software\JalraLia\DAEMON Tools Lite Installer\";
        /// <summary>
        /// Full key name with the hive prefix, which is the form the static Registry.GetValue and
        /// Registry.SetValue calls need. For example, appending Config gives the program key
        /// followed by Config.
        /// </summary>
        public static string strRegKey = "HKEY_CURRENT_USER\\" + strProgramKey;
        public const string GUI_NAMESPACE = "GuiNamespace";
        public const string CONFIG_NAMESPACE = "Config";
        public const string ANALYTICS_NAMESPACE = "Analytics";
        public const string NETWORK_CONFIG_NAMESPACE = "NetworkConfig";
        public const string VIEW_NAMESPACE = "View";
        public const string SKIP_VERSION = "SkipVersion";
        public const string IMPORT_PARAM = "ImportParam";
        public const string LANGUAGE = "Language";
        public const string NETWORK_DEVICE_COUNT = "NetworkDevCount";
        public const string SCROLL_STATE = "DeviceScrollState";
        public const string FAVORITES_COUNT = "FavCount";
        public const string COMMANDLINE_NAMESPACE = "CommandLine";

        public const string PROFILES_APPLIED_FOR_CONNECTED = "ProfilesAppliedForConnected";
        public const string DISABLE_GAMEPAD_FOR_VIRTUAL_GAMEPAD_MAPPING = "HideDeviceWhenVirtualControllerAdded";
        public const string USE_TURBO_FOR_CONTROLLER_BUTTON = "UseTurboForControllerButton";
        public const string TRYAPPLYLOCKEDTRIAL = "TryApplyLockedTrialResult";
        public const string REG_UNMAP_KEYBOARD_BUTTON = "UnmapForKeyboardMapping";
        public const string CONN_FAILED_FOR = "ConnFailedFor";

        /// <summary>
        /// Namespace value containing its own backslash, so it reaches two levels below the program
        /// key.
        /// </summary>
        public static string CONFIRMATION_REG_PATH = @"Config\Confirmations";

        /// <summary>
        /// Get value from registry as string
        /// </summary>
        /// <param name="NameSpace">Value name space</param>
        /// <param name="Name">Value name</param>
        /// <param name="defValue">Deafult value</param>
        /// <param name="isGlobal">whether the call required blobal value or current user value from HKCU</param>
        /// <returns>Registry value</returns>
        public static string GetString(string NameSpace, string Name, string defValue, bool isGlobal = false)
        {
            CheckRegKeyIsInited();
            
            // Global reads go to HKEY_LOCAL_MACHINE in the view that matches the OS bitness, so a
            // 32-bit process on 64-bit Windows still reads the 64-bit view, not the redirected
            // one.
            if (isGlobal)
            {
                RegistryKey mainKey;
                if (Environment.Is64BitOperatingSystem)
                {
                    mainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    mainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                RegistryKey subKey;
                if (String.IsNullOrEmpty(NameSpace))
                {
                    subKey = mainKey.OpenSubKey(RegistryHelper.strProgramKey, false);
                }
                else
                {
                    subKey = mainKey.OpenSubKey(RegistryHelper.strProgramKey + NameSpace, false);
                }

                // A missing program key or namespace key gives the default instead of an
                // exception.
                if (subKey == null)
                {
                    return defValue;
                }

                // The cast throws InvalidCastException when the stored value is not a string, for
                // example a DWORD.
                return (string)subKey.GetValue(Name) ?? defValue;
            }

            // Registry.GetValue returns null when the key itself is missing, and returns defValue
            // when only the value is missing. The null-coalescing handles the first case.
            return (string)Registry.GetValue(RegistryHelper.strRegKey + NameSpace, Name, defValue) ?? defValue;
        }

        /// <summary>
        /// Save string value in registry
        /// </summary>
        /// <param name="NameSpace">Value name space</param>
        /// <param name="Name">Value name</param>
        /// <param name="Value">Value to save</param>
        public static void SetString(string NameSpace, string Name, string Value)
        {
            CheckRegKeyIsInited();
            
            // Registry.SetValue creates the key when it is absent and stores the string as REG_SZ.
            Registry.SetValue(RegistryHelper.strRegKey + NameSpace, Name, Value);
        }

        /// <summary>
        /// Get value from registry as boolean
        /// </summary>
        /// <param name="NameSpace">Value name space</param>
        /// <param name="Name">Value name</param>
        /// <param name="defValue">Deafult value</param>
        /// <returns>Registry value</returns>
        public static bool GetBool(string NameSpace, string Name, bool defValue)
        {
            CheckRegKeyIsInited();

            object oValue = Registry.GetValue(RegistryHelper.strRegKey + NameSpace, Name, defValue);
            if (oValue != null)
            {
                // Values written by SetValue(bool) are DWORD 1 or 0, which map to true or false.
                // Any nonzero number counts as true, while a string must read True or False,
                // otherwise a FormatException escapes.
                return Convert.ToBoolean(oValue);
            }

            return defValue;
        }

        /// <summary>
        /// Get value from registry as integer
        /// </summary>
        /// <param name="NameSpace">Value name space</param>
        /// <param name="Name">Value name</param>
        /// <param name="defValue">Deafult value</param>
        /// <returns>Registry value</returns>
        public static int GetValue(string NameSpace, string Name, int defValue)
        {
            CheckRegKeyIsInited();
            
            object oValue = Registry.GetValue(RegistryHelper.strRegKey + NameSpace, Name, defValue);
            if (oValue != null)
            {
                // Unboxing needs a DWORD. A QWORD comes back as long and a string as string, and
                // either one makes this cast throw.
                return (int)oValue;
            }

            return defValue;
        }

        /// <summary>
        /// This overload is picked only when the default argument is typed long. A literal 0 as the
        /// default selects the int version instead.
        /// </summary>
        public static long GetValue(string NameSpace, string Name, long defValue)
        {
            CheckRegKeyIsInited();
            
            object oValue = Registry.GetValue(RegistryHelper.strRegKey + NameSpace, Name, defValue);
            if (oValue != null)
            {
                // Needs a QWORD. A DWORD value unboxes as int, and this cast then throws
                // InvalidCastException.
                return (long)oValue;
            }

            return defValue;
        }

        public static void SetValue(string NameSpace, string Name, int Value)
        {
            CheckRegKeyIsInited();
            
            Registry.SetValue(RegistryHelper.strRegKey + NameSpace, Name, Value);
        }

        public static void SetValue(string NameSpace, string Name, long Value)
        {
            CheckRegKeyIsInited();
            
            // The explicit QWord kind is required because SetValue without a kind stores a long as
            // its string text.
            Registry.SetValue(RegistryHelper.strRegKey + NameSpace, Name, Value, RegistryValueKind.QWord);
        }


        public static void SetValue(string NameSpace, string Name, bool Value)
        {
            // Stored as DWORD 1 or 0, which GetBool reads back as true or false.
            RegistryHelper.SetValue(NameSpace, Name, Convert.ToInt32(Value));
        }

        public static bool ValueExists(string NameSpace, string Name)
        {
            // Passing null as the default makes a missing key and a missing value both return
            // false.
            return Registry.GetValue(RegistryHelper.strRegKey + NameSpace, Name, null) != null;

        }

        public static void SetValue(string NameSpace, string Name, uint Value)
        {
            // In the default unchecked context, values above int.MaxValue wrap: 4294967295 becomes
            // -1. The DWORD bits stay the same, so GetValue with an int default returns -1.
            RegistryHelper.SetValue(NameSpace, Name, (int)Value);
        }

        public static bool KeyExists(string NameSpace, string key)
        {
            return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryHelper.strProgramKey + NameSpace + "\\" + key) != null;
        }

        public static void CreateKey(string NameSpace, string key, bool volatileFlag = false)
        {
            // If the program key itself is missing, OpenSubKey returns null and nothing is
            // created. Otherwise CreateSubKey makes every missing level of the namespace path.
            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryHelper.strProgramKey, true)?.CreateSubKey(NameSpace + "\\" + key);
        }

        public static void DeleteKey(string key) 
        {
            CheckRegKeyIsInited();
            
            try
            {
                // Removes the key and everything beneath it. A missing key throws, and the empty
                // catch ignores that.
                Registry.CurrentUser.DeleteSubKeyTree(RegistryHelper.strProgramKey + key);
            }
            catch (System.Exception)
            {
            }
        }

        public static void DeleteValue(string NameSpace, string Name)
        {
            CheckRegKeyIsInited();
            
            try
            {
                // A missing key makes OpenSubKey return null, so the call throws. A missing value
                // also throws. Both end in the empty catch.
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryHelper.strProgramKey + NameSpace, true).DeleteValue(Name);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// strPath is relative to HKEY_LOCAL_MACHINE, not to the program key. Opening it for
        /// writing needs rights to that hive, and any failure is ignored.
        /// </summary>
        public static void DeleteGlobalRebootFlag(string strPath)
        {
            CheckRegKeyIsInited();
            
            try
            {
                RegistryKey mainKey;
                if (Environment.Is64BitOperatingSystem)
                {
                    mainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    mainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }

                var subKey = mainKey.OpenSubKey(strPath, true);
                // Deletes only the value named r. A missing key is skipped by the null-conditional
                // operator.
                subKey?.DeleteValue("r");
            }
            catch (System.Exception)
            {
            }
        }

        public static bool GetWinDefenderControlledForlder()
        {
            RegistryKey mainKey;
            if (Environment.Is64BitOperatingSystem)
            {
                mainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                mainKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }

            var subKey = mainKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows Defender\Windows Defender Exploit Guard\Controlled Folder Access", false);

            // A missing key leaves null, which Convert.ToBoolean turns into false. Otherwise any
            // nonzero stored value gives true.
            return Convert.ToBoolean(subKey?.GetValue("EnableControlledFolderAccess", 0));
        }

        private static void CheckRegKeyIsInited()
        {
            // The field initializer always produces a nonblank path, so this throws only after
            // strRegKey has been reassigned to a blank value.
            if (string.IsNullOrWhiteSpace(strRegKey))
            {
                throw new ArgumentException(string.Format("Should init {0} in {1} to work with register, please contact developers. It should be inited somewhere in App.OnStartup", nameof(strRegKey), nameof(RegistryHelper)));
            }
        }
    }
}
