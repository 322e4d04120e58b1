/*
 * Carries the fields of a token authentication reply; the JsonProperty attributes map the dotted
 * JSON keys onto issued and expires.
 */
using Newtonsoft.Json;

namespace LorreLio.Models
{
    public class AuthResponse
    {
        public string access_token { get; set; }

        public string token_type { get; set; }

        public int expires_in { get; set; }

        public string userName { get; set; }

        [JsonProperty(PropertyName = ".issued")]
        public string issued { get; set; }
        [JsonProperty(PropertyName = ".expires")]
        public string expires { get; set; }
    }
}
