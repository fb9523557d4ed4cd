// Stand-in for the Android host (Mono.Android): Android.Views.View, a widget held in memory: id, visibility,
// enabled state, tag and listeners; PerformClick calls the listeners.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        /// <summary>
        /// For the start and the tests: the visible views of the tree, in order.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<View> Visiveis(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            ViewGroup grupo = view as ViewGroup;
            for (int i = 0; grupo != null && i < grupo.ChildCount; i++)
                foreach (View filha in Visiveis(grupo.GetChildAt(i)))
                    yield return filha;
        }

        internal ViewGroup Pai;

        public View(Context context) { Context = context; Enabled = true; }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        // The id, visibility and enabled state come from the layout's attributes.
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
        {
            if (attrs == null)
                return;
            string id = attrs.GetAttributeValue(LayoutInflater.NsAndroid, "id");
            if (id != null && id.StartsWith("@android:id/"))
                Id = IdAndroid(id.Substring("@android:id/".Length));
            else if (id != null)
                Id = Android.Runtime.ResourceIdManager.IdDoNome("Id", id.Substring(id.IndexOf('/') + 1));
            switch (attrs.GetAttributeValue(LayoutInflater.NsAndroid, "visibility"))
            {
                case "invisible": Visibility = ViewStates.Invisible; break;
                case "gone": Visibility = ViewStates.Gone; break;
            }
            if (attrs.GetAttributeValue(LayoutInflater.NsAndroid, "enabled") == "false")
                Enabled = false;
            LayoutParameters = new ViewGroup.LayoutParams(Tamanho(attrs.GetAttributeValue(LayoutInflater.NsAndroid, "layout_width")),
                Tamanho(attrs.GetAttributeValue(LayoutInflater.NsAndroid, "layout_height")));
        }

        // The platform's id of that name (tabhost, text1 ...), 0 when there is none.
        private static int IdAndroid(string nome)
        {
            foreach (System.Reflection.FieldInfo campo in typeof(Android.Resource.Id).GetFields())
            {
                if (string.Equals(campo.Name, nome, StringComparison.OrdinalIgnoreCase))
                    return (int)campo.GetValue(null);
            }
            return 0;
        }

        // A layout size: match_parent, wrap_content or a number of px or (times the density) of dp or sp; wrap_content
        // for what the stand-in does not measure.
        private static int Tamanho(string valor)
        {
            if (valor == "match_parent" || valor == "fill_parent")
                return ViewGroup.LayoutParams.MatchParent;
            float numero;
            if (valor == null || valor.Length < 3 || !float.TryParse(valor.Substring(0, valor.Length - 2), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out numero))
                return ViewGroup.LayoutParams.WrapContent;
            return (int)(valor.EndsWith("px") ? numero : numero * new DisplayMetrics().Density);
        }

        public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Enabled = true; }

        public Context Context { get; private set; }

        public virtual int Id { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public bool DuplicateParentStateEnabled { get; set; }

        // No window manager here hands out window tokens.
        public Android.OS.IBinder WindowToken { get { return null; } }

        private Color _corFundo;
        private int _recursoFundo;

        private EventHandler _click;
        private bool _descartada;

        // As in Mono.Android, the first Click handler of a wrapper sets a new listener on the view, which takes the
        // place of the one set through a disposed wrapper of the same view; handlers of one wrapper add up.
        public event EventHandler Click
        {
            add { _click = _descartada ? value : _click + value; _descartada = false; }
            remove { _click -= value; }
        }

        protected override void Dispose(bool disposing) { _descartada = true; }

        // Calls the click listeners, as a tap does; false when there is none.
        public virtual bool PerformClick()
        {
            if (_click == null)
                return false;
            _click(this, EventArgs.Empty);
            return true;
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public virtual void SetBackgroundColor(Color color) { _corFundo = color; }

        public void SetBackgroundResource(int resid) { _recursoFundo = resid; }

        public void RefreshDrawableState() { }

        public int MinimumWidth { get; private set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        // The laid out size: the size the layout gives in pixels, the parent's (or the screen's) for match_parent,
        // and nothing for wrap_content (the stand-in measures no content).
        public int Width { get { return Medida(LayoutParameters == null ? ViewGroup.LayoutParams.WrapContent : LayoutParameters.Width, Pai == null ? new DisplayMetrics().WidthPixels : Pai.Width); } }

        public int Height { get { return Medida(LayoutParameters == null ? ViewGroup.LayoutParams.WrapContent : LayoutParameters.Height, Pai == null ? new DisplayMetrics().HeightPixels : Pai.Height); } }

        private static int Medida(int tamanho, int doPai)
        {
            if (tamanho == ViewGroup.LayoutParams.MatchParent)
                return doPai;
            return tamanho == ViewGroup.LayoutParams.WrapContent ? 0 : tamanho;
        }

        private int[] _margemInterna = new int[4];

        public void SetPadding(int left, int top, int right, int bottom) { _margemInterna = new[] { left, top, right, bottom }; }

        public void SetMinimumWidth(int minWidth) { MinimumWidth = minWidth; }

        public int MinimumHeight { get; private set; }

        public void SetMinimumHeight(int minHeight) { MinimumHeight = minHeight; }

        public Android.Content.Res.Resources Resources { get { return Context.Resources; } }

        public bool Clickable { get; set; }

        private bool _focavel = true;

        public bool Focusable { get { return _focavel; } set { _focavel = value; } }

        public bool Selected { get; set; }

        public bool IsFocused { get; private set; }

        public Android.Graphics.Drawables.Drawable Background { get; set; }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { Background = d; }

        public void RequestLayout() { }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; private set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; private set; }
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        internal Android.App.Activity AtividadeMenuContexto;

        // Calls the long click listeners, as a long press does; when none handled it, a view registered for a
        // context menu opens it. False when nothing happened.
        public bool PerformLongClick()
        {
            if (LongClick != null)
            {
                var args = new LongClickEventArgs(true);
                LongClick(this, args);
                if (args.Handled)
                    return true;
            }
            return AtividadeMenuContexto != null && AtividadeMenuContexto.AbreMenuContexto(this, null);
        }

        // A touch goes to the touch listeners first and, when none handled it, to OnTouchEvent.
        public bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        // A plain view does nothing with a touch.
        public virtual bool OnTouchEvent(MotionEvent e) { return false; }

        private static View _focada;

        // Takes the focus from the view that had it, telling the focus listeners of both.
        public bool RequestFocus()
        {
            if (!Focusable || Visibility != ViewStates.Visible)
                return false;
            View anterior = _focada;
            _focada = this;
            if (anterior == this)
                return true;
            if (anterior != null)
            {
                anterior.IsFocused = false;
                if (anterior.FocusChange != null)
                    anterior.FocusChange(anterior, new FocusChangeEventArgs(false));
            }
            IsFocused = true;
            if (FocusChange != null)
                FocusChange(this, new FocusChangeEventArgs(true));
            return true;
        }
    }
}
