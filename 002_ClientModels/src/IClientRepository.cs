/*
 * Declares repository operations for client data on top of IBaseRepository: listing sites for a
 * customer or the current selection, issuing next site, customer and employee numbers, checking
 * whether such numbers exist, and finding a site by number.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using DatabaseClasses;
using SQLite;
using Newtonsoft.Json;

namespace ClientModels
{
    // ReSharper disable once InconsistentNaming
    public interface IClientRepository : IBaseRepository
    {
        /// <summary>
        /// The caller picks the concrete SiteModel subtype to receive, which needs a parameterless
        /// constructor.
        /// </summary>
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
