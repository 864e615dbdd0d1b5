/*
 * Carries the inputs of one delivery cost calculation: route, cargo size, places, weight and
 * volume, declared price, pickup, delivery, insurance and cash-on-delivery settings, extra service
 * codes and a document flag.
 */
using System.Collections.Generic;

namespace Shared.Models.Calculator
{
    public class CalculateRequestData
    {
        public string From { get; set; }
        public string To { get; set; }
        public decimal Height { get; set; }
        public decimal Width { get; set; }
        public decimal Length { get; set; }
        public int CountPlace { get; set; }
        /// <summary>
        /// Weight, DeclaredPrice and CodValue are whole numbers, unlike the decimal sizes and
        /// volume.
        /// </summary>
        public int Weight { get; set; }
        public decimal Volume { get; set; }
        public int DeclaredPrice { get; set; }
        public bool PickUp { get; set; }
        public bool Delivery { get; set; }
        public bool Insurance { get; set; }
        public string InsuranceAgentCode { get; set; }
        public string CargoTypeCode { get; set; }
        public bool Cod { get; set; }
        public int CodValue { get; set; }
        public List<string> Services { get; set; }
        public bool HaveDoc { get; set; }
    }
}
