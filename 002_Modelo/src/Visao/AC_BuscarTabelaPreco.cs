/*
 * Shows the price tables allowed for an order, given its team, payment condition, payment form and
 * branch, and returns the code of the one the user taps. On opening, the full allowed list loads;
 * if it is empty, an alert closes the screen with a cancelled result. Two buttons rerun the same
 * restricted query and then filter it, one by exact code and one by a partial description. Tapping
 * a row returns its CDTAB.
 */
using System;
using System.Data;
using System.Landix;
	   
using Android.App;
using Android.Content;
using Android.Content.PM; 
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider; 
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;

  
using Modelo;
using DORTATIX;
using Path = System.IO.Path;

namespace Visao 
{ 
	[Activity (Label="Tabelas de Preço", WindowSoftInputMode=SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation=ScreenOrientation.Portrait, ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]			
	public class AC_BuscarTabelaPreco : ACN_Base
	{
		public const string INTENT_E_COD_EQUIPE = "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_EQUIPE";
		public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_PEDIDO";
		public const string INTENT_E_COD_CNDPGTO = "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_CNDPGTO";
		public const string INTENT_E_COD_FORMAPGTO = "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_FORMAPGTO";
		public const string INTENT_E_COD_FILIAL = "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_FILIAL";
		public const string INTENT_S_COD_TABPRECO = "com.landix.flex.AC_BuscarTabelaPreco.INTENT_S_COD_TABPRECO";

		private ListView ltv_tabela_de_precos = null;
		private EditText edt_busca = null;

		/// <summary>
		/// Restriction values read once from the intent in IniciaActivity and passed unchanged to
		/// every SelecionaTabelasPorRestricao call.
		/// </summary>
		private string _codEquipe;
		private MD_PedidoMD1 _pedidoControle = null;
		private string _codCondPgto;
		private string _codFrmPgto;
		private string _codFilial;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate(bundle);
			
			IniciaActivity();
		}
		
		private void ltv_tabela_de_precos_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs args)
		{
			RetornaTabelaPrecoSelecionada(((Ldx_ListAdapter)ltv_tabela_de_precos.Adapter).GetColumnValue(args.Position, "CDTAB"));
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			
			AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, "");			
		}
		
		private void IniciaActivity()
		{
			CarregaComponentesVisuais();
			
			_codEquipe = Intent.GetStringExtra(INTENT_E_COD_EQUIPE);
			_pedidoControle = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");
			_codCondPgto = Intent.GetStringExtra(INTENT_E_COD_CNDPGTO);
			_codFrmPgto = Intent.GetStringExtra(INTENT_E_COD_FORMAPGTO);
			_codFilial = Intent.GetStringExtra(INTENT_E_COD_FILIAL);
			
			CarregaListView();
			
			GetTextView(DORTATIX.Resource.Id.tv_titulo_activity).Text = "Buscar por Tabela de Preço";
			
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "BUSCA TABELA DE PREÇO");
			
			GetImageButton(DORTATIX.Resource.Id.ib_footer_direitos).Click += delegate
			{
				AbreModuloMensagens(EN_Modulos.NENHUM, "");
			};
		}
		
		private void CarregaComponentesVisuais()
		{
			SetContentView(DORTATIX.Resource.Layout.ly_buscar_tabela_de_preco);
			
			GetFrameLayout(DORTATIX.Resource.Id.fl_view_gp_direitos).Visibility = ViewStates.Visible; 
			
			edt_busca = GetEditText(DORTATIX.Resource.Id.edt_busca_tabela_de_preco);

			GetButton(DORTATIX.Resource.Id.btn_cod_tabela_de_preco).Click += delegate
			{
		    	CarregaListaTabelaDePrecos(true);
			};
			
			GetButton(DORTATIX.Resource.Id.btn_desc_tabela_de_preco).Click += delegate
			{
				CarregaListaTabelaDePrecos(false);
			};

			ltv_tabela_de_precos = FindViewById<ListView>(DORTATIX.Resource.Id.ltv_tabela_de_preco);
			ltv_tabela_de_precos.ItemClick += ltv_tabela_de_precos_ItemClick;

			ltv_tabela_de_precos.Visibility = ViewStates.Gone;
			GetTextView(DORTATIX.Resource.Id.tv_msg_pesquisa_tabela_de_preco).Visibility = ViewStates.Visible;

			AddDisposable(edt_busca);
			AddDisposable(ltv_tabela_de_precos);
		}

		private void CarregaListView()
		{
			// Loads every table allowed by the restrictions, with no text filter.
			ltv_tabela_de_precos.Adapter = new Ldx_ListAdapter(this, DORTATIX.Resource.Layout.ly_linha_buscar_tabela_de_preco, MD_CadTabelaPrecos.SelecionaTabelasPorRestricao(_pedidoControle, _codEquipe, _codCondPgto, _codFrmPgto, _codFilial, null));
			
			if (((Ldx_ListAdapter)ltv_tabela_de_precos.Adapter).DataTable.RecordCount <= 0)
			{
				// The screen closes with Result.Canceled only after the alert is dismissed. The
				// return stops the list from being shown meanwhile.
				Ldx_AlertDialog.Alerta("Nenhuma tabela de preços está disponível!", this, delegate {
					RetornaCancelado();
				});
				return;
			}
			
			GetTextView(DORTATIX.Resource.Id.tv_msg_pesquisa_tabela_de_preco).Visibility = ViewStates.Gone;
			ltv_tabela_de_precos.Visibility = ViewStates.Visible;
			
			((Ldx_ListAdapter)ltv_tabela_de_precos.Adapter).AddCampoLista("CDTAB", DORTATIX.Resource.Id.tv_cod_tabela_de_preco, false);
			((Ldx_ListAdapter)ltv_tabela_de_precos.Adapter).AddCampoLista("DSTAB", DORTATIX.Resource.Id.tv_descricao_tabela_de_preco, false);
		}
		
		private void CarregaListaTabelaDePrecos(bool codigo)
		{
			if(codigo)
			{
				if(edt_busca.Text.Trim() == "")
				{
					Ldx_AlertDialog.Alerta("Informe o código da tabela de preco para busca!", this);
					return;
				}
				// Each search reruns the restricted query, so filters never stack on the previous
				// result.
				Ldx_DbDataTable dtTabelaDePreco = MD_CadTabelaPrecos.SelecionaTabelasPorRestricao(_pedidoControle, _codEquipe, _codCondPgto, _codFrmPgto, _codFilial, null);
				// Exact match on CDTAB with single quotes doubled, so typing A'B yields the filter
				// CDTAB = 'A''B'.
				dtTabelaDePreco.Filter(" CDTAB = '" + edt_busca.Text.Replace("'", "''") + "' ");
				ltv_tabela_de_precos.Adapter = new Ldx_ListAdapter(this, DORTATIX.Resource.Layout.ly_linha_buscar_tabela_de_preco, dtTabelaDePreco);
			}	
			else
			{
				Ldx_DbDataTable dtTabelaDePreco = MD_CadTabelaPrecos.SelecionaTabelasPorRestricao(_pedidoControle, _codEquipe, _codCondPgto, _codFrmPgto, _codFilial, null);
				// An empty description shows every allowed table. Otherwise the trimmed text goes
				// through TrataFilterLike before being placed inside a LIKE '%...%' pattern.
				if(edt_busca.Text.Trim() != "")
				{
					dtTabelaDePreco.Filter(" DSTAB LIKE '%" + MD_GlobalVars.TrataFilterLike(edt_busca.Text.Trim(), "DSTAB") + "%' ");	
				}
				ltv_tabela_de_precos.Adapter = new Ldx_ListAdapter(this, DORTATIX.Resource.Layout.ly_linha_buscar_tabela_de_preco, dtTabelaDePreco);
			}
			
			// With no match, the message replaces the list, and columns are not bound to the
			// hidden adapter.
			if (((Ldx_ListAdapter)ltv_tabela_de_precos.Adapter).DataTable.RecordCount <= 0)
			{
				GetTextView(DORTATIX.Resource.Id.tv_msg_pesquisa_tabela_de_preco).Visibility = ViewStates.Visible;
				ltv_tabela_de_precos.Visibility = ViewStates.Gone;
				return;
			}
			
			GetTextView(DORTATIX.Resource.Id.tv_msg_pesquisa_tabela_de_preco).Visibility = ViewStates.Gone;
			ltv_tabela_de_precos.Visibility = ViewStates.Visible;
						
			((Ldx_ListAdapter)ltv_tabela_de_precos.Adapter).AddCampoLista("CDTAB", DORTATIX.Resource.Id.tv_cod_tabela_de_preco, false);
			((Ldx_ListAdapter)ltv_tabela_de_precos.Adapter).AddCampoLista("DSTAB", DORTATIX.Resource.Id.tv_descricao_tabela_de_preco, false);
		}
		
		private void RetornaTabelaPrecoSelecionada(string codTabelaPreco)
		{
			Intent intent = new Intent();
			intent.PutExtra(INTENT_S_COD_TABPRECO, codTabelaPreco);

	    	SetResult(Result.Ok, intent);
        	Finish();
		}
		
		/// <summary>
		/// Used only when no table is available, so the caller gets Result.Canceled with an empty
		/// intent.
		/// </summary>
		private void RetornaCancelado()
		{
			Intent intent = new Intent();

	    	SetResult(Result.Canceled, intent);
        	Finish();
		}
	}
}   
