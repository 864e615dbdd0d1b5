/*
 * Defines an SQLite row that keeps notices as one JSON string, the notice shape with its code, its
 * name and its SMS and email switches, and a response that carries a status string.
 */
using SQLite;

namespace Shared.Models.Notification
{
    public class NoticeModel
    {
        #region Fields / Properties / Indexers
        /// <summary>
        /// SQLite assigns this AutoIncrement key on insert.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string NoticeJson { get; set; }
        #endregion
    }

    public class Notice
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Sms { get; set; }
        public bool Email { get; set; }
    }

    public class NoticeResponce
    {
        public string Status { get; set; }
    }
}
