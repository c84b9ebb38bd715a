/*
 * Covers persistence and command paths of SmartAssist. A saved command line is read back and split
 * by EvritraBusiness's private CmdSplit, reached by reflection. The user-agreement flag, the
 * ability cache and a setting value are written and read back through the registry helpers. A home
 * command issued by SetProperties reaches a client registered as the assist module, and
 * LPCMsgHelper can reach the same client and get its reply.
 */
using System.Reflection;
using PluginAPI;
using SmartAssist.Common;
using Xunit;

namespace SmartEngine.Tests
{
    public class SmartAssistTests
    {
        private static string[] CmdSplit(string commandLine)
        {
            // CmdSplit is static, so Invoke gets a null target.
            return (string[])typeof(EvritraBusiness).GetMethod("CmdSplit", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { commandLine });
        }

        [Fact]
        public void SavedCommandLineIsReplayedWithItsQuotedPath()
        {
            string commandLine = "\"C:\\Program Files\\Evritra\\SmartAssist.exe\" /servicerun PAGE=F30012";
            EvritraBusiness.GetInstance().SaveConfigIml("commandLine", commandLine);

            string[] args = CmdSplit(EvritraBusiness.GetInstance().GetConfigImlStr("commandLine", ""));

            // Worked case: the quoted path contains a space, yet it stays one token with its
            // quotes kept; the two remaining arguments split at spaces.
            Assert.Equal(new[] { "\"C:\\Program Files\\Evritra\\SmartAssist.exe\"", "/servicerun", "PAGE=F30012" }, args);
            // An unquoted path without spaces comes back as a single token.
            Assert.Equal(new[] { "C:\\Evritra\\SmartAssist.exe" }, CmdSplit("C:\\Evritra\\SmartAssist.exe"));
        }

        [Fact]
        public void AgreementAndAbilityCacheAreKept()
        {
            // Writing 0 to user_agreement under HKCU puts GetCurrentUserInt into a known false
            // state, whatever an earlier run left; SetCurrentUserInt must then turn it true.
            EvritraBusiness.GetInstance().SetRegeditValue(@"SOFTWARE\Evritra\SmartEngine\Configs\", "user_agreement", 0, Microsoft.Win32.Registry.CurrentUser);
            Assert.False(RegistryHelper.Instance.GetCurrentUserInt());
            RegistryHelper.Instance.SetCurrentUserInt();
            Assert.True(RegistryHelper.Instance.GetCurrentUserInt());

            string ability = "[{\"ability\":1,\"id\":\"F0900\",\"items\":{\"F0900\":2}}]";
            RegistryHelper.Instance.UpdateAbilityCache(ability);
            // The cache stores the string as given; it is not reformatted on the way back.
            Assert.Equal(ability, RegistryHelper.Instance.GetAbilityCache());
        }

        [Fact]
        public void SettingSavedIsTheOneReadAtTheNextStart()
        {
            // As the settings panel saves a choice and HomeViewModel reads it (default 1).
            EvritraBusiness.GetInstance().SetRegeditSettingValue("autoupdate", 0);

            // The default 1 applies only when nothing is stored, so reading back 0 proves the
            // saved value is the one used.
            Assert.Equal(0, EvritraBusiness.GetInstance().GetRegediSettingtValue("autoupdate", 1));
        }

        [Fact]
        public void PageCommandReachesTheRunningInstance()
        {
            // The running SmartAssist registers as module 6 through its own agent helper.
            var received = new System.Collections.Generic.List<string[]>();
            // The callback appends "ok", which is what the later LPCMsgHelper call must return in
            // resp.
            SESyncStringMsgCallBack callback = (string action, string data, ref System.Text.StringBuilder sb) =>
            {
                received.Add(new[] { action, data });
                sb.Append("ok");
            };
            // The client registers through AssistSyncAgentHelper, yet the sends below reach it
            // through SetProperties and LPCMsgHelper.
            Assert.Equal(0, AssistSyncAgentHelper.Instance.RegisterClient((int)PCMMessageModule.PcmMessageModuleAssist, callback));

            SetProperties.Instance.HomeCmd("PAGE=F4008");

            // HomeCmd sends the action "homeCmd" with its argument unchanged as data, and delivery
            // has happened by the time it returns.
            Assert.Equal(new[] { "homeCmd", "PAGE=F4008" }, received[0]);
            Assert.Equal(0, LPCMsgHelper.Instance.SendMsgToModule("homeCmd", "PAGE=F4008", PCMMessageModule.PcmMessageModuleAssist, out string resp));
            Assert.Equal("ok", resp);
        }
    }
}
