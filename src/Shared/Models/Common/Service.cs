/*
 * Service entry with a code, a name and a Checked flag.
 */
namespace Shared.Models.Common
{
    public class Service
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Checked { get; set; }
    }
}
