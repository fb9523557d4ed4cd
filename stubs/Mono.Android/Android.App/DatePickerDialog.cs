// Stand-in for the Android host (Mono.Android): Android.App.DatePickerDialog, a dialog holding a date (month counted
// from 0, as on Android) and the listener that its OK button calls.
using System;
using Android.Content;

namespace Android.App
{
    public class DatePickerDialog : Dialog
    {
        private readonly EventHandler<DateSetEventArgs> _callBack;

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }

            public DateTime Date { get; private set; }
        }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            _callBack = callBack;
            Data = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public DateTime Data { get; private set; }
    }
}
