/*
 * Drives the view of one saved measurement by reacting to messenger broadcasts. A
 * MeasurementDateContainer message on the management token replaces Container, cancelling loading
 * of the previous one, and re-evaluates the three container-dependent commands on the UI thread.
 * Later "Values" and "NamesAndUnits" messages refresh names, units and average points of that
 * Container, then push graph and table data out through the messenger. Several handlers and
 * properties cast Container to MeasurementDateContainer, so they expect that type whenever it is
 * non-null. Site choice, PDF export and CSV export are sent as messages for other receivers to
 * carry out.
 */
using ClientModels;
using CommandCommunication;
using DadexModels.Database;
using DadexModels.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.DataBase;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace VelvaNix.ViewModel
{
    public class SavedMeasurementViewModel : BaseMeasurementViewModel
    {
        #region constants

        /// <summary>
        /// Used both as the MessageToken of the SelectSiteMessage sent by
        /// SelectSiteForMeasurementCommand and as the token of the SiteModel handler, so the chosen
        /// site comes back to this view model.
        /// </summary>
        public const string SiteForSavedDadex = "SiteForSavedDadex";
        public const string CommentForSavedDadex = "CommentForSavedDadex";

        #endregion

        #region fields

        private RelayCommand _selectSiteForMeasurementCommand;
        private RelayCommand _selectMeasurementForPdfCommmand;
        private RelayCommand _exportCSVCommand;
        /// <summary>
        /// Backing field for IsCommentEditing; MakeSelection resets it to false on every new
        /// selection.
        /// </summary>
        private bool _isCommentEditing;
        private RelayCommand _editCommentCommand;

        #endregion

        #region constructors

        public SavedMeasurementViewModel()
        {
            MessengerInstance.Register<MeasurementDateContainer>(this, ViewModelLocator.ManagmentToken, (selectedMeasurement) =>
            {
                // Loading of the old container is cancelled before it is replaced, so its pending
                // value load stops. A null message clears the selection, which disables every
                // command whose CanExecute reads IsMeasurementSelected.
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

                // CheckBeginInvokeOnUI runs the block at once on the UI thread and otherwise
                // queues it there, because the message may arrive on another thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    SelectSiteForMeasurementCommand.RaiseCanExecuteChanged();
                    SelectMeasurementForPdfCommmand.RaiseCanExecuteChanged();
                    ExportCSVCommand.RaiseCanExecuteChanged();
                });
            });

            // Answers a request on the settings token with the current selected control and
            // SelectedIndex; the cast reads Container without a null check.
            MessengerInstance.Register<object>(this, ViewModelLocator.SavedValueSettingsToken, (obj) =>
            {
                MessengerInstance.Send(new ValueSettingsParameter()
                {
                    SelectedControl = ((MeasurementDateContainer)Container).MeasureControl.SelectedControl,
                    SelectedIndex = SelectedIndex
                });
            });

            MessengerInstance.Register<SiteModel>(this, SiteForSavedDadex, (site) =>
            {
                // A site arriving with no measurement selected is ignored; otherwise the UI is
                // marked busy and the site is saved with the measurement date.
                if (Container != null)
                {
                    UIHelper.SetBusyState();
                    ((MeasurementDateContainer)Container).MeasurementDate.SaveSiteReference(site);
                }
            });

            MessengerInstance.Register<string>(this, "NamesAndUnits", async (s) =>
            {
                if (Container == null) return;

                // Both updates start together, and the graph is re-initialised only after both
                // tasks have finished.
                var tasks = new Task[] { Container.MeasureValues.UpdateNamesAndUnits(), Container.MeasureValues.UpdateAvgPoints() };
                await Task.Factory.ContinueWhenAll(tasks, (t) =>
                {
                    MessengerInstance.Send(Container.SelectedControl.GraphValues, "InitSavedSelectedValuesGraph");
                }).ConfigureAwait(true);
            });

            MessengerInstance.Register<string>(this, "Values", async (s) =>
            {
                if (Container == null) return;

                try
                {
                    // After names and units load, the medium flag is raised and the selection
                    // rebuilt; average points are loaded and the graph re-initialised only when
                    // the settings report them as available.
                    var tasks = new Task[] { Container.MeasureValues.UpdateNamesAndUnits() };
                    await Task.Factory.ContinueWhenAll(tasks, async (t) =>
                    {
                        this.RaisePropertyChanged(nameof(HasNoMedium));
                        MakeSelection();
                        if (SettingsModel.GetInstance(RepositoryAccess.Repo).AvgPointsAvailable)
                        {
                            await Container.MeasureValues.UpdateAvgPoints().ConfigureAwait(true);
                            MessengerInstance.Send(Container.SelectedControl.GraphValues, "InitSavedSelectedValuesGraph");
                        }
                    }).ConfigureAwait(true);
                }
                catch (Exception)
                {
                }
            });
        }
        #endregion

        #region private methods
        /// <summary>
        /// Leaves comment editing, rebuilds the container's selection, chooses the tab list with or
        /// without a graph and sends the selected control's table values on the saved-table token.
        /// Any exception ends the method silently, keeping whatever was already set.
        /// </summary>
        private void MakeSelection()
        {
            IsCommentEditing = false;

            try
            {
                Container.CheckSelectedControl();
                Container.MakeSelection();

                // Groups series by sample count in descending order, so the first entry holds the
                // longest series. For counts 1, 1 and 50, the first group has count 50, and the
                // graph view is offered.
                var list = Container.AllValues
                  .GroupBy(values => values.ValueList.Count).OrderByDescending(counts => counts.Key)
                  .Select(counts => new { counts, highest = counts.Max(d => d.ValueList.Count) })
                  .Select(a => new
                  {
                      a.counts.Key,
                      values = a.counts.First(y => y.ValueList.Count == a.highest).ValueList
                  });

                // If the longest series holds one sample, the graph tab is dropped; otherwise the
                // graph list is assigned only when Resources.Graph is missing, so an existing list
                // is kept. With no values, First throws and the catch ends the method.
                if (Container != null && list != null && list.First().values?.Count == 1)
                {
                    Items = BaseMeasurementViewModel.itemsWithoutGraph;
                }
                else
                {
                    if (Items.IndexOf(Resources.Graph) == -1)
                    {
                        Items = BaseMeasurementViewModel.itemsWithGraph;
                    }
                }


                var selectedControl = Container.SelectedControl;
                MessengerInstance.Send(new SelectedValuesMessage(selectedControl.TableValues, selectedControl.IsItemVisible), ViewModelLocator.SavedSelectedValuesTable);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region commands

        public RelayCommand SelectSiteForMeasurementCommand
        {
            get
            {
                // Created lazily on first access and enabled only while a measurement date is
                // loaded; the token routes the reply to the SiteModel handler registered in the
                // constructor.
                return _selectSiteForMeasurementCommand ??
                    (_selectSiteForMeasurementCommand = new RelayCommand(
                        () => MessengerInstance.Send(new SelectSiteMessage() { MessageToken = SavedMeasurementViewModel.SiteForSavedDadex }), () => IsMeasurementSelected));
            }
        }

        public RelayCommand SelectMeasurementForPdfCommmand
        {
            get
            {
                // Additionally needs the license to allow PDF export; the current Container
                // travels inside the message.
                return _selectMeasurementForPdfCommmand ??
                    (_selectMeasurementForPdfCommmand = new RelayCommand(
                        () => MessengerInstance.Send(new PDFExportMessage() { Container = Container }), () => IsMeasurementSelected && LicenseLimitationModel.CanExportPdf));
            }
        }

        public RelayCommand ExportCSVCommand
        {
            get
            {
                return _exportCSVCommand ?? (_exportCSVCommand = new RelayCommand(ExportCSVCommandExecute, () => IsMeasurementSelected));
            }
        }

        private void ExportCSVCommandExecute()
        {
            // The as-cast gives null when Container is not a SavedMeasurementContainer; the
            // creator is passed to whichever receiver handles it through the messenger.
            BaseCSVCreator creator = new DadexCSVCreator(Container as SavedMeasurementContainer);
            MessengerInstance.Send(creator);
        }

        /// <summary>
        /// True only when Container is non-null and carries a MeasurementDate.
        /// </summary>
        private bool IsMeasurementSelected => ((MeasurementDateContainer)Container)?.MeasurementDate != null;

        #endregion

        public bool IsCommentEditing
        {
            get { return _isCommentEditing; }
            set { Set(ref _isCommentEditing, value); }
        }

        public RelayCommand EditCommentCommand
        {
            get
            {
                return _editCommentCommand ??
                (_editCommentCommand = new RelayCommand(() => IsCommentEditing = !IsCommentEditing));
            }
        }

        /// <summary>
        /// False when nothing is selected; otherwise read from the container's measure control. Its
        /// change is raised by the "Values" handler after names and units load.
        /// </summary>
        public bool HasNoMedium => Container != null ? ((MeasurementDateContainer)Container).MeasureControl.HasNoMedium : false;
    }
}
