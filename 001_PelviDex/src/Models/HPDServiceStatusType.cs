/*
 * Presence-detection service states: unsupported, person present, or person gone.
 */
namespace PelviDex.Models
{
    public enum HPDServiceStatusType
    {
        NotSupport=0,
        PresentDetect=1,
        LeaveDetect=2
    }
}
