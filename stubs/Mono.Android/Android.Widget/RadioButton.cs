// Stand-in for the Android host (Mono.Android): Android.Widget.RadioButton, a check box that a RadioGroup keeps alone
// in being checked.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // A tap checks it (it never unchecks it) and, in a RadioGroup, unchecks the others.
        public override void Toggle()
        {
            if (Checked)
                return;
            Checked = true;
            RadioGroup grupo = Pai as RadioGroup;
            for (int i = 0; grupo != null && i < grupo.ChildCount; i++)
                if (grupo.GetChildAt(i) is RadioButton && grupo.GetChildAt(i) != this)
                    ((RadioButton)grupo.GetChildAt(i)).Checked = false;
        }
    }
}
