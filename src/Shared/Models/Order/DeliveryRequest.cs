/*
 * Delivery options that travel as JSON; the JsonProperty names map each flag to keys such as
 * "delivery" and "change_reciept_date".
 */
using Newtonsoft.Json;

namespace Shared.Models.Order
{
    public class DeliveryRequest
    {
        [JsonProperty("delivery")]
        public bool IsThereDelivering { get; set; }
        [JsonProperty("change_reciept_date")]
        public bool IsThereChangingReceiptDate { get; set; }
        [JsonProperty("change_delivery_date")]
        public bool IsThereChangingDeliveryDate { get; set; }
    }
}
