/*
 * Builds HTML goal reports for teams by month by querying goal tables and appending table markup
 * line by line through MDN_GlobalVars.WriteLineHTML. GeraConsultaMetasProduto is the public entry:
 * it opens the document, writes a color legend and a column header, then a team method lists each
 * team with its met-goal percentage, calls a detail method for that team's goal rows, and ends
 * with an overall percentage. Every writer receives the same StringBuilder and handle by
 * reference, so output order follows call order. When no team matches the filters, the team method
 * clears the builder, and the entry point then returns an empty string instead of a partial page.
 * Colors come from percentage bands whose RGB parts are stored as separate columns.
 */
using System;
using System.Text;
using System.Landix;
using System.Drawing;
using static Persistencia.Conexao;

namespace Modelo
{
	public partial class MD_Equipe : Persistencia.ModelBase
	{
		/// <summary>
		/// Writes one block per team for the group goals of a month, then a grand total block. The
		/// filtered SQL is built once and reused three ways: grouped for the team list, narrowed to
		/// one team for that team's percentage, and unchanged for the total.
		/// </summary>
		private void Rel_MetaGrupoMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, int mes, int tipoMeta)
		{
			Ldx_DbDataTable	Ldx_Meta;
			decimal SomaAtingidas;
			SomaAtingidas = 0;
			decimal PctEquipe;
			PctEquipe = 0;
			decimal PctTotal;
			PctTotal = 0;
			// PCTOT is the share of the goal covered by billed plus open quantity, rounded to two
			// places; for example QTATIN 120, QTABER 50 and QTMETA 200 give 85.00.
			string Sql = " SELECT EQP.DSNOME AS DSNOME, ";
			Sql +=        "        EQP.CDEQP  AS CDEQP,  ";
			Sql +=        "        ROUND( ( ( ( CAST(QTATIN AS DOUBLE) + CAST(QTABER AS DOUBLE) ) / CAST(QTMETA AS DOUBLE) ) * 100), 2 ) AS PCTOT";
			Sql +=  "  FROM TMVOMETAGRUPO METAGRUPO ";
			Sql +=  "       INNER JOIN TMVSEQP EQP ";
			Sql +=  "         ON (EQP.CDEQP = METAGRUPO.CDEQP) " ;
			Sql +=  "  WHERE NRMES =  " + mes.ToString();
			// An equipe of "-1" means no team filter; any other code is escaped and compared as a
			// quoted literal.
			Sql += (equipe != "-1" ? "  AND METAGRUPO.CDEQP = '" + EscapeSqlLiteral(equipe) + "' " : " ");
			// tipoMeta 1 keeps rows at or above 100%, 0 keeps all rows, and any other value keeps
			// rows below 100%. The condition refers to the PCTOT alias from the select list.
			Sql += (tipoMeta == 1 ? "  AND PCTOT >= 100.00 " : (tipoMeta == 0 ? " " : "  AND PCTOT < 100.00 "));
			string SqlOrdem;
			// Grouping and ordering are kept out of Sql so later queries can append more WHERE
			// conditions to it. Only DSNOME and CDEQP are read from the grouped rows.
			SqlOrdem =  " GROUP BY EQP.CDEQP ";
			SqlOrdem += " ORDER BY EQP.DSNOME ";
			Ldx_DbDataTable	Ldx_Equipe = Persistencia.Conexao.Connection.SelectTable(Sql + SqlOrdem);
			// With no matching team, the else branch discards everything the builder already
			// holds.
			if (!Ldx_Equipe.IsEmpty)
			{
				do
				{
					// Re-running the same filters for one team that came from the grouped result
					// always returns at least one row, so RecordCount below is never zero.
					Ldx_Meta = Persistencia.Conexao.Connection.SelectTable(Sql + " AND EQP.CDEQP = '" + EscapeSqlLiteral(Ldx_Equipe.FieldByName("CDEQP").AsString) + "'");
					SomaAtingidas = 0;
					PctEquipe = 0;
					// First positions the cursor and the do-while reads the current row before
					// Next, so the first row is counted even though Next is only called
					// afterwards.
					Ldx_Meta.First();
					do
					{
						if (Ldx_Meta.FieldByName("PCTOT").AsDecimal	>= (decimal) 100.00)
						{
							SomaAtingidas++;
						}
					} while(Ldx_Meta.Next());
					// The percentage is the number of rows at or above 100% divided by all of the
					// team's rows; 3 of 4 gives 75. The operands are decimal, so the division
					// keeps fractions.
					PctEquipe = ((SomaAtingidas / Ldx_Meta.RecordCount) * 100);
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 75%;\"font-weight:bold;\">" + Ldx_Equipe.FieldByName("DSNOME").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + new Ldx_Object(PctEquipe).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
					// The detail rows are written right after the team header so they appear under
					// it. They use the same month and tipoMeta, so they match the rows counted
					// above.
					Rel_MetasGrupoMontaMetas(ref builderResumo, ref handle, Ldx_Equipe.FieldByName("CDEQP").AsString, mes, tipoMeta);
				} while(Ldx_Equipe.Next());
				// The total runs the filtered query without a team condition, so it counts every
				// row of every listed team. It is never empty here, because the team list was not.
				Ldx_Meta = Persistencia.Conexao.Connection.SelectTable(Sql);
				SomaAtingidas = 0;
				Ldx_Meta.First();
				do
				{
					if (Ldx_Meta.FieldByName("PCTOT").AsDecimal	>= (decimal) 100.00)
					{
						SomaAtingidas++;
					}
				} while(Ldx_Meta.Next());
				// For example, 5 met rows out of 8 across all teams gives 62.5 before formatting.
				PctTotal = ((SomaAtingidas / Ldx_Meta.RecordCount) * 100);
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 75%;\"> Meta Cumprida Total: </td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + new Ldx_Object(PctTotal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString	+"%</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				Ldx_Meta.Dispose();
			}
			else
			{
				// Clearing also removes the HTML and BODY tags and the legend written earlier,
				// which is how GeraConsultaMetasProduto detects that nothing was found.
				builderResumo.Clear();
			}
			Ldx_Equipe.Dispose();
		}

