using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Tools.Helper
{
    /// <summary>
    /// Debug log of the Modbus communication: one text file per connection in the temp folder
    /// (VelvaNix/&lt;name&gt;.log), written only while logging is switched on.
    /// </summary>
    public static class FileHelper
    {
        private static readonly object _locker = new object();

        public static bool IsLogEnabled { get; private set; }

        /// <summary>
        /// Switches the log on or off and returns whether it is on.
        /// </summary>
        public static Task<bool> ToogleLog() => Task.FromResult(IsLogEnabled = !IsLogEnabled);

        public static void WriteToFile(string text, string category, string name)
        {
            if (!IsLogEnabled)
                return;
            var fileName = new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            var file = Path.Combine(Path.GetTempPath(), "VelvaNix", fileName + ".log");
            // Written on the thread pool like the TCP master's log, so a slow disk does not hold up
            // the Modbus reads.
            Task.Run(() =>
            {
                lock (_locker)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.AppendAllText(file, $"{DateTime.Now:dd.MM.yyyy HH:mm:ss,fff} {category}: {text}{Environment.NewLine}");
                }
            });
        }
    }
}
