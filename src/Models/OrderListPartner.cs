/*
 * Holds a party's Debitor value and short name for order lists.
 */
namespace RalmeFen.Models
{
    public class OrderListPartner
    {
        public string Debitor { get; set; }
        public string Short_name { get; set; }
    }
}
