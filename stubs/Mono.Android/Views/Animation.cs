// Stand-in for Android.Views.ViewPropertyAnimator and Android.Animation.Animator (Mono.Android): animations end after their duration.
using Android.Animation;

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public interface IAnimatorListener
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    sealed class DeviceAnimator : Animator { }
}

namespace Android.Views
{
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        long _duration = 300;
        float? _alpha;
        Animator.IAnimatorListener _listener;

        internal ViewPropertyAnimator(View view) { _view = view; }

        public ViewPropertyAnimator Alpha(float value) { _alpha = value; return this; }
        public ViewPropertyAnimator SetDuration(long duration) { _duration = duration; return this; }
        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener) { _listener = listener; return this; }

        public void Start()
        {
            var alpha = _alpha;
            var listener = _listener;
            var animation = new DeviceAnimator();
            _alpha = null;
            Phone.UiThread.Post(() => listener?.OnAnimationStart(animation));
            // The alpha jumps to its target only when the duration ends, unlike Android, which
            // changes it gradually over the duration.
            Phone.UiThread.PostDelayed(() =>
            {
                if (alpha is float a) _view.Alpha = a;
                listener?.OnAnimationEnd(animation);
            }, _duration);
        }
    }
}
