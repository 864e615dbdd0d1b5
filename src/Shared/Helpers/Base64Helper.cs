/*
 * Guesses a file extension from the leading characters of base64 text, testing fixed prefixes in
 * order and falling back to "bin".
 */
namespace Shared.Helpers
{
    public static class Base64Helper
    {
        public static string GetFileExtension(string base64)
        {
            // Null becomes empty and leading whitespace is dropped, so null input yields "bin".
            var data = base64?.TrimStart() ?? "";
            if (data.StartsWith("JVBER")) return "pdf";
            if (data.StartsWith("/9j/")) return "jpg";
            if (data.StartsWith("iVBOR")) return "png";
            if (data.StartsWith("R0lGOD")) return "gif";
            if (data.StartsWith("e1xydGY")) return "rtf";
            if (data.StartsWith("0M8R4")) return "doc";
            if (data.StartsWith("UEsDB")) return "zip";
            return "bin";
        }
    }
}
