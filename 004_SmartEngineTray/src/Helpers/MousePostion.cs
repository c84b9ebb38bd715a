using System.Runtime.InteropServices;
using System.Windows;

namespace SmartEngineTray.Helpers
{
    public static class MousePostion
    {
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// The cursor in screen pixels; callers scale it to WPF units.
        /// </summary>
        public static Point GetCursorPosition()
        {
            POINT point;
            GetCursorPos(out point);
            return new Point(point.X, point.Y);
        }
    }
}
