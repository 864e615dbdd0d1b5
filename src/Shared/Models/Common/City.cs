using Newtonsoft.Json;

namespace Shared.Models.Common
{
    public class City
    {
        public string Code { get; set; }
        public string Name { get; set; }
        [JsonProperty("region_code")]
        public string Region_сode { get; set; }
        public string Country_code { get; set; }
    }
}
