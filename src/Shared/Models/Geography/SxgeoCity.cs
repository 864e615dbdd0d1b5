/*
 * Carries a city id with its latitude and longitude.
 */
namespace Shared.Models.Geography
{
    public class SxgeoCity
    {
        public int Id { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
