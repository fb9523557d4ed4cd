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
                _texto = Android.Runtime.ResourceIdManager.Texto(attrs.GetAttributeValue(LayoutInflater.NsAndroid, "text")) ?? "";
        }

        public TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private Android.Text.IInputFilter[] _filtros = new Android.Text.IInputFilter[0];
        private int _edicoes;

        public virtual string Text
        {
            get { return _texto; }
            set { Substitui(0, _texto.Length, value ?? ""); }
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public Android.Text.InputTypes InputType { get; private set; }

        public void SetRawInputType(Android.Text.InputTypes type) { InputType = type; }

        public void SetFilters(Android.Text.IInputFilter[] filters) { _filtros = filters; }

        /// <summary>
        /// Replaces the text from inicio to fim with fonte after each input filter has had its say,
        /// as an edit or SetText does on Android. A filter that sets the text meanwhile leaves the
        /// edit on the text it replaced, as on Android: the filter's text and selection stand.
        /// </summary>
        internal void Substitui(int inicio, int fim, string fonte)
        {
            int edicao = ++_edicoes;
            foreach (Android.Text.IInputFilter filtro in _filtros)
            {
                Java.Lang.ICharSequence filtrado = filtro.FilterFormatted(new Java.Lang.String(fonte), 0, fonte.Length, new Android.Text.SpannableStringBuilder(_texto), inicio, fim);
                if (filtrado != null)
                    fonte = filtrado.ToString();
            }
            if (edicao != _edicoes)
                return;
            inicio = System.Math.Min(inicio, _texto.Length);
            fim = System.Math.Min(System.Math.Max(fim, inicio), _texto.Length);
            int antes = fim - inicio;
            _texto = _texto.Substring(0, inicio) + fonte + _texto.Substring(fim);
            AposAlterar(inicio + fonte.Length);
            if (TextChanged != null)
                TextChanged(this, new Android.Text.TextChangedEventArgs(new Java.Lang.String(_texto), inicio, antes, fonte.Length));
            if (AfterTextChanged != null)
                AfterTextChanged(this, new Android.Text.AfterTextChangedEventArgs(new Android.Text.SpannableStringBuilder(_texto)));
        }

        internal virtual void AposAlterar(int cursor) { }

        public void SetText(string text, BufferType type)
        {
            // The buffer type is ignored, while Android uses it to decide whether the text is kept
            // plain, spannable or editable.
            Text = text;
        }

        public void SetText(Java.Lang.ICharSequence text, BufferType type) { Text = text == null ? null : text.ToString(); }

        public void SetTextColor(Color color) { _corTexto = color; }

        public Android.Content.Res.ColorStateList TextColors { get { return Android.Content.Res.ColorStateList.ValueOf(_corTexto); } }

        public float TextSize { get; private set; }

        // The size in pixels, as the unit gives it (the stand-in's screen has 1.5 pixels a dp).
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            // Every unit but Px is multiplied by Density, so Sp, Pt, In and Mm sizes differ from
            // the sizes Android gives.
            TextSize = unit == ComplexUnitType.Px ? size : size * new DisplayMetrics().Density;
        }

        public GravityFlags Gravity { get; set; }

        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        public int MaxWidth { get; private set; }

        public int MaxHeight { get; private set; }

        public void SetMaxWidth(int maxpixels) { MaxWidth = maxpixels; }

        public void SetMaxHeight(int maxHeight) { MaxHeight = maxHeight; }

        public bool LinhaUnica { get; private set; }

        public void SetSingleLine(bool singleLine) { LinhaUnica = singleLine; }

        private Android.Graphics.Drawables.Drawable[] _desenhos = new Android.Graphics.Drawables.Drawable[4];

        public void SetCompoundDrawablesWithIntrinsicBounds(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom)
        {
            // The drawables are only stored, while Android also sets each drawable's bounds to its
            // intrinsic size.
            _desenhos = new[] { left, top, right, bottom };
        }

        // Resource ids of the drawables, 0 for none.
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            SetCompoundDrawablesWithIntrinsicBounds(Desenho(left), Desenho(top), Desenho(right), Desenho(bottom));
        }

        private Android.Graphics.Drawables.Drawable Desenho(int id) { return id == 0 ? null : Resources.GetDrawable(id); }
    }
}
