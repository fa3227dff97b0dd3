// Stand-in for the test host: System.Windows.Forms.Application (see WindowsForms.csproj). As in
// WinForms, ExecutablePath is the file of the program's entry assembly; under the tests that is the
// test host's, in the folder the tests run from.
using System.Reflection;

namespace System.Windows.Forms
{
    public sealed class Application
    {
        private Application()
        {
        }

        public static string ExecutablePath => Assembly.GetEntryAssembly().Location;
    }
}
