/*
 * Holds a partner's details: Debitor, full and short names, Inn and Kpp, a nullable status, phone,
 * and actual and legal addresses.
 */
namespace RalmeFen.Models
{
    public class Partner
    {
        public string Debitor { get; set; }
        public string Name { get; set; }
        public string Short_name { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public int? Status { get; set; }
        public string Phone { get; set; }
        public string Actual_address { get; set; }
        public string Legal_address { get; set; }
    }
}
