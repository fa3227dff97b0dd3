/*
 * Bundles a plot model, its selected value models, the measurement container and a visibility flag
 * into one object with no behaviour.
 */
using ClientModels.Interfaces;
using VelvaNix.Model;
using OxyPlot;
using System.Collections.Generic;

namespace VelvaNix.Helper
{
    public class MarkerMessageData
    {
        public List<ValueModelPlusPlot> SelectedValueModels { get; set; }
        public PlotModel Model { get; set; }
        public IMeasurementDateContainer MeasurementContainer { get; set; }

        public bool IsAdvancedMarkerViewVisbile { get; set; }

    }

}
