// Stand-in for the Android host (Mono.Android): Android.Media.MediaPlayer. There is no media playback here, so Create
// finds nothing it can play and returns null, as on Android when the media cannot be opened.
using Android.Content;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        private MediaPlayer() { }

        public static MediaPlayer Create(Context context, Android.Net.Uri uri) { return null; }

        public void Start() { }

        public void Stop() { }
    }
}
