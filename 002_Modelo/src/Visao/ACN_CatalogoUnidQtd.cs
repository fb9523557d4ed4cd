/*
 * An Android activity, shown as a landscape dialog, lets the user pick a unit and type a quantity
 * for one catalog product, then hands both back to the calling activity. The order, product and
 * derivation codes arrive as intent extras and build the MDN_CatalogoItem and MD_Catalogo used by
 * every lookup. When the catalog says the product shows a default-unit quantity, an extra row
 * shows the typed quantity converted to that unit, and it is recomputed whenever the unit or the
 * text changes. Confirm returns the unit and quantity with Result.Ok, and back returns
 * Result.Canceled.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Landix;
using System;
using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Configurar Unidade e Quantidade", Theme = "@style/sty_dialog_Catalogo", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Landscape, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ACN_CatalogoUnidQtd : ACN_Base

    {
        /// <summary>
        /// The INTENT_E_ keys are extras read from the starting intent, and the INTENT_S_ keys are
        /// extras written to the result intent in Confirmar.
        /// </summary>
        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.ACN_CatalogoUnidQtd.INTENT_E_COD_PEDIDO";
        public const string INTENT_E_COD_PRODUTO = "com.landix.flex.ACN_CatalogoUnidQtd.INTENT_E_COD_PRODUTO";
        public const string INTENT_E_COD_DERIVACAO = "com.landix.flex.ACN_CatalogoUnidQtd.INTENT_E_COD_DERIVACAO";
        public const string INTENT_E_DSPROD = "com.landix.flex.ACN_CatalogoUnidQtd.INTENT_E_DSPROD";
        public const string INTENT_S_DSUNID = "com.landix.flex.ACN_CatalogoUnidQtd.INTENT_S_DSUNID";
        public const string INTENT_S_QTDDES = "com.landix.flex.ACN_CatalogoUnidQtd.INTENT_S_QTDDES";
        COB_Spinner spn_unidade;
        EditText edt_qtd;
        Button btn_confirmar;
        MDN_CatalogoItem _item;
        MD_Catalogo _catalogo;
        /// <summary>
        /// Stays false until IniciaActivity asks the catalog, so an update that runs before then
        /// does nothing.
        /// </summary>
        bool exibeQtdUnidPadrao;

        protected override void OnCreate(Bundle bundle)
        {
            IdfForcaPortrait = false;
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Disposes the three views kept in fields; other views found by id are not disposed
            // here.
            DestroiObjetos();
        }

        void spn_unidade_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            AtualizaCampoQtdUnidPadrao();
        }

        void edt_qtd_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            AtualizaCampoQtdUnidPadrao();
        }

        void btn_confirmar_Click(object sender, EventArgs e)
        {
            Confirmar();
        }

        void btn_voltar_Click(object sender, EventArgs e)
        {
            SetResult(Result.Canceled);
            Finish();
        }

        private void IniciaActivity()
        {
            // _item and _catalogo must exist before the spinner is loaded and before any handler
            // can call AtualizaCampoQtdUnidPadrao, because both read them.
            _item = new MDN_CatalogoItem(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), Intent.GetStringExtra(INTENT_E_COD_PRODUTO), Intent.GetStringExtra(INTENT_E_COD_DERIVACAO));
            _catalogo = new MD_Catalogo(_item.CodPedido);

            CarregaComponentesVisuais();
            CarregaSpinnerUnidade();
            
            // Set only after the handlers are attached and the spinner is filled, so an earlier
            // selection event skips the conversion.
            exibeQtdUnidPadrao = _catalogo.VerificaExibeQtdUnidPadrao(_item.CodProduto, _item.CodDerivacao);

            if (exibeQtdUnidPadrao)
            {
                FindViewById<TableRow>(Resource.Id.tbr_qtdUnidadeInformada).Visibility = ViewStates.Visible;
                // The label names the default unit, for example "Quantidade(CX):" when that unit
                // is CX.
                FindViewById<TextView>(Resource.Id.txt_subTitQtd).Text = "Quantidade(" + _catalogo.SelecionaUnidadePadraoProduto(_item.CodProduto, _item.CodDerivacao) + "):";
                AtualizaCampoQtdUnidPadrao();
            }
            else
                FindViewById<TableRow>(Resource.Id.tbr_qtdUnidadeInformada).Visibility = ViewStates.Gone;
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.CatalogoUnidQtd);

            spn_unidade = FindViewById<COB_Spinner>(Resource.Id.cob_tipocondpagto);

            edt_qtd = GetEditText(Resource.Id.edt_qtd);
            edt_qtd.SetFilters(Ldx_InputFilter.DecinalComSinal(edt_qtd, 8, 2, "0"));

            FindViewById<TextView>(Resource.Id.txt_subTitProd).Text = Intent.GetStringExtra(INTENT_E_DSPROD);

            btn_confirmar = FindViewById<Button>(Resource.Id.btn_confirmar);

            spn_unidade.ItemSelected += spn_unidade_ItemSelected;
            edt_qtd.TextChanged += edt_qtd_TextChanged;
            btn_confirmar.Click += btn_confirmar_Click;
        }

        private void CarregaSpinnerUnidade()
        {
            // Display and value columns are both DSUNID, so GetSelectedValue yields the unit
            // description itself. That string is passed to CalculaQtdUnidadePadrao and returned as
            // INTENT_S_DSUNID.
            spn_unidade.ConfiguraSpinner(this, Resource.Layout.ItemSpinnerCobranca, Resource.Layout.ItemSpinnerCobrancaDrop, _catalogo.SelecionaUnidadesProduto(_item.CodProduto, _item.CodDerivacao));
            spn_unidade.SetDisplayColumn("DSUNID");
            spn_unidade.SetValueColumn("DSUNID");
        }

        private void AtualizaCampoQtdUnidPadrao()
        {
            if (exibeQtdUnidPadrao)
            {
                // An empty field shows "0" without calling the catalog. Any other text is parsed
                // to decimal, converted for the selected unit, and rounded to two places before
                // display.
                if (edt_qtd.Text == "")
                    FindViewById<TextView>(Resource.Id.txt_qtdUnidadePadrao).Text = "0";
                else
                {
                    decimal qtdUnidPadrao = _catalogo.CalculaQtdUnidadePadrao(_item.CodProduto, _item.CodDerivacao, spn_unidade.GetSelectedValue(), new Ldx_Object(edt_qtd.Text).AsDecimal);
                    FindViewById<TextView>(Resource.Id.txt_qtdUnidadePadrao).Text = new Ldx_Object(qtdUnidPadrao).Round(2).AsString;
                }
            }
        }

        private void Confirmar()
        {
            // With no unit selected, an alert is shown and the activity stays open with no result
            // set.
            if (!spn_unidade.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione uma unidade!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            Android.Content.Intent return1 = new Android.Content.Intent();
            return1.PutExtra(INTENT_S_DSUNID, spn_unidade.GetSelectedValue());
            // An empty quantity is returned as "1"; otherwise the raw text goes back unparsed.
            return1.PutExtra(INTENT_S_QTDDES, edt_qtd.Text != "" ? edt_qtd.Text.ToString() : "1");

            // The caller receives Result.Ok together with the unit and quantity extras.
            SetResult(Result.Ok, return1);
            Finish();
        }

        private void DestroiObjetos()
        {
            DisposeObject(spn_unidade);
            DisposeObject(btn_confirmar);
            DisposeObject(edt_qtd);
        }
    }
}
