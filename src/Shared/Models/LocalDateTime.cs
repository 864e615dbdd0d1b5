/*
 * Stores one DateTime value as a row of an SQLite table.
 */
using SQLite;
using System;

namespace Shared.Models
{
    public class LocalDateTime
    {
        #region Fields / Properties / Indexers
        /// <summary>
        /// Because the primary key is AutoIncrement, SQLite assigns Id when the row is inserted.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public DateTime DateTime { get; set; }
        #endregion
    }
}
