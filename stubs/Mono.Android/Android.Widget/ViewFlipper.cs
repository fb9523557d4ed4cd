// Stand-in for the Android host (Mono.Android): Android.Widget.ViewAnimator and ViewFlipper, a frame that shows one
// child at a time (the animations are only named, not played).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ViewAnimator : FrameLayout
    {
        private int _filhoExibido;

        public ViewAnimator(Context context) : base(context) { }
        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // Only the child on show is visible; going past either end wraps round, as on Android.
        public int DisplayedChild
        {
            get { return _filhoExibido; }
            set
            {
                int quantidade = ChildCount;
                _filhoExibido = quantidade == 0 ? 0 : ((value % quantidade) + quantidade) % quantidade;
                for (int i = 0; i < quantidade; i++)
                    GetChildAt(i).Visibility = i == _filhoExibido ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public void ShowNext() { DisplayedChild = _filhoExibido + 1; }

        public void ShowPrevious() { DisplayedChild = _filhoExibido - 1; }

        public void SetInAnimation(Context context, int resourceID) { }

        public void SetOutAnimation(Context context, int resourceID) { }
    }

    public class ViewFlipper : ViewAnimator
    {
        public ViewFlipper(Context context) : base(context) { }
        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { DisplayedChild = 0; }
        public ViewFlipper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
