/*
 * Body for confirming a registration, naming the client and debitor by snake_case JSON keys
 * alongside the confirm code.
 */
using Newtonsoft.Json;

namespace Shared.Requests
{
    public class ConfirmRegistryRequest
    {
        [JsonProperty("client_id")]
        public int ClientId { get; set; }
     
        [JsonProperty("debitor_id")]
        public int DebitorId { get; set; }
        [JsonProperty("confirm_code")]
        public string ConfirmCode { get; set; }
    }
}
