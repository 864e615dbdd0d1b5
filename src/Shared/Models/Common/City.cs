/*
 * Plain city record, linked to its region and country by code strings.
 */
namespace Shared.Models.Common
{
    public class City
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Region_code { get; set; }
        public string Country_code { get; set; }
    }
}
