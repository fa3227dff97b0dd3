using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Common
{
    /// <summary>
    /// Interaction logic for LogoCymemex.xaml
    /// </summary>
    public partial class LogoCymemex : Border
    {
        /// <summary>
        /// This derives from Border, so the XAML root must be a Border.
        /// </summary>
        public LogoCymemex()
        {
            InitializeComponent();
        }
    }
}
