namespace VelvaNix.Helper
{
    /// <summary>
    /// Sends mail through the locally installed Outlook over COM interop; without Outlook the mail
    /// is handed to the default mail program as a mailto: link.
    /// </summary>
    public static class EmailHelper
    {
        /// <summary>
        /// Send an email
        /// </summary>
        /// <param name="sRecipient">
        /// To: the mail recipients, this field cannot be left blank if B:CC and CC fields are blank
        /// divided by ;
        /// </param>
        /// <param name="sCC">CC: the list of email recipients to be CCed, divided by ;</param>
        /// <param name="sBCC">BCC: the list of email recipients to be BCCed, divided by ;</param>
        /// <param name="sSubject">email subject</param>
        /// <param name="sBody">email content</param>
        public static void SendMail(string sRecipient, string sCC, string sBCC, string sSubject, string sBody, string[] sAttachment = null)
        {
            // Starts or attaches to Outlook; a COM exception is raised when it cannot be created,
            // and then the mail goes to the default mail program as a mailto: link, as 006 does.
            try
            {
            Microsoft.Office.Interop.Outlook.Application outook = new Microsoft.Office.Interop.Outlook.ApplicationClass();
            Microsoft.Office.Interop.Outlook._MailItem mailItem = (Microsoft.Office.Interop.Outlook._MailItem)outook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
            mailItem.To = sRecipient;
            mailItem.CC = sCC;
            mailItem.BCC = sBCC;
            mailItem.Subject = sSubject;
            mailItem.Body = sBody;

            if (sAttachment != null)
            {
                foreach (string i in sAttachment)
                {
                    // Each entry must be the path of an existing file; olByValue puts a copy of
                    // the file's contents into the message.
                    mailItem.Attachments.Add(i, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, 1, null);
                }
            }

            // Send it
            mailItem.Send();

            mailItem = null;
            outook = null;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                System.Diagnostics.Process.Start($"mailto:{sRecipient}?subject={System.Uri.EscapeDataString(sSubject ?? string.Empty)}&body={System.Uri.EscapeDataString(sBody ?? string.Empty)}");
            }
        }
    }
}
