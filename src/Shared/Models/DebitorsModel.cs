/*
 * Holds a list serialized as one JSON string, together with the time it was saved.
 */
using System;

namespace Shared.Models
{
    public class DebitorsModel
    {
        public string ListAsJsonString { get; set; }
        public DateTime SaveTime { get; set; }
    }
}
