/*
 * One contact entry of an address, linked by city and address ids, with its value, a comment and a
 * type label.
 */
using Newtonsoft.Json;

namespace Shared.Models.Geography
{
    public class AddressContact
    {
        public int Geography_city_id { get; set; }
        public int Geography_address_id { get; set; }
        public string Value { get; set; }
        public string Comment { get; set; }
        public string Type { get; set; }
    }
}
