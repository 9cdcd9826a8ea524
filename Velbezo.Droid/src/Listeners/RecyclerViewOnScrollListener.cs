/*
 * Fades a floating view out when a RecyclerView scrolls down and fades it back in when it scrolls
 * up. It can also hide the view two seconds after scrolling stops. A main-looper Handler schedules
 * the delayed hide. The isBusy flag, set when a fade starts and cleared by the animation listener
 * when it ends, causes fade requests made during a running animation to be dropped rather than
 * queued.
 */
using Android.Animation;
using Android.OS;
using Android.Views;
using System;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace Velbezo.Droid.Listeners
{
    /// <summary />
    public class RecyclerViewOnScrollListener : OnScrollListener
    {
        private readonly View _view;
        private readonly bool _hideOnIdle;
        private Handler handler = new(Looper.MainLooper);
        private Java.Lang.Runnable hideButtonRunnable;
        private bool isBusy;

        /// <summary />
        public RecyclerViewOnScrollListener(View view, bool hideOnIdle = false)
        {
            _view = view;
            _hideOnIdle = hideOnIdle;
            // The runnable is created once so the same instance can be removed from the handler
            // before it is posted again.
            hideButtonRunnable = new(() => SetVisibility(false));
        }

        /// <summary />
        public override void OnScrolled(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int dx, int dy)
        {
            // Hide - Move Down
            if (dy > 50)
            {
                // Only a downward step of more than 50 pixels in one callback hides the view. For
                // example, dy 30 leaves it unchanged, while any negative dy shows it.
                if (_view.Visibility == ViewStates.Visible)
                    SetVisibility(false);
            }
            // Show - Move Up
            else if (dy < 0)
            {
                if (_view.Visibility != ViewStates.Visible)
                {
                    // Drops a hide posted at idle so it cannot fade the view out again shortly
                    // after it reappears.
                    handler.RemoveCallbacks(hideButtonRunnable);
                    SetVisibility(true);
                }
            }
        }

        /// <summary />
        public override void OnScrollStateChanged(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int newState)
        {
            // Idle
            if (_hideOnIdle && newState == ScrollStateIdle)
            {
                if (_view.Visibility == ViewStates.Visible)
                {
                    handler.RemoveCallbacks(hideButtonRunnable);
                    // Removing before posting keeps at most one pending hide, timed from the
                    // latest idle.
                    handler.PostDelayed(hideButtonRunnable, 2000);
                }
            }
        }

        private void SetVisibility(bool isVisible)
        {
            // A request made while a fade is running is ignored, not deferred.
            if (isBusy)
                return;

            isBusy = true;
            if (isVisible)
            {
                // Alpha is set to 0 before the view becomes visible, so it never flashes at full
                // opacity.
                _view.Alpha = 0;
                _view.Visibility = ViewStates.Visible;
                _view.Animate().Alpha(1).SetDuration(400).SetListener(new VisibilityAnimationListener(this, ViewStates.Visible));
            }
            else
            {
                _view.Alpha = 1;
                // The view stays Visible while fading out. The listener sets it to Gone only when
                // the animation ends.
                _view.Animate().Alpha(0).SetDuration(400).SetListener(new VisibilityAnimationListener(this, ViewStates.Gone));
            }
        }

        private class VisibilityAnimationListener(RecyclerViewOnScrollListener listener, ViewStates visibility) : Java.Lang.Object, Animator.IAnimatorListener
        {
            private readonly RecyclerViewOnScrollListener _listener = listener;
            private readonly ViewStates _visibility = visibility;

            public void OnAnimationCancel(Animator animation) { }

            public void OnAnimationEnd(Animator animation)
            {
                // Clearing the flag here is what allows the next fade. Only the hide listener
                // switches the view to Gone.
                _listener.isBusy = false;
                if (_visibility == ViewStates.Gone)
                    _listener._view.Visibility = ViewStates.Gone;
            }

            public void OnAnimationRepeat(Animator animation) { }

            public void OnAnimationStart(Animator animation) => _listener.isBusy = true;
        }
    }
}
