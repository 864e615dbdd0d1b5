/*
 * Binds order history entries to RecyclerView rows that show status text with the parsed date, the
 * cargo number and a small status dot. Clicks arrive from the holder through OnClick and are
 * raised as ItemClick with the position, which subscribers can look up in the public Answer list.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RalmeFen.Models.Order;
using Object = Java.Lang.Object;
using ViewStates = Android.Views.ViewStates;
using RalmeFen.Holders;
using RalmeFen.Helpers;

namespace RalmeFen.Adapters
{
    public class HistoryItemOrderAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Public so click subscribers can map the reported position back to an entry; a null list
        /// yields zero items.
        /// </summary>
        public readonly List<HistoryItemOrder> Answer;
        private readonly Context _context;

        public HistoryItemOrderAdapter(Context context, List<HistoryItemOrder> answer)
        {
            Answer = answer;
            _context = context;
        }

        public override int ItemCount => Answer?.Count ?? 0;

        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Returning the position makes every row its own view type, so a holder is only recycled
        /// for the same position.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Rows whose holder is not a CurrentHistoryItemHolder, or whose entry is null, are
            // left unbound.
            if (!(holder is CurrentHistoryItemHolder historyHolder)) return;

            var item = Answer[position];
            if (item == null) return;

            // The date string is parsed with the current culture. On success it is shown as
            // day.month.year after the status; otherwise only the status appears, and both texts
            // begin with a space.
            if (DateTime.TryParse(item.Date, out DateTime date))
            {
                historyHolder.Date.Text = $" {item.StatusString} {date.ToString("dd.MM.yyyy")}";
                
            }
            else
            {
                historyHolder.Date.Text = $" {item.StatusString}";
            }
            historyHolder.Number.Text = $"№ {item.Cargo_number}";
            FontHelper.SetFont(historyHolder.Number, _context);
            SetStatusColor(item.StatusCode, historyHolder.StatusImage);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.history_list_item_current, parent, false);
            
            // The holder receives OnClick as its callback, which forwards a position to ItemClick.
            return new CurrentHistoryItemHolder(itemView, OnClick);
        }

        private void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        /// <summary>
        /// Loads the small_circle shape (through ResourcesCompat before Lollipop), tints it by
        /// status code and sets it as the image's background.
        /// </summary>
        private void SetStatusColor(string status, ImageView statusImageView)
        {
            GradientDrawable background;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                background = (GradientDrawable) _context.GetDrawable(Resource.Drawable.small_circle);
            }
            else
            {
                background = (GradientDrawable) ResourcesCompat.GetDrawable(_context.Resources,
                    Resource.Drawable.small_circle, null);
            }
            // Mutate gives this drawable its own state, so setting the colour does not change
            // other views loaded from the same resource.
            background.Mutate();
            // An unrecognised code leaves the shape's own colour; 02, F1 and F2 share one colour.
            switch (status)
            {
                case "00":
                    background.SetColor(Color.Rgb(248, 210, 0));
                    break;
                case "01":
                    background.SetColor(Color.Rgb(72, 209, 225));
                    break;
                case "02":
                    background.SetColor(Color.ParseColor("#377FC2"));
                    break;
                case "03":
                    background.SetColor(Color.ParseColor("#4694D1"));
                    break;
                case "04":
                    background.SetColor(Color.ParseColor("#80D106"));
                    break;
                case "ZZ":
                    background.SetColor(Color.ParseColor("#E21018"));
                    break;
                case "F1":
                    background.SetColor(Color.ParseColor("#377FC2"));
                    break;
                case "F2":
                    background.SetColor(Color.ParseColor("#377FC2"));
                    break;
            }

            // GradientDrawable sizes are in pixels, so the dot is 10×10 px regardless of screen
            // density.
            background.SetSize(10, 10);
            statusImageView.Background = background;
        }
    }
}
