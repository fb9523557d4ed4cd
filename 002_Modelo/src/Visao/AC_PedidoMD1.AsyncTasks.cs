/*
 * Runs the order screen's background work: building a product list for a search mode, narrowing an
 * already loaded product table by typed text, and validating either the closing or the deletion of
 * an order, commercial policy or discount campaign. The two product tasks take their inputs from
 * the params array and return a filtered Ldx_DbDataTable. The validation task works on the
 * screen's shared _pedidoControle. It shows messages through ExibeMensagem and may publish
 * progress mid-run. It always dismisses _progressDialog before returning, whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Modelo;
using Visao;

namespace Visao
{
    public partial class AC_PedidoMD1 : ACN_Base
    {
        #region ASYNCTASK

        /// <summary>
        /// Builds the product list for the order screen. params[0] must be the MD_PedidoMD1 model
        /// and params[1] the ST_BuscaProdutos search settings.
        /// </summary>
        class AST_SelecionaProdutos : Ldx_AsyncTask<object, string, Ldx_DbDataTable>
        {
            /// <summary>
            /// The selection value is picked first, then the rows are either copied from the global
            /// item table or queried and then narrowed by a row condition.
            /// </summary>
            protected override Ldx_DbDataTable RunInBackground(object[] parametros)
            {
                var st_BuscaProd = (ST_BuscaProdutos)parametros[1];
                string filtro = "";
                // Each selection mode reads its value from a different ST_BuscaProdutos field. Any
                // mode not listed, BUSCA_COMPLETA included, leaves filtro as an empty string.
                if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.CODIGO
                    || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.DESCRICAO_INICIAL
                    || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.COD_SKU
                    || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.CARACTERISTICA_PRODUTO
                    || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.DESCRICAO_FABRICANTE_PRODUTO
                    || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.GRUPO_ITEM
                    || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.SUBGRUPO_ITEM
                    || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.DESC_QUANT_RESUMO)
                {
                    filtro = st_BuscaProd.FiltroBusca;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.GRUPO_PRODUTO
                         || st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.PRODUTO_SUGESTAO)
                {
                    // Group and suggestion modes both filter by group code.
                    filtro = st_BuscaProd.CodGrupo;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.EMBALAGEM)
                {
                    filtro = st_BuscaProd.Embalagem;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.FORNECEDOR)
                {
                    filtro = st_BuscaProd.Fornecedor;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.FAMILIA)
                {
                    filtro = st_BuscaProd.Familia;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.EMPRESA)
                {
                    filtro = st_BuscaProd.Empresa;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.CODIGO_FABRICANTE_PRODUTO)
                {
                    filtro = st_BuscaProd.CodFabricante;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.APLICACAO)
                {
                    filtro = st_BuscaProd.CodAplicacao;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.PRODUTO_SIMILAR)
                {
                    filtro = st_BuscaProd.CodSimilar;
                }
                else if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.COD_BARRAS_PRODUTO)
                {
                    filtro = st_BuscaProd.CodBarras;
                }

                var resultado = new Ldx_DbDataTable();
                string condicao = "";
                // The full search with no state restriction takes a shortcut: it reuses the
                // in-memory global item table instead of running SelecionaListaProdutos.
                if (st_BuscaProd.TipoSelecao == EN_TipoSelecaoProduto.BUSCA_COMPLETA
                    && st_BuscaProd.Estado == EN_EstadoAplicacao.NONE)
                {
                    resultado = MD_GlobalVars._DTITENSGLOBAL;
                    Ldx_DbDataReader dr_ItensBusca_Util;
                    ((MD_PedidoMD1)parametros[0]).FiltroProdutoInicializacao((MD_PedidoMD1)parametros[0], out dr_ItensBusca_Util);
                    // Clone copies only the columns, so dt_Itens starts empty with the same
                    // schema, and the global table itself is never changed.
                    DataTable dt_Itens = resultado.DataSource.Clone();
                    // An empty reader yields an empty table with that schema, because Next is only
                    // called once the first row is known to exist.
                    if (!dr_ItensBusca_Util.IsEmpty)
                    {
                        do
                        {
                            // Copies one row by position. For example, a reader value of 7 adds
                            // the values of row 7 of the global table.
                            dt_Itens.Rows.Add(resultado.DataSource.Rows[dr_ItensBusca_Util.DataSource.GetInt32(0)].ItemArray);
                        } while (dr_ItensBusca_Util.Next());
                    }
                    // The reader is closed and disposed before returning so its cursor is released
                    // on every path through the shortcut.
                    dr_ItensBusca_Util.Close();
                    dr_ItensBusca_Util.Dispose();
                    return new Ldx_DbDataTable(dt_Itens);
                }
                // All other cases query by the chosen value and mode. The state is passed as NONE
                // here, because state filtering is applied afterwards through the row condition.
                resultado = ((MD_PedidoMD1)parametros[0]).SelecionaListaProdutos(filtro, st_BuscaProd.TipoSelecao, EN_EstadoAplicacao.NONE);
                // Starts the row condition from the user's team rules for the requested state,
                // which can be empty.
                condicao = MDN_GlobalVars.Usuario.Equipe.CondicaoEstadoProduto(st_BuscaProd.Estado, false);
                // The text filter is joined with AND so it narrows the state condition instead of
                // widening it. If the team condition is empty, the condition is just the
                // parenthesized text clause.
                if (st_BuscaProd.Filtro != "")
                {
                    if (condicao != "")
                    {
                        condicao += " AND ";
                    }
                    // The profile can limit text search to the description alone.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfBuscaProdutoPelaDescricao)
                    {
                        condicao += "(DSITEM LIKE '%" + MD_GlobalVars.TrataFilterLike(st_BuscaProd.Filtro, "DSITEM") + "%')";
                    }
                    else
                    {
                        // Otherwise the clause ORs a contains-match on description and product
                        // code with exact matches on SKU and characteristic (each only when its
                        // global flag is on) and on both barcode columns. The code column is
                        // CDPRODINT when leading zeros are stripped and CDPROD when they are not.
                        condicao += "(DSITEM LIKE '%" + MD_GlobalVars.TrataFilterLike(st_BuscaProd.Filtro, "DSITEM") + "%' OR "
                            + (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " CDPRODINT " : " CDPROD ") + " LIKE '%"
                            + MD_GlobalVars.TrataFilterLike(st_BuscaProd.Filtro, (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " CDPRODINT " : " CDPROD ")) + "%' OR "
                            + (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU ? " CDSKU = '" + filtro + "' OR " : " ")
                            + (MDN_GlobalVars.ParametrosGlobais.IdfSelecionaProdutoCaracteristica ? " DSCRPR = '" + filtro + "' OR " : " ") + " CDBARP = '"
                            + Ldx_Object.TrataAspasSimples(st_BuscaProd.Filtro) + "' OR  CDBARC = '" + Ldx_Object.TrataAspasSimples(st_BuscaProd.Filtro) + "')";
                    }
                }
                // The condition is applied only when something was built, so an empty condition
                // returns the query result as it came back.
                if (condicao != "")
                {
                    resultado.Filter(condicao);
                }
                return resultado;
            }
        }

        /// <summary>
        /// Narrows an already loaded product table by typed text. params[0] is the text and
        /// params[1] is the table, which is filtered in place and returned as the same object.
        /// </summary>
        class AST_FiltraProdutos : Ldx_AsyncTask<object, string, Ldx_DbDataTable>
        {
            protected override Ldx_DbDataTable RunInBackground(object[] parametros)
            {
                // The text is passed through TrataAspasSimples before being placed inside quoted
                // filter literals.
                string filtro = Ldx_Object.TrataAspasSimples(parametros[0].ToString());
                // Asterisks and square brackets are removed, so the typed text carries no such
                // pattern characters into the LIKE clauses. For example, "a*[b]" becomes "ab".
                filtro = filtro.Replace("*", "")
                               .Replace("[", "")
                               .Replace("]", "");
                var dt_ItensBusca = (Ldx_DbDataTable)parametros[1];

                string condicao = "";
                if (filtro != "")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfBuscaProdutoPelaDescricao)
                    {
                        // When IdfTipoBusca is "2", the description clause has no leading %, so it
                        // matches descriptions that start with the text instead of containing it
                        // anywhere.
                        condicao = (MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "2" ? "DSITEM LIKE '" : "DSITEM LIKE '%") + MD_GlobalVars.TrataFilterLike(filtro, "DSITEM") + "%'";
                    }
                    else
                    {
                        // The code column always uses a contains-match, whatever the search type.
                        // The SKU and characteristic equalities are added by their flags, and the
                        // two barcode equalities are added only when IdfDinBuscaCodBarras is 0.
                        condicao = (MDN_GlobalVars.ParametrosGlobais.IdfTipoBusca == "2" ? "DSITEM LIKE '" : "DSITEM LIKE '%") + MD_GlobalVars.TrataFilterLike(filtro, "DSITEM") + "%' "
                        + (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " OR CDPRODINT " : " OR CDPROD ") + " LIKE '%"
                        + MD_GlobalVars.TrataFilterLike(filtro, (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " CDPRODINT " : " CDPROD ")) + "%' "
                        + (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU ? " OR CDSKU = '" + filtro + "' " : " ") + (MDN_GlobalVars.ParametrosGlobais.IdfSelecionaProdutoCaracteristica ? " OR DSCRPR = '" + filtro + "' " : " ") + (MDN_GlobalVars.ParametrosGlobais.IdfDinBuscaCodBarras == 0 ? " OR CDBARP = '" + filtro + "' OR  CDBARC = '" + filtro + "'" : " ");
                    }
                }
                else
                {
                    condicao = "";
                }
                // Filter is called even with an empty condition, so clearing the text is passed to
                // the table as an empty condition.
                dt_ItensBusca.Filter(condicao);
                return dt_ItensBusca;
            }
        }

        partial class AST_ValidaFechamentoExclusaoPedido : Ldx_AsyncTask<object, object[], bool>
        {
            /// <summary>
            /// Maps the roles used in this task onto the generic message kinds: confirmation, error
            /// that cancels, alert that continues, and serious error.
            /// </summary>
            private const ENB_TipoMsgAsyncTask TIPO_MSG_CONFIRMACAO = ENB_TipoMsgAsyncTask.CONFIRMAR_SIM;
            private const ENB_TipoMsgAsyncTask TIPO_MSG_ERRO = ENB_TipoMsgAsyncTask.ALERTA_CANCELA;
            private const ENB_TipoMsgAsyncTask TIPO_MSG_ALERTA = ENB_TipoMsgAsyncTask.ALERTA_CONTINUA;
            private const ENB_TipoMsgAsyncTask TIPO_MSG_ERRO_GRAVE = ENB_TipoMsgAsyncTask.ERRO_CANCELA;

            /// <summary>
            /// The screen whose _pedidoControle every step reads and changes.
            /// </summary>
            private AC_PedidoMD1 _acPedido;
            private Dialog _progressDialog;
            /// <summary>
            /// Collects text from the combo validation step. It is reset before each use because
            /// the field outlives a single run.
            /// </summary>
            private string _msgAplicacaoCombo;

            public AST_ValidaFechamentoExclusaoPedido(AC_PedidoMD1 acPedido)
            {
                _acPedido = acPedido;
            }
            /// <summary>
            /// The task ID chooses between deleting (EXCLUIR_PEDIDO) and closing. Deletion picks
            /// policy, campaign or plain order in that priority and asks for confirmation first.
            /// </summary>
            protected override bool RunInBackground(object[] @params)
            {
                if (ID == (int)EN_IdAsyncTask.EXCLUIR_PEDIDO)
                {
                    if (_acPedido._pedidoControle.IsPoliticaComercial)
                        ExcluirPolitica(exibeConfirmacao: true);
                    else if (_acPedido._pedidoControle.IsCampanhaDesconto)
                        ExcluirCampanha(exibeConfirmacao: true);
                    else
                        ExcluirPedido(exibeConfirmacao: true);

                }
                else
                {
                    // For orders whose payment condition type is "N", client restrictions are
                    // checked first when the profile asks for it. Only an INVALIDADO result stops
                    // the closing.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfVerifCondPagInicioPed == "1" &&
                        _acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "N")
                    {
                        string msg = null;
                        EN_ResultadoValidacao resultadoValidacao = _acPedido._pedidoControle.ValidaRestricoesClienteAberturaPedido(ref msg);
                        if (!ExibeResultadoValidacao(resultadoValidacao, msg))
                        {
                            _progressDialog.Dismiss();
                            return false;
                        }
                    }
                    // A commercial policy with no negotiated items only asks whether to leave, and
                    // also removes the linked gift order for BRINDE policies. With items, a failed
                    // validation alerts and returns false before any status update.
                    if (_acPedido._pedidoControle.IsPoliticaComercial)
                    {
                        if (!_acPedido._pedidoControle.PossuiItemNegociadoPolitica())
                        {
                            ExibeMensagem(TIPO_MSG_CONFIRMACAO, "Não existem itens incluídos nesta política comercial.\n\nDeseja sair desta política comercial?");
                            if (_acPedido._pedidoControle.PoliticaComercial.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.BRINDE)
                                if (!_acPedido._pedidoControle.RemovePedidoBrinde())
                                    ExibeMensagem(TIPO_MSG_ERRO, "Não foi possível excluir o pedido de brinde relacionado à essa política!");
                        }
                        else
                        {
                            string msgRetorno = "";
                            if (!_acPedido._pedidoControle.ValidaFechamentoPoliticaComercial(ref msgRetorno))
                            {
                                ExibeMensagem(TIPO_MSG_ALERTA, msgRetorno);
                                _progressDialog.Dismiss();
                                return false;
                            }
                            else if (!_acPedido._pedidoControle.AtualizaStatusItensPolitica())
                                ExibeMensagem(TIPO_MSG_ERRO, "Não foi possível fechar a política comercial!");
                        }
                    }
                    else if (_acPedido._pedidoControle.IsCampanhaDesconto)
                    {
                        // The campaign flow mirrors the policy flow but has no gift order step.
                        if (!_acPedido._pedidoControle.PossuiItemNegociadoCampanha())
                        {
                            ExibeMensagem(TIPO_MSG_CONFIRMACAO, "Não existem itens incluídos nesta campanha de desconto.\n\nDeseja sair desta campanha de desconto?");
                        }
                        else
                        {
                            string msgRetorno = "";
                            if (!_acPedido._pedidoControle.ValidaFechamentoCampanhaDesconto(ref msgRetorno))
                            {
                                ExibeMensagem(TIPO_MSG_ALERTA, msgRetorno);
                                _progressDialog.Dismiss();
                                return false;
                            }
                            else if (!_acPedido._pedidoControle.AtualizaStatusItensCampanha())
                                ExibeMensagem(TIPO_MSG_ERRO, "Não foi possível fechar a campanha de desconto!");
                        }
                    }
                    else
                    {
                        string msgRetorno = "";
                        // A plain order with no items is confirmed once and then deleted without a
                        // second prompt. It returns true early, so the catalog update below is
                        // skipped.
                        if (!_acPedido._pedidoControle.PossuiItemNegociado())
                        {
                            ExibeMensagem(TIPO_MSG_CONFIRMACAO, "Não existem itens neste pedido!\n\nDeseja excluir o pedido?");
                            ExcluirPedido(exibeConfirmacao: false);
                            _progressDialog.Dismiss();
                            return true;
                        }

                        string pcValores = "";
                        // When a quantity-discount summary applies, its message and percentage
                        // values are published with the DESC_QUANT_RESUMO marker. Pause is called
                        // right after, before the remaining closing steps.
                        if (_acPedido._pedidoControle.VerificaMensagemResumoDescQuant(ref msgRetorno, ref pcValores))
                        {
                            PublishProgress(new object[] { EN_IdfProgressUpdate.DESC_QUANT_RESUMO, msgRetorno, pcValores });
                            Pause();
                        }

                        // Only in display mode "3" are items bought in earlier orders but missing
                        // from this one checked. When there are none, the task shows an alert and
                        // keeps going.
                        if (MDN_GlobalVars.ParametrosGlobais.IdfExibeVendasAnterioresCli == "3")
                        {
                            if (_acPedido._pedidoControle.SelecionaItensNaoNegociados())
                                ValidaItensNaoNegociados();
                            else
                                ExibeMensagem(TIPO_MSG_ALERTA,
                                    "Não existem itens negociados em pedidos anteriores ou todos os itens comprados em pedidos anteriores foram negociados!");
                        }

                        #region Aplicação de Combo Promocional

                        // AplicaComboPromocional fills this list by reference with the product
                        // identifiers that are then passed to the combo validation.
                        var lstProdutosIdf = new List<string>();

                        if (_acPedido._pedidoControle.AplicaComboPromocional(ref lstProdutosIdf))
                        {
                            // Cleared first so that a message collected in an earlier run is not
                            // shown again; the alert appears only if the validation leaves text
                            // here.
                            _msgAplicacaoCombo = "";
                            ValidaAplicacaoComboPromocional(lstProdutosIdf);
                            if (_msgAplicacaoCombo != string.Empty)
                                ExibeMensagem(TIPO_MSG_ALERTA, _msgAplicacaoCombo);
                        }

                        #endregion

                        // Totals are refreshed after combos may have changed the items and before
                        // the incentive check, which works on the order as it now stands.
                        _acPedido._pedidoControle.AtualizaTotalizacoes();

                        // Quotes never receive an incentive. Otherwise, when one applies, its
                        // message is confirmed and the incentive value is recalculated from the
                        // stored order code.
                        if (!_acPedido._pedidoControle.IdfOrcamento && _acPedido._pedidoControle.AplicaIncentivo(ref msgRetorno))
                        {
                            ExibeMensagem(TIPO_MSG_CONFIRMACAO, msgRetorno);
                            _acPedido._pedidoControle.VlrIncentivo = MD_Incentivo.CalculaIncentivoPedido(_acPedido._pedidoControle.Codigo);
                        }

                        ValidaFechamento();

                    }
                    // Runs for all three closing branches: policy, campaign and regular order.
                    MD_Catalogo.AtualizaProdutosNegociados(_acPedido._pedidoControle.Codigo);
                }
                _progressDialog.Dismiss();
                return true;
            }

            /// <summary>
            /// Shows the message that matches the validation result and reports whether closing may
            /// go on. Only INVALIDADO returns false; VALIDADO and any unlisted value return true
            /// without showing anything.
            /// </summary>
            private bool ExibeResultadoValidacao(EN_ResultadoValidacao resultadoValidacao, string msg)
            {
                switch (resultadoValidacao)
                {
                    case EN_ResultadoValidacao.ALERTA:
                        ExibeMensagem(TIPO_MSG_ALERTA, msg);
                        return true;
                    case EN_ResultadoValidacao.CONFIRMA:
                        ExibeMensagem(TIPO_MSG_CONFIRMACAO, msg);
                        return true;
                    case EN_ResultadoValidacao.INVALIDADO:
                        ExibeMensagem(TIPO_MSG_ERRO_GRAVE, msg);
                        return false;
                    case EN_ResultadoValidacao.VALIDADO:
                        return true;
                    default:
                        return true;
                }
            }

            /// <summary>
            /// Removes the policy's items and, for BRINDE policies, also the linked gift order.
            /// Each failure shows a serious error message.
            /// </summary>
            private void ExcluirPolitica(bool exibeConfirmacao)
            {
                if (exibeConfirmacao)
                {
                    ExibeMensagem(TIPO_MSG_CONFIRMACAO, "Tem certeza que deseja cancelar a política comercial?");
                }

                if (!_acPedido._pedidoControle.RemoveItensPoliticaComercial())
                    ExibeMensagem(TIPO_MSG_ERRO_GRAVE, "Não foi possível excluir os itens relacionados a esta política!");

                if (_acPedido._pedidoControle.PoliticaComercial.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.BRINDE)
                    if (!_acPedido._pedidoControle.RemovePedidoBrinde())
                        ExibeMensagem(TIPO_MSG_ERRO_GRAVE, "Não foi possível excluir o pedido de brinde relacionado à essa política!");
            }

            /// <summary>
            /// Removes the campaign's items and shows a serious error message if that fails.
            /// </summary>
            private void ExcluirCampanha(bool exibeConfirmacao)
            {
                if (exibeConfirmacao)
                {
                    ExibeMensagem(TIPO_MSG_CONFIRMACAO, "Tem certeza que deseja cancelar a campanha de desconto?");
                }

                if (!_acPedido._pedidoControle.RemoveItensCampanhaDesconto())
                    ExibeMensagem(TIPO_MSG_ERRO_GRAVE, "Não foi possível excluir os itens relacionados a esta campanha!");
            }

            /// <summary>
            /// Deletes the current order. Callers pass false when the user has already confirmed
            /// elsewhere, as in the empty-order path.
            /// </summary>
            private void ExcluirPedido(bool exibeConfirmacao)
            {
                if (exibeConfirmacao)
                {
                    ExibeMensagem(TIPO_MSG_CONFIRMACAO, "Tem certeza que deseja excluir o pedido?");
                }

                // The bonus-order checks cover only real orders, not quotes, with payment
                // condition type "N" or "G".
                if (!_acPedido._pedidoControle.IdfOrcamento)
                {
                    if (_acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "N" || _acPedido._pedidoControle.CondicaoPagamento.IdfTipo == "G")
                    {
                        // When bonus orders are tied to sales, any tied bonus order is named in
                        // the confirmation and deleted along with this one. The deletion is logged
                        // with its code.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda != "0")
                        {
                            string codPedidoBonifAmarrada = "";
                            if (_acPedido._pedidoControle.PossuiBonificacaoAmarrada(ref codPedidoBonifAmarrada))
                            {
                                ExibeMensagem(TIPO_MSG_CONFIRMACAO, "O pedido de bonificação " + codPedidoBonifAmarrada + " amarrado a este pedido também será excluído!" + "\n\n" + "Deseja realmente excluir este pedido?");
                                if (!_acPedido._pedidoControle.ExcluiPedidosAmarrados())
                                {
                                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "ERRO PEDIDO AMARRADO: " + codPedidoBonifAmarrada);
                                    ExibeMensagem(TIPO_MSG_ERRO_GRAVE, "Não foi possível excluir o pedido amarrado a este pedido!");
                                }
                                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDO AMARRADO: " + codPedidoBonifAmarrada);
                            }
                        }
                        else if (!MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda && _acPedido._pedidoControle.Cliente.PossuiTipoPedido("'B'", true, _acPedido._pedidoControle.Codigo))
                        {
                            // When the profile does not allow bonus orders without a sale, a
                            // client who already has a type 'B' order gets an error message. The
                            // type is passed already wrapped in single quotes.
                            ExibeMensagem(TIPO_MSG_ERRO, "Este cliente possui um pedido de bonificação!" + "\n\n" + "Não é permitido excluir o pedido de venda.");
                        }
                    }
                }

                // Any gift order linked to this order is removed first, and the failure is logged
                // with the order code before the error is shown.
                if (!_acPedido._pedidoControle.RemovePedidoBrinde())
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "ERRO PEDIDO: " + _acPedido._pedidoControle.Codigo);
                    ExibeMensagem(TIPO_MSG_ERRO_GRAVE, "Não foi possível excluir o pedido de brinde relacionado à este pedido!");
                }
                // Deletes the order itself. Both the failure and the final result are written to
                // the PEDIDO module log under the order code.
                if (!_acPedido._pedidoControle.Excluir())
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "ERRO PEDIDO: " + _acPedido._pedidoControle.Codigo);
                    ExibeMensagem(TIPO_MSG_ERRO_GRAVE, "Não foi possível excluir o pedido!");
                }
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDO: " + _acPedido._pedidoControle.Codigo);
            }
        }
        #endregion
    }
}
