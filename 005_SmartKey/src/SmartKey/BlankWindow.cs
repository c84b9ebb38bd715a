using System.Windows;

namespace SmartKey
{
    /// <summary>
    /// An invisible window that keeps the process while the panel is hidden, and holds the
    /// ability list the panel is shown with.
    /// </summary>
    public class BlankWindow : Window
    {
        private static BlankWindow g_instance;

        private bool isFirst;

        public string ability { get; set; }

        public bool IsShow
        {
            get { return IsVisible; }
        }

        private BlankWindow()
        {
            Width = 0;
            Height = 0;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
        }

        /// <summary>
        /// With create, makes the window the first time, keeping the ability list and whether
        /// the panel's first-run steps are still to come; otherwise returns it, or null.
        /// </summary>
        public static BlankWindow GetBlankWindow(bool create, string ability, bool isFirst)
        {
            if (create && g_instance == null)
            {
                g_instance = new BlankWindow { ability = ability, isFirst = isFirst };
            }
            return g_instance;
        }

        public void ShowSmartKeyWin()
        {
            SmartKeyMain.Instance.ShowWin(ref isFirst, ability);
        }
    }
}
