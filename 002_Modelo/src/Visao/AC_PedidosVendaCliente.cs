/*
 * Lists a client's orders so one can be chosen to tie a bonus to, and returns the chosen order
 * code to the caller. The client code arrives under INTENT_E_COD_CLIENTE, and if the client cannot
 * be loaded an alert closes the screen through CancelaAbertura. Tapping a row asks for
 * confirmation, then sends that row's CDPED back under INTENT_S_COD_PEDIDO with Result.Ok.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Landix;
using Modelo;
using DORTATIX;

namespace Visao
{
    [Android.App.Activity(Label = "Pedidos de Venda", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan,
         ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges =
         Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class AC_PedidosVendaCliente : ACN_Base
    {
        //Intent de entrada
        public const String INTENT_E_COD_CLIENTE = "com.landix.flex.AC_PAC.INTENT_E_COD_CLIENTE";
        //Intent de saída
        public const String INTENT_S_COD_PEDIDO = "com.landix.flex.AC_PAC.INTENT_S_COD_PEDIDO";

        #region Declaração das Variáveis
        //Componentes Visuais
        private ListView ltv_pedidos;

        //Variáveis de Manipulação
        private MD_Cliente _clienteControle;
        #endregion

        #region Eventos das Activitys
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.IniciaActivity();
        }

        private void ltv_pedidos_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs args)
        {
            // CDPED is read by row position from the adapter once for the question and again when
            // the user confirms.
            Ldx_AlertDialog.Confirmar("Deseja realmente amarrar a bonificação ao pedido " + ((Ldx_ListAdapter)ltv_pedidos.Adapter).GetColumnValue(args.Position, "CDPED") + "?", this, (b, c) => RetornaPedidoSelecionado(((Ldx_ListAdapter)ltv_pedidos.Adapter).GetColumnValue(args.Position, "CDPED")), null, true);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // _clienteControle is assigned in OnCreate, which runs before OnResume, so it is an
            // object here even when the client failed to load.
            this.AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, _clienteControle.Codigo);
        }
        #endregion

        #region Funções Auxiliares
        private void IniciaActivity()
        {
            this.CarregaComponentesVisuais();

            _clienteControle = new MD_Cliente(this.Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            // Returning here skips the header, log and list; the alert's callback closes the
            // screen.
            if (_clienteControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente selecionado!", this, (b, c) => CancelaAbertura(), false, ENN_TipoAlerta.NENHUM);
                return;
            }

            this.GetTextView(Resource.Id.txv_nomeModulo).Text = "Pedidos de Venda";
            this.GetTextView(Resource.Id.txv_informacaoModulo).Text = _clienteControle.RazaoSocial;

            //Grava log Acesso Módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CABECALHO_PEDIDO, ENN_AcaoDireito.EXECUTAR, "PEDIDOS VENDA CLIENTE: " + _clienteControle.Codigo);

            this.GetImageButton(Resource.Id.btn_abrirMensagem).Click += delegate { this.AbreModuloMensagens(EN_Modulos.NENHUM, _clienteControle.Codigo); };
            this.CarregaListaPedidos();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_PedidosVendaCliente);
            GetFrameLayout(Resource.Id.fmc_header).Visibility = ViewStates.Visible;

            ltv_pedidos = FindViewById<ListView>(Resource.Id.ltv_pedidos);
            // The click handler is attached once here, while the adapter is only set later in
            // CarregaListaPedidos.
            ltv_pedidos.ItemClick += new EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(ltv_pedidos_ItemClick);

            this.AddDisposable(ltv_pedidos);
        }

        private void CarregaListaPedidos()
        {
            // Rows come from the client's SelecionaPedidos, showing CDPED and VLPED as currency
            // with NumCasasDecimais places.
            ltv_pedidos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LI_PedidosVendaCliente, _clienteControle.SelecionaPedidos(true, true, true));
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("CDPED", Resource.Id.txv_codigo, false);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("VLPED", Resource.Id.txv_valorPedido, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
        }

        private void RetornaPedidoSelecionado(String codPedido)
        {
            // Finish right after SetResult closes the screen so the caller receives the code under
            // INTENT_S_COD_PEDIDO.
            Intent retorno = new Intent();
            retorno.PutExtra(INTENT_S_COD_PEDIDO, codPedido);
            this.SetResult(Android.App.Result.Ok, retorno);
            this.Finish();
        }
        #endregion
    }
}
