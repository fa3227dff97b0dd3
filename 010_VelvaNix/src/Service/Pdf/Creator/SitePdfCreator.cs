using ClientModels.Models;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Docx2PDF;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelvaNix.Service.Pdf.Creator
{
    /// <summary>
    /// Report for one site and its measurements, or in batch mode one PDF per measurement into a
    /// folder named after the site. The site's part works as in CustomerPdfCreator.
    /// </summary>
    public class SitePdfCreator : BasePdfCreator
    {
        private SiteModel _site;
        /// <summary>
        /// Null makes the next read of Pathname show the folder dialog.
        /// </summary>
        private string _pathname = null;

        public SitePdfCreator(SiteModel site)
        {
            _site = site;
            IncludeProperties = new IncludeProperties()
            {
                IncludeAllMeasurementsVisible = true,
                IncludeCustomerInfo = true,
                IncludeCustomerInfoVisible = true,
                IncludeSiteInfo = true,
                IncludeAllMeasurements = true,
                CreatePDFBatchVisible = PDFHelpers.AllowPDFBatchCreation,
                UseAvgValuesVisible = UseAvgValuesVisible(),
                SelectedGraphSectionVisible = false
            };
            CheckComment(site);
        }

        /// <summary>
        /// onSuccess runs once every measurement of the site is written (or, in batch mode, saved).
        /// </summary>
        public override Task CreatePDF(Action onSuccess = null)
        {
            return Task.Run(() =>
            {
                _onSuccess = onSuccess;
                if (IncludeProperties.CreatePDFBatch)
                {
                    CreateMultiplePdfs(_site);
                    return;
                }
                AddOwnAddress();
                AddHeaderAndDateToDocument("");
                if (IncludeProperties.IncludeCustomerInfo)
                {
                    AddCustomerForSite(_site);
                }
                if (IncludeProperties.IncludeSiteInfo)
                {
                    AddSiteToDocument(_site);
                }
                if (IncludeProperties.IncludeAllMeasurements)
                {
                    AddMeasurementForSite(_site);
                }
                else
                {
                    onSuccess?.Invoke();
                }
            });
        }

        /// <summary>
        /// The chosen folder plus a subfolder named like CustomerPdfCreator names a site's folder,
        /// e.g. Resources.Site + "_12_---,X". A cancelled dialog gives an empty string.
        /// </summary>
        public override string Pathname
        {
            get
            {
                if (String.IsNullOrEmpty(_pathname))
                {
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        FolderBrowserDialog folderDlg = new FolderBrowserDialog()
                        {
                            RootFolder = System.Environment.SpecialFolder.MyComputer,
                            SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)
                        };
                        if (folderDlg.ShowDialog() == DialogResult.OK)
                        {
                            string sitename = String.IsNullOrEmpty(_site.SiteName) ? "---" : _site.SiteName;
                            string city = String.IsNullOrEmpty(_site.City) ? "---" : _site.City;
                            _pathname = Path.Combine(folderDlg.SelectedPath, Resources.Site + "_" + _site.SiteNo + "_" + sitename + "," + city);
                        }
                        else
                        {
                            _pathname = String.Empty;
                        }
                    });
                }
                return _pathname;
            }
        }
    }
}
