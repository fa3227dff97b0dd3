/*
 * Builds a customer report by walking the customer's sites one at a time. CreatePDF queues the
 * sites and sets the base class's _onSuccess to clear the current site and call
 * CheckForNextSiteOrFinish again. Each site whose measurement queue finishes therefore advances to
 * the next site, until the caller's onSuccess runs. In batch mode each site gets its own folder,
 * named from the site, under a root chosen once through a dialog. Otherwise the own address,
 * header, customer, site info and measurements are appended to one document.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Database;
using VelvaNix.Docx2PDF;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelvaNix.Service.Pdf.Creator
{
    public class CustomerPdfCreator : BasePdfCreator
    {
        /// <summary>
        /// Site being written. CheckForNextSiteOrFinish takes the next site only when this is null,
        /// and _onSuccess clears it.
        /// </summary>
        private SiteModel _currenSite = null;

        private CustomerModel _customer;
        /// <summary>
        /// Root folder chosen in the dialog; _pathname is this folder combined with the current
        /// site's folder name.
        /// </summary>
        private string _path;
        private string _pathname = null;
        public CustomerPdfCreator(CustomerModel customer)
        {
            _customer = customer;
            Init();
        }

        /// <summary>
        /// Sets the option defaults shown for a customer report. Batch creation is offered only if
        /// PDFHelpers allows it, and the signature and template options are hidden.
        /// </summary>
        private void Init()
        {
            IncludeProperties = new IncludeProperties()
            {
                IncludeAllMeasurementsVisible = true,
                IncludeAllSitesVisible = true,
                IncludeCommentVisible = false,
                IncludeCustomerInfo = true,
                IncludeAllSites = true,
                IncludeSiteInfo = true,
                IncludeAllMeasurements = true,
                IncludeCustomerInfoVisible = true,
                CreatePDFBatchVisible = PDFHelpers.AllowPDFBatchCreation,
                UseAvgValuesVisible = UseAvgValuesVisible(),
                SelectedGraphSectionVisible = false
            };
            IncludeSignatureVisible = false;
            IncludeTemplateVisible = false;
        }

        /// <summary>
        /// Runs on a worker thread. Both branches chain sites through _onSuccess. With
        /// IncludeAllSites off, the single-document report ends after the customer info and
        /// onSuccess runs at once.
        /// </summary>
        public override Task CreatePDF(Action onSuccess)
        {
            return Task.Run(() =>
            {
                if (IncludeProperties.CreatePDFBatch)
                {
                    //add all sites from customer
                    Queue<SiteModel> sites = new Queue<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(_customer.ID));
                    _onSuccess = () =>
                    {
                        _currenSite = null;
                        CheckForNextSiteOrFinish(sites, onSuccess);
                    };
                    CheckForNextSiteOrFinish(sites, onSuccess);
                }
                else
                {
                    AddOwnAddress();
                    AddHeaderAndDateToDocument("");
                    if (IncludeProperties.IncludeCustomerInfo)
                    {
                        AddCustomerToDocument(_customer);
                    }
                    //to include all sites and all or one of each site's measurements we need to do nested loops.
                    if (IncludeProperties.IncludeAllSites)
                    {
                        //add all sites from customer
                        Queue<SiteModel> sites = new Queue<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(_customer.ID));
                        _onSuccess = () =>
                        {
                            _currenSite = null;
                            CheckForNextSiteOrFinish(sites, onSuccess);
                        };
                        CheckForNextSiteOrFinish(sites, onSuccess);
                    }
                    else
                    {
                        onSuccess?.Invoke();
                    }
                }
            });
        }

        /// <summary>
        /// Folder name for the current site: the localized Site text, the site number, then the
        /// name and city, with --- for either when empty. For example, number 12 with no name and
        /// city X gives &lt;Site&gt;_12_---,X. It requires _currenSite to be set.
        /// </summary>
        private string _filename
        {
            get
            {
                string siteno = _currenSite.SiteNo;
                string sitename = String.IsNullOrEmpty(_currenSite.SiteName) ? "---" : _currenSite.SiteName;
                string city = String.IsNullOrEmpty(_currenSite.City) ? "---" : _currenSite.City;
                string customername = _currenSite.GetNameForAddress();
                return Resources.Site + "_" + siteno + "_" + sitename + "," + city;
            }
        }

        /// <summary>
        /// On first read, shows a folder dialog on the UI thread and blocks until it closes. OK
        /// stores the chosen folder in _path and returns it combined with the current site's name.
        /// Cancel returns an empty string, and since IsNullOrEmpty treats that like null, a later
        /// read asks again.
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
                        //get result
                        DialogResult result = folderDlg.ShowDialog();
                        //check if OK
                        if (result == DialogResult.OK)
                        {
                            //get path
                            _path = folderDlg.SelectedPath;
                            _pathname = Path.Combine(_path, _filename);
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

        /// <summary>
        /// Takes the next site if none is in progress. Otherwise, or when the queue is empty, it
        /// finishes with onSuccess.
        /// </summary>
        private void CheckForNextSiteOrFinish(Queue<SiteModel> sites, System.Action onSuccess)
        {
            if (_currenSite == null && sites.Count > 0)
            {
                _currenSite = sites.Dequeue();
            }
            else
            {

                onSuccess?.Invoke();
                return;
            }


            if (IncludeProperties.CreatePDFBatch)
            {
                // Reading Pathname shows the folder dialog for the first site; after that,
                // _pathname is only renamed for each new site. An empty _path means the dialog was
                // cancelled, so the run ends.
                if (Pathname != null)
                {
                    if (String.IsNullOrEmpty(_path))
                    {
                        onSuccess?.Invoke();
                        return;
                    }
                    else
                    {
                        _pathname = Path.Combine(_path, _filename);
                    }
                }
                // CreateMultiplePdfs writes the site's files and then invokes _onSuccess, which
                // moves on to the next site.
                CreateMultiplePdfs(_currenSite);
            }
            else
            {
                if (IncludeProperties.IncludeSiteInfo)
                {
                    AddSiteToDocument(_currenSite);
                }
                if (IncludeProperties.IncludeAllMeasurements)
                {
                    // Measurements load asynchronously, and the next site starts when the queue's
                    // final check invokes _onSuccess.
                    AddMeasurementForSite(_currenSite);
                }
                else
                {
                    // With no measurements to add, _onSuccess is invoked directly to move on to
                    // the next site.
                    _onSuccess?.Invoke();
                }
            }
        }
    }


}
