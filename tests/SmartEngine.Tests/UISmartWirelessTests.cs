/*
 * Tests parsing of wireless replies. SWArgs holds the switch values and a network list that is
 * itself JSON text, decoded a second time into SWMode entries. A diagnosis step maps its numeric
 * status onto DiagnoseStatus.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UISmartWireless;
using UISmartWireless.Common;
using Xunit;

namespace SmartEngine.Tests
{
    public class UISmartWirelessTests
    {
        [Fact]
        public void WirelessReplyGivesTheSwitchesAndTheNetworkList()
        {
            // sw_list travels as a string holding JSON, so the array is escaped and quoted with
            // JsonConvert.ToString before being placed in the reply.
            string reply = "{\"Cmd\":\"get_wl\",\"F3001\":2,\"F30013\":1,\"F30014\":2,\"sw_list\":"
                + JsonConvert.ToString("[{\"sw_ssid\":\"home\",\"sw_score\":80,\"sw_connecting\":0,\"sw_connected\":1,\"sw_is_encry\":1,\"sw_count\":1,\"index\":0},"
                + "{\"sw_ssid\":\"office\",\"sw_score\":40,\"sw_is_encry\":2,\"index\":1}]") + "}";

            var args = JsonConvert.DeserializeObject<SWArgs>(reply);
            // The second parse turns that string into the network list.
            var networks = JsonConvert.DeserializeObject<List<SWMode>>(args.sw_list);

            Assert.Equal("get_wl", args.Cmd);
            Assert.Equal(new[] { 2, 1, 2 }, new[] { args.F3001, args.F30013, args.F30014 });
            Assert.Equal(2, networks.Count);
            Assert.Equal("home", networks[0].sw_ssid);
            Assert.Equal(new[] { 80, 1, 1 }, new[] { networks[0].sw_score, networks[0].sw_connected, networks[0].sw_is_encry });
            // The second network omits several fields; only the ones it carries are asserted.
            Assert.Equal(2, networks[1].sw_is_encry);
            Assert.Equal(1, networks[1].index);
        }

        [Fact]
        public void DiagnosisStepIsParsed()
        {
            // A reply may hold only the step fields; Status 6 maps to HostRepairError.
            var step = JsonConvert.DeserializeObject<SWArgs>("{\"F30012\":3,\"Status\":6}");

            Assert.Equal(3, step.F30012);
            Assert.Equal(DiagnoseStatus.HostRepairError, step.Status);
        }
    }
}
