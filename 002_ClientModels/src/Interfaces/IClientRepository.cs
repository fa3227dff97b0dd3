/*
 * Declares the repository calls for sites, customers and employees: listing sites per customer or
 * by selection, getting the next number of each kind, checking whether a number already exists,
 * and finding a site by its number.
 */
using ClientModels.Models;
using DatabaseClasses;
using System.Collections.Generic;

namespace ClientModels.Interfaces
{
    public interface IClientRepository : IBaseRepository
    {
        IEnumerable<T> GetAllSitesForCustomer<T>(int customerID, bool silent = false) where T : SiteModel, new();
        IEnumerable<T> GetSelectedSites<T>() where T : SiteModel, new();
        int GetNextSiteNr();
        int GetNextCustomerNr();
        int GetNextEmployeeNr();
        bool DoesSiteNrExist(string siteNo);
        bool DoesCustomerNrExist(string customerNo);
        bool DoesEmployeeNrExist(string employeeNo);
        SiteModel GetSiteForSiteNo(string siteNo);
    }
}
