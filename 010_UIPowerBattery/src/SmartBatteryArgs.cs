/*
 * Holds the fields of a JSON message from the battery service; UCPowerBattery deserializes replies
 * into it to read the command, mode, version, night support and result.
 */
using UIPowerBattery.Common;

namespace UIPowerBattery
{
    public  class SmartBatteryArgs
    {
        public CmdType Cmd { get; set; }

        public int switch_status { get; set; }

        public int nightbility {get;set;}

        public int ModeName { get; set; }

        public int Version { get; set; }

        public bool Result { get; set; }

        public BatteryMode Charging_Mode { get; set; }
    }
}
