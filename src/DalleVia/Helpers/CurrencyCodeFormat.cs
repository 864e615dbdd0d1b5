/*
 * Turns a currency code into display text: "RUB" becomes the ruble sign, and any other code, null
 * included, is returned unchanged.
 */
namespace DalleVia.Helpers
{
    public class CurrencyCodeFormat
    {
        private readonly string _currencyCode;

        public CurrencyCodeFormat(string currencyCode)
        {
            _currencyCode = currencyCode;
        }

        public override string ToString()
        {
            switch (_currencyCode)
            {
                case "RUB":
                    return "₽";
                default:
                    return _currencyCode;
            }
        }
    }
}
