// Stand-in for the test host: WPF's Microsoft.Win32.FileDialog (see PresentationFramework.csproj),
// with the members the program's tested paths set and read.
namespace Microsoft.Win32
{
    public abstract class FileDialog : CommonDialog
    {
        public string FileName { get; set; } = string.Empty;

        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public bool RestoreDirectory { get; set; }

        public string Title { get; set; }

        public bool ValidateNames { get; set; }
    }
}
