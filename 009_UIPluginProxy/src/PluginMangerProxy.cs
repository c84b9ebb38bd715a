/*
 * Creates plugin UI controls from string ids such as "F1001", caches them, and forwards the
 * IPluginAPI members to a single wrapped plugin. The constructor queues a list of ids and
 * schedules a dispatcher callback that builds those controls in advance. GetUIControlById returns
 * a cached control or builds one on demand. Both paths fill the same dictionary under one lock, so
 * a lookup waits while a preload batch is running. The forwarding members fall back to false, null
 * or -1 when no wrapped plugin is set.
 */
using Microsoft.Win32;
using PluginAPI;
using System;
using System.Collections.Generic;
using System.Windows;

namespace UIPluginProxy
{
    public class PluginMangerProxy : IPluginAPI
    {
        /// <summary>
        /// Target of the IPluginAPI forwarding members below; each of them checks it for null
        /// first.
        /// </summary>
        private IPluginAPI plugin = null;

        /// <summary>
        /// Guards controlList and cacheQueue across the preload callback and on-demand lookups.
        /// </summary>
        private object initlock = new object();

        /// <summary>
        /// Cache of created controls by id. An id with no match in the switch is never stored, so
        /// each request for it runs the switch again and gets null again.
        /// </summary>
        private Dictionary<string, IPluginAPI> controlList = new Dictionary<string, IPluginAPI>();

        /// <summary>
        /// Ids waiting for the preload callback; the callback drains it completely within one lock
        /// hold.
        /// </summary>
        private Queue<string> cacheQueue = new Queue<string>();

