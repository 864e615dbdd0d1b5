/*
 * Drives a signed-in client through its profile, payer switching, notification settings and test
 * screen by sending scripted commands to a Phone bound to an Api, and checks the text each command
 * returns. Each test creates its own Api and Phone in using declarations, so both are disposed
 * when the test ends. Screen dumps are checked line by line as an id, a widget type and quoted
 * text, either as substrings or as regular expressions. The payer switch is always reached the
 * same way: open item 0 of headerSpinner in the drawer, then pick its child 0 0.
 */
using System.Text.RegularExpressions;
using DalleVia.Helpers;
using Xunit;

namespace RalmeFen.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Builds a regex for one notification row: the quoted event name, any whitespace, then the
        /// toggle id with [x] when on and [ ] when off. For example, Switch(false, "Выставлен
        /// счёт") requires that name followed by Switch \[ \].
        /// </summary>
        static string Switch(bool on, string name) => $"\"{name}\"\\s+notificationSettingsItemToggle Switch \\[{(on ? "x" : " ")}\\]";

        [Fact]
        public void ProfileShowsCurrentPayerAndLongTapCopiesAField()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.SignIn();

            // The first payer is a legal entity, so the title reads инн/кпп and innKpp joins both
            // numbers with a slash.
            var profile = phone.Do("menu nav_cash", "screen");
            Assert.Contains("screen: CabinetActivity \"Профиль\"", profile);
            Assert.Contains("company TextView \"ООО «Ромашка»\"", profile);
            Assert.Contains("innKppTitle TextView \"инн/кпп\"", profile);
            Assert.Contains("innKpp TextView \"7701234567/770101001\"", profile);
            Assert.Contains("phone TextView \"+7 495 987-65-43\"", profile);
            Assert.Contains("legalAddress TextView \"г. Москва, ул. Бауманская, д. 7, офис 12\"", profile);
            // The long tap copies the number without spaces or dashes, so the clipboard and toast
            // show +74959876543 while the field shows +7 495 987-65-43.
            Assert.Contains("clipboard: +74959876543\ntoast: +74959876543 скопировано в буфер обмена", phone.Do("longtap phone"));

            // After the switch the payer is a sole proprietor, so the title drops to инн and only
            // the twelve-digit number is shown.
            var ip = phone.Do("home", "item headerSpinner 0", "child headerSpinner 0 0", "screen");
            Assert.Contains("company TextView \"ИП Иванов Сергей Петрович\"", ip);
            Assert.Contains("innKppTitle TextView \"инн\"", ip);
            Assert.Contains("innKpp TextView \"500312345678\"", ip);
            Assert.Contains("phone TextView \"+7 916 123-45-67\"", ip);

            // Repeating the same child 0 0 choice is expected to bring back the legal entity, so
            // this selection toggles between the two payers.
            var back = phone.Do("home", "item headerSpinner 0", "child headerSpinner 0 0", "screen");
            Assert.Contains("innKppTitle TextView \"инн/кпп\"", back);
            // Assert.Single requires exactly one copy toast, so one long tap must not report the
            // copy twice.
            Assert.Single(Regex.Matches(phone.Do("longtap company"), "toast: ООО «Ромашка» скопировано в буфер обмена"));
        }

        [Fact]
        public void DrawerHeaderSwitchesPayerAndOrdersReload()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.SignIn();

            var drawer = phone.Do("home", "item headerSpinner 0", "screen");
            // The \s+ ties each name to the balance on the next line: the header holds the current
            // payer and the list item holds the other one.
            Assert.Matches("headerName TextView \"ООО «Ромашка»\"\\s+headerBalance TextView \"15 250,50 ₽\"", drawer);
            Assert.Matches("itemName TextView \"ИП Иванов Сергей Петрович\"\\s+itemBalance TextView \"-3 480 ₽\"", drawer);
            Assert.Contains("MSK100100001", drawer);

            // Switching payer must reload orders: the other payer's PDL number appears and the
            // first payer's MSK order is gone.
            var switched = phone.Do("child headerSpinner 0 0", "screen");
            Assert.Contains("Number TextView \"PDL100200001\"", switched);
            Assert.DoesNotContain("MSK100100001", switched);
            Assert.Matches("headerName TextView \"ИП Иванов Сергей Петрович\"", phone.Do("home", "item headerSpinner 0", "screen"));
        }

        [Fact]
        public void NotificationSettingsAreSavedAndShownAgain()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.SignIn();

            var email = phone.Do("menu nav_notification", "screen");
            Assert.Contains("contactsType TextView \"Почта\"\n      contacts TextView \"ivanov@example.ru\"", email);
            Assert.Matches(Switch(true, "Груз принят на терминале"), email);
            Assert.Matches(Switch(true, "Выставлен счёт"), email);

            // The first check turns off the first email toggle. On the SMS channel the same event
            // starts off, so each channel keeps its own toggle states.
            var sms = phone.Do("check notificationSettingsItemToggle", "tap sms", "screen");
            Assert.Contains("contacts TextView \"+7 495 987-65-43\"", sms);
            Assert.Matches(Switch(false, "Груз принят на терминале"), sms);
            Assert.Matches(Switch(true, "Груз прибыл на терминал"), sms);

            // This check turns the SMS channel's first toggle on, which is why the reloaded SMS
            // tab later shows it on.
            var push = phone.Do("check notificationSettingsItemToggle", "tap push", "screen");
            Assert.Contains("Push-уведомления о ваших заказах приходят на это устройство", push);
            Assert.DoesNotContain("options ListView", push);
            // Leaving push for email must hide the push layer and bring the options back.
            Assert.DoesNotContain("pushLayer", phone.Do("tap email", "screen"));
            Assert.Contains("toast: Изменения установлены", phone.Do("tap apply"));

            // Reopening the screen must show what apply saved: email keeps its first toggle off,
            // SMS keeps it on.
            var again = phone.Do("menu nav_notification", "screen");
            Assert.Matches(Switch(false, "Груз принят на терминале"), again);
            Assert.Matches(Switch(true, "Груз отправлен"), again);
            Assert.Matches(Switch(true, "Груз принят на терминале"), phone.Do("tap sms", "screen"));

            // Applying offline yields two toasts, one for the lost connection and one for the
            // failed request.
            var offline = phone.Do("offline", "menu nav_notification", "tap apply");
            Assert.Contains("toast: Нет подключения к интернету", offline);
            Assert.Contains("toast: Ошибка! Возможно, нет доступа в интернет", offline);
        }

        [Fact]
        public void PhonesAreFormattedAsInternationalNumbers()
        {
            // Numbers with code +7 are grouped 3-3-2-2 after the code, ten bare digits get +7, a
            // +375 number gets a two-digit operator group, and null gives an empty string.
            Assert.Equal("+7 495 987-65-43", new FormatPhone("+74959876543").ToString());
            Assert.Equal("+7 916 123-45-67", new FormatPhone("9161234567").ToString());
            Assert.Equal("+375 29 123-45-67", new FormatPhone("+375291234567").ToString());
            Assert.Equal(string.Empty, new FormatPhone(null).ToString());
        }

        [Fact]
        public void TestScreenWritesWhetherServicesAnsweredAndSurveyOpens()
        {
            using var api = new Api();
            using var phone = new Phone(api);

            // The test screen is started directly without signing in. Each button tap logs whether
            // an answer came back, and each connectivity change adds its own log line.
            phone.Do("start TestActivity", "tap button", "offline", "tap button", "online");
            var console = phone.Do("screen");
            // The console text holds literal \n separators, each followed by an HH:mm:ss stamp.
            // This fixes the order: answer received, internet lost, null answer, internet back.
            Assert.Matches(@"console TextView ""\\n\d\d:\d\d:\d\d > Ответ is NOT null\\n\d\d:\d\d:\d\d > Интернет исчез\\n\d\d:\d\d:\d\d > Ответ is null\\n\d\d:\d\d:\d\d > Интернет появился""", console);

            // Back leaves the test screen for login, where the credentials are typed instead of
            // calling SignIn.
            phone.Do("back", "type etEnterData 9161234567", "type password Cargo2024", "tap signIn");
            var quiz = phone.Do("home", "menu nav_home", "screen");
            Assert.Contains("webview: https://survey.example/voting/v1-pervoye_golosovaniye", quiz);
            Assert.Contains("screen: QuizActivity \"Опрос\"", quiz);
        }
    }
}
