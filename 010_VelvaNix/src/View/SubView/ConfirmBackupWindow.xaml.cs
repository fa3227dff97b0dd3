/*
 * Window that, when closed, broadcasts a BackupCompletedMessage through the MVVM Light messenger
 * before the base close logic runs. It is constructed with the Esc close key.
 */
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.View.Windows;
using VelvaNix.ViewModel.SubViewModel;
using VelvaNix.Message;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für ConfirmBackupWindow.xaml
    /// </summary>
    public partial class ConfirmBackupWindow : ClosableWindow {
        public ConfirmBackupWindow()
            : base(Windows.CWindow.First, Windows.CloseKey.Esc) {
            InitializeComponent();
        }

        protected override void OnClose(object sender) {
            // The flag is true only when OnClose receives a null sender, and the message goes out
            // before base.OnClose runs.
            Messenger.Default.Send(new BackupCompletedMessage(sender == null));
            base.OnClose(sender);
        }
    }
}
