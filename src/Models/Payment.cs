/*
 * Holds a payment entry as a Code string and a Name string.
 */
namespace RalmeFen.Models
{
    public class Payment
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
