// Stand-in for the Android host (Mono.Android): Java.Util.UUID, a universally unique id.
namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly System.Guid _valor;

        private UUID(System.Guid valor) { _valor = valor; }

        public static UUID FromString(string name) { return new UUID(System.Guid.Parse(name)); }

        public override string ToString() { return _valor.ToString(); }
    }
}
