/*
 * Wraps one SQLite file in the app's personal folder as a single shared instance, built by the
 * static constructor. The private constructor makes sure each table exists. Some tables are
 * dropped and rebuilt when an expected column is missing. Every public method takes the same
 * static lock before it touches the connection, so calls from different threads run one at a time.
 * Most model types are kept as a single row: their SaveItem deletes all rows first, and their
 * getter returns the first row or null. History, user, entry-time and push records instead keep
 * many rows or update by Id.
 */
using Android.Provider;
using Shared.Models;
using Shared.Models.Calculator.LocalDbModels;
using Shared.Models.Common;
using Shared.Models.Notification;
using Shared.Models.Order;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalleVia.Models;
using RalmeFen.Models.Order;
using SQLite;

namespace RalmeFen.Models
{
    public class LocalDbAndroid : ILocalDb
    {
        /// <summary>
        /// Assigned by the static constructor. The setter is public, so any caller can put another
        /// ILocalDb in its place.
        /// </summary>
        public static ILocalDb Instance { get; set; }
        /// <summary>
        /// Static, so one lock guards the single connection for every call, whichever thread makes
        /// it.
        /// </summary>
        static object locker;
        /// <summary>
        /// One connection is opened in the constructor and shared by every method. All access to it
        /// goes through lock(locker).
        /// </summary>
        private SQLiteConnection database;

        /// <summary>
        /// Runs once, on first use of the type. So reading Instance opens the file and prepares all
        /// tables before any other call.
        /// </summary>
        static LocalDbAndroid()
        {
            locker = new object();
            Instance = new LocalDbAndroid();
        }

        private String DatabasePath
        {
            // Combines a fixed file name with the Personal special folder, which on Android
            // resolves to the app's private files directory.
            get
            {
                var sqliteFilename = "Appdatabase1.db3";
                string documentsPath = Environment.GetFolderPath(
                    Environment.SpecialFolder.Personal);
                return Path.Combine(documentsPath, sqliteFilename);
            }
        }

