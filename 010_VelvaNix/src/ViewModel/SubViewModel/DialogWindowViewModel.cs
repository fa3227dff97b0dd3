/*
 * Holds the text and caption of a simple message dialog, both set once in the constructor, and an
 * OK command that closes it by sending a CloseWindow message.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class DialogWindowViewModel : ViewModelBase
    {
        public DialogWindowViewModel(string message, string caption)
        {
            Message = message;
            Caption = caption;
        }

        public string Message { get; private set; }
        public string Caption { get; private set; }

        public RelayCommand OKCommand
        {
            get
            {
                return new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow));
            }
        }
    }
}
