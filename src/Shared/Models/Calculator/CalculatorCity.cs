/*
 * Pairs each city with a title from CityWithRegion.GetFullName, looking the region up by region
 * and country code; the region may be missing. The input order is kept and nothing is filtered.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Models.Common;

namespace Shared.Models.Calculator
{
    public class CalculatorCity
    {
        public string Title { get; set; }
        public City City { get; set; }

        public static List<CalculatorCity> Define(List<City> cities, List<Region> regions)
        {
            return cities.Select(c => new CalculatorCity
            {
                City = c,
                Title = new CityWithRegion(c, regions.FirstOrDefault(r => r.Code == c.Region_code && r.Country_code == c.Country_code)).GetFullName()
            }).ToList();
        }
    }
}
