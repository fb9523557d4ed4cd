/*
 * Builds and runs the SQL that loads and refreshes product rows for an order: an ordered list of
 * TMVSPRODIND indexes for products that pass the order's filters, the full startup product table
 * with status flags, per-product flag refreshes, and per-order totals by product group and by
 * company. Every query is assembled by string concatenation, with string values inlined after
 * EscapaAspasSql doubles their single quotes. Profile and global flags in MDN_GlobalVars decide
 * which joins and filters are added. Instance methods read the order's own Codigo, Cliente, Equipe
 * and Filial, while the static startup query reads only global settings. Readers handed back
 * through out or return stay open for the caller, but the two bool methods close and dispose their
 * own.
 */
using System;
using System.Data.Common;
using Persistencia;
using System.Landix;


namespace Modelo
{
	public partial class MD_PedidoMD1 : MD_Pedido
	{
		/// <summary> Filtro da obtenção da lista de produtos para inicialização </summary>
		public void FiltroProdutoInicializacao(MD_Pedido pedido, out Ldx_DbDataReader reader)
		{
			// The query is appended in a fixed order, with all joins first, then WHERE, then AND
			// conditions, GROUP BY and ORDER BY. A new optional join must go before the WHERE
			// appended below, or the SQL breaks.
			string sql = "";
			sql += " SELECT TMP.INDICE ";
			sql += "   FROM TMVOPROD PRO ";
			sql += "        INNER JOIN TMVSPRODIND TMP ON TMP.CDPROD = PRO.CDPROD ";
			// GL is joined so that its IDPRES column can drive the stock condition appended near
			// the end.
			sql += "        LEFT JOIN TMVSPARAMGL GL";

			// The product–payment-condition join is added only when ExisteRegTMVOPRODCNDPGTO
			// returns true for the order's payment condition code. Otherwise products are not
			// restricted by payment condition at all.
			if (MD_Produto.ExisteRegTMVOPRODCNDPGTO(pedido.CondicaoPagamento.Codigo))
			{
				//Produtos x condicao de pagamento
				sql += " INNER JOIN TMVOPRODCNDPGTO PRODCNDPGTO " +
					   " ON (PRODCNDPGTO.CDPROD = PRO.CDPROD " +
					   " AND PRODCNDPGTO.CDDRV = PRO.CDDRV " +
					   " AND PRODCNDPGTO.CDCNPG = '" + EscapaAspasSql(pedido.CondicaoPagamento.Codigo) + "')";
			}

			//Grupo de Bonificacao
			if (IdfCategoria != EN_CategoriaPedido.BRINDE)
			{
				//Livro
				if ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3" &&
					 MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "6") ||
					 MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM ||
					(MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3"))
				{

					// Keeps only products with a price greater than zero in column DesColunaPrecos
					// of an allowed price table. When IdfTipoTabelaPrecos is "5", allowed tables
					// are the client's TMVOTABEMP tables for the product's company. The UNION adds
					// CodTabelaPreco only when the client has no TMVOTABEMP row for that company.
					// Any other type needs exactly CodTabelaPreco. The join is skipped for BRINDE
					// orders. It is also skipped for type "3" or "6" with ITEM selection, unless
					// team price tables are on with type "3".
					sql += " INNER JOIN TMVOLIVRO LIV " +
						   " ON (LIV.CDPROD = PRO.CDPROD " +
						   " AND  LIV.CDDRV  = PRO.CDDRV AND " +
						   (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5" ? "    (LIV.CDTAB IN (SELECT CDTAB " +
							"                                  FROM TMVOTABEMP " +
							"                                 WHERE CDCL = '" + EscapaAspasSql(Cliente.Codigo) + "' AND " +
							"                                       CDEMPR = PRO.CDEMPR " +
							"                                 UNION " +
							"                                SELECT '" + EscapaAspasSql(CodTabelaPreco) + "' AS CDTAB FROM TMVSPARAMGL " +
							"                                 WHERE  NOT EXISTS (SELECT 1 FROM TMVOTABEMP WHERE CDCL = '" + EscapaAspasSql(Cliente.Codigo) + "' AND CDEMPR = PRO.CDEMPR)" +
							"                              ) " +
							"    ) AND " : " LIV.CDTAB = '" + EscapaAspasSql(CodTabelaPreco) + "' AND ") +
											" LIV." + DesColunaPrecos + " > 0) ";
				}
			}

			//TMVOFILIPROD
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
			{
				// Restricts products to the order's branch, and also to the order's team for a
				// supervisor with the group filter on. The FIL alias must exist here because the
				// IdfUtilizaFiliais stock condition below reads FIL.QTEST under the same flag.
				sql += " INNER JOIN TMVOFILIPROD FIL " +
					   "    ON (FIL.CDPROD = PRO.CDPROD AND " +
					   "         FIL.CDDRV  = PRO.CDDRV  AND " +
					   (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "        FIL.CDEQP  = '" + EscapaAspasSql(Equipe.Codigo) + "' AND " : "") +
					   "        FIL.CDFILI = '" + EscapaAspasSql(Filial.Codigo) + "') ";
			}

			//Filtro Produtos por Vendedor da Equipe.
			if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
			{
				// Under the same supervisor/group condition, products must also be linked to the
				// order's team in TMVOPRODVEND.
				sql += " INNER JOIN TMVOPRODVEND PVN " +
					   " ON (PVN.CDPROD = PRO.CDPROD AND " +
					   " PVN.CDDRV = PRO.CDDRV " +
					   " AND PVN.CDEQP = '" + EscapaAspasSql(pedido.Equipe.Codigo) + "')";
			}

			//Condicao de Pagamento e Tabelas da campanha
			if (IsCampanhaDesconto)
			{
				// This is a LEFT JOIN, so products not yet in the order still pass. The campaign
				// condition below reads ITE.CDCAMP and needs this alias under the same
				// IsCampanhaDesconto flag.
				sql += " LEFT JOIN TMVSITE ITE " +
					   "    ON (ITE.CDPROD = PRO.CDPROD AND " +
					   "         ITE.CDDRV  = PRO.CDDRV  AND " +
					   "         ITE.CDPED  = '" + EscapaAspasSql(pedido.Codigo) + "') ";
			}

			// Starts the WHERE clause. A product is dropped when the order's client has an
			// exclusion row for that product and derivation.
			sql += " WHERE NOT EXISTS (SELECT 1 " +
				   "                   FROM TMVOEXCCLIPROD EXCCLIPROD " +
				   "                  WHERE PRO.CDPROD = EXCCLIPROD.CDPROD AND " +
				   "                        PRO.CDDRV = EXCCLIPROD.CDDRV AND " +
				   "                        EXCCLIPROD.CDCL = '" + EscapaAspasSql(pedido.Cliente.Codigo) + "') ";

			// Drops every product whose supplier is excluded for the order's client.
			sql += "  AND NOT EXISTS (SELECT 1 " +
				   "                     FROM TMVOEXCCLIFORN EXCCLIFORN " +
				   "                    WHERE PRO.CDFORN = EXCCLIFORN.CDFORN AND " +
				   "                          EXCCLIFORN.CDCL = '" + EscapaAspasSql(pedido.Cliente.Codigo) + "') ";

			// Drops products excluded for the order's team.
			sql += "  AND NOT EXISTS (SELECT 1 " +
				   "                     FROM TMVOEXCPROD EXC " +
				   "                    WHERE EXC.CDPROD = PRO.CDPROD " +
				   "                      AND EXC.CDDRV = PRO.CDDRV " +
				   "                      AND EXC.CDEQP = '" + EscapaAspasSql(pedido.Equipe.Codigo) + "') ";

			// For a supervisor with folder filtering on, a product must sit in some folder linked
			// to the order's team.
			if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta &&
				MDN_GlobalVars.Usuario.Equipe.IdfSupervisor == true)
			{
				sql += " AND EXISTS (SELECT 1 " +
					   "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
					   "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
					   "                 PRO.CDPROD = PRODPASTA.CDPROD AND " +
					   "                 PRO.CDDRV = PRODPASTA.CDDRV AND " +
					   "                 EQPPASTA.CDEQP = '" + EscapaAspasSql(pedido.Equipe.Codigo) + "') ";
			}

			if (IsCampanhaDesconto)
			{
				// The campaign element filter text is appended right after the previous condition,
				// with no connector added here. A product then passes if it is not in the order,
				// or is in the order with a null or empty campaign, or is in the order under this
				// same campaign.
				sql += MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(CampanhaDesconto.Codigo, "") +
					   "       AND (ITE.CDCAMP IS NULL OR ITE.CDCAMP = '' OR ITE.CDCAMP = '" + EscapaAspasSql(CampanhaDesconto.Codigo) + "')";
			}

			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
			{
				// Stock rule: GL.IDPRES '0' or '1' lets every product through, while '2' needs
				// branch stock above zero. For example, IDPRES '2' with FIL.QTEST 0 excludes the
				// product.
				sql = sql + " AND ( " +
					 " (GL.IDPRES IN ('0','1')) OR (GL.IDPRES = '2' AND FIL.QTEST > 0) " +
					 " ) ";
			}
			else
			{
				// Without branches, the same rule uses the product's own QTESTM. IDPRES '2' with
				// QTESTM 5 keeps the product.
				sql = sql + " AND ( " +
					 " (GL.IDPRES IN ('0','1')) OR (GL.IDPRES = '2' AND PRO.QTESTM > 0)" +
					 " )";
			}

			// True only when branches are used and the supervisor/group filter is not active. For
			// example, branches on, group filter on and supervisor gives false.
			bool utilizaFilial = MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais &&
								 !(MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor);

			// Collapses the result to one row per product code when derivations or the branch join
			// can yield several rows for it.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || utilizaFilial)
			{
				sql += " GROUP BY PRO.CDPROD ";
			}

			// Rows come back in TMVSPRODIND index order, which is what the caller receives.
			sql += " ORDER BY TMP.INDICE ";

			// The reader is returned open, so the caller must close and dispose it.
			reader = Persistencia.Conexao.Connection.SelectReader(sql);
		}

		/// <summary> Seleciona Produtos para a inicialização </summary>                                                                         
		public static Ldx_DbDataTable SelecionaProdutosInicializacao()
		{
			// The query is built in separate pieces (select list, joins, WHERE, GROUP BY, ORDER
			// BY) and joined only at the end, so each piece can be decided on its own.
			string sqlPrincipal = "";
			string textoTabelaDependente = "";
			string textoCondicaoSelect = "";
			string textoCondicaoGroup = "";
			string textoCondicaoOrder = "";
			string textoSqlAtualizarFilProdAux = "";
			bool utilizaFilial;

			//Atualiza a soma do estoque das filiais por produto
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
			{
				// This rebuild runs only under all three flags, the same condition that later adds
				// the INNER JOIN on TMVOFILIPRODAUX. The table must therefore be filled before the
				// main select runs. It is emptied if it exists, or created if not, then refilled
				// and committed.
				DbTransaction transacao = Persistencia.Conexao.Connection.StartTransaction();

				if (Persistencia.Conexao.Connection.ExistTable("TMVOFILIPRODAUX"))
				{
					Persistencia.Conexao.Connection.Execute(" DELETE FROM TMVOFILIPRODAUX ");
				}
				else
				{
					// The primary key (CDPROD, CDDRV) matches the GROUP BY of the insert below, so
					// each product/derivation pair is inserted once.
					Persistencia.Conexao.Connection.Execute(" CREATE TABLE TMVOFILIPRODAUX ( " +
											   "    CDPROD VARCHAR(25) NOT NULL, " +
											   "    CDDRV VARCHAR(25) NOT NULL, " +
											   "    SOMAQTDEST DOUBLE(16,4), " +
											   "    PRIMARY KEY (CDPROD, CDDRV) )");
				}

				// Sums stock over every branch row of a product/derivation, and IFNULL turns a
				// null sum into 0. For example, branch stocks 3 and -1 give SOMAQTDEST 2. For a
				// supervisor with the group filter on, only the user's team rows are summed.
				textoSqlAtualizarFilProdAux = " INSERT INTO TMVOFILIPRODAUX ( " +
											  "    CDPROD, " +
											  "    CDDRV, " +
											  "    SOMAQTDEST ) " +
											  " SELECT FILPROD.CDPROD, " +
											  "        FILPROD.CDDRV, " +
											  "        IFNULL(CAST(SUM(FILPROD.QTEST) AS DOUBLE), 0) AS DOUBLE " +
											  " FROM TMVOFILIPROD FILPROD " +
											  (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? " WHERE  FILPROD.CDEQP  = '" + EscapaAspasSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "' " : "") +
											  " GROUP BY FILPROD.CDPROD, FILPROD.CDDRV ";

				// The insert runs inside the transaction opened above.
				Persistencia.Conexao.Connection.Execute(textoSqlAtualizarFilProdAux);

				transacao.Commit();
			}

			//Produtos com campos sem alguns campos
			sqlPrincipal = " SELECT PRO.CDPROD AS CDPROD, " +
						   "        PRO.CDSIMI  AS CDSIMI, " +
						   "        PRO.CDSKU  AS CDSKU, " +
						   "        PRO.DSITEM AS DSITEM, " +
						   "        PRO.DSCRPR AS DSCRPR, " +
						   "        PRO.CDBARP AS CDBARP, " +
						   "        PRO.CDBARC AS CDBARC, " +
						   "        PRO.IDPOSI AS IDPOSI," +
						   (MDN_GlobalVars.ParametrosGlobais.IdfEmbalagemListaProdutos == "1" ? "PRO.DSEMB  AS DSEMB, " : "") +
						   "        (CASE WHEN PRO.QTAGRM - ROUND(PRO.QTAGRM) <> 0 THEN '1' ELSE '0' END) AS IDFRAC, " +
						   (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " CAST(CAST(PRO.CDPROD AS INTEGER) AS VARCHAR) " : " PRO.CDPROD ") + " AS CDPRODINT, " +
						   "        0.0 AS QTDVND, " +
						   "        '0' AS IDFEXC, " +
						   "        '0' AS IDFDESEJADO, " +
						   " (CASE WHEN EXISTS (SELECT 1 FROM TMVOPRODSIMI WHERE CDPROD = PRO.CDPROD) THEN '1' ELSE '0' END) AS IDSIMI, ";

			//Busca o estoque por filiais.
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
			{
				// SEMEST is '1' when the summed stock of all branches is zero or below. A product
				// stocked in any single branch can still show '0' if the total is positive.
				sqlPrincipal += " (CASE WHEN (FILPRODAUX.SOMAQTDEST <= 0) THEN '1' ELSE '0' END ) AS SEMEST, ";
			}
			else
			{
				// Without the auxiliary table, SEMEST comes from the product's own QTESTM.
				sqlPrincipal += " (CASE WHEN PRO.QTESTM <= 0 THEN '1' ELSE '0' END ) AS SEMEST, ";
			}

			//Produtos sem alguns campos
			sqlPrincipal += (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
							" (CASE      WHEN TMP_PROMCLI.TOTCDTAB > 0 THEN '2'      ELSE '0'   END) AS IDPRCLI, " :
							" '0' AS IDPRCLI, ") + " '0' AS DESCQUANT, " +
						   " '0' AS IDFNEG, " +
						   " (CASE " +
						   "     WHEN TMP_BRINDE.TOTBRINDE > 0 THEN '1' " +
						   "     ELSE '0' " +
						   "  END) AS IDF_GBRINDE, " +
						   " PRO.IDPOCO AS IDPOCO, " +
						   " '0' AS IDF_RESTRICAO, " +
						   " '0' AS IDPOME, " +
						   " IDPROF, " +
						   " PRO.DSINFO AS DSINFO, " +
						   " '0' AS IDF_PRODCAMP, " +
						   " '0' AS IDPOSICL, " +
						   " PRO.IDESTB AS IDESTB, " +
						   " '' AS CDBARR ";

			// All joins that follow filter or enrich this base product set.
			textoTabelaDependente += " FROM TMVOPROD PRO ";

			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
			{
				// Grouping the subquery leaves one row per product/derivation with any branch row.
				// The join then only requires presence in some branch and does not multiply rows.
				textoTabelaDependente += " INNER JOIN (SELECT FIL.CDPROD, " +
									 "                    FIL.CDDRV " +
									 "                FROM TMVOFILIPROD FIL " +
									 "            GROUP BY FIL.CDPROD, FIL.CDDRV) FIL " +
									 "     ON (FIL.CDPROD = PRO.CDPROD " +
									 "     AND  FIL.CDDRV  = PRO.CDDRV) ";
			}

			// Unlike the index filter, this join does not restrict products to a given team. It
			// only needs some TMVOPRODVEND row.
			if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
			{
				//Produtos por vendedor da equipe.

				textoTabelaDependente += " INNER JOIN TMVOPRODVEND PVN " +
										"     ON (PVN.CDPROD = PRO.CDPROD AND " +
										"         PVN.CDDRV  = PRO.CDDRV ) ";
			}

			// Products with no row in the freshly rebuilt auxiliary table drop out because of this
			// INNER JOIN.
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
			{
				textoTabelaDependente += " INNER JOIN TMVOFILIPRODAUX FILPRODAUX ";

				textoTabelaDependente += " ON ( FILPRODAUX.CDPROD = PRO.CDPROD AND FILPRODAUX.CDDRV = PRO.CDDRV ) ";
			}

			// TMP_PROMCLI counts price-book rows in tables flagged IDPROM '1'. It is joined only
			// for type "3" with ITEM selection, the same condition under which the select list
			// reads TOTCDTAB to set IDPRCLI '2'.
			textoTabelaDependente += (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
								" LEFT JOIN " +
								" (SELECT LIVRO.CDPROD, LIVRO.CDDRV, COUNT(LIVRO.CDTAB) AS TOTCDTAB " +
								"    FROM TMVOLIVRO LIVRO " +
								"    WHERE LIVRO.CDTAB IN (SELECT TABPRECO.CDTAB" +
								"                           FROM TMVOTABPRECO TABPRECO" +
								"                           WHERE TABPRECO.IDPROM = '1')" +
								"  GROUP BY LIVRO.CDPROD, LIVRO.CDDRV) TMP_PROMCLI " +
								" ON (TMP_PROMCLI.CDPROD = PRO.CDPROD " +
								" AND TMP_PROMCLI.CDDRV = PRO.CDDRV)" : " ");

			// TMP_BRINDE supplies TOTBRINDE, so IDF_GBRINDE is '1' when a gift row covers today.
			// Both bounds of the date window are inclusive.
			textoTabelaDependente += " LEFT JOIN " +
									" (SELECT BRINDE.CDPROD, BRINDE.CDDRV, COUNT(BRINDE.CDPRBR) AS TOTBRINDE " +
									"    FROM TMVOBRINDE BRINDE " +
									"    WHERE BRINDE.DTINIC <= " + Persistencia.Conexao.Connection.DateNowDataBase() +
									"     AND BRINDE.DTFIM >= " + Persistencia.Conexao.Connection.DateNowDataBase() + ") TMP_BRINDE " +
									" ON (TMP_BRINDE.CDPROD = PRO.CDPROD " +
									" AND TMP_BRINDE.CDDRV = PRO.CDDRV) ";

			// Uses the same price-table condition as the index filter. The product must have at
			// least one TMVOLIVRO row, grouped so that it appears once.
			if ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3" &&
				 MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "6") ||
				 MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM ||
				(MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3"))
			{
				textoTabelaDependente += " INNER JOIN " +
										"  (SELECT LIV.CDPROD, " +
										"          LIV.CDDRV " +
										"     FROM TMVOLIVRO LIV" +
										" GROUP BY LIV.CDPROD, LIV.CDDRV) TMP_LIVRO ON (TMP_LIVRO.CDPROD = PRO.CDPROD AND TMP_LIVRO.CDDRV = PRO.CDDRV) ";
			}

			//Select groups
			textoCondicaoSelect += " WHERE IDFEXC = '0' ";

			//Produtos por pasta.
			if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta &&
				MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
			{
				// Here the folder filter needs the product to be in any folder that has a team
				// link, without naming a team.
				textoCondicaoSelect += " " +
						 " AND EXISTS ( SELECT 1 " +
						 "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
						 "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
						 "                     PRO.CDPROD = PRODPASTA.CDPROD AND " +
						 "                     PRO.CDDRV = PRODPASTA.CDDRV) ";
			}

			//Nao traz produtos que tem a marca "NAO VENDA NA INTERNET"
			textoCondicaoSelect += " AND PRO.IDINTV <> '1' ";

			//Group
			utilizaFilial = MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais &&
							!(MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor);

			// GROUP BY applies under the same derivation/branch condition as the other queries in
			// this class.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || utilizaFilial)
			{
				textoCondicaoGroup = " GROUP BY PRO.CDPROD ";
			}

			//ORDER
			textoCondicaoOrder = " ORDER BY PRO.NUORDE, PRO.DSITEM ";

			// The pieces must be joined in this order for valid SQL.
			sqlPrincipal = sqlPrincipal + textoTabelaDependente + textoCondicaoSelect + textoCondicaoGroup + textoCondicaoOrder;

			// The table is returned under the name TMVOPROD.
			return Persistencia.Conexao.Connection.SelectTable(sqlPrincipal, "TMVOPROD");
		}

		/// <summary> Seleciona os produtos 
		/// para atualizacao de identificadores do pedido (Adicionar,Alterar,Cancelar) 
		/// </summary>
		public void SelecionaProdutosAtualizarIdentificardores(string codProd, out Ldx_DbDataReader reader)
		{
			// The select list is built first and finished by the IDPRCLI column appended further
			// down. It is then joined to the joins, WHERE and GROUP BY pieces.
			string sqlPrincipal = "";
			string textoTabelaDependente = "";
			string textoCondicaoSelect = "";
			string textoCondicaoWhere = "";
			string textoCondicaoGroup = "";
			bool utilizaFilial;

			// The code is escaped once here and reused in every filter below.
			codProd = EscapaAspasSql(codProd);

			// IDFNEG is '1' when the product is in this order, and QTDVND sums its item
			// quantities, with 0 when it has none. IDF_PRODCAMP is computed only when
			// IdfRegraPromocaoCombo is "3". It is '1' when a campaign active today matches the
			// client, group and channel (or leaves them blank). Each element field must be '0' or
			// equal the product's attribute, so an element with CDFORN '0' and CDPROD equal to the
			// product matches. The text ends with a comma that IDPRCLI fills.
			textoCondicaoSelect += " SELECT PRO.CDPROD AS CDPROD, " +
								   "       PRO.CDSIMI AS CDSIMI, " +
								   "       (CASE WHEN ITE.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFNEG, " +
								   "       SUM(IFNULL(CAST(ITE.QTDVND AS DOUBLE), 0.0)) AS QTDVND, " +
								   "       (CASE WHEN POS.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDPOSICL, " +
								   "       (CASE WHEN DES.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFDESEJADO," +
								   (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3" ?
								   "      (CASE WHEN (SELECT COUNT(CAMPANHADS.CDCAMP) " +
								   "                        FROM TMVOCAMPANHADS   CAMPANHADS INNER JOIN " +
								   "                             TMVOCAMPANHADSEL CAMPANHAEL ON(CAMPANHAEL.CDCAMP = CAMPANHADS.CDCAMP) " +
								   "                       WHERE CAMPANHADS.DTINI   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
								   "                         AND CAMPANHADS.DTFIM   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
								   "                         AND ((CAMPANHADS.CDCL   = '" + EscapaAspasSql(Cliente.Codigo) + "' OR ((TRIM(CAMPANHADS.CDCL)   = '' OR TRIM(CAMPANHADS.CDCL)   IS NULL)))" +
								   "                           AND  (CAMPANHADS.CDGRCL = '" + EscapaAspasSql(Cliente.CodGrupo) + "' OR ((TRIM(CAMPANHADS.CDGRCL) = '' OR TRIM(CAMPANHADS.CDGRCL) IS NULL)))" +
								   "                           AND  (CAMPANHADS.CDCANV = '" + EscapaAspasSql(Cliente.CodCanalVendas) + "' OR ((TRIM(CAMPANHADS.CDCANV) = '' OR TRIM(CAMPANHADS.CDCANV) IS NULL))))" +
								   "                         AND (CAMPANHAEL.CDDIME  = '0' OR CAMPANHAEL.CDDIME = PRO.CDDIME)" +
								   "                         AND (CAMPANHAEL.CDFORN  = '0' OR CAMPANHAEL.CDFORN = PRO.CDFORN)" +
								   "                         AND (CAMPANHAEL.CDFAM   = '0' OR CAMPANHAEL.CDFAM  = PRO.CDFAM )" +
								   "                         AND (CAMPANHAEL.CDGRPR  = '0' OR CAMPANHAEL.CDGRPR = PRO.CDGRPR)" +
								   "                         AND (CAMPANHAEL.CDSBGR  = '0' OR CAMPANHAEL.CDSBGR = PRO.CDSBGR)" +
								   "                         AND (CAMPANHAEL.CDPROD  = '0' OR CAMPANHAEL.CDPROD = PRO.CDPROD)) > 0 THEN '1'" +
								   "                ELSE '0'" +
								   "      END) AS IDF_PRODCAMP, " : " '0' AS IDF_PRODCAMP, ") +
								   "      (CASE WHEN QNT.CDPROD IS NULL THEN '0' ELSE '1' END) AS DESCQUANT, " +
								   "       PRO.IDESTB AS IDESTB, " +
								   " (CASE WHEN EXISTS (SELECT 1 FROM TMVOPRODSIMI WHERE CDPROD = PRO.CDPROD) THEN '1' ELSE '0' END) AS IDSIMI, " +
								   "       PRO.IDPFIX AS IDPFIX, ";

			// Every LEFT JOIN is pinned to codProd, and to the order or client where relevant, so
			// missing rows only turn flags to '0'. A quantity discount matches when region and
			// praça equal the client's or are blank or null, the validity window includes today,
			// and TPDESC is one of the listed codes.
			textoTabelaDependente += " FROM TMVOPROD       PRO LEFT JOIN " +
									 "     TMVSITE        ITE ON (ITE.CDPROD = PRO.CDPROD AND " +
									 "                            ITE.CDDRV  = PRO.CDDRV AND " +
									 "                            ITE.CDPROD = '" + codProd + "' AND " +
									 "                            ITE.CDPED = '" + EscapaAspasSql(Codigo) + "') LEFT JOIN " +
									 "     TMVOPRODPOSCLI POS ON (POS.CDPROD = PRO.CDPROD AND " +
									 "                           POS.IDPOSI = '1' AND" +
									 "                            POS.CDPROD = '" + codProd + "' AND " +
									 "                            POS.CDCL = '" + EscapaAspasSql(Cliente.Codigo) + "') LEFT JOIN " +
									 "     TMVSITEDESEJO DES  ON (DES.CDPROD = PRO.CDPROD AND " +
									 "                            DES.CDDRV  = PRO.CDDRV AND " +
									 "                            DES.CDPROD = '" + codProd + "' AND " +
									 "                            DES.CDPED  = '" + EscapaAspasSql(Codigo) + "') LEFT JOIN " +
									 "     TMVODESCQUANT QNT  ON (QNT.CDPROD = PRO.CDPROD AND " +
									 "                            QNT.CDDRV  = PRO.CDDRV AND " +
									 "                            QNT.CDPROD = '" + codProd + "' AND " +
									 "                           (QNT.CDREG  = '" + EscapaAspasSql(Cliente.CodRegiao) + "' OR QNT.CDREG  = '' OR QNT.CDREG  IS NULL) AND " +
									 "                           (QNT.CDPRAC = '" + EscapaAspasSql(Cliente.Praca.Codigo) + "' OR QNT.CDPRAC = '' OR QNT.CDPRAC IS NULL) AND " +
									 "                            QNT.DTININ <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " AND " +
									 "                            QNT.DTFIM  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " AND " +
									 "                            QNT.TPDESC IN ('A', 'F', 'O')) ";

			// Only the requested product is read.
			textoCondicaoWhere += "  WHERE PRO.CDPROD = '" + codProd + "' ";

			utilizaFilial = MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais &&
							!(MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor);

			// GROUP BY is added under the same derivation/branch condition used elsewhere in this
			// class.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || utilizaFilial)
			{
				textoCondicaoGroup = " GROUP BY PRO.CDPROD ";
			}

			// With type "3" and ITEM selection, IDPRCLI is '2' when the product is in any
			// promotional price table. Otherwise it is '1' for a TMVOPROM row of this client, then
			// '2' for a row with CDCL '0', else '0'. For example, a product with only a CDCL '0'
			// row gets '2'. This column must come last because it closes the select list.
			textoCondicaoSelect +=
				(MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
					"        (CASE " +
					"           WHEN (SELECT COUNT(LIVRO.CDTAB) FROM TMVOLIVRO LIVRO WHERE LIVRO.CDTAB IN (SELECT TABPRECO.CDTAB FROM TMVOTABPRECO TABPRECO WHERE TABPRECO.IDPROM = '1' ) AND LIVRO.CDPROD = PRO.CDPROD AND LIVRO.CDDRV = PRO.CDDRV ) > 0 THEN '2'" +
					"            ELSE '0' " +
					"         END) AS IDPRCLI " :
					"        (CASE " +
					"            WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '" + EscapaAspasSql(Cliente.Codigo) + "' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '1' " +
					"            WHEN (SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '0' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0 THEN '2' " +
					"            ELSE '0' " +
					"         END) AS IDPRCLI ");

			// sqlPrincipal is still empty here, so the result is simply the four pieces in order.
			sqlPrincipal = sqlPrincipal + textoCondicaoSelect + textoTabelaDependente + textoCondicaoWhere + textoCondicaoGroup;


			// The reader is returned open, so the caller must close it.
			reader = Persistencia.Conexao.Connection.SelectReader(sqlPrincipal);
		}

		/// <summary> Seleciona Flag Sem estoque para o produto informado </summary>
		public bool SelecionaProdutosAtualizarIdentificardoresSemEstoque(string codProd)
		{
			string sqlPrincipal = "";
			// Stays false when no row matches.
			bool flagSemEstoque = false;

			codProd = EscapaAspasSql(codProd);

			sqlPrincipal += " SELECT ";

			// Branch stock is read only when both flags are set. Since the second flag also adds
			// the FIL join below, the FIL alias always exists when it is referenced.
			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
			{
				sqlPrincipal += " (CASE WHEN FIL.QTEST <= 0 THEN '1' ELSE '0' END ) AS SEMEST ";
			}
			else
			{
				sqlPrincipal += " (CASE WHEN PRO.QTESTM <= 0 THEN '1' ELSE '0' END ) AS SEMEST ";
			}

			sqlPrincipal += "  FROM TMVOPROD PRO ";

			if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
			{
				// Limits the join to the order's branch, and to the order's team for a supervisor
				// with the group filter on. A product without such a row yields no result, which
				// leaves the flag false.
				sqlPrincipal = sqlPrincipal + " INNER JOIN TMVOFILIPROD FIL " +
									 "    ON (FIL.CDPROD = PRO.CDPROD AND " +
									 "         FIL.CDDRV  = PRO.CDDRV  AND " +
									 "         FIL.CDPROD = '" + codProd + "' AND " +
									 (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "        FIL.CDEQP  = '" + EscapaAspasSql(Equipe.Codigo) + "' AND " : "") +
									 "        FIL.CDFILI = '" + EscapaAspasSql(Filial.Codigo) + "') ";
			}

			sqlPrincipal = sqlPrincipal + "  WHERE PRO.CDPROD = '" + codProd + "' ";

			bool utilizaFilial = MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais &&
								 !(MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor);

			// GROUP BY is added under the same derivation/branch condition as the other methods.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || utilizaFilial)
			{
				sqlPrincipal += " GROUP BY PRO.CDPROD ";
			}

			Ldx_DbDataReader reader = Persistencia.Conexao.Connection.SelectReader(sqlPrincipal);

			// An empty result keeps false. Otherwise SEMEST '1' sets the flag.
			if (!reader.IsEmpty)
			{
				flagSemEstoque = reader.FieldByName("SEMEST").AsString == "1";
			}

			// The reader is closed and disposed here before returning, unlike the reader-returning
			// methods.
			reader.Close();
			reader.Dispose();

			return flagSemEstoque;
		}

		/// <summary> Seleciona o reader de produtos do positivado com estoque</summary>
		public Ldx_DbDataReader SelecionaProdutosAtualizarIdentificardoresProdutoPositivadoComEstoque(string codProd)
		{
			string sqlPrincipal = "";

			codProd = EscapaAspasSql(codProd);

			// Reads IDPOME from the product's row for the order's branch, filtered by team under
			// the supervisor/group condition. The TMVOFILIPROD join is made whatever
			// IdfUtilizaFiliais holds, so a product without a branch row returns no rows.
			sqlPrincipal = " SELECT FIL.IDPOME AS IDPOME" +
						   "    FROM TMVOPROD PRO INNER JOIN " +
						   "         TMVOFILIPROD FIL ON (FIL.CDPROD = PRO.CDPROD AND FIL.CDDRV = PRO.CDDRV " +
						   "         AND FIL.CDPROD = '" + codProd + "' AND " +
						   (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "        FIL.CDEQP  = '" + EscapaAspasSql(Equipe.Codigo) + "' AND " : "") +
						   "        FIL.CDFILI = '" + EscapaAspasSql(Filial.Codigo) + "') ";

			sqlPrincipal = sqlPrincipal + "  WHERE PRO.CDPROD = '" + codProd + "' ";

			bool utilizaFilial = MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais &&
								 !(MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor);

			// GROUP BY is added under the same derivation/branch condition as the rest of this
			// class.
			if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || utilizaFilial)
			{
				sqlPrincipal += " GROUP BY PRO.CDPROD ";
			}

			// The reader is handed back open, so the caller owns closing it.
			return Persistencia.Conexao.Connection.SelectReader(sqlPrincipal);
		}

