// Stand-in for the Android host (Mono.Android): Android.Text.InputFilterAllCaps (InputFilter.AllCaps), which turns what
// is typed to upper case.
using Java.Lang;

namespace Android.Text
{
    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            string digitado = source.ToString().Substring(start, end - start);
            string maiusculo = digitado.ToUpper();
            return maiusculo == digitado ? null : new Java.Lang.String(maiusculo);
        }
    }
}
