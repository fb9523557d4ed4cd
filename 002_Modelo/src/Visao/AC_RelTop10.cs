/*
 * Shows an Android "Top 10" report as a list of horizontal bar charts. It reads the report type,
 * seller code, a per-client flag and a date range from Intent extras, then queries the team model
 * for a topics table and a top-ten table. The topics table feeds a ListView, and for each row the
 * Customize callback draws up to ten bars. Row 0 charts the top-ten table itself; when the
 * per-client flag is set, each row from 2 on charts the product query for the matching top-ten
 * record's CODIGO. Each row's plus/minus icon toggles an extra panel, and collapsing a panel
 * rebuilds the adapter.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using System.Landix;
using Modelo;
using Android.Content.PM;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled by the activity, so rotating
    /// does not recreate it or run the queries again. The screen is also locked to portrait and the
    /// soft keyboard starts hidden.
    /// </summary>
    [Activity(Label = "Top 10", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_RelTop10 : ACN_Base
    {
        #region [ ENUM ]
        /// <summary>
        /// The values mirror the string codes "0" to "3" that SelecionaDadosTop10 compares
        /// INTENT_E_TOP_10 against.
        /// </summary>
        private enum EN_TOP_10
        {
            PRODUTO_MAIS_VENDIDO = 0,
            CLIENTE_MAIS_COMPRARAM = 1,
            VENDEDORES_MAIS_VENDERAM = 2,
            MOTIVOS_MNV_MAIS_UTILIZADO = 3
        }
        #endregion

        #region [ CONSTANTES ]
        /// <summary>
        /// Keys of the Intent extras the caller sets. CarregaParametrosConsulta reads every one of
        /// them as a string, dates included.
        /// </summary>
        public const string INTENT_E_TOP_10 = "com.landix.AC_RelPositivacao.INTENT_E_TOP_10";
        public const string INTENT_E_COD_VENDEDOR = "com.landix.AC_RelPositivacao.INTENT_E_COD_VENDEDOR";
        public const string INTENT_E_TOP_10_PROD_CLIENTE = "com.landix.AC_RelPositivacao.INTENT_E_TOP_10_PROD_CLIENTE";
        public const string INTENT_E_DATA_INICIAL = "com.landix.AC_RelPositivacao.INTENT_E_DATA_INICIAL";
        public const string INTENT_E_DATA_FINAL = "com.landix.AC_RelPositivacao.INTENT_E_DATA_FINAL";
        #endregion

        #region [ COMPONENTES VISUAIS ]
        /// <summary>
        /// Holds one row per record of _DTTOPICOS; each row is filled by Customize.
        /// </summary>
        private ListView ltv_Topicos;
        #endregion

        #region [ DECLARAÇÃO DOS OBJETOS ]
        /// <summary>
        /// Source table of the list rows; its TITULO field is bound to each row's chart title.
        /// </summary>
        private Ldx_DbDataTable _DTTOPICOS;
        /// <summary>
        /// Chart data for row 0. When the per-client flag is set, it also acts as the cursor whose
        /// record at position - 2 gives the CODIGO for rows 2 and up.
        /// </summary>
        private Ldx_DbDataTable _DTTOP10;
        private Ldx_DbDataTable _DTTOP10PROCLI;
        /// <summary>
        /// Parsed from the date strings in SelecionaDadosTop10; only their Date part is passed to
        /// the queries.
        /// </summary>
        private DateTime _dtInicial;
        private DateTime _dtFinal;
        #endregion

        #region [ VARIÁVEIS ]
        private string _codVendedor = "";
        /// <summary>
        /// Filled from DisplayMetrics.WidthPixels, so it holds the screen width in pixels. Bar
        /// widths are scaled from it.
        /// </summary>
        private int _widthInDp;
        /// <summary>
        /// Pixel width kept free beside each bar, derived from 150 dp in SelecionaLarguraTela.
        /// </summary>
        private int _widthTxvMaiorValor;
        private string _tipoTop10;
        private string _dataInicial = "";
        private string _dataFinal = "";
        /// <summary>
        /// True for any per-client extra other than "0", so a missing extra also turns it on.
        /// </summary>
        private bool _idfTop10ProdCliente;
        /// <summary>
        /// Set per report type. Only row 0 formats its totals as currency, and only when this is
        /// true.
        /// </summary>
        private bool _idfExibeValorCurrency;
        #endregion

        #region [ OVERRIDES ]
        /// <summary>
        /// Called when [create].
        /// </summary>
        /// <param name="bundle">The bundle.</param>
        protected override void OnCreate(Bundle bundle)
        {
            // The base activity is set up before the layout and Intent extras are used.
            base.OnCreate(bundle);
            // All setup runs here; no state is read back from the bundle.
            IniciaActivity(bundle);
        }
        /// <summary>
        /// Butes the n_ click exibe oculta infos relatorios.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btn_ClickExibeOcultaInfosRelatorios(object sender, EventArgs e)
        {
            // The sender is the row's imv_LP05 icon; Customize stored that row's panel in its Tag.
            ExibeOcultaInfosRelatorio((ImageView)sender);
        }

        /// <summary>
        /// Called when [save instance state].
        /// </summary>
        /// <param name="outState">State of the out.</param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Nothing of the activity's own state is added here. If the activity is recreated,
            // OnCreate reads the Intent and queries again.
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Called when [resume].
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes the unread-message status for this module each time the activity comes
            // back to the foreground.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_TOP_10);
        }
        #endregion

        #region [ METODOS ]
        /// <summary>
        /// Inicias the activity.
        /// </summary>
        /// <param name="bundle">The bundle.</param>
        private void IniciaActivity(Bundle bundle)
        {
            // The layout must be inflated first, because every later step looks up views in it.
            CarregaComponentesVisuais();
            // The extras must be read before SelecionaDadosTop10, which parses the date strings
            // and switches on the type code.
            CarregaParametrosConsulta();
            GetTextView(Resource.Id.lbl_TituloTopAppBar).Text = "TOP 10 - Gráfico";
            // Records that the Top 10 module was executed, under the module and action codes
            // passed here.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_TOP_10, ENN_AcaoDireito.EXECUTAR, "TOP 10 Gráfico");
            // Fills _DTTOPICOS and _DTTOP10. These must exist before ExibeGraficoTop10 builds the
            // adapter over them.
            SelecionaDadosTop10();
            GetFrameLayout(Resource.Id.fml_AreaLayout3).Visibility = ViewStates.Visible;
            // Only assigns the adapter. Customize runs when the list lays out its rows, which
            // reads the width fields set on the next line.
            ExibeGraficoTop10();
            // Customize divides by nothing here, but it multiplies by these widths. They must be
            // set before any row is drawn.
            SelecionaLarguraTela();
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.ADMIN_VENDA_TOP_10, "", this);

        }

        /// <summary>
        /// Carrega os componentes visuais do formulário.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // Every view id used later in this activity is looked up in this layout.
            SetContentView(Resource.Layout.Telas6_1_Top10);
            ltv_Topicos = FindViewById<ListView>(Resource.Id.ltv_Topicos);
            GetFrameLayout(Resource.Id.fml_AreaLayout3).Visibility = ViewStates.Visible;
            // The message-menu button opens the messages module for this same module code.
            GetImageButton(Resource.Id.ibt_MenuMensagem).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_TOP_10);
            };
            AddDisposable(this.ltv_Topicos);
        }

        /// <summary>
        /// Carrega os parâmetros de consulta.
        /// </summary>
        private void CarregaParametrosConsulta()
        {
            // The type code picks the query branch in SelecionaDadosTop10.
            _tipoTop10 = this.Intent.GetStringExtra(INTENT_E_TOP_10);
            _codVendedor = this.Intent.GetStringExtra(INTENT_E_COD_VENDEDOR);
            // Only the exact string "0" clears the flag. A null or any other value sets it.
            _idfTop10ProdCliente = this.Intent.GetStringExtra(INTENT_E_TOP_10_PROD_CLIENTE) == "0" ? false : true;
            _dataInicial = this.Intent.GetStringExtra(INTENT_E_DATA_INICIAL);
            _dataFinal = Intent.GetStringExtra(INTENT_E_DATA_FINAL);
        }

        /// <summary>
        /// Invoca os métodos necessários para a seleção dos dados do Top 10.
        /// </summary>
        private void SelecionaDadosTop10()
        {
            // The date string is parsed by fixed positions: characters 0-1 are the day, 3-4 the
            // month and 6-9 the year, so a day/month/year string of ten characters is expected. A
            // shorter string makes Substring throw, and non-digits make Int32.Parse throw.
            _dtInicial = new DateTime(Int32.Parse(_dataInicial.Substring(6, 4)), Int32.Parse(_dataInicial.Substring(3, 2)), Int32.Parse(_dataInicial.Substring(0, 2)));
            _dtFinal = new DateTime(Int32.Parse(_dataFinal.Substring(6, 4)), Int32.Parse(_dataFinal.Substring(3, 2)), Int32.Parse(_dataFinal.Substring(0, 2)));
            // Every branch loads the same kind of topics table and differs only in the top-ten
            // query, the title and the currency flag. A code outside "0" to "3" leaves the title,
            // both tables and the flag as they were.
            switch (_tipoTop10)
            {
                case "0":
                    GetTextView(Resource.Id.lbl_Topico).Text = "Produtos mais vendidos";
                    // Types "0" and "3" show plain counts, so _idfExibeValorCurrency stays false.
                    _DTTOPICOS = MDN_GlobalVars.Usuario.Equipe.SelecionaTopicosRelatorios(_tipoTop10, _idfTop10ProdCliente, _codVendedor, _dtInicial.Date, _dtFinal.Date);
                    _DTTOP10 = MDN_GlobalVars.Usuario.Equipe.SelecionaTop10ProdutosMaisVendidos(_codVendedor, _dtInicial.Date, _dtFinal.Date);
                    _idfExibeValorCurrency = false;
                    break;
                case "1":
                    GetTextView(Resource.Id.lbl_Topico).Text = "Clientes que mais compraram";
                    _DTTOPICOS = MDN_GlobalVars.Usuario.Equipe.SelecionaTopicosRelatorios(_tipoTop10, _idfTop10ProdCliente, _codVendedor, _dtInicial.Date, _dtFinal.Date);
                    // Types "1" and "2" turn currency formatting on for row 0.
                    _DTTOP10 = MDN_GlobalVars.Usuario.Equipe.SelecionaTop10ClientesMaisCompraram(_codVendedor, _dtInicial.Date, _dtFinal.Date);
                    _idfExibeValorCurrency = true;
                    break;
                case "2":
                    GetTextView(Resource.Id.lbl_Topico).Text = "Vendedores que mais venderam";
                    _DTTOPICOS = MDN_GlobalVars.Usuario.Equipe.SelecionaTopicosRelatorios(_tipoTop10, _idfTop10ProdCliente, _codVendedor, _dtInicial.Date, _dtFinal.Date);
                    // Unlike the other branches, this top-ten query gets no seller code, only the
                    // date range.
                    _DTTOP10 = MDN_GlobalVars.Usuario.Equipe.SelecionaTop10VendedoresMaisFaturaram(_dtInicial.Date, _dtFinal.Date);
                    _idfExibeValorCurrency = true;
                    break;
                case "3":
                    GetTextView(Resource.Id.lbl_Topico).Text = "Motivos de não venda mais utilizados";
                    _DTTOPICOS = MDN_GlobalVars.Usuario.Equipe.SelecionaTopicosRelatorios(_tipoTop10, _idfTop10ProdCliente, _codVendedor, _dtInicial.Date, _dtFinal.Date);
                    _DTTOP10 = MDN_GlobalVars.Usuario.Equipe.SelecionaTop10MotivosNaoVendaMaisUtilizados(_codVendedor, _dtInicial.Date, _dtFinal.Date);
                    _idfExibeValorCurrency = false;
                    break;
            }
        }

        /// <summary>
        /// Chama os métodos necessários para exibir a grade com os produtos.
        /// </summary>
        private void ExibeGraficoTop10()
        {
            // Each call creates a new adapter over _DTTOPICOS, so every visible row is bound again
            // through Customize. ExibeOcultaInfosRelatorio relies on this to reset the rows.
            ltv_Topicos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.FIL_RelTop10, this._DTTOPICOS);
            ((Ldx_ListAdapter)this.ltv_Topicos.Adapter).Customize = this.Customize;
            ((Ldx_ListAdapter)this.ltv_Topicos.Adapter).AddCampoLista("TITULO", Resource.Id.lbl_TituloGraf);
        }

        /// <summary>
        /// Seleciona a largura da tela.
        /// </summary>
        private void SelecionaLarguraTela()
        {
            // Both values are read in pixels so they can be subtracted directly in Customize.
            DisplayMetrics metrics = this.Resources.DisplayMetrics;
            _widthInDp = metrics.WidthPixels;
            // The 150 dp text allowance is converted to pixels. For example, with a density of 3.0
            // it becomes 450 px, so on a 1080 px wide screen a bar can use at most 630 px.
            _widthTxvMaiorValor = (int)(150 * this.Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Customiza a exibição das informações.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="dataTable">The data table.</param>
        /// <param name="position">The position.</param>
        private void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Holds the first record's TOTAL. Every bar width in the row is divided by it, so each
            // bar is drawn relative to the first one.
            decimal menorInteiro;

            // Starts empty, so any row that matches neither branch below shows the no-results
            // message.
            Ldx_DbDataTable DTTOPPROCLI = new Ldx_DbDataTable();
            // Row 0 draws _DTTOP10 directly. Row 1 always stays empty. Rows 2 and up draw a
            // per-client query only when the flag is set; otherwise they also stay empty.
            if (position == 0)
            {
                DTTOPPROCLI = this._DTTOP10;
            }
            else if (position > 1 && _idfTop10ProdCliente)
            {
                // Row 2 maps to _DTTOP10's first record, row 3 to its second, and so on. The
                // cursor is set explicitly because drawing row 0 moves this same table's Position.
                _DTTOP10.Position = position - 2;
                // The per-client query runs each time such a row is bound, so scrolling or
                // rebuilding the adapter queries again.
                DTTOPPROCLI = MDN_GlobalVars.Usuario.Equipe.SelecionaTop10ProdutosMaisVendidosPorCliente(_DTTOP10.FieldByName("CODIGO").AsString, _dtInicial.Date, _dtFinal.Date);
            }

            // The extra panel is collapsed every time a row is bound, so reused and rebound rows
            // always start closed. This matches the plus image set just below.
            view.FindViewById<LinearLayout>(Resource.Id.lnl_LP05).Visibility = ViewStates.Gone;
            // Every row except row 1 gets the expand icon.
            if (position != 1)
            {
                view.FindViewById<ImageView>(Resource.Id.imv_LP05).SetImageResource(Resource.Drawable.Mais_36x36);
                view.FindViewById<ImageView>(Resource.Id.imv_LP05).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.imv_LP05).Visibility = ViewStates.Gone;
            }
            // Storing the panel in the icon's Tag lets the shared click handler find which row's
            // panel to toggle without knowing the row position.
            view.FindViewById<ImageView>(Resource.Id.imv_LP05).Tag = view.FindViewById<LinearLayout>(Resource.Id.lnl_LP05);
            view.FindViewById<ImageView>(Resource.Id.imv_LP05).Clickable = true;
            // Customize runs again whenever a row view is reused. Removing the handler before
            // adding it keeps exactly one handler on the icon instead of stacking a new one on
            // each bind.
            view.FindViewById<ImageView>(Resource.Id.imv_LP05).Click -= btn_ClickExibeOcultaInfosRelatorios;
            view.FindViewById<ImageView>(Resource.Id.imv_LP05).Click += btn_ClickExibeOcultaInfosRelatorios;

            // With no records, every bar and label is hidden. On a reused row, the branches below
            // make visible again each slot they fill.
            if (DTTOPPROCLI.RecordCount == 0)
            {
                // Reached for row 1, for rows 2 and up when the per-client flag is off, and
                // whenever the chosen query returns no records.
                view.FindViewById<TextView>(Resource.Id.lbl_TituloTopico01).Text = "Nenhum resultado encontrado";
                view.FindViewById<LinearLayout>(Resource.Id.lnl_BarraGrafico).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico02).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico02).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico03).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico03).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico04).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico04).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico05).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico05).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico06).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico06).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico07).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico07).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico08).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico08).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico09).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico09).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.txv_Topico10).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico10).Visibility = ViewStates.Gone;
            }
            else
            {
                // For row 0, DTTOPPROCLI is the same object as _DTTOP10, so this moves _DTTOP10's
                // cursor as well.
                DTTOPPROCLI.Position = 0;
                // This is the divisor for every bar in the row. For example, if the first TOTAL is
                // 200, a record with TOTAL 200 gets the full available width.
                menorInteiro = DTTOPPROCLI.FieldByName("TOTAL").AsInteger;
                // Always true here, because the empty case was handled above.
                if (DTTOPPROCLI.RecordCount > 0)
                {
                    view.FindViewById<TextView>(Resource.Id.lbl_TituloTopico01).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_BarraGrafico).Visibility = ViewStates.Visible;
                    // Only row 0 uses currency formatting. Per-client rows show their totals as
                    // raw strings even for the currency report types.
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_00).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_00).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View g = view.FindViewById<View>(Resource.Id.viw_Comprimento01);
                    // Width = TOTAL × (screen px − text px) / first TOTAL, truncated to int. For
                    // example, 630 px available, a first TOTAL of 200 and this TOTAL of 50 give 50
                    // × 630 / 200 = 157.5, drawn as 157 px.
                    g.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    // The width changes a view that is already laid out, so a new layout pass is
                    // requested for it.
                    g.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.lbl_TituloTopico01).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_BarraGrafico).Visibility = ViewStates.Gone;
                }
                // Slots 2 to 10 repeat the slot-1 steps: move the cursor to index k, and fill the
                // slot only if RecordCount exceeds k; otherwise hide its label and bar. Each
                // filled slot is made visible again, because an earlier bind may have hidden it.
                DTTOPPROCLI.Position = 1;
                if (DTTOPPROCLI.RecordCount > 1)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico02).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico02).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico02).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_01).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_01).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View h = view.FindViewById<View>(Resource.Id.viw_Comprimento02);
                    // The same scaling as the first bar, still divided by the first record's
                    // TOTAL.
                    h.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    h.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico02).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico02).Visibility = ViewStates.Gone;
                }
                // Third slot: cursor index 2, drawn only when there are at least three records.
                DTTOPPROCLI.Position = 2;
                if (DTTOPPROCLI.RecordCount > 2)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico03).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico03).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico03).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_02).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_02).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View i = view.FindViewById<View>(Resource.Id.viw_Comprimento03);
                    i.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    i.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico03).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico03).Visibility = ViewStates.Gone;
                }
                // Fourth slot, shown only with at least four records.
                DTTOPPROCLI.Position = 3;
                if (DTTOPPROCLI.RecordCount > 3)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico04).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico04).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico04).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_03).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_03).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View j = view.FindViewById<View>(Resource.Id.viw_Comprimento04);
                    j.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    j.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico04).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico04).Visibility = ViewStates.Gone;
                }
                // Fifth slot, cursor index 4.
                DTTOPPROCLI.Position = 4;
                if (DTTOPPROCLI.RecordCount > 4)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico05).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico05).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico05).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_04).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_04).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View k = view.FindViewById<View>(Resource.Id.viw_Comprimento05);
                    k.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    k.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico05).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico05).Visibility = ViewStates.Gone;
                }
                // Sixth slot, cursor index 5.
                DTTOPPROCLI.Position = 5;
                if (DTTOPPROCLI.RecordCount > 5)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico06).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico06).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico06).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_05).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_05).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View l = view.FindViewById<View>(Resource.Id.viw_Comprimento06);
                    l.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    l.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico06).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico06).Visibility = ViewStates.Gone;
                }
                // Seventh slot, cursor index 6.
                DTTOPPROCLI.Position = 6;
                if (DTTOPPROCLI.RecordCount > 6)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico07).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico07).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico07).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_06).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_06).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View m = view.FindViewById<View>(Resource.Id.viw_Comprimento07);
                    m.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    m.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico07).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico07).Visibility = ViewStates.Gone;
                }
                // Eighth slot, cursor index 7.
                DTTOPPROCLI.Position = 7;
                if (DTTOPPROCLI.RecordCount > 7)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico08).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico08).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico08).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_07).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_07).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View n = view.FindViewById<View>(Resource.Id.viw_Comprimento08);
                    n.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    n.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico08).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico08).Visibility = ViewStates.Gone;
                }
                // Ninth slot, cursor index 8.
                DTTOPPROCLI.Position = 8;
                if (DTTOPPROCLI.RecordCount > 8)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico09).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico09).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico09).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_08).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_08).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View o = view.FindViewById<View>(Resource.Id.viw_Comprimento09);
                    o.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    o.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico09).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico09).Visibility = ViewStates.Gone;
                }
                // Tenth and last slot. The layout has exactly ten bars, so any records beyond the
                // tenth are never drawn.
                DTTOPPROCLI.Position = 9;
                if (DTTOPPROCLI.RecordCount > 9)
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico10).Text = DTTOPPROCLI.FieldByName("DESCRICAO").AsString;
                    view.FindViewById<TextView>(Resource.Id.txv_Topico10).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico10).Visibility = ViewStates.Visible;
                    if (_idfExibeValorCurrency && position == 0)
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_09).Text = new Ldx_Object(DTTOPPROCLI.FieldByName("TOTAL").AsDecimal).DecimalFormatCurrency().AsString;
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.txv_09).Text = DTTOPPROCLI.FieldByName("TOTAL").AsString;
                    }
                    View p = view.FindViewById<View>(Resource.Id.viw_Comprimento10);
                    // The last bar uses the same formula and divisor as the others in the row.
                    p.LayoutParameters.Width = (int)((DTTOPPROCLI.FieldByName("TOTAL").AsInteger * (decimal)(_widthInDp - _widthTxvMaiorValor)) / menorInteiro);
                    p.RequestLayout();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txv_Topico10).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.lnl_PosicaoGrafico10).Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Exibes the oculta infos relatorio.
        /// </summary>
        private void ExibeOcultaInfosRelatorio(ImageView imvSender)
        {
            // The Tag holds the panel that Customize linked to this icon. The using block disposes
            // this managed reference when the toggle ends.
            using (LinearLayout lnlExibeOcultaInfo = (LinearLayout)(imvSender.Tag))
            {
                // The panel's current visibility decides the direction of the toggle.
                if (lnlExibeOcultaInfo.Visibility == ViewStates.Visible)
                {
                    lnlExibeOcultaInfo.Visibility = ViewStates.Gone;
                    imvSender.SetImageResource(Resource.Drawable.Mais_36x36);
                    // Collapsing rebuilds the adapter. Because every bind hides the panel and
                    // resets the icon, all rows return to the collapsed state and their charts are
                    // redrawn.
                    ExibeGraficoTop10();
                }
                else
                {
                    // Expanding only shows this row's panel and switches to the minus icon,
                    // without rebinding the list.
                    lnlExibeOcultaInfo.Visibility = ViewStates.Visible;
                    imvSender.SetImageResource(Resource.Drawable.Menos_36x36);
                }
            }
        }
        #endregion
    }
}
