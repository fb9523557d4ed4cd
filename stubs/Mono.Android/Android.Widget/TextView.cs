// Stand-in for the Android host (Mono.Android): Android.Widget.TextView, a view holding its text.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        private string _texto = "";
        private Color _corTexto;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            if (attrs != null)
                _texto = attrs.GetAttributeValue(LayoutInflater.NsAndroid, "text") ?? "";
        }

        public TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual string Text
        {
            get { return _texto; }
            set { _texto = value ?? ""; }
        }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetTextColor(Color color) { _corTexto = color; }
    }
}
