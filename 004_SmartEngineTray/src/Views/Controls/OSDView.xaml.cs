/*
 * Shows a short on-screen notice whose content panel is chosen by a command string and whose
 * optional side wing is placed by screen position. InitOSDSetting must run first: it loads the
 * fade-in, fade-out and wing storyboards from resources, shows one of four panels and arranges the
 * grid columns. ShowInOSD then plays fade-in. When fade-in finishes, the wing animation plays if
 * the wing is enabled, otherwise fade-out plays. When the wing animation finishes, fade-out plays.
 * The buttons send home-page requests to the server through App.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common_Define.Device;
using PluginAPI;

namespace SmartEngineTray.Views.Controls
{
    /// <summary>
    /// SROSDView.xaml 的交互逻辑
    /// </summary>
    public partial class SROSDView : UserControl
    {
        /// <summary>
        /// Registered under the name OSDTitle, which the OSDTitle property reads and writes; the
        /// default value is the fixed title text.
        /// </summary>
        public static readonly DependencyProperty OSDTextProperty = DependencyProperty.Register("OSDTitle", typeof(string), typeof(SROSDView), new PropertyMetadata("智能引擎提醒您："));
        bool IsShowWing;
        Storyboard fadeIn;
        Storyboard fadeOut;
        Storyboard spreadwings;

        public SROSDView()
        {
            InitializeComponent();

        }

        public void InitOSDSetting(string osdCmd, PostionType pos, bool showWing)
        {
            LogHelper.WriteLog(string.Format("SR Rec OSDCmd: {0} pos: {1} showwing: {2}",osdCmd, pos, showWing));

            IsShowWing = showWing;
            fadeIn = FindResource("FadeIn_Storyboard") as Storyboard;
            fadeOut = FindResource("FadeOut_Storyboard") as Storyboard;
            // The three status commands use the second wing storyboard, while sr_ok and any other
            // command use the first.
            spreadwings = (osdCmd == "sr_cputhermal_status" || osdCmd == "sr_itsmode_status" || osdCmd == "sr_power_status") ? FindResource("SpreadWings_Storyboard2") as Storyboard : FindResource("SpreadWings_Storyboard") as Storyboard;

            // Every panel is collapsed and the wing height reset to 80, so a repeated call does
            // not keep an earlier panel or the taller ITS height.
            srCPU.Visibility = Visibility.Collapsed;
            srITS.Visibility = Visibility.Collapsed;
            srOK.Visibility = Visibility.Collapsed;
            srPower.Visibility = Visibility.Collapsed;

            osd_wing_height.Height = 80;

            SetPostion(pos);

            switch (osdCmd)
            {
                case "sr_ok":
                    srOK.Visibility = Visibility.Visible;
                    break;
                case "sr_power_status":
                    srPower.Visibility = Visibility.Visible;
                    break;
                case "sr_cputhermal_status":
                    srCPU.Visibility = Visibility.Visible;
                    break;
                case "sr_itsmode_status":
                    srITS.Visibility = Visibility.Visible;
                    osd_wing_height.Height = 100;

                    break;
                // An unknown command leaves every panel collapsed.
                default:
                    break;

            }


        }

        private bool SetPostion(PostionType pos)
        {

            // Only RIGHTTOP and RIGHTBOTTOM clear this flag. Every other position keeps the body
            // in column 0 and the wing in column 1, to its right.
            bool isRightSide = true;
            switch (pos)
            {
                case PostionType.RIGHTTOP:
                case PostionType.RIGHTBOTTOM:
                    isRightSide = false;
                    break;
                default:
                    break;
            }

            // Without a wing, the columns keep whatever layout the XAML or an earlier call gave
            // them.
            if (IsShowWing)
            {

                if (isRightSide)
                {
                    aaa.Width = GridLength.Auto;
                    bbb.Width = new GridLength(300);

                    osd_wing.HorizontalAlignment = HorizontalAlignment.Left;
                    Grid.SetColumn(osd_body, 0);
                    Grid.SetColumn(osd_wing, 1);
                }

                else
                {
                    // For the right positions, the body moves to column 1 and the right-aligned
                    // wing to column 0, so the wing extends to the left. In both branches, the
                    // 300-wide column is the one holding the wing.
                    aaa.Width = new GridLength(300);
                    bbb.Width = GridLength.Auto;

                    osd_wing.HorizontalAlignment = HorizontalAlignment.Right;
                    Grid.SetColumn(osd_body, 1);
                    Grid.SetColumn(osd_wing, 0);

                }

            }

            // Always returns true, and InitOSDSetting ignores the result.
            return true;
        }

        public string OSDTitle
        {
            get { return (string)GetValue(OSDTextProperty); }
            set { SetValue(OSDTextProperty, value); }
        }

        /// <summary>
        /// 动画出现
        /// </summary>
        public void ShowInOSD()
        {
            // Stopping both storyboards first restarts the sequence when a notice arrives
            // mid-animation. Before InitOSDSetting all three storyboards are null, so nothing
            // plays.
            fadeIn?.Stop();
            fadeOut?.Stop();
            fadeIn?.Begin();
        }

        private void FadeIn_Storyboard_Completed(object sender, EventArgs e)
        {
            if (IsShowWing)
            {
                spreadwings?.Begin();
            }
            else
            {
                fadeOut?.Begin();
            }
        }

        private void SpreadWings_Storyboard_Completed(object sender, EventArgs e)
        {

            fadeOut?.Begin();

        }

        private void osd_setting_Click(object sender, RoutedEventArgs e)
        {
            App.SendMsgToServer("showHome");
        }


        private void callSRView_Click(object sender, RoutedEventArgs e)
        {
            // Asks the server to open the home view at page F2001. The ITS button below does the
            // same with F1001.
            App.SendMsgToServer("showHomeCmd", "Page=F2001");
        }

        private void callITS_Click(object sender, RoutedEventArgs e)
        {
            App.SendMsgToServer("showHomeCmd", "Page=F1001");
        }
    }
}
