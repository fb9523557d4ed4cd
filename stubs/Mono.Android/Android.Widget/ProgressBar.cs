// Stand-in for the Android host (Mono.Android): Android.Widget.ProgressBar, a bar holding its progress (from 0 to max)
// or turning without end when indeterminate.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ProgressBar : View
    {
        private int _maximo = 100;
        private int _progresso;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            if (attrs != null)
                Indeterminate = attrs.GetAttributeValue(LayoutInflater.NsAndroid, "indeterminate") == "true";
        }

        public ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool Indeterminate { get; set; }

        // A lower max brings the progress down to it.
        public int Max
        {
            get { return _maximo; }
            set
            {
                _maximo = Math.Max(value, 0);
                _progresso = Math.Min(_progresso, _maximo);
            }
        }

        // Kept between 0 and max; an indeterminate bar has none.
        public int Progress
        {
            get { return Indeterminate ? 0 : _progresso; }
            set
            {
                if (!Indeterminate)
                    _progresso = Math.Max(0, Math.Min(value, _maximo));
            }
        }
    }
}
