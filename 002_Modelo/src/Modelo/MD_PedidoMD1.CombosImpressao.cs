/*
 * Finds which promotional combos an order qualifies for, applies or removes their prices, builds
 * an incentive message and prints a 42-column order summary. Eligibility sums the order's items
 * against each combo's quantity and value ranges, and every allied combo of a candidate must also
 * fall inside its own range. When several combos per order are allowed, each item is given to the
 * qualifying combo with the largest discount for it. Applying a combo rewrites each item's prices,
 * clears its other discounts and saves it. Removing a combo recalculates the same items. Totals
 * are refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Landix;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        //
        // verifica se pergunta ao usuario se inicia selecao na tela de pedido ou 
        // na tela de itens com as vendas anteriores do cliente
        //
        public bool IniciaSelecaoComVendasAnteriores()
        {
            // With items already in the order, only setting "1" asks; setting "2" asks only while
            // the order is still empty, and any other value never asks.
            if (QtdTotalItens > 0)
            {
                return MDN_GlobalVars.ParametrosGlobais.IdfExibeVendasAnterioresCli == "1";
            }
            else
            {
                return MDN_GlobalVars.ParametrosGlobais.IdfExibeVendasAnterioresCli == "1" ||
                       MDN_GlobalVars.ParametrosGlobais.IdfExibeVendasAnterioresCli == "2";
            }
        }

        //
        // aplica a compra casada do cliente
        //
        public bool AplicaComboPromocional(ref List<string> codCombosDisponiveis)
        {
            // These flags live outside the loop, so values from one row carry into the next.
            // fxQtdOk and fxVlrOk are read only when their tem flag is true, and that flag is set
            // on the same row, so a carried value never decides a row.
            bool temFxQtd = false;
            bool temFxVlr = false;
            bool fxQtdOk = false;
            bool fxVlrOk = false;

            // Combos are looked for only under rule "1". Otherwise the list passed in is kept as
            // it is, apart from the narrowing step below.
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "1")
            {
                // Only payment condition types N, G and C take part; for any other type no combo
                // is looked up.
                if (CondicaoPagamento.IdfTipo == "N" || CondicaoPagamento.IdfTipo == "G" ||
                    CondicaoPagamento.IdfTipo == "C")
                {
                    // The first half covers item-based combos (IDECOM 0) through the combo item
                    // table; the second covers group-based combos (IDECOM 1) through product
                    // groups. Each half sums per combo the sold quantity and quantity times sale
                    // price of the matching order items. Example: order holds A qty 3 at 10 and B
                    // qty 2 at 5, both in the combo, so QTDTOTNEG = 5 and VLRTOTNEG = 40. The
                    // inner join drops combos with no matching item. ORDER BY sorts the union by
                    // highest starting quantity, then value.
                    string sql = " SELECT CBC.CDCBPR AS CDCBPR, " +
                                 "        CBC.DSCBPR AS DSCBPR, " +
                                 "        CBC.QTINIC AS QTINIC, " +
                                 "        CBC.QTFINA AS QTFINA, " +
                                 "        IFNULL(SUM(ITE.QTDVND), 0) AS QTDTOTNEG, " +
                                 "        CBC.VLINIC AS VLINIC, " +
                                 "        CBC.VLFINA AS VLFINA, " +
                                 "        IFNULL(SUM(ITE.QTDVND * ITE.VLVEND), 0) AS VLRTOTNEG, " +
                                 "        CBC.IDECOM AS IDECOM " +
                                 "   FROM TMVOCOMBPROM CBC " +
                                 "      INNER JOIN TMVOITCOMBPROM ITC " +
                                 "         ON (ITC.CDCBPR = CBC.CDCBPR) " +
                                 "      INNER JOIN TMVSITE ITE " +
                                 "         ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                                 "             ITE.CDPROD = ITC.CDPROD AND " +
                                 "             ITE.CDDRV  = ITC.CDDRV) " +
                                 " WHERE IDECOM = '0' " +
                                 " GROUP BY CBC.CDCBPR " +
                                 " UNION " +
                                 " SELECT CBC.CDCBPR AS CDCBPR, " +
                                 "        CBC.DSCBPR AS DSCBPR, " +
                                 "        CBC.QTINIC AS QTINIC, " +
                                 "        CBC.QTFINA AS QTFINA, " +
                                 "        IFNULL(SUM(ITE.QTDVND), 0) AS QTDTOTNEG, " +
                                 "        CBC.VLINIC AS VLINIC, " +
                                 "        CBC.VLFINA AS VLFINA, " +
                                 "        IFNULL(SUM(ITE.QTDVND * ITE.VLVEND), 0) AS VLRTOTNEG, " +
                                 "        CBC.IDECOM AS IDECOM " +
                                 "   FROM TMVOCOMBPROM CBC " +
                                 "      INNER JOIN TMVOGRPRCOMBPROM GRC " +
                                 "         ON (GRC.CDCBPR = CBC.CDCBPR) " +
                                 "      INNER JOIN TMVOPROD PRO " +
                                 "         ON (PRO.CDGRPR = GRC.CDGRPR) " +
                                 "      INNER JOIN TMVSITE ITE " +
                                 "         ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                                 "             ITE.CDPROD = PRO.CDPROD AND " +
                                 "             ITE.CDDRV  = PRO.CDDRV) " +
                                 " WHERE IDECOM = '1' " +
                                 " GROUP BY CBC.CDCBPR " +
                                 " ORDER BY CBC.QTINIC DESC, CBC.VLINIC DESC ";

                    Ldx_DbDataTable vDtFaixas = Persistencia.Conexao.Connection.SelectTable(sql);

                    if (!vDtFaixas.IsEmpty)
                    {
                        // The do/while reads the current row before calling Next, which relies on
                        // the empty check just above.
                        do
                        {
                            // A range counts as set when either bound is non-zero. A combo with
                            // all four bounds at zero fits none of the three accepted cases below,
                            // so it is skipped.
                            temFxQtd = ((vDtFaixas.FieldByName("QTINIC").AsDecimal != 0) ||
                                        (vDtFaixas.FieldByName("QTFINA").AsDecimal != 0));
                            temFxVlr = ((vDtFaixas.FieldByName("VLINIC").AsDecimal != 0) ||
                                        (vDtFaixas.FieldByName("VLFINA").AsDecimal != 0));

                            if (temFxQtd)
                            {
                                // Bounds are inclusive. Example: range 5 to 10 accepts 5 and 10,
                                // rejects 11.
                                if (
                                    (vDtFaixas.FieldByName("QTDTOTNEG").AsDecimal >=
                                     vDtFaixas.FieldByName("QTINIC").AsDecimal) &&
                                    (vDtFaixas.FieldByName("QTDTOTNEG").AsDecimal <=
                                     vDtFaixas.FieldByName("QTFINA").AsDecimal))
                                {
                                    fxQtdOk = true;
                                }
                                else
                                {
                                    fxQtdOk = false;
                                }
                            }
                            if (temFxVlr)
                            {
                                if (
                                    (vDtFaixas.FieldByName("VLRTOTNEG").AsDecimal >=
                                     vDtFaixas.FieldByName("VLINIC").AsDecimal) &&
                                    (vDtFaixas.FieldByName("VLRTOTNEG").AsDecimal <=
                                     vDtFaixas.FieldByName("VLFINA").AsDecimal))
                                {
                                    fxVlrOk = true;
                                }
                                else
                                {
                                    fxVlrOk = false;
                                }
                            }

                            // A combo qualifies when every range it sets is met: both ranges, only
                            // quantity, or only value.
                            if ((temFxQtd && fxQtdOk && temFxVlr && fxVlrOk) ||
                                (temFxQtd && fxQtdOk && !temFxVlr) || (!temFxQtd && temFxVlr && fxVlrOk))
                            {
                                // Either check passes when the combo has no allied combos, because
                                // both return true on an empty result. So a combo without allies
                                // needs only its own range.
                                if (ValidaCombosAliadosQtd(vDtFaixas.FieldByName("CDCBPR").AsString) ||
                                    ValidaCombosAliadosValor(vDtFaixas.FieldByName("CDCBPR").AsString))
                                {
                                    // Duplicates are skipped, since the caller may pass a list
                                    // that already holds codes.
                                    if (!codCombosDisponiveis.Contains(vDtFaixas.FieldByName("CDCBPR").AsString))
                                    {
                                        codCombosDisponiveis.Add(vDtFaixas.FieldByName("CDCBPR").AsString);
                                    }
                                    // In single-combo mode the first qualifying row wins, and
                                    // thanks to the ORDER BY that is the one with the highest
                                    // QTINIC, then VLINIC. The table is disposed before the early
                                    // return.
                                    if (!MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido)
                                    {
                                        vDtFaixas.Dispose();
                                        return true;
                                    }
                                }
                            }
                        }
                        while (vDtFaixas.Next());
                    }
                    vDtFaixas.Dispose();
                }
            }

            // In multi-combo mode the list of qualifying combos is narrowed to those that give the
            // largest discount on at least one order item.
            if (codCombosDisponiveis.Count > 0 && MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido)
            {
                List<string> codCombosAplicarDesconto = new List<string>();
                // Holds the winning combo for the current item. An empty string means no
                // qualifying combo covers that item.
                string codComboComMaiorDesc = "";
                string sqlRead = " SELECT CDPROD, " +
                                 "        CDDRV  " +
                                 "   FROM TMVSITE  " +
                                 "  WHERE CDPED  = '" + EscapaSql(this.Codigo) + "'";
                Ldx_DbDataReader dtItens = Persistencia.Conexao.Connection.SelectReader(sqlRead);

                if (!dtItens.IsEmpty)
                {
                    do
                    {
                        // Each call runs one discount query per available combo, so this loop
                        // costs items times combos queries.
                        codComboComMaiorDesc = SelecionaComboComMaiorPercentualDescontoParaOProduto(
                            codCombosDisponiveis, dtItens.FieldByName("CDPROD").AsString,
                            dtItens.FieldByName("CDDRV").AsString);
                        // Each winning combo is kept once, in the order its first item appears in
                        // the order.
                        if (codComboComMaiorDesc != "" && !codCombosAplicarDesconto.Contains(codComboComMaiorDesc))
                        {
                            codCombosAplicarDesconto.Add(codComboComMaiorDesc);
                        }
                    } while (dtItens.Next());
                }

                dtItens.Close();
                dtItens.Dispose();

                // Through ref, the caller's variable now points to this new list. Combos that were
                // never the best for any item drop out.
                codCombosDisponiveis = codCombosAplicarDesconto;
            }

            // The result reflects whatever the list now holds, including codes the caller had put
            // in before the call.
            return (codCombosDisponiveis.Count > 0);
        }

        /// <summary>
        /// Returns one row per allied combo of codCombo, with the order's quantity and VLTOT summed
        /// over that ally's items or product groups. The left join keeps allies with no matching
        /// order item, and IFNULL turns their totals into 0. So such an ally fails any range with a
        /// starting bound above zero. Rows are sorted by QTINIC descending.
        /// </summary>
        private Ldx_DbDataTable CombosAliados(string codCombo)
        {
            string sql = " SELECT CBA.CDCBPR AS CDCBPR, " +
                         "        CBA.CDALIA AS CDALIA, " +
                         "        CBA.QTINIC AS QTINIC, " +
                         "        CBA.QTFINA AS QTFINA, " +
                         "        IFNULL(SUM(ITE.QTDVND), 0) AS QTDTOTNEG, " +
                         "        CBA.VLINIC AS VLINIC, " +
                         "        CBA.VLFINA AS VLFINA, " +
                         "        IFNULL(SUM(ITE.VLTOT), 0) AS VLRTOTNEG, " +
                         "        CBA.IDECOM AS IDECOM " +
                         "  FROM TMVOALICOMB CBA " +
                         "       INNER JOIN TMVOITEALICOMB ITA " +
                         "          ON (ITA.CDCBPR = CBA.CDCBPR AND " +
                         "              ITA.CDALIA = CBA.CDALIA) " +
                         "       LEFT JOIN TMVSITE ITE " +
                         "          ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                         "              ITE.CDPROD = ITA.CDPROD AND " +
                         "              ITE.CDDRV  = ITA.CDDRV) " +
                         "  WHERE CBA.CDCBPR = '" + EscapaSql(codCombo) + "' " +
                         "        AND CBA.IDECOM = '0' " +
                         "  GROUP BY CBA.CDCBPR, CBA.CDALIA " +
                         "  UNION " +
                         "  SELECT CBA.CDCBPR AS CDCBPR, " +
                         "        CBA.CDALIA AS CDALIA, " +
                         "        CBA.QTINIC AS QTINIC, " +
                         "        CBA.QTFINA AS QTFINA, " +
                         "        IFNULL(SUM(ITE.QTDVND), 0) AS QTDTOTNEG, " +
                         "        CBA.VLINIC AS VLINIC, " +
                         "        CBA.VLFINA AS VLFINA, " +
                         "        IFNULL(SUM(ITE.VLTOT), 0) AS VLRTOTNEG, " +
                         "        CBA.IDECOM AS IDECOM " +
                         "  FROM TMVOALICOMB CBA " +
                         "       INNER JOIN TMVOGRPRALICOMB GRA " +
                         "          ON (GRA.CDCBPR = CBA.CDCBPR AND " +
                         "              GRA.CDALIA = CBA.CDALIA) " +
                         "       INNER JOIN TMVOPROD PRO " +
                         "          ON (PRO.CDGRPR = GRA.CDGRPR) " +
                         "       LEFT JOIN TMVSITE ITE " +
                         "          ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                         "              ITE.CDPROD = PRO.CDPROD AND " +
                         "              ITE.CDDRV  = PRO.CDDRV) " +
                         "  WHERE CBA.CDCBPR = '" + EscapaSql(codCombo) + "' " +
                         "        AND CBA.IDECOM = '1' " +
                         "  GROUP BY CBA.CDCBPR, CBA.CDALIA " +
                         "  ORDER BY CBA.QTINIC DESC ";

            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        // identifica se os combos aliados de um combo principal contemplam uma faixa de QUANTIDADE.
        // caso a faixa prevista em um combo aliado nao seja atingida, retorna FALSE
        private bool ValidaCombosAliadosQtd(string codCombo)
        {
            // Called from AplicaComboPromocional, after the main combo's own range has matched.
            Ldx_DbDataTable vDtAliados = CombosAliados(codCombo);

            if (!vDtAliados.IsEmpty)
            {
                // Only the first row, the one with the highest QTINIC, is tested for a missing
                // quantity range. If both its bounds are zero, the main combo is taken as having
                // no quantity rule for its allies.
                if (vDtAliados.FieldByName("QTINIC").AsDecimal == 0 && vDtAliados.FieldByName("QTFINA").AsDecimal == 0)
                {
                    return false;
                }
                do
                {
                    // Every ally must have its summed quantity inside its inclusive range.
                    // Example: ally range 5 to 10 with 12 units in the order returns false at
                    // once.
                    if (vDtAliados.FieldByName("QTDTOTNEG").AsDecimal <
                        vDtAliados.FieldByName("QTINIC").AsDecimal ||
                        vDtAliados.FieldByName("QTDTOTNEG").AsDecimal >
                        vDtAliados.FieldByName("QTFINA").AsDecimal)
                    {
                        vDtAliados.Dispose();
                        return false;
                    }
                } while (vDtAliados.Next());
            }
            vDtAliados.Dispose();
            // An empty result (no allied combos) also ends here, so a combo without allies passes.
            return true;
        }

        // identifica se os combos aliados de um combo principal contemplam uma faixa de VALOR.
        // caso a faixa prevista em um combo aliado nao seja atingida, retorna FALSE
        private bool ValidaCombosAliadosValor(string codCombo)
        {
            // Same query as the quantity check. The rows are still ordered by QTINIC, so the first
            // row tested below is the highest-quantity ally, not the highest-value one.
            Ldx_DbDataTable vDtAliados = CombosAliados(codCombo);

            if (!vDtAliados.IsEmpty)
            {
                // If the first ally has no value range, the value rule is taken as not set and the
                // check fails. The caller can still accept the combo through the quantity check.
                if (vDtAliados.FieldByName("VLINIC").AsDecimal == 0 && vDtAliados.FieldByName("VLFINA").AsDecimal == 0)
                {
                    return false;
                }
                do
                {
                    // Every ally's summed VLTOT must lie inside its inclusive value range, or the
                    // whole check fails.
                    if (vDtAliados.FieldByName("VLRTOTNEG").AsDecimal <
                        vDtAliados.FieldByName("VLINIC").AsDecimal ||
                        vDtAliados.FieldByName("VLRTOTNEG").AsDecimal >
                        vDtAliados.FieldByName("VLFINA").AsDecimal)
                    {
                        vDtAliados.Dispose();
                        return false;
                    }
                } while (vDtAliados.Next());
            }
            vDtAliados.Dispose();
            return true;
        }

        //
        // aplica as promocões do combo promocional selecionado
        //
        public bool AplicaComboPromocao(string codCombo, List<string> codCombosDisponiveis)
        {
            // Prices are rewritten first. If any item fails to save, the combo is neither recorded
            // nor totalled, and false is returned.
            if (!AtualizaItensComboPromocionalAliados(codCombo, codCombosDisponiveis))
            {
                return false;
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido)
            {
                // The order/combo link is inserted only when it does not exist yet, so applying
                // the same combo twice adds no duplicate.
                MD_CombosPromocionaisPedido codCombosPedido = new MD_CombosPromocionaisPedido(this.Codigo, codCombo);
                if (codCombosPedido.IsEmpty)
                {
                    codCombosPedido.Insert();
                }
            }
            else
            {
                // In single-combo mode the order keeps just this combo, replacing any earlier one.
                ComboPromocional = new MD_CadComboPromocional(codCombo);
            }

            // In multi-combo mode totals are recalculated once, when codCombo is the last code in
            // the list. This expects the caller to apply the codes in list order, and the list
            // must not be empty here because its last element is read. In single mode the first
            // operand is true, so the list is not indexed.
            if ((!MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido ||
                 (MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido &&
                  codCombo == codCombosDisponiveis[codCombosDisponiveis.Count - 1])))
            {
                AtualizaTotalizacoes();
            }

            return true;
        }

        // identifica o percentual de maior desconto dentre os combos do produto atual
        private string SelecionaComboComMaiorPercentualDescontoParaOProduto(List<string> codCombosDisponiveis,
                                                                            string codProduto, string codDerivacao)
        {
            // Tracks the best discount found so far and the combo that gave it. An empty code
            // means nothing has matched yet.
            Decimal maiorDesc = 0;
            String codComboRetorno = "";
            String sql = "";
            foreach (string codCombo in codCombosDisponiveis)
            {
                // Each candidate combo is loaded from its code to learn whether it works on items
                // or on product groups and how its discount is applied.
                MD_CadComboPromocional combo = new MD_CadComboPromocional(codCombo);
                if (combo.IdfElemento == "0")
                {
                    // For item combos the discount is computed per row. In fixed mode it is the
                    // price cut against the table price: table 10, promo 8 gives (8/10 - 1) * -100
                    // = 20. In percent mode the stored PCDESC is used. The second half of the
                    // union looks up the same product among the allied combo's items.
                    sql = " SELECT " +
                          (combo.IdfFormaAplicacao == "0"
                               ? "  CAST((((ITC.VLPROM / ITE.VLTAB) - 1) * (-100.00)) AS DOUBLE) AS DESC "
                               : "  CAST(ITC.PCDESC AS DOUBLE) AS DESC ") +
                          " FROM TMVSITE ITE " +
                          "      INNER JOIN TMVOITCOMBPROM ITC " +
                          "         ON (ITC.CDCBPR = '" + EscapaSql(codCombo) + "' AND " +
                          "             ITC.CDPROD = ITE.CDPROD AND " +
                          "             ITC.CDDRV  = ITE.CDDRV)  " +
                          "     INNER JOIN TMVOCOMBPROM COMB " +
                          " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' " +
                          "       AND ITE.CDPROD = '" + EscapaSql(codProduto) + "' " +
                          "       AND ITE.CDDRV = '" + EscapaSql(codDerivacao) + "' " +
                          " UNION " +
                          " SELECT " +
                          (combo.IdfFormaAplicacao == "0"
                               ? // 0 - Fixo, 1 - Percentual
                                 "  CAST((((ITA.VLPROM / ITE.VLTAB) - 1) * (-100.00)) AS DOUBLE) AS DESC "
                               : "  CAST(ITA.PCDESC AS DOUBLE) AS DESC ") +
                          " FROM TMVOALICOMB CBA " +
                          "      INNER JOIN TMVOITEALICOMB ITA " +
                          "         ON (ITA.CDCBPR = CBA.CDCBPR AND " +
                          "             ITA.CDALIA = CBA.CDALIA) " +
                          "      INNER JOIN TMVSITE ITE " +
                          "         ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                          "             ITE.CDPROD = ITA.CDPROD " +
                          "        AND " +
                          "             ITE.CDDRV  = ITA.CDDRV) " +
                          " WHERE CBA.CDCBPR = '" + EscapaSql(codCombo) + "' " +
                          "       AND ITE.CDPROD = '" + EscapaSql(codProduto) + "' " +
                          "       AND ITE.CDDRV = '" + EscapaSql(codDerivacao) + "' ";
                }
                else
                {
                    // For group combos only percent discounts exist, taken from the main combo's
                    // product groups or from its allies' groups that contain the product.
                    sql = " SELECT " +
                          "  CAST(GRC.PCDESC AS DOUBLE) AS DESC " +
                          " FROM TMVOGRPRCOMBPROM GRC " +
                          "      INNER JOIN TMVOPROD PRO " +
                          "         ON (PRO.CDGRPR = GRC.CDGRPR) " +
                          "      INNER JOIN TMVSITE ITE " +
                          "         ON (PRO.CDPROD = ITE.CDPROD AND " +
                          "             PRO.CDDRV  = ITE.CDDRV) " +
                          " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' " +
                          "       AND GRC.CDCBPR = '" + EscapaSql(codCombo) + "' " +
                          "       AND ITE.CDPROD = '" + EscapaSql(codProduto) + "' " +
                          "       AND ITE.CDDRV = '" + EscapaSql(codDerivacao) + "' " +
                          " UNION " +
                          " SELECT " +
                          "  CAST(GRA.PCDESC AS DOUBLE) AS DESC " +
                          " FROM TMVOALICOMB CBA " +
                          "      INNER JOIN TMVOGRPRALICOMB GRA " +
                          "         ON (GRA.CDCBPR = CBA.CDCBPR AND " +
                          "             GRA.CDALIA = CBA.CDALIA) " +
                          "      INNER JOIN TMVOPROD PRO " +
                          "         ON (PRO.CDGRPR = GRA.CDGRPR ) " +
                          "      INNER JOIN TMVSITE ITE " +
                          "         ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                          "             ITE.CDPROD = PRO.CDPROD " +
                          "        AND " +
                          "             ITE.CDDRV  = PRO.CDDRV) " +
                          " WHERE CBA.CDCBPR = '" + EscapaSql(codCombo) + "' " +
                          "       AND ITE.CDPROD = '" + EscapaSql(codProduto) + "' " +
                          "       AND ITE.CDDRV = '" + EscapaSql(codDerivacao) + "' ";
                }

                // Only the first row of the reader is read, so when a product matches several rows
                // only the first discount counts.
                Ldx_DbDataReader vReaderMaiorDesc = Persistencia.Conexao.Connection.SelectReader(sql);
                if (!vReaderMaiorDesc.IsEmpty)
                {
                    // The first combo that returns a row becomes the baseline, even with a zero or
                    // negative discount.
                    if (codComboRetorno == "")
                    {
                        maiorDesc = vReaderMaiorDesc.FieldByName("DESC").AsDecimal;
                        codComboRetorno = codCombo;
                    }
                    // Later combos win only with a strictly larger discount, so on a tie the combo
                    // earlier in the list is kept.
                    if (vReaderMaiorDesc.FieldByName("DESC").AsDecimal > maiorDesc)
                    {
                        maiorDesc = vReaderMaiorDesc.FieldByName("DESC").AsDecimal;
                        codComboRetorno = codCombo;
                    }
                }
                vReaderMaiorDesc.Close();
                vReaderMaiorDesc.Dispose();
            }
            // Returns an empty string when no combo in the list covers the product.
            return codComboRetorno;
        }

        // seleciona os itens negociados de um combo promocional 
        private Ldx_DbDataTable SelecionaItensNegociadosComboPromocional(string codCombo)
        {
            string sql = "";

            // combos do tipo fixos e mandatorios possuem alteracao de valor na configuracao dos combos sendo assim 
            // seleciona a tabela ITC (itens do combo) ou ITA (itens do combo aliado) para pegar no valor cujo preco 
            // sera aplicado no combo principal / aliado.
            // somente combos do tipo fixo e mandatorio podem selecionar itens.
            // os combos percentuais contemplam apenas grupos de produtos

            MD_CadComboPromocional combo = new MD_CadComboPromocional(codCombo);//combo = Combo Principal
            if (combo.IdfElemento == "0")//0 = Itens.
            {
                // Item combos return each order item found in the main combo's item list or in an
                // ally's item list, with its promo price and discount percent. UNION also drops
                // identical rows that appear in both halves.
                sql = " SELECT ITE.CDPROD AS CDPROD, " +
                      "        ITE.CDDRV  AS CDDRV,  " +
                      "        CAST(ITC.VLPROM AS DOUBLE)  AS VLPROM, " +
                      "        CAST(ITC.PCDESC AS DOUBLE)  AS PCDESC, " +
                      "        ITE.CDCNPG AS CDCNPG " +
                      "   FROM TMVSITE ITE " +
                      "      INNER JOIN TMVOITCOMBPROM ITC " +
                      "         ON (ITC.CDCBPR = '" + EscapaSql(codCombo) + "' AND " +
                      "             ITC.CDPROD = ITE.CDPROD AND " +
                      "             ITC.CDDRV  = ITE.CDDRV)  " +
                      " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' " +
                      " UNION " +
                      " SELECT ITE.CDPROD AS CDPROD, " +
                      "        ITE.CDDRV  AS CDDRV,  " +
                      "        CAST(ITA.VLPROM AS DOUBLE)  AS VLPROM,     " +
                      "        CAST(ITA.PCDESC AS DOUBLE)  AS PCDESC, " +
                      "        ITE.CDCNPG AS CDCNPG " +
                      "   FROM TMVOALICOMB CBA " +
                      "      INNER JOIN TMVOITEALICOMB ITA " +
                      "         ON (ITA.CDCBPR = CBA.CDCBPR AND " +
                      "             ITA.CDALIA = CBA.CDALIA) " +
                      "      INNER JOIN TMVSITE ITE " +
                      "         ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                      "             ITE.CDPROD = ITA.CDPROD " +
                      "        AND " +
                      "             ITE.CDDRV  = ITA.CDDRV) " +
                      " WHERE CBA.CDCBPR = '" + EscapaSql(codCombo) + "' ";
            }
            else
            {
                // Group combos have no fixed price, so VLPROM is returned as 0, and PCDESC comes
                // from the matching product group of the main combo or of an ally.
                sql = " SELECT ITE.CDPROD AS CDPROD, " +
                      "        ITE.CDDRV  AS CDDRV,  " +
                      "        CAST(0 AS DOUBLE)  AS VLPROM, " +
                      "        CAST(GRC.PCDESC AS DOUBLE)  AS PCDESC, " +
                      "        ITE.CDCNPG AS CDCNPG " +
                      "   FROM TMVOGRPRCOMBPROM GRC " +
                      "      INNER JOIN TMVOPROD PRO " +
                      "         ON (PRO.CDGRPR = GRC.CDGRPR ) " +
                      "      INNER JOIN TMVSITE ITE " +
                      "         ON (PRO.CDPROD = ITE.CDPROD AND " +
                      "             PRO.CDDRV  = ITE.CDDRV) " +
                      " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' " +
                      "       AND GRC.CDCBPR = '" + EscapaSql(codCombo) + "' " +
                      " UNION " +
                      " SELECT ITE.CDPROD AS CDPROD, " +
                      "        ITE.CDDRV  AS CDDRV,  " +
                      "        CAST(0 AS DOUBLE)  AS VLPROM, " +
                      "        CAST(GRA.PCDESC AS DOUBLE)  AS PCDESC, " +
                      "        ITE.CDCNPG AS CDCNPG " +
                      "   FROM TMVOALICOMB CBA " +
                      "      INNER JOIN TMVOGRPRALICOMB GRA " +
                      "         ON (GRA.CDCBPR = CBA.CDCBPR AND " +
                      "             GRA.CDALIA = CBA.CDALIA) " +
                      "      INNER JOIN TMVOPROD PRO " +
                      "         ON (PRO.CDGRPR = GRA.CDGRPR ) " +
                      "      INNER JOIN TMVSITE ITE " +
                      "         ON (ITE.CDPED  = '" + EscapaSql(this.Codigo) + "' AND " +
                      "             ITE.CDPROD = PRO.CDPROD " +
                      "        AND " +
                      "             ITE.CDDRV  = PRO.CDDRV) " +
                      " WHERE CBA.CDCBPR = '" + EscapaSql(codCombo) + "' ";
            }

            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Rewrites and saves each order item the combo covers, and returns false on the first item
        /// that fails to save. Items saved before that failure keep their new prices.
        /// </summary>
        private bool AtualizaItensComboPromocionalAliados(string codCombo, List<string> codCombosDisponiveis)
        {
            // The main combo's application mode decides below whether items get a fixed price or a
            // percent cut.
            MD_CadComboPromocional Combo = new MD_CadComboPromocional(codCombo);
            Ldx_DbDataTable vDtTodosItens = SelecionaItensNegociadosComboPromocional(codCombo);

            if (!vDtTodosItens.IsEmpty)
            {
                do
                {
                    // In multi-combo mode an item is changed only when this combo is its
                    // best-discount combo, so an item shared by two combos gets one price. In
                    // single mode every listed item is changed.
                    if ((!MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido ||
                         (MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido &&
                          codCombo == SelecionaComboComMaiorPercentualDescontoParaOProduto(codCombosDisponiveis,
                                                                                           vDtTodosItens.
                                                                                               FieldByName("CDPROD").
                                                                                               AsString,
                                                                                           vDtTodosItens.
                                                                                               FieldByName("CDDRV").
                                                                                               AsString))))
                    {
                        MD_PedidoItemMD1 vPedidoItem =
                            new MD_PedidoItemMD1(this, vDtTodosItens.FieldByName("CDPROD").AsString,
                                                 vDtTodosItens.FieldByName("CDDRV").AsString, false,
													MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? vDtTodosItens.FieldByName("CDCNPG").AsString : "0");

                        if (Combo.IdfFormaAplicacao == "0")
                                // 0 - Fixo / 1 - Percentual
                        {
                            // A positive promo price becomes both the table and the sale price.
                            // Without one, the sale price falls back to the table price, which
                            // drops any earlier manual discount.
                            if (vDtTodosItens.FieldByName("VLPROM").AsDecimal > 0.00M)
                            {
                                vPedidoItem.VlrTabela = vDtTodosItens.FieldByName("VLPROM").AsDecimal;
                                vPedidoItem.VlrVenda = vDtTodosItens.FieldByName("VLPROM").AsDecimal; //vlr tab = vlr vend
                            }
                            else
                            {
                                vPedidoItem.VlrVenda = vPedidoItem.VlrTabela;
                            }
                        }
                        else
                        {
                            // If the item already carried a discount or increase, the sale price
                            // is first reset to the table price, so the combo percent applies once
                            // to the base. Example: table 50, sale 55 after a 10% increase, combo
                            // 10% gives sale 45 rather than 49.5.
                            if (vPedidoItem.PercDescAcres != 0)
                            {
                                vPedidoItem.VlrVenda = vPedidoItem.VlrTabela;
                            }
                            // Both prices are scaled by (100 - PCDESC) / 100. Example: 50 with
                            // PCDESC 10 becomes 50 * 0.9 = 45.
                            vPedidoItem.VlrTabela = vPedidoItem.VlrTabela * ((100.00M - vDtTodosItens.FieldByName("PCDESC").AsDecimal) / 100.00M);
                            vPedidoItem.VlrVenda = vPedidoItem.VlrVenda * ((100.00M - vDtTodosItens.FieldByName("PCDESC").AsDecimal) / 100.00M);
                        }

                        // Every other discount layer is cleared, so the combo price is the item's
                        // only price change.
                        vPedidoItem.PercDescAcres = 0.00M;
                        vPedidoItem.PercCascata1 = 0.00M;
                        vPedidoItem.PercCascata2 = 0.00M;
                        vPedidoItem.PercCascata3 = 0.00M;
                        vPedidoItem.PercCascata4 = 0.00M;
                        vPedidoItem.PercCascata5 = 0.00M;

                        // Debit/credit is zeroed and its base set to the new table price, so later
                        // debit/credit math starts from the combo price.
                        vPedidoItem.VlrDebitoCredito = 0.00M;
                        vPedidoItem.VlrTabelaCalcDebCred = vPedidoItem.VlrTabela;

                        // The total is computed here from the new sale price, because the discount
                        // fields it might otherwise depend on were just cleared.
                        vPedidoItem.VlrTotal = vPedidoItem.VlrVenda * vPedidoItem.QtdVenda;

                        // Quantity discount and promotion flags are reset, so no other pricing
                        // rule is layered on the combo.
                        vPedidoItem.DescontoQuantidade = new MD_DescontoQuantidade();
                        vPedidoItem.IdfDescontoQuantidade = false;

                        vPedidoItem.IdfPromocao = false;

                        // Taxes are recomputed after the price change and before saving, so the
                        // stored IPI and ST match the new values.
                        vPedidoItem.AtualizaValorIPI();
                        vPedidoItem.AtualizaValorST();
                        // Update reports the rows written. Zero or less stops the run and frees
                        // the items table first.
                        if (vPedidoItem.Update() <= 0)
                        {
                            vDtTodosItens.Dispose();
                            return false;
                        }
                    }
                } while (vDtTodosItens.Next());
            }

            vDtTodosItens.Dispose();
            return true;
        }

        //
        // remove o combo promocional do pedido
        //
        public void RemoveComboPromocional()
        {
            // Both modes fill one table with a CDCBPR column, so one loop below handles either
            // source.
            Ldx_DbDataTable vDtCombos = new Ldx_DbDataTable();
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido)
            {
                // Multi-combo mode reads every combo linked to this order.
                vDtCombos = new MD_CombosPromocionaisPedido().RetrieveALL("CDCBPR",
                                                                          "WHERE CDPED = '" + EscapaSql(this.Codigo) + "'");
            }
            else if (!ComboPromocional.IsEmpty)
            {
                // Single-combo mode builds a one-row table in memory from the order's current
                // combo.
                vDtCombos.AddCollumn("CDCBPR", Ldx_Enum.DataTypes.String, "");
                vDtCombos.Append();
                vDtCombos.FieldByName("CDCBPR").AsString = ComboPromocional.Codigo;
                vDtCombos.Post();
            }

            if (!vDtCombos.IsEmpty)
            {
                // Rewinds to the first row before the loop, since the do/while reads the current
                // row first.
                vDtCombos.First();
                do
                {
                    // The item list is rebuilt from the same query used when the combo was
                    // applied, so the same items are revisited.
                    Ldx_DbDataTable vDtItens = SelecionaItensNegociadosComboPromocional(vDtCombos.FieldByName("CDCBPR").AsString);
                    if (!vDtItens.IsEmpty)
                    {
                        do
                        {
                            MD_PedidoItemMD1 vPedidoItem = new MD_PedidoItemMD1(this,
                                                                                vDtItens.FieldByName("CDPROD").AsString,
                                                                                vDtItens.FieldByName("CDDRV").AsString,
                                                                                false,
																				 MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? vDtItens.FieldByName("CDCNPG").AsString : "0");

                            // Each covered item is handed to the item model's own recalculation,
                            // passing true.
                            vPedidoItem.Recalcular(true);
                        } while (vDtItens.Next());
                    }
                    vDtItens.Dispose();
                } while (vDtCombos.Next());

                if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteVariosCombosPedido)
                {
                    // Removes every combo link for this order in one statement, after all their
                    // items are recalculated.
                    Persistencia.Conexao.Connection.Execute("DELETE FROM TMVSCOMBPROMPED WHERE CDPED = '" + EscapaSql(this.Codigo) + "' ");
                }
                else
                {
                    // Single-combo mode clears the order's combo by giving it an empty instance.
                    ComboPromocional = new MD_CadComboPromocional();
                }

                // Totals are refreshed once, after all items, and only when some combo was found
                // to remove.
                AtualizaTotalizacoes();
            }
            vDtCombos.Dispose();
        }

        //
        // aplica incentivo caso a empresa utilize este recurso
        //
        public bool AplicaIncentivo(ref string msgResult)
        {
            // Cleared first, so every path that returns false leaves an empty message.
            msgResult = "";

            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaIncentivoDC)
            {
                if ((CondicaoPagamento.IdfTipo == "N") || (CondicaoPagamento.IdfTipo == "G") ||
                    (CondicaoPagamento.IdfTipo == "C"))
                {
                    // Example message: current percent 2, with 3 more items for 3%, reads
                    // "Percentual do incentivo adquirido: 2%", then the next-range sentence, then
                    // the closing question.
                    msgResult = "Percentual do incentivo adquirido: " +
                                MD_Incentivo.EncontraPercentualAtual(QtdTotalItens, Cliente.CondicaoComercial.Codigo, Equipe.Codigo) +
                                "%";

                    Decimal qtdItensVenderProximaFaixa = 0;
                    Decimal percentualProxFaixa = 0;
                    // Both values come back through ref, starting at 0, so they stay 0 if the
                    // lookup sets nothing.
                    MD_Incentivo.EncontraProximaFaixa(QtdTotalItens, Cliente.CondicaoComercial.Codigo, Equipe.Codigo,
                                                      ref qtdItensVenderProximaFaixa, ref percentualProxFaixa);

                    // The next-range sentence is added only when more items are still needed, so
                    // it is left out when no higher range remains.
                    if (qtdItensVenderProximaFaixa > 0)
                    {
                        msgResult = msgResult + "\nSe vender mais " + qtdItensVenderProximaFaixa.ToString() +
                                    " item(ns) o percentual do incentivo será de " + percentualProxFaixa + "%.";
                    }

                    msgResult = msgResult + "\nDeseja continuar fechando o pedido?";

                    // True means a message was built for the caller to show. It does not say
                    // whether the incentive changed the order.
                    return true;
                }
            }
            return false;
        }

        //
        // imprime resumo do pedido
        //
        public bool ImprimirResumoPedido(out string mensagemErro)
        {
            #region Geração dos bytes para impressao

            mensagemErro = "";

            // The printer is set up for the Datecs ESC/POS model with Windows-1252 text, writing
            // to the order's print file name.
            MDN_EscPosPrinter Printer = new MDN_EscPosPrinter(ENN_ModeloImpressora.Datecs, ENN_Codificacao.WESTERN_1252, NomeArquivoImpressao);

            if (Printer.TipoImpressao == MDN_EscPosPrinter.ENN_TipoImpressao.TextDevice_Arquivo)
            {
                // Nothing is written if the output cannot be opened. The printer's own error text
                // is kept after a fixed prefix.
                if (!Printer.IniciarImpressao(ref mensagemErro))
                {
                    mensagemErro = "Não foi possível criar o arquivo temporário para impressão. Erro:" + mensagemErro;
                    return false;
                }

                if (!Printer.AtivarTamanhoFontePequeno(ref mensagemErro))
                {
                    return false;
                }

                // The full or the short template is chosen by the profile setting, and both write
                // through the same printer instance.
                if (!MDN_GlobalVars.ParametrosPerfil.IdfImpressaoModeloResumido)
                {
                    if (!this.ModeloPadraoImpressao(ref Printer, ref mensagemErro))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!this.ModeloResumidoImpressao(ref Printer, ref mensagemErro))
                    {
                        return false;
                    }
                }

                // Five empty lines are written after the body and before Finalizar.
                for (int i = 0; i < 5; i++)
                {
                    if (!Printer.EscreverLinha("", ref mensagemErro))
                    {
                        return false;
                    }
                }

                Printer.Finalizar();
            }
            else if (Printer.TipoImpressao == MDN_EscPosPrinter.ENN_TipoImpressao.TextDevice_Arquivo)
            {
                if (!Printer.ImprimirArquivo(ref mensagemErro))
                {
                    return false;
                }
            }

            #endregion

            return true;
        }

        /// <summary>
        /// Writes the full summary layout: header, customer and order data, one block per item,
        /// then totals. Every line is built to 42 characters, though PadRight and PadLeft never cut
        /// longer text, so long values overflow. It returns false as soon as any write fails.
        /// </summary>
        public bool ModeloPadraoImpressao(ref MDN_EscPosPrinter Printer, ref string mensagemErro)
        {
            // The summary rows feed both the item blocks and the order total below.
            Ldx_DbDataTable vDtItens = this.SelecionaResumoImpressao();
            string linha = "";
            string variavelAux = "";

            linha = "------------------------------------------"; //42
            if (!Printer.EscreverNegrito(linha, ref mensagemErro))
            {
                return false;
            }
            if (!Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }
            // The company name is padded to 25, then " EMIS.:" (7) and a 10-character date follow:
            // 25 + 7 + 10 = 42.
            linha = MDN_GlobalVars.ParametrosGlobais.NomeEmpresa.PadRight(25) + " EMIS.:" +
                    System.DateTime.Now.ToString("dd/MM/yyyy");

            if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }
            variavelAux = "            RESUMO DO PEDIDO"; //42
            // The title (28 characters) is padded to 33, then a space and the 8-character time
            // follow: 33 + 1 + 8 = 42.
            linha = variavelAux.PadRight(33) + " " + System.DateTime.Now.ToString("HH:mm:ss");

            if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            linha = "------------------------------------------";
            if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            // The customer name is printed centered and bold, with no width limit applied here.
            if (!Printer.EscreverLinhaCentralizado(Cliente.RazaoSocial, true, ref mensagemErro))
            {
                return false;
            }

            // Each label is 14 characters and its value is padded to 28, making 42.
            linha = "CNPJ/CPF....: " + Cliente.NumCGCCPF.PadRight(28);

            if (!Printer.Escrever(linha, ref mensagemErro))
            {
                return false;
            }
            if (!Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }
            linha = "NUM. PEDIDO.: " + Codigo.PadRight(28);
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }
            linha = "DATA PEDIDO.: " + DataPedido.ToString("dd/MM/yyyy").PadRight(28);

            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            linha = "DATA FATUR..: " + DataFaturamento.ToString("dd/MM/yyyy").PadRight(28);

            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }
            linha = "COND. PGTO..: " + CondicaoPagamento.Descricao.PadRight(28);
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            linha = "FORMA PGTO..: " + FormaPagamento.Descricao.PadRight(28);
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }
            linha = "------------------------------------------";

            if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            linha = "Produto:";

            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }
            // This header lines up with the three 14-wide right-aligned columns written for each
            // item.
            linha = "     Vlr.Venda          Qtd.         Total"; //42

            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            if (!vDtItens.IsEmpty)
            {
                do
                {
                    // Each item starts with its trimmed description on a line of its own.
                    linha = vDtItens.FieldByName("DSRESU").AsString.Trim();
                    linha = linha.PadRight(42);

                    if (!Printer.EscreverLinha(linha, ref mensagemErro))
                    {
                        return false;
                    }
                    // The derivation line is printed only when derivations are in use.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    {
                        linha = vDtItens.FieldByName("DSDRV").AsString.Trim();
                        linha = linha.PadRight(42);
                        if (!Printer.EscreverLinha(linha, ref mensagemErro))
                        {
                            return false;
                        }
                    }

                    // Under combo rule "2", an extra CDPOCO line is printed for each item.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                    {
                        linha = vDtItens.FieldByName("CDPOCO").AsString.Trim();
                        linha = linha.PadRight(42);
                        if (!Printer.EscreverLinha(linha, ref mensagemErro))
                        {
                            return false;
                        }
                    }

                    // Sale price, quantity and total are each formatted with the global decimal
                    // places and right-aligned in 14 columns: 3 x 14 = 42.
                    linha = vDtItens.FieldByName("VLVEND")
                                    .DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString.PadLeft(14) +
                            vDtItens.FieldByName("QTDVND")
                                    .DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString.PadLeft(14) +
                            vDtItens.FieldByName("VLTOT")
                                    .DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString.PadLeft(14);
                    // This has no effect when the line is already 42 wide and adds left padding
                    // only if the formatted values are shorter.
                    linha = linha.PadLeft(42);

                    if (!Printer.EscreverLinha(linha, ref mensagemErro))
                    {
                        return false;
                    }
                } while (vDtItens.Next());



                // Totals are printed only when there is at least one item row.
                linha = "------------------------------------------"; //42
                if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                    !Printer.QuebrarLinha(ref mensagemErro))
                {
                    return false;
                }

                // The item count comes from the order's QtdTotalItens, not from counting the
                // summary rows.
                variavelAux = QtdTotalItens.ToString();
                variavelAux = variavelAux.PadLeft(25);
                // "Total de Itens..:" is 17 characters plus a 25-wide right-aligned value, making
                // 42.
                linha = "Total de Itens..:" + variavelAux;
                linha = linha.PadRight(42);

                if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                    !Printer.QuebrarLinha(ref mensagemErro))
                {
                    return false;
                }

                // The order total is the sum of VLTOT over the summary rows. An empty result is
                // replaced by 0, so Convert.ToDecimal gets a number.
                object cmpVlTot = vDtItens.Compute("SUM(" + "VLTOT" + ")", "");
                cmpVlTot = cmpVlTot.ToString() == "" ? (object)0 : cmpVlTot;

                // Formatted as currency with the global decimal places, then right-aligned in 25
                // columns after the 17-character label.
                variavelAux =
                    new Ldx_Object(Convert.ToDecimal(cmpVlTot)).DecimalFormatCurrency(
                        MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                linha = linha.PadRight(42);
                variavelAux = variavelAux.PadLeft(25);
                linha = "Total do Pedido.:" + variavelAux;

                if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                    !Printer.QuebrarLinha(ref mensagemErro))
                {
                    return false;
                }
                linha = "------------------------------------------"; //42

                if (!Printer.EscreverNegrito(linha, ref mensagemErro) ||
                    !Printer.QuebrarLinha(ref mensagemErro))
                {
                    return false;
                }
            }
            // The summary table is disposed only on this path; the early returns above leave
            // before reaching it.
            if (vDtItens != null)
            {
                vDtItens.Dispose();
            }

            return true;
        }
    }
}
