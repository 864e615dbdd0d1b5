/*
 * Converts dates between two fixed text shapes, writing yyyy-MM-dd and reading dd.MM.yyyy, both
 * with the invariant culture.
 */
using System;
using System.Globalization;

namespace Shared.Helpers
{
    public static class DateHelper
    {
        public static string GetKitDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static DateTime GetDateTime(string date)
        {
            // The text is trimmed first; anything not exactly in dd.MM.yyyy, such as "1.02.2020",
            // throws FormatException, and null throws too.
            return DateTime.ParseExact(date.Trim(), "dd.MM.yyyy", CultureInfo.InvariantCulture);
        }
    }
}
