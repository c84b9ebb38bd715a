/*
 * Implements a WPF user control that acts as a multi-state button. Each state pairs an image from
 * LstSource with a label from LstText, and SelectionItem says which pair is active.
 * SelectionItemChange keeps that index within the lists and copies the matching image into Source.
 * It also builds MyToolTip from Title and the label. Each click moves to the next state, wrapping
 * to the first after the last, then raises a bubbling Click routed event for the host. Hovering
 * opens a popup that shows the tooltip text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using PluginAPI;

namespace SmartKey.UControl
{
    /// <summary>
    /// FunctionButton.xaml 的交互逻辑
    /// 自定义控件
    /// </summary>
    public partial class FunctionButton : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Gives the XAML content its bindings before any property callbacks need the visual tree.
        /// </summary>
        public FunctionButton()
        {
            InitializeComponent();
            // The XAML bindings to Source, Text and MyToolTip resolve against this control's own
            // properties. Only the content gets this DataContext, so bindings a host sets on this
            // control still resolve against the host's inherited DataContext.
            ((FrameworkElement)Content).DataContext = this;
        }
        #region 依赖属性
        /// <summary>
        /// Defaults to -1, which means no state is chosen yet. It binds two-way by default, so the
        /// index a click produces flows back to a bound source. Every change of the value runs
        /// SelectionItemChange through the callback.
        /// </summary>
        public static readonly DependencyProperty SelectionItemProperty = DependencyProperty.Register("SelectionItem", typeof(int), typeof(FunctionButton), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionItemChanged));
        private static void OnSelectionItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int)
            {
                FunctionButton btn = (FunctionButton)sender;
                // Writing back the value the property already holds is not an effective change, so
                // WPF does not call this callback again from here.
                btn.SelectionItem = (int)e.NewValue;
                // Refreshes the image and tooltip for the new index whenever it is changed from
                // code, from a binding or from a click.
                btn.SelectionItemChange();
            }
        }
        public int SelectionItem
        {
            get { return (int)GetValue(SelectionItemProperty); }
            set { SetValue(SelectionItemProperty, value); }
        }

        /// <summary>
        /// 控件赋值-无默认数据
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource),
            typeof(FunctionButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSourceChanged));
        /// <summary>
        /// Like the other value callbacks below, it only assigns the property's current value to
        /// itself. Values of the wrong type, including null, are ignored.
        /// </summary>
        private static void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ImageSource)
            {
                FunctionButton img = (FunctionButton)sender;
                img.Source = e.NewValue as ImageSource;
            }
        }
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// List图片赋值
        /// </summary>
        public static readonly DependencyProperty LstSourceProperty = DependencyProperty.Register("LstSource", typeof(List<ImageSource>), typeof(FunctionButton), 
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLstSourceChanged));
        /// <summary>
        /// Replacing the list does not re-run SelectionItemChange. The shown image changes only
        /// when SelectionItem later changes or the button is clicked.
        /// </summary>
        private static void OnLstSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is List<ImageSource>)
            {
                FunctionButton tgv = (FunctionButton)sender;
                tgv.LstSource = e.NewValue as List<ImageSource>;
            }
        }
        /// <summary>
        /// Holds one image per state and must be the same length as LstText.
        /// </summary>
        public List<ImageSource> LstSource
        {
            get { return (List<ImageSource>)GetValue(LstSourceProperty); }
            set { SetValue(LstSourceProperty, value); }
        }
        /// <summary>
        /// 控件赋值-无默认文本
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FunctionButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,OnTextChanged));
        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string)
            {
                FunctionButton txt = (FunctionButton)sender;
                txt.Text = e.NewValue.ToString();
            }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// List文本赋值
        /// </summary>
        public static readonly DependencyProperty LstTextProperty = DependencyProperty.Register("LstText", typeof(List<string>), typeof(FunctionButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, FunctionButton.OnLstTextChanged));
        private static void OnLstTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is List<string>)
            {
                FunctionButton tgv = (FunctionButton)sender;
                tgv.LstText = e.NewValue as List<string>;
            }
        }
        public List<string> LstText
        {
            get { return (List<string>)GetValue(LstTextProperty); }
            set { SetValue(LstTextProperty, value); }
        }

        /// <summary>
        /// 控件赋值-MyToolTip提示框内容
        /// </summary>
        public static readonly DependencyProperty MyToolTipProperty = DependencyProperty.Register("MyToolTip", typeof(string), typeof(FunctionButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMyToolTipChanged));

        private static void OnMyToolTipChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string)
            {
                FunctionButton txt = (FunctionButton)sender;
                txt.MyToolTip = e.NewValue.ToString();
            }
        }

        public string MyToolTip
        {
            get { return (string)GetValue(MyToolTipProperty); }
            set { SetValue(MyToolTipProperty, value); }
        }
        /// <summary>
        /// 控件赋值-无默认标题
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FunctionButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTitleChanged));
        private static void OnTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string)
            {
                FunctionButton txt = (FunctionButton)sender;
                txt.Title = e.NewValue.ToString();
            }
        }
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// 控件赋值-无默认PluginID
        /// </summary>
        public static readonly DependencyProperty PluginIDProperty = DependencyProperty.Register("PluginID", typeof(string), typeof(FunctionButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPluginIDChanged));
        /// <summary>
        /// Unlike the other callbacks, this one checks the sender type before using it.
        /// </summary>
        private static void OnPluginIDChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FunctionButton funcbtn)
            {
                if (e.NewValue is string)
                {
                    funcbtn.PluginID = e.NewValue.ToString();
                }
            }
        }
        public string PluginID
        {
            get { return (string)GetValue(PluginIDProperty); }
            set { SetValue(PluginIDProperty, value); }
        }

        #endregion

        #region 暴露事件
        /// <summary>
        /// Is registered with a bubbling strategy, so ancestors of the control can also handle the
        /// click.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FunctionButton));
        public event RoutedEventHandler Click
        {
            add { this.AddHandler(ClickEvent, value); }
            remove { this.RemoveHandler(ClickEvent, value); }
        }
        #endregion

        /// <summary>
        /// Does nothing until both lists are set. When their counts differ it logs the mismatch and
        /// leaves Source and MyToolTip unchanged.
        /// </summary>
        public void SelectionItemChange()
        {
            if (this.LstText == null || this.LstSource == null)
            {
                return;
            }

            if (this.LstText.Count != this.LstSource.Count)
            {
                LogHelper.WriteLog("FunctionButton " + this.Title + " = LstSource != LstText");
                return;
            }
            else if(this.LstText.Count>0)
            {
                // Clamping assigns SelectionItem, which runs this method again through the
                // callback with the corrected index before the lines below use it. For example,
                // with 3 entries an index of -1 becomes 0 and an index of 5 becomes 2.
                if(this.SelectionItem<0)
                {
                    this.SelectionItem = 0;
                }

                if(this.SelectionItem >= this.LstText.Count)
                {
                    this.SelectionItem = this.LstText.Count - 1;
                }
                this.Source = LstSource[SelectionItem];
                // With Title "Mode" and label "Fast", the tooltip becomes "Mode：Fast", joined with
                // a full-width colon.
                this.MyToolTip = this.Title + "：" + this.LstText[SelectionItem];
            }
        }

        //按钮-自定义事件
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A click with either list missing is logged and returns early, so it neither changes
            // the state nor raises Click.
            if (this.LstSource == null || this.LstText == null)
            {
                LogHelper.WriteLog("FunctionButton " + this.Title + " = null");
                return;
            }

            // Counts the labels, not the images. A mismatch in size is caught later by
            // SelectionItemChange.
            int imgCount = this.LstText.Count;
            
            // Cycles through the states. With 3 entries the index goes 0 → 1 → 2 → 0, and the
            // default -1 goes to 0 on the first click. With an empty list, imgCount is 0, so the
            // index is set to 0 and SelectionItemChange then does nothing.
            if (this.SelectionItem < imgCount - 1)
            {
                this.SelectionItem++;
            }
            else
            {
                this.SelectionItem = 0;
            }
            // The change callback may already have applied the new index. Calling the method again
            // repeats the same assignments.
            SelectionItemChange();

            //点击事件Click对外暴露
            RoutedEventArgs newEventArgs = new RoutedEventArgs(FunctionButton.ClickEvent, this);
            // Is raised after the new state is applied, so handlers already see the updated
            // SelectionItem and Source.
            this.RaiseEvent(newEventArgs);
        }

        //悬停按钮后弹出popup提示框
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Opens the popup declared in the XAML, which shows the tooltip text.
            this.popup.IsOpen = true;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Closes the popup when the pointer leaves the control, so it stays open only while
            // the pointer is over the control.
            this.popup.IsOpen = false;
        }
    }
}
