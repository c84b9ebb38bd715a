/*
 * Dialog window that, when its checkbox cbx_NotTip is ticked and the close button is pressed,
 * records the DWORD value 1 for ITSTip under the configured key in HKEY_LOCAL_MACHINE. Both
 * buttons end the dialog with DialogResult true, so the caller cannot tell them apart by the
 * result; only the close path writes the setting. Registry access always goes through the 64-bit
 * view, so a 32-bit process reaches the same key as a 64-bit one. Registry errors are logged and
 * swallowed, not passed to the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UIIntelligentThermalSystem
{
    /// <summary>
    /// MsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MsgWindow : System.Windows.Window
    {
        private const string regPath = @"SOFTWARE\Evritra\SmartEngine\ModuleSettings\ITS";
        private const string property = "ITSTip";

        public MsgWindow()
        {
            InitializeComponent();
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so comparing with true treats null (indeterminate) the same as
            // unchecked.
            if (this.cbx_NotTip.IsChecked == true)
            {
                SetLocalMachineRegValue(regPath, property, 1);
            }

            this.DialogResult = true;
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private int GetLocalMachineRegValue(string path, string property)
        {
            // -1 is returned when the key or the value is missing, or when reading fails.
            int result = -1;
            try
            {
                //********************读取64位**********************
                string keyPath = path;
                string keyProperty = property;
                Microsoft.Win32.RegistryKey hklm64 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                using (Microsoft.Win32.RegistryKey hklm = hklm64.OpenSubKey(keyPath, false))
                {
                    if (hklm != null)
                    {
                        // If the value exists but is not stored as a DWORD, the cast throws and
                        // the catch leaves result at -1.
                        result = (int)hklm.GetValue(keyProperty, result);
                    }
                    else
                    {
                        using (Microsoft.Win32.RegistryKey key = hklm64.OpenSubKey(keyPath, false))
                        {
                            if (key != null)
                            {
                                result = (int)key.GetValue(keyProperty, result);
                            }
                        }
                    }
                }
                //********************读取64位**********************
            }
            catch (Exception ex)
            {
                PluginAPI.LogHelper.Error(ex);
            };


            return result;
        }

        private void SetLocalMachineRegValue(string path, string property, int value)
        {
            try
            {
                //********************设置64位**********************
                string keyPath = path;
                string keyProperty = property;
                Microsoft.Win32.RegistryKey hklm64 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                // The key is opened writable; where HKLM writes need elevation this throws and is
                // only logged, so the setting stays unset.
                using (Microsoft.Win32.RegistryKey hklm = hklm64.OpenSubKey(keyPath, true))
                {
                    if (hklm != null)
                        hklm.SetValue(keyProperty, value);
                    else
                    {
                        // CreateSubKey builds any missing keys along the path; its handle is
                        // disposed at once and the key is reopened writable for the write.
                        hklm64.CreateSubKey(keyPath)?.Dispose();
                        using (Microsoft.Win32.RegistryKey key = hklm64.OpenSubKey(keyPath, true))
                        {
                            // SetValue with an int stores a REG_DWORD.
                            key.SetValue(keyProperty, value);
                        }
                    }
                }
                //********************设置64位**********************
            }
            catch (Exception ex)
            {
                PluginAPI.LogHelper.Error(ex);
            }
        }
    }
}
