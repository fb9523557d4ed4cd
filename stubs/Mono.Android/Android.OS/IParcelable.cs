// Stand-in for the Android host (Mono.Android): Android.OS.IParcelable, a value that an intent or bundle can carry.
namespace Android.OS
{
    public interface IParcelable
    {
    }
}
