/*
 * Implements a pager with up and down buttons around a 1-based SelectedIndex that runs up to
 * MaxPage, and both properties bind two-way by default. A change to SelectedIndex, MaxPage or
 * IsShowButton calls SelectedIndexChange, which recomputes which buttons are visible. A click
 * wraps the index around its range and writes it back, which refreshes the buttons and pushes the
 * value to any binding. It then raises a bubbling UpClick or DownClick event that parents can
 * handle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartKey.UControl {
    /// <summary>
    /// SwitchButton.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchButton : UserControl {
        #region 属性
        /// <summary>
        /// 选中的索引
        /// </summary>
        public int SelectedIndex {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        // Using a DependencyProperty as the backing store for SelectedIndex.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(SwitchButton), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedIndexChanged));
        #region on选中索引改变
        private static void OnSelectedIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            // The pattern check makes sure the cast below only runs on an int.
            if (e.NewValue is int) {
                SwitchButton ctl = (SwitchButton)sender;
                ctl.SelectedIndex = (int)e.NewValue;
                // Whenever the index changes, the buttons are re-evaluated against the new index.
                ctl.SelectedIndexChange();
            }
        }
        #endregion
        /// <summary>
        /// 总页数
        /// </summary>
        public int MaxPage {
            get { return (int)GetValue(MaxPageProperty); }
            set { SetValue(MaxPageProperty, value); }
        }
        // Using a DependencyProperty as the backing store for MaxPage.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaxPageProperty =
            DependencyProperty.Register("MaxPage", typeof(int), typeof(SwitchButton), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMaxPageChanged));
        #region on总页数改变
        private static void OnMaxPageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            if (e.NewValue is int) {
                SwitchButton ctl = (SwitchButton)sender;
                ctl.MaxPage = (int)e.NewValue;
                // A new page count can change whether the down button applies. For example, index
                // 3 with a MaxPage that drops from 5 to 3 hides it.
                ctl.SelectedIndexChange();
            }
        }
        #endregion
        /// <summary>
        /// 是否显示按钮
        /// </summary>
        public bool IsShowButton {
            get { return (bool)GetValue(IsShowButtonProperty); }
            set { SetValue(IsShowButtonProperty, value); }
        }
        // Using a DependencyProperty as the backing store for IsShowButton.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsShowButtonProperty =
            DependencyProperty.Register("IsShowButton", typeof(bool), typeof(SwitchButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsShowButtonChanged));
        #region on是否显示按钮改变
        private static void OnIsShowButtonChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            if (e.NewValue is bool) {
                SwitchButton ctl = (SwitchButton)sender;
                ctl.IsShowButton = (bool)e.NewValue;
                // Turning IsShowButton off hides both buttons whatever the index is.
                ctl.SelectedIndexChange();
            }
        }
        #endregion
        #endregion
        #region 事件
        #region 向上点击事件
        /// <summary>
        /// 向上点击事件
        /// </summary>
        public static readonly RoutedEvent UpClickEvent = EventManager.RegisterRoutedEvent("UpClick",
           RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SwitchButton));
        /// <summary>
        /// The CLR event wraps AddHandler, so handlers attached in XAML or in code both receive the
        /// routed event.
        /// </summary>
        public event RoutedEventHandler UpClick {
            add { AddHandler(UpClickEvent, value); }
            remove { RemoveHandler(UpClickEvent, value); }
        }
        #endregion
        #region 向下点击事件
        /// <summary>
        /// 向下点击事件
        /// </summary>
        public static readonly RoutedEvent DownClickEvent = EventManager.RegisterRoutedEvent("DownClick",
           RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SwitchButton));
        public event RoutedEventHandler DownClick {
            add { AddHandler(DownClickEvent, value); }
            remove { RemoveHandler(DownClickEvent, value); }
        }
        #endregion
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public SwitchButton() {
            InitializeComponent();

            // Bindings in the control's XAML resolve against its own properties. Only the content
            // gets this DataContext, so bindings a parent sets on this control still resolve
            // against the inherited DataContext.
            ((FrameworkElement)this.Content).DataContext = this;
        }
        /// <summary>
        /// 索引改变
        /// </summary>
        private void SelectedIndexChange() {
            // Both buttons are reset to Hidden first, which keeps their layout space, and then
            // shown only where a move applies. With MaxPage 3, index 1 shows only down, index 3
            // shows only up, and with MaxPage 1 neither is shown.
            btn_up.Visibility = Visibility.Hidden;
            btn_down.Visibility = Visibility.Hidden;
            if (IsShowButton) {
                if (SelectedIndex > 1) {
                    btn_up.Visibility = Visibility.Visible;
                }
                if (SelectedIndex < MaxPage) {
                    btn_down.Visibility = Visibility.Visible;
                }
            }
        }

        #region 向上点击
        /// <summary>
        /// Moving up wraps and clamps the index. With MaxPage 5, index 1 goes to 5, an out-of-range
        /// 7 is clamped to 5, and 3 becomes 2.
        /// </summary>
        private void btn_up_Click(object sender, RoutedEventArgs e) {
            if (SelectedIndex <= 1) {
                SelectedIndex = MaxPage;
            }
            else if (SelectedIndex > MaxPage) {
                SelectedIndex = MaxPage;
            }
            else {
                SelectedIndex--;
            }

            // The event is raised after SelectedIndex is updated, so handlers read the new index.
            // It bubbles from this control up through its parents.
            RoutedEventArgs arg = new RoutedEventArgs(SwitchButton.UpClickEvent, this);
            this.RaiseEvent(arg);
        }
        #endregion
        #region 向下点击
        /// <summary>
        /// Moving down wraps and clamps the index. With MaxPage 5, index 5 goes to 1, 0 is clamped
        /// to 1, and 2 becomes 3. If MaxPage is 0 or less, the first branch always resets the index
        /// to 1.
        /// </summary>
        private void btn_down_Click(object sender, RoutedEventArgs e) {
            if (SelectedIndex >= MaxPage) {
                SelectedIndex = 1;
            }
            else if (SelectedIndex < 1) {
                SelectedIndex = 1;
            }
            else {
                SelectedIndex++;
            }

            RoutedEventArgs arg = new RoutedEventArgs(SwitchButton.DownClickEvent, this);
            this.RaiseEvent(arg);
        }
        #endregion

        #region 鼠标在按钮上
        private void UserControl_MouseEnter(object sender, MouseEventArgs e) {
        }
        #endregion
        #region 鼠标在按钮上
        private void UserControl_MouseLeave(object sender, MouseEventArgs e) {
        }
        #endregion
    }
}
