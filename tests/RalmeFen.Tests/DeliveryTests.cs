/*
 * Checks the delivery request form in an order's details against the Api: date and time
 * validation, the line the server logs, and that a second request is refused while a change of
 * date goes through. Dates are computed from today, so the weekend and weekday cases hold on any
 * run.
 */
using System;
using Xunit;

namespace RalmeFen.Tests
{
    public class DeliveryTests
    {
        [Fact]
        public void DeliveryRequestChecksTheFormIsRecordedAndTurnsIntoChangeOfDeliveryDate()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.SignIn();
            // Gives the coming Sunday, never today. On a Wednesday (3) it adds 4; on a Sunday (0)
            // it adds 7.
            var sunday = DateTime.Today.AddDays(7 - (int)DateTime.Today.DayOfWeek);
            var monday = sunday.AddDays(1);

            var form = phone.Do("item current_recyclerView 2", "tap current_item_deliver_button", "screen");
            Assert.Contains("screen: GetDeliveryActivity \"Заказать доставку\"", form);
            Assert.Contains("toast: Выберите дату.", phone.Do("tap acceptButtonInBottom"));
            Assert.Contains("toast: Выберите дату.", phone.Do("tap OptionsToTime_EditText_From"));
            Assert.Contains("toast: Выбранная дата является не рабочим днём.", phone.Do("tap OptionsToDate_EditText", $"date {sunday:yyyy-MM-dd}", "tap OptionsToTime_EditText_From"));

            var hours = phone.Do("tap OptionsToDate_EditText", $"date {monday:yyyy-MM-dd}", "tap OptionsToTime_EditText_From", "screen");
            Assert.Contains($"OptionsToDate_EditText EditText \"{monday:dd.MM.yyyy}\"", hours);
            // Hours are listed hourly from 09:00, so pick 2 below is 11:00, pick 5 is 14:00 and
            // pick 9 is 18:00.
            Assert.Matches("dialog on top: AlertDialog \"Время С:\"\\s+\\[0\\] \"09:00\"\\s+\\[1\\] \"10:00\"", hours);
            Assert.Contains("toast: Выберите время По.", phone.Do("pick 2", "tap acceptButtonInBottom"));
            // An end of 10:00 comes before the 11:00 start and is refused.
            Assert.Contains("toast: Время С должно быть раньше времени По.", phone.Do("tap OptionsToTime_EditText_To", "pick 1", "tap acceptButtonInToolbar"));

            var sent = phone.Do("tap OptionsToTime_EditText_To", "pick 5", "type EditTextForMessage Позвоните заранее", "tap acceptButtonInBottom");
            Assert.Contains("toast: Заявка отправлена. Ожидайте звонка специалиста для уточнения деталей.", sent);
            Assert.Contains("activity: CurrentOrdersItemActivity", sent);
            api.WaitFor($"Заявка принята: Заказ доставки по грузу MSK100100003 на {monday:dd.MM.yyyy} с 11:00 до 14:00 (Позвоните заранее)");

            // A second request for the same order is expected to fail with the generic error
            // toast.
            var again = phone.Do("tap current_item_deliver_button", "tap OptionsToDate_EditText", $"date {monday:yyyy-MM-dd}", "tap OptionsToTime_EditText_From", "pick 0",
                "tap OptionsToTime_EditText_To", "pick 9", "tap acceptButtonInBottom");
            Assert.Contains("toast: Произошла ошибка попробуйте позднее.", again);

            // Once reopened, the order offers a change of delivery instead of a new request.
            var reopened = phone.Do("back", "back", "item current_recyclerView 2", "screen");
            Assert.DoesNotContain("current_item_deliver_button", reopened);
            var changed = phone.Do("tap current_item_change_delivery_button", "tap OptionsToDate_EditText", $"date {monday.AddDays(1):yyyy-MM-dd}",
                "tap OptionsToTime_EditText_From", "pick 0", "tap OptionsToTime_EditText_To", "pick 9", "tap acceptButtonInBottom");
            Assert.Contains("toast: Заявка отправлена.", changed);
            api.WaitFor($"Изменение даты доставки груза по грузу MSK100100003 на {monday.AddDays(1):dd.MM.yyyy} с 09:00 до 18:00");
        }

        [Fact]
        public void DeliveryHoursAreThoseOfTheTerminalInTheOrdersDestination()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.SignIn();
            // Gives this week's Saturday, which is today when the test runs on a Saturday, since 6
            // − 6 is 0.
            var saturday = DateTime.Today.AddDays(6 - (int)DateTime.Today.DayOfWeek);
            var hours = phone.Do("item current_recyclerView 1", "tap current_item_deliver_button", "tap OptionsToDate_EditText", $"date {saturday:yyyy-MM-dd}",
                "tap OptionsToTime_EditText_From", "screen");
            // The list runs from 10:00 to 16:00 in seven rows, the hours expected for this order's
            // destination terminal on that day.
            Assert.Matches("dialog on top: AlertDialog \"Время С:\"\\s+\\[0\\] \"10:00\"", hours);
            Assert.EndsWith("[6] \"16:00\"", hours.TrimEnd());
        }
    }
}
