/*
 * Builds a client positivity query for a set of teams over a date range, runs it on the shared
 * connection and returns the rows as a table. SelecionaPositivacaoCliente builds one SQL string in
 * a fixed order: the team and client header columns, then QTDPED, QTVEND, TOTAL and POS, then the
 * FROM, filter and ordering tail. pedidosNaoFaturados chooses whether invoices alone are counted
 * or invoices plus order headers and order history. desconsideraBonificacaoTroca chooses whether
 * every source is joined to payment conditions so that types 'B' and 'T' are dropped. The team
 * list goes through ListaValoresSql, which checks its shape and throws on a bad list before the
 * text is pasted into the IN clause.
 */
using System;
using System.Landix;

namespace Modelo
{
    public partial class MD_Equipe : Persistencia.ModelBase
    {
        /// <summary>
        /// Scans a comma-separated list and throws ArgumentException unless each item is a
        /// single-quoted string or a numeric token, with single commas between items. It returns
        /// the input unchanged rather than a rebuilt copy. For example "10, '2A', 'O''K'" passes;
        /// "10 20" throws because a second value follows without a comma; "10;20" throws on the
        /// semicolon. The exception names the parameter "vendedores", which is the argument
        /// SelecionaPositivacaoCliente passes in.
        /// </summary>
        private static string ListaValoresSql(string valores)
        {
            // Null or empty input is returned as is, with no scan and no exception.
            if (string.IsNullOrEmpty(valores))
                return valores;

            int i = 0;
            int n = valores.Length;
            // esperaValor is the scanner's whole state. True means the next non-blank character
            // must start an item; false means it must be a comma. It starts true because the list
            // must open with a value.
            bool esperaValor = true;
            // Each pass skips one blank, consumes a whole item or consumes one comma. i only
            // grows, so the loop ends once the input is used up.
            while (i < n)
            {
                char c = valores[i];
                // Whitespace is skipped in either state, so spaces around items and commas are
                // accepted, e.g. " 1 , 2 ".
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (esperaValor)
                {
                    // A quoted item is scanned up to its closing quote. Reaching the end of the
                    // string first throws, so "'abc" with no closing quote is rejected.
                    if (c == '\'')
                    {
                        i++;
                        while (true)
                        {
                            if (i >= n)
                                throw new ArgumentException("Lista de valores inválida.", "vendedores");
                            if (valores[i] == '\'')
                            {
                                // Two quotes in a row are an escaped quote inside the item: both
                                // are skipped and the item stays open. In 'O''K' the pair after O
                                // does not close the item; the final quote does.
                                if (i + 1 < n && valores[i + 1] == '\'') { i += 2; continue; }
                                // A lone quote closes the item, and i moves past it so the next
                                // pass sees what follows the string.
                                i++;
                                break;
                            }
                            i++;
                        }
                    }
                    else if ((c >= '0' && c <= '9') || c == '-' || c == '+' || c == '.')
                    {
                        // The first character, a digit, sign or dot, has already been checked.
                        // Only digits and dots are consumed after it, so for "-12.5" the sign is
                        // taken here and "12.5" by the loop below. A letter right after a number,
                        // as in "12a", ends the token, and the next pass throws because a comma is
                        // expected.
                        i++;
                        while (i < n && ((valores[i] >= '0' && valores[i] <= '9') || valores[i] == '.'))
                            i++;
                    }
                    else
                        throw new ArgumentException("Lista de valores inválida.", "vendedores");
                    // After any item the scanner requires a comma next. This is what makes two
                    // adjacent values such as "1 2" fail.
                    esperaValor = false;
                }
                else
                {
                    // Between items only a comma is allowed. Any other character, including the
                    // start of another value, throws.
                    if (c != ',')
                        throw new ArgumentException("Lista de valores inválida.", "vendedores");
                    esperaValor = true;
                    i++;
                }
            }
            // The caller's original text is returned, so the SQL receives exactly its spacing and
            // quoting.
            return valores;
        }
        /// <summary>
        /// Returns one row per client link to each team listed in vendedores, with team name, team
        /// code, client code and name, and the QTDPED, QTVEND, TOTAL and POS figures. vendedores
        /// must be a list accepted by ListaValoresSql, and it is compared with VD.CDEQP. Both dates
        /// are cut to their day by .Date and turned into literals by the connection's
        /// DateTimeToDateTimeUnix. Every range in the query is inclusive at both ends.
        /// </summary>
        public Ldx_DbDataTable SelecionaPositivacaoCliente(string vendedores, bool pedidosNaoFaturados, DateTime dataInicio, DateTime dataFim, bool qtdVendas, bool desconsideraBonificacaoTroca)
        {
            // strSql is appended in pieces whose order sets the column order. Each middle piece
            // must end with a comma. Only the last column, POS, has none, because the FROM clause
            // follows it directly.
            string strSql;
            // Without pedidosNaoFaturados, every figure in this branch comes only from invoice
            // headers (TMVOCNFS) and invoice items (TMVOITNFS), dated by NF.DTNEG.
            if (!pedidosNaoFaturados)
            {
                // The header ends with a comma, so the next append must open with a column
                // expression.
                strSql = "" +
                    " SELECT EQ.DSNOME AS DSNOME" +
                    "        ,VD.CDEQP  AS CDEQP" +
                    "        ,CL.CDCL   AS CDCL" +
                    "        ,CL.DSRAZ  AS DSRAZ," +
                    "";

                // The bonificação filter works through an inner join to TMVOCNDPGTO on CDCNPG that
                // keeps IDTPCN outside 'B' and 'T'. An invoice whose CDCNPG has no row in
                // TMVOCNDPGTO is also left out by this join.
                if (desconsideraBonificacaoTroca)//Se for desconsidera bonificação
                {
                    // QTDPED counts the client's invoices for this team in range. When qtdVendas
                    // is false, QTVEND is the literal '-', so the column set is the same either
                    // way. The QTVEND sum here has no IFNULL, so a client with no matching items
                    // gets NULL rather than 0.
                    strSql += " (SELECT COUNT(NF.CDCL) " +
                              "               FROM TMVOCNFS    NF, " +
                              "                    TMVOCNDPGTO CND " +
                              "              WHERE NF.CDCL    = CL.CDCL " +
                              "                AND NF.CDEQP   = EQ.CDEQP " +
                              "                AND NF.CDCNPG  = CND.CDCNPG " +
                              "                AND CND.IDTPCN NOT IN('B','T') " +
                              "                AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "                AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                            " ) AS QTDPED, " +
                              ((qtdVendas) ? " (SELECT SUM(IT.QTPED)" +
                                             "    FROM TMVOITNFS IT" +
                                             "         INNER JOIN TMVOCNFS NF" +
                                             "         ON (NF.CDCL   = CL.CDCL  AND" +
                                             "             NF.CDEQP  = EQ.CDEQP AND" +
                                             "             NF.CDNF   = IT.CDNF  AND" +
                                             "             NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                                             "             NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                                             "         INNER JOIN TMVOCNDPGTO CND" +
                                             "              ON (NF.CDCNPG = CND.CDCNPG AND" +
                                             "              CND.IDTPCN NOT IN('B','T'))" +
                                             " ) AS QTVEND, " : "'-' AS QTVEND, " );
                              
                    // TOTAL sums VLNF with no IFNULL, so it is NULL for a client with no
                    // qualifying invoice. POS is a team-level figure repeated on each of the
                    // team's rows. The inner CL alias hides the outer one, so it counts distinct
                    // team clients with a qualifying invoice over all clients linked to the team.
                    // For example, 10 out of 40 gives 10/40*100 = 25. The CAST to FLOAT keeps the
                    // division from truncating to an integer.
                    strSql += " (SELECT SUM(NF.VLNF) " +
                              "               FROM TMVOCNFS    NF, " +
                              "                    TMVOCNDPGTO CND " +
                              "              WHERE NF.CDCL    = CL.CDCL " +
                              "                AND NF.CDEQP   = EQ.CDEQP " +
                              "                AND NF.CDCNPG  = CND.CDCNPG " +
                              "                AND CND.IDTPCN NOT IN('B','T') " +
                              "                AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "                AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                            " ) AS TOTAL, " +

                            " (CAST( " +
                              "         (SELECT COUNT(DISTINCT NF.CDCL) " + 
                              "               FROM TMVOCNFS    NF, " + 
                              "                    TMVOCNDPGTO CND " + 
                              "              WHERE NF.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP)" + 
                              "                AND NF.CDEQP   = EQ.CDEQP " + 
                              "                AND NF.CDCNPG  = CND.CDCNPG " + 
                              "                AND CND.IDTPCN NOT IN('B','T') " +
                              "                AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "                AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                            "      )" +
                              "      AS FLOAT) " + 
                              "      / " +
                              "      (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP)" +
                              "      * 100 " +
                              " ) AS POS";
                }
                else//Se considera bonificação
                {
                    // This branch is the same as the one above, minus the TMVOCNDPGTO join. Every
                    // invoice in range counts, whatever its payment condition, and QTVEND sums all
                    // item quantities of those invoices.
                    strSql += " (SELECT COUNT(NF.CDCL) " +
                              "          FROM TMVOCNFS NF " +
                              "         WHERE NF.CDCL   = CL.CDCL " +
                              "           AND NF.CDEQP  = EQ.CDEQP " +
                              "           AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "           AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " ) AS QTDPED, " +

                              ((qtdVendas) ? " (SELECT SUM(IT.QTPED)" +
                                             "    FROM TMVOITNFS IT" +
                                             "         INNER JOIN TMVOCNFS NF" +
                                             "         ON (NF.CDCL   = CL.CDCL  AND" +
                                             "             NF.CDEQP  = EQ.CDEQP AND" +
                                             "             NF.CDNF   = IT.CDNF  AND" +
                                             "             NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                                             "             NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                                             " ) AS QTVEND, " : "'-' AS QTVEND, ");


                    // TOTAL and POS use the same formulas as the filtered branch without the
                    // payment-condition test. The POS piece ends with no comma because it is the
                    // last column before the FROM tail.
                    strSql += " (SELECT SUM(NF.VLNF) " +
                              "          FROM TMVOCNFS NF " +
                              "         WHERE NF.CDCL   = CL.CDCL " +
                              "           AND NF.CDEQP  = EQ.CDEQP " +
                              "           AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "           AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " ) AS TOTAL, " +

                              " (CAST( " +
                              "         (SELECT COUNT(DISTINCT NF.CDCL) " +
                              "             FROM TMVOCNFS NF " +
                              "            WHERE NF.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP)" +
                              "              AND NF.CDEQP  = EQ.CDEQP " +
                              "              AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + 
                              "             AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              "      )" +
                              "      AS FLOAT) " +
                              "      / " +
                              "      (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP)" +
                              "      * 100 " +
                              " ) AS POS ";
                }

                // The LEFT JOINs keep clients with no link, but the IN test on VD.CDEQP then drops
                // them, because a NULL code matches no item. A client appears once per matching
                // TMVOVDCL row. The filter on the computed QTDPED keeps only clients with at least
                // one counted invoice in range.
                strSql += "" +
                    "     FROM TMVOCLI CL" +
                    "          LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL)" +
                    "          LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP)" +
                    "    WHERE QTDPED > 0" +
                    "      AND VD.CDEQP IN (" + ListaValoresSql(vendedores) + ")" +
                    " ORDER BY EQ.DSNOME, CL.DSRAZ ";

                // The finished text runs through the shared connection's SelectTable, and the
                // resulting table is named TMVOCLI.
                return Persistencia.Conexao.Connection.SelectTable(strSql, "TMVOCLI");
            }
            else
            {
                // With pedidosNaoFaturados, each count and sum adds three sources. The first is
                // invoices by DTNEG. The second is TMVSCAB order headers with IDORCA '0', dated by
                // DTFAT. The third is TMVOCBHISTPED order history, dated by DTEMIS.
                strSql = "" +
                #region -------------- Select cabeçalho
                    " SELECT EQ.DSNOME AS DSNOME" +
                    "        ,VD.CDEQP  AS CDEQP" +
                    "        ,CL.CDCL   AS CDCL" +
                    "        ,CL.DSRAZ  AS DSRAZ," +
                    "";
                #endregion
                // Here the 'B'/'T' payment-condition join is repeated inside every source subquery
                // of every column, so all four figures leave out the same documents.
                if (desconsideraBonificacaoTroca)//Se for desconsidera bonificação
                {
                    #region-------------- Totaliza pedidos desconsiderando bonificação e troca
                    // QTDPED adds the three counts for this client and team. For example, 2
                    // invoices, 1 order header and 0 history rows give 3. The closing "AS QTDPED,"
                    // leaves the comma the next column needs.
                    strSql += "" +
                    "      (" +
                    #region ---------- Totaliza notas fiscais
                    "           (SELECT COUNT(NF.CDCL) " +
                    "                 FROM TMVOCNFS    NF, " +
                    "                      TMVOCNDPGTO CND " +
                    "                WHERE NF.CDCL    = CL.CDCL " +
                    "                  AND NF.CDEQP   = EQ.CDEQP " +
                    "                  AND NF.CDCNPG  = CND.CDCNPG " +
                    "                  AND CND.IDTPCN NOT IN('B','T') " +
                    "                  AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                  AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                    #endregion
                    #region ---------- Totaliza pedidos faturados
                    "           +" +
                    "           (SELECT COUNT(CB.CDCL) " +
                    "                 FROM TMVSCAB     CB, " +
                    "                      TMVOCNDPGTO CND " +
                    "                WHERE CB.CDCL    = CL.CDCL " +
                    "                  AND CB.CDEQP   = EQ.CDEQP" +
                    "                  AND CB.CDCNPG  = CND.CDCNPG " +
                    "                  AND CND.IDTPCN NOT IN('B','T') " +
                    "                  AND CB.IDORCA  = '0'" +
                    "                  AND CB.DTFAT   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                  AND CB.DTFAT   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                    #endregion
                    #region ---------- Totaliza pedidos não faturados
                    "           +" +
                    "           (SELECT COUNT(HP.CDCL) " +
                    "                 FROM TMVOCBHISTPED HP," +
                    "                      TMVOCNDPGTO   CND " +
                    "                WHERE HP.CDCL    = CL.CDCL " +
                    "                  AND HP.CDEQP   = EQ.CDEQP" +
                    "                  AND HP.CDCNPG  = CND.CDCNPG " +
                    "                  AND CND.IDTPCN NOT IN('B','T') " +
                    "                  AND HP.DTEMIS  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                  AND HP.DTEMIS  <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                    #endregion
                    "       )AS QTDPED, ";
                    #endregion
                    #region-------------- Totaliza venda desconsiderando bonificação e troca
                    // QTVEND adds item quantities from three joins. Invoice items use IT.QTPED
                    // through CDNF, TMVSITE uses IT.QTDVND through CDPED, and TMVOITHISTPED uses
                    // IT.QTPED through NUPED. IFNULL turns an empty source into 0.0 so that it
                    // does not make the whole sum NULL, since NULL plus a number is NULL in SQL.
                    strSql += ((qtdVendas) ? "" +
                    "      (" +
                        #region ---------- Totaliza itens das notas fiscais
                    "         (SELECT IFNULL(SUM(IT.QTPED), 0.0)" +
                    "          FROM TMVOITNFS IT" +
                    "               INNER JOIN TMVOCNFS NF" +
                    "                  ON (NF.CDCL   = CL.CDCL  AND" +
                    "                      NF.CDEQP  = EQ.CDEQP AND" +
                    "                      NF.CDNF   = IT.CDNF  AND" +
                    "                      NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                    "                      NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                    "               INNER JOIN TMVOCNDPGTO CND" +
                    "                          ON (NF.CDCNPG = CND.CDCNPG AND" +
                    "                       CND.IDTPCN NOT IN('B','T'))" +
                    "         )" +
                        #endregion
                        #region ---------- Totaliza itens dos pedidos faturados
                    "         +" +
                    "         (SELECT IFNULL(SUM(IT.QTDVND), 0.0)" +
                    "          FROM TMVSITE IT" +
                    "               INNER JOIN TMVSCAB CB" +
                    "                  ON (CB.CDCL   = CL.CDCL  AND" +
                    "                      CB.CDEQP  = EQ.CDEQP AND" +
                    "                      CB.IDORCA = '0'      AND" +
                    "                      CB.CDPED  = IT.CDPED AND" +
                    "                      CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                    "                      CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                    "               INNER JOIN TMVOCNDPGTO CND" +
                    "                          ON (CB.CDCNPG = CND.CDCNPG AND" +
                    "                       CND.IDTPCN NOT IN('B','T'))" +
                    "         )" +
                        #endregion
                        #region ---------- Totaliza itens dos pedidos não faturados
                    "         +" +
                    "         (SELECT IFNULL(SUM(IT.QTPED), 0.0)" +
                    "          FROM TMVOITHISTPED IT" +
                    "               INNER JOIN TMVOCBHISTPED HP" +
                    "                  ON (HP.CDCL    = CL.CDCL  AND" +
                    "                      HP.CDEQP   = EQ.CDEQP AND" +
                    "                      HP.NUPED   = IT.NUPED AND" +
                    "                      HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                    "                      HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                    "               INNER JOIN TMVOCNDPGTO CND" +
                    "                          ON (HP.CDCNPG = CND.CDCNPG AND" +
                    "                       CND.IDTPCN NOT IN('B','T'))" +
                    "         )" +
                        #endregion
                    "       ) AS QTVEND, " : "'-' AS QTVEND, ");
                    #endregion
                    #region ---------- Totaliza valor da venda desconsiderando bonificação e troca
                    // TOTAL adds VLNF, CB.VLPED and HP.VLPED, each wrapped in IFNULL so a client
                    // with only one kind of document still gets a number. POS is a team-level
                    // figure: it counts the team's clients for whom the three counts add up to
                    // more than zero, then divides by all clients linked to the team. For example,
                    // 3 of 12 gives 25.
                    strSql += "" +
                    "        (" +
                        #region ---------- Totaliza valor das notas fiscais
                    "           (SELECT IFNULL(SUM(NF.VLNF), 0.0)" +
                    "               FROM TMVOCNFS    NF," +
                    "                    TMVOCNDPGTO CND " +
                    "               WHERE NF.CDCL    = CL.CDCL " +
                    "                  AND NF.CDEQP   = EQ.CDEQP " +
                    "                  AND NF.CDCNPG  = CND.CDCNPG " +
                    "                  AND CND.IDTPCN NOT IN('B','T') " +
                    "                  AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                  AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                        #endregion
                        #region ---------- Totaliza valor dos pedidos faturados
                    "           +" +
                    "           (SELECT IFNULL(SUM(CB.VLPED), 0.0)" +
                    "               FROM TMVSCAB     CB," +
                    "                    TMVOCNDPGTO CND" +
                    "                WHERE CB.CDCL    = CL.CDCL " +
                    "                  AND CB.CDEQP   = EQ.CDEQP" +
                    "                  AND CB.CDCNPG  = CND.CDCNPG " +
                    "                  AND CND.IDTPCN NOT IN('B','T') " +
                    "                  AND CB.IDORCA  = '0'                      " +
                    "                  AND CB.DTFAT   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                  AND CB.DTFAT   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                        #endregion
                        #region ---------- Totaliza pedidos não faturados
                    "           +" +
                    "           (SELECT IFNULL(SUM(HP.VLPED), 0.0)" +
                    "               FROM TMVOCBHISTPED HP," +
                    "                    TMVOCNDPGTO   CND " +
                    "               WHERE HP.CDCL    = CL.CDCL " +
                    "                  AND HP.CDEQP   = EQ.CDEQP" +
                    "                  AND HP.CDCNPG  = CND.CDCNPG " +
                    "                  AND CND.IDTPCN NOT IN('B','T') " +
                    "                  AND HP.DTEMIS  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                  AND HP.DTEMIS  <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                        #endregion
                    "          ) AS TOTAL, " +

                    "       (CAST(" +
                        #region---------- Último select do POS
                        // Conta quantos clientes tem NF, pedidos faturados e pedidos caixa (não faturados nesse caso) vinculados à equipe e divide pelo número de clientes vinculados à equipe. Multiplica por 100, dessa forma temos a porcentagem dos clientes positivados pela equipe em questão
                    "              (SELECT COUNT(CL.CDCL)" +
                    "                  FROM TMVOCLI CL" +
                    "                 WHERE CL.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP)" +
                    "                   AND ((SELECT COUNT(CB.CDCL)" +
                    "                           FROM TMVSCAB     CB," +
                    "                                TMVOCNDPGTO CND" +
                    "                          WHERE CB.CDCL    = CL.CDCL" +
                    "                            AND CB.CDEQP   = EQ.CDEQP" +
                    "                            AND CB.CDCNPG  = CND.CDCNPG" +
                    "                            AND CND.IDTPCN NOT IN('B','T')" +
                    "                            AND CB.IDORCA  = '0'       " +
                    "                            AND CB.DTFAT   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                            AND CB.DTFAT   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "                        ) +" +
                    "                        (SELECT COUNT(NF.CDCL)" +
                    "                           FROM TMVOCNFS    NF," +
                    "                                TMVOCNDPGTO CND " +
                    "                          WHERE NF.CDCL    = CL.CDCL " +
                    "                            AND NF.CDEQP   = EQ.CDEQP " +
                    "                            AND NF.CDCNPG  = CND.CDCNPG " +
                    "                            AND CND.IDTPCN NOT IN('B','T') " +
                    "                            AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                            AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "                        ) +" +
                    "                        (SELECT COUNT(HP.CDCL) " +
                    "                           FROM TMVOCBHISTPED HP," +
                    "                                TMVOCNDPGTO   CND " +
                    "                          WHERE HP.CDCL    = CL.CDCL " +
                    "                            AND HP.CDEQP   = EQ.CDEQP" +
                    "                            AND HP.CDCNPG  = CND.CDCNPG " +
                    "                            AND CND.IDTPCN NOT IN('B','T') " +
                    "                            AND HP.DTEMIS  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                            AND HP.DTEMIS  <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "                       )) > 0" +
                        #endregion
                    "              )" +
                    "           AS FLOAT)" + 
                    "               /" +
                    "              (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP" +
                    "              )" +
                    "          * 100" +
                    "        ) AS POS ";
                    #endregion
                }
                else //Se considera bonificação e troca
                {
                    #region-------------- Totaliza quantidade de pedidos considerando bonificação e troca
                    // This is the same three-source QTDPED without the TMVOCNDPGTO join, so
                    // documents of any payment condition count. The IDORCA '0' test on order
                    // headers still applies.
                    strSql += "" +
                    "      (" +
                    #region ---------- Totaliza notas fiscais
                    "           (SELECT COUNT(NF.CDCL) " +
                    "              FROM TMVOCNFS NF " +
                    "             WHERE NF.CDCL = CL.CDCL " +
                    "               AND NF.CDEQP = EQ.CDEQP " +
                    "               AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "               AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                    #endregion
                    #region ---------- Totaliza pedidos faturados
                    "           +" +
                    "           (SELECT COUNT(CB.CDCL) " +
                    "              FROM TMVSCAB CB " +
                    "             WHERE CB.CDCL = CL.CDCL " +
                    "               AND CB.CDEQP = EQ.CDEQP" +
                    "               AND CB.IDORCA = '0' " +
                    "               AND CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "               AND CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                    #endregion
                    #region ---------- Totaliza pedidos não faturados
                    "           +" +
                    "           (SELECT COUNT(HP.CDCL) " +
                    "              FROM TMVOCBHISTPED HP " +
                    "             WHERE HP.CDCL = CL.CDCL " +
                    "               AND HP.CDEQP = EQ.CDEQP " +
                    "               AND HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "               AND HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                    #endregion
                    "       )AS QTDPED, ";
                    #endregion
                    #region-------------- Totaliza venda considerando bonificação e troca
                    // QTVEND adds the same three item-quantity sums, with IFNULL but with no
                    // payment-condition join. When qtdVendas is false, it again falls back to the
                    // literal '-'.
                    strSql += ((qtdVendas) ? "" +
                    "      (" +
                        #region ---------- Totaliza itens das notas fiscais
                    "         (SELECT IFNULL(SUM(IT.QTPED), 0.0)" +
                    "          FROM TMVOITNFS IT" +
                    "               INNER JOIN TMVOCNFS NF" +
                    "                  ON (NF.CDCL   = CL.CDCL  AND" +
                    "                      NF.CDEQP  = EQ.CDEQP AND" +
                    "                      NF.CDNF   = IT.CDNF  AND" +
                    "                      NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                    "                      NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                    "         )" +
                        #endregion
                        #region ---------- Totaliza itens dos pedidos faturados
                    "         +" +
                    "         (SELECT IFNULL(SUM(IT.QTDVND), 0.0)" +
                    "          FROM TMVSITE IT" +
                    "               INNER JOIN TMVSCAB CB" +
                    "                  ON (CB.CDCL   = CL.CDCL  AND" +
                    "                      CB.CDEQP  = EQ.CDEQP AND" +
                    "                      CB.IDORCA = '0'      AND" +
                    "                      CB.CDPED  = IT.CDPED AND" +
                    "                      CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                    "                      CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                    "         )" +
                        #endregion
                        #region ---------- Totaliza itens dos pedidos não faturados
                    "         +" +
                    "         (SELECT IFNULL(SUM(IT.QTPED), 0.0)" +
                    "          FROM TMVOITHISTPED IT" +
                    "               INNER JOIN TMVOCBHISTPED HP" +
                    "                  ON (HP.CDCL    = CL.CDCL  AND" +
                    "                      HP.CDEQP   = EQ.CDEQP AND" +
                    "                      HP.NUPED   = IT.NUPED AND" +
                    "                      HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND" +
                    "                      HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")" +
                    "         )" +
                        #endregion
                    "        )AS QTVEND, " : "'-' AS QTVEND, ");
                    #endregion
                    #region ---------- Totaliza valor da venda considerando bonificação e troca
                    // TOTAL and POS use the same shape as the filtered branch, minus the CND
                    // conditions. In POS, the inner CL alias hides the outer one, so the three
                    // counts test each client linked to the team, while EQ still refers to the
                    // outer row's team.
                    strSql += "" +
                    "        (" +
                        #region ---------- Totaliza valor das notas fiscais
                    "           (SELECT IFNULL(SUM(NF.VLNF), 0.0)" +
                    "              FROM TMVOCNFS NF" +
                    "             WHERE NF.CDCL = CL.CDCL " +
                    "               AND NF.CDEQP = EQ.CDEQP " +
                    "               AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "               AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                        #endregion
                        #region ---------- Totaliza valor dos pedidos faturados
                    "           +" +
                    "           (SELECT IFNULL(SUM(CB.VLPED), 0.0)" +
                    "              FROM TMVSCAB CB" +
                    "             WHERE CB.CDCL = CL.CDCL " +
                    "               AND CB.CDEQP = EQ.CDEQP" +
                    "               AND CB.IDORCA = '0' " +
                    "               AND CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "               AND CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                        #endregion
                        #region ---------- Totaliza valor dos pedidos não faturados
                    "           +" +
                    "           (SELECT IFNULL(SUM(HP.VLPED), 0.0)" +
                    "              FROM TMVOCBHISTPED HP" +
                    "             WHERE HP.CDCL = CL.CDCL " +
                    "               AND HP.CDEQP = EQ.CDEQP " +
                    "               AND HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "               AND HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "           )" +
                        #endregion
                    "          ) AS TOTAL, " +
                    "       (CAST(" +
                        #region ---------- Último select do POS
                        // Conta quantos clientes tem NF, pedidos faturados e não faturados vinculados à equipe e divide pelo número de clientes vinculados à equipe, multiplica por 100, dessa forma temos a porcentagem dos clientes positivados pela equipe em questão
                    "              (SELECT COUNT(CL.CDCL)" +
                    "                 FROM TMVOCLI CL" +
                    "                WHERE CL.CDCL IN (SELECT CL.CDCL FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP)" +
                    "                  AND((SELECT COUNT(CB.CDCL)" +
                    "                         FROM TMVSCAB CB" +
                    "                        WHERE CB.CDCL = CL.CDCL" +
                    "                          AND CB.CDEQP = EQ.CDEQP" +
                    "                          AND CB.IDORCA = '0' " +
                    "                          AND CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                          AND CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "                       ) +" +
                    "                       (SELECT COUNT(NF.CDCL)" +
                    "                          FROM TMVOCNFS NF" +
                    "                         WHERE NF.CDCL = CL.CDCL" +
                    "                           AND NF.CDEQP = EQ.CDEQP" +
                    "                           AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                           AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "                       ) +" +
                    "                       (SELECT COUNT(HP.CDCL)" +
                    "                          FROM TMVOCBHISTPED HP" +
                    "                         WHERE HP.CDCL = CL.CDCL" +
                    "                           AND HP.CDEQP = EQ.CDEQP" +
                    "                           AND HP.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                    "                           AND HP.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                    "                       )" +
                    "                      ) > 0" +
                        #endregion
                    "              )" +
                    "           AS FLOAT)" +
                    "               /" + 
                    "              (SELECT COUNT (CL.CDCL) FROM TMVOCLI CL, TMVOVDCL VD WHERE CL.CDCL = VD.CDCL AND VD.CDEQP = EQ.CDEQP" +
                    "              )" +
                    "          * 100" +
                    "        ) AS POS ";
                    #endregion
                }
                // The tail is the same as the invoice-only branch. QTDPED > 0 now means at least
                // one invoice, order header or history row in range. Rows are ordered by team name
                // and then by client name.
                strSql += "" +
                    "     FROM TMVOCLI CL" +
                    "          LEFT JOIN TMVOVDCL VD ON (VD.CDCL = CL.CDCL)" +
                    "          LEFT JOIN TMVSEQP EQ ON (EQ.CDEQP = VD.CDEQP)" +
                    "    WHERE QTDPED > 0" +                    
                    "      AND VD.CDEQP IN (" + ListaValoresSql(vendedores) + ")" +
                    " ORDER BY EQ.DSNOME, CL.DSRAZ ";

                // The query runs the same way as the other branch, so callers get the same column
                // names whichever flags they pass.
                return Persistencia.Conexao.Connection.SelectTable(strSql, "TMVOCLI");
            }

        }
    }
}