		/// <summary>
		/// Writes the goal rows of one team: two header tables, then for each row a table with a
		/// color swatch and the group name, followed by a table with the quantities and
		/// percentages. Nothing is written when no row matches.
		/// </summary>
		private void Rel_MetasGrupoMontaMetas(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, int mes, int tipoMeta)
		{
			string Sql = " SELECT (DSGRPR || ' - ' || DSUNID) AS DSGRPR, ";
			Sql +=        "        QTMETA, ";
			Sql +=        "        QTATIN, ";
			// QTFALT is the quantity still missing, clamped at zero; QTMETA 200 with QTATIN 180
			// and QTABER 40 gives 0 instead of -20.
			Sql +=        "        (CASE WHEN  ( CAST(QTMETA AS DOUBLE) - ( CAST(QTATIN AS DOUBLE) + CAST(QTABER AS DOUBLE) ) ) < 0 ";
			Sql +=        "              THEN  0 ";
			Sql +=        "              ELSE  ( CAST(QTMETA AS DOUBLE) - ( CAST(QTATIN AS DOUBLE) + CAST(QTABER AS DOUBLE) ) ) END ) AS QTFALT, ";
			// PCATIN counts billed quantity only and is not rounded, while PCTOT also counts open
			// quantity and is rounded to two places.
			Sql +=        "        (( CAST(QTATIN AS DOUBLE) / CAST(QTMETA AS DOUBLE) ) * 100) AS PCATIN, ";
			Sql +=        "        QTABER, ";
			Sql +=        "        ROUND( ( ( ( CAST(QTATIN AS DOUBLE) + CAST(QTABER AS DOUBLE) ) / CAST(QTMETA AS DOUBLE) ) * 100), 2 ) AS PCTOT, ";

			// The correlated subquery returns the band color as "r,g,b" text for the row's PCTOT,
			// drawn from the listed band codes of application '11'.
			Sql += "     (SELECT CDRGBR || ',' || CDRGBG || ',' || CDRGBB ";
			Sql += "       FROM TMVOMETAEST METAEST, TMVSESTAPL ESTAPL ";
			Sql += "      WHERE ";
			Sql += "            METAEST.CDAPL = ESTAPL.CDAPL ";
			Sql += "           AND METAEST.CDEST = ESTAPL.CDEST ";
			Sql += "           AND METAEST.CDAPL = '11' ";
			Sql += "           AND METAEST.CDEST IN ('1100', '1101', '1102', '1103') ";
			// BETWEEN includes both ends, so 100.00 matches a band from 100 to 120. When bands
			// overlap, ordering by IDPRIO with LIMIT 1 picks the first band by priority; when none
			// matches, no color is returned.
			Sql += "          AND ROUND( ( ( ( CAST(QTATIN AS DOUBLE) + CAST(QTABER AS DOUBLE) ) / CAST(QTMETA AS DOUBLE) ) * 100), 2 ) BETWEEN METAEST.PCINI AND METAEST.PCFIM ";
			Sql += "      ORDER BY ESTAPL.IDPRIO ";
			Sql += "        LIMIT 1 ";
			Sql += "     ) AS COR ";

			Sql +=  " FROM TMVOMETAGRUPO METAGRUPO ";
			Sql +=  " WHERE NRMES =  " + mes.ToString();
			Sql +=  "   AND CDEQP = '" + EscapeSqlLiteral(equipe) + "' ";
			// The same tipoMeta filter as the team query keeps these rows consistent with the
			// team's percentage.
			Sql += (tipoMeta == 1 ? "  AND PCTOT >= 100.00 " : (tipoMeta == 0 ? " " : "  AND PCTOT < 100.00 "));
			Sql += " ORDER BY DSGRPR ";
			Ldx_DbDataTable	Ldx_Metas = Persistencia.Conexao.Connection.SelectTable(Sql);
			if (!Ldx_Metas.IsEmpty)
			{
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 1%;\"> </td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 29%;\">Grupo</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Meta</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Qtd Faturada</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">% Faturada</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Qtd Aberta</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">Qtd Falta</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 16%;\">% Meta Atingida</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				do
				{
					string COR;
					string corStr;
					// Each component starts at 255, so a row whose COR text is empty gets a white
					// swatch.
					int R = 255;
					int G = 255;
					int B = 255;
					if (Ldx_Metas.FieldByName("COR").AsString != String.Empty)
					{
						// The text must hold at least three comma-separated integers. Fewer parts
						// throw IndexOutOfRangeException, and non-numeric parts throw
						// FormatException.
						string[] corArr = Ldx_Metas.FieldByName("COR").AsString.Split(',');
						R = Convert.ToInt32(corArr[0]);
						G = Convert.ToInt32(corArr[1]);
						B = Convert.ToInt32(corArr[2]);
					}
					// Each component becomes two uppercase hex digits; for example "2,136,209"
					// gives "0288D1". Color.FromArgb throws ArgumentException if a component is
					// outside 0 to 255.
					corStr = Color.FromArgb(R, G, B).R.ToString("X2") + Color.FromArgb(R, G, B).G.ToString("X2") + Color.FromArgb(R, G, B).B.ToString("X2");
					COR = "background-color:#" + corStr + ";";
				
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"" + COR + "\"width: 1%;\"> </td>");
					// The group text is the group and unit joined with " - " in the query, and it
					// is inserted into the HTML unescaped.
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 99%;\">" + Ldx_Metas.FieldByName("DSGRPR").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
					// Quantities are written as the raw field text, while the two percentages are
					// formatted with the configured number of decimal places.
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + Ldx_Metas.FieldByName("QTMETA").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + Ldx_Metas.FieldByName("QTATIN").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + Ldx_Metas.FieldByName("PCATIN").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + Ldx_Metas.FieldByName("QTABER").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"center\" style=\"width: 16%;\">" + Ldx_Metas.FieldByName("QTFALT").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 16%;\">" + Ldx_Metas.FieldByName("PCTOT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				} while (Ldx_Metas.Next());
			}
			Ldx_Metas.Dispose();
		}

		/// <summary>
		/// Writes a color legend: a title table, then a single row holding a swatch cell and a
		/// range cell for each band, in priority order. The bands come from the same source the
		/// detail query uses for coloring.
		/// </summary>
		private void Rel_MetasGrupoMontaLegendaCores(ref StringBuilder builderResumo, ref IntPtr handle)
		{
			string SqlLegenda = "  SELECT CDRGBR || ',' || CDRGBG || ',' || CDRGBB  AS COR, ";
			SqlLegenda +=        "         METAEST.PCINI AS PCINI, ";
			SqlLegenda +=        "         METAEST.PCFIM AS PCFIM ";
			SqlLegenda +=        "  FROM TMVOMETAEST METAEST, TMVSESTAPL ESTAPL ";
			SqlLegenda +=        " WHERE ";
			SqlLegenda +=        "       METAEST.CDAPL = ESTAPL.CDAPL ";
			SqlLegenda +=        "        AND METAEST.CDEST = ESTAPL.CDEST ";
			SqlLegenda +=        "        AND METAEST.CDAPL = '11' ";
			SqlLegenda +=        "        AND METAEST.CDEST IN ('1100', '1101', '1102', '1103') ";
			SqlLegenda +=        "  ORDER BY ESTAPL.IDPRIO ";
			// If no band is configured, nothing is written, not even the title.
			Ldx_DbDataTable LDX_LEGENDA = Connection.SelectTable(SqlLegenda); 
			if (!LDX_LEGENDA.IsEmpty)
			{
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 99%;\">Legenda de Cores</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"#ffffff color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				// The row opens before the loop and closes after it, so all bands sit side by side
				// in one row.
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				do
				{
					string COR;
					string corStr;
					int R = 255;
					int G = 255;
					int B = 255;
					// The same parsing and white default as in the detail rows apply here.
					if (LDX_LEGENDA.FieldByName("COR").AsString != String.Empty)
					{
						string[] corArr = LDX_LEGENDA.FieldByName("COR").AsString.Split(',');
						R = Convert.ToInt32(corArr[0]);
						G = Convert.ToInt32(corArr[1]);
						B = Convert.ToInt32(corArr[2]);
					}
					corStr = Color.FromArgb(R, G, B).R.ToString("X2") + Color.FromArgb(R, G, B).G.ToString("X2") + Color.FromArgb(R, G, B).B.ToString("X2");
					COR = "background-color:#" + corStr + ";";			
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"" + COR + "\"width: 1%;\"> </td>");
					// Range limits always use two decimals here, not the configured decimal count;
					// a band from 80 to 99.99 reads "De 80,00 a 99,99%" or similar, depending on
					// DecimalFormatMilhar.
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 24%;\">De " + LDX_LEGENDA.FieldByName("PCINI").DecimalFormatMilhar(2).AsString + " a " + LDX_LEGENDA.FieldByName("PCFIM").DecimalFormatMilhar(2).AsString + "%</td>");
				} while (LDX_LEGENDA.Next());
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
			}
			LDX_LEGENDA.Dispose();
		}

		/// <summary>
		/// Returns the product goal report as an HTML string for a team code (or "-1" for all), a
		/// month and a tipoMeta filter. The result is empty when no team matches.
		/// </summary>
		public string GeraConsultaMetasProduto(string equipe, int mes, int tipoMeta)
		{
			StringBuilder builderResumo = new StringBuilder();
			// The handle starts at zero and, like the builder, is passed by reference to every
			// writer, so each call sees any change a previous one made.
			IntPtr handle = IntPtr.Zero;
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<HTML>");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");
			// The legend and column header are written before the teams so they appear at the top;
			// they are also wiped if the team step finds nothing.
			Rel_MetaProdutoMontaLegenda(ref builderResumo, ref handle);
			Rel_MetaProdutoMontaEquipes(ref builderResumo, ref handle, equipe, mes, tipoMeta);
			// An empty builder means the team step cleared it, so no closing tags are added and
			// the empty string is returned as is.
			if (builderResumo.ToString() != String.Empty)
			{
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");
			}
			return (builderResumo.ToString());
		}

		/// <summary>
		/// Writes the color legend, then a header row whose two bracketed labels name the columns
		/// of the team rows that follow.
		/// </summary>
		private void Rel_MetaProdutoMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle)
		{
			Rel_MetasProdutoMontaLegendaCores(ref builderResumo, ref handle);
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 75%;\">[VENDEDOR]</td>");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\">[% META CUMPRIDA]</td>");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
			MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
		}

		/// <summary>
		/// Works like Rel_MetaGrupoMontaEquipes, but reads the product goal table with qualified
		/// columns and writes its detail through Rel_MetasProdutoMontaMetas. The same reuse of Sql,
		/// at-least-one-row invariant and clearing on an empty team list apply.
		/// </summary>
		private void Rel_MetaProdutoMontaEquipes(ref StringBuilder builderResumo, ref IntPtr handle, string equipe, int mes, int tipoMeta)
		{
			Ldx_DbDataTable	Ldx_Meta;
			decimal SomaAtingidas;
			SomaAtingidas = 0;
			decimal PctEquipe;
			PctEquipe = 0;
			decimal PctTotal;
			PctTotal = 0;
			string Sql = " SELECT EQP.DSNOME AS DSNOME, ";
			Sql +=        "        EQP.CDEQP  AS CDEQP,  ";
			Sql +=        "        ROUND( ( ( ( CAST(METAPROD.QTATIN AS DOUBLE) + CAST(METAPROD.QTABER AS DOUBLE) ) / CAST(METAPROD.QTMETA AS DOUBLE) ) * 100), 2 ) AS PCTOT";
			Sql +=  "  FROM TMVOMETAPROD METAPROD " ;
			Sql +=  " INNER JOIN " ;
			Sql +=  "        TMVSEQP      EQP ON (EQP.CDEQP = METAPROD.CDEQP) " ;
			Sql +=  "  WHERE METAPROD.NRMES =  " + mes.ToString();
			// "-1" again disables the team filter; any other value is escaped into a quoted
			// literal.
			Sql += (equipe != "-1" ? "  AND METAPROD.CDEQP = '" + EscapeSqlLiteral(equipe) + "' " : " ");
			// tipoMeta works as in the group version: 1 keeps rows at or above 100%, 0 keeps all
			// rows, and anything else keeps rows below 100%.
			Sql += (tipoMeta == 1 ? "  AND PCTOT >= 100.00 " : (tipoMeta == 0 ? " " : "  AND PCTOT < 100.00 "));
			string SqlOrdem;
			SqlOrdem =  " GROUP BY EQP.CDEQP ";
			SqlOrdem += " ORDER BY EQP.DSNOME ";
			Ldx_DbDataTable	Ldx_Equipe = Persistencia.Conexao.Connection.SelectTable(Sql + SqlOrdem);
			if (!Ldx_Equipe.IsEmpty)
			{
				do
				{
					// This team's rows under the same filters; there is at least one, because the
					// team came from the grouped result.
					Ldx_Meta = Persistencia.Conexao.Connection.SelectTable(Sql + " AND EQP.CDEQP = '" + EscapeSqlLiteral(Ldx_Equipe.FieldByName("CDEQP").AsString) + "'");
					SomaAtingidas = 0;
					PctEquipe = 0;
					Ldx_Meta.First();
					do
					{
						if (Ldx_Meta.FieldByName("PCTOT").AsDecimal	>= (decimal) 100.00)
						{
							SomaAtingidas++;
						}
					} while(Ldx_Meta.Next());
					// Decimal division of met rows by all rows; 2 met out of 3 gives about 66.67
					// after formatting to two places.
					PctEquipe = ((SomaAtingidas / Ldx_Meta.RecordCount) * 100);
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"width: 75%;\"font-weight:bold;\">" + Ldx_Equipe.FieldByName("DSNOME").AsString + "</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + new Ldx_Object(PctEquipe).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%</td>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
					MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
					Rel_MetasProdutoMontaMetas(ref builderResumo, ref handle, Ldx_Equipe.FieldByName("CDEQP").AsString, mes, tipoMeta);
				} while(Ldx_Equipe.Next());
				// The unfiltered-by-team query gives the overall share of met product goals across
				// the listed teams.
				Ldx_Meta = Persistencia.Conexao.Connection.SelectTable(Sql);
				SomaAtingidas = 0;
				Ldx_Meta.First();
				do
				{
					if (Ldx_Meta.FieldByName("PCTOT").AsDecimal	>= (decimal) 100.00)
					{
						SomaAtingidas++;
					}
				} while(Ldx_Meta.Next());
				PctTotal = ((SomaAtingidas / Ldx_Meta.RecordCount) * 100);
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 75%;\"> Meta Cumprida Total: </td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 25%;\"> " + new Ldx_Object(PctTotal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString	+"%</td>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
				MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
				Ldx_Meta.Dispose();
			}
			else
			{
				// Clearing removes the opening tags and the legend too, signalling "no data" to
				// GeraConsultaMetasProduto.
				builderResumo.Clear();
			}
			Ldx_Equipe.Dispose();
		}

		/// <summary>
		/// Doubles every single quote so the value stays inside one quoted SQL literal; "a'b"
		/// becomes "a''b". A null input returns null, which string concatenation treats as empty.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
	/*
	 * FIM DA CLASSE
	 */
}
