// Stand-in for the Android host (Mono.Android): Android.Telephony.TelephonyManager. There is no phone here: the
// device id (IMEI) is the setting ANDROID_DEVICE_ID, or null when it is not set.
namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId { get { return System.Environment.GetEnvironmentVariable("ANDROID_DEVICE_ID"); } }
    }
}
