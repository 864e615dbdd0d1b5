/*
 * An ExpandableListView that measures itself at the full height of its content instead of a height
 * capped by its parent. The constructors pass straight to the base, and only OnMeasure changes
 * behaviour.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Android.Content.Res;

namespace RalmeFen.Models
{
    public class ExpandableList : ExpandableListView
    {
        public ExpandableList(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ExpandableList(Context context) : base(context)
        {
        }

        public ExpandableList(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExpandableList(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ExpandableList(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // AtMost with a very large size lets the list measure all its rows. The shift by two
            // keeps the size clear of the two high bits that MeasureSpec uses for the mode:
            // 2147483647 >> 2 = 536870911.
            int newHeightMeasureSpec =
                MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, newHeightMeasureSpec);

            // Writing the measured height into the layout params makes the parent lay the list out
            // at that fixed height. It needs LayoutParameters to be set already.
            LayoutParameters.Height = MeasuredHeight;
        }
    }
}
