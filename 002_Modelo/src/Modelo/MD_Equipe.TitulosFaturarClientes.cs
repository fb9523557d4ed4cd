using Persistencia;
using static Persistencia.Conexao;
using System;
using System.Landix;
using System.Text;

namespace Modelo
{
    public partial class MD_Equipe : ModelBase
    {
        /// <summary>
        /// Writes one header block per client, with the total, into builderResumo. When
        /// exibeTitulos is set it also writes the client's detail rows. qtdClientes and qtdPedidos
        /// are added to and never reset, so callers can accumulate across calls.
        /// </summary>
        private void Rel_TitulosFaturarFaturadosMontaClientes(ref StringBuilder builderResumo, ref IntPtr handle, ref int qtdClientes, ref int qtdPedidos, EN_TipoRelatorio tipoRelatorio, string equipe, string cidade, string uf, DateTime dataInicio, DateTime dataFim, string cliente, bool exibeTitulos, string tipoOperacao, string grupoCliente)
        {
            string strSql = "";
            switch (tipoRelatorio)
            {
                case EN_TipoRelatorio.REL_CARTEIRA_TITULOS:
                    strSql = " SELECT " +
                             "        CLI.CDCL   AS CDCL, " +
                             "        CLI.DSRAZ  AS DSRAZ, " +
                             "        SUM(CAST(TIT.VLTIT AS FLOAT)) AS VALOR " +
                             " FROM TMVOTIT TIT " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = TIT.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = TIT.CDCL) "+
                             ((grupoCliente != "") ? "      INNER JOIN TMVOGRCLI GRCLI " +
                             "         ON (GRCLI.CDGRCL = CLI.CDGRCL) " : "");
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        // With the city table enabled, the city and state filter goes into the
                        // join condition. A client whose city row does not match is dropped by the
                        // INNER JOIN instead of by WHERE.
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        // Closes the parenthesis opened in the ON clause. It must run even when no
                        // city is given.
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE TIT.CDEQP =  '" + TextoSql(equipe) + "' ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + "        AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "         AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    // Only the receivables report filters by client group. The extra join above is
                    // added only when a group is given, because the WHERE clause here refers to
                    // CLI.CDGRCL.
                    if (grupoCliente != "")
                    {
                        strSql = strSql + " AND CLI.CDGRCL = '" + TextoSql(grupoCliente) + "' ";
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        // A client value of "-1" means every client, as a subquery over TMVOCLI.
                        // Any other non-empty value is treated as a comma-separated list of client
                        // codes.
                        strSql = strSql + " AND TIT.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : ListaSql(cliente)) + ") ";
                    }
                    // Both bounds use the start of the day (.Date), so the end date only includes
                    // records stamped at exactly midnight of that day. In Unix-time terms, a
                    // record later on dataFim falls outside the range.
                    strSql = strSql + "   AND TIT.DTVENC >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND TIT.DTVENC <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY 1 " +
                                      " ORDER BY 2 ";
                    break;
                case EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR:
                    strSql = " SELECT " +
                             "        CLI.CDCL   AS CDCL, " +
                             "        CLI.DSRAZ  AS DSRAZ, " +
                             "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR " +
                             " FROM TMVOCBHISTPED CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    // An equipe value of "-1" means every team. The invoiced and activation
                    // reports, and the receivables report, instead compare against the literal
                    // value.
                    strSql = strSql + "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? "SELECT CDEQP FROM TMVSEQP" : "'" + TextoSql(equipe) + "'") + ") ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + "        AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "         AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : ListaSql(cliente)) + ") ";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY 1 " +
                                      " ORDER BY 2 ";
                    break;
                case EN_TipoRelatorio.REL_PEDIDOS_FATURADOS:
                    strSql = " SELECT " +
                             "        CLI.CDCL   AS CDCL, " +
                             "        CLI.DSRAZ  AS DSRAZ, " +
                             "        SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR " +
                             " FROM TMVOCNFS CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? "SELECT CDEQP FROM TMVSEQP" : "'" + TextoSql(equipe) + "'") + ") ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + "        AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "         AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : ListaSql(cliente)) + ") ";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY 1 " +
                                      " ORDER BY 2 ";
                    break;
                case EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG:
                    // Combined sales: invoices from TMVOCNFS plus pending orders from
                    // TMVOCBHISTPED, summed per client across both.
                    strSql = " SELECT TMP.CDCL AS CDCL, " +
                             "        TMP.DSRAZ AS DSRAZ, " +
                             "        SUM(CAST(TMP.VALOR AS FLOAT)) AS VALOR   " +
                             " FROM ( " +
                             " SELECT " +
                             "        CLI.CDCL   AS CDCL, " +
                             "        CLI.DSRAZ  AS DSRAZ, " +
                             "        SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR " +
                             " FROM TMVOCNFS CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP = '" + TextoSql(equipe) + "' ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + " AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "  AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : ListaSql(cliente)) + ") ";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY CLI.CDCL ";
                    //Parte 2 do select
                    strSql += " UNION ALL ";
                    strSql += " SELECT " +
                             "        CLI.CDCL   AS CDCL, " +
                             "        CLI.DSRAZ  AS DSRAZ, " +
                             "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR " +
                             " FROM TMVOCBHISTPED CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP = '" + TextoSql(equipe) + "' ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + " AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "  AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : ListaSql(cliente)) + ") ";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY CLI.CDCL ";
                    // The inner halves each group by client. The outer SUM then adds a client's
                    // invoiced total and pending-order total into one value, for example 100.00
                    // invoiced plus 40.00 pending gives 140.00. If the two halves return exactly
                    // the same row, UNION ALL keeps both copies.
                    strSql += ") AS TMP " +
                             " GROUP BY TMP.CDCL " +
                             " ORDER BY TMP.DSRAZ ";
                    break;
                case EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES:
                    strSql = " SELECT TMP.CDCL AS CDCL, " +
                             "        TMP.DSRAZ AS DSRAZ, " +
                             "        SUM(CAST(TMP.VALOR AS FLOAT)) AS VALOR   " +
                             " FROM ( " +
                             " SELECT " +
                             "        CLI.CDCL   AS CDCL, " +
                             "        CLI.DSRAZ  AS DSRAZ, " +
                             "        SUM(CAST(CAB.VLFINA AS FLOAT)) AS VALOR " +
                             " FROM TMVOHISTCAB CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP = '" + TextoSql(equipe) + "' ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + " AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "  AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : ListaSql(cliente)) + ") ";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTPED >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTPED <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY CLI.CDCL ";
                    strSql += ") AS TMP " +
                             " GROUP BY TMP.CDCL " +
                             " ORDER BY TMP.DSRAZ ";
                    break;
            }

            Ldx_DbDataTable cliRelatorio = Connection.SelectTable(strSql);
            // The do/while loop reads the current row before calling Next. The emptiness check is
            // needed so the first row is never read from an empty table.
            if (!(cliRelatorio.IsEmpty))
            {
                // RecordCount is added before the loop. The total therefore includes clients whose
                // detail listing later comes back empty.
                qtdClientes = qtdClientes + cliRelatorio.RecordCount;
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + cliRelatorio.FieldByName("DSRAZ").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + cliRelatorio.FieldByName("VALOR").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    //Gera títulos do cliente
                    if ((tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG || tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES))
                    {
                        int qtdCli = 0;
                        if (exibeTitulos)
                        {
                            Rel_TitulosFaturarFaturadosMontaTitulos(ref builderResumo, ref handle, ref qtdPedidos, ref qtdCli, tipoRelatorio, equipe, cidade, uf, dataInicio, dataFim, cliRelatorio.FieldByName("CDCL").AsString, exibeTitulos, tipoOperacao);
                        }
                    }
                    else
                    {
                        int qtdCli = 0;
                        if (exibeTitulos)
                        {
                            // The detail call adds its distinct-client count to a local counter,
                            // so a client shown with details is counted only by the RecordCount
                            // added above.
                            Rel_TitulosFaturarFaturadosMontaTitulos(ref builderResumo, ref handle, ref qtdPedidos, ref qtdCli, tipoRelatorio, equipe, cidade, uf, dataInicio, dataFim, cliRelatorio.FieldByName("CDCL").AsString, exibeTitulos, tipoOperacao);
                        }
                    }
                } while (cliRelatorio.Next());
            }
            // Dispose runs only on the normal path. An exception thrown while writing leaves the
            // table undisposed.
            cliRelatorio.Dispose();
        }

        /// <summary>
        /// Writes the detail rows for one client in the date range. Each row shows an identifier, a
        /// date and a value. qtdPedidos is increased by the row count, and qtdClientes by the
        /// distinct clients found.
        /// </summary>
        private void Rel_TitulosFaturarFaturadosMontaTitulos(ref StringBuilder builderResumo, ref IntPtr handle, ref int qtdPedidos, ref int qtdClientes, EN_TipoRelatorio tipoRelatorio, string equipe, string cidade, string uf, DateTime dataInicio, DateTime dataFim, string cliente, bool exibeTitulos, string tipoOperacao)
        {
            string strSql = "";
            switch (tipoRelatorio)
            {
                case EN_TipoRelatorio.REL_CARTEIRA_TITULOS:
                    strSql = " SELECT " +
                             "        (TIT.NUTIT || ' ' || TIT.DSCOMP) AS NUTIT, " +
                             "        SUM(CAST(TIT.VLTIT AS FLOAT)) AS VALOR," +
                             "        TIT.CDCL AS CDCL, " + Connection.DateTimeUnixToDateTime("TIT.DTVENC") + " AS DATA " +
                             " FROM TMVOTIT TIT " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = TIT.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = TIT.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE TIT.CDEQP =  '" + TextoSql(equipe) + "' ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + "        AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "         AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    strSql = strSql + " AND TIT.CDCL = '" + TextoSql(cliente) + "'";
                    //Datas
                    strSql = strSql + "   AND TIT.DTVENC >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND TIT.DTVENC <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY 1 " +
                                      " ORDER BY 1, 3 ";
                    break;
                case EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR:
                    strSql = " SELECT " +
                             "        CAB.NUPED AS NUTIT, " +
                             "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR," +
                             "        CAB.CDCL AS CDCL, " + Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DATA " +
                             " FROM TMVOCBHISTPED CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? "SELECT CDEQP FROM TMVSEQP" : "'" + TextoSql(equipe) + "'") + ") ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + "        AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "         AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    strSql = strSql + " AND CAB.CDCL = '" + TextoSql(cliente) + "'";
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY 1 " +
                                      " ORDER BY 3, 1 ";
                    break;
                case EN_TipoRelatorio.REL_PEDIDOS_FATURADOS:
                    strSql = " SELECT " +
                             "        (CAB.NRNF || ' ' || CAB.NRSRIE) AS NUTIT, " +
                             "        SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR," +
                             "        CAB.CDCL AS CDCL, " + Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DATA " +
                             " FROM TMVOCNFS CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? "SELECT CDEQP FROM TMVSEQP" : "'" + TextoSql(equipe) + "'") + ") ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + "        AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "         AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    strSql = strSql + " AND CAB.CDCL = '" + TextoSql(cliente) + "'";
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY 1 " +
                                      " ORDER BY 3, 1 ";
                    break;
                case EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG:
                    strSql = " SELECT TMP.NUTIT AS NUTIT, " +
                             "        TMP.CDCL AS CDCL, " +
                             "        SUM(CAST(TMP.VALOR AS FLOAT)) AS VALOR, " +
                             "        TMP.DATA AS DATA   " +
                             " FROM ( ";
                    strSql = strSql + " SELECT " +
                             "         (CAB.NRNF || ' ' || CAB.NRSRIE) AS NUTIT, " +
                             "         CAB.CDCL AS CDCL, " +
                             "         SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR, " + Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DATA " +
                             " FROM TMVOCNFS CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP IN ('" + TextoSql(equipe) + "') ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + "        AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "         AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL = '" + TextoSql(cliente) + "'";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY NUTIT ";
                    //Parte 2 do select
                    strSql += " UNION ";
                    // Orders from TMVOCBHISTPED have no invoice number, so they are labelled '-'
                    // to sit beside the invoice rows from the first half of the UNION. UNION also
                    // drops rows that are fully identical across the two halves.
                    strSql = strSql + " SELECT " +
                             "        '-' AS NUTIT, " +
                             "        CAB.CDCL AS CDCL, " +
                             "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR, " + Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DATA " +
                             " FROM TMVOCBHISTPED CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP IN ('" + TextoSql(equipe) + "') ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + " AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "  AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL = '" + TextoSql(cliente) + "'";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTEMIS >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTEMIS <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY NUPED ";
                    // The outer GROUP BY includes VALOR, so two rows with the same number, client
                    // and value are merged. SUM then returns a single value for that group and
                    // does not add the two together, because the grouping key already holds the
                    // value.
                    strSql += ") AS TMP " +
                             " GROUP BY TMP.NUTIT, TMP.CDCL, TMP.VALOR " +
                             " ORDER BY TMP.DATA, TMP.NUTIT ";
                    break;
                case EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES:
                    strSql = " SELECT TMP.NUTIT AS NUTIT, " +
                             "        TMP.CDCL AS CDCL, " +
                             "        SUM(CAST(TMP.VALOR AS FLOAT)) AS VALOR, " +
                             "        TMP.DATA AS DATA   " +
                             " FROM ( ";
                    // COALESCE shows '-' for orders with no NUPED. All such orders fall into one
                    // group under GROUP BY NUPED, because SQL groups NULLs together.
                    strSql = strSql + " SELECT " +
                             "         COALESCE(CAB.NUPED, '-') AS NUTIT, " +
                             "         CAB.CDCL AS CDCL, " +
                             "         SUM(CAST(CAB.VLFINA AS FLOAT)) AS VALOR, " + Connection.DateTimeUnixToDateTime("CAB.DTPED") + " AS DATA " +
                             " FROM TMVOHISTCAB CAB " +
                             "      INNER JOIN TMVSEQP EQP " +
                             "         ON (EQP.CDEQP = CAB.CDEQP) " +
                             "      INNER JOIN TMVOCLI CLI " +
                             "         ON (CLI.CDCL = CAB.CDCL) ";
                    //Tabela de cidade
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        strSql = strSql + " INNER JOIN TMVOCIDADE CID " +
                                          "     ON (CID.CDCID = CLI.CDCIDP AND " +
                                          "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "")
                        {
                            strSql = strSql + " AND CID.CDCID = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                              " AND CID.DSUF  = '" + TextoSql(uf) + "' "; //'SC'
                        }
                        strSql = strSql + ") ";
                    }
                    strSql = strSql + "  WHERE CAB.CDEQP IN ('" + TextoSql(equipe) + "') ";
                    //Cidade e UF do cliente caso nao utilize TMVOCIDADE
                    if (!(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade) &&
                        cidade != "")
                    {
                        strSql = strSql + " AND CLI.DSCIDP = '" + TextoSql(cidade) + "' " + //'FLORIANOPOLIS'
                                          "  AND CLI.DSUFP = '" + TextoSql(uf) + "' "; //'SC'                
                    }
                    //Cliente
                    if (cliente != "")
                    {
                        strSql = strSql + " AND CAB.CDCL = '" + TextoSql(cliente) + "'";
                    }
                    //Cond. Pagto
                    if (tipoOperacao != "")
                    {
                        strSql = strSql + " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + ListaSql(tipoOperacao) + ")) ";
                    }
                    //Datas
                    strSql = strSql + "   AND CAB.DTPED >= " + Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                                      "   AND CAB.DTPED <= " + Connection.DateTimeToDateTimeUnix(dataFim.Date) + " " +
                                      " GROUP BY NUPED ";
                    strSql += ") AS TMP " +
                             " GROUP BY TMP.NUTIT, TMP.CDCL, TMP.VALOR " +
                             " ORDER BY TMP.DATA, TMP.NUTIT ";
                    break;
            }

            Ldx_DbDataTable titulos = Connection.SelectTable(strSql);
            // The query is run a second time wrapped in COUNT(DISTINCT CDCL) to add the number of
            // distinct clients to qtdClientes. In the invoiced-sales and activation reports the
            // caller passes a throwaway counter, so only the other reports add to the caller's
            // total here, on top of the count already added by the caller.
            qtdClientes = qtdClientes + Connection.SelectTable("SELECT COUNT (DISTINCT CDCL) AS QTDCLI FROM (" + strSql + ")").FieldByName("QTDCLI").AsInteger;
            if (!(titulos.IsEmpty))
            {
                // Each detail row counts as one order. In the combined report a client's pending
                // orders all collapse into one '-' row per date, so they count once per row and
                // not once per order.
                qtdPedidos = qtdPedidos + titulos.RecordCount;
                do
                {
                    string CorLinha;
                    // A negative invoice total is only highlighted in red for the invoiced-orders
                    // report. Negative values in the other reports keep the neutral background.
                    if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_FATURADOS &&
                       titulos.FieldByName("VALOR").AsDecimal < 0)
                    {
                        CorLinha = "background-color: #FF0000;";
                    }
                    else
                    {
                        CorLinha = "background-color: #F8F8F8;";
                    }

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"" + CorLinha + " color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + titulos.FieldByName("NUTIT").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:25%;\">" + titulos.FieldByName("DATA").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">" + titulos.FieldByName("VALOR").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                } while (titulos.Next());
            }
            titulos.Dispose();
        }

        //Duplica aspas simples para uso seguro dentro de literais SQL
        private static string TextoSql(string valor)
        {
            // Doubling single quotes keeps a value inside its SQL literal, so O'BRIEN becomes
            // 'O''BRIEN' rather than closing the string early. A null input stays null and is
            // concatenated as an empty string, which gives a literal of ''.
            return valor == null ? null : valor.Replace("'", "''");
        }

        //Monta uma lista de literais SQL a partir de valores separados por virgula
        private static string ListaSql(string lista)
        {
            // Splits a comma-separated list into quoted SQL literals, so "1, 2" becomes '1','2'.
            // Items already wrapped in single quotes are unwrapped first, so "'A','B'" and "A,B"
            // give the same result. A value that itself contains a comma is always split into two
            // items.
            string[] itens = lista.Split(',');
            for (int i = 0; i < itens.Length; i++)
            {
                string item = itens[i].Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    // Undoes any quote doubling already present before TextoSql doubles quotes
                    // again, so a list that was quoted beforehand is not escaped twice.
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                // An empty item, as from a trailing comma, becomes '' and not a missing element,
                // so the IN list stays valid SQL.
                itens[i] = "'" + TextoSql(item) + "'";
            }
            return string.Join(",", itens);
        }
    }
}
