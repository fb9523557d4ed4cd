/*
 * Drives the order item screen. It picks the product selection mode for the product search,
 * refreshes the totals panel and the debit/credit balance rows, and rechecks order items when the
 * price table or the combo promotion rule requires it. It also starts the async product selection
 * task and binds and styles the item list. AvaliaItensPedido and AvaliaItensPolitica collect
 * removed items into an alert whose confirmation runs ExecutaAsyncTaskSelecionaProdutos, and then
 * call AtualizaTotalizacoesPedido, which always ends with AtualizaSaldoDebitoCredito. These
 * methods share the _pedidoControle, _buscaProdutos, _saldoControle and _DTITENS fields.
 */
using System;
using System.Data;
using System.Landix;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using DORTATIX;
namespace Visao
{
    public partial class AC_PedidoMD1 : ACN_Base
    {
        // O método preenche os atributos necessários para todos os tipos de buscar de produtos através do filtro de buscas
        private void InicializaObjetoBuscaProdutos(bool idfSelecionaTodosProdutos)
        {
            // Group and text filters are cleared on every call, so a later search never inherits
            // the filters typed for an earlier one.
            _buscaProdutos.CodGrupo = "";
            _buscaProdutos.Filtro = "";
            // This first test has the highest priority. When the profile shows the search on order
            // opening and nothing is negotiated yet, the mode is NENHUM even if
            // idfSelecionaTodosProdutos is true.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeBuscaProdAberturaPedido
                && _pedidoControle.QtdItensNegociados() <= 0)
            {// Sem seleção de produtos na abertura do pedido.
                _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.NENHUM;
            }
            else if (idfSelecionaTodosProdutos)
            { // Todos os produtos
                // The caller's request for all products is honoured only when the opening-search
                // case above did not apply.
                _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.TODOS;
            }
            else if (_pedidoControle.QtdItensNegociados() == 0
                && Modelo.MD_Produto.ExisteRegTMVOPRODCNDPGTO(_pedidoControle.CondicaoPagamento.Codigo))
            { // Se não tiver itens no pedido, verifica se existem regras de promoção para o produto
                // Se ainda não possuir nenhum item e existe uma promoção cadastrada com essa combinação,
                // redireciona o vendedor para seleção de produto inicial com todos os produtos
                _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.TODOS;
            }
            #region Verifica Igualdade Entre As Tabelas De Preço
            else if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeProdutosFilialAberturaPedido)
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.APRESENTADO_NA_ABERTURA;
                }
                else if (_pedidoControle.IniciaSelecaoComVendasAnteriores())
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.VENDAS_ANTERIORES;
                }
                else if (_pedidoControle.QtdItensNegociados() > 0)
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.VENDIDOS;
                }
                else
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.TODOS;
                }
            }
            else
            {
                // Without branches the same chain runs, minus the opening-presentation step.
                if (_pedidoControle.IniciaSelecaoComVendasAnteriores())
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.VENDAS_ANTERIORES;
                }
                else if (_pedidoControle.QtdItensNegociados() > 0)
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.VENDIDOS;
                }
                else
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.TODOS;
                }
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" &&
                MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe &&
                !MDN_GlobalVars.ParametrosPerfil.IdfExibeBuscaProdAberturaPedido)
            {
                // Se a mesma tabela de preços utilizada pela equipe de vendas estiver sendo utilizada,
                // verifica se na equipe devem ser exibidos todos os produtos ou somente os produtos vendidos anteriormente.
                if (_pedidoControle.CodTabelaPreco.Equals(MDN_GlobalVars.Usuario.Equipe.CodTabPreco))
                {
                    if (_pedidoControle.PossuiItemNegociado() == false || _idfRecarregarGridItens)
                    {
                        _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.TODOS;
                        return;
                    }
                }

                if (_pedidoControle.QtdItensNegociados() > 0)
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.VENDIDOS;
                }
                else
                {
                    _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.TODOS;
                }
            }
            #endregion
        }
        // Alterança a visibilidade do Box que apresenta informaçãoes do pedido
        private void ExibeOcultaInfosPedido()
        {

            // When every row the panel can hold is hidden and the item count is not shown, the
            // panel stays hidden whatever its current state, since there is nothing to show. Only
            // otherwise does the button toggle it.
            if (tbr_debCredOficial.Visibility == ViewStates.Gone
                && tbr_debCredPrevisto.Visibility == ViewStates.Gone
                && tbr_maxBonificacao.Visibility == ViewStates.Gone
                && MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdItensIncluidosPedido == false)
            {
                lnl_infosPedido.Visibility = ViewStates.Gone;
                ibt_showInfos.SetImageResource(Resource.Drawable.bt_sem_infos);
            }
            else if (lnl_infosPedido.Visibility == ViewStates.Gone)
            {
                // Opening the panel also switches the button icon, so the icon always matches the
                // panel state.
                lnl_infosPedido.Visibility = ViewStates.Visible;
                ibt_showInfos.SetImageResource(Resource.Drawable.bt_exibeInfos);
            }
            else
            {
                // A visible panel with content is collapsed and the icon goes back to the empty
                // variant.
                lnl_infosPedido.Visibility = ViewStates.Gone;
                ibt_showInfos.SetImageResource(Resource.Drawable.bt_sem_infos);
            }
        }
        // Exibe ou oculta a bonificação máxima de acordo com o aplicada na condição de pagamento selecionada
        private void ControlaExibicaoBonificacaoMax()
        {
            // The maximum bonus row is shown only for payment conditions of type "B" that have a
            // maximum bonus value. Any other condition hides it, which also affects whether
            // ExibeOcultaInfosPedido can collapse the panel.
            if (_pedidoControle.CondicaoPagamento.IdfTipo == "B"
                && _pedidoControle.ExisteValorMaximoBonificacao())
            {
                // Currency values on this screen are all formatted with the global number of
                // decimal places.
                txv_maxBonificação.Text = new Ldx_Object(_pedidoControle.VlrMaxBonificacao).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                tbr_maxBonificacao.Visibility = ViewStates.Visible;
            }
            else
            {
                tbr_maxBonificacao.Visibility = ViewStates.Gone;
            }
        }
        // Atualiza as totalizações do pedido, caso seja parametrizado para somar e calcular valores totais
        private void AtualizaTotalizacoesPedido(bool recalculaTotal, bool recalculaSaldo = false)
        {
            // With recalculaTotal false, the totals already held by _pedidoControle are just shown
            // again without being recomputed.
            if (recalculaTotal)
            {
                _pedidoControle.AtualizaTotalizacoes();
            }

            #region Valores do Pedido
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdItensIncluidosPedido)
            {
                // The item count, like most fields below, is written only when its profile flag is
                // on. Fields whose flag is off keep whatever text they had.
                txv_qtdeItens.Text = _pedidoControle.QtdTotalItens.ToString();
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeVlrPedidoSemImpostoTelaItensPedido)
            {
                TextView txv_vlrPedidoSI = GetTextView(Resource.Id.txv_vlrPedidoSI);
                txv_vlrPedidoSI.Text = new Ldx_Object(_pedidoControle.VlrPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTotalImpostoTelaItensPedido)
            {
                TextView txv_valTotalImposto = GetTextView(Resource.Id.txv_valTotalImposto);
                // The tax total shown is the sum of the ST and IPI values of the order.
                txv_valTotalImposto.Text = new Ldx_Object(_pedidoControle.VlrST + _pedidoControle.VlrIPI).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed)
            {
                txv_vlrPrecoMedio.Text = new Ldx_Object(_pedidoControle.VlrPrecoMedio).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
            // The final value is written on every call, regardless of profile flags.
            txv_vlrFinal.Text = new Ldx_Object(_pedidoControle.VlrFinal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            if (MDN_GlobalVars.ParametrosPerfil.IdExiDescMedPed)
            {
                // The average discount is shown with a "%" appended as it comes, without the
                // decimal formatting used for the other values.
                txv_vlrMedioDesconto.Text = _pedidoControle.DescMediPed + "%";
            }

            // Both sums must be positive, which keeps the percentage below from dividing by zero.
            // Example: a table-price sum of 200 and an order value of 150 give a discount of 50
            // and (50 / 200) * 100 = 25%.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeVlrPercDesconto && _pedidoControle.SomaValorTabelaItens() > 0.0m && _pedidoControle.VlrPedido > 0.0m)
            {
                decimal vlrDescontoTotItens = (_pedidoControle.SomaValorTabelaItens() - _pedidoControle.VlrPedido);

                TextView txv_vlrDesconto = GetTextView(Resource.Id.txv_vlrDesconto);
                txv_vlrDesconto.Text = new Ldx_Object(vlrDescontoTotItens).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

                TextView txv_percentualDesconto = GetTextView(Resource.Id.txv_percentualDesconto);
                txv_percentualDesconto.Text = new Ldx_Object((vlrDescontoTotItens / _pedidoControle.SomaValorTabelaItens())*100).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";

            }
            #endregion

            // Calcula e apresenta o saldo de débito/crédito
            AtualizaSaldoDebitoCredito(recalculaSaldo);

        }

        /// <summary>
        /// Shows the debit/credit balance rows for the current order. Returns true when a balance
        /// row was filled and false when both rows end up hidden, whether by rule or by load
        /// failure.
        /// </summary>
        private bool AtualizaSaldoDebitoCredito(bool carregaSaldo)
        {
            #region Saldo de Débito/Crédito
            //Operações sem controle de saldo são internamente não controladas!
            if (_pedidoControle.CondicaoPagamento.IdfTipo != "T")
            {
                // Budget orders (IdfOrcamento) get a balance only when the profile enables
                // balances for budgets. Payment condition type "T" never gets one.
                if (_pedidoControle.IdfOrcamento == false || MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR)
                    {
                        #region Calcula por Vendedor
                        // The balance is reloaded from the team code only when carregaSaldo is
                        // true. Otherwise the _saldoControle loaded by an earlier call is reused,
                        // so that earlier call must have passed true.
                        if (carregaSaldo)
                        {
                            _saldoControle = new MD_SaldoDebitoCredito(_pedidoControle.Equipe.Codigo, true);
                            // An empty balance shows an alert, hides both rows and returns false,
                            // so the temporary updates below never run on it.
                            if (_saldoControle.IsEmpty)
                            {
                                Ldx_AlertDialog.Alerta("Não foi possível carregar o saldo de débito/crédito!", this);
                                tbr_debCredPrevisto.Visibility = ViewStates.Gone;
                                tbr_debCredOficial.Visibility = ViewStates.Gone;
                                return false;
                            }
                        }
                        // Budget orders with the budget flag use the budget variant of the
                        // temporary update, passing three empty strings plus the team code.
                        if (_pedidoControle.IdfOrcamento && MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc)
                        {
                            _saldoControle.AtualizaSaldoDebitoCreditoTemporarioPedidoOrcamento("", "", "" , _pedidoControle.Equipe.Codigo);
                        }
                        else
                        {
                            _saldoControle.AtualizaSaldoDebitoCreditoTemporario(_pedidoControle.Equipe.Codigo);
                        }

                        // Mode "0" shows both rows, "1" only the forecast row and "2" only the
                        // official row. Any other value hides both and still returns true. Values
                        // of zero or more are painted green and negatives red.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "0"
                            || MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "1") // Saldo Previsto Referente aos Pedidos, Inalterável
                        {
                            txv_debCredPrevisto.Text = new Ldx_Object(_saldoControle.SaldoPrevistoTemp).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                            txv_debCredPrevisto.SetTextColor(_saldoControle.SaldoPrevistoTemp >= 0.0m ? Color.Rgb(16, 115, 51) : Color.Rgb(115, 19, 16));
                            tbr_debCredPrevisto.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            tbr_debCredPrevisto.Visibility = ViewStates.Gone;
                        }

                        if (MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "0"
                            || MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "2")// Saldo Oficial Referente aos Títulos, Não Alterável.
                        {
                            // The official balance uses the same green/red rule on
                            // SaldoOficialTemp.
                            txv_debCredOficial.Text = new Ldx_Object(_saldoControle.SaldoOficialTemp).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                            txv_debCredOficial.SetTextColor(_saldoControle.SaldoOficialTemp >= 0.0m ? Color.Rgb(16, 115, 51) : Color.Rgb(115, 19, 16));
                            tbr_debCredOficial.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            tbr_debCredOficial.Visibility = ViewStates.Gone;
                        }

                        return true;
                        #endregion
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_PEDIDO
                             && _pedidoControle.CondicaoPagamento.IdfTipo != "B")
                    {
                        #region Calcula por Pedido

                        // Per-order mode reuses the _saldoControle already held by the activity
                        // and does not reload it here.
                        if (_pedidoControle.IdfOrcamento == false || MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc)
                        {
                            decimal saldoPedido = 0.0m;
                            if (_pedidoControle.IdfOrcamento && MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc)
                            {
                                // Budget orders with the budget flag are computed by the budget
                                // variant. Every other order uses CalculaDebitoCreditoPedido with
                                // the order code.
                                saldoPedido = _saldoControle.CalculaDebitoCreditoPedidoOrcamento(_pedidoControle.Codigo);
                            }
                            else
                            {
                                saldoPedido = _saldoControle.CalculaDebitoCreditoPedido(_pedidoControle.Codigo);
                            }

                            // The forecast row is renamed to show this order's balance, and the
                            // official row is hidden because per-order mode has a single value.
                            GetTextView(Resource.Id.txv_tituloDebCredPrevisto).Text = "Saldo do Pedido:";
                            txv_debCredPrevisto.Text = new Ldx_Object(saldoPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                            txv_debCredPrevisto.SetTextColor(saldoPedido >= 0.0m ? Color.Rgb(16, 115, 51) : Color.Rgb(115, 19, 16));
                            tbr_debCredPrevisto.Visibility = ViewStates.Visible;
                            tbr_debCredOficial.Visibility = ViewStates.Gone;
                            return true;
                        }
                        #endregion
                    }
                }
            }

            // Reached for type "T", for budgets without the flag, for modes other than the two
            // handled above, and for per-order mode with condition type "B".
            tbr_debCredPrevisto.Visibility = ViewStates.Gone;
            tbr_debCredOficial.Visibility = ViewStates.Gone;
            return false;
            #endregion

        }

        /// <summary>
        /// Revalidates the order when its price table differs from the one in _buscaProdutos, under
        /// table type "3" with team table use. Returns true only when items were removed, after
        /// recalculating totals and reloading the balance.
        /// </summary>
        private bool AvaliaItensPedido()
        {
            // Avalia itens de acordo com as premissas
            int qtdProdExcluido = 0;

            // Avalia itens do pedido com a tabela de preço agora superior ao da equipe
            if (!_pedidoControle.CodTabelaPreco.Equals(_buscaProdutos.TabPreco) &&
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" &&
                MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
            {
                // The order switches to the new table even when the selection mode is not PEDIDO,
                // in which case no item is evaluated.
                _pedidoControle.AtualizaTabelaPreco(_buscaProdutos.TabPreco);

                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == Modelo.EN_IdfSelecaoTabelaPreco.PEDIDO)
                {
                    // AvaliaItens fills this in-memory table by ref with one row per removed item:
                    // DSITEM for the product and DSMOT for the reason.
                    Ldx_DbDataTable motivosExclusao = new Ldx_DbDataTable(new DataTable());
                    motivosExclusao.AddCollumn("DSITEM", Ldx_Enum.DataTypes.String, "");
                    motivosExclusao.AddCollumn("DSMOT", Ldx_Enum.DataTypes.String, "");
                    string errorMessage = "";
                    // A false result shows the returned message, disposes the table and returns
                    // false with no totals update.
                    if (!_pedidoControle.AvaliaItens(ref errorMessage, false, false, ref motivosExclusao))
                    {
                        motivosExclusao.Dispose();
                        Ldx_AlertDialog.Alerta(errorMessage, this);
                        return false;
                    }

                    // A non-empty message is also treated as failure even when AvaliaItens
                    // returned true.
                    if (errorMessage != "")
                    {
                        Ldx_AlertDialog.Alerta(errorMessage, this);
                        return false;
                    }
                    else if (motivosExclusao.RecordCount > 0)
                    {
                        // The removal count is kept so that the totals refresh below runs only
                        // when something was actually removed.
                        qtdProdExcluido = motivosExclusao.RecordCount;
                        Ldx_AlertDialog alert = new Ldx_AlertDialog(this);
                        // The confirmation delegate starts the async product selection, so the
                        // item list is reloaded only after the user acknowledges the warning.
                        alert.PreparaLayoutPropriedadeValor("ATENÇÃO!", 0,
                        delegate
                        {
                            // Executa busca de produtos após confirmação do aviso...
                            ExecutaAsyncTaskSelecionaProdutos();
                        });
                        if (errorMessage != "") { alert.AddPropriedade(errorMessage); }
                        alert.AddPropriedade("O(s) item(ns) do pedido foi(ram) atualizado(s) e houve(ram) " + motivosExclusao.RecordCount + " item(ns) excluído(s) do pedido!\n");
                        if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { alert.AddPropriedade("- Produto | Derivação"); } else { alert.AddPropriedade("- Produto"); }
                        alert.AddPropriedade("* Motivo");
                        // A do/while is used because RecordCount > 0 guarantees a first row. Each
                        // removed item adds two value lines to the alert, product then reason.
                        motivosExclusao.First();
                        do
                        {
                            alert.AddValor("- " + motivosExclusao.FieldByName("DSITEM").AsString);
                            alert.AddValor("* " + motivosExclusao.FieldByName("DSMOT").AsString);
                        } while (motivosExclusao.Next());
                        alert.Show();
                    }
                    motivosExclusao.Dispose();
                }
            }

            // Removals change the order, so totals are recomputed and the balance reloaded (true,
            // true) before returning true.
            if (qtdProdExcluido > 0)
            {
                AtualizaTotalizacoesPedido(true, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows the same evaluate, alert and refresh flow as AvaliaItensPedido, but it runs only
        /// when the combo promotion rule is "2", passes true as the third AvaliaItens argument and
        /// does not touch the price table.
        /// </summary>
        private bool AvaliaItensPolitica()
        {
            int qtdProdExcluido = 0;

            // Regra de promoção por combo.            
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
            {
                Ldx_DbDataTable motivosExclusao = new Ldx_DbDataTable(new DataTable());
                motivosExclusao.AddCollumn("DSITEM", Ldx_Enum.DataTypes.String, "");
                motivosExclusao.AddCollumn("DSMOT", Ldx_Enum.DataTypes.String, "");
                string errorMessage = "";
                // On failure the table is disposed and the error shown, and false is returned
                // without changing totals.
                if (!_pedidoControle.AvaliaItens(ref errorMessage, false, true, ref motivosExclusao))
                {
                    motivosExclusao.Dispose();
                    Ldx_AlertDialog.Alerta(errorMessage, this);
                    return false;
                }

                if (errorMessage != "")
                {
                    Ldx_AlertDialog.Alerta(errorMessage, this);
                    return false;
                }
                else if (motivosExclusao.RecordCount > 0)
                {
                    // The count drives the totals refresh and true result below, as in
                    // AvaliaItensPedido.
                    qtdProdExcluido = motivosExclusao.RecordCount;
                    Ldx_AlertDialog alert = new Ldx_AlertDialog(this);
                    alert.PreparaLayoutPropriedadeValor("ATENÇÃO!", 0,
                    delegate
                    {
                        // Executa busca de produtos após confirmação do aviso...
                        ExecutaAsyncTaskSelecionaProdutos();
                    });
                    if (errorMessage != "") { alert.AddPropriedade(errorMessage); }
                    alert.AddPropriedade("O(s) item(ns) do pedido foi(ram) atualizado(s) e houve(ram) " + motivosExclusao.RecordCount + " item(ns) excluído(s) do pedido!\n");
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { alert.AddPropriedade("- Produto | Derivação"); } else { alert.AddPropriedade("- Produto"); }
                    alert.AddPropriedade("* Motivo");
                    // RecordCount > 0 guarantees the first row for the do/while that lists each
                    // removed product and its reason.
                    motivosExclusao.First();
                    do
                    {
                        alert.AddValor("- " + motivosExclusao.FieldByName("DSITEM").AsString);
                        alert.AddValor("* " + motivosExclusao.FieldByName("DSMOT").AsString);
                    } while (motivosExclusao.Next());
                    alert.Show();
                }
                motivosExclusao.Dispose();
            }

            // Only an actual removal triggers recalculation of totals and reload of the balance.
            if (qtdProdExcluido > 0)
            {
                AtualizaTotalizacoesPedido(true, true);
                return true;
            }

            return false;
        }

        #region ASYNCTASKs -------------------------------------------------------------------------
        // Executa asyncTask que vai atualizar itens do pedido
        private void ExecutaAsyncTaskSelecionaProdutos()
        {
            // The filter lock is raised before the task starts, and the progress dialog is shown
            // before Execute is called.
            _lockFiltro = true;
            ProgressDialogShow("Aguarde...").Show();
            (new AST_SelecionaProdutos() { OnPosPostExecute = this.OnPosPostExecuteAsyncTask, ID = 0 }).Execute(_pedidoControle, _buscaProdutos);
        }
        #endregion

        /// <summary>
        /// Rebuilds the item list from _DTITENS on every call with a new adapter, so columns
        /// registered here reflect the current parameters. Does nothing when the list view is
        /// absent.
        /// </summary>
        private void CarregaListViewItens()
        {
            // Without the list view there is nothing to bind, so the empty-list message and the
            // search text are left untouched too.
            if (ltv_itens == null) { return; }
            
            // itens encontrados, atualiza a lista:
            ltv_itens.Adapter = new Ldx_ListAdapter(this, Resource.Layout.mn_listview_itensPedido, _DTITENS);
            (ltv_itens.Adapter as Ldx_ListAdapter).Customize = this.Customize;
            // define campos a serem exibidos em cada linha da lista.
            if (MDN_GlobalVars.ParametrosGlobais.IdfEmbalagemListaProdutos == "1" && !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSEMB", Resource.Id.txt_embalagemProduto);
            }

            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSITEM", Resource.Id.txt_descricaoProduto);

            // Columns are registered only when their flags are on. The package column needs option
            // "1" and no derivation, while description, internal code and negotiated quantity are
            // always bound.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeInformacaoProduto)
            {
                (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSINFO", Resource.Id.txt_informacaoProduto);
            }

            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("CDPRODINT", Resource.Id.txt_codigoProduto);
            
            // The SKU column is bound only when SKU search is enabled globally.
            if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
            {
                (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("CDSKU", Resource.Id.txt_SKUProduto);
            }

            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("QTDVND", Resource.Id.txt_quantidadeNegociada);

            // An empty result is explained differently: in NENHUM mode with the opening search
            // enabled, the user is asked to pick a filter rather than told that nothing was found.
            if (_DTITENS.RecordCount == 0)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfExibeBuscaProdAberturaPedido
                    && _buscaProdutos.TipoSelecao == EN_TipoSelecaoProduto.NENHUM)
                {
                    ShowToast("Selecione um filtro!", ToastLength.Short);
                }
                else
                {
                    ShowToast("Nenhum produto encontrado!", ToastLength.Short);
                }
                // The empty list is swapped for the empty-list text view so the screen does not
                // show a blank list.
                ltv_itens.Visibility = ViewStates.Gone;
                txv_listaVazia.Visibility = ViewStates.Visible;
            }
            else
            {
                // A non-empty result reports the count and restores the list view in place of the
                // empty-list text.
                ShowToast(_DTITENS.RecordCount + " produto(s) encontrado(s)", ToastLength.Short);
                ltv_itens.Visibility = ViewStates.Visible;
                txv_listaVazia.Visibility = ViewStates.Gone;
            }

            // The search box is cleared only when the search object requests it, which keeps the
            // typed text for refinements.
            if (_buscaProdutos.LimpaFiltro)
            {
                edt_busca.Text = "";
            }
        }

        /// <summary>
        /// Styles one list row: state colours, negotiated quantity, package, image, extra info and
        /// the similar-product button. Declared with new, so it hides the base class member of the
        /// same signature.
        /// </summary>
        private new void AplicaVisual(View view, Modelo.MDN_AplicacaoEstado estado, string codProduto, string descProduto, bool idfFrac, string codSKU, decimal quantidade, bool idfSimilar, string codSimilar)
        {
            TextView qtde_negociada = view.FindViewById<TextView>(Resource.Id.txt_quantidadeNegociada);
            ImageView ImageView = view.FindViewById<ImageView>(Resource.Id.imb_imagemProduto);
            ImageView Imbsimilar = view.FindViewById<ImageView>(Resource.Id.imb_similar);
            // Quantities at or below zero hide the quantity line entirely.
            const decimal ZERO = 0.0000m;

            view.FindViewById<View>(Resource.Id.lnl_codigoComDesc).SetBackgroundColor(estado.BackCor);
            view.FindViewById<TextView>(Resource.Id.txt_descricaoProduto).SetTextColor(estado.ForeCor);
            view.FindViewById<TextView>(Resource.Id.txt_codigoProduto).SetTextColor(estado.ForeCor);

            // Exibe quantidade negociada
            if (quantidade <= ZERO)
            {
                qtde_negociada.Visibility = ViewStates.Gone;
            }
            else
            {
                qtde_negociada.Visibility = ViewStates.Visible;
                // The text already bound from QTDVND is preferred unless it is blank or "0", in
                // which case the quantidade argument is used. It is formatted with thousands
                // grouping and 3 decimals for fractional products, otherwise 0.
                qtde_negociada.Text = "Quantidade: " + new Ldx_Object(qtde_negociada.Text.Trim() != "" && qtde_negociada.Text.Trim() != "0" ? qtde_negociada.Text.Trim() : quantidade.ToString()).DecimalFormatMilhar(idfFrac ? 3 : 0).AsString;
            }

            // The package line shows only under option "1" and when the row actually has package
            // text, so rows without a package leave no blank line.
            if (MDN_GlobalVars.ParametrosGlobais.IdfEmbalagemListaProdutos == "1" && view.FindViewById<TextView>(Resource.Id.txt_embalagemProduto).Text != "")
            {
                view.FindViewById<TextView>(Resource.Id.txt_embalagemProduto).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.txt_embalagemProduto).Visibility = ViewStates.Gone;
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeImagensListaProdutos)
            {
                // Two image masks are built from the product and SKU codes, one for the list and
                // one for the image panel. The last argument is true only when derivation is not
                // used.
                ControlaExibicaoImagemProduto(ImageView,
                    MD_GlobalVars.ObtemMascaraImagem(codProduto, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, codSKU),
                    MD_GlobalVars.ObtemMascaraImagem(codProduto, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, codSKU),
                    descProduto, !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao);
            }
            else
            {
                ImageView.Visibility = ViewStates.Gone;
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeInformacaoProduto)
            {
                view.FindViewById<TextView>(Resource.Id.txt_informacaoProduto).Visibility = ViewStates.Visible;
            }
            else
            {
                // Without the profile flag the info line is hidden even though no DSINFO column
                // was bound for it.
                view.FindViewById<TextView>(Resource.Id.txt_informacaoProduto).Visibility = ViewStates.Gone;
            }

            if (idfSimilar)
            {
                Imbsimilar.Visibility = ViewStates.Visible;
                // Removing the handler before adding it keeps recycled row views from firing the
                // similar-product click once per reuse.
                Imbsimilar.Click -= this.imb_similar_Click;
                Imbsimilar.Click += this.imb_similar_Click;
                // The row's product code travels in Tag, so the shared click handler knows which
                // product was tapped.
                Imbsimilar.Tag = codProduto;
            }
            else
            {
                Imbsimilar.Visibility = ViewStates.Gone;
            }
        }
    }
}
