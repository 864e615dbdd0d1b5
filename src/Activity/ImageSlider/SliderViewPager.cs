/*
 * View pager that catches IllegalArgumentException raised while deciding whether to intercept a
 * touch.
 */
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace RalmeFen.Activity.ImageSlider
{
    public class SliderViewPager : ViewPager
    {
        public SliderViewPager(Context context) : base(context)
        {
        }

        public SliderViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            try
            {
                return base.OnInterceptTouchEvent(ev);
            }
            catch (Java.Lang.IllegalArgumentException ex)
            {
                // The trace is logged and false is returned, so the pager does not take this event
                // and children receive it.
                ex.PrintStackTrace();
                return false;
            }
        }
    }
}
