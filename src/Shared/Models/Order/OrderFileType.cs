/*
 * Tells an order file apart as Document (0) or Photo (1).
 */
namespace Shared.Models.Order
{
    public enum OrderFileType
    {
        Document,
        Photo
    }
}
