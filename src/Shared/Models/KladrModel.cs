/*
 * Holds city data as two JSON strings, a basic one and an extended one.
 */
namespace Shared.Models
{
    public class KladrModel
    {
        public string CitiesJson { get; set; }

        public string ExtendedCitiesJson { get; set; }
    }
}
