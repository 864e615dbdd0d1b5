/*
 * Holds companies serialized as one JSON string, together with the time that string was saved.
 */
using System;

namespace Shared.Models
{
    public class CompaniesModel
    {
        public string CompaniesJson { get; set; }
        public DateTime SaveTime { get; set; }
    }
}
