namespace Logger
{
    /// <summary>
    /// The program's debug log (Database/SQLDBGeneric writes its errors here): a line in the log file
    /// of Tools.Helper.FileHelper, written while logging is switched on in the settings.
    /// </summary>
    public static class Logger
    {
        public static void Log(string text) => Log("VelvaNix", text);

        public static void Log(string category, string text) =>
            Tools.Helper.FileHelper.WriteToFile(text, category, "VelvaNix");
    }
}
