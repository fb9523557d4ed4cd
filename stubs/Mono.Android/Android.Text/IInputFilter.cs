// Stand-in for the Android host (Mono.Android): Android.Text.IInputFilter, which checks each edit of an EditText;
// a null answer keeps the typed text.
using Java.Lang;

namespace Android.Text
{
    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }
}
