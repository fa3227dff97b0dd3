/*
 * IsOk is -1, apart from the positive busy and waiting codes.
 */
namespace SELROVIA.DADEx.Types
{
    public enum ErrorState : int
    {
        IsOk = -1,

        IsBusy = 1,

        IsWaiting = 2
    }
}
