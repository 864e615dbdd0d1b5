/*
 * Error body read with Json.NET; it maps both the ErrorCode/ErrorDescription pair and the
 * snake_case error/error_description pair, so whichever names the response carries get filled.
 */
using Newtonsoft.Json;
using Shared.Models;

namespace DalleVia.Models.Database
{
    public class Error : ValidateError
    {
        [JsonProperty(PropertyName = "ErrorCode")]
        public string ErrorCode { get; set; }
        [JsonProperty(PropertyName = "ErrorDescription")]
        public string ErrorDescription { get; set; }
        //FromAsp
        [JsonProperty(PropertyName = "error")]
        public string ErrorCodeFromAsp { get; set; }
        [JsonProperty(PropertyName = "error_description")]
        public string ErrorDescriptionFromAsp { get; set; }
       


    }




}
