/*
 * Maps a promotional combo record to table TMVOCOMBPROM and builds a browsable HTML report of
 * every combo. GeraConsultaHTML opens the main page and writes a legend block of bracketed
 * placeholders. ConsultaGeraCombos then walks all combos ordered by description, writing each
 * header and, through ConsultaGeraItensCombo, its product rows. For each combo,
 * ConsultaGeraAliados writes a separate page named after the combo code when allied groups exist,
 * and the main page links to it only when that call returns true. Child pages link back by the
 * main file name alone, so all pages must sit in the same directory, and font size and derivation
 * rows come from MDN_GlobalVars at write time.
 */
using System;
using Persistencia;
using System.Text;
using System.Landix;
using System.IO;

namespace Modelo
{
    /// <summary>
    /// Each public property wraps a private field registered in the constructor's mapping, and its
    /// setter flags that mapped field through IncField; the field initializers below set values
    /// directly without flagging anything.
    /// </summary>
    public class MD_CadComboPromocional : ModelBase
    {
        public string Codigo
        {
            get { return _codigo; }
            set 
            { 
                _codigo = value;
                // The lookup uses the attribute string given to AddField in the constructor, so
                // renaming a field means changing both strings together, otherwise this lookup
                // finds no matching field.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public string Descricao
        {
            get { return _descricao; }
            set 
            { 
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }
        
        public decimal QtdeInicial
        {
            get { return _qtdeInicial; }
            set
            {
                _qtdeInicial = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtdeInicial").IncField = true;
            }
        }

        public decimal QtdeFinal
        {
            get { return _qtdeFinal; }
            set
            {
                _qtdeFinal = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtdeFinal").IncField = true;
            }
        }

        public decimal ValorInicial
        {
            get { return _valorInicial; }
            set
            {
                _valorInicial = value;
                MappingTable.Fields.Find(p => p.Atributo == "_valorInicial").IncField = true;
            }
        }

        public decimal ValorFinal
        {
            get { return _valorFinal; }
            set
            {
                _valorFinal = value;
                MappingTable.Fields.Find(p => p.Atributo == "_valorFinal").IncField = true;
            }
        }

        public string IdfFormaAplicacao
        {
            get { return _idfFormaAplicacao; }
            set
            {
                _idfFormaAplicacao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfFormaAplicacao").IncField = true;
            }
        }

        public string IdfElemento
        {
            get { return _idfElemento; }
            set
            {
                _idfElemento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfElemento").IncField = true;
            }
        }

        /// <summary>
        /// Values an unloaded instance carries: code "0", description "-", decimals 0 and both
        /// indicators "0"; the report methods test the same "0" convention on the IDVLPD and IDECOM
        /// values they read from the table.
        /// </summary>
        private string _codigo = "0";
        private string _descricao = "-";
        private decimal _qtdeInicial;
        private decimal _qtdeFinal;
        private decimal _valorInicial;
        private decimal _valorFinal;
        private string _idfFormaAplicacao = "0";
        private string _idfElemento = "0";

        public MD_CadComboPromocional()
            : base(Conexao.Connection)
        {
            // Each AddField pairs a column of TMVOCOMBPROM with the private field name the setters
            // search for; CDCBPR is the only one whose third argument is true.
            MappingTable = new MappingTable("TMVOCOMBPROM");
            MappingTable.AddField("CDCBPR", "_codigo", true, true);
            MappingTable.AddField("DSCBPR", "_descricao", false, true);
            MappingTable.AddField("QTINIC", "_qtdeInicial", false, true);
            MappingTable.AddField("QTFINA", "_qtdeFinal", false, true);
            MappingTable.AddField("VLINIC", "_valorInicial", false, true);
            MappingTable.AddField("VLFINA", "_valorFinal", false, true);
            MappingTable.AddField("IDVLPD", "_idfFormaAplicacao", false, true);
            MappingTable.AddField("IDECOM", "_idfElemento", false, true);
        }

        /// <summary>
        /// Chaining to this() builds the mapping first, so the Codigo setter can find its field,
        /// and Load runs with the code already assigned.
        /// </summary>
        public MD_CadComboPromocional(string codigo)
            : this()
        {
            Codigo = codigo;
            Load();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'BRIEN
        /// becomes O''BRIEN; null passes through as null.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Creates or overwrites the file at diretorio + nomeArquivo; the two are joined with no
        /// separator, so diretorio must end with one. Only nomeArquivo, not the full path, is
        /// handed down as the back-link target for child pages, and the writer is closed after both
        /// blocks are written.
        /// </summary>
        public static void GeraConsultaHTML(string diretorio, string nomeArquivo)
        {
            StreamWriter writerHTML = new StreamWriter(diretorio + nomeArquivo, false, Encoding.Default, 1024);
            writerHTML.WriteLine("<HTML>");
            writerHTML.WriteLine("  <BODY>");
            // The legend goes first so its placeholder layout sits above the real combo blocks
            // that copy it.
            ConsultaGeraLegendaCombos(ref writerHTML);
            ConsultaGeraCombos(ref writerHTML, diretorio, nomeArquivo);
            writerHTML.WriteLine("  </BODY>");
            writerHTML.WriteLine("</HTML>");
            writerHTML.Close();
        }

        /// <summary>
        /// Writes one sample block with bracketed labels instead of data, using the same tables,
        /// colours and column widths as ConsultaGeraCombos and ConsultaGeraItensCombo, so a reader
        /// can match each cell position to its meaning. The writer is passed by ref but never
        /// reassigned.
        /// </summary>
        private static void ConsultaGeraLegendaCombos(ref StreamWriter writerHTML)
        {
            writerHTML.WriteLine("      <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            writerHTML.WriteLine("          <tr>");
            writerHTML.WriteLine("              <td style=\"font-weight:bold;\">[DESCRIÇÃO DO COMBO]</td>");
            writerHTML.WriteLine("          </tr>");
            writerHTML.WriteLine("      </table>");
            writerHTML.WriteLine("      <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            writerHTML.WriteLine("          <tr>");
            writerHTML.WriteLine("              <td style=\"width:34%;\" align=\"right\">[QTDE INICIAL]</td>");
            writerHTML.WriteLine("              <td style=\"width:28%;\" align=\"right\">[QTDE FINAL]</td>");
            writerHTML.WriteLine("          </tr>");
            writerHTML.WriteLine("          <tr>");
            writerHTML.WriteLine("              <td style=\"width:34%;\" align=\"right\">[VALOR INICIAL]</td>");
            writerHTML.WriteLine("              <td style=\"width:28%;\" align=\"right\">[VALOR FINAL]</td>");
            writerHTML.WriteLine("          </tr>");
            writerHTML.WriteLine("      </table>");
            writerHTML.WriteLine("      <table style=\"background-color: #F8F8F8; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            writerHTML.WriteLine("          <tr>");
            writerHTML.WriteLine("              <td style=\"font-weight:bold;\">[PRODUTO]</td>");
            writerHTML.WriteLine("          </tr>");
            // Same condition as the item rows, keeping the legend aligned with the data rows.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td>[DERIVAÇÃO]</td>");
                writerHTML.WriteLine("          </tr>");
            }
            writerHTML.WriteLine("          <tr>");
            writerHTML.WriteLine("              <td align=\"right\">[VALOR OU DESCONTO]</td>");
            writerHTML.WriteLine("          </tr>");
            writerHTML.WriteLine("      </table>");
            writerHTML.WriteLine("  <br>");
            // Stands for the allied-groups link bar, which ConsultaGeraCombos emits only for
            // combos that have allies.
            writerHTML.WriteLine("      <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            writerHTML.WriteLine("          <tr>");
            writerHTML.WriteLine("              <td style=\"width:33%; font-weight:bold;\" align=\"right\">[GRUPOS ALIADOS]</td>");
            writerHTML.WriteLine("          </tr>");
            writerHTML.WriteLine("      </table>");
            writerHTML.WriteLine("  <br>");
            writerHTML.WriteLine("  <br>");
        }

        private static void ConsultaGeraCombos(ref StreamWriter writerHTML, string diretorio, string htmlPai)
        {
            // Reads every combo with no filter, sorted by description; a new instance is created
            // here only to reach RetrieveALL.
            Ldx_DbDataTable tblCombo = new MD_CadComboPromocional().RetrieveALL("CDCBPR, DSCBPR, QTINIC, QTFINA, VLINIC, VLFINA, IDVLPD, IDECOM", "", "ORDER BY DSCBPR");
            // The do/while runs its body on the current row before calling Next, so the IsEmpty
            // check keeps the body from reading fields of an empty table.
            if (!tblCombo.IsEmpty)
            {
                do
	            {
                    writerHTML.WriteLine("      <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td style=\"font-weight:bold;\">" + tblCombo.FieldByName("DSCBPR").AsString + "</td>");
                    writerHTML.WriteLine("          </tr>");
                    writerHTML.WriteLine("      </table>");
                    writerHTML.WriteLine("      <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td style=\"width:34%;\" align=\"right\">" + tblCombo.FieldByName("QTINIC").AsString + "</td>");
                    writerHTML.WriteLine("              <td style=\"width:28%;\" align=\"right\">" + tblCombo.FieldByName("QTFINA").AsString + "</td>");
                    writerHTML.WriteLine("          </tr>");
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td style=\"width:34%;\" align=\"right\">" + tblCombo.FieldByName("VLINIC").AsString + "</td>");
                    writerHTML.WriteLine("              <td style=\"width:28%;\" align=\"right\">" + tblCombo.FieldByName("VLFINA").AsString + "</td>");
                    writerHTML.WriteLine("          </tr>");
                    writerHTML.WriteLine("      </table>");
                    // Items are written before the allied check so they appear directly under the
                    // combo header; the current row's code and its IDVLPD and IDECOM indicators
                    // select the item query and the value format.
                    ConsultaGeraItensCombo(ref writerHTML, tblCombo.FieldByName("CDCBPR").AsString, tblCombo.FieldByName("IDVLPD").AsString, tblCombo.FieldByName("IDECOM").AsString);
                    // ConsultaGeraAliados writes the child page as a side effect and returns
                    // whether it did, so the link below points only at pages that were created.
                    if (ConsultaGeraAliados(tblCombo.FieldByName("CDCBPR").AsString, diretorio, htmlPai))
                    {
                        writerHTML.WriteLine("  <br>");
                        writerHTML.WriteLine("      <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        writerHTML.WriteLine("          <tr>");
                        writerHTML.WriteLine("              <td style=\"width:33%; font-weight:bold;\" align=\"right\">");
                        // Relative link to CDCBPR + ".html", matching the file name
                        // ConsultaGeraAliados creates in the same directory; e.g. combo 15 links
                        // to 15.html.
                        writerHTML.WriteLine("                  <a href=\"" + tblCombo.FieldByName("CDCBPR").AsString + ".html\"><font color=#FFFFFF>GRUPOS ALIADOS >></font></a>");
                        writerHTML.WriteLine("              </td>");
                        writerHTML.WriteLine("          </tr>");
                        writerHTML.WriteLine("      </table>");
                    }
                    writerHTML.WriteLine("  <br>");
                    writerHTML.WriteLine("  <br>");
	            } while(tblCombo.Next());
            }
            // Disposed after the loop, whether or not any row was read.
            tblCombo.Dispose();
        }

        /// <summary>
        /// idfElemento selects the source: "0" lists products tied to the combo in TMVOITCOMBPROM
        /// by product and derivation, with their stored promotional value; any other value lists
        /// every product whose group is tied to the combo in TMVOGRPRCOMBPROM, with VLPROM set to
        /// the literal 0. idfFormaAplicacao then picks what is shown: "0" shows VLPROM as currency,
        /// anything else shows PCDESC with two decimals and a percent sign.
        /// </summary>
        private static void ConsultaGeraItensCombo(ref StreamWriter writerHTML, string codCombo, string idfFormaAplicacao, string idfElemento)
        {
            // The conditional splices in either the product-based or the group-based FROM/WHERE
            // tail before the shared ORDER BY; the combo code is escaped before it is quoted.
            string sql = @" SELECT (PRO.CDPROD || ' - ' || PRO.DSITEM) AS PRODUTO, 
                        (PRO.CDDRV  || ' - ' || PRO.DSDRV)  AS DERIVACAO, 
                        PCDESC, " + (idfElemento == "0" ? @"
                        VLPROM  FROM TMVOITCOMBPROM ITC 
                      INNER JOIN TMVOPROD PRO 
                         ON (PRO.CDPROD = ITC.CDPROD AND 
                             PRO.CDDRV  = ITC.CDDRV) 
                 WHERE ITC.CDCBPR = '" + EscapaSql(codCombo) + @"' " : @"
                        0 AS VLPROM 
                  FROM TMVOGRPRCOMBPROM GRC 
                      INNER JOIN TMVOPROD PRO 
                         ON (PRO.CDGRPR = GRC.CDGRPR) 
                 WHERE GRC.CDCBPR = '" + EscapaSql(codCombo) + @"' ") + @"
                 ORDER BY PRO.DSITEM, PRO.DSDRV ";
            Ldx_DbDataTable tblItemCombo = Conexao.Connection.SelectTable(sql);
            if (!tblItemCombo.IsEmpty)
            {
                do
	            {
                    // Alternates the background by row position: even positions get #f8f8f8 and
                    // odd ones #B3E5FC, so consecutive items are striped.
                    writerHTML.WriteLine("      <table style=\"background-color: " + (tblItemCombo.Position % 2 == 0 ? "#f8f8f8" : "#B3E5FC") + "; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td style=\"font-weight:bold;\">" + tblItemCombo.FieldByName("PRODUTO").AsString + "</td>");
                    writerHTML.WriteLine("          </tr>");
                    // Derivation row only when the global parameter enables derivations, matching
                    // the legend.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    {
                        writerHTML.WriteLine("          <tr>");
                        writerHTML.WriteLine("              <td>" + tblItemCombo.FieldByName("DERIVACAO").AsString + "</td>");
                        writerHTML.WriteLine("          </tr>");
                    }
                    writerHTML.WriteLine("          <tr>");
                    if (idfFormaAplicacao == "0")
                    {
                        writerHTML.WriteLine("              <td align=\"right\">" + tblItemCombo.FieldByName("VLPROM").DecimalFormatCurrency().AsString + "</td>");
                    }
                    else
                    {
                        writerHTML.WriteLine("              <td align=\"right\">" + tblItemCombo.FieldByName("PCDESC").DecimalFormat(2).AsString + "%</td>");
                    }
                    writerHTML.WriteLine("          </tr>");
                    writerHTML.WriteLine("      </table>");
	            } while(tblItemCombo.Next());
            }
            tblItemCombo.Dispose();
        }

        /// <summary>
        /// Queries the allied groups of one combo, ordered by ally code; with none it writes
        /// nothing and returns false. Otherwise it creates diretorio + codCombo + ".html",
        /// overwriting any earlier copy, fills it with a title, a legend, one block per ally with
        /// that ally's items and a closing back link, then returns true. htmlPai is written
        /// verbatim as the href of both back links.
        /// </summary>
        private static bool ConsultaGeraAliados(string codCombo, string diretorio, string htmlPai)
        {
            // The join to TMVOCOMBPROM only brings in the combo description; every row shares the
            // same CDCBPR, so DSCBPR is identical on each row and can be read once for the page
            // title.
            string sql = @" SELECT ALI.CDCBPR AS CDCBPR,
        ALI.CDALIA AS CDALIA,
        COM.DSCBPR AS DSCBPR,
        ALI.QTINIC AS QTINIC,
        ALI.QTFINA AS QTFINA, 
        ALI.VLINIC AS VLINIC,
        ALI.VLFINA AS VLFINA, 
        ALI.IDVLPD AS IDVLPD,
        ALI.IDECOM AS IDECOM
  FROM TMVOALICOMB ALI 
      INNER JOIN TMVOCOMBPROM COM 
         ON (COM.CDCBPR = ALI.CDCBPR)
 WHERE ALI.CDCBPR = '" + EscapaSql(codCombo) + @"' 
 ORDER BY ALI.CDALIA ";
            Ldx_DbDataTable tblAliado = Conexao.Connection.SelectTable(sql);
            if (!tblAliado.IsEmpty)
            {
                

                /* HTML filho */          
                StreamWriter writerHTML = new StreamWriter(diretorio + codCombo + ".html", false, Encoding.Default, 1024);
                writerHTML.WriteLine("<HTML>");
                writerHTML.WriteLine("  <BODY style=\"font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                writerHTML.WriteLine("      <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td style=\"font-weight:bold;\" align=\"center\">GRUPOS ALIADOS DO COMBO</td>");
                writerHTML.WriteLine("          </tr>");
                writerHTML.WriteLine("          <tr>");
                // Read before the loop, from the first row, which is current right after the
                // query.
                writerHTML.WriteLine("              <td style=\"font-weight:bold;\" align=\"center\">" + tblAliado.FieldByName("DSCBPR").AsString + "</td>");
                writerHTML.WriteLine("          </tr>");                
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td style=\"font-weight:bold;\" align=\"right\"> ");
                writerHTML.WriteLine("                 <a href=\"" + htmlPai + "\"><font color=#FFFFFF><< Voltar</font></a>");
                writerHTML.WriteLine("             </td>");
                writerHTML.WriteLine("          </tr>");
                writerHTML.WriteLine("      </table>");
                writerHTML.WriteLine("  <br>");
                writerHTML.WriteLine("      <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td style=\"width:40%;\" >[CÓDIGO ALIADO]</td>");
                writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">[QTDE INICIAL]</td>");
                writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">[QTDE FINAL]</td>");
                writerHTML.WriteLine("          </tr>");
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td style=\"width:40%;\" ></td>");
                writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">[VALOR INICIAL]</td>");
                writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">[VALOR FINAL]</td>");
                writerHTML.WriteLine("          </tr>");
                writerHTML.WriteLine("      </table>");
                writerHTML.WriteLine("      <table style=\"background-color: #F8F8F8; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td style=\"font-weight:bold;\">[PRODUTO]</td>");
                writerHTML.WriteLine("          </tr>");
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td>[DERIVAÇÃO]</td>");
                    writerHTML.WriteLine("          </tr>");
                }
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td align=\"right\">[VALOR OU DESCONTO]</td>");
                writerHTML.WriteLine("          </tr>");
                writerHTML.WriteLine("      </table>");
                writerHTML.WriteLine("  <br>");

