/*
 * Opens a prefilled mail draft for the user: it first tries to build the draft through Outlook COM
 * automation, and if any step throws it falls back to starting a mailto: URI through the shell.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace SELROVIA.License.Manager.Helper
{
    public static class EmailHelper
    {
        public static void SendMail(string sRecipient, string sCC, string sBCC, string sSubject, string sBody, string[] sAttachment = null)
        {
            UIHelper.SetBusyState();
            try
            {
                // The COM class is created from a fixed CLSID rather than a ProgID, and the cast
                // below requires the object to implement the Outlook Application interface.
                Type officeType = Marshal.GetTypeFromCLSID(
                    new Guid("0006F03A-0000-0000-C000-000000000046"));

                var outlookApp = (Application)Activator.CreateInstance(officeType);

                _MailItem outlookMail = (_MailItem)outlookApp.CreateItem(OlItemType.olMailItem);
                outlookMail.To = sRecipient;
                outlookMail.CC = sCC;
                outlookMail.BCC = sBCC;
                outlookMail.Subject = sSubject;
                outlookMail.Body = sBody;

                if (sAttachment != null)
                {
                    foreach (var filePath in sAttachment)
                    {
                        outlookMail.Attachments.Add(filePath, OlAttachmentType.olByValue, 1, null);
                    }
                }
                // Display only shows the draft, so nothing is sent here and the user sends it from
                // Outlook.
                outlookMail.Display(Type.Missing);
            }
            catch
            {
                // Any exception above ends up here, including the COM class being unavailable. The
                // mailto URI carries only the recipient, subject and body, so CC, BCC and
                // attachments are lost, and a null subject or body becomes an empty string before
                // escaping.
                var sendProcess = new Process();
                sendProcess.StartInfo.FileName = $"mailto:{sRecipient}?subject={Uri.EscapeDataString(sSubject ?? string.Empty)}&body={Uri.EscapeDataString(sBody ?? string.Empty)}";
                sendProcess.Start();
            }
        }
    }
}
