/*
 * Drives the saved-measurement view. A measurement date on the management token cancels loading in
 * the previous container and builds a new SavedMeasurementContainer, or clears it for null. It
 * then refreshes the commands' can-execute state. Later "Values" and "NamesAndUnits" messages
 * reload names, units and average points into that container. They also make the selection, choose
 * the item set with or without a graph, and send table and graph values to other view models by
 * token. Site selection and PDF and CSV export go out as messages, each enabled only while a
 * measurement date is selected.
 */
using ClientModels.Models;
using CommandCommunication.Model;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.Model;
using VelvaNix.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;
using VelvaNix.Message;
using GalaSoft.MvvmLight.Threading;

namespace VelvaNix.ViewModel.Dadex
{
    public class SavedMeasurementViewModel : BaseMeasurementViewModel
    {

        /// <summary>
        /// Token used both as the reply token in SelectSiteMessage and to register the SiteModel
        /// handler, so the chosen site comes back to this view model.
        /// </summary>
        public const string SiteForSavedDadex = nameof(SiteForSavedDadex);

        public const string CommentForSavedDadex = nameof(CommentForSavedDadex);



        private bool _isCommentEditing;


        public SavedMeasurementViewModel()
        {
            MessengerInstance.Register<MeasurementDateContainer>(this, ViewModelLocator.ManagmentToken, (selectedMeasurement) =>
            {
                // The old container's value loading is cancelled before the reference to it is
                // replaced.
                if (Container != null)
                    Container.MeasureValues.CancelLoading();
                if (selectedMeasurement != null)
                {
                    Container = new SavedMeasurementContainer(selectedMeasurement.MeasurementDate);
                }
                else
                {
                    Container = null;
                }
                // CheckBeginInvokeOnUI runs the refresh at once when already on the UI thread and
                // otherwise queues it on the dispatcher.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    SelectSiteForMeasurementCommand.RaiseCanExecuteChanged();
                    SelectMeasurementForPdfCommmand.RaiseCanExecuteChanged();
                    ExportCSVCommand.RaiseCanExecuteChanged();
                });
            });
            MessengerInstance.Register<object>(this, ViewModelLocator.SavedValueSettingsToken, (obj) =>
            {
                // Requires Container to be set and to be a MeasurementDateContainer.
                MessengerInstance.Send(new ValueSettingsParameter()
                {
                    SelectedControl = (Container as MeasurementDateContainer).MeasureControl.SelectedControl,
                    SelectedIndex = SelectedIndex
                });
            });
            MessengerInstance.Register<SiteModel>(this, SiteForSavedDadex, (site) =>
            {
                if (Container != null)
                {
                    UIHelper.SetBusyState();
                    (Container as MeasurementDateContainer).MeasurementDate.SaveSiteReference(site);
                }
            });
            MessengerInstance.Register<string>(this, "NamesAndUnits", async (s) =>
            {
                // Both awaits work on this local copy. If another measurement was selected
                // meanwhile, the check after them drops the stale graph update.
                var container = Container;
                if (container != null)
                {
                    await container.MeasureValues.UpdateNamesAndUnits();
                    await container.MeasureValues.UpdateAvgPoints();
                    if (container != Container)
                        return;
                    var sc = (container as MeasurementDateContainer).MeasureControl.SelectedControl;
                    MessengerInstance.Send(sc.GraphValues, "InitSavedSelectedValuesGraph");
                }
            });
            MessengerInstance.Register<string>(this, "Values", async (s) =>
            {
                if (Container != null)
                {
                    // Any exception ends the handler with no further updates.
                    try
                    {
                        await Container.MeasureValues.UpdateNamesAndUnits();
                        // HasNoMedium is raised after the names and units have loaded.
                        RaisePropertyChanged(nameof(HasNoMedium));
                        // The selection is finished before the average-point update below
                        // re-initialises the graph from it.
                        await MakeSelection();
                        // Average points and the graph re-initialisation run only when the
                        // settings report average points as available.
                        if (SettingsModel.GetInstance(RepositoryAccess.Repo).AvgPointsAvailable)
                        {
                            await Container.MeasureValues.UpdateAvgPoints();
                            MessengerInstance.Send(Container.SelectedControl.GraphValues, "InitSavedSelectedValuesGraph");
                        }
                    }
                    catch (Exception)
                    { }
                }
            });
        }

        /// <summary>
        /// False when Container is null, is not a MeasurementDateContainer, or has no measurement
        /// date.
        /// </summary>
        private bool IsMeasurementSelected => (Container as MeasurementDateContainer)?.MeasurementDate != null;

        

        public bool IsCommentEditing { get => _isCommentEditing; set => Set(ref _isCommentEditing, value); }


        /// <summary>
        /// A non-null Container is assumed to be a MeasurementDateContainer.
        /// </summary>
        public bool HasNoMedium => Container != null && (Container as MeasurementDateContainer).MeasureControl.HasNoMedium;

        

        /// <summary>
        /// Leaves comment editing and lets the container check its selected control and select. It
        /// then switches to the no-graph items when only a single value exists and sends the table
        /// values on the saved table token. Exceptions are caught and ignored.
        /// </summary>
        private async Task MakeSelection()
        {
            IsCommentEditing = false;
            try
            {
            Container.CheckSelectedControl();
            await Container.MakeSelection();

            // Grouping by list length makes each group's Max equal its key, so the first group
            // encountered in AllValues decides. For example, lengths 1, 5, 1 give groups 1 and 5,
            // the first List has one entry, and the graph item is dropped.
            var groups = Container.AllValues.GroupBy(values => values.ValueList.Count);
            var highest = groups.Select(counts => new { counts, Max = counts.Max(d => d.ValueList.Count) });
            var values = highest.Select(a => new
            {
                a.Max,
                List = a.counts.First(y => y.ValueList.Count == a.Max).ValueList
            });

            // The first group's list length decides; an empty AllValues makes First() throw into
            // the catch below.
            if (Container != null && values != null && values.First().List?.Count == 1)
                // Only max value displayed - no graph
                Items = itemsWithoutGraph;
            else
            {
                // The graph item set is assigned only when Graph is absent, so an existing list
                // that already has it stays as it is.
                if (Items.IndexOf(Resources.Graph) == -1)
                    Items = itemsWithGraph;
            }
            var sc = Container.SelectedControl;
            MessengerInstance.Send(new SelectedValuesMessage(sc.TableValues, sc.IsItemVisible), ViewModelLocator.SavedSelectedValuesTable);
            }
            catch (Exception ex)
            { }
        }



        /// <summary>
        /// Created once on first read, and runnable only while a measurement date is selected.
        /// </summary>
        public RelayCommand SelectSiteForMeasurementCommand => _selectSiteForMeasurementCommand ?? (
            _selectSiteForMeasurementCommand = new RelayCommand(() => MessengerInstance.Send(new SelectSiteMessage() { MessageToken = SiteForSavedDadex }), () => IsMeasurementSelected));

        private RelayCommand _selectSiteForMeasurementCommand;





        /// <summary>
        /// PDF export additionally needs the license limitation to allow it.
        /// </summary>
        public RelayCommand SelectMeasurementForPdfCommmand => _selectMeasurementForPdfCommmand ?? (
            _selectMeasurementForPdfCommmand = new RelayCommand(() => MessengerInstance.Send(new PDFExportMessage() { Container = Container }), () => IsMeasurementSelected && LicenseLimitationModel.CanExportPdf));

        private RelayCommand _selectMeasurementForPdfCommmand;





        /// <summary>
        /// Sent typed as BaseCSVCreator, so handlers registered for the base type receive the Dadex
        /// creator.
        /// </summary>
        public RelayCommand ExportCSVCommand => _exportCSVCommand ?? (
            _exportCSVCommand = new RelayCommand(() => MessengerInstance.Send<BaseCSVCreator>(new DadexCSVCreator(Container as SavedMeasurementContainer)), () => IsMeasurementSelected));

        private RelayCommand _exportCSVCommand;





        /// <summary>
        /// A new command instance is made on each read; executing it toggles comment editing.
        /// </summary>
        public RelayCommand EditCommentCommand => new RelayCommand(() => IsCommentEditing = !IsCommentEditing);
    }
}
