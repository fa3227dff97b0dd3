/*
 * None is the default zero value, beside Trgi and Trf.
 */
namespace CommandCommunication.SelectedControl
{
    public enum TrType
    {
        None,
        Trgi,
        Trf
    }
}
