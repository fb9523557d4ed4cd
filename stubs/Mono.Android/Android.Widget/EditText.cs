// Stand-in for the Android host (Mono.Android): Android.Widget.EditText, an editable text with its selection.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public void SelectAll() { SetSelection(0, Text.Length); }

        /// <summary>
        /// Types the text key by key at the selection, as the keyboard does (the input filters
        /// see each key).
        /// </summary>
        public void Digita(string texto)
        {
            foreach (char tecla in texto)
                Substitui(SelectionStart, SelectionEnd, tecla.ToString());
        }

        internal override void AposAlterar(int cursor)
        {
            SelectionStart = SelectionEnd = System.Math.Min(cursor, Text.Length);
        }

        public void SetSelection(int index) { SetSelection(index, index); }

        public void SetSelection(int start, int stop)
        {
            if (start < 0 || start > Text.Length || stop < 0 || stop > Text.Length)
                throw new Java.Lang.IndexOutOfBoundsException("setSpan (" + start + " ... " + stop + ") ends beyond length " + Text.Length);
            SelectionStart = start;
            SelectionEnd = stop;
        }
    }
}
