/*
 * Builds three HTML reports as strings: returns per team over a period, payment statement entries
 * per team, and the open titles of the logged-in user's team or of the teams it supervises. Each
 * public entry point creates a StringBuilder and an IntPtr handle. It writes a legend whose
 * bracketed labels mirror the colored row layout, runs a team query, and for each team row runs a
 * detail query that appends one colored block per record. The builder and handle go by ref through
 * every MDN_GlobalVars.WriteLineHTML call, so one report's writes share them and run strictly in
 * sequence. Text spliced into SQL literals passes through TrataTextoSql first.
 */
using System;
using Persistencia;
using System.Text;
using Landix = System.Landix;

namespace Modelo
{
    /// <summary>
    /// Classe que representa a equipe a qual o usuário pertence
    /// </summary>
    public partial class MD_Equipe : ModelBase
    {
        #region Relatório assincrono

        /// <summary>
        /// Returns an HTML fragment of returns between dataInicio and dataFim, grouped by team;
        /// unlike GeraRelCarteiraTitulosVendedorHTML, it has no HTML or BODY tags. A codEquipe of
        /// "-1" includes every team with returns in the period, and any other value restricts the
        /// report to that team. When no team matches, the result holds only the legend.
        /// </summary>
        public string GeraConsultaDevolucoes(string codEquipe, DateTime dataInicio, DateTime dataFim)
        {
            // Collects the whole report; the private methods append to it through ref and never
            // replace it.
            StringBuilder builderResumo = new StringBuilder();
            // new IntPtr() equals IntPtr.Zero; the same handle is passed by ref to every write of
            // this report, from legend to last record, so it is never reset between them.
            IntPtr handle = new IntPtr();

            // The legend goes first so it sits above the data; its colors and column widths match
            // the tables written by MontaEquipes and MontaPedidos.
            Rel_ConsultaDevolucoesMontaLegenda(ref builderResumo, ref handle);

            // The team loop writes each team header and, nested inside it, that team's returns, so
            // all output follows the team order of the query.
            Rel_ConsultaDevolucoesMontaEquipes(ref builderResumo, ref handle, codEquipe, dataInicio, dataFim);

            return builderResumo.ToString();
        }

