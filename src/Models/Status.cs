/*
 * One status entry: date and time as strings, plus a name and a code.
 */
namespace RalmeFen.Models
{
    public class Status
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
