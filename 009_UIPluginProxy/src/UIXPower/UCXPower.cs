/*
 * A placeholder plugin with no content: every IPluginAPI member returns a fixed value or does
 * nothing, and it reports the None message module rather than a feature module.
 */
using PluginAPI;
using System.Windows;
using System.Windows.Controls;

namespace UIXPower
{
    /// <summary>
    /// XPower（F9002）. The repository names no module, setting or message for it.
    /// </summary>
    public class UCXPower : UserControl, IPluginAPI
    {
        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            return (int)PCMMessageModule.PcmMessageModuleNone;
        }

        public int Preload()
        {
            return 0;
        }

        /// <summary>
        /// The ability string is ignored, so no host value changes this control.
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
