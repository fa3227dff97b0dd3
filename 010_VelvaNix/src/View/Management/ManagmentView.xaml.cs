/*
 * Animates four grid columns so that the column chosen by SelectedColumn is wide and its
 * neighbours shrink. A change to SelectedColumn, and the constructor, call UpdateColumnWidth. That
 * method works out the target star weights on a worker thread, then animates each column on the UI
 * thread from its previous weight to its new one. It then stores the new weights as the previous
 * ones, so the next change animates from where this one ended.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for ManagmentView.xaml
    /// </summary>
    public partial class ManagmentView : UserControl
    {
        /// <summary>
        /// Registered with no default value, so it starts at 0 and the first layout from the
        /// constructor widens Column0.
        /// </summary>
        public static readonly DependencyProperty SelectedColumnProperty = DependencyProperty.Register("SelectedColumn", typeof(int),
    typeof(ManagmentView), new FrameworkPropertyMetadata(SelectedColumnChangedCallback));
        public int SelectedColumn
        {
            get { return (int)GetValue(SelectedColumnProperty); }
            set { SetValue(SelectedColumnProperty, value); }
        }

        /// <summary>
        /// Runs on every change of SelectedColumn, whether it comes from a binding or from code.
        /// </summary>
        private static void SelectedColumnChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ManagmentView)
            {
                ((ManagmentView)d).UpdateColumnWidth();
            }
        }
        /// <summary>
        /// Star weights chosen by the latest SetActualWidth; each Previous property keeps the
        /// weights that the last animation reached.
        /// </summary>
        private int WidthColumn0 { get; set; }
        private int PreviousWidthColumn0 { get; set; }

        private int WidthColumn1 { get; set; }
        private int PreviousWidthColumn1 { get; set; }
        private int WidthColumn2 { get; set; }
        private int PreviousWidthColumn2 { get; set; }

        private int WidthColumn3 { get; set; }
        private int PreviousWidthColumn3 { get; set; }

        public ManagmentView()
        {
            InitializeComponent();
            UpdateColumnWidth();
        }

        /// <summary>
        /// SelectedColumn is read before Task.Run because a DependencyObject can only be read on
        /// its own thread. Values other than 0 to 3 leave all widths as they were.
        /// </summary>
        private System.Threading.Tasks.Task SetActualWidth()
        {
            var selected = SelectedColumn;
            return System.Threading.Tasks.Task.Run(() =>
            {
                switch (selected)
                {
                    case 0:
                        WidthColumn0 = 4;
                        WidthColumn1 = 0;
                        WidthColumn2 = 0;
                        WidthColumn3 = 0;
                        break;
                    case 1:
                        WidthColumn0 = 1;
                        WidthColumn1 = 4;
                        WidthColumn2 = 0;
                        WidthColumn3 = 0;
                        break;
                    case 2:
                        WidthColumn0 = 0;
                        WidthColumn1 = 1;
                        WidthColumn2 = 4;
                        WidthColumn3 = 0;
                        break;
                    case 3:
                        WidthColumn0 = 0;
                        WidthColumn1 = 0;
                        // A weight of -1 marks Column2 as collapsed. AnimateColumn shrinks it to 0
                        // and then switches it to Auto, so it stays visible beside Column3.
                        WidthColumn2 = -1;
                        WidthColumn3 = 4;
                        break;
                }
            });
        }

        /// <summary>
        /// Returns at once when the weight does not change. Going from selection 2 to 3 gives these
        /// animations: Column1 from 1 to 0, Column2 from 4 to -1 (shrink to 0, then Auto), and
        /// Column3 from 0 to 4. Column0 stays at 0 and does not animate.
        /// </summary>
        private void AnimateColumn(ColumnDefinition column, int from, int to)
        {

            if (from == to)
            {
                return;
            }
            var animation = new Animation.GridLengthAnimation();
            // A previous weight of -1 means the column was collapsed to Auto, so it grows again
            // from 0 stars.
            if (from < 0)
            {
                from = 0;
            }
            if (to < 0)
            {
                to = 0;
                // After the 500 ms shrink to zero stars finishes, a 2 ms animation sets the width
                // to Auto.
                animation.Completed += (object o, EventArgs i) =>
                {

                    var hide = new Animation.GridLengthAnimation();
                    hide.GridUnitType = GridUnitType.Auto;
                    hide.To = GridLength.Auto;
                    hide.Duration = new Duration(TimeSpan.FromMilliseconds(2));
                    column.BeginAnimation(ColumnDefinition.WidthProperty, hide);
                };
            }
            animation.GridUnitType = to == -1 ? GridUnitType.Auto : GridUnitType.Star;
            animation.From = new GridLength(from, GridUnitType.Star);
            animation.To = new GridLength(to, GridUnitType.Star);
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            column.BeginAnimation(ColumnDefinition.WidthProperty, animation);

        }
        private void AnimateToActualWidth()
        {
            AnimateColumn(Column0, PreviousWidthColumn0, WidthColumn0);
            AnimateColumn(Column1, PreviousWidthColumn1, WidthColumn1);
            AnimateColumn(Column2, PreviousWidthColumn2, WidthColumn2);
            AnimateColumn(Column3, PreviousWidthColumn3, WidthColumn3);
        }

        /// <summary>
        /// The code after the first await resumes on the UI thread, so the column animations and
        /// the toggle button are touched there. The Previous weights are copied only after the
        /// animations start, because AnimateToActualWidth needs the old values as its starting
        /// points.
        /// </summary>
        private async void UpdateColumnWidth()
        {
            await SetActualWidth();
            AnimateToActualWidth();
            await System.Threading.Tasks.Task.Run(() =>
            {
                PreviousWidthColumn0 = WidthColumn0;
                PreviousWidthColumn1 = WidthColumn1;
                PreviousWidthColumn2 = WidthColumn2;
                PreviousWidthColumn3 = WidthColumn3;
            });
            // Unchecks the left toggle button after every column change.
            toggleButtonLeft.IsChecked = false;
            
        }
    }
}
