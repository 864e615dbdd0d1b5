/*
 * Checks the terminals list and a terminal card without signing in. It covers search filtering,
 * the not-found message, the phone, email and map intents, and an offline card that shows a load
 * error. At the end it signs in and reaches the same screen from the drawer's nav_nearest.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace RalmeFen.Tests
{
    public class TerminalsTests
    {
        [Fact]
        public void TerminalsNarrowBySearchAndCardCallsMailsAndMaps()
        {
            using var api = new Api();
            using var phone = new Phone(api);

            var all = phone.Do("tap terminals", "screen");
            Assert.Contains("screen: TerminalsActivity \"Терминалы\"", all);
            // Without a search, all ten terminals are listed.
            Assert.Equal(10, Regex.Matches(all, "searchTerminalItemName").Count);
            Assert.Contains("searchTerminalItemName TextView \"Казань (Республика Татарстан)\"", all);

            // Search ignores letter case and matches the region in parentheses, leaving one
            // terminal.
            Assert.Single(Regex.Matches(phone.Do("type terminals_search татарстан", "screen"), "searchTerminalItemName"));
            Assert.Contains("terminals_not_find TextView", phone.Do("type terminals_search Владивосток", "screen"));

            var card = phone.Do("type terminals_search москва", "item terminals_list 1", "screen");
            Assert.Contains("screen: TerminalsCardActivity \"Москва (г. Москва)\"", card);
            Assert.Contains("terminals_card_address TextView \"г. Москва, ул. Складочная, д. 1, стр. 6\"", card);
            Assert.Contains("terminals_card_schedule TextView \"Пн–Пт: 09:00–20:00\\nСб: 10:00–16:00\\nВс: выходной\"", card);

            // The phones list is picked by index, a confirmation dialog follows, and its neutral
            // button sends the DIAL intent.
            Assert.Contains("[1] \"+74951234568\"", phone.Do("tap terminals_card_phones", "screen"));
            Assert.Contains("message \"Позвонить по номеру +74951234568?\"", phone.Do("pick 1", "screen"));
            Assert.Contains("intent: android.intent.action.DIAL tel:+74951234568", phone.Do("button neutral"));
            Assert.Contains("intent: android.intent.action.SEND text/plain {android.intent.extra.EMAIL=msk@example-cargo.ru}", phone.Do("tap terminals_card_emails"));
            // The geo URI carries the terminal's coordinates, a percent-encoded label in
            // parentheses and zoom level 14.
            Assert.Contains("intent: android.intent.action.VIEW geo:0,0?q=55.8046,37.5885(%D0%B3.%20%D0%9C%D0%BE%D1%81%D0%BA%D0%B2%D0%B0%2C%20%D1%83%D0%BB.%20%D0%A1%D0%BA%D0%BB%D0%B0%D0%B4%D0%BE%D1%87%D0%BD%D0%B0%D1%8F%2C%20%D0%B4.%201%2C%20%D1%81%D1%82%D1%80.%206)&z=14", phone.Do("tap terminals_card_map"));

            // An offline card still opens, with a toast and an error text in place of the address.
            var offline = phone.Do("back", "offline", "item terminals_list 0", "screen");
            Assert.Contains("toast: Нет подключения к интернету", offline);
            Assert.Contains("terminals_card_address TextView \"Не удалось загрузить данные терминала\"", offline);

            phone.Do("back", "online", "back", "type etEnterData 9161234567", "type password Cargo2024", "tap signIn");
            Assert.Contains("activity: TerminalsActivity", phone.Do("home", "menu nav_nearest"));
            Assert.Contains("terminals_card_phones TextView \"+78432556677\"", phone.Do("type terminals_search Казань", "item terminals_list 0", "screen"));
        }
    }
}
