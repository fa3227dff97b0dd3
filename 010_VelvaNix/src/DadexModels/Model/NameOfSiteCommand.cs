/*
 * Requests a site's name by site number, decodes the reply into a site ID and name, and raises
 * NameOfSiteChanged.
 */
using DatabaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DadexModels.Model
{
    public class NameOfSiteCommand : CommandDadexModel
    {
        public NameOfSiteCommand(uint siteNo, IBlobRepository repo) : base(Commands.NAMEOFSITE, 4, repo)
        {
            SiteNo = siteNo;
        }

        public uint SiteNo { get; set; }
        public string NameOfSite { get; set; }
        public uint SiteID { get; set; }

        /// <summary>
        /// Command code then SiteNo, four bytes each in machine byte order.
        /// </summary>
        protected override IList<byte> GetPayloadBytes()
        {
            var res = new List<byte>();
            res.AddRange(BitConverter.GetBytes((uint)Command));
            res.AddRange(BitConverter.GetBytes(SiteNo));
            return res;
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // A null response makes this comparison false, so null or sub-four-byte replies are
            // ignored with no event; exactly four bytes yields an empty name.
            if (response?.Count >= 4)
            {
                SiteID = BitConverter.ToUInt32(response.ToArray(), 0);
                NameOfSite = System.Text.Encoding.Default.GetString(response.ToArray(), 4, response.Count - 4);
                NameOfSiteChanged?.Invoke(this);
            }
        }

        public event Action<NameOfSiteCommand> NameOfSiteChanged;
    }
}
