using PelviDex.Monitor;
using PluginAPI;

namespace PelviDex
{
    internal static class Program
    {
        /// <summary>
        /// No [STAThread]: the session-switch events then come on their own thread. The listener
        /// thread keeps the process alive.
        /// </summary>
        private static void Main()
        {
            LogHelper.InitLogWithName("PelviDex");
            HPDMonitor.Instance.StartListner();
        }
    }
}
