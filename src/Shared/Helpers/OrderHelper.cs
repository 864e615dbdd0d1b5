/*
 * Merges an order's documents and photos for the current debitor into one list and returns it with
 * an error message, which is null when neither request reported an error.
 */
using System.Collections.Generic;
using System.Linq;
using DalleVia.WebService;
using Shared.Models.Common;
using Shared.Models.Order;

namespace Shared.Helpers
{
    public static class OrderHelper
    {
        public static (List<OrderFile> files, string errorMessage) GetFiles(string saleNumber)
        {
            var files = new List<OrderFile>();
            var debitor = DebitorsHelper.GetCurrentDebitor();
            // With no current debitor, an empty list and a fixed message come back and no request
            // is sent.
            if (debitor == null)
                return (files, "Ошибка! Возможно, нет доступа в интернет");

            var (documents, documentsError) = WSRequestServices.GetDocuments(saleNumber, debitor.DebitorId);
            var (photos, photosError) = WSRequestServices.GetPhotos(debitor.DebitorId, saleNumber);
            // A null list counts as empty, so one failed request still keeps the other's files.
            files.AddRange((documents ?? new List<DocumentForm>()).Select(d => new OrderFile(d)));
            files.AddRange((photos ?? new List<OrderPhoto>()).Select(p => new OrderFile(p)));

            // The documents error wins when both fail; an error without a description gets a fixed
            // fallback text.
            var error = documentsError ?? photosError;
            return (files, error == null ? null : error.ErrorDescription ?? "Не удалось загрузить документы по заказу");
        }
    }
}
