// Stand-in for the Android host (Mono.Android): Android.Widget.ZoomControls, the zoom in and zoom out buttons, each
// calling its listeners when pressed.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class ZoomControls : LinearLayout
    {
        private readonly Button _mais;
        private readonly Button _menos;

        public ZoomControls(Context context) : this(context, null) { }

        public ZoomControls(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _mais = new Button(context) { Text = "+" };
            _menos = new Button(context) { Text = "-" };
            _mais.Click += (s, e) => { if (ZoomInClick != null) ZoomInClick(this, e); };
            _menos.Click += (s, e) => { if (ZoomOutClick != null) ZoomOutClick(this, e); };
            AddView(_menos);
            AddView(_mais);
        }

        /// <summary>
        /// Unlike Android, a ZoomControls built from a Java reference here gets no buttons, so
        /// neither zoom event can ever fire.
        /// </summary>
        public ZoomControls(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler ZoomInClick;

        public event EventHandler ZoomOutClick;
    }
}
