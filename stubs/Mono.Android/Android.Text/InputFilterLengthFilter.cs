// Stand-in for the Android host (Mono.Android): Android.Text.InputFilterLengthFilter (InputFilter.LengthFilter), which
// keeps a text within a maximum length by cutting what is typed.
using Java.Lang;

namespace Android.Text
{
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        private readonly int _maximo;

        public InputFilterLengthFilter(int max) { _maximo = max; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int resta = _maximo - (dest.Length() - (dend - dstart));
            if (resta <= 0)
                return new Java.Lang.String("");
            if (resta >= end - start)
                return null;
            return new SpannableStringBuilder(source, start, start + resta);
        }
    }
}
