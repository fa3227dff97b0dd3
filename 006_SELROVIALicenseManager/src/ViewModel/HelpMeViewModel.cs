using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace SELROVIA.License.Manager.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class HelpMeViewModel : ViewModelBase
    {
        public string InfoText => Properties.Resources.HelpText;

        private RelayCommand _closeCommand;
        /// <summary>
        /// The command is created once on first access. HelpMeView closes on the "CloseHelp" token
        /// this sends.
        /// </summary>
        public RelayCommand CloseCommand =>
            _closeCommand ?? (_closeCommand = new RelayCommand(() => MessengerInstance.Send<string>(null, "CloseHelp")));

        /// <summary>
        /// Cleans up variables and command instances when the viewmodel gets switched away and
        /// garbage collected.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }
    }
}