		/// <summary> Seleciona flag restricao de politica comercial para o produto informado </summary> 
		public bool SelecionaProdutosAtualizarIdentificardorePoliticaComercial(string codPolitica, string codProd)
		{
			string sqlPrincipal = "";
			bool flagRestricaoPoliticaComercial = false;

			codPolitica = EscapaAspasSql(codPolitica);
			codProd = EscapaAspasSql(codProd);

			// A row exists only when the policy exists in TMVOPOCOMERCIAL and lists this product
			// in its restrictions.
			sqlPrincipal = " SELECT RESTRICAO.CDPOCO" +
						   "    FROM TMVOPOCOMERCIALRESTRICAO RESTRICAO INNER JOIN " +
						   "         TMVOPOCOMERCIAL POCOMERCIAL ON (RESTRICAO.CDPOCO = POCOMERCIAL.CDPOCO) " +
						   "   WHERE POCOMERCIAL.CDPOCO = '" + codPolitica + "'" +
						   "     AND RESTRICAO.CDPROD =  '" + codProd + "' ";

			Ldx_DbDataReader reader = Persistencia.Conexao.Connection.SelectReader(sqlPrincipal);

			// True when at least one restriction row was found, false for an empty result.
			flagRestricaoPoliticaComercial = (reader.IsEmpty ? 0 : 1) != 0;

			reader.Close();
			reader.Dispose();

			return flagRestricaoPoliticaComercial;
		}

