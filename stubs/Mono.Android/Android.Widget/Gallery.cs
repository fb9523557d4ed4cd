// Stand-in for the Android host (Mono.Android): Android.Widget.Gallery, a row of the item views that its adapter
// gives, with one selected.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class Gallery : AbsSpinner
    {
        public Gallery(Context context) : base(context) { }
        public Gallery(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Gallery(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public Gallery(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
