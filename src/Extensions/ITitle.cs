/*
 * Declares a single read-only Title string for implementing types.
 */
namespace RalmeFen.Extensions
{
    public interface ITitle
    {
        string Title { get; }
    }
}
