/*
 * Keeps one shared record of when the application started. Callers reach it through Instance,
 * which creates the object on first access, and InitAppStartupTime must run before AppStartupTime
 * holds anything but the default DateTime.
 */
using System;

namespace SmartAssist.Common
{
    public class AppTimeTool
    {
        private static AppTimeTool _instance = null;

        public static AppTimeTool Instance
        {
            get
            {
                if (_instance == null) {
                    _instance = new AppTimeTool();
                }
                return _instance;
            }
        }

        private DateTime _app_startup_time;
        public DateTime AppStartupTime { get { return _app_startup_time; } }

        private AppTimeTool() { }

        public void InitAppStartupTime()
        {
            // Local clock time, not UTC; each later call overwrites the stored value.
            _app_startup_time = DateTime.Now;
        }
    }
}
