/*
 * A modal overclock warning with a 不再提示 checkbox, whose choice is stored as a DWORD under HKLM in
 * the 64-bit registry view. The constructor hides the checkbox when the stored value is 1, and
 * callers can check IsNotTip before opening the dialog. Confirming with the box checked writes 1.
 * Both registry helpers log and swallow exceptions. A failed read therefore yields -1, treated
 * like no choice, and a failed write leaves the setting as it was while the dialog still closes
 * with true.
 */
using Microsoft.Win32;
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Input;

namespace UIGPUOverclock.Controls
{
    /// <summary>
    /// WarnMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class WarnMessageBox : Window
    {
        private const string regPath = "SOFTWARE\\Evritra\\SmartEngine\\GPU"; //不再提示Key路径
        private const string property = "OCNotTip";//不再提示Key内部属性名       
        public WarnMessageBox()
        {
            InitializeComponent();
            double scale = PluginAPI.AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            // Any value other than 1, including -1 for a missing key or value, keeps the checkbox
            // visible.
            bool tipVis = GetLocalMachineRegValue(regPath, property) == 1 ? false : true;//获取MachineKey
            cbx_NotTip.Visibility = tipVis ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// True when the user has chosen "不再提示" (a stored 1): the warning is then not shown.
        /// </summary>
        public static bool IsNotTip()
        {
            return GetLocalMachineRegValue(regPath, property) == 1;
        }

        //确定
        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats an indeterminate state
            // like unchecked.
            if (cbx_NotTip.IsChecked == true)
            {
                SetLocalMachineRegValue(regPath, property, 1);//写入MachineKey
            }
            this.DialogResult = true;
            this.Close();
        }
        //取消
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        //窗体关闭事件
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        //鼠标持续按下事件
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        #region 注册表操作
        /// <summary>
        /// 获取指定的LocalMachine注册表属性值
        /// </summary>
        /// <param name="path">注册表子路径</param>
        /// <param name="property">注册表子路径的属性值</param>
        /// <returns></returns>
        private static int GetLocalMachineRegValue(string path, string property)
        {
            // -1 serves both as the default passed to GetValue and as the result when the key
            // cannot be opened.
            int value = -1;
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    // The key is first opened writable; if that returns null, a read-only open of
                    // the same path is tried.
                    using (RegistryKey key = baseKey.OpenSubKey(path, true))
                    {
                        if (key != null)
                        {
                            // A value stored with a non-integer type fails this cast; the
                            // exception is caught below and -1 is returned.
                            value = (int)key.GetValue(property, value);
                        }
                        else
                        {
                            using (RegistryKey readKey = baseKey.OpenSubKey(path, false))
                            {
                                if (readKey != null)
                                {
                                    value = (int)readKey.GetValue(property, value);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return value;
        }

        /// <summary>
        /// 设置指定的LocalMachine注册表可用值
        /// </summary>
        /// <param name="path">注册表子路径</param>
        /// <param name="property">注册表子路径的属性值</param>
        /// <param name="value">设置目标值</param>
        private void SetLocalMachineRegValue(string path, string property, int value)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey key = baseKey.OpenSubKey(path, true))
                    {
                        if (key != null)
                        {
                            key.SetValue(property, value);
                        }
                        else
                        {
                            // The key returned by CreateSubKey is disposed at once, and the path
                            // is then reopened writable for the write.
                            baseKey.CreateSubKey(path)?.Dispose(); //创建该子项
                            using (RegistryKey createdKey = baseKey.OpenSubKey(path, true))
                            {
                                // Creating or writing under LocalMachine needs write rights on the
                                // key; without them the exception is logged below and nothing is
                                // stored.
                                createdKey.SetValue(property, value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        #endregion

    }
}
