/*
 * Handles what the screens started from the order-entry activity return, and opens several of
 * those screens. ProcessaActivityResult picks a branch by request code and reads extras from the
 * returned Intent. It updates the shared order object _pedidoControle and the product-search
 * settings in _buscaProdutos, then usually reruns the asynchronous product selection to refresh
 * the list. The order-closing steps are chained: their branches reload the order with
 * RecarregaPedido and open the next step, and most of them remove the promotional combo on cancel.
 * Minimizing and reopening orders, the global discount (inside a database transaction), load, and
 * similar-product search are also started here.
 */
namespace Visao
{
	using Android.Content;
	using Android.Database;
	using Android.Graphics;
	using Android.Graphics.Drawables;
	using Android.Runtime;
	using Android.Speech;
	using Android.Text;
	using Android.Views;
	using Android.Widget;
	using lmmcwrp;
	using Modelo;
	using Persistencia;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Landix;
	using Android.App;
	using Android.Content.PM;
	using Android.OS;
	using Android.Locations;
	using Android.Support.V4.App;
	using DORTATIX;

	/// <summary>
	/// // Activity de Menu de Pedido
	/// 
	/// </summary>
	public partial class AC_PedidoMD1 : ACN_Base
	{
		private MD_SaldoDebitoCredito _saldoControle = new MD_SaldoDebitoCredito();
		private MDN_Aplicacao _listaProdutos = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1);
		/// <summary>
		/// Set back to true every time the product search screen returns, whether it was confirmed
		/// or cancelled.
		/// </summary>
		private bool _idfListaOnCreate = true;
		/// <summary>
		/// These module rights are read once, when the activity object is built, from the profile
		/// in the global parameters. They are not re-read if the profile changes while the screen
		/// is open.
		/// </summary>
		private bool _dirModuloImagens = new Modelo.MDN_Direitos(Modelo.MDN_GlobalVars.ParametrosPerfil.Perfil, new Modelo.MDN_Modulo(EN_Modulos.VIS_IMAGENS_PRODUTO)).View;
		/// <summary>
		/// Used when the order header returns, to decide _idfNaoPintaBrinde.
		/// </summary>
		private bool _direitoModuloBrinde = new Modelo.MDN_Direitos(Modelo.MDN_GlobalVars.ParametrosPerfil.Perfil, new Modelo.MDN_Modulo(Modelo.EN_Modulos.BRINDES)).View;
		private bool _direitoDescontoPorQuantidade = new Modelo.MDN_Direitos(Modelo.MDN_GlobalVars.ParametrosPerfil.Perfil, new Modelo.MDN_Modulo(EN_Modulos.DESCONTO_POR_QUANTIDADE)).View;