		/// <summary>
		/// Totals this order's items per product group: quantity, value and the summed weight of
		/// each item row's product. When products can belong to several groups, they are mapped
		/// through TMVOASSGRPRPROD, so an item whose product sits in two groups is counted in both
		/// totals. The derivation is matched only when derivations are enabled.
		/// </summary>
		public Ldx_DbDataTable SelecionaSumarioGrupoProdutos()
		{
			string sqlPrincipal = "";

			sqlPrincipal += "SELECT " +
						"   GRUP.DSGRPR AS DSGRPR, " +
						"   SUM(ITE.QTDVND) AS QTDVND, " +
						"   SUM(ITE.VLTOT) AS VLTOT, " +
						"   SUM(PROD.QTPESO) AS QTPESO" +
						" FROM " +
						"   TMVSITE ITE " +
						"   INNER JOIN TMVOPROD PROD " +
						"   ON (PROD.CDPROD = ITE.CDPROD " +
						(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " AND PROD.CDDRV = ITE.CDDRV) " : ") ") +
						(MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD " +
									 "         ON (ASSGRPRPROD.CDPROD = PROD.CDPROD AND ASSGRPRPROD.CDDRV = PROD.CDDRV ) " +
									 "      INNER JOIN TMVOGRPROD GRUP " +
									 "         ON (GRUP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRUP.CDFORN = ASSGRPRPROD.CDFORN AND GRUP.CDFAM = ASSGRPRPROD.CDFAM ) " :
									 "      INNER JOIN TMVOGRPROD GRUP " +
									 "         ON (GRUP.CDGRPR = PROD.CDGRPR AND GRUP.CDFORN = PROD.CDFORN AND GRUP.CDFAM = PROD.CDFAM ) ") +
						"WHERE " +
						"   ITE.CDPED  = '" + EscapaAspasSql(this.Codigo) + "'" +
						" GROUP BY " +
						"   ITE.CDGRPR, DSGRPR ";

			// The whole result is returned as a table.
			return Persistencia.Conexao.Connection.SelectTable(sqlPrincipal);
		}

