// Stand-in for the Android host (Mono.Android): Android.Widget.Button, CompoundButton and CheckBox; a compound
// button holds its checked state and tells its listeners when it changes.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class CompoundButton : Button
    {
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; private set; }
        }

        private bool _marcado;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            if (attrs != null)
                _marcado = attrs.GetAttributeValue(LayoutInflater.NsAndroid, "checked") == "true";
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        // The listeners are told only when the state really changes.
        public virtual bool Checked
        {
            get { return _marcado; }
            set
            {
                if (_marcado == value)
                    return;
                _marcado = value;
                if (CheckedChange != null)
                    CheckedChange(this, new CheckedChangeEventArgs(value));
            }
        }

        public virtual void Toggle() { Checked = !Checked; }

        // A tap toggles the state before the click listeners run.
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
