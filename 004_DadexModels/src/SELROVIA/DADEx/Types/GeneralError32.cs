using System;

namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// The 4 data bytes of an error answer.
    /// </summary>
    public struct BusyState
    {
        public uint Data { get; set; }

        public static explicit operator BusyState(byte[] bytes) => new BusyState { Data = BitConverter.ToUInt32(bytes, 0) };
    }

    /// <summary>
    /// An error answer of the device: the high bit of the command's high byte is set, and the data
    /// carry the ErrorNumber (an ErrorState: 1 busy, 2 waiting).
    /// </summary>
    public struct GeneralError32
    {
        public const byte ErrorFlag = 0x80;

        public uint ErrorNumber { get; set; }

        /// <summary>
        /// Whether an answer that starts with the command's two bytes is an error answer.
        /// </summary>
        public static bool IsError(byte[] answer) => answer.Length >= 2 && (answer[0] & ErrorFlag) != 0;

        public static explicit operator GeneralError32(BusyState state) => new GeneralError32 { ErrorNumber = state.Data };
    }
}
