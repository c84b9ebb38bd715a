/*
 * Registers and unregisters one global hotkey for the HomeView.homeview window through the user32
 * RegisterHotKey and UnregisterHotKey calls, using id 1000 every time. The window handle is read
 * once, when the lazily created instance is built. HomeView.homeview must therefore exist before
 * GetInstance is first called. MessageID exposes the registration id, and ShortCutKeyPressed
 * raises ShortcutEvent to its subscribers.
 */
#region using...

using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using PluginAPI;

#endregion using...

namespace SmartAssist.Common
{
    public class HotKeyManger
    {
        private static HotKeyManger _instance;

        private int messageID = 1000;

        public int MessageID
        {
            get { return messageID; }
        }
        /// <summary>
        /// Evaluated once per instance, so a window handle created later is not picked up.
        /// </summary>
        private IntPtr handle = new WindowInteropHelper(HomeView.homeview).Handle;

        public static HotKeyManger GetInstance()
        {
            if (_instance == null)
                _instance = new HotKeyManger();

            return _instance;
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, System.Windows.Forms.Keys vk);


        [DllImport("user32.dll", EntryPoint = "UnregisterHotKey", SetLastError = true)]
        extern static bool UnregisterHotKey(IntPtr hWnd, int id);

        public delegate void shortcutEventHandler();

        public event shortcutEventHandler ShortcutEvent;

        #region 注册快捷键
        /// <summary>
        /// 注册快捷键
        /// </summary>
        /// <param name="key"></param>
        /// <param name="key1"></param>
        public void RegistShortCutKey(KeyModifiers key, System.Windows.Forms.Keys key1)
        {
            //注册快捷键
            bool bRegisterHotKeyOk = RegisterHotKey(handle, messageID, key, key1);
            // A failed registration, for example a combination already held by another
            // application, is only logged; nothing is thrown or returned.
            if (!bRegisterHotKeyOk)
            {
                LogHelper.WriteLog("注册快捷键失败");
            }
        }

        /// <summary>
        /// 注销快捷键
        /// </summary>
        /// <param name="windowHandle"></param>
        public void RemoveShortCutKey(IntPtr windowHandle)
        {

            //注销快捷键
            UnregisterHotKey(handle, messageID);
        }

        /// <summary>
        /// 小助手激活
        /// </summary>
        public void ShortCutKeyPressed()
        {
            // With no subscribers, nothing happens.
            ShortcutEvent?.Invoke();
        }

        #endregion 注册快捷键
    }
}
