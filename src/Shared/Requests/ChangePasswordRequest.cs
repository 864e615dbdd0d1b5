/*
 * Password change body; the confirmation is read from the snake_case key password_confirm.
 */
using Newtonsoft.Json;

namespace Shared.Requests
{
    public class ChangePasswordRequest
    {
        public string Password { get; set; }
        [JsonProperty("password_confirm")]
        public string PasswordConfirm { get; set; }
    }
}
