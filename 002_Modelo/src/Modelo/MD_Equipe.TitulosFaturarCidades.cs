/*
 * Builds the city-level and client-group-level blocks of an HTML summary report.
 * Rel_TitulosFaturarFaturadosMontaCidades picks one of five SQL shapes by EN_TipoRelatorio and
 * sums a value column per city over a date range. It writes each city row as a small HTML table
 * through MDN_GlobalVars.WriteLineHTML, then drills down into group, client or Titulos sections
 * for that row. Rel_TitulosFaturarFaturadosMontaGrupoClientes repeats the pattern one level lower,
 * for the carteira case only. The global IdfUtilizaTabCidade flag switches every query between
 * joining TMVOCIDADE and reading the city straight from TMVOCLI columns, and the builder, handle
 * and counters are passed by ref through the whole chain.
 */
using System;
using System.Landix;
using System.Text;
using Modelo;
using Persistencia;
using Android.Util;

namespace Modelo
{
   public partial class MD_Equipe : ModelBase
    {
        //Relatorios a faturar e faturados
        private void Rel_TitulosFaturarFaturadosMontaCidades(ref StringBuilder builderResumo, ref IntPtr handle, ref int qtdClientes, ref int qtdPedidos, EN_TipoRelatorio tipoRelatorio, string equipe, DateTime dataInicio, DateTime dataFim, string cidade, string uf, string cliente, Boolean exibeTitulos, string tipoOperacao, string grupoCliente)
        {
            // The switch has no default branch, so a report type not listed below reaches
            // SelectTable with this empty string still in sqlText.
            string sqlText = "";
            switch (tipoRelatorio)
            {
                // Sums TMVOTIT.VLTIT per city, filtered by DTVENC rather than an emission date;
                // this is the only case that reacts to grupoCliente.
                case EN_TipoRelatorio.REL_CARTEIRA_TITULOS:
                    // Both column shapes yield DSCID, CDCID, DSUF, CDCIDUF and VALOR in that
                    // order, so the rendering loop and the GROUP BY 2 work in either mode. Without
                    // the city table, CDCID is the city name itself (CLI.DSCIDP). The TMVOGRCLI
                    // join is added only when a group filter is present, which also drops clients
                    // whose CDGRCL has no TMVOGRCLI row.
                    sqlText = " SELECT " +
                              (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ?
                                "        CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, CID.DSUF AS DSUF, (CID.CDCID || CID.DSUF) AS CDCIDUF, " :
                                "        CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, CLI.DSUFP AS DSUF, (CLI.DSCIDP) AS CDCIDUF, ") +
                              "        SUM(CAST(TIT.VLTIT AS FLOAT)) AS VALOR" +
                              "  FROM TMVOTIT TIT" +
                              "       INNER JOIN TMVSEQP EQP " +
                              "          ON (EQP.CDEQP = TIT.CDEQP)" +
                              "       INNER JOIN TMVOCLI CLI " +
                              "          ON (CLI.CDCL = TIT.CDCL) "+
                              (grupoCliente != "" ?
                              "      INNER JOIN TMVOGRCLI GRCLI " +
                              "          ON (GRCLI.CDGRCL = CLI.CDGRCL) " :"");
                    // The city filter sits inside the join's ON clause, so with the inner join a
                    // client whose CDCIDP/DSUFP pair does not match the requested city is dropped
                    // entirely.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sqlText += 
                              " INNER JOIN TMVOCIDADE CID" +
                              "     ON (CID.CDCID = CLI.CDCIDP AND " +
                              "         CID.DSUF  = CLI.DSUFP ";
                        // "-1" and "" both mean no city restriction here; any other cidade and uf
                        // text is appended as-is, so callers must pass values already in SQL
                        // literal form.
                        if (cidade != "-1" && cidade != "")
                        {
                            sqlText = sqlText +
                              " AND CID.CDCID = " + cidade +
                              " AND CID.DSUF  = " + uf;
                        }
                        // Closes the ON parenthesis opened above whether or not the city condition
                        // was added.
                        sqlText += ") ";
                    }
                    // The team is always matched by equality in this case, with single quotes
                    // doubled by EscapaAspas; "-1" is not treated specially for this report.
                    sqlText = sqlText +
                              "  WHERE TIT.CDEQP = '" + EscapaAspas(equipe) + "' ";
                    // Without the city table, cidade is used as an IN list: "-1" expands to a
                    // subquery over every DSCIDP in TMVOCLI, anything else is inserted verbatim
                    // and must already be a valid value list. The uf argument is not used in this
                    // mode.
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "")
                    {
                        sqlText = sqlText +
                              " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";
                    }
                    // "-1" selects every CDGRCL in TMVOGRCLI; any other value is inserted as an IN
                    // list of group codes.
                    if (grupoCliente != "")
                    {
                        sqlText = sqlText +
                              " AND CLI.CDGRCL  IN (" + (grupoCliente == "-1" ? " SELECT DISTINCT CDGRCL FROM TMVOGRCLI " : grupoCliente) + ") ";
                    }
                    // "-1" selects every client code in TMVOCLI, so it keeps all rows that have a
                    // client; otherwise cliente is inserted as a list of codes.
                    if (cliente != "")
                    {
                        sqlText = sqlText +
                              " AND TIT.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";       
                    }
                    // Both bounds use .Date, so a dataFim of 15:30 becomes midnight of that day
                    // before conversion. GROUP BY 2 groups on CDCID alone: without the city table
                    // that is the city name, so two cities with the same name in different states
                    // merge into one row.
                    sqlText = sqlText +
                              "   AND TIT.DTVENC >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "   AND TIT.DTVENC <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " GROUP BY 2 ORDER BY  2";
                    break;
                // Sums TMVOCBHISTPED.VLPED per city by emission date DTEMIS; grupoCliente is
                // ignored in this case.
                case EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR:
                    sqlText = " SELECT " +
                              (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ?
                                "        CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, CID.DSUF AS DSUF, (CID.CDCID || CID.DSUF) AS CDCIDUF, " :
                                "        CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, CLI.DSUFP AS DSUF, (CLI.DSCIDP) AS CDCIDUF, ") +
                              "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR" +
                              "  FROM TMVOCBHISTPED CAB" +
                              "       INNER JOIN TMVSEQP EQP " +
                              "          ON (EQP.CDEQP = CAB.CDEQP)" +
                              "       INNER JOIN TMVOCLI CLI " +
                              "          ON (CLI.CDCL = CAB.CDCL) ";
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sqlText += 
                              " INNER JOIN TMVOCIDADE CID" +
                              "     ON (CID.CDCID = CLI.CDCIDP AND " +
                              "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                        {
                            sqlText = sqlText +
                              " AND CID.CDCID = " + cidade +
                              " AND CID.DSUF  = " + uf;
                        }
                        sqlText += ") ";
                    }
                    // Unlike the carteira case, "-1" here selects every CDEQP from TMVSEQP, so the
                    // sum covers all teams; any other value is escaped and quoted.
                    sqlText = sqlText +
                              "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? "SELECT CDEQP FROM TMVSEQP" : "'"+EscapaAspas(equipe)+"'") + ") ";
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "")
                    {
                        sqlText = sqlText +
                              " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";

                    }
                    if (cliente != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }
                    // tipoOperacao is inserted into an IN list of IDTPCN values, keeping only rows
                    // whose CDCNPG belongs to a TMVOCNDPGTO row of those types.
                    if (tipoOperacao != "")
                        {
                            sqlText = sqlText +
                              " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                        }
                    // Same date-window and grouping rules as the carteira case, applied to DTEMIS.
                    sqlText = sqlText +
                              "   AND CAB.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "   AND CAB.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " GROUP BY 2 ORDER BY 2";                    
                    break;
                // Same shape as the previous case, but sums TMVOCNFS.VLNF instead of order values.
                case EN_TipoRelatorio.REL_PEDIDOS_FATURADOS:
                    sqlText = " SELECT " +
                              (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ?
                                "        CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, CID.DSUF AS DSUF, (CID.CDCID || CID.DSUF) AS CDCIDUF, " :
                                "        CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, CLI.DSUFP AS DSUF, (CLI.DSCIDP) AS CDCIDUF, ") +
                              "        SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR" +          
                              "  FROM TMVOCNFS CAB" +
                              "       INNER JOIN TMVSEQP EQP " +
                              "          ON (EQP.CDEQP = CAB.CDEQP)" +
                              "       INNER JOIN TMVOCLI CLI " +
                              "          ON (CLI.CDCL = CAB.CDCL) ";
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sqlText += 
                              " INNER JOIN TMVOCIDADE CID" +
                              "     ON (CID.CDCID = CLI.CDCIDP AND " +
                              "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                        {
                            sqlText = sqlText +
                              " AND CID.CDCID = " + cidade +
                              " AND CID.DSUF  = " + uf;
                        }
                        sqlText += ") ";
                    }
                    sqlText = sqlText +
                              "  WHERE CAB.CDEQP IN (" + (equipe == "-1" ? "SELECT CDEQP FROM TMVSEQP" : "'" + EscapaAspas(equipe) + "'") + ") ";
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "")
                    {
                        sqlText = sqlText +
                              " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";

                    }
                    if (cliente != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }
                    if (tipoOperacao != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                    }
                    sqlText = sqlText +
                              "   AND CAB.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "   AND CAB.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " GROUP BY 2 ORDER BY 2";                                   
                    break;
                // Adds two per-city sums into one result: a TMVOCNFS part and a TMVOCBHISTPED
                // part, combined by UNION ALL inside a derived table TMP and summed again by the
                // outer query.
                case EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG:
                    // The outer CDCIDUF is always CDCID concatenated with DSUF, so without the
                    // city table it becomes city name plus state rather than the bare name
                    // produced by the single-query cases.
                    sqlText = " SELECT TMP.DSCID AS DSCID," +
                              "        TMP.CDCID AS CDCID, " +
                              "        TMP.DSUF  AS DSUF, " +
                              "        (TMP.CDCID || TMP.DSUF ) AS CDCIDUF, " +
                              "        SUM(CAST(TMP.VALOR AS FLOAT)) AS VALOR" +
                              "   FROM ( ";
                    //Notas
                    sqlText = sqlText +
                              " SELECT " +
                              (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ?
                                "        CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, CID.DSUF AS DSUF, (CID.CDCID || CID.DSUF) AS CDCIDUF, " :
                                "        CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, CLI.DSUFP AS DSUF, CLI.DSCIDP AS CDCIDUF, ") +
                              "        SUM(CAST(CAB.VLNF AS FLOAT)) AS VALOR" +
                              "   FROM TMVOCNFS CAB" +
                              "        INNER JOIN TMVSEQP EQP " +
                              "          ON (EQP.CDEQP = CAB.CDEQP)" +
                              "        INNER JOIN TMVOCLI CLI " +
                              "          ON (CLI.CDCL = CAB.CDCL) ";
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sqlText += 
                              " INNER JOIN TMVOCIDADE CID" +
                              "     ON (CID.CDCID = CLI.CDCIDP AND " +
                              "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                        {
                            sqlText = sqlText +
                              " AND CID.CDCID = " + cidade +
                              " AND CID.DSUF  = " + uf;
                        }
                        sqlText += ") ";
                    }
                    // Both parts of this case match the team by equality only, so "-1" is not
                    // expanded here.
                    sqlText = sqlText +
                              "  WHERE CAB.CDEQP = '" + EscapaAspas(equipe) + "' ";
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "")
                    {
                        sqlText = sqlText +
                              " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";

                    }
                    if (cliente != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }
                    if (tipoOperacao != "")
                        {
                            sqlText = sqlText +
                              " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                        }
                    // The inner GROUP BY 2 yields one row per city for the first part; no ORDER BY
                    // is placed inside the union.
                    sqlText = sqlText +
                              "   AND CAB.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "   AND CAB.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " GROUP BY 2";
                    // UNION ALL keeps duplicates on purpose: a city with 100 in the first part and
                    // 50 in the second yields two TMP rows that the outer query sums to 150. A
                    // plain UNION would drop one of two rows with equal values.
                    sqlText = sqlText +
                              " UNION ALL ";
                    //Pedidos
                    sqlText = sqlText +
                              " SELECT " +
                              (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ?
                                "        CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, CID.DSUF AS DSUF, (CID.CDCID || CID.DSUF) AS CDCIDUF, " :
                                "        CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, CLI.DSUFP AS DSUF, CLI.DSCIDP AS CDCIDUF, ") +
                              "        SUM(CAST(CAB.VLPED AS FLOAT)) AS VALOR" +
                              "  FROM TMVOCBHISTPED CAB" +
                              "       INNER JOIN TMVSEQP EQP " +
                              "          ON (EQP.CDEQP = CAB.CDEQP)" +
                              "       INNER JOIN TMVOCLI CLI " +
                              "          ON (CLI.CDCL = CAB.CDCL) ";
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sqlText += 
                              " INNER JOIN TMVOCIDADE CID" +
                              "     ON (CID.CDCID = CLI.CDCIDP AND " +
                              "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                        {
                            sqlText = sqlText +
                              " AND CID.CDCID = " + cidade +
                              " AND CID.DSUF  = " + uf;
                        }
                        sqlText += ") ";
                    }
                    sqlText = sqlText +
                              "  WHERE CAB.CDEQP = '" + EscapaAspas(equipe) + "' ";
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "")
                    {
                        sqlText = sqlText +
                              " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";

                    }
                    if (cliente != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }
                    if (tipoOperacao != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                    }
                    sqlText = sqlText +
                              "   AND CAB.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "   AND CAB.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " GROUP BY 2 ";
                    // The outer query regroups by TMP.CDCID and orders by the city description, so
                    // the final list is alphabetical by name, not by code.
                    sqlText = sqlText +
                              " ) AS TMP " +
                              " GROUP BY TMP.CDCID " +
                              " ORDER BY TMP.DSCID";
                    break;
                // Uses the same outer wrapper as the previous case, but with a single inner part
                // over TMVOHISTCAB.VLFINA filtered by DTPED.
                case EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES:
                    sqlText = " SELECT TMP.DSCID AS DSCID," +
                              "        TMP.CDCID AS CDCID, " +
                              "        TMP.DSUF  AS DSUF, " +
                              "        (TMP.CDCID || TMP.DSUF ) AS CDCIDUF, " +
                              "        SUM(CAST(TMP.VALOR AS FLOAT)) AS VALOR" +
                              "   FROM ( ";
                    //Orçamentos Finalizados
                    sqlText = sqlText +
                              " SELECT " +
                              (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ?
                                "        CID.DSCID  AS DSCID, CID.CDCID  AS CDCID, CID.DSUF AS DSUF, (CID.CDCID || CID.DSUF) AS CDCIDUF, " :
                                "        CLI.DSCIDP AS DSCID, CLI.DSCIDP AS CDCID, CLI.DSUFP AS DSUF, CLI.DSCIDP AS CDCIDUF, ") +
                              "        SUM(CAST(CAB.VLFINA AS FLOAT)) AS VALOR" +
                              "  FROM TMVOHISTCAB CAB" +
                              "       INNER JOIN TMVSEQP EQP " +
                              "          ON (EQP.CDEQP = CAB.CDEQP)" +
                              "       INNER JOIN TMVOCLI CLI " +
                              "          ON (CLI.CDCL = CAB.CDCL) ";
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        sqlText += 
                              " INNER JOIN TMVOCIDADE CID" +
                              "     ON (CID.CDCID = CLI.CDCIDP AND " +
                              "         CID.DSUF  = CLI.DSUFP ";
                        if (cidade != "-1" && cidade != "")
                        {
                            sqlText = sqlText +
                              " AND CID.CDCID = " + cidade +
                              " AND CID.DSUF  = " + uf;
                        }
                        sqlText += ") ";
                    }
                    sqlText = sqlText +
                              "  WHERE CAB.CDEQP = '" + EscapaAspas(equipe) + "' ";
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "")
                    {
                        sqlText = sqlText +
                              " AND CLI.DSCIDP IN (" + (cidade == "-1" ? " SELECT DISTINCT DSCIDP FROM TMVOCLI " : cidade) + ") ";

                    }
                    if (cliente != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";
                    }
                    if (tipoOperacao != "")
                    {
                        sqlText = sqlText +
                              " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + tipoOperacao + ")) ";
                    }
                    // This report filters on DTPED; the other report types use DTEMIS or DTVENC.
                    sqlText = sqlText +
                              "   AND CAB.DTPED >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                              "   AND CAB.DTPED <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                              " GROUP BY 2 ";
                    sqlText = sqlText +
                              " ) AS TMP " +
                              " GROUP BY TMP.CDCID " +
                              " ORDER BY TMP.DSCID";
                    break;
            }
            // One query returns every city row; each drill-down below issues its own query while
            // this table is still open.
            Ldx_DbDataTable vDataTable = Persistencia.Conexao.Connection.SelectTable(sqlText);
              // The loop is do/while and reads the current row before calling Next, so this check
              // keeps it from reading fields of an empty result.
              if (!vDataTable.IsEmpty)
              {
                do
                {
                  // Each city is written as a two-row table: the name in bold, then VALOR
                  // right-aligned and formatted as currency. Every line goes through WriteLineHTML
                  // with the shared builder and handle.
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + vDataTable.FieldByName("DSCID").AsString + "</td>");
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + vDataTable.FieldByName("VALOR").DecimalFormatCurrency().AsString + "</td>");
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                  MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                  // Carteira reports with a group filter drill down through the group level, which
                  // reaches the client level itself. Otherwise a non-empty cliente goes straight
                  // to the client level. Both receive this row's CDCID and DSUF as the city, which
                  // without the city table are the city name and state.
                  if (tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS && grupoCliente != "")
                  {
                      Rel_TitulosFaturarFaturadosMontaGrupoClientes(ref builderResumo, 
                                                                    ref handle,
                                                                    ref qtdClientes, 
                                                                    ref qtdPedidos, 
                                                                    dataInicio, 
                                                                    dataFim,
                                                                    equipe, 
                                                                    vDataTable.FieldByName("CDCID").AsString,
                                                                    vDataTable.FieldByName("DSUF").AsString,
                                                                    cliente,
                                                                    exibeTitulos,
                                                                    tipoOperacao,
                                                                    grupoCliente);
                  }else
                     if (cliente != "")
                     {
                        // For admin report types with a client filter this branch runs and the
                        // Titulos block below is skipped.
                        Rel_TitulosFaturarFaturadosMontaClientes(ref builderResumo, 
                                                                 ref handle,
                                                                 ref qtdClientes,
                                                                 ref qtdPedidos,
                                                                 tipoRelatorio, 
                                                                 equipe, 
                                                                 vDataTable.FieldByName("CDCID").AsString,
                                                                 vDataTable.FieldByName("DSUF").AsString,
                                                                 dataInicio,
                                                                 dataFim, 
                                                                 cliente,
                                                                 exibeTitulos,
                                                                 tipoOperacao,
                                                                 grupoCliente);
                     }
                  // This check is separate from the branch above, so only the two admin report
                  // types can reach Rel_TitulosFaturarFaturadosMontaTitulos, and only when no
                  // client filter was given.
                  if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG || tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                  {
                      if (cliente == "")
                      {
                          // cliente is passed as an empty string, so this call never receives a
                          // client list even though the report may have other filters.
                          Rel_TitulosFaturarFaturadosMontaTitulos(ref builderResumo,
                                                                  ref handle,
                                                                  ref qtdPedidos,
                                                                  ref qtdClientes,
                                                                  tipoRelatorio,
                                                                  equipe,
                                                                  vDataTable.FieldByName("CDCID").AsString,
                                                                  vDataTable.FieldByName("DSUF").AsString,
                                                                  dataInicio,
                                                                  dataFim,
                                                                  "",
                                                                  exibeTitulos,
                                                                  tipoOperacao);
                      }
                  }
                } while (vDataTable.Next());
              }
              // The table is released only after every nested section for all rows has been
              // written.
              vDataTable.Dispose(); 
        }        

        /// <summary>
        /// Writes one block per client group inside a single city for the carteira (TMVOTIT)
        /// report. It receives the parent row's CDCID and DSUF as cidade and uf, and applies the
        /// same team, group, client and due-date filters as the parent query. For each group row it
        /// renders a lighter-coloured header, then drills into the client level for that group when
        /// a client filter is present.
        /// </summary>
        private void Rel_TitulosFaturarFaturadosMontaGrupoClientes(ref StringBuilder builderResumo, ref IntPtr handle, ref int qtdClientes, ref int qtdPedidos, DateTime dataInicio, DateTime dataFim, string equipe, string cidade, string uf, string cliente, Boolean exibeTitulos, string tipoOperacao, string grupoCliente)
        {
            // The group join is always present here, so titles of clients without a TMVOGRCLI row
            // are not counted at this level.
            string sqlText = " SELECT "+
                             "         CLI.CDGRCL AS CDGRCL, "+
                             "         GRCLI.DSGRCL AS DSGRCL, "+
                             "         SUM(CAST(TIT.VLTIT AS FLOAT)) AS VALOR" +                              
                             "  FROM TMVOTIT TIT" +
                             "       INNER JOIN TMVSEQP EQP " +
                             "          ON (EQP.CDEQP = TIT.CDEQP)" +
                             "       INNER JOIN TMVOCLI CLI " +
                             "          ON (CLI.CDCL = TIT.CDCL)" +
                             "       INNER JOIN TMVOGRCLI GRCLI " +
                             "          ON (GRCLI.CDGRCL = CLI.CDGRCL) ";
            // Unlike the city level, cidade and uf are escaped and quoted here, because they
            // arrive as raw values read from the parent result row.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                sqlText += 
                      " INNER JOIN TMVOCIDADE CID" +
                      "     ON (CID.CDCID = CLI.CDCIDP AND " +
                      "         CID.DSUF  = CLI.DSUFP ";
                // A cidade of "-1" or "" adds no city condition to the join, so every city for the
                // team is summed.
                if (cidade != "-1" && cidade != "")
                {
                    sqlText = sqlText +
                      " AND CID.CDCID = '" + EscapaAspas(cidade) +"'" +
                      " AND CID.DSUF  = '" + EscapaAspas(uf) + "' ";
                }
                sqlText += ") ";
            }
            // The team is matched by equality only.
            sqlText = sqlText +
                      "  WHERE TIT.CDEQP = '" + EscapaAspas(equipe) + "' ";
            // Without the city table, the city is matched by name and state equality, not by an IN
            // list; the parent passes the city name as cidade in this mode, so the pair selects
            // the same city the parent row summed.
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "")
            {
                sqlText = sqlText +
                      "        AND CLI.DSCIDP = '" + EscapaAspas(cidade) + "' " +
                      "        AND CLI.DSUFP = '" + EscapaAspas(uf) + "' ";

            }
            // "-1" keeps every group code; otherwise the list is inserted as-is, as at the city
            // level.
            if (grupoCliente != "")
            {
                sqlText = sqlText +
                      " AND CLI.CDGRCL  IN (" + (grupoCliente == "-1" ? " SELECT DISTINCT CDGRCL FROM TMVOGRCLI " : grupoCliente) + ") ";
            }            
            // The client filter is repeated so that group totals match the client subset the
            // report was asked for.
            if (cliente != "")
            {
                sqlText = sqlText +
                              " AND TIT.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : cliente) + ") ";       
            }            
            // GROUP BY 1 groups by CDGRCL and ORDER BY 2 sorts by the group description, so groups
            // appear alphabetically. Dates are truncated to midnight as at the city level.
            sqlText = sqlText +
                      "   AND TIT.DTVENC >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                      "   AND TIT.DTVENC <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                      " GROUP BY 1 " +
                      " ORDER BY  2";
            Ldx_DbDataTable vDataTable = Persistencia.Conexao.Connection.SelectTable(sqlText);
            if (!vDataTable.IsEmpty)
            {
                do
                {
                    // Same two-row layout as a city block, with the group description in bold and
                    // a lighter background so groups nest visually under their city.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #70dbfa; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + vDataTable.FieldByName("DSGRCL").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + vDataTable.FieldByName("VALOR").DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    // Without a client filter no client rows are written under the group.
                    if (cliente != "")
                    {
                        // The report type is fixed to REL_CARTEIRA_TITULOS, and grupoCliente is
                        // replaced by this row's single CDGRCL, so the client level lists only
                        // clients of the current group in the current city.
                        Rel_TitulosFaturarFaturadosMontaClientes(ref builderResumo,
                                                                 ref handle,
                                                                 ref qtdClientes, 
                                                                 ref qtdPedidos, 
                                                                 EN_TipoRelatorio.REL_CARTEIRA_TITULOS, 
                                                                 equipe, 
                                                                 cidade, 
                                                                 uf, 
                                                                 dataInicio, 
                                                                 dataFim, 
                                                                 cliente, 
                                                                 exibeTitulos, 
                                                                 tipoOperacao, 
                                                                 vDataTable.FieldByName("CDGRCL").AsString);
                    }
                } while (vDataTable.Next());
            }
            // Released after all client sections for every group have been written.
            vDataTable.Dispose(); 
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b. It only escapes quotes and does not add the surrounding ones.
        /// </summary>
        private static string EscapaAspas(string valor)
        {
            // A null input returns null instead of throwing, so concatenating the result adds
            // nothing to the SQL text.
            return valor == null ? null : valor.Replace("'", "''");
        }
    } 
}
