/*
 * Builds SQL queries over order debit/credit records, team objectives and price tables, and either
 * returns the result tables or renders the debit/credit rows as HTML. Rel_DebitoCreditoMontaCorpo
 * queries one team's records in a date range and writes one HTML block per order through
 * MDN_GlobalVars.WriteLineHTML. It then writes a team totals block and adds the team's sums into
 * caller-owned running totals passed by ref. ListaDebitoCredito runs the same query shape but
 * returns the table, optionally across all teams. CarregaObjetivos reads the objectives of the
 * team in _codigo, and LoadPriceTables lists price tables under a fixed leading row. All four
 * methods run their SQL through Persistencia.Conexao.Connection.SelectTable.
 */
namespace Modelo
{
    using System;
    using System.Landix;
    using Persistencia;
    using System.Text;

    public partial class MD_Equipe : ModelBase
    {
        /// <summary>
        /// Appends one team's debit/credit section to builderResumo. builderResumo and handle are
        /// passed by ref, so whatever WriteLineHTML assigns to them carries back to the caller.
        /// VLTABTOT, VLVENDTOT and VLDIFTOT are caller-owned accumulators: each call adds this
        /// team's sums to them, so calling once per team leaves grand totals in them.
        /// </summary>
        private void Rel_DebitoCreditoMontaCorpo(ref StringBuilder builderResumo, ref IntPtr handle, ref decimal VLTABTOT, ref decimal VLVENDTOT, ref decimal VLDIFTOT, DateTime dtini,
                                                 DateTime dtfim, String cdeqp)

        {
            // Per-team sums, kept apart from the ref totals so that the summary block below shows
            // this team only.
            decimal VLTAB = 0;
            decimal VLVEND = 0;
            decimal VLDIF = 0;

            // PCDIF is sale value over table value as a percentage, rounded to two places: VLTAB
            // 200 and VLVEND 210 give ((210/200)-1)*100 = 5.00, and VLVEND 190 gives -5.00. Single
            // quotes in the team code are doubled so the code stays inside the literal, and a null
            // code becomes an empty string. The date bounds cover whole days: dtini at 15:00 on
            // the 3rd and dtfim at 10:00 on the 5th select from midnight of the 3rd up to, but not
            // including, midnight of the 6th.
            string sql = "   SELECT TMVODBCRED.CDPED AS CDPED," +
                         "          TMVOCLI.DSRAZ AS DSRAZ, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("TMVODBCRED.DTPED") + " AS DTPED," +
                         "          TMVODBCRED.VLVEND AS VLVEND, " +
                         "          TMVODBCRED.VLTAB  AS VLTAB, " +
                         "          TMVODBCRED.VLDIF  AS VLDIF, " +
                         "          ROUND((((TMVODBCRED.VLVEND / TMVODBCRED.VLTAB) -1 ) * 100 ), 2) AS PCDIF" +
                         "      FROM TMVODBCRED," +
                         "          TMVOCLI" +
                         "     WHERE TMVODBCRED.CDCL   = TMVOCLI.CDCL" +
                         "       AND TMVODBCRED.CDEQP  = '" + (cdeqp ?? "").Replace("'", "''") + "'" +
                         "       AND TMVODBCRED.DTPED >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtini.Date) +
                         "      AND TMVODBCRED.DTPED <  " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtfim.Date.AddDays(1)) +
                         " ORDER BY TMVODBCRED.CDEQP, " +
                         "          TMVODBCRED.DTPED DESC, " +
                         "          TMVOCLI.DSRAZ";

            // Runs the query with the AfterFillData_TMVODBCRED callback; the loop below reads
            // fields from the table's current row.
            Ldx_DbDataTable Tabela = Persistencia.Conexao.Connection.SelectTable(sql, "TMVODBCRED", AfterFillData_TMVODBCRED);

            // The do-while runs its body before testing Next(), so this check keeps an empty
            // result from rendering a block for a row that does not exist. The summary below still
            // renders, showing zero totals.
            if (!Tabela.IsEmpty)
            {
                do
                {

                    // Sums are taken from the same row that is rendered, so the totals cover
                    // exactly the rows written.
                    VLTAB += Tabela.FieldByName("VLTAB").AsDecimal;
                    VLVEND += Tabela.FieldByName("VLVEND").AsDecimal;
                    VLDIF += Tabela.FieldByName("VLDIF").AsDecimal;

                    // A header strip naming the order, followed by a detail table with date,
                    // client, values and percentage. Monetary values use the global number of
                    // decimal places, while the percentage is fixed at two.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Pedido: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> " +  Tabela.FieldByName("CDPED").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Data do Pedido </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">" + Tabela.FieldByName("DTPED").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Cliente: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " +  Tabela.FieldByName("DSRAZ").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Tabela: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(Tabela.FieldByName("VLTAB").AsDecimal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Venda: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(Tabela.FieldByName("VLVEND").AsDecimal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Diferença: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(Tabela.FieldByName("VLDIF").AsDecimal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Perc. Diferença: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(Tabela.FieldByName("PCDIF").AsDecimal).DecimalFormatMilhar(2).AsString + " % </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    
                } while (Tabela.Next());
            }

            // This team's sums are added into the running totals once, after all rows are
            // processed.
            VLTABTOT += VLTAB;
            VLVENDTOT += VLVEND;
            VLDIFTOT += VLDIF;
            
