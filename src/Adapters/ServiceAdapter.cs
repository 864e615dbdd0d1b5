/*
 * Shows an order's services in a RecyclerView, one row per service with its name, price and
 * payer's short name. OnCreateViewHolder inflates a row into a ServiceHolder, which looks up the
 * three text views once, and OnBindViewHolder fills them from the service at that position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Shared.Models.Common;
using Android.Support.V7.Widget;

namespace RalmeFen.Adapters
{
    public class ServiceAdapter : RecyclerView.Adapter
    {
        private readonly Context _context;
        private readonly List<OrderService> _services;

        public ServiceAdapter(Context context, int textViewResourceId, OrderService[] objects)
        {
            _context = context;
            // ToList needs a non-null array, and the copy means later changes to the array do not
            // change the row count.
            _services = objects.ToList();
        }
        
        public override int ItemCount => _services.Count;
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Holders of any other type are left untouched.
            if (!(holder is ServiceHolder serviceHolder))
                return;
            
            var service = _services[position];
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

            serviceHolder.Name.Text = service.Name;
            // The price text comes fully formatted from the service itself.
            serviceHolder.Price.Text = service.GetPrice();
            serviceHolder.Company.Text = service.Payer_short_name;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.service_recycler_item, parent, false);
            return new ServiceHolder(itemView);
        }

        /// <summary>
        /// Ids are simply the positions.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
    }
    
    /// <summary>
    /// Looks up the name, price and company text views once when a row is created, so binding only
    /// sets their text.
    /// </summary>
    public class ServiceHolder : RecyclerView.ViewHolder
    {
        public TextView Name { get; set; }
        public TextView Price { get; set; }
        public TextView Company { get; set; }
        public View ItemView { get; set; }
        
        public ServiceHolder(View itemView) : base(itemView)
        {
            ItemView = itemView;
            Name = itemView.FindViewById<TextView>(Resource.Id.serviceRecyclerItemName);
            Price = itemView.FindViewById<TextView>(Resource.Id.serviceRecyclerItemPrice);
            Company = itemView.FindViewById<TextView>(Resource.Id.serviceRecyclerItemCompany);
        }
    }
}
