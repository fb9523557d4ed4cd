/*
 * Builds HTML report text for sales teams by running SQL queries and writing table markup line by
 * line through MDN_GlobalVars.WriteLineHTML. Every write receives the same StringBuilder and
 * IntPtr by reference. The two public entry points each create a fresh builder and handle, call
 * their report routines in a fixed order and return the accumulated text. The invoice report
 * groups rows by team and, when a client filter is given, by client, taking totals from Compute
 * over the rows already loaded. The quota report groups by team, client and supplier by comparing
 * each row's keys with the previous row's. Both grouping loops depend on the ORDER BY of their
 * queries keeping rows of the same group contiguous.
 */
using System;
using System.Landix;
using System.Text;
using static Persistencia.Conexao;

namespace Modelo {
    public partial class MD_Equipe : Persistencia.ModelBase {
        /// <summary>
        /// Lists one team's titles in due-date order, each as two stacked tables: due date, number
        /// and value, then the client name. It writes no html or body wrapper, so the surrounding
        /// document has to come from the caller.
        /// </summary>
        private void GeraRelCarteiraTitulosVendedorMontaTitulos(ref System.Text.StringBuilder builderResumo, ref IntPtr handle, string equipe) {
            // DTVENC is converted in the SELECT through Connection.DateTimeUnixToDateTime, so the
            // field can be read back as a date. The team code is placed inside a quoted literal
            // with each single quote doubled and null treated as an empty string, so O'X becomes
            // 'O''X'. The inner joins drop titles whose team or client row is absent.
            string sql = " SELECT         (TIT.NUTIT || ' ' || TIT.DSCOMP) AS NUTIT,          TIT.VLTIT AS VLTIT, " + Connection.DateTimeUnixToDateTime("TIT.DTVENC") + " AS DTVENC,         CLI.DSRAZ AS DSRAZ  FROM TMVOTIT TIT       INNER JOIN TMVSEQP EQP          ON (EQP.CDEQP = TIT.CDEQP)       INNER JOIN TMVOCLI CLI          ON (CLI.CDCL = TIT.CDCL)  WHERE TIT.CDEQP = '" + (equipe ?? "").Replace("'", "''") + "' ORDER BY TIT.DTVENC ASC ";

            System.Landix.Ldx_DbDataTable dtb = Connection.SelectTable(sql);

            // On an empty result nothing is written, but the table is still disposed below.
            if (!dtb.IsEmpty) {
                string corTab = "";

                // The do/while reads the current row before calling Next, so the first row is
                // rendered without an explicit move.
                do {
                    // The colour alternates on the parity of Position: even positions get #B3E5FC
                    // and odd positions get #F8F8F8. Both tables of a title share that colour.
                    if (dtb.Position % 2 == 0)
                        corTab = "#B3E5FC";
                    else
                        corTab = "#F8F8F8";

                    // The first table's columns are 40%, 30% and 30% wide, which together fill the
                    // full width.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: " + corTab + "; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:40%;\">" + dtb.FieldByName("DTVENC").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:30%;\">" + dtb.FieldByName("NUTIT").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:30%;\">" + dtb.FieldByName("VLTIT").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    // The second table reuses corTab so that the client-name line visually belongs
                    // to the title line above it.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: " + corTab + "; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td>" + dtb.FieldByName("DSRAZ").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                } while (dtb.Next());
            }

            // Reached whether or not rows were found, so the table is released in both cases.
            dtb.Dispose();
        }

        /// <summary>
        /// Entry point for the invoiced sales and returns report. When the query returns no rows
        /// the called routine writes nothing, so the returned string is empty.
        /// </summary>
        public string GeraConsultaVendaDevolucoesFaturadas(string equipe, DateTime dataInicio, DateTime dataFim, string cliente, bool exibeTitulos) {
            System.Text.StringBuilder build = new System.Text.StringBuilder();
            // The handle starts at zero and is passed by reference to every write, so any change
            // made by WriteLineHTML carries over to the next call.
            IntPtr handle = new IntPtr();

            Rel_VendasDevolucoesFaturadas(ref build, ref handle, equipe, dataInicio, dataFim, cliente, exibeTitulos);

            return build.ToString();
        }

        /// <summary>
        /// equipe and cliente are inserted as-is into IN (...) lists, so callers pass them already
        /// formatted as SQL list items. With cliente empty there is no client filter and no client
        /// grouping. With "-1" the filter becomes every CDCL in TMVOCLI, and grouping by client is
        /// still applied. Any other value is used as the list itself.
        /// </summary>
        void Rel_VendasDevolucoesFaturadas(ref System.Text.StringBuilder builderResumo, ref IntPtr handle, string equipe, DateTime dataInicio, DateTime dataFim, string cliente, bool exibeTitulos) {
            // IDTIPO is mapped so that 'V' gives 'Venda' and any other value, including NULL,
            // gives 'Devolução'. The totals below test for the text 'Venda'. The LEFT JOIN keeps
            // invoices whose team has no TMVSEQP row, leaving DSNOME empty for them.
            string sql = "SELECT         VDFAT.NRNF AS NRNF,         VDFAT.NRSRIE AS NRSRIE, " + Connection.DateTimeUnixToDateTime("VDFAT.DTEMIS") + " AS DTEMIS,         VDFAT.VLNF AS VLNF,         VDFAT.CDCL AS CDCL,         (CASE WHEN VDFAT.IDTIPO = 'V' THEN 'Venda' ELSE 'Devolução' END) AS IDTIPO,         VDFAT.QTPESO AS QTPESO,         VDFAT.CDEQP AS CDEQP,         EQP.DSNOME AS DSNOME,         VDFAT.DSRAZ AS DSRAZ FROM      TMVOVENDEVFAT VDFAT      LEFT JOIN TMVSEQP EQP      ON (EQP.CDEQP = VDFAT.CDEQP) WHERE      VDFAT.CDEQP IN (" + equipe + ") ";
            if (cliente != "")
                sql += " AND VDFAT.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
            // The range runs from midnight of dataInicio to the last tick of dataFim's day, both
            // inclusive. Choosing the same day for both bounds therefore covers that whole day.
            // Both bounds are converted with DateTimeToDateTimeUnix to match the stored DTEMIS.
            sql += "   AND VDFAT.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "" +
                   "   AND VDFAT.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date.AddDays(1).AddTicks(-1)) + "";
            // CDEQP comes first in both orderings because the loop starts a new team section
            // whenever the team code changes. With a client filter, CDCL comes next so that each
            // client's rows are contiguous for the client break.
            if (cliente != "")
                sql += " ORDER BY VDFAT.CDEQP, VDFAT.CDCL, VDFAT.DSRAZ ";
            else
                sql += " ORDER BY VDFAT.CDEQP, VDFAT.DTEMIS, VDFAT.DSRAZ ";

            System.Landix.Ldx_DbDataTable dtb = Connection.SelectTable(sql);

            // With no rows, not even the html and body tags are written.
            if (dtb.RecordCount > 0) {
                // compEquip and compCli start empty so that the first row opens both a team
                // section and, when filtering by client, a client section.
                string codEquip, compEquip = "", codCliente, compCli = "";
                // The detail colour is not reset per team or client, so the alternation continues
                // across groups.
                string corTab = "#FFF";
                // The same holders are reused for team totals and then for client totals; each is
                // reassigned before it is printed.
                System.Landix.Ldx_Object vlTotVenda, vlTotDevol, qPesoVenda, qPesoDevol, totPesoTicado, totValorTicado;

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<html><head><style> body { margin: 0px; padding: 0px; font-size:" + MDN_GlobalVars.SizeFonteHTML + "; } </style></head><body>");

                do {
                    codEquip = dtb.FieldByName("CDEQP").AsString;
                    if (compEquip != codEquip) {
                        // On the first row compEquip is still empty, so only later team changes
                        // write the footer before the new team header.
                        if (!String.IsNullOrEmpty(compEquip)) {
                            Rel_VendasDevolucoesFaturadas_RodapeTabNotas(ref builderResumo, ref handle);
                        }

                        compEquip = codEquip;
                        // Clearing compCli makes the first client of each team print its header
                        // even if its code equals the last client of the previous team.
                        compCli = "";
                        // Compute sums VLNF over the loaded rows with IDTIPO 'Venda' for this
                        // team. When no row matches, the result's type name is DBNull, so 0 is
                        // used instead. For example, sales of 100 and 50 give 150.
                        vlTotVenda = new System.Landix.Ldx_Object(dtb.Compute("SUM(VLNF)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(VLNF)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "'"));
                        // The filter <> 'Venda' matches every 'Devolução' row of the team. A
                        // single return of 30 gives 30 here, and the net value below becomes 150 -
                        // 30 = 120.
                        vlTotDevol = new System.Landix.Ldx_Object(dtb.Compute("SUM(VLNF)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(VLNF)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "'"));
                        // The weight sums follow the same DBNull-to-zero rule as the value sums
                        // above.
                        qPesoVenda = new System.Landix.Ldx_Object(dtb.Compute("SUM(QTPESO)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(QTPESO)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "'"));
                        qPesoDevol = new System.Landix.Ldx_Object(dtb.Compute("SUM(QTPESO)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(QTPESO)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "'"));
                        // Net weight is sales weight minus returned weight, for example 12.5 - 2.5
                        // = 10. It is shown with two decimals through DecimalFormatMilhar(2).
                        totPesoTicado = new System.Landix.Ldx_Object(qPesoVenda.AsDecimal - qPesoDevol.AsDecimal);
                        totValorTicado = new System.Landix.Ldx_Object(vlTotVenda.AsDecimal - vlTotDevol.AsDecimal);

                        // Team header: the name, followed by sales, returns, net weight and net
                        // value.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<table style=\"background-color: #03A9F4; color: #FFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Vendedor:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + dtb.FieldByName("DSNOME").AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total venda:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + vlTotVenda.DecimalFormatCurrency().AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total devolução:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + vlTotDevol.DecimalFormatCurrency().AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total peso:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totPesoTicado.DecimalFormatMilhar(2).AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Valor total faturado:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totValorTicado.DecimalFormatCurrency().AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</table>");

                        // Without a client filter, the notes table opens once per team here. With
                        // a filter, it opens per client further down instead.
                        if (String.IsNullOrEmpty(cliente) && exibeTitulos) {
                            Rel_VendasDevolucoesFaturadas_CabecalhoTabNotas(ref builderResumo, ref handle);
                        }
                    }
                    
                    codCliente = dtb.FieldByName("CDCL").AsString;
                    // Client sections exist only when a client filter was given. compCli detects
                    // each change of client within the current team.
                    if (cliente != "" && compCli != codCliente) {
                        compCli = codCliente;
                        // Same sums as the team totals, narrowed by CDCL, so they cover only this
                        // client's rows within this team.
                        vlTotVenda = new System.Landix.Ldx_Object(dtb.Compute("SUM(VLNF)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(VLNF)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'"));
                        vlTotDevol = new System.Landix.Ldx_Object(dtb.Compute("SUM(VLNF)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(VLNF)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'"));
                        qPesoVenda = new System.Landix.Ldx_Object(dtb.Compute("SUM(QTPESO)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(QTPESO)", "IDTIPO = 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'"));
                        qPesoDevol = new System.Landix.Ldx_Object(dtb.Compute("SUM(QTPESO)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(QTPESO)", "IDTIPO <> 'Venda' AND CDEQP = '" + codEquip + "' AND CDCL = '" + codCliente + "'"));
                        totPesoTicado = new System.Landix.Ldx_Object(qPesoVenda.AsDecimal - qPesoDevol.AsDecimal);
                        totValorTicado = new System.Landix.Ldx_Object(vlTotVenda.AsDecimal - vlTotDevol.AsDecimal);

                        // Client header in a lighter colour with a small top margin, so it nests
                        // visually under the team header.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<table style=\"margin-top: 5px; background-color: #def3fa; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Cliente (razão social):</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + dtb.FieldByName("DSRAZ").AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total venda:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + vlTotVenda.DecimalFormatCurrency().AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total devolução:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + vlTotDevol.DecimalFormatCurrency().AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total peso:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totPesoTicado.DecimalFormatMilhar(2).AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Valor total faturado:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totValorTicado.DecimalFormatCurrency().AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</table>");

                        // Opens a notes table for each client section when notes are shown.
                        if (exibeTitulos) {
                            Rel_VendasDevolucoesFaturadas_CabecalhoTabNotas(ref builderResumo, ref handle);
                        }
                    }

                    // Each invoice fills two rows of the same colour: type, series and date, then
                    // number, value and weight. This matches the two header rows written by the
                    // header routine.
                    if (exibeTitulos) {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr style=\"background-color: " + corTab + "; color: #000;\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:12%; text-align: left;\">" + dtb.FieldByName("IDTIPO").AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:12%; text-align: right;\">" + dtb.FieldByName("NRSRIE").AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:12%; text-align: center;\">" + dtb.FieldByName("DTEMIS").DateTimeToDataPadrao().AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr style=\"background-color: " + corTab + "; color: #000;\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:12%; text-align: right;\">" + dtb.FieldByName("NRNF").AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:12%; text-align: right;\">" + dtb.FieldByName("VLNF").DecimalFormatCurrency().AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:12%; text-align: right;\">" + dtb.FieldByName("QTPESO").DecimalFormatMilhar(2).AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</tr>");

                        // Toggles after every invoice, so the colours run #FFF, #def3fa, #FFF and
                        // so on.
                        corTab = corTab == "#def3fa" ? "#FFF" : "#def3fa";
                    }
                } while (dtb.Next());

                // Closes the notes table still open from the last group once the loop ends.
                if (exibeTitulos) {
                    Rel_VendasDevolucoesFaturadas_RodapeTabNotas(ref builderResumo, ref handle);
                }

                // Grand totals use the same Compute calls without a team or client condition, so
                // they cover every loaded row.
                System.Landix.Ldx_Object totalGeralVenda = new System.Landix.Ldx_Object(dtb.Compute("SUM(VLNF)", "IDTIPO = 'Venda'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(VLNF)", "IDTIPO = 'Venda'"));
                System.Landix.Ldx_Object totalGeralDevol = new System.Landix.Ldx_Object(dtb.Compute("SUM(VLNF)", "IDTIPO <> 'Venda'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(VLNF)", "IDTIPO <> 'Venda'"));
                System.Landix.Ldx_Object qPesoTotalVenda = new System.Landix.Ldx_Object(dtb.Compute("SUM(QTPESO)", "IDTIPO = 'Venda'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(QTPESO)", "IDTIPO = 'Venda'"));
                System.Landix.Ldx_Object qPesoTotalDevol = new System.Landix.Ldx_Object(dtb.Compute("SUM(QTPESO)", "IDTIPO <> 'Venda'").GetType().Name.ToLower() == "dbnull" ? 0.0M : dtb.Compute("SUM(QTPESO)", "IDTIPO <> 'Venda'"));
                System.Landix.Ldx_Object totPesoTotTicado = new System.Landix.Ldx_Object(qPesoTotalVenda.AsDecimal - qPesoTotalDevol.AsDecimal);
                // Net grand value is total sales minus total returns, following the same rule as
                // the per-team figures.
                System.Landix.Ldx_Object totValorTotTicado = new System.Landix.Ldx_Object(totalGeralVenda.AsDecimal - totalGeralDevol.AsDecimal);

                // The grand-total block is separated from the last group by a 20px top margin.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<table style=\"background-color: #03A9F4; color: #FFF; width:100%; margin-top: 20px; font-family:Tahoma; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total venda:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totalGeralVenda.DecimalFormatCurrency().AsString + "</td></tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total devolução:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totalGeralDevol.DecimalFormatCurrency().AsString + "</td></tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Total peso:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totPesoTotTicado.DecimalFormatMilhar(2).AsString + "</td></tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr><td style=\"font-weight:bold; width:25%;\">Valor total faturado:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"width:75%;\">" + totValorTotTicado.DecimalFormatCurrency().AsString + "</td></tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</table>");
                // Closes the body opened before the loop; this happens only in the non-empty
                // branch.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</body></html>");
            }

            // Disposal happens after both the empty and the non-empty paths.
            dtb.Dispose();
        }

        /// <summary>
        /// Opens a notes table with two header rows in thead that mirror the two rows per invoice,
        /// then opens tbody. Each call has to be paired with one footer call that closes tbody and
        /// the table.
        /// </summary>
        void Rel_VendasDevolucoesFaturadas_CabecalhoTabNotas(ref System.Text.StringBuilder builderResumo, ref IntPtr handle) {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<table cellpadding=\"3\" style=\"color: #FFF; width:100%; margin-top: 5px; font-family:Tahoma; font-size:12;\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<thead>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr style=\"background-color: #126b85;\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"font-weight:bold; width:12%; text-align: left;\">Tipo da Nota</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"font-weight:bold; width:12%; text-align: right;\">Série</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"font-weight:bold; width:12%; text-align: center;\">Dt. de emissão</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tr style=\"background-color: #126b85;\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"font-weight:bold; width:12%; text-align: right;\">Nro. Nota</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"font-weight:bold; width:12%; text-align: right;\">Vlr. da Nota</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td style=\"font-weight:bold; width:12%; text-align: right;\">Peso total</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</thead>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<tbody>");
        }

        /// <summary>
        /// Closes the tbody and table opened by the header routine.
        /// </summary>
        void Rel_VendasDevolucoesFaturadas_RodapeTabNotas(ref System.Text.StringBuilder builderResumo, ref IntPtr handle) {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</tbody>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</table>");
        }

        /// <summary>
        /// Entry point for the weight-quota report. The legend routine writes the html and body
        /// opening, and the report routine closes them even when no rows are found, so the result
        /// always contains at least the legend.
        /// </summary>
        public string GeraConsultaCotaPesoFamilia(string equipe, string cliente, string fornecedor, string familia)
        {
            System.Text.StringBuilder build = new System.Text.StringBuilder();
            IntPtr handle = new IntPtr();

            // The legend has to come first because it is the only part that opens html and body
            // for this report.
            Rel_CotaPesoFamiliaLegenda(ref build, ref handle);
            Rel_CotaPesoFamilia(ref build, ref handle, equipe, cliente, fornecedor, familia);

            return build.ToString();
        }

        /// <summary>
        /// Cotas de peso (TMVOCOTA) por vendedor, cliente e fornecedor, uma linha por família com o
        /// peso planejado, o real e o percentual atingido. "-1" em um filtro considera todos.
        /// </summary>
        void Rel_CotaPesoFamilia(ref System.Text.StringBuilder builderResumo, ref IntPtr handle, string equipe, string cliente, string fornecedor, string familia) {
            // Each filter passes when its parameter is '-1' or equals the column, so any mix of
            // specific and "all" filters works in one statement. Family names fall back to the
            // family code when no TMVOFAMILIA row matches. Planned and actual weights fall back to
            // 0 when null. The team comes through TMVOVDCL, so a client linked to several teams
            // appears under each of them.
            string sql = " SELECT VD.CDEQP AS CDEQP, EQP.DSNOME AS DSNOME, COT.CDCL AS CDCL, CLI.DSRAZ AS DSRAZ, " +
                         "        COT.CDFORN AS CDFORN, FORN.DSFORN AS DSFORN, IFNULL(FAM.DSFAM, COT.CDFAM) AS DSFAM, " +
                         "        IFNULL(COT.VLPSPN, 0) AS VLPSPN, IFNULL(COT.VLPSRE, 0) AS VLPSRE " +
                         "   FROM TMVOCOTA COT " +
                         "        INNER JOIN TMVOVDCL VD ON (VD.CDCL = COT.CDCL) " +
                         "        INNER JOIN TMVSEQP EQP ON (EQP.CDEQP = VD.CDEQP) " +
                         "        INNER JOIN TMVOCLI CLI ON (CLI.CDCL = COT.CDCL) " +
                         "        INNER JOIN TMVOFORNECEDOR FORN ON (FORN.CDFORN = COT.CDFORN) " +
                         "        LEFT JOIN TMVOFAMILIA FAM ON (FAM.CDFORN = COT.CDFORN AND FAM.CDFAM = COT.CDFAM) " +
                         "  WHERE (:p0 = '-1' OR VD.CDEQP = :p0) AND (:p1 = '-1' OR COT.CDCL = :p1) " +
                         "    AND (:p2 = '-1' OR COT.CDFORN = :p2) AND (:p3 = '-1' OR COT.CDFAM = :p3) " +
                         "  ORDER BY EQP.DSNOME, VD.CDEQP, CLI.DSRAZ, COT.CDCL, FORN.DSFORN, COT.CDFORN, DSFAM ";

            // Null filters become empty strings, which are not '-1' and so only match rows whose
            // column equals an empty string. The four values are passed in the same order as p0 to
            // p3 appear in the query.
            System.Landix.Ldx_DbDataTable dtb = MD_Cliente.SelecionaSql(sql, equipe ?? "", cliente ?? "", fornecedor ?? "", familia ?? "");

            // The previous keys start as null, so the first row prints the team, client and
            // supplier headers.
            string vendedorAnterior = null, clienteAnterior = null, fornecedorAnterior = null;
            if (!dtb.IsEmpty) {
                do {
                    // A team change clears the client key, so a client repeated under another team
                    // gets its header printed again.
                    if (dtb.FieldByName("CDEQP").AsString != vendedorAnterior) {
                        vendedorAnterior = dtb.FieldByName("CDEQP").AsString;
                        clienteAnterior = null;
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br><table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">" + dtb.FieldByName("DSNOME").AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    }
                    // A client change clears the supplier key for the same reason, so each
                    // client's supplier headers restart.
                    if (dtb.FieldByName("CDCL").AsString != clienteAnterior) {
                        clienteAnterior = dtb.FieldByName("CDCL").AsString;
                        fornecedorAnterior = null;
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">" + dtb.FieldByName("DSRAZ").AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    }
                    // A supplier header is written only when CDFORN differs from the previous
                    // row's value within the current client.
                    if (dtb.FieldByName("CDFORN").AsString != fornecedorAnterior) {
                        fornecedorAnterior = dtb.FieldByName("CDFORN").AsString;
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;width:75%;\">" + dtb.FieldByName("DSFORN").AsString + "</td></tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    }

                    // Both values were already made non-null by IFNULL in the query, so they are
                    // read directly as decimals.
                    decimal planejado = dtb.FieldByName("VLPSPN").AsDecimal;
                    decimal real = dtb.FieldByName("VLPSRE").AsDecimal;
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:40%;\">" + dtb.FieldByName("DSFAM").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:20%;\">" + new Ldx_Object(planejado).DecimalFormatMilhar(2).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:20%;\">" + new Ldx_Object(real).DecimalFormatMilhar(2).AsString + "</td>");
                    // Attainment is real / planned * 100, for example 150 of 200 gives 75.00% and
                    // 250 of 200 gives 125.00%. A planned value of zero or less shows 0.00%
                    // instead of dividing.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:20%;\">" + new Ldx_Object(planejado > 0 ? real / planejado * 100 : 0).DecimalFormat(2).AsString + "%</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                } while (dtb.Next());
            }
            // Written on both the empty and the non-empty paths, closing the body opened by the
            // legend.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</body></html>");

            dtb.Dispose();
        }

        /// <summary>
        /// Writes the html head and body opening, then one sample of each level. The samples use
        /// the same colours and widths as the team, client, supplier and family rows, so the
        /// bracketed labels identify each level of the report.
        /// </summary>
        void Rel_CotaPesoFamiliaLegenda(ref System.Text.StringBuilder builderResumo, ref IntPtr handle) {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<html><head><style> body { margin: 0px; padding: 0px; font-size:" + MDN_GlobalVars.SizeFonteHTML + "; } </style></head><body>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[VENDEDOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[CLIENTE]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;width:75%;\">[FORNECEDOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:40%;\">[Fam.]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:20%;\">[Plan.]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:20%;\">[Real]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\";width:20%;\">[%Ating.]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }
    }
}
