/*
 * Forces a garbage collection and trims this process's working set on a WPF dispatcher timer every
 * three minutes, plus one pass three seconds after initialisation. Callers reach the single object
 * through Instance and must call GCClean_Init once; later calls change nothing. Each tick can also
 * hide and re-show a tray icon on the dispatcher before cleaning.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;

using System.Windows.Forms;
using PluginAPI;

namespace PluginAPI
{
    public class GCClean
    {
        /// <summary>
        /// Win32 call; passing -1 for both sizes asks Windows to remove as many pages as possible
        /// from the process working set.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(int hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

        private static GCClean _instance;
        private Dispatcher _dispatcher;
        private NotifyIcon _notifyIcon;
        private DispatcherTimer timerGC;

        public static GCClean Instance
        {
            get
            {

                // Creates the instance lazily on first access.
                if (_instance == null)
                {
                    _instance = new GCClean();
                }

                return _instance;
            }
        }

        private GCClean() { }

        public void GCClean_Init(Dispatcher dispatcher, NotifyIcon notifyIcon = null)
        {
            // The timer doubles as the initialised flag, so a second call keeps the first
            // dispatcher and icon and starts no second timer.
            if (this.timerGC == null)
            {
                this._notifyIcon = notifyIcon;
                this._dispatcher = dispatcher;
                this.timerGC = new DispatcherTimer();
                this.timerGC.Tick += GCClean_Tick;
                this.timerGC.Interval = TimeSpan.FromMinutes(3);
                this.timerGC.Start();

                // The first cleaning runs in a thread-pool continuation after 3000 ms, not on the
                // dispatcher.
                Task.Delay(3000).ContinueWith(t => { RunGCClean(); });
            }
        }

        private void GCClean_Tick(object sender, EventArgs e)
        {
            if (_notifyIcon != null)
            {
                // Hiding and then re-showing the icon is queued on the dispatcher rather than done
                // on the timer thread.
                _dispatcher.BeginInvoke(new Action(() => {

                    _notifyIcon.Visible = false;
                    _notifyIcon.Visible = true;

                }));
            }


            // With a dispatcher, one pass is queued at Background priority and another runs
            // directly here, so such a tick cleans twice; without one, only the direct call runs.
            Action action = () => RunGCClean();
            if (_dispatcher != null)
            {
                _dispatcher.BeginInvoke(action, DispatcherPriority.Background);
            }

            RunGCClean();
        }

        public void RunGCClean()
        {
            try
            {

                System.GC.Collect();
                using (Process current = Process.GetCurrentProcess())
                    SetProcessWorkingSetSize(current.Handle.ToInt32(), -1, -1);
            }
            catch (Exception ex)
            {

                // Failures are only logged, and the timer keeps ticking.
                LogHelper.WriteLog(ex.ToString());
            }
        }


    }
}
