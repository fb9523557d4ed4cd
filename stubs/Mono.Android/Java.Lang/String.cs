// Stand-in for the Android host (Mono.Android): Java.Lang.ICharSequence and Java.Lang.String, held as .NET strings.
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public class String : Object, ICharSequence
    {
        private readonly string _valor;

        public String(string valor) { _valor = valor ?? ""; }

        public int Length() { return _valor.Length; }
        /// <summary>
        /// An index out of range throws .NET's IndexOutOfRangeException here, not Java's
        /// StringIndexOutOfBoundsException.
        /// </summary>
        public char CharAt(int index) { return _valor[index]; }
        public override string ToString() { return _valor; }
        public IEnumerator<char> GetEnumerator() { return _valor.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
