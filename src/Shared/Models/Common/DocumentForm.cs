/*
 * Three plain data classes: a document type with code, name and number, and two wrappers that each
 * hold one Data string.
 */
namespace Shared.Models.Common
{
    public class DocumentForm
    {
        public string Type_code { get; set; }
        public string Type_name { get; set; }
        public string Number { get; set; }
    }

    public class OrderDocument
    {
        public string Data { get; set; }
    }

    public class OrderPhoto
    {
        public string Data { get; set; }
    }
}
