/*
 * Keeps references to the row layout's views, looked up once when the holder is created, plus the
 * OrderFile last bound. ClearData returns it to a blank state: no group title, no icon and title,
 * no image, the divider visible and no model. The adapter calls it before each bind and then turns
 * on only what the entry needs.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Shared.Models.Order;

namespace RalmeFen.Activity.CurrentOrdersItemFiles.Components
{
    public class OrderFilesViewHolder : RecyclerView.ViewHolder
    {
        public TextView ViewForGroupTitle { get; set; }
        public LinearLayout IconAndTitle { get; set; }
        public TextView ViewForTitle { get; set; }
        public ImageView ViewForImage { get; set; }
        /// <summary>
        /// Stays null for heading rows; the adapter's click handler reads it.
        /// </summary>
        public OrderFile Model { get; set; }

        public OrderFilesViewHolder(View itemView) : base(itemView)
        {
            ViewForGroupTitle = itemView.FindViewById<TextView>(Resource.Id.current_orders_item_files_group_title);
            IconAndTitle = itemView.FindViewById<LinearLayout>(Resource.Id.current_orders_item_files_icon_and_title);
            ViewForTitle = itemView.FindViewById<TextView>(Resource.Id.current_orders_item_files_title);
            ViewForImage = itemView.FindViewById<ImageView>(Resource.Id.current_orders_item_files_image);
        }

        public void ClearData()
        {
            ViewForGroupTitle.Text = null;
            ViewForGroupTitle.Visibility = ViewStates.Gone;

            IconAndTitle.Visibility = ViewStates.Gone;
            ViewForTitle.Text = null;

            ViewForImage.SetImageBitmap(null);
            ViewForImage.Visibility = ViewStates.Gone;

            // The divider is looked up by id on each call instead of being kept in a property.
            ItemView.FindViewById<View>(Resource.Id.divider).Visibility = ViewStates.Visible;
            Model = null;
        }
    }
}
