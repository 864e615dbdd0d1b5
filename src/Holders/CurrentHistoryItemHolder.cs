/*
 * Holds one history row's views, looked up once per holder, and reports clicks on the row with its
 * position.
 */
using System;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace RalmeFen.Holders
{
    public class CurrentHistoryItemHolder : RecyclerView.ViewHolder
    {
        public CardView CardView;
        public TextView Number;
        public TextView Date;
        public ImageView StatusImage;
        public TextView Price;
        public TextView Payment;
        public TextView CityA;
        public TextView CityB;
        public TextView CompanyA;
        public TextView CompanyB;

        public CurrentHistoryItemHolder(View itemView, Action<int> listener) : base(itemView)
        {
            CardView = itemView.FindViewById<CardView>(Resource.Id.CardView);
            Number = itemView.FindViewById<TextView>(Resource.Id.Number);
            Date = itemView.FindViewById<TextView>(Resource.Id.Date);
            // Only these four are looked up; Price, Payment, CityA, CityB, CompanyA and CompanyB
            // stay null.
            StatusImage = itemView.FindViewById<ImageView>(Resource.Id.StatusImage);

            // Position is read when the click happens, so a recycled holder reports its current
            // row.
            itemView.Click += (sender, e) => listener(Position);
        }
    }
}
