// Stand-in for the Android host (Mono.Android): Java.Util.Locale, the language of the current .NET culture.
namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private Locale(string language) { Language = language; }

        public static Locale Default { get { return new Locale(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName); } }

        public string Language { get; private set; }
    }
}
