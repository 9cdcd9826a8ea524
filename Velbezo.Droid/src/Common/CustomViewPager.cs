/*
 * A ViewPager whose swiping can be switched off. While disabled, both touch overrides return
 * false, so the pager neither consumes nor intercepts touches and the page cannot change by
 * swiping.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace Velbezo.Droid.Common
{
    /// <summary />
    public class CustomViewPager(Context context, IAttributeSet attrs) : ViewPager(context, attrs)
    {
        /// <summary />
        public bool IsEnabled { get; set; } = true;

        /// <summary />
        public override bool OnTouchEvent(MotionEvent e)
        {
            // The && short-circuits, so the base pager never sees the event while disabled.
            return IsEnabled && base.OnTouchEvent(e);
        }

        /// <summary />
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return IsEnabled && base.OnInterceptTouchEvent(ev);
        }

        /// <summary />
        public void SetPagingEnabled(bool isEnabled) => IsEnabled = isEnabled;
    }
}
