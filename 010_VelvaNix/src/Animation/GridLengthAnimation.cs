/*
 * Animates a WPF GridLength property. Each frame's value comes only from the From, To and
 * GridUnitType dependency properties; the animation system's default origin and destination are
 * ignored, so both ends must be set.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace VelvaNix.Animation
{
    /// <summary>
    /// Animates a GridLength (a column width) from From to To. With GridUnitType Star the value
    /// moves linearly between the two star weights; with Auto it is To at once.
    /// </summary>
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        /// <summary>
        /// Star is the default, so an animation that never sets GridUnitType interpolates.
        /// </summary>
        public static readonly DependencyProperty GridUnitTypeProperty =
            DependencyProperty.Register("GridUnitType", typeof(GridUnitType), typeof(GridLengthAnimation),
                new PropertyMetadata(GridUnitType.Star));

        public GridLength From
        {
            get => (GridLength)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public GridLength To
        {
            get => (GridLength)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }

        public GridUnitType GridUnitType
        {
            get => (GridUnitType)GetValue(GridUnitTypeProperty);
            set => SetValue(GridUnitTypeProperty, value);
        }

        public override Type TargetPropertyType => typeof(GridLength);

        protected override Freezable CreateInstanceCore() => new GridLengthAnimation();

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            if (GridUnitType == GridUnitType.Auto)
            {
                return To;
            }

            // A clock without progress counts as finished, so the column shows To.
            var progress = animationClock.CurrentProgress ?? 1d;
            // The result takes GridUnitType's unit, not the unit of From or To. For example, From
            // 1*, To 3* and progress 0.25 give 1 + (3 − 1) × 0.25 = 1.5*.
            return new GridLength(From.Value + (To.Value - From.Value) * progress, GridUnitType);
        }
    }
}
