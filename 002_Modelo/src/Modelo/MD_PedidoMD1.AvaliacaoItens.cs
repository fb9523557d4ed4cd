/*
 * Validates, recalculates and re-totals the items of an order stored in TMVSITE, and answers
 * related questions about the order through SQL queries. AvaliaItens is the main path: it rebuilds
 * each item row as an MD_PedidoItemMD1 and recalculates it, deletes items that fail a check and
 * logs them into a caller-supplied table, and clears discounts that exceed their limits through
 * ZeraDescontos. ZeraDescontos sets the shared flag_desconto field, which AvaliaItens reads and
 * resets at the end. AtualizaTotalizacoes then sums the item columns into the order header, calls
 * AtualizaValorFinal and persists the header. The other methods query linked bonus and gift
 * orders, commercial-policy relations and restricted-product limits, all keyed on the order code
 * passed through TextoSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Landix;

using Persistencia;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {

        /// <summary>
        /// Turns null into an empty string and doubles each single quote, so O'BRIEN becomes
        /// O''BRIEN. Every query in this class puts the result between single quotes.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns false with msgErro at the first failure. It also returns true with msgErro set
        /// when discounts were cleared, so callers must check msgErro even on success. DT must
        /// already have DSITEM and DSMOT columns, because each removed item is appended there with
        /// the reason for its removal.
        /// </summary>
        public bool AvaliaItens(ref string msgErro, bool idfAlterarPedido, bool validaPolitica, ref Ldx_DbDataTable DT)
        {
            MD_PedidoItemMD1 item;

            // Each row's CDPROD and CDDRV identify the item to load. CDCNPG supplies the item's
            // own payment condition when the profile selects conditions per item.
            string sql  = " SELECT CDPROD, CDDRV, CDTAB, CDCNPG " +
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' ";
            Ldx_DbDataTable itensTable = Persistencia.Conexao.Connection.SelectTable(sql);

            // An order with no items skips the loop but still goes through AtualizaTotalizacoes
            // below.
            if(itensTable.RecordCount > 0)
            {
                // The do/while runs its body before it calls Next, so the cursor must be on the
                // first row. The RecordCount guard above keeps the body from running on an empty
                // result.
                itensTable.First();
                do
                {
                    // The item gets its row's CDCNPG only when IdfLocalSelCondPgto is "1".
                    // Otherwise it gets "0", which the later per-item condition check treats as
                    // "no condition".
                    item = new MD_PedidoItemMD1(this, itensTable.FieldByName("CDPROD").AsString, itensTable.FieldByName("CDDRV").AsString, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? itensTable.FieldByName("CDCNPG").AsString : "0"));

                    // When price tables are chosen per item and the item's table is not available
                    // for this order's team, payment condition, payment form and branch, the table
                    // code is cleared before Recalcular runs.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM && !MD_CadTabelaPrecos.TabelaDisponivel(this, Equipe.Codigo, CondicaoPagamento.Codigo, FormaPagamento.Codigo, Filial.Codigo, item.CodTabelaPreco, item))
                        item.CodTabelaPreco = "";

                    // For a copied order with QTD_PADRAO_PEDIDO configured, the quantity is reset
                    // before recalculation so that the recalculated values use it.
                    if (idfPedidoCopiado && MDN_GlobalVars.ParametrosPerfil.IdfPreencheQtdPedidoCopiado == EN_PreencheQtdePedidoCopiao.QTD_PADRAO_PEDIDO)
                        item.AtualizaQuantidadeInicial(false);

                    // Aborts the whole evaluation. Items handled earlier in the loop keep any
                    // deletion or discount change already written by Delete or by ZeraDescontos'
                    // Update.
                    if (!item.Recalcular(true))
                    {
                        msgErro = "Não foi possível recalcular os valores do produto: " + item.Produto.Codigo + " - " + item.Produto.Descricao;
                        itensTable.Dispose();
                        return false;
                    }

                    // When an existing order is being altered, items are only recalculated. No
                    // removal or discount check runs.
                    if (!idfAlterarPedido)
                    {
                        // estoqueMedio is filled through ref by ValidaEstoqueMedioProduto so the
                        // removal reason can show it.
                        decimal estoqueMedio = 0m;
                        string motivo = "<INDEFINIDO>";
                        bool excluirItem = false;

                        // The checks run as an else-if chain, so only the first failing one sets
                        // motivo. For example, an inactive product with a zero table value is
                        // reported as "Produto inativo".
                        if (!item.Produto.ExisteCadastroProduto())
                        {
                            excluirItem = true;
                            motivo = "Produto não cadastrado na tabela de produtos";
                        }
                        else if (item.Produto.IdfInativo != "0")
                        {
                            excluirItem = true;
                            motivo = "Produto inativo";
                        }
                        else if (item.VlrTabela <= 0m)
                        {
                            excluirItem = true;
                            motivo = "Valor de tabela zerado";
                        }
                        else if (item.VlrVenda <= 0m)
                        {
                            excluirItem = true;
                            motivo = "Valor de venda menor que zero";
                        }
                        else if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas && item.DesUnidade != item.Produto.DesUnidade && !item.UnidadeAlternativa.ExisteCadastroUnidadeAlternativa())
                        {
                            excluirItem = true;
                            motivo = "Unidade alternativa (" + item.DesUnidade + ") não cadastrada";
                        }
                        else if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" && item.CondicaoPagamento.Codigo != "0" && !item.CondicaoPagamento.ExisteCadastroCondicaoPagamento())
                        {
                            excluirItem = true;
                            motivo = "Condição de pagamento (" + item.CondicaoPagamento.Codigo + ") não cadastrada";
                        }
                        else if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM && item.CodTabelaPreco != "0" && !MD_CadTabelaPrecos.ExisteCadastroTabelaPagamento(item.CodTabelaPreco, this, Equipe.Codigo, CondicaoPagamento.Codigo, FormaPagamento.Codigo, Filial.Codigo, item))
                        {
                            excluirItem = true;
                            motivo = "Tabela de preços (" + item.CodTabelaPreco + ") não cadastrada";
                        }
                        else if (!IdfOrcamento && MDN_GlobalVars.ParametrosPerfil.IdfValidaEstoqueMedio && !item.ValidaEstoqueMedioProduto(ref estoqueMedio))
                        {
                            excluirItem = true;
                            motivo = "Estoque médio (" + estoqueMedio.ToString() + ") indisponível";
                        }
                        else if (validaPolitica && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" && item.PoliticaComercial.Codigo != "0" && item.IdfStatusPoliticaComercial == EN_IdfStatusPoliticaComercial.ABERTA)
                        {
                            excluirItem = true;
                            motivo = "Política comercial aberta";
                        }

                        // A removed item is deleted from the database before it is logged into DT.
                        // A Delete count of zero or less stops the evaluation.
                        if (excluirItem)
                        {
                            if (item.Delete() <= 0)
                            {
                                msgErro = "Não foi possível excluir o item '" + item.Produto.Descricao .Trim() + "' do pedido!";
                                return false;
                            }

                            item.AtualizaSeqItensPosExclusao();

                            if (item.DeleteBrinde())
                            {
                                msgErro = "Não foi possível excluir o(s) brinde(s) do produro '" + item.Produto.Descricao .Trim() + "' do pedido!";
                                return false;
                            }

                            // The DSITEM value has the form "code - description", with " |
                            // derivation" appended when derivations are in use. For example: "123
                            // - PARAFUSO | AZUL".
                            DT.Append();

                            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                                DT.FieldByName("DSITEM").AsString = item.Produto.Codigo.Trim() + " - " + item.Produto.Descricao .Trim() + " | " + item.Produto.DescricaoDerivacao.Trim();
                            else
                                DT.FieldByName("DSITEM").AsString = item.Produto.Codigo.Trim() + " - " + item.Produto.Descricao .Trim();

                            // When the product description is blank, for instance for a product
                            // missing from the product table, the text set above is overwritten
                            // with the raw codes from the query row. For example: "123 | 01".
                            if (string.IsNullOrEmpty(item.Produto.Descricao.Trim()))
                            {
                                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                                    DT.FieldByName("DSITEM").AsString = itensTable.FieldByName("CDPROD").AsString + " | " + itensTable.FieldByName("CDDRV").AsString;
                                else
                                    DT.FieldByName("DSITEM").AsString = itensTable.FieldByName("CDPROD").AsString;
                            }

                            // The reason logged here comes from the first failing check in the
                            // chain above.
                            DT.FieldByName("DSMOT").AsString = motivo;

                            DT.Post();
                        }
                        else
                        {
                            // A positive PercDescAcres is a discount. A negative one is a
                            // surcharge and is handled in the block further below.
                            if (item.PercDescAcres > 0.0000m)
                            {
                                // When a global discount has been applied and the profile allows
                                // it on items, the profile maximum is the only limit checked. For
                                // example, with a maximum of 10 an item at 12 has its discounts
                                // cleared, while an item at 9 keeps them.
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteAplicarDescontoGlobalItensPedido && VlrDescontoGlobalAplicado > 0m)
                                {
                                    if (item.PercDescAcres > MDN_GlobalVars.ParametrosPerfil.PercMaximoDescontoGlobalItensPedido)
                                        ZeraDescontos(item);
                                }
                                else
                                {
                                    // The promotion check and the bonus check are separate ifs
                                    // from the limit chain that follows. Each of them can clear
                                    // the discounts on its own.
                                    if (item.IdfPromocao && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescPromocao)
                                        ZeraDescontos(item);

                                    // Under a payment condition of type "B", discounts are cleared
                                    // when the profile's bonus discount type is "0".
                                    if (item.Pedido.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao == "0")
                                        ZeraDescontos(item);

                                    // The limit comes from the item's policy, else from its
                                    // discount campaign, else from the item's own PercDescontoMax.
                                    // Exceeding the limit clears the discounts only when
                                    // IdfEstourarDescMaxItem is NAO.
                                    if (!item.PoliticaComercial.IsEmpty)
                                    {
                                        decimal percDescontoMaxPolitica = 0.0000m;

                                        // When BuscaPercDescontoMaxPO returns false, no policy
                                        // limit is applied to this item.
                                        if (item.PoliticaComercial.BuscaPercDescontoMaxPO(item.Produto, ref percDescontoMaxPolitica) && item.PercDescAcres > percDescontoMaxPolitica && MDN_GlobalVars.ParametrosPerfil.IdfEstourarDescMaxItem == EN_RegraEstouroDesconto.NAO)
                                            ZeraDescontos(item);
                                    }
                                    else if (!item.CampanhaDesconto.IsEmpty)
                                    {
                                        // The campaign limit starts at the item's own maximum. It
                                        // is replaced by the quantity tier matching the element's
                                        // quantity from QtdVendidaDoElemento plus this item's
                                        // QtdVenda, for example 40 + 10 = 50.
                                        decimal percDescontoMaxCampanha = item.PercDescontoMax;
                                        MD_CampanhaDescontoQuantidade faixaQuantidade = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(new MD_CampanhaDescontoElemento(item.CampanhaDesconto, item.ElementoCampanha.Codigo), item.ElementoCampanha.QtdVendidaDoElemento(item, false, null) + item.QtdVenda);

                                        if (!faixaQuantidade.IsEmpty)
                                            percDescontoMaxCampanha = faixaQuantidade.PercDescMax;

                                        if (item.PercDescAcres > percDescontoMaxCampanha && MDN_GlobalVars.ParametrosPerfil.IdfEstourarDescMaxItem == EN_RegraEstouroDesconto.NAO)
                                            ZeraDescontos(item);
                                    }
                                    else if (item.PercDescAcres > item.PercDescontoMax && MDN_GlobalVars.ParametrosPerfil.IdfEstourarDescMaxItem == EN_RegraEstouroDesconto.NAO)
                                    {
                                        ZeraDescontos(item);
                                    }
                                }
                            }

                            // Surcharges are stored as negative percentages, so the value is
                            // negated before it is compared with the positive PercAcrescimoMax.
                            // For example, -8 against a maximum of 5 gives 8 > 5, and the
                            // surcharge is cleared unless the profile allows exceeding it.
                            if (item.PercDescAcres < 0m)
                            {
                                if (item.IdfPromocao && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteAcrescPromocao)
                                    ZeraDescontos(item);

                                if (item.PercDescAcres * -1 > item.PercAcrescimoMax && !MDN_GlobalVars.ParametrosPerfil.IdfEstourarAcrescMaxItem)
                                    ZeraDescontos(item);
                            }
                        }
                    }
                }
                while (itensTable.Next()); 

                itensTable.Dispose();
            }

            // Totals are recomputed after every evaluation, whether or not any item was removed or
            // changed.
            if (!AtualizaTotalizacoes())
            {
                msgErro = "Não foi possível atualizar as totalizações do pedido!";
                return false;
            }

            // flag_desconto is reset here so that the next evaluation starts clean. The warning is
            // reported only outside alteration mode, and the method still returns true.
            if (!idfAlterarPedido && flag_desconto)
            {
                flag_desconto = false;
                msgErro = "ATENÇÃO! Houve alteração no(s) desconto(s) do(s) item(ns) do pedido!";
            }

            return true;
        }

        /// <summary>
        /// Lists in DT the CDPROD and CDDRV of every item whose price table is not available for
        /// the order's team, condition, form and branch. Unlike AvaliaItens, this runs regardless
        /// of the price table selection mode.
        /// </summary>
        public bool VerificaTabelaPrecoItens(ref Ldx_DbDataTable DT)
        {
            MD_PedidoItemMD1 item;

            string sql  = " SELECT CDPROD, CDDRV, CDTAB, CDCNPG " +
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' ";
            Ldx_DbDataTable itensTable = Persistencia.Conexao.Connection.SelectTable(sql);

            if (itensTable.RecordCount > 0)
            {
                itensTable.First();
                do
                {
                    item = new MD_PedidoItemMD1(this, itensTable.FieldByName("CDPROD").AsString, itensTable.FieldByName("CDDRV").AsString, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? itensTable.FieldByName("CDCNPG").AsString : "0"));

                    if (!MD_CadTabelaPrecos.TabelaDisponivel(this, Equipe.Codigo, CondicaoPagamento.Codigo, FormaPagamento.Codigo, Filial.Codigo, item.CodTabelaPreco, item))
                    {
                        DT.Append();
                        DT.FieldByName("CDPROD").AsString = item.Produto.Codigo;
                        DT.FieldByName("CDDRV").AsString  = item.Produto.CodDerivacao;
                        DT.Post();
                    }
                }
                while (itensTable.Next());
                itensTable.Dispose();
            }

            // Counts every row in DT, including rows it held before the call. Pass an empty table
            // if only this order's items should decide the result.
            if (DT.RecordCount > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Sets percDesconto as the discount of every item and recalculates each item, then
        /// re-totals the order. It stops at the first item that fails to recalculate, and items
        /// processed before that one keep their new discount.
        /// </summary>
        public bool AplicaPercentualDescontoGlobalItensPedido(ref string msgErro, decimal percDesconto)
        {
            MD_PedidoItemMD1 item;

            string sql = " SELECT CDPROD, CDDRV, CDTAB, CDCNPG "+
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' ";
           Ldx_DbDataTable itensTable = Persistencia.Conexao.Connection.SelectTable(sql);

            if (itensTable.RecordCount > 0)
            {
                itensTable.First();
                do
                {
                    item = new MD_PedidoItemMD1(this, itensTable.FieldByName("CDPROD").AsString, itensTable.FieldByName("CDDRV").AsString, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? itensTable.FieldByName("CDCNPG").AsString : "0"));

                    // As in AvaliaItens, an unavailable per-item price table is cleared before the
                    // item is recalculated.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM && !MD_CadTabelaPrecos.TabelaDisponivel(this, Equipe.Codigo, CondicaoPagamento.Codigo, FormaPagamento.Codigo, Filial.Codigo, item.CodTabelaPreco, item))
                        item.CodTabelaPreco = "";

                    // The discount is set before Recalcular so that the recalculated values
                    // include it.
                    item.AtualizaDesconto(percDesconto);

                    if (!item.Recalcular(true))
                    {
                        msgErro = "Não foi possível recalcular os valores do produto: " + item.Produto.Codigo + " - " + item.Produto.Descricao;
                        itensTable.Dispose();
                        return false;
                    }
                }
                while (itensTable.Next());
                itensTable.Dispose();
            }

            if (!AtualizaTotalizacoes())
            {
                msgErro = "Não foi possível atualizar as totalizações do pedido!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Raises flag_desconto only when at least one of the six percentages is nonzero, so an
        /// item that already has no discount does not trigger the warning in AvaliaItens. The item
        /// is then zeroed, its debit/credit value is recomputed and it is persisted with Update.
        /// </summary>
        private void ZeraDescontos(MD_PedidoItemMD1 item)
        {
            if (item.PercDescAcres != 0.0m)
                flag_desconto = true;

            if (item.PercCascata1 != 0.0m)
                flag_desconto = true;

            if (item.PercCascata2 != 0.0m)
                flag_desconto = true;

            if (item.PercCascata3 != 0.0m)
                flag_desconto = true;

            if (item.PercCascata4 != 0.0m)
                flag_desconto = true;

            if (item.PercCascata5 != 0.0m)
                flag_desconto = true;

            item.AtualizaDesconto(0);
            item.PercCascata1 = 0.00m;
            item.PercCascata2 = 0.00m;
            item.PercCascata3 = 0.00m;
            item.PercCascata4 = 0.00m;
            item.PercCascata5 = 0.00m;
            // Runs after all percentages are zero so that the debit/credit value reflects the
            // cleared discounts before Update writes the item.
            item.AtualizaValorDebitoCredito();
            item.Update();
        }

        /// <summary>
        /// Counts the distinct product groups the order would have if the given product were added.
        /// </summary>
        public int QuantidadeGruposProdutosNegociados(string codProduto, string codDerivacao)
        {
            int quantidade = 0;

            // UNION removes duplicate group codes, so with items in groups A and B a product in B
            // gives 2 and a product in C gives 3. COUNT skips null group codes.
            string sql = " SELECT COUNT(GR.TOTAL) AS TOTAL " +
                          "  FROM (SELECT PR.CDGRPR AS TOTAL "+
                          "        FROM TMVSITE ITE, "+
                          "             TMVOPROD PR "+
                          "        WHERE ITE.CDPROD = PR.CDPROD "+
                          "          AND ITE.CDDRV  = PR.CDDRV "+ 
                          "          AND ITE.CDPED  = '" + TextoSql(Codigo) + "' " +
                          "      UNION "+
                          "        SELECT PR.CDGRPR AS TOTAL "+
                          "        FROM TMVOPROD PR "+
                          "        WHERE PR.CDPROD = '" + TextoSql(codProduto) + "' " +
                          "          AND PR.CDDRV  = '" + TextoSql(codDerivacao) + "' " +
                          "    ) GR ";
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

            // Returns 0 when the reader has no row.
            if (!dr.IsEmpty)
            {
                quantidade = dr.FieldByName("TOTAL").AsInteger;
            }

            dr.Close();
            dr.Dispose();

            return quantidade;
        }

        /// <summary>
        /// Sums the item columns into the header fields in one aggregate query and persists the
        /// header. It returns true only when Update reports at least one affected row.
        /// </summary>
        public bool AtualizaTotalizacoes()
        {

            // IFNULL makes items with null values count as 0 instead of turning the whole sum
            // null.
            string sql = " SELECT SUM(IFNULL(IT.VLTOT,  0.0))  AS VLTOTAL,  " +
                         "        SUM(IFNULL(IT.VLDPAC,  0.0)) AS VLTOTALDESPAC, "+
                         "        SUM(IFNULL(IT.VLST,   0.0)) AS VLST,   "+
                         "        SUM(IFNULL(IT.VLIPI,  0.0)) AS VLIPI,    "+
                         "        SUM(IFNULL(IT.VLSBMG, 0.0)) AS VLSBMG,   "+
                         "        COUNT(IT.CDPROD)            AS ITTOTAL " +
                         " FROM TMVSITE IT " +
                         " WHERE IT.CDPED = '" + TextoSql(Codigo) + "' ";
            Ldx_DbDataTable itensTable = Persistencia.Conexao.Connection.SelectTable(sql);
            
			if (!itensTable.IsEmpty)
            {
                VlrPedido              = itensTable.FieldByName("VLTOTAL").AsDecimal;
                VlrTotDespAcessoria    = itensTable.FieldByName("VLTOTALDESPAC").AsDecimal;
                QtdTotalItens          = itensTable.FieldByName("ITTOTAL").AsInteger;
                VlrST                  = itensTable.FieldByName("VLST").AsDecimal;
                VlrIPI                 = itensTable.FieldByName("VLIPI").AsDecimal;

                // The margin is the margin column's sum as a percentage of the order value. For
                // example, 250 over 1000 gives 25.00. When VlrPedido is zero, the margin is left
                // unchanged so there is no division by zero.
                if (VlrPedido > 0.0m)
                {
                    PerMargemPedido = (itensTable.FieldByName("VLSBMG").AsDecimal / VlrPedido) * 100.00m;
                    PerMargemPedido = new Ldx_Object(PerMargemPedido).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }
                // Called after the sums are assigned because the final value is built from them.
                AtualizaValorFinal();
            }
            else
            {
                VlrPedido = 0m;
                VlrST = 0m;
                VlrIPI = 0m;
                QtdTotalItens = 0m;
                VlrFinal = 0m;
                PerMargemPedido = 0m;
            }

            itensTable.Dispose(); 
			
			return Update() > 0;
        }

        /// <summary>
        /// Computes VlrFinal from the header fields without persisting it, then refreshes the
        /// average price and average discount when the profile shows them.
        /// </summary>
        public void AtualizaValorFinal()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido && IdfTipoFrete == "0")
            {
                // Freight is always added here. For example, 1000 + 20 + 30 + 50 + 40 - 10 - 5
                // gives 1125.
                VlrFinal = VlrPedido + VlrTotDespAcessoria + VlrST + VlrIPI + VlrFrete - VlrDescontoPePedido - VlrDescontoComissaoVendedor;
            }
            else
            {
                // Freight is added when the global IdfFrete is "1" or "5" and subtracted for any
                // other value. With the same figures as above, subtracting it gives 1000 + 20 + 30
                // + 50 - 40 - 10 - 5 = 1045.
                bool idfAdicaoFrete = (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "1" || MDN_GlobalVars.ParametrosGlobais.IdfFrete == "5");
                VlrFinal = VlrPedido + VlrTotDespAcessoria + VlrST + VlrIPI + (idfAdicaoFrete ? VlrFrete : -VlrFrete) - VlrDescontoPePedido - VlrDescontoComissaoVendedor;
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed)
                CalculaPrecoMedio();

            if (MDN_GlobalVars.ParametrosPerfil.IdExiDescMedPed)
                DescMediPed = PercentualDescontoMedioPedido();
        }

        /// <summary>
        /// The average price is the order total minus the order-level discount, divided by the
        /// negotiated volume. For example, (1200 - 200) / 50 gives 20.
        /// </summary>
        public void CalculaPrecoMedio()
        {
            // Reset first so that a zero volume leaves the average at 0 instead of dividing by
            // zero.
            VlrPrecoMedio = 0.0000m;
            decimal volumeTotal = VolumeItensNegociados();

            decimal vlrTotal = ValorTotalDoPedido();

            if (volumeTotal > 0)
            {
                VlrPrecoMedio = (vlrTotal - VlrDescontoPePedido) / volumeTotal; 
            }
        }

        /// <summary>
        /// Refreshes only VlrST from the items and recomputes the final value. The header is not
        /// persisted.
        /// </summary>
        private void AtualizaValorST()
        {
            VlrST = 0m;

            string sql = " SELECT SUM(VLST) AS VLST "+
                          " FROM TMVSITE "+
                         " WHERE CDPED = '" + TextoSql(Codigo) + "' ";
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!dr.IsEmpty)
            {
                VlrST = dr.FieldByName("VLST").AsDecimal;
            }

            dr.Close();
            dr.Dispose();

            AtualizaValorFinal();
        }

        /// <summary>
        /// Same as AtualizaValorST, but for the IPI sum.
        /// </summary>
        private void AtualizaValorIPI()
        {
            VlrIPI = 0m;

            string sql = " SELECT SUM(VLIPI) AS VLIPI " +
                          " FROM TMVSITE " +
                         " WHERE CDPED = '" + TextoSql(Codigo) + "' ";
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!dr.IsEmpty)
            {
                VlrIPI = dr.FieldByName("VLIPI").AsDecimal;
            }

            dr.Close();
            dr.Dispose();

            AtualizaValorFinal();
        }

        /// <summary>
        /// Returns true and computes VlrMaxBonificacao when the profile limits bonuses by sales.
        /// The value stays 0 if the query returns no row.
        /// </summary>
        public bool ExisteValorMaximoBonificacao()
        {
            bool ret = false;

            // && binds tighter than ||, so this reads: "1", or "0" with IdfPedBonifSemVenda off.
            if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda == "1" ||
                MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda == "0" && !MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
            {
                ret = true;

                VlrMaxBonificacao = 0m;
                // Sums the client's item totals over orders whose payment condition type is N or G
                // and whose IDORCA and IDCTPE are '0'. With setting "1", the sum is narrowed to
                // the origin order below.
                string sql = " SELECT SUM(IT.VLTOT) AS TOTAL " +
                              " FROM TMVSITE IT " +
                              "      INNER JOIN TMVSCAB CB " +
                              "         ON (CB.CDPED = IT.CDPED) " +
                              "      INNER JOIN TMVOCNDPGTO CP " +
                              "        ON (CB.CDCNPG = CP.CDCNPG) "+
                             " WHERE CB.CDCL = '" + TextoSql(Cliente.Codigo) + "' " +
                             "    AND (CP.IDTPCN = 'N' OR CP.IDTPCN = 'G') " +
                             "   AND IDORCA = '0' " +
                             "   AND IDCTPE = '0' ";
                if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda == "1")
                    sql = sql + " AND IT.CDPED = '" + TextoSql(CodPedidoOrigem) + "' ";

                Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

                if (!dr.IsEmpty)
                {
                    decimal teste = 0.00m;

                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    {
                        teste = dr.FieldByName("TOTAL").DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    }
                    else
                    {
                        teste = dr.FieldByName("TOTAL").AsDecimal;
                    }
                    VlrMaxBonificacao = (teste) * (MDN_GlobalVars.ParametrosPerfil.PercMaxBonificacao / 100.00m);


                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    {
                        VlrMaxBonificacao = new Ldx_Object(VlrMaxBonificacao)
                                            .Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais)
                                            .AsDecimal;
                    }
                }

                dr.Close();
                dr.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Looks for an order whose CDPEBR points to this one. It returns its CDPED from the first
        /// row read, and leaves codPedidoBrinde untouched when there is none.
        /// </summary>
        public bool PossuiBrindeAmarrado(ref string codPedidoBrinde)
        {
            bool ret = false;

            string sql = " SELECT CDPED "+
                          " FROM TMVSCAB "+
                         " WHERE CDPEBR = '" + TextoSql(Codigo) + "' " +
                         "   AND IDCTPE = '0' ";
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!dr.IsEmpty)
            {
                codPedidoBrinde = dr.FieldByName("CDPED").AsString;
                ret = true;
            }
            dr.Close();
            dr.Dispose();

            return ret;
        }

        /// <summary>
        /// Same as PossuiBrindeAmarrado, but follows CDPDOR. The linked orders found here are the
        /// same ones ExcluiPedidosAmarrados deletes.
        /// </summary>
        public bool PossuiBonificacaoAmarrada(ref string codPedidoBonificacao)
        {
            bool ret = false;

            string sql = " SELECT CDPED "+
                          " FROM TMVSCAB "+
                         " WHERE CDPDOR = '" + TextoSql(Codigo) + "' "+
                         "   AND IDCTPE = '0' ";
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!dr.IsEmpty)
            {
                codPedidoBonificacao = dr.FieldByName("CDPED").AsString;
                ret = true;
            }
            dr.Close();
            dr.Dispose();

            return ret;
        }

        /// <summary>
        /// Deletes the items first, because the subquery finds them through the linked headers,
        /// which must still exist at that point.
        /// </summary>
        public bool ExcluiPedidosAmarrados()
        {
            string sql = " DELETE FROM TMVSITE " +
                          " WHERE CDPED IN (SELECT CDPED FROM TMVSCAB WHERE CDPDOR = '" + TextoSql(Codigo) + "') ";

            // Deleting zero items counts as success. The header delete, however, must remove at
            // least one row, so an order with no linked orders returns false.
            if (Persistencia.Conexao.Connection.Execute(sql) >= 0)
            {
                sql = " DELETE FROM TMVSCAB "+
                       " WHERE CDPDOR = '" + TextoSql(Codigo) + "' ";
                return Persistencia.Conexao.Connection.Execute(sql) > 0;
            }
            return false;
        }

        /// <summary>
        /// Queries the products the client has on invoices that are not in this order, and returns
        /// Select's result for that query.
        /// </summary>
        public bool SelecionaItensNaoNegociados()
        {
            string sql = "SELECT DISTINCT INF.CDPROD FROM TMVOPROD PRO" +
                          " INNER JOIN TMVOITNFS INF " +
                         "    ON (INF.CDPROD = PRO.CDPROD AND "+
                         "        INF.CDDRV  = PRO.CDDRV AND " +
                         "        INF.CDPROD NOT IN (SELECT ITE.CDPROD FROM TMVSITE ITE WHERE ITE.CDPED = '" + TextoSql(Codigo) + "' )) " +
                          " INNER JOIN TMVOCNFS CNF " +
                          "   ON (CNF.CDNF = INF.CDNF AND " +
                          "       CNF.CDCL = '" + TextoSql(Cliente.Codigo) + "') ";
            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Returns the quantity-weighted average discount of the order against table prices. For
        /// example, a table sum of 1000 and a sale sum of 900 give 10. The result is negative when
        /// items sell above the table price.
        /// </summary>
        public decimal PercentualDescontoMedioPedido()
        {
            string sql  = "SELECT SUM(VLTAB*QTDVND) AS SOMA FROM TMVSITE WHERE CDPED = '" + TextoSql(Codigo) + "' ";
            string sql2 = "SELECT SUM(VLVEND*QTDVND) AS SOMA FROM TMVSITE WHERE CDPED = '" + TextoSql(Codigo) + "' ";
            decimal somaVlTabela = Persistencia.Conexao.Connection.SelectTable(sql).FieldByName("SOMA").AsDecimal;
            decimal somaVlVenda  = Persistencia.Conexao.Connection.SelectTable(sql2).FieldByName("SOMA").AsDecimal;

            if (somaVlTabela > 0.0m)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    return Math.Round((((somaVlTabela - somaVlVenda) / somaVlTabela) * 100), MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);
                else
                    return (((somaVlTabela - somaVlVenda) / somaVlTabela) * 100);
            }
            return 0m; // Prevenir divisão por 0.
        }

        /// <summary>
        /// Moves the policy status of policy-linked items from '0' to '1'. An order with no such
        /// items still counts as success because Execute &gt;= 0 is accepted.
        /// </summary>
        public bool AtualizaStatusItensPolitica()
        {
            string sql = " UPDATE TMVSITE " +
                         "    SET IDSTPC  = '1' " +
                         "  WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                         "    AND CDPOCO <> '0' " +
                         "    AND IDSTPC = '0' ";
            return Persistencia.Conexao.Connection.Execute(sql) >= 0;
        }

        /// <summary>
        /// Queries the items of this order that carry a commercial policy code other than '0'.
        /// </summary>
        public bool ExistePoliticaRelacionadaPedido()
        {
            string sql = " SELECT ITE.CDPOCO " +
                          " FROM TMVSITE ITE " +
                         " WHERE ITE.CDPED = '" + TextoSql(Codigo) + "' "+
                         "      AND ITE.CDPOCO <> '0' ";
            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Like ExistePoliticaRelacionadaPedido, but only for policies whose IDTPPC is '1'.
        /// </summary>
        public bool ExistePoliticaTipoBrindeRelacionadaPedido()
        {
            string sql = " SELECT ITE.CDPOCO " +
                          "  FROM TMVSITE ITE "+
                          "      INNER JOIN TMVOPOCOMERCIAL POC " +
                          "      ON (ITE.CDPOCO = POC.CDPOCO) " +
                         "  WHERE ITE.CDPED  =  '" + TextoSql(Codigo) + "' " +
                         "    AND ITE.CDPOCO <> '0' " +
                         "    AND POC.IDTPPC =  '1' ";
            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Queries the policies on this order's items that are tied to the order's payment
        /// condition and have IDTDCO '0'.
        /// </summary>
        public bool ExistePoliticaRelacionadaCondPgto()
        {
            string sql = " SELECT POCOMERCIALCOND.CDPOCO " +
                          " FROM TMVOPOCOMERCIAL POCOMERCIAL INNER JOIN TMVOPOCOMERCIALCOND POCOMERCIALCOND ON " +
                          "                                  (POCOMERCIAL.CDPOCO = POCOMERCIALCOND.CDPOCO) " +
                          "                                 INNER JOIN TMVSITE ITE ON "+
                          "                                  (ITE.CDPOCO = POCOMERCIALCOND.CDPOCO) "+
                         " WHERE POCOMERCIAL.IDTDCO = '0' " +
                         "    AND POCOMERCIALCOND.CDCNPG = '" + TextoSql(CondicaoPagamento.Codigo) + "' "+
                         "    AND ITE.CDPED = '" + TextoSql(Codigo) + "' ";
            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Reports a conflict when an item tied to a policy other than the order's matches the
        /// order's policy by product and derivation, group, supplier, or family together with the
        /// family's supplier. The first match returns true.
        /// </summary>
        public bool ExisteConflitoEntrePoliticas()
        {
            string sql = " SELECT ITE.CDPROD, " +
                         "        ITE.CDDRV " +
                          "  FROM TMVSITE ITE " +
                         " WHERE ITE.CDPED  = '" + TextoSql(_codigo) + "' " +
                         "   AND ITE.CDPOCO <> '0' " +
                         "   AND ITE.CDPOCO <> '" + TextoSql(PoliticaComercial.Codigo) + "' ";

            MD_Produto produto;
            // The policy lists are read once before the loop and reused for every item row.
            List<MD_Produto> produtosPolitica     = PoliticaComercial.ProdutosPolitica;
            List<string>     gruposPolitica       = PoliticaComercial.GruposPolitica;
            List<string>     fornecedoresPolitica = PoliticaComercial.FornecedoresPolitica;
            List<MD_Familia> familiasPolitica     = PoliticaComercial.FamiliasPolitica;

            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dt.IsEmpty)
            {
                do
                {
                    produto = new MD_Produto(dt.FieldByName("CDPROD").AsString, dt.FieldByName("CDDRV").AsString);

                    foreach (MD_Produto p in produtosPolitica)
                    {
                        if (p.Codigo == produto.Codigo && p.CodDerivacao == produto.CodDerivacao)
                        {
                            dt.Dispose();
                            return true;
                        }
                    }

                    foreach (string grupoCodigo in gruposPolitica)
                    {
                        if (grupoCodigo == produto.Grupo.Codigo)
                        {
                            dt.Dispose();
                            return true;
                        }
                    }

                    foreach (string fornecedorCodigo in fornecedoresPolitica)
                        if (fornecedorCodigo == produto.Fornecedor.Codigo)
                        {
                            dt.Dispose();
                            return true;
                        }

                    foreach (MD_Familia f in familiasPolitica)
                        if (f.CodFamilia == produto.Familia.CodFamilia && f.Fornecedor.Codigo == produto.Familia.Fornecedor.Codigo)
                        {
                            dt.Dispose();
                            return true;
                        }

                }
                while (dt.Next());
            }

            dt.Dispose();

            return false;
        }

        /// <summary>
        /// Returns false when the value of restricted products under the order's policy exceeds
        /// PercMaxNRest percent of the value of its non-restricted products. Both results are also
        /// passed back through the ref parameters.
        /// </summary>
        private bool ValidaProdutosRestritivos(ref decimal _vlrTotalRestritivo, ref decimal _vlrMaxPermitido)
        {
            string sql = " SELECT SUM(ITE.VLVEND * ITE.QTDVND) AS VLR " +
                          " FROM TMVSITE ITE INNER JOIN TMVOPOCOMERCIALRESTRICAO RESTRICAO " +
                         "         ON (ITE.CDPROD = RESTRICAO.CDPROD AND " +
                         "             ITE.CDDRV  = RESTRICAO.CDDRV AND " +
                         "             ITE.CDPOCO  = RESTRICAO.CDPOCO ) "+
                         " WHERE ITE.CDPED = '" +  TextoSql(_codigo) + "' " +
                         "   AND ITE.CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!dr.IsEmpty)
            {
                _vlrTotalRestritivo = dr.FieldByName("VLR").Round(2).AsDecimal;
            }

            sql = "";
            sql = " SELECT SUM(ITE.VLVEND * ITE.QTDVND) AS VALOR " +
                   " FROM TMVSITE ITE INNER JOIN " +
                   "        TMVOPROD PROD ON " +
                   "                (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV) " +
                   " WHERE ITE.CDPED = '" + TextoSql(_codigo) + "' " +
                   "   AND ITE.CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' " +
                   "   AND NOT EXISTS ( SELECT 1 "+
                   "                     FROM TMVOPOCOMERCIALRESTRICAO RESTRICAO " +
                   "                    WHERE RESTRICAO.CDPROD = PROD.CDPROD " +
                   "                      AND RESTRICAO.CDDRV  = PROD.CDDRV " +
                   "                      AND RESTRICAO.CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' )";

            // The first reader is closed before the same variable is given the second query's
            // reader.
            dr.Close();
            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                // For example, a non-restricted value of 800 with a 25% limit gives a maximum of
                // 200, so a restricted total of 250 fails the check.
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    _vlrMaxPermitido = new Ldx_Object((dr.FieldByName("VALOR").AsDecimal * PoliticaComercial.PercMaxNRest / 100m)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                else
                    _vlrMaxPermitido = dr.FieldByName("VALOR").AsDecimal * PoliticaComercial.PercMaxNRest / 100m;
            }

            dr.Close();
            dr.Dispose();

            if (_vlrTotalRestritivo > _vlrMaxPermitido)
                return false;
            return true;
        }
    }
}
