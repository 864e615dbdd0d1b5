/*
 * Holds one current-order row's views, finding each by id once when the holder is created so
 * binding code can set them directly. Row clicks go to the listener with the row's position.
 */
using System;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace RalmeFen.Holders
{
    public class CurrentOrderItemHolder : RecyclerView.ViewHolder
    {
        public CardView CardView;
        public TextView Number;
        public TextView Date;
        public TextView Status;
        public TextView Price;
        public TextView Payment;
        public TextView CityA;
        public TextView CityB;
        public TextView CompanyA;
        public TextView CompanyB;

        /// <summary>
        /// Each field is looked up by id from itemView; the layout must contain all ten ids, or the
        /// missing field stays null.
        /// </summary>
        public CurrentOrderItemHolder(View itemView, Action<int> listener) : base(itemView)
        {
            CardView = itemView.FindViewById<CardView>(Resource.Id.CardView);
            Number = itemView.FindViewById<TextView>(Resource.Id.Number);
            Date = itemView.FindViewById<TextView>(Resource.Id.Date);
            Status = itemView.FindViewById<TextView>(Resource.Id.Status);
            Price = itemView.FindViewById<TextView>(Resource.Id.Price);
            Payment = itemView.FindViewById<TextView>(Resource.Id.Payment);
            CityA = itemView.FindViewById<TextView>(Resource.Id.CityA);
            CityB = itemView.FindViewById<TextView>(Resource.Id.CityB);
            CompanyA = itemView.FindViewById<TextView>(Resource.Id.CompanyA);
            CompanyB = itemView.FindViewById<TextView>(Resource.Id.CompanyB);

            // Position is read at click time, so a recycled holder reports its current row, and a
            // removed holder reports -1.
            itemView.Click += (sender, e) => listener(Position);
        }
    }
}
