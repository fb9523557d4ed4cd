// Stand-in for the Android host (Mono.Android): Android.Widget.TableLayout and TableRow, rows of views.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    /// <summary>
    /// Orientation stays Horizontal here, while Android's TableLayout is always vertical.
    /// </summary>
    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }
        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TableLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TableRow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
