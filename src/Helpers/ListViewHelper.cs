/*
 * Sets a ListView's or RecyclerView's height to the sum of its rows' measured heights, getting
 * each row from the adapter, then requests a new layout.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace RalmeFen.Helpers
{
    public static class ListViewHelper
    {
        public static void SetListViewHeightBasedOnChildren(this ListView listView, int addition = 0)
        {
            var listAdapter = listView.Adapter;
            if (listAdapter == null)
                return;

            // The list's width is passed with UNSPECIFIED mode.
            var childWidth = View.MeasureSpec.MakeMeasureSpec(listView.Width, MeasureSpecMode.Unspecified);
            var totalHeight = 0;
            View view = null;
            for (var i = 0; i < listAdapter.Count; i++)
            {
                // Passing back the previous view lets the adapter reuse one row view for every
                // measurement.
                view = listAdapter.GetView(i, view, listView);
                if (i == 0)
                    view.LayoutParameters = new ViewGroup.LayoutParams(childWidth, ViewGroup.LayoutParams.WrapContent);

                // A height spec of 0 means UNSPECIFIED with size 0, so each row reports its
                // natural height.
                view.Measure(childWidth, 0);
                totalHeight += view.MeasuredHeight;
            }

            var layoutParams = listView.LayoutParameters;
            // Example: rows of 40, 50 and 60 px with divider 2 and addition 10 give 150 + 2×2 + 10
            // = 164.
            layoutParams.Height = totalHeight + listView.DividerHeight * (listAdapter.Count - 1) + addition;
            listView.LayoutParameters = layoutParams;
            listView.RequestLayout();
        }

        public static void SetListViewHeightBasedOnChildren(RecyclerView recyclerView)
        {
            var adapter = recyclerView.GetAdapter();
            if (adapter == null)
                return;

            var childWidth = View.MeasureSpec.MakeMeasureSpec(recyclerView.Width, MeasureSpecMode.Unspecified);
            var totalHeight = 0;

            for (var i = 0; i < adapter.ItemCount; i++)
            {
                // On-screen rows reuse their bound holder; off-screen rows get a fresh holder that
                // is created and bound just for measuring.
                var holder = recyclerView.FindViewHolderForAdapterPosition(i);
                if (holder == null)
                {
                    holder = adapter.OnCreateViewHolder(recyclerView, adapter.GetItemViewType(i));
                    adapter.OnBindViewHolder(holder, i);
                }
                if (holder != null)
                {
                    var view = holder.ItemView;
                    if (i == 0)
                        view.LayoutParameters = new ViewGroup.LayoutParams(childWidth, ViewGroup.LayoutParams.WrapContent);

                    view.Measure(childWidth, 0);
                    totalHeight += view.MeasuredHeight;
                }
            }

            var layoutParams = recyclerView.LayoutParameters;
            // Unlike the ListView version, no divider height or addition is included.
            layoutParams.Height = totalHeight;
            recyclerView.LayoutParameters = layoutParams;
            recyclerView.RequestLayout();
        }

    }
}
