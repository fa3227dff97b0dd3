/*
 * Code-behind for a view exposing a bindable SelectedIndex that defaults to 0. Its change callback
 * writes the new value back and records the old one in _previousSelectedIndex.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View
{
    public partial class LiveMeasurementView : UserControl
    {
        public LiveMeasurementView()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(LiveMeasurementView),
                new FrameworkPropertyMetadata(0, SelectedIndexChanged));

        /// <summary>
        /// Updated only by the change callback, so it holds the value from before the latest
        /// change; it starts at 0.
        /// </summary>
        int _previousSelectedIndex;

        private static void SelectedIndexChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (sender is LiveMeasurementView c)
            {
                c.SelectedIndex = (int)e.NewValue;
                c._previousSelectedIndex = (int)e.OldValue;
            }
        }
    }
}
