/*
 * Holds one order from an order list: numbers, date and time strings, a nullable price with its
 * currency code, three parties, the payment, the origin and destination cities, and a status list.
 */
using System;
using System.Collections.Generic;
using Shared.Models.Common;

namespace RalmeFen.Models.Order
{
    public class OrderListAnswer
    {
        public string Sale_number { get; set; }
        public string Cargo_number { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public decimal? Price { get; set; }
        public string Currency_code { get; set; }
        public OrderListPartner Customer { get; set; }
        public OrderListPartner Sender { get; set; }
        public OrderListPartner Recipient { get; set; }
        public Payment Payment { get; set; }
        public City From { get; set; }
        public City To { get; set; }
        public List<Status> Status { get; set; }
        /// <summary>
        /// A delegate carried alongside the data rather than a value; it is assigned by other code.
        /// </summary>
        public EventHandler<int> Action { get; set; }
    }
}
