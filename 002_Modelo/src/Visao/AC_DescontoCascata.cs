/*
 * Two Android activities edit discounts on an order. AC_DescontoCascata reads a base value, up to
 * five percentage discounts and a type from the launching Intent. Each time a field is edited it
 * recomputes the compounded total percentage and the discounted value, and it returns the five
 * percentages plus that total in its result Intent. AC_DescontoComissaoVendedor loads an order by
 * its code and lets the user give the seller-commission discount either as an amount or as a
 * percentage of the order value, keeping the two fields in step. When confirmed, it checks the
 * percentage against a maximum and saves the order. Both classes set a _lockChange flag while the
 * code itself writes to an edit field, so the TextChanged handlers fired by that write return
 * without recalculating.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using System.Landix;
using Android.Content;
using Android.Views;
using Android.Text;
using DORTATIX;

namespace Visao
{
    #region AC_DescontoCascata

    /// <summary>
    /// Portrait only, and orientation and screen-size changes are declared as handled, so rotating
    /// does not recreate the activity and the fields below keep their values.
    /// </summary>
    [Activity(Label = "Desconto Cascata", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]

    public class AC_DescontoCascata : Visao.ACN_Base
    {
        #region Constantes

        /// <summary>
        /// Keys of the Intent extras. The five DESCONTO keys are read in IniciaActivity and written
        /// back in AplicaDescontoCascata. INTENT_ES_VLR_BASE_FINAL is read as the base value but
        /// written back holding the combined percentage.
        /// </summary>
        public const string INTENT_E_DESCRICAO = "com.landix.flex.AC_DescontoCascata.INTENT_E_DESCRICAO";
        public const string INTENT_ES_VLR_BASE_FINAL = "com.landix.flex.AC_DescontoCascata.INTENT_ES_VLR_BASE_FINAL";
        public const string INTENT_ES_DESCONTO1 = "com.landix.flex.AC_DescontoCascata.INTENT_ES_DESCONTO1";
        public const string INTENT_ES_DESCONTO2 = "com.landix.flex.AC_DescontoCascata.INTENT_ES_DESCONTO2";
        public const string INTENT_ES_DESCONTO3 = "com.landix.flex.AC_DescontoCascata.INTENT_ES_DESCONTO3";
        public const string INTENT_ES_DESCONTO4 = "com.landix.flex.AC_DescontoCascata.INTENT_ES_DESCONTO4";
        public const string INTENT_ES_DESCONTO5 = "com.landix.flex.AC_DescontoCascata.INTENT_ES_DESCONTO5";
        /// <summary>
        /// Carries the int value of EN_TipoDescCascata; when absent it reads as 0.
        /// </summary>
        public const string INTENT_E_IDF_TIPO = "com.landix.flex.AC_DescontoCascata.INTENT_E_IDF_TIPO";

        #endregion

        #region Atributos

        private EditText edt_desc1,
                        edt_desc2,
                        edt_desc3,
                        edt_desc4,
                        edt_desc5;
        private TextView txv_descTotal,
                        txv_vlrFinal;
        /// <summary>
        /// Combined percentage from the last run of CalculaDescontoCascata; AplicaDescontoCascata
        /// returns it.
        /// </summary>
        private decimal _descontoTotal;
        private decimal _vlrBase;
        /// <summary>
        /// The five percentages. They start from the Intent, and after each CalculaDescontoCascata
        /// run they mirror the edit fields, which is what gets returned.
        /// </summary>
        private decimal _desc1;
        private decimal _desc2;
        private decimal _desc3;
        private decimal _desc4;
        private decimal _desc5;
        private Modelo.EN_TipoDescCascata _tipoDesconto;
        /// <summary>
        /// True while IniciaActivity fills the edit fields, so CalculaDescontoCascata returns early
        /// for each of those writes.
        /// </summary>
        private bool _lockChange;

        #endregion

        #region Eventos Activity

        /// <summary>
        /// All setup happens in IniciaActivity, after the base class has run its own OnCreate.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #endregion

        #region Eventos Campos

        //TOTAL DE DESCONTO
        private void edt_desc_TextChanged(object sender, TextChangedEventArgs e)
        {
            // All five percentage fields share this handler, so editing any one of them recomputes
            // the whole cascade from all five.
            CalculaDescontoCascata();
        }

        #endregion

        #region override

        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-messages indicator each time the activity comes back to the
            // foreground, with module NENHUM.
            AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.NENHUM, null);
        }

        #endregion

        #region Metodos

        private void IniciaActivity()
        {
            // Must come first: it sets the content view and assigns the edit fields and text views
            // used below.
            CarregaComponentesVisuais();
            _tipoDesconto = (Modelo.EN_TipoDescCascata)Intent.GetIntExtra(INTENT_E_IDF_TIPO, 0);

            // For any type other than ITEM_PEDIDO, the base label reads as an order total and the
            // quantity row is hidden.
            if (_tipoDesconto == Modelo.EN_TipoDescCascata.ITEM_PEDIDO)
            {
                Modelo.MDN_GlobalVars.GravaLogModulo(Modelo.EN_Modulos.PEDIDO, Modelo.ENN_AcaoDireito.EXECUTAR, "DESCONTO CASCATA PROD: " + Intent.GetStringExtra(INTENT_E_DESCRICAO));
            }
            else
            {
                Modelo.MDN_GlobalVars.GravaLogModulo(Modelo.EN_Modulos.PEDIDO, Modelo.ENN_AcaoDireito.EXECUTAR, "DESCONTO CASCATA PED: " + Intent.GetStringExtra(INTENT_E_DESCRICAO));

                GetTextView(Resource.Id.txv_descTotalVlrBaseTit).Text = "Total Pedido:";
                GetTableRow(Resource.Id.trw_descCascataQtd).Visibility = ViewStates.Gone;
            }

            // Extras arrive as floats and are converted to decimal; a missing extra gives 0.
            _vlrBase = (decimal)Intent.GetFloatExtra(INTENT_ES_VLR_BASE_FINAL, 0);
            _desc1 = (decimal)Intent.GetFloatExtra(INTENT_ES_DESCONTO1, 0);
            _desc2 = (decimal)Intent.GetFloatExtra(INTENT_ES_DESCONTO2, 0);
            _desc3 = (decimal)Intent.GetFloatExtra(INTENT_ES_DESCONTO3, 0);
            _desc4 = (decimal)Intent.GetFloatExtra(INTENT_ES_DESCONTO4, 0);
            _desc5 = (decimal)Intent.GetFloatExtra(INTENT_ES_DESCONTO5, 0);

            GetTextView(Resource.Id.txv_avisoTitulo).Text = "Desconto Cascata";
            GetTextView(Resource.Id.txv_avisoSubTitulo).Text = Intent.GetStringExtra(INTENT_E_DESCRICAO);
            GetTextView(Resource.Id.txv_descTotalVlrBase).Text = new Ldx_Object(_vlrBase).DecimalFormatCurrency().AsString;
            // With the lock set, the five assignments do not each trigger a recalculation on
            // partly filled fields. A single recalculation runs after the lock is released.
            _lockChange = true;
            edt_desc1.Text = new Ldx_Object(_desc1).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_desc2.Text = new Ldx_Object(_desc2).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_desc3.Text = new Ldx_Object(_desc3).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_desc4.Text = new Ldx_Object(_desc4).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            edt_desc5.Text = new Ldx_Object(_desc5).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            CalculaDescontoCascata();
        }

        private void CarregaComponentesVisuais()
        {
            this.SetContentView(Resource.Layout.MCN_AC_DescontoCascata);
            // The apply button returns the current values to the caller.
            GetImageButton(Resource.Id.imb_descontoCascata).Click += (b, c) => { AplicaDescontoCascata(); };
            GetFrameLayout(Resource.Id.frl_avisoMensagens).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imb_modMensagens).Click += (b, c) => { AbreModuloMensagens(Modelo.EN_Modulos.NENHUM, null); };
            txv_descTotal = GetTextView(Resource.Id.txv_descTotal);
            txv_vlrFinal = GetTextView(Resource.Id.txv_descTotalVlrBaseFinal);

            edt_desc1 = GetEditText(Resource.Id.edt_desc1);
            edt_desc2 = GetEditText(Resource.Id.edt_desc2);
            edt_desc3 = GetEditText(Resource.Id.edt_desc3);
            edt_desc4 = GetEditText(Resource.Id.edt_desc4);
            edt_desc5 = GetEditText(Resource.Id.edt_desc5);

            // One handler is attached to all five fields.
            edt_desc1.TextChanged += new EventHandler<TextChangedEventArgs>(edt_desc_TextChanged);
            edt_desc2.TextChanged += new EventHandler<TextChangedEventArgs>(edt_desc_TextChanged);
            edt_desc3.TextChanged += new EventHandler<TextChangedEventArgs>(edt_desc_TextChanged);
            edt_desc4.TextChanged += new EventHandler<TextChangedEventArgs>(edt_desc_TextChanged);
            edt_desc5.TextChanged += new EventHandler<TextChangedEventArgs>(edt_desc_TextChanged);

            // The same unsigned-decimal filter, with the same arguments, is set on every
            // percentage field.
            edt_desc1.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_desc1, 3, 2, "0"));
            edt_desc2.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_desc2, 3, 2, "0"));
            edt_desc3.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_desc3, 3, 2, "0"));
            edt_desc4.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_desc4, 3, 2, "0"));
            edt_desc5.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_desc5, 3, 2, "0"));

            AddDisposable(edt_desc1);
            AddDisposable(edt_desc2);
            AddDisposable(edt_desc3);
            AddDisposable(edt_desc4);
            AddDisposable(edt_desc5);
            AddDisposable(txv_descTotal);
            AddDisposable(txv_vlrFinal);
        }

        /// <summary>
        /// Applies the discounts one after another: each percentage is taken from what the previous
        /// ones left. The combined percentage is 100 minus 100 times the product of the remaining
        /// fractions. It then shows that total and the base value reduced by it.
        /// </summary>
        public void CalculaDescontoCascata()
        {
            // Skips work while IniciaActivity is still writing the initial field values.
            if (_lockChange)
                return;

            _descontoTotal = 0.00M;
            // A blank field counts as 0; any other text is parsed with decimal.Parse, which uses
            // the current culture.
            _desc1 = edt_desc1.Text.Trim() == "" ? 0.00M : decimal.Parse(edt_desc1.Text.Trim());
            _desc2 = edt_desc2.Text.Trim() == "" ? 0.00M : decimal.Parse(edt_desc2.Text.Trim());
            _desc3 = edt_desc3.Text.Trim() == "" ? 0.00M : decimal.Parse(edt_desc3.Text.Trim());
            _desc4 = edt_desc4.Text.Trim() == "" ? 0.00M : decimal.Parse(edt_desc4.Text.Trim());
            _desc5 = edt_desc5.Text.Trim() == "" ? 0.00M : decimal.Parse(edt_desc5.Text.Trim());

            // Example: 10 and 5 with the rest zero gives 100 - 100 × 0.90 × 0.95 = 100 - 85.5 =
            // 14.5, not 15. A single 100 gives 100 whatever the others are.
            _descontoTotal = (100 - 100 * ((100 - _desc1) / 100) * ((100 - _desc2) / 100) * ((100 - _desc3) / 100) *
                              ((100 - _desc4) / 100) * ((100 - _desc5) / 100));

            // Rounded to the configured number of decimals before formatting, then shown with a
            // percent sign.
            txv_descTotal.Text = new Ldx_Object(_descontoTotal).Round(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";

            // Final value = base - base × total / 100, rounded. Example: base 200 with 14.5% gives
            // 200 - 29 = 171.00. Both branches compute the same expression.
            if (_tipoDesconto == Modelo.EN_TipoDescCascata.ITEM_PEDIDO)
                txv_vlrFinal.Text = new Ldx_Object(_vlrBase - (_vlrBase * (_descontoTotal / 100))).Round(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).DecimalFormatCurrency(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            else
                txv_vlrFinal.Text = new Ldx_Object(_vlrBase - (_vlrBase * (_descontoTotal / 100))).Round(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).DecimalFormatCurrency(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
        }

        /// <summary>
        /// Returns the values from the last CalculaDescontoCascata run rather than re-reading the
        /// fields. Values are cast back to float to match how they were read, then the result is
        /// set to Ok and the activity finishes.
        /// </summary>
        private void AplicaDescontoCascata()
        {
            var it = new Intent();
            it.PutExtra(INTENT_ES_DESCONTO1, (float)_desc1);
            it.PutExtra(INTENT_ES_DESCONTO2, (float)_desc2);
            it.PutExtra(INTENT_ES_DESCONTO3, (float)_desc3);
            it.PutExtra(INTENT_ES_DESCONTO4, (float)_desc4);
            it.PutExtra(INTENT_ES_DESCONTO5, (float)_desc5);
            // The combined percentage goes back under the base-value key, so the caller reads the
            // total discount from it.
            it.PutExtra(INTENT_ES_VLR_BASE_FINAL, (float)_descontoTotal);
            this.SetResult(Result.Ok, it);
            this.Finish();
        }

        #endregion
    }

    #endregion

    #region AC_DescontoComissaoVendedor

    /// <summary>
    /// Same window, orientation and configuration-change settings as AC_DescontoCascata.
    /// </summary>
    [Activity(Label = "Desconto Comissão Vendedor", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]

    public class AC_DescontoComissaoVendedor : Visao.ACN_Base
    {
        #region Constantes

        /// <summary>
        /// Key of the order code extra used to load the order.
        /// </summary>
        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_DescontoComissaoVendedor.INTENT_E_COD_PEDIDO";

        #endregion

        #region Atributos

        private EditText edt_vlrDesconto,
                         edt_percDesconto;
        private TextView txv_vlrComDesconto;
        /// <summary>
        /// Order loaded from the code passed in. The handlers write the discount and commission
        /// fields directly onto it, and only ConfirmaPercentual saves it through Update.
        /// </summary>
        private Modelo.MD_PedidoMD1 _pedidoControle;
        /// <summary>
        /// Despite its name, holds the discount as a percentage of the order value, set from either
        /// edit field.
        /// </summary>
        private decimal _vlrDesconto;
        /// <summary>
        /// The team's seller-commission percentage at load time. It is both the upper limit checked
        /// in ConfirmaPercentual and the figure the discount is subtracted from to give the
        /// remaining commission.
        /// </summary>
        private decimal _descontoMaximo;
        private bool _lockChange;

        #endregion

        #region Eventos Activity

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #endregion

        #region override

        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-messages indicator for the DESCONTO_COMISSAO module each time
            // the activity resumes.
            AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.DESCONTO_COMISSAO, null);
        }

        #endregion

        #region Metodos

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();
            // Loads the order using the code from the Intent and the "TMVSCAB" argument.
            _pedidoControle = new Modelo.MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");

            // If the order did not load, an alert is shown whose callback calls CancelaAbertura,
            // and the rest of setup is skipped.
            if (_pedidoControle.IsEmpty)
            {
                Modelo.Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido!", this, (b, c) => { CancelaAbertura(); }, false, Modelo.ENN_TipoAlerta.NENHUM);
                return;
            }

            Modelo.MDN_GlobalVars.GravaLogModulo(Modelo.EN_Modulos.PEDIDO, Modelo.ENN_AcaoDireito.EXECUTAR, "PEDIDO: " + _pedidoControle.Codigo + " - CLIENTE: " + _pedidoControle.Cliente.Codigo);

            GetTextView(Resource.Id.txv_avisoTitulo).Text = "Desconto Comissão Vendedor";
            GetTextView(Resource.Id.txv_avisoSubTitulo).Text = _pedidoControle.Cliente.RazaoSocial;
            GetTextView(Resource.Id.txv_descComisVendVlrBase).Text = new Ldx_Object(_pedidoControle.VlrPedido).DecimalFormatCurrency(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            GetTextView(Resource.Id.txv_descComisVendPerc).Text = new Ldx_Object(_pedidoControle.Equipe.PercComissaoVendedorPedido).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            if (Modelo.MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == Modelo.EN_ModoArredondamento.TODOS_CALCULOS)
                _descontoMaximo = new Ldx_Object(_pedidoControle.Equipe.PercComissaoVendedorPedido).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            else
                _descontoMaximo = _pedidoControle.Equipe.PercComissaoVendedorPedido;

            // The stored discount amount is written under the lock, then the percentage field and
            // labels are derived from it once.
            _lockChange = true;
            edt_vlrDesconto.Text = new Ldx_Object(_pedidoControle.VlrDescontoComissaoVendedor).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaPercentualDesconto();
        }

        private void CarregaComponentesVisuais()
        {
            this.SetContentView(Resource.Layout.MCN_AC_DescontoComissaoVendedor);
            GetFrameLayout(Resource.Id.frl_avisoMensagens).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imb_modMensagens).Click += (b, c) => { AbreModuloMensagens(Modelo.EN_Modulos.DESCONTO_COMISSAO, null); };

            edt_vlrDesconto = GetEditText(Resource.Id.edt_descVendedorVlrDesconto);
            edt_percDesconto = GetEditText(Resource.Id.edt_descVendedorPercDesconto);
            txv_vlrComDesconto = GetTextView(Resource.Id.txv_descComisVendVlrBaseVlrFinal);

            #region imb_descontoVendedor

            // Confirming validates and saves; see ConfirmaPercentual.
            GetImageButton(Resource.Id.imb_descontoVendedor).Click += (b, c) =>
                {
                    ConfirmaPercentual();
                };

            #endregion

            // Each field's handler rewrites the other field. The lock set inside the handlers
            // stops that write from calling back the first handler and looping.
            edt_vlrDesconto.TextChanged += new EventHandler<TextChangedEventArgs>
                                            ((b, c) => { AtualizaPercentualDesconto(); });

            edt_percDesconto.TextChanged += new EventHandler<TextChangedEventArgs>
                                            ((b, c) => { AtualizaValorDesconto(); });

            // Both fields get the unsigned-decimal filter with the same arguments.
            edt_vlrDesconto.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_vlrDesconto, 9, 2, "0"));
            edt_percDesconto.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_percDesconto, 9, 2, "0"));

            AddDisposable(edt_vlrDesconto);
            AddDisposable(edt_percDesconto);
            AddDisposable(txv_vlrComDesconto);
        }

        /// <summary>
        /// Derives the percentage from the typed amount. Example: order 1000, amount 25 gives 2.5%;
        /// with a maximum of 5 the remaining commission is 2.5.
        /// </summary>
        private void AtualizaPercentualDesconto()
        {
            if (_lockChange)
                return;

            // A blank amount field counts as zero.
            _pedidoControle.VlrDescontoComissaoVendedor = edt_vlrDesconto.Text.Trim().Length > 0 ? decimal.Parse(edt_vlrDesconto.Text.Trim()) : 0.0000M;

            if (Modelo.MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == Modelo.EN_ModoArredondamento.TODOS_CALCULOS)
            {
                _vlrDesconto = new Ldx_Object((_pedidoControle.VlrDescontoComissaoVendedor / _pedidoControle.VlrPedido) * 100.00M).Round(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                _pedidoControle.PercComissaoVendedorPedido = new Ldx_Object(_descontoMaximo - _vlrDesconto).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                _pedidoControle.PercDescontoComissaoVendedor = new Ldx_Object(_vlrDesconto).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
            else
            {
                _vlrDesconto = (_pedidoControle.VlrDescontoComissaoVendedor / _pedidoControle.VlrPedido) * 100.00M;
                _pedidoControle.PercComissaoVendedorPedido = _descontoMaximo - _vlrDesconto;
                _pedidoControle.PercDescontoComissaoVendedor = _vlrDesconto;
            }

            // The percentage field is written under the lock so AtualizaValorDesconto does not run
            // and recompute the amount.
            _lockChange = true;
            edt_percDesconto.Text = new Ldx_Object(_vlrDesconto).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaValorComDesconto();
        }

        /// <summary>
        /// Reverse direction: derives the amount from the typed percentage. Example: 2.5% of an
        /// order of 1000 gives 25.00, and commission 5 - 2.5 = 2.5.
        /// </summary>
        private void AtualizaValorDesconto()
        {
            if (_lockChange)
                return;

            _vlrDesconto = edt_percDesconto.Text.Trim().Length > 0 ? decimal.Parse(edt_percDesconto.Text.Trim()) : 0.0000M;
            // Unlike the amount-to-percentage path, the amount is always rounded here, whatever
            // the rounding mode.
            _pedidoControle.VlrDescontoComissaoVendedor = new Ldx_Object(_pedidoControle.VlrPedido * (_vlrDesconto / 100.00M)).Round(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            _pedidoControle.PercComissaoVendedorPedido = new Ldx_Object(_descontoMaximo - _vlrDesconto).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            _pedidoControle.PercDescontoComissaoVendedor = new Ldx_Object(_vlrDesconto).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            // The amount field is written under the lock so AtualizaPercentualDesconto does not
            // fire back.
            _lockChange = true;
            edt_vlrDesconto.Text = new Ldx_Object(_pedidoControle.VlrDescontoComissaoVendedor).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaValorComDesconto();
        }

        /// <summary>
        /// Shows the order value minus the discount amount, and the commission percentage left
        /// after the discount.
        /// </summary>
        private void AtualizaValorComDesconto()
        {
            txv_vlrComDesconto.Text = new Ldx_Object(_pedidoControle.VlrPedido - _pedidoControle.VlrDescontoComissaoVendedor).DecimalFormatCurrency(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            GetTextView(Resource.Id.txv_descComisVendPerc).Text = new Ldx_Object(_pedidoControle.PercComissaoVendedorPedido).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
        }

        /// <summary>
        /// Checks the last computed percentage against the maximum. Example: maximum 5 and 6
        /// entered shows the alert and keeps the activity open; 4 saves the order and closes.
        /// </summary>
        private void ConfirmaPercentual()
        {
            if (_vlrDesconto > _descontoMaximo)
            {
                Modelo.Ldx_AlertDialog.Alerta("O percentual de desconto comissão está maior que o percentual máximo permitido de: " +
                                    new Ldx_Object(_descontoMaximo).DecimalFormat(Modelo.MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\n" +
                                    "Percentual não permitido.", this, null, true, Modelo.ENN_TipoAlerta.NENHUM);
                // Selects and focuses the percentage field so the user can correct it without
                // leaving the screen.
                edt_percDesconto.SelectAll();
                edt_percDesconto.RequestFocus();
            }
            else
            {
                // AtualizaValorFinal runs on the order before Update saves it.
                _pedidoControle.AtualizaValorFinal();

                // A return value of zero or less from Update counts as failure, and the caller
                // gets Canceled.
                if (_pedidoControle.Update() <= 0)
                {
                    Modelo.Ldx_AlertDialog.Erro("Não foi possível atualizar o percentual de desconto comissão!", this, null, true);
                    SetResult(Result.Canceled);
                }
                else
                    this.SetResult(Result.Ok);
                
                // The activity finishes after either outcome, including right after the error
                // dialog is shown.
                this.Finish();
            }
        }

        #endregion
    }

    #endregion

}
