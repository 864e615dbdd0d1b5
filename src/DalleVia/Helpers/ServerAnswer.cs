/*
 * Declares three named server answer states, numbered 0 to 2 in declaration order.
 */
namespace DalleVia.Helpers
{
    public enum ServerAnswer
    {
        OK,
        Success,
        TokenExpired
    }
}
