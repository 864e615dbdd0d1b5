/*
 * A status flag and a message on top of ValidateError members, serialized under their own names.
 */
using Shared.Models;

namespace Shared.Responces
{
    public class StatusMessageResponse : ValidateError
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }
}
