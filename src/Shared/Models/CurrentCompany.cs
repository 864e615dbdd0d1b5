/*
 * Pairs a company code with its company name; the parameterless constructor lets it be created
 * empty and filled through the setters.
 */
namespace Shared.Models
{
    public class CurrentCompany
    {
        public string Code { get; set; }

        public string Company { get; set; }

        public CurrentCompany() { }

        public CurrentCompany(string code, string company)
        {
            Code = code;
            Company = company;
        }
    }
}
