/*
 * Shows, for one order, the rows returned by the order model's SelecionaProdutoSemPolitica,
 * listing the QTDVND and DSITEM columns. On create it builds the views, loads the order from the
 * code in the intent extra and, unless the policy extra is "0", applies that policy to the order.
 * Only then does it bind the list. If the order cannot be loaded, it shows an alert and cancels
 * the opening instead of showing the list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Itens Sem Política Comercial", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_ItensSemPoliticaComercial : ACN_Base 
    {
        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_ItensSemPoliticaComercial.INTENT_E_COD_PEDIDO";
        public const string INTENT_E_COD_POCO = "com.landix.flex.AC_ItensSemPoliticaComercial.INTENT_E_COD_POCO";
        
        private ListView ltv_itens;
        private MD_PedidoMD1 _pedidoControle;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM);
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_toptitulo1).Text = "Itens Sem Política Comercial";

            // The order code comes from the caller's extra, and "TMVSCAB" is passed to the model
            // as it stands.
            _pedidoControle = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");

            // "0" means no policy to apply. When a policy is given, it is applied before
            // CarregaListaItens runs, so the order's policy state is already set when the list is
            // queried.
            if (Intent.GetStringExtra(INTENT_E_COD_POCO) != "0")
            {
                _pedidoControle.SetaAmbientePoliticaComercial(Intent.GetStringExtra(INTENT_E_COD_POCO));
            }

            // The emptiness check comes after the policy setup. The return keeps the list from
            // being bound to an order that failed to load, and CancelaAbertura only runs when the
            // alert is dismissed.
            if (_pedidoControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido.", this, delegate { CancelaAbertura(); });
                return;
            }

            CarregaListaItens();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_ItensSemPoliticaComercial);
            ltv_itens = FindViewById<ListView>(Resource.Id.ltv_itenssempoliticacomercial_lista);
            GetFrameLayout(Resource.Id.flm_topbtnmsg).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.ibt_topbtnmsg).Click += delegate { AbreModuloMensagens(EN_Modulos.NENHUM); };
            AddDisposable(ltv_itens);
        }

        private void CarregaListaItens()
        {
            // The adapter wraps the query's data table. Each AddCampoLista call maps one column to
            // one TextView in the row layout.
            ltv_itens.Adapter = new Ldx_ListAdapter(this, Resource.Layout.lila_itenssempoliticacomercial, _pedidoControle.SelecionaProdutoSemPolitica());
            ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("QTDVND", Resource.Id.txv_lilaitenssempoliticacomercial_qtd, false);
            ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("DSITEM", Resource.Id.txv_lilaitenssempoliticacomercial_item, false);
        }
    }
}
