// Stand-in for the Outlook interop types (moved here from 010_VelvaNix/src/Microsoft/Office/Interop/Outlook/,
// a decompiled NoPIA stub, so that 006 and 010 both see it). Outlook is a host program and there is
// no COM server here; the members the callers add are in OutlookStandIn.cs.
#pragma warning disable 1591

namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Values follow Outlook's own numbering, and 8 to 10 are not defined.
    /// </summary>
    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3,
        olJournalItem = 4,
        olNoteItem = 5,
        olPostItem = 6,
        olDistributionListItem = 7,
        olMobileItemSMS = 11,
        olMobileItemMMS = 12,
    }

    /// <summary>
    /// Interop type with Outlook's GUID, not embedded, so that 006 and 010 share it. Only the
    /// members declared here can be called.
    /// </summary>
    [ComImport()]
    [Guid("00063001-0000-0000-C000-000000000046")]
    public interface _Application
    {
        /// <summary>
        /// Returns the new item as an IDispatch object. Which item type it is depends on ItemType.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(266)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItem([In()] OlItemType ItemType);
    }
}
