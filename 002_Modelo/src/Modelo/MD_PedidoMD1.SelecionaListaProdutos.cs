/*
 * Builds one SQL query that lists the products a salesperson may add to the current order, runs
 * it, and returns the resulting table. The query is assembled in five string fragments (select,
 * from, where, group by, order by) and joined only at the end. Which columns, joins and filters
 * appear depends on the search mode, the search text, the application state, the global and
 * profile parameters, and the order's own data such as Codigo, Cliente, CondicaoPagamento, Equipe,
 * Filial and any commercial policy or discount campaign. The fragments depend on each other: table
 * aliases added to the FROM part are read by the SELECT and WHERE parts, and the WHERE part
 * filters on SELECT aliases such as IDFEXC, SEMEST, IDPRCLI and IDPROF.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
	public partial class MD_PedidoMD1 : MD_Pedido
	{
		/// <summary>
		/// txtBusca is read differently per mode: a code or description fragment for most modes, a
		/// ready SQL value list for PRODUTO_SUGESTAO, and a whole SQL condition for GRUPO_ITEM,
		/// SUBGRUPO_ITEM and DESC_QUANT_RESUMO. Returns whatever SelectTable yields for the
		/// assembled text.
		/// </summary>
		public Ldx_DbDataTable SelecionaListaProdutos(string txtBusca, EN_TipoSelecaoProduto tipoSelecao, EN_EstadoAplicacao estado)
		{
			// Each fragment is appended to separately, so later steps can still add columns to the
			// select after the FROM part has been started; only the concatenation near the end
			// fixes their order.
			string comandoSQLSelect = "";
			string comandoSQLFrom = "";
			string comandoSQLWhere = "";
			string comandoSQLGroupBy = "";
			string comandoSQLOrderBy = "";
			string comandoSQL = "";

			// Flag columns are built as the text '0' or '1'. IDFRAC is '1' when the pack quantity
			// QTAGRM has a fractional part: 2.5 gives a non-zero difference and '1', while 3.0
			// gives '0'. With leading-zero removal on, CDPRODINT casts the code to an integer and
			// back, so '000123' is shown as '123'. QTDVND adds up the quantities already sold of
			// this product in this order (CDPED = Codigo), treating nulls as 0. IDFEXC and
			// IDFDESEJADO read the EXC and DES joins added further down.
			comandoSQLSelect = " SELECT PRO.CDPROD AS CDPROD, " +
										"        PRO.CDSIMI  AS CDSIMI, " +
										"        PRO.CDDRV AS CDDRV, " +
										"        PRO.CDSKU  AS CDSKU, " +
										"        PRO.DSITEM AS DSITEM, " +
										"        PRO.DSCRPR AS DSCRPR, " +
										"        PRO.CDBARP AS CDBARP, " +
										"        PRO.CDBARC AS CDBARC, " +
										"        PRO.IDPOSI AS IDPOSI, " +
										"        PRO.DSDRV AS DSDRV, " +
										"        PRO.DSUNID AS DSUNID, " +
										"        '0' AS VLRTABELA, " +
										" (CASE WHEN EXISTS (SELECT 1 FROM TMVOPRODSIMI WHERE CDPROD = PRO.CDPROD) THEN '1' ELSE '0' END) AS IDSIMI, " +
										((MDN_GlobalVars.ParametrosGlobais.IdfEmbalagemListaProdutos == "1") ? "PRO.DSEMB  AS DSEMB, " : "") +
										" (CASE WHEN PRO.QTAGRM - ROUND(PRO.QTAGRM) <> 0 THEN '1' ELSE '0' END) AS IDFRAC, " +
										((MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda) ? " CAST(CAST(PRO.CDPROD AS INTEGER) AS VARCHAR) " : " PRO.CDPROD ") + " AS CDPRODINT, " +
										"        (SELECT SUM(IFNULL(CAST(QTDVND AS DOUBLE), 0.0)) FROM TMVSITE WHERE CDPROD = PRO.CDPROD AND CDPED = '" + Codigo + "') AS QTDVND, " +
										"        (CASE WHEN EXC.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFEXC, " +
										"        (CASE WHEN DES.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFDESEJADO, ";

			// SEMEST marks out-of-stock products, and the stock source follows the settings. With
			// branch stock, it uses either the sum over all branches (FILPRODAUX, joined later
			// under exactly this condition) or the current branch's FIL.QTEST. With derivations,
			// it sums QTESTM over all rows of the same CDPROD. Otherwise it uses the row's own
			// QTESTM. A quantity of 0 or less gives '1'.
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
			{
				if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
				{
					comandoSQLSelect += " (CASE WHEN (FILPRODAUX.SOMAQTDEST <= 0) THEN '1' ELSE '0' END ) AS SEMEST, ";
				}
				else
				{
					comandoSQLSelect += " (CASE WHEN FIL.QTEST <= 0 THEN '1' ELSE '0' END ) AS SEMEST, ";
				}
			}
			else if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
			{
				comandoSQLSelect += " (CASE WHEN (SELECT SUM(QTESTM) AS ESTPROD FROM TMVOPROD WHERE CDPROD = PRO.CDPROD GROUP BY CDPROD) <= 0 THEN '1' ELSE '0' END ) AS SEMEST, ";
			}
			else
			{
				comandoSQLSelect += " (CASE WHEN PRO.QTESTM <= 0 THEN '1' ELSE '0' END ) AS SEMEST, ";
			}

			// IDPRCLI marks promotional pricing. With price-table type "3" and per-item table
			// selection, it is '2' when the product appears in any promotional price table,
			// counted by the TMP_PROMCLI join added under the same condition. Otherwise it is '1'
			// for a promotion specific to this client, '2' for a general one stored with CDCL '0',
			// and '0' for none.
			comandoSQLSelect += ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3") && (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)) ?
															"        (CASE " +
															"              WHEN (TMP_PROMCLI.TOTCDTAB) > 0 THEN '2' " +
															"            ELSE '0' " +
															"        END) AS IDPRCLI, " :
															"        (CASE " +
															"           WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '" + Cliente.Codigo + "' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '1' " +
															"           WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '0' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '2' " +
															"           ELSE '0' " +
															"      END) AS IDPRCLI, ";

			// More flags follow. DESCQUANT reads the TMP_DESCQTD join. IDFNEG is '1' when the
			// product is already in this order. IDF_GBRINDE is '1' when a gift rule is active
			// today. IDF_RESTRICAO is '1' when the active commercial policy restricts the product.
			// IDF_PRODCAMP is '1' when a discount campaign running today matches the client, group
			// and sales channel (a blank value matches anyone) and its element rows match the
			// product (a value of '0' matches anything). When their feature is off, IDF_RESTRICAO,
			// IDPOME, IDF_PRODCAMP and IDPOSICL are fixed at '0', so the column set stays the
			// same.
			comandoSQLSelect += " (CASE WHEN TMP_DESCQTD.CDPROD IS NULL THEN '0' ELSE '1' END) AS DESCQUANT,  " +
										" (CASE WHEN EXISTS (SELECT 1 FROM TMVSITE WHERE CDPED = '" + Codigo + "' AND CDPROD = PRO.CDPROD) THEN '1' ELSE '0' END) AS IDFNEG,  " +

										" (CASE WHEN (SELECT " +
										"                          COUNT(BRINDE.CDPRBR) " +
										"                      FROM " +
										"                          TMVOBRINDE BRINDE " +
										"                      WHERE " +
										"                          BRINDE.CDPROD = PRO.CDPROD AND " +
										"                          BRINDE.CDDRV = PRO.CDDRV AND " +
										"                          BRINDE.DTINIC <= " + Persistencia.Conexao.Connection.DateNowDataBase() + " AND " +
										"                          BRINDE.DTFIM >= " + Persistencia.Conexao.Connection.DateNowDataBase() + ") > 0 THEN '1' " +
										"                ELSE '0' " +
										"           END) AS IDF_GBRINDE, " +

										"           PRO.IDPOCO AS IDPOCO, " +

										((IsPoliticaComercial) ?
										"          (CASE WHEN (SELECT " +
										"                          COUNT(RESTRICAO.CDPOCO) " +
										"                      FROM " +
										"                          TMVOPOCOMERCIALRESTRICAO RESTRICAO INNER JOIN TMVOPOCOMERCIAL POCOMERCIAL ON (RESTRICAO.CDPOCO = POCOMERCIAL.CDPOCO) " +
										"                      WHERE " +
										"                          POCOMERCIAL.CDPOCO = '" + PoliticaComercial.Codigo + "' AND " +
										"                          RESTRICAO.CDPROD = PRO.CDPROD AND " +
										"                          RESTRICAO.CDDRV = PRO.CDDRV ) > 0 THEN '1' " +
										"                ELSE '0' " +
										"           END) AS IDF_RESTRICAO, " :
										" '0' AS IDF_RESTRICAO, ") +

										((MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais) ?
										"          FIL.IDPOME AS IDPOME, " :
										" '0' AS IDPOME, ") +

										" IDPROF, " +
										"     PRO.DSINFO AS DSINFO, " +

										((MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3") ?
										"          (CASE WHEN (SELECT COUNT(CAMPANHADS.CDCAMP) " +
										"                         FROM TMVOCAMPANHADS   CAMPANHADS INNER JOIN " +
										"                             TMVOCAMPANHADSEL CAMPANHAEL ON(CAMPANHAEL.CDCAMP = CAMPANHADS.CDCAMP) " +
										"                       WHERE CAMPANHADS.DTINI   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
										"                         AND CAMPANHADS.DTFIM   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
										"                         AND ((CAMPANHADS.CDCL   = '" + Cliente.Codigo + "' OR ((TRIM(CAMPANHADS.CDCL)   = '' OR TRIM(CAMPANHADS.CDCL)   IS NULL)))" +
										"                           AND  (CAMPANHADS.CDGRCL = '" + Cliente.CodGrupo + "' OR ((TRIM(CAMPANHADS.CDGRCL) = '' OR TRIM(CAMPANHADS.CDGRCL) IS NULL)))" +
										"                           AND  (CAMPANHADS.CDCANV = '" + Cliente.CodCanalVendas + "' OR ((TRIM(CAMPANHADS.CDCANV) = '' OR TRIM(CAMPANHADS.CDCANV) IS NULL))))" +
										"                          AND (CAMPANHAEL.CDDIME  = '0' OR CAMPANHAEL.CDDIME = PRO.CDDIME)" +
										"                          AND (CAMPANHAEL.CDFORN  = '0' OR CAMPANHAEL.CDFORN = PRO.CDFORN)" +
										"                          AND (CAMPANHAEL.CDFAM   = '0' OR CAMPANHAEL.CDFAM  = PRO.CDFAM )" +
										"                          AND (CAMPANHAEL.CDGRPR  = '0' OR CAMPANHAEL.CDGRPR = PRO.CDGRPR)" +
										"                          AND (CAMPANHAEL.CDSBGR  = '0' OR CAMPANHAEL.CDSBGR = PRO.CDSBGR)" +
										"                          AND (CAMPANHAEL.CDPROD  = '0' OR CAMPANHAEL.CDPROD = PRO.CDPROD)) > 0 THEN '1' " +
										"                 ELSE '0' " +
										"           END) AS IDF_PRODCAMP, " :
										" '0' AS IDF_PRODCAMP, ") +

										((MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoCli) ?
										"    (CASE " +
										"            WHEN (SELECT COUNT(PRODPOSCLI.CDPROD) FROM TMVOPRODPOSCLI PRODPOSCLI WHERE PRODPOSCLI.IDPOSI = '1' AND PRODPOSCLI.CDPROD = PRO.CDPROD AND PRODPOSCLI.CDCL = '" + Cliente.Codigo + "' ) > 0 THEN '1' " +
										"            ELSE '0' " +
										"         END) AS IDPOSICL " :
										" '0' AS  IDPOSICL ") +

										" , PRO.IDESTB AS IDESTB " +
										" , PRO.IDPFIX ";

			// TMVOPROD, aliased PRO, is the base table that every join and filter refers to.
			comandoSQLFrom += " FROM TMVOPROD PRO ";

			// With barcode search mode 0, an empty CDBARR column is added to the result.
			if (MDN_GlobalVars.ParametrosGlobais.IdfDinBuscaCodBarras == 0)
			{
				comandoSQLSelect += " , '' AS CDBARR ";
			}

			// NRSQIT comes from the ITE join, which is always added below, either as an inner or a
			// left join. It also drives the insertion-order sort.
			comandoSQLSelect += " , ITE.NRSQIT AS NRSQIT ";

			// GL is the parameter table, added with a comma join; its IDPRES value is read by the
			// stock filter near the end.
			comandoSQLFrom += " , TMVSPARAMGL GL ";

			// This left join on the order's payment condition is what the PRODUTO_CONDICAO filter
			// in the WHERE part reads through the alias CNDPGTOPROD.
			if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_CONDICAO)
			{
				comandoSQLFrom += " LEFT JOIN TMVOCNDPGTOPROD CNDPGTOPROD ON (CNDPGTOPROD.CDPROD = PRO.CDPROD " +
								  " AND CNDPGTOPROD.CDDRV = PRO.CDDRV " +
								  " AND CNDPGTOPROD.CDCNPG = '" + CondicaoPagamento.Codigo + "') ";
			}

			// When the check returns true for this payment condition, the inner join keeps only
			// products that have a TMVOPRODCNDPGTO row for that condition and derivation.
			if (MD_Produto.ExisteRegTMVOPRODCNDPGTO(CondicaoPagamento.Codigo))
			{
				comandoSQLFrom += " INNER JOIN TMVOPRODCNDPGTO PRODCNDPGTO ON "
				+ " (PRODCNDPGTO.CDPROD = PRO.CDPROD "
				+ "  AND PRODCNDPGTO.CDDRV = PRO.CDDRV "
				+ "  AND PRODCNDPGTO.CDCNPG = '" + CondicaoPagamento.Codigo + "' )";
			}

			// The join type chooses the mode. For VENDIDOS, QUANT_ZERO and DESC_QUANT_RESUMO, the
			// inner join on TMVSITE keeps only products already in this order; otherwise the join
			// is left and just supplies the order data. TMP_DESCQTD groups quantity discounts
			// valid today for the client's region and place (blank or null means any) into one row
			// per product and derivation, and it becomes an inner join for DESC_QUANTIDADE. DES
			// becomes an inner join for DESEJADOS_CATALOGO.
			comandoSQLFrom += " " +
									  " " + ((tipoSelecao == EN_TipoSelecaoProduto.VENDIDOS || tipoSelecao == EN_TipoSelecaoProduto.QUANT_ZERO ||
									  tipoSelecao == EN_TipoSelecaoProduto.DESC_QUANT_RESUMO) ? " INNER " : " LEFT ") +
										"  JOIN TMVSITE ITE     ON (ITE.CDPROD = PRO.CDPROD AND " +
										"         ITE.CDDRV  = PRO.CDDRV  AND " +
										"         ITE.CDPED  = '" + Codigo + "') " +

										" " + ((tipoSelecao == EN_TipoSelecaoProduto.DESC_QUANTIDADE) ? " INNER " : " LEFT ") +
										"  JOIN (SELECT QNT.CDPROD, QNT.CDDRV " +
										"           FROM TMVODESCQUANT QNT" +
										"          WHERE (QNT.CDREG  = '" + Cliente.CodRegiao + "' OR QNT.CDREG  = '' OR QNT.CDREG  IS NULL) AND" +
										"                (QNT.CDPRAC = '" + Cliente.Praca.Codigo + "' OR QNT.CDPRAC = '' OR QNT.CDPRAC IS NULL) AND" +
										"                QNT.TPDESC IN ('A', 'F', 'O') AND" +
										"                QNT.DTININ <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " AND" +
										"                QNT.DTFIM  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) +
										"      GROUP BY QNT.CDPROD, QNT.CDDRV) TMP_DESCQTD ON (TMP_DESCQTD.CDPROD = PRO.CDPROD AND TMP_DESCQTD.CDDRV = PRO.CDDRV) " +

										" " + ((tipoSelecao == EN_TipoSelecaoProduto.DESEJADOS_CATALOGO) ? " INNER " : " LEFT ") +
										"  JOIN TMVSITEDESEJO DES     ON (DES.CDPED  = '" + Codigo + "' AND " +
										"         DES.CDPROD = PRO.CDPROD       AND" +
										"         DES.CDDRV  = PRO.CDDRV) " +

										((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3") && (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
										? " LEFT JOIN  (SELECT LIVRO.CDPROD, LIVRO.CDDRV, COUNT(LIVRO.CDTAB) AS TOTCDTAB " +
										"    FROM TMVOLIVRO LIVRO" +
										"   WHERE LIVRO.CDTAB IN (SELECT TABPRECO.CDTAB" +
										"                           FROM TMVOTABPRECO TABPRECO" +
										"                          WHERE TABPRECO.IDPROM = '1')" +
										" GROUP BY LIVRO.CDPROD, LIVRO.CDDRV) TMP_PROMCLI ON (TMP_PROMCLI.CDPROD = PRO.CDPROD AND TMP_PROMCLI.CDDRV = PRO.CDDRV)"
										: " ");

			// Gift orders skip the price-book join, so their products need no price.
			if (IdfCategoria != EN_CategoriaPedido.BRINDE)
			{
				// Traced case by case, the price book is skipped for per-item selection with type
				// "6", and for per-item selection with type "3" unless the team price-table flag
				// is set. For example, type "3" with ITEM and the team flag on still joins, and
				// type "5" always joins.
				if ((((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3") &&
				(MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "6")) || ((MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM)) ||
				((MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM) && (MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe) && (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3"))))
				{
					// The inner join drops products whose price in the column named by
					// DesColunaPrecos is not above 0. Type "5" uses the client's table for the
					// product's company from TMVOTABEMP, and falls back to CodTabelaPreco through
					// the TMVSPARAMGL row when no such entry exists.
					comandoSQLFrom += " INNER JOIN TMVOLIVRO LIV     ON (LIV.CDPROD = PRO.CDPROD " +
										"              AND " +
										"         LIV.CDDRV  = PRO.CDDRV " +
										"              AND " +
										((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5") ?
					"    (LIV.CDTAB IN (SELECT CDTAB FROM TMVOTABEMP WHERE CDCL = '" + Cliente.Codigo + "' AND CDEMPR = PRO.CDEMPR " +
					"                   UNION " +
					"                   SELECT '" + CodTabelaPreco + "' AS CDTAB FROM TMVSPARAMGL " +
					"                     WHERE  NOT EXISTS (SELECT 1 FROM TMVOTABEMP WHERE CDCL = '" + Cliente.Codigo + "' AND CDEMPR = PRO.CDEMPR)" +
					"                  )" +
					"     ) AND " : " LIV.CDTAB = '" + CodTabelaPreco + "' AND ") +
					" LIV." + DesColunaPrecos + " > 0) ";
				}
			}

			// FIL is joined only here, yet the SEMEST, IDPOME, NAO_POSITIVADOS and
			// APRESENTADO_NA_ABERTURA parts read it, so they depend on IdfUtilizaFiliais. For
			// supervisors with the group filter on, the team is also matched.
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
			{
				comandoSQLFrom += " INNER JOIN TMVOFILIPROD FIL     ON (FIL.CDPROD = PRO.CDPROD AND " +
										"         FIL.CDDRV  = PRO.CDDRV  AND " +
										((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
					"        FIL.CDEQP  = '" + Equipe.Codigo + "' AND " : "") +
					"        FIL.CDFILI = '" + Filial.Codigo + "') ";
			}

			// Holds a condition that is appended only after all the other WHERE conditions.
			string comandoSQLExtraWhere = "";

			if (tipoSelecao == EN_TipoSelecaoProduto.PROMOCAO)
			{
				// With per-item type "3", promotions come from promotional price tables joined
				// here; otherwise they come from the IDPRCLI flag through comandoSQLExtraWhere.
				if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
				{
					comandoSQLFrom += " INNER JOIN TMVOLIVRO LIVRO     ON ( LIVRO.CDTAB IN (SELECT TABPRECO.CDTAB" +
										 "                         FROM TMVOTABPRECO TABPRECO" +
										 "                         WHERE TABPRECO.IDPROM = '1') AND" +
										 "          LIVRO.CDPROD = PRO.CDPROD AND" +
										 "          LIVRO.CDDRV = PRO.CDDRV  ) ";
				}
				else
				{
					comandoSQLExtraWhere = " AND IDPRCLI <> '0' ";
				}
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.VENDAS_ANTERIORES)
			{
				// Keeps products that appear on any invoice item whose invoice header belongs to
				// this client. DISTINCT keeps each product and derivation pair once.
				comandoSQLFrom += " INNER JOIN " +
							" (SELECT DISTINCT " +
							"    INF.CDPROD, " +
							"    INF.CDDRV   " +
							"FROM TMVOITNFS INF INNER JOIN " +
							" TMVOCNFS  CNF ON(CNF.CDNF = INF.CDNF AND CNF.CDCL = '" + Cliente.Codigo + "')) TMPO_INF ON(TMPO_INF.CDPROD = PRO.CDPROD AND TMPO_INF.CDDRV = PRO.CDDRV)";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.ITENS_NAO_NEGOCIADOS)
			{
				// Same invoice history as VENDAS_ANTERIORES, minus the products already in this
				// order.
				comandoSQLFrom += " INNER JOIN " +
							" (SELECT DISTINCT " +
							"    INF.CDPROD, " +
							"    INF.CDDRV   " +
							"FROM TMVOITNFS INF INNER JOIN " +
							" TMVOCNFS  CNF ON(CNF.CDNF = INF.CDNF AND CNF.CDCL = '" + Cliente.Codigo + "')) TMPO_INF ON(TMPO_INF.CDPROD = PRO.CDPROD AND " +
							"                                                                                        TMPO_INF.CDDRV  = PRO.CDDRV  AND " +
							"                                                                                        TMPO_INF.CDPROD NOT IN (SELECT CDPROD FROM TMVSITE ITE WHERE ITE.CDPED = '" + Codigo + "' ))";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.FORNECEDOR && txtBusca != "")
			{
				// FORNECEDOR and FAMILIA apply only when the search text is not empty; with an
				// empty text, this chain adds no join for them.
				comandoSQLFrom += " INNER JOIN TMVOFORNECEDOR FORNECEDOR     ON (FORNECEDOR.CDFORN = PRO.CDFORN " + ((txtBusca != "") ?
									  "       AND FORNECEDOR.CDFORN = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " :
					 ") ");
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.FAMILIA && txtBusca != "")
			{
				comandoSQLFrom += " INNER JOIN TMVOFAMILIA FAMILIA     ON (FAMILIA.CDFAM = PRO.CDFAM " + ((txtBusca != "") ?
									  "       AND FAMILIA.CDFAM = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " :
					 ") ");
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.APLICACAO)
			{
				comandoSQLFrom += " INNER JOIN TMVOPRODAPLIC PRODAPLIC ON (PRODAPLIC.CDPROD = PRO.CDPROD AND PRODAPLIC.CDDRV = PRO.CDDRV " + ((txtBusca != "") ?
									  " AND PRODAPLIC.CDAPLI = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " :
					 ") ");
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.EMPRESA)
			{
				comandoSQLFrom += " INNER JOIN TMVOEMP EMPRESA     ON (EMPRESA.CDEMPR = PRO.CDEMPR " + ((txtBusca != "") ?
									  "       AND PRO.CDEMPR = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " :
					 ") ");
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.GRUPO_PRODUTO && MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
			{
				comandoSQLFrom += " INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD     ON (ASSGRPRPROD.CDPROD = PRO.CDPROD " +
									  "           AND ASSGRPRPROD.CDDRV = PRO.CDDRV " + ((txtBusca != "") ?
									  "       AND ASSGRPRPROD.CDGRPR = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " :
					 ") ");
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.CODIGO_FABRICANTE_PRODUTO)
			{
				comandoSQLFrom += " INNER JOIN TMVOPRODFABRICANTE FAB ON (FAB.CDPROD = PRO.CDPROD AND FAB.CDDRV = PRO.CDDRV " + ((txtBusca != "") ?
									  " AND FAB.CDFAB = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "') " :
					 ") ");
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.DESCRICAO_FABRICANTE_PRODUTO)
			{
				// Matches manufacturers whose description contains the search text.
				comandoSQLFrom += " INNER JOIN TMVOPRODFABRICANTE FBP ON (FBP.CDPROD = PRO.CDPROD AND FBP.CDDRV = PRO.CDDRV) " +
					 " INNER JOIN TMVOFABRICANTE     FAB ON (FAB.CDFAB  = FBP.CDFAB  AND FAB.DSFAB LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%') ";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_SIMILAR)
			{
				// Lists the products recorded as similar (CDSIMI) to the product code given in
				// txtBusca, where IDSIPR is '1'.
				comandoSQLFrom += " INNER JOIN TMVOPRODSIMI PRODSIMI    ON (PRODSIMI.CDSIMI = PRO.CDPROD AND " +
									  "       PRODSIMI.IDSIPR  = '1' AND " +
									  "        PRODSIMI.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' )";
			}

			// Products excluded for the team get a non-null EXC.CDPROD, so IDFEXC becomes '1', and
			// the first WHERE condition removes them.
			comandoSQLFrom += " LEFT JOIN TMVOEXCPROD EXC    ON (EXC.CDPROD = PRO.CDPROD AND " +
								  "       EXC.CDDRV  = PRO.CDDRV  AND " +
								  "       EXC.CDEQP  = '" + Equipe.Codigo + "') ";

			// Supervisors with the group filter on see only products assigned to their team.
			if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
			{
				comandoSQLFrom += " INNER JOIN TMVOPRODVEND PVN     ON (PVN.CDPROD = PRO.CDPROD AND " +
									  "        PVN.CDDRV  = PRO.CDDRV  AND " +
									  "        PVN.CDEQP  = '" + Equipe.Codigo + "') ";
			}

			// This condition matches the SEMEST branch that reads FILPRODAUX.SOMAQTDEST, so the
			// alias exists whenever it is used.
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial &&
							   MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais &&
							   MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
			{
				comandoSQLFrom += " INNER JOIN TMVOFILIPRODAUX FILPRODAUX ";
				comandoSQLFrom += " ON ( FILPRODAUX.CDPROD = PRO.CDPROD AND FILPRODAUX.CDDRV = PRO.CDDRV ) ";
			}

			// Filters on the IDFEXC select alias; later conditions all start with AND and rely on
			// this opening WHERE.
			comandoSQLWhere += " WHERE IDFEXC = '0' ";

			if (tipoSelecao == EN_TipoSelecaoProduto.EMBALAGEM)
			{
				comandoSQLWhere += " AND DSEMB = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "'";
			}

			if (tipoSelecao == EN_TipoSelecaoProduto.COD_SKU)
			{
				comandoSQLWhere += (" AND CDSKU = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "'");
			}

			if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
			{
				comandoSQLWhere += "  AND EXISTS(SELECT 1 " +
							  "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
										 "              WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
										 "                    PRO.CDPROD = PRODPASTA.CDPROD AND " +
										 "                    PRO.CDDRV = PRODPASTA.CDDRV AND " +
										 "                    EQPPASTA.CDEQP = '" + Equipe.Codigo + "') ";
			}

			// Removes products excluded for this client, either one by one here or by supplier in
			// the next condition.
			comandoSQLWhere += "  AND NOT EXISTS(SELECT 1 " +
										"                   FROM TMVOEXCCLIPROD EXCCLIPROD " +
										"                  WHERE PRO.CDPROD = EXCCLIPROD.CDPROD AND " +
										"                        PRO.CDDRV = EXCCLIPROD.CDDRV AND " +
										"                        EXCCLIPROD.CDCL  = '" + Cliente.Codigo + "') ";

			comandoSQLWhere += "  AND NOT EXISTS(SELECT 1 " +
										 "                    FROM TMVOEXCCLIFORN EXCCLIFORN " +
										 "                   WHERE PRO.CDFORN = EXCCLIFORN.CDFORN AND " +
										 "                         EXCCLIFORN.CDCL  = '" + Cliente.Codigo + "') ";

			// Builds one bracketed OR group from the policy's products, groups, suppliers and
			// families. The first non-empty list opens with " AND ((" and the next ones with " OR
			// (". For example, one product P1/D1 and one group G1 give AND (((product match) ) OR
			// ( PRO.CDGRPR IN ('G1'))) after the closing bracket below.
			if (IsPoliticaComercial)
			{
				System.Collections.Generic.List<MD_Produto> localProdutosPolitica = PoliticaComercial.ProdutosPolitica;
				if (localProdutosPolitica.Count > 0)
				{
					comandoSQLWhere += " AND ((";

					foreach (MD_Produto produto in localProdutosPolitica)
					{
						comandoSQLWhere += "    ( PRO.CDPROD = '" + produto.Codigo + "' AND " +
										   "      PRO.CDDRV = '" + produto.CodDerivacao + "' ) OR ";
					}

					// Each product term ends in ") OR ", and removing the last 3 characters drops
					// "OR ", leaving ") " before the list is closed.
					comandoSQLWhere = comandoSQLWhere.Substring(0, comandoSQLWhere.Length - 3);
					comandoSQLWhere += ") ";
				}

				System.Collections.Generic.List<string> localGruposPolitica = PoliticaComercial.GruposPolitica;
				if (localGruposPolitica.Count > 0)
				{
					// Whether a list opens with OR or AND depends on whether an earlier list was
					// non-empty; the outer bracket is closed once at the end.
					if (localProdutosPolitica.Count > 0)
					{
						comandoSQLWhere += " OR ( PRO.CDGRPR IN (";
					}
					else
					{
						comandoSQLWhere += " AND (( PRO.CDGRPR IN (";
					}

					foreach (string grupoProduto in localGruposPolitica)
					{
						comandoSQLWhere += "  '" + grupoProduto + "' , ";
					}

					// Each group entry ends in "' , ", and removing 2 characters drops the
					// trailing ", ".
					comandoSQLWhere = comandoSQLWhere.Substring(0, comandoSQLWhere.Length - 2);
					comandoSQLWhere += "))";
				}

				System.Collections.Generic.List<string> localFornecedoresPolitica = PoliticaComercial.FornecedoresPolitica;
				if (localFornecedoresPolitica.Count > 0)
				{
					if (localProdutosPolitica.Count > 0 || localGruposPolitica.Count > 0)
					{
						comandoSQLWhere += " OR ( PRO.CDFORN IN (";
					}
					else
					{
						comandoSQLWhere += " AND (( PRO.CDFORN IN (";
					}

					foreach (string fornecedor in localFornecedoresPolitica)
					{
						comandoSQLWhere += "  '" + fornecedor + "' , ";
					}

					comandoSQLWhere = comandoSQLWhere.Substring(0, comandoSQLWhere.Length - 2);
					comandoSQLWhere += "))";
				}

				System.Collections.Generic.List<MD_Familia> localFamiliasPolitica = PoliticaComercial.FamiliasPolitica;
				if (localFamiliasPolitica.Count > 0)
				{
					if (localProdutosPolitica.Count > 0 || localGruposPolitica.Count > 0 || localFornecedoresPolitica.Count > 0)
					{
						comandoSQLWhere += " OR ( ";
					}
					else
					{
						comandoSQLWhere += " AND (( ";
					}

					foreach (MD_Familia familia in localFamiliasPolitica)
					{
						comandoSQLWhere += "    ( PRO.CDFORN = '" + familia.Fornecedor.Codigo + "' AND " +
										   "      PRO.CDFAM = '" + familia.CodFamilia + "' ) OR ";
					}

					// Same trimming as for products: the dangling "OR " is removed before the
					// bracket is closed.
					comandoSQLWhere = comandoSQLWhere.Substring(0, comandoSQLWhere.Length - 3);
					comandoSQLWhere += ") ";

				}

				// Closes the outer bracket opened by whichever list came first; when all lists are
				// empty, nothing was opened or added.
				if (localProdutosPolitica.Count > 0 || localGruposPolitica.Count > 0 || localFornecedoresPolitica.Count > 0 || localFamiliasPolitica.Count > 0)
				{
					comandoSQLWhere += ") ";
				}
			}
			else if (IsCampanhaDesconto)
			{
				// Appends the campaign's element filter and keeps products that are not yet in the
				// order (ITE is left joined, so CDCAMP is null), or whose order item carries no
				// campaign or this campaign.
				comandoSQLWhere += (MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(CampanhaDesconto.Codigo, "")) +
										  "       AND (ITE.CDCAMP IS NULL OR ITE.CDCAMP = '' OR ITE.CDCAMP = '" + CampanhaDesconto.Codigo + "')";
			}

			// The enum's zero value is the search by product code.
			if (tipoSelecao == 0)
			{
				if (MDN_GlobalVars.ParametrosGlobais.IdfDinamicaBuscaCodProd == 0)
				{
					// With leading-zero removal, the code is compared after an integer cast, in
					// the same form as CDPRODINT; dynamic search instead matches any code
					// containing the text, ignoring case.
					if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
					{
						comandoSQLWhere += " AND CAST(PRO.CDPROD AS INTEGER) = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
					}
					else
					{
						comandoSQLWhere += " AND PRO.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
					}
				}
				else
				{
					comandoSQLWhere += " AND UPPER(PRO.CDPROD) LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca).ToUpper() + "%' ";
				}
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.DESCRICAO)
			{
				comandoSQLWhere += " AND PRO.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%' ";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.DESCRICAO_INICIAL)
			{
				comandoSQLWhere += " AND PRO.DSITEM LIKE '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%' ";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.CARACTERISTICA_PRODUTO)
			{
				comandoSQLWhere += " AND PRO.DSCRPR LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%' ";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.GRUPO_PRODUTO && !MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
			{
				comandoSQLWhere += " AND PRO.CDGRPR = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.NAO_POSITIVADOS)
			{
				// Without derivations, or without branches, the product's own IDPOSI is used;
				// otherwise the branch's IDPOME is used.
				if ((!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) || (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao && !MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais))
				{
					comandoSQLWhere += " AND PRO.IDPOSI = '1' ";
				}
				else
				{
					comandoSQLWhere += " AND FIL.IDPOME = '1' ";
				}
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.COD_BARRAS_PRODUTO)
			{
				// Mode 0 matches either the unit or the box barcode exactly. DINAMICA_2 matches
				// against the separate barcode table, and other modes add no barcode filter.
				if (MDN_GlobalVars.ParametrosGlobais.IdfDinBuscaCodBarras == 0)
				{
					comandoSQLWhere += " AND (PRO.CDBARP = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
					comandoSQLWhere += " OR PRO.CDBARC = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' )";
				}
				else if (MDN_GlobalVars.ParametrosGlobais.IdfDinBuscaCodBarras == EN_BuscaCodBarras.DINAMICA_2)
				{
					comandoSQLWhere += " AND PRO.CDPROD IN(SELECT PRODCODBARR.CDPROD FROM TMVOPRODCODBARRAS PRODCODBARR WHERE UPPER(PRODCODBARR.CDBARR) LIKE '" + MD_GlobalVars.TrataAspasSimples(txtBusca).ToUpper() + "') ";
				}
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.COD_BARRAS_CAIXA)
			{
				comandoSQLWhere += " AND PRO.CDBARC = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.NOVO_NO_ESTOQUE)
			{
				// Keeps products that entered on or after today minus NumDiasNovaEntrada days;
				// with 7, only entries from the last week remain.
				comandoSQLWhere += " AND PRO.DTENPR >= "
								+ Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date.AddDays(-MDN_GlobalVars.ParametrosGlobais.NumDiasNovaEntrada));
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.APRESENTADO_NA_ABERTURA)
			{
				// Reads FIL, which exists only when branches are in use.
				comandoSQLWhere += " AND FIL.IDPRAB = '1'";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_SUGESTAO)
			{
				// txtBusca is placed as is inside IN(...), so the caller must pass a ready list of
				// quoted codes.
				comandoSQLWhere += " AND PRO.CDPROD IN(" + txtBusca + ")";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.EM_OFERTA)
			{
				comandoSQLWhere += " AND IDPROF = '1' ";
			}
			else if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTO_CONDICAO)
			{
				// Keeps products linked to this payment condition, as well as products that have
				// no payment-condition link at all.
				comandoSQLWhere += " AND (" +
					 "         ( CNDPGTOPROD.CDCNPG = '" + CondicaoPagamento.Codigo + "' " +
					 "         AND PRO.CDPROD = CNDPGTOPROD.CDPROD " +
					 "          AND PRO.CDDRV  = CNDPGTOPROD.CDDRV " +
					 "         ) " +
					 "         OR " +
					 "         NOT EXISTS ( SELECT 1 " +
					 "                       FROM TMVOCNDPGTOPROD CNDPGTOPROD2 " +
					 "                      WHERE CNDPGTOPROD2.CDPROD = PRO.CDPROD " +
					 "                            AND CNDPGTOPROD2.CDDRV = PRO.CDDRV " +
					 "                     ) " +
					 "      ) ";
			}

			// The condition type narrows the list. "N" and "G" can exclude internal-consumption
			// items. "B" can require products enabled for bonus and restrict them to groups
			// already bought by the client in orders with IDORCA '0' and IDSTS '1'. "T" requires
			// IDPRTR '1'.
			if (CondicaoPagamento.IdfTipo == "N" || CondicaoPagamento.IdfTipo == "G")
			{
				if (MDN_GlobalVars.ParametrosPerfil.IdfBloqProdConsumoInterno)
				{
					comandoSQLWhere += " AND PRO.DSTPMR <> 'CI' ";
				}
			}
			else if (CondicaoPagamento.IdfTipo == "B")
			{
				if (MDN_GlobalVars.ParametrosPerfil.IdfVerificaResticaoProdBonifc)
				{
					comandoSQLWhere += " AND PRO.IDBONI = '1' ";
				}
				if (MDN_GlobalVars.ParametrosPerfil.IdfTipoRestricaoBonifGrupoProd != "0")
				{
					comandoSQLWhere += " AND PRO.CDGRPR IN ( SELECT PR.CDGRPR " +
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
				comandoSQLWhere += " AND PRO.IDPRTR = '1' ";
			}

			comandoSQLWhere += " AND PRO.IDINTV <> '1' ";

			// A non-zero state adds whatever condition the team returns for it.
			if (estado != 0)
			{
				comandoSQLWhere += Equipe.CondicaoEstadoProduto(estado, true);
			}

			// The sem-estoque mode shows only out-of-stock products. Otherwise GL.IDPRES '0' or
			// '1' shows all products, and '2' hides those with SEMEST '1'.
			if (tipoSelecao == EN_TipoSelecaoProduto.PRODUTOS_SEM_ESTOQUE)
			{
				comandoSQLWhere += " AND SEMEST = '1' ";
			}
			else
			{
				comandoSQLWhere += " AND ( (GL.IDPRES IN ('0','1')) OR (GL.IDPRES = '2' AND SEMEST = '0') )";
			}

			// The PROMOCAO fallback condition on IDPRCLI is added here, after the shared filters.
			comandoSQLWhere += comandoSQLExtraWhere;

			// Replaces the whole WHERE part with a condition that is never true, so the query
			// returns no rows but keeps its column layout.
			if (tipoSelecao == EN_TipoSelecaoProduto.NENHUM)
			{
				comandoSQLWhere = " WHERE 1 = 2 ";
			}

			if (tipoSelecao == EN_TipoSelecaoProduto.QUANT_ZERO)
			{
				comandoSQLWhere += " AND ITE.QTDVND = 0 ";
			}

			// txtBusca must be a complete SQL condition here, because it is appended directly
			// after AND.
			if (tipoSelecao == EN_TipoSelecaoProduto.GRUPO_ITEM || tipoSelecao == EN_TipoSelecaoProduto.SUBGRUPO_ITEM || tipoSelecao == EN_TipoSelecaoProduto.DESC_QUANT_RESUMO)
			{
				comandoSQLWhere += " AND " + txtBusca;
			}

			// Branch membership counts when branches are on, unless the supervisor group filter is
			// also active.
			bool idfUtilizaFiliaisVerificaPertencente = (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais) &&
							(!MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos || !MDN_GlobalVars.Usuario.Equipe.IdfSupervisor);

			// Grouping by CDPROD collapses the several derivation or branch rows of one product
			// into a single row.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || idfUtilizaFiliaisVerificaPertencente)
			{
				comandoSQLGroupBy += " GROUP BY PRO.CDPROD ";
			}

			// Only the order-based modes can sort by insertion sequence, because only they join
			// ITE as an inner join; all other cases sort by NUORDE and then by description.
			if (MDN_GlobalVars.ParametrosGlobais.IdfExibeItensNaSequenciaInsercao)
			{
				if (tipoSelecao == EN_TipoSelecaoProduto.VENDIDOS || tipoSelecao == EN_TipoSelecaoProduto.QUANT_ZERO)
				{
					comandoSQLOrderBy = " ORDER BY ITE.NRSQIT, PRO.NUORDE, PRO.DSITEM ";
				}
				else
				{
					comandoSQLOrderBy += " ORDER BY PRO.NUORDE, PRO.DSITEM ";
				}
			}
			else
			{
				comandoSQLOrderBy += " ORDER BY PRO.NUORDE, PRO.DSITEM ";
			}

			// The fragments must follow this order, since each one begins with its own keyword.
			comandoSQL = comandoSQLSelect + comandoSQLFrom + comandoSQLWhere + comandoSQLGroupBy + comandoSQLOrderBy;


			// The assembled text is passed together with the name "TMVOPROD", and the result of
			// SelectTable is returned unchanged.
			return Persistencia.Conexao.Connection.SelectTable(comandoSQL, "TMVOPROD");
		}
	}
}
