/*
 * Enum with two members, DalleVia and Other.
 */
namespace RalmeFen.Helpers
{
    public enum ColoringTheme
    {
        DalleVia,
        Other
    }
}
