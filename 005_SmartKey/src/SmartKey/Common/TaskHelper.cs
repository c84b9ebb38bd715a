using System;
using System.Windows;
using System.Windows.Threading;

namespace SmartKey.Common
{
    /// <summary>
    /// Ends the process once the panel has stayed hidden for the idle time; showing it again
    /// stops the count.
    /// </summary>
    public class TaskHelper
    {
        private static readonly TimeSpan IdleTime = TimeSpan.FromMinutes(10);

        private static TaskHelper g_instance;
        public static TaskHelper Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new TaskHelper();
                }
                return g_instance;
            }
        }

        private DispatcherTimer _timerClose;

        public void StartTimerClose()
        {
            if (_timerClose == null)
            {
                _timerClose = new DispatcherTimer { Interval = IdleTime };
                _timerClose.Tick += TimerClose_Tick;
            }
            _timerClose.Stop();
            _timerClose.Start();
        }

        public void StopTimerClose()
        {
            _timerClose?.Stop();
        }

        /// <summary>
        /// A dialog still open (the guide or the shortcut settings) keeps the process.
        /// </summary>
        private void TimerClose_Tick(object sender, EventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsVisible && !(window is BlankWindow))
                {
                    return;
                }
            }
            _timerClose.Stop();
            PluginAPI.LogHelper.WriteLog("SmartKey idle, exit");
            Application.Current.Shutdown();
        }
    }
}
