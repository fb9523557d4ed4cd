// Stand-in for the Android host (Mono.Android): Android.Provider.MediaStore, the names of the camera and sound recorder
// intents, which the phone's own apps answer (Android.App.AppsDoTelefone).
namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";

        public sealed class Audio : Java.Lang.Object
        {
            public sealed class Media : Java.Lang.Object
            {
                public const string RecordSoundAction = "android.provider.MediaStore.RECORD_SOUND";
            }
        }
    }
}
