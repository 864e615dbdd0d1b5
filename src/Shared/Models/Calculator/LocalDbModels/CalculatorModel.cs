/*
 * Persists one SQLite row of calculator input: the route, the cash-on-delivery and in-city
 * delivery and pickup flags, and the sum as text.
 */
using SQLite;

namespace Shared.Models.Calculator.LocalDbModels
{
    public class CalculatorModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string From { get; set; }
        public string To { get; set; }
        public bool IsCod { get; set; }
        public bool IsDeliveryInCity { get; set; }
        public bool IsTakeAwayInCity { get; set; }
        public string Summ { get; set; }
    }
}
