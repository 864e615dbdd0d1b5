/*
 * Checks order lookup: local format checks, the status groups with dated children, not-found and
 * cancelled orders, and a two-entry history. A second Phone on the same Home then signs in to
 * check that the last number is kept and can be resubmitted. The last step checks that an offline
 * search shows a toast and the not-found text.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace RalmeFen.Tests
{
    public class TrackingTests
    {
        [Fact]
        public void FindOrderShowsStatusesKeepsHistoryAndLastNumber()
        {
            using var api = new Api();
            string home;
            using (var phone = new Phone(api))
            {
                home = phone.Home;
                // MSK12345 fails the local format check before any request is made.
                Assert.Contains("toast: Номер заказа введен неправильно", phone.Do("tap find_order", "type find_order_num MSK12345", "tap find_order_btn"));

                // The Enter key submits like the button. The title keeps the number exactly as
                // typed, in lower case.
                var issued = phone.Do("type find_order_num msk100100005", "key find_order_num enter", "screen");
                Assert.Contains("screen: OrderStatusesActivity \"№ msk100100005\"", issued);
                Assert.Matches("statusGroupIcon ImageView @drawable/status_issued\\s+statusGroupName TextView \"Выдан\"", issued);
                Assert.Contains("[0.4]", issued);
                Assert.Matches("statusChildIcon ImageView @drawable/status_new\\s+statusChildName TextView \"Оформлен\"\\s+statusChildDate TextView \"\\d\\d\\.\\d\\d\\.\\d{4} \\d\\d:\\d\\d\"", issued);

                // A well-formed but unknown number shows the not-found text.
                Assert.Contains("notFind TextView \"Груз с таким номером не найден\"", phone.Do("back", "type find_order_num ABC123456", "tap find_order_btn", "screen"));
                Assert.Contains("@drawable/status_canceled", phone.Do("back", "type find_order_num EKB100100006", "tap find_order_btn", "screen"));
                Assert.Contains("screen: OrderStatusesActivity \"№ MSK100100005\"", phone.Do("back", "item historyOrderListView 1", "screen"));

                // Opening MSK from history moves it to the top. The lower-case and upper-case
                // searches count as one entry and the not-found number is not stored, which leaves
                // exactly two entries.
                var history = phone.Do("back", "screen");
                Assert.Matches("\\[0\\][^\\[]+\"№ MSK100100005\"\\s+Date TextView \" Выдан \\d\\d\\.\\d\\d\\.\\d{4}\"\\s+\\[1\\][^\\[]+\"№ EKB100100006\"\\s+Date TextView \" Отменён", history);
                Assert.Equal(2, Regex.Matches(history, "Number TextView").Count);
            }

            using var again = new Phone(api, home);
            again.SignIn();
            // The search field is prefilled with the last number even on a new Phone instance.
            Assert.Contains("find_order_num EditText \"MSK100100005\"", again.Do("home", "menu nav_find_order", "screen"));
            Assert.Contains("screen: OrderStatusesActivity \"№ MSK100100005\"", again.Do("key find_order_num enter", "screen"));

            var offline = again.Do("back", "offline", "type find_order_num MSK100100003", "tap find_order_btn", "screen");
            Assert.Contains("toast: Нет подключения к интернету", offline);
            Assert.Contains("notFind TextView", offline);
        }
    }
}
