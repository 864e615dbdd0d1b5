/*
 * Renders a flat list that mixes group headings and order files in a RecyclerView. Each entry in
 * Data is either a string, drawn as a group title, or an OrderFile, drawn as a document title or a
 * decoded photo. Any other entry leaves its row cleared. Every bind first resets the recycled
 * holder, then shows only the views that entry needs, and hides the divider under the last row of
 * each group. Row clicks raise OnClicked with the holder's current model, which is null for
 * heading rows.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Graphics;
using Android.Util;
using Shared.Models.Order;
using Shared.Models.Common;
using Microsoft.AppCenter.Crashes;
using Exception = System.Exception;

namespace RalmeFen.Activity.CurrentOrdersItemFiles.Components
{
    public class OrderFilesAdapter: RecyclerView.Adapter
    {
        /// <summary>
        /// A mixed list in which strings are headings and OrderFile instances are file rows. Only
        /// SetData replaces it.
        /// </summary>
        public List<object> Data { get; private set; }

        /// <summary>
        /// Starts with an empty delegate, so the event is never null, even before anyone
        /// subscribes.
        /// </summary>
        public event Action<OrderFile> OnClicked = delegate { };

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            OrderFilesViewHolder viewHolder = holder as OrderFilesViewHolder;
            if (viewHolder == null)
                return;

            // A recycled holder still shows the previous row's views and model, so it is reset
            // before this row is drawn.
            viewHolder.ClearData();

            object itemObject = Data[position];
            if (itemObject is string text)
            {
                viewHolder.ViewForGroupTitle.Text = text;
                viewHolder.ViewForGroupTitle.Visibility = ViewStates.Visible;

                // A heading row never has a divider, and its Model stays null from ClearData, so a
                // click on it reports null.
                viewHolder.ItemView.FindViewById<View>(Resource.Id.divider).Visibility = ViewStates.Gone;

                return;
            }
            
            if (!(itemObject is OrderFile orderFile))
                return;

            switch (orderFile.Type)
            {
                case OrderFileType.Document:
                    DocumentForm documentForm = orderFile.Document;
                    viewHolder.ViewForTitle.Text = documentForm.Type_name ?? "";
                    viewHolder.IconAndTitle.Visibility = ViewStates.Visible;
                    break;
                case OrderFileType.Photo:
                    string data = orderFile.Photo.Data;
                    // Photo data comes as a Base64 string, and the bitmap is built from the
                    // decoded bytes.
                    byte[] imageBytes = Base64.Decode(data, Base64Flags.Default);
                    try
                    {
                        // If decoding or showing the bitmap throws, the exception is reported to
                        // App Center and the image stays hidden, because its visibility is set
                        // only after success.
                        Bitmap bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                        viewHolder.ViewForImage.SetImageBitmap(bitmap);
                        viewHolder.ViewForImage.Visibility = ViewStates.Visible;
                    } catch(Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                    break;
            }


            viewHolder.Model = orderFile;


            // Example: for Data = ["Документы", d1, d2, "Фотографии", p1], d2 at position 2 is
            // followed by a string and p1 at position 4 is last, so both lose their divider; d1
            // keeps it.
            var isLastItem = position == Data.Count - 1;
            var isLastElementInGroup = !isLastItem && Data[position + 1] is string;
            if (isLastItem || isLastElementInGroup)
            {
                viewHolder.ItemView.FindViewById<View>(Resource.Id.divider).Visibility = ViewStates.Gone;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.recycler_current_orders_item_files, parent, false);

            OrderFilesViewHolder viewHolder = new OrderFilesViewHolder(itemView);
            // The lambda captures this holder, so a click reports whichever model was bound into
            // it most recently, not the one it had when it was created.
            itemView.Click += (obj, e) => { OnClicked?.Invoke(viewHolder.Model); };

            return viewHolder;
        }

        /// <summary>
        /// Replaces the whole list and redraws every row, with no diffing.
        /// </summary>
        public void SetData(List<object> data)
        {
            Data = data;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Before the first SetData, Data is null and the list shows zero rows.
        /// </summary>
        public override int ItemCount => Data?.Count ?? 0;
    }
}
