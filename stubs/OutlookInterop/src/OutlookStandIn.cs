// Stand-in for the Outlook interop members that 006_SELROVIALicenseManager (Helper/EmailHelper.cs) and
// 010_VelvaNix (Helper/EmailHelper.cs) call. Outlook is a host program and there is no COM server
// here: creating ApplicationClass throws COMException (class not registered), as a machine without
// Outlook does, so the callers take their own way (006: a mailto: link).
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlAttachmentType
    {
        olByValue = 1,
    }

    public interface Application : _Application
    {
    }

    public class ApplicationClass : Application
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public ApplicationClass()
        {
            throw new COMException("Outlook is not installed: its COM class is not registered.", REGDB_E_CLASSNOTREG);
        }

        public object CreateItem(OlItemType ItemType)
        {
            throw new COMException("Outlook is not installed: its COM class is not registered.", REGDB_E_CLASSNOTREG);
        }
    }

    public interface _MailItem
    {
        string To { get; set; }

        string CC { get; set; }

        string BCC { get; set; }

        string Subject { get; set; }

        string Body { get; set; }

        Attachments Attachments { get; }

        void Display(object Modal);

        void Send();
    }

    public interface Attachments
    {
        object Add(object Source, object Type, object Position, object DisplayName);
    }
}
