/*
 * Handles measurement markers on OxyPlot charts. Key presses on a plot are routed to marker
 * actions. Markers are built as MarkerAnnotation lines, one per selected series, and saved through
 * RepositoryAccess.Repo under a key made from the measurement date by MakeStringFromDate, so reads
 * and writes must format that date the same way. Adding a live marker first shows dotted preview
 * lines and asks whether to replace a marker with the same counter. It then adds and saves the
 * real lines and rewrites a Log.txt summary on the desktop. Static fields such as IsTextVisible,
 * mw and IsDuotecMode are shared across calls, and every Add or Remove on a plot's Annotations is
 * done under model.SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using ClientModels.Interfaces;
using ClientModels.Models;
using CommandCommunication.Model;
using DadexModels.Model;
using GalaSoft.MvvmLight.Ioc;
using SELROVIA.DADEx.Interface;
using SELROVIA.Modbus.Devices;
using VelvaNix.Database;
using VelvaNix.Model;
using VelvaNix.View;
using VelvaNix.ViewModel;
using VelvaNix.ViewModel.Dadex;
using VelvaNix.ViewModel.Windows;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace VelvaNix.Helper
{

    /// <summary>
    /// All members are static, so the flags and the marker window below are shared by every plot
    /// that uses these helpers.
    /// </summary>
    public static class MarkerHelper
    {
        /// <summary>
        /// True means marker lines and text are currently shown. HideMarkers flips it, and new
        /// markers take Automatic text colour when it is true and Transparent when it is false. It
        /// starts false, so newly created marker text is invisible until H is pressed.
        /// </summary>
        public static bool IsTextVisible = false;

        /// <summary>
        /// Compared with the lowercased name of the pressed OxyKey in OnKeyDownPlotModel, for
        /// example "f2" for OxyKey.F2. A match remaps the key to B (basic view) or M (advanced
        /// view).
        /// </summary>
        public static string MarkerBasicViewKey;
        public static string MarkerAdvanceViewKey;
        /// <summary>
        /// Kept between calls so OpenMarkerWindow can bring an open window back instead of creating
        /// a second one.
        /// </summary>
        public static View.MarkerView mw;

        /// <summary>
        /// Uses dots instead of colons in the time part. The result is the repository key for a
        /// measurement's markers and is formatted with InvariantCulture, so it does not depend on
        /// the user's locale.
        /// </summary>
        private const string SaveDatePattern = "yyyy-MM-dd HH.mm.ss";

        /// <summary>
        /// When set, the M and B keys minimise the main window before showing the marker view, and
        /// RemoveExistingMarkerFromLiveMeasurement replaces a marker without asking.
        /// </summary>
        public static bool IsDuotecMode { get; set; }

        /// <summary>
        /// Key handler for a plot. Every path sets e.Handled to true, so the plot's own key
        /// bindings never receive a key that reaches this method. The live-only actions (M, B, +
        /// and -) also depend on isLive or on the container being a live measurement or live Modbus
        /// device.
        /// </summary>
        public static void OnKeyDownPlotModel(object sender, OxyKeyEventArgs e, PlotModel model, IMeasurementDateContainer measurementContainer, BaseGraphViewModel me, List<ValueModelPlusPlot> selectedValueModels, bool isLive)
        {
            if (measurementContainer == null)
            {
                e.Handled = true;
            }
            else
            {
                // A live measurement that has been stopped ignores all keys, including the export
                // keys E and C.
                var liveMeasurementContainer = measurementContainer as LiveMeasurementContainer;
                if (liveMeasurementContainer != null)
                {
                    if (liveMeasurementContainer.MeasureStatus == Status.Stopped)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // A live graph that is showing a saved measurement also ignores all keys.
                if (me is LiveGraphViewModel && measurementContainer is SavedMeasurementContainer)
                {
                    e.Handled = true;
                    return;
                }

                // Both remaps run in order. If the two configured keys were equal, the second
                // assignment wins and the key becomes M.
                var check = e.Key.ToString().ToLower();
                if (check == MarkerBasicViewKey) e.Key = OxyKey.B;
                if (check == MarkerAdvanceViewKey) e.Key = OxyKey.M;

                switch (e.Key)
                {
                    // E overwrites Log.csv on the desktop. No exception handling sits between here
                    // and the file write, so IO errors propagate out of the key handler.
                    case OxyKey.E:     //E 
                        MarkerHelper.CreateCSVFileFromDatabase(measurementContainer);
                        break;

                    case OxyKey.M:     //M  Advanced Marker Display  
                        // M and B only open the marker view on live plots. On other plots they are
                        // swallowed without effect.
                        if (isLive)
                        {
                            if (IsDuotecMode)
                                Application.Current.MainWindow.WindowState = WindowState.Minimized;
                            ShowMarkerView(model, measurementContainer, selectedValueModels, true);
                        }
                        break;

                    case OxyKey.B:      //B  Basic Marker Display
                        if (isLive)
                        {
                            if (IsDuotecMode)
                                Application.Current.MainWindow.WindowState = WindowState.Minimized;
                            ShowMarkerView(model, measurementContainer, selectedValueModels, false);
                        }
                        break;

                    // C rebuilds Log.txt and refreshes the text shown in the MarkerViewModel.
                    case OxyKey.C:     //C c 
                        MarkerHelper.CreateDataFileFromContainer(measurementContainer);
                        break;
                    case OxyKey.H:     //H h 
                        MarkerHelper.HideMarkers(model);
                        break;

                    // The next marker number lives in the shared MarkerViewModel. It advances only
                    // when AddMarker2liveMeasurement returns true, which needs at least one
                    // selected series and no "No" answer in the replace dialog.
                    case OxyKey.Add:     //+ 
                        if (measurementContainer is LiveMeasurementContainer || measurementContainer is BaseLiveModbusDevice)
                        {
                            var vm = SimpleIoc.Default.GetInstance<MarkerViewModel>();
                            if (MarkerHelper.AddMarker2liveMeasurement(selectedValueModels, model, measurementContainer, vm.MarkerIndex, vm.Comment))
                                vm.MarkerIndex++;
                        }
                        break;

                    // The index steps back only when the repository reported a deleted row. For
                    // example, if MarkerIndex is 4 and M3 is removed, the next + press creates M3
                    // again.
                    case OxyKey.Subtract:     //- 
                        if (measurementContainer is LiveMeasurementContainer || measurementContainer is BaseLiveModbusDevice)
                        {
                            var vm = SimpleIoc.Default.GetInstance<MarkerViewModel>();
                            if (MarkerHelper.RemoveLastMarkerFromLiveMeasurement(selectedValueModels, model, measurementContainer))
                                vm.MarkerIndex--;
                        }
                        break;
                }
                e.Handled = true;
            }
        }


        /// <summary>
        /// Opens or restores the marker window first, then broadcasts the plot, container and
        /// selection with the "MarkerViewDisplayed" token for whoever is registered for it. It
        /// finally rewrites Log.txt so the view's file text matches the database.
        /// </summary>
        private static void ShowMarkerView(PlotModel model, IMeasurementDateContainer measurementContainer, List<ValueModelPlusPlot> selectedValueModels, bool isAdvancedMarkerViewVisbile)
        {
            OpenMarkerWindow();
            var message = new MarkerMessageData
            {
                SelectedValueModels = selectedValueModels,
                Model = model,
                MeasurementContainer = measurementContainer,
                IsAdvancedMarkerViewVisbile = isAdvancedMarkerViewVisbile
            };
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message, "MarkerViewDisplayed");
            CreateDataFileFromContainer(measurementContainer);
        }

        /// <summary>
        /// A window is reused only while it is visible. After it has been closed, IsVisible is
        /// false and a new MarkerView is created, owned by the main window so it stays above it.
        /// </summary>
        private static void OpenMarkerWindow()
        {
            if (mw != null && mw.IsVisible)
            {
                if (mw.WindowState == System.Windows.WindowState.Minimized)
                    mw.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                mw = new MarkerView
                {
                    Owner = Application.Current.MainWindow
                };
                mw.Show();
            }
        }
        #region Database

        /// <summary>
        /// Adds one annotation per stored marker of the measurement. The Y axis keys cycle downward
        /// through y{count} to y1. For example, with 3 selected values and 5 markers, the keys are
        /// y3, y2, y1, y3, y2. The markers keep their stored X and counter text, and all are added
        /// whatever their ValueID.
        /// </summary>
        public static void AddMarker2PDF(CommandCommunication.SelectedControl.SelectedValues selectedValues, IMeasurementDateContainer container, PlotModel model)
        {
            var measDate = MakeStringFromDate(container.MeasurementDate.Date);
            var markers = RepositoryAccess.Repo.GetMarkersForMeasDate(measDate);

            int iValue = selectedValues.Collection.Count;

            foreach (var item in markers)
            {
                // Restarts the cycle at the collection count once y1 has been used.
                if (iValue == 0) iValue = selectedValues.Collection.Count;
                var yKey = $"y{iValue}";
                iValue--;
                var markerline = new MarkerAnnotation
                {
                    YAxisKey = yKey,
                    Marker = item,
                    Text = item.Counter,
                    X = item.X
                };
                lock (model.SyncRoot)
                {
                    model.Annotations.Add(markerline);
                }
            }
        }

        /// <summary>
        /// Builds semicolon-separated text with one line per run of equal counters. Each line looks
        /// like "M1;time;name;value;unit;name;value;unit;comment". Grouping depends on the order
        /// the repository returns, so a counter that reappears after another one starts a new line.
        /// </summary>
        public static string LoadCSVDataFromDatabase(string DateMeas)
        {
            var markers = RepositoryAccess.Repo.GetMarkersForMeasDate(DateMeas);
            var previousCounter = "";
            var header = "";
            var currentCounter = "";
            MarkerModel markerOld = new MarkerModel();

            foreach (var marker in markers)
            {

                currentCounter = marker.Counter;

                //Neue Linie bei neuem Punkt M1,M2 ...
                if (currentCounter != previousCounter)
                {
                    //letzte Kommentar an die Linie hängen
                    if (previousCounter.Trim() != "")
                        header = header + ";" + markerOld.Comment;
                    // The leading "\n" of the first line is removed by the Trim below.
                    header = header + "\n" + currentCounter + ";" + marker.TimeMarkerSet;
                }
                previousCounter = currentCounter;

                header = header + ";" + marker.Name + ";" + marker.Value + ";" + marker.Unit;
                markerOld = marker;
            }

            // Closes the final line with its comment, since the loop only closes a line when the
            // next counter begins.
            header = header + ";" + markerOld.Comment;
            header = header.Trim();

            return header;
        }

        /// <summary>
        /// Saves the annotation's MarkerModel. Failures are shown in a message box and swallowed,
        /// so AddMarker2liveMeasurement goes on adding and saving the remaining lines.
        /// </summary>
        public static void Write2Database(MarkerAnnotation markerline, IMeasurementDateContainer measurementContainer)
        {
            try
            {
                RepositoryAccess.Repo.SaveMarker(markerline.Marker);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error in write2Database:\n\n" + e.ToString());
            }
        }

        /// <summary>
        /// Returns text for a report. It starts with "Units:" and the distinct name:unit pairs
        /// separated by tabs. After a blank line come blocks headed by counter, time and comment,
        /// followed by name=value pairs ending in "|". For example, the output could read
        /// "Units:\nTemp:C" and then "\n\nM1 12:00:00 start\nTemp=21|".
        /// </summary>
        public static string WriteMarkerInfo2PDF(DateTime? DateMeas)
        {
            var measDate = MakeStringFromDate(DateMeas);
            var markers = RepositoryAccess.Repo.GetMarkersForMeasDate(measDate);

            //Liste der verwendeten Messgroessen und Ihrer Einheit erzeugen
            var markerSorted = markers.OrderBy(x => x.TimeMarkerSet);

            List<string> values = new List<string>();
            string nameUnit;
            foreach (var item in markerSorted)
            {
                nameUnit = item.Name + ":" + item.Unit;
                // Keeps the first-seen order of each distinct name:unit pair.
                if (!(values.Exists(x => x == nameUnit)))
                {
                    values.Add(nameUnit);
                }
            }
            string header = "Units:\n" + string.Join("\t", values);

            var text = "";
            var currentCounter = "";
            var previousCounter = "";

            foreach (var item in markerSorted)
            {
                currentCounter = item.Counter;

                //Neue Linie bei neuem Punkt M1,M2 ...
                if (currentCounter != previousCounter)
                {
                    text = text + "\n" + currentCounter + " " + item.TimeMarkerSet + " " + item.Comment + "\n";
                }
                previousCounter = currentCounter;
                text = text + item.Name + "=" + item.Value + "|";
            }
            // Trim removes the "\n" that precedes the first block.
            text = text.Trim();
            return header + "\n\n" + text;
        }

        #endregion

        #region Markers

        /// <summary>
        /// Removes every MarkerAnnotation from the plot, including preview lines, because
        /// PreviewMarkerAnnotation objects are handled as MarkerAnnotation here. ToList takes a
        /// snapshot first, so removing items does not disturb the enumeration.
        /// </summary>
        internal static void ResetMarkerAnnotations(PlotModel model)
        {
            var markerAnnotations = model.Annotations.ToList().Where(a => a is MarkerAnnotation);

            foreach (var marker in markerAnnotations)
            {
                lock (model.SyncRoot)
                {
                    model.Annotations.Remove(marker);
                }
            }
        }

        /// <summary>
        /// Lad die Marker Information von den selektierten Messwerten aus der Datenbank
        /// Erzeugt Markerlines in dem Graphen
        /// </summary>
        /// <param name="selectedValueModels">Messwerte die im Graphen dargestellt werden</param>
        /// <param name="measurementContainer">Contains Measuremnt Date Key für Durchsuchung der Datenbank</param>
        /// <param name="model">PlotModel</param>
        public static void ReadMarkerFromDatabase(IMeasurementDateContainer measurementContainer, PlotModel model, List<ValueModelPlusPlot> selectedValueModels)
        {
            // Nothing is drawn without a selection or a container.
            if (selectedValueModels == null || measurementContainer == null)
                return;

            try
            {
                var measDate = MakeStringFromDate(measurementContainer.MeasurementDate.Date);
                var markers = RepositoryAccess.Repo.GetMarkersForMeasDate(measDate);
                // linePosition is the vertical place of the label text. It restarts at 1 for each
                // new counter and, in one-graph mode, moves down for each further line of the same
                // counter.
                var linePosition = 1d;
                string lastCounter = string.Empty;
                bool firstRow = false;
                bool oneGraph = AppSettingsModel.Instance.ShowSeriesInOneGraph;
                int counter = 0;

                foreach (var marker in markers)
                {
                    counter++;

                    // firstRow marks the first stored row of a counter, which gets the text with
                    // header in one-graph mode.
                    if (marker.Counter != lastCounter)
                    {
                        linePosition = 1d;
                        lastCounter = marker.Counter;
                        firstRow = true;
                    }
                    else
                    {
                        firstRow = false;
                    }

                    // Stored markers whose ValueID matches no currently selected series are
                    // skipped, so only the plotted quantities get lines.
                    ValueModelPlusPlot valuePlusPlot = GetSelectedValueModel(marker.ValueID, selectedValueModels);
                    if (valuePlusPlot == null)
                    {
                        continue;
                    }

                    // The line is tied to the Y axis of the matched value's first series, so it is
                    // drawn on that series' own axis.
                    var yKey = ((XYAxisSeries)valuePlusPlot.Series[0]).YAxisKey;

                    var markerline = new MarkerAnnotation
                    {
                        YAxisKey = yKey,
                        Marker = marker,
                        Text = GetMarkerText(oneGraph, firstRow, marker),
                        ToolTip = GetMarkerText(oneGraph, firstRow, marker),
                        TextColor = (IsTextVisible ? OxyColors.Automatic : OxyColors.Transparent),
                        X = marker.X,
                        TextLinePosition = linePosition
                    };
                    // The position for the next line of the same counter is computed from this
                    // annotation's text height.
                    linePosition = GetLinePosition(oneGraph, linePosition, markerline, model);
                    lock (model.SyncRoot)
                    {
                        model.Annotations.Add(markerline);
                    }
                }
            }
            catch (Exception ee)
            {
                // Annotations added before an error stay on the plot.
                MessageBox.Show("Error in setMarkerFromDatabase():\n" + ee.ToString());
            }
        }

        /// <summary>
        /// Linear search that compares the ValueID as a string with the stored value. It returns
        /// the first match, or null when none is found.
        /// </summary>
        public static ValueModelPlusPlot GetSelectedValueModel(string valueIDfromDB, List<ValueModelPlusPlot> selectedValueModels)
        {
            foreach (var selectedValueModel in selectedValueModels)
            {
                if (selectedValueModel.ValueModel.ValueID.ToString() == valueIDfromDB)
                {
                    return selectedValueModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Toggles marker visibility. Lines hide by setting StrokeThickness 0 and a transparent
        /// text colour, and show again with thickness 2 and Automatic colour.
        /// </summary>
        public static void HideMarkers(PlotModel model)
        {
            foreach (var item in model.Annotations)
            {
                var markerline = item as MarkerAnnotation;
                if (markerline != null)
                {
                    if (IsTextVisible)
                    {
                        markerline.StrokeThickness = 0;
                        markerline.TextColor = OxyColors.Transparent;
                    }
                    else
                    {
                        markerline.StrokeThickness = 2;
                        markerline.TextColor = OxyColors.Automatic;
                    }
                }
            }
            // Flipped after the loop, so the branch taken above reflects the state before this
            // call.
            IsTextVisible = !IsTextVisible;
            // Redraws without updating the series data.
            model.InvalidatePlot(false);
        }

        /// <summary>
        /// Fügt den neuen Marker dem Graph und der Datenbank  hinzu
        /// </summary>
        public static bool AddMarker2liveMeasurement(List<ValueModelPlusPlot> selectedValueModels, PlotModel model, IMeasurementDateContainer measurementContainer, int markerIndex, string markerComment)
        {
            MarkerStatusResult markerStatus = MarkerStatusResult.New;
            var iValue = 0;
            var imarker = markerIndex;

            #region (1) Create new marker(s) (markerAnnotation) for current model (plot)


            var markers = new List<MarkerAnnotation>();
            double linePosition = 1;
            bool oneGraph = AppSettingsModel.Instance.ShowSeriesInOneGraph;

            // The loop runs backwards while iValue counts up. With 3 selected series, index 2 gets
            // y1, index 1 gets y2 and index 0 gets y3, matching GetPreviewMarker.
            for (int i = selectedValueModels.Count - 1; i >= 0; i--)
            {
                var vmp = selectedValueModels[i];

                iValue++;
                var yKey = $"y{iValue}";
                var marker = new MarkerModel
                {
                    Counter = $"M{imarker}",
                    TimeStampMeas = MakeStringFromDate(measurementContainer.MeasurementDate.Date),
                    TimeMarkerSet = vmp.ValueModel.GetLastDate.ToString("T", CultureInfo.InvariantCulture),
                    Name = vmp.ValueModel.Name,
                    Value = vmp.ValueModel.FormatedValue,
                    ValueID = $"{vmp.ValueModel.ValueID}",
                    Unit = vmp.ValueModel.Unit,
                    Comment = markerComment,
                    X = DateTimeAxis.ToDouble(((ItemsSeries)vmp.Series[0]).ItemsSource.Cast<DateValue>().LastOrDefault().Date)
                };

                var markerline = new MarkerAnnotation
                {
                    YAxisKey = yKey,
                    Marker = marker,
                    Text = GetMarkerText(oneGraph, i == selectedValueModels.Count - 1, marker),
                    ToolTip = GetMarkerText(oneGraph, i == selectedValueModels.Count - 1, marker),
                    TextColor = (IsTextVisible ? OxyColors.Automatic : OxyColors.Transparent),
                    X = marker.X,
                    TextLinePosition = linePosition
                };

                linePosition = GetLinePosition(oneGraph, linePosition, markerline, model);

                markers.Add(markerline);

            }
            #endregion


            // No selected series means no marker. Returning false keeps the caller's index
            // unchanged.
            if (markers.Count == 0)
                return false;
            // The time shown in the replace dialog comes from the first marker built.
            var theDate = markers[0].Marker.TimeMarkerSet;

            // The dotted preview lines are visible while the replace dialog is open and are
            // removed whatever the answer.
            var newMarker = GetPreviewMarker(model, selectedValueModels);
            AddPreviewMarker(newMarker, model);
            markerStatus = RemoveExistingMarkerFromLiveMeasurement(imarker, measurementContainer.MeasurementDate.Date, theDate, newMarker, model, markerComment);
            RemovePreviewMarker(model);
            // On Cancel nothing is added or saved. On Shuffle or New the new lines are added
            // below.
            if (markerStatus == MarkerStatusResult.Cancel)
                return false;
            #region Add marker(s) to graph & database
            foreach (var markerAnnotation in markers)
            {
                lock (model.SyncRoot)
                {
                    model.Annotations.Add(markerAnnotation);
                }
                Write2Database(markerAnnotation, measurementContainer);
            }

            #endregion

            model.InvalidatePlot(false);

            // Log.txt and the marker view text are refreshed after the database has changed.
            CreateDataFileFromContainer(measurementContainer);

            return true;
        }

        /// <summary>
        /// Moves the label position down by the number of non-empty text lines times a step of 14
        /// units over the plot height. For example, at a height of 700 the step is 0.02, so a
        /// three-line label moves the position from 1 to 0.94. Outside one-graph mode the position
        /// is returned unchanged. A null annotation gives 0.
        /// </summary>
        private static double GetLinePosition(bool oneGraph, double linePosition, MarkerAnnotation markerline, PlotModel model)
        {
            double MarkerHightStep = 0.015;
            if (model != null)
            {
                // Uses the WPF view's ActualHeight when the model is attached to a view, and the
                // model's own Height otherwise. The default step of 0.015 applies only when there
                // is no model.
                var height = (OxyPlot.Wpf.PlotView)model.PlotView != null ? ((OxyPlot.Wpf.PlotView)model.PlotView).ActualHeight : model.Height;
                MarkerHightStep = 1d / height * 14;
            }
            
            if (markerline == null) return 0d;

            if (oneGraph)
            {
                var newLinePosition = linePosition - MarkerHightStep * markerline.Text.Split(new char[] { '\n' }).Count(c => !string.IsNullOrEmpty(c));
                linePosition = newLinePosition;
            }

            return linePosition;
        }

        /// <summary>
        /// In one-graph mode all labels of a counter stack on one plot, so only the first carries
        /// the header text. With separate graphs each line shows the full marker text.
        /// </summary>
        private static string GetMarkerText(bool oneGraph, bool isFirstRow, MarkerModel marker)
        {
            if (oneGraph)
                return (isFirstRow ? marker.MarkerTextWithHeader : marker.MarkerTextShort);
            else
                return marker.MarkerText;
        }

        /// <summary>
        /// A null date gives a null key.
        /// </summary>
        public static string MakeStringFromDate(DateTime? date)
        {
            return date?.ToString(SaveDatePattern, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Removes the last marker with a identical counter from Database
        /// </summary>
        /// <param name="measurementDate">Measurement Key</param>
        /// <param name="marker">Marker</param>
        /// <returns>true if deleted</returns>
        public static bool RemoveExistingMarkerFromDatabase(DateTime? measurementDate, string marker)
        {
            var measDate = MakeStringFromDate(measurementDate);
            var result = RepositoryAccess.Repo.DeleteLastMarker(measDate, marker);
            return result > 0;
        }

        /// <summary>
        /// Renumbers Markers and Resizes the line on the y axis of the repective marker line when
        /// The user has interactively perfomed a zoom on the graph.
        /// </summary>
        /// <param name="actualModel"></param>
        internal static void ResizeMarkerText(PlotModel actualModel)
        {
            if (actualModel != null)
            {

                var markers = actualModel.Annotations.Where(a => a is MarkerAnnotation)?.ToList();

                if (markers?.Count() > 0)
                {
                    MarkerAnnotation oldMarkerAnnotation = null;
                    var page = 1d;

                    foreach (MarkerAnnotation markerline in markers)
                    {
                        // For the first annotation the previous counter is null, so the position
                        // starts at 1.
                        if (markerline.Marker.Counter != oldMarkerAnnotation?.Marker?.Counter)
                            page = 1d;

                        markerline.TextLinePosition = page;

                        page = GetLinePosition(AppSettingsModel.Instance.ShowSeriesInOneGraph, page, markerline, actualModel);

                        oldMarkerAnnotation = markerline;
                    }
                }
            }
        }

        /// <summary>
        /// Dialog Window : removes the given marker
        /// </summary>
        /// <param name="markerCounter">marker to remove</param>
        /// <param name="measDate">measurement date</param>
        /// <param name="timeNewMarkerWasSet">last time the new marker was set</param>
        /// <param name="markerComment"></param>
        /// <returns>
        /// Shuffle = marker removed
        /// Cancel = user declined
        /// New = no marker removed
        /// </returns>
        public static MarkerStatusResult RemoveExistingMarkerFromLiveMeasurement(int markerCounter, DateTime? measDate, string timeNewMarkerWasSet, List<MarkerAnnotation> newMarker, PlotModel model, string markerComment)
        {
            try
            {
                // Both branches below overwrite this initial value.
                var marker = "dummy";
                if (IsFxxxDutotecMarker(markerComment))
                {
                    marker = markerComment;
                }
                else
                {
                    marker = $"M{markerCounter}";
                }


                bool oneNewLineOnly = false;
                MarkerStatusResult result = MarkerStatusResult.New;

                // Scans from the end so RemoveAt does not shift the indexes still to be visited.
                for (int i = model.Annotations.Count - 1; i >= 0; i--)
                {
                    var markerExit = model.Annotations[i] as MarkerAnnotation;
                    if (markerExit != null)
                    {
                        if (markerExit.Marker?.Counter == marker || markerExit.Marker?.Comment == marker)
                        {
                            string message = $"Shuffle existing marker {marker} at {markerExit.Marker.TimeMarkerSet} to {timeNewMarkerWasSet}?";
                            string caption = "Question";

                            // oneNewLineOnly limits the question to the first match found.
                            if (!IsDuotecMode && !oneNewLineOnly && MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                            {
                                oneNewLineOnly = true;
                                result = MarkerStatusResult.Cancel;
                                break;
                            }

                            oneNewLineOnly = true;

                            lock (model.SyncRoot)
                            {
                                model.Annotations.RemoveAt(i);
                            }

                            RemoveExistingMarkerFromDatabase(measDate, marker);

                            result = MarkerStatusResult.Shuffle;
                        }
                    }
                }
                return result;
            }
            catch (Exception ee)
            {
                // On an error the dialog reports it and New is returned, so the caller goes on to
                // add the new marker.
                MessageBox.Show("Error in removeExistingMarkerFromLiveMeasurement:\n\n" + ee.Message);
                return MarkerStatusResult.New;
            }
        }

        /// <summary>
        /// Erzeugt die Marker ohne Ihre Position
        /// </summary>
        /// <param name="model">PlotModel</param>
        ///<param name="selectedValueModels">ausgewaehlte Messewrte</param>
        /// <returns>Liste mit den neuen Markern der ausgewaehlten Messwerte</returns>
        public static System.Collections.Generic.List<MarkerAnnotation> GetPreviewMarker(PlotModel model, System.Collections.Generic.List<VelvaNix.Model.ValueModelPlusPlot> selectedValueModels)
        {
            var markers = new List<MarkerAnnotation>();
            var iValue = 0;
            for (int i = selectedValueModels.Count - 1; i >= 0; i--)
            {
                iValue++;
                var yKey = string.Format("y{0}", iValue);

                var markerline = new PreviewMarkerAnnotation
                {
                    YAxisKey = yKey,
                    X = DateTimeAxis.ToDouble(((ItemsSeries)selectedValueModels[i].Series[0]).ItemsSource.Cast<DateValue>().LastOrDefault().Date)
                };
                markers.Add(markerline);
            }
            return markers;
        }

        /// <summary>
        /// Fügt die neue Marker dem  Graphen hinzu
        /// </summary>
        /// <param name="newMarker">neue Marker</param>
        /// <param name="model">plotModel in der die Annotations gesetzt werden</param>
        public static void AddPreviewMarker(List<MarkerAnnotation> newMarker, PlotModel model)
        {
            foreach (var mar in newMarker) {
                mar.LineStyle = LineStyle.Dot;
                mar.StrokeThickness = 1d;

                lock (model.SyncRoot) {
                    model.Annotations.Add(mar);
                }
            }           
            model.InvalidatePlot(false);
        }

        public static void RemovePreviewMarker(PlotModel model)
        {
            // Walks backwards so removing an item does not shift the ones still to be checked.
            for (var i = model.Annotations.Count - 1; i >= 0; i--)
            {
                var previewMarker = model.Annotations[i] as PreviewMarkerAnnotation;
                if (previewMarker != null)
                {
                    lock (model.SyncRoot)
                    {
                        model.Annotations.Remove(previewMarker);
                    }
                }
            }
            model.InvalidatePlot(false);
        }

        /// <summary>
        /// Remove last marker in live measurement
        /// </summary>
        /// <param name="selectedValueModels">parameter of current graph</param>
        /// <param name="model">model of current graph</param>
        /// <param name="measurementContainer">measurementcontainer of current graph</param>
        /// <returns>
        /// true: valid remove job - even user choice 'yes'
        /// false: invalid remove job - even user choice 'no'
        /// </returns>
        public static bool RemoveLastMarkerFromLiveMeasurement(List<ValueModelPlusPlot> selectedValueModels, PlotModel model, IMeasurementDateContainer measurementContainer)
        {
            var markerLast = model.Annotations.Count > 0 ? model.Annotations[model.Annotations.Count - 1] as MarkerAnnotation : null;

            if (markerLast != null)
            {
                string caption = "Question";

                string message = $"Remove last maker {markerLast.Marker.Counter} at {markerLast.Marker.TimeMarkerSet}?";


                // Yes is the default button, so pressing Enter confirms the removal.
                if (MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No)
                    return false;

                for (int i = model.Annotations.Count - 1; i >= 0; i--)
                {
                    lock (model.SyncRoot)
                    {
                        // Deletes every marker line that has the same Counter as the last marker.
                        var markerLine = model.Annotations[i] as MarkerAnnotation;
                        if (markerLine != null && markerLine.Marker?.Counter == markerLast.Marker.Counter)
                            model.Annotations.RemoveAt(i);
                    }
                }

                // The lines are already gone from the plot here. A delete that affects no rows
                // only changes the return value and skips the file refresh.
                if (RemoveExistingMarkerFromDatabase(measurementContainer.MeasurementDate.Date, markerLast.Marker.Counter))
                {
                    CreateDataFileFromContainer(measurementContainer);
                    return true;
                }

                return false;
            }
            else
            {
                MessageBox.Show("No marker to remove");
                return false;
            }
        }
        #endregion

        #region File Creation
        /// <summary>
        /// Erstellt die CSV File aus den Datenbankinformationen
        /// File wird auf dem Desktop unter den den Name Log.CSV abgelegt
        /// </summary>
        /// <param name="container">container with the measurement date to identify the markers</param>
        public static void CreateCSVFileFromDatabase(IMeasurementDateContainer container)
        {
            var measDate = MakeStringFromDate(container.MeasurementDate.Date);
            var csv = LoadCSVDataFromDatabase(measDate);
            var pathDesktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var nameFile = System.IO.Path.Combine(pathDesktop, "Log.csv");
            System.IO.File.WriteAllText(nameFile, csv);
        }
        /// <summary>
        /// Erstellt die Text File aus den Datenbankinformationen
        /// File wird auf dem Desktop unter den den Name Log.txt abgelegt
        /// </summary>
        /// <param name="container">container with the measurement date to identify the markers</param>
        public static void CreateDatatFileFromDatabase(IMeasurementDateContainer container)
        {
            try
            {
                var measDate = MakeStringFromDate(container.MeasurementDate.Date);
                var markers = RepositoryAccess.Repo.GetMarkersForMeasDate(measDate);

                var currentCounter = "";
                var device = "-";
                var serial = "-";
                var previousCounter = "";


                var pathDesktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var nameFile = System.IO.Path.Combine(pathDesktop, "Log.txt");
                int iValue = 0;


                using (StreamWriter outputFile = System.IO.File.CreateText(nameFile))
                {
                    // IsSubclassOf is false for the exact base type itself, so only derived
                    // container types are matched by the two checks.
                    if (container.GetType().IsSubclassOf(typeof(ModbusDevice)))
                    {
                        device = (container as ModbusDevice).Name;
                    }
                    else if (container.GetType().IsSubclassOf(typeof(MeasurementDateContainer)))
                    {
                        var dadexContainer = container as MeasurementDateContainer;
                        if (dadexContainer != null)
                        {
                            device = $"{dadexContainer.DeviceInfo.DeviceInfo.UnitType}";
                            serial = dadexContainer.DeviceInfo.DeviceInfo.MIN.Serial;
                        }
                    }
                    else
                    {
                        // For other container types the device and serial stay "-", and a
                        // "MeasurementStopped" message is sent. The file is still written
                        // afterwards.
                        MessageBox.Show("unknown or null container type in MarkerHelper.cs createDataFileFromDatabase() : Container type = " + container.GetType()?.ToString());
#pragma warning disable 618
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("dummydata", "MeasurementStopped");
#pragma warning restore 618
                    }

                    outputFile.WriteLine($"{VelvaNix.Properties.Resources.Fuel}: {container.FuelName}");
                    outputFile.WriteLine($"{VelvaNix.Properties.Resources.Date}: {container.MeasurementDate.Date}");
                    outputFile.WriteLine($"{VelvaNix.Properties.Resources.Device}: {device}");
                    outputFile.WriteLine($"{VelvaNix.Properties.Resources.SerialNumber}: {serial}\n");

                    foreach (var marker in markers)
                    {
                        iValue++;
                        currentCounter = marker.Counter;

                        //Neue Linie bei neuem Punkt M1,M2 ...
                        if (currentCounter != previousCounter)
                        {
                            // A block header is written only when the counter differs from the
                            // previous marker's, so markers sharing a counter are listed under one
                            // header.
                            previousCounter = currentCounter;
                            outputFile.WriteLine("[" + marker.Counter + "]");
                            outputFile.WriteLine("@" + marker.TimeMarkerSet);
                            if(!string.IsNullOrEmpty(marker.Comment)) outputFile.WriteLine(marker.Comment);

                        }
                        // Strips "---" from the value on the loaded marker object before it is
                        // written.
                        marker.Value = marker.Value.Replace("---", "");

                        outputFile.WriteLine($"{marker}");
                    }

                }


                var mvm = SimpleIoc.Default.GetInstance<MarkerViewModel>();

                mvm.txtDataFile = nameFile + "\n\n" + System.IO.File.ReadAllText(nameFile);




            }
            catch (Exception e)
            {
                MessageBox.Show("Error in MarkerHelper.cs createDatatFileFromDatabase():\n\n" + e.ToString());
            }
        }

        /// <summary>
        /// Entry point used by the key handler, the marker view and the add and remove paths to
        /// refresh Log.txt.
        /// </summary>
        public static void CreateDataFileFromContainer(IMeasurementDateContainer container)
        {
            CreateDatatFileFromDatabase(container);
        }
        #endregion


        /// <summary>
        /// Check, if Marker is a Fuel-FXXX or Dutotec Marker (part of "FMIN FMAX EMIN EMAX")
        /// </summary>
        /// <param name="comment">comment of marker</param>
        /// <returns>true: is Fuel-FXXX or Dutotec Marker; otherwise false</returns>
        public static bool IsFxxxDutotecMarker(string comment)
        {
            if (string.IsNullOrEmpty(comment)) return false;

            return "FMIN FMAX EMIN EMAX".Contains(comment);
        }
    }
}
