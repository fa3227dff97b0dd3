/*
 * Writes one PDF per measurement of a site into a new folder the user picks. The constructor
 * stores the include flags and starts CreateSeparatePDFs, which asks for a base folder, builds and
 * opens a per-site subfolder, and hooks OnIsLoadingFinished onto each of the site's measurement
 * containers. Each container then produces its own PDF once its data has loaded.
 */
using SELROVIA.Modbus;
using System;
using ClientModels;
using CommandCommunication.Interface;
using DadexModels.Model;
using VelvaNix.Service.Pdf.IncludeDialog;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using Mouse = System.Windows.Input.Mouse;
using Cursors = System.Windows.Input.Cursors;

namespace VelvaNix.Service.Pdf.Creator
{
    public class SitePdfCreatorBatch : SitePdfCreator
    {
        /// <summary>
        /// Holds the chosen folder, then the site subfolder; each later OnIsLoadingFinished call
        /// saves into it.
        /// </summary>
        private string _sFolder;

        public SitePdfCreatorBatch(SiteModel site, bool includeCustomerInfo, bool includeComment, bool includeGraph) :
            base(site)
        {
            IncludeProperties.IncludeCustomerInfo = includeCustomerInfo;
            IncludeProperties.IncludeComment = includeComment;
            IncludeProperties.IncludeGraph = includeGraph;
            // CreateSeparatePDFs is async void, so the constructor returns at its first await and
            // the rest runs afterwards; a cancelled dialog returns before any handler is attached.
            CreateSeparatePDFs(site, includeCustomerInfo, includeComment, includeGraph);
        }

        private async void CreateSeparatePDFs(SiteModel site, bool includeCustomerInfo, bool includeComment, bool includeGraph) {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = System.Environment.GetFolderPath (Environment.SpecialFolder.Personal);
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    _sFolder = dialog.SelectedPath;
                }
                else
                {
                    return;
                }
            }
            
            Mouse.OverrideCursor = Cursors.Wait;
            // Awaiting the delay hands control back to the UI loop so the wait cursor can be
            // shown.
            await Task.Delay(500);
            
            if (site != null)
            {
                // Invalid file-name characters become underscores, e.g. SiteNo "12/A" gives
                // "12_A"; a null number gives an empty part, an empty name or city gives "---".
                string sSiteNo = string.Join("_", (site.SiteNo ?? string.Empty).Split(Path.GetInvalidFileNameChars()));
                string sSiteName = string.IsNullOrEmpty(site.SiteName) ? "---" : string.Join("_", site.SiteName.Split(Path.GetInvalidFileNameChars()));
                string sSiteCity = string.IsNullOrEmpty(site.City) ? "---" : string.Join("_", site.City.Split(Path.GetInvalidFileNameChars()));
                string sSiteFirstNameLastName = site.GetNameForAddress();

                // Base folder C:\Docs, number 7, name Nord and city Ost give
                // C:\Docs\Anlage_7_Nord,Ost.
                _sFolder = (_sFolder + "\\Anlage_" + sSiteNo + "_" + sSiteName + "," + sSiteCity);
                Directory.CreateDirectory(_sFolder);
                Process.Start(_sFolder);
                
                var measurements = GetMeasurementsFor(site, false);
                foreach (var container in measurements)
                {
                    container.IsLoadingFinished 
                        = OnIsLoadingFinished;
                }
            }
            // The cursor returns to the arrow once handlers are attached; the PDFs are written
            // later as containers finish loading.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private async void OnIsLoadingFinished(IMeasurementContainer container)
        {
            string sDate = container.MeasurementDate.DateString;
            DateTime dt = DateTime.Parse(sDate);
            // Parsed with the current culture and rewritten as year-month-day-time, so file names
            // sort by time.
            sDate = dt.ToString ("yyyy-MM-dd-HHmmss");
            string sInfo = container.Info;
            string sFilename = (sDate + "_" + sInfo + ".pdf");

            BasePdfCreator BatchPdfCreator = null;
            // The creator is chosen by the container's runtime type.
            if (container is MeasurementContainer)
                BatchPdfCreator = new DadexPdfCreator(container as MeasurementContainer);
            if (container is SavedModbusDevice)
                BatchPdfCreator = new ModbusPdfCreator(container as SavedModbusDevice);
            BatchPdfCreator.IncludeProperties.IncludeCustomerInfo = IncludeProperties.IncludeCustomerInfo;
            BatchPdfCreator.IncludeProperties.IncludeComment = IncludeProperties.IncludeComment;
            BatchPdfCreator.IncludeProperties.IncludeGraph = IncludeProperties.IncludeGraph;

            BatchPdfCreator.CreatePDF();

            // A non-empty returned text is shown to the user.
            string message = await BatchPdfCreator.SaveDocument(_sFolder + "\\" + sFilename);

            if (!string.IsNullOrEmpty(message))
                MessageBox.Show("Fehler in SitePdfCreatorBatch.cs:\n" + message);
        }
    }
}
