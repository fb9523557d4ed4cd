/*
 * Two-page screen in a ViewFlipper. The first page lists sent order headers from
 * MDN_Retorno.SelecionaPedidos, with their count and summed value; the second lists the items of
 * the chosen order. Headers reload on each search using the name text, the date range held in the
 * two buttons, and the date checkbox. Before binding, the codes of orders with item shortages are
 * collected, and the row customisers use them to colour a status strip. _DTCAB and _DTITE are
 * shared cursors moved by both the customisers and the tap handlers.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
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
    /// do último retorno recebido. A cor de status de cada linha segue ACN_LegendaCoresRetorno.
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
        private Ldx_DbDataTable _DTITE;
        private List<string> _pedidosFalta;

        // Cores da legenda (ACN_LegendaCoresRetorno): falta de itens, mensagem e pedido atualizado no último retorno
        private static readonly Color COR_FALTA = Color.Rgb(193, 0, 0);
        private static readonly Color COR_MENSAGEM = Color.Rgb(223, 202, 27);
        private static readonly Color COR_ATUALIZADO = Color.Rgb(0, 113, 0);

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
            // The search button reruns the whole header load, including the shortage list.
            GetImageButton(Resource.Id.acn_retorno_ibt_busca).Click += delegate { CarregaCabecalhos(); };
            GetImageButton(Resource.Id.acn_retorno_ibt_voltar).Click += delegate { vfl_principal.ShowPrevious(); };
            // As datas do filtro ficam ocultas até o toque em mostrar datas.
            GetTableLayout(Resource.Id.acn_retorno_tbl_busca).Visibility = ViewStates.Gone;
            GetImageButton(Resource.Id.acn_retorno_ibt_showDatas).Click += delegate
            {
                TableLayout datas = GetTableLayout(Resource.Id.acn_retorno_tbl_busca);
                datas.Visibility = datas.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
            };
            ltv_cabecalhos.ItemClick += ltv_cabecalhos_ItemClick;

            // Shown once per opening, before headers load; the extra defaults to false.
            if (Intent.GetBooleanExtra(INTENT_E_IDF_STATUS, false))
            {
                ShowToast(MDN_Retorno.ObterMensagemRetorno(), ToastLength.Long);
            }

            // Runs after the date buttons hold today's date, since CarregaCabecalhos parses their
            // text.
            CarregaCabecalhos();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MNN_ACN_Retorno, menu);
            // O status de pedidos aparece com o direito ao relatório, como em AC_Relatorios.
            menu.FindItem(Resource.Id.mnn_acn_retorno_opt_statusPedidos).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.RELATORIO_STATUS_PEDIDOS));
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.mnn_acn_retorno_opt_legendaCores:
                    StartActivity(typeof(ACN_LegendaCoresRetorno));
                    return true;
                case Resource.Id.mnn_acn_retorno_opt_statusPedidos:
                    // Aberto daqui, o status de pedidos não oferece de novo o retorno.
                    Intent status = new Intent(this, typeof(AC_RelStatusPedidos));
                    status.PutExtra(AC_RelStatusPedidos.INTENT_E_IDF_RETORNO, false);
                    StartActivity(status);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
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
            // The button text is read back as the picker's starting date. DatePickerDialog counts
            // months from zero, so March (Month 3) is passed as 2, while e.Date already returns a
            // normal DateTime.
            DateTime data = DateTime.ParseExact(botao.Text, "dd/MM/yyyy", null);
            new DatePickerDialog(this, delegate (object sender, DatePickerDialog.DateSetEventArgs e) { botao.Text = e.Date.ToString("dd/MM/yyyy"); }, data.Year, data.Month - 1, data.Day).Show();
        }

        private void CarregaCabecalhos()
        {
            // Null text becomes empty, so the select always receives a string.
            string texto = edt_filtro.Text ?? "";

            // The checkbox decides whether the dates restrict the result. Both dates are parsed
            // even when it is unchecked, so the buttons must always hold valid dd/MM/yyyy text.
            _DTCAB = MDN_Retorno.SelecionaPedidos(ENN_TipoFiltroRetorno.RAZAO, texto,
                DateTime.ParseExact(btn_dataInicial.Text, "dd/MM/yyyy", null), DateTime.ParseExact(btn_dataFinal.Text, "dd/MM/yyyy", null), ckb_filtraData.Checked);

            // Pedidos com item em falta no retorno
            _pedidosFalta = new List<string>();
            // Rebuilt on every load so the colours follow the latest return. DISTINCT lists each
            // order once, however many of its items have QTFALT above 0.
            Ldx_DbDataTable falta = MD_Cliente.SelecionaSql("SELECT DISTINCT CDPED FROM TMVSITPEDRETORNOFIX WHERE QTFALT > :p0", 0);
            for (int i = 0; i < falta.RecordCount; i++)
            {
                falta.Position = i;
                _pedidosFalta.Add(falta.FieldByName("CDPED").AsString);
            }

            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Resource.Layout.LAN_ltv_RetornoCab, _DTCAB);
            adapter.AddCampoLista("DSRAZ", Resource.Id.ltv_retornoCab_txv_cliente);
            adapter.AddCampoLista("DTPED", Resource.Id.ltv_retornoCab_txv_data);
            adapter.AddCampoLista("VLPED", Resource.Id.ltv_retornoCab_txv_valor, "0", Ldx_ListAdapterField.ENB_Format.DECIMAL_MILHAR, 2);
            // _pedidosFalta must be filled before the adapter is set, because CustomizaCabecalho
            // reads it for every drawn row.
            adapter.Customize = CustomizaCabecalho;
            ltv_cabecalhos.Adapter = adapter;

            GetTextView(Resource.Id.acn_retorno_txv_numPedidos).Text = _DTCAB.RecordCount.ToString();
            decimal total = 0;
            // Sums VLPED over all loaded rows; for example, 1200.50 and 99.50 give 1300.00, shown
            // by N2 with two decimals in the current culture.
            for (int i = 0; i < _DTCAB.RecordCount; i++)
            {
                _DTCAB.Position = i;
                total += _DTCAB.FieldByName("VLPED").AsDecimal;
            }
            GetTextView(Resource.Id.acn_retorno_txv_totalPedidos).Text = total.ToString("N2");
            // Switches between the list and the empty-list text.
            ExibeOcultaListaVazia(ltv_cabecalhos, GetTextView(Resource.Id.acn_retorno_txv_listaVaziaCab), _DTCAB.IsEmpty);
        }

        /// <summary>
        /// Cor de status do cabeçalho (falta, senão mensagem, senão atualizado) e o botão de itens da linha.
        /// </summary>
        private void CustomizaCabecalho(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Moves the shared header cursor to the drawn row, so any other reader of _DTCAB must
            // set Position itself, as AbreItens does.
            _DTCAB.Position = position;

            View status = view.FindViewById<View>(Resource.Id.ltv_retornoCab_viw_status);
            // A transparent background on rows with no status clears the colour a recycled row
            // view may still carry.
            if (_pedidosFalta.Contains(_DTCAB.FieldByName("CDPED").AsString))
                status.SetBackgroundColor(COR_FALTA);
            else if (_DTCAB.FieldByName("DSMSG").AsString.Trim() != "")
                status.SetBackgroundColor(COR_MENSAGEM);
            else if (_DTCAB.FieldByName("IDREAT").AsString == "1")
                status.SetBackgroundColor(COR_ATUALIZADO);
            else
                status.SetBackgroundColor(Color.Transparent);

            Button itens = view.FindViewById<Button>(Resource.Id.ltv_retornoCab_btn_itens);
            // One handler serves every row, so the row's position travels in the button's Tag.
            itens.Tag = position;
            // Removing before adding leaves a recycled row view with a single handler, so one tap
            // opens the items only once.
            itens.Click -= btn_itens_Click;
            itens.Click += btn_itens_Click;
        }

        private void btn_itens_Click(object sender, EventArgs e)
        {
            // Converts the Tag set in CustomizaCabecalho back into the header position.
            AbreItens(Convert.ToInt32(((View)sender).Tag));
        }

        private void CustomizaItem(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Items use the same pattern: a shortage quantity above zero wins, then a message.
            // Items have no update-flag colour.
            _DTITE.Position = position;

            View status = view.FindViewById<View>(Resource.Id.ltv_retornoIte_viw_status);
            if (_DTITE.FieldByName("QTFALT").AsDecimal > 0)
                status.SetBackgroundColor(COR_FALTA);
            else if (_DTITE.FieldByName("DSMSG").AsString.Trim() != "")
                status.SetBackgroundColor(COR_MENSAGEM);
            else
                status.SetBackgroundColor(Color.Transparent);
        }

        private void ltv_cabecalhos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Tapping the row and tapping its items button both lead to AbreItens.
            AbreItens(e.Position);
        }

        private void AbreItens(int position)
        {
            // Positions the header cursor so CDPED comes from the chosen order.
            _DTCAB.Position = position;

            // _DTITE must be assigned before the adapter draws rows, since CustomizaItem reads it
            // rather than its dataTable argument.
            Ldx_DbDataTable itens = _DTITE = MDN_Retorno.SelecionaItemPedidos(_DTCAB.FieldByName("CDPED").AsString);
            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Resource.Layout.LAN_ltv_RetornoIte, itens);
            adapter.AddCampoLista("CDPROD", Resource.Id.ltv_retornoIte_txv_codigo);
            adapter.AddCampoLista("DSITEM", Resource.Id.ltv_retornoIte_txv_produto);
            adapter.AddCampoLista("QTDVND", Resource.Id.ltv_retornoIte_txv_qtdPedida);
            adapter.AddCampoLista("DSMSG", Resource.Id.ltv_retornoIte_txv_infAdicional, "");
            adapter.Customize = CustomizaItem;
            ltv_itens.Adapter = adapter;

            ExibeOcultaListaVazia(ltv_itens, GetTextView(Resource.Id.acn_retorno_txv_listaVaziaIte), itens.IsEmpty);
            // ShowNext moves to the items page; OnBackPressed and the back button use ShowPrevious
            // to return.
            vfl_principal.ShowNext();
        }
    }
}
