using CommandCommunication.SelectedControl;

namespace VelvaNix.Helper
{
    /// <summary>
    /// Sent to ValueSettingViewModel to open the value settings of a control on a tab.
    /// </summary>
    public class ValueSettingsParameter
    {
        public BaseSelectedControl SelectedControl { get; set; }

        public int SelectedIndex { get; set; }
    }
}
