/*
 * One schedule entry of an address in a city, keyed by group and day, with integer Freeday and
 * All_day values and from and to times kept as strings.
 */
namespace Shared.Models.Geography
{
    public class Schedule
    {
        public int Geography_city_id { get; set; }
        public int Geography_address_id { get; set; }
        public int Group_id { get; set; }
        public int Day { get; set; }
        public int Freeday { get; set; }
        public int All_day { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }
}
