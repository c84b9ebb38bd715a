/*
 * Two small plugin contracts: supplying a scene WPF element, and resetting.
 */
using System.Windows;


namespace PluginAPI
{
    public interface ISceneUI
    {
        UIElement GetSceneControl();
    }

    public interface IUnInstall
    {
        bool Reset();
    }
}
