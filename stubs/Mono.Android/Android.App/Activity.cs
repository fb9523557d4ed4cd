// Stand-in for the Android host (Mono.Android): Android.App.Activity. Activities run for real: starting one creates
// the class that the intent names and calls OnCreate, OnStart and OnResume; Finish ends it and hands SetResult to the
// caller's OnActivityResult. As on Android, both happen on the UI thread's queue after the current call returns.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public class Activity : Context
    {
        internal static readonly List<Activity> _pilha = new List<Activity>();

        private Activity _chamador;
        private int _codigoRequisicao = -1;
        private Result _resultado = Result.Canceled;
        private Intent _dadosResultado;
        private Window _janela;
        private MenuLista _menu;

        public Activity() { }

        /// <summary>
        /// The running activities, the one on screen last.
        /// </summary>
        public static IList<Activity> Pilha { get { lock (_pilha) return _pilha.ToArray(); } }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        // As on Android, the title is the activity's label (an "@string/name" label read from the values) until set.
        private string _titulo;
        public string Title
        {
            get
            {
                ActivityAttribute atributo = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
                return _titulo ?? (atributo == null ? null : Android.Runtime.ResourceIdManager.Texto(atributo.Label));
            }
            set { _titulo = value; }
        }

        public Window Window
        {
            get
            {
                if (_janela == null)
                    _janela = new Window(this, delegate { AbreMenu(); });
                return _janela;
            }
        }

        public IWindowManager WindowManager { get { return Window.WindowManager; } }

        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }

        public MenuInflater MenuInflater { get { return new MenuInflater(this); } }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnBackPressed() { Finish(); }

        // The back key is handled (it calls OnBackPressed when let go); other keys are not.
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return keyCode == Keycode.Back; }

        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }

        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }

        public virtual bool OnMenuOpened(int featureId, IMenu menu) { return true; }

        // No search UI here: nothing is started.
        public virtual bool OnSearchRequested() { return false; }

        protected virtual void OnSaveInstanceState(Bundle outState) { }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        public virtual void OnDetachedFromWindow() { }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }

        public virtual bool OnContextItemSelected(IMenuItem item) { return false; }

        /// <summary>
        /// The context menu on screen, opened by a long press on a view registered for it; null when none is.
        /// </summary>
        public IContextMenu MenuContexto { get { return _menuContexto; } }

        private MenuLista _menuContexto;

        /// <summary>
        /// The header title of the open context menu, null when it has none.
        /// </summary>
        public string TituloMenuContexto { get { return _menuContexto == null ? null : _menuContexto.Titulo; } }

        /// <summary>
        /// Closes the open context menu without choosing, as the back key does.
        /// </summary>
        public void FechaMenuContexto() { _menuContexto = null; }

        // A long press on the view (or on an item of the list) opens the context menu that OnCreateContextMenu fills.
        public void RegisterForContextMenu(View view) { view.AtividadeMenuContexto = this; }

        public void OpenContextMenu(View view) { AbreMenuContexto(view, null); }

        internal bool AbreMenuContexto(View view, IContextMenuContextMenuInfo info)
        {
            var menu = new MenuLista(this, info);
            OnCreateContextMenu(menu, view, info);
            if (menu.Size() == 0)
                return false;
            _menuContexto = menu;
            return true;
        }

        /// <summary>
        /// Chooses an item of the open context menu, which closes it and hands the item to OnContextItemSelected.
        /// </summary>
        public bool EscolheItemMenuContexto(IMenuItem item)
        {
            _menuContexto = null;
            return OnContextItemSelected(item);
        }

        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }

        public bool RequestWindowFeature(WindowFeatures featureId) { return true; }

        public bool ProgressoIndeterminadoVisivel { get; private set; }

        public void SetProgressBarIndeterminateVisibility(bool visible) { ProgressoIndeterminadoVisivel = visible; }

        public int Progresso { get; private set; }

        public void SetProgress(int progress) { Progresso = progress; }

        public void SetContentView(int layoutResID) { Window.SetContentView(layoutResID); }

        public void SetContentView(View view) { Window.SetContentView(view); }

        public View FindViewById(int id) { return Window.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public void SetResult(Result resultCode) { SetResult(resultCode, null); }

        public void SetResult(Result resultCode, Intent data)
        {
            _resultado = resultCode;
            _dadosResultado = data;
        }

        public override void StartActivity(Intent intent) { Inicia(intent, this, -1); }

        public void StartActivityForResult(Intent intent, int requestCode) { Inicia(intent, this, requestCode); }

        public void StartActivityForResult(Type activityType, int requestCode) { StartActivityForResult(new Intent(this, activityType), requestCode); }

        // On the UI thread the action runs at once; from another thread it is queued.
        public void RunOnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            new Handler(Looper.MainLooper).Post(Encerra);
        }

        /// <summary>
        /// The options menu: builds it with OnCreateOptionsMenu the first time, prepares it with OnPrepareOptionsMenu
        /// each time, as opening it does, and returns it.
        /// </summary>
        public IMenu AbreMenu()
        {
            if (_menu == null)
            {
                _menu = new MenuLista(this);
                OnCreateOptionsMenu(_menu);
            }
            OnPrepareOptionsMenu(_menu);
            OnMenuOpened(0, _menu);
            return _menu;
        }

        internal static void Inicia(Intent intent, Activity chamador, int codigoRequisicao)
        {
            Type tipo = intent.Component == null ? null : TipoDaActivity(intent.Component.ClassName);
            if (tipo == null && intent.Component == null && AppsDoTelefone.Atende(intent, chamador, codigoRequisicao))
                return;
            if (tipo == null)
                throw new ActivityNotFoundException("No Activity found to handle " + (intent.Component == null ? intent.Action : intent.Component.ClassName));
            new Handler(Looper.MainLooper).Post(delegate
            {
                var activity = (Activity)System.Activator.CreateInstance(tipo);
                activity.Intent = intent;
                activity._chamador = chamador;
                activity._codigoRequisicao = codigoRequisicao;
                if (chamador != null)
                    chamador.OnPause();
                lock (_pilha)
                    _pilha.Add(activity);
                activity.OnCreate(null);
                if (activity.IsFinishing)
                    return;
                activity.OnStart();
                activity.OnResume();
            });
        }

        private void Encerra()
        {
            lock (_pilha)
                _pilha.Remove(this);
            OnPause();
            OnStop();
            OnDestroy();
            if (_chamador != null && !_chamador.IsFinishing)
            {
                if (_codigoRequisicao >= 0)
                    _chamador.OnActivityResult(_codigoRequisicao, _resultado, _dadosResultado);
                _chamador.OnResume();
            }
        }

        // The result of an app of the phone (AppsDoTelefone), which paused this activity while it ran
        internal void RecebeResultado(int codigoRequisicao, Result resultado, Intent dados)
        {
            OnPause();
            OnActivityResult(codigoRequisicao, resultado, dados);
            OnResume();
        }

        internal static Type TipoDaActivity(string nome)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type tipo = assembly.IsDynamic ? null : assembly.GetType(nome);
                if (tipo != null && typeof(Activity).IsAssignableFrom(tipo))
                    return tipo;
            }
            return null;
        }
    }
}
