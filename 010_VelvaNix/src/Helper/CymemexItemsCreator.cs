/*
 * Builds encoded exchange XML from measurement data: MakeInstrumentToPcWith turns selected sites
 * into customers with fireplaces, MakeSingleResultWith puts a set of measurements into one
 * fireplace result, and MakeTransmissionResult writes a result header with optional error text.
 * Each stores its encoded text in Xml and reports whether encoding produced any text. The builders
 * take no measurement argument; they read the shared field _measurmentViewModel, so a caller sets
 * it before AddFirePlace or AddMeasurement. FirePlaceItemsList gathers measure blocks across
 * AddMeasurement calls until AddFirePlace or a caller resets it. Values are found by measurement
 * ID, with stored database blobs filling in soot, boiler temperature and the derivative flag.
 */
using ClientModels.Models.Measurement;
using CommandCommunication.Model;
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using VelvaNix.Database;
using VelvaNix.Interface;
using VelvaNix.Model;
using SELROVIA.Cymemex.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SELROVIA.DADEx.Types;
using SELROVIA.ClientModels.Model.CustomerMeasurementInfo;
using Protocol;
using FormatHelper = Tools.Helper.FormatHelper;

namespace VelvaNix.Helper
{
    /// <summary>
    /// ZIV外轉內數據列表創建類。
    /// 數據單位ID為ZIV單位項目，不適用于MRU單位項目。
    /// </summary>
    public class CymemexItemsCreator
    {
        /// <summary>
        /// The measurement currently being turned into XML. The Make methods assign it before each
        /// AddFirePlace or AddMeasurement call, and every value helper below reads it, so it must
        /// point at the intended item first.
        /// </summary>
        private IDataExchangeItem _measurmentViewModel;
        /// <summary>
        /// Measure blocks built so far for the current fireplace. AddMeasurement returns the whole
        /// list each time, so fireplace.Items always holds every block gathered since the last
        /// reset.
        /// </summary>
        private List<object> _firePlaceItemsList;
        private List<object> FirePlaceItemsList
        {
            // Created on first read, so assigning null acts as a reset: the next read yields a
            // fresh empty list.
            get => _firePlaceItemsList ?? (_firePlaceItemsList = new List<object>());
            set => _firePlaceItemsList = value;
        }

