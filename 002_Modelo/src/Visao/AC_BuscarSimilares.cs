/*
 * Searches the similar products of a product and returns the code of the one the user picks,
 * limited to products the current order can still select. Each search runs in
 * AST_FiltrarSimilares: it queries the similars, drops rows by a profile setting, and hands the
 * table back through OnPosPostExecuteAsyncTask. That method stores the table in _DTSIMI and
 * rebuilds the list. Typing in the search field starts a new non-exact search. Opening with a
 * product code starts one exact search instead, and a lock flag stops the text change from
 * starting a second one. Row colouring in Customize and the checks in the click handler apply the
 * same two tests, so greyed rows cannot be returned.
 */
using System;
using System.Landix;
using System.Data;
	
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
	[Activity (Label="Similares dos Produtos", WindowSoftInputMode=SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation=ScreenOrientation.Portrait, ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]			
	public class AC_BuscarSimilares : ACN_Base
	{
		public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_BuscarSimilares.INTENT_E_COD_PEDIDO";
		public const string INTENT_E_COD_PRODUTO = "com.landix.flex.AC_BuscarSimilares.INTENT_E_COD_PRODUTO";
		public const string INTENT_S_COD_SIMILAR = "com.landix.flex.AC_BuscarSimilares.INTENT_S_COD_SIMILAR";
		
		private ListView ltv_similares = null;
		private EditText edt_busca = null; 
		
		/// <summary>
		/// Latest similar-products table. OnPosPostExecuteAsyncTask replaces it with each
		/// background result before the list is rebuilt.
		/// </summary>
		private Ldx_DbDataTable _DTSIMI = null;
		
		private MD_PedidoMD1 _pedidoControle = null;

		private String _codProduto = "";
		
		/// <summary>
		/// Set just before IniciaActivity writes the product code into the search field. The
		/// TextChanged handler then skips its non-exact search, so only the exact search started
		/// right after runs.
		/// </summary>
		private bool _lockBuscaSimilares;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate(bundle);
			
			IniciaActivity();
		}
		
		private void ltv_similares_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs args)
		{
			((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.Position = (args.Position);
			
			// Rejects a row flagged IDSIPR "0", or one whose CDSIMI the order cannot select, with
			// an alert. These are the same two tests Customize uses to grey a row.
			if(((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.FieldByName("IDSIPR").AsString == "0")
			{
				Ldx_AlertDialog.Alerta("O produto \"" + ((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.FieldByName("DSSIMI").AsString + "\" está desabilitado e não pode ser negociado.\nSelecione um produto habilitado!", this);
				return;
			}
			else if (_pedidoControle.SelecionaProdutos(((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.FieldByName("CDSIMI").AsString, EN_TipoSelecaoProduto.CODIGO, false, false, EN_EstadoAplicacao.NONE).RecordCount <= 0)
			{
				Ldx_AlertDialog.Alerta("O produto \"" + ((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.FieldByName("DSSIMI").AsString + "\" está desabilitado e não pode ser negociado.\nSelecione um produto habilitado!", this);
				return;
			}								
						
			// Only the CDSIMI value of the clicked row is returned to the caller.
			RetornaSimilarSelecionado(((Ldx_ListAdapter)ltv_similares.Adapter).GetColumnValue(args.Position, "CDSIMI"));
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			
			AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, "");			
		}
		
		private void edt_busca_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			// Each edit starts a fresh background search with partial matching. The flag is
			// cleared afterwards whether or not it suppressed this call, so it covers exactly one
			// text change.
			if(!_lockBuscaSimilares)
			{
				FiltraSimilares(false);
			}
			_lockBuscaSimilares = false;	
		}
		
		private void IniciaActivity()
		{
			CarregaComponentesVisuais();
			
			_pedidoControle = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");
			
			_codProduto = Intent.GetStringExtra(INTENT_E_COD_PRODUTO);
			
			
			// A non-empty product code from the caller fills the field and runs an exact search.
			// Otherwise a non-exact search runs on the empty field. The handler must already be
			// attached, which CarregaComponentesVisuais does before this point.
			if(_codProduto.Trim() != "") {
				_lockBuscaSimilares = true;
				edt_busca.Text = _codProduto;
				
				FiltraSimilares(true);
			}	
			else {
				FiltraSimilares(false);
			}	
			GetTextView(DORTATIX.Resource.Id.tv_titulo_activity).Text = "Buscar por Similares de Produtos";
			
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "BUSCA SIMILARES DE PRODUTOS");
			
			GetImageButton(DORTATIX.Resource.Id.ib_footer_direitos).Click += delegate
			{
				AbreModuloMensagens(EN_Modulos.NENHUM, "");
			};
		}
		
		private void CarregaComponentesVisuais()
		{
			SetContentView(DORTATIX.Resource.Layout.ly_buscar_similares);
			
			GetFrameLayout(DORTATIX.Resource.Id.fl_view_gp_direitos).Visibility = ViewStates.Visible; 
			 
			edt_busca = GetEditText(DORTATIX.Resource.Id.edt_busca_similares);
			edt_busca.TextChanged += this.edt_busca_TextChanged;

			ltv_similares = FindViewById<ListView>(DORTATIX.Resource.Id.ltv_similares);
			ltv_similares.ItemClick += this.ltv_similares_ItemClick;

			// The message stays visible and the list hidden until a search result arrives.
			ltv_similares.Visibility = ViewStates.Gone;
			GetTextView(DORTATIX.Resource.Id.tv_msg_pesquisa).Visibility = ViewStates.Visible;
			
			AddDisposable(edt_busca);
			AddDisposable(ltv_similares);
		}
		
		private void CarregaListaSimilares()
		{
			// Queries directly only when no result has been stored yet, using the current text
			// with exact matching off.
			if(_DTSIMI == null)
				_DTSIMI = MD_Produto.SelecionaSimilares(edt_busca.Text, false);
			
			ltv_similares.Adapter = new Ldx_ListAdapter(this, DORTATIX.Resource.Layout.ly_linha_buscar_similares, _DTSIMI);
			((Ldx_ListAdapter)ltv_similares.Adapter).Customize = new DEB_Customize(this.Customize);
				   
			// The list shows only when there are rows and the field is not blank, so clearing the
			// field hides old results. Columns are bound only on the visible path.
			if (((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.RecordCount <= 0 || edt_busca.Text.Trim() == "")
			{
				GetTextView(DORTATIX.Resource.Id.tv_msg_pesquisa).Visibility = ViewStates.Visible;
				ltv_similares.Visibility = ViewStates.Gone;
			}
			else
			{
				GetTextView(DORTATIX.Resource.Id.tv_msg_pesquisa).Visibility = ViewStates.Gone;
				ltv_similares.Visibility = ViewStates.Visible;
				
					((Ldx_ListAdapter)ltv_similares.Adapter).AddCampoLista("CDSIMI_AND", DORTATIX.Resource.Id.tv_cod_similar, false);
					((Ldx_ListAdapter)ltv_similares.Adapter).AddCampoLista("DSSIMI_AND", DORTATIX.Resource.Id.tv_desc_similar, false);
					((Ldx_ListAdapter)ltv_similares.Adapter).AddCampoLista("CDFAB_AND", DORTATIX.Resource.Id.tv_cod_fabric, false);
					((Ldx_ListAdapter)ltv_similares.Adapter).AddCampoLista("DSMARC_AND", DORTATIX.Resource.Id.tv_marca, false);	
			}
		}
		
		/// <summary>
		/// Called for each row view with its position. It moves the table cursor to that row, then
		/// greys all four text views when IDSIPR is "0" or the order cannot select CDSIMI.
		/// Otherwise the text is set to black.
		/// </summary>
		public void Customize(View view, Ldx_DbDataTable dataTable, int position)
		{			
			((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.Position = (position);
			
			if(((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.FieldByName("IDSIPR").AsString == "0")
			{
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_cod_similar).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_desc_similar).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_cod_fabric).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_marca).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				return;
			}
			string codProduto = ((Ldx_ListAdapter)ltv_similares.Adapter).DataTable.FieldByName("CDSIMI").AsString;
			
			if (_pedidoControle.SelecionaProdutos(codProduto, EN_TipoSelecaoProduto.CODIGO, false, false, EN_EstadoAplicacao.NONE).RecordCount <= 0)
			{
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_cod_similar).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_desc_similar).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_cod_fabric).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_marca).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroSLA));
				return;
			}
			
			view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_cod_similar).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroBlack));
			view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_desc_similar).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroBlack));
			view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_cod_fabric).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroBlack));
			view.FindViewById<TextView>(DORTATIX.Resource.Id.tv_marca).SetTextColor(Resources.GetColor(DORTATIX.Resource.Color.FerroBlack));
		}
		 
		private void RetornaSimilarSelecionado(string codSimilar)
		{
			Intent intent = new Intent();
			intent.PutExtra(INTENT_S_COD_SIMILAR, codSimilar);

	    	SetResult(Result.Ok, intent);
        	Finish();
		}
		
		public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
		{
			// The cast assumes RunInBackground's return, which is always a Ldx_DbDataTable.
			_DTSIMI = (Ldx_DbDataTable)result;
			CarregaListaSimilares();
		}
		
		private void FiltraSimilares(bool buscaCodigoExato)
		{
			AST_FiltrarSimilares asyncTask = new AST_FiltrarSimilares(this);
			asyncTask.OnPosPostExecute = OnPosPostExecuteAsyncTask;
			// Parameters go in the order RunInBackground reads them: search text, exact-code flag,
			// then the order code.
			asyncTask.Execute(edt_busca.Text, buscaCodigoExato, Intent.GetStringExtra(INTENT_E_COD_PEDIDO));
		}
		
		private class AST_FiltrarSimilares : Ldx_AsyncTask<object, string, object>
		{ 
			private ProgressDialog _progressDialog = null; 
			private Activity _contexto = null;
			
			public AST_FiltrarSimilares(Activity context)
			{
				_contexto = context;
			}

			protected override void OnPreExecute()
			{
				// The dialog cannot be cancelled, so the user waits until OnPostExecute dismisses
				// it.
				_progressDialog = new ProgressDialog(_contexto); 
				_progressDialog.SetCancelable(false); 
				_progressDialog.SetMessage("Aguarde...");
				_progressDialog.Show();
			}
			
			protected override void OnPostExecute(object result)
			{
				if(_progressDialog != null)
					_progressDialog.Dismiss();
				
				base.OnPostExecute(result);
			}
			
			protected override object RunInBackground(params object[] parametros)
			{
				// Builds its own MD_PedidoMD1 from the order code parameter rather than touching
				// the activity's fields.
				Ldx_DbDataTable _DTSIMI = MD_Produto.SelecionaSimilares((string)parametros[0], (bool)parametros[1]);
				MD_PedidoMD1 _pedidoControle = new MD_PedidoMD1((string)parametros[2], "TMVSCAB");
				
				// When the profile does not hide non-negotiable similars, rows flagged IDSIPR "0"
				// are kept and only greyed later. Rows flagged "1" that the order cannot select
				// are removed.
				if(!MDN_GlobalVars.ParametrosPerfil.IdfOcultasSimilaresNaoNegociaveis)
				{
					if(!_DTSIMI.IsEmpty)
					{
						// Search applies the IDSIPR = '1' condition, and SearchLast with
						// SearchPrior walks the matches from last to first. The continue goes
						// straight to the SearchPrior test.
						if(_DTSIMI.Search("IDSIPR = '1'"))
						{
							_DTSIMI.SearchLast();
							do
							{
								if (_pedidoControle.SelecionaProdutos(_DTSIMI.FieldByName("CDSIMI").AsString, EN_TipoSelecaoProduto.CODIGO, false, false, EN_EstadoAplicacao.NONE).RecordCount <= 0)
								{
									_DTSIMI.Delete();
									continue;
								}
							} while(_DTSIMI.SearchPrior());
							
							// Resetting the condition to empty makes the whole remaining table
							// visible to the list again.
							_DTSIMI.Search("");
						}
					}
				}
				else
				{
					if(!_DTSIMI.IsEmpty)
					{
						// Walks positions from the end so a deletion never shifts rows still to be
						// visited. With three rows and the middle one deleted at i = 1, i = 0
						// still points at the first row.
						for(int i = _DTSIMI.RecordCount-1 ; i >= 0  ; i--)
						{
							_DTSIMI.Position = i;
							
							if(_DTSIMI.FieldByName("IDSIPR").AsString == "0")
							{
								_DTSIMI.Delete();
								continue;
							}
							if (_pedidoControle.SelecionaProdutos(_DTSIMI.FieldByName("CDSIMI").AsString, EN_TipoSelecaoProduto.CODIGO, false, false, EN_EstadoAplicacao.NONE).RecordCount <= 0)
							{
								_DTSIMI.Delete();
								continue;
							}
						}
					}
				}
				return _DTSIMI;
			}
		}
	}
}   
