// Stand-in for the Android host (Mono.Android): Android.Text.Method.NumberKeyListener, an input filter that keeps
// only the characters its subclass accepts.
using System.Linq;
using Java.Lang;

namespace Android.Text.Method
{
    public abstract class NumberKeyListener : Java.Lang.Object, IInputFilter
    {
        protected abstract char[] GetAcceptedChars();

        public abstract InputTypes InputType { get; }

        // Null (keep the edit) when every typed character is accepted, else the typed text without the others.
        public virtual ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            char[] aceitos = GetAcceptedChars();
            string digitado = source.ToString().Substring(start, end - start);
            string filtrado = new string(digitado.Where(c => aceitos.Contains(c)).ToArray());
            return filtrado == digitado ? null : new Java.Lang.String(filtrado);
        }
    }
}
