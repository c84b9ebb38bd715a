/*
 * Reads and writes registry values under fixed keys, and declares Win32 registry-notification and
 * event functions with their flag values. Private helpers open a hive in an explicit 32- or 64-bit
 * view, then read a value as text or as an integer flag, or write a string or DWORD, creating the
 * subkey when missing. The public methods pin each value to one key, hive and view. Read failures
 * give an empty string, false or null, and write failures give false; both are logged.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace PluginAPI
{
    public class RegeditMonitor
    {
        /// <summary>
        /// Timeout value for WaitForSingleObject and WaitForMultipleObjects meaning the wait never
        /// times out.
        /// </summary>
        public const uint INFINITE = 0xFFFFFFFF;


        //
        // Mask bit defines for RegNotifyChangeKeyValue
        //
        public static int REG_NOTIFY_CHANGE_NAME = 0x00000001; // create or delete (child)
        /// <summary>
        /// Each mask is a single bit, so masks combine with |. For example, NAME with LAST_SET
        /// gives 0x5 for the notifyFilter argument of RegNotifyChangeKeyValue.
        /// </summary>
        public static int REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002;
        public static int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004; // time stamp
        public static int REG_NOTIFY_CHANGE_SECURITY = 0x00000008;

        /// <summary>
        /// Predefined root handles as raw values, passed as the hKey argument of RegOpenKeyEx when
        /// no key handle has been opened yet.
        /// </summary>
        public static uint HKEY_CURRENT_USER = 0x80000001;
        public static uint HKEY_LOCAL_MACHINE = 0x80000002;

        private static RegeditMonitor g_instance;

        /// <summary>
        /// SetLastError lets callers read the Win32 error through Marshal.GetLastWin32Error after a
        /// failed wait.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
        public static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        /// <summary>
        /// Waits on nCount handles from lpHandles. With bWaitAll false, it returns as soon as any
        /// one of them is signalled.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WaitForMultipleObjects")]
        public static extern uint WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool bWaitAll, uint dwMilliseconds);

        /// <summary>
        /// lpName may be null for an unnamed event. bManualReset decides whether the event stays
        /// signalled after a successful wait.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateEvent")]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, [MarshalAs(UnmanagedType.Bool)] bool bManualReset, [MarshalAs(UnmanagedType.Bool)] bool bInitialState, string lpName);

        /// <summary>
        /// With asynchronous true, the call returns at once and hEvent is signalled when a change
        /// matching notifyFilter occurs. The return is a Win32 error code, 0 on success.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "RegNotifyChangeKeyValue")]
        public static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, int notifyFilter, IntPtr hEvent, [MarshalAs(UnmanagedType.Bool)] bool asynchronous);

        /// <summary>
        /// Returns a Win32 error code, 0 on success, with the opened handle in phkResult.
        /// samDesired must include Notify before the handle can be used with
        /// RegNotifyChangeKeyValue.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx")]
        public static extern int RegOpenKeyEx(uint hKey, string lpSubKey, RegOption dwOptions, RegSAM samDesired, out IntPtr phkResult);


        [DllImport("kernel32.dll", EntryPoint = "SetEvent")]
        public static extern IntPtr SetEvent(IntPtr lpEventAttributes);


        /// <summary>
        /// Option bits for the dwOptions argument of RegOpenKeyEx. NonVolatile is zero, so it adds
        /// nothing when combined.
        /// </summary>
        [Flags]
        public enum RegOption
        {
            /// <summary>
            /// Parameter is ignored.
            /// </summary>
            NonVolatile = 0x0000,

            Volatile = 0x0001,

            /// <summary>
            /// This key is a symbolic link. 
            /// </summary>
            CreateLink = 0x0002,

            /// <summary>
            /// A convenience value, equal to Backup | Restore.
            /// </summary>
            BackupRestore = 0x0004,

            /// <summary>
            /// Undocumented.
            /// </summary>
            OpenLink = 0x0008

        }

        /// <summary>
        /// Access masks for samDesired. The composite values Read, Write and AllAccess already
        /// contain the single-right bits, and the WOW64 bits choose a registry view.
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            /// <summary>
            /// Required to query the values of a registry key.
            /// </summary>
            QueryValue = 0x0001,

            /// <summary>
            /// Required to create, delete, or set a registry value.
            /// </summary>
            SetValue = 0x0002,

            /// <summary>
            /// Required to create a subkey of a registry key.
            /// </summary>
            CreateSubKey = 0x0004,

            /// <summary>
            /// Required to enumerate the subkeys of a registry key.
            /// </summary>
            EnumerateSubKeys = 0x0008,

            /// <summary>
            /// Required to request change notifications for a registry key or for subkeys of a registry key.
            /// </summary>
            Notify = 0x0010,

            /// <summary>
            /// Undocumented: Required to create a symbolic link to a registry key.
            /// </summary>
            CreateLink = 0x0020,

            /// <summary>
            /// Undocumented: Indicates that an application 
            /// on 64-bit Windows should operate 
            /// on the 32-bit registry view.
            /// </summary>
            WOW64_32Key = 0x0200,

            /// <summary>
            /// Undocumented: Indicates that an application 
            /// on 64-bit Windows should operate 
            /// on the 64-bit registry view.
            /// </summary>
            WOW64_64Key = 0x0100,

            /// <summary>
            /// Covers both view bits, so masking with it shows which view, if any, was requested.
            /// </summary>
            WOW64_Res = WOW64_32Key | WOW64_64Key,

            /// <summary>
            /// Required to query the values of a registry key.
            /// </summary>
            Read = 0x00020019,

            /// <summary>
            /// Required to create, delete, or set a registry value.
            /// </summary>
            Write = 0x00020006,

            /// <summary>
            /// Combination of Windows' KEY_READ and KEY_EXECUTE
            /// </summary>
            Execute = Read,

            /// <summary>
            /// Undocumented
            /// </summary>
            AllAccess = 0x000F003F


        }


        #region register get
        /// <summary>
        /// Returns true only when the stored value, turned into text and parsed as an int, equals
        /// 1; for example, DWORD 1 gives true and DWORD 2 gives false. The value argument is only
        /// logged, never compared. A missing key or value gives false. A non-numeric value makes
        /// int.Parse throw, which is logged and also gives false. Opening the base key and subkey
        /// happens before the try, so failures there reach the caller.
        /// </summary>
        private bool get_registry_int(string regPath, string keyProperty, int value = 1, RegistryHive registry_hive = RegistryHive.CurrentUser, RegistryView registry_view = RegistryView.Registry64)
        {
            using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registry_hive, registry_view).OpenSubKey(regPath))
            {
                try
                {
                    if (registryKey != null)
                    {
                        object data = registryKey.GetValue(keyProperty);
                        if (data != null)
                        {
                            int b = int.Parse(data.ToString());
                            LogHelper.WriteLog($"get_registry_int ：regPath={regPath},keyProperty={keyProperty},b={b},value={value}");
                            return b == 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("get_registry_int ：regPath=" + regPath + ",keyProperty=" + keyProperty + ",error=" + ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Writes value as a DWORD and returns true. Any exception along the way is logged and
        /// turned into false.
        /// </summary>
        private bool set_registry_int(string regPath, string keyProperty, int value = 1, RegistryHive registry_hive = RegistryHive.CurrentUser, RegistryView registry_view = RegistryView.Registry64)
        {
            try
            {
                RegistryKey baseKey = RegistryKey.OpenBaseKey(registry_hive, registry_view);
                using (RegistryKey getkey = baseKey.OpenSubKey(regPath, true))
                {
                    if (getkey != null)
                    {
                        getkey.SetValue(keyProperty, value, RegistryValueKind.DWord);
                    }
                    else
                    {
                        // When the subkey is absent, CreateSubKey builds it, including any missing
                        // parents, and its handle is closed at once. The key is then reopened
                        // writable for SetValue.
                        baseKey.CreateSubKey(regPath)?.Dispose();
                        using (RegistryKey setkey = baseKey.OpenSubKey(regPath, true))
                        {
                            setkey.SetValue(keyProperty, value, RegistryValueKind.DWord);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("get_registry_int ：regPath=" + regPath + ",keyProperty=" + keyProperty + ",error=" + ex.Message);
                return false;
            }

            LogHelper.WriteLog($"get_registry_int ：regPath={regPath},keyProperty={keyProperty},value={value}");
            return true;
        }

        /// <summary>
        /// 获取字符串格式的键值对
        /// </summary>
        /// <param name="regPath"></param>
        /// <param name="keyProperty"></param>
        /// <param name="registry_hive"></param>
        /// <param name="registry_view"></param>
        /// <returns></returns>
        private string get_registry_string(string regPath, string keyProperty, RegistryHive registry_hive = RegistryHive.CurrentUser, RegistryView registry_view = RegistryView.Registry64)
        {
            // Returns the value's text form, so a DWORD 5 comes back as "5". A missing key or
            // value, or a read error, gives string.Empty, which callers cannot tell apart from a
            // stored empty string.
            using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registry_hive, registry_view).OpenSubKey(regPath))
            {
                try
                {
                    if (registryKey != null)
                    {
                        object data = registryKey.GetValue(keyProperty);
                        if (data != null)
                        {
                            LogHelper.WriteLog($"get_registry_int ：regPath={regPath},keyProperty={keyProperty},result={data}");
                            return data.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("get_registry_int ：regPath=" + regPath + ",keyProperty=" + keyProperty + ",error=" + ex.Message);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same create-and-reopen flow as set_registry_int, but stores REG_SZ. A null value makes
        /// SetValue throw, so the method logs and returns false.
        /// </summary>
        private bool set_registry_string(string regPath, string keyProperty, string value, RegistryHive registry_hive = RegistryHive.CurrentUser, RegistryView registry_view = RegistryView.Registry64)
        {
            try
            {
                RegistryKey baseKey = RegistryKey.OpenBaseKey(registry_hive, registry_view);
                using (RegistryKey getkey = baseKey.OpenSubKey(regPath, true))
                {
                    if (getkey != null)
                    {
                        getkey.SetValue(keyProperty, value, RegistryValueKind.String);
                    }
                    else
                    {
                        baseKey.CreateSubKey(regPath)?.Dispose();
                        using (RegistryKey setkey = baseKey.OpenSubKey(regPath, true))
                        {
                            setkey.SetValue(keyProperty, value, RegistryValueKind.String);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("set_registry_string ：regPath=" + regPath + ",keyProperty=" + keyProperty + ",error=" + ex.Message);
                return false;
            }

            LogHelper.WriteLog("set_registry_string ：regPath=" + regPath + ",keyProperty=" + keyProperty + ",value=" + value);
            return true;
        }

        #endregion


        #region Regedit
        /// <summary>
        /// These are two different keys. The family name lives under the Configs key in the
        /// current-user hive, while the install path is read from the parent key in the
        /// local-machine hive.
        /// </summary>
        private const string c_configs_path = @"SOFTWARE\Evritra\SmartEngine\Configs";
        private const string c_smart_engine_path = @"SOFTWARE\Evritra\SmartEngine";

        private const string c_family_name_property = "FamilyName";
        private const string c_install_path_property = "EvritraInstallPath";
        /// <summary>
        /// A separate config key, distinct from the Configs key above, that holds the ability cache
        /// in the local-machine hive.
        /// </summary>
        const string regConfigPath = @"SOFTWARE\Evritra\SmartEngine\config";
        const string regabilityProperty = "abilitycache";

        /// <summary>
        /// Created on first access and reused. There is no private constructor in this class, so
        /// other instances can still be created directly.
        /// </summary>
        public static RegeditMonitor Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new RegeditMonitor();
                }
                return g_instance;
            }
        }
        /// <summary>
        /// Reads from the current-user hive in the 64-bit view through the helper's defaults.
        /// Returns an empty string when unset.
        /// </summary>
        public string GetFamilyName()
        {
            return get_registry_string(c_configs_path, c_family_name_property);
        }

        /// <summary>
        /// Creates the Configs key when needed. Returns false if the write throws.
        /// </summary>
        public bool SetFamilyName(string value)
        {
            return set_registry_string(c_configs_path, c_family_name_property, value);
        }

        /// <summary>
        /// Forces the 32-bit view of the local-machine hive, so on 64-bit Windows the lookup goes
        /// to the redirected 32-bit area. SECheckDll builds its cache file path from this result.
        /// </summary>
        public string GetEvritraInstallPath()
        {
            return get_registry_string(c_smart_engine_path, c_install_path_property,  Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
        }

        /// <summary>
        /// Reads the value from the 64-bit registry view even when the process runs as 32-bit;
        /// returns null when the key or value is missing or is not a string.
        /// </summary>
        public string GetAbilityCache()
        {
            string path = regConfigPath;
            string keyProperty = regabilityProperty;
            RegistryKey local;
            const RegistryView Registry64 = RegistryView.Registry64;
            // Opening the key happens before the try, so an exception from OpenBaseKey or
            // OpenSubKey reaches the caller instead of producing null.
            using (local = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Registry64).OpenSubKey(path))
            {
                try
                {
                    if (local != null)
                    {
                        return local.GetValue(keyProperty) as string;
                    }
                }
                catch (Exception ex)
                {
                    // A failed read is logged and treated the same as a missing value.
                    LogHelper.WriteLog("SetLocalMachineRegValue Error:regPath=" + path + ",keyProperty=" + keyProperty + "," + ex.Message);
                }
            }

            return null;
        }

        /// <summary>
        /// Stores the service's ability list for the next start.
        /// </summary>
        public bool UpdateAbilityCache(string value)
        {
            // Writes to the local-machine hive, which normally needs elevated rights; a refused
            // write is logged and reported as false. A missing config key is created first.
            return set_registry_string(regConfigPath, regabilityProperty, value, RegistryHive.LocalMachine, RegistryView.Registry64);
        }
        #endregion
    }
}
