/*
 * Carries four string properties with no logic. Their values are set and read elsewhere.
 */
namespace PluginAPI
{
    /// <summary>
    /// its
    /// </summary>
    public class ITSText
    {
        public string Eco { get; set; }
        public string Auto { get; set; }
        public string Turbo { get; set; }
        public string Geek { get; set; }
    }
}
