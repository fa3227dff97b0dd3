/*
 * Shows the Trgi info for a MeasurementDateContainer that arrives under ManagmentToken; null
 * containers are ignored. Each container first sets the static visibility strings on
 * TrgiInfoModel. It then becomes Container, and its TrgiInfo is refreshed.
 */
using GalaSoft.MvvmLight;
using DadexModels.Model;
using ClientModels.Models;
using DadexModels.Model.Commands;
using VelvaNix.Docx2PDF;
using System.Globalization;
using System.Windows;
using VelvaNix.Database;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class TrgiInfoViewModel : ViewModelBase
    {
        private MeasurementDateContainer _container;

        public TrgiInfoViewModel()
        {
            MessengerInstance.Register<MeasurementDateContainer>(this, ViewModelLocator.ManagmentToken, container =>
            {
                if (container != null)
                {
                    setVisibility(container);
                    Container = container;
                    RefreshTrgiInfo();
                }
            });
        }

        public MeasurementDateContainer Container
        {
            get => _container;
            set
            {
                Set(ref _container, value);
            }
        }

        /// <summary>
        /// All three strings are reset to "Collapsed" before one may be set to "Visible", so a
        /// previous container's choice does not carry over. Only a culture whose name starts with
        /// "de" can show one: "de-DE" gives "de", while "en-US" gives "en" and leaves all three
        /// collapsed. Within "de", the control ID picks at most one group; the first listed group
        /// and any unlisted ID show none.
        /// </summary>
        private static void setVisibility(MeasurementDateContainer container)
        {            
            PDFHelpers.Log("RefID:Container.MeasureControl.ControlsID = " + container.MeasureControl.ControlsID);
            
            System.Globalization.CultureInfo ci = CultureInfo.CurrentCulture;
            string twoLetterLanguageName = ci.ToString().Substring(0, 2);
            PDFHelpers.Log("Language: " + twoLetterLanguageName);
            TrgiInfoModel.TrgiVisibility = "Collapsed";
            TrgiInfoModel.TrfVisibility = "Collapsed";
            TrgiInfoModel.TrwiVisibility = "Collapsed";
            if (twoLetterLanguageName == "de")
            {
                switch (container.MeasureControl.ControlsID)
                {
                    case "MeasCombustion":
                    case "MeasAbwasserDWA":
                    case "MeasAbwasserATV":
                        break;
                    case "MeasBelast":
                    case "MeasDicht":
                    case "MeasDichtKurz":
                    case "MeasGebrauch":
                    case "MeasLeitPruef":
                    case "MeasFluePruef":
                    case "MeasDruckPruef":
                    case "MeasSavRegler":
                        TrgiInfoModel.TrgiVisibility = "Visible";
                        break;
                    case "MeasTRFFest":
                    case "MeasTRFDicht":
                        TrgiInfoModel.TrfVisibility = "Visible";
                        break;
                    case "MeasTRWIBelDN50":
                    case "MeasTRWIBelDN100":
                    case "MeasTRWIDichtPruef":
                    case "MeasMetallverbind":
                    case "MeasPressverbind":
                    case "MeasKunstoffrohre":
                        TrgiInfoModel.TrwiVisibility = "Visible";
                        break;
                }
            }
        }

        private void RefreshTrgiInfo()
        {
            PDFHelpers.Log("RefreshTrgiInfo started");
            // Container is stored first. The visibility strings were already set before its change
            // notification was raised.
            Container.TrgiInfo.Refresh();
        }
    }
}
