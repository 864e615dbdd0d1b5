/*
 * Registration request holding contact, location, password and identifier fields. Underscored JSON
 * keys are bound through JsonProperty, while unattributed properties use their own names, which
 * Newtonsoft matches case-insensitively when reading.
 */
using Newtonsoft.Json;
using System;

namespace Shared.Requests
{
    public class RegistryRequest
    {

        public string Phone { get; set; }
        [JsonProperty("phone_country_code")]
        public string PhoneCountryCode { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        [JsonProperty("city_code")]
        public string CityCode { get; set; }
        public string Country { get; set; }
        public string Password { get; set; }
        [JsonProperty("password_confirm")]
        public string PasswordConfirm { get; set; }
        public int Type { get; set; }
        public string Iin { get; set; }
        /// <summary>
        /// Renaming one of these properties keeps its JSON key, since the attribute fixes it.
        /// </summary>
        [JsonProperty("inn_2")]
        public string Inn2 { get; set; }
        [JsonProperty("inn_3")]
        public string Inn3 { get; set; }
        [JsonProperty("bin_3")]
        public string Bin3 { get; set; }
        public string Kpp { get; set; }
        [JsonProperty("unp_2")]
        public string Unp2 { get; set; }
    }
}
