/*
 * Describes one service of an order and formats its price.
 */
using System.Globalization;
using DalleVia.Helpers;

namespace Shared.Models.Common
{
    public class OrderService
    {
        public string Name { get; set; }
        public string Payer_short_name { get; set; }
        public decimal? Price { get; set; }
        public string Currency_code { get; set; }

        public string GetPrice()
        {
            var nfi = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = " " };
            // "N" gives two decimals with space grouping, and ",00" is then dropped: 1234.00 gives
            // "1 234", while 1234.50 stays "1 234,50". A missing currency means RUB, and no price
            // gives "".
            return Price == null ? "" : Price.Value.ToString("N", nfi).Replace(",00", "") + " " + new CurrencyCodeFormat(Currency_code ?? "RUB");
        }
    }
}
