/*
 * Reports how many products a sales team sold in a date range against a product total, and lists
 * those products, or the ones it did not sell, with group and team name.
 * SelecionaPositivacaoProdutos runs the final query and returns its table. For the code '-1' it
 * loops over teams and joins the SQL text that SelecionaPositivacaoProdutosPorEquipe returns for
 * each team with UNION. Both methods first run counting queries and paste their numbers into the
 * final SQL as literals. Global MDN_GlobalVars flags decide which joins and filters are added.
 * FormataCodigoEquipe turns every team code into a quoted SQL literal.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
       

        /// <summary>
        /// Returns a table with one row per product, holding DSNOME, DSITEM, DSDRV, DSGRPR,
        /// TOTPROD, TOTPRODPOS and POS. With tipo 1 the rows are the products the team sold; with
        /// tipo 2 they are the products it did not sell. The team code is put straight into the SQL
        /// text as a literal, so it is normalised first.
        /// </summary>
        public Ldx_DbDataTable SelecionaPositivacaoProdutos(Int32 tipo, String vendedor, DateTime dataInicio, DateTime dataFim, String nomeVendedor)
        {
            // Ends up either as a UNION of per-team fragments or as a single statement. Whichever
            // it is, it is run once at the end of the method.
            String vSql = "";
            // Adds quotes and escapes the code, so "-1" and "'-1'" both become "'-1'" for the
            // comparison below. Every later use of vendedor in SQL relies on this quoted form.
            vendedor = FormataCodigoEquipe(vendedor);

            // The value -1 selects all teams instead of one team. Each team found gets its own
            // fragment, and the fragments are combined into one result.
            if (vendedor == "'-1'")
            {
                // The inner join to TMVOCNFS limits the list to teams that have at least one row
                // there. DISTINCT gives one row per team code and name pair.
                Ldx_DbDataTable vTDirEq = Persistencia.Conexao.Connection.SelectTable(
                    @"SELECT DISTINCT E.CDEQP AS CDEQP, E.DSNOME AS DSNOME 
                    FROM TMVSEQP E 
                        INNER JOIN TMVOCNFS C 
                            ON (E.CDEQP = C.CDEQP)");

                // Moves to the first row before reading any fields. The do/while reads the current
                // row first and only then advances with Next(), which returns false after the last
                // row.
                vTDirEq.First();
                do
                {
                    // Builds a quoted literal from the team code, doubling any embedded quote. The
                    // per-team builder runs FormataCodigoEquipe again, which strips these quotes
                    // and adds them back. The result is the same, so a pre-quoted code is not
                    // double-quoted.
                    String vEquipe = "'" + (vTDirEq.FieldByName("CDEQP").AsString ?? "").Replace("'", "''") + "'";

                    // Calls the builder on the logged-in user's Equipe object rather than on this
                    // instance, passing the row's DSNOME as the name. For tipo 2 that name is used
                    // as the DSNOME literal. Only SQL text comes back; it is run together with the
                    // other fragments below.
                    vSql += MDN_GlobalVars.Usuario.Equipe.SelecionaPositivacaoProdutosPorEquipe(tipo, vEquipe, dataInicio, dataFim, vTDirEq.FieldByName("DSNOME").AsString);
                    // Adds a separator after every fragment, including the last one. The trailing
                    // separator is removed after the loop.
                    vSql += " UNION ";

                } while (vTDirEq.Next());

                // Drops the last 6 characters, which are "UNION " from the final separator. Only
                // its leading space stays, and that does no harm to the SQL. Example: "A UNION B
                // UNION " becomes "A UNION B ".
                vSql = (vSql.Substring(0, (vSql.Length - 6)));

            }
            else
            {
                // Single-team report of the products the team sold. Its fragment form in
                // SelecionaPositivacaoProdutosPorEquipe uses the same SQL, except that it has no
                // ORDER BY.
                if (tipo == 1)  //PRODUTOS QUE POSSUEM PEDIDO
                {

                    // Stays "0" when no product was sold, so the final SQL still receives a
                    // numeric literal for TOTPRODPOS and POS.
                    String subselectproduto = "0";
                    // Lists distinct products by (CDPROD, CDDRV), taken from the team's item rows
                    // whose header DTNEG falls in the range. Only the row count is used
                    // afterwards. Two optional filters can be added. The PVN filter, used with the
                    // product-per-team flag for supervisors, keeps products linked to the team.
                    // The EXISTS filter, used with the folder flag, keeps products in one of the
                    // team's TMVOEQPPASTA folders.
                    vSql= @" SELECT PRD.CDPROD AS CDPROD 
                               FROM TMVOITNFS INF, 
                                    TMVOCNFS CNF, 
                                    TMVOPROD PRD "
                                 + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? ", TMVOPRODVEND PVN " : "") + @"
                              WHERE INF.CDPROD = PRD.CDPROD 
                                AND INF.CDDRV  = PRD.CDDRV 
                                AND INF.CDNF   = CNF.CDNF "

                                + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "   AND PVN.CDPROD = PRD.CDPROD " +
                                                                                                                                                        "   AND PVN.CDDRV  = PRD.CDDRV  " +
                                                                                                                                                        "   AND PVN.CDEQP  = " + vendedor + " " : "") + @"
                                AND CNF.CDEQP  = " + vendedor + @" 
                                AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @" 
                                AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                                ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "  AND EXISTS ( SELECT 1 " +
                                                                                                                                            "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                                                                                                                            "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                                                                                                                            "                     PRD.CDPROD = PRODPASTA.CDPROD AND " +
                                                                                                                                            "                     PRD.CDDRV = PRODPASTA.CDDRV AND " +
                                                                                                                                            "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") +
                            " GROUP BY PRD.CDPROD, PRD.CDDRV ";

                    // Runs the distinct-product query at once, because its row count is needed to
                    // build the final statement.
                    Ldx_DbDataTable vTRetorno = Persistencia.Conexao.Connection.SelectTable(vSql);
                    if (!vTRetorno.IsEmpty)
                    {
                        // The row count is the number of distinct product and derivation pairs
                        // sold. Example: 30 rows gives "30", which is pasted in as TOTPRODPOS.
                        subselectproduto = vTRetorno.RecordCount.ToString();
                    }
                    // Frees the intermediate table before the next statement is built.
                    vTRetorno.Dispose();
                    // Scalar subquery for the denominator. By default it counts every row of
                    // TMVOPROD. The blocks below can replace it with a team-limited count.
                    String subselecttotproduto = @"SELECT COUNT(CDPROD) FROM TMVOPROD";
                    // Counts only products linked to the team through TMVOPRODVEND. This applies
                    // only when the product-per-team parameter is on and the user's team is a
                    // supervisor.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                    {
                        subselecttotproduto = @" SELECT COUNT(PRO.CDPROD) 
                                                   FROM TMVOPROD PRO 
                                                  INNER JOIN TMVOPRODVEND PVN 
                                                    ON (PVN.CDPROD = PRO.CDPROD AND 
                                                        PVN.CDDRV  = PRO.CDDRV  AND 
                                                        PVN.CDEQP  = " + vendedor + ") ";
                    }
                    // Counts the rows of the team's product folders instead. This assignment comes
                    // after the TMVOPRODVEND one, so the folder count wins when both flags are on.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                    {
                        subselecttotproduto = @" SELECT COUNT(CDPROD) 
                                                   FROM TMVOPRODPASTA PRODPASTA, 
                                                        TMVOEQPPASTA EQPPASTA 
                                                  WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND 
                                                        EQPPASTA.CDEQP  = " + vendedor;
                    }
                    if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                    {
                        subselecttotproduto = @" SELECT COUNT(CDPROD) 
                                                   FROM TMVOPRODPASTA PRODPASTA, 
                                                        TMVOEQPPASTA EQPPASTA 
                                                  WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND 
                                                        EQPPASTA.CDEQP  = " + vendedor;
                    }
                    // The final statement lists the products the team sold, with team name and
                    // group. TOTPROD is the subquery total and TOTPRODPOS is the pasted count. POS
                    // is count ÷ total × 100, computed in SQL. CAST to FLOAT keeps that division
                    // from being an integer division. Example: 30 / CAST(120 AS FLOAT) * 100 = 25.
                    vSql = @" SELECT EQP.DSNOME AS DSNOME, 
                                     PRD.DSITEM AS DSITEM, 
                                     PRD.DSDRV  AS DSDRV,  
                                     GRP.DSGRPR AS DSGRPR,
                                    (" + subselecttotproduto + @") AS TOTPROD, " +
                                    subselectproduto + @" AS TOTPRODPOS,
                                    ( " + subselectproduto + @" / CAST((" + subselecttotproduto + @")AS FLOAT) * 100) AS POS
                                FROM TMVOITNFS INF, 
                                     TMVOCNFS CNF, 
                                     TMVOPROD PRD, 
                                     TMVSEQP EQP, 
                                     TMVOGRPROD GRP "
                                 + ((MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr) ? @"      ,TMVOASSGRPRPROD ASSGRPRPROD " : "") +
                                     ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? ", TMVOPRODVEND PVN " : "") + @"
                              WHERE INF.CDPROD = PRD.CDPROD 
                                 AND INF.CDDRV  = PRD.CDDRV "
                                 + (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? @"    AND PRD.CDPROD = ASSGRPRPROD.CDPROD 
                                                                                                     AND PRD.CDDRV  = ASSGRPRPROD.CDDRV  
                                                                                                     AND GRP.CDGRPR = ASSGRPRPROD.CDGRPR 
                                                                                                     AND GRP.CDFORN = ASSGRPRPROD.CDFORN 
                                                                                                     AND GRP.CDFAM  = ASSGRPRPROD.CDFAM " : @"    AND PRD.CDGRPR = GRP.CDGRPR 
                                                                                                                                                 AND PRD.CDFORN = GRP.CDFORN 
                                                                                                                                                 AND PRD.CDFAM = GRP.CDFAM ") + @"
                                AND INF.CDNF   = CNF.CDNF 
                                AND CNF.CDEQP  = EQP.CDEQP " +
                                ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "   AND PVN.CDPROD = PRD.CDPROD " +
                                                                                                                                                       "   AND PVN.CDDRV  = PRD.CDDRV  " +
                                                                                                                                                       "   AND PVN.CDEQP  = " + vendedor + " " : "") + @"

                                AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @"
                                AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + @"
                                AND CNF.CDEQP  = " + vendedor +
                                ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "  AND EXISTS ( SELECT 1 " +
                                                                                                                                            "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                                                                                                                            "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                                                                                                                            "                     PRD.CDPROD = PRODPASTA.CDPROD AND " +
                                                                                                                                            "                     PRD.CDDRV = PRODPASTA.CDDRV AND " +
                                                                                                                                            "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") +
                            @"  GROUP BY EQP.DSNOME, GRP.DSGRPR, PRD.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRD.DSDRV " : "") + @"
                              ORDER BY EQP.DSNOME, GRP.DSGRPR, PRD.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRD.DSDRV " : "") + "";

                }
                else if (tipo == 2) //PRODUTOS QUE NAO POSSUEM PEDIDO
                {
                    // Decimal is used so that the percentage below keeps its fraction and can be
                    // rounded to 2 places.
                    Decimal totalProdPos=0, totalProd=0, pos=0;
                    // Doubles single quotes so the name can be embedded as a literal. Example: A'B
                    // becomes A''B. A null name gives an empty literal.
                    String nomeVendedorSql = (nomeVendedor ?? "").Replace("'", "''");


                    // Takes the product set, optionally limited by TMVOPRODVEND or by the team's
                    // folders. EXCEPT then removes every (CDPROD, CDDRV) that appears in the
                    // team's item rows in the date range. What is left are the products not sold,
                    // and EXCEPT also removes duplicates.
                    vSql = @" SELECT PRO.CDPROD AS CDPROD, 
                                     PRO.CDDRV  AS CDDRV  
                                FROM TMVOPROD PRO " 
                                + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? 
                                    " INNER JOIN TMVOPRODVEND PVN " +
                                    "    ON (PVN.CDPROD = PRO.CDPROD AND " +
                                    "        PVN.CDDRV  = PRO.CDDRV  AND " +
                                    "        PVN.CDEQP  = " + vendedor + ") " : "" ) + 
                                ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? 
                                    " WHERE EXISTS ( SELECT 1 " +
                                    "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                    "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                    "                     PRO.CDPROD = PRODPASTA.CDPROD AND " +
                                    "                     PRO.CDDRV = PRODPASTA.CDDRV AND " +
                                    "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") + @"
                              EXCEPT 
                              SELECT CDPROD AS CDPROD, 
                                     CDDRV  AS CDDRV  
                                FROM TMVOITNFS ITE 
                                   INNER JOIN TMVOCNFS CAB 
                                      ON (CAB.CDNF   = ITE.CDNF AND 
                                          CAB.CDEQP  = " + vendedor + @" AND 
                                          CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @" AND 
                                          CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") ";

                    // Runs the not-sold query now so its row count can go into the final SQL as a
                    // literal.
                    Ldx_DbDataTable vTRetorno = Persistencia.Conexao.Connection.SelectTable(vSql);
                    // Despite its name, this variable holds the number of unsold products in this
                    // branch. Example: 45 rows gives 45.
                    totalProdPos = vTRetorno.RecordCount;
                    vTRetorno.Dispose();

                    // Picks the denominator with an else-if chain. Here the TMVOPRODVEND count
                    // takes priority over the folder count when both flags are on, which is the
                    // opposite order from tipo 1.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                    {
                        vSql = @" SELECT COUNT(PRO.CDPROD) AS TOTAL
                                  FROM TMVOPROD PRO
                                 INNER JOIN TMVOPRODVEND PVN 
                                    ON (PVN.CDPROD = PRO.CDPROD AND 
                                        PVN.CDDRV  = PRO.CDDRV  AND 
                                        PVN.CDEQP  = " + vendedor + ") ";
                    }
                    else if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                    {
                        // The folder count is the number of product rows across the team's
                        // folders.
                        vSql = @" SELECT COUNT(CDPROD) AS TOTAL
                                  FROM TMVOPRODPASTA PRODPASTA, 
                                       TMVOEQPPASTA EQPPASTA 
                                 WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND 
                                       EQPPASTA.CDEQP  = " + vendedor;
                    }
                    else
                    {
                        // Without team-specific filters, the denominator is the whole TMVOPROD
                        // table.
                        vSql = @" SELECT COUNT(CDPROD) AS TOTAL
                                  FROM TMVOPROD ";
                    }
                    // Reuses the variable; the earlier table was already disposed above.
                    vTRetorno = Persistencia.Conexao.Connection.SelectTable(vSql);
                    if (!vTRetorno.IsEmpty)
                    {
                        // COUNT always returns one row. The IsEmpty check only keeps totalProd at
                        // 0 if no row comes back.
                        totalProd = vTRetorno.FieldByName("TOTAL").AsDecimal;
                    }
                    vTRetorno.Dispose();

                    // When there are no products, pos stays 0 and no division by zero happens.
                    if (totalProd > 0)
                    {
                        // Example: 45 unsold out of 150 products gives 45 / 150 × 100 = 30.00.
                        // Without the Round below, 1 of 3 gives 33.333…
                        pos = totalProdPos / totalProd * 100.00M;
                        // Rounds to 2 decimal places through Ldx_Object before the value is
                        // written into the SQL text.
                        pos = new Ldx_Object(pos).Round(2).AsDecimal;
                    }

                    // Lists every product in scope with its group. EXCEPT then removes the same
                    // rows built from the products that appear in the team's item rows in the date
                    // range. The name, the totals and POS are the same constants on both sides, so
                    // only item, derivation and group decide which rows are removed.
                    // IdfProdPertenceVariosGr chooses between the association table and the
                    // product's own group columns. DSDRV is grouped and ordered only when
                    // IdfUtilizaDerivacao is on.
                    vSql = @" SELECT '" + nomeVendedorSql + @"' AS DSNOME, 
                                     PRO.DSITEM AS DSITEM, 
                                     PRO.DSDRV  AS DSDRV,  
                                     GRP.DSGRPR AS DSGRPR," +
                                    totalProd + @" AS TOTPROD, " +
                                    totalProdPos + @" AS TOTPRODPOS, " +
                                    new Ldx_Object(pos).Coma2Point().AsString + @" AS POS
                                FROM TMVOPROD PRO " +
                                ((MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr) ?
                                   @"      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD 
                                         ON (ASSGRPRPROD.CDPROD = PRO.CDPROD AND ASSGRPRPROD.CDDRV = PRO.CDDRV ) 
                                      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRP.CDFORN = ASSGRPRPROD.CDFORN AND GRP.CDFAM = ASSGRPRPROD.CDFAM ) " :
                                   @"      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM ) ") +
                                ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? 
                                    " INNER JOIN TMVOPRODVEND PVN " +
                                    "    ON (PVN.CDPROD = PRO.CDPROD AND " +
                                    "        PVN.CDDRV  = PRO.CDDRV  AND " +
                                    "        PVN.CDEQP  = " + vendedor + ") " : "") + 
                                ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? 
                                    "  WHERE EXISTS ( SELECT 1 " +
                                    "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                    "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                    "                     PRO.CDPROD = PRODPASTA.CDPROD AND " +
                                    "                     PRO.CDDRV = PRODPASTA.CDDRV AND " +
                                    "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") + @"
                            GROUP BY DSNOME, GRP.DSGRPR, PRO.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRO.DSDRV " : "") + @"
                              EXCEPT 
                              SELECT '" + nomeVendedorSql + @"' AS DSNOME, 
                                     PRO.DSITEM AS DSITEM, 
                                     PRO.DSDRV  AS DSDRV,  
                                     GRP.DSGRPR AS DSGRPR, " +
                                    totalProd + @" AS TOTPROD, " +
                                    totalProdPos + @" AS TOTPRODPOS, " +
                                    new Ldx_Object(pos).Coma2Point().AsString + @" AS POS
                                FROM TMVOITNFS ITE 
                                   INNER JOIN TMVOPROD PRO 
                                      ON (PRO.CDPROD = ITE.CDPROD AND 
                                          PRO.CDDRV  = ITE.CDDRV) " +
                                ((MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr) ?
                                   @"      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD 
                                         ON (ASSGRPRPROD.CDPROD = PRO.CDPROD AND ASSGRPRPROD.CDDRV = PRO.CDDRV ) 
                                      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRP.CDFORN = ASSGRPRPROD.CDFORN AND GRP.CDFAM = ASSGRPRPROD.CDFAM ) " :
                                   @"      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM ) ") + @"
                                   INNER JOIN TMVOCNFS CAB 
                                      ON (CAB.CDNF = ITE.CDNF AND 
                                          CAB.CDEQP = " + vendedor + @" AND 
                                          CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @" AND 
                                          CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") " +
                            " GROUP BY DSNOME, GRP.DSGRPR, PRO.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRO.DSDRV " : "") + @"
                              ORDER BY DSNOME, GRP.DSGRPR, PRO.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRO.DSDRV " : "") + "";
                }
            }
            // Runs the single-team statement or the UNION of team fragments. The caller owns the
            // table that is returned.
            return Persistencia.Conexao.Connection.SelectTable(vSql);
           }


        /// <summary>
        /// Builds the same per-team SQL as the single-team path, but returns the text instead of
        /// running it, so the caller can join several teams with UNION. It still runs its counting
        /// queries right away. Neither statement has an ORDER BY: in a compound SELECT, ORDER BY
        /// may only close the whole statement. Any tipo other than 1 or 2 returns an empty string.
        /// </summary>
        public String SelecionaPositivacaoProdutosPorEquipe(Int32 tipo, String vendedor, DateTime dataInicio, DateTime dataFim, String nomeVendedor)
        {
            // Stays empty unless tipo is 1 or 2.
            String vSql = "";
            // Accepts either a raw code or one already quoted by the caller. Both give the same
            // quoted literal.
            vendedor = FormataCodigoEquipe(vendedor);

            // Same steps as the tipo 1 branch of SelecionaPositivacaoProdutos: count the distinct
            // products sold, choose a denominator subquery, then build the listing without ORDER
            // BY.
            if (tipo == 1)  //PRODUTOS QUE POSSUEM PEDIDO
            {

                // Defaults to "0" so the fragment still holds a numeric literal when the team sold
                // nothing in the range.
                String subselectproduto = "0";
                // Distinct (CDPROD, CDDRV) pairs sold by this team in the date range, with the
                // same optional PVN and folder filters as the main method.
                vSql = @" SELECT PRD.CDPROD AS CDPROD 
                               FROM TMVOITNFS INF, 
                                    TMVOCNFS CNF, 
                                    TMVOPROD PRD "
                             + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? ", TMVOPRODVEND PVN " : "") + @"
                              WHERE INF.CDPROD = PRD.CDPROD 
                                AND INF.CDDRV  = PRD.CDDRV 
                                AND INF.CDNF   = CNF.CDNF "

                            + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "   AND PVN.CDPROD = PRD.CDPROD " +
                                                                                                                                                    "   AND PVN.CDDRV  = PRD.CDDRV  " +
                                                                                                                                                    "   AND PVN.CDEQP  = " + vendedor + " " : "") + @"
                                AND CNF.CDEQP  = " + vendedor + @" 
                                AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @" 
                                AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                            ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "  AND EXISTS ( SELECT 1 " +
                                                                                                                                        "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                                                                                                                        "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                                                                                                                        "                     PRD.CDPROD = PRODPASTA.CDPROD AND " +
                                                                                                                                        "                     PRD.CDDRV = PRODPASTA.CDDRV AND " +
                                                                                                                                        "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") +
                        " GROUP BY PRD.CDPROD, PRD.CDDRV ";

                // This query runs now, once per team, when the method is called in a loop.
                Ldx_DbDataTable vTRetorno = Persistencia.Conexao.Connection.SelectTable(vSql);
                if (!vTRetorno.IsEmpty)
                {
                    // The number of distinct products sold becomes TOTPRODPOS for this team's
                    // fragment.
                    subselectproduto = vTRetorno.RecordCount.ToString();
                }
                vTRetorno.Dispose();
                // Default denominator: every product in TMVOPROD.
                String subselecttotproduto = @"SELECT COUNT(CDPROD) FROM TMVOPROD";
                // Limits the denominator to products linked to this team when the product-per-team
                // flag is on and the user's team is a supervisor.
                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    subselecttotproduto = @" SELECT COUNT(PRO.CDPROD) 
                                                   FROM TMVOPROD PRO 
                                                  INNER JOIN TMVOPRODVEND PVN 
                                                    ON (PVN.CDPROD = PRO.CDPROD AND 
                                                        PVN.CDDRV  = PRO.CDDRV  AND 
                                                        PVN.CDEQP  = " + vendedor + ") ";
                }
                // Assigned after the TMVOPRODVEND case, so the folder count takes over when both
                // flags are on.
                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    subselecttotproduto = @" SELECT COUNT(CDPROD) 
                                                   FROM TMVOPRODPASTA PRODPASTA, 
                                                        TMVOEQPPASTA EQPPASTA 
                                                  WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND 
                                                        EQPPASTA.CDEQP  = " + vendedor;
                }
                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    subselecttotproduto = @" SELECT COUNT(CDPROD) 
                                                   FROM TMVOPRODPASTA PRODPASTA, 
                                                        TMVOEQPPASTA EQPPASTA 
                                                  WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND 
                                                        EQPPASTA.CDEQP  = " + vendedor;
                }
                // Per-team sold-product listing; its columns must match the other fragments for
                // UNION to work. POS divides by the denominator cast to FLOAT. Example: 12 /
                // CAST(48 AS FLOAT) * 100 = 25.
                vSql = @" SELECT EQP.DSNOME AS DSNOME, 
                                     PRD.DSITEM AS DSITEM, 
                                     PRD.DSDRV  AS DSDRV,  
                                     GRP.DSGRPR AS DSGRPR,
                                    (" + subselecttotproduto + @") AS TOTPROD, " +
                                subselectproduto + @" AS TOTPRODPOS,
                                    ( " + subselectproduto + @" / CAST((" + subselecttotproduto + @")AS FLOAT) * 100) AS POS
                                FROM TMVOITNFS INF, 
                                     TMVOCNFS CNF, 
                                     TMVOPROD PRD, 
                                     TMVSEQP EQP, 
                                     TMVOGRPROD GRP "
                             + ((MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr) ? @"      ,TMVOASSGRPRPROD ASSGRPRPROD " : "") +
                    ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? ", TMVOPRODVEND PVN " : "") + @"
                              WHERE INF.CDPROD = PRD.CDPROD 
                                 AND INF.CDDRV  = PRD.CDDRV "
                             + (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? @"    AND PRD.CDPROD = ASSGRPRPROD.CDPROD 
                                                                                                     AND PRD.CDDRV  = ASSGRPRPROD.CDDRV  
                                                                                                     AND GRP.CDGRPR = ASSGRPRPROD.CDGRPR 
                                                                                                     AND GRP.CDFORN = ASSGRPRPROD.CDFORN 
                                                                                                     AND GRP.CDFAM  = ASSGRPRPROD.CDFAM " : @"    AND PRD.CDGRPR = GRP.CDGRPR 
                                                                                                                                                 AND PRD.CDFORN = GRP.CDFORN 
                                                                                                                                                 AND PRD.CDFAM = GRP.CDFAM ") + @"
                                AND INF.CDNF   = CNF.CDNF 
                                AND CNF.CDEQP  = EQP.CDEQP " +
                     ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "   AND PVN.CDPROD = PRD.CDPROD " +
                                                                                                                                            "   AND PVN.CDDRV  = PRD.CDDRV  " +
                                                                                                                                            "   AND PVN.CDEQP  = " + vendedor + " " : "") + @"

                                AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @"
                                AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + @"
                                AND CNF.CDEQP  = " + vendedor +
                     ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ? "  AND EXISTS ( SELECT 1 " +
                                                                                                                                 "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                                                                                                                 "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                                                                                                                 "                     PRD.CDPROD = PRODPASTA.CDPROD AND " +
                                                                                                                                 "                     PRD.CDDRV = PRODPASTA.CDDRV AND " +
                                                                                                                                 "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") +
                            @"  GROUP BY EQP.DSNOME, GRP.DSGRPR, PRD.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRD.DSDRV " : "") + @""
                    ;

            }
            else if (tipo == 2) //PRODUTOS QUE NAO POSSUEM PEDIDO
            {
                // Decimal keeps the fractional percentage before rounding.
                decimal totalProdPos = 0, totalProd = 0, pos = 0;
                // Escapes quotes in the team name passed by the caller. In the all-teams loop this
                // is the DSNOME read from TMVSEQP.
                String nomeVendedorSql = (nomeVendedor ?? "").Replace("'", "''");


                // Products in scope EXCEPT those this team sold in the range. The row count left
                // is the number of unsold products.
                vSql = @" SELECT PRO.CDPROD AS CDPROD, 
                                     PRO.CDDRV  AS CDDRV  
                                FROM TMVOPROD PRO "
                            + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
                                " INNER JOIN TMVOPRODVEND PVN " +
                                "    ON (PVN.CDPROD = PRO.CDPROD AND " +
                                "        PVN.CDDRV  = PRO.CDDRV  AND " +
                                "        PVN.CDEQP  = " + vendedor + ") " : "") +
                            ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
                                " WHERE EXISTS ( SELECT 1 " +
                                "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                "                     PRO.CDPROD = PRODPASTA.CDPROD AND " +
                                "                     PRO.CDDRV = PRODPASTA.CDDRV AND " +
                                "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") + @"
                              EXCEPT 
                              SELECT CDPROD AS CDPROD, 
                                     CDDRV  AS CDDRV  
                                FROM TMVOITNFS ITE 
                                   INNER JOIN TMVOCNFS CAB 
                                      ON (CAB.CDNF   = ITE.CDNF AND 
                                          CAB.CDEQP  = " + vendedor + @" AND 
                                          CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @" AND 
                                          CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") ";

                // Runs the count query immediately; only its row count is kept.
                Ldx_DbDataTable vTRetorno = Persistencia.Conexao.Connection.SelectTable(vSql);
                // Number of unsold products, which is later shown as TOTPRODPOS.
                totalProdPos = vTRetorno.RecordCount;
                vTRetorno.Dispose();

                // Same denominator choice as in the main method. TMVOPRODVEND takes precedence
                // over folders through the else-if.
                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    vSql = @" SELECT COUNT(PRO.CDPROD) AS TOTAL
                                  FROM TMVOPROD PRO
                                 INNER JOIN TMVOPRODVEND PVN 
                                    ON (PVN.CDPROD = PRO.CDPROD AND 
                                        PVN.CDDRV  = PRO.CDDRV  AND 
                                        PVN.CDEQP  = " + vendedor + ") ";
                }
                else if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    vSql = @" SELECT COUNT(CDPROD) AS TOTAL
                                  FROM TMVOPRODPASTA PRODPASTA, 
                                       TMVOEQPPASTA EQPPASTA 
                                 WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND 
                                       EQPPASTA.CDEQP  = " + vendedor;
                }
                else
                {
                    // Used when neither team filter applies.
                    vSql = @" SELECT COUNT(CDPROD) AS TOTAL
                                  FROM TMVOPROD ";
                }
                // Reads TOTAL from the single-row COUNT result.
                vTRetorno = Persistencia.Conexao.Connection.SelectTable(vSql);
                if (!vTRetorno.IsEmpty)
                {
                    totalProd = vTRetorno.FieldByName("TOTAL").AsDecimal;
                }
                vTRetorno.Dispose();

                // With a zero total, POS stays 0.
                if (totalProd > 0)
                {
                    // Example: 9 unsold of 36 gives 25.00 after rounding to 2 places.
                    pos = totalProdPos / totalProd * 100.00M;
                    pos = new Ldx_Object(pos).Round(2).AsDecimal;
                }

                // Per-team not-sold listing: all products in scope EXCEPT those in the team's item
                // rows for the range. The constant columns are equal on both sides of EXCEPT, so
                // only item, derivation and group decide which rows are removed.
                vSql = @" SELECT '" + nomeVendedorSql + @"' AS DSNOME, 
                                     PRO.DSITEM AS DSITEM, 
                                     PRO.DSDRV  AS DSDRV,  
                                     GRP.DSGRPR AS DSGRPR," +
                                totalProd + @" AS TOTPROD, " +
                                totalProdPos + @" AS TOTPRODPOS, " +
                                new Ldx_Object(pos).Coma2Point().AsString + @" AS POS
                                FROM TMVOPROD PRO " +
                            ((MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr) ?
                               @"      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD 
                                         ON (ASSGRPRPROD.CDPROD = PRO.CDPROD AND ASSGRPRPROD.CDDRV = PRO.CDDRV ) 
                                      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRP.CDFORN = ASSGRPRPROD.CDFORN AND GRP.CDFAM = ASSGRPRPROD.CDFAM ) " :
                               @"      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM ) ") +
                            ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
                                " INNER JOIN TMVOPRODVEND PVN " +
                                "    ON (PVN.CDPROD = PRO.CDPROD AND " +
                                "        PVN.CDDRV  = PRO.CDDRV  AND " +
                                "        PVN.CDEQP  = " + vendedor + ") " : "") +
                            ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
                                "  WHERE EXISTS ( SELECT 1 " +
                                "               FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                                "               WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                                "                     PRO.CDPROD = PRODPASTA.CDPROD AND " +
                                "                     PRO.CDDRV = PRODPASTA.CDDRV AND " +
                                "                     EQPPASTA.CDEQP = " + vendedor + ") " : " ") + @"
                            GROUP BY DSNOME, GRP.DSGRPR, PRO.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRO.DSDRV " : "") + @"
                              EXCEPT 
                              SELECT '" + nomeVendedorSql + @"' AS DSNOME, 
                                     PRO.DSITEM AS DSITEM, 
                                     PRO.DSDRV  AS DSDRV,  
                                     GRP.DSGRPR AS DSGRPR, " +
                                totalProd + @" AS TOTPROD, " +
                                totalProdPos + @" AS TOTPRODPOS, " +
                                new Ldx_Object(pos).Coma2Point().AsString + @" AS POS
                                FROM TMVOITNFS ITE 
                                   INNER JOIN TMVOPROD PRO 
                                      ON (PRO.CDPROD = ITE.CDPROD AND 
                                          PRO.CDDRV  = ITE.CDDRV) " +
                            ((MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr) ?
                               @"      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD 
                                         ON (ASSGRPRPROD.CDPROD = PRO.CDPROD AND ASSGRPRPROD.CDDRV = PRO.CDDRV ) 
                                      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRP.CDFORN = ASSGRPRPROD.CDFORN AND GRP.CDFAM = ASSGRPRPROD.CDFAM ) " :
                               @"      INNER JOIN TMVOGRPROD GRP 
                                         ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM ) ") + @"
                                   INNER JOIN TMVOCNFS CAB 
                                      ON (CAB.CDNF = ITE.CDNF AND 
                                          CAB.CDEQP = " + vendedor + @" AND 
                                          CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + @" AND 
                                          CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") " +
                       " GROUP BY DSNOME, GRP.DSGRPR, PRO.DSITEM " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? ", PRO.DSDRV " : "") + @"";
            }

            // Returns SQL text only; the caller runs it, usually after joining it with other
            // teams' fragments.
            return vSql;
        }

        /// <summary>
        /// Turns a team code into a quoted SQL string literal. If the value is already wrapped in
        /// single quotes, the wrapper is removed and doubled quotes are undone first. This makes a
        /// second call give the same result. Example: O'B gives 'O''B', and 'O''B' also gives
        /// 'O''B'. Null gives ''.
        /// </summary>
        private static String FormataCodigoEquipe(String vendedor)
        {
            // Treats null as empty, which yields the literal ''.
            String vValor = vendedor ?? "";
            // The length check makes sure a lone "'" is not treated as a wrapped value. It is
            // escaped instead and becomes ''''.
            if (vValor.Length >= 2 && vValor.StartsWith("'") && vValor.EndsWith("'"))
            {
                // Removes the outer quotes and turns doubled quotes back into single ones.
                // Example: 'O''B' becomes O'B.
                vValor = vValor.Substring(1, vValor.Length - 2).Replace("''", "'");
            }
            // Doubles every quote and wraps the result. Example: O'B becomes 'O''B'.
            return "'" + vValor.Replace("'", "''") + "'";
        }
    }
}
