/*
 * Shows one customer's situation across up to six tabs: registration data, credit, open titles,
 * orders still to bill, billed invoices and returns. OnCreate inflates the layout, builds the
 * customer from the code passed in the intent, and then adds each tab with a flag taken from the
 * user's profile rights. A tab's content is loaded only the first time TabChanged selects it, and
 * a per-tab boolean stops it loading again. Each list binds an Ldx_DbDataTable to an
 * Ldx_ListAdapter whose Customize callback wires every drawn row, keeping the row position in the
 * view Tag for the click handlers. The three order tabs use a ViewFlipper to move between a header
 * list and the items of the picked entry, and one shared GestureDetector turns swipes on lists and
 * rows into tab changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Landix;
using Android.Graphics;
using Android.Database;
using Android.Database.Sqlite;
using Modelo;
using DORTATIX;

namespace Visao
{
	/// <summary>
	/// The screen is locked to portrait, and orientation and screen-size changes are declared as
	/// handled, so Android does not recreate the activity for them. The loaded tabs, the tables and
	/// the lazy-load flags therefore survive those changes. The soft keyboard starts hidden, and
	/// the window pans rather than resizes when a keyboard appears.
	/// </summary>
	[Android.App.Activity (Label = "Situação do Cliente", WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustPan, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]					
	public class AC_SituacaoCliente : ACN_Base
	{
		#region VARIAVEIS

		#region CONSTANTES

		/// <summary>
		/// Key of the intent extra that carries the customer code. IniciaActivity reads it with
		/// GetStringExtra and builds MD_Cliente from it, so every caller that starts this activity
		/// must put this extra first.
		/// </summary>
		public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_SituacaoCliente.INTENT_E_COD_CLIENTE";

		/// <summary>
		/// These titles are also the dispatch keys: TabChanged compares CurrentTabTag against these
		/// same constants. Each tab must therefore be registered with a tag equal to its string
		/// here, or selecting that tab loads nothing.
		/// </summary>
		public const string TITULO_TAB_CLIENTE 	= "Cliente";
		public const string TITULO_TAB_CREDITO 	= "Crédito";
		public const string TITULO_TAB_TITULOS 	= "Carteira de Títulos";
		public const string TITULO_TAB_FATURAR 	= "Pedidos a Faturar";
		public const string TITULO_TAB_FATURADO = "Pedidos Faturados";
		public const string TITULO_TAB_DEVOLUCOES 	= "Devoluções";

		#endregion 

		#region CONTROLES

		/// <summary>
		/// Root tab container, looked up by the framework id Android.Resource.Id.TabHost. Setup is
		/// called on it in CarregaComponentesVisuais before AdicionaAbas adds any tab.
		/// </summary>
		private TabHost 		tbh_principal;
		private ListView 		ltv_titulos;
		/// <summary>
		/// Holds the open orders list and the list of items of the order picked from it. The item
		/// adapter is replaced every time an order is opened, so its DataTable always belongs to
		/// the last order chosen.
		/// </summary>
		private ListView 		ltv_pedidosFaturar, ltv_pedidosItensFaturar;
		/// <summary>
		/// Holds the billed invoice list and the item list of the invoice picked. The item adapter
		/// is rebuilt on each pick, just as on the order-to-bill side.
		/// </summary>
		private ListView 		ltv_pedidosFaturados, ltv_pedidosItensFaturados;
		/// <summary>
		/// Holds the return list and the item list of the return picked. The item adapter is
		/// rebuilt on each pick.
		/// </summary>
		private ListView 		ltv_pedidosDevolucoes, ltv_pedidosItensDevolucoes;
		/// <summary>
		/// Each flipper toggles between its list page at child 0 and its item page. The matching
		/// AlteraExibicaoFlipper method decides the direction from DisplayedChild.
		/// </summary>
		private ViewFlipper 	vwf_faturar;
		private ViewFlipper 	vwf_faturados;
		private ViewFlipper 	vwf_devolucoes;
		#endregion

		#region MODELOS / CODIGO

		/// <summary>
		/// Set once in IniciaActivity from the intent code. OnResume, the message button and every
		/// tab loader read it, and each list query goes through it.
		/// </summary>
		private MD_Cliente 		_clienteControle;
		/// <summary>
		/// Temporary holder for the rights object of each tab while AdicionaAbas checks it. After
		/// startup it only keeps the rights of the returns module.
		/// </summary>
		private MDN_Direitos	_direitoTemp;

		/// <summary>
		/// Created on the first touch, when the TabHost and display size are at hand. It is then
		/// shared by every list, row and button that routes its touches through
		/// AC_SituacaoCliente_Touch.
		/// </summary>
		private GestureDetector _gestureDetector;
		
		#endregion

		#region DATATABLES

		/// <summary>
		/// Header tables of the list tabs. Each stays null until its tab is first opened. After
		/// that, Customize and the click handlers move its Position to the row they need before
		/// calling FieldByName.
		/// </summary>
		private Ldx_DbDataTable _DTTITULO;
		private Ldx_DbDataTable _DTFATURAR;
		private Ldx_DbDataTable _DTFATURADOS;
		private Ldx_DbDataTable _DTDEVOLUCOES;

		#endregion

		#region BOOLEANAS

		/// <summary>
		/// Lazy-load guards. Each CarregaAba method sets its own flag before filling its tab, so
		/// going back to a tab keeps what is already on screen and runs no new query.
		/// </summary>
		private bool _titulosCarregada 		= false;
		private bool _clienteCarregada 		= false;
		private bool _creditoCarregada 		= false;
		private bool _faturarCarregada 		= false;
		private bool _faturadosCarregada 	= false;
		private bool _devolucoesCarregada 	= false;

		#endregion

		#endregion	
	
		#region EVENTOS

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Builds the views, loads the customer and adds the tabs. If the customer comes back
			// empty, setup stops after the alert, so no tab, header text or log entry is produced.
			IniciaActivity();
			System.GC.Collect();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Releases the tables that were filled. Each one can still be null when its tab was
			// never opened, which is why every call is guarded.
			if (this._DTTITULO != null) this._DTTITULO.Dispose();
			if (this._DTFATURAR != null) this._DTFATURAR.Dispose();
			if (this._DTFATURADOS != null) this._DTFATURADOS.Dispose();

			System.GC.Collect();
		}

		/// <summary>
		/// Shared touch handler for lists, rows and row buttons. It first passes the event to the
		/// touched view's own OnTouchEvent, so clicks and scrolling keep working while a handler is
		/// subscribed. It then feeds the same event to the gesture detector, whose listener gets
		/// the TabHost, the screen size and the tab count, so a swipe can change tabs.
		/// </summary>
		private void AC_SituacaoCliente_Touch(object sender, View.TouchEventArgs args)
		{
			// The detector and its listener are built only once and handed to AddDisposable with
			// the other controls. The width and height used are those of the display at the time
			// of the first touch.
			if (this._gestureDetector == null)
			{
				ACN_Base.TabHostGestureListener listener = new ACN_Base.TabHostGestureListener(tbh_principal, this.WindowManager.DefaultDisplay.Width, this.WindowManager.DefaultDisplay.Height, QuantidadesAbas);
				_gestureDetector = new GestureDetector(this, listener);

				this.AddDisposable(listener);
				this.AddDisposable(_gestureDetector);
			}

			((View)sender).OnTouchEvent(args.Event);
			_gestureDetector.OnTouchEvent(args.Event);
		}

		/// <summary>
		/// Long-click handler of a title row. Customize stores the row position as a string in the
		/// view's Tag, and it is parsed back here to pick the record. The EventArgs parameter lets
		/// this method subscribe to LongClick, whose event args derive from EventArgs.
		/// </summary>
		private void ltv_titulos_Click(object sender, System.EventArgs e)
		{
			ExibeInfosTitulo(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Long-click on an order-to-bill row. The Tag gives the row whose details dialog is
		/// opened.
		/// </summary>
		private void ltv_faturar_Click(object sender, System.EventArgs e)
		{
			ExibeInfosFaturar(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Click on the view-items button of an order row. The button carries its own position Tag,
		/// which selects the order whose items are listed before the flipper moves to them.
		/// </summary>
		private void ltv_faturar_ItemClick(object sender, System.EventArgs e)
		{
			ExibeItensFaturar(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Long-click on an item of the open order. The position indexes the item adapter's table,
		/// not _DTFATURAR.
		/// </summary>
		private void ltv_itensFaturar_ItemClick(object sender, System.EventArgs e)
		{
			ExibeInfosItensFaturar(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Click on the view-items button of a return row. It opens that return's items.
		/// </summary>
		private void ltv_devolucoes_ItemClick(object sender, System.EventArgs e)
		{
			ExibeItensDevolucao(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Long-click on a billed invoice row. It opens the invoice details dialog.
		/// </summary>
		private void ltv_faturados_Click(object sender, System.EventArgs e)
		{
			ExibeInfosFaturados(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Click on the view-items button of an invoice row. It lists the invoice items and flips
		/// to them.
		/// </summary>
		private void ltv_faturados_ItemClick(object sender, System.EventArgs e)
		{
			ExibeItensFaturados(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Long-click on an invoice item. The position indexes the current item adapter's table.
		/// </summary>
		private void ltv_itensFaturados_ItemClick(object sender, System.EventArgs e)
		{
			ExibeInfosItensFaturados(int.Parse(((View)sender).Tag.ToString()));
		}

		/// <summary>
		/// Back buttons only toggle their flipper. Because the toggle is chosen from
		/// DisplayedChild, pressing back while the items are shown returns to the list.
		/// </summary>
		private void ibt_voltar_Faturados_click(object sender, System.EventArgs e)
		{
			AlteraExibicaoFlipperFaturados();
		}

		private void ibt_voltar_Faturar_click(object sender, System.EventArgs e)
		{
			AlteraExibicaoFlipperFaturar();
		}

		private void ibt_voltar_Devolucoes_click(object sender, System.EventArgs e)
		{
			AlteraExibicaoFlipperDevolucao();
		}

		/// <summary>
		/// Runs on every return to the foreground, not only at creation. It refreshes the
		/// unread-messages status for this module and customer code, using the customer object that
		/// IniciaActivity created during OnCreate.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();

			this.AtualizaStatusMensagensNaoLidas(EN_Modulos.SITUACAO_CLIENTE, this._clienteControle.Codigo);
		}

		#endregion

		#region METODOS

		#region PRIVADOS

		/// <summary>
		/// The layout is inflated first because the alert, the header labels and the button lookups
		/// all need it. The customer check then runs before the header, the log entry and the tabs,
		/// so a code that loads nothing stops the screen there.
		/// </summary>
		private void IniciaActivity()
		{
			CarregaComponentesVisuais();

			// The intent code is the screen's only input. IsEmpty on the resulting object decides
			// whether the rest of the setup runs.
			_clienteControle = new MD_Cliente(this.Intent.GetStringExtra(AC_SituacaoCliente.INTENT_E_COD_CLIENTE));

			if (_clienteControle.IsEmpty)
			{
				// The alert callback cancels the opening once the user dismisses it, and the
				// return keeps the rest of the method from reading the empty customer.
				Modelo.Ldx_AlertDialog.Alerta ("Não foi possível carregar os dados do cliente!", this, 
					delegate(object _, System.EventArgs __) { this.CancelaAbertura (); });
				return;
			}
				
			this.GetTextView(Resource.Id.lbl_CabecalhoTitulo).Text = "Situação do Cliente";
			this.GetTextView(Resource.Id.lbl_CabecalhoSubtitulo).Text = _clienteControle.RazaoSocial;

			// The message button opens the messages module scoped to this module and the customer
			// code.
			this.GetImageButton (Resource.Id.btn_Mensagem).Click += delegate(object _, System.EventArgs __) { this.AbreModuloMensagens (EN_Modulos.SITUACAO_CLIENTE, this._clienteControle.Codigo); };
			// Logs the view action for this module, with a text made of "CLIENTE: " and the
			// customer code.
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.SITUACAO_CLIENTE, ENN_AcaoDireito.VISUALIZAR, "CLIENTE: " + _clienteControle.Codigo);

			// Tabs are added last, after Setup has run on the TabHost and the customer is known.
			// Selecting a tab needs both to load its content.
			AdicionaAbas();
		}

		/// <summary>
		/// Inflates the layout and caches every control that the tabs and flippers use later.
		/// </summary>
		private void CarregaComponentesVisuais()
		{
			SetContentView(Resource.Layout.LayoutAcaoSituacaoCliente);

			GetFrameLayout(Resource.Id.frm_CabecalhoUsuarioConectado).Visibility = Android.Views.ViewStates.Visible;

			tbh_principal 			= this.FindViewById<TabHost>(Android.Resource.Id.TabHost);
			ltv_titulos				= this.FindViewById<ListView>(Resource.Id.ltv_titulos);
			ltv_pedidosFaturar 	 	= this.FindViewById<ListView>(Resource.Id.ltv_pedidosFaturar);
			ltv_pedidosItensFaturar	= this.FindViewById<ListView>(Resource.Id.ltv_pedidosItensFaturar);
			ltv_pedidosFaturados	= this.FindViewById<ListView>(Resource.Id.ltv_pedidosFaturados);
			ltv_pedidosItensFaturados = this.FindViewById<ListView>(Resource.Id.ltv_pedidosItensFaturados);
			ltv_pedidosDevolucoes	= this.FindViewById<ListView>(Resource.Id.ltv_pedidosDevolucoes);
			ltv_pedidosItensDevolucoes = this.FindViewById<ListView>(Resource.Id.ltv_pedidosItensDevolucoes);
			vwf_faturar				= this.FindViewById<ViewFlipper>(Resource.Id.vwf_faturar);
			vwf_faturados			= this.FindViewById<ViewFlipper>(Resource.Id.vwf_faturados);
			vwf_devolucoes 			= this.FindViewById<ViewFlipper>(Resource.Id.vwf_devolucoes);

			// The handler is attached before any tab exists. Android's TabHost makes the first tab
			// it receives current and raises TabChanged for it, so the first tab's content loads
			// through this handler as soon as AdicionaAbas adds it.
			tbh_principal.TabChanged += (object sender, TabHost.TabChangeEventArgs e) => { TabChanged(); };
			tbh_principal.Setup();
			
			// Each cached control is handed to AddDisposable, the same way the gesture objects
			// are.
			AddDisposable(tbh_principal			  );
			AddDisposable(ltv_titulos			  );
			AddDisposable(ltv_pedidosFaturar	  );
			AddDisposable(ltv_pedidosItensFaturar );
			AddDisposable(vwf_faturar			  );
			AddDisposable(ltv_pedidosFaturados	  );
			AddDisposable(ltv_pedidosItensFaturados );
			AddDisposable(vwf_faturados 		  );
			AddDisposable(ltv_pedidosDevolucoes   );
			AddDisposable(ltv_pedidosItensDevolucoes);
			AddDisposable(vwf_devolucoes		  );
		}

		/// <summary>
		/// Each tab is added with a flag built from the user profile's View right on that tab's own
		/// module. The three order tabs use their flippers as content, so the tab shows whichever
		/// flipper page is current.
		/// </summary>
		private void AdicionaAbas()
		{
			_direitoTemp = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_ABA_CADASTRO));
			AdicionaAba(TITULO_TAB_CLIENTE, Resource.Id.tab_cliente, _direitoTemp.View);
			
			_direitoTemp = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_ABA_CREDITO));
			// The credit flag requires both the View right and order module MODULO_1. For example,
			// a profile with the right but running MODULO_2 passes false here.
			AdicionaAba(TITULO_TAB_CREDITO, Resource.Id.tab_credito, _direitoTemp.View && MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1);

			_direitoTemp = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_ABA_TITULO));
			AdicionaAba(TITULO_TAB_TITULOS, Resource.Id.tab_titulos, _direitoTemp.View);

			_direitoTemp = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_ABA_PED_FAT));
			AdicionaAba(TITULO_TAB_FATURAR, Resource.Id.vwf_faturar, _direitoTemp.View);

			_direitoTemp = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_ABA_PED_FATURADOS));
			AdicionaAba(TITULO_TAB_FATURADO, Resource.Id.vwf_faturados, _direitoTemp.View);

			_direitoTemp = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_ABA_DEVOLUCOES));
			AdicionaAba(TITULO_TAB_DEVOLUCOES, Resource.Id.vwf_devolucoes, _direitoTemp.View);
		}


		/// <summary>
		/// Fills the registration tab once. Every field goes through SetTextTextView, so empty
		/// values show "-". Global parameters pick the source of each value: the separate address
		/// table or the customer's own fields, the city and neighbourhood tables or plain
		/// descriptions, and the block-reason table or a plain flag.
		/// </summary>
		private void CarregaAbaCliente()
		{
			if (_clienteCarregada) return;
			_clienteCarregada = true;

			// With leading zeros stripped, the code is parsed as an int and printed back, so
			// "000123" shows as "123". This expects a purely numeric code within int range.
			if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
				SetTextTextView(Resource.Id.tvw_Codigo 			, int.Parse(this._clienteControle.Codigo).ToString());
			else
				SetTextTextView(Resource.Id.tvw_Codigo 			, this._clienteControle.Codigo);	

			SetTextTextView(Resource.Id.tvw_RazaoSocial 		, this._clienteControle.RazaoSocial);
			SetTextTextView(Resource.Id.tvw_NomeFantasia 		, this._clienteControle.NomeFantasia);
			SetTextTextView(Resource.Id.tvw_CgcCpf 				, this._clienteControle.NumCGCCPF);
			SetTextTextView(Resource.Id.tvw_Ie 					, this._clienteControle.NumIE);
			SetTextTextView(Resource.Id.tvw_RgOrgExp 			, this._clienteControle.DesOrgaoExpedidorRG);
			SetTextTextView(Resource.Id.tvw_email 				, this._clienteControle.Email);
			// Only "J" shows Jurídica. Any other value, empty included, shows Física.
			SetTextTextView(Resource.Id.tvw_Tipopessoa 			, this._clienteControle.IdfTipoPessoa == "J" ? "Jurídica" : "Física");
			SetTextTextView(Resource.Id.tvw_RamoAtividade 		, this._clienteControle.RamoAtividade.Descricao);
			SetTextTextView(Resource.Id.tvw_Praca 				, this._clienteControle.Praca.Descricao);			
			SetTextTextView(Resource.Id.tvw_RespFinanceiro 		, this._clienteControle.RespFinanceiro);			
			SetTextTextView(Resource.Id.tvw_CgfCpfFinanceiro 	, this._clienteControle.NumCGCCPFRespFinanceiro);			

			// ENDEREÇO PRINCIPAL
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
			{
				// With the address table in use, the principal and billing addresses are each
				// loaded as an MD_ClienteEnderecos chosen by type, then fill the same labels that
				// the customer fields fill in the other branch.
				MD_ClienteEnderecos enderecoPrincipal = new MD_ClienteEnderecos(this._clienteControle, EN_TipoEndereco.PRINCIPAL);

				// With the city table, the city name and state come from the linked city record.
				// Otherwise they come from text fields on the address.
				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
				{
					SetTextTextView(Resource.Id.tvw_DesCidade, enderecoPrincipal.Cidade.Descricao);
					SetTextTextView(Resource.Id.tvw_UfEnderecoPrincipal, enderecoPrincipal.Cidade.UF);
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesCidade, enderecoPrincipal.DescricaoCidade);
					SetTextTextView(Resource.Id.tvw_UfEnderecoPrincipal, enderecoPrincipal.UF);
				}

				SetTextTextView(Resource.Id.tvw_DesEnderecoPrincipal, enderecoPrincipal.Descricao);

				// With the neighbourhood table, the name comes from the linked record. Otherwise
				// it comes from the address text field.
				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
				{
					SetTextTextView(Resource.Id.tvw_DesBairroPrincipal, enderecoPrincipal.Bairro.Descricao);	
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesBairroPrincipal, enderecoPrincipal.DescricaoBairro);					
				}

				SetTextTextView(Resource.Id.tvw_CepEnderecoPrincipal, enderecoPrincipal.CEP);	
				SetTextTextView(Resource.Id.tvw_FoneEnderecoPrincipal, enderecoPrincipal.Fone);					
				SetTextTextView(Resource.Id.tvw_FaxEnderecoPrincipal, enderecoPrincipal.Fax);


				// ENDEREÇO COBRANCA
				MD_ClienteEnderecos enderecoCobrança = new MD_ClienteEnderecos(this._clienteControle, EN_TipoEndereco.COBRANCA);

				// The billing address follows the same city, state and neighbourhood choices as
				// the principal address.
				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
				{
					SetTextTextView(Resource.Id.tvw_DesCidadeCobranca, enderecoCobrança.Cidade.Descricao);
					SetTextTextView(Resource.Id.tvw_UfEnderecoCobranca, enderecoCobrança.Cidade.UF);
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesCidadeCobranca, enderecoCobrança.DescricaoCidade);
					SetTextTextView(Resource.Id.tvw_UfEnderecoCobranca, enderecoCobrança.UF);
				}

				SetTextTextView(Resource.Id.tvw_DesEnderecoCobranca, enderecoCobrança.Descricao);

				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
				{
					SetTextTextView(Resource.Id.tvw_DesBairroCobranca, enderecoCobrança.Bairro.Descricao);	
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesBairroCobranca, enderecoCobrança.DescricaoBairro);					
				}

				SetTextTextView(Resource.Id.tvw_CepEnderecoCobranca, enderecoCobrança.CEP);	
				SetTextTextView(Resource.Id.tvw_FoneEnderecoCobranca, enderecoCobrança.Fone);					
				SetTextTextView(Resource.Id.tvw_FaxEnderecoCobranca, enderecoCobrança.Fax);
			}
			else
			{
				// Without the address table, the same city, state and neighbourhood choices are
				// applied to the principal and billing fields stored on the customer itself.
				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
				{
					SetTextTextView(Resource.Id.tvw_DesCidade, this._clienteControle.CidadePrincipal.Descricao);
					SetTextTextView(Resource.Id.tvw_UfEnderecoPrincipal, this._clienteControle.CidadePrincipal.UF);
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesCidade, this._clienteControle.DesCidadePrincipal);
					SetTextTextView(Resource.Id.tvw_UfEnderecoPrincipal, this._clienteControle.UfPrincipal);
				}

				SetTextTextView(Resource.Id.tvw_DesEnderecoPrincipal, this._clienteControle.DesEnderecoPrincipal);

				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
				{
					SetTextTextView(Resource.Id.tvw_DesBairroPrincipal, this._clienteControle.BairroPrincipal.Descricao);	
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesBairroPrincipal, this._clienteControle.DesBairroPrincipal);					
				}

				SetTextTextView(Resource.Id.tvw_CepEnderecoPrincipal, this._clienteControle.CepPrincipal);	
				SetTextTextView(Resource.Id.tvw_FoneEnderecoPrincipal, this._clienteControle.TelefonePrincipal);					
				SetTextTextView(Resource.Id.tvw_FaxEnderecoPrincipal, this._clienteControle.FaxPrincipal);	
				SetTextTextView(Resource.Id.tvw_CelEnderecoPrincipal, this._clienteControle.CelularPrincipal);	


				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
				{
					SetTextTextView(Resource.Id.tvw_DesCidadeCobranca, this._clienteControle.CidadeCobranca.Descricao);
					SetTextTextView(Resource.Id.tvw_UfEnderecoCobranca, this._clienteControle.CidadeCobranca.UF);
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesCidadeCobranca, this._clienteControle.DesCidadeCobranca);
					SetTextTextView(Resource.Id.tvw_UfEnderecoCobranca, this._clienteControle.UfCobranca);
				}

				SetTextTextView(Resource.Id.tvw_DesEnderecoCobranca, this._clienteControle.DesEnderecoCobranca);

				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
				{
					SetTextTextView(Resource.Id.tvw_DesBairroCobranca, this._clienteControle.BairroCobranca.Descricao);	
				}
				else
				{
					SetTextTextView(Resource.Id.tvw_DesBairroCobranca, this._clienteControle.DesBairroCobranca);					
				}

				SetTextTextView(Resource.Id.tvw_CepEnderecoCobranca, this._clienteControle.CepCobranca);	
				SetTextTextView(Resource.Id.tvw_FoneEnderecoCobranca, this._clienteControle.TelefoneCobranca);					
				SetTextTextView(Resource.Id.tvw_FaxEnderecoCobranca, this._clienteControle.FaxCobranca);	
			}
				// Contact fields are filled after both branches and always come from the customer.
				SetTextTextView(Resource.Id.tvw_NomeContatoP		, this._clienteControle.NomeContatoPrincipal);				
				SetTextTextView(Resource.Id.tvw_ApelidoContatoP		, this._clienteControle.ContatoApelido);				
				SetTextTextView(Resource.Id.tvw_CargoContatoP		, this._clienteControle.ContatoCargo);				
				SetTextTextView(Resource.Id.tvw_TelefoneContatoP	, this._clienteControle.ContatoTelefone);				
				SetTextTextView(Resource.Id.tvw_RamalContatoP		, this._clienteControle.ContatoRamal);

			// With the block table, a customer counts as blocked when its MotivoBloqueio record is
			// not empty, and that record's description is shown. Without the table, IdfBloqueado
			// decides and DesMotivoBloqueio supplies the text. A customer that is not blocked
			// shows "Não" and "-".
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
			{
				SetTextTextView(Resource.Id.tvw_Bloqueado, this._clienteControle.MotivoBloqueio.IsEmpty ? "Não" : "Sim");
				SetTextTextView(Resource.Id.tvw_MotivoBloqueio, this._clienteControle.MotivoBloqueio.IsEmpty ? "-" : this._clienteControle.MotivoBloqueio.Descricao);	
			}
			else
			{
				SetTextTextView(Resource.Id.tvw_Bloqueado, this._clienteControle.IdfBloqueado ? "Sim" : "Não");
				SetTextTextView(Resource.Id.tvw_MotivoBloqueio, this._clienteControle.IdfBloqueado ? this._clienteControle.DesMotivoBloqueio : "-");	
			}

			SetTextTextView(Resource.Id.tvw_CondicaoPagamento, this._clienteControle.CondicaoPagamento.Descricao);				
			SetTextTextView(Resource.Id.tvw_FormaPagamento, this._clienteControle.FormaPagamento.Descricao);				
			// "0" shows CIF. Any other value, empty included, shows FOB.
			SetTextTextView(Resource.Id.tvw_TipoFrete, this._clienteControle.IdfTipoFreteCli == "0" ? "CIF" : "FOB");				
			SetTextTextView(Resource.Id.tvw_Observacao, this._clienteControle.Observacao);

			// The text starts as "-", so the label keeps a dash if SelecionaGrupoProduto leaves
			// the ref argument unchanged.
			string descricaoFntp = "-";
			MD_GrupoProdutos.SelecionaGrupoProduto(_clienteControle.CodigoGrupoProduto, ref descricaoFntp);

			SetTextTextView(Resource.Id.tvw_FntpEditCliente, descricaoFntp);
		}

		/// <summary>
		/// Available balance = credit value - open titles - sales orders. For example, credit 1000,
		/// open titles 300 and orders 800 give -100, which is shown in dark red. Zero or more is
		/// shown in dark green.
		/// </summary>
		private void CarregaAbaCredito()
		{
			if (_creditoCarregada) return;
			_creditoCarregada = true;

			decimal saldoReal = this._clienteControle.VlrCredito;
			decimal vlrAAtender = this._clienteControle.ValorTitulosAbertos();
			decimal vlrPedVenda = this._clienteControle.ValorPedidosVenda();
			decimal vlrSaldoDisponivel = saldoReal - vlrAAtender - vlrPedVenda;

			// All four amounts use currency format with the global number of decimal places. The
			// first label reads VlrCredito again instead of saldoReal, but the value is the same.
			this.GetTextView(Resource.Id.lbl_creditoSaldo).Text 	 = new Ldx_Object(this._clienteControle.VlrCredito		).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			this.GetTextView(Resource.Id.lbl_creditoATender).Text 	 = new Ldx_Object(vlrAAtender							).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			this.GetTextView(Resource.Id.lbl_creditoPedidosVenda).Text = new Ldx_Object(vlrPedVenda							).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			
			TextView label = this.FindViewById<TextView>(Resource.Id.lbl_creditoSaldoDisponivel); 
			label.Text = new Ldx_Object(vlrSaldoDisponivel		).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

			if (vlrSaldoDisponivel >= 0)
			{
				label.SetTextColor (Color.DarkGreen);
			}
			else
			{
				label.SetTextColor (Color.DarkRed);
			}
		}

		/// <summary>
		/// Loads the customer's titles once and binds them with Customize as the row callback.
		/// Column bindings are added only when rows exist. With no rows, the list is hidden and the
		/// no-records label is shown, and the totals below still run and come out as zero.
		/// </summary>
		private void CarregaAbaTitulos()
		{
			if (_titulosCarregada) return;
			_titulosCarregada = true;
		
			_DTTITULO = _clienteControle.SelecionaTitulos();		
			ltv_titulos.Adapter = new Ldx_ListAdapter (this, Resource.Layout.LayoutBodyCelulaSituacaoClienteTitulo, _DTTITULO);
			// Sends swipes on the list to the shared touch handler, so they can change tabs.
			ltv_titulos.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			((Ldx_ListAdapter)ltv_titulos.Adapter).Customize = Customize;
			
			// A RecordCount of 0 or less hides the list and shows the no-records label.
			if( ((Ldx_ListAdapter)ltv_titulos.Adapter).DataTable.RecordCount <= 0 )
			{
				FindViewById<TextView>(Resource.Id.lbl_SemRegistrosTitulos).Visibility = ViewStates.Visible;
				ltv_titulos.Visibility = ViewStates.Gone;
			}
			else
			{
				((Ldx_ListAdapter)ltv_titulos.Adapter).AddCampoLista("NUTIT",  	Resource.Id.lbl_VencNf,		false);
				((Ldx_ListAdapter)ltv_titulos.Adapter).AddCampoLista("DSCOMP",	Resource.Id.lbl_Parcela,	false);
				((Ldx_ListAdapter)ltv_titulos.Adapter).AddCampoLista("DTVENC",  Resource.Id.lbl_DtVenc,		"0", Ldx_ListAdapterField.ENB_Format.DATE);						
				((Ldx_ListAdapter)ltv_titulos.Adapter).AddCampoLista("VLTIT",	Resource.Id.lbl_ValorFatura,"R$0,00", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);						
			}		

			// Totals are split on the VENCTO column: 1 counts as overdue and 0 as not yet due.
			// When no row matches, the result's text is empty, and the next lines replace it with
			// 0 before Convert.ToDecimal.
			object resultSomaValorVencidos = _DTTITULO.Compute("SUM(VALOR)", "VENCTO = 1");
			object resultSomaValorAVencer  = _DTTITULO.Compute("SUM(VALOR)", "VENCTO = 0");

			resultSomaValorAVencer = (resultSomaValorAVencer.ToString() == "") ? (object)0 : resultSomaValorAVencer;
			resultSomaValorVencidos = (resultSomaValorVencidos.ToString() == "") ? (object)0 : resultSomaValorVencidos;
			// The total is the sum of both parts. For example, overdue 150.00 and not yet due
			// 350.00 give 500.00.
			decimal resultSomaValorTotal = Convert.ToDecimal(resultSomaValorVencidos) + Convert.ToDecimal(resultSomaValorAVencer);
			
			GetTextView(Resource.Id.lbl_SomaValoresAVencer).Text = new Ldx_Object(Convert.ToDecimal(resultSomaValorAVencer)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;; 			
			GetTextView(Resource.Id.lbl_SomaValoresVencidos).Text =new Ldx_Object(Convert.ToDecimal(resultSomaValorVencidos)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;;
			GetTextView(Resource.Id.lbl_SomaValoresTotal).Text = new Ldx_Object(Convert.ToDecimal(resultSomaValorTotal)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;;		
		}


		/// <summary>
		/// Moves the cursor to the chosen row first, because FieldByName reads the current Position
		/// and Customize also moves it while rows are drawn.
		/// </summary>
		private void ExibeInfosTitulo(int position)
		{
			_DTTITULO.Position = position;

			TimeSpan dias = DateTime.Now - _DTTITULO.FieldByName("DTVENC").AsDateTime;

			Ldx_AlertDialog alertPropriedadeValor = new Ldx_AlertDialog(this);
			alertPropriedadeValor.PreparaLayoutPropriedadeValor("Título: " + _DTTITULO.FieldByName("NUTIT").AsString + "   ", 0, null);
			alertPropriedadeValor.AddPropriedadeValor("Complemento", 	this._DTTITULO.FieldByName("DSCOMP").AsString);
			alertPropriedadeValor.AddPropriedadeValor("Número de Dias Vencido", dias.Days < 0 ? "0" : dias.Days.ToString());
			alertPropriedadeValor.AddPropriedadeValor("Data de Emissão", 	this._DTTITULO.FieldByName("DTEMIS").AsDateTime.ToString("dd/MM/yyyy"));
			alertPropriedadeValor.AddPropriedadeValor("Data de Vencimento", this._DTTITULO.FieldByName("DTVENC").AsDateTime.ToString("dd/MM/yyyy"));
			// The value is formatted with DecimalFormatCurrency's default, not with the global
			// decimal count used in the list.
			alertPropriedadeValor.AddPropriedadeValor("Valor", 				new Ldx_Object(this._DTTITULO.FieldByName("VLTIT").AsString).DecimalFormatCurrency().AsString);
			alertPropriedadeValor.AddPropriedadeValor("Tipo de Documento", 	this._DTTITULO.FieldByName("DSTPDC").AsString);
			// An empty observation is shown as "-".
			alertPropriedadeValor.AddPropriedadeValor("Observação", 		MDN_GlobalVars.SubstituiVazio(this._DTTITULO.FieldByName("DSOBS").AsString,"-"));
			
			alertPropriedadeValor.Show();
		}

		/// <summary>
		/// Loads the open orders once. The back button handler is removed before it is added, so
		/// the button carries exactly one subscription.
		/// </summary>
		private void CarregaAbaFaturar()
		{
			if (_faturarCarregada) return;
			_faturarCarregada = true;

			FindViewById<ImageButton>(Resource.Id.ibt_Voltar_Faturar).Click -= new EventHandler(ibt_voltar_Faturar_click);
			FindViewById<ImageButton>(Resource.Id.ibt_Voltar_Faturar).Click += new EventHandler(ibt_voltar_Faturar_click);

			// Queries the customer's orders still to be billed. Rows show number, issue date and
			// value.
			_DTFATURAR 						= _clienteControle.SelecionaPedidosFaturar();
			ltv_pedidosFaturar.Adapter 		= new Ldx_ListAdapter (this, Resource.Layout.LayoutBodyCelulaSituacaoClienteFaturar, _DTFATURAR);
			ltv_pedidosFaturar.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			((Ldx_ListAdapter)ltv_pedidosFaturar.Adapter).Customize = Customize;

			if( ((Ldx_ListAdapter)ltv_pedidosFaturar.Adapter).DataTable.RecordCount <= 0 )
			{
				FindViewById<TextView>(Resource.Id.lbl_SemRegistrosFaturar).Visibility = ViewStates.Visible;
				ltv_pedidosFaturar.Visibility = ViewStates.Gone;
			}
			else
			{
				((Ldx_ListAdapter)ltv_pedidosFaturar.Adapter).AddCampoLista("NUPED",  Resource.Id.lbl_NrPedido, false);
				((Ldx_ListAdapter)ltv_pedidosFaturar.Adapter).AddCampoLista("DTEMIS", Resource.Id.lbl_DtWPedido, "0", Ldx_ListAdapterField.ENB_Format.DATE);						
				((Ldx_ListAdapter)ltv_pedidosFaturar.Adapter).AddCampoLista("VLPED",  Resource.Id.lbl_VlrW, "0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);						
			}		

			// An empty filter sums every row. If there are no orders, the empty result becomes 0,
			// so the tab shows a zero value and a count of 0.
			object resultSomaValorPedidos  = _DTFATURAR.Compute("SUM(VLPED)", "");
			resultSomaValorPedidos = (resultSomaValorPedidos.ToString().Trim() == "") ? (object)0 : resultSomaValorPedidos;
			
			GetTextView(Resource.Id.lbl_SomaValorFaturarPeds).Text = new Ldx_Object(Convert.ToDecimal(resultSomaValorPedidos)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;;		
			GetTextView(Resource.Id.lbl_QtdPedsFaturar).Text	= _DTFATURAR.RecordCount.ToString();	
		}

		/// <summary>
		/// The details depend on the order module. MODULO_2 adds order type, desired date,
		/// receiving customer and status. MODULO_1 adds payment form, type, situation and sale
		/// type, each showing "-" when empty. The situation and average price rows appear only when
		/// DSSITU is not blank and the trimmed VLPRMD text is not "0".
		/// </summary>
		private void ExibeInfosFaturar(int position)
		{
			_DTFATURAR.Position = position;

			Ldx_AlertDialog alertPropriedadeValor = new Ldx_AlertDialog(this);
			alertPropriedadeValor.PreparaLayoutPropriedadeValor("Pedido: " + _DTFATURAR.FieldByName("NUPED").AsString + "   ", 0, null);
			alertPropriedadeValor.AddPropriedadeValor("Data de Emissão", 			this._DTFATURAR.FieldByName("DTEMIS").AsDateTime.ToString("dd/MM/yyyy"));
			alertPropriedadeValor.AddPropriedadeValor("Valor do Pedido", 			this._DTFATURAR.FieldByName("VLPED").DecimalFormatCurrency().AsString);
			alertPropriedadeValor.AddPropriedadeValor("Condição de Pagamento", 		this._DTFATURAR.FieldByName("DSCNPG").AsString);
			
			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_2)
			{
				alertPropriedadeValor.AddPropriedadeValor("Tipo de Ordem", 			this._DTFATURAR.FieldByName("DSAPDO").AsString);
				alertPropriedadeValor.AddPropriedadeValor("Data Desejada", 			this._DTFATURAR.FieldByName("DTREME").AsDateTime.ToString("dd/MM/yyyy"));
				alertPropriedadeValor.AddPropriedadeValor("Cliente Recebedor", 		this._DTFATURAR.FieldByName("DSRAZ").AsString);
				alertPropriedadeValor.AddPropriedadeValor("Status", 				this._DTFATURAR.FieldByName("IDSTS").AsString);
			}
			else if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
			{
				alertPropriedadeValor.AddPropriedadeValor("Forma de Pagamento", MDN_GlobalVars.SubstituiVazio(this._DTFATURAR.FieldByName("DSFRM").AsString, "-"));
				alertPropriedadeValor.AddPropriedadeValor("Tipo", MDN_GlobalVars.SubstituiVazio(this._DTFATURAR.FieldByName("DSTPPD").AsString, "-"));
				alertPropriedadeValor.AddPropriedadeValor("Situação", MDN_GlobalVars.SubstituiVazio(this._DTFATURAR.FieldByName("DSSTPD").AsString, "-"));
				alertPropriedadeValor.AddPropriedadeValor("Tipo de Venda", MDN_GlobalVars.SubstituiVazio(this._DTFATURAR.FieldByName("DSTPVN").AsString, "-"));
			}

			if (this._DTFATURAR.FieldByName("DSSITU").AsString.Trim() != string.Empty)
			{
				alertPropriedadeValor.AddPropriedadeValor("Situação Pedido",	MDN_GlobalVars.SubstituiVazio(this._DTFATURAR.FieldByName("DSSITU").AsString, "-"));
			}

			// The average price row is hidden only when the trimmed text is exactly "0".
			if (this._DTFATURAR.FieldByName("VLPRMD").AsString.Trim() != "0" )
			{
				alertPropriedadeValor.AddPropriedadeValor("Preço Médio", this._DTFATURAR.FieldByName("VLPRMD").DecimalFormatCurrency().AsString);
			}	

			alertPropriedadeValor.Show();	
		}

		private void ExibeInfosItensFaturar(int position)
		{
			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.Position = position;

			// Fields are read from the item adapter's own table, which ExibeItensFaturar replaced
			// for the chosen order. The position comes from the item row's Tag.
			Ldx_AlertDialog alertPropriedadeValor = new Ldx_AlertDialog(this);
			alertPropriedadeValor.PreparaLayoutPropriedadeValor("Produto: " + ((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("CDPRODINT").AsString + "   ", 0, null);
			alertPropriedadeValor.AddPropriedadeValor("Descrição", 			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("DSITEM").AsString);

			// The derivation code and description appear only when derivations are enabled
			// globally.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
			{
				alertPropriedadeValor.AddPropriedadeValor("Código da Derivação", 			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("CDDRV").AsString);
				alertPropriedadeValor.AddPropriedadeValor("Descrição da Derivação", 			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("DSDRV").AsString);
			}
			
			alertPropriedadeValor.AddPropriedadeValor("Código do Fabricante",			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("DSEEMB").AsString);
			alertPropriedadeValor.AddPropriedadeValor("Número de Sequência",            ((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("NUSEQ").AsString);

			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_2)
				alertPropriedadeValor.AddPropriedadeValor("Status", 			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("IDSTS").AsString);
			
			alertPropriedadeValor.AddPropriedadeValor("Quantidade", 			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("QTPED").AsString);
			alertPropriedadeValor.AddPropriedadeValor("Valor Unitário", 		((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("VLUNIT").DecimalFormatCurrency().AsString);
			alertPropriedadeValor.AddPropriedadeValor("Valor Total", 			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("VLTOT").DecimalFormatCurrency().AsString);
			// The discount percent uses the global decimal count, with "%" appended to the
			// formatted number.
			alertPropriedadeValor.AddPropriedadeValor("Percentual de Desconto",	((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("PCDSAC").DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%");
			
			// The observation row is added only when DSOBIT is not blank after trimming.
			if (((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("DSOBIT").AsString.Trim() != string.Empty)
			{
				alertPropriedadeValor.AddPropriedadeValor("Observação",	((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.FieldByName("DSOBIT").AsString);
			}
			
			alertPropriedadeValor.Show();	
		}

		/// <summary>
		/// Selects the chosen order, queries its items by NUPED, rebuilds the item adapter and then
		/// flips to the item page. The footer shows the item count and the order's own VLPED, not a
		/// sum of the item totals.
		/// </summary>
		private void ExibeItensFaturar(int position)
		{
			_DTFATURAR.Position = position;

			// LISTO OS ITENS DO PEDIDO
			ltv_pedidosItensFaturar.Adapter 		= new Ldx_ListAdapter (this, Resource.Layout.LayoutBodyCelulaSituacaoClienteItensFaturar, _clienteControle.SelecionaItensPedidoFaturar(_DTFATURAR.FieldByName("NUPED").AsString));
			// Removing and then adding keeps one Touch subscription on the item list, even though
			// this method runs every time an order is opened.
			ltv_pedidosItensFaturar.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			ltv_pedidosItensFaturar.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).Customize = Customize;

			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).AddCampoLista("DSPRDR",  Resource.Id.lbl_desProdItensWF ,	false);
			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).AddCampoLista("QTPED",  Resource.Id.lbl_qtdProdItensWF ,		false);
			((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).AddCampoLista("VLTOT",  Resource.Id.lbl_totalProdItensWF,	"0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);

			// The item count is the RecordCount of the adapter's new table.
			GetTextView(Resource.Id.lbl_QtdProdItensWF).Text	= ((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.RecordCount.ToString();
			GetTextView(Resource.Id.lbl_ValorItensWF).Text		= _DTFATURAR.FieldByName("VLPED").DecimalFormatCurrency().AsString;

			// Called while the list page is showing, so the toggle moves forward to the items.
			AlteraExibicaoFlipperFaturar();
		}

		/// <summary>
		/// Toggles between the two pages based on the one on screen. From child 0 it moves forward
		/// with ShowNext, and from any other child it moves back with ShowPrevious. The animations
		/// are set again before every move because the two directions use opposite pairs.
		/// </summary>
		private void AlteraExibicaoFlipperFaturar()
		{
			if( vwf_faturar.DisplayedChild == 0 )
			{
				vwf_faturar.SetOutAnimation( this, Resource.Animation.anim_vwf_out_right_to_left );
				vwf_faturar.SetInAnimation( this, Resource.Animation.anim_vwf_in_left_to_right );
				vwf_faturar.ShowNext();
			}
			else
			{
				vwf_faturar.SetOutAnimation( this, Resource.Animation.anim_vwf_out_left_to_right );
				vwf_faturar.SetInAnimation( this, Resource.Animation.anim_vwf_in_right_to_left );
				vwf_faturar.ShowPrevious();
			}
		}

		/// <summary>
		/// Loads the billed invoices once, following the same pattern as the order-to-bill tab and
		/// reusing that row layout. CDNF fills the number label and VLNF the value label. Under
		/// MODULO_1 it also binds DSMOTO and DSTLMT to lbl_Motorista and lbl_Tleme, which Customize
		/// then makes visible.
		/// </summary>
		private void CarregaAbaFaturados()
		{
			if (_faturadosCarregada) return;
			_faturadosCarregada = true;

			// The back button is detached before it is attached, so it has a single Click
			// subscription.
			FindViewById<ImageButton>(Resource.Id.ibt_Voltar_Faturados).Click -= new EventHandler(ibt_voltar_Faturados_click);
			FindViewById<ImageButton>(Resource.Id.ibt_Voltar_Faturados).Click += new EventHandler(ibt_voltar_Faturados_click);

			_DTFATURADOS 					= _clienteControle.SelecionaPedidosFaturados();
			ltv_pedidosFaturados.Adapter 	= new Ldx_ListAdapter (this, Resource.Layout.LayoutBodyCelulaSituacaoClienteFaturar, _DTFATURADOS);
			ltv_pedidosFaturados.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).Customize = Customize;
			
			// With no invoices, the list is hidden and its empty label is shown. The totals still
			// show zero.
			if( ((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).DataTable.RecordCount <= 0 )
			{
				FindViewById<TextView>(Resource.Id.lbl_SemRegistrosFaturados).Visibility = ViewStates.Visible;
				ltv_pedidosFaturados.Visibility = ViewStates.Gone;
			}
			else
			{
				((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("CDNF",  Resource.Id.lbl_NrPedido ,		false);
				((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("DTEMIS", Resource.Id.lbl_DtWPedido, 		"0", Ldx_ListAdapterField.ENB_Format.DATE);						
				((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("VLNF",  Resource.Id.lbl_VlrW,		"0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);		

				// The extra columns are bound only for MODULO_1, matching the labels that
				// Customize reveals for that module.
				if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
				{
					((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("DSMOTO",  Resource.Id.lbl_Motorista, false);
					((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("DSTLMT",  Resource.Id.lbl_Tleme,		false);		
				}				
			}	
		
			// Sums VLNF over all invoices. An empty result is replaced by 0 before formatting.
			object resultSomaValorNotas  = _DTFATURADOS.Compute("SUM(VLNF)", "");
			resultSomaValorNotas = (resultSomaValorNotas.ToString().Trim() == "") ? (object)0 : resultSomaValorNotas;
			
			GetTextView(Resource.Id.lbl_ValorFaturadosPeds).Text = new Ldx_Object(Convert.ToDecimal(resultSomaValorNotas)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;;		
			GetTextView(Resource.Id.lbl_QtdPedsFaturado).Text	= _DTFATURADOS.RecordCount.ToString();			
		}

		/// <summary>
		/// Shows one invoice's details. MODULO_1 adds the negotiation date, the discount value, the
		/// payment form and the observation. MODULO_2 adds the receiving customer. Situation and
		/// average price appear under the same conditions as for open orders.
		/// </summary>
		private void ExibeInfosFaturados(int position)
		{
			_DTFATURADOS.Position = position;

			Ldx_AlertDialog alertPropriedadeValor = new Ldx_AlertDialog(this);
			alertPropriedadeValor.PreparaLayoutPropriedadeValor("Nota: " + _DTFATURADOS.FieldByName("CDNF").AsString + "   ", 0, null);
			alertPropriedadeValor.AddPropriedadeValor("Número", 			this._DTFATURADOS.FieldByName("NRNF").AsString);
			// An empty series and an empty order code both show "-".
			alertPropriedadeValor.AddPropriedadeValor("Série", 			MDN_GlobalVars.SubstituiVazio(this._DTFATURADOS.FieldByName("NRSRIE").AsString,"-"));
			alertPropriedadeValor.AddPropriedadeValor("Data de Emissão",  this._DTFATURADOS.FieldByName("DTEMIS").AsDateTime.ToString("dd/MM/yyyy"));
			
			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
			{
				alertPropriedadeValor.AddPropriedadeValor("Data de Negociação", this._DTFATURADOS.FieldByName("DTNEG").AsDateTime.ToString("dd/MM/yyyy"));
			}
			
			alertPropriedadeValor.AddPropriedadeValor("Valor da Nota", 	this._DTFATURADOS.FieldByName("VLNF").DecimalFormatCurrency().AsString);
			
			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
			{
				alertPropriedadeValor.AddPropriedadeValor("Valor de Desconto", this._DTFATURADOS.FieldByName("VLDSAC").DecimalFormatCurrency().AsString);
			}

			alertPropriedadeValor.AddPropriedadeValor("Código do Pedido", 	MDN_GlobalVars.SubstituiVazio(this._DTFATURADOS.FieldByName("CDPED").AsString,"-"));
			alertPropriedadeValor.AddPropriedadeValor("Condição de Pagamento", this._DTFATURADOS.FieldByName("DSCNPG").AsString);

			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_2)
			{
				alertPropriedadeValor.AddPropriedadeValor("Cliente Recebedor", this._DTFATURADOS.FieldByName("DSRAZ").AsString);
			}
			else if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
			{
				alertPropriedadeValor.AddPropriedadeValor("Forma de Pagamento", MDN_GlobalVars.SubstituiVazio(this._DTFATURADOS.FieldByName("DSFRM").AsString, "-"));
				alertPropriedadeValor.AddPropriedadeValor("Observação", MDN_GlobalVars.SubstituiVazio(this._DTFATURADOS.FieldByName("DSOBS").AsString, "-"));
			}

			if (this._DTFATURADOS.FieldByName("DSSITU").AsString.Trim() != string.Empty)
			{
				alertPropriedadeValor.AddPropriedadeValor("Situação Pedido",	this._DTFATURADOS.FieldByName("DSSITU").AsString);
			}

			if (this._DTFATURADOS.FieldByName("VLPRMD").AsString.Trim() != "0" )
			{
				alertPropriedadeValor.AddPropriedadeValor("Preço Médio", this._DTFATURADOS.FieldByName("VLPRMD").DecimalFormatCurrency().AsString);
			}

			alertPropriedadeValor.Show();	
		}

		private void ExibeInfosItensFaturados(int position)
		{
			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.Position = position;

			// Reads the item from the current item adapter's table at the tapped position.
			// MODULO_1 adds the sequence number, and derivation fields appear only when
			// derivations are enabled.
			Ldx_AlertDialog alertPropriedadeValor = new Ldx_AlertDialog(this);
			alertPropriedadeValor.PreparaLayoutPropriedadeValor("Produto: " + ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("CDPRODINT").AsString + "   ", 0, null);
			alertPropriedadeValor.AddPropriedadeValor("Descrição", 			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSITEM").AsString);

			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
			{
				alertPropriedadeValor.AddPropriedadeValor("Código da Derivação", 			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("CDDRV").AsString);
				alertPropriedadeValor.AddPropriedadeValor("Descrição da Derivação", 			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSDRV").AsString);
			}					

			alertPropriedadeValor.AddPropriedadeValor("Código do Fabricante",		((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSEEMB").AsString);
			
			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
			{
				alertPropriedadeValor.AddPropriedadeValor("Número de Sequência", 			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("NRSQIT").AsString);
			}
			
			// Shows both the ordered and the delivered quantity of the item, followed by the unit
			// value, total value, discount percent and discount value.
			alertPropriedadeValor.AddPropriedadeValor("Quantidade Pedida", 			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("QTPED").AsString);
			alertPropriedadeValor.AddPropriedadeValor("Quantidade Entregue", 		((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("QTENTR").AsString);
			alertPropriedadeValor.AddPropriedadeValor("Valor Unitário", 		((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("VLUNIT").DecimalFormatCurrency().AsString);
			alertPropriedadeValor.AddPropriedadeValor("Valor Total", 			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("VLTOT").DecimalFormatCurrency().AsString);
			alertPropriedadeValor.AddPropriedadeValor("Desconto", 				((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("PCDSAC").DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%");
			alertPropriedadeValor.AddPropriedadeValor("Valor do Desconto",		((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("VLDSAC").DecimalFormatCurrency().AsString);
			
			// The observation row is added only when DSOBIT is not an empty string.
			if (((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSOBIT").AsString != string.Empty)
			{
				alertPropriedadeValor.AddPropriedadeValor("Observação",	((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSOBIT").AsString);
			}

			alertPropriedadeValor.Show();	
		}

		/// <summary>
		/// Uses the chosen invoice's CDNF to query its items, rebuilds the item adapter with the
		/// same item layout the orders use, then flips to the item page.
		/// </summary>
		private void ExibeItensFaturados(int position)
		{
			_DTFATURADOS.Position = position;
			
			// LISTO OS ITENS DO PEDIDO
			ltv_pedidosItensFaturados.Adapter 		= new Ldx_ListAdapter (this, Resource.Layout.LayoutBodyCelulaSituacaoClienteItensFaturar, _clienteControle.SelecionaItensPedidoFaturado(_DTFATURADOS.FieldByName("CDNF").AsString));
			ltv_pedidosItensFaturados.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			ltv_pedidosItensFaturados.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).Customize = Customize;

			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).AddCampoLista("DSPRDR",  	Resource.Id.lbl_desProdItensWF ,		false);
			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).AddCampoLista("QTPED",  	Resource.Id.lbl_qtdProdItensWF ,		false);
			((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).AddCampoLista("VLTOT",  	Resource.Id.lbl_totalProdItensWF,		"0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);

			// The footer shows the item count and the invoice's own VLNF.
			GetTextView(Resource.Id.lbl_QtdProdItensFaturados).Text		= ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.RecordCount.ToString();
			GetTextView(Resource.Id.lbl_ValorProdItensFaturados).Text	= _DTFATURADOS.FieldByName("VLNF").DecimalFormatCurrency().AsString;

			TableRow row = this.FindViewById<TableRow>(Resource.Id.tbr_rodapeFaturados);

			// A negative invoice value turns the footer red. For example, VLNF -50 gives red,
			// while 0 or more gives the default footer drawable.
			if(_DTFATURADOS.FieldByName("VLNF").AsDecimal < 0)
			{
				row.SetBackgroundColor(Android.Graphics.Color.Red);
			}
			else
			{
				// The footer row is the same for every invoice opened, so the default background
				// has to be put back. Otherwise the red from a negative invoice would stay on the
				// next one.
				row.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.color_rodapepadrao));
			}
			
			AlteraExibicaoFlipperFaturados();
		}

		/// <summary>
		/// Same two-page toggle as the orders flipper, applied to the invoices flipper.
		/// </summary>
		private void AlteraExibicaoFlipperFaturados()
		{
			if( vwf_faturados.DisplayedChild == 0 )
			{
				vwf_faturados.SetOutAnimation( this, Resource.Animation.anim_vwf_out_right_to_left );
				vwf_faturados.SetInAnimation( this, Resource.Animation.anim_vwf_in_left_to_right );
				vwf_faturados.ShowNext();
			}
			else
			{
				vwf_faturados.SetOutAnimation( this, Resource.Animation.anim_vwf_out_left_to_right );
				vwf_faturados.SetInAnimation( this, Resource.Animation.anim_vwf_in_right_to_left );
				vwf_faturados.ShowPrevious();
			}
		}

		/// <summary>
		/// Loads the returns once. The back button is detached and attached again, the returns
		/// table is bound, and the no-records label replaces the list when it is empty.
		/// </summary>
		private void CarregaAbaDevolucoes()
		{
			if (_devolucoesCarregada) return;
			_devolucoesCarregada = true;

			FindViewById<ImageButton>(Resource.Id.ibt_Voltar_Devolucoes).Click -= new EventHandler(ibt_voltar_Devolucoes_click);
			FindViewById<ImageButton>(Resource.Id.ibt_Voltar_Devolucoes).Click += new EventHandler(ibt_voltar_Devolucoes_click);

			// Queries the customer's returns. Rows show the note code, the return reason, the date
			// and the value.
			_DTDEVOLUCOES 					= _clienteControle.SelecionaPedidosDevolucao();
			ltv_pedidosDevolucoes.Adapter 	= new Ldx_ListAdapter (this, Resource.Layout.LayoutBodyCelulaSituacaoClienteDevolucoes, _DTDEVOLUCOES);
			ltv_pedidosDevolucoes.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			((Ldx_ListAdapter)ltv_pedidosDevolucoes.Adapter).Customize = Customize;
			
			if( ((Ldx_ListAdapter)ltv_pedidosDevolucoes.Adapter).DataTable.RecordCount <= 0 )
			{
				FindViewById<TextView>(Resource.Id.lbl_SemRegistrosDevolucoes).Visibility = ViewStates.Visible;
				ltv_pedidosDevolucoes.Visibility = ViewStates.Gone;
			}
			else
			{
				((Ldx_ListAdapter)ltv_pedidosDevolucoes.Adapter).AddCampoLista("CDNF",  Resource.Id.lbl_NrPedDev ,		false);
				((Ldx_ListAdapter)ltv_pedidosDevolucoes.Adapter).AddCampoLista("DSMTDV",  Resource.Id.lbl_MotivoDev, false);
				((Ldx_ListAdapter)ltv_pedidosDevolucoes.Adapter).AddCampoLista("DTDEV", Resource.Id.lbl_DtPedDev, 		"0", Ldx_ListAdapterField.ENB_Format.DATE);						
				((Ldx_ListAdapter)ltv_pedidosDevolucoes.Adapter).AddCampoLista("VLDEV", Resource.Id.lbl_ValorDev,		"0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);						
			}		
		
			// Sums VLDEV over all returns. An empty result becomes 0, so the count and the value
			// both show zero when there are no returns.
			object resultSomaValorNotas  = _DTDEVOLUCOES.Compute("SUM(VLDEV)", "");
			resultSomaValorNotas = (resultSomaValorNotas.ToString().Trim() == "") ? (object)0 : resultSomaValorNotas;
			
			GetTextView(Resource.Id.lbl_QtdPedsDevolucoes).Text	= _DTDEVOLUCOES.RecordCount.ToString();			
			GetTextView(Resource.Id.lbl_ValorDevolucoes).Text	= new Ldx_Object(Convert.ToDecimal(resultSomaValorNotas)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;;		
		}
		
		/// <summary>
		/// Uses the chosen return's CDNF to query its items, rebuilds the item adapter, fills the
		/// footer with the item count and the return's VLDEV, then flips to the items.
		/// </summary>
		private void ExibeItensDevolucao(int position)
		{
			_DTDEVOLUCOES.Position = position;

			// LISTO OS ITENS DO PEDIDO
			ltv_pedidosItensDevolucoes.Adapter		= new Ldx_ListAdapter (this, Resource.Layout.LayoutBodyCelulaSituacaoClienteItensDevolucoes, _clienteControle.SelecionaItensPedidoDevolucao(_DTDEVOLUCOES.FieldByName("CDNF").AsString));
			// Remove-then-add keeps a single Touch subscription on the returns item list.
			ltv_pedidosItensDevolucoes.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			ltv_pedidosItensDevolucoes.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).Customize = Customize;

			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).AddCampoLista("DSPRDR",  	 Resource.Id.lbl_ProdItensDev 		,		false);
			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).AddCampoLista("QTUN",   	 Resource.Id.lbl_QtdItensDev ,			false);
			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).AddCampoLista("DSEMBFORMAT",Resource.Id.lbl_EmbItensDev ,			false);
			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).AddCampoLista("VLUNIT", 	 Resource.Id.lbl_ValorDevItensDev,		"0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);

			GetTextView(Resource.Id.lbl_QtdProdItensDev).Text		= ((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.RecordCount.ToString();
			GetTextView(Resource.Id.lbl_TotalValorItensDev).Text	= _DTDEVOLUCOES.FieldByName("VLDEV").DecimalFormatCurrency().AsString;
			
			AlteraExibicaoFlipperDevolucao();
		}

		/// <summary>
		/// Same two-page toggle, applied to the returns flipper.
		/// </summary>
		private void AlteraExibicaoFlipperDevolucao()
		{
			if( vwf_devolucoes.DisplayedChild == 0 )
			{
				vwf_devolucoes.SetOutAnimation( this, Resource.Animation.anim_vwf_out_right_to_left );
				vwf_devolucoes.SetInAnimation( this, Resource.Animation.anim_vwf_in_left_to_right );
				vwf_devolucoes.ShowNext();
			}
			else
			{
				vwf_devolucoes.SetOutAnimation( this, Resource.Animation.anim_vwf_out_left_to_right );
				vwf_devolucoes.SetInAnimation( this, Resource.Animation.anim_vwf_in_right_to_left );
				vwf_devolucoes.ShowPrevious();
			}
		}

		/// <summary>
		/// Moves the returns table to the given row and shows its date and value in a
		/// property/value dialog titled with its CDNF.
		/// </summary>
		private void ExibeInfosDevolucoes(int position)
		{
			_DTDEVOLUCOES.Position = position;

			Ldx_AlertDialog alertPropriedadeValor = new Ldx_AlertDialog(this);
			alertPropriedadeValor.PreparaLayoutPropriedadeValor("Devolução: " + _DTDEVOLUCOES.FieldByName("CDNF").AsString + "   ", 0, null);
			alertPropriedadeValor.AddPropriedadeValor("Data de Devolução", 			this._DTDEVOLUCOES.FieldByName("DTDEV").AsDateTime.ToString("dd/MM/yyyy"));
			alertPropriedadeValor.AddPropriedadeValor("Valor da Devolução", 			this._DTDEVOLUCOES.FieldByName("VLDEV").DecimalFormatCurrency().AsString);

			alertPropriedadeValor.Show();	
		}

		private void ExibeInfosItensDevolucao(int position)
		{
			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.Position = position;

			// Reads the return item at the given position from the current item adapter's table.
			// It shows the description, the derivation fields when enabled, and the QTDEV
			// quantity.
			Ldx_AlertDialog alertPropriedadeValor = new Ldx_AlertDialog(this);
			alertPropriedadeValor.PreparaLayoutPropriedadeValor("Produto: " + ((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.FieldByName("CDPRODINT").AsString + "   ", 0, null);
			alertPropriedadeValor.AddPropriedadeValor("Descrição", 			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.FieldByName("DSITEM").AsString);
			
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
			{
				alertPropriedadeValor.AddPropriedadeValor("Código da Derivação", 			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.FieldByName("CDDRV").AsString);
				alertPropriedadeValor.AddPropriedadeValor("Descrição da Derivação", 			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.FieldByName("DSDRV").AsString);
			}
						
			alertPropriedadeValor.AddPropriedadeValor("Quantidade", 			((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.FieldByName("QTDEV").AsString);
			
			alertPropriedadeValor.Show();	
		}
		
		/// <summary>
		/// The customer tab fills every label through this method, so an empty value shows as "-"
		/// instead of a blank.
		/// </summary>
		private void SetTextTextView(int ID, string texto)
		{
			this.GetTextView(ID).Text = MD_GlobalVars.SubstituiVazio(texto, "-");
		}
		
		/// <summary>
		/// Dispatches on the tag of the selected tab. Each loader has its own guard flag, so only
		/// the first selection of a tab runs its queries. A tag that matches no constant does
		/// nothing.
		/// </summary>
		private void TabChanged()
		{
			switch (tbh_principal.CurrentTabTag.ToString())
			{
				case TITULO_TAB_CLIENTE : 
					CarregaAbaCliente();
				break;
				
				case TITULO_TAB_CREDITO : 
					CarregaAbaCredito();
				break;
				
				case TITULO_TAB_TITULOS : 
					CarregaAbaTitulos();
				break;
	
				case TITULO_TAB_FATURAR :
					CarregaAbaFaturar();
				break;
	
				case TITULO_TAB_FATURADO :
					CarregaAbaFaturados();
				break;
	
				case TITULO_TAB_DEVOLUCOES :
					CarregaAbaDevolucoes();
				break;
			}
		}
		
		#endregion

		#region PUBLICOS

		/// <summary>
		/// Row callback set on every adapter of this screen. It tells tables apart by TableName
		/// and, for each drawn row, moves that table's Position to the row, stores the position in
		/// the Tag of the view and its button, and attaches handlers by removing them first. That
		/// way a view that is drawn again never collects duplicate subscriptions. The new modifier
		/// hides a base member of the same name.
		/// </summary>
		public new void Customize(View view, Ldx_DbDataTable dataTable, int position)
		{
			// A null table leaves the view as it is.
			if (dataTable != null)
			{
				if (dataTable.TableName == "TMVOTIT")
				{
					// Position is moved here so that FieldByName below reads this row's VENCTO. A
					// click handler moves it again later, so code should not rely on Position
					// staying put after drawing.
					this._DTTITULO.Position = position;

					view.Clickable = true;
					view.Tag = position.ToString();

					view.LongClick -= new System.EventHandler<View.LongClickEventArgs>(ltv_titulos_Click);
					view.LongClick += new System.EventHandler<View.LongClickEventArgs>(ltv_titulos_Click);

					view.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					view.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);

					// VENCTO 1 uses the overdue color on all five labels, and any other value uses
					// white. Both cases set a color, so a view reused from an overdue row does not
					// keep its color.
					Color color = this.Resources.GetColor(Resource.Color.branco);
					if (this._DTTITULO.FieldByName("VENCTO").AsInteger == 1)
						color = this.Resources.GetColor(Resource.Color.vencidos);

					view.FindViewById<TextView>(Resource.Id.lbl_VencNf).SetTextColor(color);	
					view.FindViewById<TextView>(Resource.Id.lbl_Nf).SetTextColor(color);
					view.FindViewById<TextView>(Resource.Id.lbl_Parcela).SetTextColor(color);
					view.FindViewById<TextView>(Resource.Id.lbl_DtVenc).SetTextColor(color);
					view.FindViewById<TextView>(Resource.Id.lbl_ValorFatura).SetTextColor(color);
				}
				else if (dataTable.TableName == "TMVOCBHISTPED")
				{
					this._DTFATURAR.Position = position;
	
					view.Clickable = true;
					view.Tag = position.ToString();

					view.LongClick -= new System.EventHandler<View.LongClickEventArgs>(ltv_faturar_Click);
					view.LongClick += new System.EventHandler<View.LongClickEventArgs>(ltv_faturar_Click);

					view.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					view.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					
					// The button gets its own position Tag because ltv_faturar_ItemClick reads the
					// Tag of its sender, and the sender is the button, not the row.
					Button bt_visualizarItens = (Button)view.FindViewById(Resource.Id.bt_Visualizar);				
					bt_visualizarItens.Tag = position.ToString();

					bt_visualizarItens.Click -= new System.EventHandler(ltv_faturar_ItemClick);
					bt_visualizarItens.Click += new System.EventHandler(ltv_faturar_ItemClick);

					bt_visualizarItens.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					bt_visualizarItens.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
				}
				else if (dataTable.TableName == "TMVOITHISTPED")
				{
					((Ldx_ListAdapter)ltv_pedidosItensFaturar.Adapter).DataTable.Position = position;
					
					// For items of an open order, the Position moved is that of the item adapter's
					// table, since these rows do not belong to _DTFATURAR.
					view.Clickable = true;
					view.Tag = position.ToString();
	
					view.LongClick -= new System.EventHandler<View.LongClickEventArgs>(ltv_itensFaturar_ItemClick);
					view.LongClick += new System.EventHandler<View.LongClickEventArgs>(ltv_itensFaturar_ItemClick);

					view.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					view.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);

					// The product code, derivation, description and SKU of this row are read here
					// for the image masks.
					ImageView imgProduto = view.FindViewById<ImageView>(Resource.Id.ImageViewRW);
					String cdProd = dataTable.FieldByName("CDPROD").AsString;
					String cdDerivacao = dataTable.FieldByName("CDDRV").AsString;
					String desProduto = dataTable.FieldByName("DSITEM").AsString;
					String cdsku = dataTable.FieldByName("CDSKU").AsString;

					// Images are shown only when the profile parameter allows them, and the
					// ImageView is hidden otherwise. With derivations enabled, the derivation code
					// is part of both the list mask and the image-panel mask.
					if (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensPedidosFaturar)
					{
						if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
						{
							ControlaExibicaoImagemProduto(imgProduto, 	
							                              MD_GlobalVars.ObtemMascaraImagem(cdProd, cdDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdsku), 
							                              MD_GlobalVars.ObtemMascaraImagem(cdProd, cdDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdsku), 
								                          desProduto, 
								                          true);
						}
						else
						{
							ControlaExibicaoImagemProduto(imgProduto, 
							                              MD_GlobalVars.ObtemMascaraImagem(cdProd, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdsku), 
			                                       		  MD_GlobalVars.ObtemMascaraImagem(cdProd, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdsku), 
								                          desProduto, 
								                          true);
						}
					}
					else
					{
						imgProduto.Visibility = ViewStates.Gone;
					}
				}				
				else if (dataTable.TableName == "TMVOCNFS")
				{
					this._DTFATURADOS.Position = position;
		
					// Invoice rows are wired like order rows: long-click opens the details, and
					// the view-items button carries its own position Tag.
					view.Clickable = true;
					view.Tag = position.ToString();

					view.LongClick -= new System.EventHandler<View.LongClickEventArgs>(ltv_faturados_Click);
					view.LongClick += new System.EventHandler<View.LongClickEventArgs>(ltv_faturados_Click);

					view.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					view.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);

					Button bt_visualizarItensFaturados = (Button)view.FindViewById(Resource.Id.bt_Visualizar);				
					bt_visualizarItensFaturados.Tag = position.ToString();					
					
					bt_visualizarItensFaturados.Click -= new System.EventHandler(ltv_faturados_ItemClick);
					bt_visualizarItensFaturados.Click += new System.EventHandler(ltv_faturados_ItemClick);
					
					bt_visualizarItensFaturados.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					bt_visualizarItensFaturados.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);

					// Driver and lbl_Tleme labels are made visible only under MODULO_1, the same
					// condition under which CarregaAbaFaturados binds those columns.
					if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
					{
						view.FindViewById<TextView>(Resource.Id.lbl_Motorista).Visibility = ViewStates.Visible;
						view.FindViewById<TextView>(Resource.Id.lbl_Tleme).Visibility = ViewStates.Visible;
					}											
				}
				else if (dataTable.TableName == "TMVOITNFS")
				{
					((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.Position = position;

					// Invoice item rows get the same long-click, swipe and image handling as the
					// order items.
					view.Clickable = true;
					view.Tag = position.ToString();

					view.LongClick -= new System.EventHandler<View.LongClickEventArgs>(ltv_itensFaturados_ItemClick);
					view.LongClick += new System.EventHandler<View.LongClickEventArgs>(ltv_itensFaturados_ItemClick);

					view.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					view.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);

					ImageView imgProduto = view.FindViewById<ImageView>(Resource.Id.ImageViewRW);
					String cdProd = dataTable.FieldByName("CDPROD").AsString;
					String cdDerivacao = dataTable.FieldByName("CDDRV").AsString;
					String desProduto = dataTable.FieldByName("DSITEM").AsString;
					String cdsku = dataTable.FieldByName("CDSKU").AsString;

					// Uses the same image parameter as the order items to decide whether invoice
					// item images show.
					if (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensPedidosFaturar)
					{
						if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
						{
							ControlaExibicaoImagemProduto(imgProduto, 										
							                              MD_GlobalVars.ObtemMascaraImagem(cdProd, cdDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.LISTA,cdsku), 
							                              MD_GlobalVars.ObtemMascaraImagem(cdProd, cdDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdsku), 
								                          desProduto, 
								                          true);
						}
						else
						{
							 ControlaExibicaoImagemProduto(imgProduto, 
							                              MD_GlobalVars.ObtemMascaraImagem(cdProd, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdsku), 							                              
			                                          	  MD_GlobalVars.ObtemMascaraImagem(cdProd, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdsku), 
								                          desProduto, 
								                          true);
						}
					}
					else
					{
						imgProduto.Visibility = ViewStates.Gone;
					}
				}
				else if (dataTable.TableName == "TMVODEV")
				{
					_DTDEVOLUCOES.Position = position;

					// Return rows get no long-click details. Only the swipe handler and the
					// view-items button are wired.
					view.Clickable = true;
					view.Tag = position.ToString();

					view.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					view.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					
					Button bt_vsualizarItensDev = (Button)view.FindViewById(Resource.Id.bt_VisualizarDev);				
					// The button keeps its own position Tag, which ltv_devolucoes_ItemClick parses
					// to pick the return.
					bt_vsualizarItensDev.Tag = position.ToString();

					bt_vsualizarItensDev.Click -= new System.EventHandler(ltv_devolucoes_ItemClick);
					bt_vsualizarItensDev.Click += new System.EventHandler(ltv_devolucoes_ItemClick);
	
					bt_vsualizarItensDev.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					bt_vsualizarItensDev.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
				}
				else if (dataTable.TableName == "TMVOITDEV")
				{
					((Ldx_ListAdapter)ltv_pedidosItensDevolucoes.Adapter).DataTable.Position = position;
					
					// Return item rows get only their Position, Tag and swipe handler. No detail
					// handler is attached to them.
					view.Clickable = true;
					view.Tag = position.ToString();

					view.Touch -= new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
					view.Touch += new System.EventHandler<View.TouchEventArgs>(AC_SituacaoCliente_Touch);
				}
			}
		}

		#endregion

		#endregion	
	}
}
