/*
 * Describes one address: its text, optional coordinates, schedule, site, the id of its city and
 * lists of phone and email contacts.
 */
using System.Collections.Generic;

namespace Shared.Models.Geography
{
    public class Address
    {
        public int Id { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Lat and Lon are nullable, so an address may have no coordinates.
        /// </summary>
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        public string Schedule { get; set; }
        public string Site { get; set; }
        public int Geography_city_id { get; set; }

        public List<AddressContact> Phone { get; set; }
        public List<AddressContact> Email { get; set; }
    }
}
