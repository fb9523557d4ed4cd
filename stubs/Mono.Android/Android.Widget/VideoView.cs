// Stand-in for the Android host (Mono.Android): Android.Widget.VideoView, a view holding the address of its video;
// there is no media playback here, so nothing plays, as on a phone without a video decoder.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class VideoView : View
    {
        public VideoView(Context context) : base(context) { }
        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public VideoView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public VideoView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Android.Net.Uri UriVideo { get; private set; }

        public void SetVideoURI(Android.Net.Uri uri) { UriVideo = uri; }

        public void Start() { }
    }
}
