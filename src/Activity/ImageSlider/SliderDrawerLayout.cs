/*
 * Drawer layout that catches IllegalArgumentException thrown while deciding whether to intercept a
 * touch, so the touch does not crash the app.
 */
using Android.Content;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;

namespace RalmeFen.Activity.ImageSlider
{
    public class SliderDrawerLayout : DrawerLayout
    {
        public SliderDrawerLayout(Context context) : base(context)
        {
        }

        public SliderDrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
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
                // Returning false leaves the event uncaptured, so it goes on to child views; the
                // stack trace goes to the log.
                ex.PrintStackTrace();
                return false;
            }
        }
    }
}
