using UISmartWireless.Common;

namespace UISmartWireless
{
    /// <summary>
    /// The service's reply: get_wl (switches and the network list, a JSON array given as text),
    /// set_wifi_result (the window to show) or a diagnosis step (F30012 its index, Status).
    /// </summary>
    public class SWArgs
    {
        public string Cmd { get; set; }
        public int F3001 { get; set; }
        public int F30012 { get; set; }
        public int F30013 { get; set; }
        public int F30014 { get; set; }
        public string sw_list { get; set; }
        public int windows { get; set; }
        public DiagnoseStatus Status { get; set; }
    }

    /// <summary>
    /// One network of sw_list.
    /// </summary>
    public class SWMode
    {
        public string sw_ssid { get; set; }
        public int sw_score { get; set; }
        public int sw_connecting { get; set; }
        public int sw_connected { get; set; }
        public int sw_is_encry { get; set; }
        public int sw_count { get; set; }
        public int index { get; set; }
    }
}
