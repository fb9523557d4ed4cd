/*
 * Runs the Android screen where the items of one order are listed, searched and opened for
 * negotiation. OnCreate hands off to IniciaActivity, which builds and wires the views, loads the
 * order whose code arrives in the intent and, when it loads, reopens a minimized order and runs
 * CarregaInformacoesPedido. That method fills the header, sets which totals and buttons are shown
 * from global and profile parameters, and then either restores or starts the product search state
 * before starting the asynchronous product selection. The options menu and the actions popup share
 * one path: items are removed by parameter, retitled by the kind of order, and every click goes to
 * MenuCliqueItem. The loaded order and the search state are shared by every handler, and the
 * search state is saved to the bundle and read back when the activity is recreated.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Content.PM;
using Android.Content.Res;
using System.Data;
using Android.Graphics;
using Modelo;
using Android.Net;
using System.Data.Common;
using Android.Text;
using System.Landix;
using System.Text;
using Android.Text.Method;
using Android.Graphics.Drawables;
using DORTATIX;

namespace Visao
{
	[Activity (Label = "Pedido", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public partial class AC_PedidoMD1 : ACN_Base
	{
		/// <summary>
		/// Intent extra holding the order code; IniciaActivity reads it and passes it to
		/// CriaInstanciaPedido.
		/// </summary>
		public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_PedidoMD1" + ".INTENT_E_COD_PEDIDO";
		/// <summary>
		/// Bundle keys written by OnSaveInstanceState and read back in CarregaInformacoesPedido;
		/// both sides must use the same key and type (string, int or boolean).
		/// </summary>
		private const string BUNDLE_COD_GRUPO = "com.landix.flex.AC_PedidoMD1" + ".BUNDLE_COD_GRUPO";
		private const string BUNDLE_TIPO_SELECAO = "com.landix.flex.AC_PedidoMD1" + ".BUNDLE_TIPO_SELECAO";
		private const string BUNDLE_FILTRO = "com.landix.flex.AC_PedidoMD1" + ".BUNDLE_FILTRO";
		private const string BUNDLE_FILTRO_BUSCA = "com.landix.flex.AC_PedidoMD1" + ".BUNDLE_FILTRO_BUSCA";
		private const string BUNDLE_IDF_LISTA_CREATE = "com.landix.flex.AC_PedidoMD1" + ".BUNDLE_IDF_LISTA_CREATE";
		
		private ListView ltv_itens;
		private TableRow tbr_maxBonificacao;
		private TextView txv_maxBonificação;
		private TableRow tbr_debCredPrevisto;
		private TextView txv_debCredPrevisto;
		private TableRow tbr_debCredOficial;
		private TextView txv_debCredOficial;
		private TextView txv_vlrPrecoMedio;
		private TextView txv_vlrFinal;
		private TextView txv_vlrMedioDesconto;
		private TextView txv_qtdeItens;
		private LinearLayout lnl_infosPedido;
		private LinearLayout lnl_vlrFinalVenda;
		private ImageButton ibt_showInfos;
		private ImageButton ibt_filtros;
		private ImageButton ibt_voz;
		private EditText edt_busca;
		private TextView txv_listaVazia;
		private COB_Spinner spn_pedidosMinimizados;
		/// <summary>
		/// Order being edited, created in CriaInstanciaPedido; menus, click handlers and OnResume
		/// read it, so it must exist before any of them runs.
		/// </summary>
		private MD_PedidoMD1 _pedidoControle;
		private Ldx_DbDataTable _DTITENS;
		/// <summary>
		/// Search state (group, selection type, filter texts) that decides which products the list
		/// shows; it is saved and restored across recreation.
		/// </summary>
		private ST_BuscaProdutos _buscaProdutos;
		private bool _lockFiltro = false;
		/// <summary>
		/// Set in CarregaInformacoesPedido. Example: rule "3" gives true; rule "2" with payment
		/// type "N" on an order that is not a budget gives false.
		/// </summary>
		private bool _idfNaoPintaPO = false;
		/// <summary>
		/// True when the gift right is missing, when the combo rule is "1", or when the payment
		/// condition type is "T" or "B".
		/// </summary>
		private bool _idfNaoPintaBrinde = false;
		/// <summary>
		/// Set to true only when the price table type is "3" and the team price table is in use.
		/// </summary>
		private bool _idfRecarregarGridItens = false;
		/// <summary>
		/// Payment condition code the order had when it was loaded.
		/// </summary>
		private string _condPgtoItemAnterior = "";
		/// <summary>
		/// Reentrancy guard for the minimized-orders spinner. Selection events raised while a
		/// minimized order is being loaded return at once.
		/// </summary>
		private bool _lockChange = false;
		
		protected override void OnCreate (Bundle bundle)
		{
			GC.Collect();
			base.OnCreate(bundle);
			
			IniciaActivity(bundle);
		}
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			//Forcando a limpeza da memória
			System.GC.Collect(System.GC.GetGeneration(this), GCCollectionMode.Forced);
			System.GC.WaitForPendingFinalizers();
		}
		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			
			// Reads _buscaProdutos, so the search object must already exist when the state is
			// saved.
			outState.PutString (BUNDLE_COD_GRUPO, _buscaProdutos.CodGrupo);
			outState.PutInt (BUNDLE_TIPO_SELECAO, (int)_buscaProdutos.TipoSelecao);
			// On restore, the product list is reloaded only if this flag was true.
			outState.PutBoolean (BUNDLE_IDF_LISTA_CREATE, _idfListaOnCreate);
			
			outState.PutString (BUNDLE_FILTRO, _buscaProdutos.Filtro);
			outState.PutString (BUNDLE_FILTRO_BUSCA, _buscaProdutos.FiltroBusca);
		}
		public override bool OnSearchRequested()
		{
			// The search key opens the product search screen. Returning true marks the request as
			// handled.
			AbreBuscaProdutos();
			return true;
		}
		public override void OnBackPressed()
		{
			// Back does not close the screen. It opens panel 0, the options menu, so the user
			// leaves through a menu action.
			Window.OpenPanel(0, null);
		}
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Results go to ProcessaActivityResult, and the base implementation is not called.
			ProcessaActivityResult (requestCode, resultCode, data);
		}
		
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// The popup path inflates MENU_ITENS itself before calling this method. The check
			// keeps the items from being added a second time.
			if (!menu.HasVisibleItems)
			{
				new MenuInflater(this).Inflate(Resource.Menu.MENU_ITENS, menu);
			}
			// Each removal drops a feature that is switched off. The combo rule keeps one
			// promotion entry: "1" keeps forced promotion, "2" keeps intelligent promotion, and
			// "3" keeps both progression items.
			if (!MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado) {
				menu.RemoveItem (Resource.Id.Menu_PedidoMinimizar);
			}
			if (!MDN_GlobalVars.ParametrosPerfil.IdfImprimePedido || !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaModuloImpressao) {
				menu.RemoveItem (Resource.Id.Menu_Imprimir);
			}
			if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "1") {
				menu.RemoveItem (Resource.Id.Menu_PedidoForcarPromocao);
			}
			if (!MDN_GlobalVars.ParametrosPerfil.IdfUtilizaIncentivoDC) {
				menu.RemoveItem (Resource.Id.Menu_PedidoIncentivoDC);
			}
			if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2") {
				menu.RemoveItem (Resource.Id.Menu_PedidoPromocaoInteligente);
			}
			if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "3") {
				menu.RemoveItem (Resource.Id.Menu_Progressão_Fidelidade);
				menu.RemoveItem (Resource.Id.Menu_Progressão);
			}
			
			// The company information item stays only if the user's profile has the view right on
			// that module.
			MDN_Direitos direitoInformacaoEmpresa = new MDN_Direitos (MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo (EN_Modulos.INFORMACAO_EMPRESA));
			if (!direitoInformacaoEmpresa.View) {
				menu.RemoveItem (Resource.Id.Menu_InformacaoEmpresa);
			}
			
			if (!MDN_GlobalVars.ParametrosPerfil.IdfPermiteAplicarDescontoGlobalItensPedido) {
				menu.RemoveItem (Resource.Id.Menu_DescGlobalItens);
			}
			
			return base.OnCreateOptionsMenu(menu);
		}
		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// FindItem gives null for items removed in OnCreateOptionsMenu, which is why these
			// references are checked before use.
			IMenuItem menuPromocaoCombo = menu.FindItem(Resource.Id.Menu_PedidoPromocaoInteligente);
			IMenuItem menuPromocaoPO = menu.FindItem(Resource.Id.Menu_Progressão);
			IMenuItem menuPromocaoFidelidade = menu.FindItem(Resource.Id.Menu_Progressão_Fidelidade);
			
			// The fidelity item starts hidden, and only the discount campaign branch shows it
			// again.
			if (menuPromocaoFidelidade != null) {
				menuPromocaoFidelidade.SetVisible (false);
			}
			
			IMenuItem menuInfoCred = menu.FindItem(Resource.Id.Menu_PedidoInformacoesCredito);
			// Three kinds of order are handled: commercial policy, discount campaign and regular
			// order. The titles of the close and delete items follow the kind.
			if (_pedidoControle.IsPoliticaComercial) {
				menu.FindItem(Resource.Id.Menu_PedidoFechar).SetTitle("Fechar Política");
				menu.FindItem(Resource.Id.Menu_PedidoExcluir).SetTitle("Excluir Política");
				if (menuPromocaoCombo != null) {
					menuPromocaoCombo.SetVisible (false);
				}
			}else if(_pedidoControle.IsCampanhaDesconto) {
				menu.FindItem(Resource.Id.Menu_PedidoFechar).SetTitle("Fechar Campanha");
				menu.FindItem(Resource.Id.Menu_PedidoExcluir).SetTitle("Excluir Campanha");
				if (menuPromocaoPO != null) {
					menuPromocaoPO.SetVisible (false);
				}
				if (menuInfoCred != null) {
					menuInfoCred.SetVisible (false);
				}
				
				if (menuPromocaoFidelidade != null) {
					menuPromocaoFidelidade.SetVisible(true);
				}
			}else{
				menu.FindItem(Resource.Id.Menu_PedidoFechar).SetTitle("Fechar Pedido");
				menu.FindItem(Resource.Id.Menu_PedidoExcluir).SetTitle("Excluir Pedido");
				menuInfoCred.SetVisible(true);
				
				// This is the same test that sets _idfNaoPintaPO. The item is visible only with
				// payment type "N" on an order that is not a budget.
				if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
				{
					if ((_pedidoControle.CondicaoPagamento.IdfTipo != "N") || (_pedidoControle.CondicaoPagamento.IdfTipo == "N" && _pedidoControle.IdfOrcamento))
					{
						// Se a cond de pagamento for diferente de
						// - "N" (Normal)
						//--
						// SE a cond de pagamento for "N" e o pedido for um orçamento
						//---
						// Entao nao exibe opcao de Verificar Política Comercial
						menuPromocaoCombo.SetVisible(false);
					}
					else
					{
						menuPromocaoCombo.SetVisible(true);
					}
				}
				
				// Example: type "G" on a non-budget order shows the progression item, while type
				// "B" hides it whether or not the order is a budget.
				if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3"){
					if (_pedidoControle.CondicaoPagamento.IdfTipo == "N" || _pedidoControle.CondicaoPagamento.IdfTipo == "G" || _pedidoControle.CondicaoPagamento.IdfTipo == "C"){
						if (!_pedidoControle.IdfOrcamento){
							menuPromocaoPO.SetVisible(true);
						}else{
							menuPromocaoPO.SetVisible(false);
						}
					}else{
						menuPromocaoPO.SetVisible(false);
					}
				}
			}
			return base.OnPrepareOptionsMenu(menu);
		}
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Shares MenuCliqueItem with the popup menu, so both menus run the same actions.
			MenuCliqueItem(item.ItemId);
			
			return base.OnOptionsItemSelected(item);
		}
		
		void showInfos_Click(object sender, System.EventArgs e)
		{
			ExibeOcultaInfosPedido ();
		}
		void edt_busca_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			// Live filtering on every keystroke applies only in search modes "0" and "2".
			// CarregaComponentesVisuais hides the filter button in exactly these modes.
			if (MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "0" || MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "2")
			{
				FiltraProdutos ();
			}
		}
		void ltv_itens_ItemClick (object sender, AdapterView.ItemClickEventArgs args)
		{
			//2.29.3 - Se o produto for sem estoque, nao deixa negociar
			if(MDN_GlobalVars.ParametrosGlobais.IdfProdutosSemEstoque == "2" && _buscaProdutos.TipoSelecao == EN_TipoSelecaoProduto.PRODUTOS_SEM_ESTOQUE){
				Ldx_AlertDialog.Alerta("Não é permitido negociar produtos sem estoque!", this, null, false, ENN_TipoAlerta.NEGATIVO);
				return;
			}
			
			// The opening alert is checked only when the profile enables it and derivation is off.
			// When there is an alert, negotiation starts from the alert's callback after the user
			// dismisses it.
			if(MDN_GlobalVars.ParametrosPerfil.IdfExibeMsgAlertaProd && !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
			{
				// Builds an item model for the clicked row's CDPROD only to test for an alert; the
				// other arguments are passed as given.
				MD_PedidoItemMD1 item = new MD_PedidoItemMD1(_pedidoControle, ((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "CDPROD"), "0", false, "0");
				string msg = "";
				if(item.ExisteAlerta(ref msg, EN_TipoAlertaProduto.ABERTURA, false))
				{
					Ldx_AlertDialog.Alerta(msg, this,
					delegate {
						AbreNegociacaoItem(((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "CDPROD"), ((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "DSITEM"));//2.30.19 - Passou parametro DSITEM
					}, false, ENN_TipoAlerta.NENHUM);
				}
				else
				{
					AbreNegociacaoItem(((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "CDPROD"), ((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "DSITEM"));//2.30.19 - Passou parametro DSITEM
				}
			}
			else
			{
				AbreNegociacaoItem(((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "CDPROD"), ((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "DSITEM"));//2.30.19 - Passou parametro DSITEM
			}
		}
		protected override void OnResume()
		{
			base.OnResume();
			
			// Runs on every resume, so the unread-message indicator follows the current client
			// after returning from other screens.
			AtualizaStatusMensagensNaoLidas(EN_Modulos.PEDIDO, _pedidoControle.Cliente.Codigo);
		}
		protected void imb_similar_Click(object sender, EventArgs e)
		{
			// Clears group, filter and state, then switches the selection to the similar products
			// of the code stored in the tapped image's Tag.
			_buscaProdutos.CodGrupo = "";
			_buscaProdutos.Filtro = "";
			_buscaProdutos.Estado = EN_EstadoAplicacao.NONE;
			
			_buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.PRODUTO_SIMILAR;
			_buscaProdutos.CodSimilar = ((ImageView)sender).Tag.ToString();
			
			MD_Produto produto = new MD_Produto(_buscaProdutos.CodSimilar);
			// If every similar product can be negotiated on this order, the list reloads in place;
			// otherwise a separate similar-product search opens for that code.
			if (produto.TodosSimilaresSaoNegociaveis(_pedidoControle))
			{
				ExecutaAsyncTaskSelecionaProdutos();
			}
			else
			{
				AbreBuscaSimilarProduto (_buscaProdutos.CodSimilar);
			}
		}
		private void spn_PedidosMinimizados_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (_lockChange)
			{
				return;
			}
			// Set before loading and cleared afterwards, so a selection made during the load does
			// not start a second load.
			_lockChange = true;
			
			CarregaInstanciaPedidoMinimizado();
			
			_lockChange = false;
		}
		
		/// <summary>
		/// Views are built before the order is loaded because CarregaInformacoesPedido writes into
		/// them.
		/// </summary>
		private void IniciaActivity(Bundle bundle)
		{
			//instancia e incia os componentes visuais
			CarregaComponentesVisuais();
			
			string codPedido = Intent.GetStringExtra (INTENT_E_COD_PEDIDO);
			CriaInstanciaPedido (codPedido);
			
			// When the order cannot be loaded, an alert calls CancelaAbertura when it is
			// dismissed. The steps after this if/else still run.
			if (_pedidoControle.IsEmpty) {
				Ldx_AlertDialog.Alerta ("Não foi possível carregar os dados do pedido!", this, delegate {
					CancelaAbertura();
				}, false, ENN_TipoAlerta.NENHUM);
			} else {
				// Reopening a minimized order sets its status back to ABERTO before the screen
				// fills.
				if (_pedidoControle.IdfStatus == ENN_StatusPedido.MINIMIZADO) {
					_pedidoControle.UpdateStatusPedido (ENN_StatusPedido.ABERTO);
				}
				
				CarregaInformacoesPedido (bundle, false);
			}
			
			// Policy items are evaluated only under combo rule "2".
			if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
			{
				AvaliaItensPolitica();
			}
			
			ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.PEDIDO, _pedidoControle.Cliente.Codigo, this);
		}
		private void CarregaComponentesVisuais()
		{
			//instancia e incia os componentes visuais
			RequestedOrientation = ScreenOrientation.Portrait;
			// The layout must be set before any FindViewById or Get* lookup below.
			SetContentView (Resource.Layout.AC_PedidoMD1);
			
			// The loading overlay is made visible while the screen is prepared.
			FrameLayout l_carregando = GetFrameLayout(Resource.Id.flt_carregandoModuloPedido);
			l_carregando.Visibility = ViewStates.Visible;
			
			ltv_itens = FindViewById<ListView>(Resource.Id.ltv_itens_AC_PedidoMD1);
			lnl_infosPedido = FindViewById<LinearLayout> (Resource.Id.lnl_infosPedido_AC_PedidoMD1);
			lnl_vlrFinalVenda = FindViewById<LinearLayout> (Resource.Id.lnl_vlrFinalVenda_AC_PedidoMD1);
			ibt_showInfos = GetImageButton (Resource.Id.ibt_showInfos_AC_PedidoMD1);
			
			// Opening the catalog asks for confirmation first; a long press only shows the
			// button's label.
			GetImageButton(Resource.Id.ibt_carregarCatalogo_AC_PedidoMD1).Click += delegate {
				
				Ldx_AlertDialog.Confirmar("Deseja realmente abrir o catálogo de produtos?", this, delegate {
					AbreCatalogo();					
				}, null, false);
				
			};
			GetImageButton(Resource.Id.ibt_carregarCatalogo_AC_PedidoMD1).LongClick += delegate {
				ShowToast("Catálogo de Produtos", ToastLength.Short);
			};

			ibt_filtros = FindViewById<ImageButton>(Resource.Id.imb_filtros_campoBusca_AC_PedidoMD1);
			ibt_voz = FindViewById<ImageButton> (Resource.Id.ibt_busca_voz);
			edt_busca = GetEditText (Resource.Id.edt_campoBusca_AC_PedidoMD1);
			edt_busca.TextChanged += edt_busca_TextChanged;
			txv_maxBonificação = GetTextView(Resource.Id.txv_maxBonificacao_AC_PedidoMD1);
			
			// In modes where the button is visible, filtering runs only on this click, with a
			// progress dialog shown first.
			ibt_filtros.Click += delegate {
				ProgressDialogShow("Aguarde...").Show();
				FiltraProdutos();
			};
			if(!MDN_GlobalVars.ParametrosPerfil.IdfUtilizaBuscaPorVoz){
				ibt_voz.Visibility = ViewStates.Gone;
			}else{
				ibt_voz.Click += delegate {
					if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaBuscaPorVoz)
					{
						AbreBuscaPorVoz(13);
					}
				};
			}
			
			txv_debCredPrevisto = GetTextView(Resource.Id.txv_debCredPrevisto_AC_PedidoMD1);
			txv_debCredOficial = GetTextView(Resource.Id.txv_debCredOficial_AC_PedidoMD1);
			
			txv_vlrPrecoMedio = GetTextView(Resource.Id.txv_vlrPrecoMedio_AC_PedidoMD1);
			txv_vlrFinal = GetTextView(Resource.Id.txv_vlrFinal_AC_PedidoMD1);
			txv_vlrMedioDesconto = GetTextView(Resource.Id.txv_vlrMedioDesconto_AC_PedidoMD1);
			
			txv_listaVazia = GetTextView(Resource.Id.txv_listaVazia_AC_PedidoMD1);
			txv_qtdeItens = GetTextView(Resource.Id.txv_quantidadeItens_AC_PedidoMD1);
			
			tbr_maxBonificacao = GetTableRow(Resource.Id.tbr_maxBonificacao_AC_PedidoMD1);
			tbr_debCredPrevisto = GetTableRow(Resource.Id.tbr_debCredPrevisto_AC_PedidoMD1);
			tbr_debCredOficial = GetTableRow(Resource.Id.tbr_debCredOficial_AC_PedidoMD1);
			
			ibt_showInfos.SetImageResource(Resource.Drawable.BigArrowUp);
			
			lnl_vlrFinalVenda.Clickable = true;
			lnl_infosPedido.Clickable = true;
			this.lnl_infosPedido.Visibility = ViewStates.Gone;
			
			GetImageButton(Resource.Id.ibt_acoesPedido_AC_PedidoMD1).Visibility = ViewStates.Visible;
			GetImageButton(Resource.Id.ibt_acoesPedido_AC_PedidoMD1).Click += delegate {
				// On API level 11 and above, a PopupMenu is anchored to the actions button and
				// passed through OnCreateOptionsMenu and OnPrepareOptionsMenu so it follows the
				// same rules as the options menu. Because the popup already has visible items,
				// OnCreateOptionsMenu does not inflate again. Older versions open the options
				// panel instead.
				if ((int)Android.OS.Build.VERSION.SdkInt >= 11) 
				{ 
					PopupMenu popup = new PopupMenu(this, GetImageButton(Resource.Id.ibt_acoesPedido_AC_PedidoMD1)); 
					popup.MenuInflater.Inflate(Resource.Menu.MENU_ITENS, popup.Menu); 
					OnCreateOptionsMenu(popup.Menu);
					OnPrepareOptionsMenu(popup.Menu);
					popup.MenuItemClick += delegate(object s1, PopupMenu.MenuItemClickEventArgs arg1) 
					{
						MenuCliqueItem(arg1.Item.ItemId);
					};
					popup.Show();
				}else	{
					Window.OpenPanel(0, null);
				}
			};
			
			// Three different views all toggle the same order information panel.
			lnl_infosPedido.Click += new EventHandler(showInfos_Click);
			ibt_showInfos.Click += new EventHandler(showInfos_Click);
			lnl_vlrFinalVenda.Click += new EventHandler(showInfos_Click);
			ltv_itens.ItemClick += new EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(ltv_itens_ItemClick);
			ltv_itens.ItemLongClick += new EventHandler<Android.Widget.AdapterView.ItemLongClickEventArgs>(ltv_itens_ItemLongClick);
			
			GetImageButton(Resource.Id.ibt_acaoBusca_AC_PedidoMD1).Click += delegate {
				AbreBuscaProdutos ();
			};
			
			// The filter button is hidden in the live-search modes, where typing already filters.
			if(MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "0" || MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "2"){
				ibt_filtros.Visibility = ViewStates.Gone;
			}
			
			// The minimized-orders spinner is wired only when minimized orders are kept; otherwise
			// its container is hidden.
			if (MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado) {
				spn_pedidosMinimizados = GetCobSpinner (Resource.Id.spn_pedidosMinimizados);
			
				spn_pedidosMinimizados.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs> (spn_PedidosMinimizados_ItemSelected);
				AddDisposable (spn_pedidosMinimizados);
			}else{
				GetLinearLayout(Resource.Id.lnl_spnPedidosMinimizados_AC_PedidoMD1).Visibility = ViewStates.Gone;
			}
			
			// Registers the views with AddDisposable.
			AddDisposable (ltv_itens);
			AddDisposable (lnl_infosPedido);
			AddDisposable (lnl_vlrFinalVenda);
			AddDisposable (ibt_showInfos);
			AddDisposable (ibt_filtros);
			AddDisposable (txv_maxBonificação);
			AddDisposable (txv_debCredPrevisto);
			AddDisposable (txv_vlrPrecoMedio);
			AddDisposable (txv_debCredOficial);
			AddDisposable (txv_vlrFinal);
			AddDisposable (txv_vlrMedioDesconto);

			AddDisposable (tbr_maxBonificacao);
			AddDisposable (tbr_debCredPrevisto);
			AddDisposable (tbr_debCredOficial);
			AddDisposable (edt_busca);
			AddDisposable (txv_listaVazia);
			AddDisposable (txv_qtdeItens);
		}
		private void ControlaExibicaoCamposTotalPedido()
		{
			
			// The tax rows can appear only when IPI or substitution tax is calculated. Each row
			// then also needs its own profile flag; without either calculation both rows are
			// hidden.
			if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI || (int)MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != (int)EN_Calculo_Sub_Tribu.NAO)
			{
				if (MDN_GlobalVars.ParametrosPerfil.IdfExibeVlrPedidoSemImpostoTelaItensPedido)
				{
					GetTableRow(Resource.Id.tbr_1_1_AC_PedidoMD1).Visibility = ViewStates.Visible;
				}else
				{
					GetTableRow(Resource.Id.tbr_1_1_AC_PedidoMD1).Visibility = ViewStates.Gone;
				}
				if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTotalImpostoTelaItensPedido)
				{
					GetTableRow(Resource.Id.tbr_4_4_AC_PedidoMD1).Visibility = ViewStates.Visible;
				}else
				{
					GetTableRow(Resource.Id.tbr_4_4_AC_PedidoMD1).Visibility = ViewStates.Gone;
				}
			}
			else
			{
				GetTableRow(Resource.Id.tbr_1_1_AC_PedidoMD1).Visibility = ViewStates.Gone;
				GetTableRow(Resource.Id.tbr_4_4_AC_PedidoMD1).Visibility = ViewStates.Gone;
			}
			
			// Both discount rows share one flag, so they are always shown or hidden together.
			if(MDN_GlobalVars.ParametrosPerfil.IdfExibeVlrPercDesconto)
			{
				GetTableRow(Resource.Id.tbr_2_2_AC_PedidoMD1).Visibility = ViewStates.Visible;
				GetTableRow(Resource.Id.tbr_3_3_AC_PedidoMD1).Visibility = ViewStates.Visible;
			}
			else
			{
				GetTableRow(Resource.Id.tbr_2_2_AC_PedidoMD1).Visibility = ViewStates.Gone;
				GetTableRow(Resource.Id.tbr_3_3_AC_PedidoMD1).Visibility = ViewStates.Gone;
			}
			
			if(MDN_GlobalVars.ParametrosPerfil.IdExiDescMedPed)
			{
				GetTableRow(Resource.Id.tbr_5_5_AC_PedidoMD1).Visibility = ViewStates.Visible;
			}
			else
			{
				GetTableRow(Resource.Id.tbr_5_5_AC_PedidoMD1).Visibility = ViewStates.Gone;
			}
		}
		private void CriaInstanciaPedido(string codPedido)
		{
			// Loads the order by code with "TMVSCAB" as given. The payment condition code is
			// captured right after loading.
			_pedidoControle = new MD_PedidoMD1(codPedido, "TMVSCAB");
			_condPgtoItemAnterior = _pedidoControle.CondicaoPagamento.Codigo;
		}
		private void CarregaInformacoesPedido(Bundle bundle, bool idfSelecionaTodosProdutos)
		{
			// Logs the module execution with the order and client codes.
			MDN_GlobalVars.GravaLogModulo (EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "PEDIDO: " + _pedidoControle.Codigo + " - CLIENTE: " + _pedidoControle.Cliente.Codigo);
			
			// The messages button opens messages for the order's client.
			GetImageButton (Resource.Id.ibt_carregamentoParcial_AC_PedidoMD1).Click += delegate {
				AbreModuloMensagens(EN_Modulos.PEDIDO, _pedidoControle.Cliente.Codigo);
			};
			
			GetTextView (Resource.Id.txv_razaoCliente_AC_PedidoMD1).Text = _pedidoControle.Cliente.RazaoSocial;
			GetTextView (Resource.Id.txv_cliente_id_AC_PedidoMD1).Text = "Pedido: " + _pedidoControle.Codigo;
			
			if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdItensIncluidosPedido) 
			{
				GetTableRow (Resource.Id.tbr_qtdeItens_AC_PedidoMD1).Visibility = ViewStates.Gone;
			}
			
			// The list colour setup depends on whether product derivation is in use.
			if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) 
			{
				_listaProdutos = new MDN_Aplicacao (EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1);
			}else{
				_listaProdutos = new MDN_Aplicacao (EN_TipoAplicacaoCores.LISTA_PRODUTOS_DRV_MD1);
			}
			
			 // The catalog button stays visible only if catalog view is enabled globally and the
			 // profile has the view right on that module.
			 if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaVisaoCatalogo || !new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil,new MDN_Modulo(EN_Modulos.VISAO_CATALOGO)).View) {
			 	GetImageButton (Resource.Id.ibt_carregarCatalogo_AC_PedidoMD1).Visibility = ViewStates.Gone;
			 }
			
			ControlaExibicaoCamposTotalPedido();
			
			
			// Under rule "2", the negated form of this test is what shows the intelligent
			// promotion menu item in OnPrepareOptionsMenu.
			_idfNaoPintaPO = (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2" || 
			                             (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" && 
			                              (
			                               (_pedidoControle.CondicaoPagamento.IdfTipo != "N") 
			                               || 
			                               ((_pedidoControle.CondicaoPagamento.IdfTipo == "N") && _pedidoControle.IdfOrcamento)
			                              )
			                             )
			                            ); 

			// Example: with the gift right and rule "2", payment type "N" gives false, while type
			// "T" gives true.
			_idfNaoPintaBrinde = (!_direitoModuloBrinde || MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "1" ||
			                             _pedidoControle.CondicaoPagamento.IdfTipo == "T" ||
			                             _pedidoControle.CondicaoPagamento.IdfTipo == "B");  
			

			if (MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado) {
				CarregaSpinnerPedidosMinimizados ();
			}
			// These calls run before the check below, which reads the current visibility of the
			// credit and bonus rows.
			ControlaExibicaoBonificacaoMax ();			
			AtualizaTotalizacoesPedido(false, true);			
			
			if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
			{
				_idfRecarregarGridItens = true;
			}
			
			// When all three rows are gone and the item count is not shown, the panel has nothing
			// to expand, so the toggle button is hidden.
			if (tbr_debCredOficial.Visibility == ViewStates.Gone && tbr_debCredPrevisto.Visibility == ViewStates.Gone && tbr_maxBonificacao.Visibility == ViewStates.Gone && !(MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdItensIncluidosPedido)) 
			{
				ibt_showInfos.Visibility = ViewStates.Gone;
			}
			
			// On a fresh start the search object is initialized. On recreation the saved fields
			// are copied into _buscaProdutos, which must already exist at that point.
			if (bundle == null) {
				InicializaObjetoBuscaProdutos (idfSelecionaTodosProdutos);
			} else {
				_buscaProdutos.CodGrupo = bundle.GetString(BUNDLE_COD_GRUPO);
				_buscaProdutos.TipoSelecao = (EN_TipoSelecaoProduto)bundle.GetInt(BUNDLE_TIPO_SELECAO);
				_buscaProdutos.Filtro = bundle.GetString(BUNDLE_FILTRO);
				_buscaProdutos.FiltroBusca = bundle.GetString(BUNDLE_FILTRO_BUSCA);
			}
			
			if (!MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed) 
			{
				GetTableRow(Resource.Id.tbr_vlrPrecoMedio_AC_PedidoMD1).Visibility = ViewStates.Gone;
			}
			
			// If the header data changed and minimized orders are kept, an alert leads to the
			// header screen. The return also skips loading the product list.
			if(_pedidoControle.IdfAtualizaCabecalhoPedido && MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado){
				Ldx_AlertDialog.Alerta("Houve atualização nos dados do pedido! Será necessário confirmar o cabeçalho do pedido.", this, delegate {
					AbreCabecalho();
				},true, ENN_TipoAlerta.NENHUM);
				return;
			}
			
			// The list loads on a fresh start, or after recreation when the saved flag is true; a
			// missing key defaults to true.
			if(bundle == null || bundle.GetBoolean(BUNDLE_IDF_LISTA_CREATE, true))
			{
				ExecutaAsyncTaskSelecionaProdutos();
			}
		}
	}
}
