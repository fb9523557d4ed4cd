/*
 * Shows an order's figures split by company. The header gets the order's client, close date and
 * payment condition, and the list shows one row per company with description, total value,
 * quantity and debit/credit value from SelecionaInformacoesPorEmpresa. IniciaActivity builds the
 * order from the intent code before CarregaComponentesVisuais, which already reads it, and then
 * fills the list. A long press on a row opens a dialog with that row's values formatted.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System.Landix;
using Android.Views;

using Modelo;
using Android.Graphics;
using Java.Lang;
using DORTATIX;

namespace Visao
{
    [Activity (Label = "Informações do Pedido por Empresa", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AC_InfoPedidoEmpresa : ACN_Base
    {
        #region Objetos Visuais
        private ListView ltv_empresas;
        #endregion

        #region Variáveis Auxiliares
        /// <summary>
        /// Input extra carrying the order code; IniciaActivity reads it to build _pedido.
        /// </summary>
        public const string INTENT_E_COD_PED = "com.landix.flex.AC_InfoPedidoEmpresa.INTENT_E_COD_PED";
        /// <summary>
        /// Static, so shared by every instance of this activity and replaced each time one starts.
        /// </summary>
        private static MD_PedidoMD1 _pedido;
        #endregion
        #region Acesso a Banco de Dados

        #endregion


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #region Eventos de Componentes Visuais
        private void ltv_empresas_LongClick(object sender, AdapterView.ItemLongClickEventArgs args)
        {
            AbreInfosEmpresa(args.Position);
        }
        #endregion
        
        #region Visão
        private void IniciaActivity()
        {
            // Must run before CarregaComponentesVisuais, which reads the order's close date and
            // payment condition; in the other order those would come from the previous order or,
            // on a first start, from a null field.
            _pedido = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PED), "TMVSCAB");

            CarregaComponentesVisuais();

            GetTextView(Resource.Id.tv_header).Text = "Informações do pedido por empresa";

            GetTextView(Resource.Id.tv_cod_razao).Text = _pedido.Cliente.Codigo + " - " + _pedido.Cliente.RazaoSocial;


            CarregaListaEmpresas();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.COM_InfoPedidoEmpresa);

            GetFrameLayout(Resource.Id.frl_botoes_header).Visibility = ViewStates.Visible;

            
            GetTextView(Resource.Id.tv_data).Text = "Data: " + _pedido.DataFechamento.ToString("dd/MM/yyyy");
            GetTextView(Resource.Id.tv_cond_pag).Text = "Condição de Pagamento: " + _pedido.CondicaoPagamento.Descricao;

            ltv_empresas = FindViewById<ListView>(Resource.Id.tb_tabela_empresa);

            /* Eventos */
            ltv_empresas.ItemLongClick += new EventHandler<AdapterView.ItemLongClickEventArgs>(ltv_empresas_LongClick);

            AddDisposable(ltv_empresas);
        }

        private void CarregaListaEmpresas()
        {
            Ldx_DbDataTable dataTable;

            dataTable = _pedido.SelecionaInformacoesPorEmpresa();

            // Each value column uses the global decimal-places setting: VLTOT and VLDBCD are shown
            // as DECIMAL, QTD with NO_ZEROS_LEFT, and DSEMPR as plain text.
            ltv_empresas.Adapter = new Ldx_ListAdapter(this, Resource.Layout.COM_InfoPedidoEmpresaItem, dataTable);

            ((Ldx_ListAdapter)ltv_empresas.Adapter).AddCampoLista("DSEMPR", Resource.Id.tv_empresa, false);
            ((Ldx_ListAdapter)ltv_empresas.Adapter).AddCampoLista("VLTOT", Resource.Id.tv_valor_total, "0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
            ((Ldx_ListAdapter)ltv_empresas.Adapter).AddCampoLista("QTD", Resource.Id.tv_qtd, "", Ldx_ListAdapterField.ENB_Format.NO_ZEROS_LEFT, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
            ((Ldx_ListAdapter)ltv_empresas.Adapter).AddCampoLista("VLDBCD", Resource.Id.tv_valor_db_cd, "0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
        }

        /// <summary>
        /// Moves the adapter table's cursor to the pressed row so each FieldByName call reads that
        /// company; VLTOT and VLDBCD are read as strings and given currency formatting, QTD is read
        /// as a decimal and given thousands formatting, all with the global decimal places.
        /// </summary>
        private void AbreInfosEmpresa(int position)
        {
            Ldx_AlertDialog add_ldx;

            ((Ldx_ListAdapter)ltv_empresas.Adapter).DataTable.Position = position;

            add_ldx = new Ldx_AlertDialog(this);
            add_ldx.PreparaLayoutPropriedadeValor("Pedido " + _pedido.Codigo + " ", 0);
            add_ldx.AddPropriedadeValor("Empresa", ((Ldx_ListAdapter)ltv_empresas.Adapter).DataTable.FieldByName("DSEMPR").AsString);
            add_ldx.AddPropriedadeValor("Valor Total", new Ldx_Object(((Ldx_ListAdapter)ltv_empresas.Adapter).DataTable.FieldByName("VLTOT").AsString).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString);
            add_ldx.AddPropriedadeValor("Quantidade", new Ldx_Object(((Ldx_ListAdapter)ltv_empresas.Adapter).DataTable.FieldByName("QTD").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString);
            add_ldx.AddPropriedadeValor("Valor de débito/crédito", new Ldx_Object(((Ldx_ListAdapter)ltv_empresas.Adapter).DataTable.FieldByName("VLDBCD").AsString).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString);
            add_ldx.Show();
        }
        #endregion
    }
}