        private LocalDbAndroid()
        {

            // The second argument makes sqlite-net store DateTime values as ticks. That keeps
            // ordering by DateTime columns chronological.
            database = new SQLiteConnection(DatabasePath, true);
            // GetTableInfo lists a table's columns, so a count of zero means the table doesn't
            // exist yet. Each table has its own try, so one failure doesn't stop the others.
            try
            {
                if (database.GetTableInfo("LocalUser").Count == 0)
                {
                    database.CreateTable<LocalUser>();
                }
            }
            catch (Exception e)
            {
            }
            try
            {
                if (database.GetTableInfo("LocalDateTime").Count == 0)
                {
                    database.CreateTable<LocalDateTime>();
                }
            }
            catch (Exception e)
            {
            }
            try
            {
                if (database.GetTableInfo("FilterModel").Count == 0)
                {
                    database.CreateTable<FilterModel>();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (database.GetTableInfo("CalculatorModel").Count == 0)
                {
                    database.CreateTable<CalculatorModel>();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (database.GetTableInfo("CargoParametersModel").Count == 0)
                {
                    database.CreateTable<CargoParametersModel>();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (database.GetTableInfo("ServicesModel").Count == 0)
                {
                    database.CreateTable<ServicesModel>();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (database.GetTableInfo("MenuItem").Count == 0)
                {
                    database.CreateTable<MenuItem>();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                // A KladrModel table without the ExtendedCitiesJson column is dropped and rebuilt,
                // which loses its stored row. On a fresh install the column lookup finds nothing,
                // dropping the absent table does nothing, and the count of zero then creates it.
                var extendedCitiesColumn = (from c in database.GetTableInfo("KladrModel")
                                       where c.Name == "ExtendedCitiesJson"
                                       select c).FirstOrDefault();
                if (extendedCitiesColumn == null)
                {
                    database.DropTable<KladrModel>();
                }
                if (database.GetTableInfo("KladrModel").Count == 0)
                {
                    database.CreateTable<KladrModel>();
                }
            }
            catch (Exception e)
            {
                // Here a failure rebuilds the table outright. An exception from these two calls
                // isn't caught.
                database.DropTable<KladrModel>();
                database.CreateTable<KladrModel>();
            }

            try
            {
                if (database.GetTableInfo("HistoryItemOrder").Count == 0)
                {
                    database.CreateTable<HistoryItemOrder>();
                }
            }
            catch (Exception e)
            {
                database.DropTable<HistoryItemOrder>();
                database.CreateTable<HistoryItemOrder>();
            }

            try
            {
                // Same schema check as for KladrModel, keyed on the SaveTime column.
                var saveTimeColumn = (from c in database.GetTableInfo("CompaniesModel")
                                       where c.Name == "SaveTime"
                                       select c).FirstOrDefault();
                if (saveTimeColumn == null)
                {
                    database.DropTable<CompaniesModel>();
                }
                if (database.GetTableInfo("CompaniesModel").Count == 0)
                {
                    database.CreateTable<CompaniesModel>();
                }
            }
            catch (Exception e)
            {
                database.DropTable<CompaniesModel>();
                database.CreateTable<CompaniesModel>();
            }

            try
            {
                // Called with no existence check. sqlite-net's CreateTable creates a missing
                // table, and otherwise keeps the existing table and its rows while adding any new
                // columns.
                database.CreateTable<DebitorsModel>();
            }
            catch (Exception e)
            {
                
            }

            try
            {
                database.CreateTable<CurrentDebitor>();
            }
            catch (Exception e)
            {

            }

            try
            {
                database.CreateTable<CurrentCompany>();
            }
            catch (Exception e)
            {

            }

            try
            {
                if (database.GetTableInfo("RegionsModel").Count == 0)
                {
                    database.CreateTable<TerminalModel>();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (database.GetTableInfo("PushIdModel").Count == 0)
                {
                    database.CreateTable<PushIdModel>();
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Keeps one history row per cargo number. Any earlier rows with the same Cargo_number are
        /// deleted, and the new row is stamped with the current time so it lists first. The result
        /// is Insert's row count, not the Id.
        /// </summary>
        public int SaveItem(HistoryItemOrder item)
        {
            lock (locker)
            {
                var historyOrder = database.Table<HistoryItemOrder>()
                    .FirstOrDefault(x => x.Cargo_number == item.Cargo_number);
                if (historyOrder != null)
                {
                    database.Table<HistoryItemOrder>().Delete(x => x.Cargo_number == historyOrder.Cargo_number);
                }
                item.DateTimeUpdate = DateTime.Now;
                try
                {
                    return database.Insert(item);
                }
                catch (Exception e)
                {
                    // If the insert fails, the whole history table is rebuilt, which erases every
                    // stored entry, and the insert is tried once more. A second failure is thrown
                    // to the caller.
                    database.DropTable<HistoryItemOrder>();
                    database.CreateTable<HistoryItemOrder>();
                    return database.Insert(item);
                }

            }
        }

        /// <summary>
        /// A non-zero Id is taken as an existing row: it is updated and that Id is returned.
        /// Otherwise the result is Insert's count, so Id 5 gives 5 and Id 0 gives 1.
        /// </summary>
        public int SaveItem(PushIdModel item)
        {
            lock (locker)
            {
                if (item.Id != 0)
                {
                    database.Update(item);
                    return item.Id;
                }

                return database.Insert(item);
            }
        }

        public int SaveItem(LocalDateTime item)
        {
            lock (locker)
            {
                if (item.Id != 0)
                {
                    database.Update(item);
                    return item.Id;
                }

                // Returns item.Id as read after the insert, unlike the PushIdModel overload, which
                // returns Insert's count.
                database.Insert(item);
                return item.Id;
            }
        }

        public int SaveItem(LocalUser item)
        {
            lock (locker)
            {
                if (item.Id != 0)
                {
                    database.Update(item);
                    return item.Id;
                }

                database.Insert(item);
                return item.Id;
            }
        }

        /// <summary>
        /// Keeps at most one FilterModel row. Because all rows are deleted first, GetFilter's
        /// FirstOrDefault returns the item saved last. The overloads below follow the same pattern
        /// for their own types.
        /// </summary>
        public int SaveItem(FilterModel item)
        {
            lock (locker)
            {
                database.DeleteAll<FilterModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(CalculatorModel item)
        {
            lock (locker)
            {
                database.DeleteAll<CalculatorModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(CargoParametersModel item)
        {
            lock (locker)
            {
                database.DeleteAll<CargoParametersModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(ServicesModel item)
        {
            lock (locker)
            {
                database.DeleteAll<ServicesModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(MenuItem item)
        {
            lock (locker)
            {
                database.DeleteAll<MenuItem>();
                return database.Insert(item);
            }
        }

        /// <summary>
        /// Replaces the single KladrModel row. The constructor may also rebuild this table when its
        /// schema is out of date.
        /// </summary>
        public int SaveItem(KladrModel item)
        {
            lock (locker)
            {
                database.DeleteAll<KladrModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(CompaniesModel item)
        {
            lock (locker)
            {
                database.DeleteAll<CompaniesModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(DebitorsModel item)
        {
            lock (locker)
            {
                database.DeleteAll<DebitorsModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(TerminalModel item)
        {
            lock (locker)
            {
                database.DeleteAll<TerminalModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(CurrentCompany item)
        {
            lock (locker)
            {
                database.DeleteAll<CurrentCompany>();
                return database.Insert(item);
            }
        }

        public int SaveItem(CurrentDebitor item)
        {
            lock (locker)
            {
                database.DeleteAll<CurrentDebitor>();
                return database.Insert(item);
            }
        }

        /// <summary>
        /// Any runs its own query, and the rows are then sorted by DateTimeUpdate, newest first. An
        /// empty table gives a new empty list, never null.
        /// </summary>
        public List<HistoryItemOrder> GetOrderSearchHistory()
        {
            lock (locker)
            {
                var orders = database.Table<HistoryItemOrder>().Select(x => x);
                if (orders.Any())
                {
                    return orders.Select(x => x).OrderByDescending(x => x.DateTimeUpdate).ToList();
                }
                return new List<HistoryItemOrder>();
            }
        }

        public PushIdModel GetItemPush()
        {
            lock (locker)
            {
                // First stored push row, or null when there is none.
                return database.Table<PushIdModel>().FirstOrDefault();
            }
        }

        public IEnumerable<LocalDateTime> GetEnters()
        {
            lock (locker)
            {
                // ToList runs the query inside the lock. Returning the lazy query would run it
                // only after the lock was released.
                return (from i in database.Table<LocalDateTime>() select i).ToList();
            }
        }

        public IEnumerable<LocalUser> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<LocalUser>() select i).ToList();
            }
        }

        public LocalUser GetItem(int id)
        {
            lock (locker)
            {
                // Null when no LocalUser has this Id.
                return database.Table<LocalUser>().FirstOrDefault(x => x.Id == id);
            }
        }

        public LocalUser GetItem()
        {
            lock (locker)
            {
                // Latest LocalUser by its DateTime column, or null when the table is empty.
                return database.Table<LocalUser>().OrderByDescending(c => c.DateTime).FirstOrDefault();
            }
        }

        public FilterModel GetFilter()
        {
            lock (locker)
            {
                // Returns null both for an empty table and when the query throws, for instance
                // when the table was never created. The other getters that have a try work the
                // same way.
                try
                {
                    return database.Table<FilterModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public CalculatorModel GetCalculator()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<CalculatorModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public CargoParametersModel GetCargoParameters()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<CargoParametersModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public ServicesModel GetSaveServices()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<ServicesModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public MenuItem GetMenu()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<MenuItem>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public KladrModel GetKladr()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<KladrModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public CompaniesModel GetCompanies()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<CompaniesModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public TerminalModel GetTerminals()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<TerminalModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public CurrentCompany GetCurrentCompany()
        {
            lock (locker)
            {
                // No try here, unlike GetCompanies, so a query error reaches the caller. An empty
                // table gives null.
                return database.Table<CurrentCompany>().FirstOrDefault();
            }
        }

        public CurrentDebitor GetCurrentDebitor()
        {
            lock (locker)
            {
                return database.Table<CurrentDebitor>().FirstOrDefault();
            }
        }

        public DebitorsModel GetDebitors()
        {
            lock (locker)
            {
                try
                {
                    return database.Table<DebitorsModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public void DeleteAllPushIdModel()
        {
            lock (locker)
            {
                database.DeleteAll<PushIdModel>();
            }
        }

        public int DeleteItem(int id)
        {
            lock (locker)
            {
                // Deletes the LocalUser whose primary key equals id and returns the number of rows
                // removed, which is 0 when none matched.
                return database.Delete<LocalUser>(id);
            }
        }

        public void DeleteFilter()
        {
            lock (locker)
            {
                database.DeleteAll<FilterModel>();
            }
        }

        public void DeleteCurrentCompany()
        {
            lock (locker)
            {
                database.DeleteAll<CurrentCompany>();
            }
        }

        public void DeleteCurrentDebitor()
        {
            lock (locker)
            {
                database.DeleteAll<CurrentDebitor>();
            }
        }

        public void DeleteDebitors()
        {
            lock (locker)
            {
                database.DeleteAll<DebitorsModel>();
            }
        }

        public void DeleteCalculator()
        {
            lock (locker)
            {
                // Clears the calculator, cargo-parameter and service tables together, so these
                // three saved single rows go as a set.
                database.DeleteAll<CalculatorModel>();
                database.DeleteAll<CargoParametersModel>();
                database.DeleteAll<ServicesModel>();
            }
        }
    }
}
