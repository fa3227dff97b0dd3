/*
 * Keeps the ordered list of value IDs chosen for one table or graph and builds from it the
 * collection used for display. The IDs start from the defaults, can be replaced by IDs saved
 * through SettingControlModel, and are rewritten and saved by OnSelectedChange. MakeCollection
 * filters Container.AllValues on the thread pool, orders the matches by their position in the ID
 * list and publishes them through Collection. Graph instances then announce themselves over the
 * MvvmLight messenger.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace CommandCommunication.SelectedControl
{
    public class SelectedValues : ObservableObject
    {
        public Interface.IMeasurementContainer Container { get; private set; }
        public string InitGraphToken { get; set; }

        private List<int> _selectedIDs;
        private bool _isGraph;
        private Interface.ISelectedControlRepository _repo;
        private readonly object _locker = new object();
        private ObservableCollection<Interface.IMeasureValue> _collection;

        public SelectedValues(string key, List<int> defaultSelectedIDs, Interface.IMeasurementContainer container, bool isGraph, Interface.ISelectedControlRepository repo, string initGraphToken)
        {
            Container = container;
            _selectedIDs = defaultSelectedIDs;
            _isGraph = isGraph;
            _repo = repo;
            InitGraphToken = initGraphToken;
            // The table keyed MeasRingControlTable always starts from the defaults passed in;
            // every other key prefers saved IDs.
            if (key != "MeasRingControlTable") LoadSelectedIDs();
        }

        public ObservableCollection<Interface.IMeasureValue> Collection
        {
            get { return _collection; }
            private set
            {
                Set(ref _collection, value);
            }
        }

        public void UpdateCollection()
        {
            RaisePropertyChanged("Collection");
        }

        private ControlType GetControlType()
        {
            // Modbus and Mqtt connections share the Modbus setting types and any other connection
            // type uses the Net ones. _isGraph picks graph or list within each pair.
            if (Container.ConnectionType == Types.ConnectionType.Modbus || Container.ConnectionType == Types.ConnectionType.Mqtt) return _isGraph ? ControlType.ModbusGraph : ControlType.ModbusList;
            return _isGraph ? ControlType.NetGraph : ControlType.NetList;
        }

        private SettingControlModel GetSettingControlModel()
        {
            return new SettingControlModel(_repo, GetControlType(), Container.MeasureType);
        }

        public void LoadSelectedIDs()
        {
            var model = GetSettingControlModel();
            // Saved IDs replace the current list only when stored data exists; otherwise the
            // defaults stay.
            if ((model?.GetSavedIds()) != null) _selectedIDs = (model?.GetSavedIds());
        }

        public Task MakeCollection()
        {
            return Task.Run(() =>
            {
                // With no values yet, the chain yields null and Collection stays as it was, but a
                // graph still sends its init message.
                if (Container.AllValues == null) return null;
                List<Interface.IMeasureValue> sortedSelectedValues = new List<Interface.IMeasureValue>();
                lock (_locker)
                {
                    foreach (Interface.IMeasureValue value in Container.AllValues)
                    {
                        if (_selectedIDs.Contains(value?.ValueID ?? -1))
                        {
                            value.MakeFormatedValue();
                            sortedSelectedValues.Add(value);
                        }
                    }
                }
                return sortedSelectedValues;
            }).ContinueWith((t1) =>
            {
                List<Interface.IMeasureValue> sortedSelectedValues = t1.Result;
                if (sortedSelectedValues != null)
                {
                    lock (sortedSelectedValues)
                    {
                        // Example: selected IDs 60, 54, 56 and values arriving as 54, 56, 60 give
                        // the order 60, 54, 56.
                        return sortedSelectedValues.OrderBy(value => _selectedIDs.IndexOf(value?.ValueID ?? 0)).ToList();
                    }
                }
                else return null;
            }, TaskScheduler.Default).ContinueWith((t2) =>
            {
                var sortedSelectedValues = t2.Result;
                if (sortedSelectedValues != null)
                    Collection = new ObservableCollection<Interface.IMeasureValue>(sortedSelectedValues);
                if (_isGraph)
                {
                    // The message goes out when there is no device or the device has focus, with
                    // this object as payload on InitGraphToken.
                    if (Container.Device == null || Container.Device.HasFocus) Messenger.Default.Send(this, InitGraphToken);
                }
            }, TaskScheduler.Default);
        }

        private List<Interface.IMeasureValue> GetValues(Func<Interface.IMeasureValue, bool> predicate)
        {
            List<Interface.IMeasureValue> selValues = new List<Interface.IMeasureValue>();
            if (Container.AllValues == null) return selValues;
            foreach (var value in Container.AllValues)
            {
                if (predicate(value)) selValues.Add(value);
            }
            return selValues;
        }

        public List<Interface.IMeasureValue> GetSelectedValue()
        {
            // GetSelectedValue and GetSelectableValues split AllValues into two disjoint parts.
            // Only the selected part is sorted by selection order; the other keeps container
            // order. Both return an empty list when AllValues is null.
            return GetValues((x) => _selectedIDs.Contains(x.ValueID)).OrderBy(d => _selectedIDs.IndexOf(d.ValueID)).ToList();
        }

        public List<Interface.IMeasureValue> GetSelectableValues()
        {
            return GetValues((x) => !_selectedIDs.Contains(x.ValueID));
        }

        public async void OnSelectedChange(IEnumerable<ISelection> selectionList)
        {
            if (selectionList != null)
            {
                // The ID list is rebuilt from scratch, skipping null entries and entries flagged
                // IsAddItem. It is then saved, and the Data setter writes the setting to the
                // repository.
                _selectedIDs = new List<int>();
                foreach (var item in selectionList)
                {
                    if (item == null) continue;
                    if (item.IsAddItem) continue;
                    _selectedIDs.Add(item.ValueID);
                }
                GetSettingControlModel()?.SaveIds(_selectedIDs);
            }
            // A null selection list leaves the IDs untouched and only rebuilds the collection.
            await MakeCollection().ConfigureAwait(false);
        }
    }
}
