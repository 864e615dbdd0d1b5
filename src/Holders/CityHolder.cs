/*
 * A RecyclerView row that shows a city's full name and puts a check mark on the row whose Code
 * matches the selected city. Bind stores the city on the row view as a tag and keeps the latest
 * callback. OnClick reads that tag back and passes the unwrapped city to the callback. Until Bind
 * has run, the callback is null and a tap does nothing.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using RalmeFen.Convertors;
using Shared.Models.Common;
using System;

namespace RalmeFen.Holders
{
    public class CityHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder, View.IOnClickListener
    {
        private readonly View _itemView;
        private readonly AppCompatTextView _title;
        private readonly AppCompatImageView _selectorImg;
        private Action<CityWithRegion> _selectCity;

        /// <summary>
        /// Handle-based constructor for the Android runtime. It leaves every field null.
        /// </summary>
        public CityHolder(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        { }

        public CityHolder(View itemView) : base(itemView)
        {
            _itemView = itemView;
            _title = itemView.FindViewById<AppCompatTextView>(Resource.Id.Title);
            _selectorImg = itemView.FindViewById<AppCompatImageView>(Resource.Id.SelectorImg);
            itemView.SetOnClickListener(this);
        }

        public void Bind(Context context, CityWithRegion city, CityWithRegion selectedCity, Action<CityWithRegion> selectCity)
        {
            // Cities are matched by Code, not by reference. A null selectedCity leaves every row
            // unchecked.
            if (selectedCity != null && selectedCity.Code.Equals(city.Code))
            {
                _selectorImg.SetImageResource(Resource.Drawable.ic_done_24px);
            }
            else
            {
                // Rows are reused, so a check mark left from an earlier binding must be cleared
                // here.
                _selectorImg.SetImageDrawable(null);
            }

            _title.SetText(city.GetFullName(), TextView.BufferType.Normal);
            // The tag key is the Title id, and OnClick reads back under the same key.
            _itemView.SetTag(Resource.Id.Title, city.ConvertObjectToJavaObject());
            _selectCity = selectCity;
        }

        public void OnClick(View v)
        {
            // If the row has no tag, the callback receives null.
            _selectCity?.Invoke(((JavaObjectWrapper<CityWithRegion>) v.GetTag(Resource.Id.Title))?.Obj);
        }
    }
}
