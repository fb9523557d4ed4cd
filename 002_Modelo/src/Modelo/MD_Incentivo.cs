/*
 * Holds incentive percentage bands in TMVOINCENTIVO. Each band covers a count from NUFXIN to
 * NUFXFI for one commercial condition and one team. CalculaIncentivoPedido loads an order from
 * TMVSCAB and applies the percentage of the band that contains its item total, which
 * EncontraPercentualAtual finds, while EncontraProximaFaixa reports how far away the next band
 * starts. GeraIncentivoDCHTML writes an HTML summary by calling a legend builder and then a band
 * builder, both appending to one StringBuilder. Every query escapes its text codes by doubling
 * single quotes and writes numbers with the invariant culture.
 */
using System;
using System.Landix;
using System.Text;
using System.Globalization;
using Persistencia;

namespace Modelo
{
    public class MD_Incentivo : ModelBase
    {
        #region Atributos

        protected string _codCondicaoComercial = "0";
        protected string _codEquipe = "0";
        private MD_CondicaoComercial _condicaoComercial;
        private MD_Equipe _equipe;
        private int _faixaInicial;
        private int _faixaFinal;
        private decimal _percIncentivo;

        #endregion Atributos

        #region Propriedades

        /// <summary>
        /// Built from _codCondicaoComercial on first read and then cached; the setter takes the
        /// code from the given object and flags its mapping entry, and a null value throws.
        /// </summary>
        public MD_CondicaoComercial CondicaoComercial
        {
            get
            {
                if (_condicaoComercial == null)
                {
                    _condicaoComercial = new MD_CondicaoComercial(_codCondicaoComercial);
                }
                return _condicaoComercial;
            }
            set
            {
                _condicaoComercial = value;
                _codCondicaoComercial = _condicaoComercial.Codigo;

                this.MappingTable.Fields.Find(p => p.Atributo == "_codCondicaoComercial").IncField = true;
            }
        }

        public MD_Equipe Equipe
        {
            get
            {
                if (_equipe == null)
                {
                    _equipe = new MD_Equipe(_codEquipe);
                }
                return _equipe;
            }
            set
            {
                _equipe = value;
                _codEquipe = _equipe.Codigo;

                this.MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }

        public int FaixaInicial
        {
            get
            {
                return _faixaInicial;
            }
            set
            {
                _faixaInicial = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_faixaInicial").IncField = true;
            }
        }

        public int FaixaFinal
        {
            get
            {
                return _faixaFinal;
            }
            set
            {
                _faixaFinal = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_faixaFinal").IncField = true;
            }
        }

        public decimal PercIncentivo
        {
            get
            {
                return _percIncentivo;
            }
            set
            {
                _percIncentivo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percIncentivo").IncField = true;
            }
        }

        #endregion Propriedades

        #region Metodos

        public MD_Incentivo()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVOINCENTIVO");
            this.MappingTable.AddField("CDCNCO", "_codCondicaoComercial", true, true);
            this.MappingTable.AddField("CDEQP", "_codEquipe", true, true);
            this.MappingTable.AddField("NUFXIN", "_faixaInicial", true, true);
            this.MappingTable.AddField("NUFXFI", "_faixaFinal", false, false);
            this.MappingTable.AddField("PCINCE", "_percIncentivo", false, false);
        }

        /// <summary>
        /// Sets the condition and the team through their setters but not FaixaInicial, then calls
        /// LoadSemChave rather than Load.
        /// </summary>
        public MD_Incentivo(MD_CondicaoComercial condComercial, MD_Equipe equipe)
            : this()
        {
            this.CondicaoComercial = condComercial;
            this.Equipe = equipe;

            this.LoadSemChave();
        }

        /// <summary>
        /// Example: an order worth 1000 with 25 items, whose band 20 to 30 carries 5, gives 1000 *
        /// (5 / 100) = 50. When no band holds the item total, the percentage is 0 and so is the
        /// result. The band is looked up by the client's commercial condition and the order's team.
        /// </summary>
        public static decimal CalculaIncentivoPedido(string codPedido)
        {
            // Carga do Pedido
            MD_Pedido pedido = new MD_Pedido(codPedido, "TMVSCAB");

            // Retorna o valor do incentivo final
            return pedido.VlrPedido * (EncontraPercentualAtual(
                                                pedido.QtdTotalItens,
                                                pedido.Cliente.CondicaoComercial.Codigo,
                                                pedido.Equipe.Codigo) / 100);
        }

