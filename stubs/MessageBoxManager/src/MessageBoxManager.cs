// Stand-in for System.Windows.Forms.MessageBoxManager (see MessageBoxManager.csproj): relabels the
// Retry and Cancel buttons of message boxes shown on the registering thread.
using System.Runtime.InteropServices;
using System.Text;

namespace System.Windows.Forms
{
    public static class MessageBoxManager
    {
        private const int WH_CALLWNDPROCRET = 12;
        private const int WM_INITDIALOG = 0x0110;
        private const int IDCANCEL = 2;
        private const int IDRETRY = 4;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetDlgItemText(IntPtr hDlg, int nIDDlgItem, string lpString);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        private static readonly HookProc Proc = OnHook;

        [ThreadStatic]
        private static IntPtr _hook;

        /// <summary>
        /// Only the Retry and Cancel buttons get new texts in this stub. The MessageBoxManager it
        /// imitates also offers OK, Abort, Ignore, Yes and No labels. Here those buttons keep the
        /// captions the system gives them.
        /// </summary>
        public static string Retry = "&Retry";
        public static string Cancel = "Cancel";

        /// <summary>
        /// Hooks the calling thread; a second call without Unregister is refused.
        /// </summary>
        public static void Register()
        {
            if (_hook != IntPtr.Zero)
                throw new NotSupportedException("One hook per thread allowed.");
            _hook = SetWindowsHookEx(WH_CALLWNDPROCRET, Proc, IntPtr.Zero, GetCurrentThreadId());
        }

        public static void Unregister()
        {
            if (_hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_hook);
                _hook = IntPtr.Zero;
            }
        }

        /// <summary>
        /// When a dialog box ("#32770", the class of MessageBox) has been initialised, its buttons
        /// get the texts set above.
        /// </summary>
        private static IntPtr OnHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var msg = (CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
                if (msg.message == WM_INITDIALOG)
                {
                    var className = new StringBuilder(10);
                    GetClassName(msg.hwnd, className, className.Capacity);
                    if (className.ToString() == "#32770")
                    {
                        SetDlgItemText(msg.hwnd, IDRETRY, Retry);
                        SetDlgItemText(msg.hwnd, IDCANCEL, Cancel);
                    }
                }
            }
            return CallNextHookEx(_hook, nCode, wParam, lParam);
        }
    }
}
