/*
 * Checks the push-token lifecycle and an incoming message against lines the Api records. The token
 * registered at sign-in must be 152 characters long. The token command forces a refresh, and the
 * test then polls for a different registration line. The pushed message must appear as a
 * notification, report its receipt to the Api URL it carries, and open current orders when tapped.
 */
using System.Threading;
using Xunit;

namespace RalmeFen.Tests
{
    public class PushTests
    {
        /// <summary>
        /// Returns the text after the first ": ". For example, "x: abc" gives "abc". With no ": ",
        /// IndexOf gives -1 and the result starts at index 1.
        /// </summary>
        static string Token(string line) => line.Substring(line.IndexOf(": ") + 2);

        [Fact]
        public void TokenIsRegisteredOnSignInAndRefreshAndMessagesShowAndOpenOrders()
        {
            using var api = new Api();
            using var phone = new Phone(api);
            phone.SignIn();

            var first = api.WaitFor("push registration");
            Assert.Equal(152, Token(first).Length);

            phone.Do("token");
            api.WaitFor(": " + Token(first) + " (1)");
            var second = first;
            // WaitFor can return the first registration line again, so the loop retries until the
            // line changes. It tries at most 100 times and sleeps 50 ms after each try, which is
            // about five seconds.
            for (var i = 0; i < 100 && second == first; i++, Thread.Sleep(50))
                second = api.WaitFor("push registration");
            Assert.NotEqual(Token(first), Token(second));

            // The push command takes title, body and receipt URL separated by |. The URL points at
            // the Api so it can log the receipt for id 41.
            var shown = phone.Do($"push Груз прибыл|Груз MSK100100003 прибыл на терминал|{api.Url}push/received?id=41", "menu nav_cash");
            Assert.Contains("notification: Груз прибыл | Груз MSK100100003 прибыл на терминал", shown);
            api.WaitFor("push to 41: получение подтверждено");
            Assert.Contains("activity: CurrentOrdersActivity", phone.Do("notification"));
        }
    }
}
