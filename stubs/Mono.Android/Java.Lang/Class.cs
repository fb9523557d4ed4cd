// Stand-in for the Android host (Mono.Android): Java.Lang.Class, the class of an object.
namespace Java.Lang
{
    public sealed class Class : Object
    {
        internal Class(System.Type tipo) { Tipo = tipo; }

        internal System.Type Tipo { get; private set; }
    }
}
