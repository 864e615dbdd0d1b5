/*
 * A ViewPager that passes page selections to one optional listener and remembers the page it last
 * settled on. Every constructor runs Init, which records the starting page and attaches the
 * internal page-change listener. That listener forwards OnPageSelected to whatever listener was
 * last set, and updates the remembered position when a scroll settles on a different page.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Util;

namespace RalmeFen.Adapters
{
    public class ImageZoomViewPager : ViewPager
    {

        private static string TAG = "ImageViewTouchViewPager";

        public static string VIEW_PAGER_OBJECT_TAG = "image#";

        /// <summary>
        /// Updated only when a scroll settles on a page other than the one already stored.
        /// </summary>
        private int _previousPosition;
        private IOnPageSelectedListener _onPageSelectedListener;

        public ImageZoomViewPager(Context context)
            : base(context)
        {
            Init();
        }

        public ImageZoomViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init();
        }

        /// <summary>
        /// Used by the runtime when wrapping an existing Java instance; it still runs Init.
        /// </summary>
        protected ImageZoomViewPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        /// <summary>
        /// Only one listener is kept; a later call replaces the earlier one, and null turns
        /// forwarding off.
        /// </summary>
        public void SetOnPageSelectedListener(IOnPageSelectedListener listener)
        {
            _onPageSelectedListener = listener;
        }
        private void Init()
        {
            _previousPosition = CurrentItem;
            AddOnPageChangeListener(new ImageZoomViewPageOnPageChangeListener(this));
        }

        /// <summary>
        /// Holds the pager so it can read and write the pager's private listener and position
        /// fields.
        /// </summary>
        public class ImageZoomViewPageOnPageChangeListener : ViewPager.SimpleOnPageChangeListener,
            IOnPageSelectedListener
        {
            private readonly ImageZoomViewPager _viewPager;

            public ImageZoomViewPageOnPageChangeListener(ImageZoomViewPager viewPager)
            {
                _viewPager = viewPager;
            }

            public override void OnPageSelected(int position)
            {
                // If no listener has been set, the selection is dropped.
                _viewPager._onPageSelectedListener?.OnPageSelected(position);
            }

            public override void OnPageScrollStateChanged(int state)
            {
                // Example: swiping from page 0 to page 1 reaches the settling state with
                // CurrentItem 1, so the stored position becomes 1; settling back on the same page
                // changes nothing.
                if (state == ScrollStateSettling && _viewPager._previousPosition != _viewPager.CurrentItem)
                {
                    try
                    {
                        _viewPager._previousPosition = _viewPager.CurrentItem;
                    }
                    catch (Java.Lang.ClassCastException)
                    {
                    }
                }
            }

        }

        public interface IOnPageSelectedListener
        {
            void OnPageSelected(int position);
        }
    }
}
