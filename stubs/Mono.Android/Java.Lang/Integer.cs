// Stand-in for the Android host (Mono.Android): Java.Lang.Integer and Java.Lang.Boolean, boxed values.
using System;

namespace Java.Lang
{
    // As in Mono.Android, Convert.ToInt32 and its kin read the boxed value (IConvertible).
    public sealed class Integer : Object, IConvertible
    {
        private readonly int _valor;

        public Integer(int value) { _valor = value; }

        public int IntValue() { return _valor; }

        public override string ToString() { return _valor.ToString(); }

        public override bool Equals(object obj) { return obj is Integer && ((Integer)obj)._valor == _valor; }

        public override int GetHashCode() { return _valor; }

        TypeCode IConvertible.GetTypeCode() { return TypeCode.Int32; }
        bool IConvertible.ToBoolean(IFormatProvider provider) { return Convert.ToBoolean(_valor, provider); }
        byte IConvertible.ToByte(IFormatProvider provider) { return Convert.ToByte(_valor, provider); }
        char IConvertible.ToChar(IFormatProvider provider) { return Convert.ToChar(_valor, provider); }
        DateTime IConvertible.ToDateTime(IFormatProvider provider) { return Convert.ToDateTime(_valor, provider); }
        decimal IConvertible.ToDecimal(IFormatProvider provider) { return Convert.ToDecimal(_valor, provider); }
        double IConvertible.ToDouble(IFormatProvider provider) { return Convert.ToDouble(_valor, provider); }
        short IConvertible.ToInt16(IFormatProvider provider) { return Convert.ToInt16(_valor, provider); }
        int IConvertible.ToInt32(IFormatProvider provider) { return _valor; }
        long IConvertible.ToInt64(IFormatProvider provider) { return _valor; }
        sbyte IConvertible.ToSByte(IFormatProvider provider) { return Convert.ToSByte(_valor, provider); }
        float IConvertible.ToSingle(IFormatProvider provider) { return _valor; }
        string IConvertible.ToString(IFormatProvider provider) { return _valor.ToString(provider); }
        object IConvertible.ToType(Type conversionType, IFormatProvider provider) { return Convert.ChangeType(_valor, conversionType, provider); }
        ushort IConvertible.ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(_valor, provider); }
        uint IConvertible.ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(_valor, provider); }
        ulong IConvertible.ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(_valor, provider); }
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
