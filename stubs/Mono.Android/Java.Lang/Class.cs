// Stand-in for the Android host (Mono.Android): Java.Lang.Class, the class of an object.
namespace Java.Lang
{
    public sealed class Class : Object
    {
        internal Class() { }
    }
}
