/*
 * Stores order list filter settings as an SQLite row: an optional date range, plus one switch for
 * each order status and for each payment state.
 */
using SQLite;
using System;

namespace Shared.Models.Order
{
    public class FilterModel
    {
        #region Fields / Properties / Indexers
        /// <summary>
        /// The AutoIncrement primary key lets SQLite assign Id when the row is inserted.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Both dates are nullable, so either end of the range can be left unset.
        /// </summary>
        public DateTime? DateBegin { get; set; }
        public DateTime? DateEnd { get; set; }
        public bool IsStatusReady { get; set; }
        public bool IsStatusCanceled { get; set; }
        public bool IsStatusAccepted { get; set; }
        public bool IsStatusSend { get; set; }
        public bool IsStatusArrived { get; set; }
        public bool IsStatusIssued { get; set; }
        public bool IsPaymentPaid { get; set; }
        public bool IsPaymentNotPaid { get; set; }
        #endregion
    }
}
