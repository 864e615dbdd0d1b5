/*
 * Checks the signed-in client's order screens: the current-orders list and its paging, the filter,
 * one order's details and its files. AssertInTurn ties each list row to its order number, so a
 * skipped, repeated or reordered row fails. The row indexes given to item and scroll follow the
 * same numbering.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace RalmeFen.Tests
{
    public class OrdersTests
    {
        /// <summary>
        /// Every order number in the screen dump, in the order shown.
        /// </summary>
        static string[] Numbers(string screen) => Regex.Matches(screen, "Number TextView \"(\\w+)\"").Select(m => m.Groups[1].Value).ToArray();

        // Row N of payer 1001 shows its order N + 1 (numbers end in the order's index).
        static void AssertInTurn(string screen, int first, int count)
        {
            // Captures the row index and the five digits that end the number, so row 32 must carry
            // MSK100100033. The rows must run consecutively from first, exactly count of them.
            var rows = Regex.Matches(screen, "\\[(\\d+)\\]\\s+CardView CardView\\s+Number TextView \"\\w{3}1001(\\d{5})\"");
            Assert.Equal(Enumerable.Range(first, count), rows.Select(m => int.Parse(m.Groups[1].Value)));
            Assert.All(rows, m => Assert.Equal(int.Parse(m.Groups[1].Value) + 1, int.Parse(m.Groups[2].Value)));
        }

        [Fact]
        public void CurrentOrdersLoadTwentyFiveAtATimeInTurnAndStartAgain()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("activity: CurrentOrdersActivity", phone.SignIn());
            var first = phone.Do("screen");
            AssertInTurn(first, 0, 10);
            Assert.Matches("Number TextView \"MSK100100001\"\\s+Status TextView \"Оформлен\"\\s+CityA TextView \"Москва\"\\s+TextView \"→\"\\s+CityB TextView \"Санкт-Петербург\"\\s+"
                + "CompanyA TextView \"Ромашка\"\\s+TextView \"→\"\\s+CompanyB TextView \"Северный ветер\"\\s+Price TextView \"2 175 ₽\"\\s+Payment TextView \"Оплачено\"", first);

            // Scrolling to 20 and then to 45 shows rows past each 25-row page. At 60 only four
            // rows remain, so the list ends with 64 orders.
            AssertInTurn(phone.Do("scroll current_recyclerView 20", "screen"), 20, 10);
            AssertInTurn(phone.Do("scroll current_recyclerView 45", "screen"), 45, 10);
            AssertInTurn(phone.Do("scroll current_recyclerView 60", "screen"), 60, 4);
            Assert.Contains("error: no row 64 (there are 64)", phone.Do("scroll current_recyclerView 64"));

            // After pull-to-refresh the list holds 25 rows again, so row 30 is missing until
            // scrolling to 20 loads the next page.
            Assert.Contains("error: no row 30 (there are 25)", phone.Do("scroll current_recyclerView 0", "refresh SwipeRefresher", "scroll current_recyclerView 30"));
            AssertInTurn(phone.Do("scroll current_recyclerView 20", "scroll current_recyclerView 30", "screen"), 30, 10);
            Assert.Contains("screen: CurrentOrdersItemActivity \"MSK100100033\"", phone.Do("item current_recyclerView 32", "screen"));

            // Offline, scrolling gives the no-connection toast. Once back online, the list pages
            // again from the top down to row 45.
            Assert.Contains("toast: Нет подключения к интернету", phone.Do("back", "offline", "scroll current_recyclerView 40"));
            AssertInTurn(phone.Do("online", "scroll current_recyclerView 0", "screen"), 0, 10);
            AssertInTurn(phone.Do("scroll current_recyclerView 20", "scroll current_recyclerView 45", "screen"), 45, 10);
        }

        [Fact]
        public void FilterShowsOnlyMatchingOrdersIsKeptAndClearedByBasket()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("activity: CurrentOrdersActivity", phone.SignIn());
            var today = DateTime.Today;
            Assert.Equal(new[] { "MSK100100001", "NNV100100002", "MSK100100003" }, Numbers(phone.Do("menu menu_plus", "tap week", "tap apply", "screen")));

            var kept = phone.Do("menu menu_plus", "screen");
            // The reopened filter keeps the week, from seven days back through today, and offers
            // the delete action. Delete empties the dates and hides the action.
            Assert.Contains($"date_begin EditText \"{today.AddDays(-7):dd.MM.yyyy}\"", kept);
            Assert.Contains($"date_end EditText \"{today:dd.MM.yyyy}\"", kept);
            Assert.Contains("menu action_delete", kept);
            var cleared = phone.Do("menu action_delete", "screen");
            Assert.Contains("date_begin EditText hint", cleared);
            Assert.DoesNotContain("menu action_delete", cleared);

            // Dates from 39 to 20 days ago, with not paid and send chosen, leave two orders, one
            // of them partly paid. Partial payment therefore counts as not paid here.
            var picked = phone.Do("tap date_str1", $"date {today.AddDays(-39):yyyy-MM-dd}", "tap date_end", $"date {today.AddDays(-20):yyyy-MM-dd}",
                "tap not_paid", "tap send", "tap apply", "screen");
            Assert.Equal(new[] { "MSK100100009", "MSK100100015" }, Numbers(picked));
            Assert.Contains("Payment TextView \"Частично оплачено\"", picked);

            // The filter is cleared first. Canceled and paid then give four orders, each showing
            // both states.
            var canceledPaid = phone.Do("menu menu_plus", "menu action_delete", "tap canceled", "tap paid", "tap apply", "screen");
            Assert.Equal(4, Numbers(canceledPaid).Length);
            Assert.Equal(4, Regex.Matches(canceledPaid, "Status TextView \"Отменён\"").Count);
            Assert.Equal(4, Regex.Matches(canceledPaid, "Payment TextView \"Оплачено\"").Count);
        }

        [Fact]
        public void OrderDetailsShowCargoBillServicesRequisitesAndCopyTheNumber()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("activity: CurrentOrdersActivity", phone.SignIn());
            // Row 2 opens MSK100100003, and row 2 of its requisites is expanded, so the
            // recipient's details appear beneath it as row 2.0.
            var details = phone.Do("item current_recyclerView 2", "item current_item_requisites 2", "screen");
            Assert.Contains("screen: CurrentOrdersItemActivity \"MSK100100003\"", details);
            Assert.Matches("current_item_adrA_text TextView \"Москва\"\\s+TextView \"Куда\"\\s+current_item_adrB_text TextView \"Новосибирск\"\\s+TextView \"Груз\"\\s+"
                + "current_item_size_text TextView \"Мест: 3 \\| 0,46 м3 \\| 79 кг\"\\s+TextView \"Стоимость\"\\s+current_item_bill_text TextView \"6 292,08 ₽\"\\s+"
                + "TextView \"Оплата\"\\s+current_item_payment_text TextView \"Оплачено\"", details);
            Assert.Contains("current_item_deliver_button Button", details);
            Assert.Contains("current_item_change_receipt_button Button", details);
            // Delivery can be ordered and the receipt changed, but no change of delivery is
            // offered while no delivery request exists.
            Assert.DoesNotContain("current_item_change_delivery_button", details);
            Assert.Matches("statusGroupName TextView \"Отправлен\"", details);
            Assert.Matches("serviceRecyclerItemName TextView \"Обработка грузовых мест \\(3\\)\"\\s+serviceRecyclerItemPrice TextView \"120 ₽\"\\s+serviceRecyclerItemCompany TextView \"Ромашка\"", details);
            Assert.Matches("HeaderType TextView \"Получатель\"\\s+\\S+ TextView \"СибТорг\"[^\\[]+\\[2\\.0\\]\\s+\\S+ TextView \"ООО «СибТорг»\"\\s+"
                + "\\S+ TextView \"ИНН/КПП: 5403334455/540301001\"\\s+\\S+ TextView \"г. Новосибирск, Красный пр-т, д. 25\"", details);
            Assert.Contains("clipboard: MSK100100003", phone.Do("longtap toolbar"));
            // Toggling the connection must not make one long tap copy the number twice.
            Assert.Single(Regex.Matches(phone.Do("offline", "online", "longtap toolbar"), "clipboard: MSK100100003"));
        }

        [Fact]
        public void OrderFilesAreGroupedAndSavedToDownloadsThenOffered()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("activity: CurrentOrdersActivity", phone.SignIn());
            var files = phone.Do("item current_recyclerView 4", "tap current_item_files_button", "screen");
            // Row 0 is the documents header and rows 1 to 3 are three documents. Row 4 is the
            // photos header and rows 5 and 6 are the two photos, so item 1 below is the first
            // document and item 6 the second photo.
            Assert.Matches("group_title TextView \"Документы\"[^\\[]+\\[1\\][^\\[]+\"Экспедиторская расписка\"[^\\[]+\\[2\\][^\\[]+\"Акт выполненных работ\"[^\\[]+"
                + "\\[3\\][^\\[]+\"Счёт на оплату\"[^\\[]+\\[4\\]\\s+LinearLayout\\s+current_orders_item_files_group_title TextView \"Фотографии\"", files);
            Assert.Equal(2, Regex.Matches(files, "current_orders_item_files_image ImageView").Count);

            var document = phone.Do("item current_orders_item_files_recycler_view 1");
            Assert.Contains("toast: Файл сохранен в папку Загрузки", document);
            // The saved name is the document title with its space removed, plus the order number.
            Assert.Matches("intent: android.intent.action.CHOOSER \\{android.intent.extra.INTENT=\\(android.intent.action.VIEW content://\\S+/Экспедиторскаярасписка_MSK100100005.pdf application/pdf\\)", document);
            // The file must exist under the device's HOME, in a path containing Download, and
            // start with the PDF signature.
            var saved = Directory.GetFiles(phone.Home, "Экспедиторскаярасписка_MSK100100005.pdf", SearchOption.AllDirectories).Single(f => f.Contains("Download"));
            Assert.StartsWith("%PDF", File.ReadAllText(saved));
            Assert.Matches("intent: android.intent.action.CHOOSER .+/10010005_image_\\d{8}.jpg image/jpeg", phone.Do("item current_orders_item_files_recycler_view 6"));

            // An order with no files shows both group headers with their empty texts.
            var none = phone.Do("back", "back", "item current_recyclerView 5", "tap current_item_files_button", "screen");
            Assert.Matches("\\[0\\]\\s+LinearLayout\\s+current_orders_item_files_group_title TextView \"Документы отсутствуют\"\\s+\\[1\\]\\s+LinearLayout\\s+"
                + "current_orders_item_files_group_title TextView \"Фотографии отсутствуют\"", none);
        }
    }
}