		/// <summary>
		/// Totals this order's items per product company, and labels products with a null or empty
		/// CDEMPR 'Sem Empresa'. VLDBCD is summed only when debit/credit is calculated per order
		/// and the order is not an orçamento. Otherwise the column is 0. The derivation is matched
		/// only when derivations are enabled.
		/// </summary>
		public Ldx_DbDataTable SelecionaInformacoesPorEmpresa()
		{
			string sqlPrincipal = "";

			sqlPrincipal += "SELECT " +
						"   (CASE WHEN PROD.CDEMPR IS NULL OR PROD.CDEMPR = '' THEN 'Sem Empresa'" +
						"         ELSE (SELECT EMP.DSEMPR FROM TMVOEMP EMP WHERE PROD.CDEMPR = EMP.CDEMPR) END) AS DSEMPR, " +
						"   SUM(ITE.QTDVND) AS QTD, " +
						"   SUM(ITE.VLTOT) AS VLTOT, " +
						(MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_PEDIDO && !IdfOrcamento ? "   SUM(ITE.VLDBCD) AS VLDBCD " : " 0 AS VLDBCD ") +
						"FROM " +
						"   TMVSITE ITE " +
						"   INNER JOIN TMVOPROD PROD " +
						"   ON (PROD.CDPROD = ITE.CDPROD " +
						(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " AND PROD.CDDRV = ITE.CDDRV) " : ") ") +
						"WHERE " +
						"   ITE.CDPED  = '" + EscapaAspasSql(this.Codigo) + "'" +
						" GROUP BY " +
						"   PROD.CDEMPR ";

			// The whole result is returned as a table.
			return Persistencia.Conexao.Connection.SelectTable(sqlPrincipal);
		}

		/// <summary> Duplica as aspas simples de um valor usado em texto SQL </summary>
		private static string EscapaAspasSql(string valor)
		{
			// For example, O'K becomes O''K. A null input returns null, and C# concatenation
			// inserts null as an empty string, so the SQL gets ''.
			return valor == null ? null : valor.Replace("'", "''");
		}
	}


}
