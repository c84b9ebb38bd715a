/*
 * Shows a loading indicator on the UI and, if loading is not confirmed within about a minute, asks
 * the service module to reset the host. UILoad starts one shared background timer thread, and
 * UICloseLoad marks the id as loaded, aborts that thread and hides the indicator. Both calls share
 * a per-id loaded map, so once an id is closed, any later UILoad for it only closes again.
 */
using System.Collections.Generic;
using System.Threading;

namespace PluginAPI
{
    /// <summary>
    /// 加载任务
    /// </summary>
    public class LoadingTasks
    {
        private static LoadingTasks _instance;
        public static LoadingTasks Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LoadingTasks();
                }
                return _instance;
            }
        }

        private Dictionary<string, bool> _dic_is_loaded = null;
        private LoadingTasks()
        {
            _dic_is_loaded = new Dictionary<string, bool>();
        }

        private Thread _loading_thread = null;

        public void UILoad(string id)
        {
            bool is_load = false;
            // An id already marked loaded needs no indicator, so the call repeats the close and
            // returns.
            if (_dic_is_loaded.TryGetValue(id, out is_load))
            {
                if (is_load)
                {
                    UICloseLoad(id);
                    return;
                }
            }
            else
            {
                is_load = false;
                _dic_is_loaded[id] = is_load;
            }

            // Only one timer runs at a time. A UILoad while one is pending keeps the original
            // deadline.
            if (_loading_thread == null)
            {
                _loading_thread = new Thread(() =>
                {
                    // Because the indicator appears only after 500 ms, a close within that delay
                    // aborts the thread before it shows.
                    Thread.Sleep(500);
                    LPCMsgHelper.Instance.SendMsgToUI("setHomeBordeLoading", "true");
                    int count = 0;
                    while (count < 60)
                    {
                        Thread.Sleep(1000);
                        count++;
                    }
                    // Reached only if the thread is not aborted: 500 ms plus sixty one-second
                    // sleeps, about 60.5 s after start.
                    LPCMsgHelper.Instance.SendMsgToModule("tryresethost", PCMMessageModule.PcmMessageModuleService);
                    _loading_thread = null;
                });
                _loading_thread.IsBackground = true;
                _loading_thread.Start();
            }

        }

        public void UICloseLoad(string id)
        {
            // This also records ids never passed to UILoad, so a later UILoad for them closes
            // immediately.
            _dic_is_loaded[id] = true;
            if (_loading_thread != null)
            {
                _loading_thread.Abort();
                _loading_thread = null;                
            }
            LPCMsgHelper.Instance.SendMsgToUI("setHomeBordeLoading", "false");
        }

    }
}
