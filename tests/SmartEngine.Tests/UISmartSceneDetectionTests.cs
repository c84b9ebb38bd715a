/*
 * Checks the scene numbers carried by SceneChanged: each set_mode action sent to the scene module
 * must raise the event with the integer of the matching Mode. A setting changed while the current
 * mode is Custom must be reported to the scene module as custom_modify.
 */
using System.Collections.Generic;
using System.Threading;
using PluginAPI;
using UISmartSceneDetection.ViewModels;
using Xunit;

namespace SmartEngine.Tests
{
    public class UISmartSceneDetectionTests
    {
        [Fact]
        public void SceneNumbersAreTheOnesSceneChangedCarries()
        {
            // The action names must stand exactly as the scene module expects them, including
            // set_mode_video for Recreation and set_mode_metting for WorkMeeting.
            var scenes = new Dictionary<Mode, string>
            {
                { Mode.Smart, "set_mode_smart" }, { Mode.Work, "set_mode_work" }, { Mode.Study, "set_mode_study" },
                { Mode.Game, "set_mode_game" }, { Mode.Recreation, "set_mode_video" }, { Mode.Custom, "set_mode_custom" },
                { Mode.WorkMeeting, "set_mode_metting" }, { Mode.DCC, "set_mode_dcc" }
            };
            // Only the registration matters here, so the instance is not kept; without it the
            // sends would have no scene module to reach.
            new AgentModule(PCMMessageModule.PcmMessageModuleSceneplugin);
            int index = 0;
            // An AutoResetEvent clears after each successful WaitOne, so every pass waits for its
            // own raise; a manual reset event would stay set and let later passes succeed on an
            // earlier event.
            var raised = new AutoResetEvent(false);
            System.Action<int, int> handler = (m, i) => { index = i; raised.Set(); };
            LPCMsgHelper.Instance.SceneChanged += handler;
            try
            {
                foreach (var scene in scenes)
                {
                    LPCMsgHelper.Instance.SendSceneChangeMsgToModule(scene.Value, PCMMessageModule.PcmMessageModuleSceneplugin);
                    Assert.True(raised.WaitOne(5000));
                    Assert.Equal((int)scene.Key, index);
                }
            }
            finally
            {
                LPCMsgHelper.Instance.SceneChanged -= handler;
            }
        }

        [Fact]
        public void ChangeInTheCustomSceneIsReportedAsCustom()
        {
            LPCMsgHelper.Instance.SceneCurrentMode = () => ((int)Mode.Custom).ToString();
            LPCMsgHelper.Instance.SceneCurrentPredict = () => ((int)Mode.None).ToString();
            var scene = new AgentModule(PCMMessageModule.PcmMessageModuleSceneplugin);

            // Data is null, so the report carries neither moduleid nor proto.
            LPCMsgHelper.Instance.SendSetMsgToModule("set_tof_start", null, PCMMessageModule.PcmMessageModuleGuesterplugin);

            // With the current mode Custom and the prediction None, the kind of report is
            // custom_modify and scenemode is 7.
            Assert.Equal(new[] { "custom_modify", "{\"category\":\"set_tof_start\",\"scenemode\":7}" }, scene.Received[0]);
        }
    }
}
