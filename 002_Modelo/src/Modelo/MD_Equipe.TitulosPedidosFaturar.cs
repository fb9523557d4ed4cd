/*
 * Builds SQL text for team reports and runs it through Connection. The private positivation
 * routine picks one of four query variants, then writes each returned client as HTML rows into a
 * StringBuilder. The three public selectors share one pattern. Each starts from a base SELECT and
 * adds a city join or a city filter depending on ParametrosGlobais.IdfUtilizaTabCidade. It then
 * appends filters where "-1" expands to an all-values subquery, and builds GROUP BY and ORDER BY
 * from the same groupBy string. Each returns its table through the AfterFillData_DATA callback.
 */
using System;
using System.Landix;
using System.Text;
using Persistencia;
using static Persistencia.Conexao;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {

        /// <summary>
        /// Writes one header band and one detail band per client of the team that had activity
        /// between dataInicio and dataFim, then a footer with the client count. The two flags pick
        /// the SQL. pedidosNaoFaturados adds two more order sources to the counts and sums.
        /// desconsideraBonificacaoTroca drops documents whose payment condition has IDTPCN 'B' or
        /// 'T'. builderResumo and handle are passed by ref straight through to every
        /// MDN_GlobalVars.WriteLineHTML call.
        /// </summary>
        private void Rel_PositivacaoClientesMontaClientes(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, bool pedidosNaoFaturados, DateTime dataInicio, DateTime dataFim, bool exibirQtdVendas, bool desconsideraBonificacaoTroca)
        {

            // Each of the four branches below assigns comando, so it is never run empty.
            string comando = "";
            // Doubles single quotes because equipe is placed inside a quoted SQL literal in every
            // variant; a null equipe stays null and concatenates as an empty string.
            equipe = equipe?.Replace("'", "''");

            // Without pedidosNaoFaturados, counts, quantities and totals come only from TMVOCNFS
            // filtered on DTNEG.
            if (!pedidosNaoFaturados)
            {
                // The exclusion works by joining each source to TMVOCNDPGTO on CDCNPG and keeping
                // only IDTPCN outside 'B' and 'T'.
                if (desconsideraBonificacaoTroca)
                {
                    // QTDPED is a correlated count per client, and WHERE QTDPED > 0 drops clients
                    // without documents in the range. Both date bounds pass through .Date and
                    // compare inclusively. With exibirQtdVendas false, QTVEND is the literal '-'
                    // and no item subquery runs.
                    comando = " SELECT CL.CDCL   AS CDCL,                            CL.DSRAZ  AS DSRAZ,                            (SELECT COUNT(NF.CDCL)                        FROM TMVOCNFS    NF,                             TMVOCNDPGTO CND                        WHERE NF.CDCL    = CL.CDCL                     AND NF.CDEQP   = EQ.CDEQP                    AND NF.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND NF.DTNEG   >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND NF.DTNEG   <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           ) AS QTDPED, " + (exibirQtdVendas ? "        (SELECT SUM(IT.QTPED)           FROM TMVOITNFS IT                INNER JOIN TMVOCNFS NF                   ON (NF.CDCL   = CL.CDCL  AND                       NF.CDEQP  = EQ.CDEQP AND                       NF.CDNF   = IT.CDNF  AND                       NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                       NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")                INNER JOIN TMVOCNDPGTO CND                        ON (NF.CDCNPG = CND.CDCNPG AND                        CND.IDTPCN NOT IN('B','T'))           ) AS QTVEND, " : "'-' AS QTVEND, ") + "       (SELECT SUM(NF.VLNF)                          FROM TMVOCNFS    NF,                             TMVOCNDPGTO CND                        WHERE NF.CDCL    = CL.CDCL                     AND NF.CDEQP   = EQ.CDEQP                    AND NF.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND NF.DTNEG   >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND NF.DTNEG   <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           ) AS TOTAL  FROM TMVOCLI CL           LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL)           LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP)   WHERE QTDPED > 0    AND VD.CDEQP  = '" + equipe + "'   ORDER BY CL.DSRAZ ";
                }
                else
                {
                    // Same shape as the branch above, but with no TMVOCNDPGTO join, so documents
                    // of every payment condition count.
                    comando = " SELECT CL.CDCL   AS CDCL,                            CL.DSRAZ  AS DSRAZ,                           (SELECT COUNT(NF.CDCL)            FROM TMVOCNFS NF            WHERE NF.CDCL = CL.CDCL             AND NF.CDEQP = EQ.CDEQP             AND NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "            AND NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "          )AS QTDPED, " + (exibirQtdVendas ? "        (SELECT SUM(IT.QTPED)           FROM TMVOITNFS IT                INNER JOIN TMVOCNFS NF                   ON (NF.CDCL   = CL.CDCL  AND                       NF.CDEQP  = EQ.CDEQP AND                       NF.CDNF   = IT.CDNF  AND                       NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                       NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")           )AS QTVEND, " : "'-' AS QTVEND, ") + "        (SELECT SUM(NF.VLNF)            FROM TMVOCNFS NF           WHERE NF.CDCL = CL.CDCL             AND NF.CDEQP = EQ.CDEQP             AND NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "            AND NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "         )AS TOTAL  FROM TMVOCLI CL          LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL)          LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP)  WHERE QTDPED > 0    AND VD.CDEQP  = '" + equipe + "'  ORDER BY CL.DSRAZ ";
                }
            }
            else
            {
                if (desconsideraBonificacaoTroca)
                {
                    // Each figure is the sum of three subqueries: TMVOCNFS by DTNEG, TMVSCAB with
                    // IDORCA '0' by DTFAT, and TMVOCBHISTPED by DTEMIS. SUMs are wrapped in
                    // IFNULL(…, 0.0) so a source with no rows adds zero instead of nulling the
                    // whole sum. For example, 2 invoices, 1 open order and 0 history rows give
                    // QTDPED = 3.
                    comando = " SELECT CL.CDCL   AS CDCL,                            CL.DSRAZ  AS DSRAZ,                           (                            (SELECT COUNT(NF.CDCL)                          FROM TMVOCNFS    NF,                              TMVOCNDPGTO CND                        WHERE NF.CDCL    = CL.CDCL                     AND NF.CDEQP   = EQ.CDEQP                    AND NF.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND NF.DTNEG   >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND NF.DTNEG   <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           )                            +                            (SELECT COUNT(CB.CDCL)                          FROM TMVSCAB     CB,                              TMVOCNDPGTO CND                        WHERE CB.CDCL    = CL.CDCL                     AND CB.CDEQP   = EQ.CDEQP                    AND CB.IDORCA  = '0'                         AND CB.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND CB.DTFAT   >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND CB.DTFAT   <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           )                            +                            (SELECT COUNT(HP.CDCL)                          FROM TMVOCBHISTPED HP,                            TMVOCNDPGTO   CND                      WHERE HP.CDCL    = CL.CDCL                     AND HP.CDEQP   = EQ.CDEQP                    AND HP.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND HP.DTEMIS  >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND HP.DTEMIS  <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           )          ) AS QTDPED, " + (exibirQtdVendas ? "        (         (SELECT IFNULL(SUM(IT.QTPED), 0.0)          FROM TMVOITNFS IT                INNER JOIN TMVOCNFS NF                   ON (NF.CDCL   = CL.CDCL  AND                       NF.CDEQP  = EQ.CDEQP AND                       NF.CDNF   = IT.CDNF  AND                       NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                       NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")                INNER JOIN TMVOCNDPGTO CND                           ON (NF.CDCNPG = CND.CDCNPG AND                        CND.IDTPCN NOT IN('B','T'))          )          +          (SELECT IFNULL(SUM(IT.QTDVND), 0.0)           FROM TMVSITE IT                INNER JOIN TMVSCAB CB                   ON (CB.CDCL   = CL.CDCL  AND                       CB.CDEQP  = EQ.CDEQP AND                       CB.IDORCA = '0'      AND                       CB.CDPED  = IT.CDPED AND                       CB.DTFAT >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                       CB.DTFAT <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")                INNER JOIN TMVOCNDPGTO CND                           ON (CB.CDCNPG = CND.CDCNPG AND                        CND.IDTPCN NOT IN('B','T'))          )          +         (SELECT IFNULL(SUM(IT.QTPED), 0.0)          FROM TMVOITHISTPED IT               INNER JOIN TMVOCBHISTPED HP                  ON (HP.CDCL    = CL.CDCL  AND                      HP.CDEQP   = EQ.CDEQP AND                      HP.NUPED   = IT.NUPED AND                      HP.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                      HP.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")               INNER JOIN TMVOCNDPGTO CND                       ON (HP.CDCNPG = CND.CDCNPG AND                       CND.IDTPCN NOT IN('B','T'))          )        ) AS QTVEND, " : "'-' AS QTVEND, ") + "        (                            (SELECT IFNULL(SUM(NF.VLNF), 0.0)                FROM TMVOCNFS    NF,                              TMVOCNDPGTO CND                        WHERE NF.CDCL    = CL.CDCL                     AND NF.CDEQP   = EQ.CDEQP                    AND NF.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND NF.DTNEG   >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND NF.DTNEG   <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           )                            +                            (SELECT IFNULL(SUM(CB.VLPED), 0.0)               FROM TMVSCAB     CB,                              TMVOCNDPGTO CND                        WHERE CB.CDCL    = CL.CDCL                     AND CB.CDEQP   = EQ.CDEQP                    AND CB.IDORCA  = '0'                         AND CB.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND CB.DTFAT   >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND CB.DTFAT   <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           )                            +                            (SELECT IFNULL(SUM(HP.VLPED), 0.0)               FROM TMVOCBHISTPED HP,                            TMVOCNDPGTO   CND                      WHERE HP.CDCL    = CL.CDCL                     AND HP.CDEQP   = EQ.CDEQP                    AND HP.CDCNPG  = CND.CDCNPG                  AND CND.IDTPCN NOT IN('B','T')               AND HP.DTEMIS  >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "              AND HP.DTEMIS  <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "           )          ) AS TOTAL  FROM TMVOCLI CL          LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL)          LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP)  WHERE QTDPED > 0    AND VD.CDEQP = '" + equipe + "'  ORDER BY CL.DSRAZ ";
                }
                else
                {
                    // The three-source sum without the payment-condition exclusion. COUNT needs no
                    // IFNULL because it already yields 0 on no rows.
                    comando = " SELECT CL.CDCL   AS CDCL,                            CL.DSRAZ  AS DSRAZ,                           (                            (SELECT COUNT(NF.CDCL)               FROM TMVOCNFS NF               WHERE NF.CDCL = CL.CDCL                AND NF.CDEQP = EQ.CDEQP                AND NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "               AND NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "            )                            +                            (SELECT COUNT(CB.CDCL)               FROM TMVSCAB CB               WHERE CB.CDCL = CL.CDCL                AND CB.CDEQP = EQ.CDEQP                AND CB.IDORCA = '0'                AND CB.DTFAT >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "               AND CB.DTFAT <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "            )                            +                            (SELECT COUNT(HP.CDCL)               FROM TMVOCBHISTPED HP               WHERE HP.CDCL = CL.CDCL                AND HP.CDEQP = EQ.CDEQP                AND HP.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "               AND HP.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "            )           )AS QTDPED, " + (exibirQtdVendas ? "       (          (SELECT IFNULL(SUM(IT.QTPED), 0.0)           FROM TMVOITNFS IT                INNER JOIN TMVOCNFS NF                   ON (NF.CDCL   = CL.CDCL  AND                       NF.CDEQP  = EQ.CDEQP AND                       NF.CDNF   = IT.CDNF  AND                       NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                       NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")           )          +          (SELECT IFNULL(SUM(IT.QTDVND), 0.0)           FROM TMVSITE IT                INNER JOIN TMVSCAB CB                   ON (CB.CDCL   = CL.CDCL  AND                       CB.CDEQP  = EQ.CDEQP AND                       CB.IDORCA = '0'      AND                       CB.CDPED  = IT.CDPED AND                       CB.DTFAT >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                       CB.DTFAT <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")           )          +          (SELECT IFNULL(SUM(IT.QTPED), 0.0)           FROM TMVOITHISTPED IT                INNER JOIN TMVOCBHISTPED HP                   ON (HP.CDCL    = CL.CDCL  AND                       HP.CDEQP   = EQ.CDEQP AND                       HP.NUPED   = IT.NUPED AND                       HP.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND                       HP.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")           )        )AS QTVEND, " : "'-' AS QTVEND, ") + "         (                            (SELECT IFNULL(SUM(NF.VLNF), 0.0)               FROM TMVOCNFS NF              WHERE NF.CDCL = CL.CDCL                AND NF.CDEQP = EQ.CDEQP                AND NF.DTNEG >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "               AND NF.DTNEG <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "            )                            +                            (SELECT IFNULL(SUM(CB.VLPED), 0.0)               FROM TMVSCAB CB              WHERE CB.CDCL = CL.CDCL                AND CB.CDEQP = EQ.CDEQP                AND CB.IDORCA = '0'                AND CB.DTFAT >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "               AND CB.DTFAT <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "            )                            +                            (SELECT IFNULL(SUM(HP.VLPED), 0.0)               FROM TMVOCBHISTPED HP              WHERE HP.CDCL = CL.CDCL                AND HP.CDEQP = EQ.CDEQP                AND HP.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "               AND HP.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + "            )           ) AS TOTAL  FROM TMVOCLI CL          LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL)          LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP)  WHERE QTDPED > 0    AND VD.CDEQP = '" + equipe + "'  ORDER BY CL.DSRAZ ";
                }
            }

            // The resulting table is released by the Dispose at the end of the method.
            Ldx_DbDataTable tableVendedor = Connection.SelectTable(comando);

            // On an empty result nothing is written, not even the footer; only the Dispose below
            // runs.
            if (!tableVendedor.IsEmpty)
            {
                // The body reads the current row before Next is called, so the first row is
                // written before advancing, and the loop ends when Next returns false.
                do
                {

                    // The header band carries only the client name (DSRAZ) in bold, using the
                    // shared font size from MDN_GlobalVars.SizeFonteHTML.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + tableVendedor.FieldByName("DSRAZ").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // The detail band puts QTDPED at 30% width on the left and TOTAL at 35% on the
                    // right, with an optional centred QTVEND between them.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td  align=\"left\" style=\"font-weight:bold; width: 30%;\">" + tableVendedor.FieldByName("QTDPED").AsString + "</td>");

                    // The QTVEND cell is written only when the query computed it, so the '-'
                    // placeholder column never reaches the HTML.
                    if (exibirQtdVendas)
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"font-weight:bold; width: 35%;\">" + tableVendedor.FieldByName("QTVEND").AsString + "</td>");

                    // TOTAL goes through DecimalFormatCurrency before being read as a string.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold; width: 35%;\">" + tableVendedor.FieldByName("TOTAL").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                } while (tableVendedor.Next());

                // The footer is written once after the loop and shows RecordCount, the number of
                // rows the query returned.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Total Clientes Positivados: </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" + tableVendedor.RecordCount.ToString() + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            }

            // Runs on both the empty and the non-empty path.
            tableVendedor.Dispose();
        }

    
        /// <summary>
        /// Sums titles (TMVOTIT) due between dataInicio and dataFim for the given teams. The result
        /// is grouped by team and client, and optionally by city, client group and individual
        /// title. equipe, cidade, uf, cliente and grupoCliente are pasted into the SQL as text, so
        /// they must already be valid SQL lists or values. Unlike the other two selectors, equipe
        /// has no "-1" shortcut here.
        /// </summary>
        public Ldx_DbDataTable SelecionaTitulos(DateTime dataInicio, DateTime dataFim, string equipe, string cidade, string cliente, bool exibeTitulos, string uf, bool exibeCidade, string grupoCliente, bool exibeGrupoCliente)
        {
            // Starts as a space, and each addition begins with a comma so it can follow EQP.CDEQP
            // in GROUP BY and EQP.DSNOME in ORDER BY. With the city table, exibeCidade and
            // exibeGrupoCliente, it becomes " , CID.DSCID, CID.DSUF , CLI.CDGRCL ".
            string groupBy = " ";

            // DSGRCL reads from the group join only when exibeGrupoCliente adds that join;
            // otherwise it is an empty literal. The city columns come from TMVOCIDADE or fall back
            // to CLI.DSCIDP for all three aliases. VALOR casts each value to FLOAT before summing.
            string comando = " SELECT EQP.DSNOME AS DSNOME,                            EQP.CDEQP  AS CDEQP,                             CLI.CDCL   AS CDCL,                              CLI.DSRAZ  AS DSRAZ,                             CLI.CDGRCL AS CDGRCL, " + (exibeGrupoCliente ? "        GRCLI.DSGRCL AS DSGRCL, " : "        '' AS DSGRCL, ") + "       (TIT.NUTIT || ' ' || TIT.DSCOMP) AS NUTIT,                     " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ? "       CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, (CID.CDCID || CID.DSUF) AS CDCIDUF, " : "       CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, (CLI.DSCIDP) AS CDCIDUF, ") + "       SUM(CAST(TIT.VLTIT AS FLOAT)) AS VALOR, " + Connection.DateTimeUnixToDateTime("TIT.DTVENC") + " AS DATA  FROM TMVOTIT TIT INNER JOIN TMVSEQP EQP ON (EQP.CDEQP = TIT.CDEQP) INNER JOIN TMVOCLI CLI ON (CLI.CDCL = TIT.CDCL) " + (exibeGrupoCliente ? "INNER JOIN TMVOGRCLI GRCLI ON (GRCLI.CDGRCL = CLI.CDGRCL) " : "");
            // The city join is INNER, so clients without a matching CDCIDP/DSUFP city row drop
            // out. A specific city narrows the join inside its ON clause rather than in WHERE.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                comando += " INNER JOIN TMVOCIDADE CID     ON (CID.CDCID = CLI.CDCIDP AND         CID.DSUF  = CLI.DSUFP ";
                if (cidade != "-1")
                    comando += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;

                // Closes the ON clause opened above, whether or not the city condition was added.
                comando += ") ";
                if (exibeCidade)
                    groupBy += ", CID.DSCID, CID.DSUF ";
            }

            // Starts WHERE; every later filter is appended with AND.
            comando += "  WHERE TIT.CDEQP IN (" + equipe + ") ";
            // Without the city table, "-1" becomes a subquery of all distinct DSCIDP values, and
            // any other value is used as the IN list.
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                comando += " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                if (exibeCidade)
                    groupBy += ", CLI.DSCIDP ";
            }

            // Uses the non-short-circuit &, but both operands are plain bools, so the result is
            // the same as &&. The group filter needs a non-empty grupoCliente and
            // exibeGrupoCliente; "-1" means every group in TMVOGRCLI.
            if (grupoCliente != "" & exibeGrupoCliente)
            {
                comando += " AND CLI.CDGRCL  IN (" + (grupoCliente == "-1" ? " SELECT DISTINCT CDGRCL FROM TMVOGRCLI " : grupoCliente) + ") ";
            }

            // Grouping by CDGRCL follows exibeGrupoCliente alone, independent of whether a group
            // filter was applied.
            if (exibeGrupoCliente)
                groupBy += ", CLI.CDGRCL ";

            // An empty cliente adds no filter; "-1" adds a subquery over all clients.
            if (cliente != "")
                comando += " AND TIT.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

            // Without exibeTitulos, a client's titles collapse into one row per team, client and
            // optional city/group. For example, titles of 100, 50 and 25 give one row with VALOR
            // 175. With it, rows split per NUTIT and DTVENC.
            comando += "   AND TIT.DTVENC >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "   AND TIT.DTVENC <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                      " GROUP BY EQP.CDEQP " + groupBy + ", CLI.CDCL " + (exibeTitulos ? ", TIT.NUTIT, TIT.DTVENC " : "") +
                      " ORDER BY EQP.DSNOME " + groupBy + ", CLI.DSRAZ, CLI.CDCL, TIT.NUTIT, TIT.DTVENC ";

            // Passes the TMVOTIT table name and the AfterFillData_DATA callback shared by all
            // three selectors.
            return Connection.SelectTable(comando, "TMVOTIT", AfterFillData_DATA);
        }



        /// <summary>
        /// Sums orders from TMVOCBHISTPED by DTEMIS per team and client, optionally per city and
        /// per order. It adds filters on document type (ordem) and payment condition type
        /// (operacao), and renders DATA with DateTimeUnixToDatePadrao.
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidosFaturar(DateTime dataInicio, DateTime dataFim, string equipe, string cidade, string cliente, string operacao, string ordem, bool exibePedidos, string uf, bool exibeCidade)
        {
            string groupBy = " ";

            string comando = " SELECT EQP.DSNOME AS DSNOME,                            EQP.CDEQP  AS CDEQP,                             CLI.CDCL   AS CDCL,                              CLI.DSRAZ  AS DSRAZ,                             CLI.CDGRCL AS CDGRCL,                            CAB.NUPED  AS NUTIT,                     " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ? "       CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, (CID.CDCID || CID.DSUF) AS CDCIDUF, " : "       CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, (CLI.DSCIDP) AS CDCIDUF, ") + "       SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR, " + Connection.DateTimeUnixToDatePadrao("CAB.DTEMIS") + " AS DATA   " +
                  " FROM TMVOCBHISTPED    CAB INNER JOIN       TMVSEQP          EQP ON (EQP.CDEQP = CAB.CDEQP) INNER JOIN       TMVOCLI CLI ON (CLI.CDCL  = CAB.CDCL) ";

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                comando += " INNER JOIN TMVOCIDADE CID     ON (CID.CDCID = CLI.CDCIDP AND         CID.DSUF  = CLI.DSUFP ";
                if (cidade != "-1")
                    comando += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;

                comando += ") ";
                if (exibeCidade)
                    groupBy += ", CID.DSCID, CID.DSUF ";
            }

            // Here "-1" expands to every team code in TMVSEQP; any other value is used as the IN
            // list.
            comando += "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? " SELECT CDEQP FROM TMVSEQP " : equipe) + ") ";

            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                comando += " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                if (exibeCidade)
                    groupBy += ", CLI.DSCIDP ";
            }

            if (cliente != "")
                comando += " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

            // ordem is a single value compared with equality against CDTPDO; empty skips the
            // filter.
            if (ordem != "")
                comando += " AND CAB.CDTPDO = " + ordem + " ";

            // operacao is a list of IDTPCN codes, matched through the payment conditions that
            // carry them.
            if (operacao != "")
                comando += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + operacao + ")) ";

            // With exibePedidos, each NUPED becomes its own row; rows are ordered by DTEMIS after
            // the team, grouping and client name.
            comando += "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                       " GROUP BY EQP.CDEQP " + groupBy + ", CLI.CDCL " + (exibePedidos ? ", CAB.NUPED " : "") +
                       " ORDER BY EQP.DSNOME " + groupBy + ", CLI.DSRAZ, CAB.DTEMIS ";

            // Uses the TMVOCBHISTPED table name with the same AfterFillData_DATA callback.
            return Connection.SelectTable(comando, "TMVOCBHISTPED", AfterFillData_DATA);
        }


        /// <summary>
        /// Same structure as SelecionaPedidosFaturar, but over TMVOCNFS invoices, with no ordem
        /// filter. NUTIT is the invoice number joined to its series, and DATA uses
        /// DateTimeUnixToDateTime.
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidosFaturados(DateTime dataInicio, DateTime dataFim, string equipe, string cidade, string cliente, string operacao, bool exibePedidos, string uf, bool exibeCidade)
        {
            string groupBy = " ";

            string comando = " SELECT EQP.DSNOME AS DSNOME,                            EQP.CDEQP  AS CDEQP,                             CLI.CDCL   AS CDCL,                              CLI.DSRAZ  AS DSRAZ,                             CLI.CDGRCL AS CDGRCL,                            (CAB.NRNF || ' ' || CAB.NRSRIE)   AS NUTIT,                     " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ? "       CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, (CID.CDCID || CID.DSUF) AS CDCIDUF, " : "       CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, (CLI.DSCIDP) AS CDCIDUF, ") + "       SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR, " + Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DATA   " +
                  " FROM TMVOCNFS         CAB INNER JOIN       TMVSEQP          EQP ON (EQP.CDEQP = CAB.CDEQP) INNER JOIN       TMVOCLI CLI ON (CLI.CDCL  = CAB.CDCL) ";

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                comando += " INNER JOIN TMVOCIDADE CID     ON (CID.CDCID = CLI.CDCIDP AND         CID.DSUF  = CLI.DSUFP ";
                if (cidade != "-1")
                    comando += " AND CID.CDCID = " + cidade + " AND CID.DSUF  = " + uf;

                comando += ") ";
                if (exibeCidade)
                    groupBy += ", CID.DSCID, CID.DSUF ";
            }

            // "-1" expands to all teams, as in SelecionaPedidosFaturar.
            comando += "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? " SELECT CDEQP FROM TMVSEQP " : equipe) + ") ";

            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                comando += " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                if (exibeCidade)
                    groupBy += ", CLI.DSCIDP ";
            }

            if (cliente != "")
                comando += " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";

            // Keeps only invoices whose payment condition has one of the IDTPCN codes listed in
            // operacao.
            if (operacao != "")
                comando += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + operacao + ")) ";

            // With exibePedidos, rows split per CDNF, while the displayed NUTIT comes from NRNF
            // and NRSRIE.
            comando += "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                       " GROUP BY EQP.CDEQP " + groupBy + ", CLI.CDCL " + (exibePedidos ? ", CAB.CDNF " : "") +
                       " ORDER BY EQP.DSNOME " + groupBy + ", CLI.DSRAZ, CAB.DTEMIS ";

            // Uses the TMVOCNFS table name with the shared AfterFillData_DATA callback.
            return Connection.SelectTable(comando, "TMVOCNFS", AfterFillData_DATA);
        }

    }
}
