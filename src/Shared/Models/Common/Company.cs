/*
 * Models a company code, a numeric priority and a list of balances, each holding only a name.
 */
using System.Collections.Generic;

namespace Shared.Models.Common
{
    public class Company
    {
        public string Code { get; set; }
        public int Priority { get; set; }
        public List<Balance> Balance { get; set; }
    }

    public class Balance
    {
        public string Name { get; set; }
    }
}