        /// <summary>
        /// Writes five one-row tables whose colors each stand for one level of the data: #0288D1
        /// team, #03A9F4 client, #B3E5FC order and condition at 30/70, #EBF8FC type and date at
        /// 75/25, #F8F8F8 reason and value at 75/25. If a color or width changes in MontaPedidos,
        /// change it here as well so the legend still describes the rows.
        /// </summary>
        private void Rel_ConsultaDevolucoesMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle)
        {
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
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;width:30%;\">[PEDIDO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;width:70%;\">[CONDIÇÃO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #EBF8FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 75%;\">[TIPO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:25%;\">[DATA]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width:75%;\">[MOTIVO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\";width:25%;\">[VALOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // Two line breaks separate the legend from the first team block.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br><br>");
        }

        /// <summary>
        /// Lists teams with at least one return in the period, ordered by team name, and for each
        /// one writes a header and then its returns. FILTRO_DATA is built once here and handed
        /// down, so the team query and the detail query select rows with the same bounds.
        /// </summary>
        private void Rel_ConsultaDevolucoesMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, DateTime dataInicio, DateTime dataFim)
        {
            // Both bounds are inclusive and are converted with DateTimeToDateTimeUnix before being
            // compared with DTDEV. .Date drops the time of day from the parameters, so a
            // dataInicio carrying 15:30 is compared as midnight of the same day. The text starts
            // with WHERE, so later conditions are appended with AND.
            string FILTRO_DATA = " WHERE DEV.DTDEV >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                    "   AND DEV.DTDEV <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date);

            // GROUP BY DEV.CDEQP yields one row per team, and the INNER JOIN leaves out returns
            // whose team code has no TMVSEQP row. The team condition is added only when codEquipe
            // differs from "-1".
            string strCommand = " SELECT DEV.CDEQP  AS CDEQP, " +
                                "        EQP.DSNOME AS DSNOME " +
                                " FROM TMVODEV DEV " +
                                "      INNER JOIN TMVSEQP EQP " +
                                "         ON (EQP.CDEQP = DEV.CDEQP) " +
                                          FILTRO_DATA +
                                          (codEquipe != "-1" ? " AND DEV.CDEQP = '" + TrataTextoSql(codEquipe) + "' " : "") +
                                " GROUP BY DEV.CDEQP " +
                                " ORDER BY EQP.DSNOME ";

            // This team query is called without a table name or callback, unlike the detail
            // queries.
            Landix.Ldx_DbDataTable tbl = Persistencia.Conexao.Connection.SelectTable(strCommand);

            // The do/while reads the current row before calling Next, so this guard keeps an empty
            // result from being read.
            if (!tbl.IsEmpty)
            {
                do
                {
                    // Team header in the #0288D1 color used for [VENDEDOR] in the legend.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tbl.FieldByName("DSNOME").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // Passes the team code of the current row together with the same date filter,
                    // so the detail shows exactly the returns that made this team appear.
                    Rel_ConsultaDevolucoesMontaPedidos(ref builderResumo, ref handle, tbl.FieldByName("CDEQP").AsString, FILTRO_DATA);

                    // Blank space between team blocks; it is also written after the last team.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br><br>");

                } while (tbl.Next());
            }

            // Released after the loop, when every nested detail query has finished.
            tbl.Dispose();
        }

        /// <summary>
        /// Writes four colored tables per return of one team, newest first because of ORDER BY
        /// DTDEV DESC. FILTRO_DATA must begin with WHERE, because the team condition is appended
        /// with AND.
        /// </summary>
        private void Rel_ConsultaDevolucoesMontaPedidos(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, string FILTRO_DATA)
        {
            // IFNULL turns a null VLDEV into 0 so the currency formatting always gets a number.
            // DTDEV is converted through DateTimeUnixToDateTime into the DATA column used for
            // display.
            string strCommand = " SELECT DEV.CDCTRL AS CDCTRL, " +
                                "        DEV.DSRAZ AS DSRAZ, " +
                                "        DEV.DSCOND AS DSCOND, " +
                                "        DEV.DSMTDV AS DSMTDV, " +
                                "        DEV.DSTPOC AS DSTPOC, " +
                                "	       IFNULL(DEV.VLDEV, 0) AS VLDEV, " +
                                          Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DEV.DTDEV") + " AS DATA " +
                                " FROM TMVODEV DEV " +
                                "      INNER JOIN TMVSEQP EQP " +
                                "         ON (EQP.CDEQP = DEV.CDEQP) " +
                                      FILTRO_DATA +
                                "   AND DEV.CDEQP = '" + TrataTextoSql(codEquipe) + "' " +
                                " ORDER BY DEV.DTDEV DESC ";

            // Unlike the team query, this one passes the table name "TMVODEV" and
            // AfterFillData_DATA to SelectTable.
            Landix.Ldx_DbDataTable tbl = Persistencia.Conexao.Connection.SelectTable(strCommand, "TMVODEV", AfterFillData_DATA);

            // The same guard as the team loop: with no returns, nothing is written for this team
            // beyond its header.
            if (!tbl.IsEmpty)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Client row (DSRAZ) in the #03A9F4 color of the [CLIENTE] legend row.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tbl.FieldByName("DSRAZ").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // CDCTRL and DSCOND fill the 30/70 columns labelled [PEDIDO] and [CONDIÇÃO].
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;width:30%;\">" + tbl.FieldByName("CDCTRL").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;width:70%;\">" + tbl.FieldByName("DSCOND").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #EBF8FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width:75%;\">" + tbl.FieldByName("DSTPOC").AsString + "</td>");
                    // DATA goes through DateTimeToDataPadrao before AsString, so it uses the
                    // program's standard date text.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:25%;\">" + tbl.FieldByName("DATA").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // word-break: break-all lets a long reason wrap inside the 75% cell instead of
                    // widening the table.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 75%; word-break: break-all;\">" + tbl.FieldByName("DSMTDV").AsString + "</td>");
                    // Each value is formatted on its own; this report writes no per-team total,
                    // unlike the payment statement.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\";width: 25%;\">" + tbl.FieldByName("VLDEV").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                } while (tbl.Next());
            }

            // Disposed after the last row is written.
            tbl.Dispose();
        }


        /// <summary>
        /// Same shape as GeraConsultaDevolucoes, over TMVODEMONSPGTO; how dataInicio and dataFim
        /// are used depends on IdfFiltroDataDemonstrativoPgto (see MontaEquipes). A codEquipe of
        /// "-1" includes all teams. Returns a fragment without HTML or BODY tags.
        /// </summary>
        public string GeraConsultaDemonstrativoPag(string codEquipe, DateTime dataInicio, DateTime dataFim)
        {
            StringBuilder builderResumo = new StringBuilder();
            IntPtr handle = new IntPtr();

            // Legend before data, as in the returns report.
            Rel_ConsultaDemonstrativoPagMontaLegenda(ref builderResumo, ref handle);

            Rel_ConsultaDemonstrativoPagMontaEquipes(ref builderResumo, ref handle, codEquipe, dataInicio, dataFim);

            return builderResumo.ToString();
        }

        /// <summary>
        /// Writes four legend tables: team, launch date, launch description and launch value
        /// (right-aligned). The per-team total written by MontaReferencia reuses the team color and
        /// has no legend row.
        /// </summary>
        private void Rel_ConsultaDemonstrativoPagMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[VENDEDOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[DATA LANÇAMENTO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;width:75%;\">[LANÇAMENTO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\";width:100%;\">[VALOR LANÇAMENTO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br><br>");
        }

        /// <summary>
        /// Picks the date filter, lists teams with statement entries ordered by name, writes a
        /// header for each, and hands the team code and the same filter to MontaReferencia.
        /// </summary>
        private void Rel_ConsultaDemonstrativoPagMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, DateTime dataInicio, DateTime dataFim)
        {           

            // Both filters start empty; FILTRO_DATA is always replaced below, and FILTRO_VENDEDOR
            // stays empty when every team is wanted.
            string FILTRO_DATA = "";
            string FILTRO_VENDEDOR = "";


            // When the parameter is "0", DTREF must lie between both bounds, inclusive, with the
            // time of day dropped from the parameters.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroDataDemonstrativoPgto == "0")
            {
                FILTRO_DATA = " WHERE DEM.DTREF >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                        "   AND DEM.DTREF <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date);
            }
            else {
                // Any other parameter value compares only the month number of DTREF with
                // dataInicio.Month; the year and dataFim are not used. With dataInicio in March
                // the filter becomes "= 3" and matches DTREF in March of any year. STRFTIME('%m')
                // gives zero-padded text such as "03", which the CAST turns into 3 for the
                // comparison.
                FILTRO_DATA = " WHERE CAST(STRFTIME('%m', " + Persistencia.Conexao.Connection.DateTimeUnixToDate("DTREF") + ") AS INTEGER) = " + dataInicio.Month.ToString() + " ";
            }

            // Both forms of FILTRO_DATA begin with WHERE, so starting this condition with AND
            // keeps the SQL valid.
            if(codEquipe != "-1"){
                FILTRO_VENDEDOR = " AND DEM.CDEQP = '" + TrataTextoSql(codEquipe) + "' ";
            }

            // GROUP BY DEM.CDEQP gives one row per team. FILTRO_VENDEDOR applies only here; the
            // detail query gets the team code directly.
            string strCommand = " SELECT DEM.CDEQP  AS CDEQP, " +
                                "        EQP.DSNOME AS DSNOME " +
                                " FROM TMVODEMONSPGTO DEM " +
                                "      INNER JOIN TMVSEQP EQP " +
                                "         ON (EQP.CDEQP = DEM.CDEQP) " +
                                          FILTRO_DATA +
                                          FILTRO_VENDEDOR +
                                " GROUP BY DEM.CDEQP " +
                                " ORDER BY EQP.DSNOME ";
            // As in the returns report, the team query runs without a table name or callback.
            Landix.Ldx_DbDataTable tbl = Persistencia.Conexao.Connection.SelectTable(strCommand);

            if (!tbl.IsEmpty)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tbl.FieldByName("DSNOME").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // Only FILTRO_DATA is passed on; the detail query uses the team code of the
                    // current row as its own team condition.
                    Rel_ConsultaDemonstrativoPagMontaReferencia(ref builderResumo, ref handle, tbl.FieldByName("CDEQP").AsString, FILTRO_DATA);

                    // Blank space between team blocks; it is also written after the last team.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br><br>");

                } while (tbl.Next());
            }

            // Released after every team's detail has been written.
            tbl.Dispose();
        }

        /// <summary>
        /// Writes each statement entry of one team ordered by DTLANC and adds VLLANC to VLTOTAL,
        /// then writes a total table.
        /// </summary>
        private void Rel_ConsultaDemonstrativoPagMontaReferencia(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, string FILTRO_DATA)
        {
            // Local to each call, so every team's total starts at zero and nothing carries over
            // from the previous team.
            decimal VLTOTAL = 0;

            // When FILTRO_DATA is empty, WHERE is used instead of AND so the team condition still
            // forms a valid clause. IFNULL makes a null VLLANC count as 0 both in display and in
            // the total.
            string strCommand = " SELECT DEM.DSLANC AS DSLANC, " +
                                Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DEM.DTLANC") + " AS DTLANC, " +
                                Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DEM.DTREF") + " AS DTREF, " +
                                "	       IFNULL(DEM.VLLANC, 0) AS VLLANC " +
                                " FROM TMVODEMONSPGTO DEM " +
                                "      INNER JOIN TMVSEQP EQP " +
                                "         ON (EQP.CDEQP = DEM.CDEQP) " +
                                    FILTRO_DATA +
                                    (FILTRO_DATA == "" ? " WHERE " : " AND ") +
                                "       DEM.CDEQP = '" + TrataTextoSql(codEquipe) + "' " +
                                " ORDER BY DEM.DTLANC ";

            // Passes "TMVODEMONSPGTO" and AfterFillData_DATA, as the returns detail does with its
            // own table.
            Landix.Ldx_DbDataTable tbl = Persistencia.Conexao.Connection.SelectTable(strCommand, "TMVODEMONSPGTO", AfterFillData_DATA);

            if (!tbl.IsEmpty)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Entry date in the #03A9F4 color labelled [DATA LANÇAMENTO], formatted with
                    // DateTimeToDataPadrao.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tbl.FieldByName("DTLANC").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // DSLANC fills the row labelled [LANÇAMENTO].
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;width:50%;\">" + tbl.FieldByName("DSLANC").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // The value cell spans the full width, right-aligned, matching the [VALOR
                    // LANÇAMENTO] legend row.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\";width:100%;\">" + tbl.FieldByName("VLLANC").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // Added after the row is written. Entries of 150.00 and -20.00 give VLTOTAL
                    // 130.00, so negative values reduce the total.
                    VLTOTAL += tbl.FieldByName("VLLANC").AsDecimal;
                } while (tbl.Next());

                // The total table is inside the IsEmpty guard and after the loop, so it appears
                // only when the team has entries and holds the sum of all of them.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" > Total do vendedor: </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                // VLTOTAL is wrapped in Ldx_Object so it gets the same DecimalFormatCurrency text
                // as each entry.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" >" + new Landix.Ldx_Object(VLTOTAL).DecimalFormatCurrency().AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // Disposed once the total has been written.
            tbl.Dispose();
        }
        
        /// <summary>
        /// Monta o relatório HTML da carteira de títulos por vendedor
        /// </summary>
        public string GeraRelCarteiraTitulosVendedorHTML()
        {
            // Unlike the other two reports, this one takes no parameters and wraps its output in
            // HTML and BODY tags; its scope comes from MDN_GlobalVars.Usuario.Equipe.
            StringBuilder builderEquipes = new StringBuilder();
            // IntPtr.Zero to start, threaded by ref through every write of this report as in the
            // other two.
            IntPtr handle = new IntPtr();

            MDN_GlobalVars.WriteLineHTML(ref builderEquipes, ref handle, "<HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderEquipes, ref handle, "  <BODY>");

            // The legend is written inside BODY, before the team blocks.
            GeraRelCarteiraTitulosVendedorMontaLegenda(ref builderEquipes, ref handle);

            // All team blocks are written here, between the legend and the closing tags.
            GeraRelCarteiraTitulosVendedorMontaEquipes(ref builderEquipes, ref handle);

            // The closing tags come after all team blocks so that the body encloses the whole
            // report.
            MDN_GlobalVars.WriteLineHTML(ref builderEquipes, ref handle, "  </BODY>");
            MDN_GlobalVars.WriteLineHTML(ref builderEquipes, ref handle, "</HTML>");

            return builderEquipes.ToString();
        }

        /// <summary>
        /// Writes three legend tables: team name with total value, then a title row with due date,
        /// document number and value at 40/30/30, then the client name row. These tables use
        /// #303030 text on light blue, and the legend ends with a single &lt;/br&gt;.
        /// </summary>
        private void GeraRelCarteiraTitulosVendedorMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[VENDEDOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%; font-weight:bold;\">[VLR TOTAL]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:40%; font-weight:bold;\">[VENCIMENTO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:30%; font-weight:bold;\">[Nº DOCTO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:30%; font-weight:bold;\">[VALOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:33%; font-weight:bold;\">[RAZÃO SOCIAL DO CLIENTE]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </br>");
        }

        /// <summary>
        /// Queries one row per team with the summed title value, writes the name and total as a
        /// header, and passes the team code to GeraRelCarteiraTitulosVendedorMontaTitulos for that
        /// team's titles.
        /// </summary>
        private void GeraRelCarteiraTitulosVendedorMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            // For a supervisor, the teams are those returned by the subquery, CDSUP rows of
            // TMVSEQPSUP whose CDEQP is the user's code; otherwise only the user's own team. The
            // INNER JOIN on TMVOCLI leaves titles whose client has no TMVOCLI row out of the sum.
            // VLTIT is cast to FLOAT before SUM. There is no ORDER BY, so teams come in whatever
            // order the query returns.
            string strCommand = " SELECT EQP.DSNOME AS DSNOME, " +
                                "        EQP.CDEQP  AS CDEQP, " +
                                "        SUM(CAST(TIT.VLTIT AS FLOAT)) AS VALOR " +
                                " FROM TMVOTIT TIT " +
                                "      INNER JOIN TMVSEQP EQP " +
                                "         ON (EQP.CDEQP = TIT.CDEQP) " +
                                "      INNER JOIN TMVOCLI CLI " +
                                "         ON (CLI.CDCL = TIT.CDCL) " +
                                  ( MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? " WHERE EQP.CDEQP IN (SELECT CDSUP FROM TMVSEQPSUP WHERE CDEQP = '" + TrataTextoSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "') " : " WHERE EQP.CDEQP = '" + TrataTextoSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "' ") + 
                                " GROUP BY EQP.CDEQP ";

            // Called with the query text alone, like the other team queries.
            Landix.Ldx_DbDataTable tbl = Persistencia.Conexao.Connection.SelectTable(strCommand);

            // The same guard as the other loops: a user with no matching titles gets only the
            // legend between the body tags.
            if (!tbl.IsEmpty)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Team name in the #0288D1 color of the [VENDEDOR] legend row.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tbl.FieldByName("DSNOME").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // VALOR is that team's SUM, formatted with DecimalFormatCurrency under the
                    // [VLR TOTAL] legend position.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + tbl.FieldByName("VALOR").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // Titles for the team of the current row are written right below its header.
                    GeraRelCarteiraTitulosVendedorMontaTitulos(ref builderResumo, ref handle, tbl.FieldByName("CDEQP").AsString);

                    // A single line break separates teams here, where the other reports use two.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
                    
                } while (tbl.Next());
            }

            // Released after every team's titles have been written.
            tbl.Dispose();
        }

        /// <summary>
        /// Duplica as aspas simples para uso seguro do texto dentro de um literal SQL
        /// </summary>
        private static string TrataTextoSql(string valor)
        {
            // Doubles each single quote so the text stays inside one single-quoted SQL literal:
            // "D'AGUA" becomes "D''AGUA". A null input returns null, and C# string concatenation
            // turns that null into an empty string, so the filter then compares with ''.
            return valor == null ? null : valor.Replace("'", "''");
        }

        #endregion

    }
}
