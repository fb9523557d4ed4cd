// Stand-in for the Android host (Mono.Android): Android.Widget.LinearLayout (with its LayoutParams and Orientation), a group of views in a row or column.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }

        /// <summary>
        /// Starts at 0 here, unlike Android, where a LinearLayout starts with start and top
        /// gravity.
        /// </summary>
        public GravityFlags Gravidade { get; private set; }

        public void SetGravity(GravityFlags gravity) { Gravidade = gravity; }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public float Weight { get; set; }

            /// <summary>
            /// Starts at 0 here, unlike Android's -1 for a new LayoutParams.
            /// </summary>
            public GravityFlags Gravity { get; set; }
        }
    }
}
