/*
 * Copies a debitor's name, balance and id from a Debitor and formats them for display: a missing
 * name becomes an empty string, and the balance becomes a space-grouped, comma-decimal text ending
 * in a ruble sign.
 */
using System;
using System.Globalization;
using Shared.Models.Common;

namespace Shared.Models
{
    public class CurrentDebitor
    {
        public string Name { get; set; }

        public decimal Balance { get; set; }

        public Int32 DebitorId { get; set; }

        public CurrentDebitor() { }

        /// <summary>
        /// The debitor must not be null, since its three fields are read directly.
        /// </summary>
        public CurrentDebitor(Debitor debitor)
        {
            Name = debitor.Name;
            Balance = debitor.Balance;
            DebitorId = debitor.DebitorId;
        }

        public string GetName()
        {
            return Name ?? "";
        }

        public string GetStringBalance()
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ",";
            nfi.NumberGroupSeparator = " ";
            // A new NumberFormatInfo keeps two decimal digits and groups of three, so 1500 becomes
            // "1 500,00" and then "1 500" once ",00" is removed, while 1234.5 stays "1 234,50".
            string balanceText = Balance.ToString("N", nfi).Replace(",00", "").Replace(".00", "");
            balanceText += " ₽";
            return balanceText;
        }
    }
}
