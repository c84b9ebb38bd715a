/*
 * Declares the contract each plugin implements: preloading, supplying its WPF control, capability
 * and status handling, and disposal.
 */
using System.Windows;

namespace PluginAPI
{
    public interface IPluginAPI
    {
        int Preload();
        UIElement GetCurrentControl();//获取窗口实例
        int GetMessageModule();
        void SetCapability(string abilityStr);
        bool GetCapability();
        bool SetPluginStatus(string status);
        bool DisposePlugin();
    }

}
