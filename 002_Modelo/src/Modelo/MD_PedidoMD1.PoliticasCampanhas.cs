/*
 * Implements the order-level operations for commercial policies and discount campaigns. It
 * validates an order before closing against the policy's elements, the restrictive value cap and
 * the campaign quantity bands. It removes items tied to an open policy or campaign, and builds a
 * gift order whose item quantities come from gift rows multiplied by a factor. When one item
 * changes, it recalculates the campaign discount bands of related items. Every method reads and
 * writes through the shared Persistencia.Conexao.Connection using SQL text assembled by
 * concatenation, with each embedded value passed through TextoSql. The methods that open their own
 * transaction first commit whatever transaction is pending on that connection.
 */
using System;
using System.Data;
using System.Landix;
using System.Linq;
namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        #region MÉTODOS

        /// <summary>
        /// Duplica as aspas simples de um valor a ser concatenado em uma instrução SQL
        /// </summary>
        /// <param name="valor">Valor a ser tratado</param>
        /// <returns>Texto seguro para uso entre aspas simples</returns>
        private static string TextoSql(object valor)
        {
            // Doubling each single quote keeps a value such as D'AGUA inside its literal as
            // D''AGUA; Convert.ToString turns a null object into an empty string, so a null code
            // produces the literal ''.
            return Convert.ToString(valor).Replace("'", "''");
        }

        /// <summary>
        /// Valida se foi atendida todas as restrições da política comercial impositiva
        /// </summary>
        /// <param name="msgErro">Mensagem de Erro</param>
        /// <returns>True = Fechamento com sucesso</returns>
        public bool ValidaFechamentoPoliticaComercial(ref string msgErro)
        {
            // Elements are checked in turn, and the first rule an element breaks sets msgErro and
            // returns false, so the message only ever describes that one failure; within an
            // element the order is minimum items, then group or family count, then total quantity
            // range.
            foreach (MD_PoliticaComercialElemento elemento in PoliticaComercial.SelecionaElementosPolitica())
            {
                if (!elemento.NroMinimoItensAtingido(this))
                {
                    msgErro = "O número mínimo de itens do " + elemento.NomeElemento + " deve ser maior que " + elemento.NroMinimo.ToString() + ". Política Comercial Inválida!";
                    return false;
                }

                // The group/family minimum is only evaluated for these two element types; every
                // other element type goes straight from the item minimum to the quantity range
                // check.
                if (elemento.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR ||
                    elemento.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA)
                {
                    //Qtd  por grupo
                    if (elemento.IdfQtdMinGrupoOuFamilia == "1")
                    {
                        // IdfQtdMinGrupoOuFamilia "1" counts groups through
                        // NroMinimoGruposAtingido; any value other than "1" or "2" skips the
                        // group/family check entirely.
                        if (!elemento.NroMinimoGruposAtingido(this))
                        {
                            msgErro = "O número mínimo de (famílias ou grupos de produtos) do " + elemento.NomeElemento + " deve ser maior que " + elemento.QtdMinGrupoOuFamilia.ToString() + ". Política Comercial Inválida!";
                            return false;
                        }
                    }
                    //Qtd por família
                    else if (elemento.IdfQtdMinGrupoOuFamilia == "2")
                    {
                        // Value "2" counts families instead; the error text is identical to the
                        // group branch, so the message alone does not tell which count failed.
                        if (!elemento.NroMinimoFamiliasAtingido(this))
                        {
                            msgErro = "O número mínimo de (famílias ou grupos de produtos) do " + elemento.NomeElemento + " deve ser maior que " + elemento.QtdMinGrupoOuFamilia.ToString() + ". Política Comercial Inválida!";
                            return false;
                        }
                    }
                }

                // Both limits are tested by one call, so the message reports QtdTotalMin and
                // QtdTotalMax together whichever side was exceeded.
                if (!elemento.QtdMinimaMaximaAtingido(this))
                {
                    msgErro = "A quantidade mínima/máxima de " + elemento.QtdTotalMin.ToString() + "/" + elemento.QtdTotalMax.ToString() + " do " + elemento.NomeElemento + " não foi respeitada. Política Comercial Inválida!";
                    return false;
                }
            }

            //Verifica se o valor dos itens restritivos é maior que o valor máximo das restrições
            if (PoliticaComercial.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.RESTRITIVA)
            {
                // Both totals start at zero and are passed by ref so ValidaProdutosRestritivos can
                // fill them; they are only used to build the error message when that method
                // returns false.
                decimal totalItensRestritivos = 0.0000M;
                decimal maxValorRestritivo = 0.0000M;
                if (!ValidaProdutosRestritivos(ref totalItensRestritivos, ref maxValorRestritivo))
                {
                    msgErro = "O valor total de produtos restritivos desta política comercial (R$ " + totalItensRestritivos + ") é maior que o máximo permitido (R$ " + maxValorRestritivo + "). Política Comercial Inválida!";
                    return false;
                }
            }

            // Reached only when every element passed its checks and, for a restrictive policy, the
            // restrictive total stayed within the maximum.
            return true;
        }

        /// <summary>
        /// Exclui o cabeçalho e os itens do pedido de brinde
        /// </summary>
        /// <returns>True = Deleção com sucesso</returns>
        public bool RemovePedidoBrinde()
        {
            // The header lookup decides whether there is anything to remove; when CodPedidoBrinde
            // has no TMVSCAB row the method touches nothing and still returns true.
            string sql = " SELECT CDPED " +
                           " FROM TMVSCAB " +
                          " WHERE CDPED = '" + TextoSql(CodPedidoBrinde) + "' ";

            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dt.IsEmpty)
            {
                // Pending work on the shared connection is committed first, so the three
                // statements below run in a transaction of their own and a rollback here cannot
                // undo the caller's earlier changes.
                if (Persistencia.Conexao.Connection.InTransaction)
                {
                    Persistencia.Conexao.Connection.Commit();
                }

                Persistencia.Conexao.Connection.StartInicaTransaction();

                //Exclui os Itens do Pedido de Brinde
                sql = " DELETE FROM TMVSITE " +
                        " WHERE CDPED = '" + TextoSql(CodPedidoBrinde) + "' ";

                // The item delete may affect no rows, since a gift order header can have no items;
                // only a negative result counts as an error.
                if (Persistencia.Conexao.Connection.Execute(sql) < 0)
                {
                    dt.Dispose();
                    Persistencia.Conexao.Connection.Rollback();
                    return false;
                }

                //Exclui o Cabeçalho do Pedido de Brinde
                sql = " DELETE FROM TMVSCAB " +
                        " WHERE CDPED = '" + TextoSql(CodPedidoBrinde) + "' ";

                // Unlike the item delete, the header delete must remove at least one row; zero
                // rows means the header checked above is gone, and the rollback also restores the
                // items already deleted.
                if (Persistencia.Conexao.Connection.Execute(sql) <= 0)
                {
                    dt.Dispose();
                    Persistencia.Conexao.Connection.Rollback();
                    return false;
                }

                //Atualiza o código do pedido de brinde do pedido
                sql = " UPDATE TMVSCAB " +
                        " SET CDPEBR = '0' " +
                        " WHERE CDPED = '" + TextoSql(Codigo) + "' ";

                // Resetting CDPEBR to '0' on the main order (Codigo) unlinks it from the removed
                // gift order; if the main order row is not found, the whole removal is rolled
                // back, header and items included.
                if (Persistencia.Conexao.Connection.Execute(sql) <= 0)
                {
                    dt.Dispose();
                    Persistencia.Conexao.Connection.Rollback();
                    return false;
                }

                // Commit only after all three statements succeed, so items, header and the main
                // order's link change together or not at all.
                Persistencia.Conexao.Connection.Commit();
            }

            dt.Dispose();
            return true;
        }

        /// <summary>
        /// Exclui os itens vinculados a política comercial aberta deste pedido
        /// </summary>
        /// <returns>True = Delete com sucesso</returns>
        public bool RemovePoliticaAberta()
        {
            // The select only decides whether a delete is needed: items of this order with a
            // policy code other than '0' and IDSTPC '0'. Without it, the delete below would report
            // failure when there is nothing to remove.
            string sql = " SELECT CDPED " +
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                          "       AND CDPOCO <> '0' " +
                          "       AND IDSTPC = '0' ";

            // No transaction is started here, so the delete runs inside whatever transaction the
            // caller has open on the shared connection.
            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dt.IsEmpty)
            {
                sql = " DELETE FROM TMVSITE " +
                        " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                        "       AND CDPOCO <> '0' " +
                        "       AND IDSTPC = '0' ";

                // Since rows were just found with the same filter, a delete affecting zero or
                // fewer rows is treated as failure.
                if (Persistencia.Conexao.Connection.Execute(sql) <= 0)
                {
                    dt.Dispose();
                    return false;
                }
            }

            dt.Dispose();
            return true;
        }

        /// <summary>
        /// Exclui os itens vinculados a política comercial aberta deste pedido por código de política
        /// </summary>
        /// <returns>True = Delete com sucesso</returns>
        public bool RemoveItensPoliticaComercial()
        {
            // Unlike RemovePoliticaAberta, this filters only by the current PoliticaComercial
            // code, so items of that policy are removed whatever their IDSTPC status.
            string sql = " SELECT CDPED " +
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                          "       AND CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' ";

            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dt.IsEmpty)
            {
                sql = " DELETE FROM TMVSITE " +
                        " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                        "       AND CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' ";

                if (Persistencia.Conexao.Connection.Execute(sql) <= 0)
                {
                    dt.Dispose();
                    return false;
                }
            }

            dt.Dispose();
            return true;
        }

        /// <summary>
        /// Verifica se o pedido possui itens negociados nesta política comercial
        /// </summary>
        /// <returns>True=Possui item</returns>
        public bool PossuiItemNegociadoPolitica()
        {
            string sql = " SELECT CDPROD " +
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                          "       AND  CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' ";

            // The boolean from Select is returned as is, telling whether any item of this order
            // carries the current policy code.
            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Gera um pedido de brinde baseado no pedido da Política Comercial Impositiva
        /// </summary>
        /// <param name="_codPedBrinde">Código do Pedido Brinde gerado</param>
        /// <returns>true = sucesso da geração</returns>
        public bool GeraPedidoBrinde(ref string _codPedBrinde)
        {
            // A pending transaction is committed so the gift header insert, its items and the
            // final update share one new transaction and can be rolled back as a unit.
            if (Persistencia.Conexao.Connection.InTransaction)
            {
                Persistencia.Conexao.Connection.Commit();
            }

            Persistencia.Conexao.Connection.StartInicaTransaction();

            // The gift order's code is copied into the ref parameter before any insert, so the
            // caller receives a code even when the method later rolls back and returns false.
            MD_PedidoMD1 pedidoBrinde = new MD_PedidoMD1(Cliente, true);
            _codPedBrinde = pedidoBrinde.Codigo;
            pedidoBrinde.Equipe = Equipe;
            // The payment condition comes from the profile parameter CodCndPgtoPedidoBrinde rather
            // than from this order.
            pedidoBrinde.CondicaoPagamento = new MD_CondicaoPagamento(MDN_GlobalVars.ParametrosPerfil.CodCndPgtoPedidoBrinde);
            pedidoBrinde.DataPedido = DateTime.Now;
            pedidoBrinde.DataFaturamento = DateTime.Now;
            pedidoBrinde.IdfCategoria = EN_CategoriaPedido.BRINDE;
            // A fresh GUID is assigned to CodMW for every gift order generated.
            pedidoBrinde.CodMW = Guid.NewGuid().ToString();
            pedidoBrinde.IdfStatus = ENN_StatusPedido.FECHADO;
            // The count taken here is from before any item exists; it is recomputed after
            // GeraItensPedidoBrinde and written by the Update below.
            pedidoBrinde.QtdTotalItens = pedidoBrinde.QtdItensNegociados();

            // The header is inserted first because the items created in GeraItensPedidoBrinde are
            // attached to this gift order.
            if (pedidoBrinde.Insert() <= 0)
            {
                Persistencia.Conexao.Connection.Rollback();
                return false;
            }

            // Items are read from this order's policies and inserted under pedidoBrinde; any
            // insert failure rolls back the header as well.
            if (!GeraItensPedidoBrinde(pedidoBrinde))
            {
                Persistencia.Conexao.Connection.Rollback();
                return false;
            }

            pedidoBrinde.QtdTotalItens = pedidoBrinde.QtdItensNegociados();

            // The Update persists the item total recomputed after the items were inserted.
            if (pedidoBrinde.Update() <= 0)
            {
                Persistencia.Conexao.Connection.Rollback();
                return false;
            }

            Persistencia.Conexao.Connection.Commit();

            return true;
        }

        /// <summary>
        /// Processa e insere os itens do Pedido Brinde gerado pela política Comercial
        /// </summary>
        /// <param name="_pedidoBrinde">Pedido de brinde que receberá os itens</param>
        /// <returns>true = itens inseridos com sucesso</returns>
        public bool GeraItensPedidoBrinde(MD_PedidoMD1 _pedidoBrinde)
        {
            // Holds ",PRODUCT|DERIVATION," keys for products already turned into gift items, so a
            // product granted by several policies yields a single item.
            string itensJaBrindados = "";
            // Multiplicity factor of the policy loaded in _politicaComercial; it stays valid while
            // consecutive gift rows share the same CDPOCO.
            int fator = 1;
            MD_PedidoItemMD1 pedidoBrindeItem;
            // An empty policy object marks that no policy has been loaded yet; after the first
            // load it is reused across products and only reloaded when CDPOCO changes.
            MD_PoliticaComercial _politicaComercial = new MD_PoliticaComercial();

            // Gift rows come from every policy used by this order's items whose
            // TMVOPOCOMERCIAL.IDTPPC is '1'. When IdfFiltraProdutoPasta is set and the user's team
            // has IdfSupervisor, gift products are further limited to folders linked to this
            // order's team (Equipe.Codigo).
            string sql = " SELECT BRINDE.CDPROD AS CDPROD, " +
                         "             BRINDE.CDDRV  AS CDDRV , " +
                         "             BRINDE.CDPOCO AS CDPOCO, " +
                         "             BRINDE.QTBRIN AS QTBRIN " +
                         "         FROM TMVOPOCOMERCIALBRINDE BRINDE   WHERE BRINDE.CDPOCO IN (SELECT ITE.CDPOCO " +
                         "                             FROM TMVSITE         ITE INNER JOIN " +
                         "                                   TMVOPOCOMERCIAL POC ON (ITE.CDPOCO = POC.CDPOCO) " +
                         "                             WHERE ITE.CDPED  =  '" + TextoSql(Codigo) + "' " +
                         "                              AND ITE.CDPOCO <> '0' " +
                         "                              AND POC.IDTPPC =  '1') " +
                         (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                         "  AND EXISTS ( SELECT 1 " +
                         "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                         "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                         "                     BRINDE.CDPROD = PRODPASTA.CDPROD AND " +
                         "                     BRINDE.CDDRV = PRODPASTA.CDDRV AND " +
                         "                     EQPPASTA.CDEQP = '" + TextoSql(Equipe.Codigo) + "') " :
                         " ");

            // dt drives the walk over distinct products.
            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);
            // The same query is run a second time, so dtBrinde can be filtered per product and
            // summed across all policies without moving dt's cursor.
            Ldx_DbDataTable dtBrinde = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dt.IsEmpty)
            {
                do
                {
                    // The duplicate check searches for the whole product/derivation key, delimited
                    // by commas and with a separator between product and derivation; only the
                    // first row per product/derivation pair is turned into an item.
                    if (itensJaBrindados.IndexOf("," + dt.FieldByName("CDPROD").AsString + "|" + dt.FieldByName("CDDRV").AsString + ",") < 0)
                    {
                        // The key is recorded before the item is built, so later rows for the same
                        // product and derivation in dt are skipped.
                        itensJaBrindados += "," + dt.FieldByName("CDPROD").AsString + "|" + dt.FieldByName("CDDRV").AsString + ",";

                        // The filter restricts dtBrinde to every gift row of this product and
                        // derivation, one per granting policy, and First positions on the first of
                        // them.
                        dtBrinde.Filter("CDPROD = '" + dt.FieldByName("CDPROD").AsString + "' AND CDDRV = '" + dt.FieldByName("CDDRV").AsString + "'");
                        dtBrinde.First();

                        // Each gift item starts at zero quantity with its policy status closed;
                        // the inner loop accumulates its quantity.
                        pedidoBrindeItem = new MD_PedidoItemMD1(_pedidoBrinde, dtBrinde.FieldByName("CDPROD").AsString, dtBrinde.FieldByName("CDDRV").AsString, false, "0");
                        pedidoBrindeItem.QtdVenda = 0.0M;
                        pedidoBrindeItem.IdfStatusPoliticaComercial = EN_IdfStatusPoliticaComercial.FECHADA;
                        do
                        {
                            // First gift row overall: the policy is loaded and its factor
                            // computed, or 1 when the policy has no multiplicity.
                            if (_politicaComercial.IsEmpty)
                            {
                                _politicaComercial = new MD_PoliticaComercial(dtBrinde.FieldByName("CDPOCO").AsString);
                                if (_politicaComercial.IdfMultiplicidade)
                                {
                                    fator = FatorMultiplicidadeBrinde(_politicaComercial.Codigo);
                                }
                                else
                                {
                                    fator = 1;
                                }
                            }
                            else if (_politicaComercial.Codigo != dtBrinde.FieldByName("CDPOCO").AsString)
                            {
                                // The policy changed between rows, so the factor is recalculated
                                // for the new policy; rows of the same policy reuse the cached
                                // factor.
                                _politicaComercial = new MD_PoliticaComercial(dtBrinde.FieldByName("CDPOCO").AsString);
                                if (_politicaComercial.IdfMultiplicidade)
                                {
                                    fator = FatorMultiplicidadeBrinde(_politicaComercial.Codigo);
                                }
                                else
                                {
                                    fator = 1;
                                }
                            }
                            // Each policy's contribution is its gift quantity times its factor;
                            // for example, policies granting 2 and 3 units with factors 1 and 2
                            // give 2*1 + 3*2 = 8.
                            pedidoBrindeItem.QtdVenda += dtBrinde.FieldByName("QTBRIN").AsInteger * fator;
                        }
                        while (dtBrinde.Next());

                        // One insert per distinct product; on failure both tables are released and
                        // false is returned so GeraPedidoBrinde rolls back the whole gift order.
                        if (pedidoBrindeItem.Insert() <= 0)
                        {
                            dtBrinde.Dispose();
                            dt.Dispose();
                            return false;
                        }
                    }
                }
                while (dt.Next());
            }

            dt.Dispose();
            dtBrinde.Dispose();
            return true;
        }

        /// <summary>
        /// Cálculo para saber o fator de multiplicidade a multiplicar pela quantidade
        /// </summary>
        /// <param name="codigoPoliticaComercial"> Politica comercial a ser filtrada </param>
        /// <returns>Retorna o fator encontrado</returns>
        private int FatorMultiplicidadeBrinde(string codigoPoliticaComercial)
        {
            // Four SELECTs joined by UNION, one per ELEM.IDTIPO. '0' matches the element to the
            // item's product and derivation and divides that item's QTDVND by QTMNIV. '1', '2' and
            // '3' match by PROD.CDGRPR, PROD.CDFORN, and PROD.CDFORN plus CDFAM respectively,
            // summing QTDVND per product before dividing. QTMNIV > 0 keeps the divisor nonzero,
            // and ORDER BY FATOR puts the smallest ratio first.
            string sql = " SELECT ITE.CDPROD, " +
                         "        COALESCE((ITE.QTDVND / ELEM.QTMNIV), 0) AS FATOR " +
                         " FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "                 (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV), " +
                         "                  TMVOPOCOMERCIALELEM ELEM " +
                         " WHERE ITE.CDPED = '" + TextoSql(Codigo) + "' " +
                         "       AND ITE.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' \t " +
                         "       AND ELEM.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' " +
                         "       AND ELEM.IDTIPO = '0' " +
                         "       AND ELEM.CDTPEL = PROD.CDPROD " +
                         "       AND ELEM.CDDRV = PROD.CDDRV " +
                         "       AND ELEM.QTMNIV > 0 " +
                         " UNION " +
                         " SELECT ITE.CDPROD, " +
                         "        COALESCE(((SUM(ITE.QTDVND)) / ELEM.QTMNIV), 0) AS FATOR " +
                         " FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "                 (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV), " +
                         "                  TMVOPOCOMERCIALELEM ELEM " +
                         " WHERE ITE.CDPED = '" + TextoSql(Codigo) + "' " +
                         "       AND ITE.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' \t " +
                         "       AND ELEM.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' " +
                         "       AND ELEM.IDTIPO = '1' " +
                         "       AND ELEM.CDTPEL = PROD.CDGRPR " +
                         "       AND ELEM.QTMNIV > 0 " +
                         " GROUP BY ITE.CDPROD " +
                         " HAVING SUM (ITE.QTDVND) > 0 " +
                         " UNION " +
                         " SELECT ITE.CDPROD, " +
                         "        COALESCE(((SUM(ITE.QTDVND)) / ELEM.QTMNIV), 0) AS FATOR " +
                         " FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "                 (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV), " +
                         "                  TMVOPOCOMERCIALELEM ELEM " +
                         " WHERE ITE.CDPED = '" + TextoSql(Codigo) + "' " +
                         "       AND ITE.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' \t " +
                         "       AND ELEM.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' " +
                         "       AND ELEM.IDTIPO = '2' " +
                         "       AND ELEM.CDTPEL = PROD.CDFORN " +
                         "       AND ELEM.QTMNIV > 0 " +
                         " GROUP BY ITE.CDPROD " +
                         " HAVING SUM (ITE.QTDVND) > 0 " +
                         " UNION " +
                         " SELECT ITE.CDPROD, " +
                         "        COALESCE(((SUM(ITE.QTDVND)) / ELEM.QTMNIV), 0) AS FATOR " +
                         " FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "                 (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV), " +
                         "                  TMVOPOCOMERCIALELEM ELEM " +
                         " WHERE ITE.CDPED = '" + TextoSql(Codigo) + "' " +
                         "       AND ITE.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' \t " +
                         "       AND ELEM.CDPOCO = '" + TextoSql(codigoPoliticaComercial) + "' " +
                         "       AND ELEM.IDTIPO = '3' " +
                         "       AND ELEM.CDTPEL = PROD.CDFORN " +
                         "       AND ELEM.CDFAM  = PROD.CDFAM " +
                         "       AND ELEM.QTMNIV > 0 " +
                         " GROUP BY ITE.CDPROD " +
                         " HAVING SUM (ITE.QTDVND) > 0 " +
                         " ORDER BY FATOR ";
            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);
            // An empty result leaves this at 0, so a multiplicity policy with no matching items
            // contributes no gift quantity.
            decimal _fator = 0.00M;

            if (!dt.IsEmpty)
            {
                // Because rows are ordered by FATOR, the current row holds the smallest ratio, and
                // its truncated value is the starting result.
                _fator = decimal.Truncate(dt.FieldByName("FATOR").AsDecimal);

                dt.First();
                do
                {
                    // Any ratio below 1 lifts the result to 1; otherwise the smallest truncated
                    // ratio wins. For example, ratios 2.7 and 3.2 give 2, while 0.5, 2.7 and 4
                    // give 1.
                    if (dt.FieldByName("FATOR").AsDecimal < 1.0M)
                    {
                        _fator = 1.0M;
                    }
                    else if (decimal.Truncate(dt.FieldByName("FATOR").AsDecimal) < _fator)
                    {
                        _fator = decimal.Truncate(dt.FieldByName("FATOR").AsDecimal);
                    }
                }
                while (dt.Next());
            }

            dt.Dispose();

            // The truncated decimal is cast to int for use as the gift quantity multiplier.
            return (int)_fator;
        }

        /// <summary>
        /// Seleciona os item que não foram negociados na política comercial
        /// </summary>
        /// <returns>Retona a query dos itens sem política</returns>
        public Ldx_DbDataTable SelecionaProdutoSemPolitica()
        {
            // Lists items of this order still without a policy (CDPOCO '0') whose product matches
            // an element of the current policy by one of the four element kinds used in
            // FatorMultiplicidadeBrinde, without the QTMNIV filter. UNION drops repeated
            // DSITEM/QTDVND pairs, so two items with the same description and quantity appear
            // once.
            string sql = " SELECT ITE.DSITEM AS DSITEM, " +
                         "        ITE.QTDVND AS QTDVND " +
                         "   FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "          (ITE.CDPROD = PROD.CDPROD AND ITE.CDDRPR = PROD.CDDRPR), " +
                         "       TMVOPOCOMERCIALELEM ELEM " +
                         "  WHERE ITE.CDPOCO  = '0' " +
                         "     AND ITE.CDPED = '" + TextoSql(_codigo) + "' \t " +
                         "     AND ELEM.CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' " +
                         "     AND ELEM.IDTIPO  = '0' " +
                         "     AND ELEM.CDTPEL = PROD.CDPROD " +
                         "     AND ELEM.CDDRV = PROD.CDDRV " +
                         "  UNION " +
                         " SELECT ITE.DSITEM AS DSITEM, " +
                         "        ITE.QTDVND AS QTDVND " +
                         "   FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "              (ITE.CDPROD = PROD.CDPROD AND ITE.CDDRPR = PROD.CDDRPR), " +
                         "       TMVOPOCOMERCIALELEM ELEM " +
                         "  WHERE ITE.CDPOCO  = '0' " +
                         "        AND ITE.CDPED = '" + TextoSql(_codigo) + "' \t " +
                         "        AND ELEM.CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' " +
                         "        AND ELEM.IDTIPO  = '1' " +
                         "        AND ELEM.CDTPEL = PROD.CDGRPR " +
                         "  UNION " +
                         " SELECT ITE.DSITEM AS DSITEM, " +
                         "        ITE.QTDVND AS QTDVND " +
                         "   FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "              (ITE.CDPROD = PROD.CDPROD AND ITE.CDDRPR = PROD.CDDRPR), " +
                         "       TMVOPOCOMERCIALELEM ELEM " +
                         "  WHERE ITE.CDPOCO  = '0' " +
                         "        AND ITE.CDPED = '" + TextoSql(_codigo) + "' \t " +
                         "        AND ELEM.CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' " +
                         "        AND ELEM.IDTIPO  = '2' " +
                         "        AND ELEM.CDTPEL = PROD.CDFORN " +
                         "  UNION " +
                         " SELECT ITE.DSITEM AS DSITEM, " +
                         "        ITE.QTDVND AS QTDVND " +
                         "   FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON " +
                         "              (ITE.CDPROD = PROD.CDPROD AND ITE.CDDRPR = PROD.CDDRPR), " +
                         "       TMVOPOCOMERCIALELEM ELEM " +
                         "  WHERE ITE.CDPOCO  = '0' " +
                         "        AND ITE.CDPED = '" + TextoSql(_codigo) + "' \t " +
                         "        AND ELEM.CDPOCO = '" + TextoSql(PoliticaComercial.Codigo) + "' " +
                         "        AND ELEM.IDTIPO  = '3' " +
                         "        AND ELEM.CDTPEL = PROD.CDFORN " +
                         "        AND ELEM.CDFAM  = PROD.CDFAM " +
                         "   ORDER BY DSITEM ";

            // The result is returned open with the name TMVSITE, and the caller must dispose it.
            return Persistencia.Conexao.Connection.SelectTable(sql, "TMVSITE");
        }

        /// <summary>
        /// Método que retira a marcação da campanha dos itens do pedido
        /// </summary>
        /// <returns>Retorna true para a execução dentro do critério desejado e false para incorreto</returns>
        public bool AtualizaStatusItensCampanha()
        {
            // Marks every item of this order that has a campaign code other than '0' and IDSTCA
            // '0' by setting IDSTCA to '1'.
            string sql = " UPDATE TMVSITE " +
                            " SET IDSTCA  = '1' " +
                             " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                               "    AND CDCAMP <> '0' " +
                               "    AND IDSTCA = '0' ";

            // Zero affected rows still counts as success, since the order may have no open
            // campaign items; only a negative result is an error.
            return Persistencia.Conexao.Connection.Execute(sql) >= 0;
        }

        /// <summary>
        /// Método que verifica se existe conflitos entre as campanhas.
        /// </summary>
        /// <returns>Retorna true para a execução dentro do critério desejado e false para incorreto.</returns>
        public bool ExisteConflitoEntreCampanhas()
        {
            // Looks for items of this order bound to a nonblank campaign other than the current
            // one. The condition returned by FiltroElementosCampanhaDesconto is appended as more
            // SQL, so it further narrows these items against the current campaign's elements.
            string sql = " SELECT ITE.CDPROD, " +
                         "        ITE.CDDRV " +
                         "   FROM TMVSITE ITE " +
                         "              INNER JOIN TMVOPROD PRO ON (ITE.CDPROD = PRO.CDPROD AND " +
                         "                                           ITE.CDDRV  = PRO.CDDRV) " +
                         "  WHERE ITE.CDPED  = '" + TextoSql(_codigo) + "' " +
                         "       AND ITE.CDCAMP <> '' " +
                         "       AND ITE.CDCAMP <> '" + TextoSql(CampanhaDesconto.Codigo) + "' " +
                         MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(CampanhaDesconto.Codigo, "");

            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            // A single matching row is enough to report a conflict.
            if (!dt.IsEmpty)
            {
                dt.Dispose();
                return true;
            }

            dt.Dispose();
            return false;
        }

        /// <summary>
        /// Método que verifica se todas os itens das campanhas que têm quantidade mínima estão dentro do especificado.
        /// </summary>
        /// <returns>Retorna true para a execução dentro do critério desejado e false para incorreto.</returns>
        public bool ValidaFechamentoCampanhaDesconto(ref string msgErro)
        {
            // Only elements negotiated in this order are checked. For each one, a temporary item
            // for the element's product and derivation is built so QtdVendidaDoElemento can
            // measure the quantity sold, and the first element whose quantity fits no band fails
            // the close.
            foreach (MD_CampanhaDescontoElemento elemento in CampanhaDesconto.SelecionaElementosCampanhaNegociadosNoPed(_codigo))
            {
                if (!MD_CampanhaDescontoQuantidade.QuantidadeSatisfazFaixa(elemento.CampanhaDesconto.Codigo,
                                                                          elemento.Codigo,
                                                                          elemento.QtdVendidaDoElemento(new MD_PedidoItemMD1(this, elemento.Produto, elemento.Derivacao, false, ""), true, null)))
                {
                    msgErro = "A quantidade mínima de itens de algum elemento da campanha não foi atingida. Campanha de Desconto Inválida!";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Exclui os itens vinculados a campanha aberta deste pedido
        /// </summary>
        /// <returns>True = Delete com sucesso</returns>
        public bool RemoveCampanhaAberta()
        {
            // Open campaign items are those with IDSTCA '0' whose CDCAMP is neither '0', null nor
            // empty; all three exclusions are needed because items outside any campaign may carry
            // any of those values.
            string sql = " SELECT CDPED " +
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                          "       AND( CDCAMP <> '0' AND CDCAMP IS NOT NULL AND CDCAMP <> '' ) " +
                          "       AND IDSTCA = '0' ";

            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dt.IsEmpty)
            {
                // The delete uses the same filter as the select, so only open items with a
                // campaign code are removed.
                sql = " DELETE FROM TMVSITE " +
                        " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                        "       AND( CDCAMP <> '0' AND CDCAMP IS NOT NULL AND CDCAMP <> '' ) " +
                        "       AND IDSTCA = '0' ";

                // Rows were just found with the same filter, so a delete affecting no rows is
                // reported as failure.
                if (Persistencia.Conexao.Connection.Execute(sql) <= 0)
                {
                    dt.Dispose();
                    return false;
                }
            }

            dt.Dispose();
            return true;
        }

        /// <summary>
        /// Verifica se o pedido possui itens negociados nesta campanha
        /// </summary>
        /// <returns>True=Possui item</returns>
        public bool PossuiItemNegociadoCampanha()
        {
            string sql = " SELECT ITE.CDPROD, " +
                         "        ITE.CDDRV " +
                         "   FROM TMVSITE ITE " +
                         "  WHERE ITE.CDPED  = '" + TextoSql(_codigo) + "' " +
                         "        AND ITE.CDCAMP = '" + TextoSql(CampanhaDesconto.Codigo) + "' ";

            // Returns whether any item of this order carries the current campaign code.
            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Exclui os itens vinculados a campanha aberta deste pedido
        /// </summary>
        /// <returns>True = Delete com sucesso</returns>
        public bool RemoveItensCampanhaDesconto()
        {
            // Unlike RemoveCampanhaAberta, this filters only by the current campaign code, so that
            // campaign's items are removed whatever their IDSTCA.
            string sql = " SELECT CDPED " +
                           " FROM TMVSITE " +
                          " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                          "       AND CDCAMP = '" + TextoSql(CampanhaDesconto.Codigo) + "' ";

            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dt.IsEmpty)
            {
                sql = " DELETE FROM TMVSITE " +
                        " WHERE CDPED = '" + TextoSql(Codigo) + "' " +
                        "       AND CDCAMP = '" + TextoSql(CampanhaDesconto.Codigo) + "' ";

                if (Persistencia.Conexao.Connection.Execute(sql) <= 0)
                {
                    dt.Dispose();
                    return false;
                }
            }

            dt.Dispose();
            return true;
        }

        /// <summary>
        /// Seleciona os itens que não foram negociados NENHUMA campanha
        /// </summary>
        /// <returns>Retorna a query</returns>
        public Ldx_DbDataTable SelecionaProdutoSemCampanha()
        {
            // Selects items whose CDCAMP is blank after TRIM, narrowed by the current campaign's
            // element filter. CDPROD, CDDRV, CDCNPG and DSUNID are exactly the fields that
            // IncluiItensDaCampanhaNaCampanha reads from each row.
            string sql = " SELECT ITE.CDPROD AS CDPROD, " +
                         "        ITE.CDDRV  AS CDDRV, " +
                         "        ITE.CDCNPG AS CDCNPG, " +
                         "        ITE.DSUNID AS DSUNID " +
                         "   FROM TMVSITE ITE INNER JOIN TMVOPROD PRO ON " +
                         "          (ITE.CDPROD = PRO.CDPROD AND ITE.CDDRPR = PRO.CDDRPR) " +
                         "  WHERE TRIM(ITE.CDCAMP)  = '' " +
                         "     AND ITE.CDPED = '" + TextoSql(_codigo) + "' " +
                         MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(CampanhaDesconto.Codigo, "");

            return Persistencia.Conexao.Connection.SelectTable(sql, "TMVSITE");
        }

        /// <summary>
        /// Atualiza os itens que são da campanha para que participem da tal
        /// </summary>
        /// <param name="_DTITENSSEMCA"> Datatable que o método irá popular com os itens que não estão nas campanhas </param>
        /// <returns>true = existem itens fora das campanhas</returns>
        public bool AtualizaItensDaCampanha(ref Ldx_DbDataTable _DTITENSSEMCA)
        {
            // When rows exist, the table is left open in the ref parameter for the caller to hand
            // to IncluiItensDaCampanhaNaCampanha, which disposes it; on a false return the
            // parameter refers to a table already disposed here.
            _DTITENSSEMCA = SelecionaProdutoSemCampanha();
            if (_DTITENSSEMCA.RecordCount > 0)
            {
                return true;
            }

            _DTITENSSEMCA.Dispose();
            return false;
        }

        /// <summary>
        /// Criar um pedido item para cada item da campanha retirado do parametro DTITENSSEMCA
        /// e atualiza DESCINICIAL, QTVENDA, DESCONTO e VLUNIDAD
        /// </summary>
        /// <returns>true = OK, false = erro ao inserir</returns>
        public bool IncluiItensDaCampanhaNaCampanha(Ldx_DbDataTable DT)
        {
            MD_PedidoItemMD1 pedidoItem = new MD_PedidoItemMD1();

            // The do/while reads the current row before testing Next, so DT must hold at least one
            // row, which AtualizaItensDaCampanha checks before returning true.
            DT.First();
            do
            {

                MD_Produto prod = new MD_Produto(DT.FieldByName("CDPROD").AsString);
                string msg = string.Empty;

                // When a product fits several elements of the campaign, the item is bound to the
                // one ObtemCodigoElementoPrioritarioProdutoParticipa returns.
                string codElemento = MD_CampanhaDescontoElemento.ObtemCodigoElementoPrioritarioProdutoParticipa(CampanhaDesconto, prod);

                MD_CampanhaDescontoElemento campanhaDescontoElemento = new MD_CampanhaDescontoElemento(CampanhaDesconto, codElemento);

                // The existing order item is loaded by product, derivation and the row's payment
                // condition, then attached to the campaign and element before Recalcular runs.
                pedidoItem = new MD_PedidoItemMD1(this, DT.FieldByName("CDPROD").AsString, DT.FieldByName("CDDRV").AsString, false, DT.FieldByName("CDCNPG").AsString);
                pedidoItem.CampanhaDesconto = CampanhaDesconto;
                pedidoItem.ElementoCampanha = campanhaDescontoElemento;
                pedidoItem.Recalcular(false);

                // Promotion and quantity-discount settings are cleared so the campaign band set
                // below is the only discount source for the item.
                pedidoItem.IdfPromocao = false;
                pedidoItem.IdfDescontoQuantidade = false;
                pedidoItem.NroInicioDescQuant = 0;
                pedidoItem.NroFimDescQuant = 0;

                // Debit/credit values, the initial discount and the quantity in the standard unit
                // are refreshed in this order before the item is saved.
                pedidoItem.AtualizaValorTabelaDebitoCredito();
                pedidoItem.AtualizaValorDebitoCredito();
                pedidoItem.AtualizaDescontoInicial();
                pedidoItem.AtualizaQuantidadeVendidaNaUnidadePadrao(DT.FieldByName("DSUNID").AsString);
                // The item is saved before the element's sold quantity is computed from it and
                // before the band discount is applied; the Update result is not checked.
                pedidoItem.Update();

                decimal qtdVendidaCampanha = campanhaDescontoElemento.QtdVendidaDoElemento(pedidoItem, true, null);
                // The band is chosen from the element's total sold quantity, and its PercDescMax
                // becomes both the item's applied and its maximum discount.
                MD_CampanhaDescontoQuantidade campanhaQuant = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(campanhaDescontoElemento, qtdVendidaCampanha);

                pedidoItem.PercDescAcres = campanhaQuant.PercDescMax;
                pedidoItem.PercDescontoMax = campanhaQuant.PercDescMax;
                pedidoItem.AtualizaDesconto(pedidoItem.PercDescontoMax);

                // Propagates band changes to the other items of the campaign. Its return value and
                // message are ignored here, and the method returns true regardless of what
                // happened inside the loop.
                ItemInfluenciaFaixa(pedidoItem, ENN_AcaoPedido.INICIAR_CAMPANHA, ref msg);
            }
            while (DT.Next());


            // DT is disposed here, so the caller must not use it afterwards.
            DT.Dispose();
            return true;

        }


        /// <summary>
        /// Verifica se o pedido da campanha tem relacionamento com alguma campanha existente
        /// </summary>
        public bool ExisteCampanhaRelacionadaPedido()
        {
            // Returns whether any item of this order has a nonblank campaign code.
            string sql = " SELECT ITE.CDCAMP " +
                           " FROM TMVSITE ITE " +
                          " WHERE ITE.CDPED = '" + TextoSql(Codigo) + "' " +
                          "       AND ITE.CDCAMP <> '' ";

            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Avalia todos os itens da campanha e troca as faixas caso a necessidade.
        /// </summary>
        /// <returns>true = alguma faixa foi alterada</returns>
        public static bool ItemInfluenciaFaixa(MD_PedidoItemMD1 item, ENN_AcaoPedido acao,
            ref string msg)
        {
            // faixaAlterada is the result; elementoProx marks that a change was already recorded
            // among the other items of the same element, which keeps the item's own element from
            // being reported a second time below.
            bool faixaAlterada = false;
            bool elementoProx = false;
            string sql = string.Empty;
            string infoFaixaAlterada = string.Empty;

            // sinal scales the manipulated item's QtdVenda that is added to each quantity from
            // QtdVendidaDoElemento. On EXCLUIR it is 0, so a base of 10 with an item of 4 yields
            // 10 instead of 14.
            int sinal = 1;
            if (acao == ENN_AcaoPedido.EXCLUIR)
                sinal = 0;

            //Se o item pertencer ao elemento principal, necessariamente influenciará em todos os produtos daquele
            if (item.ElementoCampanha.TipoElemento == "1")
            {
                // Applies only to items whose element has TipoElemento "1". It selects this
                // campaign's items registered under that element's principal element, provided the
                // principal is among the elements the item's product belongs to.
                sql = "   SELECT CDELEM, CDPROD, CDDRV, PCDSAC " +
                        "    FROM TMVSITE " +
                        "   WHERE CDPED = '" + TextoSql(item.Pedido.Codigo) + "' " +
                        "         AND CDCAMP = '" + TextoSql(item.Pedido.CampanhaDesconto.Codigo) + "' " +
                        "            AND CDELEM = '" + TextoSql(item.ElementoCampanha.ElementoPrincipal) + "' " +
                        "      AND CDELEM IN ( " + MD_CampanhaDescontoElemento.ElementosProdutoPertence(item.Produto, item.CampanhaDesconto) + ")";

                Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

                if (!dr.IsEmpty)
                {
                    do
                    {
                        // Each listed item is reloaded from the order so its own element can
                        // measure the sold quantity, passing the manipulated item as the third
                        // argument.
                        MD_PedidoItemMD1 pedidoItem = new MD_PedidoItemMD1(item.Pedido, dr.FieldByName("CDPROD").AsString, dr.FieldByName("CDDRV").AsString, false, "");

                        MD_CampanhaDescontoQuantidade campanhaQuant = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(new MD_CampanhaDescontoElemento(item.CampanhaDesconto, dr.FieldByName("CDELEM").AsString), pedidoItem.ElementoCampanha.QtdVendidaDoElemento(pedidoItem, true, item) + sinal * item.QtdVenda);

                        // An item is only rewritten when its stored PCDSAC differs from the band's
                        // maximum, so unchanged bands cause no updates.
                        if (dr.FieldByName("PCDSAC").AsDecimal != campanhaQuant.PercDescMax)
                        {
                            pedidoItem.PercDescAcres = campanhaQuant.PercDescMax;
                            pedidoItem.PercDescontoMax = campanhaQuant.PercDescMax;
                            pedidoItem.AtualizaDesconto(pedidoItem.PercDescontoMax);

                            AtualizaItemPedidoCampanhaDesconto(pedidoItem, campanhaQuant);

                            // Only the first changed item in this loop adds a line to the message,
                            // although every changed item is updated.
                            if (!faixaAlterada)
                                infoFaixaAlterada += "Elemento " + dr.FieldByName("CDELEM").AsString + ": faixa " + campanhaQuant.PercDescMax + "%\n";

                            faixaAlterada = true;
                        }
                    }
                    while (dr.Next());
                }
                dr.Close();
                dr.Dispose();
            }

            //Verifica para os outros produtos que não são o que estão sendo manipulados
            sql = "   SELECT CDELEM, CDPROD, CDDRV, PCDSAC " +
                    "    FROM TMVSITE " +
                    "   WHERE CDPED = '" + TextoSql(item.Pedido.Codigo) + "' " +
                    "         AND CDCAMP = '" + TextoSql(item.Pedido.CampanhaDesconto.Codigo) + "' " +
                    "            AND CDELEM = '" + TextoSql(item.ElementoCampanha.Codigo) + "' " +
                    "       AND ( CDPROD <> '" + TextoSql(item.Produto.Codigo) + "' " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " OR CDDRV <> '" + TextoSql(item.Produto.CodDerivacao) + "') " : ") ");

            // Lists the other items in the manipulated item's element. With IdfUtilizaDerivacao
            // set, an item with the same product but another derivation also qualifies; for P1/D1,
            // a row P1/D2 is included, while without derivations it is not.
            Ldx_DbDataReader dr2 = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!dr2.IsEmpty)
            {
                do
                {
                    MD_PedidoItemMD1 pedidoItem = new MD_PedidoItemMD1(item.Pedido, dr2.FieldByName("CDPROD").AsString, dr2.FieldByName("CDDRV").AsString, false, "");

                    MD_CampanhaDescontoQuantidade campanhaQuant;

                    // On EXCLUIR the quantity is measured from the manipulated item with false and
                    // no third argument; for other actions it is measured from each row's item
                    // with the manipulated item passed in.
                    if (acao == ENN_AcaoPedido.EXCLUIR)
                        campanhaQuant = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(new MD_CampanhaDescontoElemento(item.CampanhaDesconto, dr2.FieldByName("CDELEM").AsString), pedidoItem.ElementoCampanha.QtdVendidaDoElemento(item, false, null) + sinal * item.QtdVenda);
                    else
                        campanhaQuant = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(new MD_CampanhaDescontoElemento(item.CampanhaDesconto, dr2.FieldByName("CDELEM").AsString), pedidoItem.ElementoCampanha.QtdVendidaDoElemento(pedidoItem, true, item) + sinal * item.QtdVenda);

                    if (dr2.FieldByName("PCDSAC").AsDecimal != campanhaQuant.PercDescMax)
                    {
                        pedidoItem.PercDescAcres = campanhaQuant.PercDescMax;
                        pedidoItem.PercDescontoMax = campanhaQuant.PercDescMax;
                        pedidoItem.AtualizaDesconto(pedidoItem.PercDescontoMax);

                        AtualizaItemPedidoCampanhaDesconto(pedidoItem, campanhaQuant);

                        // The first change in this element is reported once and sets elementoProx,
                        // which suppresses the item's own element line in the next block.
                        if (!elementoProx)
                        {
                            infoFaixaAlterada += "Elemento " + dr2.FieldByName("CDELEM").AsString + ": faixa " + campanhaQuant.PercDescMax + "%\n";
                            elementoProx = true;
                            faixaAlterada = true;
                        }
                    }
                }
                while (dr2.Next());
            }
            dr2.Close();
            dr2.Dispose();

            // Reads the manipulated item's own element; only the first row is used, since every
            // row shares the same CDELEM.
            sql = "   SELECT CDELEM, CDPROD, CDDRV, PCDSAC " +
                    "    FROM TMVSITE " +
                    "   WHERE CDPED = '" + TextoSql(item.Pedido.Codigo) + "' " +
                    "         AND CDCAMP = '" + TextoSql(item.Pedido.CampanhaDesconto.Codigo) + "' " +
                    "            AND CDELEM = '" + TextoSql(item.ElementoCampanha.Codigo) + "'";

            Ldx_DbDataReader dr3 = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr3.IsEmpty)
            {
                // The band for the item's own element is computed from the item itself plus sinal
                // times its quantity.
                MD_CampanhaDescontoQuantidade campanhaQuant = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(new MD_CampanhaDescontoElemento(item.CampanhaDesconto, dr3.FieldByName("CDELEM").AsString), item.ElementoCampanha.QtdVendidaDoElemento(item, false, null) + sinal * item.QtdVenda);

                // Only when starting a campaign is the manipulated item itself written with the
                // new band; for other actions it is only compared for the message.
                if (acao == ENN_AcaoPedido.INICIAR_CAMPANHA)
                    AtualizaItemPedidoCampanhaDesconto(item, campanhaQuant);

                // A change here is reported only when no other item of the element already
                // reported one, so each element appears at most once in the message.
                if (dr3.FieldByName("PCDSAC").AsDecimal != campanhaQuant.PercDescMax && !elementoProx)
                {
                    infoFaixaAlterada += "Elemento " + dr3.FieldByName("CDELEM").AsString + ": faixa " + campanhaQuant.PercDescMax + "%\n";
                    faixaAlterada = true;
                }
            }

            // msg is only replaced when some band changed; otherwise it keeps whatever the caller
            // passed in.
            if (infoFaixaAlterada != string.Empty)
            {
                msg = "Nova faixa de desconto atingida!\nOs valores foram recalculados para \nprodutos vendidos pelo(s) Elemento(s):\n";
                msg += infoFaixaAlterada;
            }

            dr3.Close();
            dr3.Dispose();

            // True when any band changed in the principal-element loop, among the other items, or
            // for the item's own element while no other item had reported a change.
            return faixaAlterada;
        }



        #endregion
    }
}
