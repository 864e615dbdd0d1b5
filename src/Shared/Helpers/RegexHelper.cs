/*
 * Accepts three Latin or Cyrillic letters followed by 6 to 12 digits: "abc123456" passes,
 * "ab123456" fails.
 */
using System.Text.RegularExpressions;

namespace Shared.Helpers
{
    public static class RegexHelper
    {
        public static bool TestCargoNumber(string number)
        {
            return !string.IsNullOrEmpty(number) && Regex.IsMatch(number, @"^[A-Za-zА-Яа-яЁё]{3}\d{6,12}$");
        }
    }
}
