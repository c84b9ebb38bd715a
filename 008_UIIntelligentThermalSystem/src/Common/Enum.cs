/*
 * Declares the CPU thermal modes shown by the page and the command kinds that LoadSetting reads
 * from ITSArgs.Cmd.
 */
namespace UIIntelligentThermalSystem.Common
{
    public enum CPUMode
    {
        None = 0,
        Quiet = 1,
        Monster = 2,
        Smart = 3,
        Geek = 4
    }
    public enum CmdType
    {
        GET_ITS_MODE = 0,
        FNQ_ITS_MODE = 1,
        SET_MANUALCOOL_MODE = 2,
        SET_MANUAL_PERFORMANCE = 3,
        SET_AUTO_MODE = 4,
        SET_CHECK_IEPMBOX = 5
    }
}
