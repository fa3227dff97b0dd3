/*
 * Eight display modes for an item; Visible, the first, is the default zero value.
 */
namespace CommandCommunication.SelectedControl
{
    public enum ItemVisibility
    {
        Visible,
        Hide,
        Table,
        Graph,
        Zeroing,
        Ring,
        Duotec,
        TEMPORARY
    }
}
