using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClientModels.Models.Measurement;
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using SELROVIA.DADEx.XmlResources;
using VelvaNix.Helper;
using VelvaNix.Model;
using Xml2CSharp;

namespace VelvaNix.ViewModel.Cymemex.Dadex
{
    public class LiveGeneralViewModel : VelvaNix.ViewModel.Dadex.LiveGeneralViewModel
    {
        public LiveGeneralViewModel()
        {
            // Sent before registering, so it is not tied to whether a container ever arrives.
            MessengerInstance.Send(1, ViewModelLocator.MyDataTemplateSelector);
            MessengerInstance.Register<LiveMeasurementContainer>(this, container =>
            {
                // Without a valid CymemexHelper the container is not adopted and no ControlsChanged
                // handler is attached, so the loaders keep their full lists.
                if (CymemexHelper.IsValid)
                {
                    if (CymemexHelper.ReturnType != 0)
                    {
                        CymemexHelper.Instance.MultiMeasurementFinished();
                    } 

                    // Decoding runs before the handler is attached, so CymemexEncoding.SingleStart is
                    // already filled when the program and fuel filtering first runs.
                    CymemexEncoding.Decode(CymemexHelper.InputFile, CymemexHelper.Type);
                    
                    _container = container;
                    _container.MeasurementDate = new CymemexDadexDate(_container.Repo);
                    _container.MeasureProgramStrings.ControlsChanged += OnControlsChanged;
                }
            });
        }

        private void SetCymemexFuelLoader()
        {
            XmlResourceLoader<Fuels> fuelLoader = GetResources().FuelLoader;
            var ivEncodingSingleStart = CymemexEncoding.SingleStart;
            // With no SingleStart the fuel defaults to FUEL_PROPANE.
            FuelIdType? fuelIdType = ivEncodingSingleStart != null ? ivEncodingSingleStart.FuelId : FuelIdType.FUEL_PROPANE;
            
            if(fuelIdType != null)
            {
                var loaderFuels = fuelLoader.XMLFields.Fuel.Where((Fuel fuel) => fuelIdType.ToString() == fuel.CymemexLabel).ToList();
                // The loader's fuel list is replaced, so later readers see only matching fuels;
                // with no match it becomes empty and no fuel name is set.
                fuelLoader.XMLFields.Fuel = loaderFuels;
                var fuel = loaderFuels.FirstOrDefault();
                if (fuel is not null )
                    _container.MeasureControl.SetFuelsNameWith(fuelLoader, fuel.ValueID);
            }
        }
        
        private void SetCymemexControlLoader()
        {
            IResourceLoader<Controls> controlLoader = (IResourceLoader<Controls>)_container?.MeasurementControl?.Controls ?? GetResources().ControlLoader;
            var controlsList = GetAvailableCymemexMeasurements(controlLoader);

            // If no requested measurement maps to a control, the loader's control array is left as
            // it was.
            if (controlsList.Count() > 0)
            {
                // Appended after the requested programs and marked unavailable by GetZeroing, so
                // the lookup below never picks it as the initial program.
                controlsList.Add(GetZeroing(controlLoader));
                controlLoader.XMLFields.Control = controlsList.ToArray();

                var control = controlsList.FirstOrDefault(control => control?.IsAvailable ?? false);
                if (control is not null)
                    _container.MeasureControl.UpdateMeasureProgramId(control.Number);
            }
        }

        private List<ControlsControl> GetAvailableCymemexMeasurements(IResourceLoader<Controls> controlLoader)
        {
            var selroviaControlNumbers = GetSELROVIAControlNrs();
            // selroviaControlNumbers is lazy, so each Contains call re-runs the flag scan and mapping
            // lookup.
            var controlsList = controlLoader.XMLFields.Control.Where((ControlsControl  control) => selroviaControlNumbers.Contains(control.Number)).ToList();
            Parallel.ForEach(controlsList, (control) =>
            {
                // Each iteration writes only to its own control.
                control.IsAvailable = true;
                control.O2Ref = 255;
            });
            
            return controlsList;
        }

        private static ControlsControl GetZeroing(IResourceLoader<Controls> controlLoader)
        {
            var control = controlLoader.XMLFields.Control.FirstOrDefault((x) => x.Number == 7);
            
            if(null!=control)
                control.IsAvailable = false;

            return control;
        }

        public IEnumerable<int> GetSELROVIAControlNrs()
        {
            // Yields one control number per RequiredMeasurements flag that is set, in enum order.
            if (CymemexEncoding.SingleStart == null)
                yield break;
            foreach (RequiredMeasurementsType type in Enum.GetValues(typeof(RequiredMeasurementsType)))
            {
                if (CymemexEncoding.SingleStart.RequiredMeasurements.HasFlag(type))
                {
                    yield return GetSELROVIAControlNrForCymemexType(type);
                }
            }
        }

        private int GetSELROVIAControlNrForCymemexType(RequiredMeasurementsType type)
        {
            // Matches on the exact enum member name; -1 is yielded when no mapping entry exists.
            return GetResources().CymemexToSELROVIAControls.XMLFields
                .CymemexToSELROVIAControl.FirstOrDefault((c) => c.CymemexName.Equals(type.ToString()))
                ?.SELROVIANumber ?? -1;
        }

        /// <summary>
        /// Set control loader: find matching SELROVIA controls for Cymemex measurements.
        /// Tasks:
        /// * Set XMLFields.Control to filtered list of matching SELROVIA control
        /// * Add entry zeroing
        /// * Set Visible Control information for MessInfoModel
        /// 
        /// Set fuel loader: find matching fuels for Cymemex measurement.
        /// Tasks:
        /// * Set fueild XMLFields.Fuel to filtered list of matching SELROVIA fuels.
        /// * Set Fuel Name for MessInfoModel
        /// </summary>
        private void OnControlsChanged(Controls controls)
        {
            SetCymemexControlLoader();
            SetCymemexFuelLoader();
        }

    }
}
