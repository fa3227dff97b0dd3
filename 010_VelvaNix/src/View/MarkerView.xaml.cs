/*
 * Marker-entry window for a running measurement. It turns Return, plus and minus key presses into
 * messenger broadcasts that are handled elsewhere, and it accepts only digits in its number input.
 * The constructor queues window activation and comment-box focus for idle time, and the window
 * closes itself when a "MeasurementStopped" string message arrives.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VelvaNix.Helper;
using VelvaNix.View;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.ViewModel.Windows;

namespace VelvaNix.View {
    /// <summary>
    ///     Interaction logic for MarkerView.xaml
    /// </summary>
    public partial class MarkerView : System.Windows.Window {
        public MarkerView() {
            InitializeComponent();

            // This runs after InitializeComponent, so in this mode it overrides any window state
            // set in the XAML.
            if (MarkerHelper.IsDuotecMode)            
                WindowState = WindowState.Normal;
            

            // ApplicationIdle holds both actions until loading and layout have finished; since
            // both are queued at the same priority, activation runs before focus moves to
            // txtComment.
            Action activate = () => Activate();
            Dispatcher.BeginInvoke(activate, DispatcherPriority.ApplicationIdle);

            Action setFocus = () => txtComment.Focus();
            Dispatcher.BeginInvoke(setFocus, DispatcherPriority.ApplicationIdle);

            // The payload is ignored; CheckBeginInvokeOnUI moves Close onto the UI thread if the
            // message arrives from another thread.
            Messenger.Default.Register<string>(this, "MeasurementStopped", (dummydata) => {
                DispatcherHelper.CheckBeginInvokeOnUI(() => Close());
            });
        }

        /// <summary>
        ///     Input of numbers only
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e) {
            // The pattern matches any non-digit character, so input such as "1a" is rejected and
            // "12" passes.
            var regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        ///     Plus key creates Marker
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                // Return is handled every time, even when no message is sent, so it never reaches
                // the focused control.
                case Key.Return: {
                        var vm = SimpleIoc.Default.GetInstance<MarkerViewModel>();
                        if (vm.IsAdvancedMarkerViewVisible)
                            Messenger.Default.Send(0, "PLUS_Key_pressed");
                        e.Handled = true;
                    }

                    break;
                case Key.Add: 
                // When marker is created in the comment - don't send the Message
                    if (!txtComment.IsFocused)
                    {
                        Messenger.Default.Send(0, "PLUS_Key_pressed");
                        e.Handled = true;
                    }
                    break;
                // Same rule as Add: while txtComment has focus, the minus key goes into the
                // comment instead of sending a message.
                case Key.Subtract: {
                        if (!txtComment.IsFocused)
                        {
                            Messenger.Default.Send(0, "MINUS_Key_pressed");
                            e.Handled = true;
                        }

                    }
                    break;
            }
        }

        /// <summary>
        ///     When new text entered, automatic scroll down
        /// </summary>
        private void txtDataFile_TextChanged(object sender, TextChangedEventArgs e) {
            ((TextBox)sender).ScrollToEnd();
        }
    }
}
