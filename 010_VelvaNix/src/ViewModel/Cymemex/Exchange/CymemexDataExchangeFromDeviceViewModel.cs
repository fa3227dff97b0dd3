/*
 * Filters and completes the measurements read from the instrument for the CYMEMEX workflow. Every
 * measurement info record, measurement and multi-measurement is checked against the supported
 * program ids. Unsupported ones are counted as handled and skipped without reaching the base
 * class. For supported info records and measurements, the base runs first and PrepareItems follows
 * once the matching base task has finished. PrepareItems sets each site's status, preselects sites
 * that have measurements and hooks OnSelectionChanged, and SaveSelectedMeasurementsAsync then
 * branches on CymemexHelper.ReturnType.
 */
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Types;
using VelvaNix.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using ClientModels.Models.Measurement;
using DadexModels.Model.Commands;
using DatabaseClasses;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using GalaSoft.MvvmLight.Threading;
using CommandCommunication.Interface;
using DadexModels.Model;
using VelvaNix.Interface;
using VelvaNix.Properties;
using VelvaNix.ViewModel.DataExchange;

namespace VelvaNix.ViewModel.Cymemex.Exchange
{
    /// <summary>
    /// Reads measurements from the instrument and skips measure programs that are not supported. In
    /// a single start the sites go to the CYMEMEX database; otherwise the selection is written into the
    /// answer file.
    /// </summary>
    public class CymemexDataExchangeFromDeviceViewModel : DataExchangeFromDeviceViewModel
    {
        /// <summary>
        /// Program ids accepted from the device; only the numeric values matter, and IsSupported
        /// checks against them.
        /// </summary>
        private enum SupportedMeasurements
        {
            Abgas = 1,
            Abgaswege = 4,
            Ringspalt = 2,
            _4Pa = 5,
            _30sMW = 6,
            Soot = 11,
            Free1 = 12,
            Free2 = 13,
        }

        /// <summary>
        /// Compares the id with every enum value, so 1, 2, 4, 5, 6, 11, 12 and 13 give true, and 3
        /// or 7, for example, give false.
        /// </summary>
        private static bool IsSupported(int programId) =>
            ((SupportedMeasurements[])Enum.GetValues(typeof(SupportedMeasurements)))
                .Cast<int>().Any(supportedProgramId => supportedProgramId == programId);

        /// <summary>
        /// Runs over all sites in parallel. A site with three items gets the status "3 Messungen
        /// vorhanden" and ends selected; a site with null or no items gets the KEINE text and stays
        /// unselected.
        /// </summary>
        private void PrepareItems()
        {
            Parallel.ForEach(Items, item =>
            {
                item.Status = (item.Items?.Count > 0)
                    ? string.Format("{0} Messungen vorhanden", item.Items.Count)
                    : "KEINE Messungen vorhanden";

                item.IsSelected = false;
                if (item.Items != null)
                foreach (var dataExchangeItem in item.Items.OrderBy(s => s.Label))
                {
                    // Removing the handler before adding it keeps one subscription per item,
                    // because PrepareItems runs again after every received measurement.
                    dataExchangeItem.SelectionChanged -= OnSelectionChanged;
                    dataExchangeItem.SelectionChanged += OnSelectionChanged;
                }

                if (item.Items?.Count > 0)
                {
                    item.IsSelected = true;
                }
            });
        }

        protected override MeasurementDate GetMeasureDate()
        {
            // Only the first site's items are considered; with no sites or null items the method
            // returns null.
            var items = Items.FirstOrDefault()?.Items;
            if (items != null)
            {
                var basicMeasurements = items.Where(s => s is DataExchangeMeasurement)
                    .Cast<DataExchangeMeasurement>().OrderBy(item => item.Date);
                // Prefers the earliest measurement with program 1: measurements dated day 2
                // (program 4) and day 5 (program 1) give day 5.
                var measurement = basicMeasurements
                    ?.FirstOrDefault(item => item.MessInfo.MeasureInfoFromDevice.MeasureProgram == 1);
                if (measurement != null)
                    return new CymemexDadexDate((IBlobRepository)RepositoryAccess.Repo) { Date = measurement.Date };

                // Without a program 1 measurement, the earliest measurement of any program is
                // used, which is day 2 in the example above.
                var savedMeasurements = items.Where(s => s is DataExchangeMeasurement)
                    .Cast<DataExchangeMeasurement>().OrderBy(item => item.Date);
                var date = savedMeasurements?.FirstOrDefault();
                if (date != null)
                    return new CymemexDadexDate((IBlobRepository)RepositoryAccess.Repo) { Date = date.Date };
            }

            return null;
        }

