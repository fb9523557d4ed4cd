// Stand-in for the Android host (Mono.Android): Android.App.Dialog, a window over the activity; it keeps its views
// and stays in the list of open dialogs from Show to Dismiss.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        internal static readonly List<Dialog> _abertos = new List<Dialog>();

        private readonly Context _contexto;
        private readonly Window _janela;
        private bool _cancelavel = true;
        private bool _criado;

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int theme)
        {
            _contexto = context;
            _janela = new Window(context, null);
        }

        /// <summary>
        /// The dialogs on screen, the last shown last.
        /// </summary>
        public static IList<Dialog> Abertos { get { lock (_abertos) return _abertos.ToArray(); } }

        public Context Context { get { return _contexto; } }

        public Window Window { get { return _janela; } }

        public bool IsShowing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void SetContentView(int layoutResID) { _janela.SetContentView(layoutResID); }

        public virtual void SetContentView(View view) { _janela.SetContentView(view); }

        public View FindViewById(int id) { return _janela.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public void SetCancelable(bool flag) { _cancelavel = flag; }

        // There is no touch outside a dialog here.
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public string Title { get; private set; }

        public void SetTitle(string title) { Title = title; }

        protected virtual void OnStop() { }

        public virtual Bundle OnSaveInstanceState() { return new Bundle(); }

        public virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }

        public virtual bool OnSearchRequested() { return false; }

        // The back key closes the dialog only when it is cancelable.
        public virtual void OnBackPressed()
        {
            if (_cancelavel)
                Dismiss();
        }

        public virtual void Show()
        {
            if (!_criado)
            {
                _criado = true;
                OnCreate(null);
            }
            IsShowing = true;
            lock (_abertos)
            {
                _abertos.Remove(this);
                _abertos.Add(this);
            }
        }

        // A dialog that goes off the screen is stopped.
        public void Dismiss()
        {
            bool mostrava = IsShowing;
            IsShowing = false;
            lock (_abertos)
                _abertos.Remove(this);
            if (mostrava)
                OnStop();
        }

        public void Cancel() { Dismiss(); }
    }
}
