using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SELROVIA.CustomControls
{
    /// <summary>
    /// Edits a time span (Value) as text, e.g. "00:01:30" or "1.00:00:00" for one day. A text that
    /// is no time span leaves Value as it was and marks the box invalid.
    /// </summary>
    public class TimeControl : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(TimeSpan), typeof(TimeControl),
                new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public TimeControl()
        {
            var textBox = new TextBox();
            textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Value))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                ValidatesOnExceptions = true
            });
            Content = textBox;
        }

        public TimeSpan Value
        {
            get => (TimeSpan)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    /// <summary>
    /// A TimeControl for spans of minutes and hours (the graph's time axis).
    /// </summary>
    public class TimeControlMMHH : TimeControl
    {
    }

    /// <summary>
    /// A TimeControl for spans of hours and days (the longest protocol).
    /// </summary>
    public class TimeControlDDHH : TimeControl
    {
    }
}
