// Stand-in for the Android host (Mono.Android): Android.Text.Method.ITransformationMethod and
// PasswordTransformationMethod, which shows a text as dots.
namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
        Java.Lang.ICharSequence GetTransformationFormatted(Java.Lang.ICharSequence source, Android.Views.View view);
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        private static readonly PasswordTransformationMethod _instancia = new PasswordTransformationMethod();

        public static PasswordTransformationMethod Instance { get { return _instancia; } }

        public Java.Lang.ICharSequence GetTransformationFormatted(Java.Lang.ICharSequence source, Android.Views.View view)
        {
            // A fixed string of bullets; Android's wraps the source and follows its edits.
            return new Java.Lang.String(new string('\u2022', source.Length()));
        }
    }
}
