/*
 * Exercises message routing through the agent. AgentModule registers a callback for one module id
 * and records every action and data string it receives, optionally writing back a reply. The tests
 * send through LPCMsgHelper and check several results: delivery to the target module, the
 * SceneChanged event, the statistics report sent to the scene module after a setting, replies
 * including non-ASCII text, and failure when nothing answers. Two more tests cover the MD5 of a
 * DLL held open by a loader and a family-name round trip through the registry. They share one
 * agent, so they run serially.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using PluginAPI;
using Xunit;

// The agent is one per process: tests that register with it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartEngine.Tests
{
    /// <summary>
    /// Registers with the SEAgent stand-in as a module and records what reaches it.
    /// </summary>
    public class AgentModule
    {
        /// <summary>
        /// One entry per delivered message, as {action, data}, in arrival order; tests index it
        /// directly, so a test must know how many messages reach this module.
        /// </summary>
        public readonly List<string[]> Received = new List<string[]>();
        /// <summary>
        /// Appended to the response when not null; a null reply leaves the response empty. It is
        /// public so a test can change it between two sends.
        /// </summary>
        public string Reply;
        /// <summary>
        /// Kept in a field so the delegate handed to RegisterClient stays reachable for as long as
        /// this module object lives.
        /// </summary>
        private readonly SESyncStringMsgCallBack _callback;

        /// <summary>
        /// The constructor asserts that RegisterClient returns 0, so a failed registration stops
        /// the test at once instead of surfacing later as an empty Received list.
        /// </summary>
        public AgentModule(PCMMessageModule module, string reply = null)
        {
            Reply = reply;
            _callback = OnMessage;
            Assert.Equal(0, SESyncAgentHelper.Instance.RegisterClient((int)module, _callback));
        }

        private void OnMessage(string action, string data, ref StringBuilder response)
        {
            Received.Add(new[] { action, data });
            // As the callback contract says, the reply is written into the builder handed over.
            if (Reply != null)
                response.Append(Reply);
        }
    }

    public class PluginAPITests
    {
        [Fact]
        public void SceneChangeIsDeliveredAndRaisesSceneChanged()
        {
            var scene = new AgentModule(PCMMessageModule.PcmMessageModuleSceneplugin);
            int module = 0, index = 0;
            // The test does not assume SceneChanged fires on the sending thread, so the handler
            // signals an event and the test waits up to 5000 ms for it.
            var raised = new ManualResetEvent(false);
            System.Action<int, int> handler = (m, i) => { module = m; index = i; raised.Set(); };
            LPCMsgHelper.Instance.SceneChanged += handler;
            try
            {
                int ret = LPCMsgHelper.Instance.SendSceneChangeMsgToModule("set_mode_work", PCMMessageModule.PcmMessageModuleSceneplugin);

                Assert.Equal(0, ret);
                // Received is read right after the send returns, so delivery to the module is
                // expected to be complete by then; only the event is awaited.
                Assert.Equal("set_mode_work", scene.Received[0][0]);
                Assert.True(raised.WaitOne(5000));
                // For "set_mode_work" the event is expected to carry module 900 and scene index 3.
                Assert.Equal(900, module);
                Assert.Equal(3, index);
            }
            finally
            {
                // LPCMsgHelper.Instance is shared by every test, so the handler is removed even on
                // failure; otherwise it would keep firing in later tests.
                LPCMsgHelper.Instance.SceneChanged -= handler;
            }
        }

        [Fact]
        public void SetMessageSendsCommandThenSceneStatistics()
        {
            // LPCMsgHelper calls these delegates to learn the current scene mode and the predicted
            // scene as strings when it builds the statistics report.
            LPCMsgHelper.Instance.SceneCurrentMode = () => "3";
            LPCMsgHelper.Instance.SceneCurrentPredict = () => "5";
            var feature = new AgentModule(PCMMessageModule.PcmMessageModuleNoisecancelling, "{\"ret\":0}");
            LPCMsgHelper.Instance.SendSetMsgToModule("set_nc", "{\"mode\":1}", PCMMessageModule.PcmMessageModuleNoisecancelling);
            Assert.Equal(new[] { "set_nc", "{\"mode\":1}" }, feature.Received[0]);

            // The scene module is registered only after the first send, so its Received[0] is the
            // report of the second send.
            var scene = new AgentModule(PCMMessageModule.PcmMessageModuleSceneplugin);
            LPCMsgHelper.Instance.SendSetMsgToModule("set_nc", "{\"mode\":1}", PCMMessageModule.PcmMessageModuleNoisecancelling);
            Assert.Equal("manual_modify", scene.Received[0][0]);
            // Worked case: with mode "3" the report is "manual_modify" and holds moduleid F4006
            // for the noise-cancelling module, the action as category, and the data embedded as a
            // JSON object rather than a string under proto. The scenemode is 3, the current mode.
            Assert.Equal("{\"moduleid\":\"F4006\",\"category\":\"set_nc\",\"proto\":{\"mode\":1},\"scenemode\":3}", scene.Received[0][1]);

            // In the smart scene the report is an automatic one and carries the predicted scene.
            LPCMsgHelper.Instance.SceneCurrentMode = () => "2";
            // This overload passes no data; the report then carries neither moduleid nor proto,
            // and scenemode is 5, taken from the prediction rather than the mode.
            LPCMsgHelper.Instance.SendSetMsgToModule("set_its", PCMMessageModule.PcmMessageModuleIntelligentthermalsystemplugin);
            Assert.Equal(new[] { "auto_modify", "{\"category\":\"set_its\",\"scenemode\":5}" }, scene.Received[1]);
        }

        [Fact]
        public void ReplyComesBackAndUnregisteredModuleFails()
        {
            // "swrepair" fills its array to the end: the agent must still find where it stops.
            var wireless = new AgentModule(PCMMessageModule.PcmMessageModuleWirelessplugin, "{\"status\":1}");
            // A return of 0 means the module answered; resp is exactly the text its callback
            // appended.
            Assert.Equal(0, LPCMsgHelper.Instance.SendMsgToModule("swrepair", PCMMessageModule.PcmMessageModuleWirelessplugin, out string resp));
            Assert.Equal("swrepair", wireless.Received[0][0]);
            Assert.Equal("{\"status\":1}", resp);

            // Text beyond ASCII goes both ways as UTF-8.
            wireless.Reply = "{\"name\":\"Café 书房\"}";
            // The same text must arrive in the module's data and come back in resp unchanged, so
            // both directions keep the accented and CJK characters.
            Assert.Equal(0, LPCMsgHelper.Instance.SendMsgToModule("set_name", "{\"name\":\"Café 书房\"}", PCMMessageModule.PcmMessageModuleWirelessplugin, out resp));
            Assert.Equal(new[] { "set_name", "{\"name\":\"Café 书房\"}" }, wireless.Received[1]);
            Assert.Equal(wireless.Reply, resp);

            // No AgentModule answers this request, so a non-zero return is expected.
            Assert.NotEqual(0, LPCMsgHelper.Instance.SendGetAbilityToService());
        }

        [Fact]
        public void LoadedDllIsHashed()
        {
            string path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(path, "abc");
            try
            {
                // The loader keeps a loaded DLL open for reading and lets nobody write to it.
                using (new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SECheckDll.Instance.GetMD5HashFromFile(path));
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        [Fact]
        public void FamilyNameRoundTripsThroughTheRegistry()
        {
            // The family name persists in the registry beyond the test, so the old value is read
            // first and written back in the finally.
            string old = RegeditMonitor.Instance.GetFamilyName();
            try
            {
                // SetFamilyName reports success with true, and the next GetFamilyName must return
                // the exact string.
                Assert.True(RegeditMonitor.Instance.SetFamilyName("YogaPro 14s IRH8"));
                Assert.Equal("YogaPro 14s IRH8", RegeditMonitor.Instance.GetFamilyName());
            }
            finally
            {
                RegeditMonitor.Instance.SetFamilyName(old);
            }
        }
    }
}
