/*
 * Binds a list of orders to RecyclerView rows showing the route, the sender and recipient
 * companies, the cargo number, the payment type, the price and the current status.
 * OnCreateViewHolder builds a row and wires its click and copy handlers. OnBindViewHolder fills
 * the row from the order at that position, then tints the status badge and the payment text by
 * their codes. Row taps are forwarded through OnClick to the ItemClick event with the row's
 * position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V4.Content.Res;
using Android.Text;
using Android.Views;
using Android.Widget;
using DalleVia.Helpers;
using RalmeFen.Helpers;
using RalmeFen.Holders;
using RalmeFen.Models.Order;
using RalmeFen.Models;

namespace RalmeFen.Adapters
{

    public class CurrentOrderAdapter : RecyclerView.Adapter
    {
        private readonly Context _context;
        /// <summary>
        /// Public and read directly by position in OnBindViewHolder, so callers that change it must
        /// keep ItemCount and the bound rows in step.
        /// </summary>
        public readonly List<OrderListAnswer> Answer;

        public CurrentOrderAdapter(Context context, List<OrderListAnswer> answer)
        {
            Answer = answer;
            _context = context;
        }

        /// <summary>
        /// A null list gives zero rows instead of throwing.
        /// </summary>
        public override int ItemCount => Answer?.Count ?? 0;

        /// <summary>
        /// Each position is its own view type, so RecyclerView only reuses a holder for the same
        /// position it was first bound to.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }

        public event EventHandler<int> ItemClick;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var currentHolder = holder as CurrentOrderItemHolder;

            // Holders of any other type are left untouched.
            if (null == currentHolder) return;

            var answer = Answer[position];
            if(null == answer) return;

            // The last status entry is treated as the current one; a null or empty status list
            // gives null, which shows an empty label and leaves the badge's default colour.
            var status = answer.Status?.LastOrDefault();
            
            currentHolder.Status.Text = status?.Name ?? string.Empty;
            currentHolder.CityA.Text = answer.From.Name;
            currentHolder.CityB.Text = answer.To.Name;
            currentHolder.CompanyA.Text = answer.Sender?.Short_name;
            currentHolder.CompanyB.Text = answer.Recipient?.Short_name;
            currentHolder.Date.Visibility = ViewStates.Gone;
            currentHolder.Number.Text = answer.Cargo_number;
            FontHelper.SetFont(currentHolder.Number, _context);
            var payment = answer.Payment;
            currentHolder.Payment.Text = payment?.Name;
            // "N" with a fresh NumberFormatInfo uses two decimals; for example 1500 formats as "1
            // 500,00" and becomes "1 500", while 1234.5 stays "1 234,50". A null price
            // short-circuits the whole chain to null, so only the space and the currency text
            // remain.
            currentHolder.Price.Text = answer.Price?.ToString("N", new NumberFormatInfo
            {
                NumberDecimalSeparator = ",",
                NumberGroupSeparator = " "
            }).Replace(",00", "").Replace(".00", "") + " " + new CurrencyCodeFormat(answer.Currency_code);
            // Colours are applied after the texts, using the same status and payment objects that
            // were shown.
            SetStatusColor(status, currentHolder.Status);
            SetPaymentColor(payment, currentHolder.Payment);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.currentOrder_recycler_item, parent, false);
            // The status label's marquee only scrolls while the view is selected, which is why
            // Selected is set here.
            var holder = new CurrentOrderItemHolder(itemView, OnClick)
            {
                Status =
                {
                    Ellipsize = TextUtils.TruncateAt.Marquee,
                    Selected = true
                }
            };
            // A long press copies the displayed cargo number.
            holder.Number.LongClick += (sender, args) =>
            {
                CopyHelper.Copy(holder.Number.Text, _context);
            };
            // Position is read when the tap happens, not when the holder is created, so it follows
            // the row's current place.
            holder.Number.Click += (sender, args) => OnClick(holder.Position);
            return holder;
        }

        private void OnClick(int position)
        {
            // With no subscribers the click is ignored.
            ItemClick?.Invoke(this, position);
        }

        private void SetStatusColor(Status status, TextView statusTextView)
        {
            GradientDrawable shape;
            // Context.GetDrawable(int) exists only from Lollipop on; older devices load the same
            // shape through ResourcesCompat.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) {
                shape = (GradientDrawable)_context.GetDrawable(Resource.Drawable.status_shape);
            } else {
                shape = (GradientDrawable)ResourcesCompat.GetDrawable(_context.Resources, Resource.Drawable.status_shape, null);
            }
            // Mutate gives this view its own drawable state, so SetColor does not tint the other
            // rows that share status_shape.
            shape.Mutate();
            // Several codes share the same blue. Any unlisted or null code leaves the shape's
            // default colour.
            switch (status?.Code)
            {
                case "00":
                    shape.SetColor(Color.Rgb(248, 210, 0));
                    break;
                case "01":
                    shape.SetColor(Color.Rgb(72, 209, 225));
                    break;
                case "02":
                    shape.SetColor(Color.ParseColor("#377FC2"));
                    break;
                case "03":
                    shape.SetColor(Color.ParseColor("#377FC2"));
                    break;
                case "04":
                    shape.SetColor(Color.ParseColor("#80D106"));
                    break;
                case "ZZ":
                    shape.SetColor(Color.ParseColor("#E21018"));
                    break;
                case "F1":
                    shape.SetColor(Color.ParseColor("#377FC2"));
                    break;
                case "F2":
                    shape.SetColor(Color.ParseColor("#377FC2"));
                    break;
            }

            statusTextView.Background = shape;
        }

        private void SetPaymentColor(Payment payment, TextView paymentTextView)
        {
            // An unlisted or null payment code leaves the text colour the view already had.
            switch (payment?.Code)
            {
                case "1":
                    paymentTextView.SetTextColor(Color.Rgb(153, 153, 153));
                    break;
                case "2":
                    paymentTextView.SetTextColor(Color.ParseColor("#E21018"));
                    break;
                case "3":
                    paymentTextView.SetTextColor(Color.Rgb(224, 126, 0));
                    break;
            }
        }
    }
}
