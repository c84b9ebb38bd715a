/*
 * A code-only plugin control with no content of its own. Instance creates a single shared control
 * the first time it is read and returns that same object afterwards. Every IPluginAPI member
 * returns a fixed answer; GetMessageModule reports the keypad backlight module.
 */
using PluginAPI;
using System.Windows;
using System.Windows.Controls;

namespace UIKeypadBacklight
{
    /// <summary>
    /// 键盘背光（F4003）：one panel shared by every page that shows it. The repository names no
    /// setting or message for it.
    /// </summary>
    public class UCKeypadBacklight : UserControl, IPluginAPI
    {
        private static UCKeypadBacklight _instance;
        public static UCKeypadBacklight Instance
        {
            get
            {
                // Creation is lazy and has no locking. A WPF element belongs to the thread that
                // made it, so the first read should happen on the UI thread. An element can have
                // only one parent at a time, so two pages cannot show it at once.
                if (_instance == null)
                {
                    _instance = new UCKeypadBacklight();
                }
                return _instance;
            }
        }

        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            return (int)PCMMessageModule.PcmMessageModuleKeypadbacklight;
        }

        public int Preload()
        {
            return 0;
        }

        /// <summary>
        /// The ability string is ignored.
        /// </summary>
        public void SetCapability(string abilityStr)
        {
        }

        public bool GetCapability()
        {
            return false;
        }

        public bool SetPluginStatus(string status)
        {
            return true;
        }

        public bool DisposePlugin()
        {
            return true;
        }
    }
}
