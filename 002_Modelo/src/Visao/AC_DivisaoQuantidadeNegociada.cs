/*
 * Lets the user split the sold quantity of one order item into up to five parts and save that
 * split. IniciaActivity rebuilds the order and the item from intent extras, shows the product, and
 * fills the five part fields and the total from the item. The confirm button checks the typed
 * parts against QtdVenda and saves them through the item. After an information dialog it closes
 * with Result.Ok.
 */
using System;
using Android.App;
using Android.OS;
using Modelo;
using Android.Widget;
using Android.Content.PM;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Divisão da Quantidade", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_DivisaoQuantidadeNegociada : ACN_Base
    {
        /// <summary>
        /// Intent extra keys for the order code, the product code, the CDDRV value and the payment
        /// condition that together identify the item; the payment condition extra is read only when
        /// the profile's IdfLocalSelCondPgto is "1".
        /// </summary>
        public const string INTENT_E_CDPED = "com.landix.flex.AC_DivisaoQuantidadeNegociada.INTENT_E_CDPED";
        public const string INTENT_E_CDPROD = "com.landix.flex.AC_DivisaoQuantidadeNegociada.INTENT_E_CDPROD";
        public const string INTENT_E_CDDRV = "com.landix.flex.AC_DivisaoQuantidadeNegociada.INTENT_E_CDDRV";
        public const string INTENT_E_CDCNPG = "com.landix.flex.AC_DivisaoQuantidadeNegociada.INTENT_E_CDCNPG";

        /// <summary>
        /// Five part fields, filled from and saved to the item in the same order.
        /// </summary>
        private EditText edt_divQtd1;
        private EditText edt_divQtd2;
        private EditText edt_divQtd3;
        private EditText edt_divQtd4;
        private EditText edt_divQtd5;
        private TextView txv_qtdNegociada;

        private MD_PedidoItemMD1 _itemControle;
        private decimal _divQtd1;
        private decimal _divQtd2;
        private decimal _divQtd3;
        private decimal _divQtd4;
        private decimal _divQtd5;
        private bool _lockChange = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.DIVISAO_QTDE_NEGOCIADA, null);
        }
        /// <summary>
        /// Empty override: the back key does nothing, so this screen closes only through the
        /// confirm flow.
        /// </summary>
        public override void OnBackPressed()
        { }
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            // The order is loaded with the "TMVSCAB" argument, and the item is looked up within it
            // by product and CDDRV; without the profile flag the payment condition is passed as
            // "0".
            var pedido = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_CDPED), "TMVSCAB");
            _itemControle = new MD_PedidoItemMD1(
                                            pedido, 
                                            Intent.GetStringExtra(INTENT_E_CDPROD), 
                                            Intent.GetStringExtra(INTENT_E_CDDRV),
                                            false,
                                            MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? Intent.GetStringExtra(INTENT_E_CDCNPG) : "0"
                                );

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.DIVISAO_QTDE_NEGOCIADA, ENN_AcaoDireito.EXECUTAR, "DIVISAO QTDE NEGOCIADA - PRODUTO: " + _itemControle.Produto.Descricao.Trim());

            GetTextView(Resource.Id.tv_name).Text = "Divisão da Quantidade";
            GetTextView(Resource.Id.tv_second_name).Text = _itemControle.Produto.Descricao.Trim();

            CarregaQuantidadeNegociadaDividida();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.lay_divisao_quantidade);

            GetImageButton(Resource.Id.imb_confirmar_divisao).Click += delegate { AplicaDivisaoQuantidadeNegociada(); };

            GetFrameLayout(Resource.Id.fray_top).Visibility = Android.Views.ViewStates.Visible;
            GetImageButton(Resource.Id.imb_message).Click += delegate { AbreModuloMensagens(EN_Modulos.NENHUM, null); };

            txv_qtdNegociada = GetTextView(Resource.Id.txv_divQtdTotalNegociada);
            edt_divQtd1 = GetEditText(Resource.Id.edt_divQtd1);
            edt_divQtd2 = GetEditText(Resource.Id.edt_divQtd2);
            edt_divQtd3 = GetEditText(Resource.Id.edt_divQtd3);
            edt_divQtd4 = GetEditText(Resource.Id.edt_divQtd4);
            edt_divQtd5 = GetEditText(Resource.Id.edt_divQtd5);

            // All five part fields get the same DecinalSemSinal input filter, which limits what
            // can be typed before validation runs.
            edt_divQtd1.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_divQtd1, 4, 2, ""));
            edt_divQtd2.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_divQtd2, 4, 2, ""));
            edt_divQtd3.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_divQtd3, 4, 2, ""));
            edt_divQtd4.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_divQtd4, 4, 2, ""));
            edt_divQtd5.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_divQtd5, 4, 2, ""));

            AddDisposable(edt_divQtd1);
            AddDisposable(edt_divQtd2);
            AddDisposable(edt_divQtd3);
            AddDisposable(edt_divQtd4);
            AddDisposable(edt_divQtd5);
            AddDisposable(txv_qtdNegociada);
        }

        /// <summary>
        /// Fills the fields in order from the array the item returns, and entries past its end
        /// leave fields empty; for example, a two-entry array fills fields 1 and 2 and blanks 3 to
        /// 5. Returns at once while _lockChange is set.
        /// </summary>
        public void CarregaQuantidadeNegociadaDividida()
        {
            if (_lockChange)
                return;

            var divisao = _itemControle.SelecionaQuantidadeNegociadaDividida();

            edt_divQtd1.Text = divisao.Length > 0 ? divisao[0] : string.Empty;
            edt_divQtd2.Text = divisao.Length > 1 ? divisao[1] : string.Empty;
            edt_divQtd3.Text = divisao.Length > 2 ? divisao[2] : string.Empty;
            edt_divQtd4.Text = divisao.Length > 3 ? divisao[3] : string.Empty;
            edt_divQtd5.Text = divisao.Length > 4 ? divisao[4] : string.Empty;

            txv_qtdNegociada.Text = _itemControle.QtdVenda.ToString();
        }

        /// <summary>
        /// Validation gets the item's QtdVenda and the trimmed texts and reports problems through
        /// msgValidacao; on failure an alert shows that message and nothing is saved. On success
        /// the untrimmed texts are saved, and the same msgValidacao, passed by ref to the update,
        /// is shown.
        /// </summary>
        private void AplicaDivisaoQuantidadeNegociada()
        {
            var msgValidacao = string.Empty;

            if (!_itemControle.ValidaQuantidadeNegociadaDividida(
                        _itemControle.QtdVenda,
                        edt_divQtd1.Text.Trim(),
                        edt_divQtd2.Text.Trim(),
                        edt_divQtd3.Text.Trim(),
                        edt_divQtd4.Text.Trim(),
                        edt_divQtd5.Text.Trim(),
                        ref msgValidacao))
            {
                Ldx_AlertDialog.Alerta(msgValidacao, this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            _itemControle.AtualizaQuantidadeNegociadaDividida(
                        edt_divQtd1.Text,
                        edt_divQtd2.Text,
                        edt_divQtd3.Text,
                        edt_divQtd4.Text,
                        edt_divQtd5.Text,
                        ref msgValidacao);

            // FinalizaActivity runs from the dialog's callback rather than right away.
            Ldx_AlertDialog.Informacao(msgValidacao, this, delegate { FinalizaActivity(); }, false);
        }

        /// <summary>
        /// Returns Result.Ok to the activity that started this one, then closes.
        /// </summary>
        private void FinalizaActivity()
        {
            SetResult(Android.App.Result.Ok);
            Finish();
        }
    }
}
