// Stand-in for the Android host (Mono.Android): Android.Text.AfterTextChangedEventArgs, the text after a change.
using System;

namespace Android.Text
{
    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(SpannableStringBuilder editable) { Editable = editable; }

        public SpannableStringBuilder Editable { get; private set; }
    }
}
