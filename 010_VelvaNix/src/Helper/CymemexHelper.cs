/*
 * Parses the command-line switches that start the program in one of several data-exchange modes,
 * and keeps the mode, input path and output path in static properties. HasCymemexArguments fills
 * these properties, RegisterCymemexViews then registers the views for that mode, and Write stores
 * result XML at the output path. MultiMeasurementRequest and MultiMeasurementFinished switch the
 * mode to InstrumentToPc for a while and then back, announcing each change through
 * StaticPropertyChanged. A lazily created Instance gives access to the instance methods, while the
 * state they work on is static and shared.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.ViewModel;

namespace VelvaNix.Helper
{
    public class CymemexHelper : INotifyPropertyChanged
    {
        private static CymemexHelper _instance;

        public static CymemexHelper Instance => _instance ?? (_instance = new CymemexHelper());

        public event PropertyChangedEventHandler PropertyChanged;
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        private const string DefaultOutputFile = "Result.xml";

        public static CymemexState Type { get; private set; }
        public static CymemexState ReturnType { get; private set; }
        public static string InputFile { get; private set; }
        public static string OutputFile { get; private set; }
        /// <summary>
        /// Checks only that both paths are non-empty. A missing required input yields a placeholder
        /// string and sets Error, and a path that could not be parsed yields null.
        /// </summary>
        public static bool IsValid => Type != CymemexState.None && !string.IsNullOrEmpty(InputFile) && !string.IsNullOrEmpty(OutputFile);
        public static bool Error { get; private set; }

        /// <summary>
        /// Shutdown is dispatched to the UI thread, so this can be called from worker threads.
        /// </summary>
        public void Close() => DispatcherHelper.CheckBeginInvokeOnUI(() => Application.Current.Shutdown());

        private static bool _multiMeasureRequested = false;
        public bool HasCymemexArguments(string[] args)
        {
            // Example: {"-s", "in.xml"} takes the two-argument branch. The input file must exist,
            // and because Path.GetDirectoryName("in.xml") is empty, the output resolves to
            // Result.xml in the current directory.
            switch (args?.Length)
            {
                case int count when count > 2:
                    Type = GetType(args[0]);
                    // An unknown switch leaves InputFile and OutputFile at their earlier values,
                    // but IsValid is still false because Type is None.
                    if (Type != CymemexState.None)
                    {
                        InputFile = GetPath(args[1], true);
                        OutputFile = GetPath(args[2]);
                    }
                    break;
                case 2:
                    Type = GetType(args[0]);
                    if (Type == CymemexState.InstrumentInfo)
                    {
                        // The info mode reads and writes the same file, and that file need not
                        // exist yet.
                        InputFile = GetPath(args[1]);
                        OutputFile = GetPath(args[1]);
                    }
                    else if (Type != CymemexState.None)
                    {
                        InputFile = GetPath(args[1], true);
                        OutputFile = GetPath(Path.Combine(Path.GetDirectoryName(args[1]), DefaultOutputFile));
                    }
                    break;
                default:
                    OutputFile = InputFile = string.Empty;
                    Type = CymemexState.None;
                    break;
            }
            return IsValid;
        }

        public void RegisterCymemexViews()
        {
            switch (Type)
            {
                case CymemexState.PcToInstrument:
                    ViewModelLocator.RegisterPcToInstrumentViews();
                    break;
                case CymemexState.InstrumentToPc:
                    ViewModelLocator.RegisterPcToInstrumentViews();
                    break;
                case CymemexState.SingleStart:
                    ViewModelLocator.RegisterSingleStartViews();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resolves the name to an absolute path. Any exception from FileInfo, such as one for an
        /// empty or malformed name, is swallowed and gives null.
        /// </summary>
        private string GetPath(string filename, bool fileExits = false)
        {
            try
            {
                FileInfo info = new FileInfo(filename);
                if (fileExits)
                {
                    if (info.Exists)
                    {
                        return info.FullName;
                    }
                    else
                    {
                        MessageBox.Show("File does not exist!");
                        Error = true;
                        return "doNotExits";
                    }
                }
                return info.FullName;
            }
            catch (Exception)
            {
            }
            return null;
        }

        private CymemexState GetType(string argument)
        {
            // Switches match case-insensitively, so "-S" and "-s" both select PcToInstrument.
            return (argument.ToLowerInvariant()) switch
            {
                "-o" => CymemexState.SingleStart,
                "-s" => CymemexState.PcToInstrument,
                "-r" => CymemexState.InstrumentToPc,
                "-i" => CymemexState.InstrumentInfo,
                _ => CymemexState.None,
            };
        }

        internal bool Write(string xmlData)
        {
            if (OutputFile != null)
            {
                // Creates the target folder if needed, then overwrites any existing file.
                if (!Directory.Exists(Path.GetDirectoryName(OutputFile))) Directory.CreateDirectory(Path.GetDirectoryName(OutputFile));
                File.WriteAllText(OutputFile, xmlData);
                return true;
            }
            return false;
        }

        public void MultiMeasurementRequest()
        {
            // The flag turns repeated requests into no-ops, so ReturnType keeps the mode from
            // before the first request rather than InstrumentToPc.
            if (_multiMeasureRequested) return;
            _multiMeasureRequested = true;
            ReturnType = Type;
            Type = CymemexState.InstrumentToPc;
            RaiseStaticPropertyChanged(nameof(Type));
        }

        public void MultiMeasurementFinished()
        {
            // Without a pending request there is no earlier mode to restore.
            if (!_multiMeasureRequested) return;
            _multiMeasureRequested = false;
            Type = ReturnType;
            ReturnType = CymemexState.None;
            RaiseStaticPropertyChanged(nameof(Type));
        }

        private void RaisePropertyChanged(string PropertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));

        public static void RaiseStaticPropertyChanged(string PropertyName) => StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(PropertyName));
    }
}
