/*
 * Maps a city record read from JSON; the JsonProperty attributes bind snake-case keys such as
 * "kladr_city_code", and the nested "sxgeoCity" object, to these properties.
 */
using Newtonsoft.Json;

namespace Shared.Models.Geography
{   
    public class CityGeography
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("kladr_city_code")]
        public string Kladr_city_code { get; set; }

        [JsonProperty("sxgeo_city_id")]
        public int Sxgeo_city_id { get; set; }

        [JsonProperty("site")]
        public string Site { get; set; }

        [JsonProperty("sxgeoCity")]
        public SxgeoCity SxgeoCity { get; set; }
    }
}
