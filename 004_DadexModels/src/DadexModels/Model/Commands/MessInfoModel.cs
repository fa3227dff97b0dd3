using DatabaseClasses;
using SELROVIA.DADEx.Interface;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using SELROVIA.Tools.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xml2CSharp;

namespace DadexModels.Model.Commands
{
    /// <summary>
    /// Need for blobs, Web service calls
    /// </summary>
    public class MessInfoModel : DadexDataModel
    {
        /// <summary>
        /// The previous selected measure program id
        /// </summary>
        protected int _prevSelectedMeasureId; 
       
        /// <summary>
        /// The selected measure information to measure (write in device)
        /// </summary>
        protected MeasureInfo32? _selectedMeasureInfo;
        /// <summary>
        /// Default stands for "nothing read yet": program 0 and fuel 0, with 255 in the O2Ref and
        /// PurgeLimit bytes, the same filler StopMeasurement writes.
        /// </summary>
        private MeasureInfo32 _measureInfoFromDevice = new MeasureInfo32 { FuelNumber = 0, MeasureProgram = 0, O2Ref = 255, PurgeLimit = 255 };
        /// <summary>
        /// Starts at 1, not 0, so the first real program id assigned counts as a change and fills
        /// _prevSelectedMeasureId.
        /// </summary>
        protected int _selectedMeasureId = 1;
        private string _fuelName;
        private string _measureProgramName;
        private string _programAndFuelName;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="repo"></param>
        public MessInfoModel(IBlobRepository repo) : base(CommandState.Write, Address.MeasurementInfo, 2, repo)
        {
        }

        /// <summary>
        /// Event to inform when measureinfo read from device
        /// </summary>
        public event Action<MeasureInfo32> MeasureInfoChanged;

        /// <summary>
        /// Event to inform when the measure program Id update
        /// </summary>
        public event Action ProgramIdUpdated;

        /// <summary>
        ///  The ID of the selected fuel.
        /// </summary>
        public int SelectedFuelId { get; private set; }

        /// <summary>
        /// The measurements fuel info.
        /// </summary>
        public Fuel Fuel { get; private set; }

        /// <summary>
        /// The controls control identifier
        /// </summary>
        public string ControlsID { get; set; }

        /// <summary>
        /// The measurement infos from device if got the values
        /// </summary>
        public MeasureInfo32 MeasureInfoFromDevice
        {
            get => _measureInfoFromDevice;
            set
            {
                // The event only fires when Set reports a changed value, so writing an equal
                // MeasureInfo32 again raises nothing.
                if (Set(ref _measureInfoFromDevice, value))
                    MeasureInfoChanged?.Invoke(_measureInfoFromDevice);
            }
        }

        /// <summary>
        /// The selected measure program id
        /// </summary>
        public int SelectedMeasureId
        {
            get => _selectedMeasureId;
            protected set
            {
                if (_selectedMeasureId != value)
                {
                    // The old id is saved before Set overwrites it, and only on a real change, so
                    // it always holds the last different id.
                    _prevSelectedMeasureId = _selectedMeasureId;
                    Set(ref _selectedMeasureId, value);
                }
            }
        }

        /// <summary>
        /// The name of the fuel.
        /// </summary>
        public string FuelName
        {
            get => _fuelName;
            set
            {
                // Every change of the fuel name rebuilds the combined UI text, so
                // ProgramAndFuelName never needs to be set by hand.
                if (Set(ref _fuelName, value))
                    MakeProgramAndFuelName();
            }
        }

        /// <summary>
        /// The name of the meausure program.
        /// </summary>
        public string MeasureProgramName
        {
            get => _measureProgramName;
            set
            {
                if (Set(ref _measureProgramName, value))
                    MakeProgramAndFuelName();
            }
        }

        /// <summary>
        ///  Name with program and fuel; used for UI.
        /// </summary>
        public string ProgramAndFuelName
        {
            get => _programAndFuelName;
            set => Set(ref _programAndFuelName, value);
        }

