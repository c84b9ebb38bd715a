namespace UIWakeOnVoice.ViewModels
{
    /// <summary>
    /// Spectrum bar sizes in WPF units. RecHeight also caps each bar's height.
    /// </summary>
    public class WaveFormArgs
    {
        /// <summary>
        /// rect 根数
        /// </summary>
        public int RecNum { get; set; }

        /// <summary>
        /// rect 宽度
        /// </summary>
        public int RecWidth { get; set; }

        /// <summary>
        /// rect 高度
        /// </summary>
        public int RecHeight { get; set; }
        /// <summary>
        /// rect  间隔
        /// </summary>
        public int RecMargin { get; set; }
    }
}
