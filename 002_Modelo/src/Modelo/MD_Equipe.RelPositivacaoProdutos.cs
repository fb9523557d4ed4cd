/*
 * Builds HTML report fragments for a team over a date range by running SQL queries and writing
 * each row as a small styled table through MDN_GlobalVars.WriteLineHTML. The product part is a
 * three-level walk. Groups are listed first, each group row triggers a query for its products, and
 * each product row, when derivations are enabled, triggers a query for its derivations. All of it
 * is appended in that order to the same StringBuilder and handle. A tipoProdutos of 1 selects
 * items found on the team's invoice lines in the period, and 2 selects catalogue items with no
 * such line, while the global parameters and the supervisor flag add the same optional joins and
 * filters at every level. The public method starts a fresh builder and returns its text.
 */
using System;
using System.Text;
using System.Landix;

using Persistencia;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        /// <summary>
        /// Lists the product groups for the report. For each group it writes a header row and then
        /// calls the product level with that group's code. The builder and handle are passed by
        /// reference, so every nested write lands in the same output. Only tipoProdutos 1 and 2
        /// build a query here.
        /// </summary>
        void Rel_PositivacaoProdutosMontaGruposProdutos(ref StringBuilder builderResumo, ref IntPtr handle, int tipoProdutos, string equipe, DateTime dataInicio, DateTime dataFim)
        {

            string SQL = "";
            // The team code as it is embedded between single quotes in every query below; it is
            // computed once and reused for all the team filters.
            string equipeSql = TextoSql(equipe);

            //Caso seja 1 deve produtos que tiveram a venda
            if (tipoProdutos == 1)
            {
                // Sold case: comma-joined tables link invoice items (INF) to their headers (CNF)
                // by CDNF, to products (PRD) by CDPROD plus CDDRV, and then to groups (GRP). With
                // IdfProdPertenceVariosGr the group link goes through TMVOASSGRPRPROD, so one
                // product can count toward several groups; otherwise the product's own CDGRPR,
                // CDFORN and CDFAM must match. The TMVOPRODVEND join and the folder EXISTS are
                // added only when MDN_GlobalVars.Usuario.Equipe.IdfSupervisor is set and the
                // matching parameter is on, and both are tied to this team code. GROUP BY CDGRPR
                // yields one row per group code.
                SQL = " SELECT GRP.CDGRPR AS CDGRPR, " +
                      "        GRP.DSGRPR AS DSGRPR " +
                      " FROM TMVOITNFS INF, TMVOCNFS CNF, TMVOPROD PRD, TMVOGRPROD GRP " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "      ,TMVOASSGRPRPROD ASSGRPRPROD " : "") +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? ", TMVOPRODVEND PVN " : "") +
                      " WHERE INF.CDPROD = PRD.CDPROD " +
                      "   AND INF.CDDRV  = PRD.CDDRV  " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "    AND PRD.CDPROD = ASSGRPRPROD.CDPROD " +
                                                                                  "    AND PRD.CDDRV  = ASSGRPRPROD.CDDRV " +
                                                                                  "    AND GRP.CDGRPR = ASSGRPRPROD.CDGRPR " +
                                                                                  "    AND GRP.CDFORN = ASSGRPRPROD.CDFORN " +
                                                                                  "    AND GRP.CDFAM  = ASSGRPRPROD.CDFAM " : "    AND PRD.CDGRPR = GRP.CDGRPR " +
                                                                                  "    AND PRD.CDFORN = GRP.CDFORN " +
                                                                                  "    AND PRD.CDFAM = GRP.CDFAM ") +
                      "   AND INF.CDNF   = CNF.CDNF " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "   AND PVN.CDPROD = PRD.CDPROD " +
                      "   AND PVN.CDDRV  = PRD.CDDRV " +
                      "    AND PVN.CDEQP  = '" + equipeSql + "' " : "") +
                      "    AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                      "    AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                      "    AND CNF.CDEQP  = '" + equipeSql + "' " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "  AND EXISTS ( SELECT 1 " +
                      "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                      "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                      "                      PRD.CDPROD = PRODPASTA.CDPROD AND " +
                      "                      PRD.CDDRV = PRODPASTA.CDDRV AND " +
                      "                      EQPPASTA.CDEQP = '" + equipeSql + "') " : " ") +
                      " GROUP BY GRP.CDGRPR " +
                      " ORDER BY GRP.DSGRPR ";
            }
            //Caso seja 2 serão os produtos sem venda no período
            else if (tipoProdutos == 2)
            {
                // Unsold case: the query starts from every product (PRO) and computes IDFNEG with
                // a correlated subquery. IDFNEG is 1 when any invoice item with the same CDPROD
                // and CDDRV sits on a header of this team dated within the period. WHERE IDFNEG IS
                // NULL keeps only products with no such item, so a group is listed when at least
                // one of its products, reached through the same group link, had no sale. Column
                // order differs from case 1, but the loop reads fields by name, so that does not
                // matter.
                SQL = " SELECT GRP.DSGRPR AS DSGRPR, " +
                      "        GRP.CDGRPR AS CDGRPR, " +
                      "        ( SELECT 1 " +
                      "           FROM TMVOITNFS ITE " +
                      "                INNER JOIN TMVOCNFS CAB " +
                      "                   ON (CAB.CDNF = ITE.CDNF AND " +
                      "                       CAB.CDEQP = '" + equipeSql + "' AND " +
                      "                       CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND " +
                      "                       CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") " +
                      "           WHERE ITE.CDPROD = PRO.CDPROD " +
                      "             AND ITE.CDDRV  = PRO.CDDRV) AS IDFNEG " +
                      " FROM TMVOPROD PRO " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD " +
                      "          ON (ASSGRPRPROD.CDPROD = PRO.CDPROD AND ASSGRPRPROD.CDDRV = PRO.CDDRV ) " +
                      "       INNER JOIN TMVOGRPROD GRP" +
                      "          ON (GRP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRP.CDFORN = ASSGRPRPROD.CDFORN AND GRP.CDFAM = ASSGRPRPROD.CDFAM ) " : "      INNER JOIN TMVOGRPROD GRP " +
                      "          ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM ) ") +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? " INNER JOIN TMVOPRODVEND PVN " +
                      "     ON (PVN.CDPROD = PRO.CDPROD AND " +
                      "         PVN.CDDRV  = PRO.CDDRV  AND " +
                      "         PVN.CDEQP  = '" + equipeSql + "') " : "") +
                      " WHERE IDFNEG IS NULL " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "  AND EXISTS ( SELECT 1 " +
                      "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                      "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                      "                      PRO.CDPROD = PRODPASTA.CDPROD AND " +
                      "                      PRO.CDDRV = PRODPASTA.CDDRV AND " +
                      "                      EQPPASTA.CDEQP = '" + equipeSql + "') " : " ") +
                      " GROUP BY GRP.CDGRPR " +
                      " ORDER BY GRP.DSGRPR ";
            }

            // The query runs once. The resulting table is read in place while the deeper levels
            // open their own tables, so up to three result tables are open at the same moment.
            Ldx_DbDataTable tabelaGruposProdutos = Persistencia.Conexao.Connection.SelectTable(SQL);
            // With no rows, nothing is written for this level, not even an empty header.
            if (tabelaGruposProdutos.IsEmpty == false)
            {
                // This is a do/while because the current row is written before Next is called, so
                // the first row is not skipped; Next returning false ends the loop.
                do
                {
                    // Group header: blue background with white bold text at full width, with the
                    // font size taken from MDN_GlobalVars.SizeFonteHTML; DSGRPR is written as
                    // returned.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tabelaGruposProdutos.FieldByName("DSGRPR").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // The same team, dates and type are passed on unchanged along with this row's
                    // CDGRPR, so the product query applies the same filters as the group query
                    // that listed the group.
                    Rel_PositivacaoProdutosMontaProdutos(ref builderResumo, ref handle, tipoProdutos, equipe, dataInicio, dataFim, tabelaGruposProdutos.FieldByName("CDGRPR").AsString);

                }
                while (tabelaGruposProdutos.Next());
            }
            // Released only after every group and all of its nested levels have been written.
            tabelaGruposProdutos.Dispose();
        }

        /// <summary>
        /// Lists the products of one group and writes a header row for each. When derivations are
        /// used, it then descends to the derivation level with the product code. The group code
        /// arrives as it came from the group row and is prepared here with TextoSql, like the team
        /// code.
        /// </summary>
        void Rel_PositivacaoProdutosMontaProdutos(ref StringBuilder builderResumo, ref IntPtr handle,
                                                  int tipoProdutos, string equipe, DateTime dataInicio, DateTime dataFim, string grupoProduto)
        {
            string SQL = "";
            string equipeSql = TextoSql(equipe);
            string grupoProdutoSql = TextoSql(grupoProduto);

            //Caso seja 1 deve produtos que tiveram a venda
            if (tipoProdutos == 1)
            {
                // Same joins and optional filters as the group-level sold query, plus a GRP.CDGRPR
                // filter on the group code alone. CDFORN and CDFAM are not compared here, so every
                // group row carrying that code matches. GROUP BY CDPROD gives one row per product
                // code, however many derivations sold. Both dates are truncated with .Date before
                // DateTimeToDateTimeUnix: a start of 10:30 and an end of 18:00 both become
                // midnight of their own days, and the comparison is inclusive at both ends.
                SQL = " SELECT PRD.CDPROD AS CDPROD, " +
                      "         PRD.DSITEM AS DSITEM " +
                      "   FROM TMVOITNFS INF, TMVOCNFS CNF, TMVOPROD PRD, TMVOGRPROD GRP " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "      ,TMVOASSGRPRPROD ASSGRPRPROD " : "") +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? ", TMVOPRODVEND PVN " : "") +
                      "  WHERE INF.CDPROD = PRD.CDPROD " +
                      "     AND INF.CDDRV  = PRD.CDDRV  " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "    AND PRD.CDPROD = ASSGRPRPROD.CDPROD " +
                                                                                  "    AND PRD.CDDRV  = ASSGRPRPROD.CDDRV " +
                                                                                  "     AND GRP.CDGRPR = ASSGRPRPROD.CDGRPR " +
                                                                                  "    AND GRP.CDFORN = ASSGRPRPROD.CDFORN " +
                                                                                  "    AND GRP.CDFAM  = ASSGRPRPROD.CDFAM " : "    AND PRD.CDGRPR = GRP.CDGRPR " +
                                                                                  "    AND PRD.CDFORN = GRP.CDFORN " +
                                                                                  "    AND PRD.CDFAM = GRP.CDFAM ") +
                      "    AND INF.CDNF   = CNF.CDNF " +
                       (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "   AND PVN.CDPROD = PRD.CDPROD " +
                      "   AND PVN.CDDRV  = PRD.CDDRV " +
                      "    AND PVN.CDEQP  = '" + equipeSql + "' " : "") +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "  AND EXISTS ( SELECT 1 " +
                      "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                      "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                      "                      PRD.CDPROD = PRODPASTA.CDPROD AND " +
                      "                      PRD.CDDRV = PRODPASTA.CDDRV AND " +
                      "                      EQPPASTA.CDEQP = '" + equipeSql + "') " : " ") +
                      "    AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                      "    AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                      "    AND CNF.CDEQP  = '" + equipeSql + "' " +
                      "    AND GRP.CDGRPR = '" + grupoProdutoSql + "' " +
                      " GROUP BY PRD.CDPROD " +
                      " ORDER BY PRD.DSITEM ";
            }
            //Caso seja 2 serão os produtos sem venda no período
            else if (tipoProdutos == 2)
            {
                // Unsold case for one group: the group filter sits inside the GRP join condition,
                // and IDFNEG is computed per CDPROD and CDDRV pair. Because rows are then grouped
                // by CDPROD, a product appears when at least one of its derivations had no item in
                // the period, even if another derivation did. CDDRV is selected, but the loop
                // below does not read it.
                SQL = " SELECT PRO.CDPROD AS CDPROD, " +
                      "        PRO.CDDRV  AS CDDRV,  " +
                      "        PRO.DSITEM AS DSITEM, " +
                      "        ( SELECT 1 " +
                      "           FROM TMVOITNFS ITE " +
                      "                INNER JOIN TMVOCNFS CAB " +
                      "                   ON (CAB.CDNF = ITE.CDNF AND " +
                      "                       CAB.CDEQP = '" + equipeSql + "' AND " +
                      "                       CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND " +
                      "                       CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") " +
                      "           WHERE ITE.CDPROD = PRO.CDPROD " +
                      "             AND ITE.CDDRV  = PRO.CDDRV) AS IDFNEG " +
                      " FROM TMVOPROD PRO " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD " +
                      "          ON (ASSGRPRPROD.CDPROD = PRO.CDPROD AND ASSGRPRPROD.CDDRV = PRO.CDDRV ) " +
                      "       INNER JOIN TMVOGRPROD GRP" +
                      "          ON (GRP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRP.CDFORN = ASSGRPRPROD.CDFORN AND GRP.CDFAM = ASSGRPRPROD.CDFAM AND GRP.CDGRPR = '" + grupoProdutoSql + "') " : "      INNER JOIN TMVOGRPROD GRP " +
                      "          ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM AND GRP.CDGRPR = '" + grupoProdutoSql + "') ") +
                       (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? " INNER JOIN TMVOPRODVEND PVN " +
                      "     ON (PVN.CDPROD = PRO.CDPROD AND " +
                      "         PVN.CDDRV  = PRO.CDDRV  AND " +
                      "         PVN.CDEQP  = '" + equipeSql + "') " : "") +
                      " WHERE IDFNEG IS NULL " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "  AND EXISTS ( SELECT 1 " +
                      "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                      "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                      "                      PRO.CDPROD = PRODPASTA.CDPROD AND " +
                      "                      PRO.CDDRV = PRODPASTA.CDDRV AND " +
                      "                      EQPPASTA.CDEQP = '" + equipeSql + "') " : " ") +
                      " GROUP BY PRO.CDPROD " +
                      " ORDER BY PRO.DSITEM ";
            }

            // As at the group level, this table stays open while the derivation query runs for
            // each of its rows.
            Ldx_DbDataTable tabelaProdutos = Persistencia.Conexao.Connection.SelectTable(SQL);
            if (tabelaProdutos.IsEmpty == false)
            {
                do
                {

                    // Product header: light grey background with blue bold text, one visual step
                    // below the group header.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #03A9F4; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tabelaProdutos.FieldByName("DSITEM").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // When IdfUtilizaDerivacao is off, products are the deepest level and no
                    // derivation query runs.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    {

                        // Passes the group code received from the group level and this row's
                        // CDPROD; the derivation query filters on both codes.
                        Rel_PositivacaoProdutosMontaDerivacoes(ref builderResumo, ref handle, tipoProdutos, equipe, dataInicio, dataFim,
                                                               grupoProduto, tabelaProdutos.FieldByName("CDPROD").AsString);
                    }
                }
                while (tabelaProdutos.Next());
            }
            // Disposed after all products and their derivations have been written.
            tabelaProdutos.Dispose();
        }

        /// <summary>
        /// Deepest level: writes one row per derivation description of one product in one group. It
        /// uses the same type switch and filters as the levels above and calls nothing further.
        /// </summary>
        void Rel_PositivacaoProdutosMontaDerivacoes(ref StringBuilder builderResumo, ref IntPtr handle, int tipoProdutos, string equipe, DateTime dataInicio, DateTime dataFim,
                                                            string grupoProduto, string produto)
        {
            string SQL = "";
            string equipeSql = TextoSql(equipe);
            string grupoProdutoSql = TextoSql(grupoProduto);
            // The product code is prepared with TextoSql, like the team and group codes, before it
            // is embedded.
            string produtoSql = TextoSql(produto);

            //Caso seja 1 deve produtos que tiveram a venda
            if (tipoProdutos == 1)
            {
                // Sold derivations: same joins and optional filters as the product query, plus
                // PRD.CDPROD equal to the product code. Rows are grouped by DSDRV, so two
                // derivations that share a description are printed once.
                SQL = " SELECT PRD.DSDRV  AS DSDRV " +
                      "   FROM TMVOITNFS INF, TMVOCNFS CNF, TMVOPROD PRD, TMVOGRPROD GRP " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "      ,TMVOASSGRPRPROD ASSGRPRPROD " : "") +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? ", TMVOPRODVEND PVN " : "") +
                      "  WHERE INF.CDPROD = PRD.CDPROD " +
                      "    AND INF.CDDRV  = PRD.CDDRV  " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "    AND PRD.CDPROD = ASSGRPRPROD.CDPROD " +
                                                                                  "    AND PRD.CDDRV  = ASSGRPRPROD.CDDRV " +
                                                                                  "    AND GRP.CDGRPR = ASSGRPRPROD.CDGRPR " +
                                                                                  "    AND GRP.CDFORN = ASSGRPRPROD.CDFORN " +
                                                                                  "    AND GRP.CDFAM  = ASSGRPRPROD.CDFAM " : "    AND PRD.CDGRPR = GRP.CDGRPR " +
                                                                                  "    AND PRD.CDFORN = GRP.CDFORN " +
                                                                                  "    AND PRD.CDFAM = GRP.CDFAM ") +
                      "    AND INF.CDNF   = CNF.CDNF " +
                       (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "   AND PVN.CDPROD = PRD.CDPROD " +
                      "   AND PVN.CDDRV  = PRD.CDDRV " +
                      "    AND PVN.CDEQP  = '" + equipeSql + "' " : "") +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "  AND EXISTS ( SELECT 1 " +
                      "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                      "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                      "                      PRD.CDPROD = PRODPASTA.CDPROD AND " +
                      "                      PRD.CDDRV = PRODPASTA.CDDRV AND " +
                      "                      EQPPASTA.CDEQP = '" + equipeSql + "') " : " ") +
                      "    AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                      "    AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                      "    AND CNF.CDEQP  = '" + equipeSql + "' " +
                      "    AND GRP.CDGRPR = '" + grupoProdutoSql + "' " +
                      "    AND PRD.CDPROD = '" + produtoSql + "' " +
                      "  GROUP BY PRD.DSDRV " +
                      "  ORDER BY PRD.DSDRV ";
            }
            //Caso seja 2 serão os produtos sem venda no período
            else if (tipoProdutos == 2)
            {
                // Unsold derivations: products with this code in this group whose own CDPROD and
                // CDDRV pair has no team invoice item in the period, grouped by DSDRV. For
                // example, if derivations A and B exist and only A sold, case 1 here lists A's
                // description and case 2 lists B's. CDPROD is selected, but only DSDRV is read
                // below.
                SQL = " SELECT PRO.CDPROD AS CDPROD, " +
                      "        PRO.DSDRV  AS DSDRV,  " +
                      "        ( SELECT 1 " +
                      "           FROM TMVOITNFS ITE " +
                      "                INNER JOIN TMVOCNFS CAB " +
                      "                   ON (CAB.CDNF = ITE.CDNF AND " +
                      "                       CAB.CDEQP = '" + equipeSql + "' AND " +
                      "                       CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND " +
                      "                       CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") " +
                      "           WHERE ITE.CDPROD = PRO.CDPROD " +
                      "             AND ITE.CDDRV  = PRO.CDDRV) AS IDFNEG " +
                      " FROM TMVOPROD PRO " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? "      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD " +
                      "          ON (ASSGRPRPROD.CDPROD = PRO.CDPROD AND ASSGRPRPROD.CDDRV = PRO.CDDRV ) " +
                      "       INNER JOIN TMVOGRPROD GRP" +
                      "          ON (GRP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRP.CDFORN = ASSGRPRPROD.CDFORN AND GRP.CDFAM = ASSGRPRPROD.CDFAM AND GRP.CDGRPR = '" + grupoProdutoSql + "') " : "      INNER JOIN TMVOGRPROD GRP " +
                      "          ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM AND GRP.CDGRPR = '" + grupoProdutoSql + "') ") +
                       (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? " INNER JOIN TMVOPRODVEND PVN " +
                      "     ON (PVN.CDPROD = PRO.CDPROD AND " +
                      "         PVN.CDDRV  = PRO.CDDRV  AND " +
                      "         PVN.CDEQP  = '" + equipeSql + "') " : "") +
                      " WHERE PRO.CDPROD = '" + produtoSql + "'" +
                      "    AND IDFNEG IS NULL " +
                      (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? "  AND EXISTS ( SELECT 1 " +
                      "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                      "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                      "                      PRO.CDPROD = PRODPASTA.CDPROD AND " +
                      "                      PRO.CDDRV = PRODPASTA.CDDRV AND " +
                      "                      EQPPASTA.CDEQP = '" + equipeSql + "') " : " ") +
                      " GROUP BY PRO.DSDRV " +
                      " ORDER BY PRO.DSDRV ";
            }

            // Read and written row by row; no further query is opened from here.
            Ldx_DbDataTable positivacaoDerivacoes = Persistencia.Conexao.Connection.SelectTable(SQL);

            if (positivacaoDerivacoes.IsEmpty == false)
            {

                do
                {

                    // Derivation row: light grey background with dark grey bold text, the third
                    // and lightest header style.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + positivacaoDerivacoes.FieldByName("DSDRV").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }
                while (positivacaoDerivacoes.Next());
            }
            // Disposed once all derivation rows are written.
            positivacaoDerivacoes.Dispose();
        }

        /// <summary>
        /// Public entry that builds the client positivation report for the given team, period and
        /// options and returns it as one HTML string. All arguments are forwarded unchanged to
        /// Rel_PositivacaoClientesMontaEquipe.
        /// </summary>
        public string GeraConsultaPositivacaoClientes(string equipe,
                                                      bool pedidosNaoFaturados,
                                                      DateTime dataInicio,
                                                      DateTime dataFim,
                                                      bool exibirQtdVendas,
                                                      bool desconsideraBonificacaoTroca)
        {

            // A fresh builder per call, so output from separate calls never mixes.
            StringBuilder builderResumo = new StringBuilder();
            // Starts as a zero pointer. It is passed by reference with the builder into the report
            // call, so whatever the writes store in it carries over from one write to the next.
            IntPtr handle = new IntPtr();
            // Everything written during this call, at any depth, goes into builderResumo; the call
            // itself returns nothing.
            Rel_PositivacaoClientesMontaEquipe(ref builderResumo, ref handle, equipe, pedidosNaoFaturados, dataInicio, dataFim, exibirQtdVendas, desconsideraBonificacaoTroca);
            // Returns the accumulated HTML, or an empty string if nothing was written.
            return builderResumo.ToString();

        }
    }

}
