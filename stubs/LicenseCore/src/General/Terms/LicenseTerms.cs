// Stand-in for the maker's General.Terms.LicenseTerms (not in the repository), written from the
// callers in 010_VelvaNix (LicenseViewModel, LicenseHelper). The licence stand-in ALWAYS refuses,
// so these terms are only ever the placeholders the program fills in itself.
namespace General.Terms
{
    public class LicenseTerms
    {
        public string CompanyName { get; set; }

        public string UserName { get; set; }

        public string ProductName { get; set; }
    }
}
