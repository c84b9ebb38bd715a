/*
 * Runs a three-step guide window as a chain of storyboards. Each step's storyboard plays, and then
 * a transition storyboard starts, either from a completion handler or from the next button. The
 * transition's completion handler advances _step, checks that step's button and starts the next
 * step's storyboard. _is_switch marks a running transition, so next-button clicks during one are
 * ignored. On step 3 the next button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PluginAPI;

namespace SmartKey.PopWindows {
    /// <summary>
    /// GuideAnimation.xaml 的交互逻辑
    /// </summary>
    public partial class GuideAnimation : Window {
        /// <summary>
        /// Every storyboard comes from a window resource. FindResource throws if a key is missing,
        /// and the `as` cast leaves the field null if the resource is not a Storyboard.
        /// </summary>
        private Storyboard _step1_storyboard, _step2_storyboard, _step3_storyboard, _step1_to_step2, _step2_to_step3;
        /// <summary>
        /// The current step, from 1 to 3. It changes only when a transition completes.
        /// </summary>
        private int _step = 1;
        /// <summary>
        /// True from the start of a transition until its completion handler runs.
        /// </summary>
        private bool _is_switch = false;
        public GuideAnimation() {
            InitializeComponent();
            // The design-time size is multiplied by the scale value, so a 400×300 window at scale
            // 1.5 becomes 600×450. That value is both the minimum and the starting size.
            double _scrale = AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * _scrale;
            this.MinHeight = this.Height * _scrale;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            _step1_storyboard = this.FindResource("_step1_Storyboard") as Storyboard;
            _step2_storyboard = this.FindResource("_step2_Storyboard") as Storyboard;
            _step3_storyboard = this.FindResource("_step3_Storyboard") as Storyboard;
            _step1_to_step2 = this.FindResource("_step1_to_step2") as Storyboard;
            _step2_to_step3 = this.FindResource("_step2_to_step3") as Storyboard;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            btn_step1.IsChecked = true;
            _step1_storyboard.Begin();
        }

        private void Storyboard_Completed(object sender, EventArgs e) {
            this.Dispatcher.Invoke(() => {
                // Topmost is set through the dispatcher, which runs the change on the window's UI
                // thread.
                Topmost = false;
            });
            _step1_to_step2.Begin();
            _is_switch = true;
        }

        private void Storyboard_Completed_1(object sender, EventArgs e) {
            _step = 2;
            _is_switch = false;
            _step2_storyboard.Begin();
            btn_step2.IsChecked = true;
        }

        private void Storyboard_Completed_2(object sender, EventArgs e) {
            _step2_to_step3.Begin();
            _is_switch = true;
        }

        private void Storyboard_Completed_3(object sender, EventArgs e) {
            _step = 3;
            _is_switch = false;
            // The button text changes once the last step is reached, because on step 3 a click
            // closes the window instead of advancing.
            btn_next.Content = "立即体验";
            _step3_storyboard.Begin();
            btn_step3.IsChecked = true;
        }

        /// <summary>
        /// A click cuts the current step's storyboard short and starts the transition at once.
        /// While _is_switch is set, the click does nothing.
        /// </summary>
        private void btn_next_Click(object sender, RoutedEventArgs e) {
            switch (_step) {
                case 1:
                    if (!_is_switch) {
                        _step1_storyboard.Stop();
                        _step1_to_step2.Begin();
                        _is_switch = true;
                    }
                    break;
                case 2:
                    if (!_is_switch) {
                        _step2_storyboard.Stop();
                        _step2_to_step3.Begin();
                        _is_switch = true;
                    }
                    break;
                case 3:
                    Close();
                    break;
                default:
                    break;
            }
        }
    }
}
