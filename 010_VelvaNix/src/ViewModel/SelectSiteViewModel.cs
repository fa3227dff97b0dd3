/*
 * Site list used as a picker in a second window. Picking a site sends it under the token from the
 * last SelectSiteMessage, then clears the selection and closes the window.
 */
using GalaSoft.MvvmLight.Command;


using ClientModels;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Message;

namespace VelvaNix.ViewModel
{
  public class SelectSiteViewModel : SiteListViewModel
  {
    public string SelectToken { get; set; }

    public SelectSiteViewModel(string messageToken) : base(messageToken)
    {
      MessengerInstance.Register<SelectSiteMessage>(this, (message) =>
      {
        SelectToken = message.MessageToken;
      });
    }

    #region Selected Site

    protected override void SelectedSiteDidChange()
    {
      if (SelectedSite != null)
      {
        // SelectToken stays null until a SelectSiteMessage arrives. Clearing SelectedSite lets the
        // same site be picked again and re-enters this method with null, which does nothing.
        MessengerInstance.Send(SelectedSite, SelectToken);
        SelectedSite = null;
        DoCancel();
      }
    }

    #endregion

    #region Cancel

    public RelayCommand CancelCommand
    {
      get
      {
        return new RelayCommand(() => DoCancel());
      }
    }

    #endregion

    #region SelectAllSites

    public RelayCommand SelectAllSitesCommand
    {
      get
      {
         return new RelayCommand(() => ToggleSiteSelection(true));
      }
    }

    public RelayCommand DeselectAllSitesCommand
    {
      get
      {
        return new RelayCommand(() => ToggleSiteSelection(false));
      }
    }

    public bool CanSelectSites
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Sets Selected on every site currently in Sites, so after a search only the filtered sites
    /// change.
    /// </summary>
    public void ToggleSiteSelection(bool status)
    {
      foreach(SiteModel site in Sites)
      {
          site.Selected = status;
      }
    }
    #endregion

    #region Helper
    void DoCancel()
    {
      MessengerInstance.Send(new object(), ViewModelLocator.CloseSecondWindow);
    }

    #endregion
  }
}