        protected override async Task SaveSelectedMeasurementsAsync()
        {
            // In a single start, every DataExchangeMeasurement of every site is saved on a
            // background thread, whether it is selected or not; the helper is notified only after
            // the await.
            if (CymemexHelper.ReturnType == CymemexState.SingleStart)
            {
                await Task.Run(() =>
                {
                    foreach (var item in Items.ToList())
                    {
                        foreach (var measurement in item.Items.OfType<DataExchangeMeasurement>()) measurement.SaveToCymemexDB();
                    }
                });

                CymemexHelper.Instance.MultiMeasurementFinished();
                MessengerInstance.Send(DadexModels.Model.Status.SaveDone, "CYMEMEX_EXTRAS");
            }
            else
            {
                // Otherwise the answer file is built from all sites. The device delete starts and
                // the helper closes only when both building and writing succeed.
                var itemsCreator = new CymemexItemsCreator(Container);
                var created = await itemsCreator.MakeInstrumentToPcWith(Items.ToList());
                if (created)
                {
                    if (CymemexHelper.Instance.Write(itemsCreator.Xml))
                    {
                        // Invoke waits for the message to be sent on the UI dispatcher before
                        // Close runs.
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            MessengerInstance.Send(new StartDeleteOnDeviceMessage
                            { Container = Container });
                        });

                        CymemexHelper.Instance.Close();
                    }
                }
            }
        }

        protected override void OnMeasurementInfoChanged(SavedMeasurementInfo? measureInfo)
        {
            if (measureInfo != null)
            {
                // An unsupported program still counts towards NumMeasurements, so the expected
                // total is reached, and CheckGetMeasurements moves on without the base class
                // seeing the record.
                if (!IsSupported(measureInfo.Value.MCI.MeasureProgram))
                {
                    NumMeasurements++;
                    CheckGetMeasurements();
                    return;
                }

                base.OnMeasurementInfoChanged(measureInfo);
                // Items need some time to complete so need to set actions to callback
                TryContinueOnTask(_measureInfoTask, PrepareItems);
            }
            else
            {
                base.OnMeasurementInfoChanged(measureInfo);
            }
        }

        private void TryContinueOnTask(Task task, Action action)
        {
            // If the task is still running, the action is queued as its continuation; otherwise it
            // runs at once on the calling thread.
            if (IsNotTaskCompleted(task))
                task.ContinueWith(t => { action?.Invoke(); });
            else
                action?.Invoke();
        }

        protected override void OnMeasurementChanged(SavedMeasurement measurement,
            List<byte> measureData)
        {
            if (!IsSupported(measurement.MCI.MeasureProgram))
            {
                NumMeasurements++;
                CheckGetMeasurements();
                return;
            }

            base.OnMeasurementChanged(measurement, measureData);
            // Items need some time to complete so need to set actions to callback
            TryContinueOnTask(_savedMeasurementWithDataTask, PrepareItems);
        }

        protected override void OnMeasurementChanged(GetMultiMeasurementByIndexCommand multiMeasurement)
        {
            // Unsupported multi-measurements are counted and skipped by requesting the next one
            // directly.
            if (!IsSupported(multiMeasurement.MCI.MeasureProgram))
            {
                NumMeasurements++;
                ContinueMultiMeasurement();
            }
            else
            {
                base.OnMeasurementChanged(multiMeasurement);
            }

            // In both branches, the import runs automatically once receiving has stopped.
            if (!IsReceiving)
            {
                ImportSelectedCommand?.Execute(this);
            }
        }

        /// <summary>
        /// Raised by a measurement when its selection changes; the site is found through the
        /// measurement's SiteID.
        /// </summary>
        private void OnSelectionChanged(IDataExchangeItem item)
        {
            var site = Items.FirstOrDefault(s => s.SiteID == (item as DataExchangeMeasurement).SiteID);
            if (site != null)
            {
                if (item.IsSelected)
                {
                    site.Status = "Messungen werden übernommen";
                    if (item is DataExchangeMeasurement measurement && site.Items.Count > 0)
                    {
                        // Deselects the other selected measurements of this site that have the
                        // same SelectedMeasureId, so at most one per id stays selected. Each
                        // deselection raises this handler again and goes through the else branch.
                        var exceptSelectedMeasurements =
                            site.Items.Except(new[] { item }).Where(meas =>
                                (meas as DataExchangeMeasurement).MessInfo.SelectedMeasureId == measurement.MessInfo.SelectedMeasureId
                                && meas.IsSelected);
                        foreach (var selectedMeasurement in exceptSelectedMeasurements)
                        {
                            selectedMeasurement.IsSelected = false;
                        }
                    }
                }
                else
                {
                    // The count text comes back only when the site has no selected measurement
                    // left, for example "3 Messungen vorhanden" for three items.
                    if (!site.Items.Any(m => m.IsSelected))
                    {
                        site.Status = string.Format("{0} Messungen vorhanden", site.Items.Count());
                    }
                }
            }
        }

        protected override void OnMultiMeasurementRequested(uint count)
        {
            CymemexHelper.Instance.MultiMeasurementRequest();
            MeasureType = MeasureType.SingleStart;
            // Hack for reset MeasureType next time, because Cymemex could cancel measurement
            RaisePropertyChanged(nameof(MeasureType));
            base.OnMultiMeasurementRequested(count);
        }
    }
}
