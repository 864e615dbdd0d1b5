/*
 * Plain region record; CityWithRegion uses only its Name.
 */
namespace Shared.Models.Common
{
    public class Region
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Country_code { get; set; }
    }
}
