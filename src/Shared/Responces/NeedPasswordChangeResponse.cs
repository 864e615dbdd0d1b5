/*
 * Serializes one flag under need_change, telling whether a password change is needed.
 */
using Newtonsoft.Json;

namespace Shared.Responces
{
    public class NeedPasswordChangeResponse
    {
        [JsonProperty("need_change")]
        public bool IsChange { get; set; }
    }
}
