/*
 * Builds a per-team HTML summary of titles, pending orders, billed invoices or order history over
 * a date window. One of five aggregate queries is chosen by report kind; each sums a value column
 * per team, with optional city, client group, client and payment-type filters. For each team row
 * it writes a blue block, hands nested detail to the city, client group, client or title helpers,
 * and then writes a closing totals block. The client and order counters pass by reference to those
 * helpers, which fill them; this code only reads them. Nothing is written and false is returned
 * when the query yields no rows.
 */
using Android.Database.Sqlite;
using Persistencia;
using static Persistencia.Conexao;
using System;
using System.Landix;
using System.Text;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        #region Métodos de Relatórios de Títulos a Faturar ou Faturados e Monta Equipes
        /// <summary>
        /// Filter parameters share one convention: an empty string turns the filter off, "-1" means
        /// "all" and becomes a subquery, and any other value is put verbatim inside an IN (...)
        /// list. Callers must therefore pass ready SQL list text, e.g. "10, 12" or "'G', 'N'".
        /// Returns true once at least one team row was rendered.
        /// </summary>
        private bool Rel_TitulosFaturarFaturadosMontaEquipes(
            ref StringBuilder builderResumo,
            ref IntPtr handle,
            EN_TipoRelatorio tipoRelatorio,
            DateTime dataInicio,
            DateTime dataFim,
            string equipe,
            string cidade,
            string uf,
            string cliente,
            bool exibeTitulos,
            string tipoOperacao,
            string grupoCliente
            )
        {
            // Grand total: each team's VALOR is added here after its block is written, and the sum
            // is shown in the closing table.
            decimal valorTotal = 0;
            // Filled by the detail helpers through ref across every team; never reset here, so its
            // final value is whatever the helpers leave after the last team.
            int nContadorPedidos = 0;
            // Same sharing as the order counter: only the helpers change it, and it stays 0 when
            // no helper runs for any team.
            int nContadorClientes = 0;
            string sSql = "";
            // String snapshot of the client counter, refreshed after each team; remains "0" only
            // if the loop never reaches the snapshot.
            string cTotalClientes = "0";

            // Each case leaves in sSql a query returning DSNOME, CDEQP and VALOR per team, ordered
            // by team name; the rendering below depends on those three column names.
            switch (tipoRelatorio)
            {
                // Titles by due date (DTVENC). This is the only case that joins the client group
                // table and filters by grupoCliente. It ignores tipoOperacao, and it puts equipe
                // into the IN list as given, with no "-1" substitution.
                case EN_TipoRelatorio.REL_CARTEIRA_TITULOS:
                    sSql = " SELECT EQP.DSNOME AS DSNOME, " +
                           "        EQP.CDEQP  AS CDEQP, " +
                           "        SUM(CAST(TIT.VLTIT AS FLOAT)) AS VALOR " +
                           " FROM TMVOTIT TIT " +
                           "      INNER JOIN TMVSEQP EQP " +
                           "         ON (EQP.CDEQP = TIT.CDEQP) " +
                           "      INNER JOIN TMVOCLI CLI " +
                           "         ON (CLI.CDCL = TIT.CDCL) " +
                             (grupoCliente != "" ? "      INNER JOIN TMVOGRCLI GRCLI " +
                             "         ON (GRCLI.CDGRCL = CLI.CDGRCL) " : "");
                    // With the city table enabled, the city filter lives in the join condition
                    // instead of the WHERE. The inner join also drops any client whose city code
                    // and UF pair has no row in TMVOCIDADE.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sSql += " INNER JOIN TMVOCIDADE CID " +
                                "    ON (CID.CDCID = CLI.CDCIDP AND " +
                                "        CID.DSUF  = CLI.DSUFP ";
                        // uf is appended unquoted, so it must arrive as a literal. For example,
                        // cidade "123" with uf "'SP'" yields "AND CID.CDCID = 123 AND CID.DSUF =
                        // 'SP'". "-1" and "" leave the join unrestricted.
                        if (cidade != "-1" && cidade != "")
                            sSql += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        // Closes the ON parenthesis opened above; it is needed whether or not the
                        // city filter was appended.
                        sSql += ") ";
                    }
                    sSql += " WHERE TIT.CDEQP IN (" + equipe + ") ";
                    // Without the city table, the filter compares the client's city name text.
                    // "-1" becomes every distinct name, which still excludes clients whose DSCIDP
                    // is NULL, because NULL never matches an IN list.
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (cidade != "")
                            sSql += " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }
                    // Relies on the GRCLI join added in the FROM clause under the same
                    // grupoCliente != "" test; the two conditions must stay in step.
                    if (grupoCliente != "")
                        sSql += " AND CLI.CDGRCL  IN (" + (grupoCliente == "-1" ? " SELECT DISTINCT CDGRCL FROM TMVOGRCLI " : grupoCliente) + ") ";

                    // "-1" expands to all client codes, which keeps only titles whose client
                    // exists in TMVOCLI. The inner join on CLI already enforces that.
                    if (cliente != "")
                        sSql += " AND TIT.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

                    // Both bounds use .Date, so any time of day is dropped and the comparison is
                    // inclusive at both ends. Values are compared in the form produced by
                    // DateTimeToDateTimeUnix, matching how the date columns are queried here.
                    sSql += "   AND TIT.DTVENC >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                             "   AND TIT.DTVENC <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                           " GROUP BY EQP.CDEQP " +
                           " ORDER BY EQP.DSNOME ";
                    break;

                // Pending orders from the order header history: sums VLPED per team by emission
                // date (DTEMIS). The equipe, city, client and payment-type handling matches the
                // billed case below.
                case EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR:
                    sSql = " SELECT EQP.DSNOME AS DSNOME, " +
                           "        EQP.CDEQP  AS CDEQP, " +
                           "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR " +
                           " FROM TMVOCBHISTPED CAB " +
                           "      INNER JOIN TMVSEQP EQP " +
                           "         ON (EQP.CDEQP = CAB.CDEQP) " +
                           "      INNER JOIN TMVOCLI CLI " +
                           "         ON (CLI.CDCL = CAB.CDCL) ";

                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sSql += " INNER JOIN TMVOCIDADE CID " +
                                "    ON (CID.CDCID = CLI.CDCIDP AND " +
                                "        CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                            sSql += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        sSql += ") ";
                    }

                    // Here "-1" for equipe expands to every team code in TMVSEQP.
                    sSql += " WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? "SELECT CDEQP FROM TMVSEQP" : equipe) + ") ";

                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (cidade != "")
                            sSql += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    if (cliente != "")
                        sSql += " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

                    // Keeps only headers whose payment condition has an IDTPCN in the given list.
                    // The same tipoOperacao text later selects the header label, so the label only
                    // appears for the exact strings tested there.
                    if (tipoOperacao != "")
                        sSql += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";

                    sSql += "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                             "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                           " GROUP BY EQP.CDEQP " +
                           " ORDER BY EQP.DSNOME ";
                    break;
                // Billed invoices: sums VLNF per team over TMVOCNFS by emission date, with the
                // same filters as the pending-orders case.
                case EN_TipoRelatorio.REL_PEDIDOS_FATURADOS:
                    sSql = " SELECT EQP.DSNOME AS DSNOME, " +
                           "        EQP.CDEQP  AS CDEQP, " +
                           "        SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR " +
                           " FROM TMVOCNFS CAB " +
                           "      INNER JOIN TMVSEQP EQP " +
                           "         ON (EQP.CDEQP = CAB.CDEQP) " +
                           "      INNER JOIN TMVOCLI CLI " +
                           "         ON (CLI.CDCL = CAB.CDCL) ";

                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sSql += " INNER JOIN TMVOCIDADE CID " +
                                "    ON (CID.CDCID = CLI.CDCIDP AND " +
                                "        CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                            sSql += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        sSql += ") ";
                    }

                    sSql += " WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? "SELECT CDEQP FROM TMVSEQP" : equipe) + ") ";

                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (cidade != "")
                            sSql += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    if (cliente != "")
                        sSql += " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

                    if (tipoOperacao != "")
                        sSql += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";

                    sSql += "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                             "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                           " GROUP BY EQP.CDEQP " +
                           " ORDER BY EQP.DSNOME ";
                    break;
                // Combines billed invoices and pending orders. Each inner select produces one
                // subtotal row per team, and the outer query sums them by team. Example: a team
                // with 100 billed and 40 pending gives rows 100 and 40, then 140 in the result.
                case EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG:
                    sSql = " SELECT TMP.DSNOME AS DSNOME, " +
                           "        TMP.CDEQP    AS CDEQP, " +
                           "        Sum(Cast(TMP.VALOR AS FLOAT)) AS VALOR " +
                           "   FROM ( ";

                    // First branch: invoice subtotal per team. It is grouped without ORDER BY
                    // because ordering happens only in the outer query.
                    sSql += " SELECT EQP.DSNOME AS DSNOME, " +
                           "        EQP.CDEQP  AS CDEQP, " +
                           "        SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR " +
                           "   FROM TMVOCNFS CAB INNER JOIN " +
                           "        TMVSEQP  EQP ON (EQP.CDEQP = CAB.CDEQP) INNER JOIN " +
                           "        TMVOCLI  CLI ON (CLI.CDCL  = CAB.CDCL) ";

                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sSql += " INNER JOIN TMVOCIDADE CID " +
                                "    ON (CID.CDCID = CLI.CDCIDP AND " +
                                "        CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                            sSql += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        sSql += ") ";
                    }

                    sSql += " WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? "SELECT CDEQP FROM TMVSEQP" : equipe) + ") ";

                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (cidade != "")
                            sSql += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    if (cliente != "")
                        sSql += " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

                    if (tipoOperacao != "")
                        sSql += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";

                    sSql += "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                             "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                           " GROUP BY EQP.CDEQP ";

                    // UNION ALL keeps duplicate rows. Plain UNION would merge a team whose billed
                    // and pending subtotals are equal (same DSNOME, CDEQP and VALOR) into one row,
                    // halving its total.
                    sSql += " UNION ALL ";

                    // Second branch: pending order subtotal per team, filtered exactly like the
                    // invoice branch so both halves cover the same teams, clients and period.
                    sSql += " SELECT EQP.DSNOME AS DSNOME, " +
                           "        EQP.CDEQP  AS CDEQP, " +
                           "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR " +
                           "  FROM TMVOCBHISTPED CAB " +
                           "        INNER JOIN TMVSEQP EQP " +
                           "           ON (EQP.CDEQP = CAB.CDEQP) " +
                           "        INNER JOIN TMVOCLI CLI " +
                           "           ON (CLI.CDCL = CAB.CDCL) ";

                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sSql += " INNER JOIN TMVOCIDADE CID " +
                                "    ON (CID.CDCID = CLI.CDCIDP AND " +
                                "        CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                            sSql += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        sSql += ") ";
                    }

                    sSql += " WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? "SELECT CDEQP FROM TMVSEQP" : equipe) + ") ";

                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (cidade != "")
                            sSql += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    if (cliente != "")
                        sSql += " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

                    if (tipoOperacao != "")
                        sSql += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";

                    sSql += "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                             "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                           " GROUP BY EQP.CDEQP ";

                    // Names the derived table; the outer GROUP BY re-aggregates per team, and the
                    // name order applies to the combined result.
                    sSql += ") AS TMP " +
                           " GROUP BY TMP.CDEQP " +
                           " ORDER BY TMP.DSNOME";
                    break;

                // Sums VLFINA from TMVOHISTCAB by order date (DTPED). It is wrapped in the same
                // outer query as the combined case even though there is only one inner select, so
                // the outer sum just repeats each team's value.
                case EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES:
                    sSql = " SELECT TMP.DSNOME AS DSNOME, " +
                           "        TMP.CDEQP    AS CDEQP, " +
                           "        Sum(Cast(TMP.VALOR AS FLOAT)) AS VALOR " +
                           "   FROM ( ";

                    sSql += " SELECT EQP.DSNOME AS DSNOME, " +
                           "        EQP.CDEQP  AS CDEQP, " +
                           "        SUM(CAST(CAB.VLFINA AS FLOAT)) AS VALOR " +
                           "  FROM TMVOHISTCAB CAB" +
                           "        INNER JOIN TMVSEQP EQP " +
                           "           ON (EQP.CDEQP = CAB.CDEQP) " +
                           "        INNER JOIN TMVOCLI CLI " +
                           "           ON (CLI.CDCL = CAB.CDCL) ";

                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sSql += " INNER JOIN TMVOCIDADE CID " +
                                "    ON (CID.CDCID = CLI.CDCIDP AND " +
                                "        CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                            sSql += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        sSql += ") ";
                    }

                    sSql += " WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? "SELECT CDEQP FROM TMVSEQP" : equipe) + ") ";

                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (cidade != "")
                            sSql += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    if (cliente != "")
                        sSql += " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

                    if (tipoOperacao != "")
                        sSql += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";

                    sSql += "   AND CAB.DTPED >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                            "   AND CAB.DTPED <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                            " GROUP BY EQP.CDEQP ";

                    sSql += ") AS TMP " +
                           " GROUP BY TMP.CDEQP " +
                           " ORDER BY TMP.DSNOME";
                    break;
            }

            // A kind not handled above leaves sSql empty when it reaches this call.
            Ldx_DbDataTable sqlAux = Connection.SelectTable(sSql);
            // Se retornar dados...
            if (!sqlAux.IsEmpty)
            {
                // Monta HTML do Cabeçalho
                switch (tipoRelatorio)
                {
                    // The titles kind and both admin kinds get no header band; only pending and
                    // billed orders show the operation label.
                    case EN_TipoRelatorio.REL_CARTEIRA_TITULOS:
                    case EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES:
                    case EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG:
                        break;
                    default:
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        // The label depends on the exact tipoOperacao text. Any other non-empty
                        // value writes a row with no cell, giving an empty band.
                        if (tipoOperacao == "")
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"font-weight:bold;\">Vendas e Bonificações</td>");
                        else if (tipoOperacao == "'G', 'N'")
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"font-weight:bold;\">Vendas</td>");
                        else if (tipoOperacao == "'B'")
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"font-weight:bold;\">Bonificações</td>");

                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                        break;
                }

                // A do-while fits here because the IsEmpty check ensures a current row; Next moves
                // on and returns false after the last team.
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Team name row, inside the blue block that opens each team's section.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + sqlAux.FieldByName("DSNOME").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Team value, formatted as currency from the VALOR column.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + sqlAux.FieldByName("VALOR").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    // The float sum from SQL is read as decimal and accumulated for the grand
                    // total.
                    valorTotal += sqlAux.FieldByName("VALOR").AsDecimal;

                    // At most one detail helper runs per team, with precedence city, then client
                    // group, then client. The group and client helpers receive empty city and UF
                    // arguments. With none of the three filters set, no detail is written here.
                    if (cidade != "")
                        Rel_TitulosFaturarFaturadosMontaCidades(ref builderResumo, ref handle, ref nContadorClientes, ref nContadorPedidos, tipoRelatorio, sqlAux.FieldByName("CDEQP").AsString, dataInicio, dataFim, cidade, uf, cliente, exibeTitulos, tipoOperacao, grupoCliente);
                    else if (grupoCliente != "")
                        Rel_TitulosFaturarFaturadosMontaGrupoClientes(ref builderResumo, ref handle, ref nContadorClientes, ref nContadorPedidos, dataInicio, dataFim, sqlAux.FieldByName("CDEQP").AsString, "", "", cliente, exibeTitulos, tipoOperacao, grupoCliente);
                    else if (cliente != "")
                        Rel_TitulosFaturarFaturadosMontaClientes(ref builderResumo, ref handle, ref nContadorClientes, ref nContadorPedidos, tipoRelatorio, sqlAux.FieldByName("CDEQP").AsString, "", "", dataInicio, dataFim, cliente, exibeTitulos, tipoOperacao, grupoCliente);

                    // Snapshot after the helpers for this team, so the totals show the counter as
                    // left by the last team processed.
                    cTotalClientes = nContadorClientes.ToString();

                    // The admin kinds with neither a city nor a client filter list titles per team
                    // directly. grupoCliente is not tested, so a group filter can run both the
                    // group helper and this one. Note that this helper takes the order counter
                    // before the client counter.
                    if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG || tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                    {
                        if (cidade == "" && cliente == "")
                        {
                            Rel_TitulosFaturarFaturadosMontaTitulos(ref builderResumo, ref handle, ref nContadorPedidos, ref nContadorClientes, tipoRelatorio, sqlAux.FieldByName("CDEQP").AsString, cidade, uf, dataInicio, dataFim, "", exibeTitulos, tipoOperacao);
                            // Refreshed again because the titles helper may have changed the
                            // client counter after the snapshot above.
                            cTotalClientes = nContadorClientes.ToString();
                        }
                    }

                    // Spacer between team blocks; it is also written after the last team, before
                    // the totals.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
                } while (sqlAux.Next());

                // Totals block: valorTotal is the sum of all team values shown above, not a
                // separate query.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor total de pedido(s): </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object((object)valorTotal).DecimalFormatCurrency().AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Total de cliente(s): </td>");
                // Uses the last snapshot rather than re-reading the counter; both hold the same
                // value at this point.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + cTotalClientes + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Total de pedido(s): </td>");
                // Order count as accumulated by the helpers over all teams; it stays 0 when no
                // helper ran.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + nContadorPedidos.ToString() + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                // Only the admin kinds mix billed and non-billed records, so only they get the
                // note about '-' marking non-billed orders.
                if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG || tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 100%;\">OBS: Registros com '-' identificam pedidos não faturados.</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }
            }
            else
                return false;

            // Reached only after at least one team row and the totals were written.
            return true;
        }
        #endregion
    }
}
