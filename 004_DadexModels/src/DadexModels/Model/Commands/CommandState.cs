/*
 * Request kinds; MessInfoModel uses Write when a payload is pending and Read otherwise.
 */
namespace DadexModels.Model.Commands
{
    public enum CommandState : uint
    {
        Read = 0x0400,

        Write = 0x0401,

        ReadWrite = 0x0402
    }
}