                /* Busca os itens */
                do
                {
                    writerHTML.WriteLine("      <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td style=\"width:40%;\" >" + tblAliado.FieldByName("CDALIA").AsString + "</td>");
                    writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">" + tblAliado.FieldByName("QTINIC").AsString + "</td>");
                    writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">" + tblAliado.FieldByName("QTFINA").AsString + "</td>");
                    writerHTML.WriteLine("          </tr>");
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td style=\"width:40%;\" ></td>");
                    writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">" + tblAliado.FieldByName("VLINIC").AsString + "</td>");
                    writerHTML.WriteLine("              <td style=\"width:20%;\" align=\"right\">" + tblAliado.FieldByName("VLFINA").AsString + "</td>");
                    writerHTML.WriteLine("          </tr>");
                    writerHTML.WriteLine("      </table>");
                    // Each ally's items go directly under its quantity and value rows, chosen by
                    // that ally's own IDVLPD and IDECOM rather than the combo's.
                    ConsultaGeraItensAliado(ref writerHTML, codCombo, tblAliado.FieldByName("CDALIA").AsString, tblAliado.FieldByName("IDVLPD").AsString, tblAliado.FieldByName("IDECOM").AsString);
                    writerHTML.WriteLine("  <br>");
                } while (tblAliado.Next());           
                // A second back link closes the page, so the return link appears both above and
                // below the list.
                writerHTML.WriteLine("      <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                writerHTML.WriteLine("          <tr>");
                writerHTML.WriteLine("              <td style=\"font-weight:bold;\" align=\"right\"> ");
                writerHTML.WriteLine("                 <a href=\"" + htmlPai + "\"><font color=#FFFFFF><< Voltar</font></a>");
                writerHTML.WriteLine("             </td>");
                writerHTML.WriteLine("          </tr>");
                writerHTML.WriteLine("      </table>");
                writerHTML.WriteLine("  </BODY>");
                writerHTML.WriteLine("</HTML>");
                writerHTML.Close();

                // Disposed on both return paths.
                tblAliado.Dispose();
                return true;
            }
            
            tblAliado.Dispose();
            return false;
        }

        /// <summary>
        /// Same pattern as ConsultaGeraItensCombo but filtered by both combo and ally code:
        /// idfElemento "0" reads products from TMVOITEALICOMB with stored VLPROM, any other value
        /// reads products of the groups in TMVOGRPRALICOMB with VLPROM as 0; idfFormaAplicacao "0"
        /// shows VLPROM as currency, otherwise PCDESC as a two-decimal percentage.
        /// </summary>
        private static void ConsultaGeraItensAliado(ref StreamWriter writerHTML, string codCombo, string codAliado, string idfFormaAplicacao, string idfElemento)
        {
            string sql = @" SELECT (PRO.CDPROD || ' - ' || PRO.DSITEM) AS PRODUTO, 
          (PRO.CDDRV  || ' - ' || PRO.DSDRV)  AS DERIVACAO, 
        PCDESC, " + (idfElemento == "0" ? @"
        VLPROM  FROM TMVOITEALICOMB ITC 
       INNER JOIN TMVOPROD PRO 
          ON (PRO.CDPROD = ITC.CDPROD AND 
              PRO.CDDRV  = ITC.CDDRV) 
  WHERE ITC.CDCBPR = '" + EscapaSql(codCombo) + "'" + @"
    AND ITC.CDALIA = '" + EscapaSql(codAliado) + @"' " : @"
      0 AS VLPROM 
  FROM TMVOGRPRALICOMB GRC 
       INNER JOIN TMVOPROD PRO 
          ON (PRO.CDGRPR = GRC.CDGRPR) 
  WHERE GRC.CDCBPR = '" + EscapaSql(codCombo) + "'" + @"
    AND GRC.CDALIA = '" + EscapaSql(codAliado) + @"' ") + @" 
 ORDER BY PRO.DSITEM, PRO.DSDRV ";
            Ldx_DbDataTable tblItemAliado = Conexao.Connection.SelectTable(sql);
            if (!tblItemAliado.IsEmpty)
            {
                do
                {
                    // Same striping as the combo items; #F8F8F8 here and #f8f8f8 there are the
                    // same colour.
                    writerHTML.WriteLine("      <table style=\"background-color: " + (tblItemAliado.Position % 2 == 0 ? "#F8F8F8" : "#B3E5FC") + "; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    writerHTML.WriteLine("          <tr>");
                    writerHTML.WriteLine("              <td style=\"font-weight:bold;\">" + tblItemAliado.FieldByName("PRODUTO").AsString + "</td>");
                    writerHTML.WriteLine("          </tr>");
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    {
                        writerHTML.WriteLine("          <tr>");
                        writerHTML.WriteLine("              <td>" + tblItemAliado.FieldByName("DERIVACAO").AsString + "</td>");
                        writerHTML.WriteLine("          </tr>");
                    }
                    writerHTML.WriteLine("          <tr>");
                    if (idfFormaAplicacao == "0")
                    {
                        writerHTML.WriteLine("              <td align=\"right\">" + tblItemAliado.FieldByName("VLPROM").DecimalFormatCurrency().AsString + "</td>");
                    }
                    else
                    {
                        writerHTML.WriteLine("              <td align=\"right\">" + tblItemAliado.FieldByName("PCDESC").DecimalFormat(2).AsString + "%</td>");
                    }
                    writerHTML.WriteLine("          </tr>");
                    writerHTML.WriteLine("      </table>");
                } while (tblItemAliado.Next());
            }
            tblItemAliado.Dispose();
        }
    }
}
