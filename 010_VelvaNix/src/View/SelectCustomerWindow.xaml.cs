/*
 * Window defined in XAML that closes itself on the Escape key or on a messenger message.
 */
using VelvaNix.View.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelvaNix.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für SelectCustomerWindow.xaml
   /// </summary>
   public partial class SelectCustomerWindow: System.Windows.Window {
      public SelectCustomerWindow() {
         InitializeComponent();
         // Any object message sent through Messenger.Default with the ViewModelLocator.CloseWindow
         // token closes this window.
         Messenger.Default.Register<object>(this, ViewModelLocator.CloseWindow, (obj) => { Close(); });
         // PreviewKeyDown tunnels from the window down, so Escape closes it even when a focused
         // child would handle the key.
         PreviewKeyDown += (sender, e) => { if(e.Key == System.Windows.Input.Key.Escape) Close(); };
      }
   }
}
