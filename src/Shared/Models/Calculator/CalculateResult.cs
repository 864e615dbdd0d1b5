/*
 * Shapes a cost calculation reply: one CalculateResultType per delivery option, each with a cost,
 * a currency code, a time and a per-service price breakdown.
 */
using System.Collections.Generic;

namespace Shared.Models.Calculator
{
    public class CalculateResult
    {
        public CalculateResultType Economy { get; set; }
        public CalculateResultType Express { get; set; }
        public CalculateResultType Standart { get; set; }
        public CalculateResultType Standard_courier { get; set; }
        public CalculateResultType Express_courier { get; set; }
    }

    public class CalculateResultType
    {
        public decimal Cost { get; set; }
        public string Currency_code { get; set; }
        public int Time { get; set; }
        /// <summary>
        /// Detail starts as an empty list, while the option properties above start null.
        /// </summary>
        public List<CalculateService> Detail { get; set; } = new List<CalculateService>();
    }

    public class CalculateService
    {
        public string Name { get; set; }
        /// <summary>
        /// A service may be listed with no price.
        /// </summary>
        public decimal? Price { get; set; }
    }
}
