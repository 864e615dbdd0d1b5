/*
 * Shapes a server reply about one order: route, cargo, totals, payment, statuses, services, three
 * parties and a delivery request. AboutCargo also renders its figures as one summary line.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using RalmeFen.Models;

namespace Shared.Models.Common
{
    public class OrderAnswer
    {
        public City From { get; set; }
        public City To { get; set; }
        public AboutCargo About_cargo { get; set; }
        public OrderTotal Total { get; set; }
        public Payment Payment { get; set; }
        public List<Status> Status { get; set; }
        public List<OrderService> Service { get; set; }
        public Partner Customer { get; set; }
        public Partner Sender { get; set; }
        public Partner Recipient { get; set; }
        /// <summary>
        /// This property is mapped explicitly from delivery_request, while the others rely on
        /// Json.NET name matching.
        /// </summary>
        [JsonProperty("delivery_request")]
        public Order.DeliveryRequest DeliveryRequest { get; set; }
    }

    public class OrderTotal
    {
        public decimal? Price { get; set; }
        public string Cargo_number { get; set; }
    }

    public class AboutCargo
    {
        public int? Count_place { get; set; }
        public decimal? Volume { get; set; }
        public decimal? Weight { get; set; }

        public override string ToString()
        {
            // The comma separator is set explicitly, so the output does not depend on the current
            // culture.
            var nfi = new NumberFormatInfo { NumberDecimalSeparator = "," };
            // Missing values print as 0, and "0.###" keeps up to three decimals: Volume 1.2500
            // gives "1,25", and a null Weight gives "0".
            return $"Мест: {Count_place ?? 0} | {(Volume ?? 0).ToString("0.###", nfi)} м3 | {(Weight ?? 0).ToString("0.###", nfi)} кг";
        }
    }
}
