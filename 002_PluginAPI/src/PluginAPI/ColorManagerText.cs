/*
 * Holds two sets of four string properties and has no behaviour of its own. Nothing shown here
 * reads or writes them, so callers fill them and consume them.
 */
namespace PluginAPI
{
    /// <summary>
    /// 色彩管理
    /// </summary>
    public class ColorManagerText
    {
        public string SRGB { get; set; }
        public string Adobe { get; set; }
        public string P3 { get; set; }
        public string Default { get; set; }

        public string SRGB1 { get; set; }
        public string Adobe1 { get; set; }
        public string P31 { get; set; }
        public string Default1 { get; set; }
    }
}
