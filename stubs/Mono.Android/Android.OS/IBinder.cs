// Stand-in for the Android host (Mono.Android): Android.OS.IBinder, the token of a window.
namespace Android.OS
{
    public interface IBinder
    {
    }
}
