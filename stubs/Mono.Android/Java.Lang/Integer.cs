// Stand-in for the Android host (Mono.Android): Java.Lang.Integer and Java.Lang.Boolean, boxed values.
namespace Java.Lang
{
    // As in Mono.Android, an Integer converts like the int it holds (Convert.ToInt32 of a view's Tag).
    public sealed class Integer : Object, System.IConvertible
    {
        private readonly int _valor;

        public Integer(int value) { _valor = value; }

        public int IntValue() { return _valor; }

        public override string ToString() { return _valor.ToString(); }

        public override bool Equals(object obj) { return obj is Integer && ((Integer)obj)._valor == _valor; }

        public override int GetHashCode() { return _valor; }

        private System.IConvertible Valor { get { return _valor; } }
        public System.TypeCode GetTypeCode() { return System.TypeCode.Int32; }
        public bool ToBoolean(System.IFormatProvider p) { return Valor.ToBoolean(p); }
        public byte ToByte(System.IFormatProvider p) { return Valor.ToByte(p); }
        public char ToChar(System.IFormatProvider p) { return Valor.ToChar(p); }
        public System.DateTime ToDateTime(System.IFormatProvider p) { return Valor.ToDateTime(p); }
        public decimal ToDecimal(System.IFormatProvider p) { return Valor.ToDecimal(p); }
        public double ToDouble(System.IFormatProvider p) { return Valor.ToDouble(p); }
        public short ToInt16(System.IFormatProvider p) { return Valor.ToInt16(p); }
        public int ToInt32(System.IFormatProvider p) { return _valor; }
        public long ToInt64(System.IFormatProvider p) { return _valor; }
        public sbyte ToSByte(System.IFormatProvider p) { return Valor.ToSByte(p); }
        public float ToSingle(System.IFormatProvider p) { return _valor; }
        public string ToString(System.IFormatProvider p) { return _valor.ToString(p); }
        public object ToType(System.Type t, System.IFormatProvider p) { return Valor.ToType(t, p); }
        public ushort ToUInt16(System.IFormatProvider p) { return Valor.ToUInt16(p); }
        public uint ToUInt32(System.IFormatProvider p) { return Valor.ToUInt32(p); }
        public ulong ToUInt64(System.IFormatProvider p) { return Valor.ToUInt64(p); }

    }

    /// <summary>
    /// Unlike Java, Boolean here keeps reference equality: new Boolean(true) does not equal
    /// Boolean.True, and its hash code does not follow the value.
    /// </summary>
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
