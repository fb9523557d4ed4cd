/*
 * Builds the team-level part of a positivação report: for each requested team it runs one
 * aggregate SQL query and writes HTML table lines through MDN_GlobalVars.WriteLineHTML into the
 * shared builderResumo and handle pair. The two flags choose one of four query texts.
 * pedidosNaoFaturados widens the counted documents from TMVOCNFS alone to TMVOCNFS plus TMVSCAB
 * and TMVOCBHISTPED. desconsideraBonificacaoTroca joins TMVOCNDPGTO to drop payment conditions of
 * type 'B' or 'T'. Each result row yields a team header, column headings, the client lines written
 * by Rel_PositivacaoClientesMontaClientes for that team code, then the team's total value and
 * positivação percentage, so the order of the writes fixes the layout of the output.
 */
using System;
using System.Text;
using Persistencia;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace Modelo
{
 public partial class MD_Equipe : Persistencia.ModelBase
 {


  #region Relatório de positivação 

  /// <summary>
  /// Writes one block per team returned by the query, in DSNOME order. equipe is spliced verbatim
  /// into an IN (...) list, so the caller must pass team codes already written as SQL literals and
  /// separated by commas. dataInicio and dataFim are both cut to their date part before conversion,
  /// and every period test uses &gt;= and &lt;=, so both bounds are inclusive. exibirQtdVendas only
  /// adds a heading column here and is forwarded to the client-level method. builderResumo and
  /// handle are passed by reference so every write lands in the caller's output.
  /// </summary>
  private void Rel_PositivacaoClientesMontaEquipe(ref System.Text.StringBuilder builderResumo, ref System.IntPtr handle, 

                                                  string equipe, Boolean pedidosNaoFaturados, DateTime dataInicio, DateTime dataFim,
                                                  bool exibirQtdVendas, bool desconsideraBonificacaoTroca)
  {
   // Always replaced by one of the four branches below. All four return the same columns (DSNOME,
   // CDEQP, QTDPED, TOTAL, POS), so the rendering loop does not depend on which branch ran.
   string select = "";

   // Narrow mode: only TMVOCNFS rows, tested against the period by DTNEG, are counted and summed.
   if (!pedidosNaoFaturados)
   {
    // Joining TMVOCNDPGTO on CDCNPG lets each subquery skip documents whose payment condition has
    // IDTPCN 'B' or 'T'. Because this is an inner join, a document whose CDCNPG has no TMVOCNDPGTO
    // row is left out as well.
    if (desconsideraBonificacaoTroca)
    {
     // The outer query walks client rows joined to their team link. QTDPED and the inner SUM are
     // correlated per client, and WHERE QTDPED > 0 keeps only clients with at least one matching
     // note before GROUP BY VD.CDEQP folds them into one row per team. TOTAL is therefore the sum
     // of per-client values of active clients only. POS divides the distinct clients with a note
     // by all clients linked to the team and multiplies by 100. For example, 12 of 40 gives 12.0 /
     // 40 * 100 = 30. The CAST to FLOAT keeps that division from truncating to an integer.
     select = " SELECT EQ.DSNOME AS DSNOME, " +
              "        VD.CDEQP  AS CDEQP, " +
          
              "        (SELECT COUNT(NF.CDCL) " +
              "           FROM TMVOCNFS    NF, " +
              "                TMVOCNDPGTO CND " +
              "          WHERE NF.CDCL    = CL.CDCL " +
              "            AND NF.CDEQP   = EQ.CDEQP " +
              "            AND NF.CDCNPG  = CND.CDCNPG " +
              "            AND CND.IDTPCN NOT IN('B','T') " +
              "            AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "            AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "        ) AS QTDPED, " +

              "        SUM((SELECT SUM(NF.VLNF) " +
              "               FROM TMVOCNFS    NF, " +
              "                    TMVOCNDPGTO CND " +
              "              WHERE NF.CDCL    = CL.CDCL " +
              "                AND NF.CDEQP   = EQ.CDEQP " +
              "                AND NF.CDCNPG  = CND.CDCNPG " +
              "                AND CND.IDTPCN NOT IN('B','T') " +
              "                AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "        )) AS TOTAL, " +

              "        (CAST( " +
              "              (SELECT COUNT(DISTINCT NF.CDCL) " +
              "                 FROM TMVOCNFS    NF, " +
              "                      TMVOCNDPGTO CND " +
              "                WHERE NF.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP) " +
              "                  AND NF.CDEQP   = EQ.CDEQP " +
              "                  AND NF.CDCNPG  = CND.CDCNPG " +
              "                  AND CND.IDTPCN NOT IN('B','T') " +
              "                  AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                 AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "              ) " +
              "          AS FLOAT) / " +
              "              (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP " +
              "              ) " +
              "          * 100 " +
              "        )AS POS " + 
              " FROM TMVOCLI CL " +
              "    LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL) " +
              "    LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP) " +
              "WHERE QTDPED > 0 " +
              " AND VD.CDEQP IN (" + equipe + ") " +
              "GROUP BY VD.CDEQP " +
              "ORDER BY EQ.DSNOME ";
    }
    else
    {
     // Same shape as the branch above but without the TMVOCNDPGTO join, so every TMVOCNFS note in
     // the period counts, whatever its payment condition. A client with no notes gets a NULL
     // per-client SUM, but such clients are already removed by QTDPED > 0, and the outer SUM
     // ignores NULLs.
     select = " SELECT EQ.DSNOME AS DSNOME, " +
              "        VD.CDEQP  AS CDEQP, " +
              "        (SELECT COUNT(NF.CDCL) " +
              "           FROM TMVOCNFS NF " +
              "          WHERE NF.CDCL = CL.CDCL " +
              "            AND NF.CDEQP = EQ.CDEQP " +
              "            AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "            AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "         )AS QTDPED, " +

              "         SUM((SELECT SUM(NF.VLNF) " +
              "               FROM TMVOCNFS NF " +
              "              WHERE NF.CDCL = CL.CDCL " +
              "                AND NF.CDEQP = EQ.CDEQP " +
              "                AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "         ))AS TOTAL, " +

              "         (CAST( " +
              "              (SELECT COUNT(DISTINCT NF.CDCL) " +
              "                 FROM TMVOCNFS NF " +
              "                WHERE NF.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP) " +
              "                  AND NF.CDEQP = EQ.CDEQP " +
              "                  AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                 AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "              ) " +
              "          AS FLOAT) / " +
              "              (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP " +
              "              ) " +
              "          * 100 " +
              "        )AS POS " +

              " FROM TMVOCLI CL " +
              "    LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL) " +
              "    LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP) " +
              "WHERE QTDPED > 0 " +
              " AND VD.CDEQP IN (" + equipe + ") " +
              "GROUP BY VD.CDEQP " +
              "ORDER BY EQ.DSNOME ";
    }
   }
   else
   {
    // Broad mode: besides TMVOCNFS by DTNEG, it adds TMVSCAB rows with IDORCA = '0', dated by
    // DTFAT, and TMVOCBHISTPED rows dated by DTEMIS. Each source is matched on the same client,
    // team and inclusive period.
    if (desconsideraBonificacaoTroca)
    {
     // QTDPED is the sum of three per-client counts, and the 'B'/'T' payment filter is applied to
     // each of the three sources. In TOTAL each source's SUM is wrapped in IFNULL(..., 0.0),
     // because SUM over no rows yields NULL and NULL plus any number is NULL. Without it, a client
     // with notes but no TMVSCAB rows would add nothing. Example: notes 100.0, no TMVSCAB rows,
     // history 50.0 gives 100.0 + 0.0 + 50.0 = 150.0. The POS numerator counts team clients whose
     // three counts add up to more than zero, so a client counts once however many documents it
     // has.
     select = " SELECT EQ.DSNOME AS DSNOME, " +
              "        VD.CDEQP  AS CDEQP, " +

              "        ( " +
              "          (SELECT COUNT(NF.CDCL) " +
              "             FROM TMVOCNFS    NF, " +
              "                  TMVOCNDPGTO CND " +
              "            WHERE NF.CDCL    = CL.CDCL " +
              "              AND NF.CDEQP   = EQ.CDEQP " +
              "              AND NF.CDCNPG  = CND.CDCNPG " +
              "              AND CND.IDTPCN NOT IN('B','T') " +
              "              AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "              AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "          (SELECT COUNT(CB.CDCL) " +
              "             FROM TMVSCAB     CB, " +
              "                  TMVOCNDPGTO CND " +
              "            WHERE CB.CDCL    = CL.CDCL " +
              "              AND CB.CDEQP   = EQ.CDEQP " +
              "              AND CB.IDORCA  = '0' " +
              "              AND CB.CDCNPG  = CND.CDCNPG " +
              "              AND CND.IDTPCN NOT IN('B','T') " +
              "              AND CB.DTFAT   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "              AND CB.DTFAT   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "          (SELECT COUNT(HP.CDCL) " +
              "             FROM TMVOCBHISTPED HP, " +
              "                  TMVOCNDPGTO   CND " +
              "            WHERE HP.CDCL    = CL.CDCL " +
              "              AND HP.CDEQP   = EQ.CDEQP " +
              "              AND HP.CDCNPG  = CND.CDCNPG " +
              "              AND CND.IDTPCN NOT IN('B','T') " +
              "              AND HP.DTEMIS  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "              AND HP.DTEMIS  <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +
              "         )AS QTDPED, " +

              "         SUM((  " +
              "           (SELECT IFNULL(SUM(NF.VLNF), 0.0) " +
              "             FROM TMVOCNFS    NF, " +
              "                  TMVOCNDPGTO CND " +
              "            WHERE NF.CDCL    = CL.CDCL " +
              "              AND NF.CDEQP   = EQ.CDEQP " +
              "              AND NF.CDCNPG  = CND.CDCNPG " +
              "              AND CND.IDTPCN NOT IN('B','T') " +
              "              AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "              AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "           (SELECT IFNULL(SUM(CB.VLPED), 0.0) " +
              "              FROM TMVSCAB     CB, " +
              "                   TMVOCNDPGTO CND " +
              "             WHERE CB.CDCL    = CL.CDCL " +
              "               AND CB.CDEQP   = EQ.CDEQP " +
              "               AND CB.IDORCA  = '0' " +
              "               AND CB.CDCNPG  = CND.CDCNPG " +
              "               AND CND.IDTPCN NOT IN('B','T') " +
              "               AND CB.DTFAT   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "               AND CB.DTFAT   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "           (SELECT IFNULL(SUM(HP.VLPED), 0.0) " +
              "              FROM TMVOCBHISTPED HP, " +
              "                   TMVOCNDPGTO   CND " +
              "             WHERE HP.CDCL    = CL.CDCL " +
              "               AND HP.CDEQP   = EQ.CDEQP " +
              "               AND HP.CDCNPG  = CND.CDCNPG " +
              "               AND CND.IDTPCN NOT IN('B','T') " +
              "               AND HP.DTEMIS  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "               AND HP.DTEMIS  <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +
              "         )) AS TOTAL, " +

              "       (CAST( " +
              "              (SELECT COUNT(CL.CDCL) " +
              "                 FROM TMVOCLI CL " +
              "                WHERE CL.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP) " +
              "                  AND((SELECT COUNT(CB.CDCL) " +
              "                         FROM TMVSCAB     CB, " +
              "                              TMVOCNDPGTO CND " +
              "                        WHERE CB.CDCL    = CL.CDCL " +
              "                          AND CB.CDEQP   = EQ.CDEQP " +
              "                          AND CB.IDORCA  = '0' " +
              "                          AND CB.CDCNPG  = CND.CDCNPG " +
              "                          AND CND.IDTPCN NOT IN('B','T') " +
              "                          AND CB.DTFAT   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                          AND CB.DTFAT   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "                       ) + " +
              "                       (SELECT COUNT(NF.CDCL) " +
              "                          FROM TMVOCNFS    NF, " +
              "                               TMVOCNDPGTO CND " +
              "                         WHERE NF.CDCL    = CL.CDCL " +
              "                           AND NF.CDEQP   = EQ.CDEQP " +
              "                           AND NF.CDCNPG  = CND.CDCNPG " +
              "                           AND CND.IDTPCN NOT IN('B','T') " +
              "                           AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                           AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "                       ) + " +
              "                       (SELECT COUNT(HP.CDCL) " +
              "                          FROM TMVOCBHISTPED HP, " +
              "                               TMVOCNDPGTO   CND " +
              "                         WHERE HP.CDCL    = CL.CDCL " +
              "                           AND HP.CDEQP   = EQ.CDEQP " +
              "                           AND HP.CDCNPG  = CND.CDCNPG " +
              "                           AND CND.IDTPCN NOT IN('B','T') " +
              "                           AND HP.DTEMIS  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                           AND HP.DTEMIS  <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "                       ) " +
              "                      ) > 0 " +
              "              ) " +
              "          AS FLOAT) / " +
              "               (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP " +
              "              ) " +
              "          * 100 " +
              "        )AS POS " +

              " FROM TMVOCLI CL " +
              "    LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL) " +
              "    LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP) " +
              "WHERE QTDPED > 0 " +
              " AND VD.CDEQP IN (" + equipe + ") " +
              "GROUP BY VD.CDEQP " +
              "ORDER BY EQ.DSNOME ";
    }
    else
    {
     // Broad mode without the payment-condition filter. The three sources, the IFNULL guards and
     // the POS calculation match the branch above; only the TMVOCNDPGTO joins and the IDTPCN tests
     // are gone.
     select = " SELECT EQ.DSNOME AS DSNOME, " +
              "        VD.CDEQP  AS CDEQP, " +

              "        ( " +
              "          (SELECT COUNT(NF.CDCL) " +
              "             FROM TMVOCNFS NF " +
              "            WHERE NF.CDCL = CL.CDCL " +
              "              AND NF.CDEQP = EQ.CDEQP " +
              "              AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "              AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "          (SELECT COUNT(CB.CDCL) " +
              "             FROM TMVSCAB CB " +
              "            WHERE CB.CDCL = CL.CDCL " +
              "              AND CB.CDEQP = EQ.CDEQP " +
              "              AND CB.IDORCA = '0' " +     
              "              AND CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "              AND CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "          (SELECT COUNT(HP.CDCL) " +
              "             FROM TMVOCBHISTPED HP " +
              "            WHERE HP.CDCL = CL.CDCL " +
              "              AND HP.CDEQP = EQ.CDEQP " +
              "              AND HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "              AND HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +
              "         )AS QTDPED, " +

              "         SUM((  " +
              "           (SELECT IFNULL(SUM(NF.VLNF), 0.0) " +
              "              FROM TMVOCNFS NF " +
              "             WHERE NF.CDCL = CL.CDCL " +
              "               AND NF.CDEQP = EQ.CDEQP " +
              "               AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "               AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "           (SELECT IFNULL(SUM(CB.VLPED), 0.0) " +
              "              FROM TMVSCAB CB " +
              "             WHERE CB.CDCL = CL.CDCL " +
              "               AND CB.CDEQP = EQ.CDEQP " +
              "               AND CB.IDORCA = '0' " +   
              "               AND CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "               AND CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +

              "           + " +

              "           (SELECT IFNULL(SUM(HP.VLPED), 0.0) " +
              "              FROM TMVOCBHISTPED HP " +
              "             WHERE HP.CDCL = CL.CDCL " +
              "               AND HP.CDEQP = EQ.CDEQP " +
              "               AND HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "               AND HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "           ) " +
              "         )) AS TOTAL, " +

              "       (CAST( " +
              "              (SELECT COUNT(CL.CDCL) " +
              "                 FROM TMVOCLI CL " +
              "                WHERE CL.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP) " +
              "                  AND((SELECT COUNT(CB.CDCL) " +
              "                         FROM TMVSCAB CB " +
              "                        WHERE CB.CDCL = CL.CDCL " +
              "                          AND CB.CDEQP = EQ.CDEQP " +
              "                          AND CB.IDORCA = '0' " +
              "                          AND CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                          AND CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "                       ) + " +
              "                       (SELECT COUNT(NF.CDCL) " +
              "                          FROM TMVOCNFS NF " +
              "                         WHERE NF.CDCL = CL.CDCL " +
              "                           AND NF.CDEQP = EQ.CDEQP " +
              "                           AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                           AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "                       ) + " +
              "                       (SELECT COUNT(HP.CDCL) " +
              "                          FROM TMVOCBHISTPED HP " +
              "                         WHERE HP.CDCL = CL.CDCL " +
              "                           AND HP.CDEQP = EQ.CDEQP " +
              "                           AND HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
              "                           AND HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
              "                       ) " +
              "                      ) > 0 " +
              "              ) " +
              "          AS FLOAT) / " +
              "              (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP " +
              "              ) " +
              "          * 100 " +
              "        )AS POS " +

              " FROM TMVOCLI CL " +
              "    LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL) " +
              "    LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP) " +
              "WHERE QTDPED > 0 " +
              " AND VD.CDEQP IN (" + equipe + ") " +
              "GROUP BY VD.CDEQP " +
              "ORDER BY EQ.DSNOME ";
    }
   }

   // Runs the chosen query once. A row survives only if some client has QTDPED > 0. That needs a
   // matching EQ.CDEQP linked to that client, so the POS denominator for any returned team is at
   // least 1. Teams with no counted documents produce no row and get no block at all.
   System.Landix.Ldx_DbDataTable dsEquipe = Persistencia.Conexao.Connection.SelectTable(select);

   // This guard is needed because the do/while below reads fields before it first calls Next. On
   // an empty result nothing is written, and only the Dispose after this block runs.
   if (!dsEquipe.IsEmpty)
   {
    // The cursor starts on the first record, so the body runs for that record before Next
    // advances. The loop ends when Next returns false.
    do
    {
     // Team title bar, with the DSNOME value placed directly in the cell. The font size comes from
     // MDN_GlobalVars.SizeFonteHTML, as in every table of this block.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle,
      " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + dsEquipe.FieldByName("DSNOME").AsString + "</td>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

     // Fixed CLIENTE caption bar that sits above the column headings and the client lines.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle,
      " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">CLIENTE</td>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

     // Column headings for the client lines. The widths are percentages of the full-width table.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle,
      "  <table style=\"background-color: #F8F8F8; color: #03A9F4; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td  align=\"left\" style=\"font-weight:bold; width: 30%; \">Qtde Pedidos</td>");

	    // The Qtde Vendas heading is written only when exibirQtdVendas is true. The same flag is
	    // passed below to Rel_PositivacaoClientesMontaClientes.
	    if (exibirQtdVendas)
     {
      MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"font-weight:bold; width: 35%; \">Qtde Vendas</td>");
     }

	 // Vlr Total Pedidos heading, written in both cases as the last column.
	 MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td  align=\"right\" style=\"font-weight:bold; width: 35%; \">Vlr Total Pedidos</td>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

     // Client lines for this team are written here, between the headings and the team totals, so
     // moving this call would reorder the report. CDEQP is read as a string from the current row.
     // The date range and both flags are passed through unchanged from this method's own
     // arguments.
     Rel_PositivacaoClientesMontaClientes(ref builderResumo, ref handle, dsEquipe.FieldByName("CDEQP").AsString, pedidosNaoFaturados,
                                          dataInicio, dataFim, exibirQtdVendas, desconsideraBonificacaoTroca);

     // Footer bar for the team total, opened only after the client lines are in the builder.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle,
      " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Valor Pedidos Positivados: </td>");
     // TOTAL is the grouped per-team sum from the query, formatted by DecimalFormatCurrency.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" + dsEquipe.FieldByName("TOTAL").DecimalFormatCurrency().AsString + "</td>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

     // Darker bar holding the positivação percentage, which closes the team block.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle,
      " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Positivação: </td>");

     // POS is read as a decimal and wrapped in Ldx_Object so DecimalFormatMilhar can format it
     // with ParametrosGlobais.NumCasasDecimais decimals. The query returns only the number, so the
     // percent sign is appended here. A POS of 30 is shown as 30 with the configured decimals,
     // followed by %.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" +
       new System.Landix.Ldx_Object(dsEquipe.FieldByName("POS").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%</td>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

     // Line break separating this team's block from the next one.
     MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
    }
    while (dsEquipe.Next());
   }

   // Releases the result table after all teams are written. It also runs when the result was
   // empty, because it sits outside the IsEmpty check.
   dsEquipe.Dispose();
  }

  #endregion
 }
}
