/*
 * Code-behind for a UserControl that exposes an integer SelectedIndex dependency property, so XAML
 * can bind and style against it. Each change goes through a static callback that also records the
 * index held before the change.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Cymemex
{
    /// <summary>
    /// Interaction logic for CymemexLiveMeasurementView.xaml
    /// </summary>
    public partial class CymemexLiveMeasurementView : UserControl
    {
        private int _previousSelectedIndex;

        /// <summary>
        /// Registered with a default of 0. Every change of the value runs SelectedIndexChanged,
        /// which receives both the old and the new value.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int),
              typeof(CymemexLiveMeasurementView), new FrameworkPropertyMetadata(0, new PropertyChangedCallback(SelectedIndexChanged)));
        public CymemexLiveMeasurementView()
        {
            InitializeComponent();
        }
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        private static void SelectedIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var target = sender as CymemexLiveMeasurementView;
            if (target != null)
            {
                target.SetCurrentValue(SelectedIndexProperty, (int)e.NewValue);
                // Keeps the value held before the change; for example, moving from page 2 to page
                // 0 leaves 2 here.
                target._previousSelectedIndex = (int)e.OldValue;
            }
        }
    }
}
