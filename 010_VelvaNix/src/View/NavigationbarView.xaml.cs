/*
 * Code-behind for a navigation bar exposing a bindable SelectedIndex that defaults to 0. On each
 * change the callback writes the new value back and keeps the prior value in
 * previousSelectedIndex.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View
{
    /// <summary>
    /// NavigationbarView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationbarView : UserControl
    {
        public NavigationbarView()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(NavigationbarView),
                new FrameworkPropertyMetadata(0, SelectedIndexChanged));

        /// <summary>
        /// Set only by SelectedIndexChanged, so it holds the value from before the latest change;
        /// it starts at 0.
        /// </summary>
        int previousSelectedIndex;

        private static void SelectedIndexChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on NavigationbarView's property, so the sender is
            // this control type.
            NavigationbarView c = sender as NavigationbarView;
            c.SelectedIndex = (int)e.NewValue;
            c.previousSelectedIndex = (int)e.OldValue;
        }
    }
}
