/*
 * Enumerations shared by the overclock UI: OC button and tip states, CPU and discrete GPU modes,
 * tip kinds, and the command codes an OCArgs request carries in Cmd.
 */
namespace UIGPUOverclock.Common
{
    /// <summary>
    /// OC模式
    /// </summary>
    public enum OCMode
    {
        E_CLOSE_NORMAL = 0,
        E_OPEN_NORMAL = 1,
        E_DISABLE_DC = 2,
        E_DISABLE_BSM = 3,
        /// <summary>
        /// Members from here take implicit values counting on from 3, so E_SHOW_TIPS_ITM is 4 and
        /// E_BTN_NULL is 8.
        /// </summary>
        E_SHOW_TIPS_ITM,
        E_OPEN_OC_DISABLE_DC,
        E_OPEN_OC_ENABLE_AC,
        E_CLOSE_OC_IGPU,
        E_BTN_NULL
    }

    /// <summary>
    /// CPU模式
    /// </summary>
    public enum CPUMode
    { None, Quiet, Monster, Smart }

    /// <summary>
    /// DGpu 模式
    /// </summary>
    public enum DGPUMode
    {
        Integrated = 1,
        Smart = 2,
        Off = 3
    }

    public enum TipsStatus
    {
        None = 0,
        DisableDC = 1,
        DisableBSM = 2,
        ShowTipsITM = 3,
        Error = 4,
        DgpuIntegrated = 5
    }

    /// <summary>
    /// 工具-->OCT的调用指令
    /// </summary>
    public enum CmdType
    {
        GET_OC_MODE = 0,
        SET_GPU_VRAM_VALUE,
        SET_OC_ONEKEY,
        SET_OC_CLOSE_ONEKEY
    }
}
