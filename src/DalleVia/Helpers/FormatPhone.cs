/*
 * Formats a stored phone string for display with libphonenumber: null gives an empty string,
 * unparsable input comes back as-is, and parsed numbers use international format.
 */
using Android.Widget;
using Java.Util;
using PhoneNumbers;

namespace DalleVia.Helpers
{
    public class FormatPhone
    {
        

        private readonly string _phone;

        public FormatPhone(string phone)
        {
            _phone = phone;
        }


        public override string ToString()
        {
            if (_phone == null) return string.Empty;
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
            PhoneNumber numberProto;
            // "RU" is the default region for numbers without a leading plus sign.
            try { numberProto = phoneUtil.Parse(_phone, "RU"); }
            catch (NumberParseException) { return _phone; }
            return phoneUtil.Format(numberProto, PhoneNumberFormat.INTERNATIONAL);
        }
    
	}
}
