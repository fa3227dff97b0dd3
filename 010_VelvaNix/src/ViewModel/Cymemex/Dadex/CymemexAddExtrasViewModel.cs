/*
 * Backs a window for attaching extra readings to a live measurement: a boiler temperature, three
 * soot numbers and a derivate flag. The view model waits for a LiveMeasurementContainer message,
 * keeps that container and preselects the first choice of each list. On OK it saves each selected
 * choice whose IsSelected is set into the container's blob repository, under the current
 * measurement's blob ID. It then closes the window through the Cancel command's CloseWindow
 * message. InitContainer must run before OkCommand, because the save reads Container and the
 * selected fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ClientModels.Interfaces;
using ClientModels.Models.Measurement;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Model;

namespace VelvaNix.ViewModel.Cymemex.Dadex
{
    public class CymemexAddExtrasViewModel : ViewModelBase
    {
        public CymemexAddExtrasViewModel()
        {
            // Container and the default selections are set only when this message arrives; until
            // then Container and every Selected field stay null.
            MessengerInstance.Register<LiveMeasurementContainer>(this, container => InitContainer(container));

        }
        
        private void InitContainer(LiveMeasurementContainer container)
        {
            Container = container;
            RaisePropertyChanged("Container");

            // Index 0 is safe because every list is built non-empty; the defaults are boiler value
            // 0, soot value 0 and a derivate of null.
            SelectedTBoiler = TBoilerItems[0];
            SelectedSoot1 = SootNo1Items[0];
            SelectedSoot2 = SootNo2Items[0];
            SelectedSoot3 = SootNo3Items[0];
            SelectedDerivate = DerivateItems[0];

        }

        public LiveMeasurementContainer Container { get; private set; }

        /// <summary>
        /// Built anew on every read: 0 followed by Enumerable.Range(30, 371), which is 30 through
        /// 400, so each read returns fresh objects that are not the instances held as the current
        /// selection.
        /// </summary>
        public List<MeasurementTBoiler> TBoilerItems => 
             new List<int> { 0 }.Select((i) => new MeasurementTBoiler() { Value = i })
                .Union(Enumerable.Range(30, 371).Select((i) => new MeasurementTBoiler() { Value = i}))
                .ToList();

        public List<MeasurementSootNo> SootNo1Items =>  
             Enumerable.Range(0, 10).Select((i) => new MeasurementSootNo(1) { Value = i})
                .ToList();
        
        public List<MeasurementSootNo> SootNo2Items =>  
            Enumerable.Range(0, 10).Select((i) => new MeasurementSootNo(2) {Value = i})
                .ToList();
        
        public List<MeasurementSootNo> SootNo3Items =>  
            Enumerable.Range(0, 10).Select((i) => new MeasurementSootNo(3) { Value = i})
                .ToList();

        /// <summary>
        /// Maps -1, 1, 0 to null, true, false in that order, so the default first entry is the null
        /// derivate.
        /// </summary>
        public List<MeasurementDerivate> DerivateItems => 
             new List<int> { -1, 1, 0}.Select(i => new MeasurementDerivate(){Derivate = i < 0 ? null : i > 0})
                .ToList();


        public MeasurementTBoiler SelectedTBoiler { get => _selectedTBoiler; set => Set(ref _selectedTBoiler ,value); }

        public MeasurementSootNo SelectedSoot1 { get => _selectedSoot1; set => Set(ref _selectedSoot1 ,value); }
        
        public MeasurementSootNo SelectedSoot2 { get => _selectedSoot2; set => Set(ref _selectedSoot2 ,value); }

        public MeasurementSootNo SelectedSoot3 { get => _selectedSoot3; set => Set(ref _selectedSoot3 ,value); }
        
        public MeasurementDerivate SelectedDerivate { get => _selectedDerivate; set => Set(ref _selectedDerivate ,value); }
        
        
        /// <summary>
        /// Saves run in a fixed order (boiler temperature, soot 1 to 3, then derivate), and all of
        /// them finish before the window is closed.
        /// </summary>
        public ICommand OkCommand => new RelayCommand(() =>
        {
            if (SelectedTBoiler.IsSelected)
            {
                SaveSelected(SelectedTBoiler, Container);
            }

            if (SelectedSoot1.IsSelected)
            {
                SaveSelected(SelectedSoot1, Container);
            }
            if (SelectedSoot2.IsSelected)
            {
                SaveSelected(SelectedSoot2, Container);
            }
            if (SelectedSoot3.IsSelected)
            {
                SaveSelected(SelectedSoot3, Container);
            }
            
            if (SelectedDerivate.IsSelected)
            {
                SaveSelected(SelectedDerivate, Container);
            }
            
            CancelCommand?.Execute(null);
        });
        public ICommand CancelCommand => new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow));



        private MeasurementTBoiler _selectedTBoiler;
        private MeasurementSootNo _selectedSoot1;
        private MeasurementSootNo _selectedSoot2;
        private MeasurementSootNo _selectedSoot3;
        private MeasurementDerivate _selectedDerivate;

        private static void SaveSelected(BlobContainer blobContainer, CommandCommunication.Interface.IMeasurementContainer container)
        {
            // The repository must be set before SaveToRepo; the casts throw if the container does
            // not implement IMeasurementDateContainer.
            blobContainer.Repo = ((IMeasurementDateContainer)container).BlobRepo;
            blobContainer.SaveToRepo(true, ((IMeasurementDateContainer)container).MeasurementDate.BlobModel.ID);
            
        }


    }
    
}
