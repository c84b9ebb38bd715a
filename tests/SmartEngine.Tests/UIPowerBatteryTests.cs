/*
 * Tests the battery panel. SmartBatteryArgs reads its command by enum name and its charging mode
 * by number. BatteryViewModel raises one notification per property set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UIPowerBattery;
using UIPowerBattery.Common;
using UIPowerBattery.ViewModels;
using Xunit;

namespace SmartEngine.Tests
{
    public class UIPowerBatteryTests
    {
        [Fact]
        public void ChargingReplyGivesTheModeAndTheButtonsItAllows()
        {
            // Cmd arrives as the enum member's name and Charging_Mode as a number (3 gives Fast);
            // Version is in the reply but not asserted.
            var reply = JsonConvert.DeserializeObject<SmartBatteryArgs>("{\"Cmd\":\"GET_CHARGING_MODE\",\"Charging_Mode\":3,\"nightbility\":1,\"ModeName\":2,\"Version\":5}");

            Assert.Equal(CmdType.GET_CHARGING_MODE, reply.Cmd);
            Assert.Equal(BatteryMode.Fast, reply.Charging_Mode);
            Assert.Equal(1, reply.nightbility);
            Assert.Equal(2, reply.ModeName);
        }

        [Fact]
        public void ViewModelTellsTheRadiosOfTheMode()
        {
            var model = new BatteryViewModel();
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            model.Mode = BatteryMode.Night;
            model.Version = 5;

            // After a first change from the initial state LastMode is expected to be None. The
            // notifications come in the order the properties were set, with none for LastMode.
            Assert.Equal(BatteryMode.None, model.LastMode);
            Assert.Equal(new[] { "Mode", "Version" }, changed);
        }
    }
}
