/*
 * Renders each calculation result as a list row with up to five tariff cards: economy, express,
 * standard, standard courier and express courier. GetView inflates a fresh row and hides every
 * card. Then, for each tariff the result actually carries, it shows that card, writes the
 * formatted cost with its currency and a fixed Russian label, and hands the tariff to a
 * CalculateTypeAdapter so the card's expandable list shows its detail services. Results are copied
 * into a list at construction and read by the position the list view asks for.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Shared.Models.Calculator;
using DalleVia.Helpers;
using RalmeFen.Models;

namespace RalmeFen.Adapters
{
    /// <summary>
    /// The base ArrayAdapter receives the same array, so its item count matches _results.
    /// </summary>
    public class CalculateResultAdapter : ArrayAdapter<CalculateResult>
    {
        private readonly Context _context;
        /// <summary>
        /// A private list copy of the constructor's array; GetView reads rows from here by position
        /// rather than through the base adapter.
        /// </summary>
        private readonly List<CalculateResult> _results;
        
        public CalculateResultAdapter(Context context, int textViewResourceId, CalculateResult[] objects) :
            base(context, textViewResourceId, objects)
        {
            _context = context;
            _results = objects.ToList();
        }

        /// <summary>
        /// A new row is inflated on every call and convertView is never reused, so each card's
        /// visibility starts from the layout and is set explicitly below.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater = (LayoutInflater) _context.GetSystemService (Context.LayoutInflaterService);
            convertView = inflater.Inflate (Resource.Layout.activity_calculate_result_terminal_item, null);
            CalculateResult result = _results[position];
            // A result with none of the five tariffs gets the inflated row as is, with no card
            // touched and no nested adapter attached.
            if (result.Economy == null && result.Express == null && result.Standart == null && result.Standard_courier == null && result.Express_courier == null)
            {
                return convertView;
            }
            
            ExpandableList standartTypeList = convertView.FindViewById<ExpandableList>(Resource.Id.standartTypeList);
            CardView standartTypeListContainer = convertView.FindViewById<CardView>(Resource.Id.standartTypeListContainer);
            // All five cards are hidden first. Each tariff block below makes its own card visible
            // only when that tariff is present, so a result carrying only Express shows a single
            // card.
            standartTypeListContainer.Visibility = ViewStates.Gone;
            
            ExpandableList standardCourierTypeList = convertView.FindViewById<ExpandableList>(Resource.Id.standardCourierTypeList);
            CardView standardCourierTypeListContainer = convertView.FindViewById<CardView>(Resource.Id.standardCourierTypeListContainer);
            standardCourierTypeListContainer.Visibility = ViewStates.Gone;
            
            ExpandableList economyTypeList = convertView.FindViewById<ExpandableList>(Resource.Id.economyTypeList);
            CardView economyTypeListContainer = convertView.FindViewById<CardView>(Resource.Id.economyTypeListContainer);
            economyTypeListContainer.Visibility = ViewStates.Gone;

            ExpandableList expressCourierTypeList = convertView.FindViewById<ExpandableList>(Resource.Id.expressCourierTypeList);
            CardView expressCourierTypeListContainer = convertView.FindViewById<CardView>(Resource.Id.expressCourierTypeListContainer);
            expressCourierTypeListContainer.Visibility = ViewStates.Gone;
            
            ExpandableList expressTypeList = convertView.FindViewById<ExpandableList>(Resource.Id.expressTypeList);
            CardView expressTypeListContainer = convertView.FindViewById<CardView>(Resource.Id.expressTypeListContainer);
            expressTypeListContainer.Visibility = ViewStates.Gone;

            if (result.Economy != null)
            {
                economyTypeListContainer.Visibility = ViewStates.Visible;
                // The cost is formatted with a space as group separator and a comma as decimal
                // separator, then a zero fraction is dropped. For example, 1500 gives "1 500,00"
                // and becomes "1 500", while 1234.5 stays "1 234,50". The text of a
                // CurrencyCodeFormat built from the tariff's currency code follows after a space.
                // The same formatting repeats for the other four tariffs.
                convertView.FindViewById<TextView>(Resource.Id.economyCost).Text = result.Economy.Cost.ToString("N", new NumberFormatInfo() { NumberDecimalSeparator = ",", NumberGroupSeparator = " " }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(result.Economy.Currency_code);
                convertView.FindViewById<TextView>(Resource.Id.economyName).Text = "Эконом";
                // The nested adapter gets a one-item list, so this card's expandable list has a
                // single group (the delivery time) whose children are the tariff's detail
                // services.
                CalculateTypeAdapter economyTypeListAdapter = new CalculateTypeAdapter(_context, new List<CalculateResultType>() {result.Economy});
                economyTypeList.SetAdapter(economyTypeListAdapter);
            }
            
            if (result.Express != null)
            {
                expressTypeListContainer.Visibility = ViewStates.Visible;
                convertView.FindViewById<TextView>(Resource.Id.expressCost).Text = result.Express.Cost.ToString("N", new NumberFormatInfo() { NumberDecimalSeparator = ",", NumberGroupSeparator = " " }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(result.Express.Currency_code);
                convertView.FindViewById<TextView>(Resource.Id.expressName).Text = "Экспресс";
                CalculateTypeAdapter expressTypeListAdapter = new CalculateTypeAdapter(_context, new List<CalculateResultType>() {result.Express});
                expressTypeList.SetAdapter(expressTypeListAdapter);
            }
            
            if (result.Standart != null)
            {
                standartTypeListContainer.Visibility = ViewStates.Visible;
                convertView.FindViewById<TextView>(Resource.Id.standartCost).Text = result.Standart.Cost.ToString("N", new NumberFormatInfo() { NumberDecimalSeparator = ",", NumberGroupSeparator = " " }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(result.Standart.Currency_code);
                convertView.FindViewById<TextView>(Resource.Id.standartName).Text = "Стандарт";
                CalculateTypeAdapter standardTypeListAdapter = new CalculateTypeAdapter(_context, new List<CalculateResultType>() {result.Standart});
                standartTypeList.SetAdapter(standardTypeListAdapter);
            }
            
            if (result.Standard_courier != null)
            {
                standardCourierTypeListContainer.Visibility = ViewStates.Visible;
                convertView.FindViewById<TextView>(Resource.Id.standardCourierCost).Text = result.Standard_courier.Cost.ToString("N", new NumberFormatInfo() { NumberDecimalSeparator = ",", NumberGroupSeparator = " " }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(result.Standard_courier.Currency_code);
                convertView.FindViewById<TextView>(Resource.Id.standardCourierName).Text = "Стандарт курьер";
                CalculateTypeAdapter standardCourierTypeListAdapter = new CalculateTypeAdapter(_context, new List<CalculateResultType>() {result.Standard_courier});
                standardCourierTypeList.SetAdapter(standardCourierTypeListAdapter);
            }
            
            // The last tariff follows the same sequence: show the card, set cost and label, then
            // attach a one-group CalculateTypeAdapter.
            if (result.Express_courier != null)
            {
                expressCourierTypeListContainer.Visibility = ViewStates.Visible;
                convertView.FindViewById<TextView>(Resource.Id.expressCourierCost).Text = result.Express_courier.Cost.ToString("N", new NumberFormatInfo() { NumberDecimalSeparator = ",", NumberGroupSeparator = " " }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(result.Express_courier.Currency_code);
                convertView.FindViewById<TextView>(Resource.Id.expressCourierName).Text = "Экспресс курьер";
                CalculateTypeAdapter expressCourierTypeListAdapter = new CalculateTypeAdapter(_context, new List<CalculateResultType>() {result.Express_courier});
                expressCourierTypeList.SetAdapter(expressCourierTypeListAdapter);
            }

            return convertView;
        }
    }
}
