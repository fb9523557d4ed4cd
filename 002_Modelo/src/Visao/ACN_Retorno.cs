using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Retorno dos pedidos enviados: cabeçalhos (filtrados pela razão social e, se marcado, pelo
    /// período) e, no toque, os itens do pedido. Com INTENT_E_IDF_STATUS mostra também a mensagem
    /// do último retorno recebido.
    /// </summary>
    [Activity(Label = "Retorno", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_Retorno : ACN_Base
    {
        public const string INTENT_E_IDF_STATUS = "com.landix.flex.ACN_Retorno.INTENT_E_IDF_STATUS";

        private ViewFlipper vfl_principal;
        private ListView ltv_cabecalhos;
        private ListView ltv_itens;
        private EditText edt_filtro;
        private CheckBox ckb_filtraData;
        private Button btn_dataInicial;
        private Button btn_dataFinal;
        private Ldx_DbDataTable _DTCAB;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LAN_ACN_Retorno);
            vfl_principal = GetViewFlipper(Resource.Id.acn_retorno_vfl_principal);
            ltv_cabecalhos = GetListView(Resource.Id.acn_retorno_ltv_cabecalhos);
            ltv_itens = GetListView(Resource.Id.acn_retorno_ltv_itens);
            edt_filtro = GetEditText(Resource.Id.acn_retorno_edt_filtro);
            ckb_filtraData = GetCheckBox(Resource.Id.acn_retorno_ckb_filtraData);
            btn_dataInicial = GetButton(Resource.Id.acn_retorno_btn_dataInicial);
            btn_dataFinal = GetButton(Resource.Id.acn_retorno_btn_dataFinal);

            // As datas ficam no texto dos botões, em dd/MM/yyyy, como nas demais telas de filtro.
            btn_dataInicial.Text = btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            btn_dataInicial.Click += delegate { EscolheData(btn_dataInicial); };
            btn_dataFinal.Click += delegate { EscolheData(btn_dataFinal); };
            GetImageButton(Resource.Id.acn_retorno_ibt_busca).Click += delegate { CarregaCabecalhos(); };
            GetImageButton(Resource.Id.acn_retorno_ibt_voltar).Click += delegate { vfl_principal.ShowPrevious(); };
            ltv_cabecalhos.ItemClick += ltv_cabecalhos_ItemClick;

            if (Intent.GetBooleanExtra(INTENT_E_IDF_STATUS, false))
            {
                ShowToast(MDN_Retorno.ObterMensagemRetorno(), ToastLength.Long);
            }

            CarregaCabecalhos();
        }

        public override void OnBackPressed()
        {
            // Nos itens, voltar retorna aos cabeçalhos.
            if (vfl_principal.DisplayedChild > 0)
                vfl_principal.ShowPrevious();
            else
                base.OnBackPressed();
        }

        private void EscolheData(Button botao)
        {
            DateTime data = DateTime.ParseExact(botao.Text, "dd/MM/yyyy", null);
            new DatePickerDialog(this, delegate (object sender, DatePickerDialog.DateSetEventArgs e) { botao.Text = e.Date.ToString("dd/MM/yyyy"); }, data.Year, data.Month - 1, data.Day).Show();
        }

        private void CarregaCabecalhos()
        {
            string texto = edt_filtro.Text ?? "";

            _DTCAB = MDN_Retorno.SelecionaPedidos(texto == "" ? ENN_TipoFiltroRetorno.INICIAL : ENN_TipoFiltroRetorno.RAZAO, texto,
                DateTime.ParseExact(btn_dataInicial.Text, "dd/MM/yyyy", null), DateTime.ParseExact(btn_dataFinal.Text, "dd/MM/yyyy", null), ckb_filtraData.Checked);

            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Resource.Layout.LAN_ltv_RetornoCab, _DTCAB);
            adapter.AddCampoLista("DSRAZ", Resource.Id.ltv_retornoCab_txv_cliente);
            adapter.AddCampoLista("DTPED", Resource.Id.ltv_retornoCab_txv_data);
            adapter.AddCampoLista("VLPED", Resource.Id.ltv_retornoCab_txv_valor, "0", Ldx_ListAdapterField.ENB_Format.DECIMAL_MILHAR, 2);
            ltv_cabecalhos.Adapter = adapter;

            GetTextView(Resource.Id.acn_retorno_txv_numPedidos).Text = _DTCAB.RecordCount.ToString();
            decimal total = 0;
            for (int i = 0; i < _DTCAB.RecordCount; i++)
            {
                _DTCAB.Position = i;
                total += _DTCAB.FieldByName("VLPED").AsDecimal;
            }
            GetTextView(Resource.Id.acn_retorno_txv_totalPedidos).Text = total.ToString("N2");
            ExibeOcultaListaVazia(ltv_cabecalhos, GetTextView(Resource.Id.acn_retorno_txv_listaVaziaCab), _DTCAB.IsEmpty);
        }

        private void ltv_cabecalhos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _DTCAB.Position = e.Position;

            Ldx_DbDataTable itens = MDN_Retorno.SelecionaItemPedidos(_DTCAB.FieldByName("CDPED").AsString);
            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Resource.Layout.LAN_ltv_RetornoIte, itens);
            adapter.AddCampoLista("CDPROD", Resource.Id.ltv_retornoIte_txv_codigo);
            adapter.AddCampoLista("DSITEM", Resource.Id.ltv_retornoIte_txv_produto);
            adapter.AddCampoLista("QTDVND", Resource.Id.ltv_retornoIte_txv_qtdPedida);
            adapter.AddCampoLista("DSMSG", Resource.Id.ltv_retornoIte_txv_infAdicional, "");
            ltv_itens.Adapter = adapter;

            ExibeOcultaListaVazia(ltv_itens, GetTextView(Resource.Id.acn_retorno_txv_listaVaziaIte), itens.IsEmpty);
            vfl_principal.ShowNext();
        }
    }
}
