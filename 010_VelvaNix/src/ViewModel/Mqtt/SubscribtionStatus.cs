/*
 * Three states, List, Subscribe and Publish; unassigned values read as List.
 */
namespace VelvaNix.ViewModel.Mqtt
{
    public enum SubscribtionStatus
    {
        List,
        Subscribe,
        Publish
    }
}
