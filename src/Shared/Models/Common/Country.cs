/*
 * Plain country record with a code, a name and a phone dial code.
 */
namespace Shared.Models.Common
{
    public class Country
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Phone_dial_code { get; set; }
    }
}
