/*
 * Builds MigraDoc PDF reports from stored measurements and the customer, site and own-company data
 * around them, then saves them to disk. Each Add helper passes the shared PdfDocument to a writer
 * and keeps the document the writer returns, so subclasses build a report by calling the helpers
 * in order. For a site, StartPdfWithContainerQueue loads the site's saved measurement containers
 * and waits until each one reports through OnLoadingFinished. CheckForPdfToWrite then drains the
 * queue one container at a time, either appending to PdfDocument or, in batch mode, writing one
 * file per measurement under Pathname. When the queue is empty, _onSuccess hands control back to
 * the subclass.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using ClientModels.Interfaces;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using DadexModels.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Models;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using MqttCommunication.Devices;
using VelvaNix.Database;
using VelvaNix.Docx2PDF;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;
using VelvaNix.Service.Pdf.Writer;
using VelvaNix.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xml2CSharp;

namespace VelvaNix.Service.Pdf.Creator
{
    /// <summary>
    /// Derives from the MvvmLight view model base, so the option properties below raise change
    /// notifications through Set for bound views.
    /// </summary>
    public abstract class BasePdfCreator : ViewModelBase
    {
        /// <summary>
        /// Container that CheckForPdfToWrite is writing. It must be null before the next one can be
        /// dequeued, and the batch task reads it to name the output file.
        /// </summary>
        protected CommandCommunication.Interface.IMeasurementContainer currentContainer = null;
        /// <summary>
        /// Number of queued containers that have reported through OnLoadingFinished. It is reset to
        /// 0 at each queue start and incremented atomically because loaders call back from other
        /// threads.
        /// </summary>
        protected int containerDataLoaderCounter = 0;
        /// <summary>
        /// Set to 1 by whichever path first starts writing the queue after StartPdfWithContainerQueue.
        /// </summary>
        private int _queueWriteStarted = 0;

        #region property
        public IncludeProperties IncludeProperties { get; set; }

        private ObservableCollection<Xml2CSharp.Fuel> _fuels;
        public ObservableCollection<Xml2CSharp.Fuel> Fuels
        {
            get => _fuels;
            set => Set(ref _fuels, value);
        }

        private bool _includeExcelTemplate = false;
        public bool IncludeExcelTemplate
        {
            get => _includeExcelTemplate;
            set => Set(ref _includeExcelTemplate, value);
        }

        private bool _includeSignatureVisible = false;
        public bool IncludeSignatureVisible
        {
            get => _includeSignatureVisible;
            set => Set(ref _includeSignatureVisible, value);
        }

        private bool _includeTemplateVisible = false;
        public bool IncludeTemplateVisible
        {
            get => _includeTemplateVisible;
            set => Set(ref _includeTemplateVisible, value);
        }

        private bool _includeSignature = false;
        public bool IncludeSignature
        {
            get => _includeSignature;
            set
            {
                Set(ref _includeSignature, value);
            }
        }

        private ObservableCollection<string> _docxtemplates;
        public ObservableCollection<string> DocxTemplates
        {
            get => _docxtemplates;
            set => Set(ref _docxtemplates, value);
        }
        public string PathToTemplates { get; set; }

        private string _selectedExceltemplate;
        public string SelectedExceltemplate
        {
            get => _selectedExceltemplate;
            set {
                Set(ref _selectedExceltemplate, value);
            }
        }
        /// <summary>
        /// True when the container's selected control type derives from BaseTrgiSelectedControl.
        /// IsSubclassOf is false for that type itself, so only derived controls match.
        /// </summary>
        protected System.Func<IMeasurementContainer, bool> IsTrgi = x => x.SelectedControl.GetType().IsSubclassOf(typeof(BaseTrgiSelectedControl));
        #endregion
        #region command

        /// <summary>
        /// Each read returns a new command. The command opens the selected Excel template with its
        /// associated program. If that file is missing, it opens the first file in the ALLGEMEIN
        /// template folder instead, and it does nothing if that folder has none. It then shows the
        /// placeholder selection dialog modally.
        /// </summary>
        public RelayCommand EditCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    string exceltemplate = Path.Combine(PathToTemplates, SelectedExceltemplate);
                    if (!File.Exists(exceltemplate))
                    {
                       var files = PDFHelpers.GetExceltemplatefiles(PDFHelpers.PathDocxTemplates + "\\ALLGEMEIN");
                        if (files == null || files.Length == 0) return;
                        exceltemplate = files.First().FullName;
                    }
                    Process.Start(exceltemplate);
                    PlaceholderSelectionView pv = new PlaceholderSelectionView();
                    pv.ShowDialog();
                });
            }
        }
        #endregion

        public abstract Task CreatePDF(Action onSuccess = null);

        /// <summary>
        /// Report being built. The Add helpers replace it with the document their writer returns,
        /// so they must run one after another.
        /// </summary>
        protected Document PdfDocument { get; set; }

        protected void AddCustomerToDocument(CustomerModel customer)
        {
            if (customer == null) return;
            var writer = new PdfCustomerWriter(customer);
            PdfDocument = writer.AddContentToDocument(PdfDocument);
        }

        protected void AddSiteToDocument(SiteModel site)
        {
            if (site == null) return;
            var writer = new PdfSiteWriter(site);
            PdfDocument = writer.AddContentToDocument(PdfDocument);
        }

        /// <summary>
        /// Looks up the site's TYPE_SITEMEAS links, loads the blob that each link's RefId2 points
        /// to, and wraps the blob by its type id. DADEX blobs go into a SavedMeasurementContainer;
        /// MODBUS blobs go into a SavedModbusDevice whose values are loaded at once. Missing blobs
        /// and blobs of other types are skipped, and a null site yields an empty list. The optional
        /// callback is handed to each wrapper so it can report when its data is loaded.
        /// </summary>
        protected List<IMeasurementContainer> GetMeasurementsFor(SiteModel site, bool silent = false, Action<IMeasurementContainer> onLoadingFinished = null)
        {
            List<IMeasurementContainer> temp = new List<IMeasurementContainer>();

            if (site == null) return temp;

            IEnumerable<TableReferenceModel> result = RepositoryAccess.Repo.GetTableRefWithTypIDAndRef1(TableReferenceModel.TYPE_SITEMEAS, site.ID, silent);

            foreach (TableReferenceModel table in result)
            {
                {
                    DBBlobModel blob = RepositoryAccess.Repo.GetObjectWithID<DBBlobModel>(table.RefId2, silent);
                    if (blob != null)
                    {
                        switch ((BlobContainer.ETypID)blob.TypeId)
                        {
                            case BlobContainer.ETypID.DADEX:
                                DadexDate dadex = new DadexDate(RepositoryAccess.Repo) { BlobModel = blob };
                                if (onLoadingFinished != null)
                                    temp.Add(new SavedMeasurementContainer(dadex, onLoadingFinished));
                                else
                                    temp.Add(new SavedMeasurementContainer(dadex));
                                break;
                            case BlobContainer.ETypID.MODBUS:
                                ModbusDate modbus = new ModbusDate(RepositoryAccess.Repo) { BlobModel = blob };
                                SavedModbusDevice modbusSaved = (onLoadingFinished != null) ? new SavedModbusDevice(RepositoryAccess.Repo, modbus, silent, onLoadingFinished) : new SavedModbusDevice(RepositoryAccess.Repo, modbus, silent);
                                modbusSaved.LoadValues();
                                temp.Add(modbusSaved);
                                break;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return temp;
        }

        protected void AddMeasurementForSite(SiteModel site)
        {
            if (site == null) return;
            StartPdfWithContainerQueue(site);
        }

        /// <summary>
        /// Runs on a worker thread. It resets the queue state, loads the site's containers with
        /// OnLoadingFinished as the callback, and queues them. Loading can finish before the queue
        /// exists, while OnLoadingFinished still sees it as null, so this path also checks whether
        /// every container has already reported. The CompareExchange lets only the first of the two
        /// paths start writing. With no measurements, 0 &lt;= 0 holds and CheckForPdfToWrite goes
        /// straight to _onSuccess.
        /// </summary>
        protected Task StartPdfWithContainerQueue(SiteModel site)
        {
            return Task.Run(() =>
            {
                containerToPdf = null;
                currentContainer = null;
                containerDataLoaderCounter = 0;
                _queueWriteStarted = 0;

                List<IMeasurementContainer> temp = GetMeasurementsFor(site, onLoadingFinished: OnLoadingFinished);
                containerToPdf = new Queue<IMeasurementContainer>(temp);
                // to prevent waiting when loading very fast. so we have to call it when the count of loaded Containers is in Sync
                if (containerToPdf.Count <= containerDataLoaderCounter && System.Threading.Interlocked.CompareExchange(ref _queueWriteStarted, 1, 0) == 0)
                {
                    CheckForPdfToWrite();
                }
            });
        }
        /// <summary>
        /// Containers still to be written. It is null until StartPdfWithContainerQueue has loaded
        /// the site.
        /// </summary>
        protected Queue<IMeasurementContainer> containerToPdf;

        /// <summary>
        /// Called by each container once its data is loaded. A MeasurementContainer first makes its
        /// selection before it is counted, so the writer sees that selection. The call that raises
        /// the count to the queue length (for example, the third of three) starts writing, unless
        /// the start path already has.
        /// </summary>
        protected async void OnLoadingFinished(IMeasurementContainer container)
        {
            MeasurementContainer mc = container as MeasurementContainer;
            if (mc != null)
                await mc.MakeSelection();
            int loaded = System.Threading.Interlocked.Increment(ref containerDataLoaderCounter);
            if (containerToPdf != null && containerToPdf.Count == loaded && System.Threading.Interlocked.CompareExchange(ref _queueWriteStarted, 1, 0) == 0)
            {
                CheckForPdfToWrite();
            }
        }

        /// <summary>
        /// Writes one PDF per measurement of the site into the folder Pathname, creating the folder
        /// if needed and opening it in the shell first. A null or empty Pathname skips the work and
        /// reports success at once; in this base class Pathname is never set.
        /// </summary>
        public void CreateMultiplePdfs(SiteModel site)
        {
            if (!String.IsNullOrEmpty(Pathname))
            {
                if (!Directory.Exists(Pathname)) Directory.CreateDirectory(Pathname);
                Process.Start(Pathname);
                StartPdfWithContainerQueue(site);
            }
            else {
                _onSuccess?.Invoke();
            }
        }

        /// <summary>
        /// Takes one container when none is in progress, writes it, clears currentContainer and
        /// calls itself for the next one. A queue of n containers therefore nests n+1 calls, and
        /// the last call finds the queue empty and invokes _onSuccess.
        /// </summary>
        protected void CheckForPdfToWrite()
        {
            if (containerToPdf.Count > 0 && currentContainer == null)
            {
                currentContainer = containerToPdf.Dequeue();
            }
            else
            {
                _onSuccess?.Invoke();
                return;
            }

            // In batch mode each container gets its own creator and its own file. Otherwise the
            // container is appended to this creator's document.
            if (IncludeProperties.CreatePDFBatch)
            {
                BasePdfCreator pdfCreator = null;
                switch (currentContainer)
                {
                    // Only DADEX and Modbus containers have batch creators. Other container types
                    // produce no file.
                    case SavedMeasurementContainer meas: pdfCreator = new DadexPdfCreator(meas); break;
                    case BaseSavedModbusDevice modbus: pdfCreator = new ModbusPdfCreator(modbus); break;
                }
                if (pdfCreator != null)
                {
                    var t = Task.Run(async () =>
                    {
                        pdfCreator.IncludeProperties = IncludeProperties;
                        await pdfCreator.CreatePDF();
                        // The file name is the measurement date formatted as yyyyMMdd_HHmmss, an
                        // underscore and the container's Info. The file is saved under Pathname
                        // without opening a viewer, and a save error is shown in a message box.
                        var sDate = (currentContainer as IMeasurementDateContainer).MeasurementDate.Date.Value.ToString("yyyyMMdd_HHmmss");
                        var sInfo = (currentContainer as IMeasurementDateContainer).Info;
                        string filename = Path.Combine(Pathname, sDate + "_" + sInfo + ".pdf");
                        var error = await pdfCreator.SaveDocument(filename, true);
                        if (error != null) MessageBox.Show(error);
                    });
                    // Blocks until the file is saved. The task reads currentContainer, which is
                    // cleared right after, and waiting here keeps one file per container in queue
                    // order.
                    t.Wait();
                }
            }
            else
            {
                AddMeasurementsToDocument(currentContainer);
            }
            currentContainer = null;
            CheckForPdfToWrite();
        }

        /// <summary>
        /// Chooses the writer by container type and, for live measurement containers, by the
        /// selected control type. A switch takes the first case that matches, so a control deriving
        /// from an earlier listed type gets that earlier writer, and unlisted controls get
        /// PdfOtherMeasurementWriter. Several controls share a writer; for example, both TRWI load
        /// controls and MeasTRFDichtControl use PdfTrgiDichtPruefWriter. Unknown container types
        /// yield null.
        /// </summary>
        private PdfMeasurementWriter GetMeasurementWriterFor(IMeasurementContainer container)
        {
            switch (container)
            {
                case MeasurementContainer meas:
                    switch(meas.MeasureControl.SelectedControl)
                    {
                        case MeasRingControl _: return new PdfRingspaltWriter(meas, IncludeProperties);
                        case MeasTRGIBelastPruefControl _: return new PdfTrgiBelastPruefWriter(meas, IncludeProperties);
                        case MeasTRGIDichtPruefControl _: return new PdfTrgiDichtPruefWriter(meas, IncludeProperties);
                        case MeasTRGIFluePruefControl _: return new PdfTrgiGebrauchPruefWriter(meas, IncludeProperties);
                        case MeasTRGIGebrauchPruefControl _: return new PdfTrgiGebrauchPruefWriter(meas, IncludeProperties);
                        case MeasTRGILeitPruefControl _: return new PdfTrgiLeitPruefWriter(meas, IncludeProperties);
                        case Meas4PaTestControl _:  return new Pdf4PaTestWriter(meas, IncludeProperties);
                        case BaseCombustionControl _: return new PdfCombustionMeasurementWriter(meas, IncludeProperties);
                        case MeasAbwasserDWAControl _: return new PdfDWA139Writer(meas, IncludeProperties);
                        case MeasTRWIBelDN100Control _: return new PdfTrgiDichtPruefWriter(meas, IncludeProperties);
                        case MeasTRWIBelDN50Control _: return new PdfTrgiDichtPruefWriter(meas, IncludeProperties);
                        case MeasTRFDichtControl _: return new PdfTrgiDichtPruefWriter(meas, IncludeProperties);
                        case MeasDruckPruefControl _: return new PdfTrgiLeitPruefWriter(meas, IncludeProperties);
                        default: return new PdfOtherMeasurementWriter(meas, IncludeProperties);
                    }
                case BaseSavedModbusDevice modbus: return new PdfModbusWriter(modbus, IncludeProperties);
                case SavedMqttDevice mqtt: return new PdfService.Pdf.Writer.PdfMqttWriter(mqtt, IncludeProperties);
            }
            return null;
        }

        protected void AddDateAndSignatur()
        {
            PdfOwnAddressWriter writer = new PdfOwnAddressWriter();
            PdfDocument = writer.AddDateAndSignatur(PdfDocument);
        }

        protected void AddPageFooter()
        {
            PdfOwnAddressWriter writer = new PdfOwnAddressWriter();
            PdfDocument = writer.AddPageFooter(PdfDocument);
        }

        // simple label for site
        protected void AddMeasurementHeaderToDocument(IMeasurementContainer container)
        {
            if (container == null) return;
            var writer = GetMeasurementWriterFor(container);

            // set Type of measurement for header
            PdfDocument = writer?.AddHeaderToDocument(PdfDocument);
        }

        protected void AddMeasurementsToDocument(IMeasurementContainer container)
        {
            if (container == null) return;
            var writer = GetMeasurementWriterFor(container);
            PdfDocument = writer?.AddContentToDocument(PdfDocument);
        }

        public static CustomerModel GetCustomerForSite(SiteModel site)
        {
            if (site == null) return null;
            return RepositoryAccess.Repo.GetObjectWithID<CustomerModel>(site.CustomerID);
        }

        protected void AddCustomerForSite(SiteModel site)
        {
            CustomerModel customer = GetCustomerForSite(site);
            AddCustomerToDocument(customer);
        }

        /// <summary>
        /// Finds the links whose RefId2 is the measurement's blob id and returns the site of the
        /// first one, with its customer loaded. Later links are ignored, and no link gives null.
        /// </summary>
        public static SiteModel GetSiteForMeasurement(IMeasurementContainer container)
        {
            if (container == null) return null;
            var x = RepositoryAccess.Repo.GetTableRefWithTypIDAndRef2(TableReferenceModel.TYPE_SITEMEAS, ((IMeasurementDateContainer)container).MeasurementDate.BlobModel.ID);
            foreach (TableReferenceModel tmp in x)
            {
                SiteModel site = RepositoryAccess.Repo.GetObjectWithID<SiteModel>(tmp.RefId1);
                if (site != null) site.LoadCustomer();
                return site;
            }
            return null;
        }

        protected static CustomerModel GetCustomerForMeasurement(IMeasurementContainer container)
        {
            if (container == null) return null;
            var tmp = GetSiteForMeasurement(container);
            // get customer from site
            return GetCustomerForSite(tmp);
        }

        /// <summary>
        /// add the expected company to the document
        /// </summary>
        protected void AddOwnAddress()
        {
            PdfOwnAddressWriter writer = new PdfOwnAddressWriter();
            PdfDocument = writer.AddContentToDocument(PdfDocument);
        }

        protected void AddHeaderAndDateToDocument(string header)
        {
            PdfOwnAddressWriter writer = new PdfOwnAddressWriter();
            PdfDocument = writer.AddHeaderAndDateToDocument(PdfDocument, header);
        }

        /// <summary>
        /// add the expected customer to the document
        /// </summary>
        /// <param name="container"></param>
        protected void AddCustomerForMeasurement(IMeasurementContainer container)
        {
            if (container == null) return;
            CustomerModel customer = GetCustomerForMeasurement(container);
            AddCustomerToDocument(customer);
        }

        protected void AddSiteForMeasurement(IMeasurementContainer container)
        {
            if (container == null) return;

            SiteModel site = GetSiteForMeasurement(container);
            AddSiteToDocument(site);
        }

        /// <summary>
        /// Renders PdfDocument on a worker thread and saves it; an empty filename saves to
        /// SELROVIAExport.pdf on the desktop. Unless skipViewer is set, the saved file is opened
        /// with its associated program. Returns null on success or the exception message otherwise,
        /// so callers show errors themselves.
        /// </summary>
        public Task<string> SaveDocument(string filename, bool skipViewer = false)
        {
            return Task.Run(() =>
            {
                try
                {
                    PdfDocumentRenderer renderer = new PdfDocumentRenderer(true)
                    {
                        Document = PdfDocument
                    };
                    renderer.RenderDocument();
                    if (String.IsNullOrEmpty(filename))
                    {
                        string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                        filename = Path.Combine(desktop, "SELROVIAExport.pdf");
                    }
                    renderer.PdfDocument.Save(filename);
                    if(!skipViewer) Process.Start(filename);
                }
                catch (System.Exception e)
                {
                    return e.Message;
                }
                return null;
            });
        }

        /// <summary>
        /// Turns IncludeCommentVisible on when the measurement has comment text. The |= keeps it on
        /// once set, so after checking many measurements the option shows if at least one has a
        /// comment.
        /// </summary>
        protected void CheckComment(IMeasurementContainer container)
        {
            MeasurementComment comment = new MeasurementComment(((IMeasurementDateContainer)container).MeasurementDate);
            IncludeProperties.IncludeCommentVisible |= comment.Text.Length > 0;
        }

        /// <summary>
        /// Checks the comment of each stored measurement of the site on a worker thread, loading
        /// silently.
        /// </summary>
        protected Task CheckComment(SiteModel site)
        {
            return Task.Run(() =>
            {
                if (site == null) return;
                var temp = GetMeasurementsFor(site, true);
                foreach (var container in temp)
                {
                    CheckComment(container);
                }
            });
        }

        /// <summary>
        /// Starts the per-site comment check for each site of the customer; each of those checks
        /// runs as its own task.
        /// </summary>
        protected Task CheckComment(CustomerModel customer)
        {
            return Task.Run(() =>
            {
                var temp = new List<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(customer.ID, true));
                foreach (var site in temp)
                {
                    CheckComment(site);
                }
            });
        }

        /// <summary>
        /// Set by subclasses before writing. CheckForPdfToWrite and CreateMultiplePdfs invoke it
        /// when a site's queue is done or skipped.
        /// </summary>
        protected Action _onSuccess;

        /// <summary>
        /// Shows the average-values option only when the settings report that average points are
        /// available.
        /// </summary>
        protected bool UseAvgValuesVisible() => ClientModels.Models.SettingsModel.GetInstance(RepositoryAccess.Repo).AvgPointsAvailable;

        /// <summary>
        /// Output folder for batch files. It is null here unless a subclass overrides it.
        /// </summary>
        public virtual string Pathname { get; }
    }
}
