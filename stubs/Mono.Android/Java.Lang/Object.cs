// Stand-in for the Android host (Mono.Android): Java.Lang.Object, the base of the Java-bound types. Its Handle is the
// reference that JNIEnv (Android.Runtime) and GetObject take: a number given to the object when first asked for.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer) { _handle = handle; }

        private static readonly Dictionary<IntPtr, object> _referencias = new Dictionary<IntPtr, object>();
        private IntPtr _handle;

        public IntPtr Handle
        {
            get
            {
                lock (_referencias)
                    if (_handle == IntPtr.Zero)
                        _handle = Referencia(this);
                return _handle;
            }
        }

        public Class Class { get { return new Class(GetType()); } }

        // A new reference to the value (an object, a method), for JNIEnv.
        internal static IntPtr Referencia(object valor)
        {
            lock (_referencias)
            {
                IntPtr referencia = new IntPtr(_referencias.Count + 1);
                _referencias[referencia] = valor;
                return referencia;
            }
        }

        // The value of a reference; null for the null reference.
        internal static object Valor(IntPtr handle)
        {
            lock (_referencias)
            {
                object valor;
                if (handle != IntPtr.Zero && !_referencias.TryGetValue(handle, out valor))
                    throw new ArgumentException("not a reference: " + handle);
                return handle == IntPtr.Zero ? null : _referencias[handle];
            }
        }

        // The managed object of a Java reference; a null reference has none.
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            return (T)Valor(handle);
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
