/*
 * Lists the orders waiting for a superior's approval, lets the user approve or reject each one
 * with a required note, and keeps that list in step with the LMMS server. On start, and from the
 * sync button or menu, it first sends any locally recorded approvals and then fetches fresh
 * orders. If there is nothing to send, it only fetches. The nested task builds an export file,
 * sends it and imports the reply. When it finishes, OnPosPostExecuteAsyncTask reloads the local
 * table `_DTPED` into the list. `_DTPED` is shared by the list adapter, the per-row Customize
 * callback and the search filter. `_lock` stops rows from being customised while a sync is
 * running.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Modelo;
using System;
using System.IO;
using System.Landix;
using System.Text;
using System.Threading;
using DORTATIX;


namespace Visao
{
	[Activity (Label = "Aprovação de Pedidos", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize) ]			
	public class AC_AprovacaoPedidos : ACN_Base
	{
		ListView ltv_pedidos;
		ImageButton btn_sincronizacao;
		EditText edt_busca;
		TextView txv_totalPedidos;
		LinearLayout lnl_totalPedido;
		/// <summary>
		/// Colour set for the approval list; Customize takes the row status colours from its
		/// Estados, and AbreLegendaCores opens the legend for the same list type.
		/// </summary>
		MDN_Aplicacao _listaPedidos = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_PEDIDOS_APROVACAO);
		/// <summary>
		/// Current table of orders. It is replaced after each load or filter, and every adapter
		/// built by CarregaListViewClientes reads from it.
		/// </summary>
		Ldx_DbDataTable _DTPED;
		/// <summary>
		/// True from the start of a sync task until its result comes back; Customize returns at
		/// once while it is set, so rows are not restyled mid-sync.
		/// </summary>
		Boolean _lock = false;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			
			IniciaActivity ();
		}

		/// <summary>
		/// Clearing the search box raises edt_busca_TextChanged, which refilters any loaded table
		/// with an empty term, removing the filter before the sync starts.
		/// </summary>
		void btn_sincronizacao_Click (object sender, EventArgs e)
		{
			this.edt_busca.Text = "";
			EnviarAprovacaoPedidos();
		}
		
		void btn_clickAprovaPedido(object sender, EventArgs e)
		{
			AprovaReprovaPedido((ImageView)sender,EN_StatusAprovacaoSuperior.APROVADO);
		}
		
		void btn_clickReprovaPedido(object sender, EventArgs e)
		{
			AprovaReprovaPedido((ImageView)sender,EN_StatusAprovacaoSuperior.REPROVADO);
		}
		
		/// <summary>
		/// Reads the order code at the tapped position and builds that order's HTML summary in the
		/// background; the GERA_RESUMO branch of the callback then opens it.
		/// </summary>
		void ltv_pedidos_ItemClick(object sender, AdapterView.ItemClickEventArgs args)
		{
			AbreResumo(EN_IdAsyncTask.GERA_RESUMO,((Ldx_ListAdapter)ltv_pedidos.Adapter).GetColumnValue(args.Position,"CDPED"));
		}
		
		void edt_busca_TextChanged (object sender, TextChangedEventArgs e)
		{
			FiltraPedidos ();		
		}
		
		/// <summary>
		/// Opening the screen starts a sync right away, so the list is filled by that task's
		/// callback rather than here.
		/// </summary>
		void IniciaActivity()
		{
				CarregaComponentesVisuais();
				EnviarAprovacaoPedidos();
		}
		void CarregaComponentesVisuais()
		{
			this.RequestedOrientation = ScreenOrientation.Portrait;
			SetContentView (Resource.Layout.AC_AprovacaoPedidos_Layout);
			
			this.ltv_pedidos = FindViewById<ListView> (Resource.Id.ltv_pedidos);
			this.ltv_pedidos.ItemClick += new System.EventHandler<Android.Widget.AdapterView.ItemClickEventArgs> (this.ltv_pedidos_ItemClick);
			
			this.btn_sincronizacao = GetImageButton (Resource.Id.btn_sincronizacao);
			this.btn_sincronizacao.Click += new System.EventHandler (this.btn_sincronizacao_Click);
			
			this.lnl_totalPedido = FindViewById<LinearLayout> (Resource.Id.lnl_totalPedido);
			
			this.edt_busca = FindViewById<EditText> (Resource.Id.edt_busca);
			this.edt_busca.TextChanged += new System.EventHandler<TextChangedEventArgs> (this.edt_busca_TextChanged);
			
			GetTextView(Resource.Id.txv_titulo).Text = "Aprovação de Pedidos";
			
			this.txv_totalPedidos = FindViewById <TextView>(Resource.Id.txv_totalPedidos);
			
			// The options button is only wired when the action bar flag is set. On API 11 and
			// later it shows a popup built from the screen menu, and item clicks go to
			// MenuCliqueItem. Older versions open the window's options panel instead.
			if(MD_GlobalVars.IdfUtilizaActionBar)
			 {
				GetImageButton(Resource.Id.imb_opcoes).Visibility = ViewStates.Visible;
				GetImageButton(Resource.Id.imb_opcoes).Click+= delegate {
					if ((int)Android.OS.Build.VERSION.SdkInt >= 11) {
                    var popupMenu = new PopupMenu (this, GetImageButton(Resource.Id.imb_opcoes));
                    popupMenu.MenuInflater.Inflate (Resource.Menu.AC_AprovacaoPedidos_Menu, popupMenu.Menu);
                    
                    OnCreateOptionsMenu (popupMenu.Menu);
                    OnPrepareOptionsMenu (popupMenu.Menu);
                    
                    popupMenu.MenuItemClick+= delegate(object s1, PopupMenu.MenuItemClickEventArgs arg1) {
					MenuCliqueItem(arg1.Item.ItemId);	
					};
                    
                    popupMenu.Show();
                } else {
                    Window.OpenPanel (0, null);
                }
				};	
			 }
			
			
			this.AddDisposable(ltv_pedidos);
			this.AddDisposable(btn_sincronizacao);
			this.AddDisposable(lnl_totalPedido);
		}
		
		/// <summary>
		/// Both the popup and any other caller route menu ids here; the sync item takes the same
		/// send-then-fetch path as the sync button.
		/// </summary>
		private void MenuCliqueItem(int itemId)
		{
			switch (itemId) {            
         		case Resource.Id.mpp_legenda_cores:
                    AbreLegendaCores ();
                	break;                 	
                case Resource.Id.mpp_sincronizar:
                	EnviarAprovacaoPedidos();
                	break;                 	
            }
		}
		void CarregaPedidos()
		{
			// Queries the approval orders off the UI thread with a progress dialog.
			// PosCarregaPedidos receives the object array returned by SelecionaPedidosAprovacao.
			new AST_Generica(){Context = this, ExibeProgressDialog = true, MetodoExecucao = new AST_Generica.DEN_MetodoExecucao(SelecionaPedidos), OnPosPostExecute = PosCarregaPedidos}.Execute();
		}
		/// <summary>
		/// Wraps the table in a one-element array because PosCarregaPedidos unpacks it from index
		/// 0.
		/// </summary>
		object SelecionaPedidos(object[] param)
		{
			return new object [] {MD_Equipe.SelecionaPedidosAprovacao()};
		}
		void CarregaListViewClientes ()
		{
			// Builds a new adapter on the current `_DTPED` each time, maps seven table columns to
			// row views, and hooks Customize to style each row; it is called after loading,
			// filtering and saving an approval.
			this.ltv_pedidos.Adapter = new Ldx_ListAdapter (this,Resource.Layout.AC_ListaPedidosAprovacao_LinhaLista_Layout,this._DTPED);
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).Customize = new DEB_Customize (Customize);
			
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).AddCampoLista("CDEQP",Resource.Id.cdEquipe,false);
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).AddCampoLista("DSNOME",Resource.Id.nomeEquipe,false);
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).AddCampoLista("CDPED",Resource.Id.cdPedido,false);
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).AddCampoLista("DTPED",Resource.Id.dtPedido,false);
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).AddCampoLista("CDCL",Resource.Id.cdCliente,false);
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).AddCampoLista("DSRAZ",Resource.Id.nomeCliente,false);
			((Ldx_ListAdapter)this.ltv_pedidos.Adapter).AddCampoLista("VLFINA",Resource.Id.vlFinalPedido,false);						
		}
		void PosCarregaPedidos(int id,object result)
		{
			// Keeps the loaded table for the adapter and for later filtering, and shows its record
			// count as the total; filtering later does not update this count.
			this._DTPED = (Ldx_DbDataTable)((object[])result)[0];
			txv_totalPedidos.Text = this._DTPED.RecordCount.ToString();
			this.CarregaListViewClientes ();
		}
		void Customize (View view, Ldx_DbDataTable dataTable, int position)
		{
			// Rows are drawn as-is while a sync task holds the lock.
			if(this._lock)
				return;
			
			// Moves the shared table cursor to the row being drawn, so every FieldByName below
			// reads that row's values.
			_DTPED.Position = position;		
			
			ImageView imvAprovar = view.FindViewById<ImageView>(Resource.Id.imv_aprova);
			ImageView imvReprovar = view.FindViewById<ImageView>(Resource.Id.imv_reprova);

			imvAprovar.Clickable=true;
			imvReprovar.Clickable=true;
			
			// Views are recycled by the list, so each handler is removed before being added;
			// without this a reused row would fire approve or reject once per time it was drawn.
			imvAprovar.Click-= btn_clickAprovaPedido;
			imvAprovar.Click+= btn_clickAprovaPedido;
			
			imvReprovar.Click-= btn_clickReprovaPedido;
			imvReprovar.Click+= btn_clickReprovaPedido;
			
			// Each button's Tag holds the order code and the opposite button, which
			// AprovaReprovaPedido uses to know which order to update and which icon to reset.
			imvAprovar.Tag = new Java.Lang.Object[]{_DTPED.FieldByName("CDPED").AsString.Trim(),view.FindViewById<ImageView>(Resource.Id.imv_reprova)};
			imvReprovar.Tag = new Java.Lang.Object[]{_DTPED.FieldByName("CDPED").AsString.Trim(),view.FindViewById<ImageView>(Resource.Id.imv_aprova)};
			
			
			bool estourouPedido = false;
			bool estouroPePedido = false;
			bool semAlcada = false;
			bool estourouAmbos = false;
			
			
			// IDDSAP is parsed as an integer and cast to the discount-exceeded type. For each of
			// the three handled types, VerificaAlcada is called with the profile, order value and
			// discount fields, and a true result sets the matching flag; any other value leaves
			// all flags false.
			EN_TipoDescontoEstourado tipoEstouro = (EN_TipoDescontoEstourado)Int32.Parse(_DTPED.FieldByName("IDDSAP").AsString);
			switch(tipoEstouro)
			{
				case EN_TipoDescontoEstourado.DESCONTO_AMBOS:
					if(MD_Equipe.VerificaAlcada(_DTPED.FieldByName("CDPRFL").AsString,tipoEstouro,_DTPED.FieldByName("VLPED").AsDecimal,_DTPED.FieldByName("PCDCAP").AsDecimal,_DTPED.FieldByName("VLDSPP").AsDecimal) == true)
					{
						estourouAmbos = true;
					}
				break;
				case EN_TipoDescontoEstourado.DESCONTO_TOTAL_PEDIDO:
					if(MD_Equipe.VerificaAlcada(_DTPED.FieldByName("CDPRFL").AsString,tipoEstouro,_DTPED.FieldByName("VLPED").AsDecimal,_DTPED.FieldByName("PCDCAP").AsDecimal,_DTPED.FieldByName("VLDSPP").AsDecimal) == true)
					{
						estourouPedido = true;
					}
				break;
				case EN_TipoDescontoEstourado.DESCONTO_PE_PEDIDO:
				
					if(MD_Equipe.VerificaAlcada(_DTPED.FieldByName("CDPRFL").AsString,tipoEstouro,_DTPED.FieldByName("VLPED").AsDecimal,_DTPED.FieldByName("PCDCAP").AsDecimal,_DTPED.FieldByName("VLDSPP").AsDecimal) == true)
					{
						estouroPePedido = true;
					}
				break;
			}
			
				// With no flag set the order counts as outside the user's authority. Example: type
				// DESCONTO_TOTAL_PEDIDO with VerificaAlcada false gives semAlcada = true.
				semAlcada = !estourouAmbos && !estourouPedido && !estouroPePedido;
			
			
			// A supervisor-type approver may only act on teams they supervise; for any other team
			// every exceeded flag is cleared and the row is forced to the no-authority state.
			if(MDN_GlobalVars.Usuario.Equipe.TipoUsuarioAprovaPedido == EN_TipoUsuarioAprovacao.APROVADOR_SUPERVISOR)
			{
				if(!MD_Equipe.VerificaUsuarioSupervisionado(_DTPED.FieldByName("CDEQP").AsString))
				{
					semAlcada = true;
					estourouAmbos = false;
					estourouPedido = false;
					estouroPePedido = false;
				}
			}
			
			
			// The first state in the colour list that matches a set flag colours the row; if none
			// matches, the row falls back to black text on a white background.
			bool aplicouVisual = false;
			if(estourouPedido == true || estouroPePedido == true || semAlcada == true || estourouAmbos == true)
			{
				foreach (MDN_AplicacaoEstado item in _listaPedidos.Estados) {
					
					if((item.Estado == EN_EstadoAplicacao.APROVACAO_EXCEDIDO_PEDIDO && estourouPedido == true) ||
					   (item.Estado == EN_EstadoAplicacao.APROVACAO_EXCEDIDO_PE_PEDIDO && estouroPePedido == true) ||
					   (item.Estado == EN_EstadoAplicacao.APROVACAO_SEM_ALCADA && semAlcada == true) ||
					   (item.Estado == EN_EstadoAplicacao.APROVACAO_EXCEDIDO_AMBOS && estourouAmbos == true))
					{
						AplicaVisual(view,item);
						aplicouVisual = true;
						break;
					}
				}
			}
			
			if(!aplicouVisual)
			{
				AplicaVisual(view,new MDN_AplicacaoEstado(this._listaPedidos,EN_EstadoAplicacao.NONE,Resources.GetColor(Resource.Color.FORE_PRETO),Resources.GetColor(Resource.Color.BACK_BRANCO)));	
			}
			
			// Within authority, the icons reflect the stored decision: approved pairs
			// ic_acao_checa with ic_acao_reprova_ativo, rejected pairs ic_acao_checa_ativo with
			// ic_acao_reprova, and anything else shows ic_acao_checa with ic_acao_reprova.
			if(semAlcada==false)
			{
				if(MD_Equipe.SelecionaTipoAprovacao(this._DTPED.FieldByName("CDPED").AsString) == EN_StatusAprovacaoSuperior.APROVADO)
				{
					view.FindViewById<ImageView>(Resource.Id.imv_aprova).SetImageResource(Resource.Drawable.ic_acao_checa);
					view.FindViewById<ImageView>(Resource.Id.imv_reprova).SetImageResource(Resource.Drawable.ic_acao_reprova_ativo);
				}
				else if(MD_Equipe.SelecionaTipoAprovacao(this._DTPED.FieldByName("CDPED").AsString) == EN_StatusAprovacaoSuperior.REPROVADO)
				{
					view.FindViewById<ImageView>(Resource.Id.imv_aprova).SetImageResource(Resource.Drawable.ic_acao_checa_ativo);
					view.FindViewById<ImageView>(Resource.Id.imv_reprova).SetImageResource(Resource.Drawable.ic_acao_reprova);
				}
				else
				{
					view.FindViewById<ImageView>(Resource.Id.imv_aprova).SetImageResource(Resource.Drawable.ic_acao_checa);
					view.FindViewById<ImageView>(Resource.Id.imv_reprova).SetImageResource(Resource.Drawable.ic_acao_reprova);
				}
			}
			else
			{
				// Outside authority both buttons stop responding to clicks and both show their
				// _ativo icons.
				imvAprovar.Clickable=false;
				imvReprovar.Clickable=false;
				
				view.FindViewById<ImageView>(Resource.Id.imv_aprova).SetImageResource(Resource.Drawable.ic_acao_checa_ativo);
				view.FindViewById<ImageView>(Resource.Id.imv_reprova).SetImageResource(Resource.Drawable.ic_acao_reprova_ativo);
			}
			
		}
				
		/// <summary>
		/// Only the status strip background and the order code text colour change; the other row
		/// views keep their layout colours.
		/// </summary>
		void AplicaVisual (View view,MDN_AplicacaoEstado estado)
		{
			TextView txv_codigo = view.FindViewById<TextView>(Resource.Id.cdPedido);
			
			view.FindViewById<View> (Resource.Id.view_status).SetBackgroundColor (estado.BackCor);
			txv_codigo.SetTextColor (estado.ForeCor);
		}					
		
		#region busca pedidos e aprovação/reprovação
		
		/// <summary>
		/// Local decisions waiting to be sent take priority: the task runs with ID 0 (send), and
		/// its success branch then calls BuscarPedidosAprovacao. With nothing to send, only the
		/// fetch with ID 1 runs.
		/// </summary>
		void EnviarAprovacaoPedidos()
		{
			if(MD_Equipe.ExisteAprovacaoReprovacaoParaTransmissao())
			{
				this._lock = true;
				new AST_SincronizaPedidosAprovacao(this){OnPosPostExecute = OnPosPostExecuteAsyncTask, ID = 0}.Execute(null);
			}
			else
			{
				BuscarPedidosAprovacao();
			}
		}
		
		void BuscarPedidosAprovacao()
		{
			this._lock = true;
			new AST_SincronizaPedidosAprovacao(this){OnPosPostExecute = OnPosPostExecuteAsyncTask, ID = 1}.Execute(null);
		}

		/// <summary>
		/// Single completion handler for every background task, dispatched by the task id. The sync
		/// ids 0 and 1 match ENVIAR_APROVACOES and BUSCAR_PEDIDOS_APROVAR. For these two, the
		/// result is an object array of status then message, as returned by RunInBackground.
		/// </summary>
		public void OnPosPostExecuteAsyncTask(int idAsyncTask,object result)
		{
			// After a send fails or hits a version mismatch, the message is shown and the local
			// list is reloaded anyway. A connection problem opens the connection settings. On
			// success, a fetch is chained after the user dismisses the notice.
			if(idAsyncTask == (int)EN_IdAsyncTask.ENVIAR_APROVACOES)
			{
				this._lock = false;
				string strMensagem = ((object[])result)[1].ToString();
				EN_ResultAsyncTask retornoSinronizacao = (EN_ResultAsyncTask)((object[])result)[0];
				
           		if(retornoSinronizacao == EN_ResultAsyncTask.ALERTA_FINISH)
           		{
           			MDN_GlobalVars.EscreveLogGeral("Não foi possível enviar aprovação/reprovação de pedidos",Ldx_Log.EN_NiveisLog.ERRO);
           			Ldx_AlertDialog.Alerta(strMensagem,this,new EventHandler(delegate {
						ShowToast("Não foi possível enviar aprovação/reprovação de pedidos!", ToastLength.Short);
					}),false,ENN_TipoAlerta.NENHUM); 
					CarregaPedidos();
           		}
           		else if(retornoSinronizacao == EN_ResultAsyncTask.ERRO_VERSAO_EQP_DIFERENTE_VERSAO_LDXPROC)
           		{
           			MDN_GlobalVars.EscreveLogGeral("Não foi possível enviar aprovação/reprovação de pedidos",Ldx_Log.EN_NiveisLog.ERRO);
           			Ldx_AlertDialog.Alerta(strMensagem,this,new EventHandler(delegate {
						ShowToast("Não foi possível enviar aprovação/reprovação de pedidos!", ToastLength.Short);
					}),false,ENN_TipoAlerta.NENHUM);
					CarregaPedidos();
           		}
           		else if(retornoSinronizacao == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA)
                {
						// No reload here; the list stays as it was until the connection is
						// configured and a new sync runs.
						MDN_GlobalVars.EscreveLogGeral("Mostra mensagem e exibe configuração conexão. Mensagem: " + strMensagem,Ldx_Log.EN_NiveisLog.ERRO);		
                		Ldx_AlertDialog.Alerta(strMensagem,this,new EventHandler(delegate {
						 AbreConfigurarConexao(EN_RequestCode.CONFIG_CONEXAO);
					}),false,ENN_TipoAlerta.NENHUM);				
                }
				else if(retornoSinronizacao == EN_ResultAsyncTask.SUCESSO)
                {
						MDN_GlobalVars.EscreveLogGeral("Aprovação/Reprovação de pedidos transmitida com sucesso!",Ldx_Log.EN_NiveisLog.ERRO);		
                		Ldx_AlertDialog.Informacao("Aprovação/Reprovação de pedidos transmitida com sucesso!",this,new EventHandler(delegate {
						 BuscarPedidosAprovacao();
					}),false);						
                }
			}
			// A failed fetch still reloads whatever is stored locally. A successful one reloads
			// too, with a message that depends on whether any orders are waiting.
			if(idAsyncTask == (int)EN_IdAsyncTask.BUSCAR_PEDIDOS_APROVAR)
			{
				this._lock = false;
				string strMensagem = ((object[])result)[1].ToString();
				EN_ResultAsyncTask retornoSinronizacao = (EN_ResultAsyncTask)((object[])result)[0];
				
           		if(retornoSinronizacao == EN_ResultAsyncTask.ALERTA_FINISH)
           		{
           			MDN_GlobalVars.EscreveLogGeral("Não foi possível buscar pedidos para aprovação",Ldx_Log.EN_NiveisLog.ERRO);
           			Ldx_AlertDialog.Alerta(strMensagem,this,new EventHandler(delegate {
						ShowToast("Não foi possível buscar pedidos para aprovação!", ToastLength.Short);
					}),false,ENN_TipoAlerta.NENHUM); 
					CarregaPedidos();
           		}
           		else if(retornoSinronizacao == EN_ResultAsyncTask.ERRO_VERSAO_EQP_DIFERENTE_VERSAO_LDXPROC)
           		{
           			MDN_GlobalVars.EscreveLogGeral("Não foi possível buscar pedidos para aprovação",Ldx_Log.EN_NiveisLog.ERRO);
           			Ldx_AlertDialog.Alerta(strMensagem,this,new EventHandler(delegate {
						ShowToast("Não foi possível buscar pedidos para aprovação!", ToastLength.Short);
					}),false,ENN_TipoAlerta.NENHUM);
					CarregaPedidos();
           		}
           		else if(retornoSinronizacao == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA)
                {
						MDN_GlobalVars.EscreveLogGeral("Mostra mensagem e exibe configuração conexão. Mensagem: " + strMensagem,Ldx_Log.EN_NiveisLog.ERRO);		
                		Ldx_AlertDialog.Alerta(strMensagem,this,new EventHandler(delegate {
						 AbreConfigurarConexao(EN_RequestCode.CONFIG_CONEXAO);
					}),false,ENN_TipoAlerta.NENHUM);				
                }
				else if(retornoSinronizacao == EN_ResultAsyncTask.SUCESSO)
                {
						MDN_GlobalVars.EscreveLogGeral("Pedidos para aprovação buscados com sucesso!",Ldx_Log.EN_NiveisLog.ERRO);
						
						if(MD_Equipe.ExistePedidoParaAprovacao())
						{
                			Ldx_AlertDialog.Informacao("Pedidos para aprovação buscados com sucesso!",this,new EventHandler(delegate {
							 CarregaPedidos();
							}),false);
						}
						else
						{
							Ldx_AlertDialog.Informacao("Busca finalizada! Não existem pedidos para serem aprovados!",this,new EventHandler(delegate {
							 CarregaPedidos();
							}),false);							
						}						
                }
			}
			// Writes the HTML summary returned by GeraResumo to resumo.html in the temp folder,
			// overwriting any earlier one, and opens it in ACN_Html. Encoding.Default is used for
			// the bytes.
			if(idAsyncTask ==(int)EN_IdAsyncTask.GERA_RESUMO)
			{
				Intent intent = new Intent(this, typeof(ACN_Html));
				FileStream arq = new FileStream(MDN_Diretorios.DirTemp + "resumo.html",FileMode.Create);
				byte[] conteudo = Encoding.Default.GetBytes(result.ToString());
				arq.Write(conteudo,0,conteudo.Length);
				arq.Close();
				intent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO","Resumo do Pedido");
				intent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_ARQUIVO",MDN_Diretorios.DirTemp + "resumo.html");
				intent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_EN_MODULO", 1029);
				// GERA_RESUMO is 2, so this request code stays apart from the EN_RequestCode
				// values 0 and 1.
				StartActivityForResult(intent, (int)EN_IdAsyncTask.GERA_RESUMO);
			}
			// Filtering returns the same table with its filter applied; rebuilding the adapter
			// makes the list show only the matching rows.
			if(idAsyncTask ==(int)EN_IdAsyncTask.FILTRA_PEDIDO)
			{
				this._DTPED = (Ldx_DbDataTable)((object[])result)[0];

				CarregaListViewClientes();			
			}
		}

		/// <summary>
		/// The order matters: RunInBackground returns these values boxed, and the callback casts
		/// them back. SUCESSO is 0.
		/// </summary>
		public enum EN_ResultAsyncTask
		{ 
		 	SUCESSO = 0,ALERTA_FINISH,ABRE_CONEXAO_ALERTA,ERRO_VERSAO_EQP_DIFERENTE_VERSAO_LDXPROC
		}			

		/// <summary>
		/// Used both as AST_Generica ids and, by their numeric values 0 and 1, as the ID of the
		/// sync task.
		/// </summary>
		enum EN_IdAsyncTask
		{
			ENVIAR_APROVACOES = 0,BUSCAR_PEDIDOS_APROVAR,GERA_RESUMO,FILTRA_PEDIDO
		}
		
		void AbreConfigurarConexao(EN_RequestCode code)
		{
			MDN_GlobalVars.EscreveLogGeral("AC_Clientes.AbreConfigurarCanexao()",Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
			base.StartActivityForResult(typeof(ACN_Conexao),(int)code);		
		}

		#endregion
		
		#region aprovação reprovação
		
		/// <summary>
		/// Clicking a status different from the stored one opens the note dialog, which saves
		/// through ValidaGravaMensagemAprovador. Clicking the status already stored resets the
		/// order to pending with an empty note. Example: an approved order clicked on approve again
		/// becomes PENDENTE_APROVACAO.
		/// </summary>
		void AprovaReprovaPedido(ImageView imvSender,EN_StatusAprovacaoSuperior status)
		{
			Java.Lang.Object[] params_ = (Java.Lang.Object[])imvSender.Tag;
			string codPedido = params_[0].ToString();
			
			if(MD_Equipe.SelecionaTipoAprovacao(codPedido) != status)
			{
				DI_MensagemAprovador dlgMensagemAprovador = new DI_MensagemAprovador(this,new DI_MensagemAprovador.DE_GravaMensagem(ValidaGravaMensagemAprovador),status,codPedido);
				dlgMensagemAprovador.Show();
				
				return;
			}
			
			// A failed write shows an alert and leaves both icons unchanged.
			if(MD_Equipe.AprovaReprovaPedido(codPedido,EN_StatusAprovacaoSuperior.PENDENTE_APROVACAO,"") == false)
			{
				Ldx_AlertDialog.Alerta("Erro ao gravar!",this,null,false,ENN_TipoAlerta.NEGATIVO);
				return;
			}
			
			
			// After a reset, the opposite button taken from the Tag gets its plain icon back: the
			// reject icon when approve was clicked, the check icon otherwise.
			ImageView imvStatusBotaoOposto = (ImageView)params_[1];
			
			if(status == EN_StatusAprovacaoSuperior.APROVADO)	
			{
				imvStatusBotaoOposto.SetImageResource(Resource.Drawable.ic_acao_reprova);
			}
			else
			{
				imvStatusBotaoOposto.SetImageResource(Resource.Drawable.ic_acao_checa);
			}
			
		}
		
		/// <summary>
		/// Save callback for the note dialog. It returns false on an empty note or a failed write,
		/// and true after saving and redrawing the list.
		/// </summary>
		Boolean ValidaGravaMensagemAprovador(string codPedido,EN_StatusAprovacaoSuperior status,string mensagem)
		{
			// Only the exact empty string is rejected; a note made only of spaces passes.
			if(mensagem == "")
			{
				Ldx_AlertDialog.Alerta("Campo de observação deverá ser preenchido!",this,null,false,ENN_TipoAlerta.NEGATIVO);
				return false;
			}
			
			// Prefixes the note with the decision and the approver. Example: team 12 named Ana
			// approving with "ok" stores "Pedido aprovado por [12 - Ana]! ok".
			mensagem = "Pedido " + (status == EN_StatusAprovacaoSuperior.APROVADO ? "aprovado" : "reprovado") + " por [" + MDN_GlobalVars.Usuario.Equipe.Codigo + " - " + MDN_GlobalVars.Usuario.Equipe.Nome +"]! " + mensagem;
			
			if(MD_Equipe.AprovaReprovaPedido(codPedido,status,mensagem) == false)
			{
				Ldx_AlertDialog.Alerta("Erro ao gravar!",this,null,false,ENN_TipoAlerta.NEGATIVO);
				return false;
			}

			
			// Rebuilding the adapter redraws every row, so the new decision shows in that row's
			// icons.
			CarregaListViewClientes();
		
			return true;
		}
		
		#endregion
		
		/// <summary>
		/// Passes the approval-list colour type so the legend shows the same states Customize uses.
		/// </summary>
		void AbreLegendaCores()
		{
			Intent act_LegendaCores = new Intent(this, typeof(AC_LegendaCores));
			act_LegendaCores.PutExtra ("com.landix.flex.AC_LegendaCores.INTENT_E_IDF_LEGENDA",(int)EN_TipoAplicacaoCores.LISTA_PEDIDOS_APROVACAO);
			StartActivityForResult (act_LegendaCores,(int)EN_RequestCode.LEGENDA_CORES);  
		}
		
		enum EN_RequestCode
		{
			CONFIG_CONEXAO = 0,LEGENDA_CORES		
		}
		
		/// <summary>
		/// When given the connection-setup request code, it reruns the whole send-then-fetch flow;
		/// other codes are ignored.
		/// </summary>
		void ProcessaActivityResult(int requestCode,Result resultCode,Intent data)
		{
			if(requestCode == (int)EN_RequestCode.CONFIG_CONEXAO)
			{
				EnviarAprovacaoPedidos();
			}
		}
		
		#region Gera Resumo
		
		/// <summary>
		/// Runs GeraResumo in the background with the given task id; the callback opens the
		/// generated summary when that id is GERA_RESUMO.
		/// </summary>
		void AbreResumo(EN_IdAsyncTask tipo,string codigoPedido)
		{
			new AST_Generica()
			{
				ID = (int)tipo,
				OnPosPostExecute = this.OnPosPostExecuteAsyncTask,
				MetodoExecucao = new AST_Generica.DEN_MetodoExecucao (this.GeraResumo),
				Context = this, 
				ExibeProgressDialog = true
			}.Execute(codigoPedido);
		}
		
		/// <summary>
		/// Loads the order by code from TMVSCABAPRPED and returns its approval summary as HTML
		/// text, passing png_sem_imagem.png from the temp folder as an image path.
		/// </summary>
		object GeraResumo(object[] param)
		{
			MD_PedidoMD1 pedido = new MD_PedidoMD1(param[0].ToString(),"TMVSCABAPRPED");
			return pedido.GeraResumoHTMLPedidoAprovacao(MDN_Diretorios.DirTemp + "png_sem_imagem.png");
		}
		#endregion
		
		
		/// <summary>
		/// With no table loaded yet, there is nothing to filter and only the progress dialog is
		/// hidden. Backslashes are removed before the text reaches the background filter.
		/// </summary>
		void FiltraPedidos()
		{
			if(this._DTPED != null)
			{
				string filtro = edt_busca.Text.Replace("\\","");
			
				new AST_Generica(){Context = this, ExibeProgressDialog = true, MetodoExecucao = new AST_Generica.DEN_MetodoExecucao(FiltraPedidos), ID = (int)EN_IdAsyncTask.FILTRA_PEDIDO, OnPosPostExecute = this.OnPosPostExecuteAsyncTask}.Execute(this._DTPED,filtro);
			}
			else
				ProgressDialogHide();
		}
		
		/// <summary>
		/// Runs in the background on the table passed in, which is `_DTPED` itself, so the filter
		/// is set on the shared table in place.
		/// </summary>
		object FiltraPedidos(object[] param)
		{
			Ldx_DbDataTable dtPedido = (Ldx_DbDataTable)param[0]; 
			string strSql = "";
			
			// Blank or whitespace-only text leaves the filter empty. Otherwise quotes, percent
			// signs and parentheses are stripped, so the term cannot break out of the LIKE
			// pattern.
			if(param[1].ToString().Trim() != "")	
			{
				strSql = param[1].ToString().Trim();
				strSql = strSql.Replace("\"", "");
				strSql = strSql.Replace("'", "");
				strSql = strSql.Replace("%", "");
				strSql = strSql.Replace("(", "");
				strSql = strSql.Replace(")", "");
				
				 // Matches the term anywhere in the client name, team name, order code, client
				 // code or team code. Example: "45" becomes DSRAZ LIKE '%45%' OR DSNOME LIKE
				 // '%45%' and so on for the other three columns.
				 strSql = "DSRAZ LIKE '%" + strSql + "%'" +
				  " OR DSNOME LIKE '%" + strSql + "%'" +
				  " OR CDPED LIKE '%" + strSql + "%'" +
				  " OR CDCL LIKE '%" + strSql + "%'" +
				  " OR CDEQP LIKE '%" + strSql + "%'";
			}
			
			dtPedido.Filter (strSql);
			
			return new object[]{dtPedido};
		}
		
		/// <summary>
		/// Background sync with the LMMS server. ID 0 sends stored approval decisions; ID 1 only
		/// asks for orders to approve. Both build an export file from the local database and
		/// exchange it with the server. The method returns status and message for
		/// OnPosPostExecuteAsyncTask.
		/// </summary>
		private class AST_SincronizaPedidosAprovacao : Ldx_AsyncTask<Object,Object,object[]>
		{
			Context _context;
			DIN_GaugeTransmissao _gauge;
			/// <summary>
			/// Connection settings read for this run; used to check the setup, show the server and
			/// user in progress text, and given to the gauge that performs the transfer.
			/// </summary>
			MDN_Conexao _conexao = new MDN_Conexao();
			
			public AST_SincronizaPedidosAprovacao(Context context)
			{
				this._context = context;
			}
			
			/// <summary>
			/// The progress gauge text depends on the ID; the gauge is created here and dismissed
			/// at the end of RunInBackground.
			/// </summary>
			protected override void OnPreExecute ()
			{
				if(ID == 0)
				{
					_gauge = new DIN_GaugeTransmissao(this._context,_conexao,"Iniciando envio de pedidos aprovados/reprovados");
				}
				if(ID == 1)
				{
					_gauge = new DIN_GaugeTransmissao(this._context,_conexao,"Iniciando busca de pedidos para aprovação");
				}
				_gauge.Show();
			}
			
			protected override void OnProgressUpdate (object values)
			{		
				this._gauge.SetTextStatus(values.ToString());
			}
			
			/// <summary>
			/// Each step runs only if the previous one succeeded. Every failure sets ALERTA_FINISH,
			/// or ABRE_CONEXAO_ALERTA for connection setup, plus a message. The steps are nested so
			/// that at most one outcome is returned.
			/// </summary>
			protected override object[] RunInBackground(object[] param)
			{
				
			// A running GPS collection is asked to pause. The loop then polls once a second until
			// it reports paused, and its control is finalised before the sync goes on.
			if(MD_GlobalVars.coletaGPS != null)
				if(MD_GlobalVars.coletaGPS.EstaPausado() == false)
				{
					base.PublishProgress("Pausando a coleta GPS");
					MD_GlobalVars.coletaGPS.PausarControle();					
				
					while(MD_GlobalVars.coletaGPS.EstaPausado() == false)
					{
					   Thread.Sleep(1000);
					}	
					
					MD_GlobalVars.coletaGPS.FinalizaControleGPS();
					
					Thread.Sleep(2000);
				}			

				string strMensagem = "";
				EN_ResultAsyncTask retornoSinronizacao = EN_ResultAsyncTask.SUCESSO;

				// An export file left from an earlier run blocks the sync until that file has been
				// sent.
				base.PublishProgress("Validando se existe descarga pendente");
				if(Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx"))
				{
					retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
					strMensagem = "Somente será possível sincronizar pedidos para aprovação após o envio do arquivo de descarga pendente!";
				}
				else
				{
					base.PublishProgress("Validando os dados de conexão com o servidor LMMS");
					if (this._conexao.ConfiguradaSemRede() == false)
					{
					    strMensagem = "A configuração dos dados de conexão com o servidor LMMS não foi realizada!";
					    retornoSinronizacao = EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA;
					}
					else
					{
						base.PublishProgress("Gerando status da descarga");
						// Records a status row for this run before the export; ID 0 is written
						// with action "PA", any other ID with "BP".
						if(GeraGravaStatusDescarga(ID == 0 ? true : false) == false)					
						{
					   		retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
					   		strMensagem = "Não foi possível gerar os dados de status da descarga!";
						}
						else
						{
							Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
							
							base.PublishProgress("Fechando a conexão com a base de dados");
							// The database connection is closed before the export opens pckdb.db3,
							// and it is reopened on every failure path below so the app is not
							// left without a connection.
							if(Persistencia.Conexao.Connection.Close() == false)
							{
							   	retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
						   		strMensagem = "Não foi possível fechar a conexão com a base de dados!";
							}
							else
							{
								if(ID == 0)
								{
									base.PublishProgress("Criando/Montando o arquivo com o resultado de aprovação dos pedidos.");
								}
								else
								{
									base.PublishProgress("Criando/Montando o arquivo para busca de pedidos para aprovação.");
								}
																
								MDN_LdxZFX zfxEntidade = new MDN_LdxZFX();
								// From here on, a failure in any table export closes the export
								// file, deletes it, reopens the connection and returns that
								// table's error.
								if(zfxEntidade.Export_Open(MDN_Diretorios.DirExportacao + "87654321.zfx",MDN_Diretorios.DirDados + "pckdb.db3") == false)
								{
							    	retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
						   			strMensagem = "Não foi possível criar o arquivo com o resultado de aprovação dos pedidos!";
						   			
						   			Persistencia.Conexao.Connection.Open();
								}
								else
								{
							  		if(MDN_Descarga.Descarregar(ref zfxEntidade) == false)
							  		{
						   				zfxEntidade.Export_Close();
						   				Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
						   				
							    		retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
						   				strMensagem = "Não foi possível gerar a descarga da tabela de equipe [TMVSDESCARGA]";
						   				
						   				Persistencia.Conexao.Connection.Open();
							  		}						
							  		else if(MD_Equipe.Descarregar(ref zfxEntidade,MDN_GlobalVars.Usuario.Equipe.Codigo) == false)
							  		{
						   				zfxEntidade.Export_Close();
						   				Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
						   				
							    		retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
						   				strMensagem = "Não foi possível gerar a descarga da tabela de equipe [TMVSEQP]";
						   				
						   				Persistencia.Conexao.Connection.Open();
							  		}
							  		else
							  		{
							  			// Only the send run (ID 0) adds the approval order headers
							  			// and items; the fetch run sends just the status and team
							  			// tables.
							  			if(ID == 0)
							  			{
							  				if(MD_Equipe.DescarregarPedidosAprovacoes(ref zfxEntidade) == false)
							  				{
						   						zfxEntidade.Export_Close();
						   						Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
						   				
							    				retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
						   						strMensagem = "Não foi possível gerar a descarga da tabela de equipe [TMVSCABAPRPED]";
						   				
						   						Persistencia.Conexao.Connection.Open();							  				}
							  				else if(MD_Equipe.DescarregarItensPedidosAprovacoes(ref zfxEntidade) == false)
							  				{
						   						zfxEntidade.Export_Close();
						   						Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
						   				
							    				retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
						   						strMensagem = "Não foi possível gerar a descarga da tabela de equipe [TMVSITEAPRPED]";
						   				
						   						Persistencia.Conexao.Connection.Open();	
							  				}
							  			}
							  			
							  			if(retornoSinronizacao == EN_ResultAsyncTask.SUCESSO)
							  			{
							  			base.PublishProgress("Finalizando a geração do arquivo com as tabelas para sincronização");
							  			
							  			// The export is closed before reopening the connection. If
							  			// the reopen fails, the file is deleted and the run ends.
							  			zfxEntidade.Export_Close();
							  			if(Persistencia.Conexao.Connection.Open() == false)
										{
						   					Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
						   				
						   					retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
						   					strMensagem = "Não foi possível abrir a conexão com a base de dados após a geração do arquivo de descarga!";
										}
										else
										{
											base.PublishProgress("Validando arquivo de atualização vazio");
								
						    				if(Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx"))
						    				{		    						
						    						FileInfo arq = new FileInfo(MDN_Diretorios.DirExportacao + "87654321.zfx");
						    						// A file the ZFX check does not recognise, or one of
						    						// zero length, is deleted and reported as having no
						    						// data.
						    						if (lmmcwrp.LandixZFX.Identify(MDN_Diretorios.DirExportacao + "87654321.zfx")==false || arq.Length == 0)
						    						{	
						    							retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
							    						Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
							    						strMensagem = "Não existem informações no arquivo de descarga!\n\nO arquivo foi removido!";
							    					}
						    						else
						    						{
														base.PublishProgress("Conectando ao servidor: " + this._conexao.Servidor + " - Porta: " + this._conexao.Porta + "\nUsuário: " + this._conexao.UsuarioLMMC);
								
								    						if (this._gauge.ConectarLogarLMMS(ref strMensagem) == false)
								    						{
								    						    Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
								    						    retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
								    						}
								    						else
								    						{
								    							base.PublishProgress("Enviando o arquivo de atualização ao servidor LMMS");
															
																// The command id 5 and, when TMVSEQP has a DSVSSM
																// column, a command name from MDN_Versao are passed
																// to the server with the export and reply paths.
																var idThis = 5;
																var p_alterNomeComandoLdxProc = "";
									
																if (Persistencia.Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM"))
															            p_alterNomeComandoLdxProc = MDN_Versao.NomeComandoLdxProc();																																
																
									    						// On failure the session is closed and the export
									    						// deleted, and strMensagem is overwritten with a
									    						// generic message.
									    						if (this._gauge.ExecutaComandoLMMS(idThis, p_alterNomeComandoLdxProc, MDN_Diretorios.DirExportacao + "87654321.zfx", MDN_Diretorios.DirImportacao + "retorno.zfx",ref strMensagem) == false)
									    						{
									    						    this._gauge.DesconectarDeslogarLMMS();
									    						    Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
									    						    strMensagem = "Não foi possível atualizar os produtos!\n\nTente novamente mais tarde.";
									    						    retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
									    						}
									    						else
									    						{
									    							base.PublishProgress("Desconectando do servidor LMMS");
														
									    						    this._gauge.DesconectarDeslogarLMMS();
															
														            Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
									    						    // The reply file must exist after the command runs;
									    						    // without it the run reports that the decisions
									    						    // could not be transmitted.
									    						    if(Ldx_File.Existe(MDN_Diretorios.DirImportacao + "retorno.zfx"))
									    						    {
									    						    	MDN_GlobalVars.EscreveLogGeral("AC_AprovacaoPedidos Enviar Pedodos Aprovações. Existe arquivo de retorno",Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
									    						        base.PublishProgress("Aguarde...\n\nO sistema está processando o arquivo de atualização");
												
									    						        // The reply is imported into pckdb.db3, then
									    						        // MDN_Retorno is checked. Return code "3" is handled
									    						        // as a version mismatch and updates the version and
									    						        // return tables. Any other failure records the
									    						        // return status and adds the server message to
									    						        // strMensagem.
									    						        if (this._gauge.ImportaZFX(MDN_Diretorios.DirDados + "pckdb.db3",MDN_Diretorios.DirImportacao + "retorno.zfx","",ref strMensagem) == false)
									    						        {
														    	            retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
									    						        }
									    						        else if(MDN_Retorno.IsSucesso() == false)
														    	    	{
								    					    		    	MDN_GlobalVars.EscreveLogGeral("AC_AprovacaoPedidos Enviar Pedodos Aprovações. Retorno.",Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
														    	        	if(MDN_Retorno.IdentificaRetorno() == "3")
														    	        	{
														    	        	    strMensagem = "Não foi possível atualizar os produtos. Versão da equipe diferente da versão do LdxProc!";
														    	        	    MDN_Retorno.AtualizarTabelaVersoes();
														    	        	    MDN_Retorno.AtualizarTabelaRetornoAposRetornoErro3();
														    	        	    retornoSinronizacao = EN_ResultAsyncTask.ERRO_VERSAO_EQP_DIFERENTE_VERSAO_LDXPROC;
														    	        	}
														    	        	else
														    	        	{
														    	        		MDN_Retorno.AtualizarTabelaStatusRetorno();
														    	        		strMensagem = "Ocorreu erro ao enviar pedidos aprovados!\n\n" + MDN_Retorno.ObterMensagemRetorno();
														    	            	retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
														    	        	}
														    	        }
									    						        else
									    						        {
														                    base.PublishProgress("Deletando o arquivo de atualização");
								    						                MDN_GlobalVars.EscreveLogGeral("AC_AprovacaoPedidos Enviar Pedodos Aprovações. Deletando o arquivo de retorno após descarga.",Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
														                    Ldx_File.Deleta(MDN_Diretorios.DirImportacao + "retorno.zfx");
													
														    	            // On success, the reply file is deleted, the
														    	            // approval header and item tables are created again,
														    	            // and the export dictionary is rebuilt.
														    	            MD_Pedido.CriaTabela("TMVSCABAPRPED");
														    	            MD_PedidoItem.CriaTabela("TMVSITEAPRPED");
														    	            MD_Inicializacao.MontaDicionarioDescarga();
														    	            base.PublishProgress("Pedidos com aprovação/reprovação transmitidos com sucesso!");
														    	        }
							    							        }
														    	    else
							    						        	{
						    						                    retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
													        	        strMensagem = "Não foi possível transmitir os pedidos aprovados/reprovados!";
												    	        	}
									    						}
								    						}
								    				}
								    				}
								    				else
								    				{	
						    						     retornoSinronizacao = EN_ResultAsyncTask.ALERTA_FINISH;
													     strMensagem = "Não foi possível encontrar o arquivo de descarga!";
												    }
										}
							  			}
									}
								}
							}						
						}
					}	
				}
				
				// The gauge is dismissed on every path. The status and message are returned in the
				// order the callback reads them: index 0 then index 1.
				this._gauge.Dismiss();
				return new object[]{retornoSinronizacao,strMensagem};	
			}
			
			/// <summary>
			/// Returns false only when saving the status record fails. The record carries the
			/// user's team, the current time, zero orders and an empty session.
			/// </summary>
			private static Boolean GeraGravaStatusDescarga(Boolean ehEnvioAprovacao) 
			{
				MDN_Descarga descarga = new MDN_Descarga();
				
				descarga.Equipe = MDN_GlobalVars.Usuario.Equipe;
				descarga.DatProcessamento = DateTime.Now;
				descarga.QtdPedidos = 0;			
				descarga.SessaoLMMS = "";
				
				if(ehEnvioAprovacao)
				{
					descarga.Acao = "PA";
				}
				else
				{
					descarga.Acao = "BP";
				}
				
				if(descarga.Gravar() == false)
				{
					return false;	
				}

				return true;
			}						
		}
	}
}
