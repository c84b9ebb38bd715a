/*
 * Tests the GPU overclock panel. ViewModel derives gauge positions on a 10000-unit scale and the
 * maximum frequencies shown from base values, offsets and offset limits. OCArgs is parsed from a
 * driver reply, mapping its numeric fields onto the OCMode and CmdType enums.
 */
using Newtonsoft.Json;
using UIGPUOverclock;
using UIGPUOverclock.Common;
using UIGPUOverclock.ViewModels;
using Xunit;

namespace SmartEngine.Tests
{
    public class UIGPUOverclockTests
    {
        [Fact]
        public void OffsetAndMaximumGiveTheGaugeAndTheFrequencyShown()
        {
            var model = new ViewModel();
            model.GPUOverMaxValue = 500;
            model.BaseGPUValue = 1500;
            model.GPUOverValue = 250;
            model.VramOverMaxValue = 1000;
            model.BaseVramValue = 7000;
            model.VramOverValue = 1000;

            // The base fills two thirds of the 10000-unit gauge, a full offset the rest.
            Assert.Equal(8333, model.GPUUIValue);
            // Worked numbers: the base takes 6667 of the 10000-unit gauge, and an offset of 250
            // out of 500 adds half of the remaining 3333, giving 8333. The frequency shown is base
            // plus offset, 1500 + 250 = 1750. For Vram a full 1000-out-of-1000 offset reaches
            // 10000, and 7000 + 1000 = 8000.
            Assert.Equal(1750, model.GPUMaxValue);
            Assert.Equal(10000, model.VramUIValue);
            Assert.Equal(8000, model.VramMaxValue);
        }

        [Fact]
        public void OverclockReplyIsParsed()
        {
            var reply = JsonConvert.DeserializeObject<OCArgs>("{\"onekey_status\":3,\"Cmd\":0,\"GPU\":100,\"Vram\":200,\"GPU_BaseFreq\":1500,\"Vram_BaseFreq\":7000,"
                + "\"System_Error\":true,\"Gpu_Max_OC\":300,\"Vram_Max_OC\":600,\"DisplayCard_Name\":\"RTX 4060\"}");

            // The numbers 3 and 0 in the reply map to these enum members, so renumbering either
            // enum breaks parsing.
            Assert.Equal(OCMode.E_DISABLE_BSM, reply.onekey_status);
            Assert.Equal(CmdType.GET_OC_MODE, reply.Cmd);
            // The JSON keys match the property names exactly, including their mixed case.
            Assert.Equal(new[] { 100, 200, 1500, 7000, 300, 600 }, new[] { reply.GPU, reply.Vram, reply.GPU_BaseFreq, reply.Vram_BaseFreq, reply.Gpu_Max_OC, reply.Vram_Max_OC });
            Assert.True(reply.System_Error);
            Assert.Equal("RTX 4060", reply.DisplayCard_Name);
        }
    }
}
