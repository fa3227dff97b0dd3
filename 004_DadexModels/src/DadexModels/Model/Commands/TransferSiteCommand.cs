/*
 * Writes a site to the device as five newline-terminated text lines (number, name, address name,
 * street, postal code and city) after the command code. It reports the device's four-byte result
 * through SiteTransfered.
 */
using SELROVIA.DADEx.Types;
using SELROVIA.Tools.Helpers;
using ClientModels.Models;
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class TransferSiteCommand : DadexModelCommand
    {
        private const int _maxLineByteLength = 24;
        private int _result;

        /// <summary>
        /// The -1 length reaches the frame only when Site is null, because then there are no
        /// payload bytes. Otherwise the length is taken from the byte count.
        /// </summary>
        public TransferSiteCommand(IBlobRepository repo)
            : base(Commands.WriteSite, -1, repo)
        {
        }

        public SiteModel Site { get; set; }
        public bool TransferedSuccessfully => _result == 1;

        /// <summary>
        /// Each line is cut to 24 encoded bytes before its newline, so a line takes at most 25
        /// bytes. A null string still writes a bare newline, which keeps the line positions fixed.
        /// </summary>
        private static void AddStringToList(string str, List<byte> bd)
        {
            if (str != null)
            {
                var b = Encoding.Default.GetBytes(str);
                if (b.Length >= _maxLineByteLength)
                {
                    Array.Resize(ref b, _maxLineByteLength);
                }
                bd.AddRange(b);
            }
            bd.AddRange(Encoding.Default.GetBytes("\n"));
        }

        protected override IList<byte> GetPayloadBytes()
        {
            if (Site == null)
            {
                return null;
            }
            var ret = new List<byte>(BitConverter.GetBytes((uint)Command));
            AddStringToList(Site.SiteNo, ret);
            AddStringToList(Site.SiteName, ret);
            AddStringToList(Site.GetNameForAddress(), ret);
            AddStringToList(Site.GetStreetAndNumber(), ret);
            AddStringToList(Site.GetPostalCodeAndCity(), ret);
            // Pads with zeros to a multiple of four. Example: a 4-byte code plus "A\n" plus four
            // bare newlines is 10 bytes, padded to 12, so the frame length is 6.
            while (ret.Count % 4 != 0)
            {
                ret.Add(0);
            }

            return ret;
        }

        /// <summary>
        /// Only a result of 1 makes TransferedSuccessfully true. A null or short reply keeps the
        /// previous result, and the event is raised anyway.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response?.Count >= 4)
            {
                _result = BitConverter.ToInt32(response.ToArray(), 0);
            }

            SiteTransfered?.Invoke(this);
        }

        public event Action<TransferSiteCommand> SiteTransfered;
    }
}
