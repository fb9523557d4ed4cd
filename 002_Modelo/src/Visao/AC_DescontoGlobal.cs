/*
 * Edits a global discount for the order whose code arrives in the Intent, either as an amount or
 * as a percentage of the order total, and applies the chosen percentage to the order's items. The
 * two edit fields drive each other through TextChanged handlers. The _lockChange flag stops each
 * write made by code from firing the opposite handler, and both paths end by refreshing the
 * discounted total. The percentage is checked against the profile maximum only when the confirm
 * button is pressed. A yes in the confirmation dialog hands the percentage to the order and closes
 * the screen with Ok or Canceled.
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
    [Activity(Label = "Desconto Global", 
        ScreenOrientation = ScreenOrientation.Portrait, 
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
        WindowSoftInputMode = SoftInput.StateAlwaysVisible | SoftInput.AdjustPan)]
    public class AC_DescontoGlobal : ACN_Base
    {
        //Componentes visuais
        private EditText edt_vlrDesconto, edt_percDesconto;
        /// <summary>
        /// Shows the order total minus the current discount amount, refreshed after every edit.
        /// </summary>
        private TextView txv_vlrComDesconto;

        //Variáveis
        private MD_PedidoMD1 _pedidoControle;
        private decimal _valorPedido, _percDescontoAplicado, _percDescontoMaximo;
        /// <summary>
        /// Set true around each write to an edit field made by code, so the TextChanged handler it
        /// triggers returns at once; without it each field would keep rewriting the other.
        /// </summary>
        private bool _lockChange;

        //Constantes na chamada
        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_DescontoGlobal.INTENT_E_COD_PEDIDO";

        //Variáveis internas
        private string _msgErro = string.Empty;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }

        //Carrega dados para a tela
        private void IniciaActivity()
        {
            // The fields bound here are written by every later step, so binding must come first.
            CarregaComponentesVisuais();
            //Evita NPE
            _pedidoControle = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");
            // When no order matches the code, an alert is shown and CancelaAbertura runs only
            // after it is dismissed; returning here keeps the rest from reading an empty order.
            if (_pedidoControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta(@"Não foi possível carregar os dados do pedido!", this, delegate
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NENHUM);
                return;
            }
            //Grava log de acesso
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "DESCONTO GLOBAL PEDIDO: " + _pedidoControle.Codigo + " - CLIENTE: " + _pedidoControle.Cliente.Codigo);
            //Atualiza valores do pedido
            _pedidoControle.AplicaPercentualDescontoGlobalItensPedido(ref _msgErro, decimal.Zero);
            //Carrega os dados
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                // VlrPedido is read after the order has had a zero global percentage applied just
                // above; in this mode the total and the maximum are passed through DecimalFormat
                // with NumCasasDecimais so later math starts from those values.
                _valorPedido = new Ldx_Object(_pedidoControle.VlrPedido).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                _percDescontoMaximo = new Ldx_Object(MDN_GlobalVars.ParametrosPerfil.PercMaximoDescontoGlobalItensPedido).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
            else
            {
                // In any other mode both values are used as they come.
                _valorPedido = _pedidoControle.VlrPedido;
                _percDescontoMaximo = MDN_GlobalVars.ParametrosPerfil.PercMaximoDescontoGlobalItensPedido;
            }
            GetTextView(Resource.Id.txv_titulo).Text = @"Desconto Global";
            GetTextView(Resource.Id.txv_descricao).Text = _pedidoControle.Cliente.RazaoSocial;
            // The total label is built from the order's VlrPedido, while calculations use
            // _valorPedido.
            GetTextView(Resource.Id.txv_vlrTotal).Text = new Ldx_Object(_pedidoControle.VlrPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            GetTextView(Resource.Id.txv_descMax).Text = new Ldx_Object(_percDescontoMaximo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            // The saved discount amount is written under the lock, then AtualizaPercentualDesconto
            // is called directly so the percentage field and the discounted total are derived from
            // it once.
            _lockChange = true;
            edt_vlrDesconto.Text = new Ldx_Object(_pedidoControle.VlrDescontoGlobalAplicado).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaPercentualDesconto();
            edt_percDesconto.RequestFocus();
        }

        //Carrega componentes visuais
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.menudescontoglobal);
            GetFrameLayout(Resource.Id.frmMsg).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imbMsg).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.NENHUM, null);
            };
            //Monta componentes do sistema
            edt_vlrDesconto = GetEditText(Resource.Id.edt_vlrDesconto);
            edt_percDesconto = GetEditText(Resource.Id.edt_percDesconto);
                txv_vlrComDesconto = GetTextView(Resource.Id.txv_vlrComDesconto);
            GetImageButton(Resource.Id.imbConfirmar).Click += delegate { ConfirmaPercentual(); };
            // An amount edit recomputes the percentage and a percentage edit recomputes the
            // amount.
            edt_vlrDesconto.TextChanged += delegate { AtualizaPercentualDesconto(); };
            edt_percDesconto.TextChanged += delegate { AtualizaValorDesconto(); };
            //Criar filtro para o campo de Valor e do percentual para não aceitar negativo
            edt_vlrDesconto.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_vlrDesconto, 9, 2, "0"));
            edt_percDesconto.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_percDesconto, 9, 2, "0"));
            AddDisposable(edt_vlrDesconto);
            AddDisposable(edt_percDesconto);
            AddDisposable(txv_vlrComDesconto);
        }


        //Atualiza percentual do desconto com base no valor
        private void AtualizaPercentualDesconto()
        {
            // Returns when the text change came from code rather than from the user.
            if (_lockChange) return;

            // Empty text counts as zero; otherwise the trimmed text is parsed and stored on the
            // order as the discount amount.
            _pedidoControle.VlrDescontoGlobalAplicado = (edt_vlrDesconto.Text.Trim().Length <= 0) ? 0.0000M : decimal.Parse(edt_vlrDesconto.Text.Trim());
            // Percentage is value over order total times 100, rounded; e.g. 25 off 200 gives 12.5.
            // An order total of zero gives a percentage of zero.
            _percDescontoAplicado = (_valorPedido == 0) ? decimal.Zero : new Ldx_Object((_pedidoControle.VlrDescontoGlobalAplicado / _valorPedido) * 100).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            // The percentage is written under the lock so AtualizaValorDesconto does not recompute
            // the amount from the rounded percentage.
            _lockChange = true;
            edt_percDesconto.Text = new Ldx_Object(_percDescontoAplicado).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaValorComDesconto();
        }

        //Atualiza valor do desconto com base no percentual
        private void AtualizaValorDesconto()
        {
            if (_lockChange) return;

            // Empty text counts as zero percent.
            _percDescontoAplicado = (edt_percDesconto.Text.Trim().Length <= 0) ? 0.0000M : decimal.Parse(edt_percDesconto.Text.Trim());
            // The amount is the total times the percentage over 100, rounded to NumCasasDecimais;
            // e.g. 7.5 on 99.99 gives 7.49925, which is 7.50 at two places.
            _pedidoControle.VlrDescontoGlobalAplicado = new Ldx_Object(_valorPedido * (_percDescontoAplicado / 100)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            _lockChange = true;
            edt_vlrDesconto.Text = new Ldx_Object(_pedidoControle.VlrDescontoGlobalAplicado).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _lockChange = false;
            AtualizaValorComDesconto();
        }

        //Atualiza valor com desconto
        private void AtualizaValorComDesconto()
        {
            txv_vlrComDesconto.Text = new Ldx_Object(_valorPedido - _pedidoControle.VlrDescontoGlobalAplicado).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
        }

        //Verifica se o percentual é válido
        private void ConfirmaPercentual()
        {
            // A percentage equal to the maximum is accepted; only a strictly higher one is
            // rejected.
            if (_percDescontoAplicado > _percDescontoMaximo)
            {
                //Exibe que o percentual não é válido
                Ldx_AlertDialog.Alerta("O percentual de desconto global está maior que o percentual máximo permitido de: " + new Ldx_Object(_percDescontoMaximo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nPercentual não permitido.", this);
                // Selecting the text lets the user retype the percentage at once.
                edt_percDesconto.SelectAll();
                edt_percDesconto.RequestFocus();
            }
            else
            {
                // The yes branch applies the percentage; the no branch closes the screen as
                // Canceled instead of returning to editing.
                Ldx_AlertDialog.Confirmar("Todos os itens do pedido terão seus valores atualizados!\n" +
                    "Deseja continuar?", this, delegate
                {
                    AplicaPercentualDesconto();
                }, delegate
                {
                    SetResult(Result.Canceled);
                    Finish();
                });
            }
        }

        //Aplica o percentual de desconto nos itens
        private void AplicaPercentualDesconto()
        {
            // The order method receives _percDescontoAplicado and _msgErro by reference; a false
            // result reports Canceled to the caller.
            if (!_pedidoControle.AplicaPercentualDescontoGlobalItensPedido(ref _msgErro, _percDescontoAplicado))
            {
                Ldx_AlertDialog.Erro(@"Não foi possível atualizar o percentual de desconto do pé do pedido!", this);
                SetResult(Result.Canceled);
            }
            else
            {
                SetResult(Result.Ok);
            }
            // The screen closes whether the update succeeded or not.
            Finish();
        }

    }
}
