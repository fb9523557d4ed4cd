/*
 * Builds HTML performance reports for one team record as strings: a daily summary, a weekly
 * breakdown, a breakdown over a chosen date range, and a hierarchy header, and it also totals
 * client counts for a chart. Each public Gera… method creates a StringBuilder and a zero IntPtr
 * and passes both by reference to private Rel_ helpers, which append markup through
 * MDN_GlobalVars.WriteLineHTML; the builder's text is then returned. The weekly and date-range
 * reports first query TMVOESTATISTICA joined to TMVSEQP for the sellers that have rows, then query
 * each seller's rows and write one block per row. Each block ends with an attendance index of
 * orders divided by clients, times 100. The current-day figures come from this object's counting
 * methods and from the shared MD_GlobalVars.DataDiaVisita, which also anchors the weekly window.
 */
using System;
using System.Landix;
using System.Linq;
using Android.Locations;
using Android.Telephony;
using Android.Text;
using Persistencia;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        /// <summary>
        /// Returns the daily summary with the blue team banner included; the same block is reused
        /// without the banner inside the weekly and date-range reports.
        /// </summary>
        public string GeraDesempenhoDiarioHTML()
        {
            StringBuilder resumoBuilder = new StringBuilder();
            // The handle starts as zero and, like the builder, is passed by reference to every
            // WriteLineHTML call, so whatever that call does to either one carries over to the
            // next line written.
            IntPtr handleResumo = new IntPtr();
            this.Rel_GeraCabecalhoDesempenhoDiario(ref resumoBuilder, ref handleResumo, true);
            return resumoBuilder.ToString();
        }

        /// <summary>
        /// Appends the current-day block: an optional banner with this team's code and name, a
        /// table with the visit date, client count, order count and non-buying client count, then a
        /// shaded table with the attendance index. Callers pass false for imprimeCabecalho when
        /// they have already written a seller banner of their own.
        /// </summary>
        private void Rel_GeraCabecalhoDesempenhoDiario(ref StringBuilder builderResumo, ref IntPtr handle, bool imprimeCabecalho)
        {
            if (imprimeCabecalho)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #ffffff; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:30%;\">" + this.Codigo + " - " + this.Nome + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // All three counts are read before any row is written, so every value in the block
            // comes from the same moment; the order count is cast to decimal so that the index
            // division below is done in decimal and not in integer arithmetic.
            decimal quantidadePedidos = (decimal)this.QuantidadePedidoDescarga(true, false);
            decimal quantidadeClientesDia = this.QuantidadeClientesDiaVisita();
            decimal quantidadeClientesNaoCompraram = this.QuantidadeClientesDiaVisitaNaoCompraram();

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Data da Visita</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            // The day shown is the global visit day, not today's clock date, so it matches
            // whatever day the counting methods are based on.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + MD_GlobalVars.DataDiaVisita.ToShortDateString() + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Número de Clientes do Dia</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + quantidadeClientesDia + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Quantidade de Pedidos do Dia</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + quantidadePedidos + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Número de Clientes que não Compraram</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + quantidadeClientesNaoCompraram + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; background-color: #def3fa; color: #000000; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Índice de Atendimento (%)</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            // The index is orders divided by clients, times 100, formatted with thousands grouping
            // and NumCasasDecimais decimals; for example 12 orders over 16 clients gives 0.75 ×
            // 100 = 75. With zero clients the literal "100,00" is written instead, which also
            // keeps the division from running with a zero divisor.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + ((quantidadeClientesDia == 0) ? "100,00" : new Ldx_Object(quantidadePedidos / quantidadeClientesDia * 100.00m).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString) + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }

        /// <summary>
        /// Produces the weekly report: a banner and visit date first, then one section per seller
        /// with their stored daily rows from the last seven days.
        /// </summary>
        public string GeraDesempenhoSemanalHTML()
        {
            StringBuilder resumoBuilder = new StringBuilder();
            IntPtr handleResumo = new IntPtr();

            // The header must be appended before the body because both write into the same builder
            // in sequence.
            this.Rel_GeraCabecalhoDesempenhoSemanal(ref resumoBuilder, ref handleResumo);
            this.Rel_GeraCorpoDesempenhoSemanal(ref resumoBuilder, ref handleResumo);

            return resumoBuilder.ToString();
        }

        /// <summary>
        /// Writes the team banner followed by a one-row table holding the global visit date; unlike
        /// the daily block, it carries no counts.
        /// </summary>
        private void Rel_GeraCabecalhoDesempenhoSemanal(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #ffffff; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:30%;\">" + this.Codigo + " - " + this.Nome + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Data da Visita</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + MD_GlobalVars.DataDiaVisita.ToShortDateString() + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }

        /// <summary>
        /// Loops over the sellers returned for the weekly window; for each one it writes a banner,
        /// inserts the live daily block when the seller is this team itself, and then writes one
        /// statistics table and one index table per stored row, in date order.
        /// </summary>
        private void Rel_GeraCorpoDesempenhoSemanal(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            Ldx_DbDataTable dtVendedores = this.SelecionaVendedoresSemanal();

            // Nothing is written when no seller has rows in the window; the seller table is still
            // disposed below.
            if (!dtVendedores.IsEmpty)
            {
                // Moves the cursor to the first row so that the Eof/Next loop starts at the
                // beginning.
                dtVendedores.First();

                Ldx_DbDataTable dtEstatisticas = null;
                while (!dtVendedores.Eof)
                {
                    // The statistics for each seller are fetched inside the loop, before that
                    // seller's banner is written, using the CDEQP of the current seller row.
                    dtEstatisticas = this.SelecionaEstatisticasVendedor(dtVendedores.FieldByName("CDEQP").AsString);
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0a82a4; color: #ffffff; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">" + dtVendedores.FieldByName("CDEQP").AsString + " - " + dtVendedores.FieldByName("DSNOME").AsString + "</td></tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // When the seller row is this team, the current-day figures from the counting
                    // methods appear between the banner and the stored rows, without a second
                    // banner because false is passed.
                    if (dtVendedores.FieldByName("CDEQP").AsString == this.Codigo)
                    {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
                        this.Rel_GeraCabecalhoDesempenhoDiario(ref builderResumo, ref handle, false);
                    }

                    // A seller whose detail query returns nothing still gets a banner, but no
                    // tables follow it.
                    if (!dtEstatisticas.IsEmpty)
                    {
                        while (!dtEstatisticas.Eof)
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");

                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Data da Visita</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("DATA").AsDateTime.ToShortDateString() + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Número de Clientes do Dia</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("QTDCL").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Quantidade de Pedidos</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("QTDPED").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Número de Clientes que não Compraram</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("QTDCNV").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; background-color: #def3fa; color: #000000; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Índice de Atendimento (%)</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            // The same index rule as the daily block, applied to the stored QTDPED
                            // and QTDCL columns; with QTDCL = 0 the fixed "100,00" is written, and
                            // otherwise, for example, QTDPED 3 over QTDCL 4 gives 75.
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + ((dtEstatisticas.FieldByName("QTDCL").AsDecimal == 0) ? "100,00" : new Ldx_Object(dtEstatisticas.FieldByName("QTDPED").AsDecimal / dtEstatisticas.FieldByName("QTDCL").AsDecimal * 100.00m).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString) + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                            dtEstatisticas.Next();
                        }
                    }

                    // Advances the seller cursor only after all of that seller's rows have been
                    // written, which keeps each seller's sections together.
                    dtVendedores.Next();
                }

                dtEstatisticas.Dispose();
            }

            dtVendedores.Dispose();
        }

        /// <summary>
        /// Lists each seller that has a statistics row dated on or after seven days before the
        /// visit day, one row per CDEQP, ordered by the team name from TMVSEQP.
        /// </summary>
        private Ldx_DbDataTable SelecionaVendedoresSemanal()
        {
            string sql = "" +
            "   SELECT EST.CDEQP  AS CDEQP, " +
            "          EQP.DSNOME AS DSNOME " +
            "     FROM TMVOESTATISTICA EST INNER JOIN " +
            "          TMVSEQP         EQP ON (EQP.CDEQP = EST.CDEQP) " +
            "    WHERE EST.DTVIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(MD_GlobalVars.DataDiaVisita.Date.AddDays(-7)) +
            " GROUP BY EST.CDEQP " +
            " ORDER BY EQP.DSNOME ";

            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Fetches one seller's statistics rows from the same seven-day window, oldest first, with
        /// DTVIS converted back into a date column named DATA.
        /// </summary>
        private Ldx_DbDataTable SelecionaEstatisticasVendedor(string codVendedor)
        {
            string sql = "" +
            "   SELECT EST.QTDCL  AS QTDCL, " +
            "           EST.QTDPED AS QTDPED, " +
            "          EST.QTDCNV AS QTDCNV, " +
            Persistencia.Conexao.Connection.DateTimeUnixToDateTime("EST.DTVIS") + " AS DATA " +
            "     FROM TMVOESTATISTICA EST " +
            "    WHERE EST.CDEQP = '" + (codVendedor ?? "").Replace("'", "''") + "' " +
            "      AND EST.DTVIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(MD_GlobalVars.DataDiaVisita.Date.AddDays(-7)) +
            " ORDER BY EST.DTVIS ";
            // The query is run with this object's AfterFillData_DATA handler passed alongside it,
            // unlike the seller query, which passes only the SQL.
            return Persistencia.Conexao.Connection.SelectTable(sql, "", this.AfterFillData_DATA);
        }

        /// <summary>
        /// Builds the report for an explicit date range and team filter, with no top banner; the
        /// body alone makes up the result.
        /// </summary>
        public string GeraDesempenhoVisitaslHTML(DateTime dataInicio, DateTime dataFim, string equipe)
        {
            StringBuilder resumoBuilder = new StringBuilder();
            IntPtr handleResumo = new IntPtr();

            this.Rel_GeraCorpoDesempenhoVisitas(ref resumoBuilder, ref handleResumo, dataInicio, dataFim, equipe);

            return resumoBuilder.ToString();
        }

        /// <summary>
        /// Follows the same per-seller layout as the weekly body, but the seller list and each
        /// seller's rows are limited to dataInicio through dataFim and to the teams in equipe.
        /// </summary>
        private void Rel_GeraCorpoDesempenhoVisitas(ref StringBuilder builderResumo, ref IntPtr handle, DateTime dataInicio, DateTime dataFim, string equipe)
        {
            Ldx_DbDataTable dtVendedores = this.SelecionaVendedoresDesempenhoVisitas(dataInicio, dataFim, equipe);

            if (!dtVendedores.IsEmpty)
            {
                dtVendedores.First();

                Ldx_DbDataTable dtEstatisticas = null;
                while (!dtVendedores.Eof)
                {
                    // Each seller's rows are filtered by the same dates that selected the seller
                    // list, so every banner written has at least the rows that caused it to be
                    // listed.
                    dtEstatisticas = this.SelecionaEstatisticasVendedorDesempenhoVisita(dataInicio, dataFim, dtVendedores.FieldByName("CDEQP").AsString);
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0a82a4; color: #ffffff; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">" + dtVendedores.FieldByName("CDEQP").AsString + " - " + dtVendedores.FieldByName("DSNOME").AsString + "</td></tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // This team's live daily block is inserted whenever it appears among the
                    // sellers, even when the chosen range does not include the global visit day.
                    if (dtVendedores.FieldByName("CDEQP").AsString == this.Codigo)
                    {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
                        this.Rel_GeraCabecalhoDesempenhoDiario(ref builderResumo, ref handle, false);
                    }

                    if (!dtEstatisticas.IsEmpty)
                    {
                        while (!dtEstatisticas.Eof)
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");

                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Data da Visita</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("DATA").AsDateTime.ToShortDateString() + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Número de Clientes do Dia</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("QTDCL").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Quantidade de Pedidos</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("QTDPED").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Número de Clientes que não Compraram</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + dtEstatisticas.FieldByName("QTDCNV").AsString + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; background-color: #def3fa; color: #000000; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold;\">Índice de Atendimento (%)</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            // Same index rule as the other blocks: QTDCL = 0 writes "100,00",
                            // otherwise QTDPED / QTDCL × 100 is formatted with the configured
                            // decimal places.
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>" + ((dtEstatisticas.FieldByName("QTDCL").AsDecimal == 0) ? "100,00" : new Ldx_Object(dtEstatisticas.FieldByName("QTDPED").AsDecimal / dtEstatisticas.FieldByName("QTDCL").AsDecimal * 100.00m).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString) + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                            dtEstatisticas.Next();
                        }
                    }

                    dtVendedores.Next();
                }

                dtEstatisticas.Dispose();
            }

            dtVendedores.Dispose();
        }

        /// <summary>
        /// Lists the sellers with statistics rows between the two dates that also pass the team
        /// filter, one row per CDEQP, ordered by team name.
        /// </summary>
        private Ldx_DbDataTable SelecionaVendedoresDesempenhoVisitas(DateTime dataInicio, DateTime dataFim, string equipe)
        {
            string sql = "" +
            "   SELECT EST.CDEQP  AS CDEQP, " +
            "          EQP.DSNOME AS DSNOME " +
            "     FROM TMVOESTATISTICA EST INNER JOIN " +
            "          TMVSEQP         EQP ON (EQP.CDEQP = EST.CDEQP) ";
            // An equipe value of "-1" is replaced by a subquery over every code in TMVSEQP; any
            // other value is turned into a quoted list by MontaListaEquipes.
            sql += " WHERE EST.CDEQP IN (" + ((equipe == "-1") ? " SELECT CDEQP FROM TMVSEQP " : MontaListaEquipes(equipe)) + ") ";
            // Both bounds use only the date part and both comparisons are inclusive, so a range
            // with the same start and end day selects rows stored for that single converted day
            // value.
            sql += " AND EST.DTVIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND EST.DTVIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                   " GROUP BY EST.CDEQP " +
                   " ORDER BY EQP.DSNOME ";

            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// The equipe parameter here holds a single seller code taken from the seller list, and it
        /// is quoted and escaped the same way as in the weekly query.
        /// </summary>
        private Ldx_DbDataTable SelecionaEstatisticasVendedorDesempenhoVisita(DateTime dataInicio, DateTime dataFim, string equipe)
        {
            string sql = "" +
            "SELECT EST.QTDCL  AS QTDCL, " +
            "       EST.QTDPED AS QTDPED, " +
            "       EST.QTDCNV AS QTDCNV, " +
            Persistencia.Conexao.Connection.DateTimeUnixToDateTime("EST.DTVIS") + " AS DATA " +
            "  FROM TMVOESTATISTICA EST " +
            " WHERE EST.CDEQP = '" + (equipe ?? "").Replace("'", "''") + "' " +
            "   AND EST.DTVIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " " +
            "   AND EST.DTVIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
            " ORDER BY EST.DTVIS ";
            return Persistencia.Conexao.Connection.SelectTable(sql, "", this.AfterFillData_DATA);
        }

        /// <summary>
        /// Fills the three ref totals for a chart from the summed client and non-buying client
        /// counts over the range and team filter; the outputs keep their incoming values when the
        /// query returns no row.
        /// </summary>
        public void CalculaEstatisticasVendedorDesempenhoVisitaGerarGrafico(ref int totalClientes, ref int totalClientesVisitados, ref int totalClientesNaoVisitados, DateTime dataInicio, DateTime dataFim, string equipe)
        {
            string sql = "" +
            "SELECT SUM(EST.QTDCL)  AS TOTQTDCL, " +
            "       SUM(EST.QTDCNV) AS TOTQTDCNV " +
            "  FROM TMVOESTATISTICA EST ";
            // Uses the same "-1" rule and the same team list as the seller query, so the chart
            // totals cover the same set of teams as the date-range report.
            sql += " WHERE EST.CDEQP IN (" + ((equipe == "-1") ? " SELECT CDEQP FROM TMVSEQP " : MontaListaEquipes(equipe)) + ") ";
            sql += "   AND EST.DTVIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                   "   AND EST.DTVIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date);
            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);

            // A SUM query without GROUP BY yields one row, so only the first row is read.
            if(!dt.IsEmpty)
            {
                totalClientes = dt.FieldByName("TOTQTDCL").AsInteger;
                totalClientesNaoVisitados = dt.FieldByName("TOTQTDCNV").AsInteger;
                // The third total is derived rather than queried: for example 40 clients with 6
                // that did not buy gives 34.
                totalClientesVisitados = totalClientes - totalClientesNaoVisitados;
            }
            // The table is disposed whether or not it had a row.
            dt.Dispose();
        }

        /// <summary>
        /// Turns a comma-separated list of codes into a quoted SQL list for an IN clause; null
        /// becomes an empty string, which yields a single empty code ''.
        /// </summary>
        private static string MontaListaEquipes(string equipe)
        {
            // Splitting on commas keeps empty pieces, so a trailing comma adds an empty code '' to
            // the list.
            string[] codigos = (equipe ?? "").Split(',');
            for (int i = 0; i < codigos.Length; i++)
            {
                string codigo = codigos[i].Trim();
                // A piece already wrapped in single quotes has them removed and its doubled quotes
                // undone, so both A and 'A' produce the same result; a lone quote is shorter than
                // two characters and is kept as is.
                if (codigo.Length >= 2 && codigo.StartsWith("'") && codigo.EndsWith("'"))
                    codigo = codigo.Substring(1, codigo.Length - 2).Replace("''", "'");
                // Every piece is then quoted once with inner quotes doubled; for example "A, 'B',
                // C'D" becomes 'A','B','C''D'.
                codigos[i] = "'" + codigo.Replace("'", "''") + "'";
            }
            return string.Join(",", codigos);
        }

        #region Hierarquia

        /// <summary>
        /// Builds the hierarchy report: the team banner and period line, followed by the body
        /// written into the same builder.
        /// </summary>
        public string GeraDesempenhoHierarquiaHTML()
        {
            StringBuilder resumoBuilder = new StringBuilder();
            IntPtr handleResumo = new IntPtr();

            // The header is written first because the body appends after it in the shared builder.
            this.Rel_GeraCabecalhoDesempenhoHierarquia(ref resumoBuilder, ref handleResumo);
            this.Rel_GeraCorpoDesempenhoHierarquia(ref resumoBuilder, ref handleResumo);

            return resumoBuilder.ToString();
        }

        /// <summary>
        /// Writes the team banner and a one-row table giving the search period as the month and
        /// year of the global visit day.
        /// </summary>
        private void Rel_GeraCabecalhoDesempenhoHierarquia(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #ffffff; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:30%;\">" + this.Codigo + " - " + this.Nome + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            // The period is the month text returned by MesData for the visit day, a slash, and the
            // four-digit year, so the whole month of that day is named rather than a single date.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td><b>Período da Pesquisa:</b> " + MDN_GlobalVars.MesData(MD_GlobalVars.DataDiaVisita, false) + " / " + MD_GlobalVars.DataDiaVisita.Year.ToString() + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }
        #endregion
    }
}
