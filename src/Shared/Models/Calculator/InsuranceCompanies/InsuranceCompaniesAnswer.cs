/*
 * Shapes a reply of insurance agents and cargo types; each agent has rates keyed by cargo type
 * code, with a separate rate list and minimum price for cargo that has documents.
 */
using System.Collections.Generic;

namespace Shared.Models.Calculator.InsuranceCompanies
{
    public class InsuranceCompaniesAnswer
    {
        /// <summary>
        /// Agent starts as an empty list, but Cargo_type starts null.
        /// </summary>
        public List<Agent> Agent { get; set; } = new List<Agent>();
        public List<CargoType> Cargo_type { get; set; }
    }

    public class Agent
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public List<Rate> Rate { get; set; }
        public List<Rate> Rate_have_doc { get; set; }
        public decimal? Minimal_price { get; set; }
        public decimal? Minimal_price_have_doc { get; set; }
        public string Currency_code { get; set; }
    }

    public class Rate
    {
        public string Cargo_type_code { get; set; }
        /// <summary>
        /// Value is text, so any arithmetic on it needs parsing first.
        /// </summary>
        public string Value { get; set; }
    }

    public class CargoType
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
