/*
 * Holds an order-status result: a Status list, a message, an address and a faultstring.
 */
using System.Collections.Generic;

namespace RalmeFen.Models.FindOrder
{
    public class OrderStatusesAnswer
    {
        public List<Status> Status { get; set; }
        public string Message { get; set; }
        public string Address { get; set; }
        public string faultstring { get; set; }
    }
}
