/*
 * Keeps the app's offline state in one SQLite file through sqlite-net, behind a process-wide
 * singleton built by the static constructor. The private constructor opens the file and creates
 * each table, rebuilding a few when their schema lacks an expected column or creation fails. Most
 * model types are stored as a single row: their SaveItem empties the table before inserting, and
 * the matching getter returns the first row or null. LocalUser, LocalDateTime and PushIdModel rows
 * are updated in place when Id is nonzero, and order history keeps one row per cargo number. Every
 * method that touches the connection after construction takes the shared static lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using Environment = System.Environment;
using RalmeFen.Models.Order;

namespace DalleVia.Models
{
    public class LocalDb : Shared.Models.ILocalDb
    {
        /// <summary>
        /// File name inside the documents folder; changing it opens a new empty database and leaves
        /// the old file behind.
        /// </summary>
        private const string MyDataBaseName = "database1.db3";

        /// <summary>
        /// Static monitor that serializes all access to the single SQLiteConnection; it is assigned
        /// in the static constructor before Instance is built.
        /// </summary>
        private static Object locker;

        /// <summary>
        /// Runs once before first use, so the locker exists before any method can lock on it, and
        /// only one LocalDb, hence one connection, is created.
        /// </summary>
        static LocalDb()
        {
            locker = new object();
            Instance = new LocalDb();
        }

        public static LocalDb Instance { get; }

        private string DatabasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), MyDataBaseName);
		private SQLiteConnection database;

	    private LocalDb()
		{
			// The second argument tells sqlite-net to store DateTime values as ticks, which the
			// SaveTime and DateTimeUpdate comparisons read back.
			database = new SQLiteConnection(DatabasePath, true);
		    try
		    {
		        // sqlite-net CreateTable creates the table when it is missing and adds columns
		        // that are new in the model; each table has its own try, so one failure does not
		        // stop the rest from being created.
		        this.database.CreateTable<LocalUser>();
		    }
		    catch (Exception e)
		    {
		        
		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.LocalDateTime>();

            }
		    catch (Exception e)
		    {
		       
		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.Order.FilterModel>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.Calculator.LocalDbModels.CalculatorModel>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.Calculator.LocalDbModels.CargoParametersModel>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.Calculator.LocalDbModels.ServicesModel>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.Common.MenuItem>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        // GetTableInfo returns no columns for an absent table, so both a missing table and
		        // an older schema without ExtendedCitiesJson lead to a drop, and the count check
		        // then creates it anew. A table that already has the column keeps its rows.
		        var extendedCitiesColumn = database.GetTableInfo("KladrModel").FirstOrDefault(c => c.Name == "ExtendedCitiesJson");
		        if (extendedCitiesColumn == null) database.DropTable<Shared.Models.KladrModel>();
		        if (database.GetTableInfo("KladrModel").Count == 0) this.database.CreateTable<Shared.Models.KladrModel>();
		    }
		    catch (Exception e)
		    {
		        // If the check throws, the table is dropped and recreated, discarding the cached
		        // Kladr row; errors raised here are not caught and leave the constructor.
		        database.DropTable<Shared.Models.KladrModel>();
		        this.database.CreateTable<Shared.Models.KladrModel>();
		    }

		    try
		    {
		        // Same rebuild rule keyed on SaveTime, the column GetCompanies needs for its
		        // expiry check.
		        var saveTimeColumn = database.GetTableInfo("CompaniesModel").FirstOrDefault(c => c.Name == "SaveTime");
		        if (saveTimeColumn == null) database.DropTable<Shared.Models.CompaniesModel>();
		        if (database.GetTableInfo("CompaniesModel").Count == 0) this.database.CreateTable<Shared.Models.CompaniesModel>();
		    }
		    catch (Exception e)
		    {
		        database.DropTable<Shared.Models.CompaniesModel>();
		        this.database.CreateTable<Shared.Models.CompaniesModel>();
		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.DebitorsModel>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.CurrentDebitor>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.TerminalModel>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<Shared.Models.CurrentCompany>();
		    }
		    catch (Exception e)
		    {

		    }

		    try
		    {
		        this.database.CreateTable<HistoryItemOrder>();
		    }
		    catch (Exception e)
		    {
		        // Unlike most tables, a failed create here drops HistoryItemOrder and retries, so
		        // stored search history is lost in that case.
		        database.DropTable<HistoryItemOrder>();
                this.database.CreateTable<HistoryItemOrder>();
		    }

		    try
		    {
		        // Created only when the table does not exist yet, so an existing PushIdModel table
		        // is not given new columns the way the CreateTable calls above would.
		        if (database.GetTableInfo("PushIdModel").Count == 0) this.database.CreateTable<Shared.Models.Notification.PushIdModel>();
		    }
		    catch (Exception e)
		    {

		    }
        }

        public int SaveItem(Shared.Models.LocalDateTime  item) {
            lock(locker){
                // Inserts when Id is 0 and updates otherwise; after an insert, the returned Id is
                // filled only if LocalDateTime declares an auto-increment key, which sqlite-net
                // writes back into the object.
                if (item.Id != 0){
                    database.Update(item);
                    return item.Id;
                } else {
                    database.Insert(item);
                    return item.Id;
                } 
            }
        }

        public int SaveItem(Shared.Models.CurrentCompany item) {
            lock(locker){
                // DeleteAll then Insert keeps at most one CurrentCompany row for GetCurrentCompany
                // to read. sqlite-net Insert returns the number of rows added, so the result is 1
                // on success, not an Id.
                database.DeleteAll<Shared.Models.CurrentCompany>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.CurrentDebitor item) {
            lock(locker){
                database.DeleteAll<Shared.Models.CurrentDebitor>();
                return database.Insert(item);
            }
        }

        //USER
        public int SaveItem(LocalUser item) {
            lock(locker){
                // Id 0 marks a new user: Insert writes the auto-increment key back into item.Id,
                // so the new Id is returned; a nonzero Id updates the existing row.
                if (item.Id != 0){
                    database.Update(item);
                    return item.Id;
                } else {
                    database.Insert(item);
                    return item.Id;
                } 
            }
        }

        public int SaveItem(Shared.Models.Order.FilterModel item) {
            lock(locker){
                // Same single-row rule: the previous filter is replaced, not merged.
                database.DeleteAll<Shared.Models.Order.FilterModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.Calculator.LocalDbModels.CalculatorModel item) {
            lock(locker){
                database.DeleteAll<Shared.Models.Calculator.LocalDbModels.CalculatorModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.Calculator.LocalDbModels.CargoParametersModel item) {
            lock(locker){
                database.DeleteAll<Shared.Models.Calculator.LocalDbModels.CargoParametersModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.Calculator.LocalDbModels.ServicesModel item) {
            lock(locker){
                database.DeleteAll<Shared.Models.Calculator.LocalDbModels.ServicesModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.Common.MenuItem item) {
            lock(locker){
                database.DeleteAll<Shared.Models.Common.MenuItem>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.KladrModel item) {
            lock(locker){
                database.DeleteAll<Shared.Models.KladrModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.CompaniesModel item) {
            lock(locker){
                database.DeleteAll<Shared.Models.CompaniesModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.DebitorsModel item) {
            lock(locker){
                database.DeleteAll<Shared.Models.DebitorsModel>();
                return database.Insert(item);
            }
        }

        public int SaveItem(Shared.Models.TerminalModel item) {
            lock(locker){
                database.DeleteAll<Shared.Models.TerminalModel>();
                return database.Insert(item);
            }
        }

        /// <summary>
        /// Returns item.Id after an update but the Insert row count for a new row, so the meaning
        /// of the result depends on Id.
        /// </summary>
        public int SaveItem(Shared.Models.Notification.PushIdModel item) {
            lock(locker){
                if (item.Id != 0){
                    database.Update(item);
                    return item.Id;
                } else {
                    return database.Insert(item);
                }
            }
        }

        /// <summary>
        /// First PushIdModel row, or null when none is stored; AuthorizeHelper.UnregistrPushes
        /// reads PushId from it.
        /// </summary>
        public Shared.Models.Notification.PushIdModel GetItemPush() {
            lock(locker){
                return database.Table<Shared.Models.Notification.PushIdModel>().FirstOrDefault();
            }
        }

      public int SaveItem(HistoryItemOrder item) {
            lock(locker){
                // Deduplicates by Cargo_number: an older entry for the same cargo is removed and
                // the new one is stamped with the current time, so searching a cargo again moves
                // it to the top of GetOrderSearchHistory.
                var historyOrder = database.Table<HistoryItemOrder>().FirstOrDefault(x => x.Cargo_number == item.Cargo_number);
                if(historyOrder != null) database.Table<HistoryItemOrder>().Delete(x => x.Cargo_number == historyOrder.Cargo_number );
                item.DateTimeUpdate = DateTime.Now;
                return database.Insert(item);
            }
        }


        public IEnumerable<Shared.Models.LocalDateTime> GetEnters() {
            lock (locker){
                // ToList runs the query inside the lock, so the caller enumerates a list that is
                // already loaded after the lock is released.
                return database.Table<Shared.Models.LocalDateTime>().Select(i => i).ToList();
            }
        }
      
        //USER
        public IEnumerable<LocalUser> GetItems() {
            lock(locker){
                // After AuthorizeHelper.Login this holds at most one user.
                return database.Table<LocalUser>().ToList();
            }
        }

        public LocalUser GetItem(int id) {
            lock(locker){
                 // Lookup by primary key; null when no user has that Id.
                 return database.Table<LocalUser>().FirstOrDefault(x => x.Id == id);
            }
        }

        public LocalUser GetItem() {
            lock(locker){
                // First user row or null; AuthorizeHelper treats a non-null result as being logged
                // in.
                return database.Table<LocalUser>().FirstOrDefault();
            }
        }

        public Shared.Models.Order.FilterModel GetFilter() {
            lock(locker){
                // Any error, such as a missing table, is turned into null, so callers cannot tell
                // a failure from an empty table.
                try
                {
                    return database.Table<Shared.Models.Order.FilterModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.Calculator.LocalDbModels.CalculatorModel GetCalculator() {
            lock(locker){
                try
                {
                    return database.Table<Shared.Models.Calculator.LocalDbModels.CalculatorModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.Calculator.LocalDbModels.CargoParametersModel GetCargoParameters() {
            lock(locker){
                try
                {
                    return database.Table<Shared.Models.Calculator.LocalDbModels.CargoParametersModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.Calculator.LocalDbModels.ServicesModel GetSaveServices() {
            lock(locker){
                try
                {
                    return database.Table<Shared.Models.Calculator.LocalDbModels.ServicesModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.CurrentCompany GetCurrentCompany() {
            lock(locker){
                // No try/catch here, unlike GetFilter, so a query error reaches the caller.
                return database.Table<Shared.Models.CurrentCompany>().FirstOrDefault();
            }
        }

        public Shared.Models.CurrentDebitor GetCurrentDebitor() {
            lock(locker){
                return database.Table<Shared.Models.CurrentDebitor>().FirstOrDefault();
            }
        }

        public Shared.Models.Common.MenuItem GetMenu() {
            lock(locker){
                try
                {
                    return database.Table<Shared.Models.Common.MenuItem>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.KladrModel GetKladr() {
            lock(locker){
                try
                {
                    return database.Table<Shared.Models.KladrModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.CompaniesModel GetCompanies() {
            lock(locker){
                try
                {
                    var companies = database.Table<Shared.Models.CompaniesModel>().FirstOrDefault();
                    // Cache expiry: a row older than 120 minutes yields an empty CompaniesModel
                    // instead of null. Example: saved at 10:00 and read at 12:01, 10:00 plus 120
                    // minutes is 12:00, earlier than now, so the empty model is returned; read at
                    // 11:59, the stored row comes back. With no row, reading SaveTime on null
                    // throws and the catch returns null.
                    if (companies.SaveTime.AddMinutes(120) < DateTime.Now)
                        return new Shared.Models.CompaniesModel();
                    return companies;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.DebitorsModel GetDebitors() {
            lock(locker){
                try
                {
                    return database.Table<Shared.Models.DebitorsModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public Shared.Models.TerminalModel GetTerminals() {
            lock(locker){
                try
                {
                    return database.Table<Shared.Models.TerminalModel>().FirstOrDefault();
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        public void DeleteAllPushIdModel() {
            lock(locker){
                // The only method in this class that removes stored push ids.
                database.DeleteAll<Shared.Models.Notification.PushIdModel>();
            }
        }
      
        public List<HistoryItemOrder> GetOrderSearchHistory()
        {
            lock (locker) {
                // Reads the table once to test for rows and, when there are some, queries again
                // with the newest DateTimeUpdate first; an empty table gives a new empty list
                // rather than null.
                var historyOrders = database.Table<HistoryItemOrder>().Select(x => x).ToList();
                if (historyOrders.Any())
                {
                    return database.Table<HistoryItemOrder>().Select(x => x)
                        .OrderByDescending(x => x.DateTimeUpdate).ToList();
                }
                return new List<HistoryItemOrder>();
            }
        }

        public int DeleteItem(int id) {
            lock(locker){
                // Deletes a LocalUser by primary key and returns the number of rows removed, 0
                // when the Id is not found.
                return database.Delete<LocalUser>(id);
            }
        }

        public void DeleteFilter() {
            lock(locker){
                database.DeleteAll<Shared.Models.Order.FilterModel>();
            }
        }

        public void DeleteCurrentCompany() {
            lock(locker){
                database.DeleteAll<Shared.Models.CurrentCompany>();
            }
        }

        public void DeleteCurrentDebitor() {
            // AuthorizeHelper.ClearUserData calls this together with DeleteDebitors when a user
            // logs out.
            lock(locker){
                database.DeleteAll<Shared.Models.CurrentDebitor>();
            }
        }

        public void DeleteDebitors() {
            lock(locker){
                database.DeleteAll<Shared.Models.DebitorsModel>();
            }
        }

        public void DeleteCalculator() {
            lock(locker){
                // Clears the calculator, cargo parameter and services tables together, so no part
                // of a saved calculation is left behind.
                database.DeleteAll<Shared.Models.Calculator.LocalDbModels.CalculatorModel>();
                database.DeleteAll<Shared.Models.Calculator.LocalDbModels.CargoParametersModel>();
                database.DeleteAll<Shared.Models.Calculator.LocalDbModels.ServicesModel>();
            }
        }
    }

    /// <summary>
    /// Row for the signed-in account; AuthorizeHelper keeps at most one and exposes its Token
    /// through GetCurrentToken.
    /// </summary>
    public class LocalUser
    {
        /// <summary>
        /// Assigned by SQLite on insert; 0 means the user has not been saved yet, which SaveItem
        /// uses to choose Insert over Update.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public string Login { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public string IdFacebook { get; set; }
        public DateTime DateTime { get; set; }

      
    }

}
