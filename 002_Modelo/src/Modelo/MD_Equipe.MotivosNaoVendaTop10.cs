/*
 * Builds the report data for a sales-team module in two ways: by writing HTML fragments and by
 * returning SQL text or data tables. For the "motivos de não venda" report, three private methods
 * are nested. The team level queries the teams that have history rows in the date range. For each
 * team it calls the client level, which in turn calls the reason level for each client. All three
 * append to the same StringBuilder and IntPtr through ref parameters. A client counter is shared
 * by reference and rendered after the last team. The remaining public methods run or build top-10
 * rankings and map queries over invoices, orders and history tables, filtered by date range and by
 * "-1"-means-all codes.
 */
using System;
using System.Text;

using Persistencia;
using static Persistencia.Conexao;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        /// <summary>
        /// Entry of the three-level HTML report: writes one header per team, delegates to
        /// Rel_MotivosNaoVendaMontaClientes for that team's clients, and closes with a
        /// total-of-clients row. Nothing at all is written when no team has history in the range,
        /// including the total row.
        /// </summary>
        private void Rel_MotivosNaoVendaMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, DateTime dataInicio, DateTime dataFim, String equipe, String cliente)
        {
            String s = "";
            // Running client total; Rel_MotivosNaoVendaMontaClientes adds to it by ref for each
            // team, so a client with entries under two teams is counted twice.
            int qtdClientes = 0;
            // Joining TMVSEQP and TMVOCLI with INNER JOIN keeps only history rows whose team and
            // client both exist, so the team list matches what the lower levels can find.
            s = " SELECT EQP.DSNOME AS DSNOME, " +
                "        MNV.CDEQP  AS CDEQP " +
                "    FROM TMVOHISTMNV MNV INNER JOIN " +
                "        TMVSEQP     EQP ON (EQP.CDEQP = MNV.CDEQP) INNER JOIN " +
                "        TMVOCLI     CLI ON (CLI.CDCL  = MNV.CDCL) ";

            // "-1" swaps in a subquery over every team code; any other value is placed raw inside
            // IN (...), so the caller must pass a list already written as SQL, for example
            // "'01','02'".
            s += " WHERE MNV.CDEQP IN (" + ((equipe == "-1") ? " SELECT CDEQP FROM TMVSEQP " : equipe) + ") ";
            // Same "-1" rule for the client filter, which is also forwarded unchanged to the
            // client level so both levels filter alike.
            s += " AND MNV.CDCL IN (" + ((cliente == "-1") ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
            // Both bounds go through .Date, so a start of 14:30 on a day becomes 00:00 of that
            // day, and the range is inclusive at both ends; GROUP BY CDEQP yields one row per
            // team, sorted by team name.
            s += " AND MNV.DTMNV >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND MNV.DTMNV <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " GROUP BY MNV.CDEQP " +
                 " ORDER BY EQP.DSNOME ";
            // The using block disposes the result table even if HTML writing throws midway.
            using (System.Landix.Ldx_DbDataTable vendas = Connection.SelectTable(s))
            {
                // The empty check matters because the loop below reads the current row before
                // moving, which would fail on an empty result.
                if (!vendas.IsEmpty)
                {
                    // Handles the row the cursor is on, then advances; Next returning false ends
                    // the loop, so every row is visited exactly once.
                    while (true)
                    {
                        // Team header bar; its font size comes from MDN_GlobalVars.SizeFonteHTML
                        // like the other report tables.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + vendas.FieldByName("DSNOME").AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                        // Passes this row's team code as a plain string; the client level quotes
                        // and escapes it for its own equality filter.
                        Rel_MotivosNaoVendaMontaClientes(ref builderResumo, ref handle, ref qtdClientes, vendas.FieldByName("CDEQP").AsString, dataInicio, dataFim, cliente);
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");

                        if (vendas.Next()) continue;
                        break;
                    }

                    // The summary row is written only after all teams, so qtdClientes already
                    // holds the full count here.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Total de cliente(s): </td>");
                    // For example, two teams with 3 and 5 distinct clients print 8.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + qtdClientes.ToString() + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }
            }
        }

        /// <summary>
        /// Middle level: lists the distinct clients that have history with one team in the range,
        /// adds their count to qtdClientes, and calls the reason level for each.
        /// </summary>
        private void Rel_MotivosNaoVendaMontaClientes(ref StringBuilder builderResumo, ref IntPtr handle, ref int qtdClientes, String equipe, DateTime dataInicio, DateTime dataFim, String cliente)
        {
            String s = "";
            //Busca dados dos clientes
             s = " SELECT MNV.CDCL  AS CDCL, " +
                 "        CLI.DSRAZ AS DSRAZ " +
                "    FROM TMVOHISTMNV MNV INNER JOIN " +
                "        TMVSEQP     EQP ON (EQP.CDEQP = MNV.CDEQP) INNER JOIN " +
                "        TMVOCLI     CLI ON (CLI.CDCL  = MNV.CDCL) ";

            // The team code is compared as a quoted literal; a null becomes an empty string, and
            // each single quote is doubled, so A'B becomes A''B inside the SQL text.
            s += " WHERE MNV.CDEQP = '" + (equipe ?? "").Replace("'", "''") + "' " +
                 " AND MNV.CDCL IN (" + ((cliente == "-1") ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") " +
                 " AND MNV.DTMNV >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND MNV.DTMNV <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                 " GROUP BY MNV.CDCL " +
                 " ORDER BY CLI.DSRAZ ";
            // One row per client (GROUP BY CDCL), ordered by the DSRAZ name shown in the header.
            using (System.Landix.Ldx_DbDataTable vendas = Connection.SelectTable(s))
            {
                if (!vendas.IsEmpty)
                {
                    // RecordCount is added before the loop, once per call, so the total counts
                    // clients, not history rows.
                    qtdClientes += vendas.RecordCount;
                    while (true)
                    {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + vendas.FieldByName("DSRAZ").AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                        // Passes the same team code and range plus this client's code, so the
                        // reasons shown belong to this team-client pair only.
                        Rel_MotivosNaoVendaMontaMotivos(ref builderResumo, ref handle, equipe, dataInicio, dataFim, vendas.FieldByName("CDCL").AsString);
                        

                        // Same read-then-advance pattern as the team level.
                        if (vendas.Next()) continue;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Innermost level: writes one line per reason and moment for a team-client pair, plus an
        /// observation line when the entry has text in DSOBS.
        /// </summary>
        private void Rel_MotivosNaoVendaMontaMotivos(ref StringBuilder builderResumo, ref IntPtr handle, String equipe, DateTime dataInicio, DateTime dataFim, String cliente)
        {
            String s = "";
            //Busca os motivos de não venda do cliente
            s = " SELECT MNV.CDMOT AS CDMOT, " +
                "  " + Connection.DateTimeUnixToDateTime("MNV.DTMNV") + " AS DATA, " +
                "        COALESCE(MTV.DSMOT, '-') AS DSMOT, " +
                "        MNV.DSOBS AS DSOBS " +
                "    FROM TMVOHISTMNV   MNV LEFT JOIN " +
                "        TMVOMOTNVENDA MTV ON (MTV.CDMOT = MNV.CDMOT) INNER JOIN " +
                "        TMVSEQP       EQP ON (EQP.CDEQP = MNV.CDEQP) INNER JOIN " +
                "        TMVOCLI       CLI ON (CLI.CDCL  = MNV.CDCL) ";

            // Team and client are both escaped quoted literals here, so this level receives single
            // codes rather than lists; GROUP BY CDMOT, DTMNV merges entries with the same reason
            // at the same instant into one line.
            s += " WHERE MNV.CDEQP = '" + (equipe ?? "").Replace("'", "''") + "' " +
                 " AND MNV.CDCL = '" + (cliente ?? "").Replace("'", "''") + "'" +
                 " AND MNV.DTMNV >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND MNV.DTMNV <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                 " GROUP BY MNV.CDMOT, MNV.DTMNV " +
                 " ORDER BY DSMOT ";
            // The LEFT JOIN to TMVOMOTNVENDA keeps history rows whose reason code has no
            // description; COALESCE shows them as "-", and ORDER BY DSMOT sorts by that shown
            // text.
            using (System.Landix.Ldx_DbDataTable vendas = Connection.SelectTable(s))
            {
                if (!vendas.IsEmpty)
                {
                    while (true)
                    {
                        // One background string is shared by the reason table and its observation
                        // table, so the two render as one block.
                        String corFundo = "background-color: #F8F8F8;";
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"" + corFundo + " color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        // Left half holds the reason description, right half the date from DATA
                        // converted by DateTimeToDataHoraPadrao.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width:50%;font-weight:bold;\">" + vendas.FieldByName("DSMOT").AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:50%;\">" + vendas.FieldByName("DATA").DateTimeToDataHoraPadrao().AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                        // An empty observation writes no second table, so only entries with text
                        // get the OBS line.
                        if (vendas.FieldByName("DSOBS").AsString.Length > 0)
                        {
                            // This table uses a fixed font-size of 11 instead of SizeFonteHTML,
                            // and the 1% blank cell indents the text.
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"" + corFundo + " color: #303030; width:100%; font-family:Tahoma; font-size:11;\">");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:1%;\">  </td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:99%;\"> OBS: " + vendas.FieldByName("DSOBS").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                        }

                        if (vendas.Next()) continue;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Seleciona os tópicos(Títulos) dos relatórios
        /// </summary>
        public System.Landix.Ldx_DbDataTable SelecionaTopicosRelatorios()
        {
            // Each SELECT reads constants FROM TMVSPARAMGL, giving one row per row of that table;
            // UNION discards duplicates, so each title appears once. ORDER BY ORDEM returns them
            // as 0 to 3, and CDTIPREL holds the same number as text, matching the tipoTop10 cases
            // of the overload.
            String strSelect = "   SELECT 0 AS ORDEM, " +
                              "          '0' AS CDTIPREL, " +
                              "          'Produtos mais vendidos' AS TITULO " +
                              "     FROM TMVSPARAMGL " +
                              "    UNION " +
                              "   SELECT 1 AS ORDEM, " +
                              "          '1' AS CDTIPREL, " +
                              "          'Clientes que mais compraram' AS TITULO " +
                              "     FROM TMVSPARAMGL " +
                              "    UNION " +
                              "   SELECT 2 AS ORDEM, " +
                              "          '2' AS CDTIPREL, " +
                              "          'Vendedores que mais faturaram' AS TITULO " +
                              "     FROM TMVSPARAMGL " +
                              "    UNION " +
                              "   SELECT 3 AS ORDEM, " +
                              "          '3' AS CDTIPREL, " +
                              "          'Motivos de não venda mais utilizados' AS TITULO " +
                              "     FROM TMVSPARAMGL " +
                              " ORDER BY ORDEM ";
            // The caller receives the open table and is responsible for disposing it.
            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Seleciona os tópicos(Títulos) dos relatórios
        /// </summary>
        public System.Landix.Ldx_DbDataTable SelecionaTopicosRelatorios(String tipoTop10, Boolean idfTop10ProdCliente, String vendedor, DateTime dataInicio, DateTime dataFim)
        {
            // The switch below sets the query only for "0" to "3"; each case builds a different
            // title set.
            string strSelect = String.Empty;

            // Cases "0", "2" and "3" have no UNION, so they return one title row per row of
            // TMVSPARAMGL.
            switch (tipoTop10)
            {
                case "0":
                    strSelect = "   SELECT 0 AS ORDEM, " +
                                "          '0' AS CDTIPREL, " +
                                "          'Produtos mais vendidos' AS TITULO " +
                                "     FROM TMVSPARAMGL ";
                    break;

                case "1":
                    // This case adds a TOTAL column (0 for title rows), so it can share a UNION
                    // with the client rows that carry real sums.
                    strSelect = "   SELECT 1 AS ORDEM, " +
                                "          '1' AS CDTIPREL, " +
                                "          'Clientes que mais compraram' AS TITULO, " +
                                "          0 AS TOTAL " +
                                "     FROM TMVSPARAMGL ";

                    // When the flag is set, the titles are followed by a "products bought by
                    // clients" title (4) and by client rows (5) carrying their invoice totals.
                    if (idfTop10ProdCliente)
                    {
                        // The client part sums VLNF per client over invoices in the inclusive date
                        // range, and filters by one team unless vendedor is "-1". vendedor is
                        // dereferenced with Equals, so it must not be null; its quotes are
                        // doubled.
                        strSelect += "    UNION " +
                                     "   SELECT 4 AS ORDEM, " +
                                     "          '4' AS CDTIPREL, " +
                                     "          'Produtos mais comprados pelos clientes' AS TITULO, " +
                                     "          0 AS TOTAL " +
                                     "     FROM TMVSPARAMGL " +
                                     "    UNION " +
                                     "   SELECT 5 AS ORDEM, " +
                                     "          '5' AS CDTIPREL, " +
                                     "          CLI.DSRAZ AS TITULO, " +
                                     "          SUM(CNF.VLNF) AS TOTAL " +
                                     "     FROM TMVOCNFS CNF INNER JOIN " +
                                     "          TMVOCLI  CLI ON(CNF.CDCL = CLI.CDCL) " +
                                     "    WHERE CNF.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + 
                                     "      AND CNF.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
										 ((vendedor.Equals("-1"))? "": " AND CNF.CDEQP  = '" + vendedor.Replace("'", "''") + "'");

                        // ORDER BY and LIMIT apply to the whole UNION: ORDEM puts titles 1 and 4
                        // first, then clients by total descending, and the 10-row limit counts the
                        // title rows too, so up to eight client rows remain.
                        strSelect += 	" GROUP BY CNF.CDCL " +
										" ORDER BY ORDEM, TOTAL DESC " +
                                        "    LIMIT 10";
                    }

                    break;

                case "2":
                    strSelect = "   SELECT 2 AS ORDEM, " +
                                "          '2' AS CDTIPREL, " +
                                "          'Vendedores que mais faturaram' AS TITULO " +
                                "     FROM TMVSPARAMGL ";
                    break;

                case "3":
                    strSelect = "   SELECT 3 AS ORDEM, " +
                                "          '3' AS CDTIPREL, " +
                                "          'Motivos de não venda mais utilizados' AS TITULO " +
                                "     FROM TMVSPARAMGL ";
                    break;
            }


            // Runs whichever query the switch set; the returned table belongs to the caller.
            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Seleciona o 10 produtos mais vendidos
        /// </summary>
        public System.Landix.Ldx_DbDataTable SelecionaTop10ProdutosMaisVendidos(String vendedor, DateTime dataInicio, DateTime dataFim)
        {
            // Ranks products by summed ordered quantity (QTPED) across invoice items, joining
            // headers to items by CDNF and items to products by CDPROD. Only items whose product
            // exists in TMVOPROD count. "-1" in vendedor drops the team filter, and a null
            // vendedor throws on Equals.
            String strSelect = "   SELECT PRO.CDPROD AS CODIGO, " +
                               "          PRO.DSITEM AS DESCRICAO, " +
                               "          SUM(ITN.QTPED) AS TOTAL " +
                               "     FROM TMVOCNFS  CNF INNER JOIN " +
                               "          TMVOITNFS ITN ON(CNF.CDNF   = ITN.CDNF) INNER JOIN " +
                               "          TMVOPROD  PRO ON(ITN.CDPROD = PRO.CDPROD) " +
                               "    WHERE CNF.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                               "      AND CNF.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                               ((vendedor.Equals("-1"))? "": " AND CNF.CDEQP = '" + vendedor.Replace("'", "''") + "'") +
                               " GROUP BY PRO.CDPROD " +
                               " ORDER BY TOTAL DESC " +
                               "    LIMIT 10";
            
            // LIMIT 10 keeps the top ten after sorting by TOTAL descending; rows tied at the cut
            // are not ordered further.
            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Seleciona os 10 clientes que mais compraram
        /// </summary>
        public System.Landix.Ldx_DbDataTable SelecionaTop10ClientesMaisCompraram(String vendedor, DateTime dataInicio, DateTime dataFim)
        {
            // Ranks clients by summed invoice value VLNF in the range, optionally restricted to
            // one team, with the same "-1" and quote-doubling rules as the product ranking.
            String strSelect = "   SELECT CNF.CDCL  AS CODIGO, " +
                               "          CLI.DSRAZ AS DESCRICAO, " +
                               "          SUM(CNF.VLNF) AS TOTAL " +
                               "     FROM TMVOCNFS CNF INNER JOIN " +
                               "          TMVOCLI  CLI ON(CNF.CDCL = CLI.CDCL) " +
                               "    WHERE CNF.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                               "      AND CNF.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                               ((vendedor.Equals("-1")) ? "" : " AND CNF.CDEQP  = '" + vendedor.Replace("'", "''") + "'") +
                               " GROUP BY CNF.CDCL " +
                               " ORDER BY TOTAL DESC " +
                               "    LIMIT 10";

            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Seleciona os 10 produtos mais vendidos por cliente
        /// </summary>
        public System.Landix.Ldx_DbDataTable SelecionaTop10ProdutosMaisVendidosPorCliente(String codCliente, DateTime dataInicio, DateTime dataFim)
        {
            // Same product ranking as SelecionaTop10ProdutosMaisVendidos, but filtered by one
            // client instead of a team; a null codCliente becomes an empty literal, which matches
            // only clients with an empty code.
            String strSelect = "   SELECT PRO.CDPROD AS CODIGO, " +
                               "          PRO.DSITEM AS DESCRICAO, " +
                               "          SUM(ITN.QTPED) AS TOTAL " +
                               "     FROM TMVOCNFS  CNF INNER JOIN " +
                               "          TMVOITNFS ITN ON(CNF.CDNF   = ITN.CDNF) INNER JOIN " +
                               "          TMVOPROD  PRO ON(ITN.CDPROD = PRO.CDPROD) " +
                               "    WHERE CNF.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                               "      AND CNF.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                               "      AND CNF.CDCL   = '" + (codCliente ?? "").Replace("'", "''") + "'" +
                               " GROUP BY PRO.CDPROD " +
                               " ORDER BY TOTAL DESC " +
                               "    LIMIT 10";

            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Seleciona os 10 vendedores que mais faturaram
        /// </summary>
        public System.Landix.Ldx_DbDataTable SelecionaTop10VendedoresMaisFaturaram(DateTime dataInicio, DateTime dataFim)
        {
            // Ranks teams by summed invoice value with no team filter; the INNER JOIN leaves out
            // invoices whose CDEQP has no row in TMVSEQP.
            String strSelect = "   SELECT CNF.CDEQP  AS CODIGO, " +
                               "          EQP.DSNOME AS DESCRICAO, " +
                               "          SUM(CNF.VLNF) AS TOTAL " +
                               "     FROM TMVOCNFS CNF INNER JOIN " +
                               "          TMVSEQP  EQP ON(CNF.CDEQP = EQP.CDEQP) " +
                               "    WHERE CNF.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                               "      AND CNF.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                               " GROUP BY CNF.CDEQP " +
                               " ORDER BY TOTAL DESC " +
                               "    LIMIT 10";

            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Seleciona os 10 motivos de não venda mais utilizados
        /// </summary>
        public System.Landix.Ldx_DbDataTable SelecionaTop10MotivosNaoVendaMaisUtilizados(String vendedor, DateTime dataInicio, DateTime dataFim)
        {
            // Counts history entries per reason code; unlike the reason level of the HTML report,
            // this uses an INNER JOIN, so codes without a TMVOMOTNVENDA description are not
            // ranked.
            String strSelect = "   SELECT MNV.CDMOT AS CODIGO, " +
                               "          MTV.DSMOT AS DESCRICAO, " +
                               "          COUNT(MNV.CDMOT) AS TOTAL " +
                               "     FROM TMVOHISTMNV   MNV INNER JOIN " +
                               "          TMVOMOTNVENDA MTV ON (MTV.CDMOT = MNV.CDMOT) " +
                               "    WHERE MNV.DTMNV >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                               "      AND MNV.DTMNV <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                               ((vendedor.Equals("-1")) ? "" : " AND MNV.CDEQP  = '" + vendedor.Replace("'", "''") + "'") +
                               " GROUP BY MNV.CDMOT " +
                               " ORDER BY TOTAL DESC " +
                               "    LIMIT 10";

            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Gera a consulta dos pedidos e notas com localização para exibição no mapa
        /// </summary>
        public String GeraConsultaMapaTitulosFaturarFaturados(EN_TipoRelatorio tipoRelatorio, DateTime dataInicio, DateTime dataFim, String equipe, String cidade, String uf, String cliente, Boolean exibeTitulos, String tipoOperacao, String grupoCliente)
        {
            // Returns SQL text for the map instead of running it; only the two ADMIN_VENDA cases
            // below build a full query.
            String s = "";

            switch (tipoRelatorio)
            {
                case EN_TipoRelatorio.REL_CARTEIRA_TITULOS:
                    s = " ";

                    break;
            
                case EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR:
                    s = " ";

                    break;
            
                case EN_TipoRelatorio.REL_PEDIDOS_FATURADOS:
                    s = " ";

                    break;
                
                case EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG:
                    // Outer query over the derived table TMP. DESCRICAO joins labels and values
                    // with newline characters, which C# places in the SQL literal, into one
                    // multi-line text. REPLACE turns the decimal point of the value into a comma,
                    // so 1234.5 shows as 1234,5.
                    s = " SELECT 'Dados do Pedido' AS TITULO, " +
                        "        TMP.DSNOME AS DSNOME, " +
                        "        TMP.CDEQP  AS CDEQP, " +
                        "        TMP.NUTIT  AS NUTIT, " +
                        "       CAST(TMP.VALOR AS FLOAT) AS VALOR, " +
                        "        TMP.CDCNPG AS CDCNPG, " +
                        "        TMP.DSCNPG AS DSCNPG, " +
                        "        TMP.CDCL   AS CODIGO, " +
                        "        TMP.DSRAZ  AS DSRAZ, " +
                        "        TMP.DATA   AS DATA, " +
                        "        TMP.VLLAT  AS VLLAT, " +
                        "        TMP.VLLONG AS VLLONG, " +
                        "        'Vendedor\n'  " +
                        "          || TMP.DSNOME " +
                        "          || '\n\nCliente\n'  " +
                        "          || TMP.DSRAZ " +
                        "          || '\n\nPedido\n'  " +
                        "          || TMP.NUTIT " +
                        "          || '\n\nCondição de Pagamento\n'  " +
                        "          || TMP.DSCNPG " +
                        "          || '\n\nData\n'  " +
                        "          || TMP.DATA   " +
                        "          || '\n\nValor\nR$'  " +
                        "          || REPLACE(CAST(TMP.VALOR AS FLOAT), '.', ',') AS DESCRICAO " +
                        "  FROM ( ";

                    // First half of the UNION takes invoices. The title number is NRNF, a space
                    // and NRSRIE, so 10 and 1 give "10 1". Missing or empty coordinates become 0
                    // through the CASE before the cast to FLOAT(14,6).
                    s = s + " SELECT EQP.DSNOME AS DSNOME, " +
                            "        EQP.CDEQP  AS CDEQP,  " +
                            "        (CAB.NRNF || ' ' || CAB.NRSRIE) AS NUTIT, " +
                            "        SUM(CAST(CAB.VLNF AS FLOAT))    AS VALOR, " +
                            "        CAB.CDCNPG AS CDCNPG, " +
                            "        PGT.DSCNPG AS DSCNPG, " +
                            "        CAB.CDCL   AS CDCL, " +
                            "        CLI.DSRAZ  AS DSRAZ, " +
                            "   " + Connection.DateTimeUnixToDateTimePadrao("CAB.DTEMIS") + " AS DATA, " +
                            "        CAST((CASE WHEN CAB.VLLAT  IS NULL OR CAB.VLLAT  = '' THEN 0 ELSE CAB.VLLAT  END) AS FLOAT(14,6)) AS VLLAT, " +
                            "        CAST((CASE WHEN CAB.VLLONG IS NULL OR CAB.VLLONG = '' THEN 0 ELSE CAB.VLLONG END) AS FLOAT(14,6)) AS VLLONG " +
                            "   FROM TMVOCNFS    CAB INNER JOIN " +
                            "        TMVSEQP     EQP ON (EQP.CDEQP  = CAB.CDEQP) INNER JOIN " +
                            "        TMVOCLI     CLI ON (CLI.CDCL   = CAB.CDCL)  LEFT  JOIN " +
                            "        TMVOCNDPGTO PGT ON (PGT.CDCNPG = CAB.CDCNPG)";

                    // With the global city-table flag on, clients are matched to TMVOCIDADE by
                    // city code and UF, so clients without a matching city row drop out.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        s += " INNER JOIN TMVOCIDADE CID " +
                             "    ON (CID.CDCID = CLI.CDCIDP AND " +
                             "        CID.DSUF  = CLI.DSUFP ";
                        // A specific city narrows the join itself. cidade and uf are placed
                        // unquoted, so the caller must pass them already in SQL form, for example
                        // a quoted UF.
                        if ((cidade != "-1") && (cidade != ""))
                        {
                            s += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        }

                        s += ") ";
                    }

                    // Same "-1" team rule as the HTML report: a subquery over all teams, or a
                    // caller-formatted list placed raw inside IN (...).
                    s += "  WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? " SELECT CDEQP FROM TMVSEQP " : equipe) + ") ";

                    // Without the city table, cities are filtered by the client's DSCIDP text;
                    // "-1" means every city found in TMVOCLI, and an empty string skips the
                    // filter.
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && (cidade != ""))
                    {
                        s += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    // An empty cliente applies no client filter, while "-1" still adds the
                    // all-clients subquery.
                    if (cliente != "")
                    {
                        s += " AND CAB.CDCL IN (" + ((cliente == "-1") ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }

                    // Limits payment conditions to those whose IDTPCN is in the given list, placed
                    // raw inside IN (...).
                    if (tipoOperacao != "")
                    {
                        s += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                    }
                    
                    // The invoice range uses DTEMIS with both bounds truncated to midnight; GROUP
                    // BY NUTIT sums VLNF per invoice number.
                    s += "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                         "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                         "   AND (CAB.VLLAT <> '' OR CAB.VLLAT <> NULL) AND (CAB.VLLONG <> '' OR CAB.VLLONG <> NULL) " +
                         " GROUP BY NUTIT ";

                    // The union joins the two halves into one column set, so both SELECTs must
                    // keep the same column order.
                    s += " UNION ";

                    // Second half takes orders from TMVOCBHISTPED with NUPED as the number and
                    // VLPED as the value. Its joins and filters repeat the invoice half so both
                    // halves obey the same team, city, client and condition rules.
                    s += " SELECT EQP.DSNOME AS DSNOME, " +
                            "         EQP.CDEQP  AS CDEQP,  " +
                            "          CAB.NUPED  AS NUTIT, " +
                            "         SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR, " +
                            "         CAB.CDCNPG AS CDCNPG, " +
                            "         PGT.DSCNPG AS DSCNPG, " +
                            "         CAB.CDCL   AS CDCL, " +
                            "         CLI.DSRAZ  AS DSRAZ, " +
                            "   " + Connection.DateTimeUnixToDateTimePadrao("CAB.DTEMIS") + " AS DATA, " +
                            "         CAST((CASE WHEN CAB.VLLAT  IS NULL OR CAB.VLLAT  = '' THEN 0 ELSE CAB.VLLAT  END) AS FLOAT(14,6)) AS VLLAT, " +
                            "         CAST((CASE WHEN CAB.VLLONG IS NULL OR CAB.VLLONG = '' THEN 0 ELSE CAB.VLLONG END) AS FLOAT(14,6)) AS VLLONG " +
                            "    FROM TMVOCBHISTPED CAB INNER JOIN " +
                            "         TMVSEQP       EQP ON (EQP.CDEQP  = CAB.CDEQP) INNER JOIN " +
                            "         TMVOCLI       CLI ON (CLI.CDCL   = CAB.CDCL)  LEFT  JOIN " +
                            "         TMVOCNDPGTO   PGT ON (PGT.CDCNPG = CAB.CDCNPG)";

                    // Repeats the city join for this half; it has to be repeated because each
                    // SELECT in a UNION has its own FROM.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        s += " INNER JOIN TMVOCIDADE CID " +
                             "    ON (CID.CDCID = CLI.CDCIDP AND " +
                             "        CID.DSUF  = CLI.DSUFP ";
                        if ((cidade != "-1") && (cidade != ""))
                        {
                            s += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        }

                        s += ") ";
                    }

                    s += "  WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? " SELECT CDEQP FROM TMVSEQP " : equipe) + ") ";

                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && (cidade != ""))
                    {
                        s += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    if (cliente != "")
                    {
                        s += " AND CAB.CDCL IN (" + ((cliente == "-1") ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }

                    if (tipoOperacao != "")
                    {
                        s += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                    }


                    s +="   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                        "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                        "   AND (CAB.VLLAT <> '' OR CAB.VLLAT <> NULL) AND (CAB.VLLONG <> '' OR CAB.VLLONG <> NULL) " +
                        " GROUP BY NUTIT ";

                    // Closes the derived table opened in the outer query; the alias TMP is the one
                    // its columns refer to.
                    s += ") AS TMP ";

                    break;

                case EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES:
                    // Same outer label and column layout as the previous case, so the map can read
                    // either result the same way.
                    s = " SELECT 'Dados do Pedido' AS TITULO, " +
                        "        TMP.DSNOME AS DSNOME, " +
                        "        TMP.CDEQP  AS CDEQP, " +
                        "        TMP.NUTIT  AS NUTIT, " +
                        "       CAST(TMP.VALOR AS FLOAT) AS VALOR, " +
                        "        TMP.CDCNPG AS CDCNPG, " +
                        "        TMP.DSCNPG AS DSCNPG, " +
                        "        TMP.CDCL   AS CODIGO, " +
                        "        TMP.DSRAZ  AS DSRAZ, " +
                        "        TMP.DATA   AS DATA, " +
                        "        TMP.VLLAT  AS VLLAT, " +
                        "        TMP.VLLONG AS VLLONG, " +
                        "        'Vendedor\n'  " +
                        "          || TMP.DSNOME " +
                        "          || '\n\nCliente\n'  " +
                        "          || TMP.DSRAZ " +
                        "          || '\n\nPedido\n'  " +
                        "          || TMP.NUTIT " +
                        "          || '\n\nCondição de Pagamento\n'  " +
                        "          || TMP.DSCNPG " +
                        "          || '\n\nData\n'  " +
                        "          || TMP.DATA   " +
                        "          || '\n\nValor\nR$'  " +
                        "          || REPLACE(CAST(TMP.VALOR AS FLOAT), '.', ',') AS DESCRICAO " +
                        "  FROM ( ";

                    // A single source here: TMVOHISTCAB with value VLFINA and date DTPED, which
                    // also drives the date filter below.
                    s += " SELECT EQP.DSNOME AS DSNOME, " +
                            "         EQP.CDEQP  AS CDEQP,  " +
                            "          CAB.NUPED  AS NUTIT, " +
                            "         SUM(CAST(CAB.VLFINA AS FLOAT)) AS VALOR, " +
                            "         CAB.CDCNPG AS CDCNPG, " +
                            "         PGT.DSCNPG AS DSCNPG, " +
                            "         CAB.CDCL   AS CDCL, " +
                            "         CLI.DSRAZ  AS DSRAZ, " +
                            "   " + Connection.DateTimeUnixToDateTimePadrao("CAB.DTPED") + " AS DATA, " +
                            "         CAST((CASE WHEN CAB.VLLAT  IS NULL OR CAB.VLLAT  = '' THEN 0 ELSE CAB.VLLAT  END) AS FLOAT(14,6)) AS VLLAT, " +
                            "         CAST((CASE WHEN CAB.VLLONG IS NULL OR CAB.VLLONG = '' THEN 0 ELSE CAB.VLLONG END) AS FLOAT(14,6)) AS VLLONG " +
                            "    FROM TMVOHISTCAB CAB INNER JOIN " +
                            "         TMVSEQP     EQP ON (EQP.CDEQP  = CAB.CDEQP) INNER JOIN " +
                            "         TMVOCLI     CLI ON (CLI.CDCL   = CAB.CDCL)  LEFT  JOIN " +
                            "         TMVOCNDPGTO PGT ON (PGT.CDCNPG = CAB.CDCNPG)";

                    // City, team, client and condition filters follow the same rules as the
                    // previous case.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        s += " INNER JOIN TMVOCIDADE CID " +
                             "    ON (CID.CDCID = CLI.CDCIDP AND " +
                             "        CID.DSUF  = CLI.DSUFP ";
                        if ((cidade != "-1") && (cidade != ""))
                        {
                            s += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;
                        }

                        s += ") ";
                    }

                    s += "  WHERE CAB.CDEQP IN (" + ((equipe == "-1") ? " SELECT CDEQP FROM TMVSEQP " : equipe) + ") ";

                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && (cidade != ""))
                    {
                        s += " AND CLI.DSCIDP IN (" + ((cidade == "-1") ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }

                    if (cliente != "")
                    {
                        s += " AND CAB.CDCL IN (" + ((cliente == "-1") ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }

                    if (tipoOperacao != "")
                    {
                        s += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                    }

                    // Date filtering uses DTPED here, not DTEMIS, matching the DATA column of this
                    // case.
                    s += "   AND CAB.DTPED >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                         "   AND CAB.DTPED <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                         "   AND (CAB.VLLAT <> '' OR CAB.VLLAT <> NULL) AND (CAB.VLLONG <> '' OR CAB.VLLONG <> NULL) " +
                         " GROUP BY NUTIT ";

                    // No UNION in this case, so the derived table holds only the history rows.
                    s += ") AS TMP ";

                    break;
            }

            // Report types without a case return the initial empty string.
            return s;
        }

        /// <summary>
        /// Builds the HTML text for the invoiced or to-be-invoiced titles report, and reports
        /// through the ref flag whether any record was found.
        /// </summary>
        public String GeraConsultaTitulosFaturarFaturados(ref Boolean registrosEncontrados, EN_TipoRelatorio tipoRelatorio, DateTime dataInicio, DateTime dataFim, String equipe, String cidade, String uf, String cliente, Boolean exibeTitulos, String tipoOperacao, String grupoCliente)
        {
            // A fresh builder collects all HTML written by the call below.
            StringBuilder builderResumo = new StringBuilder();

            // new IntPtr() equals IntPtr.Zero; it is passed by ref along with the builder.
            IntPtr handle = new IntPtr();

            // The boolean result of Rel_TitulosFaturarFaturadosMontaEquipes becomes
            // registrosEncontrados; all other arguments are passed through unchanged.
            registrosEncontrados = Rel_TitulosFaturarFaturadosMontaEquipes(ref builderResumo, ref handle, tipoRelatorio, dataInicio, dataFim, equipe, cidade, uf, cliente, exibeTitulos, tipoOperacao, grupoCliente);

            // Returns whatever HTML was accumulated, which can be an empty string when nothing was
            // written.
            return builderResumo.ToString();
        }
    }
}
