/*
 * Runs the checks that decide whether an order may be closed, as a background task that stops at
 * each finding until the user answers. ValidaFechamento walks the order held in
 * `_acPedido._pedidoControle` through value, item, weight, credit, debit/credit balance, discount
 * and margin rules, using profile and global parameters. Each finding goes through PublishProgress
 * and Pause to OnProgressUpdate, which shows a dialog on the screen's thread. The dialog's buttons
 * call ContinuaExecucao to resume the next check or CancelaExecucao to remove promotional combos
 * and stop the task. OnPreExecute must create `_progressDialog` first, since every later step
 * shows or dismisses it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Modelo;

namespace Visao
{
    //**************************************************************************
    // Classe AC_PedidoMD1
    //
    // Implementacao de funcionalidades da atividade de pedido
    //**************************************************************************
    public partial class AC_PedidoMD1 : ACN_Base
    {
        /// <summary>
        /// Every member has an explicit, distinct value from 0 to 22, so a new member needs an
        /// unused number to leave the existing values unchanged.
        /// </summary>
        enum EN_RequestCode
        {
            BUSCA_PRODUTOS = 0,
            ITEM_PEDIDO = 1,
            CABECALHO = 2,
            RESUMO_PEDIDO_FECHAMENTO = 3,
            DESCONTO_PE_PEDIDO = 4,
            VALOR_FRETE_FOB = 5,
            RESUMO_PEDIDO_VISUALIZACAO = 6,
            POLITICA_COMERCIAL = 7,
            CATALOGO = 8,
            EMAIL_PEDIDO = 9,
            DESCONTO_COMISSAO_VENDEDOR = 10,
            LEGENDA_CORES = 11,
            ENDERECO_ENTREGA = 12,
            BUSCA_POR_VOZ = 13,
            EXIBE_CONFIGURACAO_CONEXAO = 14,
            EMAIL_ORCAMENTO = 15,
            CAMPANHA_DESCONTO = 16,
            DESCARGA_DSC_PENDENTE = 17,
			DESCARGA_DSC_GERAR = 18,
			PEDIDOS_MINIMIZADOS = 19,
            CARGA = 20,
            DESCONTO_GLOBAL = 21,
            SIMILAR = 22
        };

		/// <summary>
		/// Members have explicit values from 0 to 8; a new member needs an unused number for the
		/// same reason.
		/// </summary>
		private enum EN_IdAsyncTask
		{
			BUSCA_PRODUTOS = 0,
            FILTRO_PRODUTOS = 1,
            GERA_RESUMO = 2,
            EXCLUIR_PEDIDO = 3,
            FECHAR_PEDIDO = 4,
			GERA_RESUMO_FECHAMENTO = 5,
            CONSULTA_COMBOS = 6,
            INCENTIVO_DC = 7,
            GERA_RESUMO_PARTICIPACAO_CA = 8
		};

        #region AST_ValidaFechamentoExclusaoPedido
	
		private partial class AST_ValidaFechamentoExclusaoPedido : Ldx_AsyncTask<object, object[], bool>
		{
			/// <summary>
			/// The first element of every PublishProgress array, which selects the branch in
			/// OnProgressUpdate; the rest of the array depends on it: MENSAGEM carries type and
			/// text, ITENS_SUGERIDOS a table, ITENS_NAO_NEGOCIADOS nothing, APLICA_COMBO a list of
			/// codes, DESC_QUANT_RESUMO a message and a search filter.
			/// </summary>
			private enum EN_IdfProgressUpdate
			{
				MENSAGEM = 0,
				ITENS_SUGERIDOS = 1,
				ITENS_NAO_NEGOCIADOS = 2,
				APLICA_COMBO = 3,
                DESC_QUANT_RESUMO = 4
			};

			/// <summary>
			/// Runs on the task's thread; each ExibeMensagem call blocks here until the user
			/// answers, so checks run in the order written and a later one runs only after the
			/// earlier dialog resumed the task. MSG_WARNING resumes after the alert, MSG_ERROR ends
			/// in CancelaExecucao, MSG_REQUEST_PERMISSION asks yes or no.
			/// </summary>
			private void ValidaFechamento()
			{

                // Outcome is chosen in this order: a complement order only warns, then the profile
                // flag, then the order type (only when order types are shown), then the payment
                // form; if none allows it, the message is an error.
                if (_acPedido._pedidoControle.VlrPedido < _acPedido._pedidoControle.ValorMinimoParaFechamento())
                {
                    if (_acPedido._pedidoControle.IdfComplemento)
                        ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Valor do pedido abaixo do mínimo de " + new Ldx_Object(_acPedido._pedidoControle.ValorMinimoParaFechamento()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "!" + "\n\nComplemento do pedido permitido!");
                    else if (MDN_GlobalVars.ParametrosPerfil.IdfPedAbaixoVlrMin)
                        ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Valor do pedido abaixo do mínimo de " + new Ldx_Object(_acPedido._pedidoControle.ValorMinimoParaFechamento()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "!" + "\n\nFechamento permitido!");
                    else if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido && _acPedido._pedidoControle.TipoPedido.IdfPermitePedidoAbaixoMinimo)
                        ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Valor do pedido abaixo do mínimo de " + new Ldx_Object(_acPedido._pedidoControle.ValorMinimoParaFechamento()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "!" + "\n\nFechamento permitido!");
                    else if (_acPedido._pedidoControle.FormaPagamento.IdfPermitePedidoAbaixoMinimo)
                        ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Valor do pedido abaixo do mínimo de " + new Ldx_Object(_acPedido._pedidoControle.ValorMinimoParaFechamento()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "!" + "\n\nFechamento permitido!");
                    else
                        ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Valor do pedido abaixo do mínimo de " + new Ldx_Object(_acPedido._pedidoControle.ValorMinimoParaFechamento()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "!" + "\n\nFechamento não permitido!");
                }

				// Minimum items per group is checked only for payment-condition types "N", "G" and
				// "C".
				if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "N" ||
					_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "G" ||
					_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "C")
				{
					// Both arguments are passed by ref and filled by
					// NroMinimoItensDoGrupoAbaixoMinimo; the message may be set even when the call
					// returns false.
					string msg = "";
					// Starts as an empty table so the call always receives a non-null reference.
					Ldx_DbDataTable dtVrfItemGrupo = new Ldx_DbDataTable(new System.Data.DataTable());
					if (_acPedido._pedidoControle.IdfComplemento)
					{
						// For a complement order a shortfall only warns, and a message returned
						// with false is not shown.
						if (_acPedido._pedidoControle.NroMinimoItensDoGrupoAbaixoMinimo(ref msg, ref dtVrfItemGrupo))
							ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, msg);
					}
					else
					{
                        // For a regular order true means a blocking error; false with a non-blank
                        // message still shows it as a warning.
                        if (_acPedido._pedidoControle.NroMinimoItensDoGrupoAbaixoMinimo(ref msg, ref dtVrfItemGrupo))
                            ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, msg);
                        else if (msg != null && msg.Trim().Length > 0)
                            ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, msg);
					}
					// Disposes whatever table the by-ref call left in the variable.
					dtVrfItemGrupo.Dispose();
				}

				// When the profile allows orders below the payment condition's item minimum, this
				// check is skipped entirely.
				if (!MDN_GlobalVars.ParametrosPerfil.IdfPedItensAbaixoMinCondPag)
				{
					// Example: 3 items against a minimum of 5 gives an error for a regular order
					// and a warning for a complement.
					if (_acPedido._pedidoControle.QtdTotalItens < _acPedido._pedidoControle.CondicaoPagamento.QtdMinimaItens)
					{
						if (_acPedido._pedidoControle.IdfComplemento)
							ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Número de itens inferior ao mínimo da condição de pagamento de " + _acPedido._pedidoControle.CondicaoPagamento.QtdMinimaItens.ToString() + "!" + "\n\nComplemento do pedido permitido!");
						else
							ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Número de itens inferior ao mínimo da condição de pagamento de " + _acPedido._pedidoControle.CondicaoPagamento.QtdMinimaItens.ToString() + "!" + "\n\nFechamento não permitido!");
					}
				}

				// Same precedence as the value check: complement warns, the profile flag warns,
				// otherwise an error.
				if (_acPedido._pedidoControle.PesoTotalAbaixoPesoMinimo())
				{
					if (_acPedido._pedidoControle.IdfComplemento)
						ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Pedido com peso total abaixo do mínimo permitido de " + _acPedido._pedidoControle.CondicaoPagamento.PesoMinimo.ToString() + "Kg!" + "\n\nComplemento do pedido permitido!");
					else if (MDN_GlobalVars.ParametrosPerfil.IdfFechaPedAbaixoPesoMin)
						ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Pedido com peso total abaixo do mínimo permitido de " + _acPedido._pedidoControle.CondicaoPagamento.PesoMinimo.ToString() + "Kg!" + "\n\nFechamento permitido!");
					else
						ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Pedido com peso total abaixo do mínimo permitido de " + _acPedido._pedidoControle.CondicaoPagamento.PesoMinimo.ToString() + "Kg!" + "\n\nFechamento não permitido!");
				}

				// Suggested products and the per-order balance are checked only for types "N" and
				// "G".
				if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "N" ||
					_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "G")
				{
					// Products that were suggested but are not in the order; a non-empty table
					// makes the user choose between going back or continuing.
					Ldx_DbDataTable dtSugestao = _acPedido._pedidoControle.SelecionaProdutosSugeridosNaoNegociados();
					if (dtSugestao.RecordCount > 0)
						ValidaItensSugeridos(dtSugestao, 0);

                    // Disposed after ValidaItensSugeridos returns, that is, after the user has
                    // answered.
                    dtSugestao.Dispose();

                    // The per-order balance applies when the profile computes it per order, and
                    // for budgets only when the profile enables the balance for budgets.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_PEDIDO &&
                        (!_acPedido._pedidoControle.IdfOrcamento || MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc)) {
						MD_SaldoDebitoCredito saldo = new MD_SaldoDebitoCredito();
						decimal saldoCadastro = 0;

						// Budgets and orders use different calculations of the same balance.
						if (_acPedido._pedidoControle.IdfOrcamento && MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc) 
                            saldoCadastro = saldo.CalculaDebitoCreditoPedidoOrcamento(_acPedido._pedidoControle.Codigo);
                        else
							saldoCadastro = saldo.CalculaDebitoCreditoPedido(_acPedido._pedidoControle.Codigo);
						
						// A negative balance is reported according to IdfFechaPedidoDebito: "0"
						// blocks, "1" warns, and any other value shows nothing.
						if (saldoCadastro < 0)
						{
							if (MDN_GlobalVars.ParametrosPerfil.IdfFechaPedidoDebito == "0")
							{
								ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "O saldo de débito/crédito do pedido está negativo!" + "\n\nFechamento não permitido!");
							}
							else if (MDN_GlobalVars.ParametrosPerfil.IdfFechaPedidoDebito == "1")
							{
								ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "O saldo de débito/crédito do pedido está negativo!" + "\n\nFechamento permitido!");
							}
						}
					}
				}

				// Credit limit is checked for type "N" only when the profile does not already
				// check the payment condition at order start; "T" and "B" have their own branches
				// below.
				if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "N" && MDN_GlobalVars.ParametrosPerfil.IdfVerifCondPagInicioPed != "1")
				{
					// Budgets skip the credit check.
					if (!_acPedido._pedidoControle.IdfOrcamento)
					{
                        // Without table restrictions the limit is computed here; with them, the
                        // client's stored flag is used instead.
                        if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
						{
						    // A negative result means the limit is exceeded; the message then
						    // breaks it down into credit, open titles, orders and the resulting
						    // balance.
						    decimal limiteCredito = _acPedido._pedidoControle.Cliente.LimiteCredito();
						    if (limiteCredito < 0)
						    {
                                // The profile flag decides between a warning that continues and an
                                // error that stops.
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                                    ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Cliente com limite de crédito excedido!" + "\nFechamento permitido." + "\n\nValor do Crédito: " + new Ldx_Object(_acPedido._pedidoControle.Cliente.VlrCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTítulos em Aberto: " + new Ldx_Object(_acPedido._pedidoControle.Cliente.ValorTitulosAbertos()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTotal de Pedidos: " + new Ldx_Object(_acPedido._pedidoControle.Cliente.ValorPedidosVenda()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nSaldo: " + new Ldx_Object(limiteCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "");
                                else
                                    ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Cliente com limite de crédito excedido" + "\nFechamento não permitido." + "\n\nValor do Crédito: " + new Ldx_Object(_acPedido._pedidoControle.Cliente.VlrCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTítulos em Aberto: " + new Ldx_Object(_acPedido._pedidoControle.Cliente.ValorTitulosAbertos()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTotal de Pedidos: " + new Ldx_Object(_acPedido._pedidoControle.Cliente.ValorPedidosVenda()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nSaldo: " + new Ldx_Object(limiteCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "");
                            }
                        }
                        else if (_acPedido._pedidoControle.Cliente.IdfLimiteCreditoEstourado == "1")
                        {
                            // Permission request: yes resumes the checks, no cancels the task.
                            if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                            {
                                ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_REQUEST_PERMISSION, "Cliente com limite de crédito excedido.\nDeseja continuar?");
                            }
                            else
                            {
                                // Shown as MSG_ERROR, so the dialog's button cancels the task.
                                ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Proibido realizar pedido com limite de crédito do cliente excedido!");
                            }
                        }
					}
				}
				else if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "T")
				{
					// Only exchange type "1" is limited, by a maximum computed from the client.
					if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "1" && _acPedido._pedidoControle.VlrPedido > _acPedido._pedidoControle.Cliente.ValorMaximoPedidoTroca())
					{
						// PEDIDO COM VALOR MAIOR QUE O PERMITIDO NÃO PODE FECHAR
						ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Pedido de troca com valor acima do máximo permitido. Fechamento não permitido!");
					}
				}
				else if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "B")
				{
					// First limit comes from the profile; the check below, against a value
					// computed by the order, may also fire, so one order can get two messages.
					if (_acPedido._pedidoControle.VlrPedido > MDN_GlobalVars.ParametrosPerfil.VlrMaxBonificacao)
					{
                        // The profile flag turns an error into a warning that lets closing go on.
                        if(MDN_GlobalVars.ParametrosPerfil.IdfPedExcedVlrMaxERP)
                        {
                            // alerta junto informando que o fechamento é permitido
                            ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "Pedido de bonificação com valor acima do máximo permitido pelo ERP!" + "\n\nFechamento permitido.");
                        }
                        else
                        {
                            // Error: the dialog ends in CancelaExecucao.
                            ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Pedido de bonificação com valor acima do máximo permitido pelo ERP!" + "\n\nFechamento não permitido.");
                        }
					}

					// Applied only when the order reports that a computed maximum exists; always
					// an error.
					if (_acPedido._pedidoControle.ExisteValorMaximoBonificacao() && _acPedido._pedidoControle.VlrPedido > _acPedido._pedidoControle.VlrMaxBonificacao)
                        ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Pedido de bonificação com valor acima do máximo permitido de: " + new Ldx_Object(_acPedido._pedidoControle.VlrMaxBonificacao).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " calculado sobre vendas!" + "\n\nFechamento não permitido.");
				}

				// The per-seller debit limit applies to every type except "T" and only when a
				// positive maximum is set; zero turns it off.
				if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo != "T" &&
					MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR &&
					MDN_GlobalVars.ParametrosPerfil.VlrMaxDebitoPedido > 0)
				{
                    if (!_acPedido._pedidoControle.IdfOrcamento || MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc) { // Método e instanciamento dos saldos são diferentes entre pedido e orçamento.
                        // True only for a budget with the budget balance enabled; a plain order
                        // never adds budgets.
                        bool bSomaOrcamento = (_acPedido._pedidoControle.IdfOrcamento ? MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc : false);
                        // Debit for this order and the team of the order, computed by the
                        // activity's balance controller.
                        decimal debitoPedido = _acPedido._saldoControle.DebitoPedido(_acPedido._pedidoControle.Codigo, _acPedido._pedidoControle.Equipe.Codigo, bSomaOrcamento);

                        // With setting "1" the sign is flipped before comparing; example: -150
                        // becomes 150, which exceeds a maximum of 100.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "1")
                            debitoPedido = (debitoPedido * -1);

                        // Equality with the maximum is allowed; only a greater value is reported.
                        if (debitoPedido > MDN_GlobalVars.ParametrosPerfil.VlrMaxDebitoPedido)
                        {
                            // The profile flag decides between a warning and an error.
                            if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedVlrMaxDebito)
                                ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, "O saldo de débito/crédito do pedido está maior que o débito máximo permitido:" + "\n\nDébito máximo permitido: \n" + new Ldx_Object(MDN_GlobalVars.ParametrosPerfil.VlrMaxDebitoPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n\nDébito do pedido: \n" + new Ldx_Object(debitoPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n\nFechamento permitido!");
                            else
                                ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "O saldo de débito/crédito do pedido está maior que o débito máximo permitido:" + "\n\nDébito máximo permitido: \n" + new Ldx_Object(MDN_GlobalVars.ParametrosPerfil.VlrMaxDebitoPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n\nDébito do pedido: \n" + new Ldx_Object(debitoPedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n\nFechamento não permitido!");
                        }
                    }
				}

				// Discount by weight band runs for every type except "B" or "T" whose discount
				// type parameter is "2".
				if ((_acPedido._pedidoControle.CondicaoPagamento.IdfTipo != "B" && _acPedido._pedidoControle.CondicaoPagamento.IdfTipo != "T") ||
					(_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "2") ||
					(_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "T" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoTroca != "2"))
				{
					// The group name comes back in msgDesconto and is placed into the message.
					if (MDN_GlobalVars.ParametrosPerfil.IdfValidaDescFaixaPeso)
					{
						string msgDesconto = "";
						if (_acPedido._pedidoControle.PossuiGrupoDescontoForaFaixaPeso(ref msgDesconto))
						{
							ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, "Desconto máximo excedido para o grupo " + msgDesconto + "!" + "\n\nFechamento não permitido.");
						}
					}
				}

				// Volume discount is skipped only for type "B" with discount type "0".
				if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo != "B" ||
					(_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "0"))
				{
					// The message is shown only to profiles with view rights on the per-order
					// discount module.
					MDN_Direitos direitosDesconto = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.DESCONTO_PE_PEDIDO));
					if (direitosDesconto.View)
					{
						string msgDesconto = "";
						// Only a warning; the user continues after the alert.
						if (_acPedido._pedidoControle.ExisteDescontoVolume(ref msgDesconto))
						{
							ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, msgDesconto);
						}
					}
				}

                // Validar a margem mínima de produto por tabela.
                if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta && MDN_GlobalVars.ParametrosPerfil.IdfValidaMargemMinimaPrecificacao != "0")
                {
                    // Both are by-ref outputs of the margin check; clearProds starts true and the
                    // call may change it.
                    string erroMargem = "";
                    bool clearProds = true;

                    // False means some product is below the minimum margin.
                    if (!_acPedido._pedidoControle.ValidaMargemMinimaPrecificacaoPedido(ref erroMargem, ref clearProds))
                    {
                        // With clearProds still true the failure is only a warning, and the return
                        // skips the error message below.
                        if (clearProds)
                        {
                            ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_WARNING, erroMargem);
                            return;
                        }

                        // Otherwise the failure is an error and closing stops.
                        ExibeMensagem(Ldx_AsyncTask<object, object[], bool>.ENB_TipoMsgAsyncTask.MSG_ERROR, erroMargem);
                    }
                }
            }

			/// <summary>
			/// position is used only for the bounds check; the whole table is published and the
			/// user answers once for all rows.
			/// </summary>
			private void ValidaItensSugeridos(Ldx_DbDataTable DTSUG, int position)
			{
				if (position >= DTSUG.RecordCount)
					return;

				// Pause blocks until one of the suggested-items buttons resumes or cancels the
				// task.
				PublishProgress(new object[] { EN_IdfProgressUpdate.ITENS_SUGERIDOS, DTSUG });
				Pause();
			}

			/// <summary>
			/// Publishes with no payload; the dialog text is fixed in OnProgressUpdate.
			/// </summary>
			private void ValidaItensNaoNegociados()
			{
				PublishProgress(new object[] { EN_IdfProgressUpdate.ITENS_NAO_NEGOCIADOS });
				Pause();
			}

			/// <summary>
			/// The list goes to OnProgressUpdate, where the combos are applied on the screen's
			/// thread.
			/// </summary>
			private void ValidaAplicacaoComboPromocional(List<string> codCombosDisponiveis)
			{
				PublishProgress(new object[] { EN_IdfProgressUpdate.APLICA_COMBO, codCombosDisponiveis });
				Pause();
			}

			/// <summary>
			/// Shared path for every check's message; blocks the validation until the dialog is
			/// answered.
			/// </summary>
			private void ExibeMensagem(ENB_TipoMsgAsyncTask tipo, string msg)
			{
				PublishProgress(new object[] { EN_IdfProgressUpdate.MENSAGEM, tipo, msg });
				Pause();
			}

			/// <summary>
			/// Mostra na thread da tela o que a validação publicou; a tarefa segue parada até a
			/// resposta, que chama ContinuaExecucao ou CancelaExecucao.
			/// </summary>
			protected override void OnProgressUpdate(object[] values)
			{
				// Hidden while the dialog is open; ContinuaExecucao shows it again.
				_progressDialog.Dismiss();
				switch ((EN_IdfProgressUpdate)values[0])
				{
					case EN_IdfProgressUpdate.MENSAGEM:
						string msg = (string)values[2];
						switch ((ENB_TipoMsgAsyncTask)values[1])
						{
							// Confirmation: yes resumes, no cancels.
							case ENB_TipoMsgAsyncTask.CONFIRMAR_SIM:
							case ENB_TipoMsgAsyncTask.MSG_REQUEST_PERMISSION:
								Ldx_AlertDialog.Confirmar(msg, _acPedido, DFM_ASKOnConfirmClick, (s, e) => CancelaExecucao(), false);
								break;
							// Alert whose button resumes the task.
							case ENB_TipoMsgAsyncTask.ALERTA_CONTINUA:
							case ENB_TipoMsgAsyncTask.MSG_WARNING:
								Ldx_AlertDialog.Alerta(msg, _acPedido, DFM_ASKOnConfirmClick, false);
								break;
							// Alert whose button cancels the task.
							case ENB_TipoMsgAsyncTask.ALERTA_CANCELA:
								Ldx_AlertDialog.Alerta(msg, _acPedido, (s, e) => CancelaExecucao(), false);
								break;
							// Includes MSG_ERROR: the error dialog's button always cancels.
							default:
								Ldx_AlertDialog.Erro(msg, _acPedido, (s, e) => CancelaExecucao(), false);
								break;
						}
						break;
					// Yes returns to the order by cancelling; no resumes the checks.
					case EN_IdfProgressUpdate.ITENS_SUGERIDOS:
						Ldx_AlertDialog.Confirmar("Existe(m) " + ((Ldx_DbDataTable)values[1]).RecordCount + " produto(s) sugerido(s) não incluído(s) no pedido!\n\nDeseja voltar ao pedido para incluí-lo(s)?",
							_acPedido, DFM_ABITENSSUGERIDOSSIMOnClick, DFM_ABITENSSUGERIDOSNAOOnClick, false);
						break;
					// Yes opens the non-negotiated product selection and cancels; no resumes.
					case EN_IdfProgressUpdate.ITENS_NAO_NEGOCIADOS:
						Ldx_AlertDialog.Confirmar("Existem itens comprados em pedidos anteriores que não foram negociados neste pedido!\n\nDeseja visualizá-los?",
							_acPedido, DFM_ABSELPRODUTOSINEGOCIADOSSIMOnClick, DFM_ABSELPRODUTOSINEGOCIADOSNAOOnClick, false);
						break;
					case EN_IdfProgressUpdate.APLICA_COMBO:
						// Os combos são aplicados na ordem da lista (vários só quando o perfil permite);
						// sem aplicação, o pedido fecha sem combo.
						List<string> combos = (List<string>)values[1];
						// Starts true for a single combo or when the profile allows several; the
						// && stops calling AplicaComboPromocao after the first failure. Example:
						// two combos without the profile flag start false, none is applied, and
						// the list is shown as available.
						bool aplicado = combos.Count == 1 || MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido;
						foreach (string combo in combos)
							aplicado = aplicado && _acPedido._pedidoControle.AplicaComboPromocao(combo, combos);
						// Either alert resumes the task; the second also records that the order
						// closes without a combo.
						if (aplicado)
							Ldx_AlertDialog.Alerta("Combo promocional aplicado ao pedido: " + string.Join(", ", combos) + ".", _acPedido, DFM_ABMSGCOMBOONECONFIRMONECLICK, false);
						else
							Ldx_AlertDialog.Alerta("Combos promocionais disponíveis para o pedido: " + string.Join(", ", combos) + ".", _acPedido, DFM_ABMSGCOMBOSOnConfirmClick, false);
						break;
					case EN_IdfProgressUpdate.DESC_QUANT_RESUMO:
						// Sim: lista os produtos do resumo e volta ao pedido; Não: segue o fechamento.
						Ldx_AlertDialog.Confirmar((string)values[1] + "\n\nDeseja visualizar os produtos?", _acPedido, (s, e) =>
						{
							// Sets the selection type and the filter from values[2] before
							// starting the product search.
							_acPedido._buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.DESC_QUANT_RESUMO;
							_acPedido._buscaProdutos.FiltroBusca = (string)values[2];
							_acPedido.ExecutaAsyncTaskSelecionaProdutos();
							// Cancelled after the search starts, which also removes any applied
							// combo.
							CancelaExecucao();
						}, (s, e) => ContinuaExecucao(), false);
						break;
				}
			}

			/// <summary>
			/// Runs before the background work, so the progress dialog exists when OnProgressUpdate
			/// and the handlers use it.
			/// </summary>
			protected override void OnPreExecute()
			{
				// Stored in the task's field so later steps can show and dismiss the same dialog.
				_progressDialog = _acPedido.ProgressDialogShow("Aguarde...");
				_progressDialog.Show();
			}

			/// <summary>
			/// Ends the task on any path that stops closing; combos are removed first so a
			/// cancelled close leaves no promotional combo applied.
			/// </summary>
			private void CancelaExecucao()
			{
				_acPedido._pedidoControle.RemoveComboPromocional();
				_progressDialog.Dismiss();
				Cancel();
			}

			/// <summary>
			/// Shows the progress dialog again, then resumes the paused background work at the
			/// check after the current one.
			/// </summary>
			private void ContinuaExecucao()
			{
				_progressDialog.Show();
				Continue();
			}

			/// <summary>
			/// Yes for suggested items: stop closing so the user can add them.
			/// </summary>
			private void DFM_ABITENSSUGERIDOSSIMOnClick(object sender, System.EventArgs e)
			{
				CancelaExecucao();
			}

			/// <summary>
			/// No: keep checking.
			/// </summary>
			private void DFM_ABITENSSUGERIDOSNAOOnClick(object sender, System.EventArgs e)
			{
				ContinuaExecucao();
			}

			/// <summary>
			/// Resumes instead of cancelling after the error dialog.
			/// </summary>
			private void DFM_ERROFecharOnClick(object sender, System.EventArgs e)
			{
				ContinuaExecucao();
			}

			/// <summary>
			/// Used by warnings and by the yes button of permission requests.
			/// </summary>
			private void DFM_ASKOnConfirmClick(object sender, System.EventArgs e)
			{
				ContinuaExecucao();
			}

			/// <summary>
			/// Both answers of this dialog cancel.
			/// </summary>
			private void DFM_ABEXCLUSAOPEDORCSIMOnClick(object sender, System.EventArgs e)
			{
				CancelaExecucao();
			}

            /// <summary>
            /// Cancels as well, like the yes answer.
            /// </summary>
            private void DFM_ABEXCLUSAOPEDORCNAOOnClick(object sender, System.EventArgs e)
            {
                CancelaExecucao();
            }

            /// <summary>
            /// Yes stops closing.
            /// </summary>
            private void DFM_ABITENSNAONEGOCIADOSSIMOnClick(object sender, System.EventArgs e)
			{
				CancelaExecucao();
			}

			/// <summary>
			/// No resumes the checks.
			/// </summary>
			private void DFM_ABITENSNAONEGOCIADOSNAOOnClick(object sender, System.EventArgs e)
			{
				ContinuaExecucao();
			}

			/// <summary>
			/// Opens the selection of non-negotiated products, then cancels closing so the user
			/// works on them.
			/// </summary>
			private void DFM_ABSELPRODUTOSINEGOCIADOSSIMOnClick(object sender, System.EventArgs e)
			{
				_acPedido._buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.ITENS_NAO_NEGOCIADOS;
				_acPedido.ExecutaAsyncTaskSelecionaProdutos();
				CancelaExecucao();
			}

			/// <summary>
			/// No resumes the checks.
			/// </summary>
			private void DFM_ABSELPRODUTOSINEGOCIADOSNAOOnClick(object sender, System.EventArgs e)
			{
				ContinuaExecucao();
			}

			/// <summary>
			/// Records that no combo was applied before resuming.
			/// </summary>
			private void DFM_ABMSGCOMBOSOnConfirmClick(object sender, System.EventArgs e)
			{
				_msgAplicacaoCombo = "O pedido será fechado sem aplicação de combo promocional.";
				ContinuaExecucao();
			}

			/// <summary>
			/// Same result as the confirm button of this alert.
			/// </summary>
			private void DFM_ABMSGCOMBOSXOnCancelClick(object sender, System.EventArgs e)
			{
				_msgAplicacaoCombo = "O pedido será fechado sem aplicação de combo promocional.";
				ContinuaExecucao();
			}

			/// <summary>
			/// Combo applied; just resume.
			/// </summary>
			private void DFM_ABMSGCOMBOONECONFIRMONECLICK(object sender, System.EventArgs e)
			{
				ContinuaExecucao();
			}
		}

		#endregion
    }
}
