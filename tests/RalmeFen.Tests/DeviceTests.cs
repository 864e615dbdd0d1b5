/*
 * Follows the device's screen history. It checks what the splash and login screens show, which
 * screens open from login without signing in, and how back and the drawer menu move between them
 * until the app closes.
 */
using Xunit;

namespace RalmeFen.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void NewUserOpensScreensFromLoginAndBackClosesTheApp()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            Assert.Matches("activity: SplashScreenActivity\\s+activity: LoginActivity", phone.Started);

            var login = phone.Do("screen");
            Assert.Contains("etEnterData InputWithCleverKeyboard hint \"Телефон\"", login);
            Assert.Contains("password InputWithCleverKeyboard hint \"Пароль\"", login);
            Assert.Contains("signIn Button \"Войти\"", login);
            Assert.Contains("privacy AppCompatTextView \"Политика конфиденциальности\"", login);

            Assert.Contains("screen: RecoveryPasswordActivity \"Cбросить пароль\"", phone.Do("tap forgetPass", "screen"));
            Assert.Contains("activity: LoginActivity", phone.Do("back"));
            // The calculator opens without signing in and keeps a typed cash-on-delivery sum.
            var calculator = phone.Do("tap calculator", "check activity_calculator_input_is_cod", "type activity_calculator_input_summ 1500", "screen");
            Assert.Contains("activity_calculator_input_is_cod Switch \"Наложенный платёж\" [x]", calculator);
            Assert.Contains("activity_calculator_input_summ InputWithCleverKeyboard \"1500\"", calculator);
            // Back from the find-order screen opened from the drawer returns to the calculator,
            // then to login, then closes the app.
            Assert.Contains("activity: FindOrderActivity", phone.Do("home", "menu nav_find_order"));
            Assert.Contains("activity: CalculatorActivity", phone.Do("back"));
            Assert.Contains("activity: LoginActivity", phone.Do("back"));
            Assert.Contains("closed", phone.Do("back"));
        }

        [Fact]
        public void DrawerDropsNoHistoryScreensAndSignOutLeavesOnlyLogin()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.SignIn();
            Assert.Contains("activity: CabinetActivity", phone.Do("home", "menu nav_cash"));
            // Back from the calculator skips the cabinet opened earlier from the drawer and lands
            // on the orders list.
            Assert.Contains("activity: CalculatorActivity", phone.Do("home", "menu nav_calculator"));
            Assert.Contains("screen: CurrentOrdersActivity", phone.Do("back", "screen"));
            // Signing out leaves login as the only screen, so one back closes the app.
            Assert.Contains("activity: LoginActivity", phone.Do("home", "menu nav_log_out"));
            Assert.Contains("closed", phone.Do("back"));
        }
    }
}
