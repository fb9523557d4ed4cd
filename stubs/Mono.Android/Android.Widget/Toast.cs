// Stand-in for the Android host (Mono.Android): Android.Widget.Toast; a shown toast is kept as the last one shown.
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private Toast(string text) { Text = text; }

        /// <summary>
        /// The toast shown last.
        /// </summary>
        public static Toast Ultimo { get; internal set; }

        public string Text { get; private set; }


        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text); }

        public void SetText(string s) { Text = s; }

        public void Show() { Ultimo = this; }

        // A toast cancelled while shown goes off the screen.
        public void Cancel()
        {
            if (Ultimo == this)
                Ultimo = null;
        }
    }
}
