/*
 * Stores a push identifier as an SQLite row whose Id the database assigns on insert.
 */
using SQLite;

namespace Shared.Models.Notification
{
    public class PushIdModel
    {
        #region Fields / Properties / Indexers
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string PushId { get; set; }

        #endregion
    }
}