		/// <summary>
		/// Single dispatcher for returned results. Each branch checks one EN_RequestCode value, so
		/// only one branch runs per call. Several branches ignore resultCode and act on any return.
		/// </summary>
		void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// produtos
			if (requestCode == (int)EN_RequestCode.ITEM_PEDIDO)
			{
				// With derivation enabled, totals and the list are refreshed even when the item
				// screen returns without Ok.
				if (resultCode == Result.Ok || Modelo.MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
				{
					// The extra true argument is passed only when the profile keeps the
					// debit/credit balance per order.
					if (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_PEDIDO)
						AtualizaTotalizacoesPedido(true, true);
					else
						AtualizaTotalizacoesPedido(true);

					// The returned extras are checked in a fixed order and only the first match
					// acts: gift update, then commercial policy code, then discount campaign code,
					// then group/subgroup filter. If none match, only the grid row of the returned
					// product is updated.
					if (data.GetBooleanExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_S_ATUALIZOU_BRINDE" , false ))
					{
						_buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.VENDIDOS;
						ExecutaAsyncTaskSelecionaProdutos();
					}
					else if (data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_POCO") != null &&
						data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_POCO") != "0" && !_pedidoControle.IsPoliticaComercial)
					{
						// A missing policy code or "0" means none. The policy environment is set
						// only if the order is not already under a policy, and the list then
						// switches to description selection.
						_pedidoControle.SetaAmbientePoliticaComercial(data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_POCO"));
						_buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.DESCRICAO;
						ExecutaAsyncTaskSelecionaProdutos();
					}
                    else if (data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_CAMP") != null &&
                        data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_CAMP") != "" && !_pedidoControle.IsCampanhaDesconto)
                    {
                        // Same pattern for campaigns, except that an empty string, not "0", means
                        // no campaign.
                        _pedidoControle.SetaAmbienteCampanhaDesconto(data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_CAMP"));
                        _buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.DESCRICAO;
                        ExecutaAsyncTaskSelecionaProdutos();
                    }
                    else if (data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_S_FILTRA") == "GRUPO" ||
                        data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_S_FILTRA") == "SUBGRUPO")
                    {
                        // The returned product is loaded only to read its group code and minimum
                        // grouping quantity for the filter below.
                        MD_Produto produto = new MD_Produto(data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_PRODUTO"));
                        _buscaProdutos.LimpaFiltro = true;
                        _buscaProdutos.Filtro = "";
                        if (data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_S_FILTRA") == "GRUPO")
                        {
                            _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.GRUPO_ITEM;
                            _buscaProdutos.FiltroBusca = " PRO.CDGRPR = '" + produto.Grupo.Codigo + "' ";
                        }
                        else if (data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_S_FILTRA") == "SUBGRUPO")
                        {
                            _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.SUBGRUPO_ITEM;
                            // For SUBGRUPO the filter also matches the grouping quantity. For
                            // example, group '12' with AgrupMinimo 6 gives " PRO.CDGRPR = '12' AND
                            // PRO.QTAGRM = 6 ".
                            _buscaProdutos.FiltroBusca = " PRO.CDGRPR = '" + produto.Grupo.Codigo + "' AND  PRO.QTAGRM = " + produto.AgrupMinimo + " ";
                        }
                        ExecutaAsyncTaskSelecionaProdutos();
                    }
                    else
                    {
                        // The negotiated quantity comes back as a float extra and is converted to
                        // decimal. It defaults to 0 when absent.
                        AtualizaValoresGrid((decimal)data.GetFloatExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_S_QTD_NEGOCIADA", 0),
                                            data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_PRODUTO"));
                    }
                }

                // Runs for every item-screen return, so the search box is selected and focused for
                // the next entry.
                edt_busca.SelectAll();
                edt_busca.RequestFocus();

                if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTecAut)
                    ShowTeclado();

                // When the profile selects the payment condition per item ("1"), the condition of
                // the last item is remembered for the next one.
                if (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
                    _condPgtoItemAnterior = data.GetStringExtra("com.landix.flex.AC_PedidoItemMD1.INTENT_ES_COD_COND_PGTO");
            }
			// visualizacao de itens desejados no catalogo
			else if (requestCode == (int)EN_RequestCode.CATALOGO)
			{
				// The catalog return ignores the result code and always lists the desired catalog
				// items.
				_buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.DESEJADOS_CATALOGO;
                ExecutaAsyncTaskSelecionaProdutos();
			}
			// cadastro de endereco - Fechar pedido
			else if (requestCode == (int)EN_RequestCode.RESUMO_PEDIDO_FECHAMENTO)
			{
				// When delivery-address registration is enabled, the address screen opens first,
				// and the closing confirmation is asked when it returns (ENDERECO_ENTREGA).
				if (Modelo.MDN_GlobalVars.ParametrosGlobais.IdfCadEndEntrega)
				{
					Intent intent = new Intent(this, typeof(AC_CadastroClienteEndereco));
					intent.PutExtra("AC_CadastroClienteEndereco_EXTRA_CODIGO_CLIENTE", _pedidoControle.Cliente.Codigo);
					intent.PutExtra("AC_CadastroClienteEndereco_EXTRA_CODIGO_ENDERECO_ENTREGA", _pedidoControle.CodEnd);
					this.StartActivityForResult(intent, (int)EN_RequestCode.ENDERECO_ENTREGA);
				}
				else Modelo.Ldx_AlertDialog.Confirmar("Deseja realmente fechar o pedido?", this, new EventHandler(delegate(object b, EventArgs c)
				{
					// Confirming continues the closing. Declining undoes the closing preparation.
					FinalizaFechamento();
				}), new EventHandler(delegate(object b, EventArgs c)
				{
					// On decline, freight is zeroed on the order and its items, IPI/ST are
					// recalculated, the promotional combo is removed and totals are refreshed.
					_pedidoControle.VlrFrete = 0;
					_pedidoControle.ZeraValorFreteItens();
					_pedidoControle.AtualizaValorIPIeSTItens();
					_pedidoControle.RemoveComboPromocional();
					AtualizaTotalizacoesPedido(true);

				}), true);
			}
			// Retorno da alteracao de endereco - Fechar pedido
			else if (requestCode == (int)EN_RequestCode.ENDERECO_ENTREGA)
			{
				// Ok keeps the address code returned by the address screen. Otherwise an address
				// already linked with a non-"0" code is deleted and the order goes back to "0".
				if (resultCode == Result.Ok)
					_pedidoControle.CodEnd = data.GetStringExtra("AC_CadastroClienteEndereco_EXTRA_CODIGO_ENDERECO_ENTREGA");

				// Remover Endereco se não cadastrou
				else if (_pedidoControle.CodEnd != null && _pedidoControle.CodEnd != "0")
				{
					new MD_ClienteEnderecos(_pedidoControle.CodEnd).Delete();
					_pedidoControle.CodEnd = "0";
				}

				Modelo.Ldx_AlertDialog.Confirmar("Deseja realmente fechar o pedido?", this, new EventHandler(delegate(object b, EventArgs c)
				{
					FinalizaFechamento();
				}), new EventHandler(delegate(object b, EventArgs c)
				{
					_pedidoControle.VlrFrete = 0;
					_pedidoControle.ZeraValorFreteItens();
					_pedidoControle.AtualizaValorIPIeSTItens();
					_pedidoControle.RemoveComboPromocional();
					AtualizaTotalizacoesPedido(true);

				}), true);
			}
			// EmailPedido
			else if (requestCode == (int)EN_RequestCode.RESUMO_PEDIDO_VISUALIZACAO)
			{
				// Temporary files written for the summary view are deleted once that view returns.
				Ldx_File.Deleta(Modelo.MDN_Diretorios.DirTemp + "resumo.html");
				Ldx_File.Deleta(Modelo.MDN_Diretorios.DirTemp + "png_sem_imagem.png");
			}
			// Politica Comercial
			else if (requestCode == (int)EN_RequestCode.POLITICA_COMERCIAL)
			{
				if (resultCode == Result.Ok)
				{
					_pedidoControle.SetaAmbientePoliticaComercial(data.GetStringExtra("com.landix.flex.AC_PoliticaComercial.INTENT_S_COD_POCO"));
					// After the policy environment is set, the order items are marked open under
					// the chosen policy code.
					_pedidoControle.AtualizaStatusItensPolitica(EN_IdfStatusPoliticaComercial.ABERTA, _pedidoControle.PoliticaComercial.Codigo);
					_buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.DESCRICAO;
					ExecutaAsyncTaskSelecionaProdutos();
				}
			}
            // Campanha de Desconto
            else if (requestCode == (int)EN_RequestCode.CAMPANHA_DESCONTO)
            {
                if (resultCode == Result.Ok)
                {
                    _pedidoControle.SetaAmbienteCampanhaDesconto(data.GetStringExtra("com.landix.flex.AC_CampanhaDesconto.INTENT_S_COD_CAMP"));
                    // Called after the campaign environment is set, because it recalculates items
                    // against that campaign.
                    AbreCampanhaDesconto();
                    _buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.DESCRICAO;
                    ExecutaAsyncTaskSelecionaProdutos();
                }
            }
			// selecao de produtos
			else if (requestCode == (int)EN_RequestCode.BUSCA_PRODUTOS)
			{
				if (resultCode == Result.Ok)
				{
					_idfListaOnCreate = true;
					_buscaProdutos.TipoSelecao = (EN_TipoSelecaoProduto)data.GetIntExtra("com.landix.flex.AC_BuscaProdutos.INTENT_S_IDF_TIPO", (int)EN_TipoSelecaoProduto.TODOS);
					// These static flags on AC_BuscaProdutos are set on both the confirmed and the
					// cancelled path.
					AC_BuscaProdutos._lockBuscaFornecedorProd = true;
					AC_BuscaProdutos._lockBuscaFamiliaProd = true;
					AC_BuscaProdutos._lockBuscaAplicacaoProd = true;
					_buscaProdutos.CodGrupo = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_GRUPO");
					_buscaProdutos.Fornecedor = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_FORNECEDOR");
					_buscaProdutos.Familia = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_FAMILIA");
					_buscaProdutos.CodFabricante = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_FABRICANTE");
					_buscaProdutos.CodAplicacao = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_APLICACAO");
					_buscaProdutos.Embalagem = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_EMBALAGEM");
					_buscaProdutos.TabPreco = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_TABPRECO");
					_buscaProdutos.Empresa = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_EMPRESA");
					_buscaProdutos.LimpaFiltro = true;
					_buscaProdutos.Filtro = "";
					// The text filter and the color-state filter are cleared so that only the
					// criteria from the search screen apply.
					_buscaProdutos.Estado = EN_EstadoAplicacao.NONE;
					_buscaProdutos.FiltroBusca = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_S_FILTROBUSCA");
					_buscaProdutos.CodBarras = data.GetStringExtra("com.landix.flex.AC_BuscaProdutos.INTENT_ES_COD_BARRAS_PRODUTO");
					
					// The list is reloaded only when AvaliaItensPedido returns false.
					if (!AvaliaItensPedido())
						ExecutaAsyncTaskSelecionaProdutos();
				}
				else
				{
					_idfListaOnCreate = true;
					AC_BuscaProdutos._lockBuscaFornecedorProd = true;
					AC_BuscaProdutos._lockBuscaFamiliaProd = true;
					AC_BuscaProdutos._lockBuscaAplicacaoProd = true;
				}
			}
			// editar cabecalho
			else if (requestCode == (int)EN_RequestCode.CABECALHO)
			{
				if (resultCode == Result.Ok)
				{
					// The header screen may have changed the order, so it is reloaded before the
					// flags below are computed from its payment condition.
					_pedidoControle = _pedidoControle.RecarregaPedido();
					// False only when the combo rule is "2", the payment type is "N" and the order
					// is not a quote. Example: rule "2", type "N", IdfOrcamento false gives false.
					// Type "B" with the same rule gives true.
					_idfNaoPintaPO = (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2" || (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" && (_pedidoControle.CondicaoPagamento.IdfTipo != "N" || (_pedidoControle.CondicaoPagamento.IdfTipo == "N" && _pedidoControle.IdfOrcamento))));
					// True when the user lacks the gift right, the combo rule is "1", or the
					// payment type is "T" or "B".
					_idfNaoPintaBrinde = (!_direitoModuloBrinde || Modelo.MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "1" || ((_pedidoControle.CondicaoPagamento.IdfTipo == "T" || _pedidoControle.CondicaoPagamento.IdfTipo == "B")));

					ControlaExibicaoBonificacaoMax();
					AtualizaTotalizacoesPedido(true, true);

                    // The info button is hidden only when all three info rows are gone and the
                    // item-count display is off.
                    if (tbr_debCredOficial.Visibility == ViewStates.Gone && tbr_debCredPrevisto.Visibility == ViewStates.Gone && tbr_maxBonificacao.Visibility == ViewStates.Gone && !Modelo.MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdItensIncluidosPedido)
                        ibt_showInfos.Visibility = ViewStates.Gone;
                    else
                        ibt_showInfos.Visibility = ViewStates.Visible;
					_buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.VENDIDOS;

					if (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && Modelo.MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe && Modelo.MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
					{
						_idfRecarregarGridItens = true;
						if (_pedidoControle.CodTabelaPreco.Equals(MDN_GlobalVars.Usuario.Equipe.CodTabPreco))
							_buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.TODOS;
					}
					ExecutaAsyncTaskSelecionaProdutos();
				}
				else if (_pedidoControle.IdfAtualizaCabecalhoPedido && Modelo.MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado)
					Modelo.Ldx_AlertDialog.Alerta("O cabeçalho do pedido não foi confirmado! Abertura do pedido cancelada.", this, new EventHandler(delegate(object b, EventArgs c)
					{
						// Runs when a header was not confirmed for a kept-minimized order. It
						// reopens the list of minimized orders instead of this one.
						AbreTelaPedidoMinimizado();
					}), true, ENN_TipoAlerta.NENHUM);
			}
			// Resumo do pedido
			else if (requestCode == (int)EN_RequestCode.DESCONTO_PE_PEDIDO)
			{
				if (resultCode == Result.Ok)
				{
					_pedidoControle = _pedidoControle.RecarregaPedido();

					// The seller commission discount screen opens when the user's profile has the
					// DESCONTO_COMISSAO right and either the payment type is not "B" or the bonus
					// discount type is not "0". Otherwise the maximum discount is validated
					// directly.
					if (((_pedidoControle.CondicaoPagamento.IdfTipo != "B") || (_pedidoControle.CondicaoPagamento.IdfTipo == "B" && Modelo.MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "0")) && (new Modelo.MDN_Direitos(Modelo.MDN_GlobalVars.Usuario.Perfil, new Modelo.MDN_Modulo(Modelo.EN_Modulos.DESCONTO_COMISSAO)).View))
							AbreDescontoComissaoVendedor();
					else ValidaPercDescontoMaximo();
				}
				else
					_pedidoControle.RemoveComboPromocional();
			}
			// desconto comissao
			else if (requestCode == (int)EN_RequestCode.DESCONTO_COMISSAO_VENDEDOR)
			{
				if (resultCode == Result.Ok)
				{
					// Reloaded first so the validation sees the discounts saved by the commission
					// screen.
					_pedidoControle = _pedidoControle.RecarregaPedido();
					ValidaPercDescontoMaximo();
				}
				else
					_pedidoControle.RemoveComboPromocional();
			}
			// email pedido
			else if (requestCode == (int)EN_RequestCode.VALOR_FRETE_FOB)
			{
				if (resultCode == Result.Ok)
				{
					_pedidoControle = _pedidoControle.RecarregaPedido();
					// The e-mail step is shown only when the confirmation parameter is not "0" and
					// the order is not a quote. Otherwise the closing summary is generated
					// directly.
					if (!MDN_GlobalVars.ParametrosGlobais.IdfSolicitaConfirmacaoEmail.Equals("0") && !_pedidoControle.IdfOrcamento)
						AbreEmailPedido();
					else AbreResumo(EN_IdAsyncTask.GERA_RESUMO_FECHAMENTO);
				}
				else
					_pedidoControle.RemoveComboPromocional();
			}
			// desconto pedido
			else if (requestCode == (int)EN_RequestCode.EMAIL_PEDIDO)
			{
				if (resultCode == Result.Ok)
				{
					_pedidoControle = _pedidoControle.RecarregaPedido();
					AbreResumo(EN_IdAsyncTask.GERA_RESUMO_FECHAMENTO);
				}
				else
					_pedidoControle.RemoveComboPromocional();
			}
			// Legenda
			else if (requestCode == (int)EN_RequestCode.LEGENDA_CORES)
			{
				// Any result except Canceled applies the chosen color state. Choosing NONE also
				// clears the text filter.
				if (resultCode != Result.Canceled)
				{
					_buscaProdutos.Estado = (EN_EstadoAplicacao)data.GetIntExtra("com.landix.flex.AC_LegendaCores.INTENT_S_IDF_ESTADO", (int)EN_EstadoAplicacao.NONE);
					if (_buscaProdutos.Estado == EN_EstadoAplicacao.NONE)
						_buscaProdutos.Filtro = "";
					ExecutaAsyncTaskSelecionaProdutos();
				}
			}
			// Onvoice
			else if (requestCode == (int)EN_RequestCode.BUSCA_POR_VOZ)
			{
				if (resultCode == Result.Ok)
				{
					// The first recognition match goes into the search box. The search runs at
					// once only when the search type is "0" or "2".
					IList<string> matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
					if (matches.Count > 0)
						edt_busca.Text = matches[0];

					if (Modelo.MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "0" || Modelo.MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "2")
						this.FiltraProdutos();
				}
			}
			// ConfigConexao
			else if (requestCode == (int)EN_RequestCode.EXIBE_CONFIGURACAO_CONEXAO)
				ValidaRetornoConfiguracaoConexao(resultCode);
			// Gera Orcamento
			else if (requestCode == (int)EN_RequestCode.EMAIL_ORCAMENTO)
			{
				// Reloads and sends the quote for any result code.
				_pedidoControle = _pedidoControle.RecarregaPedido();
				GeraEnviaOrcamentoEmail();
			}
			// Descarga
			else if (requestCode == (int)EN_RequestCode.DESCARGA_DSC_PENDENTE)
			{
				// Ok proceeds to unload the current order. Otherwise the user is asked whether to
				// try anyway, and declining only checks for open or minimized orders.
				if (resultCode == Result.Ok)
					ValidaPreDescarga();
				else
					Modelo.Ldx_AlertDialog.Confirmar("Não foi possível enviar a descarga pendente!\n\nDeseja tentar enviar o pedido atual?", this, new EventHandler(delegate(object b, EventArgs c)
					{
						ValidaPreDescarga();
					}), new EventHandler(delegate(object b, EventArgs c)
					{
						ValidaExistePedidoAbertoMinimizado();
					}), false);
			}
			// Carga
			else if (requestCode == (int)EN_RequestCode.DESCARGA_DSC_GERAR)
			{
				// The minimized-order check runs before any load. A load follows only on Ok:
				// parameter "1" is a complete load, "2" a partial one, and any other value starts
				// none.
				ValidaExistePedidoAbertoMinimizado();
				if (resultCode == Result.Ok)
				{
					if (Modelo.MDN_GlobalVars.ParametrosGlobais.IdfBuscaCargaAposDescarga == "1")
						AbreCarga(Modelo.EN_Modulos.CARGA_COMPLETA);
					else if (Modelo.MDN_GlobalVars.ParametrosGlobais.IdfBuscaCargaAposDescarga == "2")
						AbreCarga(Modelo.EN_Modulos.CARGA_PARCIAL);
				}
			}
			// pedido minimizado
			else if (requestCode == (int)EN_RequestCode.PEDIDOS_MINIMIZADOS)
			{
				if (resultCode == Result.Ok)
				{
					string cdped = data.GetStringExtra("com.landix.flex.AC_PedidosMinimizados.INTENT_S_COD_PEDIDO");
					// CriaInstanciaPedido replaces _pedidoControle. IsEmpty then shows that the
					// chosen order could not be loaded.
					CriaInstanciaPedido(cdped);

					if (_pedidoControle.IsEmpty)
						Modelo.Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido!", this, new EventHandler(delegate(object b, EventArgs c)
					{
						CancelaAbertura();
					}), false, ENN_TipoAlerta.NENHUM);
					else
					{
						_pedidoControle.UpdateStatusPedido(ENN_StatusPedido.ABERTO);
						// Only a successfully loaded order is marked open and shown. Cancelling
						// the list ends the order module.
						CarregaInformacoesPedido(null, true);
					}
				}
				else
					FinalizaModuloPedido();
			}
			// Desconto Global
			else if (requestCode == (int)EN_RequestCode.DESCONTO_GLOBAL)
			{
				if (resultCode == Result.Ok)
				{
					// The transaction opened in AbreDescontoGlobal ends here: Ok commits the
					// discount changes and cancel rolls them all back.
					Persistencia.Conexao.Connection.Commit();
					_pedidoControle = _pedidoControle.RecarregaPedido();
					AtualizaTotalizacoesPedido(true, true);
					_buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.VENDIDOS;
					ExecutaAsyncTaskSelecionaProdutos();
				}
				else
					Persistencia.Conexao.Connection.Rollback();
			}
			// Busca Similar
			else if (requestCode == (int)EN_RequestCode.SIMILAR)
			{
				if (resultCode != Result.Canceled)
				{
					// The returned similar code becomes a code search, with the state and text
					// filters cleared.
					_buscaProdutos.FiltroBusca = data.GetStringExtra("com.landix.flex.AC_BuscarSimilares.INTENT_S_COD_SIMILAR");
					_buscaProdutos.TipoSelecao = Modelo.EN_TipoSelecaoProduto.CODIGO;
					_buscaProdutos.Estado = EN_EstadoAplicacao.NONE;
					_buscaProdutos.Filtro = "";
					ExecutaAsyncTaskSelecionaProdutos();

				}
			}
		}

		/// <summary>
		/// Busca carga
		/// </summary>
		private void AbreCarga(EN_Modulos modulo)
		{
			// Load is refused while unload records are still pending.
			if (MD_DescargaDiaria.VerificaRegistrosPendentes())
			{
				Modelo.Ldx_AlertDialog.Alerta("Existe(m) registro(s) pendente(s) para ser(em) descarregado(s)!\n\nBusca de carga não permitida.", this, null, true, ENN_TipoAlerta.NENHUM);
				return;
			}

			// Unused media are removed before the load screen starts.
			Modelo.MD_GlobalVars.RemoveMidiasNaoUtilizadas(true);
			Intent intent = new Intent(this, typeof(ACN_Carga));
			intent.PutExtra("com.landix.flex.ACN_Carga.INTENT_E_MODULO", (int)modulo);
			intent.PutExtra("com.landix.flex.ACN_Carga.INTENT_E_COD_EQUIPE", Modelo.MDN_GlobalVars.Usuario.Equipe.Codigo);
			intent.PutExtra("com.landix.flex.ACN_Carga.INTENT_E_IDF_DELETA", true);
			StartActivityForResult(intent, (int)EN_RequestCode.CARGA); // ACN_Carga
		}

        private void AbreCampanhaDesconto()
        {
            // Filled by AtualizaItensDaCampanha through ref with the negotiated items that are
            // outside the campaign. It is only used when that call returns true.
            System.Landix.Ldx_DbDataTable _DTITENSSEMCA = null;

            // Parameter "0" skips this. "1" moves the items into the campaign automatically and
            // informs the user. "2" asks first.
            if (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfIncItensCampanha != "0" && _pedidoControle.AtualizaItensDaCampanha(ref _DTITENSSEMCA))
            {
                if (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfIncItensCampanha == "1")
                {
                    _pedidoControle.IncluiItensDaCampanhaNaCampanha(_DTITENSSEMCA);
                    Modelo.Ldx_AlertDialog.Informacao("Existem itens negociados no pedido que participam da campanha. Os valores de venda e de desconto destes itens foram recalculados de acordo com a campanha!", this, null, false);
                }

                if (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfIncItensCampanha == "2")
                {
                    Modelo.Ldx_AlertDialog.Confirmar("Deseja incluir itens negociados no pedido sem participar de campanha, na campanha?", this, new EventHandler(delegate(object b, EventArgs c)
                    {
                        // Totals are refreshed again inside the callback because the confirmation
                        // answer arrives after the refresh below has already run.
                        _pedidoControle.IncluiItensDaCampanhaNaCampanha(_DTITENSSEMCA); AtualizaTotalizacoesPedido(true, true);
                    }), null, false);
                }

                AtualizaTotalizacoesPedido(true, true);
            }
        }

		private void AbreBuscaSimilarProduto(string codProduto)
		{
			Intent intent = new Intent(this, typeof(AC_BuscarSimilares));
			// Forwards the order code received in this activity's own starting Intent.
			intent.PutExtra("com.landix.flex.AC_BuscarSimilares.INTENT_E_COD_PEDIDO", Intent.GetStringExtra(AC_PedidoMD1.INTENT_E_COD_PEDIDO));
			intent.PutExtra("com.landix.flex.AC_BuscarSimilares.INTENT_E_COD_PRODUTO", codProduto);
			StartActivityForResult(intent, (int)EN_RequestCode.SIMILAR); // AC_BuscarSimilares
		}
		
		private void CarregaSpinnerPedidosMinimizados()
		{
			MDN_GlobalVars.EscreveLogGeral("AC_Pedido.CarregaSpinnerPedidosMinimizados()", System.Landix.Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
			// _lockChange stays true while the spinner is filled and its value is set.
			_lockChange = true;
			System.Landix.Ldx_DbDataTable dataTable = new System.Landix.Ldx_DbDataTable();
			dataTable = _pedidoControle.ListaPedidosAbertosMinimizados(); 
			// The spinner lists the open and minimized orders, shows DSPED, keeps CDPED as the
			// value, and preselects the current order.
			spn_pedidosMinimizados.ConfiguraSpinner(this, Resource.Layout.Vis_COB_Spinner, Resource.Layout.Vis_COB_Spinner_DropDown, dataTable);
			spn_pedidosMinimizados.SetDisplayColumn("DSPED");
			spn_pedidosMinimizados.SetValueColumn("CDPED");
			spn_pedidosMinimizados.SetSelectedValue(_pedidoControle.Codigo);
			_lockChange = false;
		}

		private void CarregaInstanciaPedidoMinimizado()
		{
			if (!spn_pedidosMinimizados.IsSelected())
			{
				Modelo.Ldx_AlertDialog.Alerta("Selecione um pedido para digitação.", this, null, true, ENN_TipoAlerta.NENHUM);
				spn_pedidosMinimizados.RequestFocus();
				return;
			}

			// Choosing the order already on screen does nothing.
			if (_pedidoControle.Codigo == spn_pedidosMinimizados.GetSelectedValue().Trim())
				return;

			string codPedido = spn_pedidosMinimizados.GetSelectedValue().Trim();
			// The current order is marked minimized before CriaInstanciaPedido replaces
			// _pedidoControle. The new instance is then marked open, so the two updates hit
			// different orders.
			_pedidoControle.UpdateStatusPedido(ENN_StatusPedido.MINIMIZADO);
			CriaInstanciaPedido(codPedido);
			_pedidoControle.UpdateStatusPedido(ENN_StatusPedido.ABERTO);

			CarregaInformacoesPedido(null, true);
		}

		private void MinimizarPedido()
		{
			string codPedidoBonificacao = "";

			// Checks for tied bonus orders apply only to non-quote orders paid with type "N" or
			// "G".
			if (!_pedidoControle.IdfOrcamento)
			{
				if (_pedidoControle.CondicaoPagamento.IdfTipo == "N" || _pedidoControle.CondicaoPagamento.IdfTipo == "G")
				{
					// With tied bonus enabled, a tied bonus order blocks minimizing. Otherwise any
					// other "B" order of the client blocks it, unless bonus orders without a sale
					// are allowed.
					if (Modelo.MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda != "0")
					{
						if (_pedidoControle.PossuiBonificacaoAmarrada(ref codPedidoBonificacao))
						{
							Modelo.Ldx_AlertDialog.Alerta("O pedido de bonificação " + codPedidoBonificacao + " está amarrado a este pedido!\n\nNão é permitido minimizar o pedido de venda.", this, null, false, ENN_TipoAlerta.NENHUM);
							return;
						}
					}
					else
					{
						if (!Modelo.MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda && _pedidoControle.Cliente.PossuiTipoPedido("'B'", true, _pedidoControle.Codigo))
						{
							Modelo.Ldx_AlertDialog.Alerta("Este cliente possui um pedido de bonificação!\n\nNão é permitido minimizar o pedido de venda.", this, null, false, ENN_TipoAlerta.NENHUM);
							return;
						}
					}
				}
			}

			// Cleared for reuse as the output of the gift check.
			codPedidoBonificacao = "";

			if (_pedidoControle.PossuiBrindeAmarrado(ref codPedidoBonificacao))
			{
				Modelo.Ldx_AlertDialog.Alerta("O pedido de brinde " + codPedidoBonificacao + " está amarrado a este pedido!\n\nNão é permitido minimizar o pedido de venda.", this, null, false, ENN_TipoAlerta.NENHUM);
				return;
			}

			// Minimizing stamps the closing date, the minimized status and the user's team before
			// saving.
			_pedidoControle.DataFechamento = DateTime.Now;
			_pedidoControle.IdfStatus = ENN_StatusPedido.MINIMIZADO;
			_pedidoControle.CodEqpDescPedido = Modelo.MDN_GlobalVars.Usuario.Equipe.Codigo;

			// Update returns the number of affected rows, so zero or less is treated as failure.
			if (_pedidoControle.Update() <= 0)
			{
				Modelo.MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EDITAR, "ERRO MINIMIZAR PEDIDO: " + _pedidoControle.Codigo);
				Modelo.Ldx_AlertDialog.Erro("Não foi possível minimizar o pedido!", this, null, true);
			}
			else
			{
				Modelo.MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EDITAR, "MINIMIZOU PEDIDO: " + _pedidoControle.Codigo);
				ShowToast("Pedido minimizado com sucesso!", ToastLength.Short);

				//FECHA BANCO
				Conexao.Connection.Close();

				//Forca o sistema andorid a gravar as informacoes no arquivo sqlite
				for (int i = 0; i < 5; i++)
					 lmmcwrp.Ldx_LandixUtil.SyncFS();

				//REABRE BANCO
				Conexao.Connection.Open();

				// The variable is reused to pass the current order code by ref. If another open or
				// minimized order exists, the minimized list opens; otherwise the module ends.
				codPedidoBonificacao = _pedidoControle.Codigo;
				if (_pedidoControle.ExistePedidoAbertoMinimizado(ref codPedidoBonificacao))
					AbreTelaPedidoMinimizado();
				else
					FinalizaModuloPedido();
			}
		}

		private void AbreTelaPedidoMinimizado()
		{
			Intent intent = new Intent(this, typeof(AC_PedidosMinimizados));
			StartActivityForResult(intent, (int)EN_RequestCode.PEDIDOS_MINIMIZADOS);
		}

		private void AbreDescontoGlobal()
		{
			// A global discount needs at least one negotiated item.
			if (_pedidoControle.PossuiItemNegociado())
			{
				// Any pending transaction is committed first, so the new one holds only the
				// global-discount changes committed or rolled back in ProcessaActivityResult.
				if (Conexao.Connection.InTransaction)
					Conexao.Connection.Commit();
				Conexao.Connection.StartInicaTransaction();

				Intent intent = new Intent(this, typeof(AC_DescontoGlobal));
				intent.PutExtra("com.landix.flex.AC_DescontoGlobal.INTENT_E_COD_PEDIDO", _pedidoControle.Codigo);
				StartActivityForResult(intent, (int)EN_RequestCode.DESCONTO_GLOBAL);
			}
			else
				Modelo.Ldx_AlertDialog.Alerta("É necessário incluir pelo menos um item para aplicar desconto global.", this, null, true, ENN_TipoAlerta.NENHUM);
		}
	}
}
