/*
 * Requests a site's identifier and name by site number and publishes both through
 * NameOfSiteChanged.
 */
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class GetNameOfSiteCommand : DadexModelCommand
    {
        public GetNameOfSiteCommand(uint siteNo, IBlobRepository repo)
            : base(Commands.NameOfSite, 4, repo)
        {
            SiteNo = siteNo;
        }

        public uint SiteNo { get; set; }

        public string NameOfSite { get; set; }
        public uint SiteID { get; set; }

        protected override IList<byte> GetPayloadBytes()
        {
            var ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes((uint)Command));
            ret.AddRange(BitConverter.GetBytes(SiteNo));
            return ret;
        }

        /// <summary>
        /// A null reply makes the comparison false. SiteID is the first four bytes, unsigned. The
        /// name is every remaining byte decoded with Encoding.Default, whose code page depends on
        /// the runtime. A reply of exactly four bytes gives an empty name.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response?.Count >= 4)
            {
                SiteID = BitConverter.ToUInt32(response.ToArray(), 0);
                NameOfSite = Encoding.Default.GetString(response.ToArray(), 4, (response.Count - 4));
            }
            NameOfSiteChanged?.Invoke(this);
        }

        public event Action<GetNameOfSiteCommand> NameOfSiteChanged;
    }
}
