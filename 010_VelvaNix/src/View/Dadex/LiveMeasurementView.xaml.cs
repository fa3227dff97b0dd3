/*
 * A user control that loads its layout from XAML and exposes a bindable SelectedIndex, defaulting
 * to 0. Each change of that value also records the index it replaced.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Dadex
{
    public partial class LiveMeasurementView : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// It is registered with a default of 0, and each change runs SelectedIndexChanged. For
        /// example, going from 0 to 2 leaves 2 as the current value and stores 0 as the previous
        /// one.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex",
            typeof (int), typeof (LiveMeasurementView), new FrameworkPropertyMetadata(0, SelectedIndexChanged));
        #endregion

        #region Property(s)

        public int SelectedIndex
        {
            get { return (int) GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        #endregion
        #region Event(s)

        private static void SelectedIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered by a cast, and senders of any
            // other type are ignored.
            var uc = sender as LiveMeasurementView;
            if (uc != null)
            {
                // SetCurrentValue keeps any existing binding on the property rather than replacing
                // it, as SetValue would.
                uc.SetCurrentValue(SelectedIndexProperty, (int) e.NewValue);
                // The old value is kept on the instance so the index that was left stays known
                // after the switch.
                uc._previousSelectedIndex = (int) e.OldValue;
            }
        }

        #endregion

        private int _previousSelectedIndex;
        public LiveMeasurementView()
        {
            InitializeComponent();
        }
    }
}
