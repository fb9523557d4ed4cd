// Stand-in for the Android host (Mono.Android): Android.Text.ISpanned and SpannableStringBuilder, held as .NET strings
// (no spans are kept).
using System.Collections;
using System.Collections.Generic;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
    }

    /// <summary>
    /// Unlike Android's builder, this one cannot be edited after it is made and keeps no spans.
    /// </summary>
    public class SpannableStringBuilder : Java.Lang.Object, ISpanned
    {
        private readonly string _texto;

        public SpannableStringBuilder(string text) { _texto = text ?? ""; }

        public SpannableStringBuilder(string text, int start, int end) { _texto = text.Substring(start, end - start); }

        public SpannableStringBuilder(ICharSequence text, int start, int end) : this(text.ToString(), start, end) { }

        public int Length() { return _texto.Length; }
        public char CharAt(int index) { return _texto[index]; }
        public override string ToString() { return _texto; }
        public IEnumerator<char> GetEnumerator() { return _texto.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
