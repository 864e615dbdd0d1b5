using SQLite;
using System;

namespace Shared.Models
{
    public class LocalDateTime
    {
        #region Fields / Properties / Indexers
        [PrimaryKey]
        [AutoIncrement]
        [SQLiteShared.PrimaryKey]
        [SQLiteShared.AutoIncrement]
        public int Id { get; set; }

        public DateTime DateTime { get; set; }
        #endregion
    }
}
