/*
 * Persists chosen options as one JSON string, plus an insurance company's name and code, in one
 * SQLite row.
 */
using SQLite;

namespace Shared.Models.Calculator.LocalDbModels
{
    public class ServicesModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string OptionsJson { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string InsuranceCompanyCode { get; set; }
    }
}