        /// <summary>
        /// The count is formatted with the invariant culture, so 12.5 is written as "12.5" in the
        /// SQL text even where the current culture writes "12,5". BETWEEN includes both ends, so a
        /// count of 20 falls in a band from 20 to 30. If two bands both include it, such as 10 to
        /// 20 and 20 to 30, the reader keeps whichever row comes first, since the query has no
        /// ORDER BY. Returns 0 when no band matches.
        /// </summary>
        public static decimal EncontraPercentualAtual(decimal nroReg, string condComercial, string equipe)
        {
            decimal incentivoAtual = 0;

            String sqlComando = " SELECT PCINCE " +
                                "  FROM TMVOINCENTIVO " +
                                " WHERE CDCNCO = '" + (condComercial ?? "").Replace("'", "''") + "'" +
                                "        AND CDEQP = '" + (equipe ?? "").Replace("'", "''") + "'" +
                                "        AND  " + nroReg.ToString(CultureInfo.InvariantCulture) + " BETWEEN NUFXIN AND  NUFXFI ";

            Ldx_DbDataReader dadosIncentivo = Conexao.Connection.SelectReader(sqlComando);

            if (!dadosIncentivo.IsEmpty)
            {
                incentivoAtual = dadosIncentivo.FieldByName("PCINCE").AsDecimal;
            }
            // Closed and disposed on both paths, whether or not a row was found.
            dadosIncentivo.Close();
            dadosIncentivo.Dispose();

            return incentivoAtual;
        }

        /// <summary>
        /// Both outputs are reset to 0 first, so they stay 0 when no band starts above the count.
        /// The query keeps only bands whose start is greater than the count and orders them by the
        /// distance NUFXIN minus count, so the first row is the nearest band. Example: with count
        /// 25 and bands starting at 10, 31 and 50, the distances are 6 and 25. nroProxFaixa becomes
        /// 6 and proxIncentivo gets the percentage of the band starting at 31.
        /// </summary>
        public static void EncontraProximaFaixa(decimal nroReg, string condComercial, string equipe, ref decimal nroProxFaixa, ref decimal proxIncentivo)
        {
            nroProxFaixa = 0;
            proxIncentivo = 0;

            string sqlComando = " SELECT PCINCE, " +
                                "        NUFXIN  - " + nroReg.ToString(CultureInfo.InvariantCulture) + " AS NROPROXFAIXA " +
                                "  FROM TMVOINCENTIVO " +
                                " WHERE CDCNCO = '" + (condComercial ?? "").Replace("'", "''") + "'" +
                                "        AND CDEQP = '" + (equipe ?? "").Replace("'", "''") + "'" +
                                "        AND NUFXIN  - " + nroReg.ToString(CultureInfo.InvariantCulture) + " > 0 " +
                                " ORDER BY NROPROXFAIXA ";

            Ldx_DbDataReader dadosIncentivo = Conexao.Connection.SelectReader(sqlComando);

            if (!dadosIncentivo.IsEmpty)
            {
                nroProxFaixa = dadosIncentivo.FieldByName("NROPROXFAIXA").AsDecimal;
                proxIncentivo = dadosIncentivo.FieldByName("PCINCE").AsDecimal;
            }
            dadosIncentivo.Close();
            dadosIncentivo.Dispose();
        }

        /// <summary>
        /// Returns the whole page as one string, built in this order: opening tags, the legend and
        /// column titles, one small table per band, then closing tags.
        /// </summary>
        public static string GeraIncentivoDCHTML(string codPedido)
        {
            // Variavel que armazenara os dados da tabela de resumo
            StringBuilder builderResumo = new StringBuilder();
            // Starts as IntPtr.Zero and is passed by ref, together with the builder, to every
            // WriteLineHTML call.
            IntPtr handle = new IntPtr();

            // Início do HTML
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");

            // Monta a legenda do resumo
            GeraIncentivoDCMontaLegenda(ref builderResumo, ref handle, codPedido);

            // Monta as faixas de incentivo
            GeraIncentivoDCMontaIncentivo(ref builderResumo, ref handle, codPedido);

            // Finaliza o HTML
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");

            // Retorna o HTML
            return builderResumo.ToString();
        }

