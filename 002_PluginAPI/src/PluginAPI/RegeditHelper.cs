/*
 * Wraps registry reads and writes in one pair of private helpers: each public method names its
 * hive and hands off to GetRegValue or SetRegValue, which open the 64-bit view of that hive, do
 * one operation and close both keys. Errors never leave these methods; they are logged and turned
 * into the default value or false.
 */
using Microsoft.Win32;
using System;

namespace PluginAPI
{
    /// <summary>
    /// 注册表读写：LocalMachine 在 64 位视图下读写，CurrentUser 按当前用户读写。
    /// </summary>
    public static class RegeditHelper
    {
        /// <summary>
        /// 从LocalMachine获取注册表信息；键不存在时返回默认值
        /// </summary>
        public static object GetLocalMachineRegValue(string regPath, string keyProperty, object defValue = null)
        {
            return GetRegValue(RegistryHive.LocalMachine, regPath, keyProperty, defValue);
        }

        /// <summary>
        /// 从CurrentUser获取注册表信息；键不存在时返回默认值
        /// </summary>
        public static object GetCurrentUserRegValue(string regPath, string keyProperty, object defValue = null)
        {
            return GetRegValue(RegistryHive.CurrentUser, regPath, keyProperty, defValue);
        }

        /// <summary>
        /// 设置LocalMachine注册表值，路径不存在时创建
        /// </summary>
        public static bool SetLocalMachineRegValue64(string regPath, string keyProperty, string value, RegistryValueKind kind)
        {
            return SetRegValue(RegistryHive.LocalMachine, regPath, keyProperty, value, kind);
        }

        /// <summary>
        /// 设置CurrentUser注册表值，路径不存在时创建
        /// </summary>
        public static bool SetCurrentUserRegValue(string regPath, string keyProperty, string value, RegistryValueKind kind)
        {
            return SetRegValue(RegistryHive.CurrentUser, regPath, keyProperty, value, kind);
        }

        /// <summary>
        /// Returns defValue in three cases: the subkey path is missing (OpenSubKey gives null), the
        /// value name is missing (GetValue falls back to defValue), or opening or reading throws,
        /// e.g. without read access. The key is opened read-only, so a read never creates a path.
        /// </summary>
        private static object GetRegValue(RegistryHive hive, string regPath, string keyProperty, object defValue)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey rk = baseKey.OpenSubKey(regPath, false))
                {
                    return rk == null ? defValue : rk.GetValue(keyProperty, defValue);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetRegValue error:" + regPath + "," + keyProperty + "," + ex.Message);
                return defValue;
            }
        }

        /// <summary>
        /// 以 DWord 写入时，"1" 这样的字符串存为数字 1
        /// </summary>
        private static bool SetRegValue(RegistryHive hive, string regPath, string keyProperty, string value, RegistryValueKind kind)
        {
            try
            {
                // CreateSubKey opens the path for writing and creates any missing keys on the way,
                // so the first write to a new path succeeds; under LocalMachine it needs rights to
                // write there, else the exception is logged and false returned.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (RegistryKey rk = baseKey.CreateSubKey(regPath))
                {
                    rk.SetValue(keyProperty, value, kind);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SetRegValue error:" + regPath + "," + keyProperty + "," + ex.Message);
                return false;
            }
        }
    }
}
