// Stand-in for the test host: WPF's System.Windows.Input.Mouse (see PresentationCore.csproj). As in
// WPF, the override cursor belongs to the input manager of the calling thread's dispatcher, so each
// thread has its own; nothing is drawn.
using System;

namespace System.Windows.Input
{
    public static class Mouse
    {
        [ThreadStatic]
        private static Cursor _overrideCursor;

        /// <summary>
        /// The cursor shown over the whole program, or null for the cursors of the elements.
        /// </summary>
        public static Cursor OverrideCursor
        {
            get => _overrideCursor;
            set => _overrideCursor = value;
        }
    }
}
