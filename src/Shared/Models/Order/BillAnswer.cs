/*
 * Pairs a boolean status with a text message.
 */
using System;

namespace Shared.Models.Order
{
    public class BillAnswer
    {
        public Boolean Status { get; set; }
        public String Text { get; set; }
    }
}
