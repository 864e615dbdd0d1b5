/*
 * Body that names a client and debitor by snake_case keys for a repeated confirmation.
 */
using Newtonsoft.Json;

namespace Shared.Requests
{
    public class ConfirmRepeatRequest
    {
        [JsonProperty("client_id")]
        public int ClientId { get; set; }
        [JsonProperty("debitor_id")]
        public int DebitorId { get; set; }
    }
}
