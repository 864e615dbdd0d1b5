/*
 * Supplies the debitor list and the current debitor, reading stored copies from the local database
 * first and asking the web service only when they are missing. With no stored current debitor, the
 * first listed one is chosen and saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalleVia.Models.Database;
using DalleVia.WebService;
using Newtonsoft.Json;
using Shared.Models;
using Shared.Models.Common;

namespace Shared.Helpers
{
    public static class DebitorsHelper
    {
        public static List<Debitor> GetDebitors()
        {
            var db = CommonDb.GetDb();
            var saved = db.GetDebitors()?.ListAsJsonString;
            // An empty saved string or an empty list counts as missing and leads to a request.
            var debitors = string.IsNullOrEmpty(saved) ? null : JsonConvert.DeserializeObject<List<Debitor>>(saved);
            if (debitors != null && debitors.Any())
                return debitors;

            debitors = WSRequestServices.GetDebitors();
            // Only a non-empty result is stored, so an empty or failed one is requested again on
            // the next call.
            if (debitors != null && debitors.Any())
                db.SaveItem(new DebitorsModel { ListAsJsonString = JsonConvert.SerializeObject(debitors), SaveTime = DateTime.Now });
            return debitors;
        }

        public static CurrentDebitor GetCurrentDebitor()
        {
            var current = CommonDb.GetDb().GetCurrentDebitor();
            if (current != null)
                return current;

            var first = GetDebitors()?.FirstOrDefault();
            if (first == null)
                return null;

            SetCurrentDebitor(first);
            return new CurrentDebitor(first);
        }

        public static void SetCurrentDebitor(Debitor debitor)
        {
            CommonDb.GetDb().SaveItem(new CurrentDebitor(debitor));
        }
    }
}
