// Stand-in for the Android host (Mono.Android): Java.Lang.Object, the base of the Java-bound types.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }

        public Class Class { get { return new Class(); } }

        // The managed object of a Java reference; a null reference has none.
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            if (handle == IntPtr.Zero)
                return null;
            throw new NotSupportedException("there is no Java VM to hold Java references");
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }

        // As in Mono.Android, plain values pass to and from Java objects (a tag, an item) boxed in their Java type.
        public static implicit operator Object(string value) { return value == null ? null : new String(value); }

        public static implicit operator Object(int value) { return new Integer(value); }

        public static implicit operator Object(Object[] value) { return value == null ? null : new Matriz(value); }

        public static explicit operator int(Object value) { return ((Integer)value).IntValue(); }

        public static explicit operator string(Object value) { return value == null ? null : value.ToString(); }

        public static explicit operator Object[](Object value) { return value == null ? null : ((Matriz)value).Itens; }

        private class Matriz : Object
        {
            internal readonly Object[] Itens;

            internal Matriz(Object[] itens) { Itens = itens; }
        }
    }
}
