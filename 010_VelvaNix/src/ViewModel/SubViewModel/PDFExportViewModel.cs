/*
 * Drives a PDF export dialog. A PDFExportMessage picks the creator: a customer report wins over a
 * site report, which wins over a container report whose creator depends on the container's runtime
 * type. OK either fills a Word template for a measurement container or runs the creator
 * asynchronously. On success the creator's result goes to a save dialog unless batch creation is
 * set, and the window closes. While IsPdfCreating is true, both commands are disabled.
 */
using System;
using ClientModels.Models;
using CommandCommunication.Interface;
using DadexModels.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.Modbus.Devices;
using MqttCommunication.Devices;
using VelvaNix.Database;
using VelvaNix.Docx2PDF;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Service.Pdf.Creator;
using VelvaNix.Properties;
using VelvaNix.Service.Pdf.Creator;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class PDFExportViewModel : ViewModelBase
    {
        private IMeasurementContainer _container;
        private BasePdfCreator _pdfCreator;
        private bool _isPdfCreating;
        private RelayCommand _okCommand;
        private RelayCommand _cancelCommand;

        public PDFExportViewModel()
        {
            MessengerInstance.Register<PDFExportMessage>(this, message =>
            {
                Container = message.Container;
                // Container is stored even when a customer or site creator is chosen.
                if (message.Customer != null)
                {
                    PDFCreator = new CustomerPdfCreator(message.Customer);
                }
                else if (message.Site != null)
                {
                    PDFCreator = new SitePdfCreator(message.Site);
                }
                else if (message.Container != null)
                {
                    // A container of any other type leaves PDFCreator as it was after the previous
                    // message.
                    switch (message.Container)
                    {
                        case MeasurementContainer me:
                            PDFCreator = new DadexPdfCreator(me);
                            break;
                        case BaseSavedModbusDevice md:
                            PDFCreator = new ModbusPdfCreator(md);
                            break;
                        case SavedMqttDevice mq:
                            PDFCreator = new MqttPdfCreator(mq);
                            break;
                    }

                    // Average-value options are enabled only when the graph has a real time range,
                    // with both ends set and different from each other.
                    if (BaseGraphViewModel.CurrentRangeMaximum != DateTime.MinValue &&
                        BaseGraphViewModel.CurrentRangeMinimum != DateTime.MinValue &&
                        BaseGraphViewModel.CurrentRangeMaximum != BaseGraphViewModel.CurrentRangeMinimum)
                    {
                        PDFCreator.IncludeProperties.UseAvgValuesVisible = SettingsModel
                            .GetInstance(RepositoryAccess.Repo).AvgPointsAvailable;
                        PDFCreator.IncludeProperties.UseMarkedAvgValues = true;
                        PDFCreator.IncludeProperties.MarkedAvgValuesReadOnly = false;
                    }
                }
            });
        }

        public IMeasurementContainer Container
        {
            get => _container;
            set => Set(ref _container, value);
        }

        public BasePdfCreator PDFCreator
        {
            get => _pdfCreator;
            set => Set(ref _pdfCreator, value);
        }

        private void OnPdfSuccess()
        {
            // Runs on the UI thread because it opens a dialog and changes command state.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (!PDFCreator.IncludeProperties.CreatePDFBatch) SaveDocument();
                IsPdfCreating = false;
                CancelCommand?.Execute(null);
            });
        }

        /// <summary>
        /// As async void, this returns to OnPdfSuccess at its first await, so IsPdfCreating is
        /// cleared and closing is requested while the file is still being saved.
        /// </summary>
        private async void SaveDocument()
        {
            using (var fd = new System.Windows.Forms.SaveFileDialog
                   {
                       Title = Resources.PDFSave,
                       Filter = Resources.PDFFileFilter,
                       DefaultExt = "pdf",
                       InitialDirectory =
                           Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                       RestoreDirectory = true,
                       ValidateNames = true
                   })
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    UIHelper.SetBusyState();
                    var message = await PDFCreator.SaveDocument(fd.FileName, false);
                    // A non-empty string from the creator is shown as a warning; null or empty
                    // means no message.
                    if (!string.IsNullOrEmpty(message))
                    {
                        System.Windows.Forms.MessageBox.Show(message, "VelvaNix",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                }
        }

        public bool IsPdfCreating
        {
            get => _isPdfCreating;
            set
            {
                // Both commands share the !IsPdfCreating guard, so each change has to refresh
                // both.
                if (Set(ref _isPdfCreating, value))
                {
                    OkCommand.RaiseCanExecuteChanged();
                    CancelCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand OkCommand => _okCommand ??=
            new RelayCommand(async () =>
                {
                    // The signature setting is copied to the shared helper before either export
                    // path runs.
                    PDFHelpers.IncludeSignature = PDFCreator.IncludeSignature;
                    if (PDFCreator.IncludeSignature)
                    {
                        var pad = new View.SignaturePadWindow();
                        pad.ShowDialog();
                        // Cancelling the signature pad stops the export and leaves the dialog
                        // open.
                        if (pad.SignatureWasCanceled) return;
                    }

                    if (PDFCreator.IncludeExcelTemplate)
                    {
                        // Template export runs only for a measurement creator; any other creator
                        // gets an error box.
                        if (PDFCreator is MeasurementPdfCreator creatorMeasurement)
                        {
                            PDFHelpers.CreatePDFperDOCX((MeasurementContainer)creatorMeasurement.Container,
                                PDFCreator.SelectedExceltemplate, PDFCreator.IncludeProperties.IncludeGraph);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("Fehler: Kein Dadexprotokoll");
                        }
                        
                        // The template path closes the window right afterwards, without ever
                        // setting IsPdfCreating.
                        CancelCommand?.Execute(null);
                    }
                    else
                    {
                        // Set before the await so both commands stay disabled until OnPdfSuccess
                        // clears it.
                        IsPdfCreating = true;
                        await PDFCreator.CreatePDF(OnPdfSuccess);
                    }
                }, () => !IsPdfCreating
            );

        /// <summary>
        /// Closing works by broadcasting on the CloseWindow token, and the window listening there
        /// closes.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ??=
            new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow), () =>
                !IsPdfCreating
            );
    }
}
