using System;
using System.Collections.Generic;
using ClientModels;
using CommandCommunication;
using CommandCommunication.Interface;
using DadexModels.Model;
using DatabaseClasses;
using SQLite;
using BitConverter = System.BitConverter;

namespace VelvaNix.Model {
    /// <summary>
    /// Bluetooth command to transfer a site via Bluetooth to the instrument.
    /// </summary>
    public class TransferSiteCommand : CommandDadexModel {
        /// <summary>
        /// Constructor for transfer site command.
        /// </summary>
        /// <param name="repo"></param>
        public TransferSiteCommand(IBlobRepository repo) : base(Commands.TRANSFER_SITE, -1, repo) {
        }

        /// <summary>
        /// Site to transfer.
        /// </summary>
        public SiteModel Site { get; set; }

        /// <summary>
        /// Result received from Bluetooth instrument.<br/>
        /// 1 = transfer finished successfully.<br/>
        /// else it failed.
        /// </summary>
        private int Result { get; set; }

        /// <returns>True if transfer was successful. False if not.</returns>
        public bool WasTransferSuccessfull() => Result == 1;

        /// <summary>
        /// Add line to sent to Bluetooth instrument.
        /// </summary>
        /// <param name="str">Text to add.</param>
        /// <param name="bd">List to add the text to.</param>
        private static void AddStringToList(string str, List<byte> bd) {
            // A null value still adds the newline, so the instrument always receives five lines.
            if (str != null) {
                // On .NET Framework, Encoding.Default is the system ANSI code page, not UTF-16.
                var utf16 = System.Text.Encoding.Default.GetBytes(str);
                // Each line is cut to 24 bytes, so a 30-byte name sends only its first 24 bytes.
                if (utf16.Length >= _maxLineByteLength) Array.Resize(ref utf16, _maxLineByteLength);
                bd.AddRange(utf16);
            }

            bd.AddRange(System.Text.Encoding.Default.GetBytes("\n"));
        }

        private const int _maxLineByteLength = 24;

        /// <summary>
        /// Create data stream to send to Bluetooth instrument.
        /// </summary>
        /// <returns>Stream of site data.</returns>
        protected override IList<byte> GetPayloadBytes() {
            if (Site == null) return null;
            // The payload starts with the 4-byte command code in machine byte order.
            var bd = new List<byte>(BitConverter.GetBytes((uint) Command));
            AddStringToList(Site.SiteNo, bd);
            AddStringToList(Site.SiteName, bd);
            AddStringToList(Site.GetNameForAddress(), bd);
            AddStringToList(Site.GetStreetAndNumber(), bd);
            AddStringToList(Site.GetPostalCodeAndCity(), bd);

            // Zero bytes pad the payload to a multiple of 4: 4 + 37 = 41 bytes gets 3 zeros,
            // making 44.
            while (bd.Count % 4 != 0)
            {
                bd.Add(0);
            }

            return bd;
        }

        /// <summary>
        /// Called when Bluetooth-instrument trsansfered Site-information.
        /// </summary>
        /// <param name="response"></param>
        public override void OnBlobSuccess(List<byte> response) {
            // A reply shorter than 4 bytes leaves Result unchanged, and the event is still raised.
            if (response?.Count >= 4) {
                Result = BitConverter.ToInt32(response.ToArray(), 0);
            }

            SiteTransfered?.Invoke(this);
        }

        /// <summary>
        /// Event raised when site was transfered. Receiver then handles confirmed transfer successful.
        /// </summary>
        public event Action<TransferSiteCommand> SiteTransfered;
    }
}
