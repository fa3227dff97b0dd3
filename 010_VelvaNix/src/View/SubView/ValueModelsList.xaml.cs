/*
 * Places one toggle button on the left or right of a list, as set by the Position dependency
 * property. On each change the callback swaps which toggle is visible, moves the checked state to
 * it, then calls any handler stored in PositionChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelvaNix.ViewModel;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for ValueModelsList.xaml
    /// </summary>
    public partial class ValueModelsList : UserControl
    {
        public enum PositionState { Left, Right };

        /// <summary>
        /// WPF calls OnPositionChanged only when the effective value of Position actually changes.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
                DependencyProperty.Register("Position", typeof(PositionState), typeof(ValueModelsList),
                        new UIPropertyMetadata(OnPositionChanged));

        /// <summary>
        /// The handler is stored as a dependency property, so it is assigned rather than added with
        /// +=.
        /// </summary>
        public static readonly DependencyProperty PositionChangedProperty =
                DependencyProperty.Register("PositionChanged", typeof(EventHandler), typeof(ValueModelsList));

        public PositionState Position
        {
            get => (PositionState) GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public EventHandler PositionChanged
        {
            get => (EventHandler) GetValue(PositionChangedProperty);
            set => SetValue(PositionChangedProperty, value);
        }

        public ValueModelsList()
        {
            InitializeComponent();
        }

        private static void OnPositionChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            var mL = obj as ValueModelsList;

            switch ( mL.Position )
            {
                case PositionState.Left:
                    mL.toggleButtonRight.Visibility = Visibility.Hidden;
                    // Copy the checked state before clearing the old button, or it is lost. For
                    // example, going from Right to Left with the right toggle checked leaves only
                    // the left one checked.
                    mL.toggleButtonLeft.IsChecked = mL.toggleButtonRight.IsChecked;
                    mL.toggleButtonRight.IsChecked = false;
                    mL.toggleButtonLeft.Visibility = Visibility.Visible;
                    break;
                case PositionState.Right:
                    mL.toggleButtonRight.Visibility = Visibility.Visible;
                    mL.toggleButtonLeft.Visibility = Visibility.Hidden;
                    mL.toggleButtonRight.IsChecked = mL.toggleButtonLeft.IsChecked;
                    mL.toggleButtonLeft.IsChecked = false;
                    break;
            }

            // This runs after both buttons are updated, so handlers see the final state. A null
            // handler is skipped.
            mL.PositionChanged?.Invoke(obj, EventArgs.Empty);
        }
    }
}
