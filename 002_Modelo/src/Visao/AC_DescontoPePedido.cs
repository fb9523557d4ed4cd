/*
 * Edits the VlrDescontoPePedido discount of the order whose code arrives in the Intent, either as
 * an amount or as a percentage of VlrPedido. An optional button opens AC_DescontoCascata to fill
 * five cascade percentages. The two edit fields drive each other through TextChanged handlers
 * guarded by _lockChange. Any user edit clears the cascade percentages, while the load path and
 * the cascade result keep them. Confirming checks the percentage against ObtemPercDescMaxPePedido
 * unless the profile allows exceeding it, then calls AtualizaValorFinal, saves with Update and
 * closes with Ok or Canceled.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Desconto no Pé do Pedido", 
        ScreenOrientation = ScreenOrientation.Portrait, 
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
        WindowSoftInputMode = SoftInput.StateAlwaysVisible | SoftInput.AdjustPan)]
    public class AC_DescontoPePedido : ACN_Base
    {
        //Componentes visuais
        private EditText edt_vlrDesconto, edt_percDesconto;
        private TextView txv_vlrComDesconto;

        //Variáveis
        private MD_PedidoMD1 _pedidoControle;
        /// <summary>
        /// Holds the percentage, not an amount, whichever field set it; ConfirmaPercentual compares
        /// it against the maximum.
        /// </summary>
        private decimal _vlrDesconto;
        /// <summary>
        /// Set true around writes to an edit field made by code, so the TextChanged handler they
        /// trigger returns at once instead of rewriting the other field in a loop.
        /// </summary>
        private bool _lockChange;

        //Constantes na chamada
        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_DescontoPePedido.INTENT_E_COD_PEDIDO";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        //Verifica se precisa atualizar os dados no pedido
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Every result from a started screen goes to ProcessaActivityResult, whatever the
            // request code.
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes unread-message status on each resume, for the DESCONTO_PE_PEDIDO module.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.DESCONTO_PE_PEDIDO, null);
        }

        //Carrega dados para a tela
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();
            //Evita NPE
            _pedidoControle = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");
            // When no order matches the code, CancelaAbertura runs after the alert is dismissed,
            // and returning keeps the rest from reading an empty order.
            if (_pedidoControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta(@"Não foi possível carregar os dados do pedido!", this, delegate
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NENHUM);
                return;
            }
            //Grava log de acesso
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "PEDIDO: " + _pedidoControle.Codigo + " - CLIENTE: " + _pedidoControle.Cliente.Codigo);
            //Carrega dados
            GetTextView(Resource.Id.txv_titulo).Text = @"Desconto no Pé do Pedido";
            GetTextView(Resource.Id.txv_descricao).Text = _pedidoControle.Cliente.RazaoSocial;
            GetTextView(Resource.Id.txv_vlrTotal).Text = new Ldx_Object(_pedidoControle.VlrPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // The stored amount is written under the lock, then AtualizaPercentualDesconto(false)
            // derives the percentage and total while keeping any cascade percentages already on
            // the order.
            _lockChange = true;
            edt_vlrDesconto.Text = new Ldx_Object(_pedidoControle.VlrDescontoPePedido).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaPercentualDesconto(false);
        }

        //Carrega componentes visuais
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.menudescontope);
            GetFrameLayout(Resource.Id.frmMsg).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imbMsg).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.DESCONTO_PE_PEDIDO, null);
            };
            //Monta componentes do sistema
            edt_vlrDesconto = GetEditText(Resource.Id.edt_vlrDesconto);
            edt_percDesconto = GetEditText(Resource.Id.edt_percDesconto);
            txv_vlrComDesconto = GetTextView(Resource.Id.txv_vlrComDesconto);
            GetImageButton(Resource.Id.imbConfirmar).Click += delegate { ConfirmaPercentual(); };
            // The cascade button is wired only when IdfPermiteDescCascataPePedido is set;
            // otherwise it is hidden.
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescCascataPePedido)
            {
                GetImageButton(Resource.Id.imbDescCascata).Click += delegate
                {
                    AbreDescontoCascata();
                };
            }
            else GetImageButton(Resource.Id.imbDescCascata).Visibility = ViewStates.Gone;
                
            // These handlers pass true, so any typed change clears the cascade percentages.
            edt_vlrDesconto.TextChanged += delegate { AtualizaPercentualDesconto(true); };
            edt_percDesconto.TextChanged += delegate { AtualizaValorDesconto(true); };
            //Criar filtro para o campo de Valor e do percentual para não aceitar negativo
            edt_vlrDesconto.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_vlrDesconto, 9, 2, "0"));
            edt_percDesconto.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_percDesconto, 9, 2, "0"));
            AddDisposable(edt_vlrDesconto);
            AddDisposable(edt_percDesconto);
            AddDisposable(txv_vlrComDesconto);
        }

        /// <summary>
        /// Atualiza percentual do desconto com base no valor
        /// </summary>
        /// <param name="zeraDescontosCascata">Zera os descontos em cascata</param>
        private void AtualizaPercentualDesconto(bool zeraDescontosCascata)
        {
            // Returns on changes made by code before the cascade values are touched.
            if (_lockChange) return;
            if (zeraDescontosCascata) ZeraDescontoCascata();
            
            // Empty text counts as zero; the parsed amount is stored on the order.
            _pedidoControle.VlrDescontoPePedido = (edt_vlrDesconto.Text.Trim().Length <= 0) ? 0.0000M : decimal.Parse(edt_vlrDesconto.Text.Trim());
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                _vlrDesconto = new Ldx_Object((_pedidoControle.VlrDescontoPePedido / _pedidoControle.VlrPedido) * 100).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
            else _vlrDesconto = (_pedidoControle.VlrDescontoPePedido / _pedidoControle.VlrPedido) * 100;
            // Written under the lock so the amount is not recomputed from the formatted
            // percentage.
            _lockChange = true;
            edt_percDesconto.Text = new Ldx_Object(_vlrDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaValorComDesconto();
        }

        //Atualiza valor do desconto com base no percentual
        private void AtualizaValorDesconto(bool zeraDescontosCascata)
        {
            if (_lockChange) return;
            if (zeraDescontosCascata) ZeraDescontoCascata();
            
            // The typed percentage, or zero when the field is empty.
            _vlrDesconto = (edt_percDesconto.Text.Trim().Length <= 0) ? 0.0000M : decimal.Parse(edt_percDesconto.Text.Trim());
            // The amount is VlrPedido times the percentage over 100, rounded in every mode; e.g.
            // 12 percent of 250 gives 30.
            _pedidoControle.VlrDescontoPePedido = new Ldx_Object(_pedidoControle.VlrPedido * (_vlrDesconto / 100)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            _lockChange = true;
            edt_vlrDesconto.Text = new Ldx_Object(_pedidoControle.VlrDescontoPePedido).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaValorComDesconto();
        }

        //Atualiza valor com desconto
        private void AtualizaValorComDesconto()
        {
            txv_vlrComDesconto.Text = new Ldx_Object(_pedidoControle.VlrPedido - _pedidoControle.VlrDescontoPePedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
        }

        //Zera os % de descontos em cascata
        private void ZeraDescontoCascata()
        {
            // Clears the five cascade percentages on the order in memory; they reach storage only
            // through Update in ConfirmaPercentual.
            _pedidoControle.PercCascataPePedido1 = decimal.Zero;
            _pedidoControle.PercCascataPePedido2 = decimal.Zero;
            _pedidoControle.PercCascataPePedido3 = decimal.Zero;
            _pedidoControle.PercCascataPePedido4 = decimal.Zero;
            _pedidoControle.PercCascataPePedido5 = decimal.Zero;
        }

        //Verifica se o percentual é válido
        private void ConfirmaPercentual()
        {
            // The ceiling comes from the order; a higher percentage is blocked only when
            // IdfPermiteEstourarDescPePedido is false, and an equal one is accepted.
            decimal percMaxConsiderar = _pedidoControle.ObtemPercDescMaxPePedido();
            if (_vlrDesconto > percMaxConsiderar && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteEstourarDescPePedido)
            {
                //Exibe que o percentual não é válido
                Ldx_AlertDialog.Alerta("O percentual de desconto está maior que o percentual máximo permitido de: " + new Ldx_Object(percMaxConsiderar).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nPercentual não permitido.", this);
                // Returns before saving so the user can correct the field.
                edt_percDesconto.SelectAll();
                edt_percDesconto.RequestFocus();
                return;
            }

            _pedidoControle.AtualizaValorFinal();
            // An Update result of zero or less is treated as failure and reported as Canceled; the
            // screen closes either way.
            if (_pedidoControle.Update() <= 0)
            {
                Ldx_AlertDialog.Erro(@"Não foi possível atualizar o percentual de desconto do pé do pedido!", this);
                SetResult(Result.Canceled);
            }
            else
            {
                SetResult(Result.Ok);
            }
            Finish();
        }

        //Exibe modulo de desconto em cascata
        private void AbreDescontoCascata()
        {
            // Sends the client name, type PE_PEDIDO, the five current cascade percentages and
            // VlrPedido as the base; the decimals travel as float and are cast back to decimal on
            // return.
            Intent it = new Intent(this, typeof(AC_DescontoCascata));
            it.PutExtra(AC_DescontoCascata.INTENT_E_DESCRICAO, _pedidoControle.Cliente.RazaoSocial);
            it.PutExtra(AC_DescontoCascata.INTENT_E_IDF_TIPO, (int)EN_TipoDescCascata.PE_PEDIDO);
            it.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO1, (float)_pedidoControle.PercCascataPePedido1);
            it.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO2, (float)_pedidoControle.PercCascataPePedido2);
            it.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO3, (float)_pedidoControle.PercCascataPePedido3);
            it.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO4, (float)_pedidoControle.PercCascataPePedido4);
            it.PutExtra(AC_DescontoCascata.INTENT_ES_DESCONTO5, (float)_pedidoControle.PercCascataPePedido5);
            it.PutExtra(AC_DescontoCascata.INTENT_ES_VLR_BASE_FINAL, (float)_pedidoControle.VlrPedido);
            StartActivityForResult(it, 0);
        }
        
        //Atualiza na variaveis os dados do desconto em cascata
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any result other than Ok leaves the order's values unchanged.
            if (resultCode == Result.Ok)
            {
                // A missing extra falls back to 0.
                _pedidoControle.PercCascataPePedido1 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO1, 0.0F);
                _pedidoControle.PercCascataPePedido2 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO2, 0.0F);
                _pedidoControle.PercCascataPePedido3 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO3, 0.0F);
                _pedidoControle.PercCascataPePedido4 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO4, 0.0F);
                _pedidoControle.PercCascataPePedido5 = (decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_DESCONTO5, 0.0F);
                // The value returned under INTENT_ES_VLR_BASE_FINAL goes into the percentage field
                // under the lock, then AtualizaValorDesconto(false) derives the amount from it
                // without clearing the cascade percentages just stored.
                _lockChange = true;
                edt_percDesconto.Text = new Ldx_Object((decimal)data.GetFloatExtra(AC_DescontoCascata.INTENT_ES_VLR_BASE_FINAL, 0.0F)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                _lockChange = false;
                AtualizaValorDesconto(false);
            }
        }

    }
}
