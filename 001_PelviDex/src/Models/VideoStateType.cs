/*
 * Audio-derived video states; MasterPeakValueIsNull (99) marks a missing peak reading.
 */
namespace PelviDex.Models
{
    public enum VideoStateType
    {
        InActive = 0,
        Active = 1,
        Expired = 2,
        InActiveOrMute = 3,
        UnKnown = -1,
        MasterPeakValueIsNull=99
    }
}
