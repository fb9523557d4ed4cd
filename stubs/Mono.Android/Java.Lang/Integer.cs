// Stand-in for the Android host (Mono.Android): Java.Lang.Integer and Java.Lang.Boolean, boxed values.
namespace Java.Lang
{
    public sealed class Integer : Object
    {
        private readonly int _valor;

        public Integer(int value) { _valor = value; }

        public int IntValue() { return _valor; }

        public override string ToString() { return _valor.ToString(); }

        public override bool Equals(object obj) { return obj is Integer && ((Integer)obj)._valor == _valor; }

        public override int GetHashCode() { return _valor; }

    }

    public sealed class Boolean : Object
    {
        public static readonly Boolean True = new Boolean(true);
        public static readonly Boolean False = new Boolean(false);

        private readonly bool _valor;

        public Boolean(bool value) { _valor = value; }

        public bool BooleanValue() { return _valor; }

        public override string ToString() { return _valor ? "true" : "false"; }
    }
}
