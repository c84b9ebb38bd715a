/*
 * Groups application-level helpers behind one lazily created instance. They read and write
 * per-user settings under the SmartEngine keys in HKCU, manage the Run-key autostart entry, look
 * up the installed version in the Uninstall keys and trim memory. The setting writers open the key
 * with full read/write access, create it when it is missing, and report failures only through
 * LogHelper, returning true either way. Integer reads from the Configs key return a default, and
 * write that default back when the key is missing or the read throws. String reads from the Assist
 * key return a default or "". The autostart value is built by getStartPath and checked by
 * GetRunAfterStart.
 */
#region using...

using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using SmartAssist.Common.BigData;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using System.Windows;
using PluginAPI;

#endregion using...

namespace SmartAssist.Common
{
    public class EvritraBusiness
    {
        private static EvritraBusiness instance;

        /// <summary>
        /// Created on first call; later calls return the same object.
        /// </summary>
        public static EvritraBusiness GetInstance()
        {
            if (instance == null)
                instance = new EvritraBusiness();
            return instance;
        }

        private EvritraBusiness()
        {

        }

        /// <summary>
        /// Initializes BigDataMethod and then logs that it finished.
        /// </summary>
        internal static void PreInitialize()
        {
            SmartAssist.Common.BigData.BigDataMethod.Init();
            LogHelper.Debug(" // BigDataMethod.Init() over ");
        }
        /// <summary>
        /// True writes the EvritraAssistSmart value under the per-user Run key. False deletes that
        /// value only if it exists, so turning autostart off twice does not throw.
        /// </summary>
        public void AutoRunAfterStart(bool value, string localPath)
        {

            RegistryKey currentUser = Registry.CurrentUser;
            string subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

            RegistryKey rk = currentUser.OpenSubKey(subkey, true);
            try
            {
                if (value)
                    rk.SetValue("EvritraAssistSmart", getStartPath(localPath));
                else
                {
                    if (rk.GetValue("EvritraAssistSmart") != null)
                    {
                        rk.DeleteValue("EvritraAssistSmart");
                    }
                }

               rk.Close();
               currentUser.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Info("SetOrCreateCurrentUser_Run error:" + ex.Message);
            }

        }

        /// <summary>
        /// Searches for the installer's _is1 Uninstall entry first in the 32-bit registry view,
        /// then in the 64-bit view, and returns its DisplayVersion.
        /// </summary>
        public string GetProductCode()
        {
            RegistryKey view32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            RegistryKey software32 = view32.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false);

            RegistryKey view64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            RegistryKey software64 = view64.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");

            RegistryKey software = Registry.LocalMachine;

            RegistryKey softuninstall = software.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false);

