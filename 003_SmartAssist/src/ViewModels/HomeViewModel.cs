/*
 * Keeps home-screen state in one lazily created singleton: the list of ControlInfo plugins, the
 * selected index, the module id being shown and the settings read at construction. Building the
 * instance reads four settings through GetRegediSettingtValue into a SettingInfo. Changes notify
 * bindings for IsRunLFH, HomeViewPlugin and SelectedIndex only.
 */
using System.Collections.Generic;
using SmartAssist.Common;
using SmartAssist.Models;
using SmartAssist.UIConfig;
using System;

namespace SmartAssist.ViewModels
{
    /// <summary>
    /// <para>'描述'	: 设置管理类</para>
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        private static HomeViewModel m_Instance;

        public const string AssistPath = @"SOFTWARE\Evritra\SmartEngine\Assist\";
        public const string AssistSettingPath = @"SOFTWARE\Evritra\SmartEngine\Configs\";
        private SettingInfo settingInterface;
        private string currentShowModuleId;
        public static HomeViewModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new HomeViewModel();
                }
                return m_Instance;
            }
        }
        bool isRunLFH = false;

        /// <summary>
        /// Starts empty rather than null; only HomeViewPlugin's setter replaces it, and that setter
        /// also notifies.
        /// </summary>
        private List<ControlInfo> homeViewPlugin = new List<ControlInfo>();

        int selectedIndex = 0;


        private HomeViewModel()
        {
            GetSettingInterfaceInfo();
        }

        /// <summary>
        /// Shutdown runs only when an Application exists; Environment.Exit(-1) then ends the
        /// process with exit code -1 in every case.
        /// </summary>
        internal void ApplicationQuit()
        {
            PluginAPI.LogHelper.WriteLog("ApplicationQuit GameSettingOver");

            if (System.Windows.Application.Current != null)
                System.Windows.Application.Current.Shutdown();
            System.Environment.Exit(-1);
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether 游戏设置正在执行
        /// </summary>
        public bool IsRunLFH
        {
            get { return isRunLFH; }
            set
            {
                isRunLFH = value;
                this.OnPropertyChanged("IsRunLFH");
            }
        }

        public List<ControlInfo> HomeViewPlugin
        {
            get { return homeViewPlugin; }
            set
            {
                homeViewPlugin = value;
                OnPropertyChanged("HomeViewPlugin");
            }
        }

        public SettingInfo SettingInterface
        {
            get { return settingInterface; }
            // The setter does not notify, so a view bound to SettingInterface sees a replaced
            // object only when it re-reads the property.
            set
            {
                settingInterface = value;
            }
        }

        /// <summary>
        /// 获取设置界面的单例对象
        /// </summary>
        private void GetSettingInterfaceInfo()
        {
            // Each flag is true only when the returned value equals 1, and each call passes 1 as
            // its second argument; e.g. a returned 0 for autoupdate gives IsAutoUpdate false.
            SettingInterface = new SettingInfo()
            {
                IsBootUp = (EvritraBusiness.GetInstance().GetRegediSettingtValue("bootup", 1) == 1),
                IsAutoUpdate = (EvritraBusiness.GetInstance().GetRegediSettingtValue("autoupdate", 1) == 1),
                IsReminder = (EvritraBusiness.GetInstance().GetRegediSettingtValue("reminder", 1) == 1),
                IsParticipation = (EvritraBusiness.GetInstance().GetRegediSettingtValue("participation", 1) == 1)
            };
        }

        public ControlInfo GetFirstHomeViewControl()
        {
            // Returns null for a null or empty list, so callers must check the result before using
            // it.
            if (homeViewPlugin == null || homeViewPlugin.Count < 1)
                return null;
            return homeViewPlugin[0];
        }

        public int GetHomePluginCount()
        {
            // A null list counts as 0 rather than throwing.
            if (HomeViewPlugin != null)
                return HomeViewPlugin.Count;
            return 0;
        }

        public void TryUpdateControl(ControlInfo info)
        {
            // Delegates to ControlManager; no state of this view model changes here.
            ControlManager.Instance.LazyInitUIControl(info);
        }
        public int SelectedIndex
        {
            get
            { return selectedIndex; }
            set
            {
                selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }
        public string CurrentShowModuleId
        {
            get { return currentShowModuleId; }
            set
            {
                currentShowModuleId = value;
            }
        }
    }
}
