/*
 * Builds a dialog window with a header (icon and title), a content area and a footer with confirm
 * and cancel buttons, all taken from one layout that the constructor loads as the dialog's real
 * content. Callers fill the content through the overridden SetContentView overloads or
 * ViewConteudo, then set up the header, buttons, colors and size before calling Show. Show sizes
 * the buttons or hides the footer just before the base show runs. The cancel button only stays
 * visible after a negative button is set. Sizes given to SetaTamanhoTela are fractions of the
 * screen, and an unset size falls back to wrap-content.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Salvar Multimídia", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ACN_Dialogo : DIN_Base
    {
        /// <summary>
        /// Kept so the dialog can later get the inflater and resources and create text views for
        /// the content area.
        /// </summary>
        protected Context _contexto;

        private LinearLayout _lnlCabecalho;
        private LinearLayout _lnlConteudo;
        private LinearLayout _lnlRodape;
        private ImageView _imvIconeCabecalho;
        private TextView _txvTituloCabecalho;
        private Button _btnConfirmar;
        private Button _btnCancelar;
        private LayoutInflater _inflater;
        private Drawable _drawableFundoDividores;
        /// <summary>
        /// True only after SetaBotaoNegativo. It decides whether the cancel button stays visible
        /// and whether button widths keep a margin.
        /// </summary>
        private bool _usaBotaoCancelar;
        /// <summary>
        /// Dialog size in pixels once SetaTamanhoTela runs. Zero means unset, and Show then
        /// replaces both sizes with WrapContent.
        /// </summary>
        private int _heightDialogo;
        private int _widthDialogo;
        /// <summary>
        /// When false, Show hides the whole footer instead of laying out the buttons.
        /// </summary>
        private bool _usaBotoes;

        public bool UsaBotoes
        {
            get { return _usaBotoes; }
            set { _usaBotoes = value; }
        }

        /// <summary>
        /// Container that the SetContentView overrides fill. Callers may also add views to it
        /// directly.
        /// </summary>
        public ViewGroup ViewConteudo
        {
            get { return _lnlConteudo; }
        }

        /// <summary>
        /// Passes the dialog theme to the base and loads the frame layout at once, so the header,
        /// content and footer views exist before any setter runs.
        /// </summary>
        public ACN_Dialogo(Context contexto)
            : base(contexto, Resource.Style.Tema_Dialogo)
        {
            _contexto = contexto;
            IniciaDialogo();
        }

        private void IniciaDialogo()
        {
            _inflater = (LayoutInflater)_contexto.GetSystemService(Context.LayoutInflaterService);
            _usaBotaoCancelar = false;
            _usaBotoes = true;
            _drawableFundoDividores = null;

            CarregaComponentesVisuais();
        }

        private void CarregaComponentesVisuais()
        {
            // Calls the base implementation because this class's own SetContentView overloads send
            // views into the content area, and that area is still null at this point.
            base.SetContentView(Resource.Layout.Visao_Dialogo);

            _lnlCabecalho = (LinearLayout)FindViewById(Resource.Id.lnlCabecalho_ACN_Dialogo);
            _lnlConteudo = (LinearLayout)FindViewById(Resource.Id.lnlConteudo_ACN_Dialogo);
            _lnlRodape = (LinearLayout)FindViewById(Resource.Id.lnlRodape_ACN_Dialogo);
            _imvIconeCabecalho = (ImageView)FindViewById(Resource.Id.imvIconeCabecalho_ACN_Dialogo);
            _txvTituloCabecalho = (TextView)FindViewById(Resource.Id.txvTituloCabecalho_ACN_Dialogo);
            _btnConfirmar = (Button)FindViewById(Resource.Id.btnConfirmar_ACN_Dialogo);
            _btnCancelar = (Button)FindViewById(Resource.Id.btnCancelar_ACN_Dialogo);
        }

        public override void SetContentView(int idView)
        {
            // Inflates the layout as children of the content area. Repeated calls add to the
            // existing content, unlike the View overload, which replaces it.
            _inflater.Inflate(idView, _lnlConteudo);
        }

        public override void SetContentView(View view)
        {
            ViewGroup conteudo = ViewConteudo;
            // Clears earlier content so only the given view is shown.
            conteudo.RemoveAllViews();
            conteudo.AddView(view);
        }

        public void CentralizarTextoTituloHorizontal()
        {
            _txvTituloCabecalho.Gravity = GravityFlags.CenterHorizontal;
        }

        public Button SetaBotaoPositivo(string texto, EventHandler metodoPosExecucao)
        {
            return SetaBotaoPositivo(texto, null, metodoPosExecucao);
        }

        public Button SetaBotaoPositivo(string texto, Drawable icone, EventHandler metodoPosExecucao)
        {
            // A button found earlier is disposed and looked up again by its id, so the setup below
            // works on a freshly obtained reference.
            if (_btnConfirmar != null)
            {
                _btnConfirmar.Dispose();
                _btnConfirmar = (Button)FindViewById(Resource.Id.btnConfirmar_ACN_Dialogo);
            }

            _btnConfirmar.Text = texto;

            // The icon is drawn left of the text. A null icon leaves any existing drawable in
            // place.
            if (icone != null)
                _btnConfirmar.SetCompoundDrawablesWithIntrinsicBounds(icone, null, null, null);

            _btnConfirmar.Click += metodoPosExecucao;

            return _btnConfirmar;
        }

        public Button SetaBotaoNegativo(string texto, EventHandler metodoPosExecucao)
        {
            return SetaBotaoNegativo(texto, null, metodoPosExecucao);
        }

        public Button SetaBotaoNegativo(string texto, Drawable icone, EventHandler metodoPosExecucao)
        {
            if (_btnCancelar != null)
            {
                _btnCancelar.Dispose();
                _btnCancelar = (Button)FindViewById(Resource.Id.btnCancelar_ACN_Dialogo);
            }

            // Marks the cancel button as used, so Show keeps it visible and reserves 15 percent of
            // a fixed dialog width as margin.
            _usaBotaoCancelar = true;
            _btnCancelar.Text = texto;

            // The cancel icon is drawn on the right side, mirroring the confirm button's left
            // icon.
            if (icone != null)
                _btnCancelar.SetCompoundDrawablesWithIntrinsicBounds(null, null, icone, null);

            _btnCancelar.Click += metodoPosExecucao;

            return _btnCancelar;
        }

        public void SetaCabecalho(string titulo, Drawable icone)
        {
            // An empty title and no icon hide the whole header. Otherwise the header is shown, and
            // each part is hidden on its own when it is absent.
            if (titulo == "" && icone == null)
            {
                _lnlCabecalho.Visibility = ViewStates.Gone;
                return;
            }

            _lnlCabecalho.Visibility = ViewStates.Visible;

            if (titulo != "")
            {
                _txvTituloCabecalho.Visibility = ViewStates.Visible;
                _txvTituloCabecalho.Text = titulo;
            }
            else
            {
                _txvTituloCabecalho.Visibility = ViewStates.Gone;
            }

            if (icone != null)
            {
                _imvIconeCabecalho.Visibility = ViewStates.Visible;
                _imvIconeCabecalho.SetImageDrawable(icone);
            }
            else
            {
                _imvIconeCabecalho.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Title-only variant. It does not touch the icon's visibility, so an icon set earlier
        /// stays shown.
        /// </summary>
        public void SetaCabecalho(string titulo)
        {
            if (titulo == "")
            {
                _lnlCabecalho.Visibility = ViewStates.Gone;
                return;
            }

            _lnlCabecalho.Visibility = ViewStates.Visible;
            _txvTituloCabecalho.Visibility = ViewStates.Visible;
            _txvTituloCabecalho.Text = titulo;
        }

        public void SetaTamanhoTela(double width, double height)
        {
            // Arguments are fractions of the display. For example, 0.9 and 0.5 on a 1080 by 1920
            // screen give a window of 972 by 960 pixels.
            _heightDialogo = (int)(height * _lnlConteudo.Resources.DisplayMetrics.HeightPixels);
            _widthDialogo = (int)(width * _lnlConteudo.Resources.DisplayMetrics.WidthPixels);

            // The stored sizes are reused by Show to work out the button widths.
            Window.SetLayout(_widthDialogo, _heightDialogo);
        }

        public void SetaDrawableFundoCabecalhoRodape(Drawable drawable)
        {
            _lnlCabecalho.SetBackgroundDrawable(drawable);
            _lnlRodape.SetBackgroundDrawable(drawable);
        }

        public void SetaDrawableFundoConteudo(Drawable drawable)
        {
            _lnlConteudo.SetBackgroundDrawable(drawable);
        }

        /// <summary>
        /// Formatting runs on every show, so settings made after construction take effect.
        /// </summary>
        public override void Show()
        {
            FormataTelaAntesExibicao();
            base.Show();
        }

        private void FormataTelaAntesExibicao()
        {
            // If either size is still zero, meaning SetaTamanhoTela was never called, both sizes
            // wrap their content.
            if (_widthDialogo == 0 || _heightDialogo == 0)
            {
                _widthDialogo = ViewGroup.LayoutParams.WrapContent;
                _heightDialogo = ViewGroup.LayoutParams.WrapContent;
            }

            if (_usaBotoes)
                ConfiguraBotoes();
            else
                _lnlRodape.Visibility = ViewStates.Gone;
        }

        private void ConfiguraBotoes()
        {
            // With a flexible width, the buttons size to their text with fixed padding instead of
            // splitting the dialog width.
            if (_widthDialogo == ViewGroup.LayoutParams.MatchParent || _widthDialogo == ViewGroup.LayoutParams.WrapContent)
            {
                _btnCancelar.SetPadding(25, 2, 25, 2);
                _btnConfirmar.SetPadding(25, 2, 25, 2);
                _btnCancelar.LayoutParameters.Width = ViewGroup.LayoutParams.WrapContent;
                _btnConfirmar.LayoutParameters.Width = ViewGroup.LayoutParams.WrapContent;
            }
            else
            {
                int larguraBotoes;

                // With two buttons, 15 percent of the width is kept as margin and the rest is
                // split evenly. For example, 972 px gives 972 - 145 = 827, so each button gets 413
                // px. With only the confirm button, each half comes from the full width.
                if (_usaBotaoCancelar)
                    larguraBotoes = _widthDialogo - (int)(_widthDialogo * 0.15);
                else
                    larguraBotoes = _widthDialogo;

                _btnCancelar.LayoutParameters.Width = larguraBotoes / 2;
                _btnConfirmar.LayoutParameters.Width = larguraBotoes / 2;
            }

            // Hidden only after the widths are set, so the lone confirm button keeps half of the
            // width.
            if (!_usaBotaoCancelar)
                _btnCancelar.Visibility = ViewStates.Gone;
        }

        public void SetaCorTextoTitulo(Color cor)
        {
            _txvTituloCabecalho.SetTextColor(cor);
        }

        public void SetaDrawableDivisor(Drawable drawableDivisor)
        {
            _drawableFundoDividores = drawableDivisor;
        }

        /// <summary>
        /// Converts dp to pixels with rounding. For example, 48 dp at density 2.0 gives (int)96.5 =
        /// 96 px.
        /// </summary>
        public void SetaTamanhoRodape(int tamanhoEmDP)
        {
            float densidade = _contexto.Resources.DisplayMetrics.Density;
            _lnlRodape.LayoutParameters.Height = (int)(tamanhoEmDP * densidade + 0.5f);
        }

        /// <summary>
        /// corDoTexto is a color resource id resolved through the context, not a color value.
        /// </summary>
        public void ExibeTextoEmConteudo(string textoParaExibir, int corDoTexto, int tamanhoTextoEmSP)
        {
            TextView txvTexto = new TextView(_contexto);
            txvTexto.Text = textoParaExibir;
            txvTexto.SetTextColor(_contexto.Resources.GetColor(corDoTexto));
            txvTexto.SetPadding(10, 10, 10, 10);
            // The size is applied in scaled pixels, so text follows the user's font scale.
            txvTexto.SetTextSize(ComplexUnitType.Sp, tamanhoTextoEmSP);

            // This class's overload fills the content area with this text view.
            SetContentView(txvTexto);
        }

        public void LimparConteudo()
        {
            // Empties only the content area and leaves the header and footer as they are.
            _lnlConteudo.RemoveAllViews();
        }

        /// <summary>
        /// Disposes the references to both buttons without clearing the fields.
        /// </summary>
        public void DestroisBotoes()
        {
            if (_btnConfirmar != null)
                _btnConfirmar.Dispose();

            if (_btnCancelar != null)
                _btnCancelar.Dispose();
        }
    }
}
