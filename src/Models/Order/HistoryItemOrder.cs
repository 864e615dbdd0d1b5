/*
 * Table row for one order-search history entry. Id is assigned by SQLite, and DateTimeUpdate sets
 * the order in which the history is listed.
 */
using System;
using SQLite;

namespace RalmeFen.Models.Order
{
    public class HistoryItemOrder
    {
        [PrimaryKey][AutoIncrement]
        public int Id { get; set; }
        public string Cargo_number { get; set; }
        public string CityFrom { get; set; }
        public string CityTo { get; set; }
        public string StatusString { get; set; }
        public DateTime DateTimeUpdate { get; set; }
        public string StatusCode { get; set; }
        public string Date { get; set; }
    }
}
