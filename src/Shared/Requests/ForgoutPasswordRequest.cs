/*
 * Body carrying email, phone and code, each bound to an explicit lowercase JSON key.
 */
using Newtonsoft.Json;

namespace Shared.Requests
{
    public class ForgoutPasswordRequest
    {
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
