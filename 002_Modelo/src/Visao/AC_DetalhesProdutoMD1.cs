/*
 * Shows the details of one product inside a sales order, as a set of tabs. The caller passes
 * order, product, price and commercial-rule codes as intent extras. IniciaActivity uses them to
 * build an order model and an order-item model (_itemControle), and every tab loader then reads
 * from that item. Profile and global parameters decide which tabs and which table rows are shown
 * or hidden. Horizontal flings on three of the lists switch tabs through a gesture detector that
 * is created on the first touch, and views and gesture objects are registered with AddDisposable.
 */
using System;
using System.Text;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using System.Landix;
using Modelo;
using Android.Graphics;
using DORTATIX;

namespace Visao
{
	[Activity (Label = "Detalhes do Produto", ScreenOrientation=ScreenOrientation.Portrait, ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation|Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode=SoftInput.AdjustPan|SoftInput.StateAlwaysHidden)]			
	public partial class AC_DetalhesProdutoMD1 : ACN_Base
	{
		/// <summary>
		/// Intent extra keys the caller must fill; IniciaActivity reads product, derivation, order,
		/// sale value, last-sale flag, commercial policy, campaign and payment condition through
		/// them.
		/// </summary>
		public const string INTENT_E_COD_PRODUTO = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_COD_PRODUTO";
		public const string INTENT_E_COD_DERIVACAO = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_COD_DERIVACAO";
		
		public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_COD_PEDIDO";
		public const string INTENT_E_VLR_VENDA = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_VLR_VENDA";		
		public const string INTENT_E_ULT_VEND_CLIENTE = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_ULT_VEND_CLIENTE";		
		public const string INTENT_E_COD_POCO = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_COD_POCO";
		public const string INTENT_E_COD_CAMP = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_COD_CAMP";
		public const string INTENT_E_COD_COND_PGTO = "com.landix.flex.AC_DetalhesProdutoMD1.INTENT_E_COD_COND_PGTO";
		
		/// <summary>
		/// Tab labels passed to AdicionaAba, one per loader in IniciaActivity.
		/// </summary>
		public const string PRODUTO = "Produto";
		/// <summary>
		/// Set up in CarregaComponentesVisuais; the gesture listener reads and writes its
		/// CurrentTab to switch tabs.
		/// </summary>
		private TabHost tbh_principal;
		public const string VENDA = "Venda";
		public const string CARACTERISTICA = "Características";
		public const string VENDAS_ANTERIORES = "Vendas Anteriores";		
		public const string BRINDE = "Brinde";
		public const string ESTOQUE_FILIAL = "Estoque Filial";
		public const string FABRICANTE = "Fabricantes";
		
		/// <summary>
		/// Lists bound to Ldx_ListAdapter by the tab loaders; each is registered for disposal after
		/// lookup.
		/// </summary>
		private ListView ltv_vendasAnt;
		private ListView ltv_aplicacoes;
		private ListView ltv_estoqueFili;
		private ListView ltv_fabricante;
		
		private ImageButton ibt_imgProduto;
		
        /// <summary>
        /// Order item built in IniciaActivity; every tab loader reads product, order and price data
        /// from it, so it must be assigned before any loader runs.
        /// </summary>
        private MD_PedidoItemMD1 _itemControle;
		/// <summary>
		/// Sale value received from the caller; it is read as a float extra and cast to decimal,
		/// and it is 0 when the extra is absent.
		/// </summary>
		private decimal _vlrVendaAtualizado;
		
		private Android.Views.GestureDetector _gestureDetector; //Gesture detector para poder mudar de aba via um swipe
		
		/// <summary>
		/// Used by OnFling as the tab count when wrapping from the last tab to the first and back.
		/// </summary>
		private int QuantidadesAbas = 0; //Inicialização escondida para poder setar e verificar as abas 
		
		/// <summary>
		/// All setup is delegated to IniciaActivity after the base call.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			IniciaActivity();			
		}
		
