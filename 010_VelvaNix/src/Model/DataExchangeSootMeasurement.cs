/*
 * Saves boiler and soot readings from a device measurement. SetLabel looks up the fuel, records
 * whether it is oil and builds the display label. SaveToDB then writes the latest value of each
 * reading as a separate record under the loaded measurement date. Soot numbers and the derivate
 * flag are saved only when the oil flag is set, so SetLabel must run before SaveToDB for them to
 * be written.
 */
namespace VelvaNix.Model
{
    using ClientModels.Models;
    using ClientModels.Models.Measurement;
    using CommandCommunication.Model;
    using DadexModels.Model;
    using DadexModels.Model.Commands;
    using DatabaseClasses;
    using SELROVIA.DADEx.XmlResources;
    using System;
    using System.Linq;

    /// <summary>
    /// DataModel of the measure
    /// </summary>
    public class DataExchangeSootMeasurement : DataExchangeMeasurement
    {
        /// <summary>
        /// Stays false until SetLabel finds a fuel, and keeps its previous value when a later
        /// lookup finds none.
        /// </summary>
        private bool _isOil = false; //relevant nr for soot nr
        public DataExchangeSootMeasurement(GetMultiMeasurementByIndexCommand mi, DeviceInfoModel deviceInfo, IResourceLoader<Controls> controlLoader)
            : base(mi, deviceInfo, controlLoader)
        { }

        public override void SetLabel(DateTime date)
        {
            var f = _resources.GetFuelFor((int)MessInfo.MeasureInfoFromDevice.FuelNumber);
            if (f != null)
                _isOil = f.IsOil();

            Label = _isOil ?
                        $"{date}, {Properties.Resources.TBoiler} & {Properties.Resources.Soot}"
                        : $"{date}, {Properties.Resources.TBoiler}";
            RaisePropertyChanged(nameof(Label));
        }

        public override bool SaveToDB()
        {
            // Nothing is saved unless the measurement is selected, NullCheck passes and the
            // measurement date loads. The result is true if at least one record was written.
            if (IsSelected && NullCheck)
            {
                if (LoadMeasurementDate())
                {
                    bool saved = false;
                    bool sootNoSaved = false;
                    double v;
                    // A missing value fails the pattern match and is skipped. Values of -1 or
                    // below are not saved, and the reading is truncated, so 71.8 is stored as 71.
                    if (GetValue(328) is double t && t > -1)
                    {
                        MeasurementTBoiler m = new MeasurementTBoiler {
                            Value = (int)t
                        };
                        SaveSelected(m, MeasurementDate);
                        saved = true;
                    }

                    if (_isOil)
                    {
                        //smoke 1
                        if (GetValue(330) is double smoke1 && smoke1 < 31)
                        {
                            MeasurementSootNo m1 = new MeasurementSootNo(1) {
                                Value = (int)smoke1
                            };
                            SaveSelected(m1, MeasurementDate);
                            saved = sootNoSaved = true;
                        }

                        //smoke 2
                        if (GetValue(332) is double smoke2 && smoke2 < 31)
                        {
                            MeasurementSootNo m2 = new MeasurementSootNo(2) {
                                Value = (int)smoke2
                            };
                            SaveSelected(m2, MeasurementDate);
                            saved = sootNoSaved = true;
                        }

                        //smoke 3
                        if (GetValue(334) is double smoke3 && smoke3 < 31)
                        {
                            MeasurementSootNo m3 = new MeasurementSootNo(3) {
                                Value = (int)smoke3
                            };
                            SaveSelected(m3, MeasurementDate);
                            saved = sootNoSaved = true;
                        }

                        //s derivate
                        if (sootNoSaved && GetValue(336) is double derivate)
                        {
                            MeasurementDerivate m = new MeasurementDerivate {
                                Derivate = derivate == 1
                            };
                            SaveSelected(m, MeasurementDate);
                            saved = true;
                        }
                    }

                    return saved;
                }
            }

            return false;
        }

        private bool LoadMeasurementDate()
        {
            return MeasurementDate.LoadFromRepo(0);
        }

        private double? GetValue(int id)
        {
            // Takes the first entry with a matching ID and returns the newest value in its list.
            // Returns null when no entry matches or the list is empty.
            var value = MeasureValues.Collection.FirstOrDefault(m => (long)m.MeasurementID.MeasurementID == id);
            if (value != null)
            {
                return value.ValueList.Count > 0 ? value.ValueList.Last().Value : (double?)null;
            }

            return null;
        }

        private void SaveSelected(BlobContainer blobContainer, MeasurementDate measureDate)
        {
            // Each record gets the measurement's repository and is saved under the blob ID of the
            // loaded measurement date.
            blobContainer.Repo = MessInfo.Repo;
            blobContainer.SaveToRepo(true, measureDate.BlobModel.ID);
        }
    }
}