        /// <summary>
        /// Allow to start the measurement
        /// </summary>
        /// <param name="purgeLimit"></param>
        public virtual void StartMeasurement(byte purgeLimit)
        {
            // Only queues the write; the next GetPayloadBytes call sends it once and clears it.
            // Ids are cut to a byte, so 300 becomes 44.
            _selectedMeasureInfo = new MeasureInfo32
            {
                MeasureProgram = (byte)SelectedMeasureId,
                FuelNumber = (byte)SelectedFuelId,
                O2Ref = 255,
                PurgeLimit = purgeLimit
            };
        }

        /// <summary>
        /// Allow to stop the measurement
        /// </summary>
        public void StopMeasurement()
        {
            // Program 0 tells the device to stop; the fuel is kept so the device retains the
            // current selection.
            _selectedMeasureInfo = new MeasureInfo32
            {
                MeasureProgram = 0,
                FuelNumber = (byte)SelectedFuelId,
                O2Ref = 255,
                PurgeLimit = 255
            };
        }

        private void MakeProgramAndFuelName()
        {
            // With an unset part this gives "Name, " or ", Fuel".
            ProgramAndFuelName = $"{MeasureProgramName}, {FuelName}";
        }

        /// <summary>
        /// Set Control name in member with name from xmlloader-object
        /// </summary>
        /// <param name="controls"></param>
        /// <param name="controlsID"></param>
        public bool SetControlsNameWith(IResourceLoader<Controls> controls, int controlsID)
        {
            // Returns true when a name was set or none is available. Returns false when XMLFields
            // is null or the id is missing or 0, and then callers skip the fuel lookup.
            if (controls.XMLFields != null)
            {
                // When no control is available, id -1 and a fixed name are set and listeners are
                // notified, whatever id was requested.
                if (!controls.XMLFields.Control.Any(c => c?.IsAvailable ?? false))
                {
                    MeasureProgramName = "Live measurement not avail.";
                    SelectedMeasureId = -1;
                    ControlsID = "NoMeasAvailable";
                    ProgramIdUpdated?.Invoke();
                    return true;
                }
                var foundControls = controls.XMLFields.Control.FirstOrDefault(n => n.ValueID.Equals(controlsID));
                if ((foundControls != null) && (foundControls.ValueID != 0))
                {
                    ControlsID = foundControls.Id ?? ControlsID;
                    // When program 3 is selected, its name and id are left unchanged, but
                    // ControlsID is still updated and true is returned.
                    if (SelectedMeasureId != 3)
                    {
                        if (foundControls != null)
                        {
                            MeasureProgramName = foundControls.Name;
                            SelectedMeasureId = foundControls.ValueID;
                        }
                        ProgramIdUpdated?.Invoke();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Set Fuel name in member with name from xmlloader-object
        /// </summary>
        /// <param name="fuels"></param>
        /// <param name="fuelID"></param>
        public void SetFuelsNameWith(XmlResourceLoader<Fuels> fuels, int fuelID)
        {
            // An unknown fuel id leaves FuelName and SelectedFuelId unchanged; only Fuel becomes
            // null.
            Fuel = fuels.XMLFields.Fuel.FirstOrDefault(n => n.ValueID.Equals(fuelID));
            if (Fuel == null)
                return;
            FuelName = Fuel.Name;
            SelectedFuelId = Fuel.ValueID;
        }

        /// <summary>
        /// Set names in members with ids ith names from xml-loader-objects
        /// </summary>
        /// <param name="controls">source loader with Controls</param>
        /// <param name="fuels">source loader with fuel types</param>
        /// <param name="controlsID">selected program id</param>
        /// <param name="fuelID">selected fuel id</param>
        public void SetNamesWith(IResourceLoader<Controls> controls, XmlResourceLoader<Fuels> fuels, int controlsID, int fuelID)
        {
            // Fuel names are resolved only after the program lookup succeeds, so a missing program
            // also leaves the fuel name stale.
            if (SetControlsNameWith(controls, controlsID))
                SetFuelsNameWith(fuels, fuelID);
        }

        /// <summary>
        /// Set names in members with change ids in current model ith names from xml-loader-objects
        /// </summary>
        /// <param name="controls"></param>
        /// <param name="fuels"></param>
        public void SetNamesWith(IResourceLoader<Controls> controls, XmlResourceLoader<Fuels> fuels)
        {
            // Uses the ids last read from the device or blob, not the user's selection.
            SetNamesWith(controls, fuels, MeasureInfoFromDevice.MeasureProgram, MeasureInfoFromDevice.FuelNumber);
        }

        /// <summary>
        /// Update all members (measureInfo, Controls and fuels) from available data (blob data, Commands or deviceinfo, ...) 
        /// </summary>
        /// <param name="measureInfo"></param>
        /// <param name="controls"></param>
        /// <param name="fuels"></param>
        public void UpdateWith(MeasureInfo32 measureInfo, IResourceLoader<Controls> controls, XmlResourceLoader<Fuels> fuels)
        {
            // Set first, so MeasureInfoChanged fires before the names are resolved from the new
            // ids.
            MeasureInfoFromDevice = measureInfo;
            SetNamesWith(controls, fuels);
        }

        /// <summary>
        /// Update fuel name and selected fuel id
        /// </summary>
        /// <param name="selection"></param>
        public void UpdateFuelName(ISelection selection)
        {
            SelectedFuelId = selection.ValueID;
            FuelName = selection.Name;
        }

        /// <summary>
        /// Update measurement program name and fuel name and selected measurement program id and selected fuel id
        /// </summary>
        /// <param name="selection">Selected measuter program</param>
        /// <param name="controls">xml-loader with program samples</param>
        public void UpdateMeasureProgramName(ISelection selection, IResourceLoader<Controls> controls)
        {
            // Sets the id again after the lookup, so it is applied even when program 3 blocked the
            // change inside SetControlsNameWith.
            if (SetControlsNameWith(controls, selection.ValueID))
                SelectedMeasureId = selection.ValueID;
        }

        /// <summary>
        /// Update selected measurement program id and set name after update by loader in function UpdatedWith
        /// </summary>
        /// <param name="measureProgramId"></param>
        public void UpdateMeasureProgramId(int measureProgramId)
        {
            // Program 0 means stopped, so it never replaces the selected program.
            if (measureProgramId == 0)
                return;
            SelectedMeasureId = measureProgramId;
            ProgramIdUpdated?.Invoke();
        }

        /// <summary>
        /// Get payload bytes witj measure informations
        /// </summary>
        /// <returns>List of bytse with measure informations</returns>
        protected override IList<byte> GetPayloadBytes()
        {
            // A queued start or stop is sent as a write exactly once; otherwise the command turns
            // into a read with no payload.
            if (_selectedMeasureInfo.HasValue)
            {
                CommandId = CommandState.Write;
                var bytes = (byte[])_selectedMeasureInfo.Value;
                _selectedMeasureInfo = null;
                return bytes;
            }
            CommandId = CommandState.Read;
            return null;
        }

        /// <summary>
        /// Get the type ID for this Model
        /// </summary>
        /// <returns></returns>
        protected override int GetTypeID()
        {
            return 11; //MessInfo TypeID
        }

        /// <summary>
        /// Get the data needed for upload
        /// </summary>
        /// <returns></returns>
        public override byte[] GetBlobData()
        {
            // The blob holds the last state from the device, not a pending selection.
            return (byte[])MeasureInfoFromDevice;
        }

        /// <summary>
        /// Update Model with the contained data
        /// </summary>
        protected override void ReadFromBlobData()
        {
            // Blobs shorter than 4 bytes are ignored and the previous state is kept. The field is
            // set directly, so no change event fires.
            if ((BlobModel.Data != null) && (BlobModel.Data.Length >= 4))
            {
                var list = new List<byte>(BlobModel.Data);
                _measureInfoFromDevice = (MeasureInfo32)list;
            }
        }

        /// <summary>
        /// Response from device if transmittion is qonfirmed
        /// </summary>
        /// <param name="response"></param>
        public override void OnBlobSuccess(List<byte> response)
        {
            try
            {
                // Short responses are dropped. Any conversion exception is swallowed, keeping the
                // last device state.
                if (response.Count >= 0x04)
                    MeasureInfoFromDevice = (MeasureInfo32)response;
            }
            catch (Exception)
            {
            }
        }
    }
}