            RegistryKey sub32 = software32.OpenSubKey(@"{A9861883-B1C5-C324-BD9A-AC9527EEB675}_is1");
            if (sub32 == null)
            {
                sub32 = software64.OpenSubKey(@"{A9861883-B1C5-C324-BD9A-AC9527EEB675}_is1");
                if (sub32 == null)
                {
                    // A fixed version string is returned when neither registry view has the entry.
                    return "1.0.0.6111";
                }
            }
            var result = sub32.GetValue("DisplayVersion").ToString();
            return result;

        }
        /// <summary>
        /// 进行内存回收
        /// </summary>
        public void RunGCClean()
        {
            try
            {
                GC.Collect();
                // Runs a full collection first, then passes -1, -1, which for the Win32 call of
                // that name asks the system to trim the process working set.
                APIWraper.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle.ToInt32(), -1, -1);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
        }
        #region 注册表

        /// <summary>
        /// 设置配置项
        /// </summary>
        /// <param name="propertyName">键</param>
        /// <param name="value">值</param>
        public bool SetRegeditSettingValue(string propertyName, object value)
        {
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey rk = currentUser.OpenSubKey("SOFTWARE\\Evritra\\SmartEngine\\Configs\\", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                if (rk == null)
                {
                    rk = currentUser.CreateSubKey("SOFTWARE\\Evritra\\SmartEngine\\Configs\\", RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                // The value keeps the registry type implied by the object passed in, for example
                // an int becomes a DWORD.
                rk.SetValue(propertyName, value);
                rk.Close();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }

            // Returns true even when the write threw; the only trace of a failure is in the log.
            return true;
        }

        /// <summary>
        /// 获取设置项
        /// </summary>
        /// <param name="propertyName">键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>值</returns>
        public int GetRegediSettingtValue(string propertyName, int defaultValue = 0)
        {

            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                using RegistryKey rk = currentUser.OpenSubKey(@"SOFTWARE\Evritra\SmartEngine\Configs\", true);
                if (rk != null)
                {
                    // GetValue returns defaultValue when the name is missing. A value that is not
                    // stored as a DWORD fails the (int) cast, ends up in the catch and is
                    // overwritten with the default.
                    var input = rk.GetValue(propertyName, defaultValue);
                    if (input != null)
                    {
                        return (int)input;
                    }
                }
                else
                {
                    // When the Configs key is missing, it is created and the default is stored, so
                    // the next read finds it.
                    SetRegeditValue(@"SOFTWARE\Evritra\SmartEngine\Configs\", propertyName, defaultValue, Registry.CurrentUser);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());

                SetRegeditValue(@"SOFTWARE\Evritra\SmartEngine\Configs\", propertyName, defaultValue, Registry.CurrentUser);

            }
            return defaultValue;
        }

        /// <summary>
        /// 从LocalMachine获取注册表信息
        /// </summary>
        /// <param name="regPath">注册表路径</param>
        /// <param name="keyProperty">键</param>
        /// <param name="defValue">默认值</param>
        /// <returns>值</returns>
        public object GetLocalMachineRegValue(string regPath, string keyProperty, object defValue = null)
        {
            object resultValue = null;
            // Always reads from the 64-bit registry view. A missing key returns defValue, and with
            // defValue null a missing value returns null.
            RegistryKey view64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using (RegistryKey rk = view64.OpenSubKey(regPath, false))
            {
                if (rk != null)
                {
                    resultValue = defValue == null ? rk.GetValue(keyProperty) : rk.GetValue(keyProperty, defValue);
                }
                else
                    return defValue;
            }
            return resultValue;
        }

        /// <summary>
        /// 获取注册表信息
        /// </summary>
        /// <param name="propertyName">键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>值</returns>
        public string GetConfigImlStr(string propertyName, string defaultValue)
        {
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                using RegistryKey rk = currentUser.OpenSubKey(@"SOFTWARE\Evritra\SmartEngine\Assist\", true);
                if (rk != null)
                {
                    // A value of a type other than string fails the cast; the catch logs it and
                    // returns defaultValue.
                    var input = rk.GetValue(propertyName, defaultValue);
                    if (input != null)
                    {
                        return (string)input;
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
            return defaultValue;
        }

        /// <summary>
        /// 注册表的写入键值对
        /// </summary>
        /// <param name="Key">KEY</param>
        /// <param name="Value">Value</param>
        /// <returns>成功返回true</returns>
        public bool SaveConfigIml(string Key, string Value)
        {
            StackTrace st = new StackTrace(true);
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey rk = currentUser.OpenSubKey(@"SOFTWARE\Evritra\SmartEngine\Assist\", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                if (rk == null)
                {
                    rk = currentUser.CreateSubKey(@"SOFTWARE\Evritra\SmartEngine\Assist\", RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                rk.SetValue(Key, Value);
                rk.Close();

                // Every successful save logs the key and the value in plain text.
                LogHelper.WriteLog("SaveConfigIml From Registry Key :" + Key + "  Value : " + Value);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }

            return true;
        }

        #endregion 注册表

        #region 分享

        /// <summary>
        /// 拆分命令行
        /// </summary>
        /// <param name="cmdline">命令行</param>
        /// <returns>程序路径及参数</returns>
        internal static string[] CmdSplit(string cmdline)
        {
            // Splits a command line at the end of the first ".exe", keeping a closing quote that
            // follows it. For example, "C:\a b\x.exe" -s 1 gives "C:\a b\x.exe" (with its quotes),
            // "-s" and "1". A line without ".exe" comes back as a single element. Arguments after
            // the executable are split on every space and tab, so quoted arguments are not kept
            // together.
            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            int n = cmdline.IndexOf(".exe", 0, StringComparison.OrdinalIgnoreCase);
            if (n == -1)
                return new string[] { cmdline };
            n = n + 4;
            if (n < cmdline.Length && cmdline[n] == '"')
                n++;
            lst.Add(cmdline.Substring(0, n));
            string[] args = cmdline.Substring(n).Split(" \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            lst.AddRange(args);
            LogHelper.WriteLog("cmdline =" + cmdline);
            foreach (var d in lst)
            {
                LogHelper.WriteLog("CmdSplit =" + d);
            }
            return lst.ToArray();
        }

        /// <summary>
        /// 设置注册表信息
        /// </summary>

        public bool SetRegeditValue(string path, string propertyName, object value, RegistryKey registryKey)
        {

            try
            {
                // Works under any root passed in: the subkey is opened with full access or
                // created. Like the other writers, it returns true even after a failure.
                RegistryKey rk = registryKey.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                if (rk == null)
                {
                    rk = registryKey.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                rk.SetValue(propertyName, value);
                rk.Close();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }

            return true;
        }
        #endregion 分享
        #region 参数
        public int GetTopMostModel()
        {
            // Read from the Configs key with a default of 1, which is written back when the key is
            // missing.
            int result = GetRegediSettingtValue("TopMostModel", 1);
            return result;
        }

        public int GetTieModel()
        {
            int result = GetRegediSettingtValue("TieModel", 1);
            return result;
        }

        #endregion

        public int GetConfigIntValueIml(string Key)
        {
            // A missing or unreadable setting gives -1 and non-numeric text gives 0 from TryParse:
            // "12" gives 12, "abc" gives 0, and a missing value gives -1.
            string result = GetConfigValueIml(Key);
            if (result != "")
            {
                int resultInt = 0;
                int.TryParse(result, out resultInt);
                return resultInt;
            }
            return -1;
        }
        public void Initializing()
        {
           //do nothing
        }

        public string GetAppChannel()
        {
            string result = "";
            StackTrace st = new StackTrace(true);
            try
            {
                StringBuilder m_dataroot = new StringBuilder(255);
                // The buffer holds 255 characters; the text is used only when the call returns 0,
                // and any other result leaves "".
                if(APIWraper.GetAppChannel(m_dataroot, m_dataroot.Capacity)==0)
                    result = m_dataroot.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString(), st);
            }
            return result;
        }

        /// <summary>
        /// Autostart counts as on only when the stored value matches, character for character, the
        /// start string built for BaseDirectory\SmartAssist; a missing or different value gives
        /// false.
        /// </summary>
        public bool GetRunAfterStart()
        {
            RegistryKey currentUser = Registry.CurrentUser;
            string subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

            RegistryKey rk = currentUser.OpenSubKey(subkey, true);
            try
            {
                string launchPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "SmartAssist");
                string value = rk.GetValue("EvritraAssistSmart")?.ToString() ?? "";
                if (string.IsNullOrEmpty(value) || value != getStartPath(launchPath))
                {
                    return false;
                }
              return true;
            }
            catch (Exception ex)
            {
                LogHelper.Info("SetOrCreateCurrentUser_Run error:" + ex.Message);
                return false;
            }
            finally
            {
                // The finally block closes the opened keys whether the check returned true,
                // returned false or threw.
                rk?.Close();
                currentUser.Close();
            }
        }

        private string getStartPath(string localPath)
        {
            // The path is quoted and "showAssist" follows the closing quote with no space:
            // C:\app\SmartAssist gives "C:\app\SmartAssist"showAssist.
            return "\"" + localPath + "\"showAssist";
        }

        private string GetConfigValueIml(string Key)
        {
            StackTrace st = new StackTrace(true);
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                using RegistryKey rk = currentUser.OpenSubKey(@"SOFTWARE\Evritra\SmartEngine\Assist\", true);
                if (rk != null)
                {
                    // Any stored type is turned into text with ToString; a missing key or value,
                    // or an exception, gives "".
                    var input = rk.GetValue(Key);
                    if (input != null)
                    {
                        return input.ToString();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
                return "";
            }
        }

    }
}
