/*
 * Shows a chart of positivated versus non-positivated clients or products, built from totals
 * passed in the starting intent. OnCreate runs IniciaActivity, which reads four int extras, loads
 * the views, sets the header, log and messages button for the report type, and draws a pie chart
 * first. The two radio buttons redraw the chart as a pie or a bar, but are ignored while
 * _lockChange is set during setup. Each redraw frees the previous bitmap, creates a square white
 * bitmap sized from the screen width, draws on it, and rewrites the two count labels.
 */
using System;
using System.Landix;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Views;
using Modelo;
using Android.Graphics;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Carrega o gráfico de positivação
    /// </summary>
    [Activity(Label = "Gráfico", WindowSoftInputMode = Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustPan, 
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_RelPositivacaoGrafico : ACN_Base
    {
        #region Enumeradores

        /// <summary>
        /// Chart shape picked by the radio buttons and passed to GeraGrafico.
        /// </summary>
        private enum EN_TipoGrafico
        {
            PIZZA,
            BARRA
        }

        #endregion


        /// <summary>
        /// Keys of the int extras the starting intent must carry; any missing extra is read as 0.
        /// </summary>
        public const string INTENT_E_TIPO_RELATORIO = "com.landix.AC_RelPositivacaoGrafico.TIPO_RELATORIO";
        public const string INTENT_E_TOT_POSITIVADOS = "com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_POSITIVADOS";
        public const string INTENT_E_TOT_NAO_POSITIVADOS = "com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_NAO_POSITIVADOS";
        public const string INTENT_E_TOT_CADASTRADOS = "com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_CADASTRADOS";

        private EN_TipoRelatorio _tipoRelatorio;
        /// <summary>
        /// Bitmap shown in the image view; GeraGrafico recycles and replaces it on every redraw.
        /// </summary>
        private Bitmap bmpGrafico;
        private RadioButton rbt_graficoPizza;
        private RadioButton rbt_graficoBarra;

        private int _totPositivados;
        private int _totNaoPositivados;
        /// <summary>
        /// Used only to scale bar heights; when it is 0, both bars get the minimum height.
        /// </summary>
        private int _totalCadastrados;

        /// <summary>
        /// True for the whole of IniciaActivity; while it is set, both click handlers return
        /// without redrawing.
        /// </summary>
        private bool _lockChange;


        // ------------ Overrides ------------

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO, null);
        }

        // ------------ Eventos ------------

        private void rbt_graficoPizza_Click(object sender, EventArgs e)
        {
            if (_lockChange)
                return;
            GeraGrafico(EN_TipoGrafico.PIZZA);
        }

        private void rbt_graficoBarra_Click(object sender, EventArgs e)
        {
            if (_lockChange)
                return;
            GeraGrafico(EN_TipoGrafico.BARRA);
        }


        private void IniciaActivity()
        {
            _lockChange = true;

            // A missing report-type extra becomes the enum member whose value is 0.
            _tipoRelatorio = (EN_TipoRelatorio)Intent.GetIntExtra(INTENT_E_TIPO_RELATORIO, 0);
            _totPositivados = Intent.GetIntExtra(INTENT_E_TOT_POSITIVADOS, 0);
            _totNaoPositivados = Intent.GetIntExtra(INTENT_E_TOT_NAO_POSITIVADOS, 0);
            _totalCadastrados = Intent.GetIntExtra(INTENT_E_TOT_CADASTRADOS, 0);

            // Views must be loaded first, because ConfiguraModulo and GeraGrafico look up the
            // header, labels and image view by id.
            CarregaComponentesVisuais();

            ConfiguraModulo();

            // The pie chart is the initial view.
            GeraGrafico(EN_TipoGrafico.PIZZA);
            _lockChange = false;
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.CI_RelPositivacaoGrafico);
            GetFrameLayout(Resource.Id.frl_Global).Visibility = ViewStates.Visible;

            rbt_graficoPizza = FindViewById<RadioButton>(Resource.Id.rbt_graficoPizza);
            rbt_graficoBarra = FindViewById<RadioButton>(Resource.Id.rbt_graficoBarra);

            rbt_graficoPizza.Click += rbt_graficoPizza_Click;
            rbt_graficoBarra.Click += rbt_graficoBarra_Click;

            AddDisposable(bmpGrafico);
            AddDisposable(rbt_graficoPizza);
            AddDisposable(rbt_graficoBarra);
        }

        private void ConfiguraModulo()
        {
            // NENHUM is only a starting value; every branch below assigns a real module before it
            // is used.
            EN_Modulos modulo = EN_Modulos.NENHUM;
            // Either client variant selects the client header; any other report type, including an
            // unexpected one, falls into the product branch.
            if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES ||
                _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                GetTextView(Resource.Id.tvw_AR_Cabecalho).Text = "Gráfico de Positivação de Clientes";
                if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES)
                {
                    modulo = EN_Modulos.REL_POSITIVACAO_CLIENTES;
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_POSITIVACAO_CLIENTES, ENN_AcaoDireito.EXECUTAR, "");
                    GetImageButton(Resource.Id.ibt_AR_MensagensUsuario).Click += (b, c) => AbreModuloMensagens(EN_Modulos.REL_POSITIVACAO_CLIENTES, null);
                }
                else
                {
                    modulo = EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE;
                    GetImageButton(Resource.Id.ibt_AR_MensagensUsuario).Click += (b, c) => AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE, null);
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE, ENN_AcaoDireito.EXECUTAR, "");
                }
            }
            else
            {
                GetTextView(Resource.Id.tvw_AR_Cabecalho).Text = "Gráfico de Positivação de Produtos";
                // Inside the product branch, anything other than REL_POSITIVACAO_PRODUTOS is
                // treated as ADMIN_VENDA_POSIT_PRODUTO.
                if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS)
                {
                    modulo = EN_Modulos.REL_POSITIVACAO_PRODUTOS;
                    GetImageButton(Resource.Id.ibt_AR_MensagensUsuario).Click += (b, c) => AbreModuloMensagens(EN_Modulos.REL_POSITIVACAO_PRODUTOS, null);
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_POSITIVACAO_PRODUTOS, ENN_AcaoDireito.EXECUTAR, "");

                }
                else
                {
                    modulo = EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO;
                    GetImageButton(Resource.Id.ibt_AR_MensagensUsuario).Click += (b, c) => AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO, null);
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO, ENN_AcaoDireito.EXECUTAR, "");
                }
            }

            // Uses the module chosen above to decide whether pending messages are shown.
            ACN_Mensagem.ExibeMensagensSeNecessario(modulo, "", this);
        }


        private void GeraGrafico(EN_TipoGrafico tipoGrafico)
        {
            // Releases the previous bitmap's pixel memory before a new one is allocated; on the
            // first call there is nothing to release.
            if (bmpGrafico != null)
            {
                bmpGrafico.Recycle();
                bmpGrafico.Dispose();
            }

            DisplayMetrics displayMetrics = Resources.DisplayMetrics;
            // Width comes from ConvertPixelsToDp, and height equals width, so the chart is always
            // square.
            int width = ConvertPixelsToDp(displayMetrics.WidthPixels);
            int height = width;

            bmpGrafico = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            // Fills the bitmap with opaque white before the chart is drawn on it.
            bmpGrafico.EraseColor(Color.Argb(255, 255, 255, 255));

            if (tipoGrafico == EN_TipoGrafico.PIZZA)
            {
                // Green goes with the positivated total and red with the non-positivated total, in
                // matching array order.
                Ldx_ChartPie.Draw(ref bmpGrafico
                                    , new Color[] { Resources.GetColor(Resource.Color.verde), Resources.GetColor(Resource.Color.vermelho) }
                                    , new int[] { _totPositivados, _totNaoPositivados }
                                    , new int[] { 2, 4 });
            }
            else
            {
                // Scales each total to the bitmap height as a share of all registered items,
                // multiplying before the integer division. Example: height 720, 30 positivated of
                // 120 registered gives 30*720/120 = 180. A zero total gives 0 instead of dividing
                // by zero.
                int heightPositivados = _totalCadastrados != 0 ? (_totPositivados * height) / _totalCadastrados : 0;
                int heightNaoPositivados = _totalCadastrados != 0 ? (_totNaoPositivados * height) / _totalCadastrados : 0;
                Ldx_ChartBar.Draw(ref bmpGrafico
                                    , new Color[] { Resources.GetColor(Resource.Color.verde), Resources.GetColor(Resource.Color.vermelho) }
                                    , new int[] { heightPositivados == 0 ? 1 : heightPositivados, heightNaoPositivados == 0 ? 1 : heightNaoPositivados }
                                    , new int[] { width / 4, width / 4 });
            }

            GetImageView(Resource.Id.iv_GraficoRelPositivacao).SetImageBitmap(bmpGrafico);

            // Label wording follows the same client/product split as the header.
            if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES ||
                _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                GetTextView(Resource.Id.tvw_rpPositivados).Text = _totPositivados + " Clientes Positivados";
                GetTextView(Resource.Id.tvw_rpNaoPositivados).Text = _totNaoPositivados + " Clientes Não Positivados";
            }
            else
            {
                GetTextView(Resource.Id.tvw_rpPositivados).Text = _totPositivados + " Produtos Positivados";
                GetTextView(Resource.Id.tvw_rpNaoPositivados).Text = _totNaoPositivados + " Produtos Não Positivados";
            }
        }

        /// <summary>
        /// When density is above 1, returns the pixel value truncated and unchanged; otherwise
        /// multiplies it by the density. Example: 480 px at density 0.75 gives 360; 480 px at
        /// density 3 stays 480.
        /// </summary>
        private int ConvertPixelsToDp(float pixelValue)
        {
            int dp = 0;
            if (Resources.DisplayMetrics.Density > 1)
            {
                dp = (int)pixelValue;
            }
            else
            {
                dp = (int)((pixelValue) * Resources.DisplayMetrics.Density);
            }

            return dp;
        }

    }
}
