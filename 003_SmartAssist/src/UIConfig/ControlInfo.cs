/*
 * Describes one configurable UI control: identifiers, path and import name, icon paths for the
 * normal, hover and pressed states, display and tooltip text, plugin ids and child controls, plus
 * the live UIElement once one is built. Most properties just store and return their field with no
 * change notification. Only UIControl and SelectedIndex raise RaisePropertyChanged, so bindings
 * see updates for those two alone. ControlChilds lets instances nest into a tree, and
 * HomeViewModel keeps a list of them and hands single entries to ControlManager.LazyInitUIControl.
 */
using PluginAPI;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace SmartAssist.UIConfig
{
    public class ControlInfo : ViewModelBase
    {
        /// <summary>
        /// 控件的ID
        /// </summary>
        private string controlID;
        /// <summary>
        /// Stored and returned unchanged by ControlCapability; nothing in this class reads or
        /// validates its value.
        /// </summary>
        private int controlCapability;
        /// <summary>
        /// 控件的路径
        /// </summary>
        private string controlPath;
        private string importName;
        /// <summary>
        /// 工作模式内相关的模块类型：普通类型/开关类型
        /// </summary>
        private int controlType;
        /// <summary>
        /// 普通状态下图标的地址
        /// </summary>
        private string normalIcoPath;
        /// <summary>
        /// 鼠标Hover时图标的地址
        /// </summary>
        private string hoverIcoPath;
        /// <summary>
        /// 鼠标Down之后图标的地址
        /// </summary>
        private string clickIcoPath;
        private string parameterLine;
        /// <summary>
        /// 初始化之后ui实体（如果没有初始化为null)
        /// </summary>
        private UIElement uIControl;
        private string tipText;
        private string viewText;
        /// <summary>
        /// Null until assigned; it holds nested ControlInfo entries, so a configuration can form a
        /// tree of controls.
        /// </summary>
        private List<ControlInfo> controlChilds;

        /// <summary>
        /// The three cfg fields back PluginId, SerialNum and IsInitialized; they default to null, 0
        /// and false and change here only through those setters.
        /// </summary>
        private List<string> cfgPluginId;
        private int cfgSerialNum;
        private bool cfgIsInitialized;
        /// <summary>
        /// Returns the stored list itself, so adding to the returned list changes this instance's
        /// plugin ids.
        /// </summary>
        public List<string> PluginId { get => cfgPluginId; set => cfgPluginId = value; }

        public bool IsInitialized { get => cfgIsInitialized; set => cfgIsInitialized = value; }

        public int SerialNum { get => cfgSerialNum; set => cfgSerialNum = value; }

        public List<ControlInfo> ControlChilds {
            get { return controlChilds; }
            set { controlChilds = value; }
        }

        public string ControlID
        {
            get
            {
                return controlID;
            }

            set
            {
                controlID = value;
            }
        }

        public int ControlCapability
        {
            get
            {
                return controlCapability;
            }

            set
            {
                controlCapability = value;
            }
        }

        public int ControlType
        {
            get
            {
                return controlType;
            }

            set
            {
                controlType = value;
            }
        }

        public string ControlPath
        {
            get
            {
                return controlPath;
            }

            set
            {
                controlPath = value;
            }
        }

        public string ParameterLine
        {
            get
            {
                return parameterLine;
            }

            set
            {
                parameterLine = value;
            }
        }
        public string ImportName
        {
            get
            {
                return importName;
            }

            set
            {
                importName = value;
            }
        }
        /// <summary>
        /// 普通情况下Button的Icon
        /// </summary>

        public string NormalIcoPath
        {
            get
            {
                return normalIcoPath;
            }

            set
            {
                normalIcoPath = value;
            }
        }

        /// <summary>
        /// 鼠标Hover时Button的Icon
        /// </summary>
        public string HoverIcoPath
        {
            get
            {
                return hoverIcoPath;
            }

            set
            {
                hoverIcoPath = value;
            }
        }

        /// <summary>
        /// 鼠标Down之后Button的Icon
        /// </summary>
        public string ClickIcoPath
        {
            get
            {
                return clickIcoPath;
            }

            set
            {
                clickIcoPath = value;
            }
        }

        /// <summary>
        /// XmlSerializer skips this property, so a ControlInfo read from XML has UIControl null
        /// until code assigns an element.
        /// </summary>
        [XmlIgnore]
        public UIElement UIControl
        {
            get
            {
                return uIControl;
            }

            set
            {
                uIControl = value;
                // Notifies after storing, so a view bound to UIControl can show an element that is
                // created after the binding is set up.
                this.RaisePropertyChanged("UIControl");
            }
        }
        public string ViewText
        {
            get
            {
                return viewText;
            }

            set
            {
                viewText = value;
            }
        }

        public string TipText
        {
            get
            {
                return tipText;
            }

            set
            {
                tipText = value;
            }
        }

        /// <summary>
        /// Starts at 0 and is independent of HomeViewModel.SelectedIndex; every assignment
        /// notifies, even when the value is unchanged.
        /// </summary>
        int selectedIndex = 0;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }
    }
}
