// Stand-in for the Android host (Mono.Android): Android.Views.InputMethods.InputMethodManager (with its flags). This
// machine has no on-screen keyboard: the manager only keeps whether the keyboard would be showing.
using System;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instancia = new InputMethodManager();

        public bool TecladoVisivel { get; private set; }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            bool estava = TecladoVisivel;
            TecladoVisivel = false;
            return estava;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { TecladoVisivel = !TecladoVisivel; }
    }
}
