/*
 * Builds and runs one SQL query that lists the products available while an order is being filled
 * in, and returns the rows as a data table. The method puts the select list in sql1 (a short
 * catalog layout or a full order layout), the joins in sql2 and the filters in sql3. It then
 * appends GROUP BY and ORDER BY and passes the text to
 * Persistencia.Conexao.Connection.SelectTable. The columns, joins and filters chosen depend on the
 * selection kind, the search text, the flags passed in and many parameters read from
 * MDN_GlobalVars, plus order state such as Codigo, Cliente, Equipe, Filial and CondicaoPagamento.
 * Several WHERE terms refer to aliases or tables that are added only when the matching parameters
 * are set, so the three parts must change together.
 */
using System;
using System.Collections.Generic;
using System.Landix;
namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        /// <summary>
        /// Returns one row per matching product, or per product and derivation (see the GROUP BY
        /// below), with flag columns that hold the strings '1' or '0'. How txtBusca is read depends
        /// on tipoSelecao: it can be a code, a text fragment, a raw IN list or a raw SQL condition.
        /// resumoPedido changes how sold quantity and grouping treat derivations. catalogo picks
        /// the shorter select list. estado adds a team state condition unless it is NONE.
        /// </summary>
        public Ldx_DbDataTable SelecionaProdutos(string txtBusca, EN_TipoSelecaoProduto tipoSelecao, bool resumoPedido, bool catalogo, EN_EstadoAplicacao estado)
        {
            #region Montar SQL

            // sql1 holds the SELECT list, sql2 the FROM clause with its joins and sql3 the WHERE
            // clause; they are concatenated in that order at the end.
            string sql1, sql2, sql3, sql4, sql5, sql6;
            // Both layouts end without a trailing comma, so the optional CDBARR column added after
            // this branch can follow either one directly.
            if (catalogo)
            {
                // IDFEXC is '1' when the team exclusion join EXC found a row, and IDFDESEJADO is
                // '1' when the wish-list join DES did; the WHERE clause later keeps only IDFEXC =
                // '0'. DSPROD adds the derivation description when derivations are in use.
                sql1 = " SELECT PRO.CDPROD    AS CDPROD, " +
                       "        PRO.CDSKU   AS CDSKU, " +
                       "        PRO.CDDRV   AS CDDRV, " +
                       "        ITE.CDCNPG  AS CDCNPG, " +
                       "        ITE.VLDPAC 	AS VLDPAC, " +
                       "        ITE.VRFRIT 	AS VRFRIT, " +
                       "        CAST (ITE.VLST  AS DOUBLE) AS VLST, " +
                       "        CAST (ITE.VLIPI AS DOUBLE) AS VLIPI, " +
                       "        ITE.PCUNAL 	AS PCUNAL, " +
                       "        PRO.DSITEM  AS DSITEM, " +
                       (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? "        (PRO.DSITEM || ' - ' || PRO.DSDRV) AS DSPROD, " : "        PRO.DSITEM                         AS DSPROD, ") +
                       "        (CASE " + 
                       "           WHEN EXC.CDPROD IS NULL THEN '0' " +
                       "           ELSE '1' " +
                       "         END) AS IDFEXC, " +
                       "        (CASE " +
                       "           WHEN DES.CDPROD IS NULL THEN '0' " +
                       "           ELSE '1' " +
                       "         END) AS IDFDESEJADO, ";


                // When IdfTipoTabelaPrecos is "3" and price tables are chosen per item, the
                // promotion flag comes from TMP_PROMCLI, which is joined in sql2 only in that same
                // mode. Otherwise the flag counts TMVOPROM rows for this client or for client code
                // '0', so either a client-specific or a general promotion sets IDFPROMOCAO to '1'.
                sql1 = sql1 + (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
                     "        (CASE " +
                     "               WHEN (TMP_PROMCLI.TOTCDTAB) > 0 THEN '1' " +
                     "           ELSE '0' " +
                     "         END) AS IDFPROMOCAO, " :

                     "        (CASE" +
                     "            WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL IN ('" + Cliente.Codigo + "', '0') AND PRM.CDPROD = PRO.CDPROD AND  PRM.CDDRV = PRO.CDDRV) > 0 THEN '1' " +
                     "           ELSE '0' " +
                     "         END) AS IDFPROMOCAO, ");

                // IDFNEGOCIADO looks up this product and derivation among the items of order
                // Codigo; when there is no such item the subquery yields NULL and the flag falls
                // to '0'.
                sql1 = sql1 + "         (CASE " +
                              "             WHEN (SELECT CDPROD FROM TMVSITE WHERE CDPED = '" + Codigo + "' AND CDPROD = PRO.CDPROD AND CDDRV = PRO.CDDRV) THEN '1' ELSE '0' " +
                              "           END) AS IDFNEGOCIADO ";

                // SEMEST marks a product as out of stock. With branch stock it reads either
                // FILPRODAUX.SOMAQTDEST, which is joined in sql2 under the same three flags, or
                // this branch's FIL.QTEST. With derivations it sums QTESTM over every derivation
                // of the product, so stocks of 4 and -4 give 0 and the flag is '1'. Otherwise it
                // checks the row's own QTESTM.
                if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
                    {
                        sql1 += " , (CASE WHEN (FILPRODAUX.SOMAQTDEST <= 0) THEN '1' ELSE '0' END ) AS SEMEST ";
                    }
                    else
                    {
                        sql1 += " , (CASE WHEN FIL.QTEST <= 0 THEN '1' ELSE '0' END ) AS SEMEST ";
                    }
                }
                else if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    sql1 += " , (CASE WHEN (SELECT SUM(QTESTM) AS ESTPROD FROM TMVOPROD WHERE CDPROD = PRO.CDPROD GROUP BY CDPROD) <= 0 THEN '1' ELSE '0' END ) AS SEMEST ";
                }
                else
                {
                    sql1 += " , (CASE WHEN PRO.QTESTM <= 0 THEN '1' ELSE '0' END ) AS SEMEST ";
                }

                // NRSQIT is the item's sequence in the order, which the ORDER BY can use; it is
                // NULL for products not yet in the order whenever ITE is a LEFT JOIN.
                sql1 += " , ITE.NRSQIT AS NRSQIT ";
                sql1 += " , PRO.CDGRPR AS CDGRPR";

                // IDPRCLI is '1' for a promotion tied to this client, '2' for one under client
                // code '0' and '0' otherwise. The client test comes first, so a product with both
                // kinds gets '1'. In the per-item table mode it can only be '2' or '0'. The
                // PROMOCAO selection filters on this alias outside that mode.
                sql1 += MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
                    " , (CASE  WHEN (TMP_PROMCLI.TOTCDTAB) > 0 THEN '2'  ELSE '0'  END) AS IDPRCLI " :
                   " , (CASE  WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '" + Cliente.Codigo + "' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '1'  WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '0' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '2'  ELSE '0'  END) AS IDPRCLI ";
            }

            else
            {
                // The order layout adds tax data from TRB, similarity info and more flags to the
                // item values from ITE. IDFRAC is '1' when QTAGRM has a fractional part: 2.25 -
                // ROUND(2.25) = 0.25 gives '1', while 6 gives '0'. CDPRODINT drops leading zeros
                // when IdfRetiraZerosEsquerda is set, so '000123' becomes '123'. When resumoPedido
                // is true, QTDVND sums this order's quantity per product and derivation; otherwise
                // it sums over all derivations of the product, in line with the GROUP BY choice
                // below.
                sql1 = " SELECT PRO.CDPROD AS CDPROD," +
                       "        PRO.CDSIMI  AS CDSIMI," +
                       "        PRO.CDSKU  AS CDSKU, " +
                       "        PRO.CDDRV  AS CDDRV, " +
                       "        ITE.CDCNPG AS CDCNPG," +
                       "        CAST (ITE.VLDPAC AS DOUBLE) AS VLDPAC," +
                       "        ITE.VRFRIT 	AS VRFRIT," +
                       "        ITE.PCUNAL 	AS PCUNAL," +
                       "        CAST(ITE.VLST AS DOUBLE)  AS VLST," +
                       "        CAST(ITE.VLIPI AS DOUBLE) AS VLIPI," +
                       "        PRO.DSITEM AS DSITEM," +
                       "        PRO.DSCRPR AS DSCRPR," +
                       "        PRO.DSDRV  AS DSDRV, " +
                       "        PRO.CDBARP AS CDBARP," +
                       "        PRO.CDBARC AS CDBARC," +
                       "        PRO.IDPOSI AS IDPOSI," +
                       "        PRO.VLPRCU AS VLPRCU," +
                       "        TRB.PCREDU AS PCREDU," +
                       "        TRB.PCTRIB AS PCTRIB, " +
                       "(CASE WHEN EXISTS (SELECT 1 FROM TMVOPRODSIMI WHERE CDPROD = PRO.CDPROD) THEN '1' ELSE '0' END) AS IDSIMI, " +
                       (MDN_GlobalVars.ParametrosGlobais.IdfEmbalagemListaProdutos == "1" ? "PRO.DSEMB  AS DSEMB, " : "") +
                       "        ITE.CDTAB  AS CDTAB," +
                       "        ITE.CDPOCO  AS CDPOCO," +
                       "        (CASE WHEN PRO.QTAGRM - ROUND(PRO.QTAGRM) <> 0 THEN '1' ELSE '0' END) AS IDFRAC, " +
                       (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " CAST(CAST(PRO.CDPROD AS INTEGER) AS VARCHAR) " : " PRO.CDPROD ") + " AS CDPRODINT, " +
                       (resumoPedido ? "        (SELECT SUM(IFNULL(CAST(QTDVND AS DOUBLE), 0.0)) FROM TMVSITE WHERE CDPROD = PRO.CDPROD AND CDDRV = PRO.CDDRV AND CDPED = '" + Codigo + "') AS QTDVND, "
                       : "        (SELECT SUM(IFNULL(CAST(QTDVND AS DOUBLE), 0.0)) FROM TMVSITE WHERE CDPROD = PRO.CDPROD AND CDPED = '" + Codigo + "') AS QTDVND, ") +
                       "        CAST(IFNULL(ITE.VLTAB,  0.0) AS DOUBLE) AS VLTAB," +
                       "        CAST(IFNULL(ITE.VLVEND, 0.0) AS DOUBLE) AS VLVEND," +
                       "        CAST(IFNULL(ITE.PCDSAC, 0.0) AS DOUBLE) AS PCDSAC," +
                       "        CAST(IFNULL(ITE.VLTOT,  0.0) AS DOUBLE) AS VLTOT," +
                       "        (CASE" +
                       "           WHEN EXC.CDPROD IS NULL THEN '0'" +
                       "           ELSE '1'" +
                       "         END) AS IDFEXC," +
                       "        (CASE WHEN DES.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFDESEJADO, ";
                // This is the same stock rule as in the catalog branch, but each variant ends with
                // a comma because more columns follow.
                if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
                    {
                        sql1 += " (CASE WHEN (FILPRODAUX.SOMAQTDEST <= 0) THEN '1' ELSE '0' END ) AS SEMEST, ";
                    }
                    else
                    {
                        sql1 += " (CASE WHEN FIL.QTEST <= 0 THEN '1' ELSE '0' END ) AS SEMEST, ";
                    }
                }
                else if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    sql1 += " (CASE WHEN (SELECT SUM(QTESTM) AS ESTPROD FROM TMVOPROD WHERE CDPROD = PRO.CDPROD GROUP BY CDPROD) <= 0 THEN '1' ELSE '0' END ) AS SEMEST, ";
                }
                else
                {
                    sql1 += " (CASE WHEN PRO.QTESTM <= 0 THEN '1' ELSE '0' END ) AS SEMEST, ";
                }

                // The remaining columns are: IDPRCLI as in the catalog branch; DESCQUANT from the
                // TMP_DESCQTD join; IDFNEG when any derivation of the product is in this order;
                // IDCOMBO when the product is an item (ITC) or allied item (ITA) of
                // ComboPromocional; and IDF_GBRINDE when a gift rule covers today's date.
                // IDF_RESTRICAO is computed only under a commercial policy. IDF_PRODCAMP is
                // computed only when IdfRegraPromocaoCombo is "3", from campaigns active today
                // that match the client on client, group and channel (or leave them blank) and
                // whose element fields are '0' or equal to the product's.
                sql1 += (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
                      "        (CASE   \n" +
                      "               WHEN (TMP_PROMCLI.TOTCDTAB) > 0 THEN '2'" +
                      "           ELSE '0'" +
                      "         END) AS IDPRCLI, " :
                      "        (CASE" +
                      "            WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '" + Cliente.Codigo + "' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '1'" +
                      "            WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '0' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '2'" +
                      "            ELSE '0'" +
                      "         END) AS IDPRCLI, ") +

                    "         (CASE WHEN TMP_DESCQTD.CDPROD IS NULL THEN '0' ELSE '1' END) AS DESCQUANT, " +

                    "         (CASE WHEN EXISTS (SELECT 1 FROM TMVSITE WHERE CDPED = '" + Codigo + "' AND CDPROD = PRO.CDPROD) THEN '1' ELSE '0' END) AS IDFNEG, " +

                     "         (CASE WHEN ITC.CDPROD IS NOT NULL THEN '1' " +
                     "               WHEN ITA.CDPROD IS NOT NULL THEN '1' " +
                     "               ELSE '0' " +
                     "         END) AS IDCOMBO, " +

                      "         (CASE WHEN (SELECT " +
                      "                         COUNT(BRINDE.CDPRBR) " +
                      "                     FROM " +
                      "                         TMVOBRINDE BRINDE " +
                      "                     WHERE " +
                      "                         BRINDE.CDPROD = PRO.CDPROD AND " +
                      "                         BRINDE.CDDRV = PRO.CDDRV AND " +
                      "                         BRINDE.DTINIC <= " + Persistencia.Conexao.Connection.DateNowDataBase() + " AND " +
                      "                         BRINDE.DTFIM >= " + Persistencia.Conexao.Connection.DateNowDataBase() + ") > 0 THEN '1' " +
                      "               ELSE '0' " +
                      "          END) AS IDF_GBRINDE, " +  // Verifica se tem um campo marcado como brinde.

                     "          PRO.IDPOCO AS IDPOCO, " + //Verifica se essa loja controla essa poltica comercial para mostrar no momento de gerar o pedido.

                        (IsPoliticaComercial ?

                     "          (CASE WHEN (SELECT " +
                     "                         COUNT(RESTRICAO.CDPOCO) " +
                     "                     FROM " +
                     "                         TMVOPOCOMERCIALRESTRICAO RESTRICAO INNER JOIN TMVOPOCOMERCIAL POCOMERCIAL ON (RESTRICAO.CDPOCO = POCOMERCIAL.CDPOCO) " +
                     "                     WHERE " +
                     "                         POCOMERCIAL.CDPOCO = '" + PoliticaComercial.Codigo + "' AND " +
                     "                         RESTRICAO.CDPROD = PRO.CDPROD AND " +
                     "                         RESTRICAO.CDDRV = PRO.CDDRV ) > 0 THEN '1' " +
                     "               ELSE '0' " +
                     "          END) AS IDF_RESTRICAO, " : " '0' AS IDF_RESTRICAO, ") + // Verifica se o item está restrito a essa política comercial.


                     (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais ? " FIL.IDPOME AS IDPOME, " : " '0' AS IDPOME, ") +
                     " IDPROF, " +
                     "      PRO.DSINFO AS DSINFO,  " +
                     "      CAST(ITE.PCMARG AS DOUBLE) AS PCMARG,  " +


                    (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3" ?

                     "          (CASE WHEN (SELECT COUNT(CAMPANHADS.CDCAMP) " +
                     "                        FROM TMVOCAMPANHADS   CAMPANHADS INNER JOIN " +
                     "                            TMVOCAMPANHADSEL CAMPANHAEL ON(CAMPANHAEL.CDCAMP = CAMPANHADS.CDCAMP) " +
                     "                       WHERE CAMPANHADS.DTINI   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
                     "                        AND CAMPANHADS.DTFIM   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
                     "                        AND ((CAMPANHADS.CDCL   = '" + Cliente.Codigo + "' OR ((TRIM(CAMPANHADS.CDCL)   = '' OR TRIM(CAMPANHADS.CDCL)   IS NULL))) " +
                     "                          AND  (CAMPANHADS.CDGRCL = '" + Cliente.CodGrupo + "' OR ((TRIM(CAMPANHADS.CDGRCL) = '' OR TRIM(CAMPANHADS.CDGRCL) IS NULL))) " +
                     "                          AND  (CAMPANHADS.CDCANV = '" + Cliente.CodCanalVendas + "' OR ((TRIM(CAMPANHADS.CDCANV) = '' OR TRIM(CAMPANHADS.CDCANV) IS NULL)))) " +
                     "                         AND (CAMPANHAEL.CDDIME  = '0' OR CAMPANHAEL.CDDIME = PRO.CDDIME) " +
                     "                         AND (CAMPANHAEL.CDFORN  = '0' OR CAMPANHAEL.CDFORN = PRO.CDFORN) " +
                     "                         AND (CAMPANHAEL.CDFAM   = '0' OR CAMPANHAEL.CDFAM  = PRO.CDFAM ) " +
                     "                         AND (CAMPANHAEL.CDGRPR  = '0' OR CAMPANHAEL.CDGRPR = PRO.CDGRPR) " +
                     "                         AND (CAMPANHAEL.CDSBGR  = '0' OR CAMPANHAEL.CDSBGR = PRO.CDSBGR) " +
                     "                         AND (CAMPANHAEL.CDPROD  = '0' OR CAMPANHAEL.CDPROD = PRO.CDPROD)) > 0 THEN '1' " +
                     "                ELSE '0' " +
                     "          END) AS IDF_PRODCAMP, " : " '0' AS IDF_PRODCAMP, ") +

                     (MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoCli ? "    (CASE " +
                      "            WHEN (SELECT COUNT(PRODPOSCLI.CDPROD) FROM TMVOPRODPOSCLI PRODPOSCLI WHERE PRODPOSCLI.IDPOSI = '1' AND PRODPOSCLI.CDPROD = PRO.CDPROD AND PRODPOSCLI.CDCL = '" + Cliente.Codigo + "' ) > 0 THEN '1' " +
                      "           ELSE '0' " +
                      "         END) AS IDPOSICL " :
                      "   '0' AS  IDPOSICL ") +
                     " , PRO.IDESTB AS IDESTB " +
                     " , ITE.NRSQIT AS NRSQIT " +
                     " , PRO.IDPFIX AS IDPFIX ";

            }
            // PRO is the driving table; the other tables are joined to it by CDPROD, and mostly
            // also by CDDRV.
            sql2 = " FROM TMVOPROD PRO ";

            // The cast compares the enum as an integer; in mode 0 the barcode column is just an
            // empty placeholder.
            if ((int)MDN_GlobalVars.ParametrosGlobais.IdfDinBuscaCodBarras == 0)
            {
                sql1 += " , '' AS CDBARR ";
            }

            // GL is added without a join condition so that its IDPRES value is available to the
            // stock filter at the end of the WHERE clause.
            sql2 += ", TMVSPARAMGL GL ";
            // For PRODUTO_CONDICAO the payment-condition link is a LEFT JOIN, so products with no
            // link stay in the result. The WHERE clause for that kind then keeps products linked
            // to this condition and products with no link at all.
            if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_CONDICAO)
            {
                sql2 += " LEFT JOIN TMVOCNDPGTOPROD CNDPGTOPROD ON (CNDPGTOPROD.CDPROD = PRO.CDPROD " +
                        " AND CNDPGTOPROD.CDDRV = PRO.CDDRV " +
                        " AND CNDPGTOPROD.CDCNPG = '" + CondicaoPagamento.Codigo + "') ";
            }
            // When MD_Produto.ExisteRegTMVOPRODCNDPGTO returns true for the current condition,
            // products must have a TMVOPRODCNDPGTO row for it, whatever the selection kind.
            if ((MD_Produto.ExisteRegTMVOPRODCNDPGTO(CondicaoPagamento.Codigo)))
            {
                sql2 += " INNER JOIN TMVOPRODCNDPGTO PRODCNDPGTO ON " +
                        "  (PRODCNDPGTO.CDPROD = PRO.CDPROD " +
                        "   AND PRODCNDPGTO.CDDRV = PRO.CDDRV " +
                        "   AND PRODCNDPGTO.CDCNPG = '" + CondicaoPagamento.Codigo + "' )";
            }
            // VENDIDOS, QUANT_ZERO and DESC_QUANT_RESUMO inner-join the items, so only products
            // already in order Codigo appear; other kinds leave ITE NULL for products not yet
            // added. DESC_QUANTIDADE makes the discount subquery an inner join. That keeps
            // products with a type A, F or O discount valid today whose region and praça match the
            // client's or are blank. The subquery's GROUP BY keeps one row per product and
            // derivation, so products are not duplicated. DESEJADOS_CATALOGO keeps only this
            // order's wish-list products.
            sql2 += " " + (tipoSelecao == EN_TipoSelecaoProduto.VENDIDOS || tipoSelecao == EN_TipoSelecaoProduto.QUANT_ZERO || tipoSelecao == EN_TipoSelecaoProduto.DESC_QUANT_RESUMO ? " INNER " : " LEFT ") +

                    "  JOIN TMVSITE ITE ON (ITE.CDPROD = PRO.CDPROD AND "+
                    "         ITE.CDDRV  = PRO.CDDRV  AND "+
                    "         ITE.CDPED  = '" + Codigo + "') " +

                    (tipoSelecao == EN_TipoSelecaoProduto.DESC_QUANTIDADE ? " INNER " : " LEFT ") +
                    "  JOIN (SELECT QNT.CDPROD, QNT.CDDRV" +
                    "           FROM TMVODESCQUANT QNT" +
                    "          WHERE (QNT.CDREG  = '" + Cliente.CodRegiao + "' OR QNT.CDREG  = '' OR QNT.CDREG  IS NULL) AND" +
                    "                (QNT.CDPRAC = '" + Cliente.Praca.Codigo + "' OR QNT.CDPRAC = '' OR QNT.CDPRAC IS NULL) AND" +
                    "                QNT.TPDESC IN ('A', 'F', 'O') AND" +
                    "                QNT.DTININ <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " AND" +
                    "                QNT.DTFIM  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + "" +
                    "      GROUP BY QNT.CDPROD, QNT.CDDRV) TMP_DESCQTD ON (TMP_DESCQTD.CDPROD = PRO.CDPROD AND TMP_DESCQTD.CDDRV = PRO.CDDRV) " +


                    (tipoSelecao == EN_TipoSelecaoProduto.DESEJADOS_CATALOGO ? " INNER " : " LEFT ") +
                    "  JOIN TMVSITEDESEJO DES     ON (DES.CDPED  = '" + Codigo + "' AND " +
                    "         DES.CDPROD = PRO.CDPROD       AND " +
                    "         DES.CDDRV  = PRO.CDDRV) ";

            // With IdfCategoria BRINDE this join is skipped, so those products need no price.
            // Otherwise it is added when the table mode is neither "3" nor "6", when tables are
            // not chosen per item, or in mode "3" with team tables outside resumoPedido and
            // catalogo. It drops any product whose DesColunaPrecos column is not above zero.
            if (IdfCategoria != EN_CategoriaPedido.BRINDE)
            {
                if ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3" && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "6") ||
                    ((MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM) || (MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && !resumoPedido && !catalogo)))
                {
                    // In mode "5" the allowed tables are the client's tables for the product's
                    // company in TMVOTABEMP. CodTabelaPreco is used only when the client has no
                    // entry for that company. Other modes use CodTabelaPreco directly.
                    sql2 += " INNER JOIN TMVOLIVRO LIV     ON (LIV.CDPROD = PRO.CDPROD" +
                            "              AND         LIV.CDDRV  = PRO.CDDRV" +
                            "               AND " + (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5" ?
                            "    (LIV.CDTAB IN (SELECT CDTAB FROM TMVOTABEMP WHERE CDCL = '" + Cliente.Codigo + "' AND CDEMPR = PRO.CDEMPR" +
                            "                    UNION" +
                            "                    SELECT '" + CodTabelaPreco + "' AS CDTAB FROM TMVSPARAMGL " +
                            "                     WHERE  NOT EXISTS (SELECT 1 FROM TMVOTABEMP WHERE CDCL = '" + Cliente.Codigo + "' AND CDEMPR = PRO.CDEMPR)  " +
                            "                   )" +
                            "      ) AND " :

                            " LIV.CDTAB = '" + CodTabelaPreco + "' AND ") +
                            " LIV." + DesColunaPrecos + " > 0) ";
                }
            }
            // For each product and derivation, TMP_PROMCLI counts the price tables with IDPROM =
            // '1' that contain it, and it stays NULL when none do. It is joined only in the mode
            // whose select list reads TOTCDTAB.
            sql2 += (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
                    " LEFT JOIN (" +
                    " SELECT LIVRO.CDPROD, LIVRO.CDDRV, COUNT(LIVRO.CDTAB) AS TOTCDTAB " +
                    "    FROM TMVOLIVRO LIVRO " +
                    "   WHERE LIVRO.CDTAB IN (SELECT TABPRECO.CDTAB" +
                    "                           FROM TMVOTABPRECO TABPRECO" +
                    "                          WHERE TABPRECO.IDPROM = '1')" +
                    "GROUP BY LIVRO.CDPROD, LIVRO.CDDRV) TMP_PROMCLI ON (TMP_PROMCLI.CDPROD = PRO.CDPROD AND TMP_PROMCLI.CDDRV = PRO.CDDRV)" :
                    " ");

            // When branches are in use, only products present for Filial.Codigo remain, and the
            // FIL alias becomes available to SEMEST, IDPOME and the NAO_POSITIVADOS and
            // APRESENTADO_NA_ABERTURA filters. A supervisor under the per-team product filter is
            // also limited to rows for Equipe.Codigo.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                sql2 += " INNER JOIN TMVOFILIPROD FIL     ON (FIL.CDPROD = PRO.CDPROD AND " +
                        "         FIL.CDDRV  = PRO.CDDRV  AND " +
                        (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "        FIL.CDEQP  = '" + Equipe.Codigo + "' AND " : "") +
                        "        FIL.CDFILI = '" + Filial.Codigo + "') ";
            }

            // Holds an extra WHERE term that is appended late, at the point shown below. It stays
            // empty except for PROMOCAO outside the per-item table mode.
            string filtroIdfPromocao = "";
            if (tipoSelecao == EN_TipoSelecaoProduto.PROMOCAO)
            {
                // In the per-item table mode, a promotion means the product is in some promotional
                // price table, which the inner join enforces. Otherwise the filter on the IDPRCLI
                // alias keeps products with a client-specific or a general promotion.
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                {
                    sql2 += " INNER JOIN TMVOLIVRO LIVRO     ON ( LIVRO.CDTAB IN (SELECT TABPRECO.CDTAB" +
                            "                          FROM TMVOTABPRECO TABPRECO" +
                            "                         WHERE TABPRECO.IDPROM = '1') AND" +
                            "          LIVRO.CDPROD = PRO.CDPROD AND" +
                            "          LIVRO.CDDRV = PRO.CDDRV  ) ";
                }
                else
                {
                    filtroIdfPromocao = " AND IDPRCLI <> '0' ";
                }
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.VENDAS_ANTERIORES)
            {
                // Keeps products that appear on any invoice of this client. DISTINCT collapses
                // repeated invoice lines so that each product and derivation joins once.
                sql2 += " INNER JOIN " +
                        "      (SELECT DISTINCT " +
                        "             INF.CDPROD, " +
                        "             INF.CDDRV " +
                        "        FROM TMVOITNFS INF INNER JOIN " +
                        "             TMVOCNFS  CNF ON(CNF.CDNF = INF.CDNF AND CNF.CDCL = '" + Cliente.Codigo + "')) TMPO_INF ON(TMPO_INF.CDPROD = PRO.CDPROD AND TMPO_INF.CDDRV = PRO.CDDRV)";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.ITENS_NAO_NEGOCIADOS)
            {
                // Uses the same invoice history, but leaves out products whose code is already in
                // this order in any derivation.
                sql2 += " INNER JOIN " +
                        "      (SELECT DISTINCT " +
                        "             INF.CDPROD, " +
                        "             INF.CDDRV " +
                        "        FROM TMVOITNFS INF INNER JOIN " +
                        "             TMVOCNFS  CNF ON(CNF.CDNF = INF.CDNF AND CNF.CDCL = '" + Cliente.Codigo + "')) TMPO_INF ON(TMPO_INF.CDPROD = PRO.CDPROD AND " +
                        "                                                                                                        TMPO_INF.CDDRV  = PRO.CDDRV  AND " +
                        "                                                                                                        TMPO_INF.CDPROD NOT IN (SELECT CDPROD FROM TMVSITE ITE WHERE ITE.CDPED = '" + Codigo + "' ))";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.FORNECEDOR && txtBusca != "")
            {
                // Only a non-empty search adds this join for FORNECEDOR, and FAMILIA below works
                // the same way; with an empty search no supplier or family filter is applied.
                sql2 += " INNER JOIN TMVOFORNECEDOR FORNECEDOR     ON (FORNECEDOR.CDFORN = PRO.CDFORN  " +
                        (txtBusca != "" ? "       AND FORNECEDOR.CDFORN = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " : ") ");
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.FAMILIA && txtBusca != "")
            {
                sql2 += " INNER JOIN TMVOFAMILIA FAMILIA     ON (FAMILIA.CDFAM = PRO.CDFAM  " +
                        (txtBusca != "" ? "       AND FAMILIA.CDFAM = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " : ") ");
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.EMPRESA)
            {
                // With an empty search the join only requires PRO.CDEMPR to exist in TMVOEMP;
                // otherwise the product's company must equal the search text.
                sql2 += " INNER JOIN TMVOEMP EMPRESA     ON (EMPRESA.CDEMPR = PRO.CDEMPR  " +
                        (txtBusca != "" ? "       AND PRO.CDEMPR = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " : ") ");
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.GRUPO_PRODUTO && MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
            {
                // When a product may belong to several groups, membership comes from
                // TMVOASSGRPRPROD; the single-group case filters on PRO.CDGRPR in the WHERE clause
                // instead.
                sql2 += " INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD     ON (ASSGRPRPROD.CDPROD = PRO.CDPROD" +
                        "           AND ASSGRPRPROD.CDDRV = PRO.CDDRV " +
                        (txtBusca != "" ? "       AND ASSGRPRPROD.CDGRPR = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " : ") ");
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.CODIGO_FABRICANTE_PRODUTO)
            {
                // Matches the manufacturer code exactly, unlike DESCRICAO_FABRICANTE_PRODUTO
                // below.
                sql2 += " INNER JOIN TMVOPRODFABRICANTE FAB ON (FAB.CDPROD = PRO.CDPROD AND FAB.CDDRV = PRO.CDDRV " + (txtBusca != "" ? " AND FAB.CDFAB = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " : ") ");
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.DESCRICAO_FABRICANTE_PRODUTO)
            {
                // The search text is wrapped in % on both sides, so 'ABC' matches any manufacturer
                // name that contains ABC.
                sql2 += " INNER JOIN TMVOPRODFABRICANTE FBP ON (FBP.CDPROD = PRO.CDPROD AND FBP.CDDRV = PRO.CDDRV) " +
                        " INNER JOIN TMVOFABRICANTE     FAB ON (FAB.CDFAB  = FBP.CDFAB  AND FAB.DSFAB LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%') ";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.APLICACAO)
            {
                sql2 += " INNER JOIN TMVOPRODAPLIC PRODAPLIC ON (PRODAPLIC.CDPROD = PRO.CDPROD AND PRODAPLIC.CDDRV = PRO.CDDRV " + (txtBusca != "" ? " AND PRODAPLIC.CDAPLI = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " : ") ");
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_SIMILAR)
            {
                // Lists the products registered as similar to the product code in txtBusca. Rows
                // of TMVOPRODSIMI for that code with IDSIPR = '1' point to the listed products
                // through CDSIMI.
                sql2 += " INNER JOIN TMVOPRODSIMI PRODSIMI    ON (PRODSIMI.CDSIMI = PRO.CDPROD AND " +
                    "        PRODSIMI.IDSIPR  = '1' AND " +
                    "        PRODSIMI.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' )";
            }

            // Team exclusions are a LEFT JOIN so that IDFEXC can be computed; the WHERE clause
            // then drops products that have an exclusion row for Equipe.Codigo.
            sql2 += " LEFT JOIN TMVOEXCPROD EXC    ON (EXC.CDPROD = PRO.CDPROD AND " +
                    "        EXC.CDDRV  = PRO.CDDRV  AND " +
                    "        EXC.CDEQP  = '" + Equipe.Codigo + "') ";

            // Under the per-team product filter, a supervisor user sees only the products assigned
            // to Equipe.Codigo in TMVOPRODVEND.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                sql2 += " INNER JOIN TMVOPRODVEND PVN     ON (PVN.CDPROD = PRO.CDPROD AND " +
                        "         PVN.CDDRV  = PRO.CDDRV  AND " +
                        "         PVN.CDEQP  = '" + Equipe.Codigo + "') ";
            }

            // Both combo joins use ComboPromocional.Codigo and only feed IDCOMBO; as LEFT JOINs
            // they remove no products.
            sql2 += " LEFT JOIN TMVOITCOMBPROM ITC    ON (ITC.CDPROD = PRO.CDPROD AND " +
                    "        ITC.CDDRV  = PRO.CDDRV  AND " +
                    "        ITC.CDCBPR = '" + ComboPromocional.Codigo + "')";

            sql2 += " LEFT JOIN TMVOITEALICOMB ITA    ON (ITA.CDPROD = PRO.CDPROD AND " +
                    "        ITA.CDDRV  = PRO.CDDRV  AND " +
                    "        ITA.CDCBPR = '" + ComboPromocional.Codigo + "')";

            // Tax rates are looked up by the product's tax class and the client's main state; when
            // no rate is found, PCREDU and PCTRIB are NULL.
            sql2 += " LEFT JOIN TMVOTRIBUT TRB    ON (TRB.CDTFPR = PRO.CDTFPR AND " +
                    "        TRB.CDUF   = '" + Cliente.UfPrincipal + "')";

            // This join is needed whenever SEMEST reads FILPRODAUX.SOMAQTDEST. As an inner join it
            // also drops products with no summed branch stock row.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais
                && MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
            {
                sql2 += " INNER JOIN TMVOFILIPRODAUX FILPRODAUX ";
                sql2 += " ON ( FILPRODAUX.CDPROD = PRO.CDPROD AND FILPRODAUX.CDDRV = PRO.CDDRV ) ";
            }

            // Filters on the select-list alias IDFEXC, so every query leaves out products excluded
            // for the team.
            sql3 = " WHERE IDFEXC = '0' ";

            // Exact match on the packaging text. Like the other quoted searches, the text goes
            // through MD_GlobalVars.TrataAspasSimples before it is placed in quotes.
            if (tipoSelecao == EN_TipoSelecaoProduto.EMBALAGEM)
            {
                sql3 = sql3 + " AND DSEMB = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "'";
            }

            if (tipoSelecao == EN_TipoSelecaoProduto.COD_SKU)
            {
                sql3 = sql3 + " AND CDSKU = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "'";
            }

            // With the folder filter on and a supervisor user, a product must be in at least one
            // folder assigned to Equipe.Codigo.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                sql3 = sql3 + "  AND EXISTS ( SELECT 1 " +
                              "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                              "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                              "                     PRO.CDPROD = PRODPASTA.CDPROD AND " +
                              "                     PRO.CDDRV = PRODPASTA.CDDRV AND " +
                              "                     EQPPASTA.CDEQP = '" + Equipe.Codigo + "') ";
            }

            // Products blocked for this client, and products of suppliers blocked for this client,
            // are removed in every query.
            sql3 = sql3 + "  AND NOT EXISTS ( SELECT 1 " +
                          "                    FROM TMVOEXCCLIPROD EXCCLIPROD " +
                          "                    WHERE PRO.CDPROD = EXCCLIPROD.CDPROD AND " +
                          "                          PRO.CDDRV = EXCCLIPROD.CDDRV AND " +
                          "                          EXCCLIPROD.CDCL  = '" + Cliente.Codigo + "') ";

            sql3 = sql3 + "  AND NOT EXISTS ( SELECT 1 " +
                          "                    FROM TMVOEXCCLIFORN EXCCLIFORN " +
                          "                    WHERE PRO.CDFORN = EXCCLIFORN.CDFORN AND " +
                          "                          EXCCLIFORN.CDCL  = '" + Cliente.Codigo + "') ";

            // Under a commercial policy, a product must match at least one list: product and
            // derivation pairs, groups, suppliers, or supplier and family pairs. All lists are
            // ORed inside one outer parenthesis. The first non-empty list opens it with ' AND ((',
            // later lists join with ' OR (', and the final ') ' closes it. When every list is
            // empty, nothing is added.
            if (IsPoliticaComercial)
            {
                List<MD_Produto> lstProd = PoliticaComercial.ProdutosPolitica;
                if (lstProd.Count > 0)
                {
                    sql3 += " AND ((";
                    foreach (MD_Produto produto in lstProd)
                    {
                        sql3 = sql3 + "    ( PRO.CDPROD = '" + produto.Codigo + "' AND " +
                              "      PRO.CDDRV = '" + produto.CodDerivacao + "' ) OR ";
                    }
                    // Cuts the last 'OR ' written by the loop and keeps the space before it, so
                    // two products give '( P1 ) OR ( P2 ) ' before ') ' closes the inner group.
                    sql3 = sql3.Substring(0, sql3.Length - 3);
                    sql3 += ") ";
                }

                List<string> lstGrupos = PoliticaComercial.GruposPolitica;
                if (lstGrupos.Count > 0)
                {
                    if (lstProd.Count > 0)
                        sql3 += " OR ( PRO.CDGRPR IN (";
                    else
                        sql3 += " AND (( PRO.CDGRPR IN (";

                    foreach (string grupo in lstGrupos)
                    {
                        sql3 = sql3 + "  '" + grupo + "' , ";
                    }
                    // Cuts the trailing ', ', so groups G1 and G2 end as IN (  'G1' ,   'G2' ))
                    // with the inner list closed.
                    sql3 = sql3.Substring(0, sql3.Length - 2);
                    sql3 += "))";
                }

                List<string> lstForn = PoliticaComercial.FornecedoresPolitica;
                if (lstForn.Count > 0)
                {
                    if (lstProd.Count > 0 || lstGrupos.Count > 0)
                        sql3 += " OR ( PRO.CDFORN IN (";
                    else
                        sql3 += " AND (( PRO.CDFORN IN (";

                    foreach (string forn in lstForn)
                    {
                        sql3 = sql3 + "  '" + forn + "' , ";
                    }
                    // Trims the trailing separator in the same way as the group list.
                    sql3 = sql3.Substring(0, sql3.Length - 2);
                    sql3 += "))";
                }

                List<MD_Familia> lstFams = PoliticaComercial.FamiliasPolitica;
                if (lstFams.Count > 0)
                {
                    if (lstProd.Count > 0 || lstGrupos.Count > 0 || lstForn.Count > 0)
                        sql3 += " OR ( ";
                    else
                        sql3 += " AND (( ";

                    foreach (MD_Familia familia in lstFams)
                    {
                        sql3 = sql3 + "    ( PRO.CDFORN = '" + familia.Fornecedor.Codigo + "' AND " +
                              "      PRO.CDFAM = '" + familia.CodFamilia + "' ) OR ";
                    }
                    // Trims the last 'OR ' in the same way as the product list.
                    sql3 = sql3.Substring(0, sql3.Length - 3);
                    sql3 += ") ";
                }
                // Closes the outer parenthesis opened by the first non-empty list. With one group
                // G1 and no products, the whole filter reads ' AND (( PRO.CDGRPR IN (  'G1' ))) '.
                if (lstProd.Count > 0 || lstGrupos.Count > 0 || lstForn.Count > 0 || lstFams.Count > 0)
                    sql3 += ") ";
            }
            else if (IsCampanhaDesconto)
            {
                // Under a discount campaign, the campaign's element filter applies, and items
                // already in the order must have no campaign or this campaign.
                sql3 = sql3 + MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(CampanhaDesconto.Codigo, "") +
                       "       AND (ITE.CDCAMP IS NULL OR ITE.CDCAMP = '' OR ITE.CDCAMP = '" + CampanhaDesconto.Codigo + "')";
            }

            // A plain NENHUM search matches the product code. When IdfDinamicaBuscaCodProd is 0
            // the match must be exact; otherwise it is a case-insensitive substring match, so '12'
            // finds 'A123'. With IdfRetiraZerosEsquerda the stored code is cast to an integer
            // first, so '000123' is compared as 123.
            if (tipoSelecao == EN_TipoSelecaoProduto.NENHUM && txtBusca != "")
            {
                if ((int)MDN_GlobalVars.ParametrosGlobais.IdfDinamicaBuscaCodProd == 0)
                {
                    if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                    {
                        sql3 = sql3 + " AND CAST(PRO.CDPROD AS INTEGER) = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
                    }
                    else
                    {
                        sql3 = sql3 + " AND PRO.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
                    }
                }
                else
                {
                    sql3 = sql3 + " AND UPPER(PRO.CDPROD) LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca).ToUpper() + "%' ";
                }
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.DESCRICAO)
            {
                // DESCRICAO matches the text anywhere in DSITEM, while DESCRICAO_INICIAL below
                // requires DSITEM to start with it.
                sql3 = sql3 + " AND PRO.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%' ";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.DESCRICAO_INICIAL)
            {
                sql3 = sql3 + " AND PRO.DSITEM LIKE '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%' ";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.CARACTERISTICA_PRODUTO)
            {
                sql3 = sql3 + " AND PRO.DSCRPR LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%' ";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.GRUPO_PRODUTO && !MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
            {
                sql3 = sql3 + " AND PRO.CDGRPR = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.NAO_POSITIVADOS)
            {
                // Filters on PRO.IDPOSI unless both derivations and branches are in use; in that
                // case it uses the branch row's FIL.IDPOME.
                if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao && !MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais))
                {
                    sql3 += " AND PRO.IDPOSI = '1' ";
                }
                else
                {
                    sql3 += " AND FIL.IDPOME = '1' ";
                }
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.COD_BARRAS_PRODUTO)
            {
                // Mode 0 compares the search with both the unit barcode and the box barcode.
                // DINAMICA_2 searches the barcode table with LIKE but adds no wildcards, so it
                // matches a whole barcode case-insensitively unless the search itself contains %
                // or _.
                if ((int)MDN_GlobalVars.ParametrosGlobais.IdfDinBuscaCodBarras == 0)
                {
                    sql3 = sql3 + " AND (PRO.CDBARP = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
                    sql3 = sql3 + " OR PRO.CDBARC = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' )";
                }
                else if (MDN_GlobalVars.ParametrosGlobais.IdfDinBuscaCodBarras == EN_BuscaCodBarras.DINAMICA_2)
                {
                    sql3 = sql3 + @" AND PRO.CDPROD IN(SELECT PRODCODBARR.CDPROD FROM TMVOPRODCODBARRAS PRODCODBARR WHERE UPPER(PRODCODBARR.CDBARR) LIKE '" + MD_GlobalVars.TrataAspasSimples(txtBusca).ToUpper() + "') ";
                }
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.COD_BARRAS_CAIXA)
            {
                sql3 = sql3 + " AND PRO.CDBARC = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.NOVO_NO_ESTOQUE)
            {
                // Keeps products whose entry date falls within the last NumDiasNovaEntrada days;
                // with 7 days, the limit is midnight seven days before today.
                sql3 = sql3 + " AND PRO.DTENPR >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date.AddDays(-MDN_GlobalVars.ParametrosGlobais.NumDiasNovaEntrada));
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.APRESENTADO_NA_ABERTURA)
            {
                // Relies on the FIL alias, which exists only when IdfUtilizaFiliais added the
                // branch join.
                sql3 = sql3 + " AND FIL.IDPRAB = '1'";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_SUGESTAO)
            {
                // txtBusca is inserted without quoting, so the caller must pass a ready list of
                // quoted codes such as '001','002'.
                sql3 = sql3 + " AND PRO.CDPROD IN(" + txtBusca + ")";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.EM_OFERTA)
            {
                // IDPROF is selected without a table prefix in the order layout; this keeps rows
                // where it is '1'.
                sql3 += " AND IDPROF = '1' ";
            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_CONDICAO)
            {
                sql3 = sql3 + " AND (" +
                        "        ( CNDPGTOPROD.CDCNPG = '" + CondicaoPagamento.Codigo + "' " +
                        "         AND PRO.CDPROD = CNDPGTOPROD.CDPROD " +
                        "          AND PRO.CDDRV  = CNDPGTOPROD.CDDRV " +
                        "         ) " +
                        "        OR " +
                        "        NOT EXISTS ( SELECT 1 " +
                        "                      FROM TMVOCNDPGTOPROD CNDPGTOPROD2 " +
                        "                     WHERE CNDPGTOPROD2.CDPROD = PRO.CDPROD " +
                        "                           AND CNDPGTOPROD2.CDDRV = PRO.CDDRV " +
                        "                    ) " +
                        "     ) ";
            }

            // The payment condition type adds its own limits: type N or G can block
            // internal-consumption products, type B can require bonus-enabled products or restrict
            // groups, and type T requires IDPRTR = '1'.
            if (CondicaoPagamento.IdfTipo == "N" || CondicaoPagamento.IdfTipo == "G")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfBloqProdConsumoInterno)
                {
                    sql3 += " AND PRO.DSTPMR <> 'CI' ";
                }
            }
            else if (CondicaoPagamento.IdfTipo == "B")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfVerificaResticaoProdBonifc)
                {
                    sql3 += " AND PRO.IDBONI = '1' ";
                }

                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoRestricaoBonifGrupoProd != "0")
                {
                    // Limits products to groups that already appear in this client's orders whose
                    // header has IDORCA = '0' and IDSTS = '1'.
                    sql3 += " AND PRO.CDGRPR IN ( SELECT PR.CDGRPR " +
                             "                     FROM TMVSCAB CB, TMVSITE IT, TMVOPROD PR " +
                             "                     WHERE CB.CDPED  = IT.CDPED " +
                             "                        AND IT.CDPROD = PR.CDPROD " +
                             "                        AND IT.CDDRV  = PR.CDDRV " +
                             "                        AND CB.CDCL   = '" + Cliente.Codigo + "' " +
                             "                        AND CB.IDORCA = '0' " +
                             "                        AND CB.IDSTS  = '1') ";
                }
            }
            else if (CondicaoPagamento.IdfTipo == "T")
            {
                sql3 = sql3 + " AND PRO.IDPRTR = '1' ";
            }
            // Products with IDINTV = '1' are removed in every query.
            sql3 = sql3 + " AND PRO.IDINTV <> '1' ";

            if (estado != EN_EstadoAplicacao.NONE)
            {
                sql3 = sql3 + Equipe.CondicaoEstadoProduto(estado, true);
            }

            // Must be appended before the next block, which for NENHUM ends with a dangling AND
            // that only the stock clause completes.
            sql3 += filtroIdfPromocao;

            string sqlSelect;
            // For NENHUM, sql3 gets a dangling AND that the stock clause completes. Outside the
            // catalog, or when IdfExibicaoProdutosCatalogo is 0, an empty search adds ' AND 1 = 2
            // AND ', which returns no rows, and a non-empty one adds ' AND '. A catalog showing
            // all products adds ' AND '. A catalog limited to a default group adds that group
            // test, taking the client's group if it exists, else the team's, else the profile's.
            if (tipoSelecao == EN_TipoSelecaoProduto.NENHUM)
            {
                if (!catalogo || (int)MDN_GlobalVars.ParametrosGlobais.IdfExibicaoProdutosCatalogo == 0)
                {
                    sql3 += txtBusca != "" ? " AND " : " AND 1 = 2 AND ";
                }
                if (catalogo && MDN_GlobalVars.ParametrosGlobais.IdfExibicaoProdutosCatalogo == EN_ListaProdutosCatalogo.TODOS_OS_PRODUTOS)
                {
                    sql3 += " AND ";
                }
                if (catalogo && MDN_GlobalVars.ParametrosGlobais.IdfExibicaoProdutosCatalogo == EN_ListaProdutosCatalogo.GRUPO_PRODUTOS_PADRAO)
                {
                    sql3 += Cliente.CodigoGrupoProduto != "" && MD_GrupoProdutos.VerificaGrupoExiste(Cliente.CodigoGrupoProduto) 
                        ? " AND PRO.CDGRPR = '" + Cliente.CodigoGrupoProduto + "' AND" 
                        : Equipe.CodigoGrupoProduto != "" && MD_GrupoProdutos.VerificaGrupoExiste(Equipe.CodigoGrupoProduto) 
                        ? " AND PRO.CDGRPR = '" + Equipe.CodigoGrupoProduto + "' AND" : " AND PRO.CDGRPR = '" + MDN_GlobalVars.ParametrosPerfil.CodigoGrupoProduto + "' AND";
                }
                if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTOS_SEM_ESTOQUE)
                {
                    sql3 += " SEMEST = '1' ";
                }
                else
                {
                    // GL.IDPRES '0' or '1' shows every product, while '2' hides products whose
                    // SEMEST is '1'.
                    sql3 += " ( (GL.IDPRES IN ('0','1')) OR (GL.IDPRES = '2' AND SEMEST = '0') )";
                }

            }
            else if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTOS_SEM_ESTOQUE)
            {
                // SEMEST is the select-list alias, so PRODUTOS_SEM_ESTOQUE lists only products
                // flagged as out of stock.
                sql3 += " AND SEMEST = '1' ";
            }
            else
            {
                sql3 += " AND ( (GL.IDPRES IN ('0','1')) OR (GL.IDPRES = '2' AND SEMEST = '0') )";
            }
            if(tipoSelecao == EN_TipoSelecaoProduto.QUANT_ZERO)
            {
                // Keeps order items whose quantity is zero; for this kind the item join is already
                // an inner join.
                sql3 += " AND ITE.QTDVND = 0 ";
            }

            if (tipoSelecao == EN_TipoSelecaoProduto.GRUPO_ITEM || tipoSelecao == EN_TipoSelecaoProduto.SUBGRUPO_ITEM || tipoSelecao == EN_TipoSelecaoProduto.DESC_QUANT_RESUMO)
            {
                // For these kinds txtBusca is a complete SQL condition from the caller, and it is
                // appended after AND unchanged.
                sql3 = sql3 + " AND " + txtBusca;
            }

            // True when branches are in use and the supervisor per-team filter is not active.
            // Either this flag or derivations triggers the GROUP BY, which collapses the result to
            // one row per product, or per product and derivation when resumoPedido is true. A
            // product with three derivations then gives one row in the plain list and three with
            // resumoPedido.
            bool snlFornecedorFilial = MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && (!MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos || !MDN_GlobalVars.Usuario.Equipe.IdfSupervisor);
            string filtroGroupBy = "";
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao | snlFornecedorFilial)
            {
                filtroGroupBy = filtroGroupBy + " GROUP BY PRO.CDPROD " + (resumoPedido ? ", PRO.CDDRV " : "");
            }

            string sqlOrderBy;
            // Only VENDIDOS and QUANT_ZERO, which contain items already in the order, can be
            // sorted by insertion sequence first; every other case sorts by NUORDE and then
            // description.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeItensNaSequenciaInsercao)
            {
                if (tipoSelecao == EN_TipoSelecaoProduto.VENDIDOS || tipoSelecao == EN_TipoSelecaoProduto.QUANT_ZERO)
                {
                    sqlOrderBy = " ORDER BY ITE.NRSQIT, PRO.NUORDE, PRO.DSITEM ";
                }
                else
                {
                    sqlOrderBy = " ORDER BY PRO.NUORDE, PRO.DSITEM ";
                }
            }
            else
            {
                sqlOrderBy = " ORDER BY PRO.NUORDE, PRO.DSITEM ";
            }

            // The parts are joined in SQL clause order, and the returned table is named TMVOPROD.
            sqlSelect = (sql1 + sql2 + sql3 + filtroGroupBy + sqlOrderBy);
            return Persistencia.Conexao.Connection.SelectTable(sqlSelect, "TMVOPROD");
        }
            #endregion
    }
}
