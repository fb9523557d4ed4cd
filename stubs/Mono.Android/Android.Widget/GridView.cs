// Stand-in for the Android host (Mono.Android): Android.Widget.GridView, a list of the item views that its adapter
// gives, laid out in columns.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public GridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int NumColumns { get; private set; }

        public void SetNumColumns(int numColumns) { NumColumns = numColumns; }
    }
}
