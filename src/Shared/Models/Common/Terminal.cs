/*
 * Terminal record: the address text and ids, plus the City and Region objects it belongs to.
 */
namespace Shared.Models.Common
{
    public class Terminal
    {
        public int Id { get; set; }
        public string Address { get; set; }
        public int GeographyId { get; set; }
        public City City { get; set; }
        public Region Region { get; set; }
    }
}
