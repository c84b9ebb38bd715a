/*
 * Checks what SmartKey's SetProperties sends for its buttons. Each setter delivers a fixed action
 * and a JSON payload to its feature module. A setting also produces a statistics report to the
 * scene module built from the current mode and prediction. A dictionary of scene shortcuts
 * survives a JSON round trip through the registry with its key order and fields intact.
 */
using System.Collections.Generic;
using PluginAPI;
using SmartKey;
using SmartKey.Common;
using Xunit;

namespace SmartEngine.Tests
{
    public class SmartKeyTests
    {
        [Fact]
        public void ButtonsSendTheirSettingsToTheirModules()
        {
            var its = new AgentModule(PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);
            SetProperties.Instance.SetITSMode(1);
            // The payload is not the argument itself: SetITSMode(1) sends 3 under F1001, nested
            // twice.
            Assert.Equal(new[] { "set_its", "{\"F1001\":{\"F1001\":3}}" }, its.Received[0]);

            var dolby = new AgentModule(PCMMessageModule.PcmMessageModuleDolby);
            SetProperties.Instance.SceneCurrentMode = () => "3";
            SetProperties.Instance.SceneCurrentPredict = () => "0";
            SetProperties.Instance.SetDolbyMode(true, 2);
            // SetDolbyMode(true, 2) puts 2 both under F4008 and under dolby_mode in the same
            // object.
            Assert.Equal(new[] { "set_dolby", "{\"F4008\":{\"F4008\":2,\"dolby_mode\":2}}" }, dolby.Received[0]);

            var gesture = new AgentModule(PCMMessageModule.PcmMessageModuleGuesterplugin);
            SetProperties.Instance.SetPad(true);
            // SetPad(true) sends set_pad_start with empty text as data, not null.
            Assert.Equal(new[] { "set_pad_start", "" }, gesture.Received[0]);
        }

        [Fact]
        public void SettingIsReportedToTheSceneStatistics()
        {
            SetProperties.Instance.SceneCurrentMode = () => "2";
            SetProperties.Instance.SceneCurrentPredict = () => "5";
            var scene = new AgentModule(PCMMessageModule.PcmMessageModuleSceneplugin);

            SetProperties.Instance.SetWifiRestore(true);

            // With mode "2" the report is auto_modify with scenemode 5, the prediction; proto
            // embeds the whole F3001 payload as an object.
            Assert.Equal(new[] { "auto_modify", "{\"moduleid\":\"F3001\",\"category\":\"set_wl\",\"proto\":{\"F3001\":{\"F3001\":2}},\"scenemode\":5}" }, scene.Received[0]);
        }

        [Fact]
        public void SceneShortcutsAreStoredAndReadBack()
        {
            var shortcuts = new Dictionary<Mode, ProgramScene>
            {
                [Mode.Work] = new ProgramScene { Name = "快速检索", Filepath = "DefaultValue5", ProgramType = 0 },
                [Mode.Game] = new ProgramScene { Name = "Steam", Filepath = @"C:\Steam\steam.exe", ProgramType = 1, ImagePath = "-silent" }
            };
            RegistryHelper.Instance.UpdateSmartkeyScene(JsonHelper.ToJSON(shortcuts));

            var read = JsonHelper.FromJSON<Dictionary<Mode, ProgramScene>>(RegistryHelper.Instance.GetSmartkeyScene());

            // The keys must come back in the order they were inserted, Work before Game.
            Assert.Equal(new List<Mode> { Mode.Work, Mode.Game }, new List<Mode>(read.Keys));
            Assert.Equal(@"C:\Steam\steam.exe", read[Mode.Game].Filepath);
            // ImagePath round trips whatever text it holds, here an argument-like string.
            Assert.Equal("-silent", read[Mode.Game].ImagePath);
        }
    }
}