		/// <summary>
		/// Shared Touch handler for the previous-sales, branch-stock and manufacturer lists. The
		/// detector and its listener are created lazily on the first touch and registered for
		/// disposal. The event is first handed to the view's own OnTouchEvent so the list keeps
		/// scrolling and handling taps, then to the detector, which may switch tabs on a fling.
		/// </summary>
		private void AC_DetalhesProduto_Touch(object sender, View.TouchEventArgs args)
		{		
			if (_gestureDetector == null)
			{
				var gestureListener = new AlteraAbaGestureListener(this);				
				_gestureDetector = new GestureDetector(this, gestureListener);				
				AddDisposable(gestureListener);
				AddDisposable(_gestureDetector);
			}
									
			((View)sender).OnTouchEvent(args.Event);			
			this._gestureDetector.OnTouchEvent(args.Event);			
		}
		
		/// <summary>
		/// Refreshes the unread-message indicator each time the activity returns to the foreground,
		/// with no specific module.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
		}
		
		#region Carregadores
		/// <summary>
		/// Order matters: the layout and view fields are loaded first, then the order and item
		/// models, and only then the tabs, which all depend on _itemControle and on the list
		/// fields.
		/// </summary>
		private void IniciaActivity()
		{
			CarregaComponentesVisuais();
			// The order model is built from the order code received, with "TMVSCAB" as its second
			// argument.
			MD_PedidoMD1 pedido = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");
			
			// A commercial-policy code of "0" means none, so the policy environment is applied
			// only for other values.
			if (Intent.GetStringExtra(INTENT_E_COD_POCO) != "0")
				pedido.SetaAmbientePoliticaComercial(Intent.GetStringExtra(INTENT_E_COD_POCO));	
			
			// A campaign environment is applied only when a non-empty campaign code was sent.
			if (Intent.GetStringExtra(INTENT_E_COD_CAMP) != "")
				pedido.SetaAmbienteCampanhaDesconto(Intent.GetStringExtra(INTENT_E_COD_CAMP));				
				
			
			// The payment condition from the intent is used only when the profile's
			// IdfLocalSelCondPgto is "1"; otherwise "0" is passed. The last-sale flag defaults to
			// false.
			_itemControle = new MD_PedidoItemMD1(
				pedido,
				Intent.GetStringExtra(INTENT_E_COD_PRODUTO),
				Intent.GetStringExtra(INTENT_E_COD_DERIVACAO),
				Intent.GetBooleanExtra(INTENT_E_ULT_VEND_CLIENTE, false),
				(MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1"? Intent.GetStringExtra(INTENT_E_COD_COND_PGTO) : "0" ));
				
				// With price-table type "5", the item's price table is replaced by the customer's
				// table for the order's branch, freight type and the product's company.
				if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5")
					_itemControle.AtualizaTabelaPrecos(
						pedido.Cliente.CodigoTabelaPreco(
							_itemControle.Pedido.Filial.Codigo,
							_itemControle.Pedido.IdfTipoFrete,
							_itemControle.Produto.Empresa.Codigo
							));
			
			
			// The caller must put this value as a float; it is widened to decimal, so it carries
			// only float precision.
			_vlrVendaAtualizado = (decimal)Intent.GetFloatExtra(INTENT_E_VLR_VENDA, 0);
			
			// Writes a module log entry pairing the order code with the product code.
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "PEDIDO: " + _itemControle.Pedido.Codigo + " - DETALHES PRODUTO: " + _itemControle.Produto.Codigo);
			
			GetTextView(Resource.Id.tv_TituloTopo).Text = "Detalhes do Produto";
			GetTextView(Resource.Id.tv_subTitulo).Text = _itemControle.Produto.Descricao;
			
			// The image button is hidden when the profile lacks the view right on the
			// product-images module.
			if(!new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.VIS_IMAGENS_PRODUTO)).View)
				ibt_imgProduto.Visibility = ViewStates.Gone;

			// The order of these calls fixes the tab order and so the indexes that OnFling steps
			// through.
			CarregaAbaProduto();
			CarregaAbaVenda();			
			CarregaAbaCaracteristicaProduto();
			CarregaAbaVendasAnteriores();			
			CarregaAbaBrinde();
			CarregaAbaEstoqueFiliais();
			CarregaAbaFabricantesProduto();
		}
		
		/// <summary>
		/// SetContentView must come first, because every lookup below depends on it. Setup must be
		/// called on a TabHost found by id before tabs can be added to it.
		/// </summary>
		private void CarregaComponentesVisuais()
		{
			SetContentView(Resource.Layout.AC_DetalhesProduto);			
						
			GetFrameLayout(Resource.Id.fm_conteudoFrameLayout).Visibility = ViewStates.Visible;
			

			// The message button opens the messages module with no specific module selected.
			GetImageButton(Resource.Id.ibt_mensagem).Click += (sender, e) => AbreModuloMensagens(EN_Modulos.NENHUM);

			// The tab host uses the framework TabHost id rather than an application resource id.
			tbh_principal = FindViewById<TabHost>(Android.Resource.Id.TabHost);
			tbh_principal.Setup();
			
			ltv_vendasAnt = FindViewById<ListView>(Resource.Id.ltv_vendAnt);
			ltv_aplicacoes = FindViewById<ListView>(Resource.Id.ltv_ApliCarac);
			ltv_estoqueFili = FindViewById<ListView>(Resource.Id.ltv_estFil);
			ltv_fabricante = FindViewById<ListView>(Resource.Id.ltv_FabCarac);
			ibt_imgProduto = GetImageButton(Resource.Id.ibt_imgProduto);
			// A long press shows a short label; a click opens the image viewer.
			ibt_imgProduto.LongClick += (sender, e) => ShowToast("Imagens do Item");
			ibt_imgProduto.Click += (sender, e) => AbreImagensProduto();
			

			// Registered so the base activity can dispose of these views with the other
			// disposables.
			AddDisposable(tbh_principal);		
			AddDisposable(ltv_vendasAnt);
			AddDisposable(ltv_aplicacoes);
			AddDisposable(ltv_estoqueFili);
			AddDisposable(ltv_fabricante);
			AddDisposable(ibt_imgProduto);
		}
		
		/// <summary>
		/// Opens the image viewer with a title and a file-name mask. The mask is "pp" plus the SKU
		/// or the product code, chosen by the profile flag. With derivations on it also gets "!"
		/// plus the derivation, so code 123 with derivation 01 gives "pp123!01".
		/// </summary>
		private void AbreImagensProduto()
		{
			Intent it = new Intent(this, typeof(ACN_VisualizarImagens));
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
			{
				it.PutExtra(ACN_VisualizarImagens.INTENT_E_TITLE, _itemControle.Produto.Descricao + " - " + _itemControle.Produto.DescricaoDerivacao);
				it.PutExtra(ACN_VisualizarImagens.INTENT_E_MASCARA, "pp" + (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensCodigoSku ?  _itemControle.Produto.CodSKU : _itemControle.Produto.Codigo) + "!" + _itemControle.Produto.CodDerivacao);
			}
			else
			{
				it.PutExtra(ACN_VisualizarImagens.INTENT_E_TITLE, _itemControle.Produto.Descricao);
				it.PutExtra(ACN_VisualizarImagens.INTENT_E_MASCARA, "pp" + (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensCodigoSku ?  _itemControle.Produto.CodSKU : _itemControle.Produto.Codigo));
			}
			this.StartActivity(it);
		}
		
		/// <summary>
		/// The product tab is always visible; each row below is either filled or hidden according
		/// to a parameter.
		/// </summary>
		private void CarregaAbaProduto()
		{
			AdicionaAba(PRODUTO, Resource.Id.sv_produ, true);
			
			//Codigo e Derivacao
			if(MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
				GetTextView(Resource.Id.tv_CodItem).Text = (this._itemControle.Produto.IsEmpty ? " - " : (int.Parse(_itemControle.Produto.Codigo)).ToString());
			else
				GetTextView(Resource.Id.tv_CodItem).Text = _itemControle.Produto.Codigo;
			GetTextView(Resource.Id.tv_DescItem).Text = _itemControle.Produto.Descricao;
			
			// Without derivation support, both derivation rows are hidden.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
			{				
				GetTextView(Resource.Id.tv_CodDeri).Text = _itemControle.Produto.CodDerivacao;
				GetTextView(Resource.Id.tv_DescDeri).Text = _itemControle.Produto.DescricaoDerivacao;
			}
			else
			{
				GetTableRow(Resource.Id.tbr_codDeri).Visibility = ViewStates.Gone;
				GetTableRow(Resource.Id.tbr_descDeri).Visibility = ViewStates.Gone;
			}
			
			//SKU
			if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
				GetTextView(Resource.Id.tv_sku).Text = _itemControle.Produto.CodSKU;			
			else
				GetTableRow(Resource.Id.tbr_sku).Visibility = ViewStates.Gone;
				
			//Estoque
			if (MDN_GlobalVars.ParametrosPerfil.IdfOcultaEstoquePedido)
				GetTableRow(Resource.Id.tbr_estoque).Visibility = ViewStates.Gone;
			else if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial)
				GetTextView(Resource.Id.tv_estoque).Text = new Ldx_Object(_itemControle.Produto.QtdEstoqueFilial(_itemControle.Pedido.Filial.Codigo, _itemControle.Pedido.Equipe.Codigo)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString; 
			else
				GetTextView(Resource.Id.tv_estoque).Text = new Ldx_Object(_itemControle.Produto.QtdEstoqueMedio).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
				
			//Media
			if (MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca > 0 && MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "0")
				GetTextView(Resource.Id.tv_media).Text = _itemControle.MediaVenda.ToString();
			else
				GetTableRow(Resource.Id.tbr_media).Visibility = ViewStates.Gone;
			
			
			// The policy-relation row exists only under combo promotion rule "2", where it shows
			// "Sim" or "Não".
			if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2")
				GetTableRow(Resource.Id.tbr_relPolComercial).Visibility = ViewStates.Gone;
			else if (_itemControle.Produto.IdfRelacionadoPoliticaComercial)
				GetTextView(Resource.Id.tv_relPolCom).Text = "Sim";
			else
				GetTextView(Resource.Id.tv_relPolCom).Text = "Não";
				
			//Estoque Levantado
			if (new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.LEVANTAR_ESTOQUE)).View)
			{
				decimal saldo = _itemControle.QuantidadeEstoqueLevantadoProduto();
				if (saldo >= 0)
					GetTextView(Resource.Id.tv_estoqueLevantado).Text = saldo.ToString() + " " + _itemControle.Produto.DesUnidade;
				else
					GetTableRow(Resource.Id.tbr_estoqueLevantado).Visibility = ViewStates.Gone;
			}
			else
				GetTableRow(Resource.Id.tbr_estoqueLevantado).Visibility = ViewStates.Gone;
			
			//Cod Fabricante
			if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeCodigoFabricante)
			{
				GetTableRow(Resource.Id.tbr_embaAtaca).Visibility = ViewStates.Gone;
				GetTableRow(Resource.Id.tbr_fabric).Visibility = ViewStates.Gone;
			}
			else
			{
				GetTableRow(Resource.Id.tbr_codBarras).Visibility = ViewStates.Gone;
				
				GetTextView(Resource.Id.tv_codigoAtaca).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.DesEmbalagemEnbarque, "-");
				GetTextView(Resource.Id.tv_codigoFabric).Text = _itemControle.Produto.SelecionaDescricaoFabricante();
			}
			
			//Cod Marca
			if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeMarca)
				GetTableRow(Resource.Id.tbr_codMarca).Visibility = ViewStates.Gone;
			else
				GetTextView(Resource.Id.tv_codigoMarca).Text = _itemControle.Produto.SelecionaDescricaoFabricante();
				
			//Origem Item
			if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeStatusImportado)
				GetTableRow(Resource.Id.tbr_importador).Visibility = ViewStates.Gone;
			else
				GetTextView(Resource.Id.tv_importador).Text = _itemControle.Produto.OrigemProduto == "0" ? "Não" : "Sim";
				
			//Outros
			
			GetTextView(Resource.Id.tv_unidade).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.DesUnidade, "-");
			// SubstituiVazio shows "-" in place of an empty value for these packing fields.
			GetTextView(Resource.Id.tv_embalagem).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.DesEmbalagem, "-");
			GetTextView(Resource.Id.tv_qtdeUnitaria).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.QtdUnitaria.ToString(), "-");
			GetTextView(Resource.Id.tv_embaAtaca).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.DesEmbalagemEnbarque, "-");
			GetTextView(Resource.Id.tv_qtdPorCaixFechada).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.QuantidadeProdutoPorCaixaFechada.ToString(), "-");
			GetTextView(Resource.Id.tv_produMaster).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.ProdutoMaster.Codigo, "-");
			GetTextView(Resource.Id.tv_desMaster).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.DesEmbalagemMaster, "-");
			
			// The last-sale quantity row is always filled, with no parameter check.
			GetTextView(Resource.Id.tv_qtdeUltimaVenda).Text = _itemControle.QtdeUltimaVendaProduto().ToString();			
		}
		
		/// <summary>
		/// The sale tab is always visible. Prices are also shown per unit by dividing by
		/// QtdUnitaria.
		/// </summary>
		private void CarregaAbaVenda()
		{					
			AdicionaAba(VENDA, Resource.Id.sv_detalheVenda, true);
			
			//Tabela Preco
			GetTextView(Resource.Id.tv_tabePreco).Text = new Ldx_Object(_itemControle.VlrTabela).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			// With table price 100, QtdUnitaria 4, maximum increase 10% and maximum discount 5%:
			// per-unit table price is 25, the increase row shows (100 + 10) / 4 = 27.5 and the
			// discount row (100 − 5) / 4 = 23.75.
			GetTextView(Resource.Id.tv_tabePrecoUnitario).Text = new Ldx_Object(_itemControle.VlrTabela / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			
			//Venda Maximo Acrescimo
			GetTextView(Resource.Id.tv_acrescmax).Text = new Ldx_Object((_itemControle.VlrTabela + (_itemControle.VlrTabela * (_itemControle.PercAcrescimoMax / 100))) / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			
			//Venda Maximo Desconto
			GetTextView(Resource.Id.tv_descmax).Text = new Ldx_Object((_itemControle.VlrTabela - (_itemControle.VlrTabela * (_itemControle.PercDescontoMax / 100))) / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			
			//Venda Item.
			GetTextView(Resource.Id.tv_vendaItem).Text = new Ldx_Object(_vlrVendaAtualizado).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			// The per-unit sale price divides the value received from the caller, not a
			// recalculated price.
			GetTextView(Resource.Id.tv_vendaItemUnitario).Text = new Ldx_Object(_vlrVendaAtualizado / _itemControle.Produto.QtdUnitaria).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			
			//Desconto
			GetTextView(Resource.Id.tv_descontoItem).Text = new Ldx_Object(_itemControle.PercDescontoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
			
			// The VIP discount comes from the order and is shown only when the VIP flag is "1" or
			// "2".
			if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaDescVIP == "1" || 
				MDN_GlobalVars.ParametrosPerfil.IdfAplicaDescVIP == "2")	
				GetTextView(Resource.Id.tv_descontoVIP).Text = new Ldx_Object(_itemControle.Pedido.PercDescontoVIP).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
			else
				GetTableRow(Resource.Id.tbr_descontoVIP).Visibility = ViewStates.Gone;
				
			//Comissao	
			if (MDN_GlobalVars.ParametrosPerfil.IdfApresentaPercComissao)
				GetTextView(Resource.Id.tv_comi).Text = new Ldx_Object(_itemControle.Produto.PercComissao).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString  + "%";
			else
				GetTableRow(Resource.Id.tbr_comi).Visibility = ViewStates.Gone;
				
			//Margem Bruta
			if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
				GetTextView(Resource.Id.tv_margemBruta).Text = new Ldx_Object(_itemControle.PercMargemBruta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
			else
				GetTableRow(Resource.Id.tbr_margemBruta).Visibility = ViewStates.Gone;

			//Frete
			if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "5" && _itemControle.Pedido.TipoFreteModalidade.IdfCalculaFrete)
			{
				// With global freight mode "5" and a modality that calculates freight, the item's
				// freight is set as region freight times the product multiplier, for example 2.00
				// × 3 = 6.00. This assigns to the item model, not just the screen.
				_itemControle.VlrFreteItem = _itemControle.Pedido.Cliente.RegiaoFrete.ValorFrete * _itemControle.Produto.VlrMultiplicadorFrete;
				GetTextView(Resource.Id.tv_frete).Text = new Ldx_Object(_itemControle.VlrFreteItem).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			}
			else
				GetTableRow(Resource.Id.tbr_frete).Visibility = ViewStates.Gone;

		}

		/// <summary>
		/// The tab is shown when product selection by characteristic or application search is
		/// enabled, but its contents are loaded either way.
		/// </summary>
		private void CarregaAbaCaracteristicaProduto()
		{			
			AdicionaAba(CARACTERISTICA, Resource.Id.sv_caracteristica, MDN_GlobalVars.ParametrosGlobais.IdfSelecionaProdutoCaracteristica || MDN_GlobalVars.ParametrosGlobais.IdfBuscaAplicacao);
			
			// The characteristic text is trimmed before the "-" fallback, so whitespace-only text
			// also shows "-".
			GetTextView(Resource.Id.tv_caracteristica).Text = MD_GlobalVars.SubstituiVazio(_itemControle.Produto.DesCaracteristicaProduto.Trim(), "-");
			
			ltv_aplicacoes.Adapter = new Ldx_ListAdapter(this, Resource.Layout.L_DetalheProduto_Aplicacoes_Lista, _itemControle.Produto.SelecionaAplicacoesProduto());
			// With no rows, the list is replaced by its "no data" label; columns are bound only
			// when there are rows.
			if (((Ldx_ListAdapter)ltv_aplicacoes.Adapter).DataTable.RecordCount <= 0)
			{
				GetTextView(Resource.Id.tv_lblAplicacoes).Visibility = ViewStates.Visible;
				ltv_aplicacoes.Visibility = ViewStates.Gone;
			}
			else
			{				
				((Ldx_ListAdapter)ltv_aplicacoes.Adapter).AddCampoLista("CDAPLI", Resource.Id.tv_apliCara, false);
				((Ldx_ListAdapter)ltv_aplicacoes.Adapter).AddCampoLista("DSAPLI", Resource.Id.tv_DescApliCara, false);
			}
		}
		
		/// <summary>
		/// Lists this product's previous sales to the order's customer.
		/// </summary>
		private void CarregaAbaVendasAnteriores()
		{
			AdicionaAba(VENDAS_ANTERIORES, Resource.Id.sv_vendasAnterior, true);
			
			ltv_vendasAnt.Adapter = new Ldx_ListAdapter(this, Resource.Layout.L_AC_DetalheProduto_VendasAnt_Lista, _itemControle.Produto.SelecionaHistoricoVendas(_itemControle.Pedido.Cliente.Codigo));
			// Attaching the shared Touch handler lets a fling on this list change tab.
			ltv_vendasAnt.Touch += AC_DetalhesProduto_Touch;
			// When rows exist, columns are bound with formats: emission date as a date, unit price
			// as currency defaulting to "0", discount percentage as decimal and discount value as
			// currency with the global decimals, and quantity and payment condition raw.
			if (((Ldx_ListAdapter)ltv_vendasAnt.Adapter).DataTable.RecordCount <= 0)
			{
				GetTextView(Resource.Id.tv_lblVendasAnt).Visibility = ViewStates.Visible;
				ltv_vendasAnt.Visibility = ViewStates.Gone;
			}
			else
			{
				((Ldx_ListAdapter)ltv_vendasAnt.Adapter).AddCampoLista("DTEMIS", Resource.Id.tv_PediVendAnt, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);
				((Ldx_ListAdapter)ltv_vendasAnt.Adapter).AddCampoLista("VLUNIT", Resource.Id.tv_ValorUnit_VendAnt, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
				((Ldx_ListAdapter)ltv_vendasAnt.Adapter).AddCampoLista("QTENTR", Resource.Id.tv_QuantVendAnt, false);
				((Ldx_ListAdapter)ltv_vendasAnt.Adapter).AddCampoLista("PCDSAC", Resource.Id.tv_valor_vend_ant, "", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
				((Ldx_ListAdapter)ltv_vendasAnt.Adapter).AddCampoLista("VLDSAC", Resource.Id.tv_Desconto_VendAnt, "", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
				((Ldx_ListAdapter)ltv_vendasAnt.Adapter).AddCampoLista("DSCNPG", Resource.Id.tv_CondPgto_VendAnt, false);
			}
		}
		
		
		/// <summary>
		/// The gift tab needs the gift-module view right, a combo rule other than "1" and "3", a
		/// payment-condition type other than "T" and "B", and a gift defined for this product.
		/// </summary>
		private void CarregaAbaBrinde()
		{
			var visibilidadeAba = new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.BRINDES)).View
				&& MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "1"
				&& _itemControle.Pedido.CondicaoPagamento.IdfTipo != "T"
				&& _itemControle.Pedido.CondicaoPagamento.IdfTipo != "B"
				&& MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "3";
			
			MD_Brinde brinde = new MD_Brinde(_itemControle.Produto);
			// A product with no gift hides the tab even when all the other conditions hold.
			visibilidadeAba = visibilidadeAba && (!brinde.IsEmpty);			
			
			AdicionaAba(
				BRINDE,
				Resource.Id.sv_brinde, 
				visibilidadeAba);
			
			if (visibilidadeAba)
			{
				// Builds HTML text in which the quantities and product names are wrapped in a
				// coloured font tag, then renders it with Html.FromHtml.
				StringBuilder bo = new StringBuilder();
				string corDestaque = "#0288D1";
				
				// A gift that accepts multiples reads "a cada" (for every N bought); otherwise it
				// reads "acima de" (above N).
				if (brinde.IdfAceitaMultiplo)
					bo.Append("Na compra, a cada: ");
				else
					bo.Append("Na compra, acima de: ");
				
				bo.Append("<font color=\"" + corDestaque + "\">");
				// The minimum quantity gets the purchased product's unit when one exists, for
				// example "10 - UN"; an empty unit leaves just "10".
				bo.Append(brinde.QtdeMinima.ToString());
				if (brinde.Produto.DesUnidade != "")
					bo.Append(" - " + brinde.Produto.DesUnidade);
				bo.Append("</font>");
				bo.Append(" do produto: ");
				bo.Append("<font color=\"" + corDestaque + "\">");
				bo.Append(brinde.Produto.Descricao);
				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
					bo.Append(" " + brinde.Produto.DescricaoDerivacao);
				bo.Append("</font>");
				// Two line breaks separate the purchase condition from the reward.
				bo.Append("<br><br>");
				
				// The reward part uses the gift's own quantity, unit, description and derivation,
				// while the part above uses the purchased product.
				bo.Append("O cliente ganha: ");
				bo.Append("<font color=\"" + corDestaque + "\">");
				bo.Append(brinde.QtdeBrinde.ToString());
				if (brinde.DesUnidade != "")
					bo.Append(" - " + brinde.DesUnidade);
				bo.Append("</font>");
				bo.Append(" do produto: ");
				bo.Append("<font color=\"" + corDestaque + "\">");
				bo.Append(brinde.Descricao);
				if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
					bo.Append(" " + brinde.DesDerivacao);
				bo.Append("</font>");
				
				// The text is set as Spannable so the colour spans from the HTML are kept.
				GetTextView(Resource.Id.tv_BrindeClientes).SetText(Android.Text.Html.FromHtml(bo.ToString()), TextView.BufferType.Spannable);
			}
				
			
		}
		
		/// <summary>
		/// Branch stock is loaded only when the profile uses branch stock; the same flag controls
		/// the tab's visibility.
		/// </summary>
		private void CarregaAbaEstoqueFiliais()
		{
			AdicionaAba(ESTOQUE_FILIAL, Resource.Id.sv_estoqueFilial, MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial);
			
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial)
			{			
				// Stock per branch is selected for the order's team and customer.
				ltv_estoqueFili.Adapter = new Ldx_ListAdapter(this, Resource.Layout.L_DetalheProduto_Estoque_Lista, _itemControle.Produto.SelecionaEstoqueFiliais(_itemControle.Pedido.Equipe.Codigo, _itemControle.Pedido.Cliente.Codigo));
				ltv_estoqueFili.Touch += AC_DetalhesProduto_Touch;
				// With no rows, the label is shown instead of the list; the stock quantity uses a
				// fixed 2 decimals rather than the global setting.
				if (((Ldx_ListAdapter)ltv_estoqueFili.Adapter).DataTable.RecordCount <= 0)
				{
					GetTextView(Resource.Id.tv_lblEstoqFil).Visibility = ViewStates.Visible;
					ltv_estoqueFili.Visibility = ViewStates.Gone;
				}
				else
				{
					((Ldx_ListAdapter)ltv_estoqueFili.Adapter).AddCampoLista("DSFILI", Resource.Id.tv_fili_est, false);
					((Ldx_ListAdapter)ltv_estoqueFili.Adapter).AddCampoLista("QTEST", Resource.Id.tv_qtde_est, "", Ldx_ListAdapterField.ENB_Format.DECIMAL, 2, false);
				}
			}
			
		}
		
		/// <summary>
		/// The tab follows the global manufacturer-selection flag, but the list is loaded and wired
		/// for swipes regardless.
		/// </summary>
		private void CarregaAbaFabricantesProduto()
		{
			AdicionaAba(FABRICANTE, Resource.Id.sv_fabricanteMarca, MDN_GlobalVars.ParametrosGlobais.IdfSelecionaProdutoFabricante);
			
			ltv_fabricante.Adapter = new Ldx_ListAdapter(this, Resource.Layout.L_DetalheProduto_Fabricantes_Lista, _itemControle.Produto.SelecionaFabricantesProdutos());
			ltv_fabricante.Touch += AC_DetalhesProduto_Touch;
			// With no rows, the label is shown instead of the list; otherwise the code and
			// description columns are bound.
			if (((Ldx_ListAdapter)ltv_fabricante.Adapter).DataTable.RecordCount <= 0)
			{
				GetTextView(Resource.Id.tv_lblFabri).Visibility = ViewStates.Visible;
				ltv_fabricante.Visibility = ViewStates.Gone;
			}
			else
			{
				((Ldx_ListAdapter)ltv_fabricante.Adapter).AddCampoLista("CDFAB", Resource.Id.tv_codFab, false);
				((Ldx_ListAdapter)ltv_fabricante.Adapter).AddCampoLista("DSFAB", Resource.Id.tv_DescFab, false);
			}
			
		}
		#endregion
		
		/// <summary>
		/// Gesture listener in which only OnFling acts; the other callbacks do nothing and return
		/// false.
		/// </summary>
		private class AlteraAbaGestureListener : Java.Lang.Object, Android.Views.GestureDetector.IOnGestureListener
		{
			private AC_DetalhesProdutoMD1 _atividade;			
			private float _larguraTela, _alturaTela;
			
			public AlteraAbaGestureListener(AC_DetalhesProdutoMD1 atividade)
			{
				_atividade = atividade;
				// The screen size is read once at construction, and the fling thresholds are
				// fractions of it.
				_larguraTela = _atividade.WindowManager.DefaultDisplay.Width;
				_alturaTela = _atividade.WindowManager.DefaultDisplay.Height;
			}
			
			public bool OnDown(Android.Views.MotionEvent e)
			{
				return false;
			}
			
			/// <summary>
			/// A fling changes tab only when vertical travel is at most 15% of the height and
			/// horizontal travel is at least 20% of the width. With width 1000 and height 2000,
			/// moving from x 800 to 500 (300 ≥ 200) with 100 of vertical travel (≤ 400) goes to the
			/// next tab.
			/// </summary>
			public bool OnFling(Android.Views.MotionEvent e1, Android.Views.MotionEvent e2, float velocityX, float velocityY)
			{
				// Either event can be null, in which case nothing is done.
				if (e1 == null || e2 == null)
					return false;
				
				int abaAtual = _atividade.tbh_principal.CurrentTab;
				
				float eventoInicial = e1.RawX; 
				float eventoFinal = e2.RawX; 
				
				float travamentoEixoX = System.Math.Abs(eventoInicial - eventoFinal); 
				float travamentoEixoY = System.Math.Abs(e1.RawY - e2.RawY);				
				
				if (travamentoEixoY > _alturaTela * 0.15f) //15% da altura da tela 
					return false;
				else if (travamentoEixoX < _larguraTela * 0.2f) //20% da largura da tela
					return false;
				
				// Left to right (start before end) moves to the previous tab; right to left moves
				// to the next one.
				if (eventoInicial < eventoFinal)
					abaAtual--; 
				else
					abaAtual++;

				// The index wraps around: past the last tab it goes to 0, and below 0 it goes to
				// the last tab.
				if (abaAtual >= _atividade.QuantidadesAbas)
					abaAtual = 0;
				if (abaAtual < 0)
					abaAtual = _atividade.QuantidadesAbas - 1;

			
				_atividade.tbh_principal.CurrentTab = abaAtual;			
				
				// Returning false leaves the event unconsumed, even after a tab switch.
				return false;
			}
			
			public void OnLongPress(Android.Views.MotionEvent e)
			{ }
			
			public bool OnScroll(Android.Views.MotionEvent e1, Android.Views.MotionEvent e2, float distanceX, float distanceY)
			{
				return false;
			}
			
			public void OnShowPress(Android.Views.MotionEvent e)
			{ }
			
			public bool OnSingleTapUp(Android.Views.MotionEvent e)
			{
				return false;
			}
			
			/// <summary>
			/// Clears the activity reference so the disposed listener no longer holds the activity.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				_atividade = null;
				base.Dispose(disposing);
			}
		}	
		
		
	}
}
