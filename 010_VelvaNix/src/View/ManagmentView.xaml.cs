/*
 * Code-behind for a four-column view in which the bindable SelectedColumn decides how the grid
 * columns share space. Each change, and construction with the default 0, runs UpdateColumnWidth.
 * SetActualWidth picks star weights for all four columns, and AnimateColumn tweens each changed
 * column from its previous weight over 500 ms. The targets are then stored as the previous weights
 * for the next change. A negative weight marks a column that shrinks to zero and is then switched
 * to Auto sizing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VelvaNix.Animation;
using VelvaNix.View.SubView;

namespace VelvaNix.View
{
    public partial class ManagmentView : UserControl
    {
        public ManagmentView()
        {
            this.InitializeComponent();

            UpdateColumnWidth();
        }

        public int SelectedColumn
        {
            get => (int)GetValue(SelectedColumnProperty);
            set => SetValue(SelectedColumnProperty, value);
        }

        public static readonly DependencyProperty SelectedColumnProperty =
            DependencyProperty.Register("SelectedColumn", typeof(int), typeof(ManagmentView),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(SelectedColumnChangedCallback)));

        private static void SelectedColumnChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManagmentView)?.UpdateColumnWidth();
        }

        /// <summary>
        /// Target star weights come from SetActualWidth; each Previous counterpart holds the target
        /// of the last update, and all of them start at 0.
        /// </summary>
        private int WidthColumn0 { get; set; }

        private int PreviousWidthColumn0 { get; set; }

        private int WidthColumn1 { get; set; }

        private int PreviousWidthColumn1 { get; set; }

        private int WidthColumn2 { get; set; }

        private int PreviousWidthColumn2 { get; set; }

        private int WidthColumn3 { get; set; }

        private int PreviousWidthColumn3 { get; set; }

        private void SetActualWidth()
        {
            // The selected column gets 4 and its left neighbour gets 1, a 4:1 share; for 3, column
            // 2 gets -1 so it ends at Auto instead. Values outside 0 to 3 leave the previous
            // targets unchanged.
            switch (SelectedColumn)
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
                    WidthColumn2 = -1;
                    WidthColumn3 = 4;
                    break;
            }
        }

        private void AnimateColumn(ColumnDefinition column, int from, int to)
        {
            // Unchanged weights start no animation, so a column already at Auto after a -1 target
            // stays Auto while its target remains -1.
            if (from == to)
            {
                return;
            }

            GridLengthAnimation animation = new GridLengthAnimation();

            // Path column "fallen" to auto
            if (from < 0)
            {
                // A column left at Auto by an earlier -1 target restarts its tween from zero
                // stars.
                from = 0;
            }

            if (to < 0)
            {
                // Example, SelectedColumn 2 to 3: Column2 goes from 4 to -1, tweens from 4 stars
                // to 0, then the Completed handler switches it to Auto with a 2 ms animation.
                to = 0;
                animation.Completed += (Object o, EventArgs i) =>
                  {
                      // Resets the Width to auto after the animation was completed
                      GridLengthAnimation gla = new GridLengthAnimation()
                      {
                          GridUnitType = GridUnitType.Auto,
                          To = GridLength.Auto,
                          Duration = new Duration(TimeSpan.FromMilliseconds(2))
                      };
                      column.BeginAnimation(ColumnDefinition.WidthProperty, gla);
                  };
            }

            animation.GridUnitType = to != -1 ? GridUnitType.Star : GridUnitType.Auto;
            animation.From = new GridLength(from, GridUnitType.Star);
            animation.To = new GridLength(to, GridUnitType.Star);
            // From is the previous target, not the current animated width, so a change during a
            // running tween jumps to that target first.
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

        private void UpdateColumnWidth()
        {
            SetActualWidth();
            AnimateToActualWidth();

            // These are stored only after the animations start, because AnimateToActualWidth reads
            // the old values as each tween's starting point.
            PreviousWidthColumn0 = WidthColumn0;
            PreviousWidthColumn1 = WidthColumn1;
            PreviousWidthColumn2 = WidthColumn2;
            PreviousWidthColumn3 = WidthColumn3;

            toggleButtonLeft.IsChecked = false;
        }
    }
}
