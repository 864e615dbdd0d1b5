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

            var output = phone.Do("type etEnterData 9161234567", "type password Cargo2024", "tap signIn");
            Assert.Contains("activity: CurrentOrdersActivity", output);
            Assert.Contains("MSK100100001", phone.Do("screen"));
        }
    }
}
