/*
 * Exports each measurement of each site of one customer as its own PDF into a subfolder of a
 * folder the user picks. The export starts from the constructor and walks the customer's sites,
 * then each site's measurements. Each measurement gets a DADEX or Modbus creator, chosen by its
 * runtime type, which receives the three include flags and then renders and saves. A wait cursor
 * covers the run and is reset in the finally block, even after an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using CommandCommunication.Interface;
using System.IO;

using System.Windows.Input;
using ClientModels;
using VelvaNix.DataBase;
using DadexModels.Model;
using SELROVIA.Modbus;

namespace VelvaNix.Service.Pdf.Creator
{
  public class CustomerPdfCreatorBatch : CustomerPdfCreator
  {
    public CustomerPdfCreatorBatch(CustomerModel customer, bool includeCustomerInfo, bool includeComment, bool includeGraph) : base(customer)
    {
      CreateSeparatePDFs(customer, includeCustomerInfo, includeComment, includeGraph);
    }

    /// <summary>
    /// Declared async void and called from the constructor, so the constructor returns before the
    /// export ends. Exceptions inside the try block are shown in a message box instead of reaching
    /// the caller.
    /// </summary>
    private async void CreateSeparatePDFs(CustomerModel customer, bool includeCustomerInfo, bool includeComment, bool includeGraph)
    {
      string sFolder;
      using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog() { SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) })
      {
        // Cancelling the dialog returns before the wait cursor is set, so there is nothing to
        // restore.
        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
          return;
        }
        sFolder = dialog.SelectedPath;
      }

      Mouse.OverrideCursor = Cursors.Wait;
      try
      {

      await Task.Delay(500);

      string sCustomerNo = customer.CustomerNo;
      string sCustomerCity = customer.City;
      string sCustomerFirstNameLastName = customer.GetNameForAddress();

      // For example, customer number 17 with name X and city Y gives the subfolder Kunde_17_X,Y.
      // CreateDirectory leaves an existing folder as it is, and Process.Start opens it through the
      // shell.
      sFolder = sFolder + "\\Kunde_" + sCustomerNo + "_" + sCustomerFirstNameLastName + "," + sCustomerCity;

      Directory.CreateDirectory(sFolder);
      Process.Start(sFolder);

      List<SiteModel> sites = new List<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(customer.ID, false));
      foreach (var site in sites)
      {
        string sSiteNo = site.SiteNo;
        // An empty site name becomes "---", so the file name still has a name part.
        string sSiteName = string.IsNullOrEmpty(site.SiteName) ? "---" : site.SiteName;
        string sSiteCity = string.IsNullOrEmpty(site.City) ? "---" : site.City;
        string sSiteFirstNameLastName = site.GetNameForAddress();

        List<IMeasurementContainer> measurements = GetMeasurementsFor(site, false, null);

        foreach (IMeasurementContainer container in measurements)
        {
          // Awaiting the half-second pause before each measurement hands the UI thread back in
          // between.
          await Task.Delay(500);

          string sDate = container.MeasurementDate.DateString;
          // The stored date string is parsed with the current culture and reformatted as
          // year-month-day-hourminutesecond, so the file names sort by time.
          DateTime dt = DateTime.Parse(sDate);
          sDate = dt.ToString("yyyy-MM-dd-HHmmss");

          string sInfo = container.Info;
          string sFilename = sDate + "_Anlage_" + sSiteNo + "_" + sSiteName + "_" + sInfo + ".pdf";

          BasePdfCreator BatchPdfCreator = null;

          //DADEX:
          if (container is MeasurementContainer)
          {
            BatchPdfCreator = new DadexPdfCreator(container as MeasurementContainer);
          }

          //Modbus:
          if (container is SavedModbusDevice)
          {
            BatchPdfCreator = new ModbusPdfCreator(container as SavedModbusDevice);
          }

          BatchPdfCreator.IncludeProperties.IncludeCustomerInfo = includeCustomerInfo;
          BatchPdfCreator.IncludeProperties.IncludeComment = includeComment;
          BatchPdfCreator.IncludeProperties.IncludeGraph = includeGraph;

          BatchPdfCreator.CreatePDF(null);

          // A non-empty returned message is shown, and the loop then goes on with the next
          // measurement.
          string message = await BatchPdfCreator.SaveDocument(sFolder + "\\" + sFilename, true);
          if (!string.IsNullOrEmpty(message))
            System.Windows.MessageBox.Show("Fehler in CustomerPdfCreatorBatch.cs:\n" + message);
          BatchPdfCreator = null;

        }
      }
      }
      catch (Exception ex)
      {
        System.Windows.MessageBox.Show("Fehler in CustomerPdfCreatorBatch.cs:\n" + ex.Message);
      }
      finally
      {
        Mouse.OverrideCursor = Cursors.Arrow;
      }
    }

  }
}