        /// <summary>
        /// Supplies device info to MakeTransmissionResult, which has no measurement to take it
        /// from.
        /// </summary>
        private LiveMeasurementContainer _container;
        public CymemexItemsCreator(LiveMeasurementContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Set only when a Make method reaches its encode step; a call that throws before that
        /// leaves the previous value in place.
        /// </summary>
        public string Xml { get; private set; }

        /// <summary>
        /// Runs on a thread-pool task and visits only selected sites and, within each site, only
        /// selected items. A site that throws while being built is left out and the result becomes
        /// false, but the remaining sites are still built and the document is still encoded.
        /// </summary>
        internal Task<bool> MakeInstrumentToPcWith(List<DataExchangeSite> sites)
        {
            return Task.Run(() =>
            {
                // Clears any blocks left from an earlier call before the first site is built.
                FirePlaceItemsList = null;

                var instrumentToPc = InitInstrumentToPc(CymemexEncoding.TransmissionId, TransmissionStateType.COMPLETE);
                var customers = new List<CustomerType>();
                // Cleared by the catch below; it is never set back to true, so a single failing
                // site makes the whole result false.
                bool allSitesBuilt = true;

                foreach (var site in sites.Where(s => s.IsSelected))
                {
                    // Splits the site number into customer ID and fireplace number. CustomerId is
                    // null when the site has no selected items, and such sites are skipped.
                    var siteHelper = new InstrumentToPcHelper(site);

                    if (siteHelper.CustomerId == null) continue;

                    CustomerType customer = new CustomerType
                    {
                        CustomerId = siteHelper.CustomerId,
                    };

                    // Each site gets one fireplace, created from its first selected item; the
                    // measures of later items are merged into it.
                    FireplaceType fireplace = null;
                    var selectedItems = site.Items.Where(item => item.IsSelected);
                    try
                    {
                        foreach (DataExchangeMeasurement item in selectedItems)
                        {
                            // Set first because GetDataExchangeMeasurement, AddFirePlace and
                            // AddMeasurement all read this field rather than taking the item as an
                            // argument.
                            _measurmentViewModel = item;
                            // The instrument block is taken from the first measured item of the
                            // whole run, whatever site it belongs to.
                            if (instrumentToPc.Instrument == null) instrumentToPc.Instrument = GetInstrumentType(GetDataExchangeMeasurement(item).DeviceInfo.DeviceInfo);
                            if (fireplace == null)
                            {
                                // The fuel's label is parsed as a FuelIdType name. A label that
                                // names no member throws, and the catch below treats the site as
                                // failed.
                                fireplace = AddFirePlace((FuelIdType)Enum.Parse(typeof(FuelIdType), GetDataExchangeMeasurement(item).MessInfo.Fuel.CymemexLabel));
                                fireplace.FireplaceNumber = siteHelper.FireplaceNumber;
                                fireplace.Address = GetAddress(site);
                            }
                            //Concat FirePlace items.
                            fireplace.Items = AddMeasurement(true);
                        }

                        // A site yields a customer entry only if its fireplace ended up with at
                        // least one measure block. The null checks cover sites whose selected
                        // items list is empty.
                        if (fireplace?.Items?.Length > 0)
                        {
                            customer.Fireplace = new FireplaceType[] { fireplace };
                            // Customers are merged by ID, so the sites "A12@1" and "A12@2" become
                            // one customer that holds two fireplaces.
                            AddToCustomers(customers, customer);
                        }
                    }
                    catch (Exception) { allSitesBuilt = false; }
                }

                // The array can be empty when no site qualified; the header is encoded anyway.
                instrumentToPc.Customer = customers.ToArray();
                Xml = CymemexEncoding.Encode(instrumentToPc);

                // False when a site could not be built or the encoder produced nothing.
                return allSitesBuilt && !string.IsNullOrEmpty(Xml);
            });
        }

        /// <summary>
        /// <para>Transmission result xml</para>
        /// <para>"表示关于任务的总结或结果信息 (值域为 1..1)"</para>
        /// </summary>
        /// <returns></returns>
        internal Task<bool> MakeTransmissionResult(string errortext = null)
        {
            // ErrorText stays null when no text is passed. Any exception, including one from the
            // encoder, makes the result false.
            return Task.Run(() =>
            {
                try
                {
                    TransmissionResultType transmissionResult = null;
                    if (transmissionResult == null) transmissionResult = InitTransmissionResult(CymemexEncoding.TransmissionId, TransmissionStateType.COMPLETE);
                    // Device data comes from the container, not from a measurement, so this works
                    // before any measurement has been set.
                    if (transmissionResult.Instrument == null) transmissionResult.Instrument = GetInstrumentType(_container.DeviceInfo.DeviceInfo);

                    transmissionResult.ErrorText = errortext;
                    Xml = CymemexEncoding.Encode(transmissionResult);
                    return !string.IsNullOrEmpty(Xml);
                }
                catch (Exception) { return false; }
            });
        }

        /// <summary>
        /// 創建即時測量數據XML。
        /// </summary>
        /// <param name="measurementViewModels"></param>
        /// <returns></returns>
        public bool MakeSingleResultWith(IEnumerable<IDataExchangeItem> measurementViewModels)
        {
            // Runs synchronously. Every measurement passed in shares one fireplace. The instrument
            // block is overwritten on each pass, so the last measurement's device wins. Any
            // exception gives false.
            try
            {
                SingleResultType singleResult = null;
                // Clears blocks from earlier calls so they do not leak into this result.
                FirePlaceItemsList = null;
                if (singleResult == null) singleResult = InitSingleResult(CymemexEncoding.TransmissionId, TransmissionStateType.COMPLETE);

                foreach (var measurementViewModel in measurementViewModels)
                {
                    _measurmentViewModel = measurementViewModel;
                    singleResult.Instrument = GetInstrumentType((_measurmentViewModel as DataExchangeMeasurement).DeviceInfo.DeviceInfo);
                    // A fuel ID set when the single measurement was started takes precedence.
                    // Otherwise the first measurement's fuel label is parsed as the enum name.
                    if (CymemexEncoding.SingleStart.FuelId.HasValue)
                    {
                        if (singleResult.Fireplace == null) singleResult.Fireplace = AddFirePlace((FuelIdType)CymemexEncoding.SingleStart.FuelId);
                    }
                    else
                    {
                        if (singleResult.Fireplace == null) singleResult.Fireplace = AddFirePlace((FuelIdType)Enum.Parse(typeof(FuelIdType), (_measurmentViewModel as DataExchangeMeasurement).MessInfo.Fuel.CymemexLabel));
                    }
                    // concat is false, so each measurement appends its own block and Items is
                    // replaced with every block so far.
                    singleResult.Fireplace.Items = AddMeasurement(false);
                }
                // For an empty input, the fireplace and instrument stay null and only the header
                // is encoded.
                Xml = CymemexEncoding.Encode(singleResult);
                return !string.IsNullOrEmpty(Xml);
            }
            catch (Exception) { return false; }
        }

        #region Create Xml Items.
        /// <summary>
        /// The three Init helpers build the same header (version Item4, the given transmission ID
        /// and state) on different result types.
        /// </summary>
        private InstrumentToPcType InitInstrumentToPc(string transmissionId, TransmissionStateType transmissionState = TransmissionStateType.COMPLETE)
            => new InstrumentToPcType
            {
                Version = VersionType.Item4,
                TransmissionId = transmissionId,
                TransmissionState = transmissionState
            };

        private SingleResultType InitSingleResult(string transmissionId, TransmissionStateType transmissionState = TransmissionStateType.COMPLETE)
            => new SingleResultType
            {
                Version = VersionType.Item4,
                TransmissionId = transmissionId,
                TransmissionState = transmissionState
            };

        private TransmissionResultType InitTransmissionResult(string transmissionId, TransmissionStateType transmissionState = TransmissionStateType.COMPLETE)
            => new TransmissionResultType
            {
                Version = VersionType.Item4,
                TransmissionId = transmissionId,
                TransmissionState = transmissionState
            };

        /// <summary>
        /// Serial number and unit type are always set. InstrumentId is added only when the MIN's
        /// text form is exactly 19 characters long.
        /// </summary>
        private InstrumentType GetInstrumentType(DeviceInfo32 deviceInfo)
        {
            InstrumentType info = new InstrumentType
            {
                Manufacturer = "SELROVIA GmbH",
                SerialNumber = deviceInfo.MIN.Serial,
                Type = $"{deviceInfo.UnitType}"
            };
            if (deviceInfo.MIN.ToString().Length == 19) info.InstrumentId = deviceInfo.MIN.ToString();
            return info;
        }

        /// <summary>
        /// Returns null unless the import data reports a valid address. Empty street, postcode or
        /// city values become null rather than empty strings.
        /// </summary>
        private static AddressType GetAddress(DataExchangeSite site)
        {
            var info = site.Import;
            if (info.HasValidAddress)
            {
                AddressType info1 = new AddressType();
                info1.Street = string.IsNullOrEmpty((info = site.Import).SteetAndNo) ? null : (info = site.Import).SteetAndNo;
                info1.Postcode = string.IsNullOrEmpty((info = site.Import).PLZ) ? null : (info = site.Import).PLZ;
                info1.City = string.IsNullOrEmpty((info = site.Import).City) ? null : (info = site.Import).City;
                return info1;
            }

            else return null;
        }

        /// <summary>
        /// Builds the fuel block from the current measurement, so _measurmentViewModel must already
        /// be set. The fuel ID is passed in because the single-result path may override the
        /// measurement's own fuel.
        /// </summary>
        private FireplaceType AddFirePlace(FuelIdType fuelId)
        {
            FireplaceType firePlace = new FireplaceType();

            FuelType fuelType = new FuelType { FuelId = fuelId };
            var mess = GetDataExchangeMeasurement(_measurmentViewModel).MessInfo;

            // O2Ref here comes from the measurement, as in AddO2Ref. Zero or negative leaves
            // O2Ref unspecified.
            var o2Ref = mess.MeasureInfoFromDevice.O2Ref;
            if (o2Ref > 0)
            {
                fuelType.O2Ref = o2Ref;
                fuelType.O2RefSpecified = true;
            }

            // CO2Max comes from measurement ID 338. It is added only if that model exists, has at
            // least one value, and its last value is non-zero.
            var viewModel = GetDataExchangeMeasurement(_measurmentViewModel).MeasureValues.Collection.FirstOrDefault(m => m.MeasurementID.MeasurementID == 338);
            if (viewModel is {} && viewModel.ValueList.LastOrDefault() is {} lastValue && !lastValue.Value.Equals(0))
            {
                fuelType.CO2Max = NewMeasureValue(viewModel).Value;
                fuelType.CO2MaxSpecified = true;
            }

            // Fuel name is left unset when empty.
            string name = mess.FuelName;
            if (!string.IsNullOrEmpty(name))
            {
                fuelType.Name = name;
            }

            firePlace.Fuel = fuelType;

            // Starts an empty block list for this fireplace. AddMeasurement must therefore come
            // after AddFirePlace, or its block would be discarded here.
            FirePlaceItemsList = null;

            return firePlace;
        }

        /// <summary>
        /// Builds one measure block for the current measurement and returns every block in the
        /// list. Continuous measures use ItemsChoiceType2 in a FourPaMeasType. All others use
        /// ItemsChoiceType in an OilGasMeasType, which is merged into the first block when concat
        /// is set.
        /// </summary>
        private object[] AddMeasurement(bool concat = false)
        {
            var xmlItems = new XmlItems();

            // For a continuous measure, the date comes from its first inner item.
            var date = GetDataExchangeMeasurement(_measurmentViewModel).Date;
            _ = GetDataExchangeMeasurement(_measurmentViewModel).Date;

            // measure date & Instrument date.
            if (_measurmentViewModel is DataExchangeContinuousMeasure)
            {
                // Date and time go out as separate items. The time is DateTime.MinValue plus the
                // time of day, so 14:30:05 becomes 0001-01-01 14:30:05.
                xmlItems.AddItem2(ItemsChoiceType2.Date, date.Date);
                xmlItems.AddItem2(ItemsChoiceType2.Time, new DateTime().Add(date.TimeOfDay));

                // A null DeviceInfo formats as an empty string, which fails the 19-character
                // check, so no InstrumentID item is written.
                string iDStr = $"{GetDataExchangeMeasurement(_measurmentViewModel).DeviceInfo?.DeviceInfo.MIN}";
                if (iDStr.Length == 19) //use full min as instrument serial id.
                {
                    xmlItems.AddItem2(ItemsChoiceType2.InstrumentID, iDStr);
                }
            }
            else
            {
                xmlItems.AddItem(ItemsChoiceType.Date, date.Date);
                xmlItems.AddItem(ItemsChoiceType.Time, new DateTime().Add(date.TimeOfDay));

                string iDStr = $"{GetDataExchangeMeasurement(_measurmentViewModel).DeviceInfo?.DeviceInfo.MIN}";
                if (iDStr.Length == 19) //use full min as instrument serial id.
                {
                    xmlItems.AddItem(ItemsChoiceType.InstrumentID, iDStr);
                }
            }

            // data
            switch ((MeasId)GetDataExchangeMeasurement(_measurmentViewModel).MessInfo.SelectedMeasureId)
            {
                // The selected measurement program decides which item set is written. A program
                // not listed adds no data items, leaving only date, time and instrument ID.
                case MeasId.MeasComb:
                    AddItemsForBImSchV1(xmlItems);
                    break;
                case MeasId.MeasRing:
                    AddItemsForRing(xmlItems);
                    break;
                case MeasId.MeasDraft:
                case MeasId.MeasExh:
                    AddItemsForExhaust(xmlItems);
                    break;
                case MeasId.MeasComb44:
                    AddItemsForBImSchV44(xmlItems);
                    break;
                case MeasId.Meas4Pa:
                    AddItemsFor4Pa(xmlItems);
                    break;
            }

            // Continuous blocks are always appended and never merged.
            if (_measurmentViewModel is DataExchangeContinuousMeasure)
            {
                FourPaMeasType measures = new FourPaMeasType()
                {
                    Items = xmlItems.GetItems2(),
                    ItemsElementName = xmlItems.GetElementNames2()
                };
                FirePlaceItemsList.Add(measures);
            }
            else
            {
                var measures = new OilGasMeasType
                {
                    Items = xmlItems.GetItems(),
                    ItemsElementName = xmlItems.GetElementNames()
                };

                // Merging needs a block already in the list and concat set. The new items are
                // appended to the first block, and each duplicated element name then loses its
                // last occurrence, so the earlier value is kept.
                if (FirePlaceItemsList.Count > 0 && concat)
                {
                    // Example: the first block has [Date, Time, CO] and the new block has [Date,
                    // Time, NO]. Concatenation gives [Date, Time, CO, Date, Time, NO]. Removing
                    // the last Date and then the last Time leaves [Date, Time, CO, NO].
                    var firstOrDefault = FirePlaceItemsList.FirstOrDefault();
                    (firstOrDefault as OilGasMeasType).Items = (firstOrDefault as OilGasMeasType).Items.Concat(measures.Items).ToArray();
                    (firstOrDefault as OilGasMeasType).ItemsElementName = (firstOrDefault as OilGasMeasType).ItemsElementName.Concat(measures.ItemsElementName).ToArray();

                    // Remove duplicate elements.
                    var dulpicateElements = (firstOrDefault as OilGasMeasType).ItemsElementName.GroupBy(x => x)
                        .Where(g => g.Count() > 1).Select(j => j.Key);
                    // The groups are computed once from the concatenated array, so a name that
                    // appears three times loses only one occurrence.
                    if (dulpicateElements.Any())
                    {
                        foreach (var ds in dulpicateElements)
                        {
                            // The same index is removed from both arrays, which keeps each element
                            // name paired with its value.
                            var removeIndex = (firstOrDefault as OilGasMeasType).ItemsElementName.ToList().LastIndexOf(ds);
                            (firstOrDefault as OilGasMeasType).ItemsElementName = (firstOrDefault as OilGasMeasType).ItemsElementName
                                .Where((source, index) => index != removeIndex).ToArray();
                            (firstOrDefault as OilGasMeasType).Items = (firstOrDefault as OilGasMeasType).Items
                                .Where((source, index) => index != removeIndex).ToArray();
                        }
                    }
                }
                else
                {
                    // Without concat, or when this is the fireplace's first block, the block is
                    // stored on its own.
                    FirePlaceItemsList.Add(measures);
                }
            }

            xmlItems = null;
            // Returns a snapshot array; later additions to the list do not change arrays already
            // assigned to a fireplace.
            return FirePlaceItemsList.ToArray();
        }

        /// <summary>
        /// Resolves the current item to the measurement that holds values: the first inner item of
        /// a continuous measure, the item itself for a plain measurement, and null for anything
        /// else or an empty continuous measure.
        /// </summary>
        private DataExchangeMeasurement GetDataExchangeMeasurement(IDataExchangeItem measurmentViewModel)
        {
            if (_measurmentViewModel is DataExchangeContinuousMeasure)
            {
                return (_measurmentViewModel as DataExchangeContinuousMeasure)?.Items.FirstOrDefault() as DataExchangeMeasurement;
            }
            else if (_measurmentViewModel is DataExchangeMeasurement)
            {
                return _measurmentViewModel as DataExchangeMeasurement;
            }
            return null;
        }


        /// <summary>
        /// Writes the full combustion item set. Live values are looked up by measurement ID, and
        /// IDs with no model are skipped. Soot numbers and boiler temperature come from stored
        /// blobs only when live values did not supply them, which also avoids adding an element
        /// name twice.
        /// </summary>
        private void AddItemsForBImSchV1(XmlItems xmlItems)
        {
            AddO2Ref(xmlItems);

            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueTemperatureNet, 20);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.EfficiencyNet, 22);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.COSmvf, 24);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueGasLossNet, 26);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ExcessAirRatio, 28);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ChimneyLossNet, 30);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.COAirFree0, 32);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.CO2, 154);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueTemperatureGross, 156);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.EfficiencyGross, 158);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueGasLossGross, 160);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ChimneyLossGross, 162);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.Draft, 54);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ROAfterDraft, 56);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.Soot, 310);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.NO, 58);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.O2, 306);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.SO2, 308);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.CO, 312);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.SootNo1, 330);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.SootNo2, 332);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.SootNo3, 334);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.BoilerWaterTemperature, 328);

            if (!xmlItems.Contains(ItemsChoiceType.SootNo1))
            {
                AddSootFromDatabase(xmlItems, ItemsChoiceType.SootNo1);
            }

            if (!xmlItems.Contains(ItemsChoiceType.SootNo2))
            {
                AddSootFromDatabase(xmlItems, ItemsChoiceType.SootNo2);
            }

            if (!xmlItems.Contains(ItemsChoiceType.SootNo3))
            {
                AddSootFromDatabase(xmlItems, ItemsChoiceType.SootNo3);
            }

            if (!xmlItems.Contains(ItemsChoiceType.BoilerWaterTemperature))
            {
                AddTBoilerFromDatase(xmlItems, ItemsChoiceType.BoilerWaterTemperature);
            }

            AddOilDeriv(xmlItems);
        }
        /// <summary>
        /// Reads the newest blob of type 13 that refers to the measurement date's blob ID. The
        /// value is written in °C, and only if the decoded blob is marked selected.
        /// </summary>
        private void AddTBoilerFromDatase(XmlItems xmlItems, ItemsChoiceType itemChoice)
        {
            DBBlobModel blobModel = RepositoryAccess.Repo.GetBlobsWithTypIDAndRefID(13, GetMeasureDate().BlobModel.ID, true).LastOrDefault();

            if (blobModel != null)
            {
                MeasurementTBoiler measurementTBoiler = new MeasurementTBoiler();
                measurementTBoiler.OnBlobSuccess(blobModel.Data.ToList());

                if (measurementTBoiler.IsSelected)
                    xmlItems.AddItem(itemChoice, NewMeasureValue(measurementTBoiler.Value.Value, UnitType.C));
            }
        }
        /// <summary>
        /// Soot numbers 1 to 3 map to blob types 14, 15 and 16. Like boiler temperature, a value is
        /// written only when a blob exists and is marked selected, and it has no unit.
        /// </summary>
        private void AddSootFromDatabase(XmlItems xmlItems, ItemsChoiceType itemChoice)
        {
            int? typeId = itemChoice switch
            {
                ItemsChoiceType.SootNo1 => 14,
                ItemsChoiceType.SootNo2 => 15,
                ItemsChoiceType.SootNo3 => 16,
                _ => default,
            };
            if (typeId.HasValue)
            {
                DBBlobModel blobModel = RepositoryAccess.Repo.GetBlobsWithTypIDAndRefID(typeId.Value, GetMeasureDate().BlobModel.ID, true).LastOrDefault();

                if (blobModel != null)
                {
                    MeasurementSootNo measurementSootNo = new MeasurementSootNo(typeId.Value);
                    measurementSootNo.OnBlobSuccess(blobModel.Data.ToList());

                    if (measurementSootNo.IsSelected)
                        xmlItems.AddItem(itemChoice, NewMeasureValue(measurementSootNo.Value.Value, UnitType.nounit));
                }
            }
        }
        /// <summary>
        /// Provides the blob ID that the database fallbacks refer to. It uses the measurement's
        /// stored date object if present; otherwise it wraps the measurement's date with the
        /// device's repository.
        /// </summary>
        private MeasurementDate GetMeasureDate()
        {
            var measurementModel = GetDataExchangeMeasurement(_measurmentViewModel);

            return measurementModel.MeasurementDate ?? new CymemexDadexDate(GetDataExchangeMeasurement(_measurmentViewModel).DeviceInfo.Repo) { Date = measurementModel.Date };
        }

        /// <summary>
        /// Draft and exhaust programs share this small set. Note that the same ID maps to a
        /// different element here than in the combustion set: ID 24 becomes Draft1 here but COSmvf
        /// there.
        /// </summary>
        private void AddItemsForExhaust(XmlItems xmlItems)
        {
            AddO2Ref(xmlItems);

            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueTemperatureNet1, 20);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.Draft1, 24);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.CO21, 154);
        }

        /// <summary>
        /// The ring program writes O2Diff, derived from ID 20, instead of O2Ref.
        /// </summary>
        private void AddItemsForRing(XmlItems xmlItems)
        {
            AddO2RingDiff(xmlItems);

            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueTemperatureGross1, 20);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ROAfterDraft1, 54);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.COSValue, 58);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.Pressure, 24);
        }

        /// <summary>
        /// Same pattern as the combustion set, but it writes the alternate element names (O2Ref1,
        /// CO1, ...) and has no database fallbacks.
        /// </summary>
        private void AddItemsForBImSchV44(XmlItems xmlItems)
        {
            AddO2Ref(xmlItems, ItemsChoiceType.O2Ref1);

            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueTemperatureNet2, 20);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.EfficiencyGross1, 22);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ExcessAirRatio1, 24);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.CO22, 26);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.CO22, 28);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueGasLossGross1, 30);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ChimneyLossGross1, 32);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.CONoEqValue, 214);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueTemperatureGross2, 216);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.EfficiencyNet1, 218);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.FlueGasLossNet1, 220);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ChimneyLossNet1, 222);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.Draft2, 54);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.ROAfterDraft2, 56);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.Soot1, 310);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.O21, 306);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.SO21, 308);
            AddItemTypeWithMeasureID(xmlItems, ItemsChoiceType.CO1, 312);
        }

        /// <summary>
        /// Collects pressure values with value IDs 60 and 70 from all inner items. Each is
        /// converted from its own unit to unit 70, formatted with its digits and joined with spaces
        /// into one Pressure item.
        /// </summary>
        private void AddItemsFor4Pa(XmlItems xmlItems)
        {
            var tempValues = GetContinuesValues(_measurmentViewModel.Items, new[] { 60, 70 });
            var values = tempValues
                .SelectMany(mv => GetValues(mv.ValueID, mv.MeasurementID.UnitID, 70, mv.ValueList, mv.Digits));
            if (values.Any())
            {
                xmlItems.AddItem2(ItemsChoiceType2.Pressure, string.Join(" ", values));
            }

            //o2
            var o2Value = GetContinuesValues(_measurmentViewModel.Items, new[] { 346 })
                .SelectMany(mv => GetValues(mv.ValueID, mv.MeasurementID.UnitID, 50, mv.ValueList)).LastOrDefault();
            // O2 uses value ID 346, converted to unit 50 without digit formatting. Only the last
            // value is used, and only if the converter returned a boxed double. It is written as
            // text in the current culture.
            if (o2Value is double x)
            {
                Double d = x;
                xmlItems.AddItem2(ItemsChoiceType2.O2, string.Format("{0}", d));
            }
        }

        /// <summary>
        /// Lazy: a value is converted only when the sequence is enumerated. With digits null the
        /// raw converted number is yielded; otherwise a string rounded to that many digits.
        /// </summary>
        private IEnumerable<object> GetValues(int iD, uint fromUnitId, int toUnitId, IEnumerable<DateValue> values, uint? digits = null)
        {
            foreach (var v in values)
            {
                yield return digits == null ? (object)UnitConverter.Convert((int)fromUnitId, toUnitId, v.Value) : FormatHelper.ToStringWithDigits(UnitConverter.Convert((int)fromUnitId, toUnitId, v.Value), (uint)digits);
            }
        }

        /// <summary>
        /// Matches on ValueID, not MeasurementID. A null ID array matches nothing, giving an empty
        /// sequence.
        /// </summary>
        private IEnumerable<MeasurementValueModel> GetContinuesValues(IEnumerable<IDataExchangeItem> items, int[] valueIDs = null)
        {
            return items.SelectMany(item => (item as DataExchangeMeasurement).MeasureValues.Collection.Where(viewModel => valueIDs != null && valueIDs.Contains(viewModel.ValueID)));
        }

        /// <summary>
        /// Takes O2Ref from the device's measure info; a value of zero or less adds nothing. The
        /// element name defaults to O2Ref and is O2Ref1 for the 44 program.
        /// </summary>
        private void AddO2Ref(XmlItems xmlItems, ItemsChoiceType o2RefChoice = ItemsChoiceType.O2Ref)
        {
            var o2Ref = (_measurmentViewModel as DataExchangeMeasurement).MessInfo.MeasureInfoFromDevice.O2Ref;

            if (o2Ref > 0)
            {
                float o2Value = o2Ref;
                xmlItems.AddItem(o2RefChoice, o2Value);
            }
        }

        /// <summary>
        /// Writes 21 minus the last value of measurement ID 20, rounded to that model's digits and
        /// parsed back in the current culture. Example: 9.3 with 1 digit gives "11.7", which
        /// becomes 11.7. The unit is taken from the model.
        /// </summary>
        private void AddO2RingDiff(XmlItems xmlItems)
        {
            var o2 = (_measurmentViewModel as DataExchangeMeasurement).MeasureValues.Collection.FirstOrDefault(m => m.MeasurementID.MeasurementID.Equals(20));
            if (o2 is {})
            {
                var measureValue = NewMeasureValue(o2);
                string val = (21 - measureValue.Value).ToString(string.Format("F{0}", o2.Digits));

                if (float.TryParse(val, NumberStyles.Float, CultureInfo.CurrentCulture, out float value))
                {
                    measureValue.Value = value;
                    xmlItems.AddItem(ItemsChoiceType.O2Diff, measureValue);
                }
            }
        }

        /// <summary>
        /// A live value for measurement ID 336 wins. Its last value is written as true when greater
        /// than zero, and nothing is written when the model has no values or the last value is NaN.
        /// </summary>
        private void AddOilDeriv(XmlItems xmlItems)
        {
            var oilDeriv = (_measurmentViewModel as DataExchangeMeasurement).MeasureValues.Collection.FirstOrDefault(m => m.MeasurementID.MeasurementID.Equals(336));
            if (oilDeriv is {})
            {
                double? value = oilDeriv.ValueList.LastOrDefault()?.Value;
                if (value is double x && !double.IsNaN(x))
                {
                    xmlItems.AddItem(ItemsChoiceType.Derivate, x > 0);
                }
            }
            else
            {
                // The blob fallback (type 17) is used only when no model with ID 336 exists at
                // all, not when that model merely lacks a value.
                DBBlobModel blobModel = RepositoryAccess.Repo.GetBlobsWithTypIDAndRefID(17, GetMeasureDate().BlobModel.ID, true).LastOrDefault();

                if (blobModel != null)
                {
                    MeasurementDerivate measurement = new MeasurementDerivate();
                    measurement.OnBlobSuccess(blobModel.Data.ToList());

                    if (measurement.IsSelected) xmlItems.AddItem(ItemsChoiceType.Derivate, measurement.Derivate);
                }
            }
        }

        /// <summary>
        /// Adds the first value model with the given measurement ID; a missing ID adds nothing. Any
        /// exception is swallowed, including the one Dictionary.Add throws for an element name
        /// already added, so one bad item does not stop the rest of the set.
        /// </summary>
        private void AddItemTypeWithMeasureID(XmlItems xmlItems, ItemsChoiceType itemType, int measureID)
        {
            try
            {
                var viewModel = (_measurmentViewModel as DataExchangeMeasurement).MeasureValues.Collection.FirstOrDefault(m => m.MeasurementID.MeasurementID == measureID);

                if (viewModel is {})
                {
                    xmlItems.AddItem(itemType, NewMeasureValue(viewModel));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same as above, but for continuous-measure element names, resolving the measurement
        /// through GetDataExchangeMeasurement.
        /// </summary>
        private void AddItem2TypeWithMeasureID(XmlItems xmlItems, ItemsChoiceType2 itemType, int measureID)
        {
            try
            {
                var viewModel = GetDataExchangeMeasurement(_measurmentViewModel).MeasureValues.Collection
                    .FirstOrDefault(m => m.MeasurementID.MeasurementID == measureID);

                if (viewModel is {})
                {
                    xmlItems.AddItem2(itemType, NewMeasureValue(viewModel));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads the site number as "customer@fireplace". The site record is preferred and the
        /// import record is the fallback. Both values stay null when no item is selected.
        /// </summary>
        private class InstrumentToPcHelper
        {
            public string CustomerId { get; private set; }
            public string FireplaceNumber { get; private set; }

            public InstrumentToPcHelper(DataExchangeSite site)
            {
                if (site.Items != null && site.Items.Any(item => item.IsSelected))
                {
                    if (site.Site is not null)
                    {
                        CustomerId = GetCustomerId(site.Site.SiteNo);
                        FireplaceNumber = GetFireplaceNumber(site.Site.SiteNo);
                    }
                    else
                    {
                        CustomerId = GetCustomerId(site.Import.SiteNo);
                        FireplaceNumber = GetFireplaceNumber(site.Import.SiteNo);
                    }
                }
                else
                {
                    CustomerId = null;
                    FireplaceNumber = null;
                }
            }

            /// <summary>
            /// Example: "A12@3" gives customer "A12" and fireplace "3". "A12" alone gives customer
            /// "A12" and fireplace "1".
            /// </summary>
            private static string GetCustomerId(string text) => text.Split('@')[0] ?? text;

            private static string GetFireplaceNumber(string text) => text.Split('@').Length > 1 ? text.Split('@')[1] : "1";
        }

        /// <summary>
        /// Keyed by element name, so each name appears at most once per block; adding a name twice
        /// throws. Keys and Values enumerate in matching order, so name and value arrays stay
        /// aligned by index.
        /// </summary>
        private class XmlItems
        {
            private Dictionary<ItemsChoiceType, object> ItemsDict;

            private Dictionary<ItemsChoiceType2, object> Items2Dict;

            public XmlItems()
            {
                ItemsDict = new Dictionary<ItemsChoiceType, object>();
                Items2Dict = new Dictionary<ItemsChoiceType2, object>();
            }

            public void AddItem(ItemsChoiceType elementName, object item)
            {
                ItemsDict.Add(elementName, item);
            }

            public void AddItem2(ItemsChoiceType2 elementName, object item)
            {
                Items2Dict.Add(elementName, item);
            }

            /// <summary>
            /// An empty block yields empty arrays rather than null.
            /// </summary>
            public object[] GetItems() => ItemsDict?.Count > 0 ? ItemsDict.Values.ToArray() : Array.Empty<object>();

            public ItemsChoiceType[] GetElementNames() => ItemsDict?.Count > 0 ? ItemsDict.Keys.ToArray() : Array.Empty<ItemsChoiceType>();

            public bool Contains(ItemsChoiceType choiceType) => ItemsDict?.Keys.Contains(choiceType) == true;

            public object[] GetItems2() => Items2Dict?.Count > 0 ? Items2Dict.Values.ToArray() : Array.Empty<object>();

            public ItemsChoiceType2[] GetElementNames2() => Items2Dict?.Count > 0 ? Items2Dict.Keys.ToArray() : Array.Empty<ItemsChoiceType2>();

            public bool Contains2(ItemsChoiceType2 choiceType) => Items2Dict?.Keys.Contains(choiceType) == true;
        }
        #endregion

        #region List Helper.
        /// <summary>
        /// Merges by customer ID: when a match exists, the new customer's fireplaces are appended
        /// to it and the new object is dropped, so the list stays free of duplicate IDs.
        /// </summary>
        private static void AddToCustomers(List<CustomerType> customers, CustomerType customer)
        {
            if (customers.Any(cust => cust.CustomerId == customer.CustomerId))
            {
                var cust = customers.FirstOrDefault(cust => cust.CustomerId == customer.CustomerId);
                var fireplaces = cust.Fireplace.Concat(customer.Fireplace);
                cust.Fireplace = fireplaces.ToArray();
            }
            else
            {
                customers.Add(customer);
            }
        }
        #endregion

        #region CymemexMeasureValue
        /// <summary>
        /// Rounds the last value to the model's digits through text, then parses it back. With no
        /// values, the double default of 0 is formatted. The device unit ID is mapped to the
        /// exchange unit.
        /// </summary>
        private static MeasValueType NewMeasureValue(MeasurementValueModel model)
        {
            string text = FormatHelper.ToStringWithDigits(model.ValueList.Select(dv => dv.Value).LastOrDefault(), model.Digits);
            return NewMeasureValue(text, ConvertUnitHelper.ToCymemex((int)model.MeasurementID.UnitID));
        }

        /// <summary>
        /// Parses in the current culture. If parsing fails, it returns a value that carries only
        /// the unit and error code Item2, marked as specified.
        /// </summary>
        private static MeasValueType NewMeasureValue(string value, UnitType unit)
        {
            float val;

            if (float.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
            {
                return NewMeasureValue(val, unit);
            }
            else
            {
                return new MeasValueType
                {
                    Unit = unit,
                    Error = ErrorType.Item2,
                    ErrorSpecified = true
                };
            }
        }

        /// <summary>
        /// Plain value and unit with no error; used directly by the blob fallbacks, which already
        /// have numbers.
        /// </summary>
        private static MeasValueType NewMeasureValue(float val, UnitType unit)
        {
            return new MeasValueType
            {
                Value = val,
                Unit = unit
            };
        }
        #endregion
    }

}