        public PluginMangerProxy(List<string> cacheList)
        {
            // A null list returns before anything is scheduled, so no preload happens and every
            // control is built on its first request.
            if(cacheList == null)
                return;

            foreach (string c in cacheList)
            {
                cacheQueue.Enqueue(c);
            }

            // BeginInvoke queues the work on the constructing thread's dispatcher and returns at
            // once, so construction stays quick and the controls are built when that dispatcher
            // next processes its queue, on the same thread.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                lock (initlock)
                {
                    DateTime t = DateTime.Now;
                    while (cacheQueue.Count != 0)
                    {
                        var id = cacheQueue.Dequeue();
                        // Duplicate ids in the list, and ids already fetched through
                        // GetUIControlById, are skipped, so each id maps to one instance.
                        if (!controlList.ContainsKey(id))
                        {
                            var control = InitUIControlForTask(id);
                            if (control != null)
                            {
                                controlList.Add(id, control);
                            }
                        }
                    }

                    // Elapsed wall-clock time of the whole batch, written to the console in
                    // milliseconds.
                    var d = DateTime.Now - t;
                    var totalms = d.TotalMilliseconds;
                    Console.WriteLine($"控件初始化时长：{totalms} 毫秒");
                }
            }));
        }

        /// <summary>
        /// Returns the cached control for the id, or creates, caches and returns a new one; an
        /// unknown id yields null.
        /// </summary>
        public IPluginAPI GetUIControlById(string controlId)
        {
           lock (initlock)
            {
                if(controlList.ContainsKey(controlId))
                {
                    return controlList[controlId];
                }

                // Monitor locks are reentrant, so the nested lock taken in InitUIControlById does
                // not block here.
                return InitUIControlById(controlId);
            }

        }

        /// <summary>
        /// Maps an id to a control and caches it. Its only caller has already checked the cache
        /// under the same lock, so the ContainsKey test below passes for every id it receives.
        /// </summary>
        private IPluginAPI InitUIControlById(string controlId)
        {
            IPluginAPI control = null;
            lock (initlock)
            {
                switch (controlId)
                {
                    case "F0900"://智能场景检测
                        control = new UISmartSceneDetection.UCSmartSceneDetection();
                        break;
                    case "F1001"://智能散热
                        control = new UIIntelligentThermalSystem.UCIntelligentThermal();
                        break;
                    case "F1002"://电池管理
                        control = new UIPowerBattery.UCPowerBattery();
                        break;
                    case "F1003"://GPU控频
                        control = new UIGPUOverclock.UCGPUOverclock();
                        break;
                    case "F3001"://智智无界
                        control = new UISmartWireless.UCSmartWireless();
                        break;
                    case "F4001":
                        control = new UIZeroTouch.UCZeroTouch();
                        break;
                    case "F4003":
                        // This id takes a shared Instance rather than a new object, unlike every
                        // other case.
                        control = UIKeypadBacklight.UCKeypadBacklight.Instance;
                        break;
                    case "F4004":
                        control = new UISmartGesture.UCSmartGesture();
                        break;
                    case "F4002":
                        control = new UIFlipOpen.UCFlipOpen();
                        break;
                    case "F4006":
                        control = new UISmartNoiseCancelling.UCNoiseCancelling();
                        break;
                    case "F4007":
                        control = new UIWakeOnVoice.UCWakeOnVoice();
                        break;
                    case "F2001":
                        control = new UISuperResolution.UCSuperResolution();
                        break;
                    case "F2003":
                        control = new UIColorManager.UCColorManager();
                        break;
                    case "F2004":
                        control = new UIAdaptiveRefreshRate.UCARR();
                        break;
                    case "F9001":
                        control = new UIPureSight.UCPureSight();
                        break;
                    case "F9002":
                        control = new UIXPower.UCXPower();
                        break;
                    // Unmatched ids leave control null; null is returned and not cached.
                    default:
                        break;
                }

                if (!controlList.ContainsKey(controlId))
                {
                    if (control != null)
                    {
                        controlList.Add(controlId, control);
                    }
                }
            }

            return control;
        }

        /// <summary>
        /// Preload counterpart of InitUIControlById, with the same mapping but no locking or
        /// caching, because the constructor's callback already holds the lock and adds results
        /// itself. F4003, F9001 and F9002 have no case here, so listing them for preload creates
        /// nothing, and they are built on their first request.
        /// </summary>
        private IPluginAPI InitUIControlForTask(string controlId)
        {
            IPluginAPI control = null;
            switch (controlId)
            {
                case "F0900"://智能场景检测
                    control = new UISmartSceneDetection.UCSmartSceneDetection();
                    break;
                case "F1001"://智能散热
                    control = new UIIntelligentThermalSystem.UCIntelligentThermal();
                    break;
                case "F1002"://电池管理
                    control = new UIPowerBattery.UCPowerBattery();
                    break;
                case "F1003"://GPU控频
                    control = new UIGPUOverclock.UCGPUOverclock();
                    break;
                case "F3001"://智智无界
                    control = new UISmartWireless.UCSmartWireless();
                    break;
                case "F4001":
                    control = new UIZeroTouch.UCZeroTouch();
                    break;
                case "F4004":
                    control = new UISmartGesture.UCSmartGesture();
                    break;
                case "F4002":
                    control = new UIFlipOpen.UCFlipOpen();
                    break;
                case "F4006":
                    control = new UISmartNoiseCancelling.UCNoiseCancelling();
                    break;
                case "F4007":
                    control = new UIWakeOnVoice.UCWakeOnVoice();
                    break;
                case "F2001":
                    control = new UISuperResolution.UCSuperResolution();
                    break;
                case "F2003":
                    control = new UIColorManager.UCColorManager();
                    break;
                case "F2004":
                    control = new UIAdaptiveRefreshRate.UCARR();
                    break;
                default:
                    break;
            }

            return control;
        }

        public bool DisposePlugin()
        {
            // The null-conditional call combined with ?? turns a missing plugin into false.
            return this.plugin?.DisposePlugin() ?? false;
        }

        public bool GetCapability()
        {
            return this.plugin?.GetCapability() ?? false;
        }

        public System.Windows.UIElement GetCurrentControl()
        {
            // Returns null when no plugin is wrapped.
            return this.plugin?.GetCurrentControl();
        }

        public int GetMessageModule()
        {
            // -1 stands for "no wrapped plugin" and is returned in place of a module number.
            int defaultModule = -1;
            if(plugin != null)
            {
                return plugin.GetMessageModule();
            }

            return defaultModule;
        }

        public int Preload()
        {
            // Same -1 fallback as GetMessageModule.
            int defaultModule = -1;
            if (plugin != null)
            {
                return plugin.Preload();
            }

            return defaultModule;
        }

        public void SetCapability(string abilityStr)
        {
            // With no wrapped plugin the call is ignored without error.
            this.plugin?.SetCapability(abilityStr);
        }

        public bool SetPluginStatus(string status)
        {
            // Returns false both when the plugin reports failure and when no plugin is wrapped.
            return this.plugin?.SetPluginStatus(status) ?? false;
        }
    }
}
