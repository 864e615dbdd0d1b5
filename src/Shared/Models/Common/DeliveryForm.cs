/*
 * Holds a delivery request of one of three kinds, checks it and sends it. Create builds a form and
 * fills it through the callback. IsValid returns the first failing rule with its message, or true
 * and null. Send posts the form through WSRequestServices.DeliveryRequest; a failed request
 * becomes a response with Status false and the error description as Message.
 */
using System;
using DalleVia.WebService;

namespace Shared.Models.Common
{
    public enum DeliveryFormType
    {
        GetDelivery = 1,
        ChangeReceiptDate = 2,
        ChangeDeliveryDate = 3
    }

    public class DeliveryFormResponse
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }

    public class DeliveryForm
    {
        public DeliveryFormType Type { get; set; }
        public string Cargo_Number { get; set; }
        public DateTime? Date { get; set; }
        public int? Time_From { get; set; }
        public int? Time_To { get; set; }
        public string Message { get; set; }

        public static DeliveryForm Create(Action<DeliveryForm> fill)
        {
            var form = new DeliveryForm();
            fill?.Invoke(form);
            return form;
        }

        public (bool, string) IsValid()
        {
            if (string.IsNullOrWhiteSpace(Cargo_Number))
                return (false, "Не указан номер груза.");
            if (!Date.HasValue)
                return (false, "Выберите дату.");
            // Only the date part is compared, so today passes at any time of day.
            if (Date.Value.Date < DateTime.Today)
                return (false, "Дата не может быть в прошлом.");
            if (!Time_From.HasValue)
                return (false, "Выберите время С.");
            if (!Time_To.HasValue)
                return (false, "Выберите время По.");
            // Equal times fail as well, for example From 10 and To 10.
            if (Time_From.Value >= Time_To.Value)
                return (false, "Время С должно быть раньше времени По.");
            return (true, null);
        }

        public DeliveryFormResponse Send()
        {
            var (result, error) = WSRequestServices.DeliveryRequest(this);
            return result ?? new DeliveryFormResponse { Message = error?.ErrorDescription };
        }
    }
}
