/*
 * Runs the SQLite-style queries behind order approval. Order headers live in TMVSCABAPRPED and
 * their items in TMVSITEAPRPED, joined to the TMVSRESUMOCAB and TMVSRESUMOITE summary tables that
 * CriaTabelaResumoCab and CriaTabelaResumoIte create. AprovaReprovaPedido writes IDSTAP and
 * DSMGAP. The export methods and ExisteAprovacaoReprovacaoParaTransmissao then select headers with
 * IDSTAP '2' or '3' and their items through the same filter. VerificaAlcada checks a discount
 * against the current team's limits using EstouroPePedido, while DescontoMedio and
 * PesoTotalPedidoAprovacao compute order totals from the items. Global parameters in
 * MDN_GlobalVars decide the joins, the grouping and whether results are rounded, and caller values
 * go through EscapaAspas before they are spliced into SQL text.
 */
using Persistencia;
using System;
using System.Landix;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        /// <summary>
        /// Retorna lista itens completo.
        /// </summary>
        public Ldx_DbDataTable ListaItensPedCompleto(string codNota)
        {
            // codNota is placed inside a quoted literal in the WHERE clause, so it goes through
            // EscapaAspas before any concatenation.
            codNota = EscapaAspas(codNota);

            // Each display column is produced twice: the raw value, and an _AND variant with a
            // text label in front. When IdfRetiraZerosEsquerda is set, CDPROD is cast to INTEGER
            // in both columns, so '00123' shows as 123. DSITEM and DSDRV fall back to the item
            // codes when the product row is missing or its description is empty. DSDRV_AND adds
            // '-' when even CDDRV is null. SUBTOTAL is VLUNIT * QTPED, e.g. 2.5 * 4 = 10.
            string sql = " SELECT " +
                         "       ITE.CDNF  AS CDNF, " +
                         "       " + (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " (CAST(ITE.CDPROD AS INTEGER)) " : " ITE.CDPROD ") + " AS CDPROD, " +
                         "       'Código: ' || " + (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " (CAST(ITE.CDPROD AS INTEGER)) " : " ITE.CDPROD ") + " AS CDPROD_AND, " +
                         "       ITE.CDDRV  AS CDDRV, " +
                         "        ITE.QTPED AS QTPED, " +
                         "       'Qtde: ' || ITE.QTPED AS QTPED_AND, " +
                         "       ITE.VLUNIT  AS VLUNIT, " +
                         "        'Valor: ' || ITE.VLUNIT  AS VLUNIT_AND, " +
                         "        (ITE.VLUNIT * ITE.QTPED)  AS SUBTOTAL, " +
                         "        CNFS.VLNF AS VLNF, " +
                         "        (CASE WHEN PRD.DSITEM IS NULL OR PRD.DSITEM = '' THEN ITE.CDPROD ELSE PRD.DSITEM END) AS DSITEM, " +
                         "       'Produto: ' || (CASE WHEN PRD.DSITEM IS NULL OR PRD.DSITEM = '' THEN ITE.CDPROD ELSE PRD.DSITEM END) AS DSITEM_AND, " +
                         "       (CASE WHEN PRD.DSDRV  IS NULL OR PRD.DSDRV  = '' THEN ITE.CDDRV  ELSE PRD.DSDRV  END) AS DSDRV, " +
                         "       'Deriv: ' || COALESCE((CASE WHEN PRD.DSDRV  IS NULL OR PRD.DSDRV  = '' THEN ITE.CDDRV  ELSE PRD.DSDRV  END), '-') AS DSDRV_AND ";
            // The inner join keeps only items that have a TMVOCNFS header. The LEFT JOIN keeps
            // items with no TMVOPROD row matching both CDPROD and CDDRV, and the CASE fallbacks
            // above exist for exactly that case.
            sql += " FROM TMVOCNFS CNFS " +
                   "          INNER JOIN " +
                   "       TMVOITNFS ITE " +
                   "         ON (CNFS.CDNF = ITE.CDNF) " +
                   "      LEFT JOIN TMVOPROD PRD " +
                   "         ON (PRD.CDPROD = ITE.CDPROD AND " +
                   "             PRD.CDDRV  = ITE.CDDRV)  WHERE ITE.CDNF = '" + codNota + "' ";

            // Sorting uses the computed aliases, so items without a product description are
            // ordered by their code among the others.
            sql += " ORDER BY DSITEM, DSDRV ";

            return Persistencia.Conexao.Connection.SelectTable(sql, "TMVOITNFS");
        }

        /// <summary>
        /// Metodo para selecionar Pedidos de Aprovacao.
        /// </summary>
        public static Ldx_DbDataTable SelecionaPedidosAprovacao()
        {
            // Returns every header that has a TMVSRESUMOCAB row, with no status filter. VLFINA
            // gets an 'R$' prefix, so it comes back as text. The LEFT JOIN to TMVSUSU yields '-'
            // for DSNOME when no user has the header's CDEQP, and yields one output row per
            // matching user. For an APROVADOR_SUPERVISOR user, the extra inner join keeps only
            // headers whose CDEQP appears as CDSUP next to the current team's code in TMVSEQPSUP.
            // For any other type, all headers are listed.
            string sql = "SELECT CAB.CDPED AS CDPED, " +
                            Persistencia.Conexao.Connection.DateTimeUnixToDateTimePadrao("CAB.DTPED") + " AS DTPED, " +
                        "        CAB.CDCL AS CDCL, " +
                        "        'R$'|| CAB.VLFINA AS VLFINA, " +
                        "       RES.DSRAZ AS DSRAZ, " +
                        "        CAB.CDEQP AS CDEQP, " +
                        "        CAB.IDDSAP AS IDDSAP, " +
                        "        CAB.IDSTAP AS IDSTAP, " +
                        "        CAB.VLPED AS VLPED, " +
                        "        CAB.VLDSPP AS VLDSPP, " +
                        "        CAB.PCDCAP AS PCDCAP, " +
                        "        COALESCE(USU.DSNOME, '-') AS DSNOME, " +
                        "        USU.CDPRFL AS CDPRFL " +
                        "FROM " +
                        "            TMVSCABAPRPED CAB " +
                        "        INNER JOIN " +
                        "     TMVSRESUMOCAB RES " +
                        "ON (RES.CDPED = CAB.CDPED) " +
                        "     LEFT JOIN " +
                        "     TMVSUSU USU ON (USU.CDEQP = CAB.CDEQP) " +
                        (MDN_GlobalVars.Usuario.Equipe.TipoUsuarioAprovaPedido == EN_TipoUsuarioAprovacao.APROVADOR_SUPERVISOR ? "     INNER JOIN TMVSEQPSUP EQPSUP ON (EQPSUP.CDSUP = CAB.CDEQP AND EQPSUP.CDEQP = '" + EscapaAspas(MDN_GlobalVars.Usuario.Equipe.Codigo) + "')" : "");


            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Metodo para Selecionar Itens do pedido através da TMVSITEAPRPED.
        /// </summary>
        public static Ldx_DbDataTable SelecionaItensAprovacao(string codigo)
        {
            // codigo is spliced into two literals below, the join condition and the QTDVND
            // subquery, so it is passed through EscapaAspas once up front.
            codigo = EscapaAspas(codigo);

            // Rows are grouped by REM.CDPROD, so several item rows for one product collapse into
            // one row. QTDVND is therefore summed by a correlated subquery over every item row
            // with the same CDPROD, CDDRV and order. IDFRAC is '1' when QTAGRM has a fractional
            // part (2.5 gives '1', 3 gives '0'), and '0' when QTAGRM is null. VLTAB, PCDSAC,
            // VLVEND and VLTOT default to 0.0, but VLIPI, VLST and VLDPAC can come back null.
            string sql =
                  "SELECT " +
                  "ITE.CDPROD AS CDPROD," +
                  "       ITE.CDDRV AS CDDRV," +
                  "       (CASE WHEN PRO.QTAGRM - ROUND(PRO.QTAGRM) <> 0 THEN '1' ELSE '0' END) AS IDFRAC, " +
                  "       ITE.CDCNPG AS CDCNPG," +
                  "       ITE.CDPOCO AS CDPOCO," +
                  "       CAST(IFNULL(ITE.VLTAB,  0.0) AS DOUBLE) AS VLTAB, " +
                  "        CAST(IFNULL(ITE.PCDSAC, 0.0) AS DOUBLE) AS PCDSAC," +
                  "       CAST(IFNULL(ITE.VLVEND, 0.0) AS DOUBLE) AS VLVEND," +
                  "       (SELECT SUM(IFNULL(CAST(QTDVND AS DOUBLE), 0.0)) FROM TMVSITEAPRPED WHERE CDPROD = REM.CDPROD AND CDDRV = REM.CDDRV AND CDPED = '" + codigo + "') AS QTDVND," +
                  "       CAST(IFNULL(ITE.VLTOT,  0.0) AS DOUBLE) AS VLTOT," +
                  "       CAST(ITE.VLIPI AS DOUBLE) AS VLIPI, " +
                  "       CAST(ITE.VLST AS DOUBLE)  AS VLST, " +
                  "       CAST (ITE.VLDPAC AS DOUBLE) AS VLDPAC," +
                  "       ITE.PCMARG AS PCMARG, " +
                  "       ITE.VRFRIT 	AS VRFRIT, " +
                  "       ITE.NRSQIT AS NRSQIT, " +
                  "       REM.CDSKU  AS CDSKU, " +
                  "        REM.DSITEM AS DSITEM, " +
                  "       REM.DSDRV  AS DSDRV " +
                  "FROM TMVSRESUMOITE REM" +
                  " INNER JOIN " +
                  "             TMVSITEAPRPED ITE " +
                  "ON (ITE.CDPROD = REM.CDPROD AND " +
                  "                            ITE.CDDRV  = REM.CDDRV  AND " +
                  "                            ITE.CDPED  = '" + codigo + "')" +
                  " INNER JOIN " +
                  "      TMVSCABAPRPED CAB " +
                  "ON (CAB.CDPED = ITE.CDPED) LEFT JOIN " +
                  "     TMVOPROD PRO " +
                  "ON (PRO.CDPROD = REM.CDPROD AND " +
                  "    PRO.CDDRV = REM.CDDRV)" +
                  "GROUP BY " +
                  "REM.CDPROD";

            // With derivations enabled, each CDPROD/CDDRV pair is its own row. Without them, all
            // derivations of a product share one row.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                sql += ", REM.CDDRV";

            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        public static bool DescarregarPedidosAprovacoes(ref MDN_LdxZFX descarga)
        {
            // Exports the header rows with IDSTAP '2' or '3' into descarga. The filter must stay
            // in step with the item export and the existence check below.
            return descarga.Export_Attach_Table("TMVSCABAPRPED", " WHERE IDSTAP IN ('2','3') ", "LDXED");
        }

        public static bool DescarregarItensPedidosAprovacoes(ref MDN_LdxZFX descarga)
        {
            // Items are selected through their header's IDSTAP, so exactly the items of the
            // exported headers go out with them.
            return descarga.Export_Attach_Table("TMVSITEAPRPED", " WHERE CDPED IN (SELECT CDPED FROM TMVSCABAPRPED WHERE IDSTAP IN ('2','3') )", "LDXED");
        }

        public static bool ExisteAprovacaoReprovacaoParaTransmissao()
        {
            // Uses the same IDSTAP filter as the two export methods, so it reports whether those
            // exports would find any header.
            return Persistencia.Conexao.Connection.Select("SELECT CDPED FROM TMVSCABAPRPED WHERE IDSTAP IN ('2','3')");
        }

        public static bool ExistePedidoParaAprovacao()
        {
            // Has no status filter, so a header in any state counts.
            return Persistencia.Conexao.Connection.Select("SELECT CDPED FROM TMVSCABAPRPED");
        }

        /// <summary>
        /// Metodo static para aprovar e Reprovar pedido.
        /// </summary>
        public static bool AprovaReprovaPedido(string codPedido, EN_StatusAprovacaoSuperior status, string mensagem)
        {
            // Double and single quotes are removed rather than escaped, so a message such as Don't
            // "x" is stored as Dont x. mensagem must not be null.
            mensagem = mensagem.Replace("\"", "");
            mensagem = mensagem.Replace("'", "");
            codPedido = EscapaAspas(codPedido);

            // IDSTAP receives the enum's numeric value as quoted text. An enum value of 2 is
            // written as '2', which is the form the IDSTAP filters above compare against.
            string sql = "UPDATE TMVSCABAPRPED SET IDSTAP = '" + (int)status + "',     DSMGAP = '" + mensagem + "' WHERE CDPED = '" + codPedido + "' ";

            // Returns false when no header has that CDPED, because nothing is updated.
            return (Persistencia.Conexao.Connection.Execute(sql) > 0);
        }

        /// <summary>
        /// Compara percentual de alcada, retrornar false caso percentual do vendedor estiver maior que o liberado no parametro e retrona true caso esteja dentro do liberado no parametro.
        /// </summary>
        public static bool VerificaAlcada(string codPerfil, EN_TipoDescontoEstourado tipoEstouro, decimal vlrPedido, decimal estouroTotalPedido, decimal vlrDescontoPePedido)
        {
            // Returns true only when the checked excess is strictly below the current team's
            // limit. DESCONTO_AMBOS needs both limits to pass, and any other tipoEstouro value
            // falls through to false. With a limit of 5, an excess of 3 passes but an excess of
            // exactly 5 does not.
            if (tipoEstouro == EN_TipoDescontoEstourado.DESCONTO_AMBOS)
            {
                if (MDN_GlobalVars.Usuario.Equipe.PercAlcadaSupervisorPePed > EstouroPePedido(codPerfil, vlrPedido, vlrDescontoPePedido) && MDN_GlobalVars.Usuario.Equipe.PercAlcadaSupervisorTotalPed > estouroTotalPedido)
                    return true;
            }
            else if (tipoEstouro == EN_TipoDescontoEstourado.DESCONTO_TOTAL_PEDIDO)
            {
                if (MDN_GlobalVars.Usuario.Equipe.PercAlcadaSupervisorTotalPed > estouroTotalPedido)
                    return true;
            }
            else if (tipoEstouro == EN_TipoDescontoEstourado.DESCONTO_PE_PEDIDO)
            {
                if (MDN_GlobalVars.Usuario.Equipe.PercAlcadaSupervisorPePed > EstouroPePedido(codPerfil, vlrPedido, vlrDescontoPePedido))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The result is the order discount as a percentage of vlrPedido, always rounded to
        /// NumCasasDecimais, minus the profile's maximum. For a discount of 80 on 1000 (8%) with a
        /// maximum of 5, the result is 3. It is negative while under the maximum. vlrPedido must be
        /// nonzero for the decimal division.
        /// </summary>
        public static decimal EstouroPePedido( string codPerfil, decimal vlrPedido, decimal vlrDescontoPePedido)
        {

            // The parameters are loaded for codPerfil on every call, including both calls
            // VerificaAlcada can make.
            MD_Parametros param = new MD_Parametros(codPerfil);
            decimal perc = new Ldx_Object(vlrDescontoPePedido / vlrPedido * 100).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            decimal perParam = param.PercMaxDescontoPePedido;

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                perParam = new Ldx_Object(perParam).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }

            return (perc - perParam);
        }

        /// <summary>
        /// Calcula o desconto medio do pedido a partir da TMVSITEAPRPED, pelo percentual sobre a tabela ou pelo preço padrão.
        /// </summary>
        public static decimal DescontoMedio(string codPedido, decimal VlrDescontoPePedido)
        {
            // Both branches compute the sale value as the sum of (VLTAB less PCDSAC percent) *
            // QTDVND, rounded to 4 places. The discount is 0 when the reference total is not
            // positive, which includes the case of no item rows.
            decimal descMedio = 0;
            decimal vlrVenda = 0;
            decimal vlrTabela = 0;
            codPedido = EscapaAspas(codPedido);
            // In PERFIL_VENDEDOR mode, the order discount is first subtracted from the discounted sale
            // value, then compared with the list value. Example: list 1000, sale 900, order
            // discount 50 gives (1 - 850/1000)*100 = 15.
            if (MDN_GlobalVars.ParametrosGlobais.IdfTipoValidacaoDescMaximoPedido == EN_TipoValidacaoDescontoMaximoPedido.PERFIL_VENDEDOR)
            {
                string sql = " SELECT ROUND(SUM((VLTAB - (VLTAB * (PCDSAC / 100.0))) * QTDVND), 4) AS VLRVENDA, " +
                             "        SUM(VLTAB * QTDVND) AS VLRTABELA " +
                             "   FROM TMVSITEAPRPED " +
                             "  WHERE CDPED = '" + codPedido + "' ";

                // The reader is closed and disposed right after the two sums are read, before any
                // arithmetic.
                Ldx_DbDataReader tbl = Persistencia.Conexao.Connection.SelectReader(sql);

                if (!tbl.IsEmpty)
                {
                    vlrVenda = tbl.FieldByName("VLRVENDA").AsDecimal;
                    vlrTabela = tbl.FieldByName("VLRTABELA").AsDecimal;
                }
                tbl.Close();
                tbl.Dispose();

                if (vlrTabela > 0)
                    descMedio = (1 - (vlrVenda - VlrDescontoPePedido) / vlrTabela) * 100;
            }
            else
            {
                // This branch compares against the standard price, VLPRPD * QTDVND, and ignores
                // VlrDescontoPePedido. A standard total of 1000 with a sale value of 900 gives (1
                // - 900/1000) * 100 = 10.
                string sql = " SELECT ROUND(SUM((VLTAB - (VLTAB * (PCDSAC / 100.0))) * QTDVND), 4) AS VLRVENDA, " +
                             "        SUM(VLPRPD * QTDVND) AS VLRPRECOPADRAO " +
                             "   FROM TMVSITEAPRPED " +
                             "  WHERE CDPED = '" + codPedido + "' ";

                Ldx_DbDataReader tbl = Persistencia.Conexao.Connection.SelectReader(sql);

                if (!tbl.IsEmpty)
                {
                    vlrVenda = tbl.FieldByName("VLRVENDA").AsDecimal;
                    vlrTabela = tbl.FieldByName("VLRPRECOPADRAO").AsDecimal;
                }
                tbl.Close();
                tbl.Dispose();

                if (vlrTabela > 0)
                    descMedio = (1 - vlrVenda / vlrTabela) * 100;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                return new Ldx_Object(descMedio).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
            else
            {
                return descMedio; 
            }
            
        }

        /// <summary>
        /// Verifica se o usuario tem acesso a ver os pedidos reprovados do usuario selecionado.
        /// </summary>
        public static bool VerificaUsuarioSupervisionado(string codVendedor)
        {
            // Returns true when TMVSEQPSUP has a row with the current team as CDEQP and
            // codVendedor as CDSUP. This is the same pairing that the supervisor join in
            // SelecionaPedidosAprovacao uses.
            codVendedor = EscapaAspas(codVendedor);
            string sql = "SELECT CDEQP FROM TMVSEQPSUP WHERE CDEQP = '" + EscapaAspas(MDN_GlobalVars.Usuario.Equipe.Codigo) + "' AND CDSUP = '" + codVendedor + "'";
            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Select para retornar status atual de um pedido do supervisor.
        /// </summary>
        public static EN_StatusAprovacaoSuperior SelecionaTipoAprovacao(string codPedido)
        {
            // The stored integer is cast straight to the enum. C# does not check the cast, so a
            // value with no named member still comes back as that number.
            string sql = "SELECT IDSTAP FROM TMVSCABAPRPED WHERE CDPED = '" + EscapaAspas(codPedido) + "'";
            return (EN_StatusAprovacaoSuperior)Persistencia.Conexao.Connection.SelectTable(sql).FieldByName("IDSTAP").AsInteger;
        }

        /// <summary>
        /// Busca lista com o resumo por grupos de produtos
        ///     -Código e descrição do grupo principal do produto, quantidade e total.
        /// </summary>
        public static Ldx_DbDataTable SelecionaSumarioGrupoProdutosPedidosAprovacao(string codPedido)
        {
            // codPedido is spliced into the WHERE clause, so it goes through EscapaAspas before
            // the SQL is built.
            codPedido = EscapaAspas(codPedido);

            string sql = "";
            // Items join products on CDDRV only when derivations are used. Groups are then reached
            // either through TMVOASSGRPRPROD, where an item with several association rows is
            // counted once in each group, or through the product's own CDGRPR, CDFORN and CDFAM.
            // Because every join is an inner join, items lacking a product or group row drop out
            // of the totals.
            sql += "SELECT " +
                   "   GRUP.DSGRPR AS DSGRPR, " +
                   "   SUM(ITE.QTDVND) AS QTDVND, " +
                   "   SUM(ITE.VLTOT) AS VLTOT " +
                   "FROM " +
                   "   TMVSITEAPRPED ITE " +
                   "   INNER JOIN TMVOPROD PROD " +
                   "   ON (PROD.CDPROD = ITE.CDPROD " +
                   (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " AND PROD.CDDRV = ITE.CDDRV) " : ") ") +
                   (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ?
                   "      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD " +
                   "         ON (ASSGRPRPROD.CDPROD = PROD.CDPROD AND " +
                   "             ASSGRPRPROD.CDDRV = PROD.CDDRV )" +
                   "      INNER JOIN TMVOGRPROD GRUP" +
                   "         ON (GRUP.CDGRPR = ASSGRPRPROD.CDGRPR AND" +
                   "             GRUP.CDFORN = ASSGRPRPROD.CDFORN AND" +
                   "             GRUP.CDFAM = ASSGRPRPROD.CDFAM ) "
                   :
                   "      INNER JOIN TMVOGRPROD GRUP" +
                   "         ON (GRUP.CDGRPR = PROD.CDGRPR AND" +
                   "             GRUP.CDFORN = PROD.CDFORN AND" +
                   "             GRUP.CDFAM = PROD.CDFAM ) ") +
                   "WHERE " +
                   "   ITE.CDPED  = '" + codPedido + "' " +
                   "GROUP BY " +
                   "   ITE.CDGRPR, " +
                   "   DSGRPR ";

            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        public static Ldx_DbDataTable SelecionaCabecalhoPedidosAprovarResumo(string codPedido)
        {
            codPedido = EscapaAspas(codPedido);

            // The LEFT JOIN returns the header even without a TMVSRESUMOCAB row, with the REM
            // columns null. Item totals come from correlated subqueries. VLPRECOMEDIO is (sum of
            // VLDPAC - VLDSPP) / sum of QTDVND, so VLDPAC 1000, VLDSPP 100 and quantity 30 give
            // 30. It is null when the order has no items.
            string sql = "SELECT CAB.CDPED AS CDPED, " +
                          Persistencia.Conexao.Connection.DateTimeUnixToDateTimePadrao("CAB.DTPED") + " AS DTPED, " +
                          Persistencia.Conexao.Connection.DateTimeUnixToDateTimePadrao("CAB.DTFAT") + " AS DTFAT, " +
                        "        REM.DSRAZ AS DSRAZ," +
                        "        REM.DSCNPG AS DSCNPG," +
                        "        REM.DSFRM AS DSFRM," +
                        "        REM.DSTPPD AS DSTPPD," +
                        "        CAB.DSOBSN AS DSOBSN," +
                        "        CAB.QTITPD AS QTITPD, " +
                        "        CAB.VLDSPP AS VLDSPP," +
                        "        (SELECT SUM(QTDVND) FROM TMVSITEAPRPED WHERE CDPED = '" + codPedido + "') AS QTDVND," +
                        "        (SELECT SUM(VLIPI) FROM TMVSITEAPRPED WHERE CDPED = '" + codPedido + "') AS VLIPI," +
                        "        (SELECT SUM(VLST) FROM TMVSITEAPRPED WHERE CDPED = '" + codPedido + "') AS VLST," +
                        "        (SELECT SUM(VLDPAC) FROM TMVSITEAPRPED WHERE CDPED = '" + codPedido + "') AS VLDPAC," +
                        "        CAB.VLFINA AS VLFINA," +
                        "        (((SELECT SUM(CAST(VLDPAC AS DOUBLE)) FROM TMVSITEAPRPED WHERE CDPED = '" + codPedido + "' )  - CAB.VLDSPP)/ (SELECT SUM(QTDVND) FROM TMVSITEAPRPED WHERE CDPED = '" + codPedido + "')) AS VLPRECOMEDIO," +
                        "        CAB.VLPED AS VLPED," +
                        "        CAB.VLFRPD AS VLFRPD" +
                        "" +
                        " FROM " +
                        "            TMVSCABAPRPED CAB " +
                        "      LEFT JOIN" +
                        "     TMVSRESUMOCAB REM ON (REM.CDPED = CAB.CDPED)" +
                        "WHERE " +
                        "                    CAB.CDPED = '" + codPedido + "'";
            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        public static decimal PesoTotalPedidoAprovacao(string codPedido)
        {
            decimal totPeso = 0;
            codPedido = EscapaAspas(codPedido);
            // PESO becomes 0 when null or empty. FATOR is 1 when the item's unit matches the
            // product's unit, otherwise the TMVOUNDALT factor or 1. IDFATOR is '0' for the same
            // unit, otherwise IDTPCV.
            string sql = " SELECT (CASE WHEN PR.QTPESO IS NULL OR PR.QTPESO = '' THEN 0 ELSE PR.QTPESO END) AS PESO, " +
                         "        (CASE WHEN PR.DSUNID = IT.DSUNID THEN 1" +
                         "               ELSE COALESCE(UN.VLFTCV,1)" +
                         "          END) AS FATOR," +
                         "        (CASE WHEN PR.DSUNID = IT.DSUNID THEN '0'" +
                         "               ELSE UN.IDTPCV" +
                         "          END) AS IDFATOR," +
                         "        IT.QTDVND AS QTDNEG" +
                         "  FROM TMVSITEAPRPED IT" +
                         "       INNER JOIN TMVOPROD PR" +
                         "          ON (PR.CDPROD = IT.CDPROD AND" +
                         "              PR.CDDRV  = IT.CDDRV)" +
                         "       LEFT JOIN TMVOUNDALT UN" +
                         "         ON (UN.CDPROD = IT.CDPROD AND" +
                         "             UN.CDDRV  = IT.CDDRV  AND" +
                         "             UN.DSUNID = IT.DSUNID)" +
                         "  WHERE IT.CDPED  = '" + codPedido + "' ";

            Ldx_DbDataTable tbl = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!tbl.IsEmpty)
            {
                // The do/while reads the current row before calling Next, so the IsEmpty check is
                // what keeps an empty result from being read. With PESO 2, FATOR 12 and quantity
                // 3, IDFATOR '0' adds 72; any other IDFATOR divides and adds 0.5.
                do
                {
                    if (tbl.FieldByName("IDFATOR").AsString == "0")
                        totPeso = totPeso + (tbl.FieldByName("PESO").AsDecimal * tbl.FieldByName("FATOR").AsDecimal * tbl.FieldByName("QTDNEG").AsDecimal);
                    else totPeso = totPeso + (tbl.FieldByName("PESO").AsDecimal / tbl.FieldByName("FATOR").AsDecimal * tbl.FieldByName("QTDNEG").AsDecimal);
                }
                while (tbl.Next());
            }

            tbl.Dispose();

            return totPeso;

        }

        public static bool CriaTabelaResumoCab()
        {
            // Defines the TMVSRESUMOCAB columns that the header queries join on CDPED. The table
            // is disposed on both paths, and the result of OpenUpgradeTable is returned.
            Ldx_EngineTable table = new Ldx_EngineTable(Persistencia.Conexao.Connection, "TMVSRESUMOCAB");

            table.AddField(new Ldx_Field("CDPED", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", true, false));
            table.AddField(new Ldx_Field("DSRAZ", Ldx_Enum.DataTypes.Char, 40, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("DSCNPG", Ldx_Enum.DataTypes.Char, 50, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("DSFRM", Ldx_Enum.DataTypes.Char, 30, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("DSTPPD", Ldx_Enum.DataTypes.Char, 30, 0, true, "0", false, false));

            if (!table.OpenUpgradeTable())
            {
                table.Dispose();
                return false;
            }
            else
            {
                table.Dispose();
                return true;
            }
        }

        public static bool CriaTabelaResumoIte()
        {
            // CDPED, CDPROD and CDDRV share the same flags in the seventh and eighth Ldx_Field
            // arguments. CDPROD and CDDRV are the columns SelecionaItensAprovacao joins on.
            Ldx_EngineTable table = new Ldx_EngineTable(Persistencia.Conexao.Connection, "TMVSRESUMOITE");

            table.AddField(new Ldx_Field("CDPED", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", true, false));
            table.AddField(new Ldx_Field("CDPROD", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", true, false));
            table.AddField(new Ldx_Field("CDDRV", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", true, false));

            table.AddField(new Ldx_Field("CDSKU", Ldx_Enum.DataTypes.Char, 40, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("DSITEM", Ldx_Enum.DataTypes.Char, 50, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("DSDRV", Ldx_Enum.DataTypes.Char, 50, 0, true, "0", false, false));

            if (!table.OpenUpgradeTable())
            {
                table.Dispose();
                return false;
            }
            else
            {
                table.Dispose();
                return true;
            }
        }
    }
}
