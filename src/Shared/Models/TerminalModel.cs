/*
 * Holds terminal data as one JSON string.
 */
namespace Shared.Models
{
    public class TerminalModel
    {
        public string TerminalJson { get; set; }
    }
}
