/*
 * Receives a deserialized JSON reply; LoadSetting reads its mode, command and integer flags,
 * mostly treating 1 as on.
 */
namespace UIIntelligentThermalSystem
{
    public  class ITSArgs
    {
        public Common.CPUMode ITS_Mode { get; set; }
        public Common.CmdType Cmd { get; set; }
        public bool Result { get; set; }

        public int Check_Box_Iepm { get; set; }

        public int Check_Box_Show { get; set; }

        public int Geek_Show { get; set; }
    }
}
