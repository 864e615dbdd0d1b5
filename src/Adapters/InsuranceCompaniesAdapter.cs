/*
 * Shows each insurance agent with its rate and the resulting cost for the current cargo. The rate
 * is chosen by cargo type code from either the with-document or the without-document table. The
 * insured value is read from the locally stored cargo parameters. The cost is the rate's share of
 * that value, but no less than the agent's minimum price.
 */
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Shared.Models;
using Shared.Models.Calculator.InsuranceCompanies;
using DalleVia.Helpers;
using DalleVia.Models.Database;
using Rate = Shared.Models.Calculator.InsuranceCompanies.Rate;

namespace RalmeFen.Adapters
{
    /// <summary>
    /// Класс адаптера страховых компаний
    /// </summary>
    public class InsuranceCompaniesAdapter : ArrayAdapter<Agent>
    {
        private readonly Context _context;
        private readonly InsuranceCompaniesAnswer _answer;
        /// <summary>
        /// When true, Rate_have_doc and Minimal_price_have_doc are used instead of Rate and
        /// Minimal_price.
        /// </summary>
        private readonly bool _haveDoc;
        private readonly string _cargoTypeCode;

        public InsuranceCompaniesAdapter(Context context, int textViewResourceId, InsuranceCompaniesAnswer answer, bool haveDoc, string cargoTypeCode) : base(
            context, textViewResourceId, answer.Agent)
        {
            _context = context;
            _answer = answer;
            _haveDoc = haveDoc;
            _cargoTypeCode = cargoTypeCode;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Agent agent = _answer.Agent[position];
            LayoutInflater inflater =
                (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

            // Cargo parameters are read from the local database on every GetView call.
            var localDb = CommonDb.GetDb();
            var cargoParams = localDb.GetCargoParameters();
            convertView = inflater.Inflate(Resource.Layout.activity_order_step_3_3_cargo_info_item, null);
            convertView.FindViewById<TextView>(Resource.Id.itemName).Text = agent.Name;
            // The entry named "Не выбрано" shows only its name, with the rate and cost lines
            // hidden.
            if (agent.Name != "Не выбрано")
            {
                var insStr = _haveDoc ? agent?.Rate_have_doc?.FirstOrDefault(c => c.Cargo_type_code == _cargoTypeCode)?.Value : agent?.Rate?.FirstOrDefault(c => c.Cargo_type_code == _cargoTypeCode)?.Value;
                // Dots become commas so that ru-RU parsing, which uses a comma decimal separator,
                // reads "0.5" as 0.5. AllowDecimalPoint rejects signs and group separators, and
                // any failed parse leaves the value at 0.
                var insValue = insStr?.Replace('.', ',');
                float.TryParse(insValue, System.Globalization.NumberStyles.AllowDecimalPoint,
                    new System.Globalization.CultureInfo("ru-RU"), out float percent);
                decimal? minPrice = _haveDoc ? agent.Minimal_price_have_doc : agent.Minimal_price;
                float.TryParse(cargoParams?.Value?.Replace('.', ','), System.Globalization.NumberStyles.AllowDecimalPoint,
                    new System.Globalization.CultureInfo("ru-RU"), out float total);
                // For example, a 0.5 % rate on a value of 200000 gives 1000.
                float ins = (percent * total) / 100.0f;
                convertView.FindViewById<TextView>(Resource.Id.itemInsurancePercent).Text = $"Ставка  {percent} %";
                // The larger of the computed cost and the minimum wins, so 1000 against a minimum
                // of 1500 shows 1500. With no minimum the comparison is false and price is null,
                // so no amount appears after "Стоимость".
                decimal? price = (decimal)ins > minPrice ? (decimal)ins : minPrice;
                if (minPrice != null) price = decimal.Round(price.Value, 2);
                convertView.FindViewById<TextView>(Resource.Id.itemInsuranceCost).Text = $"Стоимость {price}" +
                    " " + new CurrencyCodeFormat(agent.Currency_code);
            }
            else
            {
                convertView.FindViewById<TextView>(Resource.Id.itemInsurancePercent).Visibility = ViewStates.Gone;
                convertView.FindViewById<TextView>(Resource.Id.itemInsuranceCost).Visibility = ViewStates.Gone;
            }
            return convertView;
        }
    }
}
