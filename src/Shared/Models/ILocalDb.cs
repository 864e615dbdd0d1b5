/*
 * Declares the local database contract: one SaveItem overload per stored model, getters that each
 * return one stored record or a collection, and deletes for some records. DebitorsHelper reads and
 * saves debitor and current-debitor records through it.
 */
using System.Collections.Generic;
using DalleVia.Models;
using RalmeFen.Models.Order;
using Shared.Models.Calculator.LocalDbModels;
using Shared.Models.Common;
using Shared.Models.Notification;
using Shared.Models.Order;

namespace Shared.Models
{
    public interface ILocalDb
    {
        /// <summary>
        /// Every SaveItem returns an int whose meaning is left to the implementation.
        /// </summary>
        int SaveItem(HistoryItemOrder item);
        int SaveItem(PushIdModel item);
        int SaveItem(LocalDateTime item);
        int SaveItem(LocalUser item);
        int SaveItem(FilterModel item);
        int SaveItem(CalculatorModel item);
        int SaveItem(CargoParametersModel item);
        int SaveItem(ServicesModel item);
        int SaveItem(MenuItem item);
        int SaveItem(KladrModel item);
        int SaveItem(CompaniesModel item);
        int SaveItem(DebitorsModel item);
        int SaveItem(TerminalModel item);
        int SaveItem(CurrentCompany item);
        int SaveItem(CurrentDebitor item);
        /// <summary>
        /// Search history comes back as a List, while enters and users come back as IEnumerable.
        /// </summary>
        List<HistoryItemOrder> GetOrderSearchHistory();
        PushIdModel GetItemPush();
        IEnumerable<LocalDateTime> GetEnters();
        IEnumerable<LocalUser> GetItems();
        LocalUser GetItem(int id);
        LocalUser GetItem();
        FilterModel GetFilter();
        CalculatorModel GetCalculator();
        CargoParametersModel GetCargoParameters();
        ServicesModel GetSaveServices();
        MenuItem GetMenu();
        KladrModel GetKladr();
        CompaniesModel GetCompanies();
        TerminalModel GetTerminals();
        CurrentCompany GetCurrentCompany();
        CurrentDebitor GetCurrentDebitor();
        DebitorsModel GetDebitors();
        void DeleteAllPushIdModel();
        /// <summary>
        /// DeleteItem takes only an id, so the implementation decides which table it deletes from.
        /// </summary>
        int DeleteItem(int id);
        void DeleteFilter();
        void DeleteCurrentCompany();
        void DeleteCurrentDebitor();
        void DeleteDebitors();
        void DeleteCalculator();
    }
}
