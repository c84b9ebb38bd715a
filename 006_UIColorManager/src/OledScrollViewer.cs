/*
 * Scrolls the content to follow the template's vertical scroll bar: after the template is applied,
 * a handler on the bar's value change moves the vertical offset to the bar's new value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UIColorManager
{
    [TemplatePart(Type = typeof(ScrollBar), Name = PART_VerticalScrollBar)]
    public class OledScrollViewer : ScrollViewer
    {
        const string PART_VerticalScrollBar = "PART_VerticalScrollBar";
        private ScrollBar _scroll_bar;
        private bool _is_bar;
        static OledScrollViewer()
        {
            // Makes WPF look up a default style keyed by this type instead of reusing the
            // ScrollViewer style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OledScrollViewer), new FrameworkPropertyMetadata(typeof(OledScrollViewer)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast yields null if the template has no such part or it is not a ScrollBar,
            // and then no handler is attached.
            _scroll_bar = GetTemplateChild(PART_VerticalScrollBar) as ScrollBar;
            if (_scroll_bar != null)
            {
                _scroll_bar.ValueChanged += _scroll_bar_ValueChanged;
            }
        }

        private void _scroll_bar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if(sender is ScrollBar scrollBar)
            {
                // Scrolls only when the offset differs from the bar's value, skipping requests for
                // a position already reached.
                if (VerticalOffset != scrollBar.Value)
                {
                    ScrollToVerticalOffset(scrollBar.Value);
                }
            }

        }
    }
}
