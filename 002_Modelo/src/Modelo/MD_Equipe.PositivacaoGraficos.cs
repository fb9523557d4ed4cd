/*
 * Counts, for a team code and a date range, how many clients or products had sales and how many
 * are registered. It also renders a product summary as HTML. Each method builds SQL text by
 * splicing in the team code and the start and end dates converted by DateTimeToDateTimeUnix, then
 * runs it through Persistencia.Conexao.Connection and reads counts from the reader or table it
 * returns. The two graph methods return their counts through ref parameters.
 * GeraConsultaPositivacaoProdutos drives Rel_PositivacaoProdutosMontaEquipe, which appends markup
 * to one shared StringBuilder through MDN_GlobalVars.WriteLineHTML. The product filters by group
 * and by folder apply only when a global parameter is set and the logged user's team has
 * IdfSupervisor.
 */
using System;
using System.Text;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        /// <summary>
        /// Cálculo da Positivação para Clientes
        /// </summary>
        public void CalculaPositicacaoClientesGrafico(ref decimal totalCadastrados, ref decimal totalPositivados, ref decimal totalNaoPositivados, bool pedNaoFaturados, string vendedor, DateTime dtInicio, DateTime dtFim, bool desconsideraBonificacaoTroca)
        {
            string sSQL;

            // When desconsideraBonificacaoTroca is true, every source is inner-joined to
            // TMVOCNDPGTO on CDCNPG and rows whose IDTPCN is 'B' or 'T' are dropped. Because the
            // join is inner, rows with no matching payment condition are dropped as well. When it
            // is false, that join is left out completely.
            if (desconsideraBonificacaoTroca)
            {
                // A client counts here when a TMVOCNFS row for vendedor has DTNEG between the two
                // dates and the same client is linked to vendedor in TMVOVDCL. Both tests must
                // hold. vendedor is spliced after "=", so it must be a single code written as
                // valid SQL text.
                sSQL = " " +
                       " SELECT (SELECT COUNT(CDCL)  " +
                       "           FROM TMVOCLI " +
                       "          WHERE CDCL IN (SELECT NF.CDCL " +
                       "                           FROM TMVOCNFS    NF, " +
                       "                                TMVOVDCL    VD, " +
                       "                                TMVOCNDPGTO CND " +
                       "                           WHERE NF.CDEQP   = " + vendedor + " " +  // Considera apenas o código do vendedor quando na emissão da nf ou do orçamento.
                       "                           AND NF.CDCL    = VD.CDCL " +
                       "                           AND NF.CDCNPG  = CND.CDCNPG " +
                       "                           AND CND.IDTPCN NOT IN('B','T') " +
                       "                           AND NF.DTNEG   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtInicio.Date) + " " +
                       "                           AND NF.DTNEG   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtFim.Date) + " " +
                       "                           AND VD.CDEQP   = " + vendedor + ")";  // Considera se o vendedor está vinculado na rota do cliente.

                // Adds two more client sources joined with OR: TMVOCBHISTPED filtered on DTEMIS,
                // and TMVSCAB filtered on DTFAT with IDORCA = '0'. Because each source is an IN
                // test on the same TMVOCLI row, a client found in several sources is still counted
                // once per TMVOCLI row.
                if (pedNaoFaturados)
                {
                    // This string starts with a space so it does not run into the closing
                    // parenthesis of the invoice subquery above.
                    sSQL = sSQL + " " +
                           " OR CDCL IN (SELECT HT.CDCL " +
                           "              FROM TMVOCBHISTPED HT, " +
                           "                   TMVOVDCL      VD, " +
                           "                   TMVOCNDPGTO   CND " +
                           "             WHERE HT.CDEQP   =       " + vendedor + " " + // Considera apenas o código do vendedor quando na emissão do orçamento.
                           "             AND HT.CDCL    = VD.CDCL" +
                           "             AND HT.CDCNPG  = CND.CDCNPG" +
                           "             AND CND.IDTPCN NOT IN('B','T')" +
                           "             AND HT.DTEMIS  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtInicio.Date) + " " +
                           "             AND HT.DTEMIS  <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtFim.Date) + " " +
                           "             AND VD.CDEQP   =   " + vendedor + "" +   // Considera se o vendedor está vinculado na rota do cliente.
                           "           ) " +
                           " OR CDCL IN (SELECT CB.CDCL " +
                           "             FROM TMVSCAB     CB, " +
                           "                  TMVOVDCL    VD, " +
                           "                  TMVOCNDPGTO CND " +
                           "             WHERE CB.CDEQP   =     " + vendedor + " " + // Considera apenas o código do vendedor quando na emissão do pedido.

                           "             AND CB.CDCL    = VD.CDCL " +
                           "             AND CB.CDCNPG  = CND.CDCNPG" +
                           "             AND CND.IDTPCN NOT IN('B','T')" +
                           "             AND CB.DTFAT   >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtInicio.Date) + " " +
                           "             AND CB.DTFAT   <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtFim.Date) + " " +
                           "             AND CB.IDORCA  = '0'" +
                           "             AND VD.CDEQP   = " + vendedor + "" +     // Considera se o vendedor está vinculado na rota do cliente.
                           "           ) ";
                }
            }
            else
            {
                // This is the same invoice-based client test as the other branch, without the
                // TMVOCNDPGTO join, so every payment condition counts.
                sSQL = " " +
                       " SELECT (SELECT COUNT(CDCL)  " +
                       "           FROM TMVOCLI " +
                       "          WHERE CDCL IN (SELECT NF.CDCL " +
                       "                           FROM TMVOCNFS NF, " +
                       "                                TMVOVDCL VD " +
                       "                          WHERE NF.CDEQP  =  " + vendedor + " " + // Considera apenas o código do vendedor quando na emissão da nf ou do orçamento.
                       "                            AND NF.CDCL   = VD.CDCL " +
                       "                            AND NF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtInicio.Date) + " " +
                       "                            AND NF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtFim.Date) + " " +
                       "                            AND VD.CDEQP  = " + vendedor + ")"; // Considera se o vendedor está vinculado na rota do cliente.

                // This adds the same TMVOCBHISTPED and TMVSCAB sources as the other branch, again
                // without filtering on the payment condition type.
                if (pedNaoFaturados)
                {
                    sSQL = sSQL + " " +
                           " OR CDCL IN (SELECT HT.CDCL " +
                           "               FROM TMVOCBHISTPED HT, TMVOVDCL VD " +
                           "              WHERE HT.CDEQP   = " + vendedor + " " + // Considera apenas o código do vendedor quando na emissão do orçamento.
                           "                AND HT.CDCL    = VD.CDCL " +
                           "                AND HT.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtInicio.Date) + " " +
                           "                AND HT.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtFim.Date) + " " +
                           "                AND VD.CDEQP   = " + vendedor + "" + // Considera se o vendedor está vinculado na rota do cliente.
                           "             ) " +
                           " OR CDCL IN (SELECT CB.CDCL " +
                           "               FROM TMVSCAB CB, TMVOVDCL VD " +
                           "              WHERE CB.CDEQP  = " + vendedor + " " + // Considera apenas o código do vendedor quando na emissão do pedido.
                           "                AND CB.CDCL   = VD.CDCL " +
                           "                AND CB.DTFAT >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtInicio.Date) + " " +
                           "                AND CB.DTFAT <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtFim.Date) + " " +
                           "                AND CB.IDORCA = '0' " +
                           "                AND VD.CDEQP  = " + vendedor + "" + // Considera se o vendedor está vinculado na rota do cliente.
                           "             ) ";
                }
            }
            // Closes TOTPOS and adds TOTCLI, which counts clients linked to vendedor in TMVOVDCL
            // whose IDIAE is neither 'I' nor 'E'. TOTPOS applies no IDIAE test. The outer FROM
            // TMVOCLI yields one row per client, but both columns are the same scalar on every
            // row. GROUP BY TOTPOS folds them into a single row. If TMVOCLI has no rows, the
            // result is empty.
            sSQL = sSQL + " " +
                   " ) AS TOTPOS, " +
                   " (SELECT COUNT(CL.CDCL) " +
                   "    FROM TMVOCLI CL, TMVOVDCL VD " +
                   "   WHERE CL.CDCL  = VD.CDCL  " +
                   "     AND VD.CDEQP = " + vendedor + " " +
                   "     AND CL.IDIAE <> 'I' " +
                   "     AND CL.IDIAE <> 'E' " +
                   " ) AS TOTCLI  FROM TMVOCLI " +
                   " GROUP BY TOTPOS ";

            // Only one row is read: the aggregated row described above.
            Ldx_DbDataReader rderTotPos = Persistencia.Conexao.Connection.SelectReader(sSQL);
            // When the reader is empty, the three ref arguments keep whatever values the caller
            // passed in. Callers therefore need to initialise them before the call.
            if (!rderTotPos.IsEmpty)
            {
                totalCadastrados = rderTotPos.FieldByName("TOTCLI").AsDecimal;
                totalPositivados = rderTotPos.FieldByName("TOTPOS").AsDecimal;
                // Example: TOTCLI 120 and TOTPOS 45 give 120 - 45 = 75 clients not positivated.
                totalNaoPositivados = (rderTotPos.FieldByName("TOTCLI").AsDecimal - rderTotPos.FieldByName("TOTPOS").AsDecimal);
            }
            rderTotPos.Close();
            rderTotPos.Dispose();
        }
        /// <summary>
        /// This is the product version of the client graph. totalPositivados is the number of
        /// distinct CDPROD/CDDRV pairs invoiced for the given codes in the range. totalCadastrados
        /// is the size of the product set chosen by the same flags, and totalNaoPositivados is the
        /// difference. vendedor is placed inside IN(...), so it may hold one code or a
        /// comma-separated list.
        /// </summary>
        public void CalculaPositivacaoProdutosGrafico(ref decimal totalCadastrados, ref decimal totalPositivados, ref decimal totalNaoPositivados, string vendedor, DateTime dtInicio, DateTime dtFim)
        {
            // Calcula o totalpositivados
                        // quantidade total de positivados
            string sSQL = " SELECT PRD.CDPROD AS CDPROD " +
                          " FROM TMVOITNFS INF, TMVOCNFS CNF, TMVOPROD PRD " +
                          ((
                              (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                          ) ? ", TMVOPRODVEND PVN " : "") +
                          " WHERE INF.CDPROD = PRD.CDPROD " +
                          "   AND INF.CDDRV  = PRD.CDDRV " +
                          "   AND INF.CDNF   = CNF.CDNF " + // Considera apenas o código do vendedor quando na emissão da nf ou do orçamento.
                          (
                              ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ?
                              "   AND PVN.CDPROD = PRD.CDPROD " +
                              "   AND PVN.CDDRV  = PRD.CDDRV " +
                              "   AND PVN.CDEQP  IN( " + vendedor + ") " //se o participante estiver setado como Supervisor permite filtrar os produtos de grupos exclusivo do vendedor para calcular a Positivação.
                              : ""
                          ) +
                          "   AND CNF.CDEQP  IN( " + vendedor + ") " +
                          "   AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtInicio.Date) + " " +
                          "   AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dtFim.Date) +
                          ((
                              (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ?
                              "  AND EXISTS " +
                              " ( SELECT 1 " +
                              "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                              "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                              "                      PRD.CDPROD = PRODPASTA.CDPROD AND " +
                              "                      PRD.CDDRV = PRODPASTA.CDDRV AND " +
                              "                      EQPPASTA.CDEQP IN( " + vendedor + "))" //se o participante estiver setado como Supervisor permite filtrar os produtos de pastas exclusivo do vendedor para calcular a Positivação.
                              : " "
                          ) +
                          " GROUP BY PRD.CDPROD, PRD.CDDRV ";


            // The query above returns one row per invoiced product and derivation. When
            // IdfFiltroProdutosVendedorGrupos and IdfSupervisor are both set, TMVOPRODVEND
            // restricts products to those linked to the codes. When IdfFiltraProdutoPasta and
            // IdfSupervisor are both set, the EXISTS test keeps only products in folders linked to
            // the codes. Both filters can apply at once.
            Ldx_DbDataTable dtblPositivados = Persistencia.Conexao.Connection.SelectTable(sSQL);
            if (!dtblPositivados.IsEmpty)
            {
                // The positivated total is the row count, not a SUM. Each derivation of a product
                // counts separately: a product sold in two derivations adds 2. If the table is
                // empty, totalPositivados keeps the caller's value.
                totalPositivados = dtblPositivados.RecordCount;
            }
            dtblPositivados.Dispose();

                        // Calcula o totalcadastrados -
            if ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor))
            {
                // The denominator is chosen with the same flag tests as the positivated query.
                // Groups are tested first, so when both flags are set this branch runs and the
                // folder count below is not used.
                sSQL = " SELECT COUNT(PRO.CDPROD) AS TOTAL " +
                       " FROM TMVOPROD PRO " +
                       "      INNER JOIN TMVOPRODVEND PVN " +
                       "         ON (PVN.CDPROD = PRO.CDPROD AND " +
                       "             PVN.CDDRV  = PRO.CDDRV  AND " +
                       "             PVN.CDEQP  IN( " + vendedor + "))";
            }
            else if ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor))
            {
                // This counts join rows between TMVOPRODPASTA and TMVOEQPPASTA. A product in two
                // matching folders, or in a folder linked to two of the codes, adds one per
                // matching row.
                sSQL = " SELECT COUNT(CDPROD) AS TOTAL " +
                       " FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                       " WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                       "       EQPPASTA.CDEQP  IN( " + vendedor + ")";
            }
            else
            {
                // With no filter flag active, the denominator is every row of TMVOPROD.
                sSQL = " SELECT COUNT(CDPROD) AS TOTAL FROM TMVOPROD ";
            }

            dtblPositivados = Persistencia.Conexao.Connection.SelectTable(sSQL);
            if (!dtblPositivados.IsEmpty)
            {
                totalCadastrados = dtblPositivados.FieldByName("TOTAL").AsDecimal;
                // This subtracts totalPositivados as set above, or the caller's value if the first
                // query returned nothing. Example: TOTAL 300 and 42 positivated give 258. Nothing
                // is assigned when this table is empty.
                totalNaoPositivados = dtblPositivados.FieldByName("TOTAL").AsDecimal - totalPositivados;
            }

            dtblPositivados.Dispose();

        }

        /// <summary>
        /// Returns the HTML fragment built by Rel_PositivacaoProdutosMontaEquipe. tipoProdutos 1
        /// reports positivated products and 2 reports non-positivated ones. The result is an empty
        /// string when the summary query returns no rows, because nothing is appended to the
        /// builder.
        /// </summary>
        public string GeraConsultaPositivacaoProdutos(int tipoProdutos, string equipe, DateTime dataInicio, DateTime dataFim, string nomeEquipe)
        {
            StringBuilder builderResumo = new StringBuilder();

            // new IntPtr() is zero. The handle is passed by ref through every WriteLineHTML call,
            // together with the builder.
            IntPtr handle = new IntPtr();
            Rel_PositivacaoProdutosMontaEquipe(ref builderResumo, ref handle, tipoProdutos, equipe, dataInicio, dataFim, nomeEquipe);

            return builderResumo.ToString();
        }

        /// <summary>
        /// Works out product counts for the equipe codes and the date range. Those counts are
        /// spliced as literal values into one summary query, whose row supplies the team name,
        /// totals and percentage written as HTML. equipe goes inside IN(...), so it may be a
        /// comma-separated list.
        /// </summary>
        private void Rel_PositivacaoProdutosMontaEquipe(ref StringBuilder builderResumo,ref IntPtr handle, int tipoProdutos, string equipe, DateTime dataInicio, DateTime dataFim, string nomeEquipe)
        {
            // These start at zero. Any value a branch does not set is written into the SQL text as
            // 0.
            decimal numProdutosPositivados = 0;
            decimal numProdutosCadastrados = 0;
            decimal numProdutosNaoPositivados = 0;
            decimal porcPositivacao = 0;
            string sSQL = "";
            
            // Type 1 measures positivated products: distinct invoiced product and derivation
            // pairs, compared against the registered product set.
            if (tipoProdutos == 1)
            {
                // This is the same positivated-product query as CalculaPositivacaoProdutosGrafico,
                // using the equipe codes.
                sSQL = " SELECT PRD.CDPROD AS CDPROD " +
                       " FROM TMVOITNFS INF, TMVOCNFS CNF, TMVOPROD PRD " +
                       ((
                           (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ? ", TMVOPRODVEND PVN " : "") +
                       " WHERE INF.CDPROD = PRD.CDPROD " +
                       "   AND INF.CDDRV  = PRD.CDDRV " +
                       "   AND INF.CDNF   = CNF.CDNF " +
                       (
                              ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ?
                              "   AND PVN.CDPROD = PRD.CDPROD " +
                              "   AND PVN.CDDRV  = PRD.CDDRV " +
                              "   AND PVN.CDEQP  IN(" + equipe + ") " //se o participante estiver setado como Supervisor permite filtrar os produtos de grupos exclusivo do vendedor para calcular a Positivação.
                              : ""
                       ) +
                       "   AND CNF.CDEQP  IN(" + equipe + ") " +
                       "   AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " " +
                       "   AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              ((
                                  (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ?
                              "  AND EXISTS " +
                              " ( SELECT 1 " +
                              "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                              "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                              "                      PRD.CDPROD = PRODPASTA.CDPROD AND " +
                              "                      PRD.CDDRV = PRODPASTA.CDDRV AND " +
                              "                      EQPPASTA.CDEQP IN(" + equipe + "))" //se o participante estiver setado como Supervisor permite filtrar os produtos de pastas exclusivo do vendedor para calcular a Positivação.
                                  : " "
                              ) +
                       " GROUP BY PRD.CDPROD, PRD.CDDRV ";
                
                Ldx_DbDataTable dtbTotPos = Persistencia.Conexao.Connection.SelectTable(sSQL);
                if (!dtbTotPos.IsEmpty)
                {
                    // Each CDPROD/CDDRV pair invoiced in the range adds one. The variable stays 0
                    // when no item matches.
                    numProdutosPositivados = dtbTotPos.RecordCount;
                }
                dtbTotPos.Dispose();

                // total geral produtos 
                sSQL = " SELECT COUNT(CDPROD) " +
                      " FROM TMVOPROD ";
                // The default count over all of TMVOPROD is replaced by the group count when the
                // group flag and IdfSupervisor are set. The folder test below is a separate if,
                // not an else. When both flags are set, the folder count replaces the group count,
                // which is the reverse of the precedence in CalculaPositivacaoProdutosGrafico.
                if ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor))
                {
                    sSQL = " SELECT COUNT(PRO.CDPROD) " +
                           " FROM TMVOPROD PRO " +
                           "      INNER JOIN TMVOPRODVEND PVN " +
                           "         ON (PVN.CDPROD = PRO.CDPROD AND " +
                           "             PVN.CDDRV  = PRO.CDDRV  AND " +
                           "             PVN.CDEQP  IN(" + equipe + "))";
                }
                if ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor))
                {
                    sSQL = " SELECT COUNT(CDPROD) " +
                           " FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                           " WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                           "       EQPPASTA.CDEQP  IN(" + equipe + ")";
                }

                // The count query chosen above is embedded twice: once as TOTPROD and once as the
                // denominator of POS. The CAST to FLOAT keeps the division from truncating.
                // Example: 42 / 300.0 * 100 = 14. GROUP BY EQP.CDEQP gives one row per code that
                // has invoices in the range, ordered by DSNOME. A code with no invoices in the
                // range yields no row, so nothing is rendered for it.
                sSQL = " SELECT EQP.CDEQP  AS CDEQP, " +
                        "        EQP.DSNOME AS DSNOME, " +
                        "       (" + sSQL + ") " +
                        "        AS TOTPROD, " +
                        "        " + numProdutosPositivados + " AS TOTPRODPOS, " +
                        "       ( " + numProdutosPositivados + " / CAST((" + sSQL + ")AS FLOAT) * 100) AS POS " +
                        " FROM TMVOITNFS INF, TMVOCNFS CNF, TMVSEQP EQP " + ((
                           (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ? ", TMVOPRODVEND PVN " : "")
                       +
                       "   WHERE INF.CDNF    = CNF.CDNF " +
                       "     AND CNF.CDEQP  = EQP.CDEQP " + // considera apenas o código do vendedor quando na emissão da nf ou do orçamento
                       "   AND CNF.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " " +
                       "   AND CNF.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                       "   AND CNF.CDEQP IN(" + equipe + ")" +//Filtra o código do vendedor.
                       " GROUP BY EQP.CDEQP " +
                       " ORDER BY EQP.DSNOME ";
            }
            else if (tipoProdutos == 2)
            {
                // Type 2 measures non-positivated products. From the product set, filtered by
                // groups or folders under the same flags, EXCEPT removes every CDPROD/CDDRV pair
                // invoiced for the codes in the range. EXCEPT also drops duplicate pairs.
                sSQL = " SELECT PRO.CDPROD AS CDPROD, " +
                       "        PRO.CDDRV  AS CDDRV " +
                       "   FROM TMVOPROD PRO " + ((
                           (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ?
                       " INNER JOIN TMVOPRODVEND PVN " +
                       "    ON (PVN.CDPROD = PRO.CDPROD AND " +
                       "        PVN.CDDRV  = PRO.CDDRV  AND " +
                       "        PVN.CDEQP  IN(" + equipe + "))" : "")
                       + ((
                              (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ?
                           " WHERE EXISTS " +
                              " ( SELECT 1 " +
                              "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                              "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                              "                      PRO.CDPROD = PRODPASTA.CDPROD AND " +
                              "                      PRO.CDDRV = PRODPASTA.CDDRV AND " +
                              "                      EQPPASTA.CDEQP IN(" + equipe + "))" : " "
                       ) +
                       " EXCEPT " +
                       " SELECT ITE.CDPROD AS CDPROD, " +
                       "        ITE.CDDRV  AS CDDRV " +
                       "   FROM TMVOITNFS ITE " +
                       "      INNER JOIN TMVOCNFS CAB " +
                       "         ON (CAB.CDNF   = ITE.CDNF AND " +
                       "             CAB.CDEQP  IN(" + equipe + ") AND " +
                       "             CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND " +
                       "             CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ")"; // Considera apenas o código do vendedor quando na emissão da nf ou do orçamento.

                Ldx_DbDataTable dtbPositivados = Persistencia.Conexao.Connection.SelectTable(sSQL);
                // In this branch numProdutosCadastrados receives the number of pairs left after
                // EXCEPT, which is the count of products not sold in the range.
                numProdutosCadastrados = dtbPositivados.RecordCount;
                dtbPositivados.Dispose();

                // total geral produtos
                if ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor))
                {
                    sSQL = " SELECT COUNT(PRO.CDPROD) AS TOTAL " +
                           " FROM TMVOPROD PRO " +
                           "      INNER JOIN TMVOPRODVEND PVN " +
                           "         ON (PVN.CDPROD = PRO.CDPROD AND " +
                           "             PVN.CDDRV  = PRO.CDDRV  AND " +
                           "             PVN.CDEQP  IN(" + equipe + "))";
                }
                else if ((MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor))
                {
                    sSQL = " SELECT COUNT(CDPROD) AS TOTAL " +
                       " FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                       " WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                       "       EQPPASTA.CDEQP  IN(" + equipe + ")";
                }
                else
                {
                    sSQL = " SELECT COUNT(CDPROD) AS TOTAL FROM TMVOPROD ";
                }
                dtbPositivados = Persistencia.Conexao.Connection.SelectTable(sSQL);
                if (!dtbPositivados.IsEmpty)
                {
                    numProdutosPositivados = dtbPositivados.FieldByName("TOTAL").AsDecimal;
                }
                dtbPositivados.Dispose();


                // This guard keeps the division from running with a zero total; porcPositivacao
                // then stays 0. Example: 258 / 300 * 100 = 86, rounded to two places by Round(2).
                if (numProdutosPositivados > 0)
                {
                    porcPositivacao = new Ldx_Object((numProdutosCadastrados / numProdutosPositivados) * 100).Round(2).AsDecimal;
                }

                // Products are joined to TMVOGRPROD on CDGRPR, CDFORN and CDFAM, so a product with
                // no matching group row is left out. They are then combined with every team row in
                // TMP_EQP. EXCEPT removes the rows of products invoiced for a team. It compares
                // whole rows, which is why both halves carry identical literal TOTPROD, TOTPRODPOS
                // and POS values. Here TOTPROD is the total, TOTPRODPOS is the not-sold count and
                // POS is the not-sold percentage.
                sSQL = " SELECT TMP_EQP.CDEQP                      AS CDEQP, " +
                       "        PRO.CDPROD                         AS CDPROD, " +
                       "        PRO.CDDRV                          AS CDDRV, " +
                       "        TMP_EQP.DSNOME                     AS DSNOME, " +
                       "        " + numProdutosPositivados.ToString() + "  AS TOTPROD,    " +
                              "" + numProdutosCadastrados.ToString() + "  AS TOTPRODPOS, " +
                       "        " + new Ldx_Object(porcPositivacao).Coma2Point().AsString + " AS POS " +
                       " FROM TMVOPROD   PRO " +
                       "      INNER JOIN " +
                       "       TMVOGRPROD GRP ON (GRP.CDGRPR = PRO.CDGRPR AND GRP.CDFORN = PRO.CDFORN AND GRP.CDFAM = PRO.CDFAM) " +
                       ((
                           (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                       ) ?
                       " INNER JOIN TMVOPRODVEND PVN " +
                       "    ON (PVN.CDPROD = PRO.CDPROD AND " +
                       "        PVN.CDDRV  = PRO.CDDRV  AND " +
                       "        PVN.CDEQP  IN(" + equipe + "))" : "") +
                       ", (SELECT CDEQP, DSNOME FROM TMVSEQP WHERE CDEQP IN(" + equipe + ")) TMP_EQP " +
                       ((
                           (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta) && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)) ?
                              " WHERE EXISTS " +
                              " ( SELECT 1 " +
                              "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                              "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                              "                      PRO.CDPROD = PRODPASTA.CDPROD AND " +
                              "                      PRO.CDDRV = PRODPASTA.CDDRV AND " +
                              "                      EQPPASTA.CDEQP IN(" + equipe + "))" : " "
                       ) +
                       " GROUP BY CDEQP " +
                       " EXCEPT " +
                       " SELECT CAB.CDEQP                             AS CDEQP, " +
                       "        PRO.CDPROD                            AS CDPROD, " +
                       "        PRO.CDDRV                             AS CDDRV, " +
                       "        EQP.DSNOME                            AS DSNOME, " +
                              "" + numProdutosPositivados.ToString() + "  AS TOTPROD,    " +
                              "" + numProdutosCadastrados.ToString() + "  AS TOTPRODPOS, " +
                       "        " + new Ldx_Object(porcPositivacao).Coma2Point().AsString + " AS POS " +
                       " FROM TMVOITNFS ITE " +
                       "      INNER JOIN TMVOPROD PRO " +
                       "         ON (PRO.CDPROD = ITE.CDPROD AND " +
                       "             PRO.CDDRV  = ITE.CDDRV) " +
                       "      INNER JOIN TMVOCNFS CAB " +
                       "         ON (CAB.CDNF   = ITE.CDNF AND " +
                       "             CAB.CDEQP  IN(" + equipe + ") AND " +
                       "             CAB.DTNEG >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND " +
                       "             CAB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + ") " +
                       "      INNER JOIN TMVSEQP EQP " +
                       "         ON (EQP.CDEQP = CAB.CDEQP) " +
                       // Agrupa o resultado para não duplicar.
                       " GROUP BY CDEQP " +
                       " ORDER BY DSNOME ";
            }


            // One summary query serves both types. When it returns nothing, no markup is written
            // and the builder stays as it was.
            Ldx_DbDataTable dtbResumo = Persistencia.Conexao.Connection.SelectTable(sSQL);
            if (!dtbResumo.IsEmpty)
            {
                // The first bar shows the team name read from DSNOME in the summary row. Nothing
                // loops over further rows, so one team's header and totals are written.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + dtbResumo.FieldByName("DSNOME").AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                // These are column headings for the product listing that
                // Rel_PositivacaoProdutosMontaGruposProdutos writes below.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">GRUPO DE PRODUTOS</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <table style=\"background-color: #F8F8F8; color: #03A9F4; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">PRODUTOS</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                // The derivation heading is written only when IdfUtilizaDerivacao is set.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">DERIVAÇÃO</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <BR>");
                // Group and product rows are appended to the same builder between the two BR
                // lines, so they appear after the headings and before the totals. The team code
                // passed on is CDEQP from the summary row, together with the same type and dates.
                Rel_PositivacaoProdutosMontaGruposProdutos(ref builderResumo, ref handle, tipoProdutos, dtbResumo.FieldByName("CDEQP").AsString, dataInicio, dataFim);
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <BR>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Total Produtos Cadastrados: </td>");
                // TOTPROD is the registered product count for either type, taken from the filtered
                // count query.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" + dtbResumo.FieldByName("TOTPROD").AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                // The label depends on the type, but the value is TOTPRODPOS in both cases. It
                // holds the positivated count for type 1 and the not-sold count for type 2, as set
                // up in the branches above.
                if (tipoProdutos == 1)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Total Produtos Positivados: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" + dtbResumo.FieldByName("TOTPRODPOS").AsString + "</td>");
                }
                else
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Total Produtos Não Positivados: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" + dtbResumo.FieldByName("TOTPRODPOS").AsString + "</td>");

                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                // POS is shown with NumCasasDecimais decimal places followed by "%". For type 1 it
                // was computed in SQL. For type 2 it is the porcPositivacao value spliced into the
                // query.
                if (tipoProdutos == 1)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Positivação: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" + new Ldx_Object(dtbResumo.FieldByName("POS").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%</td>");
                }
                else
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">Não Positivação: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\">" + new Ldx_Object(dtbResumo.FieldByName("POS").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%</td>");

                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            // The summary table is disposed whether or not it had rows, after the HTML has been
            // written.
            dtbResumo.Dispose();
        }
    }
}
