/*
 * Sizes and places WPF windows and supplies file icons for them. GetScaleValue reads the window's
 * DPI through GDI and the primary screen's resolution, then picks a size factor from a fixed
 * table. SetWindowLocationInScreen centres a window on its own monitor using its current
 * ActualWidth and ActualHeight, so the window needs a handle and a completed layout.
 * GetAssociatedIconSource turns a file's shell icon into a WPF BitmapSource and frees the GDI
 * bitmap through the DeleteObject import.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;

namespace PluginAPI
{
    public class AssistTool
    {
        /// <summary>
        /// 96 dpi is the 100% baseline, so dividing a reported DPI by it gives the scale ratio; for
        /// example, 144 / 96 = 1.5.
        /// </summary>
        private const int DpiPercent = 96;
        /// <summary>
        /// Returns a size factor based on the primary screen's pixel area and the smaller DPI axis
        /// divided by 96. For example, 3840x2160 at 240 dpi gives 2.5, which maps to 0.75. In any
        /// band, a ratio below 1.25 leaves the factor at 1.
        /// </summary>
        public static double GetScaleValue(Window windows)
        {

            Graphics graphics = Graphics.FromHwnd(new System.Windows.Interop.WindowInteropHelper(windows).Handle);
            Double dpix = graphics.DpiX / (double)DpiPercent;
            Double dpiy = graphics.DpiY / (double)DpiPercent;
            graphics.Dispose();

            LogHelper.WriteLog($"缩放比 dpix: {dpix}  dpiy: {dpiy}");

            // Only the smaller axis chooses the branch, so a 144 x 120 dpi window is treated as
            // 1.25.
            dpix = Math.Min(dpix, dpiy);
            //获取当前分辨率
            System.Drawing.Size size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
            // Integer product. 3840*2160 = 8294400 fits in an int.
            double screant_area = size.Height * size.Width;

            double sizeprecent = 1;
            if (screant_area >= 3840 * 2160)
            {
                // A ratio of 3 or more sets 0.7 here, and no branch of the following chain matches
                // it, so 0.7 stands. A ratio of exactly 2.5 meets the first test of that chain and
                // gives 0.75.
                if (dpix >= 3)
                {
                    sizeprecent = 0.7;
                }

                if (dpix >= 2.5 && dpix < 3)
                {
                    sizeprecent = 0.75;
                }
                else if (dpix <= 2.5 && dpix > 2.25)
                {
                    sizeprecent = 0.8;
                }
                else if (dpix <= 2.25 && dpix > 2)
                {
                    sizeprecent = 0.85;
                }
                else if (dpix <= 2 && dpix >= 1.25)
                {
                    sizeprecent = 0.8;
                }
            }
            else if (screant_area > 3200 * 1800 && screant_area < 3840 * 2160)
            {
                if (dpix >= 3)
                {
                    sizeprecent = 0.7;
                }
                else if (dpix < 3 && dpix > 2.5)
                {
                    sizeprecent = 0.75;
                }
                else if (dpix <= 2.5 && dpix > 2)
                {
                    sizeprecent = 0.85;
                }
                else if (dpix <= 2 && dpix >= 1.25)
                {
                    sizeprecent = 0.8;
                }
            }
            else if (screant_area <= 3200 * 1800 && screant_area > 1920 * 1080)
            {
                if (dpix > 2.5)
                {
                    sizeprecent = 0.75;
                }
                else if (dpix <= 2.5 && dpix >= 2)
                {
                    sizeprecent = 0.8;
                }
                else if (dpix < 2 && dpix >= 1.75)
                {
                    sizeprecent = 0.85;
                }
                else if (dpix >= 1.25)
                {
                    sizeprecent = 0.95;
                }
            }
            else if (screant_area <= 1920 * 1080 && screant_area > 1280 * 768)
            {
                if (dpix >= 3)
                {
                    sizeprecent = 0.7;
                }
                else if (dpix < 3 && dpix > 2.5)
                {
                    sizeprecent = 0.75;
                }
                else if (dpix <= 2.5 && dpix > 2)
                {
                    sizeprecent = 0.85;
                }
                else if (dpix <= 2 && dpix >= 1.25)
                {
                    sizeprecent = 0.8;
                }
            }
            else
            {
                sizeprecent = 0.7;
            }

            return sizeprecent;
        }

        /// <summary>
        /// 设置窗口界面居中
        /// </summary>
        /// <param name="parentWindow">UI窗口的指针</param>
        public static void SetWindowLocationInScreen(Window parentWindow)
        {
            IntPtr windowHandle = new WindowInteropHelper(parentWindow).Handle;
            // The screen is looked up from the window's handle, so the window is centred on the
            // monitor it is on, which may not be the primary one.
            System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(windowHandle);


            using (Graphics graphics = Graphics.FromHwnd(windowHandle))
            {
                Double dpix = graphics.DpiX / 96;
                Double dpiy = graphics.DpiY / 96;
                // Screen bounds are in physical pixels, while Left and ActualWidth are in WPF
                // device-independent units, so the bounds are divided by the DPI ratio first. For
                // example, a 1920-pixel screen at 144 dpi is 1280 units wide, and an 800-unit
                // window gets x = 0 + (1280 - 800) / 2 = 240.
                double x = currentScreen.Bounds.Left / dpix + (currentScreen.Bounds.Width / dpix - parentWindow.ActualWidth) / 2;
                double y = currentScreen.Bounds.Top / dpiy + (currentScreen.Bounds.Height / dpiy - parentWindow.ActualHeight) / 2;


                parentWindow.Left = x;
                parentWindow.Top = y;
            }

        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The icon Windows shows for a file, as an image. The icon, its bitmap and the GDI bitmap
        /// made for the copy are released before it returns.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource GetAssociatedIconSource(string filePath)
        {
            using (Icon icon = Icon.ExtractAssociatedIcon(filePath))
            using (Bitmap bitmap = icon.ToBitmap())
            {
                IntPtr hBitmap = bitmap.GetHbitmap();
                var source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(hBitmap);
                return source;
            }
        }
    }
}
