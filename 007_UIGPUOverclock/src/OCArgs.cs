/*
 * One overclock command with its reply: Cmd selects the CmdType, and the other properties carry
 * the OC button mode, base and overclock frequencies, overclock limits, an error flag, the result
 * and the display card name.
 */
using UIGPUOverclock.Common;

namespace UIGPUOverclock
{
    public class OCArgs
    {
        public OCMode onekey_status { get; set; }
        public CmdType Cmd { get; set; }
        public int GPU { get; set; }
        public int Vram { get; set; }

        public int GPU_BaseFreq { get; set; }
        public int Vram_BaseFreq { get; set; }
        public bool System_Error { get; set; }
        //指令结果
        public bool Result { get; set; }

        public int Gpu_Btn_OC { get; set; }
        public int Vram_Btn_OC { get; set; }
        public int Gpu_Max_OC { get; set; }
        public int Vram_Max_OC { get; set; }
        public string DisplayCard_Name { get; set; }
    }
}
