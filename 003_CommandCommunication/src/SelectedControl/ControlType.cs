/*
 * Kinds of list and graph controls, each in a Net and a Modbus form.
 */
namespace CommandCommunication.SelectedControl
{
    public enum ControlType
    {
        NetList,
        NetGraph,
        ModbusList,
        ModbusGraph
    }
}
