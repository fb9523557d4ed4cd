/*
 * Builds HTML report fragments for a team's monthly campaigns and product goals, and runs the
 * queries behind the invoice cut and product change listings. Each report writer queries through
 * Persistencia.Conexao.Connection.SelectTable and walks the returned Ldx_DbDataTable row by row.
 * It emits table markup through MDN_GlobalVars.WriteLineHTML into one shared StringBuilder,
 * passing the same IntPtr handle by reference on every call. GeraConsultaCampanhasMensais writes
 * the opening tags, then the column legend, then the per-team blocks, and closes the tags only if
 * the builder still holds text. Text values placed inside SQL literals go through EscapaAspasSql
 * first, while month numbers are concatenated as integers; the Seleciona methods hand their tables
 * to the caller without disposing them.
 */
using Persistencia;
using System;
using System.Drawing;
using System.Landix;
using System.Runtime.InteropServices;
using System.Text;
namespace Modelo
{
	public partial class MD_Equipe : ModelBase
	{
		/// <summary>
		/// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. D'AGUA
		/// becomes D''AGUA. A null input returns null, which string concatenation in the callers
		/// turns into an empty literal.
		/// </summary>
		private static string EscapaAspasSql(string valor)
		{
			return valor == null ? null : valor.Replace("'", "''");
		}
		/// <summary>
		/// Writes one colour-coded block per product goal of a team in a month, preceded by a
		/// two-table header. tipoMeta selects the rows: 1 keeps goals at or above 100% of total
		/// progress, 0 keeps all of them, and any other value keeps those below 100%.
		/// </summary>
		private void Rel_MetasProdutoMontaMetas(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, int mes, int tipoMeta)
		{
			// The query derives the figures itself. QTFALT is goal minus (reached plus open),
			// floored at 0, PCATIN is reached over goal times 100, and PCTOT is (reached plus
			// open) over goal times 100 rounded to 2 places. Example: QTMETA 200, QTATIN 120,
			// QTABER 50 gives QTFALT 30, PCATIN 60 and PCTOT 85.00. COR is the R,G,B text of the
			// first band, by IDPRIO, whose PCINI..PCFIM range contains PCTOT.
			Ldx_DbDataTable tabela = Persistencia.Conexao.Connection.SelectTable(" SELECT (METAPROD.DSPROD || ' - ' || METAPROD.DSUNID) AS DSPROD,         " + "METAPROD.QTMETA,         METAPROD.QTATIN,         (CASE WHEN " + " ( CAST(METAPROD.QTMETA AS DOUBLE) - ( CAST(METAPROD.QTATIN AS DOUBLE) + CAST(METAPROD.QTABER AS DOUBLE)" + " ) ) < 0               THEN " + " 0               ELSE " + " ( CAST(METAPROD.QTMETA AS DOUBLE) - ( CAST(METAPROD.QTATIN AS DOUBLE) + CAST(METAPROD.QTABER AS DOUBLE) ) ) END" + " ) AS QTFALT,         " + "(( CAST(METAPROD.QTATIN AS DOUBLE) / CAST(METAPROD.QTMETA AS DOUBLE) ) * 100" + ") AS PCATIN,         QTABER,         ROUND( ( ( ( CAST(METAPROD.QTATIN AS DOUBLE) + CAST(METAPROD.QTABER AS DOUBLE) ) / CAST(METAPROD.QTMETA AS DOUBLE) ) * 100), " + "2 ) AS PCTOT,      " + "(SELECT CDRGBR || ',' || CDRGBG || ',' || CDRGBB        FROM TMVOMETAEST METAEST, TMVSESTAPL ESTAPL       WHERE             METAEST.CDAPL = ESTAPL.CDAPL            AND METAEST.CDEST = ESTAPL.CDEST   " + "         AND METAEST.CDAPL = '12'              AND METAEST.CDEST IN ('1200', '1201', '1202', " + "'1203')          " + " AND ROUND( ( ( ( CAST(METAPROD.QTATIN AS DOUBLE) + CAST(METAPROD.QTABER AS DOUBLE) ) / CAST(METAPROD.QTMETA AS " + "DOUBLE) ) * 100), 2 ) BETWEEN METAEST.PCINI AND METAEST.PCFIM       ORDER BY ESTAPL.IDPRIO   " + "      LIMIT 1      ) AS COR  FROM TMVOMETAPROD METAPROD  WHERE METAPROD.NRMES =  " + mes.ToString() + "   AND METAPROD.CDEQP = '" + EscapaAspasSql(equipe) + "' " + (tipoMeta switch
			{
				1 => "  AND PCTOT >= 100.00 ", 
				0 => " ", 
				_ => "  AND PCTOT < 100.00 ", 
			}) + " ORDER BY METAPROD.DSPROD ");
			// The header tables are written only when at least one goal row exists, so an empty
			// result adds nothing to the builder.
			if (!tabela.IsEmpty)
			{
				// The header is split into two tables in the same way as each data row below: a
				// narrow blank cell and the product name, then the six numeric columns.
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #303030; width:100%; font-family:Tahoma;" + " font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 1%;\"> </td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 29%;\">Produto</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #303030; width:100%; font-family:Tahoma;" + " font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Meta</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Qtd Faturada</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">% Faturada</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Qtd Aberta</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Qtd Falta</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 16%;\">% Meta Atingida</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				// Reads the current row before calling Next, so the table must already be
				// positioned on its first row when it is not empty; the loop ends when Next
				// returns false.
				while (true)
				{
					// White is the default, used when COR is empty because no band range contains
					// the row's PCTOT.
					int red = 255;
					int green = 255;
					int blue = 255;
					if (tabela.FieldByName("COR").AsString != string.Empty)
					{
						// Expects exactly three comma-separated integers; Convert.ToInt32 throws
						// on any part that is not numeric.
						string[] componentes = tabela.FieldByName("COR").AsString.Split(',');
						red = Convert.ToInt32(componentes[0]);
						green = Convert.ToInt32(componentes[1]);
						blue = Convert.ToInt32(componentes[2]);
					}
					// Produces two uppercase hex digits per channel, e.g. 255,128,0 becomes
					// FF8000. Color.FromArgb throws ArgumentException for any component outside 0
					// to 255.
					string corHex = Color.FromArgb(red, green, blue).R.ToString("X2") + Color.FromArgb(red, green, blue).G.ToString("X2") + Color.FromArgb(red, green, blue).B.ToString("X2");
					string estiloCor = "background-color:#" + corHex + ";";
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
					// This narrow cell carries the band colour and is the only coloured element of
					// the row.
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"" + estiloCor + "\"width: 1%;\"> </td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 99%;\">" + tabela.FieldByName("DSPROD").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
					// Quantities are printed as the raw field text, while the two percentages
					// below are formatted with the global NumCasasDecimais setting.
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + tabela.FieldByName("QTMETA").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + tabela.FieldByName("QTATIN").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + tabela.FieldByName("PCATIN").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + tabela.FieldByName("QTABER").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + tabela.FieldByName("QTFALT").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 16%;\">" + tabela.FieldByName("PCTOT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
					// Advances to the next goal; when no row is left, the loop ends.
					if (!tabela.Next())
					{
						break;
					}
				}
			}
			// Runs whether or not rows were found, so the table is released in both paths unless
			// an exception was thrown earlier.
			tabela.Dispose();
		}
		/// <summary>
		/// Writes a legend of the same colour bands used for COR in Rel_MetasProdutoMontaMetas, as
		/// one title table plus one row holding every band.
		/// </summary>
		private void Rel_MetasProdutoMontaLegendaCores(ref StringBuilder builderResumo, ref IntPtr handle)
		{
			// Uses the same band filter and IDPRIO order as the COR subquery, so the legend lists
			// the bands in the priority order used to pick a row's colour.
			Ldx_DbDataTable tabela = Persistencia.Conexao.Connection.SelectTable("  SELECT CDRGBR || ',' || CDRGBG || ',' || CDRGBB  AS COR,          METAEST.PCINI AS PCINI,          METAEST.PCFIM AS PCFIM    FROM TMVOMETAEST METAEST, TMVSESTAPL ESTAPL   WHERE          METAEST.CDAPL = ESTAPL.CDAPL         AND METAEST.CDEST = ESTAPL.CDEST         AND METAEST.CDAPL = '12'           AND METAEST.CDEST IN ('1200', '1201', '1202', '1203')   ORDER BY ESTAPL.IDPRIO   ");
			if (!tabela.IsEmpty)
			{
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 99%;\">Legenda de Cores</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				// The row is opened once before the loop, and each band adds a coloured cell and a
				// range cell to it, so all bands share a single line.
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				while (true)
				{
					// Same parsing and white default as in the goal rows, so a band with an empty
					// COR shows a white swatch.
					int red = 255;
					int green = 255;
					int blue = 255;
					if (tabela.FieldByName("COR").AsString != string.Empty)
					{
						string[] componentes = tabela.FieldByName("COR").AsString.Split(',');
						red = Convert.ToInt32(componentes[0]);
						green = Convert.ToInt32(componentes[1]);
						blue = Convert.ToInt32(componentes[2]);
					}
					string corHex = Color.FromArgb(red, green, blue).R.ToString("X2") + Color.FromArgb(red, green, blue).G.ToString("X2") + Color.FromArgb(red, green, blue).B.ToString("X2");
					string estiloCor = "background-color:#" + corHex + ";";
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"" + estiloCor + "\"width: 1%;\"> </td>");
					// Range bounds are always shown with 2 decimals, independent of the global
					// NumCasasDecimais used for the goal percentages.
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 24%;\">De " + tabela.FieldByName("PCINI").DecimalFormatMilhar(2).AsString + " a " + tabela.FieldByName("PCFIM").DecimalFormatMilhar(2).AsString + "%</td>");
					if (!tabela.Next())
					{
						break;
					}
				}
				// Closes the shared row only after the last band, which keeps the row open across
				// all loop iterations.
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
			}
			tabela.Dispose();
		}
		/// <summary>
		/// Returns the full monthly campaign report as HTML text, or an empty string when the
		/// campaign query finds no rows. tipoCampanha picks the source: 0 for overall values, 1 for
		/// product groups, 2 for suppliers; equipe "-1" reports every team.
		/// </summary>
		public string GeraConsultaCampanhasMensais(string equipe, int mes, int tipoCampanha)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Starts as IntPtr.Zero and is handed by reference to every writer, so any value a
			// writer stores in it is seen by the next call.
			IntPtr handle = default(IntPtr);
			MDN_GlobalVars.WriteLineHTML(ref stringBuilder, ref handle, "<HTML>");
			MDN_GlobalVars.WriteLineHTML(ref stringBuilder, ref handle, "  <BODY>");
			// The legend is written before the data query runs, so it is already in the builder
			// when Rel_CampanhasMensaisMontaEquipes decides whether to keep the output.
			Rel_CampanhasMensaisMontaLegenda(ref stringBuilder, ref handle, tipoCampanha);
			Rel_CampanhasMensaisMontaEquipes(ref stringBuilder, ref handle, equipe, mes, tipoCampanha);
			// An empty builder here means the equipes step cleared it, which also removed the
			// opening HTML and BODY tags and the legend. In that case no closing tags are added
			// and the empty string is returned.
			if (stringBuilder.ToString() != string.Empty)
			{
				MDN_GlobalVars.WriteLineHTML(ref stringBuilder, ref handle, "  </BODY>");
				MDN_GlobalVars.WriteLineHTML(ref stringBuilder, ref handle, "</HTML>");
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Writes the column key that matches the blocks from Rel_CampanhasMensaisMontaEquipes.
		/// Type 0 uses one band with three columns; other types use three stacked bands: name and
		/// group or supplier, predicted figures, then achieved figures.
		/// </summary>
		private void Rel_CampanhasMensaisMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle, int tipoCampanha)
		{
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #105c73; color: #FFFFFF; width:100%; font-family:Tahoma;" + " font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
			if (tipoCampanha == 0)
			{
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 50%;\">[VENDEDOR]</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\">[VLR. PREVISTO]</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\">[VLR. ATINGIDO]</td>");
			}
			else
			{
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 15%;\">[VENDEDOR]</td>");
				// For tipoCampanha values other than 1 or 2, only the VENDEDOR cell appears in the
				// first band, but the predicted and achieved bands are still written.
				if (tipoCampanha == 1)
				{
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 50%;\">[GRUPO PRODUTO]</td>");
				}
				if (tipoCampanha == 2)
				{
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 50%;\">[FORNECEDOR]</td>");
				}
				// Closes the first band early so the predicted and achieved bands can follow as
				// separate tables with their own background colours.
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0796be; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 33%;\">[VLR. PREVISTO]</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">[QTDE. PREVISTA]</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">[PESO PREVISTO]</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #70dbfa; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td  style=\"width: 33%;\">[VLR. ATINGIDO]</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">[QTDE. ATINGIDA]</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\">[PESO ATINGIDO]</td>");
			}
			// Closes whichever table is still open: the single band for type 0, or the achieved
			// band for the other types.
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
		}
		/// <summary>
		/// Queries the campaign rows for the month and writes one block per row, laid out like the
		/// legend. When the query returns nothing it clears the entire builder, and
		/// GeraConsultaCampanhasMensais relies on this to return an empty report.
		/// </summary>
		private void Rel_CampanhasMensaisMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, int mes, int tipoCampanha)
		{
			string sql = "";
			// Type 0 reads TMVOCAMPMENSAL, type 1 reads TMVOCAMPGRPROD joined to product groups,
			// and type 2 reads TMVOCAMPFORN joined to suppliers; any other type leaves sql as "".
			// An equipe of "-1" drops the team filter. For types 1 and 2, the GROUP BY gives one
			// row per team and group or supplier pair, and every type is ordered by team name.
			sql = ((tipoCampanha != 0) ? ((tipoCampanha != 1) ? ((tipoCampanha != 2) ? sql : (" SELECT EQP.CDEQP || ' - ' || EQP.DSNOME AS DSNOME,         EQP.CDEQP  AS CDEQP,          FORNECEDOR.CDFORN  AS CDFORN,         FORNECEDOR.DSFORN " + " AS DSFORN,         CAMPFORN.VLPREV AS VLPREV,         CAMPFORN.VLATIN AS VLATIN,         " + "CAMPFORN.QTPREV AS QTPREV,         CAMPFORN.QTATIN AS QTATIN,         CAMPFORN.QTPEPV AS QTPEPV,         " + "CAMPFORN.QTPEAT AS QTPEAT   FROM TMVOCAMPFORN CAMPFORN       INNER JOIN TMVSEQP EQP          ON (" + "EQP.CDEQP = CAMPFORN.CDEQP)      INNER JOIN TMVOFORNECEDOR FORNECEDOR          ON (CAMPFORN.CDFORN =" + " FORNECEDOR.CDFORN)  WHERE NRMES =  " + mes.ToString() + ((equipe != "-1") ? ("  AND CAMPFORN.CDEQP " + "= '" + EscapaAspasSql(equipe) + "' ") : " ") + " GROUP BY EQP.CDEQP,           FORNECEDOR.CDFORN  " + "ORDER BY EQP.DSNOME ")) : (" SELECT EQP.CDEQP || ' - ' || EQP.DSNOME AS DSNOME,         EQP.CDEQP " + " AS CDEQP,          GRPROD.CDGRPR AS CDGRPR,         GRPROD.DSGRPR AS DSGRPR,         CAMPGRPROD." + "VLPREV AS VLPREV,         CAMPGRPROD.VLATIN AS VLATIN,         CAMPGRPROD.QTPREV AS QTPREV,         " + "CAMPGRPROD.QTATIN AS QTATIN,         CAMPGRPROD.QTPEPV AS QTPEPV,         CAMPGRPROD.QTPEAT AS QTPEAT   " + "FROM TMVOCAMPGRPROD CAMPGRPROD       INNER JOIN TMVSEQP EQP          ON (EQP.CDEQP = CAMPGRPROD.CDEQP" + ")      INNER JOIN TMVOGRPROD GRPROD          ON (CAMPGRPROD.CDGRPR = GRPROD.CDGRPR)  WHERE NRMES =" + "  " + mes.ToString() + ((equipe != "-1") ? ("  AND CAMPGRPROD.CDEQP = '" + EscapaAspasSql(equipe) + "' ") : " ") + " GROUP BY EQP.CDEQP,           GRPROD.CDGRPR  ORDER BY EQP.DSNOME ")) : (" SELECT EQP.CDEQP || ' - ' || EQP.DSNOME AS DSNOME,         EQP.CDEQP  AS CDEQP,          CAMPMENSAL.VLPREV AS VLPREV,         " + "CAMPMENSAL.VLATIN AS VLATIN  FROM TMVOCAMPMENSAL CAMPMENSAL       INNER JOIN TMVSEQP EQP          " + "ON (EQP.CDEQP = CAMPMENSAL.CDEQP)  WHERE NRMES =  " + mes.ToString() + ((equipe != "-1") ? ("  AND CAMPMENSAL." + "CDEQP = '" + EscapaAspasSql(equipe) + "' ") : " ") + " ORDER BY EQP.DSNOME "));
			Ldx_DbDataTable tabela = Persistencia.Conexao.Connection.SelectTable(sql);
			if (!tabela.IsEmpty)
			{
				// Each row gets its own line break and tables, so several groups or suppliers of
				// one team appear as consecutive blocks that each repeat the team name.
				while (true)
				{
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #105c73; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
					if (tipoCampanha == 0)
					{
						// Type 0 shows only the predicted and achieved values, formatted as
						// currency with the global decimal count.
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 50%;\"font-weight:bold;\">" + tabela.FieldByName("DSNOME").AsString + "</td>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + tabela.FieldByName("VLPREV").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + tabela.FieldByName("VLATIN").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
					}
					else
					{
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 50%;\"font-weight:bold;\">" + tabela.FieldByName("DSNOME").AsString + "</td>");
						if (tipoCampanha == 1)
						{
							MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 50%;\"> " + tabela.FieldByName("DSGRPR").AsString + "</td>");
						}
						else if (tipoCampanha == 2)
						{
							MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 50%;\"> " + tabela.FieldByName("DSFORN").AsString + "</td>");
						}
						// Ends the name band, then writes predicted value, quantity and weight in
						// one band and achieved value, quantity and weight in the next. Value
						// columns are shown as currency and the others as plain numbers.
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0796be; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 33%;\"> " + tabela.FieldByName("VLPREV").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + tabela.FieldByName("QTPREV").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + tabela.FieldByName("QTPEPV").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #70dbfa; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td  style=\"width: 33%;\"> " + tabela.FieldByName("VLATIN").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + tabela.FieldByName("QTATIN").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
						MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + tabela.FieldByName("QTPEAT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
					}
					// Closes the last open table for both layouts, before moving to the next row.
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
					if (!tabela.Next())
					{
						break;
					}
				}
			}
			else
			{
				// Clearing here discards everything written earlier in this report, including the
				// legend and the opening tags.
				builderResumo.Clear();
			}
			// Disposes the table on both the filled and the empty path; the builder keeps only the
			// rendered text.
			tabela.Dispose();
		}
		/// <summary>
		/// Returns a team's invoices negotiated between two dates that still have items with
		/// undelivered quantity, together with the value still pending. The table is passed back to
		/// the caller undisposed.
		/// </summary>
		public Ldx_DbDataTable SelecionaNotasCorte(string codEquipe, DateTime dataInicio, DateTime dataFim)
		{
			// Both dates are truncated to midnight before conversion, so DTNEG is compared against
			// the start of dataInicio's day and the start of dataFim's day. VLUNIT sums (QTPED -
			// QTENTR) * VLUNIT over the pending items; for example, 10 ordered, 7 delivered at
			// 5.00 each gives 15.00. The COUNT subquery acts as a condition, so invoices with no
			// item where QTENTR < QTPED are left out. The table name and AfterFillData_DATA are
			// handed to SelectTable with the query.
			return Persistencia.Conexao.Connection.SelectTable(" SELECT CB.CDPED  AS CDPED,          CB.CDNF   AS CDNF,           CB.NRNF   AS NRNF,           CB.NRSRIE AS NRSRIE, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("CB.DTNEG") + " AS DATA,         " + "CB.VLNF   AS VLNF,           CL.DSRAZ  AS DSRAZ,          (SELECT SUM((IT.QTPED - IT.QTENTR) * IT.VLUNIT) " + "FROM TMVOITNFS IT WHERE IT.CDNF = CB.CDNF AND (IT.QTPED - IT.QTENTR) > 0 ) AS VLUNIT  FROM TMVOCNFS CB" + "       INNER JOIN TMVOCLI CL          ON(CL.CDCL = CB.CDCL)  WHERE CB.CDEQP = '" + EscapaAspasSql(codEquipe) + "'    AND " + "(SELECT COUNT(IT.CDNF) FROM TMVOITNFS IT WHERE IT.CDNF = CB.CDNF AND IT.QTENTR < IT.QTPED)     AND CB.DTNEG" + " >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + "   AND CB.DTNEG <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) + " GROUP BY CB.CDNF  ORDER BY CB.CDPED ", "TMVOCNFS", AfterFillData_DATA);
		}
		/// <summary>
		/// Lists the items of one invoice that still have a pending quantity, identified by the
		/// CDNF text passed in.
		/// </summary>
		public Ldx_DbDataTable SelecionaItensCorte(string numeroNF)
		{
			// QTCORTE is QTPED - QTENTR, e.g. 12 ordered and 9 delivered gives 3, and only rows
			// with a positive result are kept. The left join on both product code and derivation
			// keeps items with no catalogue entry, and for them DSITEM and DSDRV fall back to the
			// raw item codes.
			return Persistencia.Conexao.Connection.SelectTable(" SELECT IT.CDPROD,         (CASE WHEN PR.DSITEM IS NULL THEN IT.CDPROD ELSE PR.DSITEM END) AS DSITEM,         (" + "CASE WHEN PR.DSDRV  IS NULL THEN IT.CDDRV ELSE PR.DSDRV  END) AS DSDRV,          IT.QTPED  AS QTPED,          (" + "IT.QTPED - IT.QTENTR) AS QTCORTE,         IT.CDDRV AS CDDRV,         PR.CDSKU AS CDSKU  FROM TMVOITNFS IT       " + "LEFT JOIN TMVOPROD PR         ON (PR.CDPROD = IT.CDPROD AND             PR.CDDRV  = IT.CDDRV)  WHERE IT.CDNF = " + "'" + EscapaAspasSql(numeroNF) + "'    AND (IT.QTPED - IT.QTENTR) > 0 ");
		}
		/// <summary>
		/// Lists every recorded product change with its description, unit, SKU, derivation and
		/// price. The rows are ordered by change kind and then by product and derivation
		/// description.
		/// </summary>
		public Ldx_DbDataTable SelecionaAlteracaoProdutos()
		{
			// ORDEM maps IDTACP I, A and E to '0', '1' and '2', and anything else to '3', so
			// inclusions sort first and unknown kinds sort last. The IDTACP column is then
			// replaced by a readable label. When no product matches, placeholder text is used for
			// the description, '-' for the unit, and a derivation placeholder when DSDRV is null
			// or empty.
			return Persistencia.Conexao.Connection.SelectTable(" SELECT ALT.CDPROD AS CDPROD,\t      (CASE WHEN PRO.CDPROD IS NULL THEN 'SEM DESCRIÇÃO PRODUTO' " + "ELSE PRO.DSITEM END) AS DSPROD,        (CASE WHEN PRO.CDPROD IS NULL THEN '-'                     ELSE PRO.DSUNID END) AS DSUN" + "ID, \t       PRO.CDSKU AS CDSKU, \t       ALT.CDDRV AS CDDRV,        (CASE WHEN PRO.DSDRV IS NULL OR PRO.DSDR" + "V = '' THEN 'SEM DESCRIÇÃO DERIVAÇÃO' ELSE PRO.DSDRV END) AS DSDRV, \t       ALT.VLPREC AS VLPREC,\t     " + " (CASE WHEN IDTACP = 'I' THEN '0' \t\t        WHEN IDTACP = 'A' THEN '1'  \t\t    WHEN IDTACP = 'E' THEN '2'" + " \t\t        ELSE '3'         END) AS ORDEM,\t      (CASE WHEN IDTACP = 'I' THEN 'Incluído' \t\t        WHEN " + "IDTACP = 'A' THEN 'Alterado'  \t\t    WHEN IDTACP = 'E' THEN 'Excluído' \t\t        ELSE 'Indefinido'         E" + "ND) AS IDTACP  FROM TMVOALTPROD ALT       LEFT JOIN TMVOPROD PRO         ON (PRO.CDPROD = ALT.CDPROD AND " + "\t\t\t   PRO.CDDRV  = ALT.CDDRV)  ORDER BY ORDEM, DSPROD, DSDRV ", "TMVOALTPROD");
		}
		/// <summary>
		/// Builds the campaign report for one team by writing its legend and then its team rows
		/// into a fresh builder. Unlike GeraConsultaCampanhasMensais, it adds no HTML or BODY
		/// wrapper and does not check for an empty result.
		/// </summary>
		public string GeraConsultaCampanhas(string codEquipe)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// A fresh zero handle is passed through both writers in the same way as in
			// GeraConsultaCampanhasMensais.
			IntPtr handle = default(IntPtr);
			Rel_ConsultaCampanhasMontaLegenda(ref stringBuilder, ref handle);
			Rel_ConsultaCampanhasMontaEquipes(ref stringBuilder, ref handle, codEquipe);
			return stringBuilder.ToString();
		}
	}
}
