// Stand-in for the Android host (Mono.Android): Android.Widget.TimePicker, a view holding an hour and minute (the
// time it was made until they are set) and whether it shows 24 hours.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class TimePicker : FrameLayout
    {
        private Java.Lang.Integer _hora = new Java.Lang.Integer(DateTime.Now.Hour);
        private Java.Lang.Integer _minuto = new Java.Lang.Integer(DateTime.Now.Minute);

        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TimePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public TimePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Java.Lang.Integer CurrentHour
        {
            get { return _hora; }
            set
            {
                if ((int)value < 0 || (int)value > 23)
                    throw new Java.Lang.IllegalArgumentException("hour " + value);
                _hora = value;
            }
        }

        public Java.Lang.Integer CurrentMinute
        {
            get { return _minuto; }
            set
            {
                if ((int)value < 0 || (int)value > 59)
                    throw new Java.Lang.IllegalArgumentException("minute " + value);
                _minuto = value;
            }
        }

        /// <summary>
        /// Starts false here, unlike Android, which starts from the device's 24-hour setting.
        /// </summary>
        public bool Is24HourView { get; private set; }

        public void SetIs24HourView(Java.Lang.Boolean is24HourView) { Is24HourView = is24HourView.BooleanValue(); }
    }
}
