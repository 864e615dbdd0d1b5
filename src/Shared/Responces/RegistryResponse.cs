/*
 * Registration result: a message plus client and debitor ids under snake_case keys, on top of
 * ValidateError members.
 */
using Newtonsoft.Json;
using Shared.Models;

namespace Shared.Responces
{
    public class RegistryResponse : ValidateError
    {
        public string Message { get; set; }
        [JsonProperty("client_id")]
        public int ClientId { get; set; }
        [JsonProperty("debitor_id")]
        public int DebitorId { get; set; }
    }
}
