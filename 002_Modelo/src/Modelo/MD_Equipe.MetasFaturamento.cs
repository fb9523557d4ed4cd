/*
 * Builds HTML report strings for a team's billing goals and group goals, plus a per-seller
 * breakdown by product group. Each public entry point writes the opening tags, then calls the
 * private builders in a fixed order: the colour legend first, then the header row, then one block
 * per team read from the database. All builders write into the same StringBuilder and handle,
 * which are passed by ref through every MDN_GlobalVars.WriteLineHTML call. The team builder clears
 * the buffer when its query returns nothing, so the entry points return an empty string instead of
 * a partial page.
 */
using System;
using System.Text;
using System.Landix;
using System.Drawing;
using Persistencia;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        

		/// <summary>
		/// Writes one block per seller found in TMVODHI: a name banner, the column headings, one
		/// row per product group, and a subtotal row. After the last seller it writes a footer with
		/// the grand totals. It writes nothing when no seller has rows, and it disposes the seller
		/// table on every path.
		/// </summary>
		private void Rel_GeraCorpoDesempenhoHierarquia(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            // Returns one row per seller code, ordered by name, so the blocks come out
            // alphabetically.
            Ldx_DbDataTable vendedor = SelecionaVendedoresHierarquias();
            if (!vendedor.IsEmpty)
            {
                Ldx_DbDataTable hierarquia;
                // Grand totals for the footer, added to once per seller from that seller's summed
                // columns.
                int totalKG = 0;
                decimal totalValor = 0;
                // Rewinds the cursor before the do-while. The loop body reads the current row
                // before calling Next, which is why the IsEmpty check above must come first.
                vendedor.First();
                do
                {                    
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0a82a4; color: #ffffff; width:100%; font-family:Tahoma; font-size:"+MDN_GlobalVars.SizeFonteHTML+";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">" + vendedor.FieldByName("DSNOME").AsString + "</td></tr>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #ffffff; color: #0288D1; width:100%; font-family: Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width: 50%; font-weight:bold;\">Hierarquia</td>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width: 25%; font-weight:bold;\">Qtde de KG</td>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width: 25%; font-weight:bold;\">Valor do Pedido</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>" );
                    //--- Seleciono Hierarquias 
                    hierarquia = SelecionaHierarquiasVendedor(vendedor.FieldByName("CDEQP").AsString);                    
                    // Sellers without product-group rows still get their heading table and a
                    // subtotal row. In that case only the per-group rows are skipped.
                    if (!hierarquia.IsEmpty)
                    {
                        hierarquia.First();
                        do
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family: Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"background-color: #FFFFFF; color: #010101; width: 50%;\">" + hierarquia.FieldByName("DSGRPR").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"background-color: #FFFFFF; color: #010101; width: 25%;\">" + hierarquia.FieldByName("QTDKG").AsString + "</td>"); 
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"background-color: #FFFFFF; color: #010101; width: 25%;\">" + hierarquia.FieldByName("VLPED").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>"); 
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                        } while (hierarquia.Next());                        
                    }
                    //Totaliza KG e Preço
                    Ldx_Object vlTotalKG = new Ldx_Object(hierarquia.Compute("SUM(QTDKG)",""));
                    // The subtotals come from summing the fetched table in memory, not from
                    // another query. For example, groups of 120 and 80 KG give 200 for this
                    // seller, and 200 is also added to totalKG for the footer.
                    string totKg = vlTotalKG.AsString;
                    totalKG += vlTotalKG.AsInteger;
                    Ldx_Object vlTotalPed = new Ldx_Object(hierarquia.Compute("SUM(VLPED)",""));
                    totalValor += vlTotalPed.AsDecimal;
                    string totValor = vlTotalPed.DecimalFormatCurrency().AsString;
                    //Imprimi relatório
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; background-color: #def3fa; color: #000000; font-family: Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"width: 50%; font-weight:bold;\">Total KG:</td>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\" width: 5%; font-weight:bold;\">" +totKg + "</td>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"width: 20%; font-weight:bold;\">Valor Total:</td>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\" width: 25%; font-weight:bold;\">" + totValor + "</td>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>" );
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>" );

                } while(vendedor.Next());                
                // This releases the table from the last seller's query. Each earlier table was
                // replaced when the next seller's table was selected.
                hierarquia.Dispose();

                //Rodapé do relatorio
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
                // The footer reuses the subtotal row layout with a darker background. totalValor
                // is wrapped in an Ldx_Object so it can be formatted with the configured number of
                // decimal places.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");   
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; background-color: #0b3a48; color: #ffffff; font-family: Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"width: 50%; font-weight:bold;\">Total KG:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\" width: 5%; font-weight:bold;\">" + totalKG.ToString() + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"width: 20%; font-weight:bold;\">Valor Total:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\" width: 25%; font-weight:bold;\">" + new Ldx_Object(totalValor).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            vendedor.Dispose();
        }

        /// <summary>
        /// Lists the sellers that have at least one TMVODHI row, joined to TMVSEQP for the display
        /// name. The GROUP BY on CDEQP gives one row per seller even when that seller has many
        /// TMVODHI rows.
        /// </summary>
        private Ldx_DbDataTable SelecionaVendedoresHierarquias()
        {
            #region SQL
            string sql = " SELECT HRQ.CDEQP  AS CDEQP, " +
                         "        EQP.DSNOME AS DSNOME " +
                         " FROM TMVODHI HRQ " +
                         "       INNER JOIN TMVSEQP EQP " +
                         "          ON (EQP.CDEQP = HRQ.CDEQP)" +
                         " GROUP BY HRQ.CDEQP " +
                         " ORDER BY EQP.DSNOME ";
            #endregion
            // The caller owns the returned table and must dispose it.
            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Returns the seller's TMVODHI rows, each matched to its product group on all three key
        /// columns (CDFORN, CDGRPR, CDFAM) and ordered by group description. Rows are not
        /// aggregated, so a group listed twice for the seller appears twice.
        /// </summary>
        private Ldx_DbDataTable SelecionaHierarquiasVendedor(string codVendedor)
        {
            #region SQL
            // The seller code is embedded as a SQL literal. A null code becomes an empty string,
            // and single quotes are doubled so that, for example, O'X becomes 'O''X'.
            string sql = " SELECT GRP.DSGRPR AS DSGRPR, " +
                         "        GRP.CDFORN AS CDFORN, " +
                         "        GRP.CDFAM  AS CDFAM, " +
                         "        HRQ.QTDKG  AS QTDKG, " +
                         "        HRQ.VLPED  AS VLPED " +
                         "   FROM TMVODHI HRQ " +
                         "       INNER JOIN TMVOGRPROD GRP " +
                         "          ON (GRP.CDFORN = HRQ.CDFORN AND " +
                         "              GRP.CDGRPR = HRQ.CDGRPR AND " +
                         "              GRP.CDFAM  = HRQ.CDFAM )" +
                         " WHERE HRQ.CDEQP = '"+(codVendedor ?? string.Empty).Replace("'", "''")+"'" +
                         " ORDER BY GRP.DSGRPR ";
            #endregion
            return Persistencia.Conexao.Connection.SelectTable(sql);
        }
        /// <summary>
        /// Produces the full HTML page for billing goals within a date range. The equipe value "-1"
        /// takes the all-teams branch in the team query. It returns an empty string when no goal
        /// rows match.
        /// </summary>
        public string GeraConsultaMetasFaturamento(string equipe, DateTime dataInicio, DateTime dataFim)
        {
            StringBuilder builderResumo = new StringBuilder();
            // A zero handle is passed by ref to every write call, so WriteLineHTML may replace it.
            // The same variable must therefore be reused for the whole page.
            IntPtr handle = IntPtr.Zero;

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");
            Rel_MetaFaturamentoMontaLegenda(ref builderResumo, ref handle, dataInicio, dataFim);
            Rel_MetaFaturamentoMontaEquipes(ref builderResumo, ref handle, equipe, dataInicio, dataFim);
            // The team builder clears the buffer when it finds no rows, which also erases the
            // opening tags and the legend. Because of that, a non-empty buffer here means team
            // data was written, and only then is the page closed.
            if (builderResumo.ToString() != string.Empty)
            {                
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");
            }
            return builderResumo.ToString();
        }

        /// <summary>
        /// Writes the colour legend, then the four-column header (seller, goal, achieved, trend).
        /// The header widths match the team rows written later.
        /// </summary>
        private void Rel_MetaFaturamentoMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle, DateTime dataInicio, DateTime dataFim)
        {
            Rel_MetasFaturamentoMontaLegendaCores(ref builderResumo, ref handle, dataInicio, dataFim);                        
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 25%;\">[VENDEDOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\">[META]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\">[META ATINGIDA]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\">[TENDÊNCIA]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }

        /// <summary>
        /// Writes one summary row per team, followed by that team's daily detail, and ends with a
        /// totals footer. The trend projects the achieved value over the period. If the query
        /// returns no rows, the builder clears everything written so far.
        /// </summary>
        private void Rel_MetaFaturamentoMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, DateTime dataInicio, DateTime dataFim)
        {
            // The running footer totals, summed from each team row. The trend total only gains a
            // team's projection when that team had working days.
            decimal vlMetaTotal = 0;
            decimal vlMetaAtingidaTotal = 0;
            decimal vlTendenciaTotal = 0;
            decimal vlTendencia = 0;

            #region SQL
            // Per team, this sums goal and achieved values over the range. It also returns two
            // counts: every TMVOMETAS row (NRODIAS), and the TMVOMETAS rows inside the range
            // (NRODIASTRAB). Neither count subquery filters by team.
            string sql = " SELECT EQP.DSNOME AS DSNOME," +
                         " EQP.CDEQP  AS CDEQP," +
                         " SUM(CAST(METAS.VLMETA AS FLOAT)) AS VLMETA," +
                         " SUM(CAST(METAS.VLATIN AS FLOAT)) AS VLATIN," +
                         " (SELECT COUNT(*) AS NRO FROM TMVOMETAS) AS NRODIAS," +
                         " (SELECT COUNT(*) AS NRO FROM TMVOMETAS WHERE DTMETA >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                         "    AND DTMETA <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date.AddHours(23).AddMinutes(59).AddSeconds(59)) + ") AS NRODIASTRAB" +
                         " FROM TMVOMETAS METAS " +
                         "       INNER JOIN TMVSEQP EQP " +
                         "          ON (EQP.CDEQP = METAS.CDEQP) " +
                         ((equipe != "-1") ? "  WHERE METAS.CDEQP = '" + (equipe ?? string.Empty).Replace("'", "''") + "' " : " ") +
                         "   AND METAS.DTMETA >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                         "   AND METAS.DTMETA <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date.AddHours(23).AddMinutes(59).AddSeconds(59)) +
                         " GROUP BY EQP.CDEQP" +
                         " ORDER BY EQP.DSNOME ";
            #endregion
            // Only the team code, name, sums and counts leave this query. The daily rows are
            // fetched separately for each team.
            Ldx_DbDataTable campos = Persistencia.Conexao.Connection.SelectTable(sql);
            // When the query returns rows, the do-while reads the current row before advancing, so
            // the summary row is always written ahead of the detail rows.
            if (!campos.IsEmpty)
            {
                string vlTendenciaFormatado = "-";
                do
                {
                    // A zero count of days in the range would make the division below fail. In
                    // that case the cell shows "-" and the team adds 0 to the trend total.
                    if (campos.FieldByName("NRODIASTRAB").AsInteger > 0)
                    {
                        // The achieved amount is divided by the days in the range and scaled by
                        // the total day count. For example, VLATIN 3000 over 10 days with NRODIAS
                        // 30 gives (3000 / 10) * 30 = 9000.
                        vlTendencia = (campos.FieldByName("VLATIN").AsDecimal / campos.FieldByName("NRODIASTRAB").AsInteger) * campos.FieldByName("NRODIAS").AsInteger;
                        vlTendenciaFormatado = new Ldx_Object(Convert.ToDecimal(vlTendencia)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                    }
                    else
                    {
                        vlTendencia = 0;
                        vlTendenciaFormatado = "-";
                    }
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 25%;\"font-weight:bold;\">" + campos.FieldByName("DSNOME").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + campos.FieldByName("VLMETA").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"width: 25%;\"> " + campos.FieldByName("VLATIN").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"width: 25%;\"> " + vlTendenciaFormatado + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    // These totals add up the raw decimal values, not the formatted strings, so
                    // rounding in the display does not build up across teams.
                    vlMetaTotal += campos.FieldByName("VLMETA").AsDecimal;
                    vlMetaAtingidaTotal += campos.FieldByName("VLATIN").AsDecimal;
                    vlTendenciaTotal += vlTendencia;
                    // The detail table is appended right after the team's summary row, so each
                    // team's days sit under its heading. This must happen before Next moves the
                    // cursor, because the team code is read from the current row.
                    Rel_MetasFaturamentoMontaMetas(ref builderResumo, ref handle, campos.FieldByName("CDEQP").AsString, dataInicio, dataFim);
                } while (campos.Next());

                //rodape
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 25%;\"> Valor Total: </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + new Ldx_Object(vlMetaTotal).DecimalFormatCurrency().AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + new Ldx_Object(vlMetaAtingidaTotal).DecimalFormatCurrency().AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + new Ldx_Object(vlTendenciaTotal).DecimalFormatCurrency().AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            else
            {
                // Clearing the buffer here is what makes GeraConsultaMetasFaturamento return ""
                // when nothing matches.
                builderResumo.Clear();
            }
            campos.Dispose();
        }

        /// <summary>
        /// Writes a heading row, then one row per goal date for a single team, ordered by date.
        /// Each row starts with a colour cell showing which status range the day's achievement
        /// falls in. It writes nothing when the team has no rows in the range.
        /// </summary>
        private void Rel_MetasFaturamentoMontaMetas(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, DateTime dataInicio, DateTime dataFim)
        {

            #region SQL
            // The COR subquery takes the status with the lowest IDPRIO whose PCINI–PCFIM range
            // contains VLATIN/VLMETA*100. For example, a goal of 1000 with 850 achieved is 85,
            // which matches a range of 80 to 100, and the colour comes back as "R,G,B".
            string sql = " SELECT " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTMETA") + " AS DATA," +
                         "      VLMETA AS VLMETA," +
                         "      VLATIN AS VLATIN," +
                         "      (SELECT CDRGBR || ',' || CDRGBG || ',' || CDRGBB " +
                         "        FROM TMVOMETAEST METAEST, TMVSESTAPL ESTAPL" +
                         "       WHERE " +
                         "            METAEST.CDAPL = ESTAPL.CDAPL " +
                         "            AND METAEST.CDEST = ESTAPL.CDEST " +
                         "            AND METAEST.CDAPL = '10' " +
                         "              AND DTMETA >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                         "          AND DTMETA <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date.AddHours(23).AddMinutes(59).AddSeconds(59)) +
                         "          AND METAEST.CDEST IN ('1000', '1001', '1002', '1003') " +
                         "           AND ((CAST(VLATIN AS DOUBLE)/CAST(VLMETA AS DOUBLE)) * 100.00) BETWEEN METAEST.PCINI AND METAEST.PCFIM" +
                         "       ORDER BY ESTAPL.IDPRIO " +
                         "         LIMIT 1" +
                         "      ) AS COR" +
                         "  FROM TMVOMETAS " +
                         " WHERE CDEQP =  '" + (equipe ?? string.Empty).Replace("'", "''") + "'" +
                         "    AND DTMETA >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                         "  AND DTMETA <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date.AddHours(23).AddMinutes(59).AddSeconds(59)) +
                         " ORDER BY DTMETA ";
            #endregion

            // The range end is moved to 23:59:59 of dataFim, so goals dated on the last day are
            // included whatever time dataFim carries.
            Ldx_DbDataTable campos = Persistencia.Conexao.Connection.SelectTable(sql);
            if (!campos.IsEmpty)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 1%;\"> </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\">Data</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 33%;\">Meta Dia</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">Meta Atingida</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                // The heading row above is written only once the table is known to be non-empty,
                // so a team with no days gets no empty detail header.
                do
                {
                    // White is the default when no status range matches, so that day's colour cell
                    // stays blank.
                    int valorR = 255;
                    int valorG = 255;
                    int valorB = 255;                    

                    // COR is split on commas into three decimal components. Convert.ToInt32 throws
                    // FormatException on non-numeric parts, and Color.FromArgb throws
                    // ArgumentException outside 0–255.
                    if (campos.FieldByName("COR").AsString != string.Empty)
                    {
                        string[] cor = campos.FieldByName("COR").AsString.Split(',');
                        valorR = Convert.ToInt32(cor[0]);
                        valorG = Convert.ToInt32(cor[1]);
                        valorB = Convert.ToInt32(cor[2]);
                    }                    

                   // Each component is formatted as two uppercase hex digits, so "0,128,255"
                   // becomes "0080FF" and the white default becomes "FFFFFF".
                   string corStr = Color.FromArgb(valorR,valorG,valorB).R.ToString("X2") + Color.FromArgb(valorR, valorG, valorB).G.ToString("X2") + Color.FromArgb(valorR, valorG, valorB).B.ToString("X2");
                   string corHex = "background-color:#" + corStr+";";

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\""+ corHex + "\"width: 1%;\"> </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\">" + campos.FieldByName("DATA").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 33%;\">" + campos.FieldByName("VLMETA").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">" + campos.FieldByName("VLATIN").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                } while (campos.Next());
            }
            campos.Dispose();
        }

        /// <summary>
        /// Writes the colour legend: a title row, then one row holding one swatch cell and one "De
        /// x a y%" cell per status, in IDPRIO order. Colours are decoded the same way as in the
        /// daily rows, so swatches and day colours match. It writes nothing when no statuses are
        /// configured.
        /// </summary>
        private void Rel_MetasFaturamentoMontaLegendaCores(ref StringBuilder builderResumo, ref IntPtr handle, DateTime dataInicio, DateTime dataFim)
        {
            #region SQL
            // This selects the same status rows that the daily COR subquery chooses from, but
            // without the percentage or date filters, so every configured range is listed.
            string sql = "  SELECT CDRGBR || ',' || CDRGBG || ',' || CDRGBB  AS COR, " +
                         "         METAEST.PCINI AS PCINI, " +
                         "         METAEST.PCFIM AS PCFIM " +
                         "   FROM TMVOMETAEST METAEST, TMVSESTAPL ESTAPL" +
                         "  WHERE " +
                         "        METAEST.CDAPL = ESTAPL.CDAPL " +
                         "        AND METAEST.CDEST = ESTAPL.CDEST " +
                         "        AND METAEST.CDAPL = '10' " +
                         "          AND METAEST.CDEST IN ('1000', '1001', '1002', '1003') " +
                         "   ORDER BY ESTAPL.IDPRIO  " ;
            #endregion
            // The caller's write order means this legend appears above the billing header row.
            Ldx_DbDataTable campos = Persistencia.Conexao.Connection.SelectTable(sql);
            if (!campos.IsEmpty)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 99%;\">Legenda de Cores</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                // All statuses share a single table row. Each pass adds two cells, so the legend
                // grows sideways as statuses are added.
                do
                {                                        
                    int valorR = 255;
                    int valorG = 255;
                    int valorB = 255;
                    if (campos.FieldByName("COR").AsString != string.Empty)
                    {
                        string[] cor = campos.FieldByName("COR").AsString.Split(',');
                        valorR = Convert.ToInt32(cor[0]);
                        valorG = Convert.ToInt32(cor[1]);
                        valorB = Convert.ToInt32(cor[2]);
                    }
                    // This converts RGB to hex exactly as the daily rows do. The default is
                    // likewise white when COR is empty.
                    var corStr = Color.FromArgb(valorR, valorG, valorB).R.ToString("X2") + Color.FromArgb(valorR, valorG, valorB).G.ToString("X2") + Color.FromArgb(valorR, valorG, valorB).B.ToString("X2");
                    string corHex = "background-color:#" + corStr + ";";
                    

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"" + corHex + "\"width: 1%;\"> </td>");
                    // Both range limits are shown with two decimal places using
                    // DecimalFormatMilhar, for example "De 80,00 a 100,00%" depending on how that
                    // helper formats.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 24%;\">De " + campos.FieldByName("PCINI").DecimalFormatMilhar(2).AsString + " a " + campos.FieldByName("PCFIM").DecimalFormatMilhar(2).AsString + "%</td>");
                } while (campos.Next());                
                // The row is closed once, after the loop, because every status cell was added to
                // that same row.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            campos.Dispose();
        }

        /// <summary>
        /// Produces the HTML page for group goals for a team, a month and a goal type. It follows
        /// the same pattern as GeraConsultaMetasFaturamento: open the tags, write the legend and
        /// header, write the team rows, and close the tags only if the buffer is still non-empty.
        /// </summary>
        public string GeraConsultaMetasGrupo(string equipe, int mes, int tipoMeta)
        {
            StringBuilder builderResumo = new StringBuilder();
            IntPtr handle = IntPtr.Zero;

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");
            Rel_MetaGrupoMontaLegenda(ref builderResumo, ref handle);
            Rel_MetaGrupoMontaEquipes(ref builderResumo, ref handle, equipe, mes, tipoMeta);
            // As in the billing page, an empty buffer here means the team builder found nothing.
            // The method then returns "" rather than an unclosed page.
            if (builderResumo.ToString() != string.Empty)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");
            }
            return builderResumo.ToString();
        }

        /// <summary>
        /// Writes the group-goal colour legend, then a two-column header (seller at 75% width,
        /// percentage of goal met at 25%).
        /// </summary>
        private void Rel_MetaGrupoMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            // The legend is written before the header so it sits at the top of the page, in the
            // same order used by the billing report.
            Rel_MetasGrupoMontaLegendaCores(ref builderResumo, ref handle);
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 75%;\">[VENDEDOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\">[% META CUMPRIDA]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }


    }
}
