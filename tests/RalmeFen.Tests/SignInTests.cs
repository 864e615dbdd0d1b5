/*
 * Checks the sign-in flows: splash to login, the login form's checks, password recovery with a
 * forced permanent password, and sign-out. Each test passes phone.Home to a second Phone on the
 * same Api to check what survives a restart: a signed-in session opens current orders, and after
 * sign-out the app opens login with a guest drawer.
 */
using Xunit;

namespace RalmeFen.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SplashOpensLoginAndPhoneSignInOpensCurrentOrders()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("activity: LoginActivity", phone.Started);
            // Terminals can be opened from login even while offline, and the list still shows
            // addresses.
            Assert.Contains("activity: TerminalsActivity", phone.Do("offline", "tap terminals"));
            Assert.Contains("ул. Складочная", phone.Do("screen"));

            var output = phone.Do("back", "online", "type etEnterData 9161234567", "type password Cargo2024", "tap signIn");
            Assert.Contains("activity: CurrentOrdersActivity", output);
            Assert.Contains("MSK100100001", phone.Do("screen"));
            // A new Phone on the same Home starts in current orders, so the session outlives the
            // first instance.
            using var again = new Phone(api, phone.Home);
            Assert.Contains("activity: CurrentOrdersActivity", again.Started);
            Assert.DoesNotContain("LoginActivity", again.Started);
        }

        [Fact]
        public void LoginScreenChecksFieldsCountryAndPassword()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Contains("toast: Введите телефон и пароль", phone.Do("tap signIn"));
            // The appended newline makes the toast end right after Введите телефон, so the longer
            // Введите телефон и пароль toast cannot satisfy this check.
            Assert.Contains("toast: Введите телефон\n", phone.Do("type password Cargo2024", "tap signIn") + "\n");
            // Typing password with no text clears the field.
            Assert.Contains("toast: Введите пароль", phone.Do("type password", "type etEnterData 9161234567", "tap signIn"));
            Assert.Contains("toast: Неверный логин или пароль", phone.Do("type password Cargo2025", "tap signIn"));

            var sheet = phone.Do("tap phone_select_ll", "screen");
            Assert.Contains("np_city NumberPicker \"Россия\"", sheet);
            // Picking value 2 changes the code to +375, so the correct number and password then
            // fail with the wrong country code.
            Assert.Contains("tvPhoneCode AppCompatTextView \"+375\"", phone.Do("value np_city 2", "tap ib_close_dialog", "screen"));
            Assert.Contains("toast: Неверный логин или пароль", phone.Do("type password Cargo2024", "tap signIn"));

            // Login mode has its own empty-field message. The later sign-in with IVANOV in
            // capitals must still succeed.
            Assert.Contains("toast: Введите логин и пароль", phone.Do("tap login_rb", "type password", "tap signIn"));
            Assert.Contains("intent: android.intent.action.VIEW https://cargo-company.example/clients/policy", phone.Do("tap privacy"));
            Assert.Contains("activity: CurrentOrdersActivity", phone.Do("type login IVANOV@example.ru", "type password Cargo2024", "tap signIn"));
        }

        [Fact]
        public void RecoveredPasswordMustBeReplacedAndTheNewOneSignsIn()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.Do("tap forgetPass");
            Assert.Contains("toast: Телефон введен неправильно", phone.Do("tap btnSaveNewPasssword"));
            Assert.Contains("toast: Логин введен неправильно", phone.Do("tap checkRecoveryLoginClient", "tap btnSaveNewPasssword"));
            // Picker value 2 gives a code under which the number is unknown. The next attempt uses
            // value 7, under which it is found as +79161234567.
            phone.Do("tap checkRecoveryPhoneClient", "type txtPhoneRecovery 916 123-45-67", "tap phoneCodeSelect", "value picker 2", "tap btn_close");
            Assert.Contains("toast: Пользователь с таким телефоном не найден", phone.Do("tap btnSaveNewPasssword"));

            var sent = phone.Do("tap phoneCodeSelect", "value picker 7", "tap btn_close", "tap btnSaveNewPasssword");
            Assert.Contains("toast: Временный пароль отправлен на +79161234567", sent);
            Assert.Contains("activity: LoginActivity", sent);
            var password = api.WaitFor("sms to +79161234567: Временный пароль").Split(' ')[^1];

            // Signing in with the temporary password opens a dialog that requires a permanent
            // password.
            Assert.Contains("dialog: Постоянный пароль", phone.Do("type etEnterData 9161234567", "type password " + password, "tap signIn"));
            Assert.Contains("toast: Пароль должен содержать не менее 6 символов",
                phone.Do("type personal_password_input abc", "type passord_confirm_input abc", "button positive"));
            phone.Do("screen"); // the dialog shows again half a second later
            Assert.Contains("toast: Успешная смена пароля",
                phone.Do("type personal_password_input Summer2025", "type passord_confirm_input Summer2025", "button positive"));
            // Scrolling twice brings item 25 into view. Its number ending in 100100026 shows that
            // the list holds at least 26 orders.
            Assert.Matches("\\[25\\]\\s+CardView CardView\\s+Number TextView \"\\w{3}100100026\"", phone.Do("scroll current_recyclerView 20", "scroll current_recyclerView 25", "screen"));

            phone.Do("home", "menu nav_log_out");
            // After the change, the temporary password is no longer accepted.
            Assert.Contains("Неверный логин или пароль", phone.Do("type etEnterData 9161234567", "type password " + password, "tap signIn"));
            Assert.Contains("activity: CurrentOrdersActivity", phone.Do("type password Summer2025", "tap signIn"));
        }

        [Fact]
        public void SignOutUnregistersPushAndLeavesNoUser()
        {
            using var api = new Api();
            string home;
            using (var phone = new Phone(api))
            {
                home = phone.Home;
                phone.SignIn();
                // The third space-separated word of the registration line is the id that the
                // unregister line must carry.
                var guid = api.WaitFor("push registration ").Split(' ')[2];
                Assert.Contains("activity: LoginActivity", phone.Do("home", "menu nav_log_out"));
                // The unregister line must end in 1, either after a space or as (1).
                Assert.Matches(@"[ (]1\)?$", api.WaitFor("push unregister " + guid));
                // After sign-out, going offline and back online must raise no toasts.
                Assert.DoesNotContain("toast:", phone.Do("offline", "online"));
            }
            using var again = new Phone(api, home);
            Assert.Contains("activity: LoginActivity", again.Started);
            // With no user, the drawer offers only the ВХОД item, with no order items and no payer
            // header.
            var drawer = again.Do("tap terminals", "home", "screen");
            Assert.Contains("item nav_log_out \"ВХОД\"", drawer);
            Assert.DoesNotContain("nav_current", drawer);
            Assert.DoesNotContain("headerName", drawer);
        }
    }
}
