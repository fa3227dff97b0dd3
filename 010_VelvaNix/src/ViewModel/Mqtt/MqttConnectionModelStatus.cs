/*
 * Two states, Edit and Show; an unassigned value reads as Edit.
 */
namespace VelvaNix.ViewModel.Mqtt
{
    public enum MqttConnectionModelStatus
    {
        Edit,
        Show
    }
}
