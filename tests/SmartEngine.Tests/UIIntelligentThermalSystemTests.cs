/*
 * Tests the thermal panel. An ITSArgs reply maps its numeric mode and command onto the CPUMode and
 * CmdType enums and keeps the checkbox and geek flags as plain integers. ThermalViewModel records
 * the previous mode when Mode is set and raises a change notification only for Mode.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UIIntelligentThermalSystem;
using UIIntelligentThermalSystem.Common;
using UIIntelligentThermalSystem.ViewModels;
using Xunit;

namespace SmartEngine.Tests
{
    public class UIIntelligentThermalSystemTests
    {
        [Fact]
        public void ModeReplyGivesTheDialModeAndTheBoxAndGeekFlags()
        {
            var reply = JsonConvert.DeserializeObject<ITSArgs>("{\"ITS_Mode\":2,\"Cmd\":1,\"Result\":true,\"Check_Box_Iepm\":1,\"Check_Box_Show\":0,\"Geek_Show\":2}");

            // The numbers 2 and 1 in the reply map to Monster and FNQ_ITS_MODE.
            Assert.Equal(CPUMode.Monster, reply.ITS_Mode);
            Assert.Equal(CmdType.FNQ_ITS_MODE, reply.Cmd);
            Assert.Equal(1, reply.Check_Box_Iepm);
            Assert.Equal(0, reply.Check_Box_Show);
            Assert.Equal(2, reply.Geek_Show);
        }

        [Fact]
        public void ViewModelKeepsTheModeBeforeAndTellsTheDial()
        {
            var model = new ThermalViewModel();
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            model.Mode = CPUMode.Quiet;

            // A new view model starts at Smart, so setting Quiet leaves Smart in LastMode.
            // LastMode raises no notification of its own; only "Mode" is reported.
            Assert.Equal(CPUMode.Smart, model.LastMode);
            Assert.Equal(new[] { "Mode" }, changed);
        }
    }
}
