using VelvaNix.View.Windows;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for AddModbusCommentWindow.xaml: the comment dialog MainWindow opens for a
    /// confirmed measurement that is not a DADEx one.
    /// </summary>
    public partial class AddModbusCommentWindow : ClosableWindow
    {
        /// <summary>
        /// Like AddCommentWindow: CWindow.Second and no close key.
        /// </summary>
        public AddModbusCommentWindow()
            : base(CWindow.Second, CloseKey.None)
        {
            InitializeComponent();
        }
    }
}