            // Team summary block; it prints the local sums, not the ref totals.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">" );
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\"> TOTALIZAÇÃO DA EQUIPE</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Tabela Total: </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(VLTAB).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Venda Total: </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(VLVEND).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Diferença Total: </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(VLDIF).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> % Diferença Total: </td>");
            // The percentage is recomputed from the sums rather than averaged from row
            // percentages: tables 200 and 300 with sales 210 and 285 give (495-500)/500*100 = -1.
            // A zero table total shows 0 instead of dividing by zero.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(VLTAB != 0 ? ((VLVEND - VLTAB) / VLTAB) * 100 : 0m).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "% </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // The table is released only after the summary, which no longer reads it.
            Tabela.Dispose();
        }

        /// <summary>
        /// Returns the same order records as the report method as a table. Here PCDIF is
        /// concatenated with '%', so it comes back as text rather than a number.
        /// </summary>
        public Ldx_DbDataTable ListaDebitoCredito(DateTime dtini, DateTime dtfim, String cdeqp)
        {
            string sql = "   SELECT TMVODBCRED.CDPED AS CDPED," +
                         "          TMVOCLI.DSRAZ AS DSRAZ, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("TMVODBCRED.DTPED") + " AS DTPED," +
                         "          TMVODBCRED.VLVEND AS VLVEND, " +
                         "          TMVODBCRED.VLTAB AS VLTAB, " +
                         "          TMVODBCRED.VLDIF AS VLDIF, " +
                         "          ROUND(((( TMVODBCRED.VLVEND / TMVODBCRED.VLTAB ) -1 ) * 100 ),2 ) || '%' AS PCDIF" +
                         "      FROM TMVODBCRED," +
                         "          TMVOCLI" +
                         "     WHERE TMVODBCRED.DTPED >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtini.Date) +
                         "      AND TMVODBCRED.DTPED <  " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtfim.Date.AddDays(1)) +
                         "      AND TMVODBCRED.CDCL = TMVOCLI.CDCL ";

            // A code of "-1" skips the team filter and lists every team. Any other value adds the
            // equality test, including null, which becomes an empty string.
            if (cdeqp != "-1")
                sql = sql + " AND TMVODBCRED.CDEQP = '" + (cdeqp ?? "").Replace("'", "''") + "' ";

            // The ORDER BY is appended after the optional filter so the WHERE clause stays whole.
            // Sorting by team first keeps each team's rows together when all teams are listed.
            sql = sql + " ORDER BY TMVODBCRED.CDEQP, " +
                       "          TMVODBCRED.DTPED DESC, " +
                       "          TMVOCLI.DSRAZ";

            return Persistencia.Conexao.Connection.SelectTable(sql, "TMVODBCRED", AfterFillData_TMVODBCRED);
        }
        
        /// <summary>
        /// Reads the objective rows of the team whose code is held in _codigo. COB is achieved over
        /// objective as a percentage: VLREAL 750 and VLOBJE 1000 give 75.
        /// </summary>
        public Ldx_DbDataTable CarregaObjetivos()
        {
            string sql = "SELECT CDEQP, VLOBJE, VLREAL, VLAFAT, VLPSFT, VLPSAF, VLBONU, VLDEVO, VLPRMD, VLCCOR, (VLREAL / VLOBJE) * 100 AS COB FROM TMVOOBJETIVOS WHERE CDEQP = '" + (_codigo ?? "").Replace("'", "''") + "'";

            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Lists price tables as code and description, headed by a fixed row with code '-1' and
        /// description '-'. When justSellerTables is true, inner joins keep only the tables linked
        /// to a team.
        /// </summary>
        public Ldx_DbDataTable LoadPriceTables(bool justSellerTables)
        {
            string extraSql = "";

            if (justSellerTables)
            {
                // These joins follow the LEFT JOIN, so they drop LIVRO rows. A row survives only
                // when its table is in TMVOTABEQP for a team that is also in TMVSEQPCARGA. A table
                // linked to several such teams yields repeated rows, which the UNION then merges.
                extraSql = " " +
                    @"
                                 INNER JOIN TMVOTABEQP TABEQP ON (LIVRO.CDTAB = TABEQP.CDTAB)
                                 INNER JOIN TMVSEQPCARGA EQPCARGA ON (TABEQP.CDEQP = EQPCARGA.CDEQP)";
            }

            // UNION, unlike UNION ALL, removes duplicate rows, so a table that appears in many
            // LIVRO rows is listed once. The code falls back from the price table to the book and
            // then to '-'. A table with no TMVOTABPRECO row is described as 'TABELA ' followed by
            // its code, for example 'TABELA 12'.
            string sql = @"SELECT '-1' AS  CDTAB, '-' AS DSTAB
                                UNION
                                SELECT
                                    IFNULL (TABPRECO.CDTAB , IFNULL (LIVRO.CDTAB , '-')) AS CDTAB,
                                    IFNULL (TABPRECO.CDTAB || ' ' || TABPRECO.DSTAB, 'TABELA ' || IFNULL (TABPRECO.CDTAB , IFNULL (LIVRO.CDTAB , '-'))) AS DSTAB
                                FROM TMVOLIVRO LIVRO
                                     LEFT JOIN TMVOTABPRECO TABPRECO ON (LIVRO.CDTAB = TABPRECO.CDTAB)" + extraSql;

            // Runs the query without a table name or callback, unlike the debit/credit queries.
            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

    }
}
