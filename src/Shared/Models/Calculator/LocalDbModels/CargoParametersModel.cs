/*
 * Persists cargo size, weight, amount, quantity and value as raw text in one SQLite row with an
 * auto-incremented key.
 */
using SQLite;

namespace Shared.Models.Calculator.LocalDbModels
{
    public class CargoParametersModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Length { get; set; }
        public string Width { get; set; }
        public string Heigth { get; set; }
        public string Amount { get; set; }
        public string Weigth { get; set; }
        public string Quantity { get; set; }
        public string Value { get; set; }
    }
}
