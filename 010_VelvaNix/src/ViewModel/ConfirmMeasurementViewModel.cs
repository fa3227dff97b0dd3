/*
 * Backs the window that asks the user to confirm a new measurement, held as an
 * IMeasurementContainer received under ConfirmMeasurementToken. While it is shown, the user can
 * attach a site, an employee, a comment or a photo, delete the measurement, or confirm it. Confirm
 * and delete both request a measurement reload and then close the window. Site and employee
 * choices are requested with a message carrying a private token, and a reply sent under that token
 * is saved on the container. Any device state change of the current container closes the window.
 */
using CommandCommunication.Interface;
using CommandCommunication.Types;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Message;
using VelvaNix.Helper;
using ClientModels;
using System;

namespace VelvaNix.ViewModel;

public class ConfirmMeasurementViewModel : ViewModelBase
{
    private IMeasurementContainer _container;
    private bool _showWindow;

    public ConfirmMeasurementViewModel() : base()
    {
        MessengerInstance.Register<IMeasurementContainer>(this, ViewModelLocator.ConfirmMeasurementToken, container =>
        {
            // Unhooks the previous container first so its state changes no longer close this
            // window, then hooks the new one.
            if (Container != null)
            {
                Container.DeviceStateChanged -= OnDeviceStatusChanged;
            }
            Container = container;
            Container.DeviceStateChanged += OnDeviceStatusChanged;
            // Read from settings again for each new container. The setter writes the value back to
            // settings only when it changes.
            ShowWindow = Model.AppSettingsModel.Instance.ShowConfirmWindow;
        });

        MessengerInstance.Register<SiteModel>(this, SiteForNewDadex, site =>
        {
            if (Container != null) Container.MeasurementDate.SaveSiteReference(site);
        });

        MessengerInstance.Register<EmployeeModel>(this, EmployeeForNewDadex, employee =>
        {
            if (Container != null) Container.MeasurementDate.SaveEmployeeReference(employee);
        });
    }

    public IMeasurementContainer Container
    {
        get { return _container; }
        set { Set(() => Container, ref _container, value); }
    }

    public bool ShowWindow
    {
        get { return _showWindow; }
        set
        {
            if (Set(() => ShowWindow, ref _showWindow, value))
            {
                Model.AppSettingsModel.Instance.ShowConfirmWindow = _showWindow;
            }
        }
    }

    private void OnDeviceStatusChanged(DeviceState status)
    {
        // Invoke sends the close message on the application's dispatcher thread, whichever thread
        // raised the event. Every state value closes the window, because the status argument is
        // not inspected.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            MessengerInstance.Send(new object(), ViewModelLocator.closeWindow);
        });
    }

    private RelayCommand _okCommand;
    public RelayCommand OKCommand
    {
        get
        {
            return _okCommand ?? (_okCommand = new RelayCommand(OkExecute));
        }
    }

    private void OkExecute()
    {
        MessengerInstance.Send(new object(), ViewModelLocator.ReloadMeasurements);            
        MessengerInstance.Send(new object(), ViewModelLocator.closeWindow);
    }

    private RelayCommand _deleteCommand;
    public RelayCommand DeleteCommand
    {
        get
        {
            return _deleteCommand
                ?? (_deleteCommand = new RelayCommand(DeleteExecute, CanExecute));
        }
    }

    private void DeleteExecute()
    {
        // Sent before OkExecute, and the messenger delivers synchronously, so the delete handlers
        // have run before the reload is requested.
        MessengerInstance.Send( _container, "DeleteMeasurement");
        OkExecute();            
    }

    private RelayCommand _selectSiteForMeasurementCommand;
    /// <summary>
    /// Pairs the request sent by ShowSiteSelectionView with the SiteModel handler registered in the
    /// constructor.
    /// </summary>
    private static string SiteForNewDadex = "SiteForNewDadex";

    public RelayCommand SelectSiteForMeasurementCommand
    {
        get
        {
            return _selectSiteForMeasurementCommand
                   ??
                   (_selectSiteForMeasurementCommand =
                       new RelayCommand(ShowSiteSelectionView, CanExecute));
        }
    }

    /// <summary>
    /// The comment token is chosen by AddCommandForMeasurementExecute according to the type of the
    /// container.
    /// </summary>
    public static string CommentForNewDadex = "CommentForNewDadex";
    public static string CommentForNewModbus = "CommentForNewModbus";

    private void ShowSiteSelectionView()
    {
        MessengerInstance.Send(new SelectSiteMessage
        {
            MessageToken = SiteForNewDadex
        });
    }

    private RelayCommand _addCommandForMeasurementCommand;
    public RelayCommand AddCommandForMeasurementCommand
    {
        get
        {
            return _addCommandForMeasurementCommand
                ??
                (_addCommandForMeasurementCommand =
                    new RelayCommand(AddCommandForMeasurementExecute, CanExecute));
        }
    }

    private void AddCommandForMeasurementExecute()
    {
        // Only the DadexModels container type gets the Dadex token; any other container is sent
        // with the Modbus token.
        if(_container is DadexModels.Model.MeasurementContainer)
        {
            MessengerInstance.Send(new AddCommentMessage(CommentForNewDadex));
        }
        else
        {
            MessengerInstance.Send(new AddCommentMessage(CommentForNewModbus));
        }
    }


    private RelayCommand _addFotoForMeasurementCommand;
    public RelayCommand AddFotoForMeasurementCommand
    {
        get
        {
            return _addFotoForMeasurementCommand
                ??
                (_addFotoForMeasurementCommand =
                    new RelayCommand(AddFotoForMeasurementExecute, CanExecute));
        }
    }

    private async void AddFotoForMeasurementExecute()
    {
        var image = await ImageHelper.GetImageFromDialog(_container);        
    }

    private RelayCommand _selectEmployeeForMeasurementCommand;
    /// <summary>
    /// Pairs the request sent by ShowEmployeeSelectionView with the EmployeeModel handler
    /// registered in the constructor.
    /// </summary>
    private static string EmployeeForNewDadex = "EmployeeForNewDadex";

    public RelayCommand SelectEmployeeForMeasurementCommand
    {
        get
        {
            return _selectEmployeeForMeasurementCommand
                   ??
                   (_selectEmployeeForMeasurementCommand =
                       new RelayCommand(ShowEmployeeSelectionView, CanExecute));
        }
    }

    private void ShowEmployeeSelectionView()
    {
        MessengerInstance.Send(new SelectEmployeeMessage
        {
            MessageToken = EmployeeForNewDadex
        });
    }

    /// <summary>
    /// Shared by five commands (delete, site, comment, photo and employee). None of them can run
    /// until a container has been received.
    /// </summary>
    private bool CanExecute()
    {
        return _container != null;
    }
}
