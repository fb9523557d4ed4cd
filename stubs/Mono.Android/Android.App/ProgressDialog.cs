// Stand-in for the Android host (Mono.Android): Android.App.ProgressDialog, a dialog that shows a wait message.
using Android.Content;

namespace Android.App
{
    public class ProgressDialog : Dialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public string Message { get; private set; }

        public void SetMessage(string message) { Message = message; }
    }
}
