/*
 * Checks client registration: which requisite fields each client type and country shows, the
 * country-specific city list, and local validation. The second test sends a faulty form that the
 * server refuses, then a valid one, confirms it with the SMS code read from the Api log, and signs
 * in as the new client. Both tests start from the login screen's reg button, with no signed-in
 * user.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace RalmeFen.Tests
{
    public class RegistrationTests
    {
        /// <summary>
        /// Keeps only lines that start with whitespace, then one of the six requisite ids and a
        /// space, and joins their ids in screen order. A default legal-entity screen gives
        /// "inn,kpp"; a private person gives "".
        /// </summary>
        private static string Fields(string screen) => string.Join(",", screen.Split('\n')
            .Select(l => Regex.Match(l, @"^\s+(inn|kpp|innIp|bin|iin|uin) ")).Where(m => m.Success).Select(m => m.Groups[1].Value));

        [Fact]
        public void TypeAndCountryShowTheirRequisitesAndCityComesBack()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("activity: RegistryActivity", phone.Do("tap reg"));
            // The form opens as a legal entity by default, which is why inn and kpp are shown
            // before any type is tapped.
            Assert.Equal("inn,kpp", Fields(phone.Do("screen")));
            Assert.Equal("innIp", Fields(phone.Do("tap btn_ip", "screen")));
            Assert.Equal("", Fields(phone.Do("tap btn_phis", "screen")));
            // Country changes which requisite is shown for the same type: picker value 6 gives bin
            // for legal entities and iin for sole proprietors, and value 2 gives uin and the +375
            // code.
            Assert.Equal("bin", Fields(phone.Do("tap btn_legal", "tap country", "value number_picker 6", "tap done_button", "screen")));
            Assert.Equal("iin", Fields(phone.Do("tap btn_ip", "screen")));
            var belarus = phone.Do("tap countryInputLayout", "value number_picker 2", "tap done_button", "screen");
            Assert.Equal("uin", Fields(belarus));
            Assert.Contains("phoneCode AppCompatTextView \"+375\"", belarus);

            // The city list is filtered by the chosen country, so only Belarusian cities are
            // listed.
            var cities = phone.Do("tap city", "screen");
            Assert.Contains("activity: CityActivity", cities);
            Assert.Contains("Минск", cities);
            Assert.DoesNotContain("Москва", cities);
            var back = phone.Do("item city_list 0", "screen");
            Assert.Contains("activity: RegistryActivity", back);
            Assert.Contains("city TextInputEditText \"Минск (г. Минск)\"", back);
            // Reopening the list marks the chosen city with the done icon, and back leaves the
            // choice unchanged.
            Assert.Contains("SelectorImg AppCompatImageView @drawable/ic_done_24px", phone.Do("tap city", "screen", "back"));

            phone.Do("tap countryInputLayout", "value number_picker 0", "tap done_button", "tap btn_legal");
            // With picker value 0, legal-entity registration is refused for the country. A private
            // person passes that check and stops at the missing email.
            Assert.Contains("toast: Регистрация для вашей страны не доступна", phone.Do("tap btn_reg"));
            Assert.Contains("toast: Укажите адрес электронной почты", phone.Do("tap btn_phis", "tap btn_reg"));
        }

        [Fact]
        public void ServerChecksTheFormThenTheCodeConfirmsAndTheClientSignsIn()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.Do("tap reg", "type inn 12345", "type phoneInput 9161234567", "type emailInput ivanov@example.ru",
                "type passwordInput secret1", "type confrimPasswordInput secret2");
            // A single tap must report both server conflicts and all local form errors together,
            // and must not move on to code confirmation.
            var refused = phone.Do("tap btn_reg");
            foreach (var message in new[] { "Этот адрес электронной почты уже зарегистрирован", "Этот номер телефона уже зарегистрирован",
                "Укажите наименование организации", "Пароли не совпадают", "ИНН должен состоять из 10 цифр", "Укажите КПП", "Выберите город" })
                Assert.Contains(message, refused);
            Assert.DoesNotContain("ConfirmCodeActivity", refused);

            // The phone is typed with spaces and a dash, and the toast and SMS show it normalized
            // to +79037654321.
            phone.Do("tap city", "type city_search Подольск", "item city_list 0", "type organizationInput ООО Лето", "type inn 5036123456",
                "type kpp 503601001", "type phoneInput 903 765-43-21", "type emailInput leto@example.ru", "type passwordInput secret1",
                "type confrimPasswordInput secret1");
            var sent = phone.Do("tap btn_reg");
            Assert.Contains("toast: Код подтверждения отправлен на номер +79037654321", sent);
            Assert.Contains("activity: ConfirmCodeActivity", sent);
            // The code is the last space-separated word of the Api's SMS line.
            var first = api.WaitFor("sms to +79037654321").Split(' ')[^1];

            // An empty code, a wrong code and an offline attempt each give a different toast.
            Assert.Contains("toast: Проверочный код введен неправильно", phone.Do("tap btnConfrim"));
            Assert.Contains("toast: Неверный код подтверждения", phone.Do("type txtParamConfirm 12", "tap btnConfrim"));
            Assert.Contains("toast: Ошибка проверочный код неверен", phone.Do("offline", "tap btnConfrim", "online"));
            // Resending issues a new code, and from then on the first code is rejected.
            Assert.Contains("toast: Новый код отправлен на номер +79037654321", phone.Do("tap appCompatTextView24"));
            var code = api.WaitFor("sms to +79037654321").Split(' ')[^1];
            Assert.NotEqual(first, code);
            Assert.Contains("toast: Неверный код подтверждения", phone.Do("type txtParamConfirm " + first, "tap btnConfrim"));
            var confirmed = phone.Do("type txtParamConfirm " + code, "tap btnConfrim");
            Assert.Contains("toast: Регистрация подтверждена успешно", confirmed);
            Assert.Contains("activity: LoginActivity", confirmed);

            // The new client signs in, and the drawer must show only the new organization, not the
            // default account's.
            Assert.Contains("activity: CurrentOrdersActivity", phone.Do("type etEnterData 9037654321", "type password secret1", "tap signIn"));
            var drawer = phone.Do("home", "screen");
            Assert.Contains("headerName TextView \"ООО Лето\"", drawer);
            Assert.DoesNotContain("Ромашка", drawer);
        }
    }
}
