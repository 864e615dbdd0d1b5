/*
 * Combines a City and an optional Region into one record with a display name.
 */
namespace Shared.Models.Common
{
    public class CityWithRegion
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Country_code { get; set; }
        public string Region_name { get; set; }

        public CityWithRegion() { }

        public CityWithRegion(City city, Region region)
        {
            Code = city.Code;
            Name = city.Name;
            Country_code = city.Country_code;
            Region_name = region?.Name;
        }

        public string GetFullName()
        {
            // For example, "Omsk" with "Omsk Oblast" gives "Omsk (Omsk Oblast)", no region gives
            // "Omsk", and no name with no region gives "".
            return string.IsNullOrEmpty(Region_name) ? Name ?? "" : $"{Name} ({Region_name})";
        }
    }
}
