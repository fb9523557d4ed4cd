// Stand-in for the Android host (Mono.Android): Android.Widget.DatePicker, a view holding a date (today until one is set).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { DateTime = DateTime.Today; }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { DateTime = DateTime.Today; }
        public DatePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { DateTime = DateTime.Today; }
        public DatePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { DateTime = DateTime.Today; }

        public DateTime DateTime { get; set; }
    }
}
