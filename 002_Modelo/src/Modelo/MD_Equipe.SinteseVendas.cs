/*
 * Builds HTML summary reports and one SQL query for the team model. Each report is a chain of
 * nested database reads: a parent level loops over its rows and calls the next level with the
 * current key, and every level writes styled table blocks through MDN_GlobalVars.WriteLineHTML.
 * The sales summary runs team, then branch (only when the profile uses branches), then period
 * body. The campaign chain runs team, campaign, then product subgroup, and has a legend writer
 * with matching colours. The public entry points create the builder and handle once and pass them
 * by reference down the whole chain, so the output follows the order of the nested loops; several
 * arguments treat "-1" as meaning no filter.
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
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example
        /// O'Neil becomes O''Neil. Null comes back as null, and the callers' string concatenation
        /// then renders it as nothing, giving ''.
        /// </summary>
        private static string EscapaTextoSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into the body of a SQL IN list, with every item quoted
        /// exactly once. Null or empty input returns an empty string.
        /// </summary>
        private static string MontaListaSql(string lista)
        {
            if (string.IsNullOrEmpty(lista))
                return "";

            // The split is on every comma, so a comma inside a quoted item also separates it.
            string[] itens = lista.Split(',');
            for (int i = 0; i < itens.Length; i++)
            {
                // Trimming first lets a list written with spaces, such as "A, B", produce 'A','B'
                // rather than items with leading blanks.
                string item = itens[i].Trim();
                // Items already wrapped in single quotes are unwrapped and their doubled quotes
                // collapsed before re-escaping. This makes " A , 'B''C' " and "A,B'C" both yield
                // 'A','B''C'. The length check keeps a lone quote from being treated as wrapped,
                // so "'" becomes ''''.
                if (item.Length >= 2 && item[0] == '\'' && item[item.Length - 1] == '\'')
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                // Every item is escaped and wrapped here, whatever quoting the caller used.
                itens[i] = "'" + EscapaTextoSql(item) + "'";
            }
            return string.Join(",", itens);
        }

        #region Sintese Campanhas

        /// <summary>
        /// Writes a key of placeholder labels in the same colours the campaign chain uses for its
        /// levels. The order is dark blue for team, medium blue for campaign and light blue for
        /// subgroup, then a grey three-column row for negotiated total, goal and shortfall. It ends
        /// with two line breaks.
        /// </summary>
        private void Rel_ConsultaCampanhasMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[VENDEDOR]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[CAMPANHA]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">[SUBGRUPO DE PRODUTOS]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 33%;\">[TOTAL NEGOCIADO]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">[META]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">[FALTA PARA A META]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br><br>");
        }

        /// <summary>
        /// Lists the teams that have campaign rows, joined to TMVSEQP for their names and sorted by
        /// name. A codEquipe of "-1" drops the WHERE clause, so every such team is included. Each
        /// team gets a dark blue header, its campaigns, and two line breaks.
        /// </summary>
        private void Rel_ConsultaCampanhasMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe)
        {
            string sql = " SELECT CAM.CDEQP  AS CDEQP, " +
                         "        EQP.DSNOME AS DSNOME " +
                         " FROM TMVOCAMPANHAS CAM " +
                         "      INNER JOIN TMVSEQP EQP " +
                         "         ON (EQP.CDEQP = CAM.CDEQP) " +

                         (codEquipe != "-1" ? " WHERE CAM.CDEQP = '" + EscapaTextoSql(codEquipe) + "' " : "") +

                         " GROUP BY CAM.CDEQP " +
                         " ORDER BY EQP.DSNOME ";

            // IsEmpty is checked before the do/while because the loop body reads the current row
            // before the first Next call. Dispose runs whether or not rows were found.
            var temp = Persistencia.Conexao.Connection.SelectTable(sql);
            if (temp.IsEmpty == false)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + temp.FieldByName("DSNOME").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // Passes the row's CDEQP rather than the incoming argument, so with "-1" each
                    // team gets only its own campaigns.
                    Rel_ConsultaCampanhasMontaCampanhas(ref builderResumo, ref handle, temp.FieldByName("CDEQP").AsString);

                    // Two line breaks separate one team's block from the next.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br><br>");

                } while (temp.Next() == true);
            }
            temp.Dispose();
        }

        /// <summary>
        /// Reads the distinct campaign names for one team, grouped and sorted by DSCAMP. Each name
        /// gets a medium blue header followed by its product subgroups.
        /// </summary>
        private void Rel_ConsultaCampanhasMontaCampanhas(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe)
        {
            string sql = " SELECT DSCAMP " +
                         " FROM TMVOCAMPANHAS CAM " +
                         "      INNER JOIN TMVSEQP EQP " +
                         "         ON (EQP.CDEQP = CAM.CDEQP) " +

                         " WHERE CAM.CDEQP = '" + EscapaTextoSql(codEquipe) + "' " +

                         " GROUP BY DSCAMP " +
                         " ORDER BY DSCAMP ";

            var temp = Persistencia.Conexao.Connection.SelectTable(sql);
            if (temp.IsEmpty == false)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + temp.FieldByName("DSCAMP").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // The campaign name itself is the key for the next level, so the subgroup
                    // query escapes it again before filtering on DSCAMP.
                    Rel_ConsultaCampanhasMontaGrupos(ref builderResumo, ref handle, codEquipe, temp.FieldByName("DSCAMP").AsString);
                } while (temp.Next() == true);
            }
            temp.Dispose();
        }

        /// <summary>
        /// Writes one light blue header and one grey values row per product subgroup of the given
        /// team and campaign, sorted by DSSGCP. NULL negotiated or goal values count as zero. DIF
        /// is goal minus negotiated, floored at zero: a goal of 1000 with 400 negotiated gives 600,
        /// and a goal of 1000 with 1200 negotiated gives 0.
        /// </summary>
        private void Rel_ConsultaCampanhasMontaGrupos(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, string campanha)
        {
            string sql = " SELECT DSSGCP, " +
                         "\t\tIFNULL(VLTNEG, 0.0000) AS VLTNEG, " +
                         "\t\tIFNULL(VLMTSG, 0.0000) AS VLMTSG, " +
                         "     (CASE WHEN (IFNULL(VLMTSG, 0.0000) - IFNULL(VLTNEG, 0.0000)) < 0.0000 " +
                         "           THEN 0.0 " +
                         "           ELSE (IFNULL(VLMTSG, 0.0000) - IFNULL(VLTNEG, 0.0000)) END) AS DIF " +
                         " FROM TMVOCAMPANHAS " +
                         " WHERE CDEQP  = '" + EscapaTextoSql(codEquipe) + "' " +
                         "   AND DSCAMP = '" + EscapaTextoSql(campanha) + "' " +
                         " ORDER BY DSSGCP ";

            var temp = Persistencia.Conexao.Connection.SelectTable(sql);
            if (temp.IsEmpty == false)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + temp.FieldByName("DSSGCP").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // All three amounts use thousand grouping with the NumCasasDecimais places
                    // from the global parameters.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 33%;\">" + temp.FieldByName("VLTNEG").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">" + temp.FieldByName("VLMTSG").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">" + temp.FieldByName("DIF").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                } while (temp.Next() == true);
            }
            temp.Dispose();
        }

        #endregion

        #region Sintese de Vendas

        /// <summary>
        /// Entry point for the sales summary. It starts an empty builder and a zero handle, lets
        /// the team level fill them, and returns the builder's text. The boolean from the team
        /// level is not read, so a team with no summary rows yields an empty string.
        /// </summary>
        public string GeraConsultaSinteseVendas(string codEquipe, string codFilial)
        {
            StringBuilder builderResumo = new StringBuilder();
            // new IntPtr() equals IntPtr.Zero. Because it goes down by reference, any value a
            // writer sets on it carries into the following calls.
            IntPtr handle = new IntPtr();

            Rel_SinteseVendasMontaEquipes(ref builderResumo, ref handle, codEquipe, codFilial);

            return builderResumo.ToString();
        }

        /// <summary>
        /// Filters TMVOSINTESEVENDA on exactly codEquipe, with no "-1" case at this level, and
        /// GROUP BY collapses the summary rows to one per team, named from TMVSEQP. Returns true
        /// only when the query found at least one row.
        /// </summary>
        private bool Rel_SinteseVendasMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, string codFilial)
        {
            bool retorno = false;
            string sql = " SELECT EQP.CDEQP  AS CDEQP, " +
                         "        EQP.DSNOME AS DSNOME " +
                         " FROM TMVOSINTESEVENDA SINTESEVENDA " +
                         "      INNER JOIN TMVSEQP EQP " +
                         "         ON (EQP.CDEQP = SINTESEVENDA.CDEQP) " +

                         " WHERE SINTESEVENDA.CDEQP = '" + EscapaTextoSql(codEquipe) + "' " +

                         " GROUP BY EQP.CDEQP " +
                         " ORDER BY EQP.DSNOME ";


            var temp = Persistencia.Conexao.Connection.SelectTable(sql);
            if (temp.IsEmpty == false)
            {
                // Set before the loop, so the result depends only on whether the team query found
                // rows, not on what the lower levels write.
                retorno = true;

                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + temp.FieldByName("DSNOME").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // With the branch flag on, the output nests team, branch, period. Otherwise
                    // periods are listed straight under the team, and "-1" means no branch filter.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                    {
                        Rel_SinteseVendasMontaFiliais(ref builderResumo, ref handle, temp.FieldByName("CDEQP").AsString, codFilial);
                    }
                    else
                    {
                        // Uses the codEquipe argument. Since the query filtered on that same
                        // value, it equals the row's CDEQP.
                        Rel_SinteseVendasMontaCorpo(ref builderResumo, ref handle, codEquipe, "-1");
                    }

                    // Two line breaks close each team block, after its branches or periods.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br><br>");

                } while (temp.Next() == true);
            }
            temp.Dispose();

            return retorno;
        }

        /// <summary>
        /// Lists the branches that have summary rows for the team, named from TMVOFILIAL and
        /// grouped and sorted by DSFILI. A codFilial of "-1" leaves out the branch condition, so
        /// all of the team's branches appear.
        /// </summary>
        private void Rel_SinteseVendasMontaFiliais(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, string codFilial)
        {
            string sql = " SELECT  FILIAL.CDFILI,  " +
                         "         FILIAL.DSFILI " +

                         " FROM TMVOSINTESEVENDA SINTESEVENDA " +
                         "      INNER JOIN TMVOFILIAL FILIAL " +
                         "         ON (FILIAL.CDFILI  = SINTESEVENDA.CDFILI) " +

                         " WHERE SINTESEVENDA.CDEQP = '" + EscapaTextoSql(codEquipe) + "' " +

                         (codFilial != "-1" ? " AND SINTESEVENDA.CDFILI = '" + EscapaTextoSql(codFilial) + "' " : " ") +

                         " GROUP BY DSFILI " +
                         " ORDER BY DSFILI ";

            var temp = Persistencia.Conexao.Connection.SelectTable(sql);
            if (temp.IsEmpty == false)
            {
                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">" + temp.FieldByName("DSFILI").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // The row's CDFILI is passed on, so each body is limited to that one branch
                    // even when the caller asked for all of them.
                    Rel_SinteseVendasMontaCorpo(ref builderResumo, ref handle, codEquipe, temp.FieldByName("CDFILI").AsString);

                } while (temp.Next() == true);
            }
            temp.Dispose();
        }

        /// <summary>
        /// Writes one block per summary period of the team, ordered by DTINI, limited to one branch
        /// unless codFilial is "-1". DateTimeUnixToDateTime converts the stored start and end dates
        /// in SQL. Every numeric column is coalesced to zero so the formatters below receive a
        /// number.
        /// </summary>
        private void Rel_SinteseVendasMontaCorpo(ref StringBuilder builderResumo, ref IntPtr handle, string codEquipe, string codFilial)
        {
            string sql = " SELECT " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTINI") + " AS DTINI, " +
                         Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTFIM") + " AS DTFIM, " +
                         "\t\t   IFNULL(VLCOMI, 0.0000) AS VLCOMI, " +
                         "\t\t   IFNULL(VLMETA, 0.0000) AS VLMETA, " +
                         "\t\t   IFNULL(VLATME, 0.0000) AS VLATME, " +
                         "\t\t   IFNULL(PCATME, 0.0000) AS PCATME, " +
                         "\t\t   IFNULL(QTTOPR, 0) AS QTTOPR, " +
                         "\t\t   IFNULL(QTPRPO, 0) AS QTPRPO, " +
                         "\t\t   IFNULL(PCATPR, 0.0000) AS PCATPR, " +
                         "\t\t   IFNULL(QTTOCL, 0) AS QTTOCL, " +
                         "\t\t   IFNULL(QTCLPO, 0) AS QTCLPO, " +
                         "\t\t   IFNULL(PCATCL , 0.0000) AS PCATCL" +
                         "   FROM TMVOSINTESEVENDA " +
                         " WHERE CDEQP  = '" + EscapaTextoSql(codEquipe) + "' " +

                         (codFilial != "-1" ? "   AND CDFILI = '" + EscapaTextoSql(codFilial) + "' " : " ") +

                         " ORDER BY DTINI" + " ";

            // Each row of this result is one period; with no rows the method writes nothing for
            // that team or branch.
            var temp = Persistencia.Conexao.Connection.SelectTable(sql);
            if (temp.IsEmpty == false)
            {
                do
                {
                    // Each period renders in a fixed order: date range, commission, goal,
                    // products, then clients. Each part is a light blue title table followed by a
                    // grey table of label and value pairs.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Data Inicial </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> Data Final </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // DateTimeToDataPadrao formats the converted DTINI and DTFIM values for
                    // display.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\">" + temp.FieldByName("DTINI").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">" + temp.FieldByName("DTFIM").DateTimeToDataPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Comissão: </td>");
                    // Money values are wrapped in a new Ldx_Object holding the decimal and
                    // formatted with DecimalFormatCurrency.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + (new Ldx_Object(temp.FieldByName("VLCOMI").AsDecimal)).DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Meta </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Meta: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + (new Ldx_Object(temp.FieldByName("VLMETA").AsDecimal)).DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Atingido: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + (new Ldx_Object(temp.FieldByName("VLATME").AsDecimal)).DecimalFormatCurrency().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Percentual Atingido: </td>");
                    // The goal and product percentages use thousand grouping with NumCasasDecimais
                    // places and get a trailing percent sign.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + (new Ldx_Object(temp.FieldByName("PCATME").AsDecimal)).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " % </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Produtos </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Qtde. Total: </td>");
                    // Quantities are printed through AsString as returned, with no number
                    // formatting.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + temp.FieldByName("QTTOPR").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Qtde. Positivado: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + temp.FieldByName("QTPRPO").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Percentual Atingido: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + (new Ldx_Object(temp.FieldByName("PCATPR").AsDecimal)).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " % </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Clientes </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Qtde. Total: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + temp.FieldByName("QTTOCL").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Qtde. Positivado: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + temp.FieldByName("QTCLPO").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Percentual Positivado: </td>");
                    // PCATCL is printed through AsString, not the decimal formatter used for
                    // PCATME and PCATPR, so its digits follow the field's own string conversion.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + temp.FieldByName("PCATCL").AsString + " % </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                } while (temp.Next() == true);
            }
            temp.Dispose();
        }
        #endregion

        #region Mapa de Motivos de Não Venda

        /// <summary>
        /// Builds and returns, without running it, a query of no-sale events for a map, one row per
        /// TMVOHISTMNV record. Each row has a fixed title, the reason code, and latitude and
        /// longitude cast to FLOAT(14,6), with empty or NULL read as 0. It also has a multi-line
        /// description giving seller, client, reason and formatted date.
        /// </summary>
        public string GeraConsultaMapaMotivosNaoVenda(DateTime dataInicio, DateTime dataFim, string equipe, string cliente)
        {
            string sql = "";

            // The LEFT JOIN to TMVOMOTNVENDA keeps events whose code has no reason record, and
            // COALESCE shows '-' for them. The inner joins drop events whose team or client is
            // missing from TMVSEQP or TMVOCLI.
            sql = " SELECT 'Dados do Motivo de Não Venda' AS TITULO, " +
                  "        MNV.CDMOT AS CODIGO, " +
                  "        CAST((CASE WHEN MNV.VLLAT  IS NULL OR MNV.VLLAT  = '' THEN 0 ELSE MNV.VLLAT  END) AS FLOAT(14,6)) AS VLLAT, " +
                  "        CAST((CASE WHEN MNV.VLLONG IS NULL OR MNV.VLLONG = '' THEN 0 ELSE MNV.VLLONG END) AS FLOAT(14,6)) AS VLLONG, " +
                  "        'Vendedor\n'   || EQP.DSNOME                || '\n\nCliente\n' || CLI.DSRAZ  || " +
                  "        '\n\nMotivo\n' || COALESCE(MTV.DSMOT, '-')  || '\n\nData\n'    || " + Persistencia.Conexao.Connection.DateTimeUnixToDateTimePadrao("MNV.DTMNV") + " AS DESCRICAO " +
                  "   FROM TMVOHISTMNV   MNV LEFT JOIN " +
                  "        TMVOMOTNVENDA MTV ON (MTV.CDMOT = MNV.CDMOT) INNER JOIN " +
                  "        TMVSEQP       EQP ON (EQP.CDEQP = MNV.CDEQP) INNER JOIN " +
                  "        TMVOCLI       CLI ON (CLI.CDCL  = MNV.CDCL) ";

            // "-1" expands to a subquery over all teams. Any other value is read as a comma list,
            // so "12,'15'" becomes IN ('12','15').
            sql = sql + " WHERE MNV.CDEQP IN (" + (equipe == "-1" ? " SELECT CDEQP FROM TMVSEQP " : MontaListaSql(equipe)) + ") ";

            // Clients follow the same rule, with "-1" selecting every CDCL in TMVOCLI.
            sql = sql + " AND MNV.CDCL IN (" + (cliente == "-1" ? " SELECT CDCL FROM TMVOCLI " : MontaListaSql(cliente)) + ") ";

            // Both bounds pass through .Date, which drops the time of day, before conversion to
            // the stored unix form. Both ends of the range are inclusive.
            sql = sql + " AND MNV.DTMNV >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) +
                        " AND MNV.DTMNV <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                        " AND (MNV.VLLAT  <> '' OR MNV.VLLAT  <> NULL) " +
                        " AND (MNV.VLLONG <> '' OR MNV.VLLONG <> NULL) " +
                        " ORDER BY DSMOT ";

            // Returning SQL rather than HTML leaves the caller to execute it and place the points.
            return sql;
        }
        #endregion

        #region Motivos de Não Venda

        /// <summary>
        /// Entry point for the no-sale reasons report, built like GeraConsultaSinteseVendas. A
        /// fresh builder and zero handle go by reference to Rel_MotivosNaoVendaMontaEquipes with
        /// the period, team and client filters, and the method returns the text written into the
        /// builder.
        /// </summary>
        public string GeraConsultaMotivosNaoVenda(DateTime dataInicio, DateTime dataFim, string equipe, string cliente)
        {
            StringBuilder builderResumo = new StringBuilder();
            IntPtr handle = new IntPtr();

            Rel_MotivosNaoVendaMontaEquipes(ref builderResumo, ref handle, dataInicio, dataFim, equipe, cliente);

            return builderResumo.ToString();
        }
        #endregion
    }
}
