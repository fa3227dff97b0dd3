using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.ViewModel;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for AllLiveMeasurementView.xaml
    /// </summary>
    public partial class AllLiveMeasurementView
    {
        #region C'toren

        /// <summary>
        /// The UserControl base type comes from the XAML root element of this partial class.
        /// </summary>
        public AllLiveMeasurementView()
        {
            InitializeComponent();

 
        }

        #endregion

        /// <summary>
        /// Opens the dialog for a new MQTT connection (MainWindow shows MqttSettingsWindow).
        /// </summary>
        private void CreateMqttButton_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new object(), ViewModelLocator.ShowWindowNewMqttConnection);
        }
    }
}
