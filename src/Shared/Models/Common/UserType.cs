/*
 * Three user kinds numbered 1 to 3; the default value 0 names none of them.
 */
namespace Shared.Models.Common
{
    public enum UserType
    {
        Phys = 1,
        Legal = 2,
        Ip = 3
    }
}
