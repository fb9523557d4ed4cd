// Stand-in for the Android host (Mono.Android): Android.App.DatePickerDialog, a dialog holding a date picker (month
// counted from 0, as on Android) and the buttons "OK", which hands the date to the listener, and "Cancelar".
using System;
using Android.Content;
using Android.Widget;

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
            DatePicker = new DatePicker(context) { DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth) };
            var ok = new Button(context) { Text = "OK" };
            ok.Click += delegate
            {
                Dismiss();
                if (_callBack != null)
                    _callBack(this, new DateSetEventArgs(DatePicker.DateTime));
            };
            var cancelar = new Button(context) { Text = "Cancelar" };
            cancelar.Click += delegate { Dismiss(); };
            var conteudo = new LinearLayout(context) { Orientation = Orientation.Vertical };
            conteudo.AddView(DatePicker);
            conteudo.AddView(ok);
            conteudo.AddView(cancelar);
            SetContentView(conteudo);
        }

        public DatePicker DatePicker { get; private set; }
    }
}
