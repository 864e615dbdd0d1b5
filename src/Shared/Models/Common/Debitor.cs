/*
 * Holds a debitor's id, name and balance; both formatters delegate to a CurrentDebitor built from
 * this object.
 */
using System;
using Newtonsoft.Json;

namespace Shared.Models.Common
{
    public class Debitor
    {
        /// <summary>
        /// The id is read and written as debitor_id in JSON, including in the list stored as JSON.
        /// </summary>
        [JsonProperty("debitor_id")]
        public Int32 DebitorId { get; set; }

        public string Name { get; set; }

        public decimal Balance { get; set; }

        public string GetName()
        {
            return new CurrentDebitor(this).GetName();
        }

        public string GetStringBalance()
        {
            return new CurrentDebitor(this).GetStringBalance();
        }
    }
}
