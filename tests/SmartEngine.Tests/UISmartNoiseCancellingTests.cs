/*
 * Checks that an NCArgs status reply maps onto the noise-cancelling enums the panel uses to decide
 * which modes to switch on, and that a status the reply omits reads as not supported.
 */
using Newtonsoft.Json;
using UISmartNoiseCancelling.ViewModels;
using Xunit;

namespace SmartEngine.Tests
{
    public class UISmartNoiseCancellingTests
    {
        [Fact]
        public void StatusReplyGivesTheModesThePanelSwitchesOn()
        {
            // The command arrives as the lower-case text get_nc_status and must resolve to
            // NCCmd.Get_NC_Status. Microphone_mode 4 gives VoiceID, a mode value of 2 gives ON and
            // 1 gives OFF.
            var reply = JsonConvert.DeserializeObject<NCArgs>("{\"Cmd\":\"get_nc_status\",\"Microphone_mode\":4,\"Voiceid_Mode\":2,\"Hearset_Mode\":1,"
                + "\"Speaker_Mode\":2,\"Ability\":true,\"Voiceid_Enabled\":true,\"IsSupport_Spacial\":false,\"vendorid\":3}");

            Assert.Equal(NCCmd.Get_NC_Status, reply.Cmd);
            Assert.Equal(MicroPhoneMode.VoiceID, reply.Microphone_mode);
            Assert.Equal(NOISECANCELLING_RETURNSTATUS.ON, reply.Voiceid_Mode);
            Assert.Equal(NOISECANCELLING_RETURNSTATUS.OFF, reply.Hearset_Mode);
            Assert.Equal(NOISECANCELLING_RETURNSTATUS.ON, reply.Speaker_Mode);
            // A status the reply leaves out reads as not supported: the meeting option is hidden.
            Assert.Equal(NOISECANCELLING_RETURNSTATUS.NOT_SUPPORT, reply.MHRaw_mode);
            // vendorid stays a plain integer.
            Assert.Equal(3, reply.vendorid);
        }
    }
}
