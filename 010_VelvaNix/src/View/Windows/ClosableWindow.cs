/*
 * Base window that can be closed from elsewhere through an MVVM Light messenger token and, by
 * default, with the Escape key. The constructor first registers for the close message chosen by
 * CWindow and then hooks the key. Both paths end in OnClose, which subclasses may override.
 */
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.View.Windows
{
    public class ClosableWindow : System.Windows.Window
    {
        /// <summary>
        /// These virtual methods are called from the base constructor, so a subclass override runs
        /// before the subclass's own constructor body.
        /// </summary>
        public ClosableWindow(CWindow close = CWindow.First, CloseKey closeWith = CloseKey.Esc)
        {
            CloseWindow(close);
            CloseWithKey(closeWith);
        }
        /// <summary>
        /// closing the window via the keyboard, overwrite for a different key
        /// </summary>
        protected virtual void CloseWithKey(CloseKey closeWith)
        {
            CloseKey key = closeWith;
            switch (key)
            {
                case CloseKey.Esc:
                    // PreviewKeyDown tunnels from the window downward, so the window sees Escape
                    // before focused child controls handle it.
                    PreviewKeyDown += (object sender, KeyEventArgs e) =>
                    {
                        if (e.Key == Key.Escape)
                            OnClose(sender);
                    };
                    break;
            }
        }
        /// <summary>
        /// register the Window in the Messenger
        /// </summary>
        protected virtual void CloseWindow(CWindow close)
        {

            switch (close)
            {
                case CWindow.First:
                    // Any object sent with this token reaches every window registered under it,
                    // and each of those windows closes.
                    Messenger.Default.Register<object>(this, ViewModelLocator.CloseWindow, OnClose);
                    break;
                case CWindow.Second:
                    Messenger.Default.Register<object>(this, ViewModelLocator.CloseSecondWindow, OnClose);
                    break;
                // Any other CWindow value registers nothing, so only the key can close the window.
                default:
                    break;
            }
        }

        /// <summary>
        /// close the window
        /// </summary>
        protected virtual void OnClose(object sender)
        {
            Close();
        }
    }
}