        /// <summary>
        /// Loads the order again by its code and writes two tables. The first is a header with the
        /// client's company name and the description of its commercial condition. The second holds
        /// the column titles, sized 30%, 30% and 40% to line up with the band rows written after
        /// it.
        /// </summary>
        private static void GeraIncentivoDCMontaLegenda(ref StringBuilder builderResumo, ref IntPtr handle, string codPedido)
        {
            // Legenda da Tabela de Resumo do Cliente do pedido
            MD_Pedido pedido = new MD_Pedido(codPedido, "TMVSCAB");

            // Inicia a tabela
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");

            // Dados do Cliente
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">Cliente: " + pedido.Cliente.RazaoSocial + " </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\">Cond. Comercial: " + pedido.Cliente.CondicaoComercial.Descricao + " </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

            // Finaliza a tabela
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // Titulos das colunas
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: color: #F8F8F8; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:30%; font-weight:bold;\">[Faixa Inicial]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:30%; font-weight:bold;\">[Faixa Final]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:40%; font-weight:bold;\">[Perc. Incentivo]</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }

        /// <summary>
        /// Lists every band for the client's commercial condition and the order's team, in the
        /// order the database returns them, since the query has no ORDER BY. Each band becomes its
        /// own one-row table, with column widths that match the titles from the legend.
        /// </summary>
        private static void GeraIncentivoDCMontaIncentivo(ref StringBuilder builderResumo, ref IntPtr handle, string codPedido)
        {
            // Incentivo referente a Cond. Comercial x Vendedor (Equipe), que esta em operacao
            MD_Pedido pedido = new MD_Pedido(codPedido, "TMVSCAB");

            string sqlComando = " SELECT NUFXIN, " +
                                "        NUFXFI, " +
                                "        PCINCE " +
                                "  FROM TMVOINCENTIVO " +
                                " WHERE CDCNCO = '" + (pedido.Cliente.CondicaoComercial.Codigo ?? "").Replace("'", "''") + "'" +
                                "        AND CDEQP = '" + (pedido.Equipe.Codigo ?? "").Replace("'", "''") + "' ";

            Ldx_DbDataTable dadosIncentivo = Conexao.Connection.SelectTable(sqlComando);

            // With no bands nothing is written here, and the output ends after the column titles.
            // The loop reads the current row before calling Next, so it relies on the table
            // standing on its first row once it is not empty.
            if (!dadosIncentivo.IsEmpty)
            {
                // Variável com a cor de fundo das linhas alternadas
                string strCorLinhaAlternada = "";

                // Monta todas as faixas de incentivo
                do
                {
                    // Linha Par?
                    if ((dadosIncentivo.Position % 2) == 0)
                    {
                        // Rows at an even Position get this background and rows at an odd Position
                        // get the one below, so adjacent bands alternate.
                        strCorLinhaAlternada = "#B3E5FC";
                    }
                    else
                    {
                        strCorLinhaAlternada = "#F8F8F8";
                    }

                    // Inicia a tabela
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: " + strCorLinhaAlternada + "; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");

                    // Faixa Inicial
                    // Faixa Final
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Band limits are written as their stored text. The percentage below is
                    // formatted with the number of decimal places from the global parameters and
                    // followed by a percent sign.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:30%;\">" + dadosIncentivo.FieldByName("NUFXIN").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:30%;\">" + dadosIncentivo.FieldByName("NUFXFI").AsString + "</td>");

                    // % Incentivo
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width:40%;\">" + new Ldx_Object(dadosIncentivo.FieldByName("PCINCE").AsDecimal).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    // Finaliza a tabela
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }
                while (dadosIncentivo.Next());
            }

            // Disposed whether or not any band was found.
            dadosIncentivo.Dispose();
        }

        #endregion Metodos
    }
}
